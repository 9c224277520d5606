/*
 * Keeps one persistent audio object across scene loads and routes game sound through four
 * AudioSources: music, one-shot effects, player footsteps and monster footsteps. Start creates any
 * unassigned source, applies the saved master volume and picks music for the opening scene. After
 * that, Update polls the active scene name every frame and changes the track when the name
 * differs. Callers go through the static Instance and the named Play methods, each of which pairs
 * a clip field with its own volume field, and masterVolume scales every level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; the scripts here null-check it before calling, since it
    /// stays null until that Awake runs.
    /// </summary>
    public static AudioManager Instance;

    [Header("Audio Sources")]
    public AudioSource sfxSource;
    public AudioSource musicSource;
    public AudioSource playerSource;
    public AudioSource monsterSource;

    [Header("Sound Effects")]
    public AudioClip flashlightClick;
    public AudioClip keyPickup;
    public AudioClip notePickup;
    public AudioClip doorOpen;
    public AudioClip doorClose;
    public AudioClip footsteps;
    public AudioClip scareSound;
    public AudioClip gameOverSound;
    public AudioClip menuClick;
    public AudioClip uiClick;
    public AudioClip uiClose;
    public AudioClip codeDigitChange;
    public AudioClip shadowFootsteps;
    public AudioClip typewriterSound;

    [Header("Music")]
    public AudioClip menuMusic;
    public AudioClip gameplayMusic;
    public AudioClip gameOverMusic;
    public AudioClip tenseMusic;

    // ========== ГРОМКОСТИ (можно менять в инспекторе) ==========
    [Header("Volume Settings")]
    [Range(0f, 1f)] public float masterVolume = 0.8f;
    [Range(0f, 1f)] public float musicVolume = 0.5f;
    [Range(0f, 1f)] public float sfxVolume = 0.8f;
    
    /// <summary>
    /// Per-clip levels passed as the volume argument to PlaySound or PlayOneShot and then scaled by
    /// masterVolume; keyVolume 0.6 at master 0.8 gives a one-shot scale of 0.48.
    /// </summary>
    [Range(0f, 1f)] public float flashlightVolume = 0.5f;
    [Range(0f, 1f)] public float keyVolume = 0.6f;
    [Range(0f, 1f)] public float noteVolume = 0.5f;
    [Range(0f, 1f)] public float doorVolume = 0.7f;
    [Range(0f, 1f)] public float scareVolume = 0.8f;
    [Range(0f, 1f)] public float footstepVolume = 0.4f;
    [Range(0f, 1f)] public float uiVolume = 0.5f;
    [Range(0f, 1f)] public float shadowFootstepVolume = 0.6f;
    [Range(0f, 1f)] public float typewriterVolume = 0.3f;

    /// <summary>
    /// Clip last handed to musicSource; PlayMusic and the Switch methods compare against it so the
    /// same track is not restarted, and StopMusic clears it.
    /// </summary>
    private AudioClip currentMusicClip;
    private string currentScene = "";

    void Awake()
    {
        // Only the first AudioManager survives; a copy arriving with a newly loaded scene destroys
        // its own GameObject, so the persistent one keeps its sources and current track.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Debug.Log("✅ AudioManager создан!");
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Создаём AudioSource если их нет
        if (sfxSource == null)
        {
            sfxSource = gameObject.AddComponent<AudioSource>();
        }
        if (musicSource == null)
        {
            musicSource = gameObject.AddComponent<AudioSource>();
            // Looping is only set on a source created here; an inspector-assigned musicSource
            // keeps its own loop setting.
            musicSource.loop = true;
            musicSource.volume = musicVolume;
        }
        if (playerSource == null)
        {
            playerSource = gameObject.AddComponent<AudioSource>();
        }
        if (monsterSource == null)
        {
            monsterSource = gameObject.AddComponent<AudioSource>();
        }

        // Устанавливаем громкость для всех
        float savedVolume = PlayerPrefs.GetFloat("Volume", 0.8f);
        masterVolume = savedVolume;
        SetAllVolumes(savedVolume);
        
        // Определяем текущую сцену
        string sceneName = SceneManager.GetActiveScene().name;
        currentScene = sceneName;
        
        // Запускаем музыку меню с задержкой 0.1 сек
        if (sceneName == "Menu")
        {
            // Invoke finds the method by name, so renaming PlayMenuMusic breaks this delayed start
            // without a compile error.
            Invoke("PlayMenuMusic", 0.1f);
        }
        else
        {
            OnSceneChanged(sceneName);
        }
    }

    void Update()
    {
        // ПРОСТАЯ ПРОВЕРКА СЦЕНЫ ЧЕРЕЗ SceneManager (без подписки)
        string newScene = SceneManager.GetActiveScene().name;
        // Comparing names means reloading the same scene is not seen as a change, so the current
        // track keeps playing.
        if (newScene != currentScene)
        {
            currentScene = newScene;
            OnSceneChanged(newScene);
        }
    }
    
    void PlayMenuMusic()
    {
        if (menuMusic != null && musicSource != null)
        {
            currentMusicClip = menuMusic;
            musicSource.clip = menuMusic;
            musicSource.volume = musicVolume * masterVolume;
            musicSource.Play();
            Debug.Log("🎵 Музыка меню запущена!");
        }
        else
        {
            Debug.LogWarning("⚠️ Menu Music не назначена!");
        }
    }

    void OnSceneChanged(string sceneName)
    {
        // Scenes not listed here leave the music untouched; the three levels share one track, and
        // the same-clip check in PlayMusic keeps it running from one level to the next.
        switch (sceneName)
        {
            case "Menu":
                PlayMusic(menuMusic, musicVolume);
                break;
            case "Level1":
            case "Level2":
            case "Level3":
                PlayMusic(gameplayMusic, musicVolume);
                break;
        }
    }

    // ==================== ВОСПРОИЗВЕДЕНИЕ МУЗЫКИ ====================
    public void PlayMusic(AudioClip clip, float volume = 0.5f)
    {
        // The volume argument is multiplied by masterVolume, so musicVolume 0.5 at master 0.8 sets
        // the source to 0.4.
        if (clip == null || musicSource == null) return;
        
        // Если такая же музыка уже играет — не перезапускаем
        if (currentMusicClip == clip && musicSource.isPlaying) return;
        
        currentMusicClip = clip;
        musicSource.clip = clip;
        musicSource.volume = volume * masterVolume;
        musicSource.Play();
        Debug.Log("🎵 Музыка запущена: " + clip.name);
    }

    public void SwitchToTenseMusic()
    {
        if (tenseMusic != null && musicSource != null && currentMusicClip != tenseMusic)
        {
            // Uses 1.2 times the music level, so musicVolume 0.5 and master 0.8 give 0.6 × 0.8 =
            // 0.48.
            PlayMusic(tenseMusic, musicVolume * 1.2f);
            Debug.Log("🎵 Включена напряжённая музыка!");
        }
    }

    public void SwitchToGameplayMusic()
    {
        if (gameplayMusic != null && musicSource != null && currentMusicClip != gameplayMusic)
        {
            PlayMusic(gameplayMusic, musicVolume);
            Debug.Log("🎵 Возврат к обычной музыке");
        }
    }

    public void StopMusic()
    {
        if (musicSource != null && musicSource.isPlaying)
        {
            musicSource.Stop();
            currentMusicClip = null;
            Debug.Log("🎵 Музыка остановлена");
        }
    }

    // ==================== ЗВУКОВЫЕ ЭФФЕКТЫ ====================
    public void PlaySound(AudioClip clip, float volume = 1f)
    {
        if (clip != null && sfxSource != null)
        {
            sfxSource.PlayOneShot(clip, volume * masterVolume);
        }
    }

    // Звуки фонарика
    public void PlayFlashlightSound()
    {
        PlaySound(flashlightClick, flashlightVolume);
    }

    // Звуки ключа
    public void PlayKeySound()
    {
        PlaySound(keyPickup, keyVolume);
    }

    // Звуки записок
    public void PlayNoteSound()
    {
        PlaySound(notePickup, noteVolume);
    }

    // Звуки двери
    public void PlayDoorSound()
    {
        PlaySound(doorOpen, doorVolume);
    }

    // Скримеры
    public void PlayScareSound()
    {
        PlaySound(scareSound, scareVolume);
    }

    // Кнопки UI
    public void PlayUIClick()
    {
        PlaySound(uiClick, uiVolume);
    }

    public void PlayUIClose()
    {
        PlaySound(uiClose, uiVolume);
    }

    // Звук клика при смене цифры в кодовом замке
    public void PlayCodeDigitChange()
    {
        PlaySound(codeDigitChange, uiVolume);
    }

    // Звук печатной машинки
    public void PlayTypewriterSound()
    {
        PlaySound(typewriterSound, typewriterVolume);
    }

    // Шаги игрока
    public void PlayFootstepSound()
    {
        // A new footstep clip starts only while playerSource reports that it is not playing;
        // StopFootstep cuts the clip off.
        if (footsteps != null && playerSource != null && !playerSource.isPlaying)
        {
            playerSource.PlayOneShot(footsteps, footstepVolume * masterVolume);
        }
    }

    public void StopFootstep()
    {
        if (playerSource != null && playerSource.isPlaying)
        {
            playerSource.Stop();
        }
    }

    // Шаги тени
    public void PlayShadowFootstep(float volume = 1f)
    {
        // The caller's volume is a third factor: 0.5 × shadowFootstepVolume 0.6 × master 0.8 =
        // 0.24. Like player footsteps, it is gated on whether monsterSource is playing.
        if (shadowFootsteps != null && monsterSource != null && !monsterSource.isPlaying)
        {
            monsterSource.PlayOneShot(shadowFootsteps, volume * shadowFootstepVolume * masterVolume);
        }
    }

    public void StopShadowFootstep()
    {
        if (monsterSource != null && monsterSource.isPlaying)
        {
            monsterSource.Stop();
        }
    }

    // ==================== УПРАВЛЕНИЕ ГРОМКОСТЬЮ ====================
    public void SetAllVolumes(float volume)
    {
        // Clamp01 keeps master in range, so 1.3 becomes 1 and -0.2 becomes 0; each source then
        // gets its own level times master, and null sources are skipped.
        masterVolume = Mathf.Clamp01(volume);
        if (musicSource != null) musicSource.volume = musicVolume * masterVolume;
        if (sfxSource != null) sfxSource.volume = sfxVolume * masterVolume;
        if (playerSource != null) playerSource.volume = footstepVolume * masterVolume;
        if (monsterSource != null) monsterSource.volume = shadowFootstepVolume * masterVolume;
    }

    public void SetMusicVolume(float volume)
    {
        musicVolume = Mathf.Clamp01(volume);
        if (musicSource != null) musicSource.volume = musicVolume * masterVolume;
    }

    public void SetSFXVolume(float volume)
    {
        sfxVolume = Mathf.Clamp01(volume);
        if (sfxSource != null) sfxSource.volume = sfxVolume * masterVolume;
    }
}
