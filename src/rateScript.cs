/*
 * Shows a rating prompt menu and records the player's answer, logging each step to analytics
 * through table. ShowRate opens theMenu only while the PlayerPrefs key rated is 0. RateYes and
 * RateNever set that key to 1, so later ShowRate calls do nothing. RateLater only hides the menu,
 * so the prompt can be shown again.
 */
using UnityEngine;

public class rateScript : MonoBehaviour
{
	public GameObject theMenu;
	public TableController table;

	void Awake()
	{

	}

	void Update()
	{
		
	}

	public void ShowRate()
	{
		if(PlayerPrefs.GetInt("rated", 0) == 0)
		{
			theMenu.SetActive(true);
			try
			{
				table.analyt.LogEvent("rate", "show");
			}
			catch (System.NullReferenceException e) 
			{
				Debug.Log (e.Message);
			}
		}
	}

	public void RateLater()
	{
		theMenu.SetActive(false);
		try
		{
			table.analyt.LogEvent("rate", "later");
		}
		catch (System.NullReferenceException e) 
		{
			Debug.Log (e.Message);
		}
	}

	public void RateNever()
	{
		theMenu.SetActive(false);
		PlayerPrefs.SetInt("rated", 1);
		try
		{
			table.analyt.LogEvent("rate", "never");
		}
		catch (System.NullReferenceException e) 
		{
			Debug.Log (e.Message);
		}
	}

	public void RateYes()
	{
		Application.OpenURL("market://details?id=com.talrivan.tripeaks");
		theMenu.SetActive(false);
		PlayerPrefs.SetInt("rated", 1);
		try
		{
			table.analyt.LogEvent("rate", "yes");
		}
		catch (System.NullReferenceException e) 
		{
			Debug.Log (e.Message);
		}
	}
}
