/*
 * Lifetime totals, bests and settings saved with the game; Clone makes the shallow field copy that
 * State keeps for each move.
 */
using UnityEngine;

[System.Serializable]
public class Stats : System.ICloneable
{
	public int totalPeaks;
	public int totalGames;
	public int totalBoards;
	public int bestScore;
	public int bestBoardsPerGame;
	public int bestPeaksPerGame;
	public int longestChain;
	public int xp;
	public int defaultUndos = 2;

	public bool doAuthenticate = true;
	public bool sfx = true;

	public int cardFace = 2;
	public int cardBack = 2;

	public object Clone()
	{
		return MemberwiseClone();
	}

}
