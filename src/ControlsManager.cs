/*
 * Shows the controls panel as soon as the level starts and pauses with Time.timeScale 0 until the
 * player presses Q or the close button. Closing hides the panel, resumes time and plays the UI
 * close sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlsManager : MonoBehaviour
{
    public GameObject controlsPanel;
    public GameObject closeButton;
    
    private bool isOpen = false;
    
    void Start()
    {
        // Панель ВСЕГДА открыта при запуске уровня
        if (controlsPanel != null)
        {
            controlsPanel.SetActive(true);
            isOpen = true;
            Time.timeScale = 0f;
            Debug.Log("📖 Панель управления открыта");
        }
        
        // Настраиваем кнопку закрытия (если есть)
        if (closeButton != null)
        {
            // closeButton is a GameObject, so its Button component is fetched; without one, only Q
            // closes the panel.
            Button btn = closeButton.GetComponent<Button>();
            if (btn != null)
            {
                btn.onClick.AddListener(ClosePanel);
            }
        }
    }
    
    void Update()
    {
        // Закрытие по клавише Q
        if (isOpen && Input.GetKeyDown(KeyCode.Q))
        {
            // GetKeyDown still reads while timeScale is 0, which is what lets Q unpause.
            ClosePanel();
        }
    }
    
    void ClosePanel()
    {
        if (controlsPanel != null)
        {
            controlsPanel.SetActive(false);
            isOpen = false;
            Time.timeScale = 1f;
            
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayUIClose();
            
            Debug.Log("📖 Панель управления закрыта (Q)");
        }
    }
    
    public bool IsOpen()
    {
        return isOpen;
    }
}
