/*
 * A side-menu page that adds nothing to its base title and menu.
 */
using Android.App;
using Android.Content.PM;

namespace ixnefen.Droid
{
    [Activity(Label = "ASKeyWordActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ASKeyWordActivity : ASMenuPageActivity
    {
    }
}
