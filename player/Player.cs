// Stand-in for Unity's player (not Unity itself): the start. It loads the scene, runs frames,
// feeds the commands' input and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using com.ralvetro.services.PushNotificationService;
using UnityApp.Foundation;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    public const string Help = "commands: wait SECONDS | press BUTTON [N] | tap X Y | back | show | pause | resume | push TITLE | quit";

    public static void Start()
    {
        Engine.LoadScene(Scene.Build);
        Engine.Run(0.5f);
    }

    /// <summary>Runs one command; false once the game has quit.</summary>
    public static bool Execute(string line)
    {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : "";
        switch (words.Length == 0 ? "" : words[0])
        {
            case "wait": Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "press": Press(arg); break;
            case "tap":
                var xy = arg.Split(' ').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                Input.Tap(new Vector3(xy[0], xy[1], 0));
                Engine.Frame();
                break;
            case "back": Input.ReleaseKey(KeyCode.Escape); Engine.Frame(); break;
            case "pause": Engine.Broadcast("OnApplicationPause", true); Engine.Frame(); break;
            case "resume": Engine.Broadcast("OnApplicationPause", false); Engine.Frame(); break;
            case "push": OneSignal.Deliver(arg, ""); Engine.Frame(); break;
            case "quit": Application.Quit(); break;
            case "show": case "": break;
            default: Console.WriteLine(Help); break;
        }
        return !Application.hasQuit;
    }

    static void Press(string arg)
    {
        string[] words = arg.Split(' ');
        int index = words.Length > 1 ? int.Parse(words[1]) - 1 : 0;
        if (words[0] == "android-positive" || words[0] == "android-negative") AndroidDevice.AnswerDialog(words[0] == "android-positive");
        else
        {
            var button = Buttons().Where(b => b.name == words[0]).Skip(index).FirstOrDefault();
            if (button == null) { Console.WriteLine("no button " + arg); return; }
            button.onClick.Invoke();
        }
        Engine.Frame();
    }

    static IEnumerable<Button> Buttons()
    {
        return UnityEngine.Object.FindObjectsOfType<Button>().Where(b => !InFiller(b.transform));
    }

    static bool InFiller(Transform t)
    {
        while (t.parent != null) t = t.parent;
        return t.name == Scene.FillerName;
    }

    public static string Screen()
    {
        var s = new StringBuilder();
        UiView view = UiManager.GetCurrentUiView();
        s.AppendLine("== " + (view == null ? "loading" : view.name.view.ToString()) + (UiManager.isViewOnTransition ? " (changing)" : "") + " ==");
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text != "" && !InFiller(t.transform)))
            s.AppendLine("  " + text.name + ": " + text.text.Replace("\n", " "));
        if (ModalManager.isOpen) s.AppendLine("dialog open");
        if (AndroidDevice.dialog != null) s.AppendLine("android dialog: " + AndroidDevice.dialog[1] + " - " + AndroidDevice.dialog[2]);
        if (PushNotification.isNotificationPopUpOpen) s.AppendLine("notification open");
        if (FeaturedAdUi.isOpen) s.AppendLine("featured ad open");
        var grid = UnityEngine.Object.FindObjectsOfType<Rows>().FirstOrDefault();
        if (grid != null && FixedRow.currentSelectedCell != null)
        {
            s.AppendLine("target: " + FixedRow.currentSelectedCell.cellInfo.sprite.name + (grid.transform.position.y > 0 ? " (grid falling)" : ""));
            foreach (var cell in grid.rows.SelectMany(r => r.cells))
            {
                Vector3 p = Camera.main.WorldToScreenPoint(cell.transform.position);
                s.AppendLine("  cell " + cell.cellInfo.sprite.name + " at " + (int)p.x + " " + (int)p.y + (cell.used ? " (tapped)" : ""));
            }
        }
        foreach (var hand in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name == "Hand"))
        {
            Vector3 p = Camera.main.WorldToScreenPoint(hand.transform.position);
            s.AppendLine("  hint at " + (int)p.x + " " + (int)p.y);
        }
        var music = GameObject.Find("Music");
        if (music != null) s.AppendLine("music: " + (music.GetComponent<AudioSource>().isPlaying ? "on" : "off"));
        s.AppendLine("buttons: " + string.Join(" ", Buttons().Select(b => b.name).Distinct()) + (AndroidDevice.dialog != null ? " android-positive android-negative" : ""));
        return s.ToString();
    }
}
