/// <summary>
/// The difficulty chosen in the menu. Static, so it survives the load of Level1.
/// </summary>
public static class GameSettings
{
    public static float shadowSpeed = 2f;
    public static string currentDifficulty = "Medium";
}
