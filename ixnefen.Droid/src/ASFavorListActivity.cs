/*
 * Shows the favourites saved through MainApplication as house rows in the side-menu page layout,
 * and opens a tapped row in the web detail screen. The list is loaded again on each resume.
 * LoadList is the one point a subclass overrides to show another saved list with the same rows and
 * click handling. Before starting the detail screen, the whole shown list is handed to the
 * application so the detail screen can find the tapped house by its index.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ixnefen.Droid
{
    /// <summary>
    /// 我的最愛: the saved favourites; a row opens the house detail.
    /// </summary>
    [Activity(Label = "ASFavorListActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ASFavorListActivity : ASMenuPageActivity
    {
        private ASHouseListAdapter mAdapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Starts with no rows, because the base adapter turns the null list into an empty one;
            // the real list arrives in OnResume.
            mAdapter = new ASHouseListAdapter(this, null);
            ListView listView = FindViewById<ListView>(Resource.Id.listView);
            listView.Visibility = ViewStates.Visible;
            listView.Adapter = mAdapter;
            listView.ItemClick += OnItemClick;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Reloaded on every resume, as the detail screen adds and removes entries.
            mAdapter.SetList(LoadList());
            mAdapter.NotifyDataSetChanged();
        }

        protected virtual List<ASHb> LoadList()
        {
            return MainApplication.LoadFavorites(this);
        }

        private void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            List<ASHb> list = mAdapter.GetList();
            // Every loaded entry must be an ASHbHouse, since this cast throws on any other ASHb.
            ASHbHouse house = (ASHbHouse)list[e.Position];
            ((MainApplication)Application).mHouseDetailSimilarArray = list;

            Intent intent = new Intent(this, typeof(ASHouseDetailWebActivity));
            intent.PutExtra("HouseID", house.uid);
            intent.PutExtra("HouseTotalPrice", house.totalPrice);
            intent.PutExtra("CurrentIndex", e.Position);
            // The detail screen's prev_page is this screen's now_page; both page names go into the
            // detail screen's page-view report.
            intent.PutExtra("prev_page", Intent.GetStringExtra("now_page"));
            intent.PutExtra("now_page", Consts.kBdScreenHouseDetail);
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.anim_right_left_in, Resource.Animation.anim_left_right_in);
        }
    }
}
