/*
 * Wires the difficulty menu buttons. Each choice plays a click, looks up a shadow speed from
 * DifficultySettings, stores the speed and difficulty name in static GameSettings fields and loads
 * Level1; Back returns to Menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DifficultyManager : MonoBehaviour
{
    [Header("Buttons")]
    public Button easyButton;
    public Button mediumButton;
    public Button hardButton;
    public Button backButton;
    
    [Header("Difficulty Settings")]
    public DifficultySettings difficultySettings;
    
    void Start()
    {
        if (easyButton != null)
        {
            // Script-added handlers on these buttons are cleared first, so these become the only
            // ones added from code.
            easyButton.onClick.RemoveAllListeners();
            easyButton.onClick.AddListener(() => StartGame("Easy"));
        }
        if (mediumButton != null)
        {
            mediumButton.onClick.RemoveAllListeners();
            mediumButton.onClick.AddListener(() => StartGame("Medium"));
        }
        if (hardButton != null)
        {
            hardButton.onClick.RemoveAllListeners();
            hardButton.onClick.AddListener(() => StartGame("Hard"));
        }
        if (backButton != null)
        {
            backButton.onClick.RemoveAllListeners();
            backButton.onClick.AddListener(GoToMenu);
        }
    }
    
    void StartGame(string difficulty)
    {
        if (AudioManager.Instance != null)
            AudioManager.Instance.PlayUIClick();
            
        // difficultySettings has no null check and must be assigned; the name passed is exactly
        // "Easy", "Medium" or "Hard".
        float speed = difficultySettings.GetSpeed(difficulty);
        // Static fields outlive the scene load below, carrying the choice into Level1.
        GameSettings.shadowSpeed = speed;
        GameSettings.currentDifficulty = difficulty;
        
        Debug.Log($"🎮 Выбрана сложность: {difficulty}, скорость тени: {speed}");
        SceneManager.LoadScene("Level1");
    }
    
    void GoToMenu()
    {
        if (AudioManager.Instance != null)
            AudioManager.Instance.PlayUIClick();
            
        SceneManager.LoadScene("Menu");
    }
}
