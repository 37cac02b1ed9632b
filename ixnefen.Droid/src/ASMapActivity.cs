/*
 * Shows house listings, shop locations or transaction prices as grouped markers on a Google map,
 * and lets the user open the items behind a marker. OnCreate reads the intent extras, stores a
 * freshly loaded condition in the ASRequestManager singleton, and wires the nav bar, menu drawer
 * and three result lists. Each request first increments mRequestTag. The manager's replies arrive
 * through MessagingCenter subscriptions that are added in OnStart and removed in OnStop: the house
 * list is stored in mTotalList, and the matching tag message triggers RefreshAnnotations.
 * RefreshAnnotations clusters the items by on-screen pixel distance into mGroups and draws one
 * marker per group, titled with its index. Camera moves then either regroup the existing items on
 * zoom or, in location mode, start a new request after a long enough drag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Android.Graphics;
using Android.Content.PM; // For ScreenOrientation
using Android.Locations;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Java.Util;
using AndroidX.DrawerLayout.Widget;
using Exception=System.Exception;
using Math=System.Math;
using Thread=System.Threading.Thread;
using GoogleMapOptions=Android.Gms.Maps.GoogleMapOptions;
using Circle=Android.Gms.Maps.Model.Circle;
using Activity=Android.App.Activity;

namespace ixnefen.Droid
{
    [Activity(Label = "@string/app_name", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ASMapActivity : Activity, IOnMapReadyCallback, ILocationListener
    {
        /// <summary>
        /// Null until OnMapReady assigns it. SetUpMap asks for a map only while this is null, so
        /// OnRequestPermissionsResult clears it to force a new GetMapAsync.
        /// </summary>
        private GoogleMap mMap;
        /// <summary>
        /// 01 shows a single house and 02 shows several; both are bound to mAdapter01. 03 shows
        /// price transactions through mAdapter02.
        /// </summary>
        private ListView mListView01, mListView02, mListView03;
        private View mAreaView;
        private TextView mTextViewCounty, mTextViewRegion;
        private ASMapHouseAdapter mAdapter01;
        private ASMapTransactionAdapter mAdapter02;
        /// <summary>
        /// False right after GetMapAsync is called. OnCameraChanged uses the first camera event
        /// that follows only to set this flag, and does not treat it as a zoom or a drag.
        /// </summary>
        private bool mIsMapReady = false;
        /// <summary>
        /// Used for every MoveCamera call. OnCameraChanged also compares it, as text, with the new
        /// zoom to tell a zoom from a drag.
        /// </summary>
        private float mZoomLevel = 15;
        /// <summary>
        /// Bumped once per DoRequst or DoTransRequest. The N_GET_HOUSES_REQUEST_TAG handler ignores
        /// any tag that differs from this one, so only the newest request redraws the markers.
        /// </summary>
        private int mRequestTag = 0;
        public List<ASHb> mList = new List<ASHb>();
        /// <summary>
        /// Replaced as a whole by each N_GET_HOUSES_OK message. Group reads it every time markers
        /// are rebuilt, so a zoom regroups these items without a new request.
        /// </summary>
        public List<ASHb> mTotalList = new List<ASHb>();
        /// <summary>
        /// Position in this list equals the marker title set in RefreshAnnotations. OnMarkerClicked
        /// parses that title to index back into the list.
        /// </summary>
        public List<ASHbGroup> mGroups = new List<ASHbGroup>();
        /// <summary>
        /// Filled in the same order as mGroups and emptied together with the map overlays in Clear.
        /// </summary>
        private List<Marker> mMarkers = new List<Marker>();
        /// <summary>
        /// Both defaults are overwritten in OnCreate from the "query_name" and "query_type" extras,
        /// which fall back to these same values.
        /// </summary>
        private string mQueryName = Consts.COND_BY_LOCATION;
        private string mQueryType = "sale";
        /// <summary>
        /// Reference point for the drag test in OnCameraChanged. It starts at (0,0) and is set only
        /// when a drag triggers a reload, so until then drags are measured from (0,0).
        /// </summary>
        private LatLng mCurrentLocation = new LatLng(0, 0);

        /// <summary>
        /// OnActivityResult handles only this code, which GoQueryPage uses to start
        /// ASQueryActivity.
        /// </summary>
        static int REQUEST_CODE_FROM_QUERY = 1001;
        static int REQUEST_CODE_FROM_LIST = 1002;
        
        private DrawerLayout mDrawer; //Menu DrawerLayout
        private RelativeLayout mMenuView; //Left Drawer View for Menu
        private ListView mMenuListView; //ListView for Menu

        private TextView mTitleView;
        private ImageButton mBtnMenu, mBtnBack, mBtnList, mBtnQuery;
        private Button mBtnClear;

        /// <summary>
        /// In this multi-name declaration the initializer applies only to mIsFirst. The other four
        /// flags start as false.
        /// </summary>
        private bool isBackToPreActivity, isFromLivingAreaQuery, isLoading, isOnResumeRefresh, mIsFirst = true;
        /// <summary>
        /// Geocoded by OnMapReady when no last known device location is available.
        /// </summary>
        const string Default_Address = "台北市大安區範例路1號";

        private LocationManager mLocationManager;
        /// <summary>
        /// Comes from the "page" extra, defaulting to 1. It is copied into the condition's page and
        /// returned to the caller when the list button is pressed.
        /// </summary>
        private int mPageIndex;

        public ASMapActivity()
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            SetContentView(Resource.Layout.ASMapActivity);
            
            // The extras must be read before InitNavigationBarItems, InitMenuDrawer and
            // LoadDefaultCondition, because each of these branches on the resulting fields.
            mQueryName = Intent.GetStringExtra("query_name") ?? Consts.COND_BY_LOCATION;
            mQueryType = Intent.GetStringExtra("query_type") ?? "sale";
            isBackToPreActivity = Intent.GetBooleanExtra("isBackToPreActivity", false);
            isFromLivingAreaQuery = Intent.GetBooleanExtra("isFromLivingAreaQuery", false);
            // A living-area query always implies returning to the previous activity. That locks
            // the drawer and makes BackHomePage report isBackHome as true.
            if (isFromLivingAreaQuery)
            {
                isBackToPreActivity = true;
            }
            // Must be set before LoadDefaultCondition, which writes it into the new condition.
            mPageIndex = Intent.GetIntExtra("page", 1);

            mLocationManager = (LocationManager)GetSystemService(Context.LocationService);

            InitNavigationBarItems();
            InitMenuDrawer();
            LoadDefaultCondition(mQueryType);

            mTextViewCounty = FindViewById<TextView>(Resource.Id.map_textview_county);
            mTextViewRegion = FindViewById<TextView>(Resource.Id.map_textview_region);
            mAreaView = FindViewById(Resource.Id.map_area_layout);
            // The county and region bar is shown only for region queries. OnStart refills its text
            // on each start.
            mAreaView.Visibility = mQueryName == Consts.COND_BY_REGION ? ViewStates.Visible : ViewStates.Gone;

            mListView01 = FindViewById<ListView>(Resource.Id.map_house_listview01);
            mListView02 = FindViewById<ListView>(Resource.Id.map_house_listview02);
            mListView03 = FindViewById<ListView>(Resource.Id.map_transaction_listview);
            // Adapters begin with no list. OnMarkerClicked supplies the items of the tapped group.
            mAdapter01 = new ASMapHouseAdapter(this, null);
            mListView01.Adapter = mAdapter01;
            mListView01.ItemClick += OnListItemClick;
            mListView02.Adapter = mAdapter01;
            mListView02.ItemClick += OnListItemClick;
            mAdapter02 = new ASMapTransactionAdapter(this, null);
            mListView03.Adapter = mAdapter02;
            
            // Init AppReady flag
            ((MainApplication)Application).mIsAppReady = true;

            // Request Permissions
            ((MainApplication)Application).requestPermissions(this);

            // The page-view report is sent here only when the permission is already granted.
            // OnRequestPermissionsResult sends the same report once the user grants it.
            if (((MainApplication)Application).checkSelfPermission(Android.Manifest.Permission.ReadPhoneState)) {
                BigData bd = new BigData(Consts.kBdLogType_PageView, "");
                bd.prev_page = Intent.GetStringExtra("prev_page");
                bd.now_page = Intent.GetStringExtra("now_page");
                ((MainApplication)Application).ReportBigData(bd);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // This handler only stores the list. Markers are redrawn when the tag message arrives,
            // so a list arriving on its own changes nothing on screen.
            Xamarin.Forms.MessagingCenter.Subscribe<ASRequestManager, List<ASHb>>(this, Consts.N_GET_HOUSES_OK, (sender, list) => {
                mTotalList = list;
            });
            Xamarin.Forms.MessagingCenter.Subscribe<ASRequestManager, int>(this, Consts.N_GET_HOUSES_REQUEST_TAG, (sender, tag) => {
                // A reply tagged for an older request is dropped. This keeps a slow earlier reply
                // from overwriting the markers of the latest query.
                if (tag != mRequestTag) {
                    return;
                }
                if (mQueryName == Consts.COND_BY_LOCATION) {
                    RefreshAnnotations();
                }
                else if (mQueryName == Consts.COND_BY_REGION) {
                    // Grouping projects coordinates through the current camera, so in region mode
                    // the camera is centered on the last returned item before the groups are
                    // rebuilt.
                    MoveToCountyRegion2();
                    RefreshAnnotations();
                }
                // The alert checks the stored list, so it also shows when a zero-item reply comes
                // back for the current tag.
                if (mTotalList.Count == 0) {
                    ((MainApplication)Application).ShowInfoAlert(this, "搜尋到0物件");
                }
            });
            Xamarin.Forms.MessagingCenter.Subscribe<ASRequestManager>(this, Consts.N_GET_HOUSES_FAILED, (sender) => {
                ResetTitleView(false);
            });
            Xamarin.Forms.MessagingCenter.Subscribe<ASRequestManager>(this, Consts.N_ADDR_TO_COORD_FAILED, (sender) => {
                ResetTitleView(false);
            });

            // Read from the shared condition on every start, so a county or region picked on the
            // query page appears after returning.
            mTextViewCounty.Text = ASRequestManager.Instance().mCondition.county;
            mTextViewRegion.Text = GetCurrentRegion(ASRequestManager.Instance().mCondition);
            
            // The first start always calls SetUpMap, and later starts call it again only in
            // location mode. SetUpMap does nothing while mMap is already set.
            if (mIsFirst) {
                mIsFirst = false;
                SetUpMap();
            }
            else if (mQueryName == Consts.COND_BY_LOCATION) {
                SetUpMap();
            }
            
            // Set when the user left during a load. The markers are redrawn from whatever
            // mTotalList holds now, because the tag reply may have been lost while unsubscribed.
            if (isOnResumeRefresh) {
                isOnResumeRefresh = false;
                RefreshAnnotations();
            }
            // A living-area query always reports its own screen name. The remaining branches pick
            // a name from the type and query mode, and a rent query reports none.
            if (isFromLivingAreaQuery) {
                ((MainApplication)Application).ReportGoogleAnalyticsScreen("LifeCircleMapList", "ASMapActivity");
                return;
            }
            if (mQueryType == "sale") {
                if (mQueryName == Consts.COND_BY_LOCATION) {
                    ((MainApplication)Application).ReportGoogleAnalyticsScreen("MapSearchMap", "ASMapActivity");
                    return;
                }
                else if (mQueryName == Consts.COND_BY_REGION) {
                    ((MainApplication)Application).ReportGoogleAnalyticsScreen("RegSearchMap", "ASMapActivity");
                    return;
                }
            }
            else if (mQueryType == "price") {
                if (mQueryName == Consts.COND_BY_LOCATION) {
                    ((MainApplication)Application).ReportGoogleAnalyticsScreen("LocationPriceMap", "ASMapActivity");
                    return;
                }
                else if (mQueryName == Consts.COND_BY_REGION) {
                    ((MainApplication)Application).ReportGoogleAnalyticsScreen("RegPriceMap", "ASMapActivity");
                    return;
                }
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Clears the loading state so the title and buttons are not left disabled when the
            // activity comes back.
            ResetTitleView(false);
        }

        /// <summary>
        /// Subscriptions are removed here and added again in OnStart, so replies that arrive while
        /// stopped are lost; isOnResumeRefresh covers that case.
        /// </summary>
        protected override void OnStop() {
            base.OnStop();
            Xamarin.Forms.MessagingCenter.Unsubscribe<ASRequestManager, List<ASHb>>(this, Consts.N_GET_HOUSES_OK);
            Xamarin.Forms.MessagingCenter.Unsubscribe<ASRequestManager, int>(this, Consts.N_GET_HOUSES_REQUEST_TAG);
            Xamarin.Forms.MessagingCenter.Unsubscribe<ASRequestManager>(this, Consts.N_GET_HOUSES_FAILED);
            Xamarin.Forms.MessagingCenter.Unsubscribe<ASRequestManager>(this, Consts.N_ADDR_TO_COORD_FAILED);
            // Any open result list is hidden. Location updates are stopped and are requested again
            // only from OnMapReady.
            HideAllListViews();
            mLocationManager.RemoveUpdates(this);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Only an OK result from ASQueryActivity is handled; other results and request codes
            // are ignored.
            if (resultCode == Result.Ok && requestCode == REQUEST_CODE_FROM_QUERY)
            {
                // The pending redraw is dropped whenever the query page returns OK. When it asks
                // for a query, a new request replaces the old data.
                isOnResumeRefresh = false;
                if (data.GetBooleanExtra("isQuery", false)) {
                    CallIxneFenRequest();
                }
            }
        }

        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // The back key goes through BackHomePage, so the caller always gets a result with
            // isQuery false rather than a bare finish.
            if (keyCode == Keycode.Back) {
                BackHomePage(false);
                return false;
            }
            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// Sets the result and then finishes. The caller reads isBackHome, which equals
        /// isBackToPreActivity, and isQuery to decide what to do next.
        /// </summary>
        private void BackHomePage(bool isQuery) {
            Intent intent = new Intent();
            intent.PutExtra("isBackHome", isBackToPreActivity);
            intent.PutExtra("isQuery", isQuery);
            SetResult(Result.Ok, intent);
            Finish();
            OverridePendingTransition(Resource.Animation.anim_close_sub, Resource.Animation.anim_close_drawer); //out
        }

        /// <summary>
        /// Passes the current mode and the coordinates stored in the shared condition. The result
        /// comes back to OnActivityResult under REQUEST_CODE_FROM_QUERY.
        /// </summary>
        private void GoQueryPage(bool isFirstQuery) {
            Intent intent = new Intent(this, typeof(ASQueryActivity));
            intent.PutExtra("prev_page", Intent.GetStringExtra("prev_page"));
            intent.PutExtra("now_page", Intent.GetStringExtra("now_page"));
            intent.PutExtra("query_name", mQueryName);
            intent.PutExtra("query_type", mQueryType);
            intent.PutExtra("latitude", ASRequestManager.Instance().mCondition.latitude);
            intent.PutExtra("longitude", ASRequestManager.Instance().mCondition.longitude);
            intent.PutExtra("isFirstQuery", isFirstQuery);
            StartActivityForResult(intent, REQUEST_CODE_FROM_QUERY);
            OverridePendingTransition(Resource.Animation.anim_open_sub, Resource.Animation.anim_close_sub); //in
        }

        /// <summary>
        /// For sale or rent outside a living-area query, the label lists checked regions as
        /// follows. With A and C checked out of [A,B,C] it is "A ...". With only B checked it is
        /// "B". With none checked it is "A ...". With no array it is cond.region followed by "
        /// ...". For price or living-area queries, cond.region is returned unchanged.
        /// </summary>
        private string GetCurrentRegion(ASCondition cond) {
            string region = "";
            string transType = cond.transactionType;
            if (transType == "sale" || transType == "rent") {
                if (isFromLivingAreaQuery == false) {
                    List<ASCheckboxData> array = cond.regionDataArray;
                    if (array != null && array.Count > 0) {
                        bool isOn = false;
                        foreach (ASCheckboxData o in array) {
                            if (o.isOn) {
                                // The first checked title becomes the label. A second checked
                                // title only appends " ..." and stops the scan, so at most one
                                // title is shown.
                                if (region.Equals("")) {
                                    region = o.title;
                                }
                                else {
                                    region += " ...";
                                    break;
                                }
                                isOn = true;
                            }
                        }
                        if (isOn == false) {
                            region = array[0].title + " ...";
                        }
                    }
                    else {
                        region = cond.region + " ...";
                    }
                }
                else {
                    region = cond.region;
                }
            }
            else {
                region = cond.region;
            }
            return region;
        }

        /// <summary>
        /// In location mode the request reuses the coordinates already stored. In region mode, sale
        /// and rent recenter on the county through DoTransRequest, while price sends a request
        /// without moving the camera. Any other combination sends nothing.
        /// </summary>
        private void CallIxneFenRequest()
        {
            if (mQueryName == Consts.COND_BY_LOCATION)
            {
                DoRequst();
            }
            else if (mQueryName == Consts.COND_BY_REGION)
            {
                ASCondition cond = ASRequestManager.Instance().mCondition;
                if (cond.transactionType == "sale" || cond.transactionType == "rent")
                {
                    DoTransRequest();
                }
                else if (cond.transactionType == "price")
                {
                    DoRequst();
                }
            }
        }

        private void InitNavigationBarItems() {
            //前置view (menu drawer, back) ＋ 後置view (clear)
            View barLeft = FindViewById(Resource.Id.map_bar_button_group_left);
            // Left group holding the menu and back buttons. The clear button on the right is
            // hidden below.
            barLeft.Visibility = ViewStates.Visible;

            mTitleView = FindViewById<TextView>(Resource.Id.map_bar_title_text);

            mBtnMenu = FindViewById<ImageButton>(Resource.Id.map_bar_radio_button_03);
            mBtnBack = FindViewById<ImageButton>(Resource.Id.map_bar_left_back_button);
            
            // Because OnCreate sets isBackToPreActivity whenever isFromLivingAreaQuery is set,
            // this test is true exactly for living-area queries.
            if (isBackToPreActivity && isFromLivingAreaQuery) {
                mBtnMenu.Visibility = ViewStates.Gone;
                mBtnBack.Visibility = ViewStates.Visible;
                mBtnBack.Click += OnClickListener;
            }
            else {
                mBtnMenu.Visibility = ViewStates.Visible;
                mBtnBack.Visibility = ViewStates.Gone;
                mBtnMenu.Click += OnClickListener;
            }

            ImageButton mBtnRight = FindViewById<ImageButton>(Resource.Id.map_bar_right_clear_button);
            mBtnRight.Visibility = ViewStates.Gone;

            mBtnList = FindViewById<ImageButton>(Resource.Id.map_query_list_button);
            mBtnList.Click += OnClickListener;

            mBtnQuery = FindViewById<ImageButton>(Resource.Id.map_query_edit_button);
            mBtnQuery.Click += OnClickListener;

            // Living-area queries switch to the right bar group. mBtnBack then points to
            // map_bar_back_button, so later enabling and disabling applies to that button only,
            // while the left one keeps its click handler.
            if (isFromLivingAreaQuery) {
                View barRight = FindViewById(Resource.Id.map_bar_button_group_right);
                barRight.Visibility = ViewStates.Visible;
                
                mBtnClear = FindViewById<Button>(Resource.Id.map_bar_clear_button);
                // mBtnClear is looked up only here and stays null in every other mode, which is
                // why ResetTitleView checks it for null.
                mBtnClear.Visibility = ViewStates.Gone;
                
                mBtnBack = FindViewById<ImageButton>(Resource.Id.map_bar_back_button);
                mBtnBack.Click += OnClickListener;
                
                mBtnMenu.Visibility = ViewStates.Gone;
                mBtnBack.Visibility = ViewStates.Visible;
            }
            
            // Sets the initial title and enables the buttons. This relies on mBtnMenu, mBtnList
            // and mBtnQuery having been assigned above.
            ResetTitleView(false);
        }

        /// <summary>
        /// Keeps isLoading equal to the argument. While a request is running, the navigation
        /// buttons are disabled so the user cannot leave mid-load from the bar.
        /// </summary>
        private void ResetTitleView(bool is_loading) {
            isLoading = is_loading;
            if (is_loading) {
                mTitleView.Text = "讀取中...";
                mBtnMenu.Enabled = false;
                if (mBtnBack != null) {
                    mBtnBack.Enabled = false;
                }
                mBtnList.Enabled = false;
                mBtnQuery.Enabled = false;
                if (mBtnClear != null) {
                    mBtnClear.Enabled = false;
                }
            }
            else {
                // The title depends on the mode. A combination without a branch, such as location
                // with rent, keeps whatever text the title had before, which may still be the
                // loading text.
                if (isFromLivingAreaQuery) {
                    mTitleView.Text = "生活圈搜尋";
                }
                else if (mQueryName == Consts.COND_BY_LOCATION && mQueryType == "sale") {
                    mTitleView.Text = "地圖搜尋";
                }
                else if (mQueryName == Consts.COND_BY_REGION && mQueryType == "sale") {
                    mTitleView.Text = "區域搜尋";
                }
                else if (mQueryName == Consts.COND_BY_REGION && mQueryType == "rent") {
                    mTitleView.Text = "租屋搜尋";
                }
                else if (mQueryName == Consts.COND_BY_LOCATION && mQueryType == "price") {
                    mTitleView.Text = "所在地行情";
                }
                else if (mQueryName == Consts.COND_BY_REGION && mQueryType == "price") {
                    mTitleView.Text = "區域行情";
                }

                mBtnMenu.Enabled = true;
                if (mBtnBack != null) {
                    mBtnBack.Enabled = true;
                }
                mBtnList.Enabled = true;
                mBtnQuery.Enabled = true;
                if (mBtnClear != null) {
                    mBtnClear.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Dispatches on the id of the clicked view. Any exception, including a sender that is not
        /// a View, is printed and the click is otherwise ignored.
        /// </summary>
        private void OnClickListener(object sender, EventArgs e)
        {
            try {
                View v = sender as View;
                switch (v.Id) {
                case Resource.Id.map_bar_radio_button_03:
                    // The menu button toggles the left drawer, and a page view is reported only
                    // when it opens.
                    if (mDrawer.IsDrawerOpen(mMenuView)) {
                        mDrawer.CloseDrawer(mMenuView);
                    }
                    else {
                        mDrawer.OpenDrawer(mMenuView);
                        ((MainApplication)Application).ReportGoogleAnalyticsScreen("SideNavbar", "DrawerLayout");
                    }
                    break;
                case Resource.Id.map_query_list_button:
                    // Leaving during a load marks a redraw for the next start, because the pending
                    // reply will be unsubscribed and lost.
                    if (isLoading) {
                        isOnResumeRefresh = true;
                    }
                    ResetTitleView(false);
                    {
                        string action = "td_app_search_list_icon";
                        string label = "entrance";
                        if (isFromLivingAreaQuery) {
                            ((MainApplication)Application).ReportGoogleAnalyticsEvent(action, label, "生活圈搜尋");
                        }
                        else if (mQueryName == Consts.COND_BY_LOCATION && mQueryType == "sale") {
                            ((MainApplication)Application).ReportGoogleAnalyticsEvent(action, label, "地圖搜尋");
                        } 
                        else if (mQueryName == Consts.COND_BY_REGION && mQueryType == "sale") {
                            ((MainApplication)Application).ReportGoogleAnalyticsEvent(action, label, "買屋搜尋");
                        }
                        else if (mQueryName == Consts.COND_BY_LOCATION && mQueryType == "price") {
                            ((MainApplication)Application).ReportGoogleAnalyticsEvent(action, label, "所在地行情");
                        }
                        else if (mQueryName == Consts.COND_BY_REGION && mQueryType == "price") {
                            ((MainApplication)Application).ReportGoogleAnalyticsEvent(action, label, "區域行情");
                        }
                    }
                    // The list button finishes this activity with the page index as the result, so
                    // the caller shows the list view of the same results.
                    Intent intent = new Intent();
                    intent.PutExtra("page", mPageIndex);
                    SetResult(Result.Ok, intent);
                    Finish();
                    OverridePendingTransition(Resource.Animation.anim_open_list, Resource.Animation.anim_close_list); //out
                    break;
                // Both back button ids lead to the same result, so the left and right back buttons
                // behave alike.
                case Resource.Id.map_bar_back_button:
                case Resource.Id.map_bar_left_back_button:
                    BackHomePage(false);
                    break;
                // A living-area query returns to the caller asking it to query again. Any other
                // query opens ASQueryActivity as a sub-page.
                case Resource.Id.map_query_edit_button:
                    if (isLoading) {
                        isOnResumeRefresh = true;
                    }
                    ResetTitleView(false);
                    if (isFromLivingAreaQuery) {
                        BackHomePage(true);
                    }
                    else {
                        GoQueryPage(false);
                    }
                    break;
                }
            }
            catch (Exception err) {
                System.Console.WriteLine(err);
            }
        }

        private void InitMenuDrawer()
        {
            mDrawer = FindViewById<DrawerLayout>(Resource.Id.map_drawer_layout); //Drawer Layout
            mMenuView = FindViewById<RelativeLayout>(Resource.Id.drawer_menu_layout); //Drawer for Menu
            mMenuListView = FindViewById<ListView>(Resource.Id.drawer_listview); //ListView of Menu

            mMenuListView.Adapter = new ASMenuAdapter(this);
            mMenuListView.ItemClick += OnMenuItemClick;

            // The drawer is locked closed whenever this screen was opened to return to a previous
            // activity, including every living-area query.
            if (isBackToPreActivity) {
                // 搜尋結果的地圖搜尋功能
                mDrawer.SetDrawerLockMode(DrawerLayout.LockModeLockedClosed);
            }
        }

        void OnMenuItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            Console.WriteLine("position = {0}", e.Position);
            //依點選位置切換頁面
            int index = e.Position;
            // Choosing the current page only closes the drawer. Any other index is passed to the
            // application, which handles the page switch.
            if (index == ((MainApplication)Application).CurPageIndex) {
                mDrawer.CloseDrawer(mMenuView);
                return;
            }
            ((MainApplication)Application).OnMenuItemClick(this, index);
        }


        /// <summary>
        /// Without fine-location permission no map is requested. OnRequestPermissionsResult calls
        /// this again once the permission is granted.
        /// </summary>
        private void SetUpMap()
        {
            try
            {
                if (((MainApplication)Application).checkSelfPermission(Android.Manifest.Permission.AccessFineLocation) == false) {
                    return;
                }
                if (mMap == null)
                {
                    // Reset so that the first camera event after the map attaches is treated as
                    // setup and not as a user move.
                    mIsMapReady = false;
                    FragmentManager.FindFragmentById<MapFragment>(Resource.Id.map).GetMapAsync(this);
                }
            }
            catch (Exception err)
            {
                Console.WriteLine(err);
            }
        }

        /// <summary>
        /// Can run more than once, for example after the permission grant clears mMap. Each handler
        /// is removed before it is added, so a repeat does not subscribe it twice.
        /// </summary>
        public void OnMapReady(GoogleMap map)
        {
            Console.WriteLine("OnMapReady");
            mMap = map;
            mMap.MapType = GoogleMap.MapTypeNormal;
            mMap.InfoWindowClick -= OnInfoWindowClick;
            mMap.InfoWindowClick += OnInfoWindowClick;
            mMap.CameraChange -= OnCameraChanged;
            mMap.CameraChange += OnCameraChanged;
            mMap.MarkerClick -= OnMarkerClicked;
            mMap.MarkerClick += OnMarkerClicked;
            mMap.MapClick -= OnMapClick;
            mMap.MapClick += OnMapClick;
            try {
                // Location mode centers on the last known fix. Without one it geocodes the default
                // address and sends a default user query. In both cases it then asks for GPS
                // updates.
                if (mQueryName == Consts.COND_BY_LOCATION) {
                    Location loc = GetCurrentLocation();
                    if (loc == null) {
                        LocateByAddress(Default_Address);
                        string player_id = ((MainApplication)Application).LoadOneSignalPlayerId();
                        //地理位置情報ないので台北市大安で上げる
                        ((MainApplication)Application).DoSetUserQueryRequest(player_id, "台北市", "大安區");
                    }
                    else {
                        LatLng currLocation = new LatLng(loc.Latitude, loc.Longitude);
                        MapMoveAndRequest(currLocation);
                    }
                    //最新の値で更新する
                    mLocationManager.RemoveUpdates(this);
                    // Updates every 2000 ms with a 0 m minimum distance. OnLocationChanged uses
                    // the first fix and then removes the registration.
                    mLocationManager.RequestLocationUpdates(LocationManager.GpsProvider, 2000, 0, this);
                }
                else if (mQueryName == Consts.COND_BY_REGION) {
                    // Region mode centers on the selected county and sends its request from there.
                    DoTransRequest();
                }
            }
            catch (Exception err)
            {
                Console.WriteLine(err);
            }
        }
        
        private void LocateByAddress(string address) {
            // Geocoding runs on a separate thread. Only the map move and the request are sent back
            // to the UI thread, since they touch the map and the views.
            new Thread(async () => {
                try {
                    // Results are requested in Traditional Chinese, and at most one match is asked
                    // for.
                    Geocoder geo = new Geocoder(this, Locale.TraditionalChinese);
                    IList<Android.Locations.Address> addresses = await geo.GetFromLocationNameAsync(address, 1);
                    // With no geocoding match, or no geocoder, the map stays where it is and no
                    // request is sent.
                    if (addresses != null && addresses.Count > 0) {
                        Android.Locations.Address adr = addresses[0];
                        LatLng latlng = new LatLng(adr.Latitude, adr.Longitude);
                        RunOnUiThread(() => {
                            MapMoveAndRequest(latlng);
                        });
                    }
                }
                catch (Exception err) {
                    Console.WriteLine(err);
                }
            }).Start();
        }

        /// <summary>
        /// Centers the map at the current zoom, stores the point in the shared condition and sends
        /// the request. It then records a user query for the point with the flag set to true.
        /// </summary>
        private void MapMoveAndRequest(LatLng latlng)
        {
            mMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(latlng, mZoomLevel));

            // The request reads its coordinates from the shared condition as strings, so they must
            // be written before DoRequst.
            ASRequestManager.Instance().mCondition.latitude = latlng.Latitude.ToString();
            ASRequestManager.Instance().mCondition.longitude = latlng.Longitude.ToString();
            DoRequst();

            // Do User Query
            ((MainApplication)Application).SetUserQueryFromLocation(latlng, true);
        }

        /// <summary>
        /// Chooses the request the same way DoRequst does, but does not bump mRequestTag.
        /// DoTransRequest has already incremented it before calling here.
        /// </summary>
        private void MapMoveAndTransRequest(LatLng latlng, ASCondition cond)
        {
            mMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(latlng, mZoomLevel));
            
            if (cond.transactionType == "sale" || cond.transactionType == "rent") {
                ASRequestManager.Instance().mCondition.latitude = latlng.Latitude.ToString();
                ASRequestManager.Instance().mCondition.longitude = latlng.Longitude.ToString();
                ASRequestManager.Instance().DoHbHouseRequest(mRequestTag, isFromLivingAreaQuery, false);
            }
            else if (cond.transactionType == "price") {
                ASRequestManager.Instance().mCondition.latitude = latlng.Latitude.ToString();
                ASRequestManager.Instance().mCondition.longitude = latlng.Longitude.ToString();
                if (cond.name == Consts.COND_BY_LOCATION) {
                    ASRequestManager.Instance().DoTransactedRequest(mRequestTag);
                }
                else {
                    // Region price queries use the house request with its second argument forced
                    // to true.
                    ASRequestManager.Instance().DoHbHouseRequest(mRequestTag, true, false);
                }
            }
        }

        public void DrawCircle(LatLng latlong) {
            try {
                CircleOptions circleOptions = new CircleOptions();
                circleOptions.InvokeCenter(latlong);
                // The Maps API takes this radius in meters, so the ring spans 500 m around the
                // point with a 4 px stroke.
                circleOptions.InvokeRadius(500);
                circleOptions.InvokeStrokeWidth(4);
                mMap.AddCircle(circleOptions);
            }
            catch (Exception err) {
                Console.WriteLine(err);
            }
        }
        
        public List<ASHbGroup> GetGroups() {
            return mGroups;
        }

        /// <summary>
        /// Locks the title first, then bumps the tag so that only this request's reply is drawn.
        /// sale and rent use the house request. Price uses the transaction request in location mode
        /// and the house request otherwise.
        /// </summary>
        public void DoRequst()
        {
            try {
                ResetTitleView(true);
                GC.Collect();
                mRequestTag += 1;
                ASCondition cond = ASRequestManager.Instance().mCondition;
                if (cond.transactionType == "sale" || cond.transactionType == "rent") {
                    ASRequestManager.Instance().DoHbHouseRequest(mRequestTag, isFromLivingAreaQuery, false);
                }
                else if (cond.transactionType == "price") {
                    if (cond.name == Consts.COND_BY_LOCATION) {
                        ASRequestManager.Instance().DoTransactedRequest(mRequestTag);
                    }
                    else {
                        ASRequestManager.Instance().DoHbHouseRequest(mRequestTag, true, false);
                    }
                }
            }
            catch (Exception err) {
                Console.WriteLine(err);
                // If sending throws, the loading state is cleared so the buttons do not stay
                // disabled.
                ResetTitleView(false);
            }
        }


        /// <summary>
        /// 切換區域更新地圖區域
        /// </summary>
        public void DoTransRequest() {
            // The title is locked and the tag bumped before posting to the UI thread.
            // MapMoveAndTransRequest therefore sends under the tag set here.
            try {
                ResetTitleView(true);
                GC.Collect();
                mRequestTag += 1;
                ASCondition cond = ASRequestManager.Instance().mCondition;
                RunOnUiThread(() => {
                    // A location-named condition has no county to center on, so the loading state
                    // is only cleared.
                    if (cond.name == Consts.COND_BY_LOCATION) {
                        ResetTitleView(false);
                        return;
                    }
                    double lat = 0, lon = 0;
                    // Picks fixed coordinates by county name. A name that is not listed leaves
                    // both values at 0.
                    switch (cond.county) {
                    case "台北市":
                        lat = 25.09108;  lon = 121.55980; break;
                    case "新北市":
                        lat = 24.91571;  lon = 121.67390; break;
                    case "基隆市":
                        lat = 25.10898;  lon = 121.70810; break;
                    case "宜蘭縣":
                        lat = 24.69295;  lon = 121.71950; break;
                    case "桃園市":
                        lat = 24.93759;  lon = 121.21680; break;
                    case "新竹市":
                        lat = 24.80395;  lon = 120.96470; break;
                    case "新竹縣":
                        lat = 24.70328;  lon = 121.12520; break;
                    case "苗栗縣":
                        lat = 24.48927;  lon = 120.94170; break;
                    case "台中市":
                        lat = 24.23321;  lon = 120.94170; break;
                    case "南投縣":
                        lat = 23.83876;  lon = 120.98760; break;
                    case "彰化縣":
                        lat = 23.99297;  lon = 120.48180; break;
                    case "雲林縣":
                        lat = 23.75585;  lon = 120.38970; break;
                    case "嘉義市":
                        lat = 23.47545;  lon = 120.44730; break;
                    case "嘉義縣":
                        lat = 23.45889;  lon = 120.57400; break;
                    case "台南市":
                        lat = 23.14170;  lon = 120.25130; break;
                    case "高雄市":
                        lat = 23.01087;  lon = 120.66600; break;
                    case "屏東縣":
                        lat = 22.54951;  lon = 120.62000; break;
                    case "台東縣":
                        lat = 22.98461;  lon = 120.98760; break;
                    case "花蓮縣":
                        lat = 23.75690;  lon = 121.35420; break;
                    case "澎湖縣":
                        lat = 23.56548;  lon = 119.61510; break;
                    case "金門縣":
                        lat = 24.43679;  lon = 118.31860; break;
                    }
                    // Every listed pair is positive, so this test fails only for a county that is
                    // not listed. That case clears the loading state without sending a request.
                    if (lat > 0 && lon > 0) {
                        LatLng latlng = new LatLng(lat, lon);
                        MapMoveAndTransRequest(latlng, cond);
                    } else {
                        ResetTitleView(false);
                    }
                });
            }
            catch (Exception err) {
                Console.WriteLine(err);
                ResetTitleView(false);
            }
        }

        private void LoadDefaultCondition(string type)
        {
            try {
                // The application builds the condition from the query name, the type and the
                // living-area flag. It replaces the shared condition that every later request
                // reads.
                ASCondition cond = ((MainApplication)Application).LoadCondition(mQueryName, type, isFromLivingAreaQuery);
                cond.page = mPageIndex.ToString();
                ASRequestManager.Instance().mCondition = cond;
            }
            catch (Exception err) {
                // On failure the shared condition keeps its previous value, and mPageIndex is not
                // applied to it.
                Console.WriteLine(err);
            }
        }
        
        /// <summary>
        /// Returns the last known GPS fix, otherwise the last known network fix, otherwise null. An
        /// exception also gives null, which makes OnMapReady fall back to the default address.
        /// </summary>
        private Location GetCurrentLocation() {
            try {
                LocationManager lm = (LocationManager)GetSystemService(Context.LocationService);
                Location gpsLocation = lm.GetLastKnownLocation(LocationManager.GpsProvider);
                if (gpsLocation != null) {
                    return gpsLocation;
                }
                Criteria criteria = new Criteria();
                criteria.Accuracy = Accuracy.Fine;
                return lm.GetLastKnownLocation(LocationManager.NetworkProvider);
            }
            catch (Exception err) {
                Console.WriteLine(err);
                return null;
            }
        }

        /// <summary>
        /// Centers the camera on the mean marker position. For example, markers at (25.0,121.0) and
        /// (25.2,121.4) give (25.1,121.2). With no markers the camera does not move.
        /// </summary>
        private void MoveToCountyRegion()
        {
            try {
                double lat = 0;
                double lon = 0;
                int count = mMarkers.Count;
                if (count == 0) {
                    return;
                }
                foreach (Marker marker in mMarkers) {
                    lat += marker.Position.Latitude;
                    lon += marker.Position.Longitude;
                }
                lat = lat / count;
                lon = lon / count;
                LatLng location = new LatLng(lat, lon);
                mMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(location, mZoomLevel));
            }
            catch(Exception err) {
                Console.WriteLine(err);
            }
        }

        /// <summary>
        /// Centers on the last item of the reply. An empty list leaves the camera alone, and
        /// coordinate text that does not parse throws into the catch with the same result.
        /// </summary>
        private void MoveToCountyRegion2() {
            try {
                double lat = 0;
                double lon = 0;
                int count = mTotalList.Count;
                if (count == 0) {
                    return;
                }
                ASHb item = mTotalList.Last();
                lat = Convert.ToDouble(item.latitude);
                lon= Convert.ToDouble(item.longitude);
                LatLng location = new LatLng(lat, lon);
                mMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(location, mZoomLevel));
            }
            catch (Exception err) {
                Console.WriteLine(err);
            }
        }

        private void OnInfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            try
            {
                Marker marker = e.Marker;
            }
            catch (Exception err)
            {
                Console.WriteLine(err);
            }
        }

        private void Clear()
        {
            try
            {
                // Removes every overlay from the map, and mMarkers is emptied with it so the list
                // does not hold removed markers.
                mMap.Clear();
                mMarkers.Clear();
            }
            catch (Exception err)
            {
                Console.WriteLine(err);
            }
        }

        /// <summary>
        /// Rebuilds all markers from mTotalList for the current camera: it groups the items, clears
        /// the map, then adds one marker per group. Each marker's title is its index, and its
        /// anchor is set to bottom-center so the tip of the icon sits on the position.
        /// </summary>
        private void RefreshAnnotations()
        {
            try {
                mGroups.Clear();
                mGroups = Group();
                Clear();
                int index = 0;
                foreach (ASHbGroup group in mGroups) {
                    Bitmap bitmap = CreateBitmap(group);
                    int width = bitmap.Width;
                    int height = bitmap.Height;
                    Console.WriteLine("bitmap[{0}] = ({1}, {2})", index, width, height);
                    LatLng position = new LatLng(group.position.Latitude, group.position.Longitude);
                    MarkerOptions options = new MarkerOptions()
                        .Anchor(0.5f, 1.0f)
                        .SetPosition(position)
                        .SetTitle(index.ToString())
                        .SetIcon(BitmapDescriptorFactory.FromBitmap(bitmap));
                    Marker marker = mMap.AddMarker(options);
                    mMarkers.Add(marker);
                    // The icon descriptor has been made by this point, so the bitmap is recycled
                    // right away.
                    if (bitmap != null) {
                        bitmap.Recycle();
                    }
                    index += 1;
                }
            }
            catch (Exception err) {
                Console.WriteLine(err);
            }

            // Runs even after an exception, so the loading state always ends here.
            ResetTitleView(false);
        }

        /// <summary>
        /// Renders the marker layout into a bitmap. A shop group shows the red tip. A single item
        /// shows price and floor space. Several items show the green tip with their count. An empty
        /// non-shop group, or any failure, returns null.
        /// </summary>
        private Bitmap CreateBitmap(ASHbGroup group) {
            try {
                View view = null;
                LayoutInflater mInflater = GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
                view = mInflater.Inflate(Resource.Layout.marker_view, null);
                View tipMark = view.FindViewById(Resource.Id.marker_tip_mark);
                View tipGreen = view.FindViewById(Resource.Id.marker_tip_green);
                View tipRed = view.FindViewById(Resource.Id.marker_tip_red);
                if (group.type == Consts.GROUP_BY_HBSHOP) {
                    tipMark.Visibility = ViewStates.Gone;
                    tipGreen.Visibility = ViewStates.Gone;
                    tipRed.Visibility = ViewStates.Visible;
                }
                else {
                    int count = group.groups.Count;
                    if(count == 0) {
                        return null;
                    }
                    else if(count == 1) {
                        tipMark.Visibility = ViewStates.Visible;
                        tipGreen.Visibility = ViewStates.Gone;
                        tipRed.Visibility = ViewStates.Gone;
                        TextView text = (TextView)view.FindViewById(Resource.Id.marker_tip_text);
                        if (mQueryType == "sale" || mQueryType == "rent") {
                            // The element type follows the query type: houses for sale or rent,
                            // and transactions for price. The as cast gives null on a mismatch.
                            ASHbHouse item = group.groups.First<ASHb>() as ASHbHouse;
                            text.Text = item.totalPrice + "\n" + item.floorSpace;
                        }
                        else if (mQueryType == "price"){
                            ASTransaction item = group.groups.First<ASHb>() as ASTransaction;
                            text.Text = item.price + "\n" + item.floorSpace;
                        }
                    }
                    else {
                        tipMark.Visibility = ViewStates.Gone;
                        tipGreen.Visibility = ViewStates.Visible;
                        tipRed.Visibility = ViewStates.Gone;
                        TextView text = (TextView)view.FindViewById(Resource.Id.marker_tip_text2);
                        text.Text = count.ToString();
                    }
                }
                view.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                
                // A measure spec of 0 means unspecified mode with size 0, so the view reports its
                // natural wrap-content size.
                int widthMeasureSpec = 0, heightMeasureSpec = 0;
                view.Measure(widthMeasureSpec, heightMeasureSpec);
                // Laid out at the measured size, which the bitmap below is sized from too.
                view.Layout(0, 0, view.MeasuredWidth, view.MeasuredHeight);
                Console.WriteLine("-view = ({0}, {1})", view.MeasuredWidth, view.MeasuredHeight);
                // Argb4444 stores each pixel in 16 bits.
                Bitmap bitmap = Bitmap.CreateBitmap(view.MeasuredWidth, view.MeasuredHeight, Bitmap.Config.Argb4444);
                Console.WriteLine("-bitmap = ({0}, {1})", bitmap.Width, bitmap.Height);
                Canvas canvas = new Canvas(bitmap);
                view.Draw(canvas);
                return bitmap;
            }
            catch (Exception err) {
                Console.WriteLine(err);
                return null;
            }
        }

        /// <summary>
        /// Greedy clustering in screen pixels. It takes the first remaining item, groups every
        /// remaining item within 250 px of it, removes that group, and repeats. Items at (100,100)
        /// and (250,300) px are 250 apart and join. One at (400,100) is 300 away from the first and
        /// starts its own group.
        /// </summary>
        public List<ASHbGroup> Group() {
            List<ASHbGroup> array = new List<ASHbGroup>();
            // Returns no groups at all, not even shop groups, when the reply is empty.
            if(mTotalList.Count == 0) {
                return array;
            }
            try {
                // Distribution show stores
                if(ASRequestManager.Instance().mCondition.showStore) {
                    // Each shop in the list is cast to ASHbStore and becomes a single-item group,
                    // placed before the item groups.
                    List<ASHb> shopList = ASRequestManager.Instance().GetShopList();
                    foreach(ASHbStore store in shopList) {
                        ASHbGroup group = new ASHbGroup();
                        group.type = Consts.GROUP_BY_HBSHOP;
                        group.groups.Add(store);
                        group.calculateCenter();
                        array.Add(group);
                    }
                }
                // distributions areas
                List<ASHb> items = new List<ASHb>(mTotalList);
                while(items.Count > 0) {
                    ASHb item = items[0];
                    // 座標異常してデータはスキプする
                    if(item.latitude == "" || item.longitude == "") {
                        // Items with empty coordinate text are dropped here and never reach the
                        // projection.
                        items.RemoveAt(0);
                        continue;
                    }
                    // Coordinate text that is not empty but fails to parse throws to the outer
                    // catch. That ends grouping and returns the groups built so far.
                    double itemLat = Convert.ToDouble(item.latitude);
                    double itemLon= Convert.ToDouble(item.longitude);
                    LatLng itemLoc = new LatLng(itemLat, itemLon);
                    // 座標を表示視点に座標に変換する
                    var itemPt = mMap.Projection.ToScreenLocation(itemLoc);
                    // divide group
                    ASHbGroup group = new ASHbGroup();
                    // The group type is chosen by runtime class name. Items of any other class
                    // leave the type at its default.
                    string typename = item.GetType().Name;
                    if(typename == "ASHbHouse") {
                        group.type = Consts.GROUP_BY_SALE;
                    }
                    else if(typename == "ASTransaction") {
                        group.type = Consts.GROUP_BY_TRANSACTION;
                    }
                    // グループの範囲内で物件を検索する
                    foreach(ASHb pin in items) {
                        try {
                            double latitude = Convert.ToDouble(pin.latitude);
                            double longitude = Convert.ToDouble(pin.longitude);
                            LatLng location = new LatLng(latitude, longitude);
                            // 表示視点に座標に変換する
                            var pinPt = mMap.Projection.ToScreenLocation(location);
                            int diffX = Math.Abs(itemPt.X - pinPt.X);
                            int diffY = Math.Abs(itemPt.Y - pinPt.Y);
                            double distance = Math.Sqrt(diffX * diffX + diffY * diffY);
                            if(distance <= 250) {
                                group.groups.Add(pin);
                            }
                        }
                        catch(Exception err) {
                            Console.WriteLine(err);
                        }
                    }
                    if(group.groups.Count > 0) {
                        group.calculateCenter();
                        array.Add(group);
                    }
                    // groupセットを削除する
                    items = items.Except(group.groups).ToList();
                }
            }
            catch(Exception err) {
                Console.WriteLine(err);
            }
            return array;
        }

        /// <summary>
        /// Both house lists share mAdapter01, so the clicked position indexes that adapter's
        /// current list.
        /// </summary>
        void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try {
                ResetTitleView(false);
                int index = e.Position;
                List<ASHb> list = mAdapter01.GetList();
                // The list is cast to houses because only the sale and rent lists carry this
                // handler. The whole list is stored on the application for the detail page.
                ASHbHouse item = (ASHbHouse)list[index];
                ((MainApplication)Application).mHouseDetailSimilarArray = list;
                
                Intent intent = new Intent(this, typeof(ASHouseDetailWebActivity));
                intent.PutExtra("HouseID", item.uid);
                intent.PutExtra("HouseTotalPrice", item.totalPrice);
                intent.PutExtra("CurrentIndex", index);
                // The detail page's previous page is this screen's now_page.
                intent.PutExtra("prev_page", Intent.GetStringExtra("now_page"));//再来は現画面から表示画面へ
                intent.PutExtra("now_page", Consts.kBdScreenHouseDetail);
                StartActivity(intent);
                OverridePendingTransition(Resource.Animation.anim_open_sub, Resource.Animation.anim_close_sub);
            }
            catch (Exception err) {
                Console.WriteLine(err);
            }
        }

        /// <summary>
        /// Every camera change hides the open lists. The first change after map setup only sets
        /// mIsMapReady.
        /// </summary>
        private void OnCameraChanged(object sender, GoogleMap.CameraChangeEventArgs e)
        {
            try {
                Console.WriteLine("OnCameraChanged = {0}", e.Position.Zoom);
                HideAllListViews();
                if (!mIsMapReady) {
                    mIsMapReady = true;
                    return;
                }
                var zoomLever = e.Position.Zoom;
                // Zoom levels are compared as strings. For example, 15 and 15.5 differ, so the
                // items are regrouped for the new scale without a new request.
                if (zoomLever.ToString() != mZoomLevel.ToString()) {
                    Console.WriteLine("=== Zoom Map ===");
                    mZoomLevel = zoomLever;
                    RefreshAnnotations();
                }
                else {
                    Console.WriteLine("=== Drag Map ===");
                    // Drags trigger a new request only in location mode. Region mode keeps its
                    // results when dragged.
                    if (mQueryName == Consts.COND_BY_LOCATION) {
                        // 画面上currポイントを表示視点に座標に変換する
                        var currPt = mMap.Projection.ToScreenLocation(mCurrentLocation);
                        // 画面上ポイントを表示視点に座標に変換する
                        var targetPt = mMap.Projection.ToScreenLocation(e.Position.Target);
                        int diffX = Math.Abs(currPt.X - targetPt.X);
                        int diffY = Math.Abs(currPt.Y - targetPt.Y);
                        // 距離差を計算する
                        double distance = Math.Sqrt(diffX * diffX + diffY * diffY);
                        // 距離差の判定基準値 = 画面横のピクセル値と地図が移動距離比を測定する)
                        float threshold = Resources.DisplayMetrics.WidthPixels * 0.1f;
                        Console.WriteLine("diff = {0}", distance);
                        // The reference point moves only on a reload, so several short drags add up
                        // to one.
                        if(distance <= threshold) {
                            return;
                        } else {
                            Console.WriteLine("=== Reload Map ===");
                            // The new target becomes the reference point and the request
                            // coordinates. A user query is recorded with the flag false, unlike
                            // MapMoveAndRequest.
                            mCurrentLocation = e.Position.Target;
                            ASRequestManager.Instance().mCondition.latitude = e.Position.Target.Latitude.ToString();
                            ASRequestManager.Instance().mCondition.longitude = e.Position.Target.Longitude.ToString();
                            DoRequst();
                            LatLng currLocation = new LatLng(e.Position.Target.Latitude, e.Position.Target.Longitude);
                            // Do User Query
                            ((MainApplication)Application).SetUserQueryFromLocation(currLocation, false);
                        }                
                    }
                }
            }
            catch (Exception err) {
                Console.WriteLine(err);
            }
        }

        private void OnMarkerClicked(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            try {
                Console.WriteLine("OnMarkerClicked = {0}", e.Marker.Title);
                // Marker titles hold the group index set in RefreshAnnotations. A title that does
                // not parse throws into the catch.
                int index = Convert.ToInt32(e.Marker.Title);
                if(index < 0) {
                    return;
                }
                ASHbGroup group = mGroups[index];
                int count = group.groups.Count();
                // Shop markers open no list.
                if(group.type != Consts.GROUP_BY_HBSHOP) {
                    if (mQueryType == "sale" || mQueryType == "rent") {
                        if (count == 0) {
                            //何もしない
                        }
                        else if (count == 1) {
                            // One item uses the single-item list and several items use the
                            // multi-item list. Both lists are fed from mAdapter01 below.
                            mListView01.Visibility = ViewStates.Visible;
                            mListView02.Visibility = ViewStates.Gone;
                        }
                        else if (count > 1) {
                            mListView01.Visibility = ViewStates.Gone;
                            mListView02.Visibility = ViewStates.Visible;
                            mListView02.SmoothScrollToPosition(0);
                        }
                        mAdapter01.SetList(group.groups);
                        mAdapter01.NotifyDataSetChanged();
                        if (isFromLivingAreaQuery) {
                            ((MainApplication)Application).ReportGoogleAnalyticsScreen("LifeCircleMapList", "ASMapActivity");
                        }
                        else if (mQueryName == Consts.COND_BY_LOCATION) {
                            ((MainApplication)Application).ReportGoogleAnalyticsScreen("MapSearchMapList", "ASMapActivity");
                        }
                        else if (mQueryName == Consts.COND_BY_REGION) {
                            ((MainApplication)Application).ReportGoogleAnalyticsScreen("RegSearchMapList", "ASMapActivity");
                        }
                    }
                    else if (mQueryType == "price") {
                        // Price groups always use the transaction list, whatever their size.
                        mListView03.Visibility = ViewStates.Visible;
                        mListView03.SmoothScrollToPosition(0);
                        mAdapter02.SetList(group.groups);
                        mAdapter02.NotifyDataSetChanged();
                    }
                }
            }
            catch (Exception err) {
                Console.WriteLine(err);
            }
        }

        /// <summary>
        /// A tap on the map outside a marker closes any open result list.
        /// </summary>
        private void OnMapClick(object sender, GoogleMap.MapClickEventArgs e)
        {
            HideAllListViews();
        }

        private void HideAllListViews()
        {
            try {
                mListView01.Visibility = ViewStates.Gone;
                mListView02.Visibility = ViewStates.Gone;
                mListView03.Visibility = ViewStates.Gone;
            }
            catch (Exception err) {
                Console.WriteLine(err);
            }
        }
        
        
        /// <summary>
        /// grantResults and permissions are walked in parallel with the counter i, so each result
        /// is matched to the permission at the same index.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) {
            int i = 0;
            foreach (var result in grantResults) {
                if (result == Permission.Granted) {
                    if (permissions[i] == Android.Manifest.Permission.AccessFineLocation) {
                        // Clearing mMap makes SetUpMap request the map again. That reruns
                        // OnMapReady, which centers the map and starts location updates now that
                        // access is granted.
                        mMap = null;
                        SetUpMap();
                    }
                    if (permissions[i] == Android.Manifest.Permission.ReadPhoneState) {
                        // Sends the page-view report that OnCreate skipped because the permission
                        // was missing then.
                        BigData bd = new BigData(Consts.kBdLogType_PageView, "");
                        bd.prev_page = Intent.GetStringExtra("prev_page");
                        bd.now_page = Intent.GetStringExtra("now_page");
                        ((MainApplication)Application).ReportBigData(bd);
                    }
                }
                i++;
            }
        }
        
        // implements onLocationChanged
        public void OnLocationChanged(Location location) {
            try {
                mMap.MapType = GoogleMap.MapTypeNormal;
                // Each handler is removed first, so one added in OnMapReady is not added twice.
                mMap.InfoWindowClick -= OnInfoWindowClick;
                mMap.InfoWindowClick += OnInfoWindowClick;
                mMap.CameraChange -= OnCameraChanged;
                mMap.CameraChange += OnCameraChanged;
                mMap.MarkerClick -= OnMarkerClicked;
                mMap.MarkerClick += OnMarkerClicked;
                mMap.MapClick -= OnMapClick;
                mMap.MapClick += OnMapClick;
                // The first fix re-centers the map and sends a request with a new tag. A reply to
                // the earlier request from OnMapReady is then ignored.
                LatLng currLocation = new LatLng(location.Latitude, location.Longitude);
                MapMoveAndRequest(currLocation);
                // Updates are removed after one fix, so later movement of the device does not move
                // the map.
                mLocationManager.RemoveUpdates(this);
            }
            catch (Exception err) {
                Console.WriteLine(err);
            }
        }

        /// <summary>
        /// Provider changes are only logged. The map does not react to a provider being switched on
        /// or off.
        /// </summary>
        public void OnProviderDisabled(string provider) {
            Console.WriteLine(provider);
        }

        public void OnProviderEnabled(string provider) {
            Console.WriteLine(provider);
        }

        /// <summary>
        /// Only the provider name is logged; the status and extras are ignored.
        /// </summary>
        public void OnStatusChanged(string provider, [GeneratedEnum] Android.Locations.Availability status, Bundle extras) {
            Console.WriteLine(provider);
        }
        
    }
}
