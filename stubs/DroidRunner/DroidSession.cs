// Part of the stand-ins: the runner that plays the Android device's user. It starts the app on the
// stand-in Android (stubs/Android) as a launcher tap would (the [Application] class, then the
// activity whose [Activity] has MainLauncher = true), takes one input line at a time, waits until
// the app is idle and prints the screen. Tests use the same class in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Com.OneSignal;

namespace ixnefen.DroidRunner
{
    /// <summary>By default: the assembly ixnefen.Droid and the Resources beside the runner, a new temp data
    /// folder (shared preferences, device id), no GPS fix, no permission granted yet (a first launch).</summary>
    public class DroidOptions
    {
        public Assembly App { get; set; }
        public string ResourcesDir { get; set; }
        public string DataDir { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public bool GrantAll { get; set; }
        public int IdleTimeoutMillis { get; set; } = 30000;
    }

    public sealed class DroidSession : IDisposable
    {
        DroidOptions options;
        string tempData;
        readonly List<string> notes = new List<string>();

        public Activity Top { get { return AndroidHost.Top; } }

        public string Start(DroidOptions options)
        {
            this.options = options;
            Assembly app = options.App ?? Assembly.Load("ixnefen.Droid");
            string data = options.DataDir ?? (tempData = Path.Combine(Path.GetTempPath(), "ixnefen-android-" + Guid.NewGuid().ToString("N")));
            AndroidHost.Start(app, options.ResourcesDir ?? Path.Combine(AppContext.BaseDirectory, "Resources"), data);
            if (options.Latitude.HasValue && options.Longitude.HasValue)
            {
                AndroidHost.Fix = new Location(LocationManager.GpsProvider) { Latitude = options.Latitude.Value, Longitude = options.Longitude.Value };
            }
            if (options.GrantAll)
            {
                foreach (FieldInfo f in typeof(Android.Manifest.Permission).GetFields()) AndroidHost.Granted.Add((string)f.GetValue(null));
            }
            AndroidHost.Invoke(() =>
            {
                Type appType = app.GetTypes().First(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
                Application application = (Application)Activator.CreateInstance(appType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                application.OnCreate();
                Type launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                application.StartActivity(new Intent(application, launcher).AddFlags(ActivityFlags.NewTask));
            });
            return Idle();
        }

        /// <summary>Waits until idle, draws the screen once (rows may start loading pictures), waits again and returns it.</summary>
        string Idle()
        {
            bool idle = AndroidHost.WaitIdle(options.IdleTimeoutMillis);
            AndroidHost.Invoke(() => Draw(new StringBuilder()));
            if (!(idle && AndroidHost.WaitIdle(options.IdleTimeoutMillis))) notes.Add("! still busy after " + options.IdleTimeoutMillis + " ms");
            return Screen();
        }

        /// <summary>Runs one input line, waits until the app is idle and returns the screen.</summary>
        public string Run(string line)
        {
            List<string> a = Split(line);
            if (a.Count == 0) return Screen();
            try
            {
                AndroidHost.Invoke(() => Do(a));
            }
            catch (Exception e)
            {
                Exception inner = e.InnerException ?? e;
                notes.Add(inner is ArgumentException ? "! " + inner.Message : "crash: " + inner.GetType().Name + ": " + inner.Message);
            }
            return Idle();
        }

        void Do(List<string> a)
        {
            string cmd = a[0];
            Func<int, string> arg = i =>
            {
                if (i >= a.Count) throw new ArgumentException("usage: " + Usage);
                return a[i];
            };
            Func<int, double> num = i => double.Parse(arg(i), System.Globalization.CultureInfo.InvariantCulture);
            switch (cmd)
            {
                case "screen": break;
                case "tap": Tap(arg(1)); break;
                case "item":
                {
                    AdapterView list = Find(arg(1)) as AdapterView;
                    if (list == null) throw new ArgumentException("no list " + a[1] + " on the screen");
                    int n = (int)num(2);
                    if (list.Adapter == null || n < 0 || n >= list.Adapter.Count) throw new ArgumentException(a[1] + " has no row " + n);
                    list.PerformItemClick(list.Adapter.GetView(n, null, list), n, list.Adapter.GetItemId(n));
                    break;
                }
                case "dialog": PressDialog(string.Join(" ", a.Skip(1))); break;
                case "back": AndroidHost.Back(); break;
                case "location": AndroidHost.SetLocation(num(1), num(2)); break;
                case "camera": Map().MoveCameraByUser(new LatLng(num(1), num(2)), (float)num(3)); break;
                case "marker":
                {
                    GoogleMap map = Map();
                    int n = (int)num(1);
                    if (n < 0 || n >= map.Markers.Count) throw new ArgumentException("the map has no marker " + n);
                    map.ClickMarker(map.Markers[n]);
                    break;
                }
                case "push":
                {
                    bool opened = arg(1) == "opened";
                    int extra = opened ? 3 : 5;
                    Dictionary<string, object> data = new Dictionary<string, object> { { "type", arg(2) } };
                    foreach (string kv in a.Skip(extra).Where(s => s.Contains("=")))
                    {
                        data[kv.Substring(0, kv.IndexOf('='))] = kv.Substring(kv.IndexOf('=') + 1);
                    }
                    if (opened) OneSignal.Current.DeliverOpened("", "", data);
                    else OneSignal.Current.DeliverReceived(arg(3), arg(4), data);
                    break;
                }
                default: throw new ArgumentException("unknown input; " + Usage);
            }
        }

        const string Usage = "screen | tap ID|TEXT|tag:TAG | item ID N | dialog TEXT | back | location LAT LON | camera LAT LON ZOOM | marker N"
            + " | push opened TYPE key=value... | push received TYPE TITLE BODY key=value...";

        static List<string> Split(string line)
        {
            List<string> parts = new List<string>();
            StringBuilder cur = null;
            bool quoted = false;
            foreach (char c in line ?? "")
            {
                if (c == '"') { quoted = !quoted; cur = cur ?? new StringBuilder(); }
                else if (char.IsWhiteSpace(c) && !quoted) { if (cur != null) parts.Add(cur.ToString()); cur = null; }
                else (cur = cur ?? new StringBuilder()).Append(c);
            }
            if (cur != null) parts.Add(cur.ToString());
            return parts;
        }

        /// <summary>The shown views a user can reach: a shown dialog's first, then the top activity's.</summary>
        IEnumerable<View> Roots()
        {
            foreach (Dialog d in Enumerable.Reverse(AndroidHost.ShownDialogs)) if (d.ContentView != null) yield return d.ContentView;
            if (Top?.ContentView != null) yield return Top.ContentView;
        }

        static IEnumerable<View> Shown(View v)
        {
            yield return v;
            foreach (View c in v.ShownChildren) foreach (View d in Shown(c)) yield return d;
        }

        /// <summary>A shown view by its Resource.Id name, else by its text.</summary>
        public View Find(string idOrText)
        {
            List<View> shown = Roots().SelectMany(Shown).ToList();
            if (idOrText.StartsWith("tag:")) return shown.FirstOrDefault(v => v.Tag?.ToString() == idOrText.Substring(4));
            return shown.FirstOrDefault(v => AndroidHost.ResourceName("Id", v.Id) == idOrText)
                ?? shown.FirstOrDefault(v => (v as TextView)?.Text == idOrText);
        }

        void Tap(string idOrText)
        {
            View v = Find(idOrText);
            if (v == null) throw new ArgumentException("no view " + idOrText + " on the screen");
            for (View t = v; t != null; t = t.Parent)
            {
                if (!t.Enabled) throw new ArgumentException(idOrText + " is disabled");
                if (t.PerformClick()) return;
            }
            notes.Add("! " + idOrText + " does nothing when tapped");
        }

        void PressDialog(string text)
        {
            Dialog d = AndroidHost.ShownDialogs.LastOrDefault();
            if (d == null) throw new ArgumentException("no dialog is shown");
            AlertDialog alert = d as AlertDialog;
            if (alert != null ? !alert.Press(text) : !(d.ContentView != null && Shown(d.ContentView).OfType<Button>().Any(b => b.Text == text && b.PerformClick())))
            {
                throw new ArgumentException("the dialog has no button " + text);
            }
        }

        GoogleMap Map()
        {
            MapView view = Roots().SelectMany(Shown).OfType<MapView>().FirstOrDefault();
            if (view == null) throw new ArgumentException("no map on the screen");
            return view.Fragment.Map;
        }

        /// <summary>The screen as a user sees it, with what showed since the last screen (toasts, crashes).</summary>
        public string Screen()
        {
            return AndroidHost.Invoke(() =>
            {
                StringBuilder sb = new StringBuilder();
                foreach (string n in notes) sb.AppendLine(n);
                notes.Clear();
                Draw(sb);
                lock (AndroidHost.Toasts)
                {
                    foreach (string t in AndroidHost.Toasts) sb.AppendLine("toast: " + t);
                    AndroidHost.Toasts.Clear();
                }
                lock (AndroidHost.Errors)
                {
                    foreach (string e in AndroidHost.Errors) sb.AppendLine("crash: " + e);
                    AndroidHost.Errors.Clear();
                }
                return sb.ToString();
            });
        }

        void Draw(StringBuilder sb)
        {
            Activity top = Top;
            if (top == null) sb.AppendLine("(no activity: the app is closed)");
            else
            {
                sb.AppendLine("== " + top.GetType().Name + " \"" + top.Title + "\"");
                if (top.ContentView != null) Print(sb, top.ContentView, 1);
            }
            foreach (Dialog d in AndroidHost.ShownDialogs)
            {
                AlertDialog alert = d as AlertDialog;
                List<string> parts = new List<string> { "dialog", alert != null ? null : d.GetType().Name, d.Title != null ? "\"" + d.Title + "\"" : null };
                if (alert != null) parts.Add(": " + alert.Message + " " + string.Concat(alert.ButtonTexts.Select(b => "[" + b + "]")));
                sb.AppendLine(string.Join(" ", parts.Where(p => p != null)).Replace(" : ", ": "));
                if (d.ContentView != null) Print(sb, d.ContentView, 1);
            }
        }

        static string Describe(View v, bool withType)
        {
            List<string> parts = new List<string>();
            string id = AndroidHost.ResourceName("Id", v.Id);
            if (id != null) parts.Add("[" + id + "]");
            if (withType) parts.Add(v.GetType().Name);
            TextView t = v as TextView;
            if (t != null && t.Text != "") parts.Add("\"" + t.Text.Replace("\n", "\\n") + "\"");
            ImageView i = v as ImageView;
            if (i?.ImageName != null) parts.Add("img=" + i.ImageName);
            WebView w = v as WebView;
            if (w != null) parts.Add("web: " + w.Url);
            bool tappable = id == null && v.HasClickHandler;
            if (tappable && v.Tag != null) parts.Add("tag:" + v.Tag);
            if (!v.Enabled) parts.Add("(disabled)");
            if (v.Selected) parts.Add("(selected)");
            bool plain = id == null && (t == null || t.Text == "") && i?.ImageName == null && w == null && !tappable;
            return plain ? null : string.Join(" ", parts);
        }

        static void Print(StringBuilder sb, View v, int depth)
        {
            string pad = new string(' ', depth * 2);
            string line = Describe(v, true);
            MapView mapView = v as MapView;
            AdapterView list = v as AdapterView;
            if (mapView != null)
            {
                GoogleMap map = mapView.Fragment.Map;
                sb.AppendLine(pad + (line ?? "MapView") + " camera " + map.CameraPosition.Target + " zoom " + map.CameraPosition.Zoom);
                for (int m = 0; m < map.Markers.Count; m++)
                {
                    Marker k = map.Markers[m];
                    sb.AppendLine(pad + "  marker #" + m + " \"" + k.Title + "\" at " + k.Position + ": " + string.Join(" | ", k.IconTexts).Replace("\n", " "));
                }
                return;
            }
            if (list != null)
            {
                int count = list.Adapter?.Count ?? 0;
                sb.AppendLine(pad + (line ?? list.GetType().Name) + " (" + count + " rows)");
                for (int r = 0; r < count; r++)
                {
                    View row = list.Adapter.GetView(r, null, list);
                    sb.AppendLine(pad + "  #" + r + " " + string.Join("  ", Shown(row).Select(x => Describe(x, false)).Where(x => x != null)));
                }
                return;
            }
            if (line != null) sb.AppendLine(pad + line);
            foreach (View c in v.ShownChildren) Print(sb, c, line != null ? depth + 1 : depth);
        }

        public void Dispose()
        {
            // Work still in flight would finish in the next session of this process.
            AndroidHost.WaitIdle(options?.IdleTimeoutMillis ?? 0);
            AndroidHost.Stop();
            if (tempData != null && Directory.Exists(tempData)) Directory.Delete(tempData, true);
        }
    }
}
