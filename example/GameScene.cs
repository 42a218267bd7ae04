// The scene and prefabs that the engine would load from the scene and prefab files (not part of the
// project), built in code in their plainest form: the objects, components and inspector values that the
// scripts in src/ look up, blank materials and no art. Animation controllers are stood in for by
// Animator.AddEvent: the events their animations would call.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class GameScene
{
    /// <summary>Every tile character the scripts load as "Prefabs/tile_" + char.</summary>
    public const string TileChars = "abcdefghijklmnz!{[}]";

    public static void Build()
    {
        // Config first, so that its Awake (which fills the static settings) runs before the others'.
        var config = new GameObject("Config").AddComponent<Config>();
        config.enableIntro = true;
        config.enableAudio = true;
        config.loadEmptyLevelInEditMode = true;
        config.winAnimationInitialDelay = 0.5f;
        config.photoMode = false;
        config.incrementTickPitch = true;
        config.verticalTouchOffset = 0f;
        config.numberOfLevelsBetweenAds = 3;
        config.ads = Config.AdSource.All;

        // A top-down camera over the board (x 0..9, z 0..9) and the tile panel (x up to 13, z up to 15):
        // screen right is +x, screen up is +z.
        var cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(6.5f, 20f, 7f);
        cameraObject.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        var camera = cameraObject.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 9f;
        camera.backgroundColor = new Color(0.22f, 0.5f, 0.6f, 1f);

        var audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        var types = (AudioManager.SoundType[])Enum.GetValues(typeof(AudioManager.SoundType));
        audio.Sounds = new AudioManager.Sound[types.Length];
        for (int i = 0; i < types.Length; i++)
            audio.Sounds[i] = new AudioManager.Sound { Type = types[i], Clip = Resources.Load<AudioClip>("Sounds/" + types[i]) };

        new GameObject("TwitterClient").AddComponent<TwitterClient>();

        // The floor under everything: tiles find the pointer on it, and a click on it clears the selection.
        var plane = new GameObject("ColliderPlane");
        plane.layer = LayerMask.NameToLayer("ColliderPlane");
        plane.transform.position = new Vector3(6f, 0f, 6f);
        var planeBox = plane.AddComponent<BoxCollider>();
        planeBox.center = new Vector3(0f, -0.5f, 0f);
        planeBox.size = new Vector3(200f, 1f, 200f);
        plane.AddComponent<ColliderPlane>();

        var container = new GameObject("Container");
        var containerAnimator = container.AddComponent<Animator>();
        container.AddComponent<SceneManager>();
        // The intro, played by the start at load; a click skips it (the scene then plays "Initial").
        containerAnimator.AddEvent("Intro", "PlayIntroWind", null, 0.5f);
        containerAnimator.AddEvent("Intro", "PlayIntroPing", null, 2.5f);
        containerAnimator.AddEvent("Intro", "IntroDone", null, 4f);
        containerAnimator.AddEvent("ToggleListView", "ListBoxShown", null, 0.3f);
        containerAnimator.AddEvent("ShowTweetBox", "SetFocusToLevelText", null, 0.3f);
        containerAnimator.AddEvent("HideTweetBox", "DisableTweetBox", null, 0.5f);

        BuildLevel(container);
        BuildCanvas(container);
        BuildPrefabs();
    }

    static void BuildLevel(GameObject container)
    {
        var level = Part(container, "Level");
        level.AddComponent<Level>();
        Part(level, "TilePanel").AddComponent<TilePanel>();

        var outline = Part(level, "Outline");
        outline.AddComponent<Outline>();
        Visual(outline, "Quad");

        var arrow = Part(level, "TutorialArrow");
        arrow.transform.localPosition = new Vector3(11f, 1f, 3f);
        arrow.AddComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
    }

    static void BuildCanvas(GameObject container)
    {
        var canvas = Ui(container, "Canvas");
        canvas.AddComponent<MaintainPosition>();
        Ui(canvas, "TutorialHighlight").AddComponent<Image>().enabled = false;

        var splash = Ui(canvas, "Splash");
        Ui(splash, "Partition1").AddComponent<Image>();
        Ui(splash, "ELVETEC").AddComponent<Image>();

        ToggleButton<SimulateButton>(canvas, "SimulateButton");
        ToggleButton<ToggleLockButton>(canvas, "ToggleLockButton");
        ToggleButton<SettingsButton>(canvas, "SettingsButton");
        SimpleButton<ClearButton>(canvas, "ClearButton");
        SimpleButton<ClearEditorButton>(canvas, "ClearEditorButton");
        ToggleButton<PreviewButton>(canvas, "PreviewButton");

        var left = Ui(canvas, "LeftPane");
        ToggleButton<EditButton>(left, "EditButton");
        ToggleButton<LevelsButton>(left, "LevelsButton");
        var tabs = Ui(left, "ListTabs");
        Tab(tabs, "Tab0", ListTab.TabType.BuiltIn);
        Tab(tabs, "Tab1", ListTab.TabType.Twitter);
        Tab(tabs, "Tab2", ListTab.TabType.Mentions);
        var listBox = Ui(left, "ListBox");
        listBox.AddComponent<ListBox>();
        listBox.AddComponent<ScrollRect>();
        Ui(listBox, "Grid");

        var right = Ui(canvas, "RightPane");
        PopupBox(right, "LevelName");
        PopupBox(canvas, "Popup");

        BuildTweetBox(canvas);
        BuildSettingsBox(canvas);
    }

    static void BuildTweetBox(GameObject canvas)
    {
        var box = Ui(canvas, "TweetBox");
        box.AddComponent<TweetBox>();
        var levelName = Ui(box, "LevelName");
        levelName.AddComponent<Image>();
        var input = Ui(levelName, "InputField");
        input.AddComponent<InputField>();
        Ui(input, "Placeholder").AddComponent<Text>().text = "Level name";
        Ui(input, "Text").AddComponent<Text>();
        var counter = Ui(box, "Counter");
        Ui(counter, "Nume").AddComponent<Text>();
        Ui(counter, "Deno").AddComponent<Text>().text = "140";
        Ui(counter, "Bar").AddComponent<Image>();
        var tags = Ui(box, "Tags");
        tags.AddComponent<Image>();
        Ui(tags, "Grid");
        SimpleButton<SendTweetButton>(box, "SendTweetButton");
        SimpleButton<TweetBoxBackButton>(box, "TweetBoxBackButton");
    }

    static void BuildSettingsBox(GameObject canvas)
    {
        var box = Ui(canvas, "SettingsBox");
        var settings = box.AddComponent<SettingsBox>();
        TextButton(box, "TwitterButton", "Connect Twitter").onClick.AddListener(settings.ConnectTwitter);
        var anchor = Ui(Ui(box, "Mask"), "Anchor");
        anchor.AddComponent<Animator>();
        TextButton(anchor, "Delete", "Delete saves").onClick.AddListener(settings.ShowConfirmation);
        TextButton(anchor, "Yes", "Yes").onClick.AddListener(settings.ClearSaves);
        TextButton(anchor, "No", "No").onClick.AddListener(settings.HideConfirmation);
        var roles = Ui(Ui(Ui(box, "Credits"), "Container"), "Roles");
        roles.AddComponent<Text>().text = "#Credits^";
    }

    static void BuildPrefabs()
    {
        foreach (char c in TileChars)
            Resources.Register("Prefabs/tile_" + c, TilePrefab(c));

        var tileButton = new GameObject("tilebutton");
        tileButton.AddComponent<TileButton>();
        Resources.Register("Prefabs/tilebutton", tileButton);

        var count = new GameObject("tilebuttoncount");
        count.AddComponent<TextMesh>();
        Resources.Register("Prefabs/tilebuttoncount", count);

        // The ball: a unit sphere scaled to the physics radius; a projector shadow follows it. It has
        // no collider, so that other balls' rays do not take it for a tile.
        var ball = new GameObject("ball");
        ball.transform.localScale = Vector3.one * (2f * Ball.Radius);
        ball.AddComponent<Ball>().VerticalBounce = 0f;
        ball.AddComponent<MeshRenderer>().sharedMaterial = BlankMaterial();
        Part(ball, "Projector").AddComponent<ProjectorShadow>();
        Resources.Register("Prefabs/ball", ball);

        Resources.Register("Prefabs/ballshadow", Shadow("ballshadow"));
        Resources.Register("Prefabs/tileshadow", Shadow("tileshadow"));

        // UI prefabs: their buttons call the item's own Pressed, as the prefab's click event would.
        var item = new GameObject("ListItem", typeof(RectTransform));
        item.AddComponent<Image>();
        item.AddComponent<Button>();
        item.AddComponent<ListItem>();
        item.AddComponent<ClickSends>().Method = "Pressed";
        Ui(item, "Text").AddComponent<Text>();
        Ui(item, "Tick").AddComponent<Image>();
        Ui(item, "Star").AddComponent<Image>();
        Resources.Register("Prefabs/UI/ListItem", item);

        var tag = new GameObject("TwitterTag", typeof(RectTransform));
        tag.AddComponent<Image>();
        tag.AddComponent<Button>();
        tag.AddComponent<TwitterTag>();
        tag.AddComponent<ClickSends>().Method = "Pressed";
        Ui(tag, "Handle").AddComponent<Text>();
        Ui(tag, "Name").AddComponent<Text>();
        Resources.Register("Prefabs/UI/TwitterTag", tag);
    }

    /// <summary>
    /// A tile: its Tile subclass, its facing (start and turn tiles read their char from the y rotation),
    /// the children its code finds, each with a renderer, and a box collider on the Default layer whose
    /// top is at the tile's GetHeight (blank tiles have none, so balls fall through them).
    /// </summary>
    static GameObject TilePrefab(char c)
    {
        var go = new GameObject("tile_" + c);
        go.transform.rotation = Quaternion.Euler(0f, Facing(c), 0f);
        go.AddComponent(TileType(c));

        var block = Visual(go, "Block");
        if (c == 'i' || c == 'l' || c == 'k')
        {
            Visual(go, "TopOverlay").transform.localPosition = new Vector3(0f, 0.2001f, 0f);
            Visual(go, "BaseOverlay");
        }
        if (c == 'j' || c == 'n')
        {
            block.transform.localPosition = new Vector3(0f, c == 'j' ? 0.45f : -0.45f, 0f);
            Visual(block, "SideOverlay");
            Visual(block, "Top");
        }

        if (c != 'z')
        {
            var box = go.AddComponent<BoxCollider>();
            if (c == 'j')
            {
                // Raised: top at 1.0; its code moves the centre with the block.
                box.center = new Vector3(0f, 0.45f, 0f);
                box.size = new Vector3(1f, 1.1f, 1f);
            }
            else if (c == 'n')
            {
                // Lowest: top at 0.0; its code moves the centre with the block.
                box.center = new Vector3(0f, -0.45f, 0f);
                box.size = new Vector3(1f, 0.9f, 1f);
            }
            else
            {
                float top = c == 'g' ? 1f : c == 'h' ? 0.58f : 0.1f;
                box.center = new Vector3(0f, top / 2f, 0f);
                box.size = new Vector3(1f, top, 1f);
            }
        }
        return go;
    }

    static Type TileType(char c)
    {
        switch (c)
        {
            case 'a': return typeof(SimpleTile);
            case 'b': return typeof(SmallBounceTile);
            case 'c': case 'd': case 'e': case 'f': return typeof(TurnTile);
            case 'g': return typeof(StaticBlockTile);
            case 'h': return typeof(StaticHalfBlockTile);
            case 'i': return typeof(RedButtonTile);
            case 'j': return typeof(DynamicBlockTile);
            case 'k': return typeof(TeleportTile);
            case 'l': return typeof(YellowButtonTile);
            case 'm': return typeof(BigBounceTile);
            case 'n': return typeof(DynamicReverseBlockTile);
            case 'z': return typeof(BlankTile);
            case '!': return typeof(FinishTile);
            default: return typeof(StartTile);
        }
    }

    /// <summary>The y rotation that StartTile.GetChar and TurnTile.GetChar map back to the char.</summary>
    static float Facing(char c)
    {
        switch (c)
        {
            case 'd': case '[': return 90f;
            case 'f': case '}': return 180f;
            case 'e': case ']': return 270f;
            default: return 0f;
        }
    }

    static GameObject Shadow(string name)
    {
        var go = new GameObject(name);
        go.AddComponent<MeshRenderer>().sharedMaterial = BlankMaterial();
        go.AddComponent<QuadShadow>();
        return go;
    }

    static void ToggleButton<T>(GameObject parent, string name) where T : ToggleButton
    {
        var go = RoundButtonObject(parent, name, 1);
        go.AddComponent<T>();
        Ui(go, "Icon1").AddComponent<Image>();
        Ui(go, "Icon2").AddComponent<Image>();
    }

    static void SimpleButton<T>(GameObject parent, string name) where T : SimpleButton
    {
        var go = RoundButtonObject(parent, name, null);
        go.AddComponent<T>();
        Ui(go, "Icon").AddComponent<Image>();
    }

    /// <summary>
    /// A round button: a click sets its animator's "Pressed" trigger, and the press animation calls
    /// Pressed on the button (toggle buttons get the state they switch to).
    /// </summary>
    static GameObject RoundButtonObject(GameObject parent, string name, object state)
    {
        var go = Ui(parent, name);
        Pressable(go).AddEvent("Pressed", "Pressed", state);
        return go;
    }

    static void Tab(GameObject parent, string name, ListTab.TabType type)
    {
        var go = Ui(parent, name);
        var animator = Pressable(go);
        go.AddComponent<ListTab>().Type = type;
        Ui(go, "Icon").AddComponent<Image>();
        Ui(go, "Loading").AddComponent<Image>();
        animator.AddEvent("Pressed", "Selected");
        animator.AddEvent("LoadFlip", "Refreshed", null, 0.3f);
    }

    /// <summary>An image button whose click sets its animator's "Pressed" trigger; returns the animator.</summary>
    static Animator Pressable(GameObject go)
    {
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        var animator = go.AddComponent<Animator>();
        button.onClick.AddListener(() => animator.SetTrigger("Pressed"));
        return animator;
    }

    static void PopupBox(GameObject parent, string name)
    {
        var go = Ui(parent, name);
        go.AddComponent<Image>();
        go.AddComponent<Animator>();
        go.AddComponent<Popup>();
        Ui(go, "Text").AddComponent<Text>();
    }

    static Button TextButton(GameObject parent, string name, string text)
    {
        var go = Ui(parent, name);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        Ui(go, "Text").AddComponent<Text>().text = text;
        return button;
    }

    static GameObject Part(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        return go;
    }

    static GameObject Ui(GameObject parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject Visual(GameObject parent, string name)
    {
        var go = Part(parent, name);
        go.AddComponent<MeshRenderer>().sharedMaterial = BlankMaterial();
        return go;
    }

    static Material BlankMaterial()
    {
        return Resources.Load<Material>("Materials/Blank");
    }
}

/// <summary>
/// The click event of a prefab's button (list items, twitter tags): each copy's button calls the named
/// method on its own object, as the prefab's persistent click listener would after Instantiate.
/// </summary>
public class ClickSends : MonoBehaviour
{
    public string Method;

    void Awake()
    {
        var button = GetComponent<Button>();
        button.onClick = new Button.ButtonClickedEvent();
        button.onClick.AddListener(() => gameObject.SendMessage(Method));
    }
}
