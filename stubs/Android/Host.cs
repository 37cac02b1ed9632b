// Stand-in for the Android device itself (the part of the OS that hosts an app): the app's
// resources, its data folder, the UI thread with its message queue, the activity stack with the
// lifecycle order Android follows, the shown dialogs and toasts, the GPS fix, the granted
// permissions, and when the app is idle (UI queue empty and no HTTP request in flight).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Locations;

namespace Android.App
{
    public static class AndroidHost
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public static Assembly AppAssembly { get; private set; }
        public static string ResourcesDir { get; private set; }
        public static string DataDir { get; private set; }
        public static string PackageName { get; private set; }
        public static string VersionName { get; private set; }
        public static Application App { get; internal set; }

        public static readonly List<Activity> Stack = new List<Activity>();
        public static readonly List<Dialog> Dialogs = new List<Dialog>();
        public static readonly List<string> Toasts = new List<string>();
        /// <summary>Exceptions that reached the UI loop (a crash on a device).</summary>
        public static readonly List<string> Errors = new List<string>();
        public static readonly HashSet<string> Granted = new HashSet<string>();
        internal static readonly List<ILocationListener> LocationListeners = new List<ILocationListener>();
        public static Location Fix { get; set; }

        static readonly Dictionary<string, Dictionary<string, int>> byName = new Dictionary<string, Dictionary<string, int>>();
        static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        static readonly Dictionary<string, string[]> arrays = new Dictionary<string, string[]>();
        static int nextId = -1000;

        // UI thread
        static readonly object gate = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly List<KeyValuePair<DateTime, Action>> delayed = new List<KeyValuePair<DateTime, Action>>();
        static Thread ui;
        static bool running, executing;
        static int httpInFlight;
        // The app reads a reply's body and posts its continuation after the response event, on
        // pool threads, so a reply counts as in flight a while longer.
        static long lastHttpEvent;
        static IDisposable httpSubscription;

