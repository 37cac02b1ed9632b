/*
 * A side-menu page with the base title and drawer menu only.
 */
using Android.App;
using Android.Content.PM;

namespace ixnefen.Droid
{
    [Activity(Label = "ASPushActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ASPushActivity : ASMenuPageActivity
    {
    }
}
