/*
 * Drives the example scenes through Program.Run text commands and checks the results two ways: by
 * reading everything written to the console, including the "[sound]" lines, and by looking up
 * scene objects with GameObject.Find. The constructor resets the shared static state before each
 * test: a fresh prefs file, a fixed random seed, and the default shadow speed and difficulty.
 * Dispose removes the prefs file afterwards. Several assertions use numbers (volumes, distances,
 * timings) that other tests depend on. For example, the default volume of 0.8 is what the menu
 * slider shows first.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test opens the scenes of example/ afresh and drives them with the commands a user types.</summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// Console output is redirected here for the whole test, so Log holds every message since the
    /// constructor ran, not just those from the last command.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// Seed 7 makes the Random-driven placements repeat from run to run. The shadow speed and
    /// difficulty are reset because a test may change them, as the shadow-timeout test sets the
    /// speed to 0.
    /// </summary>
    public GameTests()
    {
        // GetTempFileName creates an empty file with a unique name, so no saved volume carries
        // over from an earlier test.
        PlayerPrefs.path = Path.GetTempFileName();
        UnityEngine.Random.InitState(7);
        GameSettings.shadowSpeed = 2f;
        GameSettings.currentDifficulty = "Medium";
        Console.SetOut(output);
        Program.AddScenes();
    }

    public void Dispose() => File.Delete(PlayerPrefs.path);

    string Log => output.ToString();

    static void Run(params string[] commands)
    {
        foreach (string command in commands)
            Program.Run(command);
    }

    static void Click(string name, int times)
    {
        for (int i = 0; i < times; i++)
            Program.Run("click " + name);
    }

    static GameObject Find(string name) => GameObject.Find(name);
    /// <summary>
    /// This throws if the object is absent. Tests that expect an object to be gone use the plain
    /// Find and Assert.Null.
    /// </summary>
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    /// <summary>
    /// Joins Digit1Label to Digit4Label in that order. Dials 1, 9, 4, 5 give "1945".
    /// </summary>
    static string Dials() => string.Concat(Enumerable.Range(1, 4).Select(i => Find<TextMeshProUGUI>($"Digit{i}Label").text));

    // From the menu into Level1 on Medium, with the controls panel closed.
    static void StartLevel() => Run("load Menu", "click MediumButton", "wait 0.1", "press Q");

    [Fact]
    public void MenuMusicStartsLateAndOneManagerPlaysEverySound()
    {
        // Menu music must not start within 0.06 s but must have started by 0.16 s. It plays at
        // 0.40 with the default volume of 0.8.
        Run("load Menu", "wait 0.06");
        Assert.DoesNotContain("menuMusic", Log);
        Run("wait 0.1");
        Assert.Contains("[sound] AudioManager: menuMusic at 0.40", Log);

        Run("click DifficultyBackButton", "wait 0.1");
        // Going back reloads the menu, but only one AudioManager may exist afterwards.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioManager>());

        Run("click MediumButton", "wait 0.1", "press Q", "press F", "hold D 0.1");
        Assert.Contains("[sound] AudioManager: gameplayMusic at 0.40", Log);
        Assert.Contains("[sound] AudioManager: flashlightClick at 0.26", Log);
        Assert.Contains("[sound] AudioManager: footsteps at 0.10", Log);

        AudioManager.Instance.SwitchToTenseMusic();
        Assert.Equal("tenseMusic", AudioManager.Instance.musicSource.clip.name);
        // At the same default volume, tense music is expected at 0.48, louder than the 0.40 of the
        // other tracks.
        Assert.Equal(0.48f, AudioManager.Instance.musicSource.volume, 3);
        AudioManager.Instance.SwitchToGameplayMusic();
        Assert.Equal("gameplayMusic", AudioManager.Instance.musicSource.clip.name);
    }

    [Fact]
    public void DifficultySetsTheShadowSpeedAndBackReloadsTheMenu()
    {
        Run("load Menu", "click HardButton", "wait 0.04");
        // The log reads "Difficulty chosen: Hard, shadow speed: 3", and Level1 must already be
        // active after 0.04 s.
        Assert.Contains("Выбрана сложность: Hard, скорость тени: 3", Log);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        Assert.Contains("Тень запущена! Скорость: 3, сложность: Hard", Log);

        Run("load Menu");
        GameObject menu = Find("DifficultyManager");
        Run("click DifficultyBackButton");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        // Back reloads the Menu scene, so the DifficultyManager found afterwards is a new object.
        Assert.NotSame(menu, Find("DifficultyManager"));
    }

    [Fact]
    public void VolumeIsSavedAndReadAtTheNextStart()
    {
        Run("load Menu", "wait 0.04");
        Assert.Equal(0.8f, Find<Slider>("VolumeSlider").value);

        Run("slide VolumeSlider 0.5");
        // Slider value 0.5 gives a music volume of 0.25, just as 0.8 gives 0.40 in the music test.
        Assert.Equal(0.25f, AudioManager.Instance.musicSource.volume, 3);

        // Assigning the path to itself goes through the path setter. The next menu load is then
        // expected to show the saved 0.5 rather than the default 0.8.
        PlayerPrefs.path = PlayerPrefs.path;
        Run("load Menu", "wait 0.04");
        Assert.Equal(0.5f, Find<Slider>("VolumeSlider").value);
        Assert.Equal(0.5f, AudioManager.Instance.masterVolume);

        GameObject settings = Find("SettingsManager");
        Run("click SettingsBackButton");
        Assert.NotSame(settings, Find("SettingsManager"));
    }

    [Fact]
    public void ControlsPanelFreezesTheLevelUntilQOrItsButton()
    {
        // Loading Level1 directly shows the controls panel with time frozen. Either Q or the
        // panel's close button restores a time scale of 1.
        Run("load Level1", "wait 0.1");
        Assert.NotNull(Find("ControlsPanel"));
        Assert.Equal(0f, Time.timeScale);
        Run("press Q");
        Assert.Null(Find("ControlsPanel"));
        Assert.Equal(1f, Time.timeScale);

        Run("load Level1", "wait 0.1", "click ControlsCloseButton");
        Assert.Null(Find("ControlsPanel"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PlayerWalksNoFasterDiagonallyAndSwitchesTheLight()
    {
        StartLevel();
        Transform player = Find("Player").transform;
        Animator animator = Find<Animator>("Player");
        Run("hold D 0.5");
        // Half a second of D is expected to cover 2.3 to 2.6 units, roughly 5 units a second.
        Assert.InRange(player.position.x, 2.3f, 2.6f);
        Assert.Equal(1f, animator.GetFloat("Speed"));
        Assert.Contains("footsteps", Log);
        Run("wait 0.1");
        // Speed falls back to 0 within 0.1 s of letting go, while Horizontal keeps the last facing
        // direction.
        Assert.Equal(0f, animator.GetFloat("Speed"));
        Assert.Equal(1f, animator.GetFloat("Horizontal"));

        Vector2 before = player.position;
        // S is added straight to the held keys, so it stays down for the whole "hold A" command,
        // making the walk diagonal.
        Input.held.Add(KeyCode.S);
        Run("hold A 0.5");
        Input.held.Remove(KeyCode.S);
        Run("wait 0.1");
        // The diagonal covers the same 2.3 to 2.6 units as the straight walk, not about 3.5 (2.45
        // × √2), so the direction is normalised before speed is applied.
        Assert.InRange(Vector2.Distance(before, player.position), 2.3f, 2.6f);

        Run("press F");
        Assert.True(Find<Light2D>("Flashlight").enabled);
        Assert.Contains("flashlightClick", Log);
    }

    [Fact]
    public void CameraFollowsSmoothlyAndSettlesAfterAShake()
    {
        StartLevel();
        Transform camera = Find("Main Camera").transform, player = Find("Player").transform;
        Run("hold D 0.5");
        // After 0.5 s of walking, the camera has moved past x 0.5 but still trails the player by
        // at least 0.2, so it follows smoothly rather than snapping.
        Assert.InRange(camera.position.x, 0.5f, player.position.x - 0.2f);
        Run("wait 1");
        Assert.Equal(player.position.x, camera.position.x, 2);

        // After the shake, the camera must be off the player at 0.1 s and back within 0.01 by 2.1
        // s, keeping z at -10.
        CameraShake.Instance.Shake(0.5f, 0.5f);
        Run("wait 0.1");
        Assert.True(Vector2.Distance(camera.position, player.position) > 0.01f);
        Run("wait 2");
        Assert.True(Vector2.Distance(camera.position, player.position) < 0.01f);
        Assert.Equal(-10f, camera.position.z);
    }

    [Fact]
    public void ShadowHuntsTheLitPlayerAndEndsTheGame()
    {
        StartLevel();
        // With the light on, the shadow is still hidden at 3.9 s and visible at 4.1 s. It must
        // appear at least 8 units from the player.
        Run("press F", "wait 3.9");
        Assert.False(Find<SpriteRenderer>("Shadow").enabled);
        Run("wait 0.2");
        Assert.True(Find<SpriteRenderer>("Shadow").enabled);
        Assert.True(Vector2.Distance(Find("Shadow").transform.position, Find("Player").transform.position) >= 8f);

        Run("wait 15");
        // Picks the "Shadow step! Volume: " lines and parses the number after ": ". The last step
        // must be louder than the first, since the shadow is closing in.
        float[] steps = Log.Split('\n').Where(l => l.Contains("Шаг тени! Громкость: "))
            .Select(l => float.Parse(l.Split(": ")[1])).ToArray();
        Assert.True(steps.Last() > steps.First());
        Assert.Contains("[sound] AudioManager: tenseMusic", Log);
        // A camera offset from the player here means the screen was shaken before the game-over
        // panel froze time.
        Assert.True(Vector2.Distance(Find("Main Camera").transform.position, Find("Player").transform.position) > 0.001f);
        Assert.NotNull(Find("GameOverPanel"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("[sound] AudioManager: gameOverSound", Log);
        Assert.Contains("[sound] AudioManager: gameOverMusic", Log);
    }

    [Fact]
    public void ShadowOutstaysItsTimeWhileTheLightIsOnAndVanishesWhenItGoesOff()
    {
        // Speed 0 keeps the shadow where the test puts it, so only the timer and the light decide
        // what happens.
        GameSettings.shadowSpeed = 0f;
        Run("load Level1", "press Q", "press F", "wait 4.1");
        Find("Shadow").transform.position = Find("Player").transform.position + new Vector3(4.9f, 0, 0);
        Run("wait 0.5");
        // At 4.9 units the shadow is close, but the camera must not shake yet.
        Assert.True(Vector2.Distance(Find("Main Camera").transform.position, Find("Player").transform.position) < 0.001f);
        Run("wait 8.4");
        // "Time is up!" is logged, yet the shadow stays visible while the light is on. Switching
        // the light off disables both its renderer and its collider.
        Assert.Contains("Время вышло!", Log);
        Assert.True(Find<SpriteRenderer>("Shadow").enabled);
        Run("press F");
        Assert.False(Find<SpriteRenderer>("Shadow").enabled);
        Assert.False(Find<Collider2D>("Shadow").enabled);
    }

    [Fact]
    public void ScareWaitsForItsCooldownThenShowsTheMonsterNearThePlayer()
    {
        StartLevel();
        // A chance of 1 leaves the cooldown as the only thing that can stop a scare.
        Find<ScareManager>("ScareManager").scareChance = 1f;
        Run("press F");
        // Right after the level starts, switching the light on only logs that the scare is on
        // cooldown, and no monster appears.
        Assert.Contains("Скример на кулдауне", Log);
        Assert.Null(Find("Monster(Clone)"));

        // The light is switched off, then on again 16 s later, when the cooldown has ended. The
        // monster spawns about 3 units from the player and is gone 1 s later.
        Run("press F", "wait 16", "press F");
        GameObject monster = Find("Monster(Clone)");
        Assert.InRange(Vector2.Distance(monster.transform.position, Find("Player").transform.position), 2.9f, 3.1f);
        Assert.Contains("[sound] AudioManager: scareSound", Log);
        Assert.Contains("Тряска экрана", Log);
        Run("wait 1");
        Assert.Null(Find("Monster(Clone)"));
    }

    [Fact]
    public void RightCodeOpensTheDoor()
    {
        StartLevel();
        // Walking up, back and up again must keep the prompt "Press E to enter the code" and must
        // not log that the interaction ended.
        Run("hold W 1", "hold S 0.5", "hold W 1");
        Assert.DoesNotContain("Взаимодействие закончено", Log);
        Assert.Equal("Нажми E, чтобы ввести код", Find<TextMeshProUGUI>("PromptText").text);
        Run("press E");
        Assert.NotNull(Find("CodeLockPanel"));
        Assert.Equal(0f, Time.timeScale);
        Assert.True(GameStateManager.Instance.isInteracting);

        // Dial 2 goes down from 0 and wraps to 9. Dials 3 and 4 count up from 0 to 4 and 5, giving
        // "1945".
        Click("Digit1Up", 1);
        Click("Digit2Down", 1);
        Click("Digit3Up", 4);
        Click("Digit4Up", 5);
        Assert.Equal("1945", Dials());
        Run("click CheckButton");
        Assert.Equal("door_open", Find<SpriteRenderer>("CodeLockDoor").sprite.name);
        Assert.Contains("[sound] AudioManager: doorOpen", Log);
        Assert.Equal("✅ Дверь открыта!", Find<TextMeshProUGUI>("PromptText").text);
        Assert.Null(Find("CodeLockPanel"));
        Assert.Equal(1f, Time.timeScale);

        // With the door open, a second walk up passes y 3.5, and the prompt object is removed 2 s
        // later.
        Run("hold W 1");
        Assert.True(Find("Player").transform.position.y > 3.5f);
        Run("wait 2");
        Assert.Null(Find("PromptText"));
    }

    [Fact]
    public void WrongCodeResetsTheDialsAndKeepsTheDoorShut()
    {
        StartLevel();
        Run("hold W 1", "press E", "click Digit1Up", "click Digit4Down");
        // Digit4Down wraps 0 to 9, giving "1009". Two ups then wrap it through 0 to 1, so "1001"
        // is checked and rejected.
        Assert.Equal("1009", Dials());
        Run("click Digit4Up", "click Digit4Up", "click CheckButton");
        Assert.Equal("❌ Неверный код!", Find<TextMeshProUGUI>("MessageText").text);
        // A wrong code shows "Wrong code!" and sets all four dials back to 0.
        Assert.Equal("0000", Dials());

        Run("click CodeCloseButton");
        Assert.Null(Find("CodeLockPanel"));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(GameStateManager.Instance.isInteracting);
        Run("hold W 0.5");
        // The door still stops the player at y 2, and walking away removes the prompt.
        Assert.True(Find("Player").transform.position.y <= 2.001f);
        Run("hold S 0.5");
        Assert.Null(Find("PromptText"));
    }

    [Fact]
    public void EscapePausesAndResumesButNotOverTheControlsPanel()
    {
        // Escape does nothing while the controls panel is open. After Q, Escape toggles pause, and
        // Resume also closes it.
        Run("load Menu", "click MediumButton", "wait 0.1", "press Escape");
        Assert.Null(Find("PausePanel"));
        Run("press Q", "press Escape");
        Assert.NotNull(Find("PausePanel"));
        Assert.Equal(0f, Time.timeScale);
        Run("press Escape");
        Assert.Null(Find("PausePanel"));
        Assert.Equal(1f, Time.timeScale);
        Run("press Escape", "click ResumeButton");
        Assert.Null(Find("PausePanel"));
        Assert.Equal(1f, Time.timeScale);

        // The pause slider both sets the master volume and saves it under "Volume".
        Run("press Escape", "slide PauseVolumeSlider 0.3");
        Assert.Equal(0.3f, AudioManager.Instance.masterVolume);
        PlayerPrefs.path = PlayerPrefs.path;
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("Volume", 0f));
        Run("click MenuButton");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        // Leaving through the menu button must restore a time scale of 1.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void IntroTypesWhileTimeIsFrozenAndAClickShowsTheRestOnce()
    {
        Run("load Menu", "click MediumButton", "wait 0.5");
        // The intro types while time is frozen. After 0.5 s it shows 3 to 20 characters and has
        // played the typewriter sound.
        Assert.Equal(0f, Time.timeScale);
        var text = Find<TextMeshProUGUI>("IntroText");
        Assert.InRange(text.text.Length, 3, 20);
        Assert.Contains("[sound] AudioManager: typewriterSound", Log);

        var typewriter = Find<TypewriterEffect>("IntroText");
        int completed = 0;
        typewriter.onTypingComplete.AddListener(() => completed++);
        typewriter.destroyAfterTyping = true;
        // The first click shows the whole text at once, ending "someone is coming...".
        Run("mouse");
        string shown = text.text;
        Assert.EndsWith("кто-то идёт...", shown);
        // A second click must neither fire onTypingComplete again nor change the text.
        Run("mouse", "wait 1");
        Assert.Equal(1, completed);
        Assert.Equal(shown, text.text);

        // With destroyAfterTyping set, the intro object is gone 0.6 s after Q unfreezes time.
        Run("press Q", "wait 0.6");
        Assert.Null(Find("IntroText"));
    }

    [Fact]
    public void TypingPausesLongerAfterPunctuation()
    {
        Run("load Level1");
        var text = Find<TextMeshProUGUI>("IntroText");
        // Checks are at 0.06, 0.12, 0.22 and 0.28 s. "ab" is shown first, then "ab.", and "c" is
        // held back past 0.22 s before it appears.
        Find<TypewriterEffect>("IntroText").StartTyping("ab.c");
        Run("wait 0.06");
        Assert.Equal("ab", text.text);
        Run("wait 0.06");
        Assert.Equal("ab.", text.text);
        Run("wait 0.1");
        Assert.Equal("ab.", text.text);
        Run("wait 0.06");
        Assert.Equal("ab.c", text.text);
    }

    [Fact]
    public void DropdownSampleWritesBothIndicesOrAnError()
    {
        // With nothing chosen, the button writes the error text.
        Run("load DropdownSample", "click Button");
        Assert.Equal("Error: Please make a selection", Find<TextMeshProUGUI>("Text").text);
        // Option 2 of the dropdown with a placeholder and option 1 of the one without are expected
        // to read "1 - 2".
        Run("select DropdownWithPlaceholder 2", "select DropdownWithoutPlaceholder 1", "click Button");
        Assert.Equal("Selected values:\n1 - 2", Find<TextMeshProUGUI>("Text").text);
    }
}
