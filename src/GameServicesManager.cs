/*
 * Reports to Unity's Social API: the score to one leaderboard, and at full progress each
 * achievement whose threshold the state meets, ignoring whether the reports succeed.
 */
using UnityEngine;

/// <summary>
/// The leaderboard and the achievements, through Social.
/// </summary>
public class GameServicesManager : MonoBehaviour
{
	private const string leaderboardId = "LEADERBOARD_ID";
	private const string achiFirstBoard = "ACHIEVEMENT_FIRST_BOARD_ID";
	private const string achiChain10 = "ACHIEVEMENT_CHAIN_10_ID";
	private const string achiLevel5 = "ACHIEVEMENT_LEVEL_5_ID";
	private const string achiPeaks100 = "ACHIEVEMENT_PEAKS_100_ID";

	public void SubmitHiscore(int score)
	{
		Social.ReportScore(score, leaderboardId, success => { });
	}

	public void AchiProcess(State state, int level)
	{
		// Every met threshold is reported again on each call. With no board finished, a longest
		// chain of 3, level 5 and 12 total peaks, only the level achievement is sent.
		if (state.finished >= 1) Unlock(achiFirstBoard);
		if (state.stats.longestChain >= 10) Unlock(achiChain10);
		if (level >= 5) Unlock(achiLevel5);
		if (state.stats.totalPeaks >= 100) Unlock(achiPeaks100);
	}

	private void Unlock(string id)
	{
		Social.ReportProgress(id, 100.0, success => { });
	}

	public bool ShowLeaderboard()
	{
		// Unlike ShowAchievements, a signed-out player gets false here and no sign-in attempt.
		if (!Social.localUser.authenticated) return false;
		Social.ShowLeaderboardUI();
		return true;
	}

	public void ShowAchievements()
	{
		if (Social.localUser.authenticated) Social.ShowAchievementsUI();
		else Social.localUser.Authenticate(success => { });
	}
}
