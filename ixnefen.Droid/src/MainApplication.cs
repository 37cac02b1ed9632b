/*
 * Acts as the Android application object. It tracks the foreground activity and routes side-menu
 * and push-notification navigation to screens. It also keeps search conditions, settings,
 * favorites, history and contacts in one private shared-preferences file, and wraps analytics and
 * network calls. Lifecycle callbacks keep CrossCurrentActivity pointing at the most recently
 * created, started or resumed activity, and the notification handlers open screens on it through
 * OpenPage and OpenPageWithIndex, where CurPageIndex decides whether a repeated menu tap is
 * ignored. A notification tapped before mIsAppReady is true is parked in mAdditionalData until the
 * parameterless OpenSpecifyVC replays it. Favorites and history are XML strings edited by
 * ASRequestManager, conditions, settings and contacts are Newtonsoft JSON, and every network
 * wrapper checks connectivity before handing work to the ASRequestManager singleton.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Media;
using Android.Content;
using Android.Runtime;
using Android.OS;
using Android.Locations;
using Android.Net;

using Plugin.CurrentActivity;
using AndroidX.Core.Content;
using AndroidX.Core.App;

using Com.OneSignal;
using Com.OneSignal.Abstractions;

using Newtonsoft.Json;

using System.Security.Cryptography;
using Android.Util;

using Android.Gms.Maps.Model;

using Android.Provider;
using Android.Telephony;

using Firebase.Analytics;

namespace ixnefen.Droid
{
    //You can specify additional application information in this attribute
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Index of the screen last opened through OpenPageWithIndex, using the side menu's 0–10
        /// numbering. -1 means no screen yet, so the first OpenPage call is never skipped as a
        /// repeat.
        /// </summary>
        public int CurPageIndex { get; set; }
        /// <summary>
        /// When true, HandleNotificationOpened navigates at once for a tapped notification. While
        /// false, the payload is stored in mAdditionalData instead.
        /// </summary>
        public bool mIsAppReady;
        /// <summary>
        /// OpenSpecifyVC replaces this with a new empty list before it opens screen 8 for a
        /// user_query_area notification.
        /// </summary>
        public List<ASHb> mHouseDetailSimilarArray = new List<ASHb>();
        public List<ASNotification> mHouseDetailNotifyArray = new List<ASNotification>();
        /// <summary>
        /// Payload of a tapped notification that arrived while mIsAppReady was false. The
        /// parameterless OpenSpecifyVC consumes it and sets it back to null, so it is replayed at
        /// most once.
        /// </summary>
        public Dictionary<string, Object> mAdditionalData;
        public ASActivity mActivity = new ASActivity();
        public ASSettings mSettings = new ASSettings();
        /// <summary>
        /// Starts true. OnActivityResumed sets it true, and OnActivityStopped clears it only when
        /// the stopped activity is the tracked current one. HandleNotificationReceived shows
        /// nothing while it is false.
        /// </summary>
        private bool mIsAppForeground = true;
        /// <summary>
        /// Derived from the notification type: true only for search and user_query_area. It is set
        /// in HandleNotificationOpened and in the second button of the in-app notification dialog.
        /// </summary>
        public bool GoToPushNext;
        public bool mIsFirstLaunchHomePage = true;
        /// <summary>
        /// Object id for screen 8. It is taken from a user_query_area payload and cleared to empty
        /// for a plain search notification.
        /// </summary>
        public string mHbObjectId = "";

        private AlertDialog mProgressDialog;

        /// <summary>
        /// This is the (IntPtr, JniHandleOwnership) constructor through which Xamarin creates the
        /// Java-backed application instance. It only marks that no page is open yet.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer)
            :base(handle, transer)
        {
            CurPageIndex = -1;
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Registered first so that CrossCurrentActivity follows activities from the very first
            // one created.
            RegisterActivityLifecycleCallbacks(this);
            // Starts OneSignal setup. The player id is delivered later in the IdsAvailable
            // callback and saved there, not returned here.
            RegisterOneSignalPushNotification();
            InitGooleAnalyticsTracker();

            // Reads the id saved by an earlier IdsAvailable callback. When none has been saved
            // yet, this is an empty string, and that empty id is still passed to
            // DoGetNotificationSubscribedRequest.
            String playerId = LoadOneSignalPlayerId();
            DoGetNotificationSubscribedRequest(playerId);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            // Undoes the registration made in OnCreate.
            UnregisterActivityLifecycleCallbacks(this);
        }

        //IActivityLifecycleCallbacks
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            // Created, started and resumed all overwrite the tracked activity, so the latest of
            // these events wins. Paused, destroyed and save-state events leave all state
            // unchanged.
            CrossCurrentActivity.Current.Activity = activity;
        }
        public void OnActivityDestroyed(Activity activity)
        {
        }
        public void OnActivityPaused(Activity activity)
        {
        }
        public void OnActivityResumed(Activity activity)
        {
            // Any resumed activity means the app is visible, which re-enables the in-app
            // notification dialog.
            CrossCurrentActivity.Current.Activity = activity;
            mIsAppForeground = true;
        }
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }
        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }
        public void OnActivityStopped(Activity activity)
        {
            // When activity A opens B, Android starts B (making it current here) before stopping
            // A. A then differs from the current activity and the flag stays true. Only stopping
            // the current activity itself, as when the whole app goes to the background, makes it
            // false.
            mIsAppForeground = (activity != CrossCurrentActivity.Current.Activity) ? true : false;
        }

        /// <summary>
        /// Shortcut for ShowAlert with a fixed title used for plain information messages.
        /// </summary>
        public void ShowInfoAlert(Context context, String message)
        {
            ShowAlert(context, "訊息", message);
        }

        /// <summary>
        /// The context must be an Activity because of the casts. The dialog is built and shown on
        /// that activity's UI thread, so callers on other threads can use it. The single button has
        /// an empty handler, so pressing it only dismisses the dialog.
        /// </summary>
        public void ShowAlert(Context context, String title, String message)
        {
            ((Activity)context).RunOnUiThread(()=> {
                AlertDialog alertDialog = new AlertDialog.Builder(context).Create();
                alertDialog.SetTitle(title);
                alertDialog.SetMessage(message);
                alertDialog.SetButton("確認", (sender, args) => {
                });
                // Skipping a finishing activity avoids attaching a dialog to a window that is
                // going away.
                if (!((Activity)context).IsFinishing)
                {
                    alertDialog.Show();
                }
            });
        }

        public void OnMenuItemClick(Activity context, int index)
        {
            // A menu tap with index 0–10 logs event td_app_navbar_sidebar with parameter menu set
            // to that entry's label. Any other index logs nothing but is still passed on to
            // OpenPage.
            String event_name = "td_app_navbar_sidebar";
            String parameter_key = "menu";
            if (index == 0)
            {
                ReportGoogleAnalyticsEvent(event_name, parameter_key, "區域搜尋");
            }
            else if(index == 1)
            {
                ReportGoogleAnalyticsEvent(event_name, parameter_key, "租屋搜尋");
            }
            else if (index == 2)
            {
                ReportGoogleAnalyticsEvent(event_name, parameter_key, "區域行情");
            }
            else if (index == 3)
            {
                ReportGoogleAnalyticsEvent(event_name, parameter_key, "關鍵字搜尋");
            }
            else if (index == 4)
            {
                ReportGoogleAnalyticsEvent(event_name, parameter_key, "我的最愛");
            }
            else if (index == 5)
            {
                ReportGoogleAnalyticsEvent(event_name, parameter_key, "即時新聞");
            }
            else if (index == 6)
            {
                ReportGoogleAnalyticsEvent(event_name, parameter_key, "瀏覽紀錄");
            }
            else if (index == 7)
            {
                ReportGoogleAnalyticsEvent(event_name, parameter_key, "房貸試算");
            }
            else if (index == 8)
            {
                ReportGoogleAnalyticsEvent(event_name, parameter_key, "智能推薦");
            }
            else if (index == 9)
            {
                ReportGoogleAnalyticsEvent(event_name, parameter_key, "活動訊息");
            }
            else if (index == 10)
            {
                ReportGoogleAnalyticsEvent(event_name, parameter_key, "看屋小工具");
            }

            // Navigation runs after the analytics event. The event is logged even when OpenPage
            // then skips navigation because the page is already open.
            OpenPage(context, index);
        }

        /// <summary>
        /// Guard in front of OpenPageWithIndex: tapping the menu entry of the page already open
        /// does nothing. For example, CurPageIndex 4 with index 4 returns at once. Push-driven
        /// calls pass isPushNotification true, so they navigate even to the current page.
        /// </summary>
        private void OpenPage(Activity context, int index, String arg="", Boolean isPushNotification=false)
        {
            if (index == CurPageIndex && !isPushNotification)
            {
                return;
            }

            OpenPageWithIndex(context, index, arg);
        }

        /// <summary>
        /// Records index as CurPageIndex before starting anything, then starts the activity for
        /// that index. An index outside 0–10 still updates CurPageIndex but opens nothing. Each
        /// branch sends now_page with the screen's constant, and prev_page, which is the launcher
        /// constant only when isFromLauncher is true and empty otherwise.
        /// </summary>
        public void OpenPageWithIndex(Activity context, int index, String arg="", Boolean isFromLauncher=false)
        {
            CurPageIndex = index;

            string prevPage = isFromLauncher == true ? Consts.kBdScreenLauncher : "";
            if (index == 0)
            {
                // Indexes 0, 1 and 2 open the same list activity and differ in query_type (sale,
                // rent, price). Index 2 also reports a different now_page.
                Intent intent = new Intent(context, typeof(ASHouseListActivity));
                // ClearTask with NewTask makes the new activity the only one in its task, so menu
                // navigation does not build up a back stack. From the launcher, the flags are left
                // off and the activity is stacked normally on the caller.
                if (!isFromLauncher)
                {
                    intent.AddFlags(ActivityFlags.ClearTask);
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.AddFlags(ActivityFlags.NoAnimation);
                }
                intent.PutExtra("query_name", Consts.COND_BY_REGION);
                intent.PutExtra("query_type", "sale");
                intent.PutExtra("google_analytics", Consts.kGaScreenSaleByRegion);
                intent.PutExtra("prev_page", prevPage);
                intent.PutExtra("now_page", Consts.kBdScreenHouseList);
                intent.PutExtra("isBackToPreActivity", true);
                context.StartActivity(intent);
                // OverridePendingTransition applies to the transition that was just requested, so
                // it has to follow StartActivity.
                context.OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
            }
            else if (index == 1)
            {
                Intent intent = new Intent(context, typeof(ASHouseListActivity));
                if (!isFromLauncher)
                {
                    intent.AddFlags(ActivityFlags.ClearTask);
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.AddFlags(ActivityFlags.NoAnimation);
                }
                intent.PutExtra("query_name", Consts.COND_BY_REGION);
                // Same list activity as index 0, asked for rent data. The analytics screen
                // constant is shared with the sale branch.
                intent.PutExtra("query_type", "rent");
                intent.PutExtra("google_analytics", Consts.kGaScreenSaleByRegion);
                intent.PutExtra("prev_page", prevPage);
                intent.PutExtra("now_page", Consts.kBdScreenHouseList);
                intent.PutExtra("isBackToPreActivity", true);
                context.StartActivity(intent);
                context.OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
            }
            else if (index == 2)
            {
                Intent intent = new Intent(context, typeof(ASHouseListActivity));
                if (!isFromLauncher)
                {
                    intent.AddFlags(ActivityFlags.ClearTask);
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.AddFlags(ActivityFlags.NoAnimation);
                }
                intent.PutExtra("query_name", Consts.COND_BY_REGION);
                intent.PutExtra("query_type", "price");
                intent.PutExtra("google_analytics", Consts.kGaScreenSaleByRegion);
                intent.PutExtra("prev_page", prevPage);
                // Uses the transaction-list page constant while sharing the list activity with
                // indexes 0 and 1.
                intent.PutExtra("now_page", Consts.kBdScreenTransList);
                intent.PutExtra("isBackToPreActivity", true);
                context.StartActivity(intent);
                context.OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
            }
            else if (index == 3)
            {
                // Index 3 is the keyword screen. It gets only the two page extras, no query
                // parameters.
                Intent intent = new Intent(context, typeof(ASKeyWordActivity));
                if (!isFromLauncher)
                {
                    intent.AddFlags(ActivityFlags.ClearTask);
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.AddFlags(ActivityFlags.NoAnimation);
                }
                intent.PutExtra("prev_page", prevPage);
                intent.PutExtra("now_page", Consts.kBdScreenKeyword);
                context.StartActivity(intent);
                context.OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
            }
            else if (index == 4)
            {
                Intent intent = new Intent(context, typeof(ASFavorListActivity));
                if (!isFromLauncher)
                {
                    intent.AddFlags(ActivityFlags.ClearTask);
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.AddFlags(ActivityFlags.NoAnimation);
                }
                intent.PutExtra("prev_page", prevPage);
                intent.PutExtra("now_page", Consts.kBdScreenFavorite);
                context.StartActivity(intent);
                context.OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
            }
            else if (index == 5)
            {
                Intent intent = new Intent(context, typeof(ASMessageActivity));
                if (!isFromLauncher)
                {
                    intent.AddFlags(ActivityFlags.ClearTask);
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.AddFlags(ActivityFlags.NoAnimation);
                }
                intent.PutExtra("prev_page", prevPage);
                intent.PutExtra("now_page", Consts.kBdScreenNews);
                context.StartActivity(intent);
                context.OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
            }
            else if (index == 6)
            {
                Intent intent = new Intent(context, typeof(ASHistoryActivity));
                if (!isFromLauncher)
                {
                    intent.AddFlags(ActivityFlags.ClearTask);
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.AddFlags(ActivityFlags.NoAnimation);
                }
                intent.PutExtra("prev_page", prevPage);
                intent.PutExtra("now_page", Consts.kBdScreenHistory);
                context.StartActivity(intent);
                context.OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
            }
            else if (index == 7)
            {
                Intent intent = new Intent(context, typeof(ASLoansCalcActivity));
                if (!isFromLauncher)
                {
                    intent.AddFlags(ActivityFlags.ClearTask);
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.AddFlags(ActivityFlags.NoAnimation);
                }
                // Only index 7 sends isFromMenu, set to true.
                intent.PutExtra("isFromMenu", true);
                intent.PutExtra("prev_page", prevPage);
                intent.PutExtra("now_page", Consts.kBdScreenLoan);
                context.StartActivity(intent);
                context.OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
            }
            else if (index == 8)
            {
                Intent intent = new Intent(context, typeof(ASPushActivity));
                if (!isFromLauncher)
                {
                    intent.AddFlags(ActivityFlags.ClearTask);
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.AddFlags(ActivityFlags.NoAnimation);
                }
                intent.PutExtra("prev_page", prevPage);
                intent.PutExtra("now_page", Consts.kBdScreenIntelligentPush);
                context.StartActivity(intent);
                context.OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
            }
            else if (index == 9)
            {
                Intent intent = new Intent(context, typeof(ASActListActivity));
                if (!isFromLauncher)
                {
                    intent.AddFlags(ActivityFlags.ClearTask);
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.AddFlags(ActivityFlags.NoAnimation);
                }
                intent.PutExtra("prev_page", prevPage);
                intent.PutExtra("now_page", Consts.kBdScreenActivity);
                // arg carries the activity id from an activity-type notification and is empty for
                // a menu tap. Only this branch forwards arg to the screen.
                intent.PutExtra("AutoPushUid", arg);
                context.StartActivity(intent);
                context.OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
            }
            else if (index == 10)
            {
                Intent intent = new Intent(context, typeof(ASToolActivity));
                if (!isFromLauncher)
                {
                    intent.AddFlags(ActivityFlags.ClearTask);
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.AddFlags(ActivityFlags.NoAnimation);
                }
                intent.PutExtra("prev_page", prevPage);
                intent.PutExtra("now_page", Consts.kBdScreenTool);
                context.StartActivity(intent);
                context.OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
            }
        }

        /// <summary>
        /// Chooses a preference key from name and type, reads the stored JSON and deserializes it.
        /// isLivingArea overrides name and type and always selects the living-sale key. When
        /// nothing is stored under the key, a fresh ASCondition(name, type) is returned. For
        /// example, a first region/rent lookup yields a new rent condition rather than null.
        /// </summary>
        public ASCondition LoadCondition(String name, String type, Boolean isLivingArea=false)
        {
            String key = "";
            if (isLivingArea)
            {
                key = Consts.COND_FOR_LIVING_SALE;
            }
            else if (name == Consts.COND_BY_LOCATION)
            {
                // The type checks are independent ifs. A type other than sale, rent or price
                // leaves key as the empty string, and that key is what gets looked up.
                if (type == "sale")
                {
                    key = Consts.COND_FOR_LOCATION_SALE;
                }
                if (type == "rent")
                {
                    key = Consts.COND_FOR_LOCATION_RENT;
                }
                if (type == "price")
                {
                    key = Consts.COND_FOR_LOCATION_PRICE;
                }
            }
            else if (name == Consts.COND_BY_REGION)
            {
				if (type == "sale")
                {
                    key = Consts.COND_FOR_REGION_SALE;
                }
                if (type == "rent")
                {
                    key = Consts.COND_FOR_REGION_RENT;
                }
                if (type == "price")
                {
                    key = Consts.COND_FOR_REGION_PRICE;
                }
			}

            // Every loader and saver in this class opens this same private preferences file, so
            // all keys share one store.
            ISharedPreferences mSharedPreferences = this.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            String jsonString = mSharedPreferences.GetString(key, null);
            
            if(jsonString == null)
            {
                return new ASCondition(name, type);
            }
            return JsonConvert.DeserializeObject<ASCondition>(jsonString);
        }

        /// <summary>
        /// Stores the condition as JSON under key with Apply, which updates the in-memory
        /// preferences at once and writes the file in the background. A save under any of the three
        /// sale keys also copies the condition into the suggestion slot that LoadSuggestCondition
        /// reads.
        /// </summary>
        public void SaveCondition(ASCondition condition, String key="")
        {
            String jsonString = JsonConvert.SerializeObject(condition);
            ISharedPreferences mSharedPreferences = this.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            ISharedPreferencesEditor mSharedPreferencesEditor = mSharedPreferences.Edit();
            mSharedPreferencesEditor.PutString(key, jsonString);
            mSharedPreferencesEditor.Apply();

            if(key == Consts.COND_FOR_LOCATION_SALE || key == Consts.COND_FOR_REGION_SALE || key == Consts.COND_FOR_LIVING_SALE)
            {
                SaveSuggestCondition(condition);
            }
        }

        /// <summary>
        /// True once any suggestion condition has been stored, even one that deserializes to
        /// defaults.
        /// </summary>
        public Boolean CheckSuggestConditionExist()
        {
            ISharedPreferences mSharedPreferences = this.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            String jsonString = mSharedPreferences.GetString(Consts.COND_FOR_SUGGEST_OBJS, null);

            if (jsonString == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a default ASCondition when nothing is stored. CheckSuggestConditionExist is what
        /// tells a stored condition apart from this default.
        /// </summary>
        public ASCondition LoadSuggestCondition()
        {
            ISharedPreferences mSharedPreferences = this.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            String jsonString = mSharedPreferences.GetString(Consts.COND_FOR_SUGGEST_OBJS, null);
            if (jsonString == null)
            {
                return new ASCondition();
            }
            return JsonConvert.DeserializeObject<ASCondition>(jsonString);
        }

        /// <summary>
        /// Overwrites the single suggestion slot. Only the latest sale condition saved through
        /// SaveCondition or this method is kept.
        /// </summary>
        public void SaveSuggestCondition(ASCondition condition)
        {
            String jsonString = JsonConvert.SerializeObject(condition);
            ISharedPreferences mSharedPreferences = this.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            ISharedPreferencesEditor mSharedPreferencesEditor = mSharedPreferences.Edit();
            mSharedPreferencesEditor.PutString(Consts.COND_FOR_SUGGEST_OBJS, jsonString);
            mSharedPreferencesEditor.Apply();
        }

        /// <summary>
        /// True once settings have been saved at least once, regardless of their content.
        /// </summary>
        public Boolean CheckSettingsConditionExist()
        {
            ISharedPreferences mSharedPreferences = this.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            String jsonString = mSharedPreferences.GetString(Consts.COND_FOR_SETTINGS, null);

            if (jsonString == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Falls back to a new ASSettings when nothing is stored, so the result is never null from
        /// an empty store.
        /// </summary>
        public ASSettings LoadSettingsCondition()
        {
            ISharedPreferences mSharedPreferences = this.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            String jsonString = mSharedPreferences.GetString(Consts.COND_FOR_SETTINGS, null);
            if (jsonString == null)
            {
                return new ASSettings();
            }
            return JsonConvert.DeserializeObject<ASSettings>(jsonString);
        }

        /// <summary>
        /// Saved with Apply, so a LoadSettingsCondition right afterwards already sees the new value
        /// through the shared in-memory preferences.
        /// </summary>
        public void SaveSettingsCondition(ASSettings settings)
        {
            String jsonString = JsonConvert.SerializeObject(settings);
            ISharedPreferences mSharedPreferences = this.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            ISharedPreferencesEditor mSharedPreferencesEditor = mSharedPreferences.Edit();
            mSharedPreferencesEditor.PutString(Consts.COND_FOR_SETTINGS, jsonString);
            mSharedPreferencesEditor.Apply();
        }

        /// <summary>
        /// Favorites are one XML string under key favorites. An unset key reads as an empty objects
        /// element, which ParseHouse turns into the list.
        /// </summary>
        public static List<ASHb> LoadFavorites(Context context)
        {
            ISharedPreferences mSharedPreferences = context.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            String xmlString = mSharedPreferences.GetString("favorites", "<objects></objects>");
            return ASRequestManager.Instance().ParseHouse(xmlString);
        }

        /// <summary>
        /// Ignores null houses and empty uids. A house already present, matched by its id element,
        /// is not added twice. The string is written back with Commit, which saves synchronously,
        /// even when nothing changed.
        /// </summary>
        public static void AddFavorite(Context context, ASHbHouse house)
        {
            if (house == null) { return; }
            if (house.uid == "") { return; }
            ISharedPreferences mSharedPreferences = context.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            String xmlString = mSharedPreferences.GetString("favorites", "<objects></objects>");
            if (!ExistFavorite(xmlString, house))
			{
                xmlString = ASRequestManager.Instance().AddToXmlString(xmlString, house);
            }
            ISharedPreferencesEditor mSharedPreferencesEditor = mSharedPreferences.Edit();
            mSharedPreferencesEditor.PutString("favorites", xmlString).Commit();
        }

        /// <summary>
        /// Mirrors AddFavorite. Removal happens only if the id element is present, and the string
        /// is committed either way.
        /// </summary>
        public static void RemoveFavorite(Context context, ASHbHouse house)
        {
            if (house == null) { return; }
            if (house.uid == "") { return; }
            ISharedPreferences mSharedPreferences = context.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            String xmlString = mSharedPreferences.GetString("favorites", "<objects></objects>");
            if (ExistFavorite(xmlString, house))
			{
                xmlString = ASRequestManager.Instance().RemoveFromXmlString(xmlString, house);
            }
            ISharedPreferencesEditor mSharedPreferencesEditor = mSharedPreferences.Edit();
            mSharedPreferencesEditor.PutString("favorites", xmlString).Commit();
        }

        /// <summary>
        /// Loads once, removes every listed house that is present, and commits once, so a batch
        /// costs a single write. Null elements are skipped because ExistFavorite returns false for
        /// them.
        /// </summary>
        public static void RemoveFavorites(Context context, List<ASHbHouse> list)
        {
            if (list == null) { return; }
            ISharedPreferences mSharedPreferences = context.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            String xmlString = mSharedPreferences.GetString("favorites", "<objects></objects>");
            foreach (ASHbHouse house in list)
            {
                if (ExistFavorite(xmlString, house))
                {
                    xmlString = ASRequestManager.Instance().RemoveFromXmlString(xmlString, house);
                }
            }
            ISharedPreferencesEditor mSharedPreferencesEditor = mSharedPreferences.Edit();
            mSharedPreferencesEditor.PutString("favorites", xmlString).Commit();
        }

        /// <summary>
        /// Membership is a substring test on the serialized id element. For example, uid 123 is
        /// found when the XML contains &lt;id&gt;123&lt;/id&gt;. Because the closing tag is part of
        /// the pattern, uid 12 does not match &lt;id&gt;123&lt;/id&gt;.
        /// </summary>
        public static Boolean ExistFavorite(String xmlstring, ASHbHouse house)
        {
            if (house == null) { return false; }
            if (house.uid == "") { return false; }
            String checkStr = "<id>" + house.uid + "</id>";
            return xmlstring.Contains(checkStr);
        }

        /// <summary>
        /// Same test against the stored favorites. With isUpdate true and the house already stored,
        /// the stored entry is replaced with this house's current data through ReplaceFromXmlString
        /// and committed. The return value still reports membership before the replacement.
        /// </summary>
        public static Boolean ExistFavorite(Context context, ASHbHouse house, Boolean isUpdate=false)
        {
            if (house == null) { return false; }
            if (house.uid == "") { return false; }
            ISharedPreferences mSharedPreferences = context.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            String xmlstring = mSharedPreferences.GetString("favorites", "<objects></objects>");
            String checkStr = "<id>" + house.uid + "</id>";
            Boolean isFavorite = xmlstring.Contains(checkStr);
            if (isFavorite && isUpdate)
            {
                String outString = ASRequestManager.Instance().ReplaceFromXmlString(xmlstring, house);
                ISharedPreferencesEditor mSharedPreferencesEditor = mSharedPreferences.Edit();
                mSharedPreferencesEditor.PutString("favorites", outString).Commit();
            }
            return isFavorite;
        }

        /// <summary>
        /// Reads history from the passed context rather than from this instance, in the same XML
        /// form as favorites.
        /// </summary>
        public List<ASHb> LoadHistories(Context context)
        {
            ISharedPreferences mSharedPreferences = context.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            String xmlString = mSharedPreferences.GetString("history", "<objects></objects>");
            return ASRequestManager.Instance().ParseHouse(xmlString);
        }

        /// <summary>
        /// An already stored house is removed first and then added again, so each uid appears once
        /// and its entry is rebuilt from the latest data. CheckAndLimitFromXmlString then caps the
        /// string at 100 entries before the Commit.
        /// </summary>
        public void AddHistory(Context context, ASHbHouse house)
        {
            if (house == null) { return; }
            if (house.uid == "") { return; }
            ISharedPreferences mSharedPreferences = context.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            String xmlString = mSharedPreferences.GetString("history", "<objects></objects>");
            if (ExistHistory(xmlString, house))
            {
                xmlString = ASRequestManager.Instance().RemoveFromXmlString(xmlString, house);
            }
            xmlString = ASRequestManager.Instance().AddToXmlString(xmlString, house);
            xmlString = ASRequestManager.Instance().CheckAndLimitFromXmlString(xmlString, 100);
            ISharedPreferencesEditor mSharedPreferencesEditor = mSharedPreferences.Edit();
            mSharedPreferencesEditor.PutString("history", xmlString).Commit();
        }

        /// <summary>
        /// Removes only when the id element is present, and commits the string whether or not it
        /// changed.
        /// </summary>
        public static void RemoveHistory(Context context, ASHbHouse house)
        {
            if (house == null) { return; }
            if (house.uid == "") { return; }
            ISharedPreferences mSharedPreferences = context.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            String xmlString = mSharedPreferences.GetString("history", "<objects></objects>");
            if (ExistHistory(xmlString, house))
            {
                xmlString = ASRequestManager.Instance().RemoveFromXmlString(xmlString, house);
            }
            ISharedPreferencesEditor mSharedPreferencesEditor = mSharedPreferences.Edit();
            mSharedPreferencesEditor.PutString("history", xmlString).Commit();
        }

        /// <summary>
        /// Same id-element substring test as ExistFavorite, applied to the history string.
        /// </summary>
        public static Boolean ExistHistory(String xmlstring, ASHbHouse house)
        {
            if (house == null) { return false; }
            if (house.uid == "") { return false; }
            String checkStr = "<id>" + house.uid + "</id>";
            return xmlstring.Contains(checkStr);
        }

        /// <summary>
        /// Loads the stored history, with an empty objects element when unset, and delegates to the
        /// string overload.
        /// </summary>
        public static Boolean ExistHistory(Context context, ASHbHouse house)
        {
            if (house == null) { return false; }
            if (house.uid == "") { return false; }
            ISharedPreferences mSharedPreferences = context.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            String xmlstring = mSharedPreferences.GetString("history", "<objects></objects>");
            return ExistHistory(xmlstring, house);
        }

        /// <summary>
        /// Returns an empty list when no contacts are stored, otherwise the stored JSON list in
        /// saved order.
        /// </summary>
        public List<ASContact> LoadContacts()
        {
            ISharedPreferences mSharedPreferences = this.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            List<ASContact> list = new List<ASContact>();
            String jsonString = mSharedPreferences.GetString(Consts.ContactJsonDataKey, null);
            if (jsonString != null)
            {
                list = JsonConvert.DeserializeObject<List<ASContact>>(jsonString);
            }
            return list;
        }

        /// <summary>
        /// Skips null contacts and contacts whose name, phone and nickname are all empty.
        /// Duplicates are allowed and appended at the end. The whole list is reserialized and
        /// committed on each add.
        /// </summary>
        public void AddContact(ASContact contact)
        {
            if (contact == null) { return; }
            if(contact.name == "" && contact.phone == "" && contact.nickname == ""){ return; }
            ISharedPreferences mSharedPreferences = this.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            ISharedPreferencesEditor mSharedPreferencesEditor = mSharedPreferences.Edit();
            String jsonString = mSharedPreferences.GetString(Consts.ContactJsonDataKey, null);
            List<ASContact> list = new List<ASContact>();
            if(jsonString != null)
            {
                list = JsonConvert.DeserializeObject<List<ASContact>>(jsonString);
            }
            list.Add(contact);
            String jsonOutput = JsonConvert.SerializeObject(list);
            mSharedPreferencesEditor.PutString(Consts.ContactJsonDataKey, jsonOutput);
            mSharedPreferencesEditor.Commit();
        }

        /// <summary>
        /// index refers to the position in the stored list, as LoadContacts returns it. An index at
        /// or past Count removes nothing, but the list is still rewritten. With nothing stored,
        /// nothing is written at all.
        /// </summary>
        public void RemoveContact(int index)
        {
            ISharedPreferences mSharedPreferences = this.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            ISharedPreferencesEditor mSharedPreferencesEditor = mSharedPreferences.Edit();
            String jsonString = mSharedPreferences.GetString(Consts.ContactJsonDataKey, null);
            List<ASContact> list = new List<ASContact>();
            if(jsonString != null)
            {
                list = JsonConvert.DeserializeObject<List<ASContact>>(jsonString);
                if (list.Count > index)
                {
                    list.RemoveAt(index);
                }
                String jsonOutput = JsonConvert.SerializeObject(list);
                mSharedPreferencesEditor.PutString(Consts.ContactJsonDataKey, jsonOutput);
                mSharedPreferencesEditor.Commit();
            }
        }

        /// <summary>
        /// False until a choice has been saved with SaveIsUpdateVersionNoRemind.
        /// </summary>
        public Boolean LoadIsUpdateVersionNoRemind()
        {
            ISharedPreferences mSharedPreferences = this.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            return mSharedPreferences.GetBoolean(Consts.K_IS_UPDATE_VERSION_NO_REMIND, false);
        }

        /// <summary>
        /// Committed synchronously, so the flag is on disk when this returns.
        /// </summary>
        public void SaveIsUpdateVersionNoRemind(Boolean isUpdateVersionNoRemind)
        {
            ISharedPreferences mSharedPreferences = this.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            ISharedPreferencesEditor mSharedPreferencesEditor = mSharedPreferences.Edit();
            mSharedPreferencesEditor.PutBoolean(Consts.K_IS_UPDATE_VERSION_NO_REMIND, isUpdateVersionNoRemind);
            mSharedPreferencesEditor.Commit();
        }

        //----------------------------------- OneSignal ------------------------------------------------

        public void RegisterOneSignalPushNotification()
        {
            // InFocusDisplaying None keeps OneSignal from showing anything itself while the app is
            // in front, which leaves HandleNotificationReceived to show the app's own dialog. Both
            // handlers are attached in the builder chain before EndInit.
            OneSignal.Current.StartInit(Consts.ONE_SIGNAL_APP_ID)
                .InFocusDisplaying(OSInFocusDisplayOption.None)
                .HandleNotificationReceived(HandleNotificationReceived)
                .HandleNotificationOpened(HandleNotificationOpened)
                .EndInit();
            OneSignal.Current.RegisterForPushNotifications();
            // IdsAvailable reports the player id and push token asynchronously. Only when a token
            // exists is the player id saved, and after a 5000 ms delay the os tag is sent. Without
            // a token, the id is only logged and not stored.
            OneSignal.Current.IdsAvailable(async (playerID, pushToken) =>
            {
                if (pushToken != null)
                {
                    System.Console.WriteLine("OneSignal IdsAvailable [{0}] : {1}", playerID, pushToken);
                    SaveOneSignalPlayerId(playerID);
                    await Task.Delay(5000);
                    SetOneSignalTagsAsync();
                }
                else
                {
                    System.Console.WriteLine("OneSignal NOT IdsAvailable [{0}]", playerID);
                }
            });
        }

        /// <summary>
        /// Sends a single tag, os = android, for this player.
        /// </summary>
        private void SetOneSignalTagsAsync()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>() { { "os", "android" } };
            OneSignal.Current.SendTags(dic);
        }

        /// <summary>
        /// Apply makes the id visible to LoadOneSignalPlayerId immediately, even before it reaches
        /// disk.
        /// </summary>
        void SaveOneSignalPlayerId(String playerId)
        {
            ISharedPreferences mSharedPreferences = this.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            ISharedPreferencesEditor mSharedPreferencesEditor = mSharedPreferences.Edit();
            mSharedPreferencesEditor.PutString(Consts.ONE_SIGNAL_SAVED_KEY, playerId);
            mSharedPreferencesEditor.Apply();
        }

        /// <summary>
        /// Returns an empty string instead of null when no id was saved. CheckIsGetSettingsRequest
        /// compares against that empty string.
        /// </summary>
        public String LoadOneSignalPlayerId()
        {
            ISharedPreferences mSharedPreferences = this.GetSharedPreferences(Consts.K_SHARED_PREFERENCES, FileCreationMode.Private);
            String playerId = mSharedPreferences.GetString(Consts.ONE_SIGNAL_SAVED_KEY, null);
            if (playerId == null)
            {
                return "";
            }
            return playerId;
        }

        // called when a notification arrives while the app is in the foreground
        private void HandleNotificationReceived(OSNotification notification)
        {
            // Shows nothing while the app is in the background. Payloads without additional data
            // are ignored. A missing type reads as an empty string, and the type then chooses
            // which dialog is shown.
            if (mIsAppForeground == false)
            {
                return;
            }

            try
            {
                OSNotificationPayload payload = notification.payload;
                Dictionary<string, object> additionalData = payload.additionalData;
                if (additionalData == null)
                {
                    return;
                }
                string message = payload.body;
                string title = payload.title;
                string type = additionalData.ContainsKey("type") ? additionalData["type"].ToString() : "";

                // The tracked activity hosts the dialog, so it appears on whichever activity was
                // last created, started or resumed.
                Activity activity = CrossCurrentActivity.Current.Activity;

                // public and new_message get a dialog with a close button only. Every other type,
                // including an empty one, adds a second button that navigates through
                // OpenSpecifyVC.
                if (type == "public" || type == "new_message")
                {
                    activity.RunOnUiThread(()=> {
                        AlertDialog alertDialog = new AlertDialog.Builder(activity).Create();
                        alertDialog.SetTitle(title);
                        alertDialog.SetMessage(message);
                        alertDialog.SetButton("關閉", (sender, args) => {
                        });
                        alertDialog.Show();
                    });
                }
                else
                {
                    activity.RunOnUiThread(()=> {
                        AlertDialog alertDialog = new AlertDialog.Builder(activity).Create();
                        alertDialog.SetTitle(title);
                        alertDialog.SetMessage(message);
                        alertDialog.SetButton("關閉", (sender, args) => {
                        });
                        alertDialog.SetButton2("轉入畫面", (sender, args) => {
                            // Set just before navigating, so the opened screen sees the value that
                            // matches this notification's type.
                            GoToPushNext = (type == "search" || type == "user_query_area");
                            OpenSpecifyVC(additionalData);
                        });
                        alertDialog.Show();
                    });
                }
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        // called when the user opens a notification
        private void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
            // Handles a tap on a notification. It sets GoToPushNext, logs td_app_push for a known
            // type, and then navigates now or defers. Payloads without additional data stop here,
            // and any exception is only written to the console.
            try
            {
                OSNotificationPayload payload = result.notification.payload;
                Dictionary<string, object> additionalData = payload.additionalData;
                if (additionalData == null)
                {
                    return;
                }
                string type = additionalData.ContainsKey("type") ? additionalData["type"].ToString() : "";
                GoToPushNext = (type == "search" || type == "user_query_area");

                String parameter_value = "";
                if (type == "public")
                {
                    parameter_value = Consts.kGaEventLabelPublic;
                }
                else if (type == "article")
                {
                    parameter_value = Consts.kGaEventLabelArticle;
                }
                else if (type == "favorite")
                {
                    parameter_value = Consts.kGaEventLabelFavorite;
                }
                else if (type == "search")
                {
                    parameter_value = Consts.kGaEventLabelSearch;
                }
                else if (type == "user_query_area")
                {
                    parameter_value = Consts.kGaEventLabelUserQueryArea;
                }
                else if (type == "activity")
                {
                    parameter_value = Consts.kGaEventLabelActivity;
                }
                else if (type == "new_message")
                {
                    parameter_value = Consts.kGaEventLabelNewMessage;
                }

                // Known types map one-to-one to label constants. For example, type favorite logs
                // kGaEventLabelFavorite, while an unrecognized type leaves the value empty and
                // skips the event.
                if (parameter_value != "")
                {
                    string event_name = "td_app_push";
                    string parameter_key = "open_notification";
                    ReportGoogleAnalyticsEvent(event_name, parameter_key, parameter_value);
                }

                // if after app startup and then open sub vc
                if (mIsAppReady)
                {
                    // Clearing mAdditionalData afterwards also drops any payload deferred earlier,
                    // so the parameterless OpenSpecifyVC will not replay it.
                    OpenSpecifyVC(additionalData);
                    mAdditionalData = null;
                }
                else
                {
                    // While the app is not ready, the payload waits here. A later tap before
                    // readiness overwrites an earlier pending one.
                    mAdditionalData = additionalData;
                }
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// Replays a deferred payload once: it opens the matching screen and clears the field, so a
        /// second call does nothing.
        /// </summary>
        public void OpenSpecifyVC()
        {
            if (mAdditionalData != null)
            {
                OpenSpecifyVC(mAdditionalData);
                mAdditionalData = null;
            }
        }

        /// <summary>
        /// Maps the payload type to a screen and opens it through OpenPage with isPushNotification
        /// true in every branch, so the same-page guard is bypassed. article opens 5, favorite
        /// opens 4, search and user_query_area open 8, and activity opens 9. public, new_message, a
        /// missing type and unknown types open nothing.
        /// </summary>
        public void OpenSpecifyVC(Dictionary<string, object> additionalData)
        {
            Activity activity = CrossCurrentActivity.Current.Activity;
            string type = additionalData.ContainsKey("type") ? additionalData["type"].ToString() : "";

            if(type == "public" || type == "new_message")
            {
                
            }
            else if (type == "article")
            {
                OpenPage(activity, 5, "", true);
            }
            else if (type == "favorite")
            {
                OpenPage(activity, 4, "", true);
            }
            else if (type == "search")
            {
                // A plain search clears the object id, so screen 8 starts without one.
                mHbObjectId = "";
                OpenPage(activity, 8, "", true);
            }
            else if (type == "user_query_area")
            {
                // For user_query_area, the payload's objectId (empty if absent) is stored and the
                // similar-house list is reset before screen 8 opens.
                string objectId = additionalData.ContainsKey("objectId") ? additionalData["objectId"].ToString() : "";
                mHouseDetailSimilarArray = new List<ASHb>();
                mHbObjectId = objectId;
                OpenPage(activity, 8, "", true);
            }
            else if (type == "activity")
            {
                // activityid is passed as arg and reaches ASActListActivity as the AutoPushUid
                // extra.
                string activityid = additionalData.ContainsKey("activityid") ? additionalData["activityid"].ToString() : "";
                CurPageIndex = -1;
                OpenPage(activity, 9, activityid, true);
            }
        }

        //----------------------------------- Google Analytics ------------------------------------------------
        public void InitGooleAnalyticsTracker()
        {
            // Obtains the FirebaseAnalytics instance once at startup and discards it. Each report
            // below calls GetInstance again. Any failure is only logged.
            try
            {
                FirebaseAnalytics mFirebaseAnalytics = FirebaseAnalytics.GetInstance(this);
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// Logs a screen_view event with screen_name and screen_class parameters. Failures are
        /// written to the console and not rethrown.
        /// </summary>
        public void ReportGoogleAnalyticsScreen(String screen_name, String screen_class)
        {
            try
            {
                Bundle bundle = new Bundle();
                bundle.PutString("screen_name", screen_name);
                bundle.PutString("screen_class", screen_class);

                FirebaseAnalytics.GetInstance(this).LogEvent("screen_view", bundle);
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }
        
        /// <summary>
        /// Sends one string parameter per event. For example, (td_app_push, open_notification,
        /// label) becomes event td_app_push with bundle {open_notification: label}.
        /// </summary>
        public void ReportGoogleAnalyticsEvent(String event_name, String parameter_key, String parameter_value)
        {
            try
            {
                Bundle bundle = new Bundle();
                bundle.PutString(parameter_key, parameter_value);

                FirebaseAnalytics.GetInstance(this).LogEvent(event_name, bundle);
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// Passes the caller's bundle unchanged. There is no try block here, so exceptions reach
        /// the caller.
        /// </summary>
        public void ReportGoogleAnalyticsEventFromQuery(String event_name, Bundle parameters)
        {
            FirebaseAnalytics.GetInstance(this).LogEvent(event_name, parameters);
        }

        //----------------------------------- BigData ------------------------------------------------
        public void ReportBigData(BigData data)
        {
            // A new IV is made for each report. 12 random bytes Base64-encode to exactly 16
            // characters, which UTF-8 encode to 16 bytes, the AES block size that the IV must have
            // in EncryptAES. The same IV string is passed along with the ciphertext.
            String iv = Convert.ToBase64String(RandomNumberGenerator.GetBytes(12));
            String enc_str = CreatePvdata(data, iv);
            ASRequestManager.Instance().ReportBigData(data, enc_str, iv);
        }

        /// <summary>
        /// Builds a query-style string url=…&amp;referrer=…&amp;t=…&amp;deviceid=… and encrypts it.
        /// Null or empty page names become None and are written back into data, so the caller's
        /// BigData object changes too. For example, now_page home with an empty prev_page gives
        /// text starting url=home&amp;referrer=None.
        /// </summary>
        String CreatePvdata(BigData data, String iv)
        {
            String pvdata = "";
            if (data.now_page == null || "".Equals(data.now_page))
            {
                data.now_page = "None";
            }
            pvdata += "url="+data.now_page;

            if (data.prev_page == null || "".Equals(data.prev_page))
            {
                data.prev_page = "None";
            }
            pvdata += "&referrer="+data.prev_page;

            // Seconds since the Unix epoch as a double. Convert.ToInt32 rounds it to the nearest
            // integer, with ties to even, rather than truncating.
            double unixNowTime = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
            int nowTime = Convert.ToInt32(unixNowTime);
            pvdata += "&t="+Convert.ToString(nowTime);

            // The Android ID is added only when ReadPhoneState is granted, or on versions below M,
            // where checkSelfPermission returns true. Otherwise the literal unknown is sent.
            if (checkSelfPermission(Android.Manifest.Permission.ReadPhoneState))
            {
                string deviceId = Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
                pvdata += "&deviceid=" + deviceId;
            }
            else
            {
                pvdata += "&deviceid=unknown";
            }

            return EncryptAES(pvdata, iv);
        }

        /// <summary>
        /// Encrypts the UTF-8 bytes with the configured key and the given IV in CBC mode, using the
        /// default PKCS7 padding, and Base64-encodes the result. For example, 40 input bytes pad to
        /// 48 ciphertext bytes, which become 64 Base64 characters.
        /// </summary>
        String EncryptAES(string source, string iv)
        {
            byte[] bs = Encoding.UTF8.GetBytes(source);
            RijndaelManaged rm = new RijndaelManaged();
            rm.Key = Encoding.UTF8.GetBytes(Consts.AES_KEY);
            rm.IV = Encoding.UTF8.GetBytes(iv);
            rm.Mode = CipherMode.CBC;
            ICryptoTransform ct = rm.CreateEncryptor();
            return Convert.ToBase64String(ct.TransformFinalBlock(bs, 0, bs.Length));
        }

        /// <summary>
        /// Reverses EncryptAES with the same key and mode. The IV string must be the one used for
        /// encryption, or the first block decrypts differently. Input that is not valid Base64 or
        /// not validly padded throws.
        /// </summary>
        public static String DecryptAES(String source, String iv)
        {
            byte[] bs = Convert.FromBase64String(source);
            RijndaelManaged rm = new RijndaelManaged();
            rm.Key = Encoding.UTF8.GetBytes(Consts.AES_KEY);
            rm.IV = Encoding.UTF8.GetBytes(iv);
            rm.Mode = CipherMode.CBC;
            ICryptoTransform ct = rm.CreateDecryptor();
            return Encoding.UTF8.GetString(ct.TransformFinalBlock(bs, 0, bs.Length));
        }

        //-------------------------------------  Network Request  -------------------------------------------------
        public Boolean IsNetworkAvailable()
        {
            // True only when an active network exists and reports connected. Any exception reads
            // as no network.
            try
            {
                ConnectivityManager connectivityManager = (ConnectivityManager)
                    GetSystemService(Context.ConnectivityService);
                NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
                {
                    return true;
                }
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
            return false;
        }

        /// <summary>
        /// Like the wrappers below, returns silently when offline, passes -1 as the request
        /// manager's first argument, and only logs exceptions, so callers get no failure signal.
        /// </summary>
        public void DoHbHouseRequestAll(Boolean isSingleRegionQuery = false, Boolean isGetDateGroup = false)
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                ASRequestManager.Instance().DoHbHouseRequestAll(-1, isSingleRegionQuery, isGetDateGroup);
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// Same flow as DoHbHouseRequestAll, but calls the manager's single request method with the
        /// same two flags.
        /// </summary>
        public void DoHbHouseRequest(Boolean isSingleRegionQuery = false, Boolean isGetDateGroup = false)
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                ASRequestManager.Instance().DoHbHouseRequest(-1, isSingleRegionQuery, isGetDateGroup);
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// Forwards the coordinates and activity id unchanged once a network is available.
        /// </summary>
        public void DoGetHbStoreRequest(double latitude, double longitude, String activity_id)
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                ASRequestManager.Instance().DoGetHbStoreRequest(latitude, longitude, activity_id);
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        public void DoGetLivingAreaRequest(String county, String region)
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                ASRequestManager.Instance().DoGetLivingAreaRequest(county, region);
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        public void DoGetRegionsRequest(String county)
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                ASRequestManager.Instance().DoGetRegionsRequest(county);
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// The appointment fields go to the manager as given. This method checks only connectivity.
        /// </summary>
        public void DoAppointmentRequest(String name, String sex, String phone, String deviceID, String uid)
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                ASRequestManager.Instance().DoAppointmentRequest(name, sex, phone, deviceID, uid);
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        public void DoMsgListRequest(String queryName, String deviceID)
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                ASRequestManager.Instance().DoMsgListRequest(queryName, deviceID);
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        public void DoMsgDetailRequest(String queryName, String notifyID)
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                ASRequestManager.Instance().DoMsgDetailRequest(queryName, notifyID);
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        public void DoGetHouseDetailRequest(String houseID)
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                ASRequestManager.Instance().DoGetHouseDetailRequest(houseID);
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        public void DoGetVrLinkRequest(string houseId)
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                ASRequestManager.Instance().DoGetVrLinkRequest(houseId);
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        public void DoGetActivitiesRequest()
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                ASRequestManager.Instance().DoGetActivitiesRequest();
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// Passes false and null as the manager's extra arguments for a plain settings fetch.
        /// </summary>
        public void DoGetSettingsRequest(String playId, String ostype)
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                ASRequestManager.Instance().DoGetSettingsRequest(playId, ostype, false, null);
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// Asks only when a player id is already saved. The locally stored settings are passed
        /// along with the request.
        /// </summary>
        public void CheckIsGetSettingsRequest()
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                String playerId = LoadOneSignalPlayerId();
                if (playerId != "")
                {
                    ASSettings settings = LoadSettingsCondition();
                    ASRequestManager.Instance().CheckIsGetSettingsRequest(playerId, "android", settings);
                }
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// Sends the given settings for the given player id and OS type. The local copy is saved
        /// separately through SaveSettingsCondition.
        /// </summary>
        public void DoSetSettingsRequest(String playId, String ostype, ASSettings settings)
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                ASRequestManager.Instance().DoSetSettingsRequest(playId, ostype, settings);
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// The OS type is fixed to android here, unlike DoSetSettingsRequest, which takes it as a
        /// parameter.
        /// </summary>
        public void DoSetUserQueryRequest(String playId, String county, String region)
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                ASRequestManager.Instance().DoSetUserQueryRequest(playId, "android", county, region);
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it and errors appear only in the console
        /// log. It reverse-geocodes one address in Traditional Chinese, takes AdminArea as the
        /// county and Locality as the region, and stores both on the shared condition. With send
        /// true, it also reports them with the saved player id. An empty address list makes the
        /// index access throw, which is caught, so the condition stays unchanged.
        /// </summary>
        public async void SetUserQueryFromLocation(LatLng latlng, Boolean send=true)
        {
            try
            {
                Geocoder gecoder = new Geocoder(this, Java.Util.Locale.TraditionalChinese);
                IList<Address> addressList = await gecoder.GetFromLocationAsync(latlng.Latitude, latlng.Longitude, 1);
                string county = addressList[0].AdminArea;
                string region = addressList[0].Locality;

                ASRequestManager.Instance().mCondition.county = county;
                ASRequestManager.Instance().mCondition.region = region;

                if (send)
                {
                    String playerId = LoadOneSignalPlayerId();
                    DoSetUserQueryRequest(playerId, county, region);
                }
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// Called from OnCreate with the stored player id, which may be empty on the first run.
        /// </summary>
        public void DoGetNotificationSubscribedRequest(String playId)
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                ASRequestManager.Instance().DoGetNotificationSubscribedRequest(playId, "android");
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// Sends both subscription switches together, with the OS type fixed to android.
        /// </summary>
        public void DoSetNotificationSubscribedRequest(String playId, Boolean search, Boolean suggest)
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                ASRequestManager.Instance().DoSetNotificationSubscribedRequest(playId, "android", search, suggest);
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// The three clean-unread wrappers differ only in scope (search, suggest or all), and each
        /// reads the player id from preferences.
        /// </summary>
        public void DoCleanSearchUnreadRequest()
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                String playerId = LoadOneSignalPlayerId();
                ASRequestManager.Instance().DoCleanSubscribeUnreadRequest(playerId, "android", "search");
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        public void DoCleanSuggestUnreadRequest()
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                String playerId = LoadOneSignalPlayerId();
                ASRequestManager.Instance().DoCleanSubscribeUnreadRequest(playerId, "android", "suggest");
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// Sends scope all with the player id read from preferences.
        /// </summary>
        public void DoCleanAllUnreadRequest(String playId)
        {
            try
            {
                if (!IsNetworkAvailable())
                {
                    return;
                }

                String playerId = LoadOneSignalPlayerId();
                ASRequestManager.Instance().DoCleanSubscribeUnreadRequest(playerId, "android", "all");
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// Unlike the other wrappers, this one has no try block, so exceptions from the request
        /// manager reach the caller.
        /// </summary>
        public void DoGetIxneFenVersionFromGooglePlayStore(string app_id)
        {
            if (!IsNetworkAvailable())
            {
                return;
            }

            ASRequestManager.Instance().DoGetIxneFenVersionFromGooglePlayStore(app_id);
        }

        /// <summary>
        /// The five permissions checked together by checkSelfPermissions and requested by
        /// requestPermissions.
        /// </summary>
        private static string[] permissions = new string[]{ Android.Manifest.Permission.AccessFineLocation,
                                                    Android.Manifest.Permission.AccessCoarseLocation,
                                                    Android.Manifest.Permission.WriteExternalStorage,
                                                    Android.Manifest.Permission.GetAccounts,
                                                    Android.Manifest.Permission.ReadPhoneState};

        /// <summary>
        /// Below API 23, permissions are granted at install, so this returns true without checking.
        /// From API 23 on, it reports the runtime grant state.
        /// </summary>
        public Boolean checkSelfPermission(string permission)
        {
            int version = Int32.Parse(Android.OS.Build.VERSION.Sdk);
            if (version < (int)Android.OS.BuildVersionCodes.M)
            {
                return true;
            }
            else
            {
                Android.Content.PM.Permission check = ContextCompat.CheckSelfPermission(this, permission);
                return check == Android.Content.PM.Permission.Granted;
            }
        }

        /// <summary>
        /// Stops at the first missing permission. True means all five are granted, or the device is
        /// below API 23.
        /// </summary>
        public Boolean checkSelfPermissions()
        {
            int version = Int32.Parse(Android.OS.Build.VERSION.Sdk);
            if (version < (int)Android.OS.BuildVersionCodes.M)
            {
                return true;
            }

            Boolean result = true;
            foreach (string permission in permissions)
            {
                result = checkSelfPermission(permission);
                if (!result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Set by the first requestPermissions call on API 23 and above, so the request is made at
        /// most once per process, whatever the user answers.
        /// </summary>
        Boolean permission_requested = false;

        /// <summary>
        /// Asks only for the permissions not yet granted, using request code 1, so the activity's
        /// permission-result callback receives that code. When everything is granted, no dialog is
        /// shown.
        /// </summary>
        public void requestPermissions(Activity activity)
        {
            int version = Int32.Parse(Android.OS.Build.VERSION.Sdk);
            if (version < (int)Android.OS.BuildVersionCodes.M)
            {
                return;
            }

            if (permission_requested)
            {
                return;
            }
            permission_requested = true;

            List<String> ungranted_permissions = new List<String>();
            foreach (string permission in permissions)
            {
                if (!checkSelfPermission(permission))
                {
                    ungranted_permissions.Add(permission);
                }
            }

            if (ungranted_permissions.Count > 0)
            {
                ActivityCompat.RequestPermissions(activity, ungranted_permissions.ToArray(), 1);
            }
        }

        /// <summary>
        /// From API 26 (O), the Android ID is returned without any permission. Below that, the
        /// telephony device id is used when ReadPhoneState is granted, and otherwise the result is
        /// an empty string.
        /// </summary>
        public string GetDeviceId()
        {
            string deviceId = "";
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                deviceId = Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
            }
            else if (checkSelfPermission(Android.Manifest.Permission.ReadPhoneState))
            {
                TelephonyManager telephonyManager = (TelephonyManager)GetSystemService(Context.TelephonyService);
                deviceId = telephonyManager.DeviceId;
            }
            return deviceId;
        }
    }
}
