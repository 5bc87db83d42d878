// Stand-in for the phone itself: the state of the stand-in device and the API the runner and UI tests drive it with
// (start the app, run on and wait for the UI thread, back/home, dialogs, toasts, mail, network, contacts, picker).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Host
{
    public enum NetworkKind { None, Wifi, Mobile }

    /// <summary>An open dialog as the user sees it.</summary>
    public sealed class DialogInfo
    {
        internal DialogInfo(Dialog d) { Dialog = d; }
        public Dialog Dialog { get; }
        public string Title => Dialog.TitleText;
        public string Message => Dialog.MessageText;
        /// <summary>Button texts in screen order: negative, positive.</summary>
        public IReadOnlyList<string> Buttons => Dialog.Buttons.OrderBy(b => b.which == DialogInterface.ButtonPositive).Select(b => b.text).ToList();
        public bool IsProgress => Dialog is ProgressDialog;
    }

    public static class Device
    {
        static readonly List<string> _log = new List<string>();
        static readonly List<string> _toasts = new List<string>();
        static readonly List<Intent> _external = new List<Intent>();
        static readonly List<Dialog> _dialogs = new List<Dialog>();
        static readonly List<(BroadcastReceiver receiver, IntentFilter filter)> _receivers = new List<(BroadcastReceiver, IntentFilter)>();
        static readonly List<Exception> _crashes = new List<Exception>();
        static (Activity caller, int requestCode)? _picker;
        static Type _mainLauncher;

        static Device()
        {
            Looper.MainLooper.Crashed += e => { lock (_crashes) _crashes.Add(e); };
            HttpWatch.Start();
        }

        /// <summary>The running app's [Application] object, or null.</summary>
        public static Application Application { get; private set; }
        public static Assembly App { get; private set; }

        // ---- start and stop ----

        /// <summary>Loads the app assembly (with the assemblies beside it) and starts it, as the launcher does.</summary>
        public static void Start(string assemblyPath) => Start(Assembly.LoadFrom(Path.GetFullPath(assemblyPath)));

        /// <summary>Creates the app's [Application] class (Application when it has none), calls OnCreate, then starts the
        /// MainLauncher activity — all on the UI thread. Returns when they have run; use WaitIdle for what follows.</summary>
        public static void Start(Assembly app)
        {
            if (Application != null) throw new InvalidOperationException("The app is running; Quit first.");
            App = app;
            AppResources.App = app;
            var types = app.GetTypes();
            _mainLauncher = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("No [Activity(MainLauncher = true)] in " + app.GetName().Name);
            // The app's data folder exists on a phone before the app runs (SettingsManager puts its database there).
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            var appType = types.FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null && typeof(Application).IsAssignableFrom(t));
            RunOnUiThread(() =>
            {
                Application = appType == null ? new Application()
                    : (Application)Activator.CreateInstance(appType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
                Application.OnCreate();
                ActivityThread.Launch(_mainLauncher);
            });
        }

        /// <summary>The launcher icon again: brings the app's task to the front, or starts the MainLauncher activity if none is open.</summary>
        public static void Launch() => RunOnUiThread(() => ActivityThread.Launch(_mainLauncher));

        /// <summary>Ends the app: destroys its activities, drops dialogs, toasts, mail, receivers, the picker and crashes,
        /// and the Application object; network back to Wi-Fi, audio reset. Statics of the app itself live on (one process).</summary>
        public static void Quit()
        {
            RunOnUiThread(() =>
            {
                ActivityThread.Clear();
                Application?.OnTerminate();
                Application = null;
                _dialogs.Clear(); _toasts.Clear(); _external.Clear(); _receivers.Clear(); _picker = null;
                lock (_crashes) _crashes.Clear();
                ExitCode = null;
                Network = NetworkKind.Wifi;
                Android.Media.AudioManager.Instance.Mode = Android.Media.Mode.Normal;
                Android.Media.AudioManager.Instance.SpeakerphoneOn = false;
            });
            WaitIdle(TimeSpan.FromSeconds(5));
        }

        /// <summary>Raised (on the calling thread) when the app calls JavaSystem.Exit: on a phone its process ends.</summary>
        public static event Action<int> Exited;
        /// <summary>The status the app exited with (JavaSystem.Exit), or null.</summary>
        public static int? ExitCode { get; private set; }
        internal static void Exit(int status) { ExitCode = status; Exited?.Invoke(status); }

        // ---- the UI thread ----

        public static bool IsUiThread => Looper.MainLooper.IsCurrentThread;

        /// <summary>Runs the action on the UI thread and waits for it; its exception is rethrown here.</summary>
        public static void RunOnUiThread(Action action) => RunOnUiThread<object>(() => { action(); return null; });

        public static T RunOnUiThread<T>(Func<T> func)
        {
            if (IsUiThread) return func();
            T result = default;
            Looper.MainLooper.Context.Send(_ => result = func(), null);
            return result;
        }

        /// <summary>Waits until the UI thread is idle: nothing running or queued, no async-void operation outstanding,
        /// no HTTP request in flight, for a quiet period. False on timeout.</summary>
        public static bool WaitIdle(TimeSpan timeout, int quietMillis = 100)
        {
            var looper = Looper.MainLooper;
            var end = DateTime.UtcNow + timeout;
            long idleSince = -1;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (DateTime.UtcNow < end)
            {
                if (!looper.IsIdle || HttpWatch.InFlight > 0) idleSince = -1;
                else if (idleSince < 0) idleSince = clock.ElapsedMilliseconds;
                else if (clock.ElapsedMilliseconds - idleSince >= quietMillis) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>Exceptions the app's code threw on the UI thread (an app crash on a phone), oldest first.</summary>
        public static IReadOnlyList<Exception> Crashes { get { lock (_crashes) return _crashes.ToList(); } }
        public static void ClearCrashes() { lock (_crashes) _crashes.Clear(); }

        // ---- activities ----

        /// <summary>The activity on screen (null when the app's task is empty or moved to the back).</summary>
        public static Activity CurrentActivity => RunOnUiThread(() => ActivityThread.InBackground ? null : ActivityThread.Top);

        /// <summary>The current activity's content view (what it gave SetContentView), or null.</summary>
        public static View ContentView => RunOnUiThread(() => CurrentActivityNow?.ContentView);

        /// <summary>The current activity's action bar when it is an AppCompatActivity that has one, or null.</summary>
        public static Android.Support.V7.App.ActionBar ActionBar => RunOnUiThread(() => (CurrentActivityNow as Android.Support.V7.App.AppCompatActivity)?.ActionBarOrNull);

        /// <summary>The task's activities, bottom first.</summary>
        public static IReadOnlyList<Activity> BackStack => RunOnUiThread(() => ActivityThread.Stack.ToList());

        /// <summary>True while the task is moved to the back (MoveTaskToBack).</summary>
        public static bool InBackground => RunOnUiThread(() => ActivityThread.InBackground);

        /// <summary>The Back key: closes the picker, else the open dialog's OnBackPressed, else the activity's.</summary>
        public static void Back() => RunOnUiThread(() =>
        {
            if (_picker != null) { ClosePicker(Result.Canceled, null); return; }
            var d = TopDialog();
            if (d != null) { d.OnBackPressed(); return; }
            if (CurrentActivityNow is Activity a) a.OnBackPressed();
        });

        /// <summary>The toolbar's Up/Home item: OnOptionsItemSelected with id Android.Resource.Id.Home.</summary>
        public static bool Home() => RunOnUiThread(() => CurrentActivityNow?.OnOptionsItemSelected(new HostMenuItem(Android.Resource.Id.Home)) ?? false);

        /// <summary>Starts an activity of the app by class name (full or simple) with string extras, as `am start` does.</summary>
        public static void StartActivity(string className, IDictionary<string, string> extras = null) => RunOnUiThread(() =>
        {
            var type = App.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && (t.FullName == className || t.Name == className))
                ?? throw new ArgumentException("No activity " + className);
            var intent = new Intent(Application.Context, type);
            foreach (var kv in extras ?? new Dictionary<string, string>()) intent.PutExtra(kv.Key, kv.Value);
            ActivityThread.Start(null, intent, -1);
        });

        static Activity CurrentActivityNow => ActivityThread.InBackground ? null : ActivityThread.Top;

        // ---- dialogs and toasts ----

        internal static void DialogShown(Dialog d) { _dialogs.Remove(d); _dialogs.Add(d); }
        internal static void DialogDismissed(Dialog d) => _dialogs.Remove(d);
        internal static void ActivityDestroyed(Activity a) => _dialogs.RemoveAll(d => d.Owner == a);

        static Dialog TopDialog() => _dialogs.LastOrDefault(d => !d.Hidden && (d.Owner == null || d.Owner == CurrentActivityNow));

        /// <summary>The dialog on top of the current activity (shown, not hidden), or null.</summary>
        public static DialogInfo Dialog => RunOnUiThread(() => TopDialog() is Dialog d ? new DialogInfo(d) : null);

        /// <summary>Presses a button of the top dialog: its text, or "positive" / "negative". False if none matches.</summary>
        public static bool PressDialogButton(string button) => RunOnUiThread(() =>
        {
            var d = TopDialog();
            if (d == null) return false;
            int which = button.ToLowerInvariant() switch
            {
                "positive" => DialogInterface.ButtonPositive,
                "negative" => DialogInterface.ButtonNegative,
                _ => d.Buttons.FirstOrDefault(b => b.text == button).which,
            };
            if (!d.Buttons.Any(b => b.which == which)) return false;
            d.Press(which);
            return true;
        });

        internal static void ToastShown(string text) { lock (_toasts) _toasts.Add(text); }

        /// <summary>Texts of the toasts shown since the start (or the last TakeToasts).</summary>
        public static IReadOnlyList<string> Toasts { get { lock (_toasts) return _toasts.ToList(); } }
        public static IReadOnlyList<string> TakeToasts() { lock (_toasts) { var t = _toasts.ToList(); _toasts.Clear(); return t; } }

        // ---- other apps: mail, contacts editor, contact picker ----

        internal static void External(Activity caller, Intent intent, int requestCode)
        {
            if (intent.Action == Intent.ActionPick && intent.Data?.ToString() == Android.Provider.ContactsContract.CommonDataKinds.Phone.ContentUri.ToString() && caller != null)
            {
                _picker = (caller, requestCode);
                ActivityThread.Hide(caller);
                return;
            }
            lock (_external) _external.Add(intent);
        }

        /// <summary>Intents sent to other apps (mail app for ACTION_SEND, contacts editor …), oldest first.</summary>
        public static IReadOnlyList<Intent> ExternalIntents { get { lock (_external) return _external.ToList(); } }

        /// <summary>ACTION_SEND intents: what was "sent to the mail app".</summary>
        public static IReadOnlyList<Intent> SentMail => ExternalIntents.Where(i => i.Action == Intent.ActionSend).ToList();

        /// <summary>True while the system contact picker is open (ACTION_PICK on phone numbers).</summary>
        public static bool PickerOpen => RunOnUiThread(() => _picker != null);

        /// <summary>The picker's rows, "Name: number", in display order.</summary>
        public static IReadOnlyList<string> PickerRows => RunOnUiThread(() => PhoneRows().Select(p => $"{p.name}: {p.number}").ToList());

        static List<(long id, string name, string number)> PhoneRows() =>
            ContentResolver.Phones.Select(p => (p.Id, ContentResolver.Contacts.First(c => c.Id == p.ContactId).Name, p.Number))
                .OrderBy(r => r.Item2, StringComparer.OrdinalIgnoreCase).ToList();

        /// <summary>Chooses row n (0-based) in the open picker: the caller gets Result.Ok with a content Uri of that phone row.</summary>
        public static bool Pick(int n) => RunOnUiThread(() =>
        {
            var rows = PhoneRows();
            if (_picker == null || n < 0 || n >= rows.Count) return false;
            ClosePicker(Result.Ok, new Intent { Data = Android.Net.Uri.Parse("content://com.android.contacts/data/" + rows[n].id) });
            return true;
        });

        static void ClosePicker(Result result, Intent data)
        {
            var (caller, code) = _picker.Value;
            _picker = null;
            caller.PendingResults.Add((code, result, data));
            if (ActivityThread.Top == caller && !ActivityThread.InBackground) ActivityThread.Show(caller);
        }

        /// <summary>Loads the contacts provider from a text file: one contact a line, "Display Name: +15551230001, +15551230002".</summary>
        public static void LoadContacts(string path) => RunOnUiThread(() =>
        {
            ContentResolver.Contacts = new List<ContentResolver.Contact>();
            ContentResolver.Phones = new List<ContentResolver.Phone>();
            foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                int colon = line.LastIndexOf(':');
                var c = new ContentResolver.Contact { Id = ContentResolver.Contacts.Count + 1, Name = line.Substring(0, Math.Max(colon, 0)).Trim() };
                ContentResolver.Contacts.Add(c);
                foreach (var n in line.Substring(colon + 1).Split(',').Select(n => n.Trim()).Where(n => n.Length > 0))
                    ContentResolver.Phones.Add(new ContentResolver.Phone { Id = ContentResolver.Phones.Count + 1001, ContactId = c.Id, Number = n });
            }
        });

        // ---- system services ----

        /// <summary>The network the device is on (Wi-Fi at start).</summary>
        public static NetworkKind Network { get; private set; } = NetworkKind.Wifi;

        /// <summary>Switches the network and broadcasts ConnectivityManager.ConnectivityAction to registered receivers.</summary>
        public static void SetNetwork(NetworkKind kind) => RunOnUiThread(() =>
        {
            if (Network == kind) return;
            Network = kind;
            SendBroadcast(new Intent(Android.Net.ConnectivityManager.ConnectivityAction));
        });

        /// <summary>The audio mode and speakerphone switch the app set.</summary>
        public static (Android.Media.Mode mode, bool speakerphoneOn) Audio => (Android.Media.AudioManager.Instance.Mode, Android.Media.AudioManager.Instance.SpeakerphoneOn);

        internal static Java.Lang.Object GetSystemService(Context context, string name) => name switch
        {
            Context.AudioService => Android.Media.AudioManager.Instance,
            Context.ConnectivityService => Android.Net.ConnectivityManager.Instance,
            Context.LayoutInflaterService => LayoutInflater.From(context),
            _ => null,
        };

        internal static void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { lock (_receivers) _receivers.Add((receiver, filter)); }

        internal static void SendBroadcast(Intent intent) => new Handler(Looper.MainLooper).Post(() =>
        {
            List<BroadcastReceiver> targets;
            lock (_receivers) targets = _receivers.Where(r => r.filter.Actions.Contains(intent.Action)).Select(r => r.receiver).ToList();
            foreach (var r in targets) r.OnReceive(Android.App.Application.Context, intent);
        });

        // ---- log ----

        /// <summary>When true (default false), log lines are also written to stderr.</summary>
        public static bool LogToStderr { get; set; }

        public static IReadOnlyList<string> Log { get { lock (_log) return _log.ToArray(); } }

        internal static void WriteLog(string line)
        {
            lock (_log) _log.Add(line);
            if (LogToStderr) Console.Error.WriteLine(line);
        }
    }
}
