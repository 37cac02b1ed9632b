// Stand-in for the Xamarin.Forms platform services that a platform head (Xamarin.Forms.Platform.*)
// registers: Device.PlatformServices (main loop, timers, hashes, user storage, HTTP streams) and the
// system resources provider that Application asks DependencyService for.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ixnefen.FormsHost
{
    public class Platform : IPlatformServices
    {
        /// <summary>The host's main loop: every action posted to the main thread waits here.</summary>
        public static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        public static int MainThread;
        static readonly HttpClient http = new HttpClient();

        public static void Init()
        {
            MainThread = Environment.CurrentManagedThreadId;
            Device.PlatformServices = new Platform();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        }

        /// <summary>Runs what is waiting on the main loop, including what those actions post.</summary>
        public static void Pump()
        {
            Action action;
            while (Queue.TryTake(out action))
                action();
        }

        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != MainThread;
        /// <summary>
        /// The theme is fixed at Light here, while a platform head reports the device's current
        /// light or dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        /// <summary>
        /// Device.RuntimePlatform reads this value, so app checks against Device.Android or
        /// Device.iOS come out false under this stub.
        /// </summary>
        public string RuntimePlatform => "FormsHost";

        public void BeginInvokeOnMainThread(Action action) { Queue.Add(action); }

        public Ticker CreateTicker() { return new LoopTicker(); }

        public Assembly[] GetAssemblies() { return AppDomain.CurrentDomain.GetAssemblies(); }

        public string GetHash(string input) { return Hex(SHA256.HashData(Encoding.UTF8.GetBytes(input))); }

        public string GetMD5Hash(string input) { return Hex(MD5.HashData(Encoding.UTF8.GetBytes(input))); }

        static string Hex(byte[] bytes) { return Convert.ToHexString(bytes).ToLowerInvariant(); }

        /// <summary>
        /// The same sizes are given for every element here, and targetElementType and useOldSizes
        /// are ignored, while the Android platform services choose the size by the kind of element.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 20;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) { return Color.Default; }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await http.GetAsync(uri, cancellationToken);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() { return new UserStore(); }

        /// <summary>
        /// The URI is only written to the log here, while a platform head opens it with the
        /// system's handler.
        /// </summary>
        public void OpenUriAction(Uri uri) { Console.WriteLine("open " + uri); }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Queue.Add(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() { Queue.CompleteAdding(); }

        /// <summary>No native views measure here; a view asks for no room of its own.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(0, 0));
        }

        class LoopTicker : Ticker
        {
            Timer timer;
            protected override void EnableTimer() { timer = new Timer(_ => Queue.Add(() => SendSignals(-1)), null, 16, 16); }
            protected override void DisableTimer() { timer?.Dispose(); timer = null; }
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() { return new ResourceDictionary(); }
        }

        /// <summary>The application's user storage, a folder under the temp directory.</summary>
        class UserStore : IIsolatedStorageFile
        {
            static readonly string root = Path.Combine(Path.GetTempPath(), "ixnefen-formshost");

            string Full(string path) { return Path.Combine(root, path); }

            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) { return Task.FromResult(Directory.Exists(Full(path))); }
            public Task<bool> GetFileExistsAsync(string path) { return Task.FromResult(File.Exists(Full(path))); }
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) { return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path)))); }
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) { return OpenFileAsync(path, mode, access, FileShare.Read); }
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }
        }
    }
}
