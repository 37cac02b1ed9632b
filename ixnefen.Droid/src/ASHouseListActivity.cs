/*
 * Lists search results for houses or price transactions, searched by location or by region in
 * sale, rent or price mode taken from the intent extras, and drives each fetch through the shared
 * condition in ASRequestManager.Instance().mCondition. OnCreate builds the views and loads a
 * default condition into that shared object. Requests run asynchronously, and their results return
 * as MessagingCenter messages, which OnResume subscribes to and OnPause removes. The result
 * handler replaces mTotalList, refreshes whichever adapter is active and, in paged modes, reads
 * the paging totals from the last item. Trips to the query and map screens use request codes and
 * flags such as isBackFromMap and isBackFromHouseDetail, which the next OnResume reads to decide
 * whether to fetch again, locate again or navigate on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Runtime;
using Android.Provider;
using Android.Widget;

using Com.OneSignal;

using Java.Util;
using Java.Lang;
using AndroidX.DrawerLayout.Widget;

using Newtonsoft.Json;

namespace ixnefen.Droid
{
    /// <summary>
    /// Also implements ILocationListener, so the LocationManager delivers GPS fixes straight to
    /// OnLocationChanged on this activity.
    /// </summary>
    [Activity(Label = "ASHouseListActivity", ScreenOrientation=ScreenOrientation.Portrait)]
    public class ASHouseListActivity : Activity, ILocationListener
    {
        /// <summary>
        /// Passed to StartActivityForResult by GoQueryPage and matched in OnActivityResult. It must
        /// differ from REQUEST_CODE_FROM_MAP, or the two result branches cannot be told apart.
        /// </summary>
        private static int REQUEST_CODE_FROM_QUERY = 1001;
        /// <summary>
        /// Used by GoMapPage. A result with this code either finishes this screen or carries a page
        /// number back from the map.
        /// </summary>
        private static int REQUEST_CODE_FROM_MAP = 1002;

        /// <summary>
        /// Replaced whole by each N_GET_HOUSES_OK message. Sorting starts from this list, and in
        /// paged modes its last element supplies the page totals.
        /// </summary>
        public List<ASHb> mTotalList = new List<ASHb>();

        /// <summary>
        /// Incremented by DoRequest and DoTransRequest before each request and passed to the
        /// request manager, so the first request carries tag 1.
        /// </summary>
        int mRequestTag = 0;
        /// <summary>
        /// Gates the first-time fetch path in OnResume. It stays true only on the app's first
        /// launch without fine-location permission, so that path runs again on the next resume, for
        /// example after the permission prompt closes.
        /// </summary>
        bool mIsFirst = true;
        /// <summary>
        /// Stays true until GoQueryPage first runs. While it is true, OnResume in location mode
        /// starts location updates.
        /// </summary>
        bool isFirstGoQueryPage = true;

        /// <summary>
        /// ReportGAOnScreen compares this against fixed title strings, so those strings must match
        /// the ones ResetTitleView assigns.
        /// </summary>
        private string mTitle = "地圖搜尋";
        /// <summary>
        /// Overwritten in OnCreate from the "query_name" extra. It selects the location or region
        /// branches throughout the class.
        /// </summary>
        private string mQueryName = Consts.COND_BY_LOCATION;
        /// <summary>
        /// The code handles the values "sale", "rent" and "price". Any other value creates no
        /// adapter in InitListView.
        /// </summary>
        private string mQueryType = "sale";

        // Title view
        private TextView mNumTextView;
        /// <summary>
        /// Shows mTotalPageCount. It is updated only in paged modes, by ReloadTopTextView.
        /// </summary>
        private TextView mPageNumTextView;
        // Listview
        private ListView mListView;
        /// <summary>
        /// Created only for "sale" or "rent". It is left null in "price" mode, so callers check the
        /// query type or null before use.
        /// </summary>
        private ASHouseListAdapter mAdapter01;
        /// <summary>
        /// Created only for "price". These rows have no click handler attached.
        /// </summary>
        private ASMapTransactionAdapter mAdapter02;
        // Sort view
        private View mSortView;
        /// <summary>
        /// Supplies both the sort row titles and the sort mode strings passed to OrderBy. Row 0's
        /// title resets the sort button after each fetch.
        /// </summary>
        private ASSortAdapter mSortAdapter;
        // Page view
        private View mPageView;
        /// <summary>
        /// Rebuilt from mTotalPageCount after each result. Its rows map to page numbers as position
        /// + 1.
        /// </summary>
        private ASPageAdapter mPageAdapter;
        /// <summary>
        /// Page bar in the title area. ResetTitleView makes it visible only for the living-area,
        /// region-sale and region-rent modes.
        /// </summary>
        private LinearLayout mPageTopView;

        // Top buttons
        private Button mBtnSortInTop;
        private Button mBtnPageInTop;
        private ImageButton mBtnMap;
        private ImageButton mBtnQuery;
        
        // Global menu
        private DrawerLayout mDrawer;
        private RelativeLayout mMenuView;
        private ListView mMenuListView;
        private ImageButton mBtnMenu;
        private ImageButton mBtnBack;

        // isFromLivingAreaQuery
        bool isFromLivingAreaQuery = false;

        /// <summary>
        /// Forced true for living-area queries and forwarded to the map screen. When combined with
        /// isFromLivingAreaQuery, it shows a back button instead of the menu button.
        /// </summary>
        public bool isBackToPreActivity = false;
        /// <summary>
        /// Set from the intent and again by GoMapPage. OnResume reads it to refetch or reopen the
        /// map, then clears it.
        /// </summary>
        public bool isBackFromMap = false;
        /// <summary>
        /// Set when a house row is opened, so the next OnResume skips restarting location updates
        /// once and then clears it.
        /// </summary>
        public bool isBackFromHouseDetail = false;

        bool isLoading = false;

        // Location
        private LocationManager mLocationManager;
        /// <summary>
        /// Geocoded by StartUpdateUserLocation when no last known location exists, so location mode
        /// still gets results.
        /// </summary>
        private const string Default_Address = "台北市大安區示範路一段100號";
        /// <summary>
        /// Filled from the last result item in paged modes. It is shown instead of the list length
        /// because a page holds only part of the total.
        /// </summary>
        protected int mTotalCountByPage = 0;
        /// <summary>
        /// Zero until the first paged result arrives. While it is zero, the page picker button does
        /// nothing.
        /// </summary>
        protected int mTotalPageCount = 0;
        protected int mPageIndex = 0;
        /// <summary>
        /// Never reset to false in this class. ResetTitleView turns it on for paged modes, and it
        /// then selects the paging totals over the list length for the count text.
        /// </summary>
        protected bool isShowPageView = false;

        /// <summary>
        /// Order matters here. The title and navigation buttons, the sort and page views and the
        /// list must all exist before ResetTitleView enables them and the result handler touches
        /// them, and the default condition must be loaded into the shared request manager before
        /// any request starts.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.acty_hlist);

            // From data
            mQueryName = this.Intent.GetStringExtra("query_name");
            // A missing extra falls back to location search.
            if(mQueryName == null)
            {
                mQueryName = Consts.COND_BY_LOCATION;
            }
            mQueryType = this.Intent.GetStringExtra("query_type");
            if(mQueryType == null)
            {
                // A missing extra falls back to sale mode.
                mQueryType = "sale";
            }
            isBackToPreActivity = this.Intent.GetBooleanExtra("isBackToPreActivity", false);
            isFromLivingAreaQuery = Intent.GetBooleanExtra("isFromLivingAreaQuery", false);
            // A living-area query always returns to the screen that opened it, not to the menu.
            if(isFromLivingAreaQuery)
            {
                isBackToPreActivity = true;
            }
            isBackFromMap = this.Intent.GetBooleanExtra("isBackFromMap", false);
            // Kept for the location requests that StartUpdateUserLocation registers and that
            // OnStop and OnLocationChanged remove.
            mLocationManager = (LocationManager)this.GetSystemService(LocationService);

            // InitNavigationBarItems reads isBackToPreActivity and isFromLivingAreaQuery, so it
            // must run after both are set above.
            InitNavigationBarItems();
            InitMenuDrawer();
            InitSortView(mQueryType);
            InitPageView();
            // InitListView runs before ResetTitleView, so isShowPageView is still false here and
            // the count text starts as mTotalList.Count, which is 0.
            InitListView();

            // Replaces the shared condition with the saved default for this query name, type and
            // living-area flag.
            LoadDefaultCondition(mQueryType);
            // Sets the mode title and, for paged modes, turns on isShowPageView and the page bar.
            ResetTitleView(false);

            MainApplication mainApp = (MainApplication)this.Application;
            // Marks the app as ready, then asks the application to request its runtime permissions
            // from this activity.
            mainApp.mIsAppReady = true;
            mainApp.requestPermissions(this);

            // The page-view log is sent only when the phone-state permission is already granted.
            bool canReadDeviceId = mainApp.checkSelfPermission(Android.Manifest.Permission.ReadPhoneState);
            if(canReadDeviceId)
            {
                BigData bigData = new BigData(Consts.kBdLogType_PageView, "");
                // The previous and current page names come from the extras of the intent that
                // opened this screen.
                bigData.prev_page = Intent.GetStringExtra("prev_page");
                bigData.now_page = Intent.GetStringExtra("now_page");
                mainApp.ReportBigData(bigData);
            }
        }

        /// <summary>
        /// Subscribes to the store-version messages here and removes them in OnStop, so the
        /// subscription lasts only while the activity is started.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            // A version string from the store is compared with the installed version, and an
            // update dialog may appear.
            Xamarin.Forms.MessagingCenter.Subscribe<ASRequestManager, string>(this, Consts.N_GET_GREATE_HOME_VERSION_FROM_GOOGLE_PLAY_STORE_OK, (sender, data) => {
                CheckAppVersionToUpdate(data);
            });
            // A failed version lookup is received and ignored.
            Xamarin.Forms.MessagingCenter.Subscribe<ASRequestManager>(this, Consts.N_GET_GREATE_HOME_VERSION_FROM_GOOGLE_PLAY_STORE_FAILED, (arg1) => {
                
            });
        }

        /// <summary>
        /// Refreshes the visible rows, registers the result handlers and then runs the arrival
        /// logic, which depends on where the user came back from.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            // For refresh favorite icon
            if(mAdapter01 != null)
            {
                // Rebinding the rows refreshes favourite icons that may have changed on another
                // screen.
                mAdapter01.NotifyDataSetChanged();
                ReloadTopTextView(mTotalList);
            }
            if(mAdapter02 != null)
            {
                mAdapter02.NotifyDataSetChanged();
                ReloadTopTextView(mTotalList);
            }

            MainApplication mainApp = (MainApplication)this.Application;
            // Register message center
            Xamarin.Forms.MessagingCenter.Subscribe<ASRequestManager, List<ASHb>>(this, Consts.N_GET_HOUSES_OK, (arg1, list) => {
                // A new list arrives unsorted by this screen, so the sort button goes back to the
                // first sort title.
                mBtnSortInTop.Text = mSortAdapter.GetTitle(0);
                mTotalList = list;
                
                ReloadSortAdapter(mTotalList);

                // An empty result shows an alert and leaves the paging values as they were.
                if(mTotalList.Count == 0)
                {
                    ((MainApplication)this.Application).ShowInfoAlert(this, "搜尋到0物件");
                }
                else
                {
                    if(isShowPageView)
                    {
                        // The paging totals ride on the last item, which is cast to ASHbHouse. For
                        // example, a last item with totalCount 120, totalPage 6 and page 2 shows
                        // 120, 6 and "第 2 頁" after ReloadTopTextView.
                        ASHbHouse last = (ASHbHouse)mTotalList[mTotalList.Count - 1];
                        mTotalCountByPage = last.totalCount;
                        mTotalPageCount = last.totalPage;
                        mPageIndex = last.page;
                    }
                }
                
                // Rebuilds the page picker rows from mTotalPageCount, so the picker always matches
                // the latest result.
                ReloadPageAdapter();
                ReloadTopTextView(mTotalList);

                // Restores the mode title and re-enables the buttons that DoRequest disabled.
                ResetTitleView(false);
                ProgressDialogUtil.Dismiss();
            });
            // On failure, mTotalList and the adapters stay unchanged. Only the loading state and
            // the dialog are undone.
            Xamarin.Forms.MessagingCenter.Subscribe<ASRequestManager>(this, Consts.N_GET_HOUSES_FAILED, (arg1) => {
                ResetTitleView(false);
                ProgressDialogUtil.Dismiss();
            });

            // When the application holds additional data, it opens the screen that data specifies,
            // and none of the fetch logic below runs.
            Dictionary<string, object> dict = mainApp.mAdditionalData;
            if(dict == null)
            {
                if (mIsFirst)
                {
                    // Keeps mIsFirst true only on the first launch while fine-location permission
                    // is still missing, so this branch runs again on the next resume.
                    if(mainApp.mIsFirstLaunchHomePage && !mainApp.checkSelfPermission(Android.Manifest.Permission.AccessFineLocation))
                    {
                        mIsFirst = true;
                    }
                    else
                    {
                        mIsFirst = false;
                    }

                    if (!isFromLivingAreaQuery)
                    {
                        // Region searches fetch immediately for sale or rent. For price, the query
                        // screen opens first so the user can pick an address.
                        if (mQueryName == Consts.COND_BY_REGION)
                        {
                            ASCondition condition = ASRequestManager.Instance().mCondition;
                            if (condition.transactionType == "sale" || condition.transactionType == "rent")
                            {
                                CallIxneFenRequest();
                            }
                            else if (condition.transactionType == "price")
                            {
                                GoQueryPage(true);
                                // Returns early, so the location, analytics and version steps
                                // below are skipped until the query screen comes back.
                                return;
                            }
                        }
                    }
                    else if (isFromLivingAreaQuery)
                    {
                        // A living-area query that came back from the map reopens the map, and the
                        // return skips the rest of the resume.
                        if (isBackFromMap)
                        {
                            GoMapPage();
                            return;

                        }
                        else
                        {
                            CallIxneFenRequest();
                        }
                    }
                }
                else
                {
                    // On later resumes in region mode, a return from the map refetches, because
                    // OnActivityResult may have stored a new page in the condition.
                    if (isBackFromMap && mQueryName == Consts.COND_BY_REGION)
                    {
                        CallIxneFenRequest();
                    }
                }

                // Location mode restarts location updates on the first visit or after the map, but
                // not on the resume that follows a house detail screen.
                if (mQueryName == Consts.COND_BY_LOCATION)
                {
                    // Back from map
                    if(isBackFromMap || isFirstGoQueryPage)
                    {
                        if(!isBackFromHouseDetail)
                        {
                            StartUpdateUserLocation();
                        }
                    }
                    // The detail flag is cleared here, so only a single resume after the detail
                    // screen skips relocation.
                    isBackFromHouseDetail = false;
                }

                // Cleared so the next resume without a map trip does not act as a return from the
                // map.
                isBackFromMap = false;
                ReportGAOnScreen();

                // Launch app
                if(mainApp.mIsFirstLaunchHomePage)
                {
                    mainApp.mIsFirstLaunchHomePage = false;

                    // The user can turn off update reminders. When they are off, the store is not
                    // queried.
                    bool isUpdateVersionNoRemind = mainApp.LoadIsUpdateVersionNoRemind();
                    if(!isUpdateVersionNoRemind)
                    {
                        mainApp.DoGetIxneFenVersionFromGooglePlayStore(this.PackageName);
                    }
                }

                mainApp.CheckIsGetSettingsRequest();
            }
            else
            {
                mainApp.OpenSpecifyVC();
            }
        }

        /// <summary>
        /// Removes the result subscriptions added in OnResume and puts the title and buttons back
        /// to their non-loading state.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            
            // Unregister message center
            Xamarin.Forms.MessagingCenter.Unsubscribe<ASRequestManager, List<ASHb>>(this, Consts.N_GET_HOUSES_OK);
            Xamarin.Forms.MessagingCenter.Unsubscribe<ASRequestManager>(this, Consts.N_GET_HOUSES_FAILED);
            
            ResetTitleView(false);
        }

        /// <summary>
        /// Removes the version subscriptions added in OnStart and stops GPS updates while the
        /// screen is not visible.
        /// </summary>
        protected override void OnStop() 
        {
            base.OnStop();
            
            Xamarin.Forms.MessagingCenter.Unsubscribe<ASRequestManager, string>(this, Consts.N_GET_GREATE_HOME_VERSION_FROM_GOOGLE_PLAY_STORE_OK);
            Xamarin.Forms.MessagingCenter.Unsubscribe<ASRequestManager>(this, Consts.N_GET_GREATE_HOME_VERSION_FROM_GOOGLE_PLAY_STORE_FAILED);

            mLocationManager.RemoveUpdates(this);
        }

        /// <summary>
        /// Only results with Result.Ok are handled. Cancelled returns from the query or map screen
        /// change nothing.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnumAttribute] Result resultCode, Intent data) 
        {
            if(resultCode == Result.Ok) 
            {
                if(requestCode == REQUEST_CODE_FROM_QUERY)
                {
                    // When the query screen reports a new query, the search runs again for the
                    // current mode, with location mode locating first.
                    bool isQuery = data.GetBooleanExtra("isQuery", false);
                    if(isQuery)
                    {
                        if(mQueryName == Consts.COND_BY_LOCATION)
                        {
                            StartUpdateUserLocation();
                        }
                        else if(mQueryName == Consts.COND_BY_REGION)
                        {
                            CallIxneFenRequest();
                        }
                    }
                }
                else if(requestCode == REQUEST_CODE_FROM_MAP)
                {
                    if(data != null)
                    {
                        // With "isBackHome", this screen finishes as well, passing the map's query
                        // flag up as "isBackFromMap" to whatever started it.
                        bool goHome = data.GetBooleanExtra("isBackHome", false);
                        if(goHome)
                        {
                            bool isQuery = data.GetBooleanExtra("isQuery", false);

                            Intent intent = new Intent();
                            intent.PutExtra("isBackFromMap", isQuery);
                            this.SetResult(Result.Ok, intent);
                            Finish();
                            OverridePendingTransition(Resource.Animation.anim_left_right_in, Resource.Animation.anim_left_right_out);
                        }
                        else
                        {
                            // Otherwise the page chosen on the map is stored in the shared
                            // condition, with 1 as the default. The refetch happens in the
                            // OnResume that follows, through the region branch.
                            mPageIndex = data.GetIntExtra("page", 1);
                            ASRequestManager.Instance().mCondition.page = mPageIndex.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The Back key finishes with the slide-out animation and returns false. Every other key
        /// goes to the base handler.
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if(e.KeyCode == Keycode.Back)
            {
                this.Finish();
                OverridePendingTransition(Resource.Animation.anim_left_right_in, Resource.Animation.anim_left_right_out);
                return false;
            }
            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// Chooses the analytics screen name from mTitle and mQueryType. Rent titles and the
        /// loading title match no branch and report nothing.
        /// </summary>
        private void ReportGAOnScreen()
        {
            try
            {
                if (mTitle == "生活圈搜尋")
                {
                    ((MainApplication)this.Application).ReportGoogleAnalyticsScreen("LifeCircleList", "ASHouseListActivity");
                }
                else
                {
                    if (mQueryType == "sale")
                    {
                        if (mTitle == "地圖搜尋")
                        {
                            ((MainApplication)this.Application).ReportGoogleAnalyticsScreen("MapSearchList", "ASHouseListActivity");
                        }
                        if(mTitle == "區域搜尋")
                        {
                            ((MainApplication)this.Application).ReportGoogleAnalyticsScreen("RegSearchList", "ASHouseListActivity");
                        }
                    }
                    else if (mQueryType == "price")
                    {
                        if (mTitle == "所在地行情")
                        {
                            ((MainApplication)this.Application).ReportGoogleAnalyticsScreen("LocationPriceList", "ASHouseListActivity");
                        }
                        if(mTitle == "區域行情")
                        {
                            ((MainApplication)this.Application).ReportGoogleAnalyticsScreen("RegPriceList", "ASHouseListActivity");
                        }
                    }
                }
            }
            catch(System.Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Sends a request according to name and type: location goes to DoRequest, region sale or
        /// rent goes to DoTransRequest, and region price goes to DoRequest. Any other combination
        /// sends nothing.
        /// </summary>
        private void CallIxneFenRequest()
        {
            if (mQueryName == Consts.COND_BY_LOCATION)
            {
                DoRequest();
            }
            else if (mQueryName == Consts.COND_BY_REGION)
            {
                ASCondition condition = ASRequestManager.Instance().mCondition;
                if (condition.transactionType == "sale" || condition.transactionType == "rent")
                {
                    DoTransRequest();
                }
                else if (condition.transactionType == "price")
                {
                    DoRequest();
                }
            }
        }

        /// <summary>
        /// Builds one adapter, chosen by query type, over mTotalList. Only the sale and rent lists
        /// open a detail screen on tap.
        /// </summary>
        private void InitListView()
        {
            // mBtnMap
            mBtnMap = FindViewById<ImageButton>(Resource.Id.imgBtnMap);
            mBtnMap.Click += new System.EventHandler(OnClickListener);
            mListView = FindViewById<ListView>(Resource.Id.listView);
            mNumTextView = FindViewById<TextView>(Resource.Id.txtvwNum);
            // Paged modes show the server total. Other modes show the number of items held.
            if(isShowPageView) 
            {
                mNumTextView.Text = mTotalCountByPage.ToString();
            }
            else
            {
                mNumTextView.Text = mTotalList.Count.ToString();
            }
            if(mQueryType == "sale" || mQueryType == "rent")
            {
                mAdapter01 = new ASHouseListAdapter(this, mTotalList);
                mAdapter01.prev_page = Intent.GetStringExtra("prev_page");
                mAdapter01.now_page = Intent.GetStringExtra("now_page");
                mListView.Adapter = mAdapter01;
                // Row taps are wired only for ASHouseListAdapter, because OnItemClick reads from
                // mAdapter01.
                mListView.ItemClick += new System.EventHandler<AdapterView.ItemClickEventArgs>(OnItemClick);
            }
            else if(mQueryType == "price")
            {
                mAdapter02 = new ASMapTransactionAdapter(this, mTotalList);
                mListView.Adapter = mAdapter02;
            }
            // Attached in every mode, so idle scrolling triggers a collection whichever adapter is
            // active.
            mListView.ScrollStateChanged += new System.EventHandler<AbsListView.ScrollStateChangedEventArgs>(ListViewScrollStateChanged);
        }

        /// <summary>
        /// Opens the detail screen for the tapped row and hands it the whole list and the position,
        /// so the detail screen can step through neighbouring items.
        /// </summary>
        private void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                int position = e.Position;

                // The adapter's current list is used rather than mTotalList, because after sorting
                // the row positions follow the sorted list.
                List<ASHb> curent_list = mAdapter01.GetList();
                ASHbHouse house = (ASHbHouse)curent_list[position];

                ((MainApplication)this.Application).mHouseDetailSimilarArray = curent_list;

                Intent intent = new Intent(this, typeof(ASHouseDetailWebActivity));
                intent.PutExtra("HouseID", house.uid);
                intent.PutExtra("HouseTotalPrice", house.totalPrice);
                intent.PutExtra("CurrentIndex", position);
                intent.PutExtra("prev_page", Intent.GetStringExtra("now_page"));
                intent.PutExtra("now_page", Consts.kBdScreenHouseDetail);
                StartActivity(intent);
                OverridePendingTransition(Resource.Animation.anim_right_left_in, Resource.Animation.anim_left_right_in);

                // Makes the next OnResume skip restarting location updates.
                isBackFromHouseDetail = true;
            }
            catch(System.Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        private void ListViewScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            // Forces a garbage collection each time scrolling stops.
            if (e.ScrollState == ScrollState.Idle)
            {
                System.GC.Collect();
            }
        }

        // Location
        public void OnLocationChanged(Location location)
        {
            // The first fix triggers a request and then removes the updates, so one registration
            // produces at most one GPS-driven request.
            try
            {
                CallRequestByLocation(new LatLng(location.Latitude, location.Longitude));

                mLocationManager.RemoveUpdates(this);
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public void OnProviderDisabled(string provider)
        {
            // Provider changes are only logged and do not affect the search.
            Console.WriteLine(provider);
        }

        public void OnProviderEnabled(string provider)
        {
            // Logged only.
            Console.WriteLine(provider);
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
            // Logged only.
            Console.WriteLine(provider);
        }

        /// <summary>
        /// Without fine-location permission this returns at once, and location mode fetches nothing
        /// until a later call.
        /// </summary>
        private void StartUpdateUserLocation()
        {
            if (!((MainApplication)this.Application).checkSelfPermission(Android.Manifest.Permission.AccessFineLocation))
            {
                return;
            }

            if (mQueryName == Consts.COND_BY_LOCATION)
            {
                // A last known fix requests at once. With no fix, the fallback address is geocoded
                // and the user's query region is sent to the application for the player id.
                Location location = GetCurrentLocation();
                if (location == null)
                {
                    LocateByAddress(Default_Address);
                    string playerId = ((MainApplication)this.Application).LoadOneSignalPlayerId();
                    ((MainApplication)this.Application).DoSetUserQueryRequest(playerId, "台北市", "大安區");
                }
                else
                {
                    CallRequestByLocation(new LatLng(location.Latitude, location.Longitude));
                }

                // Removing before registering keeps a single registration. GPS updates arrive at
                // intervals of at least 2000 ms with no minimum distance, so a last-known fetch
                // can be followed by a second fetch on the first GPS fix.
                mLocationManager.RemoveUpdates(this);
                mLocationManager.RequestLocationUpdates(LocationManager.GpsProvider, 2000, 0, this);
            }
        }

        /// <summary>
        /// Writes the coordinates as strings into the shared condition that the request reads, then
        /// dispatches the request and records the location as the user's query.
        /// </summary>
        private void CallRequestByLocation(LatLng latlng)
        {
            ASRequestManager.Instance().mCondition.latitude = latlng.Latitude.ToString();
            ASRequestManager.Instance().mCondition.longitude = latlng.Longitude.ToString();
            CallIxneFenRequest();
            ((MainApplication)this.Application).SetUserQueryFromLocation(latlng, true);
        }

        /// <summary>
        /// Geocoding runs on a new thread, asking for a single Traditional Chinese result. The
        /// request is posted back to the UI thread because CallRequestByLocation updates views. An
        /// empty lookup or an exception sends no request.
        /// </summary>
        private void LocateByAddress(string address)
        {
            new System.Threading.Thread(async () => {
                try
                {
                    Geocoder geocoder = new Geocoder(this, Locale.TraditionalChinese);
                    IList<Address> addresses = await geocoder.GetFromLocationNameAsync(address, 1);
                    if (addresses != null && addresses.Count > 0)
                    {
                        Address first = addresses[0];
                        LatLng latlng = new LatLng(first.Latitude, first.Longitude);
                        RunOnUiThread(() => {
                            CallRequestByLocation(latlng);
                        });
                    }
                }
                catch (System.Exception e)
                {
                    Console.WriteLine(e);
                }
            }).Start();
        }

        /// <summary>
        /// Tries the last GPS fix first and then the last network fix. It returns null when neither
        /// exists or when the lookup throws.
        /// </summary>
        private Location GetCurrentLocation()
        {
            try
            {
                LocationManager locationManager = (LocationManager)this.GetSystemService(LocationService);
                Location location = locationManager.GetLastKnownLocation(LocationManager.GpsProvider);
                if(location != null)
                {
                    return location;
                }
                else
                {
                    Criteria criteria = new Criteria();
                    criteria.Accuracy = Accuracy.Fine;
                    location = locationManager.GetLastKnownLocation(LocationManager.NetworkProvider);
                }

                return location;
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
        }

        /// <summary>
        /// Shows the progress dialog and locks the buttons until the result message arrives. Sale
        /// and rent use the house request with the living-area flag. Price uses the transaction
        /// request for location searches, and otherwise the house request with the flag forced
        /// true.
        /// </summary>
        public void DoRequest()
        {
            try
            {
                ProgressDialogUtil.ShowProgressDialog(this, "Loading...");
                ResetTitleView(true);

                System.GC.Collect();
                
                // A fresh tag for each request. The same counter is shared with DoTransRequest.
                mRequestTag++;

                ASCondition condition = ASRequestManager.Instance().mCondition;
                if (condition.transactionType == "sale" || condition.transactionType == "rent")
                {
                    ASRequestManager.Instance().DoHbHouseRequest(mRequestTag, isFromLivingAreaQuery, false);
                }
                else if (condition.transactionType == "price")
                {
                    if (condition.name == Consts.COND_BY_LOCATION)
                    {
                        ASRequestManager.Instance().DoTransactedRequest(mRequestTag);
                    }
                    else
                    {
                        ASRequestManager.Instance().DoHbHouseRequest(mRequestTag, true, false);
                    }
                }
            }
            catch(System.Exception e)
            {
                Console.WriteLine(e);
                ResetTitleView(false);
                ProgressDialogUtil.Dismiss();
            }
        }

        /// <summary>
        /// Locks the screen like DoRequest, builds an address string from the shared condition and
        /// then starts the same request calls as DoRequest for the given type.
        /// </summary>
        public void DoTransRequest()
        {
            try
            {
                ProgressDialogUtil.ShowProgressDialog(this, "Loading...");
                ResetTitleView(true);

                System.GC.Collect();

                mRequestTag++;

                ASCondition condition = ASRequestManager.Instance().mCondition;
                string address = condition.county;
                string transactionType = condition.transactionType;
                if (transactionType == "sale" || transactionType == "rent")
                {
                    // Sell/Rent
                    List<ASCheckboxData> list = condition.regionDataArray;
                    // Appends the first checked region to the county. For example, with regions [A
                    // off, B on] the result is county + "B". If none is checked, the first region
                    // is used, and with no region list, condition.region is used.
                    if(list != null && list.Count > 0)
                    {
                        string region = "";
                        foreach(ASCheckboxData data in list)
                        {
                            if(data.isOn)
                            {
                                region = data.title;
                                break;
                            }
                        }
                        if(region.Equals(""))
                        {
                            region = list[0].title;
                        }
                        address += region;
                    }
                    else
                    {
                        address += condition.region;
                    }

                    ASRequestManager.Instance().DoHbHouseRequest(mRequestTag, isFromLivingAreaQuery, false);
                }
                else if (transactionType == "price")
                {
                    // Transaction
                    address += condition.region + condition.street;
                    if (!condition.addr_x.Equals("無路段"))
                    {
                        address += condition.addr_x;
                    }
                    if (!condition.addr_a.Equals(""))
                    {
                        address += condition.addr_a + "巷";
                    }
                    if (!condition.addr_b.Equals(""))
                    {
                        address += condition.addr_b + "弄";
                    }
                    if (!condition.addr_c.Equals(""))
                    {
                        address += condition.addr_c + "號";
                    }
                    if (condition.name == Consts.COND_BY_LOCATION)
                    {
                        ASRequestManager.Instance().DoTransactedRequest(mRequestTag);
                    }
                    else
                    {
                        ASRequestManager.Instance().DoHbHouseRequest(mRequestTag, true, false);
                    }
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e);
                ResetTitleView(false);
                ProgressDialogUtil.Dismiss();
            }
        }

        /// <summary>
        /// Replaces the shared condition with the saved default. If loading throws, the previous
        /// condition stays in place.
        /// </summary>
        private void LoadDefaultCondition(string type)
        {
            try
            {
                // 從設定載入預設搜尋條件
                ASCondition condition = ((MainApplication)this.Application).LoadCondition(mQueryName, type, isFromLivingAreaQuery);
                ASRequestManager.Instance().mCondition = condition;
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e);
            }
        }

        // Global menu
        protected void InitMenuDrawer()
        {
            // The menu adapter lists the app's pages, and the drawer opens and closes around
            // mMenuView.
            mDrawer = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            mMenuView = FindViewById<RelativeLayout>(Resource.Id.menu);

            mMenuListView = FindViewById<ListView>(Resource.Id.menulistview);
            mMenuListView.Adapter = new ASMenuAdapter(this);
            mMenuListView.ItemClick += new System.EventHandler<AdapterView.ItemClickEventArgs>(OnMenuItemClick);
        }

        // Menu listener handler
        private void OnMenuItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                System.Console.WriteLine("position = {0}", e.Position);
                int position = e.Position;
                // Tapping the page already shown only closes the drawer. Any other row is handed
                // to the application for navigation.
                if(position == ((MainApplication)this.Application).CurPageIndex)
                {
                    mDrawer.CloseDrawer(mMenuView);
                }
                else
                {
                    ((MainApplication)this.Application).OnMenuItemClick(this, position);
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        // Top navigation bar

        protected void InitNavigationBarItems()
        {
            // The top bar view, found by this resource id, is made visible before its buttons are
            // wired.
            View topView = FindViewById(Resource.Id.playstore_credential_picker_fragment);
            topView.Visibility = ViewStates.Visible;
            
            mBtnMenu = this.FindViewById<ImageButton>(Resource.Id.imgBtnMenu);
            mBtnBack = this.FindViewById<ImageButton>(Resource.Id.imgBtnBack);
            // Only the visible button gets the click handler. A back button appears only for
            // living-area queries that return to the previous screen.
            if(isBackToPreActivity && isFromLivingAreaQuery)
            {
                mBtnMenu.Visibility = ViewStates.Gone;
                mBtnBack.Visibility = ViewStates.Visible;
                mBtnBack.Click += new System.EventHandler(OnClickListener);
            }
            else
            {
                mBtnMenu.Visibility = ViewStates.Visible;
                mBtnBack.Visibility = ViewStates.Gone;
                mBtnMenu.Click += new System.EventHandler(OnClickListener);
            }
            
            ImageButton imgBtnFavorite = this.FindViewById<ImageButton>(Resource.Id.imgBtnFavorite);
            imgBtnFavorite.Visibility = ViewStates.Gone;

            mBtnSortInTop = this.FindViewById<Button>(Resource.Id.btnSortInTop);
            mBtnSortInTop.Click += new System.EventHandler(OnClickListener);

            mPageTopView = this.FindViewById<LinearLayout>(Resource.Id.pageInTopView);
            mPageNumTextView = FindViewById<TextView>(Resource.Id.txtvwPageNum);
            // Starts at 0 and is refreshed by ReloadTopTextView once paging totals arrive.
            mPageNumTextView.Text = mTotalPageCount.ToString();

            mBtnPageInTop = this.FindViewById<Button>(Resource.Id.btnPageInTop);
            mBtnPageInTop.Click += new System.EventHandler(OnClickListener);
            // Shows "第 0 頁" until the first paged result sets mPageIndex.
            mBtnPageInTop.Text = "第 " + mPageIndex.ToString() + " 頁";

            ImageButton imgBtnMapInTop = this.FindViewById<ImageButton>(Resource.Id.imgBtnMapInTop);
            imgBtnMapInTop.Visibility = ViewStates.Gone;

            mBtnQuery = this.FindViewById<ImageButton>(Resource.Id.imgBtnQuery);
            mBtnQuery.Click += new System.EventHandler(OnClickListener);
        }

        /// <summary>
        /// With true, shows the loading title and disables navigation so no second request starts.
        /// With false, sets the mode title and re-enables the buttons. Location with rent matches
        /// no branch and keeps the current title.
        /// </summary>
        private void ResetTitleView(bool is_loading)
        {
            isLoading = is_loading;
            if(is_loading)
            {
                mTitle = "讀取中...";
                mBtnMenu.Enabled = false;
                // The back button may be null, so it is checked before use.
                if(mBtnBack != null)
                {
                    mBtnBack.Enabled = false;
                }
                mBtnSortInTop.Enabled = false;
                mBtnMap.Enabled = false;
                mBtnQuery.Enabled = false;
            }
            else
            {
                if(isFromLivingAreaQuery)
                {
                    mTitle = "生活圈搜尋";
                    // Paged modes switch to server totals. Once set, isShowPageView stays true for
                    // the life of this activity.
                    isShowPageView = true;
                    mPageTopView.Visibility = ViewStates.Visible;
                }
                else if(mQueryName == Consts.COND_BY_LOCATION && mQueryType == "sale")
                {
                    mTitle = "地圖搜尋";
                }
                else if(mQueryName == Consts.COND_BY_REGION && mQueryType == "sale")
                {
                    mTitle = "區域搜尋";
                    isShowPageView = true;
                    mPageTopView.Visibility = ViewStates.Visible;
                }
                else if(mQueryName == Consts.COND_BY_REGION && mQueryType == "rent")
                {
                    mTitle = "租屋搜尋";
                    isShowPageView = true;
                    mPageTopView.Visibility = ViewStates.Visible;
                }
                else if(mQueryName == Consts.COND_BY_LOCATION && mQueryType == "price")
                {
                    mTitle = "所在地行情";
                }
                else if(mQueryName == Consts.COND_BY_REGION && mQueryType == "price")
                {
                    mTitle = "區域行情";
                }

                mBtnMenu.Enabled = true;
                if(mBtnBack != null)
                {
                    mBtnBack.Enabled = true;
                }
                mBtnSortInTop.Enabled = true;
                mBtnMap.Enabled = true;
                mBtnQuery.Enabled = true;
            }
            // Always writes mTitle to the title view, whichever branch ran.
            SetTitle();
        }

        protected void SetTitle()
        {
            TextView txtTitle = this.FindViewById<TextView>(Resource.Id.txtTitle);
            txtTitle.Text = mTitle;
        }

        /// <summary>
        /// One handler for all top and map buttons, dispatched by view id. Exceptions are logged so
        /// a bad tap cannot crash the screen.
        /// </summary>
        private void OnClickListener(object sender, System.EventArgs e)
        {
            try
            {
                View view = sender as View;

                switch (view.Id)
                {
                    case Resource.Id.imgBtnMenu:  // Menu(菜單)

                        if (mDrawer.IsDrawerOpen(mMenuView))
                        {
                            mDrawer.CloseDrawer(mMenuView);
                        }
                        else
                        {
                            mDrawer.OpenDrawer(mMenuView);
                            ((MainApplication)this.Application).ReportGoogleAnalyticsScreen("SideNavbar", "DrawerLayout");
                        }

                        break;

                    case Resource.Id.btnSortInTop:  // 排序
                        {
                            if(mSortView.Visibility == ViewStates.Visible)
                            {
                                mSortView.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                mSortView.Visibility = ViewStates.Visible;
                            }
                        }
                        break;

                    case Resource.Id.btnPageInTop: // 頁數
                        // The page picker opens only after a paged result has reported a non-zero
                        // page count.
                        if(mPageView == null || mTotalPageCount == 0)
                        {
                            return;
                        }

                        if(mPageView.Visibility == ViewStates.Visible)
                        {
                            mPageView.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            mPageView.Visibility = ViewStates.Visible;
                        }
                        break;

                    case Resource.Id.imgBtnMap:     // 地圖
                    case Resource.Id.imgBtnMapInTop:     // 地圖
                        // Clears any loading state before leaving for the map.
                        ResetTitleView(false);
                        GoMapPage();
                        break;

                    case Resource.Id.imgBtnBack:  // 返回
                        Finish();
                        OverridePendingTransition(Resource.Animation.anim_left_right_in, Resource.Animation.anim_left_right_out);
                        break;

                    case Resource.Id.imgBtnQuery:  // 搜尋
                        ResetTitleView(false);
                        // A living-area search returns to its opener instead of opening the query
                        // screen.
                        if(isFromLivingAreaQuery)
                        {
                            Finish();
                            OverridePendingTransition(Resource.Animation.anim_left_right_in, Resource.Animation.anim_left_right_out);
                        }
                        else
                        {
                            GoQueryPage(false);
                        }
                        break;
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Opens the query screen for a result and forwards the page names and the current mode.
        /// isFirstQuery tells that screen whether it opened automatically from OnResume.
        /// </summary>
        private void GoQueryPage(bool isFirstQuery)
        {
            Intent intent = new Intent(this, typeof(ASQueryActivity));
            intent.PutExtra("prev_page", Intent.GetStringExtra("prev_page"));
            intent.PutExtra("now_page", Intent.GetStringExtra("now_page"));
            intent.PutExtra("query_name", mQueryName);
            intent.PutExtra("query_type", mQueryType);
            intent.PutExtra("isFirstQuery", isFirstQuery);
            StartActivityForResult(intent, REQUEST_CODE_FROM_QUERY);
            OverridePendingTransition(Resource.Animation.anim_right_left_in, Resource.Animation.anim_left_right_in);

            // From now on, OnResume no longer treats location mode as a first visit.
            isFirstGoQueryPage = false;
        }

        /// <summary>
        /// Sends an analytics event labelled by mode, with region rent matching no label, then
        /// opens the map with the current mode, flags and page.
        /// </summary>
        private void GoMapPage()
        {
            string gaId = "td_app_search_map_icon";
            string gaAction = "entrance";
            if (isFromLivingAreaQuery)                                                    // 生活圈搜尋
            {
                ((MainApplication)this.Application).ReportGoogleAnalyticsEvent(gaId, gaAction, "生活圈搜尋");
            }
            else if (mQueryName == Consts.COND_BY_LOCATION && mQueryType == "sale")            // 地圖搜尋
            {
                ((MainApplication)this.Application).ReportGoogleAnalyticsEvent(gaId, gaAction, "地圖搜尋");
            }
            else if (mQueryName == Consts.COND_BY_REGION && mQueryType == "sale")              // 買屋搜尋
            {
                ((MainApplication)this.Application).ReportGoogleAnalyticsEvent(gaId, gaAction, "買屋搜尋");
            }
            else if (mQueryName == Consts.COND_BY_LOCATION && mQueryType == "price")           // 所在地行情
            {
                ((MainApplication)this.Application).ReportGoogleAnalyticsEvent(gaId, gaAction, "所在地行情");
            }
            else if (mQueryName == Consts.COND_BY_REGION && mQueryType == "price")             // 區域行情
            {
                ((MainApplication)this.Application).ReportGoogleAnalyticsEvent(gaId, gaAction, "區域行情");
            }

            Intent intent = new Intent(this, typeof(ASMapActivity));
            intent.PutExtra("query_name", mQueryName);                                    // 讀取查詢設定檔
            intent.PutExtra("query_type", mQueryType);
            intent.PutExtra("google_analytics", Consts.kGaScreenSaleByRegion);
            intent.PutExtra("prev_page", "");
            intent.PutExtra("now_page", Consts.kBdScreenMapArea);
            intent.PutExtra("isBackToPreActivity", isBackToPreActivity);
            intent.PutExtra("isFromLivingAreaQuery", isFromLivingAreaQuery);
            // The map starts on the current page and can return a different page, which
            // OnActivityResult stores.
            intent.PutExtra("page", mPageIndex);
            StartActivityForResult(intent, REQUEST_CODE_FROM_MAP);
            OverridePendingTransition(Resource.Animation.anim_alpha_in, Resource.Animation.anim_alpha_out);

            // Makes the next OnResume treat the return as coming back from the map.
            isBackFromMap = true;
        }
        
        /// <summary>
        /// Shows a non-cancellable update dialog when the store version is newer than the installed
        /// one. An equal, older or unparsable version shows nothing.
        /// </summary>
        private void CheckAppVersionToUpdate(string store_version)
        {
            bool isNeedUpdate = CompareVersionArray(GetAppVersion(), store_version);
            if(isNeedUpdate)
            {
                CstmView.CustomAppVersionDialog dialog = new CstmView.CustomAppVersionDialog(this, Resource.Style.AppVersionDialog);
                dialog.SetCancelable(false);
                dialog.SetCanceledOnTouchOutside(false);
                dialog.Show();
            }
        }

        /// <summary>
        /// Android 13 (Tiramisu) and later take the flags object. Earlier versions use the int
        /// overload, whose deprecation warning is suppressed.
        /// </summary>
        private string GetAppVersion()
        {
            PackageManager packageManager = this.PackageManager;
            string packageName = this.PackageName;

            PackageInfo packageInfo;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                packageInfo = packageManager.GetPackageInfo(packageName,
                    PackageManager.PackageInfoFlags.Of(0));
            }
            else
            {
#pragma warning disable CS0618
                packageInfo = packageManager.GetPackageInfo(packageName, 0);
#pragma warning restore CS0618
            }

            return packageInfo.VersionName;
        }

        /// <summary>
        /// Both versions must split into exactly three dot-separated parts, or the result is false.
        /// For example, "1.2.3" against "1.3.0" gives true, and "1.2" gives false.
        /// </summary>
        private bool CompareVersionArray(string current_app_version_name, string store_version_name)
        {
            string[] current_app_version_array = new string[]{};
            try
            {
                // A null version throws here, leaving the array empty, so the length check returns
                // false.
                current_app_version_array = current_app_version_name.Split(".");
            }
            catch(System.Exception e)
            {
                System.Console.WriteLine(e);
            }

            string[] store_version_array = new string[]{};
            try
            {
                store_version_array = store_version_name.Split(".");
            }
            catch(System.Exception e)
            {
                System.Console.WriteLine(e);
            }

            if(current_app_version_array.Length != 3 || store_version_array.Length != 3)
            {
                return false;
            }

            int current_version_0 = 0;
            int current_version_1 = 0;
            int current_version_2 = 0;
            try
            {
                // A part that fails to parse stays 0, along with any later parts in this block.
                // For example, "1.x.5" compares as 1.0.0.
                current_version_0 = int.Parse(current_app_version_array[0]);
                current_version_1 = int.Parse(current_app_version_array[1]);
                current_version_2 = int.Parse(current_app_version_array[2]);
            }
            catch(System.Exception e)
            {
                System.Console.WriteLine(e);
            }

            int store_version_0 = 0;
            int store_version_1 = 0;
            int store_version_2 = 0;
            try
            {
                store_version_0 = int.Parse(store_version_array[0]);
                store_version_1 = int.Parse(store_version_array[1]);
                store_version_2 = int.Parse(store_version_array[2]);
            }
            catch(System.Exception e)
            {
                System.Console.WriteLine(e);
            }

            bool is_need_update = false;
            // Compares major, then minor, then patch. It returns true only when the store is
            // strictly newer at the first part that differs.
            if( current_version_0 < store_version_0 ||
                (current_version_0 == store_version_0 && current_version_1 < store_version_1 ) ||
                (current_version_0 == store_version_0 && current_version_1 == store_version_1 && current_version_2 < store_version_2) )
            {
                is_need_update = true;
            }
            return is_need_update;
        }

        /// <summary>
        /// The sort panel starts hidden. The cancel view hides it, and the adapter rows depend on
        /// the query type.
        /// </summary>
        private void InitSortView(string type = "sale")
        {
            mSortView = FindViewById(Resource.Id.sortView);
            mSortView.Visibility = ViewStates.Gone;
            View sortViewCancel = FindViewById(Resource.Id.sortCancel);
            sortViewCancel.Click += (object sender, System.EventArgs e) => {
                mSortView.Visibility = ViewStates.Gone;
            };

            mSortAdapter = new ASSortAdapter(this, type);
            ListView lstView = this.FindViewById<ListView>(Resource.Id.listview_sort);
            lstView.Adapter = mSortAdapter;
            lstView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(OnSortItemClick);
        }

        /// <summary>
        /// Sorts the loaded results on the device without a new request and scrolls back to the
        /// top.
        /// </summary>
        private void OnSortItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                mSortView.Visibility = ViewStates.Gone;

                int position = e.Position;
                string title = mSortAdapter.GetTitle(position);

                mBtnSortInTop.Text = title;

                string mode = mSortAdapter.GetMode(position);
                // The mode string of the tapped row chooses the ordering that the request manager
                // applies to mTotalList.
                List<ASHb> list = ASRequestManager.Instance().OrderBy(mode, mTotalList);

                // Paged modes keep showing the server total. Otherwise the count is the sorted
                // list's length.
                if(isShowPageView)
                {
                    mNumTextView.Text = mTotalCountByPage.ToString();
                }
                else
                {
                    mNumTextView.Text = list.Count.ToString();
                }

                ReloadSortAdapter(list);
                if(list.Count > 0)
                {
                    mListView.SmoothScrollToPosition(0);
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Pushes a list into whichever adapter the query type created. The other adapter is null,
        /// so the type check keeps it from being touched.
        /// </summary>
        protected void ReloadSortAdapter(List<ASHb> list)
        {
            try
            {
                if (mQueryType == "sale" || mQueryType == "rent")
                {
                    mAdapter01.SetList(list);
                    mAdapter01.NotifyDataSetChanged();
                }
                else if (mQueryType == "price")
                {
                    mAdapter02.SetList(list);
                    mAdapter02.NotifyDataSetChanged();
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// The page panel starts hidden and is hidden again by its cancel view. Its rows are built
        /// later by ReloadPageAdapter.
        /// </summary>
        private void InitPageView()
        {
            mPageView = FindViewById(Resource.Id.pageView);
            mPageView.Visibility = ViewStates.Gone;
            View pageViewCancel = FindViewById(Resource.Id.pageCancel);
            pageViewCancel.Click += (object sender, System.EventArgs e) => {
                mPageView.Visibility = ViewStates.Gone;
            };

            mPageAdapter = new ASPageAdapter(this);
            ListView lstView = this.FindViewById<ListView>(Resource.Id.listview_page);
            lstView.Adapter = mPageAdapter;
            lstView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(OnPageItemClick);
        }

        /// <summary>
        /// Picking a page writes its number into the shared condition and refetches. Row positions
        /// start at 0, so the third row requests page "3".
        /// </summary>
        private void OnPageItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                mPageView.Visibility = ViewStates.Gone;

                int position = e.Position;
                string title = mPageAdapter.GetTitle(position);

                mBtnPageInTop.Text = title;

                ASRequestManager.Instance().mCondition.page = (position + 1).ToString();

                DoRequest();

            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Skipped when the adapter does not exist. Otherwise the page rows are rebuilt from the
        /// latest total page count.
        /// </summary>
        private void ReloadPageAdapter()
        {
            if (mPageAdapter != null)
            {
                mPageAdapter.Reload(mTotalPageCount);
            }
        }

        /// <summary>
        /// Paged modes show the server total, the page count and the current page. Other modes show
        /// only the length of the given list.
        /// </summary>
        private void ReloadTopTextView(List<ASHb> list)
        {
            if(isShowPageView)
            {
                mNumTextView.Text = mTotalCountByPage.ToString();
                mPageNumTextView.Text = mTotalPageCount.ToString();
                mBtnPageInTop.Text = "第 " + mPageIndex.ToString() + " 頁";
            }
            else
            {
                mNumTextView.Text = list.Count.ToString();
            }
        }
    }
}
