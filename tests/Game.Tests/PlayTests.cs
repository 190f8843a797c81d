/*
 * Plays the game through the host from a fresh deal. Each test rigs card values after the deal,
 * with Chain, Drain or direct assignment, so the next tap has a known outcome, then checks the
 * state, the card controllers and the text the host shows.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The deal, the moves, undo, new deals and the end of a game.</summary>
public class PlayTests : GameTest
{
	[Fact]
	public void NewGameDealsRowsStockAndTheOpeningCard()
	{
		Deal();
		// Rows of 3, 6, 9 and 10 hold 28 cards, and with 23 in the stock and 1 drawn that makes
		// 52.
		Assert.Equal(new[] { 3, 6, 9, 10 }, St.Table.Select(r => r.Count));
		Assert.Equal(23, St.StockSize);
		Assert.Equal(1, St.DrawSize);
		Assert.All(Row(3), cd => Assert.True(FaceUp(cd) && Ctl(cd).collida.enabled));
		Assert.All(Row(2), cd => Assert.False(FaceUp(cd) || Ctl(cd).collida.enabled));
		// Only the stock's top card has its collider on, so only it can be tapped.
		Assert.Equal(new[] { St.Stock.Peek() }, St.Stock.Where(cd => Ctl(cd).collida.enabled));
	}

	[Fact]
	public void TappingTheStockDraws()
	{
		Deal();
		CardData next = St.Stock.Peek();
		Tap(next);
		Assert.Same(next, Top);
		Assert.Equal(22, St.StockSize);
		Assert.True(FaceUp(next));
		Assert.Equal(new Vector3(-2.1f, -3.12f, 0f), S.stateMan.CardObject(next).transform.position);
	}

	[Fact]
	public void PlayingNeighboursScoresChainsAndFlipsTheCardsFreed()
	{
		Deal();
		// Chain makes the draw 5 and these two cards 6 then 5: the first play scores 100 and the
		// second 110 more, for 210.
		Chain(Row(3).Take(2));
		Tap(Row(3)[0]);
		Assert.Equal(100, St.score);
		Assert.Equal(2, St.chain);
		Assert.False(FaceUp(Row(2)[0]));
		Tap(Row(3)[1]);
		Assert.Equal(210, St.score);
		Assert.Equal(3, St.chain);
		Assert.Same(Row(3)[1], Top);
		// Row(2)[0] turns over only once both cards over it are gone, and the move records it so
		// undo can turn it back.
		Assert.True(FaceUp(Row(2)[0]) && Ctl(Row(2)[0]).collida.enabled);
		Assert.Equal(new[] { Row(2)[0] }, St.moves.Peek().turnedOver);
		Assert.False(FaceUp(Row(2)[1]));
	}

	[Fact]
	public void ACardThatIsNoNeighbourIsRefused()
	{
		Deal();
		// A 9 is no neighbour of a 5, so the tap is refused.
		Top.value = 5;
		Row(3)[0].value = 9;
		Tap(Row(3)[0]);
		Assert.Equal(1, St.DrawSize);
		Assert.Equal(0, St.score);
		Assert.True(Ctl(Row(3)[0]).anim.GetCurrentAnimatorStateInfo(0).IsName("BadMove"));
	}

	[Fact]
	public void ClearingThePeaksScores500And1000And5000AndDealsAgain()
	{
		Deal();
		// The bottom row goes first, so every card is free when tapped, and the last three taps
		// are the three peak cards of row 0.
		var order = St.Table.AsEnumerable().Reverse().SelectMany(r => r).ToList();
		Chain(order);
		var points = order.Select(cd => { Tap(cd); return S.table.pointTextText.text; }).ToList();
		Assert.Equal(new[] { "+500", "+1000", "+5000" }, points.Skip(25));
		Assert.Equal(1, St.finished);
		Assert.Equal(3, St.peaks);
		Assert.Equal(100.0, Social.Progress["ACHIEVEMENT_FIRST_BOARD_ID"]);
		// The wait lets the next board deal, with a full stock of 23 and no game over.
		host.Run("wait 4");
		Assert.Equal(0, S.stateMan.PeaksClear());
		Assert.Equal(23, St.StockSize);
		Assert.False(St.gameOver);
		// Boards won 90 s apart each show an interstitial: a shown one is loaded again.
		for (int board = 0; board < 2; board++)
		{
			host.Run("wait 90");
			Engine.Log.Clear();
			order = St.Table.AsEnumerable().Reverse().SelectMany(r => r).ToList();
			Chain(order);
			order.ForEach(Tap);
			Assert.True(Logged("Ad interstitial shown"));
		}
	}

	[Fact]
	public void UndoRestoresScoreAndStatsAndIsRefusedAtOneMoveAndWithNoUndosLeft()
	{
		Deal();
		host.Run("press undo");
		// Undo is refused at the fresh deal, so the count stays at its starting 2.
		Assert.Equal(2, St.undos);
		Chain(Row(3).Take(2));
		Tap(Row(3)[0]);
		Tap(Row(3)[1]);
		host.Run("press undo");
		Assert.Equal(100, St.score);
		// Each play here gives 3 xp, so undoing the second play leaves the first play's 100 points
		// and 3 xp.
		Assert.Equal(3, St.stats.xp);
		Assert.Same(Row(3)[0], Top);
		Assert.False(FaceUp(Row(2)[0]));
		Assert.True(Ctl(Row(3)[1]).collida.enabled);
		host.Run("press undo");
		Assert.Equal(0, St.score);
		Assert.Equal(0, St.stats.xp);
		Assert.Equal(0, St.undos);
		Assert.StartsWith("No button undo", host.Run("press undo"));
	}

	[Fact]
	public void TheNewDealButtonDealsAgainAndWithNoDealsLeftFinishesTheGame()
	{
		Deal();
		Drain();
		Assert.Contains("[deal label: Deal (2)]", host.Show());
		host.Run("press deal");
		host.Run("wait 2");
		Assert.Equal(1, St.deals);
		Assert.Equal(23, St.StockSize);
		// With no deals left the deal button reads Finish.
		St.deals = 0;
		Chain(Row(3).Take(1));
		Tap(Row(3)[0]);
		Drain();
		Assert.Contains("[deal label: Finish]", host.Show());
		host.Run("press deal");
		Assert.True(St.gameOver && S.table.gameOverText.activeInHierarchy);
		Assert.Equal("Final score: 100", S.table.gameOverScoreText.text);
		Assert.Equal(1, St.stats.totalGames);
		Assert.Equal(100, St.stats.bestScore);
		Assert.Equal(100, Social.Scores.Single().Value);
	}

	[Fact]
	public void NewGameFromTheMenuStartsOver()
	{
		Deal();
		Chain(Row(3).Take(1));
		Tap(Row(3)[0]);
		St.deals = 1;
		host.Run("press menu");
		host.Run("press newgame");
		host.Run("wait 2");
		Assert.False(S.menu.isOut);
		Assert.Equal(0, St.score);
		Assert.Equal(2, St.deals);
		Assert.Equal(23, St.StockSize);
		Assert.All(Row(3), cd => Assert.False(St.Draw.Contains(cd)));
	}

	[Fact]
	public void ALevelUpGrantsAnUndoAndAWild()
	{
		Deal();
		// 97 plus the 3 xp of one play reaches 100, the first level, which adds one undo and
		// places a wild beside the draw pile.
		St.stats.xp = 97;
		Chain(Row(3).Take(1));
		Tap(Row(3)[0]);
		Assert.True(S.table.levelupText.activeInHierarchy);
		Assert.Equal(3, St.undos);
		Assert.Equal(3, St.stats.defaultUndos);
		Assert.Equal(new Vector3(-0.7f, -3.12f, 0f), S.stateMan.GetWild().transform.position);
	}

	[Fact]
	public void TheWildPlaysOnAnythingAndAnythingPlaysOnIt()
	{
		Deal();
		S.table.AddWild();
		host.Run("wait 1");
		CardData wild = St.deckData.Single(cd => cd.wild);
		Tap(wild);
		Assert.Same(wild, Top);
		// The 9 still plays on the wild.
		Row(3)[0].value = 9;
		Tap(Row(3)[0]);
		Assert.Same(Row(3)[0], Top);
	}

	[Fact]
	public void ARestartRestoresTheSavedGame()
	{
		Deal();
		PlayANeighbour();
		host.Run("wait 1");
		string before = Layout();
		// Start rebuilds the game from the same data folder, and the piles, score and face-up
		// cards must come back as they were.
		Start();
		host.Run("wait 1");
		Assert.Equal(100, St.score);
		Assert.Equal(before, Layout());
		Assert.True(FaceUp(Row(3)[1]) && FaceUp(Top) && !FaceUp(Row(2)[0]));
	}
}
