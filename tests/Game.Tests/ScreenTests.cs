/*
 * Checks what surrounds play: the legacy save file, statistics, settings, rating and consent
 * dialogs, translations, the promotion, rewarded and paid wilds, sharing, the escape key, sessions
 * and the camera. Tests drive the host with presses, waits and keys, read the engine log through
 * Logged, and restart with Start to see what was kept.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Billing;
using TuneSDK;
using UnityEngine;
using Xunit;

/// <summary>Saving, the dialogs, settings, translations, ads, purchases and the platform.</summary>
public class ScreenTests : GameTest
{
	[Fact]
	public void ALegacySaveIsReadOnceAndThenLeftForPlayerPrefs()
	{
		Deal();
		PlayANeighbour();
		var saved = new MemoryStream();
		// The state goes through BinaryFormatter into save.dat in an emptied data folder, so the
		// next Deal can find the game only there.
		new BinaryFormatter().Serialize(saved, St);
		string before = Layout();
		Engine.Reset();
		Directory.Delete(data, true);
		Directory.CreateDirectory(data);
		File.WriteAllBytes(Path.Combine(data, "save.dat"), saved.ToArray());
		Deal();
		Assert.Equal(before, Layout());
		Tap(St.Stock.Peek());
		host.Run("wait 1");
		// Once a move is saved the save is marked migrated, so the garbage written to save.dat
		// next is not read on restart.
		Assert.Equal(1, PlayerPrefs.GetInt("save_migrated"));
		before = Layout();
		File.WriteAllBytes(Path.Combine(data, "save.dat"), new byte[] { 1, 2, 3 });
		Start();
		Assert.Equal(before, Layout());
	}

	[Fact]
	public void TheStatisticsScreenShowsTotalsAndAverages()
	{
		Deal();
		St.stats.totalGames = 2;
		St.stats.totalBoards = 7;
		St.stats.totalPeaks = 5;
		St.stats.bestScore = 12345;
		host.Run("press menu");
		host.Run("press stats");
		string shown = host.Show();
		Assert.Contains("statistics", shown.Split('\n').Last(l => l.StartsWith("Open")));
		Assert.Contains("[totalGames: 2]", shown);
		// The averages round down: 7 / 2 gives 3 and 5 / 2 gives 2.
		Assert.Contains("[avgBoards: 3]", shown);
		Assert.Contains("[avgPeaks: 2]", shown);
		Assert.Contains("[highScore: 12,345]", shown);
		host.Run("press close-stats");
		Assert.False(S.stats.isOut || S.statsPanel.statsOut);
	}

	[Fact]
	public void TheSettingsChangeSoundFaceAndBackAndSurviveARestart()
	{
		Deal();
		host.Run("press menu");
		host.Run("press settings");
		host.Run("press sfx");
		host.Run("press face");
		host.Run("press back");
		host.Run("press close-settings");
		host.Run("press close-menu");
		CardData cd = Row(3)[0];
		// Face 1 takes the card sprites from the cards1 folder, and back 1 shows cardback1.
		Assert.Same(Resources.Load<Sprite>("Textures/cards1/" + "scdh"[(int)cd.suit] + cd.value), Ctl(cd).sprite.sprite);
		Assert.Equal("cardback1", Ctl(St.Stock.Peek()).sprite.sprite.name);
		Engine.Log.Clear();
		Tap(St.Stock.Peek());
		Assert.Equal(2, St.DrawSize);
		// Sound effects are off, so the draw logs no sound.
		Assert.False(Logged("Sound"));
		host.Run("wait 1");
		Start();
		Assert.False(St.stats.sfx);
		Assert.Equal(1, St.stats.cardFace);
		Assert.Equal(1, St.stats.cardBack);
	}

	[Theory]
	[InlineData(SystemLanguage.Hungarian, "[score label: Pont]")]
	[InlineData(SystemLanguage.Japanese, "[score label: Score]")]
	public void TheDeviceLanguagePicksItsTableAndOthersFallBackToEnglish(SystemLanguage language, string label)
	{
		// The language is set before the host is built, and Japanese, with no table of its own,
		// shows the English label.
		Start(() => Engine.Language = language);
		host.Run("wait 3");
		string shown = host.Show();
		Assert.Contains(label, shown);
		Assert.DoesNotContain("???", shown);
		// A missing key gives ??? instead of failing.
		Assert.Equal("???", S.trans.GetString("no_such_key"));
	}

	[Fact]
	public void TheRatePromptsLaterAsksAgainWhileYesAndNeverStopIt()
	{
		Deal();
		S.rating.ShowRate();
		host.Run("press rate-later");
		Assert.False(S.rating.theMenu.activeSelf);
		S.rating.ShowRate();
		host.Run("press rate-yes");
		Assert.True(Logged("OpenURL market://"));
		// After yes the prompt no longer opens, until rated is set back to 0.
		S.rating.ShowRate();
		Assert.False(S.rating.theMenu.activeSelf);
		PlayerPrefs.SetInt("rated", 0);
		S.rating.ShowRate();
		host.Run("press rate-never");
		S.rating.ShowRate();
		Assert.False(S.rating.theMenu.activeSelf);
	}

	[Fact]
	public void TheConsentNoticeStaysAwayOnceAccepted()
	{
		Start();
		Assert.True(S.consent.theMenu.activeSelf);
		host.Run("press eu-details");
		Assert.True(Logged("OpenURL PRIVACY_POLICY_URL"));
		host.Run("press eu-accept");
		Assert.False(S.consent.theMenu.activeSelf);
		Start();
		Assert.False(S.consent.theMenu.activeSelf);
	}

	/// <summary>
	/// With no deals left, a manual deal ends the game.
	/// </summary>
	void GameOver()
	{
		St.deals = 0;
		S.table.ManualDeal();
		host.Run("wait 1");
	}

	[Fact]
	public void ThePromotionShowsAtGameOverUntilDownload()
	{
		Deal();
		GameOver();
		Assert.True(S.table.crossPromoGO.activeSelf);
		host.Run("press promo-no");
		Assert.False(S.table.crossPromoGO.activeSelf);
		host.Run("press newgame-gameover");
		GameOver();
		host.Run("press promo-download");
		Assert.True(Logged("OpenURL CROSSPROMO_STORE_URL"));
		host.Run("press newgame-gameover");
		GameOver();
		// Once download has been pressed, a later game over no longer shows the promotion.
		Assert.False(S.table.crossPromoGO.activeSelf);
	}

	[Fact]
	public void TheBonusVideoGivesAWild()
	{
		Deal();
		St.stats.xp = 900;
		S.table.AddWild();
		host.Run("wait 1");
		Tap(St.deckData.Single(cd => cd.wild));
		S.table.ManualDeal();
		host.Run("wait 3");
		// With the wild played and the board dealt again, no wild is left before the bonus video
		// gives one.
		Assert.Null(S.stateMan.GetWild());
		host.Run("press bonus");
		Assert.Contains("[wild question: Watch a video for a wild card?]", host.Show());
		host.Run("press wild-yes");
		Assert.NotNull(S.stateMan.GetWild());
		Assert.False(S.bonus.questionPanel.activeSelf || S.bonus.bonusButton.activeSelf);
		Assert.True(Logged("Analytics event bonus/rewarded"));
	}

	[Fact]
	public void APurchaseIsRefusedAndTheAdsStayUntilTheProductIsOwned()
	{
		Deal();
		host.Run("press menu");
		host.Run("press removeads");
		// The product is not owned, so the purchase fails as unpaid, the banner stays and megvette
		// stays 0.
		Assert.True(Logged("failed: unpaid"));
		Assert.False(Logged("Ad banner hidden"));
		Assert.Equal(0, PlayerPrefs.GetInt("megvette"));
		BillingStore.SetOwned("remove_ads", true);
		try
		{
			host.Run("press removeads");
			Assert.True(Logged("Ad banner hidden"));
			Assert.Equal(1, PlayerPrefs.GetInt("megvette"));
			BillingStore.SetOwned("wild_month", true);
			S.bonus.OpenQuestion();
			host.Run("press wild-month");
			Assert.NotNull(S.stateMan.GetWild());
			Assert.False(S.bonus.questionPanel.activeSelf);
		}
		finally
		{
			BillingStore.SetOwned("remove_ads", false);
			BillingStore.SetOwned("wild_month", false);
		}
	}

	[Fact]
	public void ShareSendsAnIntentWithTheScore()
	{
		Deal();
		PlayANeighbour();
		GameOver();
		host.Run("press share");
		Assert.True(Logged("startActivity setAction(android.content.Intent.ACTION_SEND)"));
		// The shared text carries the 100 points of the one play.
		Assert.True(Logged("putExtra(android.content.Intent.EXTRA_TEXT, I scored 100 points in solitaire!)"));
	}

	[Fact]
	public void EscapeClosesTheDialogsAndThenQuits()
	{
		Deal();
		host.Run("press menu");
		host.Run("press settings");
		host.Run("key escape");
		Assert.False(S.menu.isOut);
		// The first escape closes only the menu, and the settings stay open.
		Assert.True(S.settings.menuOut);
		host.Run("key escape");
		Assert.False(S.settings.menuOut || Engine.QuitRequested);
		host.Run("key escape");
		// The third escape, with the dialogs closed, quits.
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void PauseAndResumeCountASession()
	{
		Start();
		int sessions = Tune.SessionsMeasured;
		host.Run("pause");
		// A pause alone measures no session, and resume adds one.
		Assert.Equal(sessions, Tune.SessionsMeasured);
		host.Run("resume");
		Assert.Equal(sessions + 1, Tune.SessionsMeasured);
	}

	[Fact]
	public void ANarrowScreenWidensTheCamera()
	{
		Start(() => Engine.SetScreen(1080, 1920));
		// A 1080 by 1920 screen sets the orthographic size to 11.7, checked to three decimals.
		Assert.Equal(11.7f, Camera.main.orthographicSize, 3);
	}
}
