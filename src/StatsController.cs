/*
 * Shows or hides a stats panel and, when showing it, fills the panel's text fields from the stats
 * held by the linked StateManager. Awake sets the shown flag from whether the panel starts active,
 * so the first toggle flips it the right way.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsController : MonoBehaviour {

    public bool statsOut;
    public StateManager stateMan;

    public Text totalGames, highScore, maxBoards, totalBoards, avgBoards, maxPeaks, totalPeaks, avgPeaks, longestChain;

    // Use this for initialization
    void Awake () {
        statsOut = gameObject.activeInHierarchy;
	}
	
	public void ToggleStats () {
        statsOut = !statsOut;
        gameObject.SetActive(statsOut);
        var stats = stateMan.state.stats;
        // Fields are refreshed only when the panel is being shown and stats exist.
        if (stats != null && statsOut) {
            totalGames.text = string.Format("{0:n0}", stats.totalGames);
            highScore.text = string.Format("{0:n0}", stats.bestScore);
            totalBoards.text = string.Format("{0:n0}", stats.totalBoards);
            maxBoards.text = stats.bestBoardsPerGame.ToString();
            // With zero games the average is skipped, and its text keeps its previous value.
            if (stats.totalGames > 0) avgBoards.text = string.Format("{0:d0}", stats.totalBoards / stats.totalGames);
            totalPeaks.text = string.Format("{0:n0}", stats.totalPeaks);
            maxPeaks.text = stats.bestPeaksPerGame.ToString();
            if (stats.totalGames > 0) avgPeaks.text = string.Format("{0:d0}", stats.totalPeaks / stats.totalGames);
            longestChain.text = stats.longestChain.ToString();
        }
	}

}
