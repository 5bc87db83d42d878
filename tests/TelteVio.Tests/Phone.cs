using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace TelteVio.Tests
{
    /// <summary>
    /// The app on the stand-in device, as a user runs it: the device runner (stubs/Runner) in its own process, pointed at
    /// the test process's server replacement, driven by its typed commands. One data folder is one phone: a Phone started
    /// again on the same folder is the app restarted.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        static readonly string Root = FindRoot();
        readonly Process _process;

        public string DataFolder { get; }

        public Phone(string dataFolder = null, string backendUrl = null)
        {
            DataFolder = dataFolder ?? Directory.CreateTempSubdirectory("teltevio-phone-").FullName;
            var runner = Path.Combine(Root, "stubs/Runner/bin", Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/'))), "net10.0/TelteVio.Runner.dll");
            var info = new ProcessStartInfo("dotnet", '"' + runner + "\" --log") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            info.Environment["HOME"] = DataFolder;
            // By name, not by address: see start.sh.
            info.Environment["TELTEVIO_BACKEND_URL"] = (backendUrl ?? TestBackend.Url).Replace("127.0.0.1", "localhost");
            _process = Process.Start(info);
            _process.ErrorDataReceived += (s, e) => { lock (_log) _log.Append(e.Data).Append('\n'); };
            _process.BeginErrorReadLine();
            Last = Read();
            // The splash screen stays for its startup work; the app is used from the screen after it.
            FirstScreen = Screen();
            for (var watch = Stopwatch.StartNew(); Activity == "SplashActivity" && watch.Elapsed.TotalSeconds < 15;)
                System.Threading.Thread.Sleep(200);
        }

        /// <summary>The screen right after the start.</summary>
        public string FirstScreen { get; }

        /// <summary>The answer to the last command.</summary>
        public string Last { get; private set; }

        readonly StringBuilder _log = new StringBuilder();

        /// <summary>The app's log so far (the runner's --log on stderr).</summary>
        public string Log { get { lock (_log) return _log.ToString(); } }

        /// <summary>Sends one runner command and returns its answer (the runner waits for the UI thread to be idle).</summary>
        public string Do(string command)
        {
            _process.StandardInput.WriteLine(command);
            _process.StandardInput.Flush();
            Last = Read();
            Assert.DoesNotContain("crash:", Last);
            return Last;
        }

        public string Screen() => Do("screen");

        public string Activity => Regex.Match(Screen(), @"activity: (\S+)").Groups[1].Value;

        /// <summary>Waits until the screen shows the text, for work the app does off its UI thread.</summary>
        public string WaitFor(string text, int seconds = 15)
        {
            var watch = Stopwatch.StartNew();
            string screen;
            while (!(screen = Screen()).Contains(text) && watch.Elapsed.TotalSeconds < seconds)
                System.Threading.Thread.Sleep(200);
            Assert.Contains(text, screen);
            return screen;
        }

        string Read()
        {
            var sb = new StringBuilder();
            string line;
            while ((line = _process.StandardOutput.ReadLine()) != null && line != ".")
                sb.Append(line).Append('\n');
            return sb.ToString();
        }

        public static string NewEmail() => "user" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";

        /// <summary>Types the credentials on the login screen and submits them.</summary>
        public void LogIn(string email, string password)
        {
            Do("type username " + email);
            Do("type password " + password);
            Do("tap submitbutton");
        }

        /// <summary>Loads the device's contacts, a line each: "Name: +1555…, +1555…".</summary>
        public void LoadContacts(string lines)
        {
            var file = Path.Combine(DataFolder, "contacts.txt");
            File.WriteAllText(file, lines);
            Do("contacts " + file);
        }

        /// <summary>Signs up and logs in a new user; leaves the app on the main screen.</summary>
        public string SignUpAndLogIn(string email = null, string password = "secret1")
        {
            email ??= NewEmail();
            Do("tap signUpButton");
            Do("type signupEmail " + email);
            Do("type loginPassword " + password);
            Do("type signupReenterPassword " + password);
            Do("tap signupSignupButton");
            Do("dialog positive");
            Do("tap signupAlreadyButton");
            LogIn(email, password);
            WaitFor("activity: MainActivity");
            return email;
        }

        public void Dispose()
        {
            if (!_process.HasExited)
            {
                _process.StandardInput.WriteLine("quit");
                if (!_process.WaitForExit(10000)) _process.Kill();
            }
        }

        static string FindRoot()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "TelteVio.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>Buys the first free New York landline from the main screen (drawer, United States, area 212; or the first
        /// area or the mobile tab of another country row), naming it in its settings if a name is given; returns its number
        /// and leaves the app on the main screen.</summary>
        public string BuyLine(string name = null, int countryRow = 4, bool mobile = false)
        {
            Do("home");
            Do("tap chooseCountryButton");
            Do("row chooseCountryListView " + countryRow);
            Do(mobile ? "row tabs 1" : "row landlineNumbersExpandableList 0");
            Do("tap buyNumberButton");
            Do("dialog positive");
            var number = Regex.Match(WaitFor(" is yours."), @"The number (\S+) is yours").Groups[1].Value;
            if (name == null) Do("dialog negative");
            else foreach (var c in new[] { "dialog positive", "type numberSettings_numberDescriptionEditText " + name, "tap numberSettings_SaveButton" }) Do(c);
            Do("back");
            Do("back");
            return number;
        }
    }
}
