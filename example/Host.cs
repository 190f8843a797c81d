/*
 * Drives the scene from text commands. The constructor builds the scene and runs one 0.05 s frame;
 * Run splits a line into words and taps, presses, sends keys, pauses or waits through Engine; Show
 * prints the cards, texts, buttons and open panels as they stand. Except for wait, each command
 * that changes anything is followed by one second of play.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: runs the frames and turns typed commands into clicks, keys and pauses.
/// </summary>
public class Host
{
	public readonly GameScene scene;

	/// <summary>Builds the scene and runs the first frame.</summary>
	public Host()
	{
		scene = GameScene.Build();
		Engine.Frame(0.05f);
	}

	static float Number(string s)
	{
		// Invariant culture reads "1.5" the same on any machine; bad text throws FormatException,
		// which Program's loop prints as an error.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>Runs one command and returns what it prints.</summary>
	public string Run(string line)
	{
		// Empty entries are dropped, so repeated spaces between words change nothing.
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return "";
		string said = "";
		switch (w[0])
		{
			case "tap":
				// Tap takes world coordinates, which Camera.main turns into the screen point that
				// Engine.Click expects.
				Engine.Click(Camera.main.WorldToScreenPoint(new Vector2(Number(w[1]), Number(w[2]))));
				break;
			case "press":
				Button b;
				// A button is pressed only if it is registered, interactable and Visible; a button
				// inside a closed dialog gets the message instead.
				if (w.Length > 1 && scene.buttons.TryGetValue(w[1], out b) && b.interactable && GameScene.Visible(b.gameObject))
					b.onClick.Invoke();
				else
					said = "No button " + string.Join(" ", w.Skip(1)) + " can be pressed.\n";
				break;
			case "key":
				if (w.Length > 1 && w[1] == "escape") Engine.PressKey(KeyCode.Escape);
				else return "Keys: escape\n";
				break;
			case "pause":
			case "resume":
				Engine.Pause(w[0] == "pause");
				break;
			case "wait":
				// Wait runs its own number of seconds, one by default, and skips the extra second
				// below.
				Engine.Run(w.Length > 1 ? Number(w[1]) : 1f);
				return "";
			case "show":
				return Show();
			default:
				return "Commands: tap X Y, press NAME, key escape, pause, resume, wait S, show, quit\n";
		}
		Engine.Run(1f);
		return said;
	}

	/// <summary>What the screen shows.</summary>
	public string Show()
	{
		var o = new StringBuilder();
		// Each card of the deck is mapped to its controller and kept only while active. The cards
		// are then grouped by sorting layer in name order and sorted by sorting order, then by x.
		var cards = scene.stateMan.state.deckData.Select(cd => scene.stateMan.GetController(cd))
			.Where(cc => cc.gameObject.activeInHierarchy);
		foreach (var layer in cards.GroupBy(cc => cc.sprite.sortingLayerName).OrderBy(g => g.Key))
		{
			o.Append(layer.Key + ":");
			foreach (CardController cc in layer.OrderBy(c => c.sprite.sortingOrder).ThenBy(c => c.transform.position.x))
			{
				Vector3 p = cc.transform.position;
				// A card at x -0.7, y -3.12 prints its sprite name followed by @-0.7,-3.1, with a
				// trailing * when its collider is on, that is, when it can be tapped.
				o.AppendFormat(CultureInfo.InvariantCulture, " {0}@{1:0.0},{2:0.0}{3}", cc.sprite.sprite.name, p.x, p.y, cc.collida.enabled ? "*" : "");
			}
			o.Append('\n');
		}
		o.Append("Texts:");
		// Empty texts and hidden ones are left out, and line breaks print as " / ".
		foreach (Text t in scene.texts.Where(t => t.text != "" && GameScene.Visible(t.gameObject)))
			o.Append(" [" + t.name + ": " + t.text.Replace("\n", " / ") + "]");
		o.Append("\nButtons:");
		foreach (var b in scene.buttons.Where(b => GameScene.Visible(b.Value.gameObject)))
			o.Append(" " + b.Key + (b.Value.interactable ? "" : "(disabled)"));
		o.Append("\nOpen:");
		if (scene.menu.isOut) o.Append(" menu");
		if (scene.stats.isOut) o.Append(" statistics");
		// Settings keeps its own flag rather than an animator, so it is checked separately from
		// the dialogs.
		if (scene.settings.menuOut) o.Append(" settings");
		foreach (GameObject panel in new[] { scene.rating.theMenu, scene.consent.theMenu, scene.table.crossPromoGO,
			scene.bonus.questionPanel, scene.table.gameOverText })
			if (panel.activeInHierarchy) o.Append(" " + panel.name);
		return o.Append('\n').ToString();
	}
}
