using UnityEngine;

/// <summary>
/// Tracks whether the player is in an interaction, such as the code lock panel.
/// </summary>
public class GameStateManager : MonoBehaviour
{
    public static GameStateManager Instance;

    public bool isInteracting = false;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);
    }

    public void StartInteraction()
    {
        isInteracting = true;
        Debug.Log("🔒 Взаимодействие начато");
    }

    public void EndInteraction()
    {
        isInteracting = false;
        Debug.Log("🔓 Взаимодействие закончено");
    }
}
