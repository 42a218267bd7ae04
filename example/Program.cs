// The start: does the engine's part and no more. It sets the engine stand-in's folders, builds the scene,
// loads it, then runs frames and turns typed lines (one command a line) into mouse, key and click input,
// printing what the screen shows. Debug.Log lines and sounds print as they happen (Engine.Output).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Seconds of game time run after Start and after every command. Engine.Run(0.1f) runs whole
    /// frames while Time.time is below start + 0.0999, so the last frame may end a little past 0.1
    /// s.
    /// </summary>
    const float AfterCommand = 0.1f;

    /// <summary>
    /// Returns 2 for an unknown argument or a flag without a value. It returns 0 when the loop ends
    /// on "quit", on end of input, or after a script has called Application.Quit.
    /// </summary>
    public static int Main(string[] args)
    {
        // Defaults: the data folder is the program's own folder, and saves is a "saves" folder
        // under the working directory, which Start creates.
        string data = AppContext.BaseDirectory;
        string saves = Path.Combine(Directory.GetCurrentDirectory(), "saves");
        for (int i = 0; i < args.Length; i++)
        {
            // A flag takes the next argument as its value, and ++i skips over it. "--data d
            // --saves s" sets both folders. A lone "--data" at the end has no value, so it falls
            // through to the usage line.
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (args[i] == "--saves" && i + 1 < args.Length) saves = args[++i];
            else
            {
                Console.Error.WriteLine("usage: Example [--data DIR] [--saves DIR]");
                return 2;
            }
        }
        // Screenshots (keys P and O) go to the desktop folder; on a system without one it is made in the home folder.
        if (Environment.GetFolderPath(Environment.SpecialFolder.Desktop).Length == 0)
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Desktop"));
        // Start runs before any input is read, so the first command arrives after the intro's
        // first 0.1 s.
        Start(data, saves);

        string line;
        // QuitRequested is checked before each read, so a quit requested during a command's frames
        // ends the loop without reading another line. Trimming comes first, so an indented "#"
        // line is skipped as a comment.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            // An exception from the command or from the frames after it is printed with its stack
            // trace, and the loop goes on. For example, "tap a 1" makes Number throw a
            // FormatException, which is printed as "error: ...".
            try
            {
                Command(line);
                // No frames run after a command that asked to quit, so the state it left is the
                // last one.
                if (!Engine.QuitRequested) Engine.Run(AfterCommand);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e);
            }
        }
        return 0;
    }

    /// <summary>
    /// Points the engine stand-in at the data and saves folders, builds and loads the scene and plays the intro.
    /// </summary>
    public static void Start(string data, string saves)
    {
        // Engine.Reset destroys every tracked object and clears time, screen, input, coroutines,
        // resources and animator events, so Start can be called again in the same process and
        // begin again at frame 0.
        Engine.Reset();
        Prime31.TwitterAndroid.Reset();
        Directory.CreateDirectory(saves);
        // The folders are stored as full paths with no trailing separator, so "--saves out/" gives
        // the full path of out with no slash at the end.
        Application.dataPath = Path.GetFullPath(data).TrimEnd('/', '\\');
        Application.persistentDataPath = Path.GetFullPath(saves).TrimEnd('/', '\\');
        // Screen.Reset already sets 1200×800 windowed. Screenshots are Screen.width ×
        // Screen.height pixels times superSize.
        Screen.SetResolution(1200, 800, false);

        GameScene.Build();
        // LoadScene must follow Build. It calls Awake on every active root object present at that
        // moment and on its active children; Start is called later, inside the first frame.
        Engine.LoadScene();
        // The scene animator's first state: the intro.
        GameObject.Find("Container").GetComponent<Animator>().Play("Intro");
        // These 0.1 s of frames let every Start and the first Updates run before any command is
        // read.
        Engine.Run(AfterCommand);
    }

    /// <summary>
    /// Expects a non-blank line, because words[0] needs at least one word; Main never passes a
    /// blank line. rest is the line after the command word, trimmed at both ends with inner spaces
    /// kept. So "type A/B hi  there" gives rest "A/B hi  there".
    /// </summary>
    public static void Command(string line)
    {
        string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "click":
                Click(rest);
                break;
            case "tap":
                // Coordinates are board x and z. "tap 3 4.5" taps x 3, z 4.5. A word that is not a
                // number makes Number throw, and Main prints the error.
                if (words.Length != 3) { Console.WriteLine("usage: tap <x> <z>"); return; }
                Tap(Number(words[1]), Number(words[2]));
                break;
            case "drag":
                if (words.Length != 5) { Console.WriteLine("usage: drag <x> <z> <x> <z>"); return; }
                Drag(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4]));
                break;
            case "key":
                KeyCode key;
                // Key names match KeyCode names without regard to case. A plain number is refused,
                // even though Enum.TryParse would accept it as an enum value: "key space" works,
                // but "key 32" is reported as unknown.
                if (words.Length != 2 || !Enum.TryParse(words[1], true, out key) || int.TryParse(words[1], out _))
                {
                    Console.WriteLine("unknown key: " + rest);
                    return;
                }
                Input.PressKey(key);
                // One frame runs right after the press so that frame's Update sees it; Main then
                // runs 0.1 s more.
                Engine.Frame();
                break;
            case "type":
                TypeText(rest);
                break;
            case "wait":
                float seconds;
                // Seconds use a dot as the decimal separator. Main still adds its 0.1 s
                // afterwards, so "wait 1" advances time by about 1.1 s.
                if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    Console.WriteLine("usage: wait <seconds>");
                    return;
                }
                Engine.Run(seconds);
                break;
            // show runs no frames itself, but Main runs 0.1 s after it as after any command, so
            // two shows in a row can differ.
            case "show":
                Console.Write(Show());
                break;
            default:
                Console.WriteLine("unknown command: " + words[0] + " (click, tap, drag, key, type, wait, show, quit)");
                break;
        }
    }

    /// <summary>
    /// The invariant culture makes "1.5" one and a half under any system locale. NumberStyles.Float
    /// allows no group separators, so "1,5" throws a FormatException.
    /// </summary>
    static float Number(string s)
    {
        return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The component is looked up afresh on each use, so it never points into a scene from before a
    /// later Start.
    /// </summary>
    static SceneManager Scene
    {
        get { return GameObject.Find("Container").GetComponent<SceneManager>(); }
    }

    // ---- Input ----

    static void Click(string path)
    {
        // An empty path is reported as not found without a lookup. A path may name nested objects
        // with slashes, as in the list paths that Show prints.
        GameObject go = path.Length == 0 ? null : GameObject.Find(path);
        if (go == null)
        {
            Console.WriteLine("not found: " + path);
            return;
        }
        Button button = go.GetComponent<Button>();
        if (button == null)
        {
            Console.WriteLine("not a button: " + path);
            return;
        }
        // All three checks must pass: OnScreen, the Button component enabled, and IsInteractable.
        // Any failure gives the same "not usable now" message.
        if (!OnScreen(go) || !button.enabled || !button.IsInteractable())
        {
            Console.WriteLine("not usable now: " + path);
            return;
        }
        // The button is clicked directly, not through mouse input, and no frame runs here. Main's
        // 0.1 s afterwards lets the click's effects play out.
        button.Click();
    }

    /// <summary>
    /// The list and the settings box slide out of view when closed; their buttons cannot be reached then.
    /// </summary>
    static bool OnScreen(GameObject go)
    {
        SceneManager scene = Scene;
        // The walk goes from the object up to the root, and the nearest settings box, list box or
        // object named ListTabs decides. A tab under ListTabs is reachable only in the TwitterList
        // view, and an object under none of these is always on screen.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            if (t.gameObject == scene.SettingsBox.gameObject)
                return scene.SettingsBox.Visible;
            if (t.gameObject == scene.ListBox.gameObject || t.name == "ListTabs")
                return scene.CurrentView == SceneManager.View.TwitterList;
        }
        return true;
    }

    /// <summary>A board point (the Level's local x/z) as a screen point of the main camera.</summary>
    static Vector3 ScreenPoint(float x, float z)
    {
        Transform level = Scene.Level.transform;
        // The point sits at the Level's local y 0.1. TransformPoint applies the Level's position,
        // rotation and scale, so x 2, z 3 is the cell Show prints at x2, z3.
        return Camera.main.WorldToScreenPoint(level.TransformPoint(new Vector3(x, 0.1f, z)));
    }

    /// <summary>
    /// The mouse is down for one frame and up the next at the same screen point, so scripts see a
    /// press and a release with no movement.
    /// </summary>
    static void Tap(float x, float z)
    {
        Vector3 p = ScreenPoint(x, z);
        Input.SetMouse(true, p);
        Engine.Frame();
        Input.SetMouse(false, p);
        Engine.Frame();
    }

    static void Drag(float x0, float z0, float x1, float z1)
    {
        // The button is held still for two frames, then moved in 12 equal steps of one frame each,
        // held for one more frame, and released at the end point: 16 frames in all. For example,
        // "drag 0 0 6 0" moves x by 0.5 per step.
        const int steps = 12;
        Input.SetMouse(true, ScreenPoint(x0, z0));
        Engine.Frame();
        Engine.Frame();
        for (int i = 1; i <= steps; i++)
        {
            // f runs from 1/12 to 12/12, so the last move lands exactly on x1, z1 before the
            // release.
            float f = (float)i / steps;
            Input.SetMouse(true, ScreenPoint(x0 + (x1 - x0) * f, z0 + (z1 - z0) * f));
            Engine.Frame();
        }
        Engine.Frame();
        Input.SetMouse(false, ScreenPoint(x1, z1));
        Engine.Frame();
    }

    static void TypeText(string rest)
    {
        // The first space separates the path from the text, and everything after it, spaces
        // included, is the text. "type A/Field" with no space sets the field to an empty string.
        int space = rest.IndexOf(' ');
        string path = space < 0 ? rest : rest.Substring(0, space);
        string text = space < 0 ? string.Empty : rest.Substring(space + 1);
        GameObject go = path.Length == 0 ? null : GameObject.Find(path);
        InputField field = go == null ? null : go.GetComponent<InputField>();
        if (field == null)
        {
            Console.WriteLine("no input field at: " + path);
            return;
        }
        // Only interactability is checked here; unlike Click, OnScreen is not consulted.
        if (!field.IsInteractable())
        {
            Console.WriteLine("not usable now: " + path);
            return;
        }
        // The field takes the typed text (cut to its character limit); the scripts read it from there.
        field.Select();
        field.text = text;
    }

    // ---- Screen ----

    public static string Show()
    {
        // Only reads the scene and builds text; the caller prints it.
        SceneManager scene = Scene;
        var s = new StringBuilder();
        Level level = scene.Level;

        // The first line is the view followed by flags in a fixed order, e.g. "view: <view>,
        // simulating, tutorial step 2".
        s.Append("view: ").Append(scene.CurrentView);
        // The intro counts as playing while either splash reference on the scene is still set.
        if (scene.GameSplash != null || scene.ElvetecSplash != null) s.Append(" (intro playing)");
        if (level.IsSimulating) s.Append(", simulating");
        if (scene.Outline.TutorialMode) s.Append(", tutorial step ").Append(scene.Outline.Step);
        s.AppendLine();

        // The board as the camera sees it: x to the right, z upwards.
        var cells = new char[10, 10];
        // Every cell starts as '_' (no tile). A tile writes its char, and a ball then overwrites
        // its cell with 'o'.
        for (int x = 0; x < 10; x++)
            for (int z = 0; z < 10; z++)
                cells[x, z] = '_';
        var balls = new List<Ball>();
        Tile selected = level.SelectedTile;
        string selectedAt = null;
        foreach (Transform child in level.transform)
        {
            if (child.gameObject == null) continue;
            Ball ball = child.GetComponent<Ball>();
            // Balls are held back and drawn after all tiles, so a ball always shows over the tile
            // under it.
            if (ball != null) { balls.Add(ball); continue; }
            Tile tile = child.GetComponent<Tile>();
            // A tile that is tweening out counts as already gone and leaves its cell '_'.
            if (tile == null || tile.IsTweeningOut) continue;
            // Positions round to the nearest cell, and anything off the 10×10 board is left out.
            // For example, x 9.6 gives 10 and is dropped.
            int tx = Mathf.RoundToInt(child.localPosition.x), tz = Mathf.RoundToInt(child.localPosition.z);
            if (tx < 0 || tx > 9 || tz < 0 || tz > 9) continue;
            char c;
            // A tile whose GetChar throws shows as '?' instead of ending the report.
            try { c = tile.GetChar(); } catch (Exception) { c = '?'; }
            // 'z' is a blank tile and shows as '.', never upper-cased. Any other char is
            // upper-cased when the tile is movable, so a movable 'a' shows as 'A'.
            if (c == 'z') c = '.';
            else if (tile.IsMovable) c = char.ToUpper(c);
            cells[tx, tz] = c;
            if (tile == selected) selectedAt = tx + "," + tz;
        }
        foreach (Ball ball in balls)
        {
            int bx = Mathf.RoundToInt(ball.transform.localPosition.x), bz = Mathf.RoundToInt(ball.transform.localPosition.z);
            if (bx >= 0 && bx <= 9 && bz >= 0 && bz <= 9) cells[bx, bz] = 'o';
        }
        bool any = false;
        // any stays false only when every cell is still '_': no tile and no ball on the board.
        foreach (char c in cells) any |= c != '_';
        if (!any) s.AppendLine("board: (no tiles)");
        else
        {
            s.AppendLine("board (x 0..9 left to right, z 9..0 top to bottom; upper case movable, . blank, _ empty, o ball):");
            // Rows run from z 9 down to 0 so larger z is higher. Each row is "  z<z> " followed by
            // a space and one char per column, e.g. "  z9  _ _ A _ ...".
            for (int z = 9; z >= 0; z--)
            {
                s.Append("  z").Append(z).Append(' ');
                for (int x = 0; x < 10; x++) s.Append(' ').Append(cells[x, z]);
                s.AppendLine();
            }
            s.AppendLine("     x0 1 2 3 4 5 6 7 8 9");
        }
        foreach (Ball ball in balls)
        {
            Vector3 p = ball.transform.localPosition;
            // The grid shows only rounded cells, so exact ball positions follow with two decimals
            // in the invariant culture.
            s.AppendLine(string.Format(CultureInfo.InvariantCulture, "ball at x {0:0.00} y {1:0.00} z {2:0.00}", p.x, p.y, p.z));
        }
        if (selectedAt != null) s.AppendLine("selected tile at " + selectedAt);

        var panel = new List<string>();
        foreach (Transform child in scene.TilePanel.transform)
        {
            TileButton b = child.GetComponent<TileButton>();
            // A panel child without a TileButton, or scaled below 0.01 in x, is left out as not
            // shown.
            if (b == null || child.localScale.x < 0.01f) continue;
            TextMesh count = null;
            // The last child with a TextMesh supplies the count, and a missing or empty one adds
            // nothing. TileChar a with count 3 at 1,0 gives "a 3 at 1,0".
            foreach (Transform part in child)
                if (part.GetComponent<TextMesh>() != null) count = part.GetComponent<TextMesh>();
            string text = count == null || count.text.Length == 0 ? "" : " " + count.text;
            panel.Add(string.Format("{0}{1} at {2},{3}", b.TileChar, text,
                Mathf.RoundToInt(child.localPosition.x), Mathf.RoundToInt(child.localPosition.z)));
        }
        s.Append("tile panel: ").AppendLine(panel.Count == 0 ? "(empty)" : string.Join(", ", panel));

        var usable = new List<string>();
        // A name is listed only when its button is active in the hierarchy and IsVisible. The
        // names are the keys of scene.Buttons, joined with spaces.
        foreach (var pair in scene.Buttons)
            if (pair.Value.gameObject.activeInHierarchy && pair.Value.IsVisible()) usable.Add(pair.Key);
        s.Append("buttons: ").AppendLine(usable.Count == 0 ? "(none)" : string.Join(" ", usable));

        if (scene.LevelName.IsVisible()) s.AppendLine("level name: " + scene.LevelName.Text);
        if (scene.Popup.IsVisible()) s.AppendLine("popup: " + scene.Popup.Text);

        if (scene.CurrentView == SceneManager.View.TwitterList)
        {
            s.AppendLine("list, tab " + scene.ListBox.CurrentlyShownTab + " (click Container/Canvas/LeftPane/ListBox/Grid/<n>; tabs ListTabs/Tab0..2):");
            // Rows follow Grid's child order, and each starts with the child's name, which is the
            // last part of the click path printed above.
            foreach (Transform child in scene.ListBox.transform.FindChild("Grid"))
            {
                ListItem item = child.GetComponent<ListItem>();
                if (item == null || child.gameObject == null) continue;
                string mark = (Shown(child.FindChild("Tick")) ? " [solved]" : "") +
                    (Shown(child.FindChild("Star")) ? " [star]" : "") +
                    (item.IsSelected() ? " <- current" : "");
                s.AppendLine("  " + child.name + " " + child.FindChild("Text").GetComponent<Text>().text + mark);
            }
        }

        if (scene.CurrentView == SceneManager.View.TweetBox && scene.TweetBox.gameObject.activeInHierarchy)
        {
            GameObject box = scene.TweetBox.gameObject;
            // The counter line is the Nume and Deno texts joined with "/", followed by
            // "characters".
            s.AppendLine("tweet box: name \"" + box.ComponentAt<InputField>("LevelName/InputField").text + "\", " +
                box.ComponentAt<Text>("Counter/Nume").text + "/" + box.ComponentAt<Text>("Counter/Deno").text + " characters");
            foreach (Transform child in box.transform.ChildAt("Tags/Grid"))
            {
                TwitterTag tag = child.GetComponent<TwitterTag>();
                if (tag == null) continue;
                s.AppendLine("  tag " + child.name + " " + child.FindChild("Handle").GetComponent<Text>().text + " (" +
                    child.FindChild("Name").GetComponent<Text>().text + ")" + (tag.IsSelected() ? " [selected]" : ""));
            }
        }

        if (scene.SettingsBox.Visible)
        {
            GameObject box = scene.SettingsBox.gameObject;
            s.AppendLine("settings box: TwitterButton \"" + box.ComponentAt<Text>("TwitterButton/Text").text +
                "\", Mask/Anchor/Delete \"Delete saves\" (then Yes / No)");
        }
        return s.ToString();
    }

    /// <summary>
    /// A mark counts as shown when its x scale rounds to a nonzero whole number, so 0.4 is hidden
    /// and 0.6 shown. A missing child is never shown.
    /// </summary>
    static bool Shown(Transform t)
    {
        return t != null && Mathf.RoundToInt(t.localScale.x) != 0;
    }
}
