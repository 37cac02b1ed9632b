using Android.App;
using Android.Content.PM;
using Android.OS;

namespace ixnefen.Droid
{
    /// <summary>
    /// The launcher: opens the first menu page as a launch (no cleared task) and closes.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@drawable/icon", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class ASLauncherActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ((MainApplication)Application).OpenPageWithIndex(this, 0, "", true);
            Finish();
        }
    }
}
