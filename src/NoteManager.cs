/*
 * Keeps one prompt label behind the static Instance: ShowPrompt fills and shows it, HidePrompt
 * hides it, and ShowPromptTemporary also starts a coroutine that hides it after the given scaled
 * seconds. Showing and hiding both stop any pending hide first, so an older timer can't hide a
 * newer prompt. Start hides the label, and a second copy destroys its own object in Awake.
 */
using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// Shows a one-line prompt on screen, for a while or until it is hidden.
/// </summary>
public class NoteManager : MonoBehaviour
{
    public static NoteManager Instance;

    [Header("UI")]
    public TextMeshProUGUI promptText;

    private Coroutine hideCoroutine;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);
    }

    void Start()
    {
        HidePrompt();
    }

    public void ShowPrompt(string message)
    {
        // A newer prompt cancels a pending hide.
        CancelHide();
        promptText.text = message;
        promptText.gameObject.SetActive(true);
        Debug.Log("💬 Подсказка: " + message);
    }

    public void HidePrompt()
    {
        CancelHide();
        promptText.gameObject.SetActive(false);
    }

    public void ShowPromptTemporary(string message, float duration)
    {
        ShowPrompt(message);
        hideCoroutine = StartCoroutine(HideAfter(duration));
    }

    IEnumerator HideAfter(float duration)
    {
        yield return new WaitForSeconds(duration);
        hideCoroutine = null;
        HidePrompt();
    }

    void CancelHide()
    {
        if (hideCoroutine != null)
        {
            StopCoroutine(hideCoroutine);
            hideCoroutine = null;
        }
    }
}
