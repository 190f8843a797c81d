/*
 * Runs a solitaire board of three peaks over a stock pile and one draw pile, and handles taps,
 * scoring, undo, dealing and the UI. A tap in Update reaches CardController.Tapped, which calls
 * back into CardClicked; ValidMove gates the card, and MoveToDraw moves it, turns over freed
 * cards, scores it and saves. All game state lives in stateMan.state and is shared by every method
 * here; sprites, sorting layers and colliders act as the visible copy of that state and are read
 * back in checks. Deal lays out a fresh board and then schedules PushStock and DrawCard, and
 * Restore rebuilds the scene from saved state at startup. Ads, analytics, achievements and dialogs
 * hang off these same game events.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class TableController : MonoBehaviour {

    public float animSpeed = 0.8f;

    /// <summary>
    /// Stock position in world units; PushStock and GetCardPos spread stock cards leftwards from
    /// here, 0.2 apart.
    /// </summary>
    private Vector2 deckPos = new Vector2(-3.5f, -3.12f);
    /// <summary>
    /// Every card moved to the draw pile lands on this single spot, so the pile shows only its top
    /// card.
    /// </summary>
    private Vector2 drawPos = new Vector2(-2.1f, -3.12f);

    /// <summary>
    /// Horizontal spacing between table columns, multiplied by the column position that GetCardPos
    /// computes.
    /// </summary>
    private const float boardCardOffsetHorizontal = 1.4f;
    /// <summary>
    /// Vertical drop per table row; GetCardPos gives row r the y value 2.64 - 1.2 * r, so row 3
    /// sits at -0.96.
    /// </summary>
    private const float boardCardOffsetVertical = 1.2f;
    private const float tableInitialY = 2.64f;
    /// <summary>
    /// Seconds between dealt cards; the table card at deck index i starts moving after i * 0.05 s.
    /// </summary>
    private const float dealSpeed = 0.05f;

    // Managers
    public StateManager stateMan;
    private GameServicesManager gameServices;
    private AudioController audioController;

    // Dialogs
    public DialogController menuControl;
    public DialogController statsControl;
    public SettingsController settingsControl;
    public BonusControl bonusControl;

    // Prefabs
    public GameObject cardPrefab;
    public GameObject chainTextPrefab;
    public GameObject wildPrefab;

    // Objects
    public GameObject canvas;
    public GameObject gameOverFade;
    public Sprite cardback;
    public Sprite wildSprite;
    public GameObject pointText;
    public Text pointTextText;
    public RectTransform pointTextRectTransform;
    public GameObject levelupText;
    public Animator levelupTextAnimator;
    public Text levelupBonusText;
	public GameObject boardWonText;
    public Animator boardWonTextAnimator;
    public GameObject gameOverText;
    public GameObject removeAdsButton;
    public Text gameOverScoreText;

    // UI Objects
    public Text scoreText;
    public Text dealsText;
    public Text boardsText;
    public Text undosText;
    public Text levelText;
    public Slider levelSlider;
    public Button undoButton;
    public Button newDealButton;
    public Text newDealButtonText;

    // Effects
    public ParticleSystem peakClearEffect;
    public ParticleSystem wildEffect;
    public rateScript rating;
    public EuConsentControl consent;
    public GameObject crossPromoGO;
    public CrossPromoControl crossPromoControl;
    public GoogleAnalyticsV3 analyt;
    public Translations trans;

    //Admob adds:
    InterstitialAd interstitial;
    /// <summary>
    /// Time.time of the last interstitial shown, or of ad setup in Start; MaybeInterstitial waits
    /// 90 s after this.
    /// </summary>
    private float lastInterShow = 0;
    BannerView bannerView;

    PurchaseManager purchaseMan;

    /// <summary>
    /// Level seen on the previous UpdateScoreText call; -1 means no call yet, which keeps the
    /// level-up effect from firing on the first refresh.
    /// </summary>
    private int lastLevel = -1;

    // Use this for initialization
    void Awake()
    {
        // Both managers are looked up on this object or its children, so the controller depends on
        // them being attached in the same hierarchy.
        audioController = GetComponentInChildren<AudioController>();
        gameServices = GetComponent<GameServicesManager>();

        Screen.fullScreen = false;

        scoreText.text = string.Empty;

        // A PurchaseManager must exist in the scene, because its events are subscribed right away
        // and later calls use purchaseMan without a null check.
        purchaseMan = FindObjectOfType<PurchaseManager>();
        purchaseMan.onRemoveAds += AdsRemoved;
        purchaseMan.onWildSubbed += WildSubbed;
    }

    /// <summary>
    /// Master switch for the banner and interstitial setup in Start.
    /// </summary>
    private bool ENABLE_ADS = true;

    void Start () {

        // LoadState reports whether saved state exists; Restore is tried only when it does.
        bool loaded = stateMan.LoadState();
        // This might be the first success store login after a failure
        // e.g. at Awake calling Social.localUser.Authenticate does nothing because the client is not set yet.
        // We would like to sign into the Play Store as soon as the client is ready, earlier than sending the first
        // score because probably sending the score has not been done yet.
        if (stateMan.state.stats.doAuthenticate)
        {
            // The callback stores the sign-in result, so a failed attempt clears doAuthenticate
            // and startup stops retrying until ShowLeaderboard asks again.
            Social.localUser.Authenticate(success =>
            {
                stateMan.state.stats.doAuthenticate = success;
            });

        }

        // The card pool must exist before loadBack, Restore or Deal touch any CardController.
        stateMan.InitPool(cardPrefab, wildPrefab, deckPos);
        loadBack();

        // Falls back when nothing was saved or Restore rejects the save: a finished board deals
        // the next board, no draw pile starts a new game, remaining deals use one up, and
        // otherwise a new game starts.
        if (!loaded || !Restore())
        {
            if (stateMan.PeaksClear() == 3)
                Deal();
            else if (stateMan.state.Draw == null)
                NewGame();
            else if (stateMan.state.deals > 0)
                ManualDeal();
            else NewGame();
        }

        UpdateScoreText();

        // Analytics calls are wrapped so that a null analytics reference does not stop the method;
        // the same pattern repeats below.
        try {
            analyt.LogScreen("TriPeaksGameScreen");
        } catch (System.NullReferenceException ex) {
        }

        //do widescreen
        float aspect = (float)Screen.width / Screen.height;
        // Narrower screens get a larger orthographic size so the board still fits; at an aspect of
        // 1.333 the size is 5 + 0.067 * 8, about 5.53.
        if (aspect < 1.4f) {
            Debug.Log("Screen ratio: " + aspect);
            Camera.main.orthographicSize = 5.0f + (1.4f - aspect) * 8.0f;
        }

        // Ads load only when the switch is on, no ad-free purchase exists and the PlayerPrefs flag
        // that AdsRemoved sets is still 0.
        if (ENABLE_ADS && !purchaseMan.HasAdfree() && PlayerPrefs.GetInt("megvette", 0) == 0) {
            bannerView = new BannerView("ADMOB_BANNER_AD_UNIT_ID", AdSize.SmartBanner, AdPosition.TopLeft);

            AdRequest request = new AdRequest.Builder().Build();
            //For test
            request.TestDevices.Add("TEST_DEVICE_ID");

            bannerView.LoadAd(request);

            interstitial = new InterstitialAd("ADMOB_INTERSTITIAL_AD_UNIT_ID");

            AdRequest requestInter = new AdRequest.Builder().Build();
            interstitial.LoadAd(requestInter);

            // Starting the interstitial timer here delays the first interstitial by at least 90 s
            // after launch.
            lastInterShow = Time.time;
        }

        //UPDATE first launch
        if (PlayerPrefs.GetInt("update_1_4_1_shown", 0) == 0)
        {
            // Opens the settings panel once and saves the flag, so later launches skip it.
            settingsControl.Toggle();
            PlayerPrefs.SetInt("update_1_4_1_shown", 1);
            PlayerPrefs.Save();
        }

    }

    // Update is called once per frame
    void Update()
    {
        // Card taps are ignored while a dialog is showing, and for one second after a wild card
        // was added, while its enter animation plays.
        if (!rating.theMenu.activeInHierarchy && !consent.theMenu.activeInHierarchy && 
            !bonusControl.questionPanel.activeInHierarchy && !settingsControl.menuOut && wildAddedAt < Time.time - 1.0f)
        {
            // Touch input acts on release; the mouse branch below runs only when there are no
            // touches, so one tap is not handled twice.
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position), Vector2.zero);
                if (hit)
                {
                    CardData cd = stateMan.CardDataFromGameObject(hit.transform.gameObject);
                    if (cd != null)
                    {
                        CardController cc = stateMan.GetController(cd);
                        // A face-down card can be tapped only when it is the top stock card;
                        // face-down table cards never react.
                        if (cc != null && (cc.sprite.sprite != cardback || IsNextDraw(cc.gameObject)))
                        {
                            cc.Tapped();
                        }
                    }
                }
            }
            else if (Input.touchCount == 0 && Input.GetMouseButtonDown(0))
            {
                Vector2 mousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(mousePos), Vector2.zero);
                if (hit)
                {
                    CardData cd = stateMan.CardDataFromGameObject(hit.transform.gameObject);
                    if (cd != null)
                    {
                        CardController cc = stateMan.GetController(cd);
                        if (cc != null && (cc.sprite.sprite != cardback || IsNextDraw(cc.gameObject)))
                        {
                            cc.Tapped();
                        }
                    }
                }
            }
        }
        // Back closes the topmost open dialog in a fixed priority order, and quits only when
        // nothing is open.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (menuControl.isOut) menuControl.anim.SetTrigger("down");
            else if (statsControl.isOut) statsControl.anim.SetTrigger("down");
            else if (settingsControl.menuOut) settingsControl.Toggle();
            else if (bonusControl.questionPanel.activeInHierarchy) bonusControl.questionPanel.SetActive(false);
            else
            {
                Application.Quit();
                try {
                    analyt.LogEvent("game", "exit");
                }
                catch (System.NullReferenceException ex) {
                }
            }
        }
    }
    public void loadBack() {
        // The sprite path comes from the saved card-back choice; ResetSprites applies it to cards
        // already on the board.
        string path = "Textures/cardback" + stateMan.state.stats.cardBack;
        cardback = Resources.Load<Sprite>(path);
    }

    /// <summary>
    /// Refreshes card faces after a card-back change. A card counts as face-down when its sprite
    /// name contains "back", and it gets the new cardback; every other card gets its face sprite,
    /// if one is stored.
    /// </summary>
    public void ResetSprites()
    {
        foreach (CardData cd in stateMan.state.deckData)
        {
            CardController cc = stateMan.GetController(cd);
            if (cc.sprite.sprite.name.Contains("back"))
            {
                cc.sprite.sprite = cardback;
            }
            else if (stateMan.cardSprites.ContainsKey(cd))
            {
                cc.sprite.sprite = stateMan.cardSprites[cd];
            }
        }
    }

    public void ShowLeaderboard()
    {
        try {
            analyt.LogEvent("ui", "leaderboards");
        }
        catch (System.NullReferenceException ex) {
        }

        // When the leaderboard cannot open, sign-in is tried again and the result is stored in
        // doAuthenticate.
        if (!gameServices.ShowLeaderboard())
        {
            Social.localUser.Authenticate(success =>
            {
                stateMan.state.stats.doAuthenticate = success;
            });
        }
    }

    /// <summary>
    /// Turns the top stock card onto the draw pile. The move is recorded with fromStock set, and
    /// the card is still on the Stock layer, so MoveToDraw gives it no points and no chain.
    /// </summary>
    public void DrawCard()
    {
        if (menuControl.isOut || statsControl.isOut || settingsControl.menuOut || stateMan.state.gameOver ||
                rating.theMenu.activeInHierarchy || bonusControl.questionPanel.activeInHierarchy) return;
        try {
            analyt.LogEvent("game", "draw card");
        }
        catch (System.NullReferenceException ex) {
        }
        // The bonus offer stays visible only while the draw pile is empty, that is, before the
        // opening draw.
        if (bonusControl.buttonEnabled && stateMan.state.DrawSize > 0) bonusControl.ToggleEnabled();

        if (stateMan.state.StockSize > 0)
        {
            CardData cardData = stateMan.state.TakeFromStock();
            CardController cardController = stateMan.GetController(cardData);
            cardController.Flip();
            audioController.Slide(0f);
            // Drawing from stock breaks the chain; MoveToDraw reads chain 1 as the start of a new
            // run.
            stateMan.state.chain = 1;
            MoveToDraw(cardData, true);
            // Shifts the remaining stock one step right, so the new top card sits at deckPos and
            // is the only one that can be tapped.
            PushStock();
        }
        else
            Debug.Log("No more cards to draw!");
    }

    /// <summary>
    /// True only for the current top stock card, the one face-down card that Update lets through.
    /// </summary>
    public bool IsNextDraw(GameObject go)
    {
        return stateMan.state.StockSize > 0 && (stateMan.FirstInStock == go);
    }

    /// <summary>
    /// Applies a move to the draw pile. Scoring reads the card's sorting layer before it is changed
    /// to Draw, so the old layer tells a stock draw from a table play and a peak card (Row0) from
    /// the rest.
    /// </summary>
    public void MoveToDraw(CardData carddata, bool fromStock = false)
    {
        CardController cc = stateMan.GetController(carddata);
        // newMove captures the card, the source and the score and stats before the move; Undo
        // restores from this snapshot.
        Move move = stateMan.state.newMove(carddata, fromStock);
        bool isPeakClear = false;

        if (cc.sprite.sortingLayerName != "Stock")
        {
            // A table card gives 3 XP in total, 2 here and 1 below, and scores 100 + 10 * (chain -
            // 1). With chain 1 that is 100 and chain becomes 2; the next table card then scores
            // 110.
            stateMan.state.stats.xp += 2;
            audioController.Put(stateMan.state.chain - 1);
            cc.anim.SetTrigger("Roll");
            stateMan.state.score += 100 + (10 * (stateMan.state.chain - 1));
            stateMan.state.chain++;
            if (stateMan.state.chain > stateMan.state.stats.longestChain)
                stateMan.state.stats.longestChain = stateMan.state.chain;

            stateMan.state.stats.xp += 1;
        }

        // Row0 holds the three peak tops, so playing from it clears a peak.
        if (cc.sprite.sortingLayerName == "Row0")
        {
            isPeakClear = true;
            stateMan.state.stats.xp += 3;
        }

        cc.sprite.sortingLayerName = "Draw";

        stateMan.state.AddToDraw(carddata);

        // Each new draw card sorts above the previous one, because DrawSize has just grown by one.
        cc.sprite.sortingOrder = stateMan.state.DrawSize;

        int u = 0;
        foreach (GameObject go in stateMan.DrawObjects)
        {
            CardData cd = stateMan.CardDataFromGameObject(go);
            // A draw-pile card keeps its collider only when its enumeration index equals the new
            // DrawSize.
            stateMan.GetController(cd).collida.enabled = (u++ == stateMan.state.DrawSize);
        }

        cc.MoveTo(drawPos, 0f);


        // Cards freed by this move are flipped first and added to move.turnedOver, so MoveCheck
        // can count them as playable and Undo can turn them back.
        FreeUpCheck(move.turnedOver);

        stateMan.state.moves.Push(move);

        // Returns -2 when no table card fits and the stock is empty, which is the trigger for the
        // deal or finish button below.
        int checkResult = MoveCheck(move.turnedOver);

        int score = 0;

        if (isPeakClear)
        {
            // Peak bonus grows with the peaks cleared: 500 for the first, 1000 for the second,
            // 5000 for the third.
            score = 500;
            if (stateMan.PeaksClear() == 2) score = 1000;
            if (stateMan.PeaksClear() == 3) score = 5000;

            stateMan.state.peaks++;

            if (stateMan.PeaksClear() < 3) audioController.Peak(stateMan.PeaksClear());
        }

        // With all three peaks gone the board is won; the next board is dealt 1.5 s later, and
        // gameOver set in BoardWonFx blocks input until then.
        if (stateMan.PeaksClear() == 3)
        {
            score = 5000;
            Invoke("Deal", 1.5f);
            stateMan.state.finished++;
            stateMan.state.stats.xp += 10;
            BoardWonFx();
        }

        if (score > 0)
        {
            PeakCardEffect(score, cc.tablePos);
            stateMan.state.score += score;
        }

        // With no moves left, the player is offered a new deal while deals remain, or else a
        // finish button that leads to ManualDeal's game-over path.
        if (stateMan.PeaksClear() < 3 && checkResult == -2)
        {
            newDealButton.gameObject.SetActive(true);
            if (stateMan.state.deals > 0)
            {
                newDealButtonText.text = trans.GetString("ingame_deal") + " (" + stateMan.state.deals + ")";
                try {
                    analyt.LogEvent("game", "no more moves", "deal offered", stateMan.state.deals);
                }
                catch (System.NullReferenceException ex) {
                }
            }
            else
            {
                newDealButtonText.text = trans.GetString("ingame_finish");
                try {
                    analyt.LogEvent("game", "no more moves", "finish offered");
                }
                catch (System.NullReferenceException ex) {
                }
            }
        }

        // Chains longer than 5 show a floating label whose font grows by one point per chain step;
        // it is destroyed after 1.2 s.
        if (stateMan.state.chain > 5)
        {
            GameObject chainText = Instantiate(chainTextPrefab);
            chainText.transform.SetParent(canvas.transform, false);
            Text t = chainText.GetComponentInChildren<Text>();
            t.text = stateMan.state.chain + "x " + trans.GetString("ingame_chain");
            t.fontSize = t.fontSize + stateMan.state.chain;
            Destroy(chainText, 1.2f);
        }

        // The score text refresh is deferred by 0.1 s, which also defers any level-up effect
        // triggered by the new XP.
        Invoke("UpdateScoreText", 0.1f);

        stateMan.SaveState();
        gameServices.AchiProcess(stateMan.state, stateMan.CurrentLevel());
    }

    /// <summary>
    /// Rules: any card fits on an empty draw pile, a wild card always fits, and any card fits on a
    /// wild top. Otherwise the values must differ by exactly 1 or be 0 and 12, which wrap, so 5
    /// fits on 6 and 0 fits on 12, but 5 never fits on 5.
    /// </summary>
    public bool ValidMove(CardData cd, List<CardData> flipping = null)
    {
        if (stateMan.state.DrawSize < 1 || cd.wild) return true;

        CardController cc = stateMan.GetController(cd);
        // A face-down card is playable only when it is in flipping, the list of cards this move
        // turned over, so they count as face-up even before their sprite changes.
        if (cc.sprite.sprite == cardback && (flipping == null || !flipping.Contains(cd)))
        {
            return false;
        }

        GameObject drawTop = stateMan.FirstInDraw;
        CardController drawCC = stateMan.GetController(stateMan.CardDataFromGameObject(drawTop));
        if (drawCC.data.wild) return true;

        return (Mathf.Abs(cc.data.value - drawCC.data.value) < 2 && cc.data.value != drawCC.data.value) ||
                (Mathf.Max(cc.data.value, drawCC.data.value) == 12 && Mathf.Min(cc.data.value, drawCC.data.value) == 0);
    }

    public void Undo()
    {
        // At least two moves must stay on the stack, so the opening draw that follows a deal can
        // never be undone.
        if (menuControl.isOut || statsControl.isOut || settingsControl.menuOut || stateMan.state.moves.Count <= 1 || stateMan.state.gameOver
            || rating.theMenu.activeInHierarchy || bonusControl.questionPanel.activeInHierarchy) return;

        try {
            analyt.LogEvent("game", "undo");
        }
        catch (System.NullReferenceException ex) {
        }

        Move last = stateMan.state.moves.Pop();
        Debug.Log("Undo: " + last.ToString());

        CardController lastController = stateMan.GetController(last.card);

        lastController.collida.enabled = true;

        // Takes the top card off the draw pile, which is the card of the popped move because moves
        // are pushed in draw order.
        stateMan.state.TakeFromDraw();

        if (lastController.data.wild)
        {
            // A wild card goes back to its resting spot on the Dragged layer instead of to the
            // table.
            lastController.MoveTo(new Vector2(wildPrefab.transform.position.x, wildPrefab.transform.position.y));
            lastController.sprite.sortingLayerName = "Dragged";
        }
        else if (last.fromStock)
        {
            lastController.sprite.sortingLayerName = "Stock";
            // A returned card must sort above the current top stock card, or at -23 when the stock
            // is empty, so it becomes the visible top again.
            lastController.sprite.sortingOrder = stateMan.state.StockSize > 0 ? stateMan.GetController(stateMan.CardDataFromGameObject(stateMan.FirstInStock)).sprite.sortingOrder + 1 : -23;
            lastController.sprite.sprite = cardback;
            stateMan.state.AddToStock(last.card);
            lastController.MoveTo(deckPos);
            PushStock();
        }
        else
        {
            #region Determine row
            // A table card's row is not stored in the move, so it is found by searching the table
            // lists, and its RowN layer is restored from that.
            for (int i = 0; i < stateMan.state.Table.Count; ++i)
            {
                if (stateMan.state.Table[i].Contains(last.card))
                {
                    lastController.sprite.sortingLayerName = "Row" + i;
                    break;
                }
            }
            #endregion
            lastController.MoveTo(lastController.tablePos);
            // Cards this move freed go face-down again with colliders off, because their covering
            // card is back in place.
            foreach (CardData turned in last.turnedOver)
            {
                CardController cc = stateMan.GetController(turned);
                cc.sprite.sprite = cardback;
                cc.collida.enabled = false;
            }
        }

        stateMan.state.chain = 1;

        // Score and stats come from the snapshot taken before the move, which also removes XP and
        // chain records earned by it.
        stateMan.state.score = last.origScore;
        stateMan.state.stats = last.origStats;
        stateMan.state.undos--;
        UpdateScoreText();
        // The undo button is locked for 0.5 s, so rapid taps cannot undo several moves at once.
        undoButton.interactable = false;
        Invoke("UndoEnabler", 0.5f);
        newDealButton.gameObject.SetActive(false);

        stateMan.SaveState();
    }

    public void UndoEnabler()
    {
        // Button state follows the undo count alone; a value of 0 or less disables it.
        if (stateMan.state.undos > 0) undoButton.interactable = true;
        else undoButton.interactable = false;
    }

    /// <summary>
    /// Entry point for a tapped card, called through CardController.Tapped; an invalid card plays
    /// its BadMove animation only when no clip is running, so taps do not restart it.
    /// </summary>
    public void CardClicked(GameObject go)
    {
        if (menuControl.isOut || statsControl.isOut || settingsControl.menuOut || stateMan.state.gameOver
            || rating.theMenu.activeInHierarchy || bonusControl.questionPanel.activeInHierarchy) return;
        CardData cd = stateMan.CardDataFromGameObject(go);

        if (ValidMove(cd))
        {
            try {
                analyt.LogEvent("game", "valid move");
            }
            catch (System.NullReferenceException ex) {
            }
            MoveToDraw(cd);

            if (bonusControl.buttonEnabled) bonusControl.ToggleEnabled();
        }
        else
        {
            CardController cc = stateMan.GetController(cd);
            if (cc.anim.GetCurrentAnimatorClipInfo(0).Length == 0) cc.anim.SetTrigger("BadMove");
            try {
                analyt.LogEvent("game", "bad move");
            }
            catch (System.NullReferenceException ex) {
            }
        }
    }

    /// <summary>
    /// Lays the stock out right to left from deckPos, 0.2 apart, and keeps each card's y. Only the
    /// first card, the next draw, gets a collider.
    /// </summary>
    private void PushStock()
    {
        int i = 0;
        foreach (CardData cardData in stateMan.state.Stock)
        {
            CardController cardController = stateMan.GetController(cardData);
            cardController.collida.enabled = (i==0);
            cardController.MoveTo(new Vector2(deckPos.x - i * 0.2f, cardController.gameObject.transform.position.y));
            i++;
        }
    }

    /// <summary>
    /// Scans the table row by row and returns the running index of the first card that is not on
    /// the draw pile and is playable now. It returns -1 when none is playable but the stock still
    /// has cards, and -2 when neither holds.
    /// </summary>
    private int MoveCheck(List<CardData> flipping)
    {
        int i = 0;
        for (int tablei = 0; tablei < stateMan.state.Table.Count; tablei++)
        {
            for (int slot = 0; slot < stateMan.state.Table[tablei].Count; slot++)
            {
                CardData cd = stateMan.state.Table[tablei][slot];
                GameObject cg = stateMan.TableObject(tablei, slot);
                SpriteRenderer ss = stateMan.GetController(stateMan.CardDataFromGameObject(cg)).sprite;
                
                if (ss.sortingLayerName != "Draw" && ValidMove(cd, flipping)) 
                {
                    return i;
                }
                i++;
            }
        }
        if (stateMan.state.StockSize > 0) return -1;
        return -2;
        //Gameover!
    }

    /// <summary>
    /// Flips every face-down card whose two covering cards in the next row have both gone to the
    /// draw pile. The last row is skipped because nothing covers it, and each flipped card is
    /// appended to turnedOver for the move record.
    /// </summary>
    private void FreeUpCheck(List<CardData> turnedOver)
    {
        for (int tablei = 0; tablei < stateMan.state.Table.Count - 1; tablei++)
        {
            for (int slot = 0; slot < stateMan.state.Table[tablei].Count; slot++)
            {
                CardData cd = stateMan.state.Table[tablei][slot];
                GameObject cg = stateMan.TableObject(tablei, slot);
                SpriteRenderer ss = stateMan.GetController(stateMan.CardDataFromGameObject(cg)).sprite;
                if (ss.sortingLayerName == "Draw") continue;

                CardController cc = stateMan.GetController(stateMan.CardDataFromGameObject(cg));
                if (cc.sprite.sprite == cardback && ShouldFaceUp(tablei, slot))
                {
                    cc.Flip();
                    audioController.Slide(0f);
                    turnedOver.Add(cd);
                }
            }
        }
    }

    /// <summary>
    /// Maps a card to the two cards that cover it in the next row: slot left and left + 1, where
    /// left = col + (2 - row) * col / 2 in integer math. Row 0 col 1 gives left 2, row 1 col 2
    /// gives 3, and row 2 col c gives c. The card is free only when both sit on the Draw layer.
    /// </summary>
    private bool ShouldFaceUp(int row, int col)
    {
        // Needs row + 1 to exist, so callers pass only rows above the last one.
        int left = col + ((2 - row) * col / 2);
        CardData cd = stateMan.CardDataFromGameObject(stateMan.TableObject(row + 1, left));
        SpriteRenderer ss = stateMan.GetController(cd).sprite;
        if (ss.sortingLayerName != "Draw") return false;
        cd = stateMan.CardDataFromGameObject(stateMan.TableObject(row + 1, left + 1));
        ss = stateMan.GetController(cd).sprite;
        if (ss.sortingLayerName != "Draw") return false;
        return true;
    }

    private void UpdateScoreText()
    {
        scoreText.text = string.Format("{0:n0}", stateMan.state.score);
        dealsText.text = stateMan.state.deals.ToString();
        boardsText.text = stateMan.state.finished.ToString();

        int curLevel = stateMan.CurrentLevel();
        int currXp = stateMan.LevelXPLimit(curLevel);
        int nextXp = stateMan.LevelXPLimit(curLevel + 1);
        int delta = nextXp - currXp;
        // Fraction of the way to the next level for the slider; with limits 100 and 200 and 150
        // XP, per is 50 / 100 = 0.5.
        float per = (float)(stateMan.state.stats.xp - currXp) / delta;

        // Fires the level-up effect only on an increase seen after a first refresh, never on
        // startup or when undo lowers the level.
        if (lastLevel != curLevel && lastLevel >= 0 && lastLevel < curLevel)
        {
            LevelUpFx();
        }
        undosText.text = stateMan.state.undos.ToString();
        lastLevel = curLevel;
        // Levels are stored from 0 and shown from 1.
        levelText.text = trans.GetString("level") + " " + (curLevel + 1);
        levelSlider.value = per;
        UndoEnabler();
    }

    /// <summary>
    /// Uses up one of the remaining deals for a fresh board; with none left it ends the game.
    /// </summary>
    public void ManualDeal()
    {
        if (menuControl.isOut || settingsControl.menuOut || statsControl.isOut || rating.theMenu.activeInHierarchy
            || bonusControl.questionPanel.activeInHierarchy) return;

        try {
            analyt.LogEvent("ui", "new deal");
        }
        catch (System.NullReferenceException ex) {
        }
        if (stateMan.state.deals > 0)
        {
            
            stateMan.state.deals--;
            UpdateScoreText();
            Deal();
        }
        else
        {
            GameOverFx();
        }
    }

    public void NewGame()
    {
        gameOverText.SetActive(false);

        // Every game starts with 2 extra deals beyond the first board; undos reset to the default,
        // which grows with each level-up.
        stateMan.state.deals = 2;
        stateMan.state.score = 0;
        stateMan.state.finished = 0;
        stateMan.state.chain = 0;
        stateMan.state.undos = stateMan.state.stats.defaultUndos;

        //Close pause menu if it's open
        if (menuControl.isOut) menuControl.anim.SetTrigger("down");
        if (statsControl.isOut) statsControl.anim.SetTrigger("down");
        if (settingsControl.menuOut) settingsControl.Toggle();
        if (bonusControl.questionPanel.activeInHierarchy) bonusControl.questionPanel.SetActive(false);

        UpdateScoreText();

        // Score text is refreshed before Deal so the zeroed values appear while cards fly;
        // UndoEnabler runs again afterwards because Deal resets undos.
        Deal();

        UndoEnabler();

        try {
            analyt.LogEvent("ui", "new game");
        }
        catch (System.NullReferenceException ex) {
        }
    }

    /// <summary>
    /// Rebuilds the scene from loaded state. It returns false, so that Start deals afresh, when the
    /// saved board is already lost, won or over.
    /// </summary>
    private bool Restore()
    {
        if (MoveCheck(null) == -2 || stateMan.PeaksClear() == 3 || stateMan.state.gameOver) return false;

        Vector2 v = new Vector2();
        // Rows run bottom-up, so when ShouldFaceUp reads the layers of the row below, those layers
        // are already set by this loop.
        for (int tablei = stateMan.state.Table.Count - 1; tablei >= 0 ; tablei--) {
            
            for (int slot = 0; slot < stateMan.state.Table[tablei].Count; slot++)
            {
                CardData cd = stateMan.state.Table[tablei][slot];
                CardController cc = stateMan.GetController(cd);
                cc.collida.enabled = false;
                GetCardPos(ref v, -1, tablei, slot);
                cc.tablePos = v;
                if (stateMan.state.Draw.Contains(cc.data)) {
                    cc.sprite.sortingLayerName = "Draw";
                    v = drawPos;
                    cc.Flip();
                }
                else {
                    cc.sprite.sortingLayerName = "Row" + tablei;
                    // The bottom row is never covered, so its cards are always face-up and
                    // tappable.
                    if (tablei == stateMan.state.Table.Count - 1 || ShouldFaceUp(tablei, slot))
                    {
                        cc.Flip();
                        cc.collida.enabled = true;
                    }
                }
                stateMan.TableObject(tablei, slot).transform.position = v;
            }
        }

        for (int i = 0; i < stateMan.state.deckData.Count; i++)
        {
            CardData cd = stateMan.state.deckData[i];
            CardController cc = stateMan.GetController(cd);
            cc.sprite.sprite = cardback;
            GameObject cg = stateMan.CardObject(cd);
            if (cd.wild)
            {
                cc.collida.enabled = true;
                cc.sprite.sprite = wildSprite;
                v = wildPrefab.transform.position;
            }
            string layer = cc.sprite.sortingLayerName;
            if (stateMan.state.Stock.Contains(cd))
            {
                // Stock order sets sorting order, Count - index, so the first card, the next draw,
                // sorts on top.
                cc.sprite.sortingOrder = stateMan.state.Stock.Count - stateMan.state.Stock.ToList().IndexOf(cd);
                cc.sprite.sortingLayerName = "Stock";
                GetCardPos(ref v, 0);
            }
            else if (stateMan.state.Draw.Contains(cd))
            {
                cc.sprite.sortingOrder = stateMan.state.Draw.Count - stateMan.state.Draw.ToList().IndexOf(cd);
                cc.sprite.sortingLayerName = "Draw";
                v = drawPos;
                cc.Flip();
            }
            // Only cards that the table pass did not place, which still have the Default layer,
            // are moved here; PushStock then spreads the stock.
            if (layer == "Default") cg.transform.position = v;
        }

        PushStock();
        UndoEnabler();

        return true;
    }

    /// <summary>
    /// Deals a new board from deckData: indices 0 to 27 fill the table and the rest go to the
    /// stock. Wild cards are skipped and handled separately.
    /// </summary>
    private void Deal()
    {
        try {
            analyt.LogEvent("game", "deal");
        }
        catch (System.NullReferenceException ex) {
        }
        audioController.Deal();
        gameOverFade.SetActive(false);
        stateMan.state.gameOver = false;
        stateMan.state.Reset();
        GameObject existingWild = stateMan.GetWild();

        bool placedNewWild = false;
        if (existingWild != null)
        {
            // A wild that still sits at its resting spot was never played; it is replaced by a
            // fresh one, while a played wild is simply removed.
            bool used = existingWild.transform.position != wildPrefab.transform.position;
            stateMan.RemoveWild();
            if (!used)
            {
                AddWild();
                placedNewWild = true;
            }
        }
        
        // From level 3 up, when no wild was carried over and a board was finished or a deal used,
        // a bonus button may appear if an ad has loaded.
        if(!placedNewWild && stateMan.CurrentLevel() >= 3) {
            if (stateMan.state.finished > 0 || stateMan.state.deals < 2) {
                bonusControl.ShowAddButtonIfAdLoaded();
            }
        }

        List<CardData> row = new List<CardData>();

        Vector2 v = new Vector2();

        // Closing index of each table row: 0-2 give the 3 peak cards, 3-8 give 6, 9-17 give 9 and
        // 18-27 give 10, for 28 table cards.
        int[] deckCutRows = {2, 8, 17, 27};
        stateMan.state.undos = stateMan.state.stats.defaultUndos;
        Debug.Log("Deal, deck size: " + stateMan.state.deckData.Count);
        for (int i = 0; i < stateMan.state.deckData.Count; i++)
        {
            if (stateMan.state.deckData[i].wild) continue;
            CardController cc = stateMan.GetController(stateMan.state.deckData[i]);
            stateMan.CardObject(stateMan.state.deckData[i]).transform.position = deckPos;
            if (cc.sprite.sprite != cardback)
            {
                cc.collida.enabled = false;
                cc.sprite.sprite = cardback;
            }
            if (i <= deckCutRows.Last())
            {
                
                row.Add(stateMan.state.deckData[i]);

                // Row index is the count of rows closed so far and column is the position within
                // the row being built; for example the first card of row 3 lands at x = -3.5 * 1.4
                // - 1.5 = -6.4.
                GetCardPos(ref v, -1, stateMan.state.Table.Count, row.Count - 1);

                cc.sprite.sortingLayerName = "Row" + stateMan.state.Table.Count;

                if (deckCutRows.Contains(i))
                {
                    stateMan.state.Table.Add(row);
                    row = new List<CardData>();

                }
            }
            else
            {
                v = deckPos;
               
                stateMan.state.AddToStock(stateMan.state.deckData[i]);

                cc.sprite.sortingLayerName = "Stock";
                // Stock cards get sorting orders from 2 upward (index 28 gives 2), so later cards
                // sort above earlier ones.
                cc.sprite.sortingOrder = i - deckCutRows.Last() + 1;
            }
            // Table cards move one after another, 0.05 s apart; all stock cards share the last
            // delay of 28 * 0.05 = 1.4 s.
            float delay = ((i < deckCutRows.Last() + 1) ? i : deckCutRows.Last() + 1) * dealSpeed;
            bool lastrow = cc.sprite.sortingLayerName == "Row3";
            cc.MoveTo(v, delay, lastrow); //Set true for extra animation
            audioController.Slide(delay);
            cc.tablePos = v;
        }
        newDealButton.gameObject.SetActive(false);
        // PushStock and DrawCard wait until the deal animation ends; the automatic draw is the
        // opening move that Undo never removes.
        Invoke("PushStock", 2.0f);
        Invoke("DrawCard", 2.5f);
        stateMan.SaveState();
    }

    private void PeakCardEffect(int point, Vector2 tablePos)
    {
        pointText.SetActive(true);

        pointText.transform.SetParent(canvas.transform, false);
        Vector2 viewportPoint = Camera.main.WorldToViewportPoint(tablePos);
        pointTextRectTransform.anchorMin = viewportPoint;
        pointTextRectTransform.anchorMax = viewportPoint;
        // Font size scales with the points: 500 gives 27, 1000 gives 29 and 5000 gives 45.
        pointTextText.fontSize = (25 + (point / 250));
        pointTextText.text = "+" + point;

        peakClearEffect.transform.position = tablePos;
        peakClearEffect.gameObject.SetActive(true);
        peakClearEffect.Play();

        try {
            analyt.LogEvent("game", "peak_clear");
        }
        catch (System.NullReferenceException ex) {
        }

        Invoke("DisablePointText", 1.5f);
    }
    private void DisablePointText()
    {
        if (pointText.activeInHierarchy) pointText.SetActive(false);
    }

    /// <summary>
    /// Ends the game: sets gameOver, which blocks card input, shows the final score, and sends
    /// achievements and the high score.
    /// </summary>
    private void GameOverFx()
    {
        audioController.GameOver();
        stateMan.state.gameOver = true;

        gameOverFade.SetActive(true);

        stateMan.GameOverStats();

        undoButton.interactable = false;
        gameOverText.SetActive(true);
        removeAdsButton.SetActive(!purchaseMan.HasAdfree());
        gameOverText.transform.SetParent(canvas.transform, false);

        gameOverScoreText.text = trans.GetString("ingame_finalscore") + " " + string.Format("{0:n0}", stateMan.state.score);

        gameServices.AchiProcess(stateMan.state, stateMan.CurrentLevel());
        gameServices.SubmitHiscore(stateMan.state.score);

        if (crossPromoControl.allGood && !purchaseMan.HasAdfree()) crossPromoGO.SetActive(true);
        try {
        analyt.LogEvent("game", "game_over");
        }
        catch (System.NullReferenceException ex) {
        }
    }

    /// <summary>
    /// Marks the board as over so input stops until the scheduled Deal clears gameOver; it may also
    /// show an interstitial or the rating prompt.
    /// </summary>
    private void BoardWonFx()
    {
        boardWonText.SetActive(true);

        stateMan.state.gameOver = true;
        gameOverFade.SetActive(true);

        boardWonText.transform.SetParent(canvas.transform, false);

        Invoke("DisableBoardWon", 1.5f);

        MaybeInterstitial();
        audioController.BoardWin();
        try {
            analyt.LogEvent("game", "board_won");
        }
        catch (System.NullReferenceException ex) {
        }
    }
    private void DisableBoardWon()
    {
        if(boardWonText.activeInHierarchy) boardWonText.SetActive(false);
    }

    /// <summary>
    /// Each level-up permanently raises the default undos by one, gives one extra undo now and adds
    /// a wild card if none exists.
    /// </summary>
    private void LevelUpFx()
    {
        levelupText.SetActive(true);
        levelupTextAnimator.enabled = true;

        levelupText.transform.SetParent(canvas.transform, false);
        audioController.LevelUp();

        string text = trans.GetString("ingame_bonus_undo");
        if (stateMan.GetWild() == null)
        {
            text += "\n" + trans.GetString("ingame_bonus_wild");
            AddWild();
            wildEffect.gameObject.SetActive(true);
            wildEffect.Play();
        }

        levelupBonusText.text = text;
        stateMan.state.stats.defaultUndos += 1;
        stateMan.state.undos += 1;
        Invoke("DisableLevelUp", 1.5f);
        try {
            analyt.LogEvent("game", "level_up", string.Empty, stateMan.CurrentLevel());
        }
        catch (System.NullReferenceException ex) {
        }
    }
    private void DisableLevelUp()
    {
        if (levelupText.activeInHierarchy)
        {
            levelupTextAnimator.enabled = false;
            levelupText.SetActive(false);
        }
    }

    /// <summary>
    /// Returns through vec: a stock slot when stockPos &gt;= 0, otherwise a table slot. Row 0
    /// spreads its 3 cards by 2 extra columns, placing x at -4.9, -0.7 and 3.5. Row 1 adds col / 2
    /// in integer math, grouping its 6 cards in pairs. Each lower row shifts 0.5 further left.
    /// </summary>
    void GetCardPos(ref Vector2 vec, int stockPos = -1, int tableRow = 0, int tableCol = 0)
    {
        if (stockPos >= 0)
        {
            vec.Set(deckPos.x - stockPos * 0.2f, deckPos.y);
        }
        else
        {
            float iPlus = 0f;
            if (tableRow == 0) iPlus = 2f * tableCol;
            else if (tableRow == 1) iPlus = tableCol / 2;
            vec.Set((tableCol - 3.5f + iPlus) * boardCardOffsetHorizontal - 0.50f * tableRow , tableInitialY - tableRow * boardCardOffsetVertical);
        }
    }

    // BONUSES ----------------------
    public void AddWild()
    {
        // Only one wild can exist at a time; later calls just close the bonus offer.
        if (stateMan.GetWild() == null)
        {
            GameObject nWild = Instantiate(wildPrefab);
            stateMan.AddWild(nWild);
            nWild.GetComponentInChildren<Animator>().SetTrigger("WildEnter");
            // Starts the one-second window in which Update ignores taps.
            wildAddedAt = Time.time;
            try {
                analyt.LogEvent("game", "AddWild");
            }
            catch (System.NullReferenceException ex) {
            }
        }
        if (bonusControl.buttonEnabled) bonusControl.ToggleEnabled();
    }
    private float wildAddedAt = 0f;

    //------------- SHARE SCORE ----------
    public void ShareScore()
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), trans.GetString("share_score_title"));
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), string.Format(trans.GetString("share_score_string"), stateMan.state.score) );
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
        try {
            analyt.LogEvent("ui", "share");
        }
        catch (System.NullReferenceException ex) {
        }
    }

    public void LogBonusEvent(string ev)
    {
        try {
            analyt.LogEvent("bonus", ev);
        }
        catch (System.NullReferenceException ex) {
        }
    }
    //----------- HOW TO PAGE
    public void HowToPage()
    {
        Application.OpenURL("https://www.youtube.com/watch?v=nSsDwYfC2SY");
        try {
            analyt.LogEvent("ui", "howto");
        }
        catch (System.NullReferenceException ex) {
        }
    }

    // ADS

    private bool MaybeInterstitial()
    {
        if (purchaseMan.HasAdfree()) return false;
        if (interstitial != null && interstitial.IsLoaded() && Time.time - lastInterShow >= 90.0f)
        {
            interstitial.Show();
            interstitial.LoadAd(new AdRequest.Builder().Build());
            lastInterShow = Time.time;
            return true;
        }
        if (stateMan.state.stats.totalGames > 5 && stateMan.state.finished % 3 == 1)
        {
            rating.ShowRate();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hides the banner now and stores the flag that makes Start skip ad setup on later launches.
    /// </summary>
    void AdsRemoved()
    {
        if (bannerView != null) bannerView.Hide();

        PlayerPrefs.SetInt("megvette", 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The wild reward from the subscription is placed at once, and the bonus question panel is
    /// closed.
    /// </summary>
    void WildSubbed()
    {
        AddWild();
        bonusControl.questionPanel.SetActive(false);
    }
}
