// The device runner, standing in for the phone: what Android does to start the app (load the package, create its
// [Application], start the MainLauncher activity, pump the UI thread) and the user's fingers and eyes (typed commands).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.Host;
using Android.Views;

static class Program
{
    const string Help = "commands: screen | tap <id> [n] | longtap <id> | type <id> <text> | row <listId> <n> | dialog <button text|positive|negative> | "
        + "back | home | start <Activity> [key=value…] | launch | network none|wifi|mobile | contacts <file> | pick <n> | idle [seconds] | quit";

    static TimeSpan _idleTimeout = TimeSpan.FromSeconds(15);
    static int _crashesSeen, _intentsSeen;

    static int Main(string[] args)
    {
        var app = args.FirstOrDefault(a => !a.StartsWith("--")) ?? Path.Combine(AppContext.BaseDirectory, "TelteVio.Droid.dll");
        Device.LogToStderr = args.Contains("--log");
        // What the app writes to the console is its log (logcat on a phone): stderr with --log, else dropped.
        var answers = Console.Out;
        Console.SetOut(Device.LogToStderr ? Console.Error : TextWriter.Null);
        Device.Exited += code => { answers.WriteLine("exited " + code); answers.Flush(); Environment.Exit(code); };
        Device.Start(app);
        Settle(null, answers);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            string answer;
            try { answer = Run(line); }
            catch (Exception e) { answer = "error: " + (e.InnerException ?? e).Message; }
            Settle(answer, answers);
        }
        Device.Quit();
        return 0;
    }

    /// <summary>Waits for the UI thread to be idle, then prints the answer, new toasts, crashes and intents sent to other apps;
    /// a line "." ends every answer.</summary>
    static void Settle(string answer, TextWriter answers)
    {
        bool idle = Device.WaitIdle(_idleTimeout);
        var sb = new StringBuilder();
        if (answer != null) sb.Append(answer.TrimEnd('\n')).Append('\n');
        if (!idle) sb.Append("busy: the UI thread did not settle in ").Append(_idleTimeout.TotalSeconds).Append("s\n");
        foreach (var t in Device.TakeToasts()) sb.Append("toast: ").Append(t).Append('\n');
        var crashes = Device.Crashes;
        foreach (var c in crashes.Skip(_crashesSeen)) sb.Append("crash: ").Append(c.GetType().Name).Append(": ").Append(c.Message).Append('\n');
        _crashesSeen = crashes.Count;
        var intents = Device.ExternalIntents;
        foreach (var i in intents.Skip(_intentsSeen))
            sb.Append(i.Action == Android.Content.Intent.ActionSend
                ? "mail app: to " + string.Join(", ", i.GetStringArrayExtra(Android.Content.Intent.ExtraEmail) ?? new string[0])
                : "other app: " + i).Append('\n');
        _intentsSeen = intents.Count;
        answers.Write(sb.Append(".\n").ToString());
        answers.Flush();
    }

    static string Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string Arg(int i) => words.Length > i ? words[i] : throw new ArgumentException(Help);
        string Rest(int i) => string.Join(' ', words.Skip(i));
        switch (words[0])
        {
            case "screen": return Screen();
            case "tap": return Do(Arg(1), v => v.Tap(), words.Length > 2 ? int.Parse(words[2]) : 0);
            case "longtap": return Do(Arg(1), v => v.LongTap());
            case "type": return Do(Arg(1), v => v.Type(Unquote(line.Substring(line.IndexOf(words[1], 4) + words[1].Length).Trim())));
            case "row": return Do(Arg(1), v => v is ViewGroup g && g.TapRow(int.Parse(Arg(2))));
            case "dialog": return Ok(Device.PressDialogButton(Unquote(Rest(1))), "no open dialog with that button");
            case "back": Device.Back(); return "ok";
            case "home":
                if (Device.ActionBar?.IsHomeAsUp != true) return "error: no Up button in the toolbar";
                Device.Home(); return "ok";
            case "start":
                Device.StartActivity(Arg(1), words.Skip(2).Select(w => w.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? Unquote(p[1]) : ""));
                return "ok";
            case "launch": Device.Launch(); return "ok";
            case "network":
                Device.SetNetwork(Enum.Parse<NetworkKind>(Arg(1), true)); return "ok";
            case "contacts": Device.LoadContacts(Rest(1)); return "ok";
            case "pick": return Ok(Device.Pick(int.Parse(Arg(1))), "no contact picker open, or no such row");
            case "idle":
                if (words.Length > 1) _idleTimeout = TimeSpan.FromSeconds(double.Parse(words[1]));
                return "idle";
            default: return "error: unknown command. " + Help;
        }
    }

    static string Ok(bool ok, string error) => ok ? "ok" : "error: " + error;

    static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[^1] == '"' ? s.Substring(1, s.Length - 2) : s;

    /// <summary>Finds the nth (from 0) shown view with that id name and acts on it (an open dialog takes every touch).</summary>
    static string Do(string idName, Func<View, bool> act, int nth = 0) => Device.RunOnUiThread(() =>
    {
        if (Device.Dialog != null) return "error: a dialog is open";
        var view = Shown(Device.ContentView, idName).ElementAtOrDefault(nth);
        if (view == null) return "error: no shown view #" + idName;
        return act(view) ? "ok" : "error: #" + idName + " did not take it (disabled or not clickable)";
    });

    static IEnumerable<View> Shown(View v, string idName) =>
        v == null || v.Visibility != ViewStates.Visible ? Enumerable.Empty<View>()
        : v.IdName == idName ? new[] { v } : v.HostChildren.SelectMany(c => Shown(c, idName));

    static string Screen() => Device.RunOnUiThread(() =>
    {
        var sb = new StringBuilder();
        var activity = Device.CurrentActivity;
        var stack = Device.BackStack.Select(a => a.GetType().Name);
        sb.Append("activity: ").Append(activity == null ? "(home screen)" : activity.GetType().Name)
          .Append("  [stack: ").Append(string.Join(" > ", stack)).Append("]\n");
        if (Device.ActionBar?.IsHomeAsUp == true) sb.Append("up: shown\n");
        if (Device.ContentView is View content) sb.Append(content.DescribeTree());
        if (Device.Audio.speakerphoneOn) sb.Append("audio: speaker on\n");
        if (Device.Dialog is DialogInfo d)
        {
            sb.Append(d.IsProgress ? "progress dialog:" : "dialog:");
            if (!string.IsNullOrEmpty(d.Title)) sb.Append(" title=\"").Append(d.Title).Append('"');
            if (!string.IsNullOrEmpty(d.Message)) sb.Append(" message=\"").Append(d.Message.Replace("\n", "\\n")).Append('"');
            foreach (var b in d.Buttons) sb.Append(" [").Append(b).Append(']');
            sb.Append('\n');
        }
        if (Device.PickerOpen)
        {
            sb.Append("contact picker:\n");
            var rows = Device.PickerRows;
            for (int i = 0; i < rows.Count; i++) sb.Append("  row ").Append(i).Append(": ").Append(rows[i]).Append('\n');
        }
        return sb.ToString();
    });
}
