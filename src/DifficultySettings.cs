/// <summary>
/// The shadow's speed for each difficulty, set in the inspector under DifficultyManager.
/// </summary>
[System.Serializable]
public class DifficultySettings
{
    public float easySpeed = 1.5f;
    public float mediumSpeed = 2f;
    public float hardSpeed = 3f;

    public float GetSpeed(string difficulty)
    {
        switch (difficulty)
        {
            case "Easy": return easySpeed;
            case "Hard": return hardSpeed;
            default: return mediumSpeed;
        }
    }
}
