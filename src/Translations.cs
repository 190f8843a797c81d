/*
 * Loads one XML string table, chosen by the device's system language, into a dictionary and writes
 * the localized text into UI Text fields assigned in the inspector. Awake picks the TextAsset by
 * comparing the system language name and logs that choice through table's analytics. It then maps
 * every string element's name attribute to its text and finally calls SetAllControls. Other code
 * reads the same table through GetString afterwards. Unassigned Text fields and keys missing from
 * the table are skipped, so those controls keep the text the UI already had.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using UnityEngine.UI;

public class Translations : MonoBehaviour 
{
	/// <summary>
	/// One XML string table per supported language; only the one matching the system language is
	/// parsed, and en is used for every other language.
	/// </summary>
	public TextAsset en;
	public TextAsset hu;
	public TextAsset de;
	public TextAsset es;
	public TextAsset fr;
	public TextAsset it;
	public TextAsset pt;
	public TextAsset ru;

	/// <summary>
	/// Used here only to reach its analyt field for logging which table was chosen; a null table or
	/// analyt is caught at each call and only logged.
	/// </summary>
	public TableController table;

	//game
	public Text newGame1;
	public Text newGame2;
	public Text settings1;
	public Text settings2;
	public Text statistics1;
	public Text statistics2;
	public Text leaderboards;
	public Text achievements;
	public Text howToPlay;
	public Text close1;
	public Text close2;
	public Text close3;
	public Text score;
	public Text boardsWon;
	public Text dealsLeft;

	//stats

	public Text statsPlayed;
	public Text statsScore;
	public Text statsMaxBoards;
	public Text statsTotBoards;
	public Text statsAvgBoards;
	public Text statsMaxPeaks;
	public Text statsTotPeaks;
	public Text statsAvgPeaks;
	public Text statsChain;

	//alerts
	public Text levelUp;
	public Text boardWon;

	//settings
	public Text settingsSfx;
	public Text settingsCard;

	//rater
	public Text naggerQuestion;
	public Text naggerTitle;
	public Text naggerYes;
	public Text naggerNever;
	public Text naggerLater;

	//over
	public Text gameOver;
	public Text shareButton;

	//wild
	public Text wildQuestion;
	public Text wildYes;
	public Text wildNo;

	//eu
	public Text euNotice;
	public Text euText;
	public Text euDetails;
	public Text euAccept;

	//crosspromo
	public Text crossTitle;
	public Text crossDownload;
	public Text crossNo;

	//powerups
	public Text removeAds;
	public Text removeAds2;
	public Text wildMonth;

	XmlDocument doc;
	/// <summary>
	/// Maps each name attribute to the inner text of its string element; filled once in Awake and
	/// read by GetString and SetText.
	/// </summary>
	Dictionary<string, string> allStrings = new Dictionary<string, string>();

	void Awake()
	{
		Debug.Log(Application.systemLanguage);
		doc = new XmlDocument();
		// Stops LoadXml from resolving external resources, such as a DTD referenced inside the
		// asset text.
		doc.XmlResolver = null;

		// SystemLanguage.ToString gives the enum member name, so SystemLanguage.German compares
		// equal to "German"; languages without a branch fall through to the English table.
		if(Application.systemLanguage.ToString() == "Hungarian")
		{
			doc.LoadXml(hu.text);
			try
			{
				table.analyt.LogEvent("translation", "hu");
			}
			catch(System.NullReferenceException e)
			{
				Debug.Log(e.Message);
			}
		}
		else if(Application.systemLanguage.ToString() == "German")
		{
			doc.LoadXml(de.text);
			try
			{
				table.analyt.LogEvent("translation", "de");
			}
			catch(System.NullReferenceException e)
			{
				Debug.Log(e.Message);
			}
		}
		else if(Application.systemLanguage.ToString() == "Spanish")
		{
			try
			{
				table.analyt.LogEvent("translation", "es");
			}
			catch(System.NullReferenceException e)
			{
				Debug.Log(e.Message);
			}
			doc.LoadXml(es.text);
		}
		else if(Application.systemLanguage.ToString() == "French")
		{
			doc.LoadXml(fr.text);
			try
			{
				table.analyt.LogEvent("translation", "fr");
			}
			catch(System.NullReferenceException e)
			{
				Debug.Log(e.Message);
			}
		}
		else if(Application.systemLanguage.ToString() == "Italian")
		{
			doc.LoadXml(it.text);
			try
			{
				table.analyt.LogEvent("translation", "it");
			}
			catch(System.NullReferenceException e)
			{
				Debug.Log(e.Message);
			}
		}
		else if(Application.systemLanguage.ToString() == "Portuguese")
		{
			try
			{
				table.analyt.LogEvent("translation", "pt");
			}
			catch(System.NullReferenceException e)
			{
				Debug.Log(e.Message);
			}
			doc.LoadXml(pt.text);
		}
		else if(Application.systemLanguage.ToString() == "Russian")
		{
			try
			{
				table.analyt.LogEvent("translation", "ru");
			}
			catch(System.NullReferenceException e)
			{
				Debug.Log(e.Message);
			}
			doc.LoadXml(ru.text);
		}
		else //default to english
		{
			try
			{
				// The extra argument carries the actual system language name, e.g. Japanese,
				// alongside en.
				table.analyt.LogEvent("translation", "en", Application.systemLanguage.ToString());
			}
			catch(System.NullReferenceException e)
			{
				Debug.Log(e.Message);
			}
			doc.LoadXml(en.text);
		}

		// Finds string elements at any depth, in document order; elements with no name attribute
		// add nothing below.
		XmlNodeList nodes = doc.GetElementsByTagName("string");

		foreach (XmlNode node in nodes)
		{
			foreach (XmlAttribute attr in node.Attributes)
			{
				if (attr.Name == "name")
				{
					// Example: <string name="yes">Ja</string> stores "yes" -> "Ja". Dictionary.Add
					// throws ArgumentException if two elements share a name, which ends Awake
					// before SetAllControls runs.
					allStrings.Add(attr.Value, node.InnerText);
				}
			}
		}
		
		Debug.Log("Strings loaded");
		// Must follow the loop: with an empty table, SetText would find no keys and leave every
		// control unchanged.
		SetAllControls();
	}

	/// <summary>
	/// Returns "???" when the name is absent, which includes any call made before this component's
	/// Awake has filled the table.
	/// </summary>
	public string GetString(string name)
	{
		if(allStrings.ContainsKey(name))
		{
			return allStrings[name];
		}
		else
		{
			return "???";
		}
	}

	/// <summary>
	/// Some keys feed several controls, e.g. yes sets both naggerYes and wildYes, so one table
	/// entry changes all of them.
	/// </summary>
	void SetAllControls()
	{
		//game
		SetText(newGame1, "menu_new_game");
		SetText(newGame2, "menu_new_game");
		SetText(settings1, "menu_options");
		SetText(settings2, "menu_options");
		SetText(statistics1, "menu_stats");
		SetText(statistics2, "menu_stats");
		SetText(leaderboards, "menu_leaderboards");
		SetText(achievements, "menu_achis");
		SetText(howToPlay, "menu_howto");
		SetText(close1, "menu_close");
		SetText(close2, "menu_close");
		SetText(close3, "menu_close");
		SetText(score, "ingame_score");
		SetText(boardsWon, "ingame_boards");
		SetText(dealsLeft, "ingame_deals");

		//stats
		SetText(statsPlayed, "stats_played");
		SetText(statsScore, "stats_score");
		SetText(statsMaxBoards, "stats_maxboards");
		SetText(statsTotBoards, "stats_totalboards");
		SetText(statsAvgBoards, "stats_avgboards");
		SetText(statsMaxPeaks, "stats_maxpeaks");
		SetText(statsTotPeaks, "stats_totalpeaks");
		SetText(statsAvgPeaks, "stats_avgpeaks");
		SetText(statsChain, "stats_chain");

		//alerts
		SetText(levelUp, "ingame_levelup");
		SetText(boardWon, "ingame_boardwon");

		//settings
		SetText(settingsSfx, "settings_sfx");
		SetText(settingsCard, "settings_card");

		//rater
		SetText(naggerQuestion, "naggerquestion");
		SetText(naggerTitle, "naggertitle");
		SetText(naggerYes, "yes");
		SetText(naggerNever, "never");
		SetText(naggerLater, "later");

		//over
		SetText(gameOver, "ingame_gameover");
		SetText(shareButton, "ingame_button_share");

		//wild
		SetText(wildQuestion, "ingame_addwild");
		SetText(wildYes, "yes");
		SetText(wildNo, "no");

		//eu
		SetText(euNotice, "eu_title");
		SetText(euText, "eu_text");
		SetText(euDetails, "eu_details");
		SetText(euAccept, "eu_accept");

		//crosspromo
		SetText(crossTitle, "crosspromo_title");
		SetText(crossDownload, "crosspromo_download");
		SetText(crossNo, "crosspromo_no");

		//powerups
		SetText(removeAds, "buy_adfree");
		SetText(removeAds2, "buy_adfree");
		SetText(wildMonth, "buy_wildmonth");
	}

	/// <summary>
	/// Leaves the control's current text untouched when the field is unassigned or the key is
	/// missing, rather than showing the ??? placeholder that GetString returns.
	/// </summary>
	void SetText(Text obj, string name)
	{
		if(obj != null)
		{
			if(allStrings.ContainsKey(name))
			{
				obj.text = allStrings[name];
			}
		}
	}

	void Update () 
	{
		
	}
}
