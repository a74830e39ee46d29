// Stands in for the platform side of MAUI Essentials on Android (its net10.0 build throws): the phone's device info, display,
// network, location, vibration, app info, files, browser, launcher, share and file picker, and preferences/secure storage kept
// in files under Phone.DataFolder. Installed at start through Essentials' internal SetDefault/SetCurrent setters.
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace AndroidHost
{
    sealed class PhoneServices : IDeviceInfo, IDeviceDisplay, IConnectivity, IGeolocation, IVibration, IAppInfo, IFileSystem,
        IBrowser, ILauncher, IShare, IFilePicker
    {
        static PhoneServices current;
        readonly Assembly app;
        readonly List<Microsoft.Maui.Animations.ITicker> tickers = [];

        PhoneServices(Assembly app) => this.app = app;

        public static void Install(UiThread ui, Assembly app)
        {
            current = new PhoneServices(app);
            DispatcherProvider.SetCurrent(ui);
            // MainThread's main-thread test and its dispatch go to the phone's UI thread.
            typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, [(Func<bool>)(() => !ui.IsDispatchRequired), (Action<Action>)(a => ui.Dispatch(a))]);
            var store = new Store();
            foreach (var api in typeof(Preferences).Assembly.GetTypes().Where(t => t.IsAbstract && t.IsSealed))
                foreach (var set in api.GetMethods(BindingFlags.NonPublic | BindingFlags.Static).Where(m => m.Name is "SetDefault" or "SetCurrent"))
                {
                    // Each internal SetDefault or SetCurrent on a static Essentials class gets the
                    // services or the store, whichever fits its first parameter; a setter that
                    // neither fits is skipped.
                    var arg = new object[] { current, store }.FirstOrDefault(set.GetParameters()[0].ParameterType.IsInstanceOfType);
                    if (arg != null) set.Invoke(null, [arg]);
                }
            var tracking = typeof(VersionTracking).Assembly.GetType("Microsoft.Maui.ApplicationModel.VersionTrackingImplementation");
            typeof(VersionTracking).GetMethod("SetDefault", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, [Activator.CreateInstance(tracking, store, current)]);
            Patches.Apply();
        }

        /// <summary>Runs an animation manager's ticks on the UI thread (MAUI's net10.0 ticker fires on a timer thread): the
        /// window's, and the application's, which animates views that are on no window yet. MAUI keeps its running animations
        /// in static dictionaries, so a tick on another thread could corrupt them for every later app.</summary>
        public static void UseTicker(Microsoft.Maui.Animations.ITicker ticker, UiThread ui)
        {
            var fire = ticker.Fire;
            // One tick of this ticker waits on the UI thread at a time; a closed app's ticker dispatches nothing.
            int pending = 0;
            // If Dispatch fails, as it does for a closed app, pending is reset so a later tick may
            // try again.
            ticker.Fire = () => { if (Interlocked.Exchange(ref pending, 1) == 0 && !ui.Dispatch(() => { pending = 0; fire(); })) pending = 0; };
            current.tickers.Add(ticker);
        }

        public static bool Animating => current?.tickers.Exists(t => t.IsRunning) == true;
        public static void RaiseConnectivityChanged(ConnectivityChangedEventArgs e) => current?.ConnectivityChanged?.Invoke(current, e);
        static string Folder(string name) => Directory.CreateDirectory(Path.Combine(Phone.DataFolder, name)).FullName;
        static Task<bool> Open(string what) { Phone.Note(Phone.Opened, what); return Task.FromResult(true); }

        // DeviceInfo, DeviceDisplay: an Android 14 phone, 1080x2340 at density 2.75.
        public string Model => "Pixel 7";
        public string Manufacturer => "Google";
        string IDeviceInfo.Name => Model;
        string IDeviceInfo.VersionString => "14";
        Version IDeviceInfo.Version => new(14, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Physical;
        public bool KeepScreenOn { get; set; }
        public DisplayInfo MainDisplayInfo => new(1080, 2340, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);
        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;

        // Connectivity
        public NetworkAccess NetworkAccess => Phone.Online ? NetworkAccess.Internet : NetworkAccess.None;
        public IEnumerable<ConnectionProfile> ConnectionProfiles => Phone.Online ? [ConnectionProfile.WiFi] : [];
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        // Geolocation
        public bool IsListeningForeground => false;
        public bool IsEnabled => Phone.Gps;
        public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged;
        public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed;
        /// <summary>
        /// Throws, unlike Essentials, which starts foreground listening.
        /// </summary>
        public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => throw new NotSupportedException();
        public void StopListeningForeground() { }

        public Task<Location> GetLastKnownLocationAsync()
        {
            if (!Phone.PermissionsGranted) throw new PermissionException("Location permission was not granted.");
            return Task.FromResult(Phone.Location);
        }

        public async Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            // Permission is checked before GPS, so a denied permission throws PermissionException
            // even with GPS off.
            var last = await GetLastKnownLocationAsync();
            if (!Phone.Gps) throw new FeatureNotEnabledException("Location services are not enabled on the device.");
            return last == null ? null : new Location(last.Latitude, last.Longitude, DateTimeOffset.Now);
        }

        // Vibration
        public bool IsSupported => true;
        public void Vibrate() => Phone.Vibrate();
        /// <summary>
        /// The duration is ignored; each call counts as one vibration.
        /// </summary>
        public void Vibrate(TimeSpan duration) => Phone.Vibrate();
        public void Cancel() { }

        // AppInfo: the app's assembly name and version
        public string PackageName => "com." + app.GetName().Name.ToLowerInvariant();
        string IAppInfo.Name => app.GetName().Name;
        Version IAppInfo.Version => app.GetName().Version;
        string IAppInfo.VersionString => app.GetName().Version.ToString(app.GetName().Version.Build > 0 ? 3 : 2);
        public string BuildString => Math.Max(app.GetName().Version.Revision, 1).ToString();
        public void ShowSettingsUI() => Open("settings");
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

        // FileSystem: the app's files and cache under the data folder; package files beside the app
        public string AppDataDirectory => Folder("files");
        public string CacheDirectory => Folder("cache");
        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));

        // Browser, Launcher, Share: recorded in Phone.Opened
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Open("browser " + uri);
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        public Task<bool> OpenAsync(Uri uri) => Open("launch " + uri);
        public Task<bool> OpenAsync(OpenFileRequest request) => Open("file " + request.File.FullPath);
        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
        public Task RequestAsync(ShareTextRequest request) => Open("share " + (request.Text ?? request.Uri));
        public Task RequestAsync(ShareFileRequest request) => Open("share " + request.File.FullPath);
        public Task RequestAsync(ShareMultipleFilesRequest request) => Task.WhenAll(request.Files.Select(f => Open("share " + f.FullPath)));

        // FilePicker: the phone's chosen file, or null when none was chosen (cancelled)
        public Task<FileResult> PickAsync(PickOptions options)
        {
            var path = Phone.NextFilePick;
            Phone.NextFilePick = null;
            return Task.FromResult(path == null ? null : new FileResult(path));
        }

        /// <summary>
        /// At most one file comes back, or null when the pick is cancelled.
        /// </summary>
        public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options) => await PickAsync(options) is { } f ? [f] : null;

        /// <summary>Preferences and SecureStorage: one JSON file per shared name in the data folder's shared_prefs.</summary>
        sealed class Store : IPreferences, ISecureStorage
        {
            const string Secure = "secure_storage";

            T Edit<T>(string sharedName, Func<Dictionary<string, string>, T> edit, bool save = false)
            {
                // A null shared name uses the file named after the package plus _preferences.json.
                var file = Path.Combine(Folder("shared_prefs"), (sharedName ?? AppInfo.PackageName + "_preferences") + ".json");
                lock (this)
                {
                    // Every call rereads the whole file under the store's lock.
                    var values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new();
                    var result = edit(values);
                    if (save) File.WriteAllText(file, JsonSerializer.Serialize(values));
                    return result;
                }
            }

            public bool ContainsKey(string key, string sharedName) => Edit(sharedName, v => v.ContainsKey(key));
            public void Remove(string key, string sharedName) => Edit(sharedName, v => v.Remove(key), true);
            public void Clear(string sharedName) => Edit(sharedName, v => { v.Clear(); return 0; }, true);
            /// <summary>
            /// Values are kept as JSON text, so the number 5 is stored as 5 and a string keeps its
            /// quotes.
            /// </summary>
            public void Set<T>(string key, T value, string sharedName) => Edit(sharedName, v => v[key] = JsonSerializer.Serialize(value), true);
            public T Get<T>(string key, T defaultValue, string sharedName) =>
                Edit(sharedName, v => v.TryGetValue(key, out var s) ? JsonSerializer.Deserialize<T>(s) : defaultValue);

            public Task<string> GetAsync(string key) => Task.FromResult(Get<string>(key, null, Secure));
            public Task SetAsync(string key, string value) { Set(key, value, Secure); return Task.CompletedTask; }
            public bool Remove(string key) => Edit(Secure, v => v.Remove(key), true);
            public void RemoveAll() => Clear(Secure);
        }
    }
}
