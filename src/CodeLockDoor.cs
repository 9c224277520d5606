/*
 * Blocks the player with a solid door until a four-digit combination is entered. Touching the door
 * shows a prompt, and pressing E while touching it opens the panel, sets Time.timeScale to 0 and
 * starts a GameStateManager interaction; ClosePanel undoes both. Digit buttons wrap each digit
 * through 0–9, and CheckCode compares the joined digits to correctCode. On a match it opens the
 * door and closes the panel; otherwise it shows an error and resets the digits. Opening swaps the
 * sprite and disables the collider and the physics body.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CodeLockDoor : MonoBehaviour
{
    [Header("UI")]
    public GameObject codeLockPanel;
    public Button closeButton;
    public TextMeshProUGUI messageText;
    
    [Header("Digits")]
    public Button digit1Up, digit1Down;
    public TextMeshProUGUI digit1Label;
    
    public Button digit2Up, digit2Down;
    public TextMeshProUGUI digit2Label;
    
    public Button digit3Up, digit3Down;
    public TextMeshProUGUI digit3Label;
    
    public Button digit4Up, digit4Down;
    public TextMeshProUGUI digit4Label;
    
    [Header("Door Settings")]
    public string correctCode = "1945";
    
    [Header("Visual")]
    public Sprite doorOpenSprite;   // Спрайт открытой двери
    public Sprite doorClosedSprite; // Спрайт закрытой двери
    
    /// <summary>
    /// Once set it is never cleared here; it stops the prompt, the E key and a second opening.
    /// </summary>
    private bool isOpen = false;
    private bool isPlayerNear = false;
    /// <summary>
    /// Current combination, each entry 0–9, starting at 0000.
    /// </summary>
    private int[] digits = new int[4];
    
    private Collider2D doorCollider;
    private Rigidbody2D doorRigidbody;
    private SpriteRenderer spriteRenderer;
    
    void Start()
    {
        doorCollider = GetComponent<Collider2D>();
        doorRigidbody = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        
        // Спрайт закрытой двери по умолчанию
        if (spriteRenderer != null && doorClosedSprite != null)
        {
            spriteRenderer.sprite = doorClosedSprite;
        }
        
        if (doorCollider != null)
        {
            // A solid, static collider makes the player collide with the door instead of passing
            // through it, and that contact raises the OnCollision callbacks used for proximity.
            doorCollider.isTrigger = false;
            doorCollider.enabled = true;
        }
        
        if (doorRigidbody != null)
        {
            doorRigidbody.bodyType = RigidbodyType2D.Static;
            doorRigidbody.simulated = true;
        }
        
        if (codeLockPanel != null)
            codeLockPanel.SetActive(false);
        
        if (messageText != null)
            messageText.text = "";
        
        // Indexes 0–3 map to digit1–digit4; the up button adds 1 and the down button subtracts 1
        // at that index.
        if (digit1Up != null) digit1Up.onClick.AddListener(() => ChangeDigit(0, 1));
        if (digit1Down != null) digit1Down.onClick.AddListener(() => ChangeDigit(0, -1));
        if (digit2Up != null) digit2Up.onClick.AddListener(() => ChangeDigit(1, 1));
        if (digit2Down != null) digit2Down.onClick.AddListener(() => ChangeDigit(1, -1));
        if (digit3Up != null) digit3Up.onClick.AddListener(() => ChangeDigit(2, 1));
        if (digit3Down != null) digit3Down.onClick.AddListener(() => ChangeDigit(2, -1));
        if (digit4Up != null) digit4Up.onClick.AddListener(() => ChangeDigit(3, 1));
        if (digit4Down != null) digit4Down.onClick.AddListener(() => ChangeDigit(3, -1));
        
        if (closeButton != null) closeButton.onClick.AddListener(ClosePanel);
        
        UpdateAllLabels();
    }
    
    void ChangeDigit(int index, int direction)
    {
        // Adding 10 before the modulo keeps the result non-negative: 0 down gives (0 - 1 + 10) %
        // 10 = 9, and 9 up gives 20 % 10 = 0.
        digits[index] = (digits[index] + direction + 10) % 10;
        UpdateLabel(index);
        
        // Звук клика при смене цифры
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlayCodeDigitChange();
        }
    }
    
    void UpdateLabel(int index)
    {
        TextMeshProUGUI label = GetLabel(index);
        if (label != null)
            label.text = digits[index].ToString();
    }
    
    TextMeshProUGUI GetLabel(int index)
    {
        switch(index)
        {
            case 0: return digit1Label;
            case 1: return digit2Label;
            case 2: return digit3Label;
            case 3: return digit4Label;
            default: return null;
        }
    }
    
    void UpdateAllLabels()
    {
        for (int i = 0; i < 4; i++)
            UpdateLabel(i);
    }
    
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (isOpen) return;
        
        if (collision.gameObject.CompareTag("Player"))
        {
            isPlayerNear = true;
            // NoteManager.Instance is used without a null check, so a NoteManager must exist in
            // the scene.
            NoteManager.Instance.ShowPrompt("Нажми E, чтобы ввести код");
        }
    }
    
    void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            isPlayerNear = false;
            NoteManager.Instance.HidePrompt();
            // Leaving the door also closes the panel if it is open, which plays the close sound and
            // sets timeScale back to 1.
            ClosePanel();
        }
    }
    
    void Update()
    {
        // GetKeyDown still reads while timeScale is 0, but isPlayerNear and isOpen gate it, so E
        // does nothing once the door is open.
        if (isPlayerNear && !isOpen && Input.GetKeyDown(KeyCode.E))
        {
            OpenPanel();
        }
    }
    
    void OpenPanel()
    {
        if (codeLockPanel != null)
        {
            codeLockPanel.SetActive(true);
            if (GameStateManager.Instance != null)
            {
                GameStateManager.Instance.StartInteraction();
            }
            // This pause is only undone by the timeScale reset in ClosePanel.
            Time.timeScale = 0f;
            NoteManager.Instance.HidePrompt();
            if (messageText != null)
                messageText.text = "";
        }
    }
    
    void ClosePanel()
    {
        // The activeSelf check makes repeat calls, such as from OnCollisionExit2D when the panel
        // is already closed, do nothing: no sound, no EndInteraction and no timeScale change.
        if (codeLockPanel != null && codeLockPanel.activeSelf)
        {
            codeLockPanel.SetActive(false);
            
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayUIClose();
            
            if (GameStateManager.Instance != null)
            {
                GameStateManager.Instance.EndInteraction();
            }
            Time.timeScale = 1f;
            if (messageText != null)
                messageText.text = "";
        }
    }
    
    /// <summary>
    /// Public and not bound to any button in Start, so it has to be invoked from outside this
    /// class.
    /// </summary>
    public void CheckCode()
    {
        // Starting from digits[0].ToString() makes each + a string concatenation, so digits 1, 9,
        // 4, 5 give "1945".
        string enteredCode = digits[0].ToString() + digits[1] + digits[2] + digits[3];
        Debug.Log("🔑 Проверка кода: введено '" + enteredCode + "', нужно '" + correctCode + "'");
        
        if (enteredCode == correctCode)
        {
            // OpenDoor runs before ClosePanel, so the door is already open when time resumes.
            OpenDoor();
            ClosePanel();
        }
        else
        {
            if (messageText != null)
                messageText.text = "❌ Неверный код!";
            
            for (int i = 0; i < 4; i++)
            {
                digits[i] = 0;
                UpdateLabel(i);
            }
        }
    }
    
    void OpenDoor()
    {
        if (isOpen) return;
        
        isOpen = true;
        
        Debug.Log($"🚪 Дверь открыта! doorCollider: {doorCollider}, doorRigidbody: {doorRigidbody}");
        
        // ЗВУК ОТКРЫТИЯ ДВЕРИ
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlayDoorSound();
        }
        
        // ИЗМЕНЕНИЕ СПРАЙТА
        if (spriteRenderer != null && doorOpenSprite != null)
        {
            spriteRenderer.sprite = doorOpenSprite;
            Debug.Log("✅ Спрайт изменён");
        }
        else
        {
            Debug.LogError("❌ spriteRenderer или doorOpenSprite = NULL!");
        }
        
        // ОТКЛЮЧАЕМ КОЛЛАЙДЕР
        if (doorCollider != null)
        {
            doorCollider.enabled = false;
            Debug.Log("✅ Коллайдер отключён");
        }
        else
        {
            Debug.LogError("❌ doorCollider = NULL!");
        }
        
        // ОТКЛЮЧАЕМ РИДЖИДБОДИ
        if (doorRigidbody != null)
        {
            // Turning off simulation as well as the collider takes the body out of physics
            // entirely.
            doorRigidbody.simulated = false;
            Debug.Log("✅ Rigidbody отключён");
        }
        else
        {
            Debug.LogError("❌ doorRigidbody = NULL!");
        }
        
        NoteManager.Instance.ShowPromptTemporary("✅ Дверь открыта!", 2f);
    }
}
