// Stand-in for the Android head's Xamarin.Forms platform (Xamarin.Forms.Platform.Android): one UI thread with a
// dispatcher, timers, the ticker animations run on, named sizes, a plain text measure, the screen, the system theme,
// the URIs the app opens and Application.Properties kept in a file of the data folder.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    /// <summary>
    /// The phone's UI thread: runs the posted work in order, as the SynchronizationContext of that thread, so that
    /// Device.BeginInvokeOnMainThread, Device.StartTimer and async continuations land on it.
    /// </summary>
    public sealed class UiThread : SynchronizationContext, IDisposable
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly HashSet<Timer> _timers = new HashSet<Timer>();
        private readonly Thread _thread;
        private long _lastWork = Environment.TickCount64;
        private int _pending;

        public UiThread()
        {
            _thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var action in _queue.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        /// <summary>What the app's work on the UI thread threw; on a phone each would end the app.</summary>
        public ConcurrentQueue<Exception> Errors { get; } = new ConcurrentQueue<Exception>();

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state), true);

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Queues the action, unless the phone is off; work that counts keeps the thread from being idle (the
        /// animation ticker does not).
        /// </summary>
        public bool Enqueue(Action action, bool counts)
        {
            if (counts) Interlocked.Increment(ref _pending);
            try
            {
                _queue.Add(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Errors.Enqueue(e);
                    }
                    finally
                    {
                        if (counts) Done();
                    }
                });
                return true;
            }
            catch (InvalidOperationException)
            {
                if (counts) Done();
                return false;
            }
        }

        /// <summary>Runs the action on the UI thread and waits for it; its exception is thrown here.</summary>
        public void Invoke(Action action)
        {
            if (IsCurrent)
            {
                action();
                return;
            }

            ExceptionDispatchInfo failure = null;
            using (var done = new ManualResetEventSlim())
            {
                var queued = Enqueue(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        failure = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, true);
                if (!queued) throw new ObjectDisposedException(nameof(UiThread));
                done.Wait();
            }

            failure?.Throw();
        }

        /// <summary>Calls the callback on the UI thread after each interval until it returns false.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback, bool counts)
        {
            Timer timer = null;
            timer = new Timer(_ => Enqueue(() =>
            {
                var again = false;
                try
                {
                    again = callback();
                }
                finally
                {
                    lock (_timers)
                    {
                        if (again && _timers.Contains(timer)) timer.Change(interval, Timeout.InfiniteTimeSpan);
                        else if (_timers.Remove(timer)) timer.Dispose();
                    }
                }
            }, counts));
            lock (_timers)
            {
                _timers.Add(timer);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>
        /// Waits until no counted work has been queued or run for the quiet time, at most until the limit.
        /// </summary>
        public void WaitIdle(TimeSpan quiet, TimeSpan limit)
        {
            var end = Environment.TickCount64 + (long)limit.TotalMilliseconds;
            while (Environment.TickCount64 < end
                   && (Volatile.Read(ref _pending) > 0 || Environment.TickCount64 - Interlocked.Read(ref _lastWork) < quiet.TotalMilliseconds))
            {
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            lock (_timers)
            {
                foreach (var timer in _timers) timer.Dispose();
                _timers.Clear();
            }

            _queue.CompleteAdding();
        }

        private void Done()
        {
            Interlocked.Exchange(ref _lastWork, Environment.TickCount64);
            Interlocked.Decrement(ref _pending);
        }
    }

    public partial class Phone : IPlatformServices, ISystemResourcesProvider, IDeserializer
    {
        /// <summary>The screen's size in device-independent units.</summary>
        public static readonly Rectangle ScreenBounds = new Rectangle(0, 0, 360, 640);

        private static readonly HttpClient Http = new HttpClient();
        private static readonly DataContractSerializer PropertiesSerializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        private string PropertiesFile => Path.Combine(DataFolder, "PropertyStore.forms");

        /// <summary>The system theme (Light until the theme command changes it).</summary>
        public OSAppTheme RequestedTheme { get; private set; } = OSAppTheme.Light;

        bool IPlatformServices.IsInvokeRequired => !Ui.IsCurrent;

        string IPlatformServices.RuntimePlatform => Device.Android;

        private void SetUpPlatform()
        {
            Device.PlatformServices = this;
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Ticker.SetDefault(null);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(this);
            DependencyService.RegisterSingleton<IDeserializer>(this);
        }

        /// <summary>A canvas repaint is animation work, as the ticker's is, so it does not keep the phone from being idle.</summary>
        void IPlatformServices.BeginInvokeOnMainThread(Action action) => Ui.Enqueue(action, !(action.Target is SKCanvasView));

        Ticker IPlatformServices.CreateTicker() => new PhoneTicker(Ui);

        Assembly[] IPlatformServices.GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        string IPlatformServices.GetHash(string input) => ((IPlatformServices)this).GetMD5Hash(input);

        string IPlatformServices.GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        /// <summary>Android's text sizes.</summary>
        double IPlatformServices.GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        Color IPlatformServices.GetNamedColor(string name) => Color.Default;

        Task<Stream> IPlatformServices.GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        IIsolatedStorageFile IPlatformServices.GetUserStoreForApplication() => new FolderStore(Path.Combine(DataFolder, "store"));

        /// <summary>Another app would open the URI (tel:, mailto:, http:); the screen shows it.</summary>
        void IPlatformServices.OpenUriAction(Uri uri) => Show("opened " + uri);

        void IPlatformServices.StartTimer(TimeSpan interval, Func<bool> callback) => Ui.StartTimer(interval, callback, true);

        void IPlatformServices.QuitApplication() => Close();

        /// <summary>
        /// A plain text measure: 8 units a character on lines of 20 units, wrapped to the width; 40 x 40 without text.
        /// </summary>
        SizeRequest IPlatformServices.GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = TextOf(view);
            if (text == null) return new SizeRequest(new Size(40, 40));
            var width = Math.Min(Math.Max(text.Length, 1) * 8, double.IsInfinity(widthConstraint) ? double.MaxValue : Math.Max(widthConstraint, 8));
            return new SizeRequest(new Size(width, 20 * Math.Ceiling(Math.Max(text.Length, 1) * 8 / width)));
        }

        IResourceDictionary ISystemResourcesProvider.GetSystemResources() => new ResourceDictionary();

        Task<IDictionary<string, object>> IDeserializer.DeserializePropertiesAsync()
        {
            if (!File.Exists(PropertiesFile)) return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
            using (var stream = File.OpenRead(PropertiesFile))
            {
                return Task.FromResult((IDictionary<string, object>)PropertiesSerializer.ReadObject(stream));
            }
        }

        Task IDeserializer.SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            using (var stream = File.Create(PropertiesFile))
            {
                PropertiesSerializer.WriteObject(stream, properties.ToDictionary(p => p.Key, p => p.Value));
            }

            return Task.CompletedTask;
        }

        private sealed class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(ScreenBounds.Width * ScalingFactor, ScreenBounds.Height * ScalingFactor);

            public override Size ScaledScreenSize => ScreenBounds.Size;

            public override double ScalingFactor => 3;
        }

        /// <summary>Sends the animations a signal each 16 ms on the UI thread while any runs.</summary>
        private sealed class PhoneTicker : Ticker
        {
            private readonly UiThread _ui;
            private int _run;

            public PhoneTicker(UiThread ui) => _ui = ui;

            protected override void EnableTimer()
            {
                var run = ++_run;
                _ui.StartTimer(TimeSpan.FromMilliseconds(16), () =>
                {
                    if (run != _run) return false;
                    SendSignals(16);
                    return true;
                }, false);
            }

            protected override void DisableTimer() => _run++;
        }

        /// <summary>The application's own storage, a folder of the data folder.</summary>
        private sealed class FolderStore : IIsolatedStorageFile
        {
            private readonly string _root;

            public FolderStore(string root) => Directory.CreateDirectory(_root = root);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));

            private string Full(string path) => Path.Combine(_root, path);
        }
    }
}
