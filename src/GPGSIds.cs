/// <summary>
/// Holds the leaderboard id string for total jumps.
/// </summary>
public static class GPGSIds
{
    // Leaderboards
    public const string leaderboard_totaljumps = "LEADERBOARD_ID_PLACEHOLDER";
}
