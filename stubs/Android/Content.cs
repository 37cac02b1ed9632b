// Stand-in for Android.Content (Context, Intent with its extras, shared preferences kept in a JSON
// file per name under the device's data folder), Android.Content.PM/Res, Android.OS (Bundle,
// Build, Handler on the UI queue), Android.Runtime, Android.Util, Android.Net, Android.Provider,
// Android.Telephony, Android.Preferences, Android.Manifest and Android.Resource of Mono.Android.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Locations;
using Android.Net;
using Android.Telephony;
using Android.Views;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LocationService = "location";
        public const string LayoutInflaterService = "layout_inflater";
        public const string TelephonyService = "phone";
        public const string ConnectivityService = "connectivity";

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) { return SharedPreferences.Get(name); }

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case LocationService: return new LocationManager();
                case LayoutInflaterService: return LayoutInflater.From(this);
                case TelephonyService: return new TelephonyManager();
                case ConnectivityService: return new ConnectivityManager();
            }
            return null;
        }

        public ContentResolver ContentResolver { get { return ContentResolver.Instance; } }
        public Resources Resources { get { return Resources.Instance; } }
        public string PackageName { get { return AndroidHost.PackageName; } }
        public PackageManager PackageManager { get { return new PackageManager(); } }

        public void StartActivity(Intent intent) { AndroidHost.StartActivity(this, intent, -1); }
    }

    public class ContextWrapper : Context { }

    public sealed class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000, NoAnimation = 0x00010000, ClearTask = 0x00008000
    }

    public enum FileCreationMode { Private = 0, Append = 0x8000 }

    public class Intent : Java.Lang.Object
    {
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent() { }
        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(Intent o)
        {
            Component = o.Component;
            Flags = o.Flags;
            extras = new Dictionary<string, object>(o.extras);
        }

        /// <summary>The activity class the intent names.</summary>
        public Type Component { get; set; }
        public ActivityFlags Flags { get; set; }

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, bool value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, int value) { extras[name] = value; return this; }

        public string GetStringExtra(string name) { return Get(name, (string)null); }
        public bool GetBooleanExtra(string name, bool defaultValue) { return Get(name, defaultValue); }
        public int GetIntExtra(string name, int defaultValue) { return Get(name, defaultValue); }

        T Get<T>(string name, T defaultValue)
        {
            object v;
            return extras.TryGetValue(name, out v) && v is T ? (T)v : defaultValue;
        }

        public override string ToString()
        {
            return "Intent { " + Component?.Name + " " + Flags + " " + string.Join(", ", extras.Select(e => e.Key + "=" + e.Value)) + " }";
        }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        void Apply();
        bool Commit();
    }

    /// <summary>One preferences file: the values in memory, written through to a JSON file on Apply and Commit.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        internal static readonly Dictionary<string, SharedPreferences> Cache = new Dictionary<string, SharedPreferences>();
        readonly string path;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        SharedPreferences(string name)
        {
            path = Path.Combine(AndroidHost.DataDir, "shared_prefs", name + ".json");
            if (!File.Exists(path)) return;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    JsonElement v = p.Value;
                    int i;
                    values[p.Name] = v.ValueKind == JsonValueKind.String ? v.GetString()
                        : v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False ? (object)v.GetBoolean()
                        : v.TryGetInt32(out i) ? (object)i : v.GetInt64();
                }
            }
        }

        internal static SharedPreferences Get(string name)
        {
            lock (Cache)
            {
                SharedPreferences p;
                if (!Cache.TryGetValue(name, out p)) Cache[name] = p = new SharedPreferences(name);
                return p;
            }
        }

        T Get<T>(string key, T defValue)
        {
            lock (values)
            {
                object v;
                return values.TryGetValue(key, out v) && v is T ? (T)v : defValue;
            }
        }

        public string GetString(string key, string defValue) { return Get(key, defValue); }
        public bool GetBoolean(string key, bool defValue) { return Get(key, defValue); }
        public ISharedPreferencesEditor Edit() { return new Editor(this); }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly List<Action<Dictionary<string, object>>> changes = new List<Action<Dictionary<string, object>>>();

            public Editor(SharedPreferences prefs) { this.prefs = prefs; }

            ISharedPreferencesEditor Put(string key, object value)
            {
                changes.Add(d => { if (value == null) d.Remove(key); else d[key] = value; });
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value) { return Put(key, value); }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) { return Put(key, value); }
            /// <summary>
            /// Writes to disk at once here, while Android's Apply updates memory at once and writes
            /// the file in the background.
            /// </summary>
            public void Apply() { Commit(); }

            public bool Commit()
            {
                lock (prefs.values)
                {
                    foreach (Action<Dictionary<string, object>> c in changes) c(prefs.values);
                    changes.Clear();
                    Directory.CreateDirectory(Path.GetDirectoryName(prefs.path));
                    File.WriteAllText(prefs.path, JsonSerializer.Serialize(prefs.values,
                        new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
                }
                return true;
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    [Flags]
    public enum PackageInfoFlags { None = 0 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, Android.Content.PM.PackageInfoFlags flags)
        {
            return GetPackageInfo(packageName, PackageInfoFlags.Of((long)flags));
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Knows only the app's own package here and throws for any other, while Android also
            // finds other installed packages.
            if (packageName != AndroidHost.PackageName) throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = AndroidHost.VersionName };
        }

        public sealed class PackageInfoFlags : Java.Lang.Object
        {
            PackageInfoFlags(long value) { Value = value; }
            public long Value { get; }
            public static PackageInfoFlags Of(long value) { return new PackageInfoFlags(value); }
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public string[] GetStringArray(int id) { return AndroidHost.GetStringArray(id); }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> map = new Dictionary<string, string>();

        public void PutString(string key, string value) { map[key] = value; }
        public string GetString(string key) { string v; return map.TryGetValue(key, out v) ? v : null; }

        public override string ToString() { return string.Join(", ", map.Select(e => e.Key + "=" + e.Value)); }
    }

    public enum BuildVersionCodes { M = 23, O = 26, Tiramisu = 33, UpsideDownCake = 34 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at API level 34 here; on a device these report the running platform's level.
            /// </summary>
            public static string Sdk { get { return "34"; } }
            public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.UpsideDownCake; } }
        }
    }

    public class Handler : Java.Lang.Object
    {
        /// <summary>
        /// Always queues on the UI queue here, whatever thread made the Handler, while an Android
        /// Handler posts to the looper it is bound to.
        /// </summary>
        public bool Post(Action action) { AndroidHost.Post(action); return true; }
        public bool PostDelayed(Action action, long delayMillis) { AndroidHost.PostDelayed(action, delayMillis); return true; }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        /// <summary>Nothing to do: the app's Resource constants are the ids here.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Fixed values here; Android fills density and pixel sizes from the actual screen.
        /// </summary>
        public float Density { get; set; } = 3f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }
}

namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>
        /// Always returns a new object here, while on Android this is null when no network is
        /// active.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo { get { return new NetworkInfo(); } }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        /// <summary>
        /// Always true here, while Android reports the actual connection state.
        /// </summary>
        public bool IsConnected { get { return true; } }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>The stand-in device's id for AndroidId: made once, kept in its data folder.</summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                return name == AndroidId ? DeviceFile("android_id", () => Guid.NewGuid().ToString("N").Substring(0, 16)) : null;
            }

            internal static string DeviceFile(string name, Func<string> make)
            {
                string path = Path.Combine(AndroidHost.DataDir, name);
                if (!File.Exists(path)) File.WriteAllText(path, make());
                return File.ReadAllText(path).Trim();
            }
        }
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        /// <summary>
        /// Returns the Secure AndroidId here, while on Android this reads the telephony device id
        /// and needs the READ_PHONE_STATE permission.
        /// </summary>
        public string DeviceId { get { return Android.Provider.Settings.Secure.GetString(null, Android.Provider.Settings.Secure.AndroidId); } }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context)
        {
            return context.GetSharedPreferences(context.PackageName + "_preferences", Android.Content.FileCreationMode.Private);
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string GetAccounts = "android.permission.GET_ACCOUNTS";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
        }
    }

    public static class Resource
    {
        public static class Layout
        {
            public const int SimpleListItem1 = 17367043;
        }
    }
}

namespace Android.Media
{
    /// <summary>Only imported by the app; this keeps the namespace.</summary>
    internal static class Placeholder { }
}

namespace Android.Views.InputMethods
{
    /// <summary>Only imported by the app; this keeps the namespace.</summary>
    internal static class Placeholder { }
}
