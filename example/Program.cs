// The part of Unity's player: loads the first scene, runs the frames, and turns typed commands into
// the mouse messages that Unity sends to the object under the mouse.
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public static class Program
{
    /// <summary>
    /// After every command, and after loading the first scene, this many seconds of frames run, so
    /// Invoke calls, coroutines and timed objects started by a command can act before the next line
    /// is read.
    /// </summary>
    const float SECONDS_AFTER_COMMAND = 2f;
    /// <summary>
    /// The object that last got OnMouseOver from hover or inspect. Execute sends it OnMouseExit
    /// before the next command, so the mouse leaves it once and before anything else happens.
    /// </summary>
    static GameObject hovered;

    public static void Main(string[] args)
    {
        // An optional first argument seeds Unity's random generator, so the same seed and the same
        // commands replay the same draws. A non-number throws here, before any scene loads.
        if (args.Length > 0) UnityEngine.Random.InitState(int.Parse(args[0]));
        Start();
        Console.WriteLine("Commands: show | click X | drag X Y | hover X | inspect X | wait S");
        string line;
        // ReadLine returns null at the end of input, and that ends the loop.
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                string output = Execute(line);
                if (output != "") Console.WriteLine(output);
            }
            catch (Exception e)
            {
                // As Unity's player does, a script's exception is logged and the game goes on.
                Debug.Log(e);
            }
        }
    }

    public static void Start()
    {
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        // The first command meets a scene that has already had two seconds of frames.
        Engine.RunSeconds(SECONDS_AFTER_COMMAND);
    }

    /// <summary>
    /// Runs one typed command, then two seconds of frames, and returns what it prints.
    /// </summary>
    public static string Execute(string line)
    {
        // RemoveEmptyEntries makes repeated spaces harmless: "drag  A   B" gives three words. A
        // blank line gives none and returns before the hover ends or any frame runs.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        // Unity's bool conversion treats a destroyed object as false, so a hovered card destroyed
        // in the meantime is skipped. The exit comes before the command, so "click X" right after
        // "hover X" finds X already exited.
        if (hovered) hovered.SendMessage("OnMouseExit");
        hovered = null;
        string output = Run(words);
        Engine.RunSeconds(SECONDS_AFTER_COMMAND);
        return output;
    }

    static string Run(string[] words)
    {
        string command = words[0];
        // Gives the number of words each command takes after its name, with -1 for an unknown
        // name. For example, "drag A" has 2 words instead of 3, so it is reported like a
        // misspelled command.
        int arguments = command switch { "show" => 0, "wait" or "click" or "hover" or "inspect" => 1, "drag" => 2, _ => -1 };
        if (arguments < 0 || words.Length != arguments + 1)
        {
            return "Unknown command: " + string.Join(" ", words);
        }
        if (command == "show") return Show();
        if (command == "wait")
        {
            // The invariant culture reads "1.5" the same on any machine. These extra seconds run
            // before Execute's own two seconds.
            if (!float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) return "Not a number of seconds: " + words[1];
            Engine.RunSeconds(seconds);
            return "";
        }
        GameObject target = Find(words[1]);
        if (!target) return "No object named " + words[1];
        // The mouse moves to the target before any message, so a script that reads
        // Input.mousePosition in OnMouseDown sees the target under it.
        Input.mousePosition = target.transform.position;
        switch (command)
        {
            case "click":
                // A Button takes the click instead of the mouse messages. An object with a Button
                // never gets OnMouseDown or OnMouseUp from a click.
                Button button = target.GetComponent<Button>();
                if (button)
                {
                    button.Press();
                    break;
                }
                target.SendMessage("OnMouseDown");
                target.SendMessage("OnMouseUp");
                break;
            case "drag":
                GameObject destination = Find(words[2]);
                if (!destination) return "No object named " + words[2];
                // The drag sends Down at the source, moves the mouse, then sends one OnMouseDrag
                // and Up at the destination. A drag script sees a single jump instead of a path.
                target.SendMessage("OnMouseDown");
                Input.mousePosition = destination.transform.position;
                target.SendMessage("OnMouseDrag");
                target.SendMessage("OnMouseUp");
                break;
            case "hover":
                target.SendMessage("OnMouseOver");
                hovered = target;
                break;
            case "inspect":
                // The right button is down only while this OnMouseOver is sent. Scripts that check
                // GetMouseButtonDown(1) there, such as InspectorComponent, react to inspect but
                // not to hover.
                Input.SetMouseButtonDown(1, true);
                target.SendMessage("OnMouseOver");
                Input.SetMouseButtonDown(1, false);
                hovered = target;
                break;
        }
        return "";
    }

    static IEnumerable<GameObject> ActiveObjects(GameObject go)
    {
        // An inactive object ends the walk for its whole subtree, including children that are
        // active themselves.
        if (!go.activeSelf) yield break;
        yield return go;
        foreach (Transform child in go.transform)
        {
            foreach (GameObject active in ActiveObjects(child.gameObject)) yield return active;
        }
    }

    /// <summary>
    /// An active object by name or by #instance id; a spot holding a card stands for that card.
    /// </summary>
    public static GameObject Find(string name)
    {
        // The walk is depth-first over the roots in order. When names repeat, the first object met
        // wins.
        IEnumerable<GameObject> all = SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(ActiveObjects);
        if (name.StartsWith("#"))
        {
            // Matches the "#id" prefix that Show prints before each object.
            return all.FirstOrDefault(go => "#" + go.GetInstanceID() == name);
        }
        GameObject found = all.FirstOrDefault(go => go.name == name);
        // When the name is a spot holding a card, the card is returned, so "drag Hand2 Seat0"
        // moves Hand2's card. An empty spot is returned itself.
        CardSpot spot = found ? found.GetComponent<CardSpot>() : null;
        return spot && spot.GetCard() ? spot.GetCard() : found;
    }

    /// <summary>
    /// Every active object that shows something, indented under the shown object above it.
    /// </summary>
    public static string Show()
    {
        Scene scene = SceneManager.GetActiveScene();
        StringBuilder text = new StringBuilder("Scene " + scene.name);
        foreach (GameObject root in scene.GetRootGameObjects())
        {
            Show(root, 0, text);
        }
        return text.ToString();
    }

    static void Show(GameObject go, int depth, StringBuilder text)
    {
        // Uses the same rule as ActiveObjects: an inactive object hides its children too.
        if (!go.activeSelf) return;
        List<string> parts = new List<string>();
        TextMeshProUGUI label = go.GetComponent<TextMeshProUGUI>();
        if (label && label.text != "") parts.Add("\"" + label.text.Replace("\n", " / ") + "\"");
        SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
        if (sprite && sprite.sprite) parts.Add("[" + sprite.sprite.name + "]");
        Image image = go.GetComponent<Image>();
        if (image && image.sprite) parts.Add("[" + image.sprite.name + "]");
        if (go.GetComponent<Button>()) parts.Add("(button)");
        CardSpot spot = go.GetComponent<CardSpot>();
        if (spot) parts.Add(spot.GetCard() ? "holds #" + spot.GetCard().GetInstanceID() : "empty");
        if (parts.Count > 0)
        {
            // Only objects that show something get a line and push their children two spaces
            // deeper. A plain container passes its depth on unchanged, so its children line up
            // under the nearest shown ancestor.
            text.Append('\n').Append(' ', depth * 2).Append("#" + go.GetInstanceID() + " " + go.name + " " + string.Join(" ", parts));
            depth++;
        }
        foreach (Transform child in go.transform)
        {
            Show(child.gameObject, depth, text);
        }
    }
}
