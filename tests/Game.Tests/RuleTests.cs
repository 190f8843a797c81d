/*
 * Checks the game rules directly: it rigs card values or stored data, then calls the table and
 * state manager instead of playing whole games.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on.</summary>
public class RuleTests : GameTest
{
	[Fact]
	public void ValidMoveTakesNeighboursWithTwelveAndZeroWrappingAndFaceUpCardsOnly()
	{
		Deal();
		CardData cd = Row(3)[0];
		// Values run 0 to 12 and wrap, so 12 and 0 are neighbours while 0 and 11 are not.
		foreach (var (draw, card, valid) in new[] { (5, 4, true), (5, 6, true), (5, 5, false), (5, 7, false),
			(12, 0, true), (0, 12, true), (0, 11, false), (11, 0, false) })
		{
			Top.value = draw;
			cd.value = card;
			Assert.True(valid == S.table.ValidMove(cd), draw + " " + card);
		}
		cd = Row(2)[0];
		cd.value = 10;
		Assert.False(S.table.ValidMove(cd));
		Assert.True(S.table.ValidMove(cd, new List<CardData> { cd }));
		cd.wild = true;
		Assert.True(S.table.ValidMove(cd));
	}

	[Fact]
	public void ACardFacesUpOnlyWhenBothCardsCoveringItArePlayed()
	{
		Deal();
		// A card faces up once both cards over it are played. Row(3)[3] to [6] free Row(2)[3] to
		// [5], those free Row(1)[2] and [3], and those free the peak Row(0)[1].
		var order = Row(3).Skip(3).Take(4).Concat(Row(2).Skip(3).Take(3)).Concat(Row(1).Skip(2).Take(2)).ToList();
		Chain(order);
		foreach (CardData cd in order.Take(4)) Tap(cd);
		Assert.Equal(new[] { false, false, false, true, true, true, false, false, false }, Row(2).Select(FaceUp));
		foreach (CardData cd in order.Skip(4).Take(3)) Tap(cd);
		Assert.Equal(new[] { false, false, true, true, false, false }, Row(1).Select(FaceUp));
		Assert.False(FaceUp(Row(0)[1]));
		foreach (CardData cd in order.Skip(7)) Tap(cd);
		Assert.Equal(new[] { false, true, false }, Row(0).Select(FaceUp));
		Assert.Equal(0, S.stateMan.PeaksClear());
		Chain(Row(0).Skip(1).Take(1));
		Tap(Row(0)[1]);
		Assert.Equal(1, S.stateMan.PeaksClear());
	}

	[Fact]
	public void TheLevelFollowsTheSquareRootOfTheXp()
	{
		Start();
		// The level is the square root of the xp divided by ten, rounded down: 2500 gives 50 / 10
		// = 5.
		foreach (var (xp, level) in new[] { (99, 0), (100, 1), (399, 1), (400, 2), (2500, 5) })
		{
			St.stats.xp = xp;
			Assert.Equal(level, S.stateMan.CurrentLevel());
			Assert.True(S.stateMan.LevelXPLimit(level) <= xp && xp < S.stateMan.LevelXPLimit(level + 1));
		}
	}

	[Fact]
	public void LoadingDropsAStoredCardThatIsNotInTheDeck()
	{
		Deal();
		Tap(St.Stock.Peek());
		host.Run("wait 1");
		// 13 matches no card, so loading drops it and the stock falls from 22 to 21.
		PlayerPrefs.SetInt("stock_0_value", 13);
		PlayerPrefs.Save();
		Start();
		Assert.Equal(21, St.StockSize);
		Assert.True(Logged("Card data null in stock 0"));
	}
}
