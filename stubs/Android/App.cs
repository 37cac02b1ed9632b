// Stand-in for Android.App of Mono.Android: Application, Activity with its lifecycle (driven by
// AndroidHost in Android's order), Fragment and FragmentManager, Dialog and AlertDialog (shown on
// the stand-in screen), the [Application] and [Activity] attributes and Result.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : ContextWrapper
    {
        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() { AndroidHost.App = this; }

        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this() { }

        /// <summary>The application's context.</summary>
        public static Android.Content.Context Context { get { return AndroidHost.App; } }

        public virtual void OnCreate() { }

        public virtual void OnTerminate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { callbacks.Add(callback); }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { callbacks.Remove(callback); }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            foreach (IActivityLifecycleCallbacks c in callbacks.ToList()) call(c);
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public class Activity : ContextWrapper
    {
        internal enum Life { None, Created, Started, Resumed, Paused, Stopped, Destroyed }

        internal Life State;
        internal Activity ResultTo;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal readonly List<Tuple<int, Result, Intent>> PendingResults = new List<Tuple<int, Result, Intent>>();
        string title;

        public Activity() { FragmentManager = new FragmentManager(this); }

        public Intent Intent { get; set; }
        public Application Application { get { return AndroidHost.App; } }
        public FragmentManager FragmentManager { get; }
        public bool IsFinishing { get; internal set; }
        /// <summary>Stand-in: the view the activity shows.</summary>
        public View ContentView { get; private set; }

        public string Title
        {
            get
            {
                if (title == null)
                {
                    ActivityAttribute a = GetType().GetCustomAttribute<ActivityAttribute>();
                    title = AndroidHost.Text(a?.Label) ?? AndroidHost.Text("@string/app_name");
                }
                return title;
            }
            set { title = value; }
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState)); }
        protected virtual void OnStart() { Application?.Dispatch(c => c.OnActivityStarted(this)); }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { Application?.Dispatch(c => c.OnActivityResumed(this)); }
        protected virtual void OnPause() { Application?.Dispatch(c => c.OnActivityPaused(this)); }
        protected virtual void OnStop() { Application?.Dispatch(c => c.OnActivityStopped(this)); }
        protected virtual void OnDestroy() { Application?.Dispatch(c => c.OnActivityDestroyed(this)); }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        /// <summary>The base finishes the activity on Back, as Android's onBackPressed does.</summary>
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                OnBackPressed();
                return true;
            }
            return false;
        }

        public virtual void OnBackPressed() { Finish(); }

        public void SetContentView(int layoutResID) { SetContentView(LayoutInflater.From(this).Inflate(layoutResID, null)); }

        public void SetContentView(View view) { ContentView = view; }

        public View FindViewById(int id) { return ContentView?.FindViewById(id); }

        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

        public void StartActivityForResult(Intent intent, int requestCode) { AndroidHost.StartActivity(this, intent, requestCode); }

        public void SetResult(Result resultCode) { SetResult(resultCode, null); }

        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            AndroidHost.Post(AndroidHost.Settle);
        }

        /// <summary>
        /// Does nothing here; on Android these resources choose the animations of the next activity
        /// transition.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }

        public void RunOnUiThread(Action action)
        {
            if (AndroidHost.IsUiThread) action();
            else AndroidHost.Post(action);
        }

        /// <summary>
        /// Always passes null saved state here, while Android passes the saved Bundle when an
        /// activity is recreated.
        /// </summary>
        internal void PerformCreate() { State = Life.Created; OnCreate(null); }
        internal void PerformStart() { State = Life.Started; OnStart(); }
        internal void PerformRestart() { OnRestart(); }
        internal void PerformResume()
        {
            State = Life.Resumed;
            OnResume();
            foreach (Fragment f in FragmentManager.Fragments.Values.ToList()) f.OnResume();
        }
        internal void PerformPause() { State = Life.Paused; OnPause(); }
        internal void PerformStop()
        {
            State = Life.Stopped;
            foreach (Fragment f in FragmentManager.Fragments.Values.ToList()) f.OnStop();
            OnStop();
        }
        internal void PerformDestroy() { State = Life.Destroyed; OnDestroy(); }

        internal void DeliverResults()
        {
            List<Tuple<int, Result, Intent>> results = PendingResults.ToList();
            PendingResults.Clear();
            foreach (Tuple<int, Result, Intent> r in results) OnActivityResult(r.Item1, r.Item2, r.Item3);
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
        public FragmentManager FragmentManager { get { return Activity?.FragmentManager; } }
        public View View { get; internal set; }

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
        public virtual void OnResume() { }
        public virtual void OnStop() { }

        public void StartActivity(Intent intent) { Activity.StartActivity(intent); }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;
        internal readonly Dictionary<int, Fragment> Fragments = new Dictionary<int, Fragment>();

        internal FragmentManager(Activity activity) { this.activity = activity; }

        public Fragment FindFragmentById(int id)
        {
            Fragment f;
            return Fragments.TryGetValue(id, out f) ? f : null;
        }

        public T FindFragmentById<T>(int id) where T : Fragment { return (T)FindFragmentById(id); }

        internal void Add(int id, Fragment fragment)
        {
            fragment.Activity = activity;
            Fragments[id] = fragment;
        }
    }

    public class Dialog : Java.Lang.Object
    {
        bool created;

        public Dialog(Context context) : this(context, 0) { }

        public Dialog(Context context, int themeResId)
        {
            Context = context;
            Owner = context as Activity;
        }

        public Context Context { get; }
        internal Activity Owner { get; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        /// <summary>Stand-in: the title and the content view, as the screen shows them.</summary>
        public string Title { get; private set; }
        public View ContentView { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        public void SetTitle(string title) { Title = title; }
        public void SetContentView(int layoutResID) { ContentView = LayoutInflater.From(Context).Inflate(layoutResID, null); }
        public View FindViewById(int id) { return ContentView?.FindViewById(id); }
        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }
        public void SetCancelable(bool flag) { Cancelable = flag; }
        /// <summary>
        /// Ignored here; on Android this decides whether a touch outside the window cancels the
        /// dialog.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }

        public virtual void Show()
        {
            if (!created)
            {
                created = true;
                OnCreate(null);
            }
            if (!IsShowing)
            {
                IsShowing = true;
                AndroidHost.Dialogs.Add(this);
            }
        }

        public virtual void Dismiss()
        {
            IsShowing = false;
            AndroidHost.Dialogs.Remove(this);
        }

        /// <summary>
        /// Only dismisses here; Android also calls a registered cancel listener before the dialog
        /// is dismissed.
        /// </summary>
        public void Cancel() { Dismiss(); }
    }

    public class AlertDialog : Dialog
    {
        public const int ButtonPositive = -1, ButtonNegative = -2;

        internal readonly SortedDictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>>> Buttons =
            new SortedDictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>>>();

        protected AlertDialog(Context context) : base(context) { }

        public string Message { get; private set; }
        /// <summary>Stand-in: the button texts in the order they show (neutral, negative, positive).</summary>
        public IEnumerable<string> ButtonTexts { get { return Buttons.Values.Select(b => b.Item1); } }

        public void SetMessage(string message) { Message = message; }
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) { Buttons[ButtonPositive] = Tuple.Create(text, handler); }
        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) { Buttons[ButtonNegative] = Tuple.Create(text, handler); }

        /// <summary>Stand-in: the user presses the button with this text; its handler runs, then the dialog closes.</summary>
        public bool Press(string text)
        {
            foreach (KeyValuePair<int, Tuple<string, EventHandler<DialogClickEventArgs>>> b in Buttons)
            {
                if (b.Value.Item1 != text) continue;
                b.Value.Item2?.Invoke(this, new DialogClickEventArgs(b.Key));
                Dismiss();
                return true;
            }
            return false;
        }

        public class Builder
        {
            readonly Context context;

            public Builder(Context context) { this.context = context; }

            public AlertDialog Create() { return new AlertDialog(context); }
        }
    }
}
