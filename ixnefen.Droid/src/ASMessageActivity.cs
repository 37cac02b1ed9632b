/*
 * A side-menu page that keeps only the base title and drawer menu.
 */
using Android.App;
using Android.Content.PM;

namespace ixnefen.Droid
{
    [Activity(Label = "ASMessageActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ASMessageActivity : ASMenuPageActivity
    {
    }
}
