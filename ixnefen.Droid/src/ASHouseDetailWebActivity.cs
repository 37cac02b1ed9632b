/*
 * Shows one house from the list that the previous screen stored in MainApplication, loading its
 * web page by id and showing its name and price. ShowHouse is the single path both for the first
 * house from the intent and for a house returned from the compare list. Each call records a
 * history entry and refreshes the favourite button. The favourite button toggles the saved
 * favourites through MainApplication. The compare button adds the house to a JSON list in the
 * default shared preferences before opening the compare screen for a result. A page-view event is
 * reported once per creation.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Newtonsoft.Json;

namespace ixnefen.Droid
{
    /// <summary>
    /// 房屋物件詳細: the house's web page, with favourite and compare. The house is
    /// mHouseDetailSimilarArray[CurrentIndex]; opening it adds it to the history.
    /// </summary>
    [Activity(Label = "ASHouseDetailWebActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ASHouseDetailWebActivity : Activity
    {
        /// <summary>
        /// The request code that OnActivityResult checks to recognise a result coming back from the
        /// compare screen.
        /// </summary>
        private static int REQUEST_CODE_FROM_COMPARE = 1003;

        /// <summary>
        /// The house being shown, or null when the index is outside the shared list; favourite,
        /// history and compare all act on it.
        /// </summary>
        private ASHbHouse mHouse;
        private Button mBtnFavorite;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.acty_house_detail);

            FindViewById<ImageButton>(Resource.Id.imgBtnBack).Click += delegate
            {
                Finish();
                OverridePendingTransition(Resource.Animation.anim_left_right_in, Resource.Animation.anim_left_right_out);
            };
            mBtnFavorite = FindViewById<Button>(Resource.Id.btnFavorite);
            mBtnFavorite.Click += OnFavoriteClick;
            Button btnCompare = FindViewById<Button>(Resource.Id.btnCompare);
            btnCompare.Click += OnCompareClick;
            // Opened from the compare list, the compare button would only lead back to it.
            btnCompare.Visibility = Intent.GetBooleanExtra("isFromCompare", false) ? ViewStates.Gone : ViewStates.Visible;

            // The price shown comes from the intent, not from the house object, so it appears even
            // when mHouse is null.
            ShowHouse(Intent.GetStringExtra("HouseID"), Intent.GetStringExtra("HouseTotalPrice"), Intent.GetIntExtra("CurrentIndex", 0));

            // Sent only in OnCreate, so a house switched in through the compare result reports no
            // further page view.
            BigData bigData = new BigData(Consts.kBdLogType_PageView, "");
            bigData.prev_page = Intent.GetStringExtra("prev_page");
            bigData.now_page = Intent.GetStringExtra("now_page");
            ((MainApplication)Application).ReportBigData(bigData);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // A house chosen in the compare list comes back here instead of stacking a new detail.
            if (requestCode == REQUEST_CODE_FROM_COMPARE && resultCode == Result.Ok && data != null)
            {
                ShowHouse(data.GetStringExtra("HouseID"), data.GetStringExtra("HouseTotalPrice"), data.GetIntExtra("CurrentIndex", 0));
            }
        }

        private void ShowHouse(string houseId, string totalPrice, int index)
        {
            MainApplication mainApp = (MainApplication)Application;
            List<ASHb> list = mainApp.mHouseDetailSimilarArray;
            // Example: with a list of 5 and index 5 this gives null, so the title is blank but the
            // page for houseId still loads; an entry that isn't a house also gives null through
            // the as cast.
            mHouse = (index >= 0 && index < list.Count) ? list[index] as ASHbHouse : null;

            FindViewById<TextView>(Resource.Id.txtTitle).Text = mHouse != null ? mHouse.name : "";
            FindViewById<TextView>(Resource.Id.txtvwPrice).Text = totalPrice;
            FindViewById<WebView>(Resource.Id.webView).LoadUrl(Consts.WEB_URL_HOUSE_DETAIL + houseId);

            // Every shown house is passed to AddHistory, including one switched in from the
            // compare screen and a null one.
            mainApp.AddHistory(this, mHouse);
            ReloadFavorite();
        }

        private void ReloadFavorite()
        {
            // isUpdate refreshes the saved copy of a favourite with the house as shown now.
            bool isFavorite = MainApplication.ExistFavorite(this, mHouse, true);
            mBtnFavorite.Selected = isFavorite;
            mBtnFavorite.Text = isFavorite ? "取消最愛" : "加入最愛";
        }

        private void OnFavoriteClick(object sender, System.EventArgs e)
        {
            // The plain check, which doesn't refresh the saved copy, decides whether the click
            // removes or adds.
            if (MainApplication.ExistFavorite(this, mHouse))
            {
                MainApplication.RemoveFavorite(this, mHouse);
            }
            else
            {
                MainApplication.AddFavorite(this, mHouse);
            }
            // The button state is read back from storage rather than flipped, so its label follows
            // what was actually saved.
            ReloadFavorite();
        }

        private void OnCompareClick(object sender, System.EventArgs e)
        {
            // With no house there is nothing to add, so the compare screen isn't opened either.
            if (mHouse == null)
            {
                return;
            }
            // The compare list reads the same default preferences key.
            ISharedPreferences sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(this);
            string value = sharedPreferences.GetString(Consts.CompareJsonDataKey, null);
            // A missing key starts an empty list.
            List<ASHbHouse> list = value != null ? JsonConvert.DeserializeObject<List<ASHbHouse>>(value) : new List<ASHbHouse>();
            // Matching on uid keeps a house from being listed twice; an already listed house still
            // opens the compare screen.
            if (!list.Exists(house => house.uid == mHouse.uid))
            {
                list.Add(mHouse);
                // Commit writes synchronously, so the saved list is in place before the compare
                // screen starts.
                sharedPreferences.Edit().PutString(Consts.CompareJsonDataKey, JsonConvert.SerializeObject(list)).Commit();
            }

            Intent intent = new Intent(this, typeof(ASCompareActivity));
            // Started for a result with REQUEST_CODE_FROM_COMPARE, the code OnActivityResult
            // checks.
            intent.PutExtra("isFromHouseDetail", true);
            intent.PutExtra("prev_page", Intent.GetStringExtra("now_page"));
            intent.PutExtra("now_page", Consts.kBdScreenToolCompare);
            StartActivityForResult(intent, REQUEST_CODE_FROM_COMPARE);
            OverridePendingTransition(Resource.Animation.activity_up_in, Resource.Animation.activity_down_in);
        }
    }
}
