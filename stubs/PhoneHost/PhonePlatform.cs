// The phone stand-in's Xamarin.Forms platform: one main loop that runs posted work and timers in
// order, so async code and Device.BeginInvokeOnMainThread behave as on a phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public class MainLoop : SynchronizationContext
    {
        private readonly object gate = new object();
        private readonly Queue<Action> work = new Queue<Action>();
        private readonly List<(DateTime Due, TimeSpan Interval, Func<bool> Callback)> timers = new List<(DateTime, TimeSpan, Func<bool>)>();

        public override void Post(SendOrPostCallback callback, object state) => Enqueue(() => callback(state));

        /// <summary>
        /// Runs the callback at once on the calling thread instead of queuing it on the loop.
        /// </summary>
        public override void Send(SendOrPostCallback callback, object state) => callback(state);

        public void Enqueue(Action action)
        {
            lock (gate)
            {
                work.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (gate)
            {
                timers.Add((DateTime.UtcNow + interval, interval, callback));
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Runs the next piece of work or due timer; false when none came within waitMs.
        /// </summary>
        public bool RunOnce(int waitMs)
        {
            Action next = null;
            var until = DateTime.UtcNow.AddMilliseconds(waitMs);
            lock (gate)
            {
                while (next == null)
                {
                    var now = DateTime.UtcNow;
                    if (work.Count > 0)
                        next = work.Dequeue();
                    else
                    {
                        var due = timers.FindIndex(t => t.Due <= now);
                        if (due >= 0)
                        {
                            var timer = timers[due];
                            timers.RemoveAt(due);
                            next = () =>
                            {
                                if (timer.Callback())
                                    StartTimer(timer.Interval, timer.Callback);
                            };
                        }
                        else if (now >= until)
                            return false;
                        else
                            Monitor.Wait(gate, TimeSpan.FromMilliseconds(Math.Max(1, Math.Min(20, (until - now).TotalMilliseconds))));
                    }
                }
            }

            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                next();
            }
            catch (Exception e)
            {
                // The exception is printed and the loop keeps going, whereas on Android an
                // unhandled exception on the main thread ends the app.
                Console.Error.WriteLine("app error: " + e);
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
            return true;
        }

        /// <summary>
        /// Runs work until none has come for quietMs (replies from the service included).
        /// </summary>
        public void RunUntilIdle(int quietMs = 250)
        {
            while (RunOnce(quietMs))
            {
            }
        }

        public bool RunUntil(Func<bool> done, int timeoutMs = 10000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!done())
            {
                if (DateTime.UtcNow > until)
                    return false;
                RunOnce(20);
            }
            return true;
        }
    }

    class PhonePlatform : IPlatformServices
    {
        private readonly MainLoop loop;

        public PhonePlatform(MainLoop loop)
        {
            this.loop = loop;
        }

        public bool IsInvokeRequired => SynchronizationContext.Current != loop;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here, whatever the machine's setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => loop.Enqueue(action);

        public Ticker CreateTicker() => new LoopTicker(loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 12,
            NamedSize.Large => 20,
            _ => 14
        };

        /// <summary>
        /// Every name gives Color.Default in this stub, where Android looks up its system colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var client = new HttpClient();
            return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage();

        public void OpenUriAction(Uri uri) => Phone.OpenUri(uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => loop.StartTimer(interval, callback);

        public void QuitApplication() => Phone.Quit();

        /// <summary>
        /// Every view measures 100 by 20 whatever its content or constraints, unlike a real
        /// renderer, which measures the native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
    }

    /// <summary>
    /// Animation frames run on the main loop at 60 a second.
    /// </summary>
    class LoopTicker : Ticker
    {
        private readonly MainLoop loop;
        private bool enabled;

        public LoopTicker(MainLoop loop)
        {
            this.loop = loop;
        }

        protected override void EnableTimer()
        {
            enabled = true;
            loop.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (enabled)
                    SendSignals();
                return enabled;
            });
        }

        protected override void DisableTimer() => enabled = false;
    }

    /// <summary>
    /// The app's own storage, which Forms keeps downloaded images in: a folder in the temp folder.
    /// </summary>
    class FolderStorage : IIsolatedStorageFile
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "brilatra-phone-storage");

        private static string Full(string path) => Path.Combine(Root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
