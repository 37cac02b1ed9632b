/*
 * A side-menu page with just the inherited title and drawer menu.
 */
using Android.App;
using Android.Content.PM;

namespace ixnefen.Droid
{
    [Activity(Label = "ASLoansCalcActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ASLoansCalcActivity : ASMenuPageActivity
    {
    }
}
