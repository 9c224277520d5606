/*
 * Settings screen that loads the saved volume (0.8 when none exists), shows it on the slider,
 * applies it through SetVolume and returns to the Menu scene from the back button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SettingsManager : MonoBehaviour
{
    [Header("UI")]
    public Slider volumeSlider;
    public Button backButton;

    void Start()
    {
        float savedVolume = PlayerPrefs.GetFloat("Volume", 0.8f);

        if (volumeSlider != null)
        {
            volumeSlider.value = savedVolume;
            // The value is assigned before the handler is attached, and earlier runtime listeners
            // are cleared, so SetVolume is attached exactly once and applied by the explicit call
            // below.
            volumeSlider.onValueChanged.RemoveAllListeners();
            volumeSlider.onValueChanged.AddListener(SetVolume);
        }

        if (backButton != null)
            backButton.onClick.AddListener(GoToMenu);

        SetVolume(savedVolume);
    }

    public void SetVolume(float volume)
    {
        Debug.Log($"🔊 Громкость: {volume}");

        PlayerPrefs.SetFloat("Volume", volume);
        PlayerPrefs.Save();

        if (AudioManager.Instance != null)
            AudioManager.Instance.SetAllVolumes(volume);
    }

    void GoToMenu()
    {
        if (AudioManager.Instance != null)
            AudioManager.Instance.PlayUIClick();

        Debug.Log("🏠 Возврат в меню...");
        SceneManager.LoadScene("Menu");
    }
}
