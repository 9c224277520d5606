using UnityEngine;

/// <summary>
/// Shows the game over panel and freezes the game when the shadow catches the player.
/// </summary>
public class GameOverManager : MonoBehaviour
{
    public GameObject gameOverPanel;

    void Start()
    {
        if (gameOverPanel != null)
            gameOverPanel.SetActive(false);
    }

    public void ShowGameOver()
    {
        if (gameOverPanel != null)
            gameOverPanel.SetActive(true);

        Time.timeScale = 0f;

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlaySound(AudioManager.Instance.gameOverSound);
            AudioManager.Instance.PlayMusic(AudioManager.Instance.gameOverMusic, AudioManager.Instance.musicVolume);
        }

        Debug.Log("💀 GAME OVER");
    }
}
