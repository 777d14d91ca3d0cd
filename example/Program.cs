// The player: sets the device's folders, the screen and the game server's address, loads the first
// scene, then runs frames and reads typed commands, one a line (see Usage).
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using QUADETRA.QUADETRACockpit;
using StandIns;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Printed after any unknown command or bad argument; Run still returns true, so input carries
    /// on.
    /// </summary>
    const string Usage = "commands: wait <seconds> | click <object name> | key <KeyCode> | focus <on|off> | net <on|off> | dialog | show | quit";
    /// <summary>
    /// A sixtieth of a second, used both as each frame's time step and as the pacing target in
    /// Frames.
    /// </summary>
    const double FrameSeconds = 1.0 / 60.0;

    /// <summary>
    /// The last loading text seen, kept so that each percentage is printed only once.
    /// </summary>
    static string shownLoading;

    /// <summary>
    /// Flags may come in any order. A flag missing its value, such as a trailing "--data", or any
    /// other argument prints the usage to stderr and exits with 2.
    /// </summary>
    public static int Main(string[] args)
    {
        string data = "device-data";
        string server = null;
        bool cockpit = true;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (args[i] == "--server" && i + 1 < args.Length) server = args[++i];
            else if (args[i] == "--no-cockpit") cockpit = false;
            else
            {
                Console.Error.WriteLine("usage: Example [--data DIR] [--server URL] [--no-cockpit]");
                return 2;
            }
        }

        // Resolved once against the working directory, then split into internal and data folders;
        // CreateDirectory does nothing if a folder already exists.
        data = Path.GetFullPath(data);
        Application.persistentDataPath = Path.Combine(data, "internal");
        Application.dataPath = Path.Combine(data, "data");
        Directory.CreateDirectory(Application.persistentDataPath);
        Directory.CreateDirectory(Application.dataPath);
        // Read once when Cockpit's HTTP part first starts, so it is set before the first scene.
        if (server != null)
        {
            // A "/" is appended only when the URL does not already end with one.
            CockpitSettings.Instance.localURL = server.EndsWith("/") ? server : server + "/";
        }
        // &= can only turn Cockpit off: --no-cockpit clears the setting, and otherwise it keeps
        // its current value.
        CockpitSettings.Instance.Enabled &= cockpit;
        // A 720 by 1280 portrait screen.
        Screen.width = 720;
        Screen.height = 1280;

        Console.WriteLine("Device data: " + data + ", server: " + CockpitSettings.Instance.localURL + (cockpit ? "" : ", Cockpit disabled"));
        GameScenes.Register();
        SceneManager.LoadScene("Loading");

        string line;
        // Stops at the end of input or on quit; either way, PlayerPrefs are saved before exit.
        while ((line = Console.ReadLine()) != null && Run(line.Trim()))
        {
        }
        PlayerPrefs.Save();
        return 0;
    }

    // Runs one command; false on quit.
    static bool Run(string line)
    {
        if (line.Length == 0)
        {
            return true;
        }
        // Splits only at the first space, so an object name containing spaces stays whole: "click
        // Play Button" gives the arg "Play Button".
        string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "wait":
                float seconds;
                // Invariant culture, so "0.5" parses on any locale; a negative or unreadable value
                // falls through to the usage.
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f) break;
                // Seconds to frames, rounded up: 0.5 s gives 30 frames and 0.02 s gives 2. The
                // 1e-4 stops a product just above a whole number, such as 6.0000002, from adding a
                // frame, and 0 s runs none.
                Frames((int)Math.Ceiling(seconds * 60f - 1e-4f));
                Console.WriteLine("waited " + arg + " s");
                return true;
            case "click":
                if (arg.Length == 0) break;
                Console.WriteLine((Engine.Click(arg) ? "clicked " : "cannot click ") + arg);
                return true;
            case "key":
                KeyCode key;
                // Case-insensitive, so "escape" parses as KeyCode.Escape; one frame then runs so
                // the game sees the press.
                if (!Enum.TryParse(arg, true, out key)) break;
                Input.PressKey(key);
                Frames(1);
                Console.WriteLine("pressed " + key);
                return true;
            case "focus":
                if (arg != "on" && arg != "off") break;
                Engine.SetFocus(arg == "on");
                Console.WriteLine("focus " + arg);
                return true;
            case "net":
                if (arg != "on" && arg != "off") break;
                // The phone's own switch: what the game reads as being online or not.
                Application.internetReachability = arg == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                Console.WriteLine("internet " + arg);
                return true;
            case "dialog":
                Console.WriteLine(DeviceServices.PressDialogButton() ? "pressed the dialog's button" : "no dialog is open");
                return true;
            case "show":
                Console.WriteLine("--- screen ---");
                Console.WriteLine(Engine.Show());
                Console.WriteLine("--------------");
                return true;
            case "quit":
                return false;
        }
        Console.WriteLine(Usage);
        return true;
    }

    // Runs frames at 60 a second of real time, so answers from the network arrive as on a phone.
    static void Frames(int count)
    {
        Stopwatch clock = Stopwatch.StartNew();
        // Frame i should end at i/60 s of wall time. When ahead, the loop sleeps the difference;
        // when behind, it runs the next frame at once, so no frame is dropped. For example, frame
        // 3 done at 0.03 s sleeps about 0.02 s.
        for (int i = 1; i <= count; i++)
        {
            Engine.RunFrame((float)FrameSeconds);
            // Checked after every frame, so a change of percentage is printed even in the middle
            // of a long wait.
            ReportLoading();
            double ahead = i * FrameSeconds - clock.Elapsed.TotalSeconds;
            if (ahead > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        }
    }

    // Prints the loading screen's percentage as it changes.
    static void ReportLoading()
    {
        string text = GameScenes.LoadingText != null ? GameScenes.LoadingText.text : null;
        // Printed only on change. shownLoading follows the text even when it is null, so a text
        // that comes back after being null is printed again.
        if (text != null && text != shownLoading)
        {
            Console.WriteLine("Loading: " + text);
        }
        shownLoading = text;
    }
}
