// Stand-in for the Android host: the platform hooks that Forms.Init sets up on a phone (Device.PlatformServices with
// its main thread, Device.Info, the system resources and the Application.Properties store), here off-device.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TelviVo.AndroidHost
{
    /// <summary>
    /// The UI thread: one thread that runs queued work in order, as Android's main looper does. Its
    /// SynchronizationContext sends await continuations back to it.
    /// </summary>
    public class AndroidPlatform : SynchronizationContext, IPlatformServices
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _thread;
        static readonly HttpClient Http = new HttpClient();

        /// <summary>Counts the work items run, so a settle loop can tell when the thread is idle.</summary>
        public long Ran;

        /// <summary>Runs after every work item (the renderer's page tracking).</summary>
        public Action AfterEach;

        public AndroidPlatform()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public int Pending => _queue.Count;

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref Ran);
                try
                {
                    action();
                    AfterEach?.Invoke();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("!! unhandled on the main thread: " + ex);
                }
            }
        }

        /// <summary>Runs func on the main thread and waits for its result.</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (!IsInvokeRequired)
                return func();
            var result = new TaskCompletionSource<T>();
            _queue.Add(() =>
            {
                try { result.SetResult(func()); }
                catch (Exception ex) { result.SetException(ex); }
            });
            return result.Task.GetAwaiter().GetResult();
        }

        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

        public bool IsInvokeRequired => Thread.CurrentThread != _thread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _queue.Add(action);

        public Ticker CreateTicker() => new FrameTicker(this);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>Sizes in dp, a phone's text sizes.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Caption: return 12;
                case NamedSize.Title: return 24;
                case NamedSize.Header: return 32;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no image cache off-device");

        /// <summary>No browser here: the screen tells which address the app opened.</summary>
        public void OpenUriAction(Uri uri) => Host.Current?.Note("opened " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() => Host.Current?.Close();

        /// <summary>Nothing is drawn, so native views take no room.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    /// <summary>Animation frames every 16 ms on the main thread, so Forms animations run to their end.</summary>
    class FrameTicker : Ticker
    {
        readonly AndroidPlatform _platform;
        Timer _timer;

        public FrameTicker(AndroidPlatform platform) => _platform = platform;

        protected override void EnableTimer() =>
            _timer = new Timer(_ => _platform.BeginInvokeOnMainThread(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>A 360 x 640 dp portrait phone at density 3.</summary>
    class PhoneInfo : Xamarin.Forms.Internals.DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Application.Properties kept in a file in the data folder.</summary>
    class PropertyStore : IDeserializer
    {
        readonly string _file;
        static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        public PropertyStore(string dataDir) => _file = Path.Combine(dataDir, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(_file))
                return Task.FromResult<IDictionary<string, object>>(null);
            using (var stream = File.OpenRead(_file))
                return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)Serializer.ReadObject(stream));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            using (var stream = File.Create(_file))
                Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }
}
