// The phone platform's services for Xamarin.Forms on a text console: one UI thread with a queue,
// timers that post to it, and the browser as a line of text.
using System;
using System.Collections.Concurrent;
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

namespace BelbeVo.Host
{
    /// <summary>
    /// The UI thread's SynchronizationContext: work is queued and run by whoever pumps it on that
    /// thread; async void handlers report themselves through OperationStarted/OperationCompleted.
    /// </summary>
    public class UiContext : SynchronizationContext
    {
        /// <summary>
        /// Any thread may Post to this queue, but items run only inside RunOne, in the order they
        /// were added.
        /// </summary>
        readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        /// <summary>
        /// The count of async void methods still running. It is changed through Interlocked because
        /// their continuations may complete on other threads.
        /// </summary>
        int _operations;

        /// <summary>
        /// Captured when the context is constructed, so the constructing thread becomes the UI
        /// thread.
        /// </summary>
        public Thread Thread { get; } = Thread.CurrentThread;

        public int Operations => Volatile.Read(ref _operations);

        /// <summary>
        /// Looks only at the queue. A callback that is running, or an operation that is awaiting,
        /// still counts as idle.
        /// </summary>
        public bool IsIdle => _queue.Count == 0;

        public override void Post(SendOrPostCallback d, object state)
        {
            _queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            // On the UI thread the delegate runs inline. Queueing it and waiting would block the
            // only thread that pumps the queue.
            if (Thread.CurrentThread == Thread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(s =>
                {
                    d(s);
                    done.Set();
                }, state);
                // Another thread blocks here until the UI thread reaches this item in RunOne.
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            // Every copy is this same instance, so all of them share one queue and one operation
            // count.
            return this;
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref _operations);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref _operations);
        }

        /// <summary>
        /// Runs one queued item, waiting up to the given time for one; false when none came.
        /// </summary>
        public bool RunOne(TimeSpan wait)
        {
            // With TimeSpan.Zero this returns at once. An exception thrown by the callback
            // propagates to whoever called RunOne.
            if (!_queue.TryTake(out var item, wait))
            {
                return false;
            }
            item.Callback(item.State);
            return true;
        }
    }

    class PlatformServices : IPlatformServices
    {
        readonly UiContext _ui;
        readonly HashSet<Timer> _timers = new HashSet<Timer>();

        public PlatformServices(UiContext ui)
        {
            _ui = ui;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != _ui.Thread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// App code that branches on Device.RuntimePlatform takes its Android path.
        /// </summary>
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            _ui.Post(_ => action(), null);
        }

        public Ticker CreateTicker()
        {
            // This ticker starts no timer, so it never sends ticks.
            return new NoTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            // Hashes the UTF-8 bytes and returns 32 upper-case hex characters.
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            // Micro maps to 10, Small to 12, Large to 20, and every other size to 14.
            return size == NamedSize.Micro ? 10 : size == NamedSize.Small ? 12 : size == NamedSize.Large ? 20 : 14;
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return new HttpClient().GetStreamAsync(uri, cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new AppStore();
        }

        public void OpenUriAction(Uri uri)
        {
            Console.WriteLine($"(browser opens {uri})");
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            // Built without a due time, so it cannot fire before timer is assigned and armed on
            // the last line. Each tick posts the callback to the UI queue rather than running it
            // on the pool thread.
            timer = new Timer(_ => _ui.Post(__ =>
            {
                if (callback())
                {
                    // One-shot re-arming means the next interval starts only after the callback
                    // has run on the UI thread, so ticks never pile up in the queue.
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    lock (_timers)
                    {
                        _timers.Remove(timer);
                    }
                    timer.Dispose();
                }
            }, null));
            lock (_timers)
            {
                // The set keeps a reference to each live timer until its callback returns false.
                _timers.Add(timer);
            }
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication()
        {
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(0, 0));
        }

        class NoTicker : Ticker
        {
            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }
    }

    /// <summary>
    /// The app's own storage (Xamarin.Forms keeps its image cache there): a folder in temp.
    /// </summary>
    class AppStore : IIsolatedStorageFile
    {
        /// <summary>
        /// A fixed folder under temp, created when the store is constructed. Every AppStore shares
        /// it, and its contents outlive the process.
        /// </summary>
        readonly string _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "BelbeVo.Host")).FullName;

        string Full(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        /// <summary>
        /// Opens the stream synchronously; the caller owns it and must dispose it.
        /// </summary>
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            // A new, empty dictionary on every call.
            return new ResourceDictionary();
        }
    }
}
