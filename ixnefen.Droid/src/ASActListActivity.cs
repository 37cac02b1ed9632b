/*
 * A side-menu page with only the title and drawer menu of its base class.
 */
using Android.App;
using Android.Content.PM;

namespace ixnefen.Droid
{
    [Activity(Label = "ASActListActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ASActListActivity : ASMenuPageActivity
    {
    }
}
