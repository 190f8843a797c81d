using UnityEngine;

/// <summary>
/// The settings panel: sound effects, card face and card back, kept in the player's stats.
/// </summary>
public class SettingsController : MonoBehaviour
{
	public GameObject panel;
	public StateManager stateMan;
	public TableController table;

	public bool menuOut;

	public void Toggle()
	{
		menuOut = !menuOut;
		panel.SetActive(menuOut);
	}

	public void ToggleSfx()
	{
		stateMan.state.stats.sfx = !stateMan.state.stats.sfx;
		stateMan.SaveState();
	}

	public void ToggleCardFace()
	{
		stateMan.state.stats.cardFace = stateMan.state.stats.cardFace == 1 ? 2 : 1;
		stateMan.LoadCardSprites();
		table.ResetSprites();
		stateMan.SaveState();
	}

	public void ToggleCardBack()
	{
		stateMan.state.stats.cardBack = stateMan.state.stats.cardBack == 1 ? 2 : 1;
		table.loadBack();
		table.ResetSprites();
		stateMan.SaveState();
	}
}
