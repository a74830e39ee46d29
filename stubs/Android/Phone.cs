// The device side of the Android host stand-in: what the phone (stubs/Phone) and the tests set and read. It starts the app as
// Android does (Application.OnCreate, then the launcher activity's OnCreate/OnPostCreate/OnStart/OnResume on the UI thread).
using Microsoft.Maui;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using Activity = Android.App.Activity;

namespace AndroidHost
{
    public static class Phone
    {
        static UiThread ui;
        static bool online = true;
        internal static Android.Speech.SpeechRecognizer Listening;
        internal static Android.Nfc.NfcAdapter.IReaderCallback TagReader;

        /// <summary>The phone's storage (preferences, app files, cache); set before Start.</summary>
        public static string DataFolder { get; set; } = Environment.GetEnvironmentVariable("ZALTEDOR_PHONE_DATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zaltedor-phone");
        public static MauiApplication Application { get; private set; }
        public static Activity Activity { get; private set; }
        public static IWindow Window => (Activity as MauiAppCompatActivity)?.Window;
        public static bool Running => ui != null;
        /// <summary>Raised (on any thread) when a dialog opens or closes, something is opened, the phone vibrates or the app fails.</summary>
        public static event Action Changed;

        public static bool PermissionsGranted { get; set; } = true;
        public static bool Gps { get; set; } = true;
        public static Location Location { get; set; } = new(40.4168, -3.7038);
        /// <summary>The file the next file pick answers with (then cleared); null cancels the pick.</summary>
        public static string NextFilePick { get; set; }
        /// <summary>What the app opened: "browser URI", "launch URI", "file PATH", "share PATH-or-text", "settings".</summary>
        public static List<string> Opened { get; } = new();
        public static List<string> PermissionRequests { get; } = new();
        public static List<Dialog> Dialogs { get; } = new();
        public static List<Exception> Errors { get; } = new();
        public static int Vibrations { get; private set; }
        public static bool MicrophoneOpen => Listening != null;
        public static bool NfcReaderOn => TagReader != null;

        public static bool Online
        {
            get => online;
            set
            {
                if (online == value) return;
                online = value;
                ui?.Dispatch(() => PhoneServices.RaiseConnectivityChanged(new(Connectivity.NetworkAccess, Connectivity.ConnectionProfiles)));
            }
        }

        public static string AndroidId
        {
            get
            {
                var file = Path.Combine(Directory.CreateDirectory(DataFolder).FullName, "android_id");
                if (!File.Exists(file)) File.WriteAllText(file, Convert.ToHexStringLower(Guid.NewGuid().ToByteArray()[..8]));
                return File.ReadAllText(file);
            }
        }

        /// <summary>Creates the application (through its (IntPtr, JniHandleOwnership) ctor) and the launcher activity, as Android does.</summary>
        public static Task Start<TApplication, TActivity>() where TApplication : MauiApplication where TActivity : Activity, new()
        {
            if (ui != null) throw new InvalidOperationException("The app is already running.");
            ui = new UiThread();
            foreach (var log in new System.Collections.IList[] { Opened, PermissionRequests, Dialogs, Errors }) lock (log) log.Clear();
            Vibrations = 0;
            PhoneServices.Install(ui, typeof(TApplication).Assembly);
            return ui.Run(() =>
            {
                Application = (TApplication)Activator.CreateInstance(typeof(TApplication), IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
                Application.OnCreate();
                Activity = new TActivity();
                Activity.OnCreate(null);
                Activity.OnStart();
                Activity.OnPostCreate(null);
                Activity.OnResume();
            });
        }

        /// <summary>The app leaves the screen (OnPause, OnStop: App.OnSleep).</summary>
        public static Task Sleep() => OnUi(() => { Activity.OnPause(); Activity.OnStop(); });

        /// <summary>The app comes back (OnRestart, OnStart, OnResume: App.OnResume).</summary>
        public static Task Wake() => OnUi(() => { Activity.OnRestart(); Activity.OnStart(); Activity.OnResume(); });

        /// <summary>The hardware back button; the app ends when nothing handles it.</summary>
        public static async Task Back()
        {
            await OnUi(Activity.OnBackPressed);
            if (Activity.IsFinishing) await Quit();
        }

        /// <summary>Closes the app: OnPause, OnStop, OnDestroy, then the UI thread ends. Essentials' state stays for the next Start.</summary>
        public static async Task Quit()
        {
            if (ui == null) return;
            await OnUi(() => { Activity.OnPause(); Activity.OnStop(); Activity.OnDestroy(); });
            ui.Stop();
            ui = null;
            Activity = null;
            Application = null;
            Listening = null;
            TagReader = null;
        }

        public static Task RunOnUi(Action work) => Ui.Run(work);
        public static Task RunOnUi(Func<Task> work) => Ui.Run(work);

        public static async Task<T> RunOnUi<T>(Func<T> work)
        {
            T result = default;
            await Ui.Run(() => result = work());
            return result;
        }

        public static async Task<T> RunOnUi<T>(Func<Task<T>> work)
        {
            T result = default;
            await Ui.Run(async () => result = await work());
            return result;
        }

        /// <summary>Waits until the UI thread has had nothing to do (no queued or delayed work, handler or animation) for a while.</summary>
        public static bool WaitIdle(int timeoutMs = 30000, int quietMs = 100)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < end)
            {
                if (!(ui?.Idle ?? true) || PhoneServices.Animating) quietSince = DateTime.UtcNow;
                else if ((DateTime.UtcNow - quietSince).TotalMilliseconds >= quietMs) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>The microphone hears text while a recognizer listens; null or empty ends the listening with a speech timeout.</summary>
        public static Task<bool> Say(string text) => RunOnUi(() =>
        {
            var r = Listening;
            r?.Hear(text);
            return r != null;
        });

        internal static UiThread Ui => ui ?? throw new InvalidOperationException("The app is not running.");
        static Task OnUi(Action work) => Ui.Run(work);

        internal static void Note(List<string> list, string item)
        {
            lock (list) list.Add(item);
            Changed?.Invoke();
        }

        internal static void Request(IEnumerable<string> permissions)
        {
            foreach (var p in permissions) Note(PermissionRequests, p);
        }

        internal static void Vibrate()
        {
            Vibrations++;
            Changed?.Invoke();
        }

        internal static void Show(Dialog dialog, bool open)
        {
            lock (Dialogs) { if (open) Dialogs.Add(dialog); else Dialogs.Remove(dialog); }
            Changed?.Invoke();
        }

        internal static void Crash(Exception e)
        {
            lock (Errors) Errors.Add(e);
            Console.Error.WriteLine("Unhandled exception on the UI thread: " + e);
            Changed?.Invoke();
        }
    }

    /// <summary>An alert, action sheet or prompt the app shows; Answer(button) closes it and completes the app's await.</summary>
    public sealed class Dialog
    {
        readonly Action<string, string> complete;

        internal Dialog(string kind, string title, string message, IEnumerable<string> buttons, string accept, Action<string, string> complete)
        {
            (Kind, Title, Message, Accept, this.complete) = (kind, title, message, accept, complete);
            Buttons = buttons.Where(b => b != null).ToList();
        }

        /// <summary>"alert", "sheet" or "prompt".</summary>
        public string Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }
        public string Accept { get; }
        /// <summary>A prompt's text, returned when its accept button is answered.</summary>
        public string Text { get; set; }

        public void Answer(string button)
        {
            if (!Buttons.Contains(button)) throw new ArgumentException($"No button \"{button}\" in {Kind} \"{Title}\".");
            Phone.Show(this, false);
            complete(button, Text);
        }
    }
}
