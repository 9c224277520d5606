// The host's part, which the Unity editor and player do for the game: builds the scenes from the game's
// scripts with their fields set as in the inspector, then runs frames on commands read from standard input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// A scene exists only once it is loaded: the builders are registered, Menu is loaded and
    /// started, and then each line of standard input runs as one command until ReadLine gives null
    /// at the end of input.
    /// </summary>
    public static void Main()
    {
        AddScenes();
        Run("load Menu");
        for (string line; (line = Console.ReadLine()) != null;)
            Run(line);
    }

    public static void AddScenes()
    {
        SceneManager.AddScene("Menu", BuildMenu);
        SceneManager.AddScene("Level1", BuildLevel1);
        SceneManager.AddScene("DropdownSample", BuildDropdownSample);
    }

    /// <summary>Runs one command: wait, press, hold, mouse, click, slide, select, load or look.</summary>
    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines, and lines whose first word starts with #, are skipped as comments.
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        // Both names rejoin the words with one space, so object names such as Main Camera survive
        // the split; for "slide VolumeSlider 0.5", name is "VolumeSlider 0.5", nameBeforeValue is
        // "VolumeSlider", and the value stays in the last word.
        string name = string.Join(" ", words.Skip(1)), nameBeforeValue = string.Join(" ", words.Skip(1).SkipLast(1));
        switch (words[0])
        {
            case "wait": Frames(Number(words[1])); break;
            case "press": Key(words[1], 0); break;
            case "hold": Key(words[1], Number(words[2])); break;
            case "mouse": Input.mouseDown = true; Engine.RunFrame(); break;
            // Each UI action runs inside a frame, after that frame's Start calls and before
            // FixedUpdate and Update, so scripts see its effect in the same frame.
            case "click": Use<Button>(name, button => button.onClick.Invoke()); break;
            case "slide": Use<Slider>(nameBeforeValue, slider => slider.value = Number(words[^1])); break;
            // The cast truncates, so "select DropdownWithPlaceholder 1.9" sets 1.
            case "select": Use<TMP_Dropdown>(nameBeforeValue, dropdown => dropdown.value = (int)Number(words[^1])); break;
            // Open kills every object, persistent ones too, and resets timeScale, coroutines and
            // timers; the frame after it runs the new scene's Start methods.
            case "load": Engine.Open(name); Engine.RunFrame(); break;
            case "look": Look(); break;
            default: Console.WriteLine("Unknown command: " + words[0]); break;
        }
    }

    /// <summary>
    /// The invariant culture keeps the decimal point a dot on any machine locale; text that is not
    /// a number throws FormatException.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// Frames are always 0.02 s of unscaled time, so the count is seconds / 0.02, rounded: "wait 1"
    /// runs 50 frames and 0.5 s runs 25. With timeScale 0 the frames still run, but game time
    /// stands still.
    /// </summary>
    static void Frames(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / 0.02f); i++)
            Engine.RunFrame();
    }

    // The key goes down and is held for the given seconds, one frame at least.
    static void Key(string name, float seconds)
    {
        // Key names are matched against the stub's KeyCode list without regard to case, so
        // "escape" works; an unknown name runs no frame.
        if (!Enum.TryParse(name, true, out KeyCode key))
        {
            Console.WriteLine("Unknown key: " + name);
            return;
        }
        // down keeps the key only for the first frame, because RunFrame clears it at the end of
        // each frame; held keeps it for the whole hold, which lasts at least 0.02 s, so "press"
        // still gets one frame in which GetKeyDown sees the key.
        Input.down.Add(key);
        Input.held.Add(key);
        Frames(Math.Max(seconds, 0.02f));
        Input.held.Remove(key);
    }

    /// <summary>
    /// Acts on the first component of type T on the first active object with exactly that name;
    /// when there is none, it prints why and runs no frame.
    /// </summary>
    static void Use<T>(string name, Action<T> use) where T : Component
    {
        // Find skips inactive objects and children of inactive parents, so buttons on a hidden
        // panel can't be used.
        T part = GameObject.Find(name)?.GetComponent<T>();
        if (part == null)
        {
            Console.WriteLine($"No active {typeof(T).Name} named {name}");
            return;
        }
        Engine.RunFrame(() => use(part));
    }

    static void Look()
    {
        Console.WriteLine($"Scene {SceneManager.GetActiveScene().name}, timeScale {Time.timeScale}");
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            Console.WriteLine($"  {t.name} {(Vector2)t.position}" + string.Concat(t.gameObject.GetComponents<Component>().Select(Shows)));
    }

    /// <summary>
    /// Gives one fragment per known kind of component, each starting with a space; any other
    /// component, Transform and scripts included, adds nothing. A dropdown value below zero shows
    /// as its placeholder, as with the -1 that BuildDropdownSample sets.
    /// </summary>
    static string Shows(Component part) => part switch
    {
        TextMeshProUGUI text => $" text \"{text.text.Replace("\n", "\\n")}\"",
        SpriteRenderer renderer => renderer.enabled && renderer.sprite != null ? " sprite " + renderer.sprite.name : " hidden",
        Light2D light => light.enabled ? " light on" : " light off",
        Slider slider => " slider " + slider.value,
        TMP_Dropdown dropdown => dropdown.value < 0 ? " dropdown placeholder" : " dropdown " + dropdown.value,
        AudioSource source => $" audio {source.clip?.name} {source.volume:0.00} {(source.isPlaying ? "playing" : "stopped")}",
        _ => ""
    };

    /// <summary>
    /// The parent is set after creation, and Transform.parent keeps the local offset, so an object
    /// made at the origin sits exactly on its parent: the Flashlight stays at the Player's position
    /// as the Player moves.
    /// </summary>
    static GameObject Make(string name, GameObject parent, params Type[] parts)
    {
        var made = new GameObject(name, parts);
        if (parent != null) made.transform.parent = parent.transform;
        return made;
    }

    static T Part<T>(string name, GameObject parent = null) where T : Component => Make(name, parent, typeof(T)).GetComponent<T>();

    // Sets a field as the inspector does, private ones too.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Each public AudioClip field of AudioManager gets a clip named after the field, 120 s long
    /// when the name ends in Music and 0.5 s otherwise, so gameOverMusic gets 120 s. These lengths
    /// decide AudioSource.isPlaying.
    /// </summary>
    static void BuildMenu()
    {
        var audio = Part<AudioManager>("AudioManager");
        foreach (FieldInfo clip in typeof(AudioManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            clip.SetValue(audio, new AudioClip(clip.Name, clip.Name.EndsWith("Music") ? 120f : 0.5f));

        var difficulty = Part<DifficultyManager>("DifficultyManager");
        difficulty.easyButton = Part<Button>("EasyButton", difficulty.gameObject);
        difficulty.mediumButton = Part<Button>("MediumButton", difficulty.gameObject);
        difficulty.hardButton = Part<Button>("HardButton", difficulty.gameObject);
        difficulty.backButton = Part<Button>("DifficultyBackButton", difficulty.gameObject);
        difficulty.difficultySettings = new DifficultySettings();

        var settings = Part<SettingsManager>("SettingsManager");
        settings.volumeSlider = Part<Slider>("VolumeSlider", settings.gameObject);
        settings.backButton = Part<Button>("SettingsBackButton", settings.gameObject);
    }

    static void BuildLevel1()
    {
        var player = Make("Player", null, typeof(Rigidbody2D), typeof(Collider2D), typeof(SpriteRenderer), typeof(Animator), typeof(PlayerMovement));
        player.tag = "Player";
        player.GetComponent<SpriteRenderer>().sprite = new Sprite("player");
        var flashlight = Part<Light2D>("Flashlight", player);
        flashlight.gameObject.tag = "Flashlight";
        player.GetComponent<PlayerMovement>().flashlight = flashlight;

        var camera = Make("Main Camera", null, typeof(CameraFollow), typeof(CameraShake));
        camera.transform.position = new Vector3(0, 0, -10);
        camera.GetComponent<CameraFollow>().target = player.transform;

        // The door is a static 2 by 1 box at (0, 3). A 1 by 1 body moving up along x = 0 is pushed
        // back by MovePosition to y = 2, because the two half heights, 0.5 + 0.5, keep the centres
        // 1 apart.
        var door = Make("CodeLockDoor", null, typeof(Rigidbody2D), typeof(Collider2D), typeof(SpriteRenderer), typeof(CodeLockDoor));
        door.transform.position = new Vector3(0, 3, 0);
        door.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
        door.GetComponent<Collider2D>().size = new Vector2(2, 1);
        var codeLock = door.GetComponent<CodeLockDoor>();
        codeLock.doorClosedSprite = new Sprite("door_closed");
        codeLock.doorOpenSprite = new Sprite("door_open");
        GameObject panel = codeLock.codeLockPanel = Make("CodeLockPanel", null);
        // Fills digit1Up through digit4Label by reflection, since those fields are private; a name
        // that matches no field makes GetField return null, and Set then throws.
        for (int i = 1; i <= 4; i++)
        {
            Set(codeLock, $"digit{i}Up", Part<Button>($"Digit{i}Up", panel));
            Set(codeLock, $"digit{i}Down", Part<Button>($"Digit{i}Down", panel));
            Set(codeLock, $"digit{i}Label", Part<TextMeshProUGUI>($"Digit{i}Label", panel));
        }
        codeLock.messageText = Part<TextMeshProUGUI>("MessageText", panel);
        codeLock.closeButton = Part<Button>("CodeCloseButton", panel);
        Part<Button>("CheckButton", panel).onClick.AddListener(codeLock.CheckCode);

        var gameOver = Part<GameOverManager>("GameOverManager");
        gameOver.gameOverPanel = Make("GameOverPanel", gameOver.gameObject);

        var shadow = Make("Shadow", null, typeof(Rigidbody2D), typeof(Collider2D), typeof(SpriteRenderer), typeof(Animator), typeof(ShadowAI));
        shadow.transform.position = new Vector3(10, 10, 0);
        shadow.GetComponent<SpriteRenderer>().sprite = new Sprite("shadow");
        var hunter = shadow.GetComponent<ShadowAI>();
        hunter.player = player.transform;
        hunter.playerLight = flashlight;
        hunter.gameOverManager = gameOver;

        var scares = Part<ScareManager>("ScareManager");
        scares.scareSound = new AudioClip("scareSound", 0.5f);
        scares.monsterPrefab = Make("Monster", null, typeof(SpriteRenderer));
        scares.monsterPrefab.GetComponent<SpriteRenderer>().sprite = new Sprite("monster");
        // While deactivated, the prefab is skipped by Find, by FindObjectsOfType and by the frame
        // loop; Instantiate copies activeSelf, so its copies start inactive too.
        scares.monsterPrefab.SetActive(false);

        var controls = Part<ControlsManager>("ControlsManager");
        controls.controlsPanel = Make("ControlsPanel", controls.gameObject);
        controls.closeButton = Make("ControlsCloseButton", controls.controlsPanel, typeof(Button));

        var pause = Part<PauseManager>("PauseManager");
        pause.pausePanel = Make("PausePanel", pause.gameObject);
        pause.volumeSlider = Part<Slider>("PauseVolumeSlider", pause.pausePanel);
        pause.resumeButton = Part<Button>("ResumeButton", pause.pausePanel);
        pause.menuButton = Part<Button>("MenuButton", pause.pausePanel);

        var notes = Part<NoteManager>("NoteManager");
        notes.promptText = Part<TextMeshProUGUI>("PromptText", notes.gameObject);
        Part<GameStateManager>("GameStateManager");

        var intro = Make("IntroText", null, typeof(TextMeshProUGUI), typeof(TypewriterEffect));
        intro.GetComponent<TextMeshProUGUI>().text = "Я очнулся в темноте.\nФонарик — всё, что у меня есть.\nНо на свет кто-то идёт...";
        var typewriter = intro.GetComponent<TypewriterEffect>();
        typewriter.startOnAwake = true;
        typewriter.onTypingComplete = new UnityEvent();
    }

    static void BuildDropdownSample()
    {
        var sample = Part<DropdownSample>("DropdownSample");
        Set(sample, "text", Part<TextMeshProUGUI>("Text"));
        Set(sample, "dropdownWithoutPlaceholder", Part<TMP_Dropdown>("DropdownWithoutPlaceholder"));
        var withPlaceholder = Part<TMP_Dropdown>("DropdownWithPlaceholder");
        // Set to -1 before the scene wakes; Look prints this as the placeholder.
        withPlaceholder.value = -1;
        Set(sample, "dropdownWithPlaceholder", withPlaceholder);
        // The sample has no field for this Button, so only this listener connects it to
        // OnButtonClick.
        Part<Button>("Button").onClick.AddListener(sample.OnButtonClick);
    }
}
