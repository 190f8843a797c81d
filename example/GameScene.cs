/*
 * Builds the whole game scene in code: a camera, the managers, the table with its audio and
 * translations, a canvas of labels, buttons, dialogs and panels, the effects, and the card
 * prefabs, and wires each controller's public fields to the others. BuildScene must create
 * Translations before any captioned label, because Label writes each Text into a Translations
 * field by reflection. Label and Btn record every Text and Button they make in texts and buttons,
 * and the host later reads and presses them by name. Visible decides whether an object is on
 * screen from its active flags and any dialog around it that is down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The scene, built in code as the scene file would hold it, with the game's own classes.
/// </summary>
public class GameScene
{
	/// <summary>
	/// These are the controllers the host needs after the build; BuildScene sets each one once.
	/// </summary>
	public TableController table;
	public StateManager stateMan;
	public Translations trans;
	public PurchaseManager purchase;
	public GameServicesManager services;
	public DialogController menu;
	public DialogController stats;
	public StatsController statsPanel;
	public SettingsController settings;
	public BonusControl bonus;
	public rateScript rating;
	public EuConsentControl consent;
	public CrossPromoControl crossPromo;

	/// <summary>
	/// Holds every button made by Btn, keyed by its object name; a repeated name overwrites the
	/// earlier entry, so names must stay unique for the host to press each one.
	/// </summary>
	public readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();
	/// <summary>
	/// Holds every Text made by Label in creation order, plus the point text added by hand;
	/// BuildScene reads the last entry right after Btn to get that button's own label.
	/// </summary>
	public readonly List<Text> texts = new List<Text>();

	/// <summary>
	/// The constructor builds nothing, so this is the way to get a filled scene.
	/// </summary>
	public static GameScene Build()
	{
		var s = new GameScene();
		s.BuildScene();
		return s;
	}

	static GameObject Obj(string name, GameObject parent = null, bool active = true)
	{
		var go = new GameObject(name);
		// With worldPositionStays false, the new object keeps its local position, rotation and
		// scale as made instead of having them recomputed against the parent.
		if (parent != null) go.transform.SetParent(parent.transform, false);
		// An inactive object leaves all its children inactive in the hierarchy, so a panel made
		// with active false hides every label and button under it.
		go.SetActive(active);
		return go;
	}

	/// <summary>A text; with a Translations field name, Translations labels it.</summary>
	Text Label(GameObject parent, string name, string transField = null)
	{
		Text t = Obj(name, parent).AddComponent<Text>();
		// The field is looked up by name at run time; a name that Translations lacks makes
		// GetField return null and SetValue throw, which stops the build here.
		if (transField != null) typeof(Translations).GetField(transField).SetValue(trans, t);
		texts.Add(t);
		return t;
	}

	Button Btn(GameObject parent, string name, UnityAction handler, string transField = null, bool active = true)
	{
		GameObject go = Obj(name, parent, active);
		Button b = go.AddComponent<Button>();
		b.onClick.AddListener(handler);
		// The label is the button's child, named after it plus " label", and it is the last entry
		// of texts when Btn returns.
		Label(go, name + " label", transField);
		buttons[name] = b;
		return b;
	}

	GameObject Card(GameObject parent, string name, Sprite sprite, bool tappable)
	{
		GameObject go = Obj(name, parent);
		CardController cc = go.AddComponent<CardController>();
		cc.sprite = go.AddComponent<SpriteRenderer>();
		cc.sprite.sprite = sprite;
		cc.collida = go.AddComponent<BoxCollider2D>();
		cc.collida.size = new Vector2(1.2f, 1.6f);
		// The collider starts off for a card that is not tappable; CardController.Flip switches it
		// on, so a face-down card ignores taps until it turns.
		cc.collida.enabled = tappable;
		// The Animator sits on the Inner child, so flip animations act on the child while
		// CardController moves the parent object.
		GameObject inner = Obj("Inner", go);
		cc.anim = inner.AddComponent<Animator>();
		inner.AddComponent<InnerCardControl>();
		return go;
	}

	void BuildScene()
	{
		GameObject cam = Obj("Main Camera");
		// An orthographic size of 5 makes the view 10 world units tall, and a z of -10 puts the
		// camera in front of sprites at z 0.
		cam.AddComponent<Camera>().orthographicSize = 5f;
		cam.transform.position = new Vector3(0f, 0f, -10f);

		stateMan = Obj("StateManager").AddComponent<StateManager>();
		// The state must exist before any component runs, because audio, statistics and settings
		// read stateMan.state directly.
		stateMan.state = new State(null);
		purchase = Obj("PurchaseManager").AddComponent<PurchaseManager>();
		GoogleAnalyticsV3 analyt = Obj("Analytics").AddComponent<GoogleAnalyticsV3>();
		Obj("Tune").AddComponent<TuneScript>();

		GameObject tableGo = Obj("Table");
		table = tableGo.AddComponent<TableController>();
		services = tableGo.AddComponent<GameServicesManager>();
		GameObject audioGo = Obj("Audio", tableGo);
		AudioController audio = audioGo.AddComponent<AudioController>();
		audio.source = audioGo.AddComponent<AudioSource>();
		audio.stateMan = stateMan;
		// GetFields lists public fields, so every public AudioClip field, such as slideClip, gets
		// a clip named after itself.
		foreach (var f in typeof(AudioController).GetFields())
		{
			if (f.FieldType == typeof(AudioClip)) f.SetValue(audio, new AudioClip { name = f.Name });
		}

		trans = Obj("Translations").AddComponent<Translations>();
		trans.table = table;
		// Each code names a public TextAsset field of Translations and a file. For hu the file is
		// Resources/Translations/hu.xml under AppContext.BaseDirectory, and a missing file makes
		// ReadAllText throw before the scene is finished.
		foreach (string lang in new[] { "en", "hu", "de", "es", "fr", "it", "pt", "ru" })
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Translations", lang + ".xml");
			typeof(Translations).GetField(lang).SetValue(trans, new TextAsset(File.ReadAllText(file)));
		}

		table.stateMan = stateMan;
		table.analyt = analyt;
		table.trans = trans;
		// The wild sprite is loaded before the prefabs, because the wild prefab at the end takes
		// it from the table.
		table.wildSprite = Resources.Load<Sprite>("Textures/wild");

		// Canvas and HUD
		GameObject canvas = table.canvas = Obj("Canvas");
		// Each caption label gets its text from Translations through the named field, while the
		// value label next to it is handed to the table to fill.
		Label(canvas, "score label", "score");
		table.scoreText = Label(canvas, "score");
		Label(canvas, "deals label", "dealsLeft");
		table.dealsText = Label(canvas, "deals");
		Label(canvas, "boards label", "boardsWon");
		table.boardsText = Label(canvas, "boards");
		table.undosText = Label(canvas, "undos");
		table.levelText = Label(canvas, "level");
		table.levelSlider = Obj("level slider", canvas).AddComponent<Slider>();
		table.undoButton = Btn(canvas, "undo", table.Undo);
		// The deal button is made inactive, so the host can neither see nor press it until
		// something activates it.
		table.newDealButton = Btn(canvas, "deal", table.ManualDeal, null, false);
		// Btn's label was the last Text added, so this is the deal button's caption.
		table.newDealButtonText = texts[texts.Count - 1];
		table.pointText = Obj("point text", canvas, false);
		table.pointTextText = table.pointText.AddComponent<Text>();
		// The point text is made by hand rather than through Label, so it is added to texts here
		// to appear in the host's listing.
		texts.Add(table.pointTextText);
		table.pointTextRectTransform = table.pointText.AddComponent<RectTransform>();

		// Menu and statistics
		GameObject menuGo = Obj("Menu", canvas);
		// Menu and statistics are DialogControllers whose isOut reads the Animator, so everything
		// under them counts as hidden while their animator is not in the up state.
		menu = table.menuControl = menuGo.AddComponent<DialogController>();
		menu.anim = menuGo.AddComponent<Animator>();
		GameObject statsGo = Obj("Statistics", canvas);
		stats = table.statsControl = statsGo.AddComponent<DialogController>();
		stats.anim = statsGo.AddComponent<Animator>();
		GameObject statsPanelGo = Obj("statistics panel", statsGo, false);
		statsPanel = statsPanelGo.AddComponent<StatsController>();
		statsPanel.stateMan = stateMan;
		// Each pair holds a caption field in Translations and a value field in StatsController.
		// The first pair makes "totalGames label", captioned through trans.statsPlayed, and a
		// value Text stored in statsPanel.totalGames.
		string[] statRows = { "statsPlayed", "totalGames", "statsScore", "highScore", "statsMaxBoards", "maxBoards",
			"statsTotBoards", "totalBoards", "statsAvgBoards", "avgBoards", "statsMaxPeaks", "maxPeaks",
			"statsTotPeaks", "totalPeaks", "statsAvgPeaks", "avgPeaks", "statsChain", "longestChain" };
		// The step of 2 reads one pair at a time, so the array must keep an even length: its 18
		// entries give 9 rows.
		for (int i = 0; i < statRows.Length; i += 2)
		{
			Label(statsPanelGo, statRows[i + 1] + " label", statRows[i]);
			typeof(StatsController).GetField(statRows[i + 1]).SetValue(statsPanel, Label(statsPanelGo, statRows[i + 1]));
		}
		// The statistics panel fills its labels when it shows, and follows the dialog.
		UnityAction toggleStats = () =>
		{
			stats.Toggle();
			if (statsPanel.statsOut != stats.isOut) statsPanel.ToggleStats();
		};

		// Settings
		settings = table.settingsControl = Obj("Settings", canvas).AddComponent<SettingsController>();
		settings.panel = Obj("settings panel", canvas, false);
		settings.stateMan = stateMan;
		settings.table = table;
		Btn(settings.panel, "sfx", settings.ToggleSfx, "settingsSfx");
		Btn(settings.panel, "face", settings.ToggleCardFace, "settingsCard");
		Btn(settings.panel, "back", settings.ToggleCardBack);
		Btn(settings.panel, "close-settings", settings.Toggle, "close3");

		Btn(menuGo, "newgame", table.NewGame, "newGame1");
		Btn(menuGo, "settings", settings.Toggle, "settings1");
		Btn(menuGo, "stats", toggleStats, "statistics1");
		Btn(menuGo, "leaderboards", table.ShowLeaderboard, "leaderboards");
		Btn(menuGo, "achievements", services.ShowAchievements, "achievements");
		Btn(menuGo, "howto", table.HowToPage, "howToPlay");
		Btn(menuGo, "removeads", purchase.BuyRemoveAds, "removeAds");
		Btn(menuGo, "close-menu", menu.Toggle, "close1");
		Btn(statsGo, "close-stats", toggleStats, "close2");
		Label(statsGo, "statistics title", "statistics2");
		Label(settings.panel, "settings title", "settings2");
		Btn(canvas, "menu", menu.Toggle);

		// Rate prompt, consent notice, promotion
		rating = table.rating = Obj("Rate", canvas).AddComponent<rateScript>();
		rating.table = table;
		rating.theMenu = Obj("rate panel", canvas, false);
		Label(rating.theMenu, "rate title", "naggerTitle");
		Label(rating.theMenu, "rate question", "naggerQuestion");
		Btn(rating.theMenu, "rate-yes", rating.RateYes, "naggerYes");
		Btn(rating.theMenu, "rate-never", rating.RateNever, "naggerNever");
		Btn(rating.theMenu, "rate-later", rating.RateLater, "naggerLater");

		// The consent panel starts inactive, and EuConsentControl.Start turns it on unless the
		// player has already accepted.
		consent = table.consent = Obj("EuConsent", canvas).AddComponent<EuConsentControl>();
		consent.theMenu = Obj("consent panel", canvas, false);
		Label(consent.theMenu, "consent title", "euNotice");
		Label(consent.theMenu, "consent text", "euText");
		Btn(consent.theMenu, "eu-details", consent.Details, "euDetails");
		Btn(consent.theMenu, "eu-accept", consent.Accept, "euAccept");

		crossPromo = table.crossPromoControl = Obj("CrossPromo", canvas).AddComponent<CrossPromoControl>();
		// One panel object is shared: the cross promotion control hides it after a choice, and the
		// table holds it too.
		crossPromo.crossPromoGO = table.crossPromoGO = Obj("promotion panel", canvas, false);
		Label(table.crossPromoGO, "promotion title", "crossTitle");
		Btn(table.crossPromoGO, "promo-download", crossPromo.Download, "crossDownload");
		Btn(table.crossPromoGO, "promo-no", crossPromo.No, "crossNo");

		// Wild card bonus
		bonus = table.bonusControl = Obj("Bonus", canvas).AddComponent<BonusControl>();
		bonus.table = table;
		// The bonus button starts inactive to match buttonEnabled being false, so BonusControl's
		// first toggle shows it.
		bonus.bonusButton = Btn(canvas, "bonus", bonus.OpenQuestion, null, false).gameObject;
		bonus.questionPanel = Obj("wild question panel", canvas, false);
		Label(bonus.questionPanel, "wild question", "wildQuestion");
		Btn(bonus.questionPanel, "wild-yes", bonus.Yes, "wildYes");
		Btn(bonus.questionPanel, "wild-no", bonus.No, "wildNo");
		Btn(bonus.questionPanel, "wild-month", purchase.BuyWildMonth, "wildMonth");

		// Game over, board won, level up
		table.gameOverFade = Obj("game over fade", canvas, false);
		table.gameOverText = Obj("game over", canvas, false);
		Label(table.gameOverText, "game over title", "gameOver");
		table.gameOverScoreText = Label(table.gameOverText, "final score");
		Btn(table.gameOverText, "share", table.ShareScore, "shareButton");
		// This button buys the same product as the menu's removeads button; the two names differ
		// so both stay in the dictionary.
		table.removeAdsButton = Btn(table.gameOverText, "removeads-gameover", purchase.BuyRemoveAds, "removeAds2").gameObject;
		Btn(table.gameOverText, "newgame-gameover", table.NewGame, "newGame2");
		table.boardWonText = Obj("board won", canvas, false);
		table.boardWonTextAnimator = table.boardWonText.AddComponent<Animator>();
		Label(table.boardWonText, "board won title", "boardWon");
		table.levelupText = Obj("level up", canvas, false);
		table.levelupTextAnimator = table.levelupText.AddComponent<Animator>();
		Label(table.levelupText, "level up title", "levelUp");
		table.levelupBonusText = Label(table.levelupText, "level up bonus");

		table.peakClearEffect = Obj("peak clear effect").AddComponent<ParticleSystem>();
		table.wildEffect = Obj("wild effect", null, false).AddComponent<ParticleSystem>();

		// Prefabs sit under an inactive parent, so only their copies wake.
		GameObject prefabs = Obj("Prefabs", null, false);
		// The plain card shows the back sprite and starts untappable. The wild card is tappable at
		// once and sits at world (-0.7, -3.12), the position its copies start from.
		table.cardPrefab = Card(prefabs, "Card", Resources.Load<Sprite>("Textures/cardback2"), false);
		table.wildPrefab = Card(prefabs, "Wild", table.wildSprite, true);
		table.wildPrefab.transform.position = new Vector2(-0.7f, -3.12f);
		table.chainTextPrefab = Obj("ChainText", prefabs);
		table.chainTextPrefab.AddComponent<Text>();
	}

	/// <summary>Active, and not inside a dialog that is down.</summary>
	public static bool Visible(GameObject go)
	{
		// activeInHierarchy already fails for an object under an inactive parent, so only the
		// dialogs remain to check.
		if (!go.activeInHierarchy) return false;
		// The walk starts at the object itself and climbs to the root, so a button under Menu is
		// hidden while the menu is down, even though the button is active.
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			DialogController d = t.GetComponent<DialogController>();
			if (d != null && !d.isOut) return false;
		}
		return true;
	}
}