        /// <summary>Starts a new device for the app: resets every state and starts the UI thread.</summary>
        public static void Start(Assembly app, string resourcesDir, string dataDir)
        {
            Stop();
            AppAssembly = app;
            ResourcesDir = resourcesDir;
            DataDir = dataDir;
            Directory.CreateDirectory(dataDir);
            Stack.Clear(); Dialogs.Clear(); Toasts.Clear(); Errors.Clear(); Granted.Clear();
            LocationListeners.Clear(); Fix = null; App = null;
            SharedPreferences.Cache.Clear();
            Com.OneSignal.OneSignal.Reset();
            lock (Firebase.Analytics.FirebaseAnalytics.Log) Firebase.Analytics.FirebaseAnalytics.Log.Clear();
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = null;
            LoadResources();
            string granted = Path.Combine(dataDir, "permissions");
            if (File.Exists(granted)) Granted.UnionWith(File.ReadAllLines(granted));
            if (httpSubscription == null)
            {
                httpSubscription = DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(l =>
                {
                    if (l.Name == "HttpHandlerDiagnosticListener")
                    {
                        l.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                        {
                            if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref httpInFlight);
                            else if (e.Key == "System.Net.Http.Response") Interlocked.Decrement(ref httpInFlight);
                            Volatile.Write(ref lastHttpEvent, DateTime.UtcNow.Ticks);
                        }));
                    }
                }));
            }
            // A device runs its network on threads of its own: enough pool threads that replies
            // never wait for one.
            ThreadPool.SetMinThreads(64, 64);
            lock (gate) { queue.Clear(); delayed.Clear(); running = true; }
            ui = new Thread(Loop) { IsBackground = true, Name = "main" };
            ui.Start();
        }

        /// <summary>Closes every activity (pause, stop, destroy) and ends the UI thread.</summary>
        public static void Stop()
        {
            if (ui == null) return;
            try
            {
                Invoke(() => { foreach (Activity a in Stack) a.IsFinishing = true; Settle(); });
            }
            catch (Exception) { }
            lock (gate) { running = false; Monitor.PulseAll(gate); }
            if (Thread.CurrentThread != ui) ui.Join(5000);
            ui = null;
        }

        static void LoadResources()
        {
            byName.Clear(); strings.Clear(); arrays.Clear();
            Type res = AppAssembly?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null)
                ?? AppAssembly?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
            if (res != null)
            {
                foreach (Type nested in res.GetNestedTypes())
                {
                    Dictionary<string, int> map = new Dictionary<string, int>();
                    foreach (FieldInfo f in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        if (f.FieldType == typeof(int)) map[f.Name] = (int)f.GetValue(null);
                    }
                    byName[nested.Name] = map;
                }
            }
            string values = Path.Combine(ResourcesDir ?? "", "values");
            if (Directory.Exists(values))
            {
                foreach (string file in Directory.GetFiles(values, "*.xml"))
                {
                    XElement doc = XDocument.Load(file).Root;
                    foreach (XElement s in doc.Elements("string")) strings[(string)s.Attribute("name")] = s.Value;
                    foreach (XElement a in doc.Elements("string-array"))
                    {
                        arrays[(string)a.Attribute("name")] = a.Elements("item").Select(i => Text(i.Value)).ToArray();
                    }
                }
            }
            string manifest = Path.Combine(ResourcesDir ?? "", "AndroidManifest.xml");
            XElement root = File.Exists(manifest) ? XDocument.Load(manifest).Root : null;
            PackageName = (string)root?.Attribute("package") ?? AppAssembly?.GetName().Name.ToLowerInvariant();
            VersionName = (string)root?.Attribute(AndroidNs + "versionName") ?? "1.0";
        }

        /// <summary>The value of Resource.{kind}.{name}, or 0 when the app has no such constant.</summary>
        public static int ResourceId(string kind, string name)
        {
            Dictionary<string, int> map;
            int id;
            return byName.TryGetValue(kind, out map) && map.TryGetValue(name, out id) ? id : 0;
        }

        /// <summary>The name of a Resource.{kind} constant, or null.</summary>
        public static string ResourceName(string kind, int id)
        {
            Dictionary<string, int> map;
            if (id == 0 || !byName.TryGetValue(kind, out map)) return null;
            foreach (KeyValuePair<string, int> e in map) if (e.Value == id) return e.Key;
            return null;
        }

        /// <summary>A view id from "@+id/name": the app's constant, else a new id kept under that name.</summary>
        internal static int ViewId(string name)
        {
            int id = ResourceId("Id", name);
            if (id != 0) return id;
            if (!byName.ContainsKey("Id")) byName["Id"] = new Dictionary<string, int>();
            id = nextId--;
            byName["Id"][name] = id;
            return id;
        }

        /// <summary>A text as a layout or a label gives it: a literal or "@string/name".</summary>
        public static string Text(string value)
        {
            string s;
            if (value != null && value.StartsWith("@string/"))
            {
                return strings.TryGetValue(value.Substring(8), out s) ? s : value;
            }
            return value;
        }

        internal static string[] GetStringArray(int id)
        {
            string[] a;
            if (arrays.TryGetValue(ResourceName("Array", id) ?? "", out a)) return a.ToArray();
            throw new Android.Content.Res.Resources.NotFoundException("String array resource ID #0x" + id.ToString("x"));
        }

        // The UI thread

        public static bool IsUiThread { get { return Thread.CurrentThread == ui; } }

        public static void Post(Action action)
        {
            lock (gate) { queue.Enqueue(action); Monitor.PulseAll(gate); }
        }

        public static void PostDelayed(Action action, long delayMillis)
        {
            lock (gate)
            {
                delayed.Add(new KeyValuePair<DateTime, Action>(DateTime.UtcNow.AddMilliseconds(delayMillis), action));
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs an action on the UI thread and waits for it; its exception is thrown here.</summary>
        public static void Invoke(Action action)
        {
            Invoke<object>(() => { action(); return null; });
        }

        public static T Invoke<T>(Func<T> func)
        {
            if (IsUiThread) return func();
            T result = default(T);
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                if (!done.Wait(60000)) throw new TimeoutException("the UI thread did not answer");
            }
            if (error != null) throw new TargetInvocationException(error);
            return result;
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            while (true)
            {
                Action next = null;
                lock (gate)
                {
                    while (running && next == null)
                    {
                        DateTime now = DateTime.UtcNow;
                        int due = delayed.FindIndex(d => d.Key <= now);
                        if (due >= 0) { next = delayed[due].Value; delayed.RemoveAt(due); }
                        else if (queue.Count > 0) next = queue.Dequeue();
                        else
                        {
                            TimeSpan wait = delayed.Count > 0 ? delayed.Min(d => d.Key) - now : TimeSpan.FromSeconds(1);
                            Monitor.Wait(gate, wait < TimeSpan.Zero ? TimeSpan.Zero : wait);
                        }
                    }
                    if (!running) return;
                    executing = true;
                }
                // An exception from a posted action is recorded and the loop goes on to the next
                // action, while on Android an uncaught exception on the main thread ends the app's
                // process.
                try { next(); }
                catch (Exception e)
                {
                    lock (Errors) Errors.Add(e.GetType().Name + ": " + e.Message);
                    Console.Error.WriteLine("[android] uncaught on the UI thread: " + e);
                }
                finally { lock (gate) executing = false; }
            }
        }

        static bool Busy()
        {
            lock (gate)
            {
                DateTime soon = DateTime.UtcNow.AddSeconds(3);
                return executing || queue.Count > 0 || delayed.Any(d => d.Key <= soon) || Volatile.Read(ref httpInFlight) > 0
                    || DateTime.UtcNow.Ticks - Volatile.Read(ref lastHttpEvent) < TimeSpan.TicksPerMillisecond * 400;
            }
        }

        /// <summary>Waits until the UI queue is empty and no request is in flight, for 150 ms on end.</summary>
        public static bool WaitIdle(int timeoutMillis = 30000)
        {
            Stopwatch total = Stopwatch.StartNew();
            Stopwatch quiet = null;
            while (total.ElapsedMilliseconds < timeoutMillis)
            {
                if (Busy()) quiet = null;
                else if (quiet == null) quiet = Stopwatch.StartNew();
                else if (quiet.ElapsedMilliseconds >= 150) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        // Activities

        public static Activity Top { get { return Stack.LastOrDefault(a => !a.IsFinishing); } }

        /// <summary>The dialogs on the screen: those of the top activity's window.</summary>
        public static List<Dialog> ShownDialogs { get { return Dialogs.Where(d => d.Owner == null || d.Owner == Top).ToList(); } }

        internal static void StartActivity(Context from, Intent intent, int requestCode)
        {
            // Only explicit intents are handled here: an intent with no component throws at once,
            // while Android would first try to resolve an implicit intent through the intent
            // filters of the installed apps.
            if (intent.Component == null) throw new ActivityNotFoundException("No Activity found to handle " + intent);
            Activity caller = from as Activity;
            Intent copy = new Intent(intent);
            Post(() =>
            {
                Activity next = (Activity)Activator.CreateInstance(intent.Component);
                next.Intent = copy;
                next.ResultTo = requestCode >= 0 ? caller : null;
                next.RequestCode = requestCode;
                if ((copy.Flags & ActivityFlags.ClearTask) != 0 && (copy.Flags & ActivityFlags.NewTask) != 0)
                {
                    foreach (Activity a in Stack) a.IsFinishing = true;
                }
                Stack.Add(next);
                Settle();
            });
        }

        /// <summary>
        /// Brings the stack to its wanted state in Android's order: the leaving top pauses, finished
        /// activities leave the stack with their results, the new top is created or restarted and
        /// resumed, then the covered ones stop and the finished ones stop and are destroyed.
        /// </summary>
        internal static void Settle()
        {
            Activity top = Top;
            foreach (Activity a in Stack.ToList()) if (a != top && a.State == Activity.Life.Resumed) a.PerformPause();
            List<Activity> gone = Stack.Where(a => a.IsFinishing).ToList();
            Stack.RemoveAll(a => a.IsFinishing);
            foreach (Activity g in gone)
            {
                if (g.ResultTo != null && !g.ResultTo.IsFinishing && g.State != Activity.Life.None)
                {
                    g.ResultTo.PendingResults.Add(Tuple.Create(g.RequestCode, g.ResultCode, g.ResultData));
                }
            }
            if (top != null)
            {
                if (top.State == Activity.Life.None)
                {
                    top.PerformCreate();
                    if (!top.IsFinishing) { top.PerformStart(); top.PerformResume(); }
                }
                else if (top.State == Activity.Life.Stopped)
                {
                    top.DeliverResults();
                    top.PerformRestart(); top.PerformStart(); top.PerformResume();
                }
                else if (top.State == Activity.Life.Paused)
                {
                    top.DeliverResults();
                    top.PerformResume();
                }
            }
            foreach (Activity a in Stack.ToList()) if (a != top && a.State == Activity.Life.Paused) a.PerformStop();
            foreach (Activity g in gone)
            {
                if (g.State == Activity.Life.Resumed) g.PerformPause();
                if (g.State == Activity.Life.Paused) g.PerformStop();
                if (g.State != Activity.Life.Destroyed && g.State != Activity.Life.None) g.PerformDestroy();
                Dialogs.RemoveAll(d => d.Owner == g);
            }
        }

        /// <summary>The back key: a cancelable dialog closes, then an open drawer, else the top activity gets it.</summary>
        public static void Back()
        {
            Dialog dialog = ShownDialogs.LastOrDefault();
            if (dialog != null)
            {
                if (dialog.Cancelable) dialog.Cancel();
                return;
            }
            Activity top = Top;
            if (top == null) return;
            if (top.ContentView != null && top.ContentView.CloseOpenDrawer()) return;
            top.OnKeyDown(Android.Views.Keycode.Back, new Android.Views.KeyEvent(Android.Views.KeyEventActions.Down, Android.Views.Keycode.Back));
        }

        /// <summary>A new GPS fix: kept as the last known one and given to every registered listener.</summary>
        public static void SetLocation(double latitude, double longitude)
        {
            Location fix = new Location(LocationManager.GpsProvider) { Latitude = latitude, Longitude = longitude };
            Post(() =>
            {
                Fix = fix;
                foreach (ILocationListener l in LocationListeners.ToList()) l.OnLocationChanged(fix);
            });
        }

        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            // The prompt pauses the activity; the answer comes after what was already queued (a start goes on top).
            Post(() =>
            {
                if (activity.State == Activity.Life.Resumed) activity.PerformPause();
                Post(() =>
                {
                    // Every requested permission is granted, and the result always reports Granted
                    // for each one; on Android the user can deny, and the result then holds Denied
                    // for that permission.
                    foreach (string p in permissions) Granted.Add(p);
                    File.WriteAllLines(Path.Combine(DataDir, "permissions"), Granted);
                    activity.OnRequestPermissionsResult(requestCode, permissions,
                        permissions.Select(p => Android.Content.PM.Permission.Granted).ToArray());
                    if (activity.State == Activity.Life.Paused && activity == Top) activity.PerformResume();
                });
            });
        }

        class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { AndroidHost.Post(() => d(state)); }
            public override void Send(SendOrPostCallback d, object state) { Invoke(() => d(state)); }
            public override SynchronizationContext CreateCopy() { return this; }
        }

        class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;
            public Observer(Action<T> next) { this.next = next; }
            public void OnNext(T value) { next(value); }
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }
    }
}
