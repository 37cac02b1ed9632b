/*
 * A dialog with two buttons: one saves the no-remind flag through MainApplication and closes, the
 * other only closes.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace ixnefen.Droid.CstmView
{
    /// <summary>
    /// Tells that the store has a newer version. "不再提醒" stops the check at later launches.
    /// </summary>
    public class CustomAppVersionDialog : Dialog
    {
        public CustomAppVersionDialog(Context context, int themeResId) : base(context, themeResId)
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.dialog_app_version);
            // The buttons exist only after SetContentView has inflated the layout, so the handlers
            // are wired here.
            FindViewById<Button>(Resource.Id.btnNoRemind).Click += delegate
            {
                ((MainApplication)Application.Context).SaveIsUpdateVersionNoRemind(true);
                Dismiss();
            };
            FindViewById<Button>(Resource.Id.btnLater).Click += delegate
            {
                Dismiss();
            };
        }
    }
}
