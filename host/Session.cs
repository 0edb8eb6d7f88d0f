// The host's part of the engine: it opens the first scene, runs the frames and carries out the
// player's commands (wait, click, key, drag, screen, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public sealed class Session
{
    /// <summary>
    /// Each frame steps the engine by this fixed length, so Wait turns seconds into whole frames at
    /// 60 per second.
    /// </summary>
    public const float FrameTime = 1.0f / 60.0f;

    /// <summary>
    /// Receives every report line: scene names, Screen output, and the messages about a missing
    /// button, slider or command.
    /// </summary>
    private readonly TextWriter output;

    /// <summary>
    /// Set only by End; after that, Frame and Wait do nothing.
    /// </summary>
    public bool Ended { get; private set; }

    /// <summary>
    /// The steps run in order: paths and the data folder are set before the scenes are registered,
    /// and the SceneLoaded handler is added before LoadFirstScene so that the first load can be
    /// reported too.
    /// </summary>
    public Session(string dataDir, TextWriter output, bool controller = false)
    {
        this.output = output;
        Input.controllers = controller ? new[] { "Controller" } : new string[0];
        string root = FindRoot();
        Player.Reset();
        // A relative data folder is resolved against the working folder at this moment, so later
        // changes of working folder do not move it.
        Application.persistentDataPath = Path.GetFullPath(dataDir);
        Application.streamingAssetsPath = Path.Combine(root, "StreamingAssets");
        Resources.Root = Path.Combine(root, "Resources");
        Directory.CreateDirectory(Application.persistentDataPath);
        Scenes.Register();
        Player.SceneLoaded += name => output.WriteLine("scene: " + name);
        Player.LoadFirstScene(Scenes.First);
    }

    // The folder that holds StreamingAssets/, above the program or the working folder.
    private static string FindRoot()
    {
        // The program's folder is tried before the working folder, and each one is walked up to
        // the filesystem root; the first folder holding StreamingAssets wins.
        foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
        {
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                if (Directory.Exists(Path.Combine(d.FullName, "StreamingAssets")))
                {
                    return d.FullName;
                }
            }
        }
        // If no StreamingAssets folder is found anywhere, the working folder is used, and the
        // StreamingAssets path then names a missing folder.
        return Directory.GetCurrentDirectory();
    }

    public void Frame()
    {
        if (Ended)
        {
            return;
        }
        Player.Step(FrameTime);
        // A quit asked for during the step ends the session at once, so the next Frame returns
        // early.
        if (Player.QuitRequested)
        {
            End();
        }
    }

    public void Wait(float seconds)
    {
        // Seconds round to the nearest frame count: 0.5 s gives 30 frames, 0.005 s gives 0.3,
        // which runs none, and a negative time runs none. The loop also stops if a frame ends the
        // session.
        for (int i = (int)Math.Round(seconds / FrameTime); i > 0 && !Ended; i--)
        {
            Frame();
        }
    }

    public void End()
    {
        if (!Ended)
        {
            Ended = true;
            Player.Shutdown();
        }
    }

    /// <summary>Carries out one line of the player's input; wait is left to the caller.</summary>
    public void Command(string line)
    {
        // Only the first space splits the line, so "click New Game" gives the command "click" and
        // the argument "New Game" with its inner space kept. Command words must match exactly,
        // including case.
        string[] parts = line.Trim().Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "":
                break;
            case "wait":
                // The number is read with the invariant culture, so "0.5" works in any locale;
                // text that is not a number throws out of Command.
                Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "click":
                // An exact object name is tried across all clickable buttons before any caption
                // match, so a name beats a caption containing the same words. The second search
                // queries the scene again.
                Button button = ClickableButtons().FirstOrDefault(b => b.name == arg)
                    ?? ClickableButtons().FirstOrDefault(b => ButtonText(b).Contains(arg));
                if (button == null)
                {
                    output.WriteLine("no button: " + arg);
                    break;
                }
                // The handlers run directly, followed by one frame, so whatever they change is
                // visible to the next "screen".
                button.onClick.Invoke();
                Frame();
                break;
            case "key":
                if (arg == "mouse")
                {
                    Input.Click();
                }
                else
                {
                    Input.Press(arg);
                }
                Frame();
                break;
            case "drag":
                Drag(arg);
                break;
            case "screen":
                Screen();
                break;
            case "quit":
                // End is called directly so the session is marked ended without waiting for a
                // frame to see QuitRequested.
                UnityEngine.Application.Quit();
                End();
                break;
            default:
                output.WriteLine("unknown command: " + parts[0]);
                break;
        }
    }

    // "X V": the active slider or scroll view named X to V, from 0 to 1, then a frame.
    private void Drag(string arg)
    {
        // The last space separates name and value, so names may contain spaces: "Music Volume 0.5"
        // gives the name "Music Volume" and the value 0.5. With no space, the whole argument is
        // the name and the value is 0.
        int space = arg.LastIndexOf(' ');
        string name = space > 0 ? arg.Substring(0, space) : arg;
        float v = space > 0 ? float.Parse(arg.Substring(space + 1), CultureInfo.InvariantCulture) : 0.0f;
        Slider slider = UnityEngine.Object.FindObjectsOfType<Slider>().FirstOrDefault(s => s.name == name);
        ScrollRect scroll = UnityEngine.Object.FindObjectsOfType<ScrollRect>().FirstOrDefault(s => s.name == name);
        // A slider wins when a slider and a scroll view share the same name.
        if (slider != null)
        {
            // The 0 to 1 value is mapped onto the slider's range: with min 0 and max 10, a value
            // of 0.25 sets 2.5.
            slider.value = slider.minValue + v * (slider.maxValue - slider.minValue);
        }
        else if (scroll != null)
        {
            scroll.verticalNormalizedPosition = v;
        }
        else
        {
            output.WriteLine("no slider or scroll view: " + name);
            return;
        }
        // Only a successful drag runs a frame; an unknown name is reported and returns without
        // one.
        Frame();
    }

    private static IEnumerable<Button> ClickableButtons()
    {
        // Buttons that are not interactable are left out, so "click" never fires a button the
        // player could not press.
        return UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.interactable);
    }

    private static string ButtonText(Button button)
    {
        // A TextMeshPro label is preferred over a legacy Text, and a button with neither gives an
        // empty string.
        TMP_Text tmp = button.GetComponentInChildren<TMP_Text>();
        if (tmp != null)
        {
            return tmp.text ?? "";
        }
        Text text = button.GetComponentInChildren<Text>();
        return text != null ? text.text ?? "" : "";
    }

    private static string OneLine(string s)
    {
        // Keeps each report on one line: "Yes\r\nNo" becomes "Yes / No".
        return (s ?? "").Replace("\r", "").Replace("\n", " / ");
    }

    private static bool InsideButton(GameObject go)
    {
        // The search starts at the parent, so a button does not count as being inside itself.
        for (Transform t = go.transform.parent; t != null; t = t.parent)
        {
            if (t.GetComponent<Button>() != null)
            {
                return true;
            }
        }
        return false;
    }

    // Held at alpha 0 by a CanvasGroup of its own or a parent's.
    private static bool Transparent(GameObject go)
    {
        // The search starts at the object itself, so its own CanvasGroup counts, and any group at
        // or below 0 alpha anywhere up the chain hides it.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            if (t.gameObject.GetComponents<CanvasGroup>().Any(g => g.alpha <= 0.0f))
            {
                return true;
            }
        }
        return false;
    }

    private void Screen()
    {
        output.WriteLine("scene: " + Player.SceneName);
        // Only objects that are active in the hierarchy and not faded out are listed, in the order
        // SceneObjects gives them.
        foreach (GameObject go in Player.SceneObjects().Where(g => g.activeInHierarchy && !Transparent(g)))
        {
            Button button = go.GetComponent<Button>();
            if (button != null)
            {
                output.WriteLine("button: " + go.name + ": " + OneLine(ButtonText(button)));
                continue;
            }
            // Labels under a button were already printed on that button's line, so they are
            // skipped here.
            if (InsideButton(go))
            {
                continue;
            }
            TMP_Text tmp = go.GetComponent<TMP_Text>();
            Text text = go.GetComponent<Text>();
            // A TextMeshPro text wins over a legacy Text on the same object, and objects with
            // empty or no text print nothing.
            string value = tmp != null ? tmp.text : text != null ? text.text : null;
            if (!string.IsNullOrEmpty(value))
            {
                output.WriteLine("text: " + go.name + ": " + OneLine(value));
            }
        }
    }
}
