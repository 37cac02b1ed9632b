/*
 * A plain screen on the simple layout, titled with the now_page string from its intent and without
 * the drawer menu that menu pages add.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

namespace ixnefen.Droid
{
    [Activity(Label = "ASHouseDetailActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ASHouseDetailActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.acty_simple);
            FindViewById<TextView>(Resource.Id.txtTitle).Text = Intent.GetStringExtra("now_page");
        }
    }
}
