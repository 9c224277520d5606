/*
 * Shows a pause panel and freezes game time when Escape is pressed, then hides it and restores
 * time on a second press or the resume button. Start hides the panel, wires both buttons and loads
 * the saved volume into the slider. From then on, every slider change is written to PlayerPrefs
 * under "Volume" and passed to AudioManager. Time.timeScale is what actually pauses the game;
 * isPaused only records which way the next Escape press goes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseManager : MonoBehaviour
{
    [Header("UI")]
    public GameObject pausePanel;
    public Slider volumeSlider;
    public Button resumeButton;
    public Button menuButton;

    private bool isPaused = false;

    void Start()
    {
        if (pausePanel != null)
        {
            pausePanel.SetActive(false); // Скрываем при старте
        }

        // Подключаем кнопки
        if (resumeButton != null)
        {
            resumeButton.onClick.AddListener(ResumeGame);
        }
        if (menuButton != null)
        {
            menuButton.onClick.AddListener(GoToMenu);
        }

        // Подключаем слайдер громкости
        if (volumeSlider != null)
        {
            // 0.8 is used when no volume has been saved yet. The slider value is set before the
            // listener is attached, so SetVolume runs once here instead of also firing from the
            // slider event.
            float savedVolume = PlayerPrefs.GetFloat("Volume", 0.8f);
            volumeSlider.value = savedVolume;
            SetVolume(savedVolume);
            volumeSlider.onValueChanged.AddListener(SetVolume);
        }
    }

    void Update()
    {
        // НЕ РЕАГИРУЕМ НА ESC, ЕСЛИ ОТКРЫТА ПАНЕЛЬ УПРАВЛЕНИЯ
        GameObject controlsPanel = GameObject.Find("ControlsPanel");
        // Escape is ignored while an active object named ControlsPanel exists, so a key press
        // cannot toggle pause while that panel is showing.
        if (controlsPanel != null && controlsPanel.activeSelf)
        {
            return;
        }

        // Реагируем на ESC
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isPaused)
                ResumeGame();
            else
                PauseGame();
        }
    }

    void PauseGame()
    {
        if (pausePanel != null)
            pausePanel.SetActive(true);
            
        isPaused = true;
        // A timeScale of 0 stops deltaTime-driven timers, movement and FixedUpdate, but Update
        // keeps running, so Escape can still resume.
        Time.timeScale = 0f;
        Debug.Log("⏸️ Игра на паузе");
    }

    void ResumeGame()
    {
        if (pausePanel != null)
            pausePanel.SetActive(false);
            
        // Играем звук клика
        if (AudioManager.Instance != null)
            AudioManager.Instance.PlayUIClick();
        
        isPaused = false;
        Time.timeScale = 1f;
        Debug.Log("▶️ Игра продолжена");
    }

    void GoToMenu()
    {
        if (AudioManager.Instance != null)
            AudioManager.Instance.PlayUIClick();

        Debug.Log("🏠 Возврат в меню...");
        Time.timeScale = 1f; // Возвращаем время, чтобы меню работало
        isPaused = false;
        SceneManager.LoadScene("Menu");
    }

    /// <summary>
    /// One handler serves both the slider and the Start call. Saving on every change means this
    /// value is what SettingsManager and the next Start read back from "Volume".
    /// </summary>
    void SetVolume(float volume)
    {
        Debug.Log($"🔊 Громкость: {volume}");

        PlayerPrefs.SetFloat("Volume", volume);
        PlayerPrefs.Save();

        if (AudioManager.Instance != null)
            AudioManager.Instance.SetAllVolumes(volume);
    }
}
