/*
 * Reveals a TextMeshProUGUI text one character at a time. Awake takes the text already set on the
 * component as the string to type and clears it. StartTyping restarts the TypeText coroutine,
 * which appends a character, optionally plays a sound, and waits a delay that is longer after
 * punctuation and line breaks. Finishing, whether the coroutine reaches the end or a skip cuts it
 * short, goes through OnTypingComplete, which raises onTypingComplete and can destroy the object.
 * A left click while typing skips to the full text.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.Events;

public class TypewriterEffect : MonoBehaviour
{
    [Header("Settings")]
    public float typingSpeed = 0.05f;
    public bool startOnAwake = false;
    public bool destroyAfterTyping = false;
    
    [Header("Sound")]
    public bool playSoundOnType = true;
    
    [Header("Events")]
    public UnityEvent onTypingComplete;
    
    private TextMeshProUGUI textComponent;
    private string fullText;
    private Coroutine typingCoroutine;
    private bool isTyping = false;
    
    void Awake()
    {
        textComponent = GetComponent<TextMeshProUGUI>();
        if (textComponent == null)
        {
            Debug.LogError("❌ TypewriterEffect: TextMeshProUGUI не найден!");
            return;
        }
        
        // Whatever was authored in the component becomes fullText, so the label stays empty until
        // typing begins.
        fullText = textComponent.text;
        textComponent.text = "";
        
        if (startOnAwake)
            StartTyping();
    }
    
    // Основной метод — запустить печать текста
    public void StartTyping()
    {
        // Stopping the previous coroutine keeps two runs from appending into the same text.
        if (typingCoroutine != null)
            StopCoroutine(typingCoroutine);
        
        isTyping = true;
        textComponent.text = "";
        typingCoroutine = StartCoroutine(TypeText());
    }
    
    // Запустить с новым текстом
    public void StartTyping(string newText)
    {
        fullText = newText;
        StartTyping();
    }
    
    // Остановить печать
    public void StopTyping()
    {
        // Leaves the partly typed text in place and raises no completion event.
        if (typingCoroutine != null)
        {
            StopCoroutine(typingCoroutine);
            typingCoroutine = null;
        }
        isTyping = false;
    }
    
    // Пропустить печать — показать весь текст сразу
    public void SkipTyping()
    {
        // Acts only mid-typing, so a click after completion does not fire the event a second time.
        if (isTyping && typingCoroutine != null)
        {
            StopCoroutine(typingCoroutine);
            textComponent.text = fullText;
            isTyping = false;
            OnTypingComplete();
        }
    }
    
    IEnumerator TypeText()
    {
        textComponent.text = "";
        isTyping = true;
        
        for (int i = 0; i < fullText.Length; i++)
        {
            textComponent.text += fullText[i];
            
            // Звук печатания
            if (playSoundOnType && AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayTypewriterSound();
            }
            
            // Пауза после точек/запятых — реалистичнее
            float delay = typingSpeed;
            // Each wait follows the character just added. With typingSpeed 0.05, '.', ',', '!' or
            // '?' wait 0.15 s, '\n' waits 0.1 s, and any other character waits 0.05 s.
            if (fullText[i] == '.' || fullText[i] == ',' || fullText[i] == '!' || fullText[i] == '?')
            {
                delay = typingSpeed * 3;
            }
            else if (fullText[i] == '\n')
            {
                delay = typingSpeed * 2;
            }
            
            // Realtime waits keep typing going while Time.timeScale is 0, such as during a pause.
            yield return new WaitForSecondsRealtime(delay);
        }
        
        isTyping = false;
        OnTypingComplete();
    }
    
    void OnTypingComplete()
    {
        Debug.Log("✅ Текст полностью напечатан!");
        
        // Вызываем событие
        if (onTypingComplete != null)
            onTypingComplete.Invoke();
        
        // Если нужно — удаляем объект
        if (destroyAfterTyping)
            Destroy(gameObject, 0.5f);
    }
    
    /// <summary>
    /// Polled every frame, so a left click (button 0) during typing jumps straight to the end.
    /// </summary>
    void Update()
    {
        // Пропуск по клику
        if (isTyping && Input.GetMouseButtonDown(0))
        {
            SkipTyping();
        }
    }
}
