/*
 * Links one Steam leaderboard to each Leaderboard value and uploads scores to them. The
 * constructor starts one find-or-create call per board. Each result reaches OnFound through a
 * CallResult, which stores the board's handle and sends any score that UploadScore left in
 * waitingScores. Call results arrive only when Steam callbacks are run, so scores wait until then.
 * Without Steam, every call returns at once.
 */
using Steamworks;

/// <summary>
/// One Steam leaderboard per Leaderboard value, named as the value. Each keeps the player's best:
/// the lowest for Time, the highest for the rest. A score given before its board is found waits
/// for it (the latest one wins).
/// </summary>
public class SteamLeaderboards
{
    private const int count = (int)Leaderboard.TOTAL_LEADERBOARDS;

    private readonly bool steam;
    private readonly SteamLeaderboard_t[] boards = new SteamLeaderboard_t[count];
    private readonly bool[] found = new bool[count];
    private readonly int?[] waitingScores = new int?[count];
    private readonly CallResult<LeaderboardFindResult_t>[] findResults = new CallResult<LeaderboardFindResult_t>[count];

    public SteamLeaderboards(bool steamRunning)
    {
        steam = steamRunning;
        if (!steam)
            return;

        for (int i = 0; i < count; ++i)
        {
            // The for loop shares one i across all iterations, so each lambda needs its own copy;
            // otherwise every callback would see i equal to count.
            int index = i;
            Leaderboard board = (Leaderboard)i;
            // Time sorts ascending and shows seconds, so its lowest score ranks best; the other
            // boards sort descending as plain numbers.
            bool isTime = board == Leaderboard.Time;
            findResults[i] = CallResult<LeaderboardFindResult_t>.Create((result, ioFailure) => OnFound(index, result, ioFailure));
            findResults[i].Set(SteamUserStats.FindOrCreateLeaderboard(board.ToString(),
                isTime ? ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending : ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending,
                isTime ? ELeaderboardDisplayType.k_ELeaderboardDisplayTypeTimeSeconds : ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric));
        }
    }

    public void UploadScore(Leaderboard board, int score)
    {
        // board must be below TOTAL_LEADERBOARDS, or the array reads below go out of range.
        int i = (int)board;
        if (!steam)
            return;

        // Until the board is found, only the latest score is kept, even if an earlier waiting one
        // was better.
        if (found[i])
            Upload(i, score);
        else
            waitingScores[i] = score;
    }

    private void Upload(int i, int score)
    {
        SteamUserStats.UploadLeaderboardScore(boards[i], ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, null, 0);
    }

    private void OnFound(int i, LeaderboardFindResult_t result, bool ioFailure)
    {
        // A failed find leaves found false, so later scores for that board stay in waitingScores
        // and are never uploaded.
        if (ioFailure || result.m_bLeaderboardFound == 0)
            return;

        boards[i] = result.m_hSteamLeaderboard;
        found[i] = true;
        if (waitingScores[i] != null)
        {
            Upload(i, waitingScores[i].Value);
            waitingScores[i] = null;
        }
    }
}
