using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the example does, from a fresh engine and an empty data folder,
/// and plays it through taps, buttons and keys.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string data = Path.Combine(Path.GetTempPath(), "peaks-test-" + Guid.NewGuid());
	protected Host host;

	protected GameScene S { get { return host.scene; } }
	protected State St { get { return S.stateMan.state; } }
	protected CardData Top { get { return St.Draw.Peek(); } }
	protected List<CardData> Row(int r) { return St.Table[r]; }
	protected CardController Ctl(CardData cd) { return S.stateMan.GetController(cd); }
	protected bool FaceUp(CardData cd) { return Ctl(cd).sprite.sprite != S.table.cardback; }

	/// <summary>Restarts the game on the same data folder.</summary>
	protected void Start(Action before = null)
	{
		Engine.Reset();
		Engine.DataPath = data;
		UnityEngine.Random.InitState(7);
		if (before != null) before();
		host = new Host();
	}

	/// <summary>A first launch: closes the settings and the consent notice, and lets the deal land.</summary>
	protected void Deal()
	{
		Start();
		host.Run("press close-settings");
		host.Run("press eu-accept");
		host.Run("wait 2");
	}

	protected void Tap(CardData cd)
	{
		Vector3 p = S.stateMan.CardObject(cd).transform.position;
		host.Run(FormattableString.Invariant($"tap {p.x} {p.y}"));
	}

	/// <summary>Gives the cards values that play one after another from a draw card of 5.</summary>
	protected void Chain(IEnumerable<CardData> cards)
	{
		Top.value = 5;
		int k = 0;
		foreach (CardData cd in cards) cd.value = k++ % 2 == 0 ? 6 : 5;
	}

	/// <summary>
	/// Plays the first card of the last row after swapping it with a neighbour of the draw card,
	/// so the deck still holds each card once.
	/// </summary>
	protected void PlayANeighbour()
	{
		CardData cd = Row(3)[0];
		CardData n = St.deckData.First(c => c.value == (Top.value + 1) % 13 && c != cd);
		var suit = cd.suit;
		int value = cd.value;
		cd.suit = n.suit;
		cd.value = n.value;
		n.suit = suit;
		n.value = value;
		Tap(cd);
	}

	/// <summary>The piles and the score, card by card.</summary>
	protected string Layout()
	{
		return string.Join("|", St.Table.Select(r => string.Join(",", r)).Concat(new[] {
			string.Join(",", St.Draw), string.Join(",", St.Stock), St.score.ToString() }));
	}

	/// <summary>Makes every move impossible, then draws the whole stock.</summary>
	protected void Drain()
	{
		foreach (CardData cd in St.Table.SelectMany(r => r).Where(c => !St.Draw.Contains(c))) cd.value = 0;
		foreach (CardData cd in St.Stock.Concat(St.Draw)) cd.value = 5;
		for (int i = 0; i < 24 && St.StockSize > 0; i++) Tap(St.Stock.Peek());
	}

	protected bool Logged(string text)
	{
		return Engine.Log.Any(l => l.Contains(text));
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(data)) Directory.Delete(data, true);
	}
}
