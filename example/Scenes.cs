// The engine's part of the start: the scenes in build order, each built as the scene would hold it.
// Art is left out: sprites are blank and nothing is drawn.
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using PixelCrushers.DialogueSystem;
using Talmenia.Templates.GameJam;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Database gives these lines entry ids 1 to 5 in this order. Those numbers are what the
    /// thoughts, characters and sign below refer to (2 is trusted, 3 is cannot help, 4 is the
    /// barrier tip, 5 is the sign).
    /// </summary>
    public static readonly string[] Lines =
    {
        "Could somebody hold the button for me?", "Sure, I will hold it.", "I cannot help with that.",
        "Only my friend may pass here.", "Exit this way",
    };

    /// <summary>
    /// The order of registration is the build order: TitleScene is 0, Level1 is 1 and Level2 is 2.
    /// Both levels are built by the same method and differ only in the name printed.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene("TitleScene", Title);
        Engine.AddScene("Level1", () => Level("Level1"));
        Engine.AddScene("Level2", () => Level("Level2"));
    }

    /// <summary>
    /// The parent is set before localPosition, so x and y are relative to the parent; z is always
    /// 0.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, string layer = "Default")
    {
        var go = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        if (parent != null) go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    /// <summary>
    /// Each (field, value) pair is written by name through Engine.Set after the component has been
    /// added.
    /// </summary>
    public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        T component = go.AddComponent<T>();
        foreach (var (field, value) in fields) Engine.Set(component, field, value);
        return component;
    }

    public static BoxCollider2D Box(GameObject go, float width, float height, bool trigger)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        // Half the height as offset puts the box's bottom edge at the object's origin: a height of
        // 2 gives offset (0, 1) and spans y 0 to 2.
        box.offset = new Vector2(0, height / 2);
        box.isTrigger = trigger;
        return box;
    }

    static void Buttons(Transform parent, params string[] names)
    {
        // Each name becomes a child holding a Button, placed at the parent's origin.
        foreach (string name in names) Obj(name, parent).AddComponent<Button>();
    }

    /// <summary>What every scene holds: the level manager, the fading UI and the game manager.</summary>
    static void Common()
    {
        // Every scene builds these three parts before its own objects.
        Obj("CeLevelManager").AddComponent<CeLevelManager>();
        var canvas = Obj("UICanvas");
        // The fade image starts clear; UIManager tweens this image when it fades.
        var fade = Obj("Fade", canvas.transform).AddComponent<Image>();
        fade.color = Color.clear;
        Add<UIManager>(canvas, ("imgFade", fade));
        var analytics = Obj("GameAnalytics");
        Engine.MakePrefab(analytics);
        Add<LFGameManager>(Obj("LFGameManager"), ("gaPrefab", analytics));
    }

    public static void Title()
    {
        System.Console.WriteLine("Scene TitleScene");
        Common();
        var view = Obj("StartView");
        Obj("Title", view.transform, 0, 202);
        var menu = Obj("Menu", view.transform);
        Buttons(menu.transform, "BtnStart", "BtnNew", "BtnSelect", "BtnExit");
        // Only BtnStart gets a text component.
        menu.transform.Find("BtnStart").gameObject.AddComponent<TextMeshProUGUI>();
        // BtnNew, and below it LevelSelect, start hidden.
        menu.transform.Find("BtnNew").gameObject.SetActive(false);
        var select = Obj("LevelSelect", view.transform);
        Obj("Selections", select.transform).AddComponent<ToggleGroup>();
        Buttons(select.transform, "BtnEnter", "BtnReturn");
        select.SetActive(false);
        var toggle = Obj("Level");
        toggle.AddComponent<Image>().color = Color.grey;
        toggle.AddComponent<Toggle>();
        // The toggle template is not placed in the scene; StartView gets it as prefabLevelSelect.
        Engine.MakePrefab(toggle);
        Add<StartView>(view, ("startBgm", new AudioClip { name = "TitleTheme" }), ("prefabLevelSelect", toggle));
    }

    public static DialogueDatabase Database()
    {
        var conversation = new Conversation { id = 1 };
        // The entry ids start at 1, so Lines[0] is entry 1.
        for (int i = 0; i < Lines.Length; i++) conversation.dialogueEntries.Add(new DialogueEntry { id = i + 1, DialogueText = Lines[i] });
        var database = new DialogueDatabase();
        database.conversations.Add(conversation);
        return database;
    }

    /// <summary>A thought bubble: Content with Bg, Border and Text; a draggable one has its trigger box,
    /// drag settings, show tween and border pulse.</summary>
    public static T Thought<T>(string name, float x, float y, int entryID) where T : LFThought
    {
        var go = Obj(name, null, x, y, "UI");
        // Content sits 0.75 up, half of its 1.5 height, the same centre as the trigger box that
        // Box gives below.
        var content = Obj("Content", go.transform, 0, 0.75f);
        Obj("Bg", content.transform).transform.localScale = new Vector3(3, 1.5f, 1);
        var border = Obj("Border", content.transform).AddComponent<SpriteRenderer>();
        border.size = new Vector2(3, 1.5f);
        var text = Obj("Text", content.transform);
        text.AddComponent<MeshRenderer>();
        text.AddComponent<TextMeshPro>();
        // Only LFDraggableThought and its subclasses get a trigger box, drag settings and tweens.
        if (typeof(LFDraggableThought).IsAssignableFrom(typeof(T)))
        {
            Box(go, 3, 1.5f, true);
            // The mask holds only the Default layer's bit. The Wall made in Level is on Default,
            // so it falls inside this mask.
            go.AddComponent<LFDraggableThoughtStaticProperty>().dragBlockedMask = 1 << LayerMask.NameToLayer("Default");
            go.AddComponent<DOTweenAnimation>().duration = 0.3f;
            var pulse = border.gameObject.AddComponent<DOTweenAnimation>();
            pulse.animationType = DOTweenAnimation.AnimationType.Color;
            pulse.duration = 0.5f;
            // A loop count of -1 makes DOTween repeat the yoyo pulse without end.
            pulse.loops = -1;
            pulse.loopType = LoopType.Yoyo;
        }
        T thought = go.AddComponent<T>();
        // Every thought uses conversation 1, the only one Database builds.
        thought.conversationID = 1;
        thought.entryID = entryID;
        return thought;
    }

    /// <summary>A character with the four LF abilities and LFCharacterThink, its ThoughtHolder above it.</summary>
    public static LFCharacter Character(string name, float x, bool controlled)
    {
        var go = Obj(name, null, x, 0, controlled ? "Player" : "Enemies");
        // LFCharacterThink.GetThoughtHolderPos finds this child by the name "ThoughtHolder", so
        // response thoughts appear 3 above the feet.
        Obj("ThoughtHolder", go.transform, 0, 3);
        // This is a solid 1 by 2 body box, from the feet up.
        Box(go, 1, 2, false);
        go.AddComponent<Animator>();
        go.AddComponent<LFController>();
        var character = go.AddComponent<LFCharacter>();
        character.UnderControlled = controlled;
        go.AddComponent<LFCharacterHorizontalMovement>();
        go.AddComponent<LFCharacterCrouch>();
        go.AddComponent<LFCharacterJump>();
        go.AddComponent<LFCharacterPause>();
        // Entry 2 answers a source thought that the character can achieve, and entry 3 one it
        // cannot.
        Add<LFCharacterThink>(go, ("conversationID", 1), ("trustedEntryID", 2), ("canNotHelpEntryID", 3));
        return character;
    }

    public static ButtonSwitch Switch(string name, float x)
    {
        // The switch, like the barrier and the exit, is on the Ignore Raycast layer.
        var go = Obj(name, null, x, 0, "Ignore Raycast");
        Box(go, 2, 0.5f, true);
        return Add<ButtonSwitch>(go, ("targetTransform", Obj("Plate", go.transform).transform));
    }

    public static TrickSlider Slider(string name, float x, ButtonSwitch button)
    {
        var go = Obj(name, null, x, 0);
        Obj("Brick", go.transform);
        // The slider is tied to the switch built just before it.
        var slider = Add<TrickSlider>(go, ("switchTrigger", button));
        slider.ActivePosX = 3;
        return slider;
    }

    /// <summary>The player's managers and input: game view, input, time, platform objects, dialogue,
    /// thought pool and level analytics.</summary>
    public static void Managers()
    {
        var view = Obj("GameView");
        Buttons(view.transform, "BtnReturn", "BtnRestart", "BtnSkip");
        var joystick = Obj("Joystick", view.transform);
        Obj("Knob", joystick.transform).AddComponent<MMTouchJoystick>();
        // The joystick starts hidden and is handed to LFPlatformObjectManager as its only mobile
        // object.
        joystick.SetActive(false);
        view.AddComponent<GameView>();
        Obj("InputManager").AddComponent<InputManager>();
        Obj("LFTimeManager").AddComponent<LFTimeManager>();
        Add<LFPlatformObjectManager>(Obj("LFPlatformObjectManager"), ("mobileObjects", new[] { joystick }));
        // Each call builds a fresh database. LFDialogueManager.Awake makes it the master database.
        Add<LFDialogueManager>(Obj("LFDialogueManager"), ("database", Database()));
        var pool = Obj("LFThoughtPool");
        Obj("LFRspThoughts", pool.transform);
        // The response thought is a draggable template kept as a prefab. LFCharacterThink pops
        // responses from this pool and initializes each one with its own entry.
        var response = Thought<LFResponseThought>("RspThought", 0, 0, 0);
        Engine.MakePrefab(response.gameObject);
        Add<LFThoughtPool>(pool, ("rspThoughtPrefab", response.gameObject));
        Obj("GameAnalyticsLevelEvent").AddComponent<GameAnalyticsLevelEvent>();
    }

    /// <summary>A level: the hero at 0, a barrier at -8 only the friend may pass, a wall at -4 in the
    /// thoughts' way, a sign at 2, a button at 4 opening a slider at 12, the parked friend at 8 and
    /// the exit at 16.</summary>
    public static void Level(string name)
    {
        System.Console.WriteLine("Scene " + name);
        Common();
        Managers();
        LFCharacter hero = Character("Hero", 0, true);
        LFCharacter friend = Character("Friend", 8, false);
        // The switch at x 4 is built first and passed to the slider at x 12.
        Slider("TrickSlider", 12, Switch("ButtonSwitch", 4));

        var tip = Thought<LFThought>("TipThought", -8, 3, 4);
        // The tip thought (entry 4) starts hidden and is handed to the barrier.
        tip.gameObject.SetActive(false);
        var barrier = Obj("PassForbiddance", null, -8, 0, "Ignore Raycast");
        Box(barrier, 1, 2, true);
        // Only the friend is listed as allowed, so the hero is not.
        Add<PassForbiddance>(barrier, ("tipThought", tip), ("allowedPassers", new[] { friend }), ("forceBackDir", 1));

        // The source thought starts above the hero at height 3, at the same height as the hero's
        // ThoughtHolder, and lists the hero as an owner.
        Thought<LFSourceThought>("SourceThought", 0, 3, 1).owners.Add(hero.transform);
        // The wall is a solid 1 by 6 box on Default, between the hero at 0 and the barrier at -8.
        Box(Obj("Wall", null, -4, 0), 1, 6, false);

        var sign = Obj("Sign", null, 2, 0);
        Obj("Label", sign.transform, 0, 1).AddComponent<TextMeshPro>();
        // The sign reads entry 5, the last of Lines.
        Add<LFAutoLoadDialogueText>(sign, ("conversationID", 1), ("entryID", 5));

        var exit = Obj("Exit", null, 16, 0, "Ignore Raycast");
        Box(exit, 1, 2, true);
        // Entering the exit's trigger asks the level manager to load the next level.
        exit.AddComponent<TriggerListener>().OnTriggerEnter.AddListener(_ => CeLevelManager.Instance.LoadNextLevel(false));
    }
}
