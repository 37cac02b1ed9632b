// Stand-in for the libraries the app binds besides Mono.Android: AndroidX (ContextCompat and
// ActivityCompat over the stand-in device's permissions, DrawerLayout, AppCompatActivity), OneSignal
// (a plain push stand-in with a stable player id per device, plus two stand-in-only methods that
// deliver a push), Firebase Analytics (keeps a log of events) and Plugin.CurrentActivity.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Com.OneSignal.Abstractions;

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return AndroidHost.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }
    }
}

namespace AndroidX.Core.App
{
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        /// <summary>The stand-in device grants what is asked; the activity pauses for the prompt, gets the result and resumes.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            AndroidHost.RequestPermissions(activity, permissions, requestCode);
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity { }
}

namespace AndroidX.DrawerLayout.Widget
{
    /// <summary>The first child is the content; the others are drawers, seen only while open.</summary>
    public class DrawerLayout : ViewGroup
    {
        public const int LockModeLockedClosed = 1;

        public DrawerLayout(Context context) : base(context) { }

        internal View OpenDrawerView { get; private set; }
        public int LockMode { get; private set; }

        public bool IsDrawerOpen(View drawerView) { return drawerView != null && OpenDrawerView == drawerView; }
        public void OpenDrawer(View drawerView) { OpenDrawerView = drawerView; }
        public void CloseDrawer(View drawerView) { if (OpenDrawerView == drawerView) OpenDrawerView = null; }
        public void SetDrawerLockMode(int lockMode) { LockMode = lockMode; }

        public override IEnumerable<View> ShownChildren
        {
            get { return base.ShownChildren.Where(c => c == GetChildAt(0) || c == OpenDrawerView); }
        }
    }
}

namespace Com.OneSignal.Abstractions
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public class OSNotificationPayload
    {
        public Dictionary<string, object> additionalData;
        public string body;
        public string title;
    }

    public class OSNotification
    {
        public OSNotificationPayload payload;
    }

    public class OSNotificationOpenedResult
    {
        public OSNotification notification;
    }
}

namespace Com.OneSignal
{
    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    public class OneSignal
    {
        static OneSignal current;

        public static OneSignal Current { get { return current ?? (current = new OneSignal()); } }

        /// <summary>Stand-in: a new device starts with a new push service.</summary>
        public static void Reset() { current = null; }

        public string AppId { get; private set; }
        public bool Registered { get; private set; }
        public Dictionary<string, string> Tags { get; } = new Dictionary<string, string>();
        Action<OSNotification> received;
        Action<OSNotificationOpenedResult> opened;

        public Builder StartInit(string appId)
        {
            AppId = appId;
            return new Builder(this);
        }

        public void RegisterForPushNotifications() { Registered = true; }

        /// <summary>Answers with this device's player id (kept in its data folder) and a push token.</summary>
        public void IdsAvailable(IdsAvailableCallback callback)
        {
            string player = Android.Provider.Settings.Secure.DeviceFile("onesignal_player_id", () => Guid.NewGuid().ToString());
            string token = Registered ? "token-" + player.Replace("-", "").Substring(0, 12) : null;
            AndroidHost.Post(() => callback(player, token));
        }

        public void SendTags(Dictionary<string, string> tags)
        {
            lock (Tags) foreach (KeyValuePair<string, string> t in tags) Tags[t.Key] = t.Value;
        }

        static OSNotification Make(string title, string body, Dictionary<string, object> data)
        {
            return new OSNotification { payload = new OSNotificationPayload { title = title, body = body, additionalData = data } };
        }

        /// <summary>Stand-in: a push arrives while the app is in the foreground.</summary>
        public void DeliverReceived(string title, string body, Dictionary<string, object> data)
        {
            OSNotification n = Make(title, body, data);
            AndroidHost.Post(() => received?.Invoke(n));
        }

        /// <summary>Stand-in: the user opens a push.</summary>
        public void DeliverOpened(string title, string body, Dictionary<string, object> data)
        {
            OSNotificationOpenedResult r = new OSNotificationOpenedResult { notification = Make(title, body, data) };
            AndroidHost.Post(() => opened?.Invoke(r));
        }

        public class Builder
        {
            readonly OneSignal owner;

            internal Builder(OneSignal owner) { this.owner = owner; }

            public Builder InFocusDisplaying(OSInFocusDisplayOption option) { return this; }
            public Builder HandleNotificationReceived(Action<OSNotification> handler) { owner.received = handler; return this; }
            public Builder HandleNotificationOpened(Action<OSNotificationOpenedResult> handler) { owner.opened = handler; return this; }
            public void EndInit() { }
        }
    }
}

namespace Firebase.Analytics
{
    public class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics instance = new FirebaseAnalytics();

        /// <summary>Stand-in: every event logged, as "name: key=value, ...".</summary>
        public static readonly List<string> Log = new List<string>();

        public static FirebaseAnalytics GetInstance(Context context) { return instance; }

        public void LogEvent(string name, Android.OS.Bundle parameters)
        {
            lock (Log) Log.Add(name + ": " + parameters);
        }
    }
}

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public Activity Activity { get; set; }
    }
}
