/*
 * Adds to the side-menu page a one-row tool list whose only entry opens the compare screen,
 * passing this page's now_page on as prev_page.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ixnefen.Droid
{
    /// <summary>
    /// 看屋小工具: the house-viewing tools; 比較列表 opens the compare list.
    /// </summary>
    [Activity(Label = "ASToolActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ASToolActivity : ASMenuPageActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ListView listView = FindViewById<ListView>(Resource.Id.listView);
            listView.Visibility = ViewStates.Visible;
            // The single row's text is the kGaScreenToolCompare constant, and any tap, which can
            // only be at position 0, opens the compare list.
            listView.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, new string[] { Consts.kGaScreenToolCompare });
            listView.ItemClick += (sender, e) =>
            {
                // Started without a result request or isFromHouseDetail, unlike the compare button
                // on the detail screen.
                Intent intent = new Intent(this, typeof(ASCompareActivity));
                intent.PutExtra("prev_page", Intent.GetStringExtra("now_page"));
                intent.PutExtra("now_page", Consts.kBdScreenToolCompare);
                StartActivity(intent);
                OverridePendingTransition(Resource.Animation.activity_up_in, Resource.Animation.activity_down_in);
            };
        }
    }
}
