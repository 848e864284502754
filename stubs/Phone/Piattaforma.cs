// Stand-in for the phone's Xamarin.Forms platform: a headless one. The app's work runs on one main
// thread, as on a phone; RuntimePlatform is "Android", as on the one head there is. Nothing is
// drawn: the phone stand-in reads the pages and prints them as text.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace NordeRa.Phone
{
    /// <summary>The main thread: a queue of work and the count of async void operations still running.</summary>
    public class ThreadPrincipale : SynchronizationContext
    {
        readonly BlockingCollection<Action> coda = new BlockingCollection<Action>();
        readonly Thread thread;
        int operazioni;
        int inCorso;

        public ThreadPrincipale()
        {
            thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var azione in coda.GetConsumingEnumerable())
                {
                    Interlocked.Increment(ref inCorso);
                    // An exception from queued work is written to the log and the loop goes on,
                    // whereas on Android an exception left unhandled on the main thread ends the
                    // app.
                    try { azione(); }
                    catch (Exception e) { Console.WriteLine("Eccezione: " + e); }
                    finally { Interlocked.Decrement(ref inCorso); }
                }
            }) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsThreadPrincipale => Thread.CurrentThread == thread;
        public bool Inattivo => coda.Count == 0 && Volatile.Read(ref inCorso) == 0;
        public int Operazioni => Volatile.Read(ref operazioni);

        public override void Post(SendOrPostCallback d, object state) => coda.Add(() => d(state));
        public override void Send(SendOrPostCallback d, object state) { if (IsThreadPrincipale) d(state); else Esegui(() => d(state)).Wait(); }
        public override void OperationStarted() => Interlocked.Increment(ref operazioni);
        public override void OperationCompleted() => Interlocked.Decrement(ref operazioni);

        public Task Esegui(Action azione) => Esegui(() => { azione(); return Task.CompletedTask; });

        public Task Esegui(Func<Task> azione)
        {
            var fine = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Not an async lambda: it would count as one of the app's operations.
            coda.Add(() =>
            {
                Task lavoro;
                try { lavoro = azione(); }
                catch (Exception e) { fine.SetException(e); return; }
                lavoro.ContinueWith(t => { if (t.IsFaulted) fine.SetException(t.Exception.InnerException); else fine.SetResult(true); }, TaskScheduler.Default);
            });
            return fine.Task;
        }

        public Task<T> Esegui<T>(Func<T> funzione)
        {
            T risultato = default;
            return Esegui(() => { risultato = funzione(); }).ContinueWith(t => { t.GetAwaiter().GetResult(); return risultato; });
        }
    }

    public class Piattaforma : IPlatformServices, ISystemResourcesProvider
    {
        public static ThreadPrincipale Main { get; private set; }

        /// <summary>
        /// Sets up the headless platform once, with the phone's data folder (made when missing) as
        /// the app's home: its documents and preferences live there. Later calls change the folder only.
        /// </summary>
        public static void Avvia(string cartellaDati)
        {
            Environment.SetEnvironmentVariable("HOME", Path.GetFullPath(cartellaDati));
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify));
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify));
            if (Main != null)
                return;
            Main = new ThreadPrincipale();
            var piattaforma = new Piattaforma();
            Device.PlatformServices = piattaforma;
            Device.Info = new Informazioni();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(piattaforma);
        }

        class Informazioni : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        /// <summary>The app's own storage, in the phone's data folder.</summary>
        class Archivio : IIsolatedStorageFile
        {
            static string Percorso(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "nordera", path);
            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Percorso(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Percorso(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Percorso(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult<DateTimeOffset>(File.GetLastWriteTime(Percorso(path)));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Percorso(path), mode, access, share));
        }

        class Ticker : Xamarin.Forms.Internals.Ticker
        {
            Timer timer;
            protected override void EnableTimer() => timer = new Timer(_ => Main.Post(__ => SendSignals(), null), null, 16, 16);
            protected override void DisableTimer() => timer?.Dispose();
        }

        public bool IsInvokeRequired => !Main.IsThreadPrincipale;
        /// <summary>
        /// The theme is always light here, whereas the Android platform reports the theme the
        /// system is set to.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Main.Post(_ => action(), null);
        public Xamarin.Forms.Internals.Ticker CreateTicker() => new Ticker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));
        /// <summary>
        /// This gives the SHA-256 hex of the input, unlike the Android platform, which returns an
        /// MD5 hash.
        /// </summary>
        public string GetMD5Hash(string input) => GetHash(input);
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Large => 22, NamedSize.Title => 24,
            NamedSize.Header => 14, NamedSize.Subtitle => 16, NamedSize.Caption => 12, _ => 14
        };
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// Any URI gives an empty stream, whereas the Android platform downloads it, so images
        /// loaded from a URL have no content here.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());
        public IIsolatedStorageFile GetUserStoreForApplication() => new Archivio();
        public void OpenUriAction(Uri uri) => Xamarin.Essentials.Launcher.OpenAsync(uri);
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Main.Post(__ => { if (!callback()) timer.Dispose(); }, null), null, interval, interval);
        }
        public void QuitApplication() { }
        /// <summary>
        /// Every view measures 100 by 20 whatever its text or content, unlike the Android platform,
        /// which measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
