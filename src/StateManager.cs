/*
 * Owns the live State and maps each card data object to the scene object that shows it. It creates
 * those objects, loads face sprites, and saves and loads progress. On load, stock, draw, table and
 * move entries are resolved to objects already in deckData, so one object serves as the map key
 * everywhere. Saving writes every field to PlayerPrefs and sets save_migrated; LoadState reads the
 * older binary file only while that flag is unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class StateManager : MonoBehaviour
{
	private string saveName;

	public State state;

	

	/// <summary>
	/// Face sprite per non-wild card, filled by LoadCardSprites; an existing entry is overwritten,
	/// not duplicated.
	/// </summary>
	public Dictionary<CardData, Sprite> cardSprites = new Dictionary<CardData, Sprite>();

	/// <summary>
	/// Scene object per card; InitPool, both AddWild overloads and RemoveWild update it together
	/// with deckData.
	/// </summary>
	private Dictionary<CardData, GameObject> cardToGO = new Dictionary<CardData, GameObject>();

	BinaryFormatter bf = new BinaryFormatter();

	void Awake()
	{
		saveName = Application.persistentDataPath + "/save.dat";
	}



	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Builds the deck only when deckData is empty: values 0 to 12 for each suit from Spades
	/// through Hearts in enum order. A deck already restored by a load is kept.
	/// </summary>
	public void InitPool(GameObject cardPrefab, GameObject wildPrefab, Vector2 pos)
	{
		Debug.Log("InitPool");
		if (state.deckData.Count == 0)
		{
			for (CardData.Suit s = CardData.Suit.Spades; s <= CardData.Suit.Hearts; s++)
			{
				for (int v = 0; v < 13; v++)
				{
					CardData cd = new CardData();
					cd.suit = s;
					cd.value = v;

					state.deckData.Add(cd);
				}
			}

		}

		foreach (CardData cd in state.deckData)
		{
			GameObject o;
			// Existing objects are reused, so a repeat call creates no duplicates; new ones use
			// the wild or normal prefab, and the outer and inner controllers get the same data
			// object.
			if (cardToGO.ContainsKey(cd))
			{
				o = cardToGO[cd];
			}
			else
			{
				if ( cd.wild )
				{
					o = GameObject.Instantiate(wildPrefab);
				}
				else
				{
					o = GameObject.Instantiate(cardPrefab);
				}
				
				CardController c = o.GetComponent<CardController>();
				c.data = cd;
				InnerCardControl ic = o.GetComponentInChildren<InnerCardControl>();
				ic.data = cd;
				cardToGO.Add(cd, o);
			}
			
			o.transform.position = pos;

		}

		LoadCardSprites();

	}

	public void LoadCardSprites()
	{
		foreach (CardData cd in state.deckData)
		{
			if (cd.wild) continue;

			// The path is Textures/cards{cardFace}/{suit letter}{value}, e.g. cardFace 2, Hearts,
			// value 0 gives Textures/cards2/h0. If Resources.Load finds nothing, null is stored
			// for that card.
			string path = "Textures/cards" + state.stats.cardFace + "/";
			
			switch (cd.suit)
			{
				case CardData.Suit.Clubs:
					path += 'c';
					break;
				case CardData.Suit.Diamonds:
					path += 'd';
					break;
				case CardData.Suit.Hearts:
					path += 'h';
					break;
				case CardData.Suit.Spades:
					path += 's';
					break;
			}

			path += cd.value;

			Sprite s = Resources.Load<Sprite>(path);
			if (!cardSprites.ContainsKey(cd))
			{
				cardSprites.Add(cd,s);
			}
			else
			{
				cardSprites[cd] = s;
			}
		}
	}

	/// <summary>
	/// The indexer throws KeyNotFoundException when cd has no object.
	/// </summary>
	public CardController GetController(CardData cd)
	{
		return cardToGO[cd].GetComponentInChildren<CardController>();
	}

	/// <summary>
	/// Maps cd to go, replacing any earlier object under that key, and appends cd to deckData.
	/// </summary>
	public void AddWild(GameObject go, CardData cd)
	{
		cardToGO[cd] = go;
		state.deckData.Add(cd);
	}

	/// <summary>
	/// Scans the map for the entry whose value is go; if go is not registered, falls back to the
	/// data on its CardController.
	/// </summary>
	public CardData CardDataFromGameObject(GameObject go)
	{
		for (int i = 0; i < cardToGO.Keys.Count; i++)
		{
			if (cardToGO[cardToGO.Keys.ElementAt(i)] == go)
			{
				return cardToGO.Keys.ElementAt(i);
			}
		}
		return go.GetComponentInChildren<CardController>().data;
	}

	/// <summary>
	/// Peek throws InvalidOperationException on an empty stock; FirstInDraw behaves the same for
	/// the draw pile.
	/// </summary>
	public GameObject FirstInStock
	{
		get { return cardToGO[state.Stock.Peek()];}
	}


	public GameObject FirstInDraw
	{
		get { return cardToGO[state.Draw.Peek()]; }
	}

	public GameObject CardObject(CardData cd)
	{
		return cardToGO[cd];
	}

	public GameObject TableObject(int row, int col)
	{
		return cardToGO[state.Table[row][col]];
	}

	/// <summary>
	/// Stack enumeration runs top to bottom, so index 0 is the top card; DrawObjects uses the same
	/// order.
	/// </summary>
	public List<GameObject> StockObjects
	{
		get
		{
			List<GameObject> gos = new List<GameObject>();
			foreach (CardData cd in state.Stock)
			{
				gos.Add(cardToGO[cd]);
			}
			return gos;
		}
	}

	public List<GameObject> DrawObjects
	{
		get
		{
			List<GameObject> gos = new List<GameObject>();
			foreach (CardData cd in state.Draw)
			{
				gos.Add(cardToGO[cd]);
			}
			return gos;
		}
	}


	/// <summary>
	/// Marks the object's own data wild, stores its position as tablePos, moves its sprite to the
	/// Dragged layer and registers it; Dictionary.Add throws if that data is already a key.
	/// </summary>
	public void AddWild(GameObject wild)
	{

		
		CardController cc = wild.GetComponent<CardController>();
		cc.data.wild = true;
		cc.tablePos = wild.transform.position;
		cc.sprite.sortingLayerName = "Dragged";
		
		state.deckData.Add(cc.data);
		cardToGO.Add(cc.data, wild);

	}

	/// <summary>
	/// Object of the first wild card in deckData order, or null when there is none.
	/// </summary>
	public GameObject GetWild()
	{
		for (int i = 0; i < state.deckData.Count; i++)
		{
			if (state.deckData[i].wild)
			{
				return cardToGO[state.deckData[i]];
			}
		}
		return null;
	}

	/// <summary>
	/// Removes only the first wild card; returning right after RemoveAt avoids walking the shifted
	/// list.
	/// </summary>
	public void RemoveWild()
	{
		for (int i = 0; i < state.deckData.Count; i++)
		{
			if (state.deckData[i].wild)
			{
				Destroy(cardToGO[state.deckData[i]]);
				cardToGO.Remove(state.deckData[i]);
				state.deckData.RemoveAt(i);
				return;
			}
		}
	}

	/// <summary>
	/// Counts first-row table cards now in the draw pile, e.g. three cards with two drawn gives 2;
	/// a missing, empty or null first row gives 0.
	/// </summary>
	public int PeaksClear()
	{
		int count = 0;

		if (state.Table == null || state.Table.Count == 0 || state.Table[0] == null)
		{
			return 0;
		}

		foreach (CardData c in state.Table[0])
		{
			if (state.Draw.Contains(c)) count++;
		}

		return count;
	}


	/// <summary>
	/// Adds this game to lifetime totals, raises bests only when beaten, then saves at once instead
	/// of through the delay in SaveState.
	/// </summary>
	public void GameOverStats()
	{
		state.stats.totalGames++;
		if (state.score > state.stats.bestScore)
		{
			state.stats.bestScore = state.score;
		}

		if (state.peaks > state.stats.bestPeaksPerGame)
		{
			state.stats.bestPeaksPerGame = state.peaks;
		}

		if (state.finished > state.stats.bestBoardsPerGame)
		{
			state.stats.bestBoardsPerGame = state.finished;
		}

		state.stats.totalPeaks += state.peaks;
		state.stats.totalBoards += state.finished;
		SaveStateImmediate();
	}

	/// <summary>
	/// Level is floor(0.1 * sqrt(xp)): xp 399 gives 1, xp 400 gives 2.
	/// </summary>
	public int CurrentLevel()
	{
		return (int) Mathf.Floor(0.1f*Mathf.Sqrt(state.stats.xp));
	}

	/// <summary>
	/// The xp at which curLevel begins, e.g. 2 gives 400, matching CurrentLevel.
	/// </summary>
	public int LevelXPLimit(int curLevel)
	{
		return 100*curLevel*curLevel;
	}

	public void SaveState()
	{
		// Each call schedules its own save one second later, so several calls within a second
		// write several times.
		Invoke("SaveStateImmediate", 1f);
	}

	/// <summary>
	/// Called by name through Invoke, so renaming it breaks SaveState.
	/// </summary>
	private void SaveStateImmediate()
	{
		SaveStateImmediatePrefs();

		if (PlayerPrefs.GetInt("save_migrated", 0) == 0)
		{
			FileStream file = File.Create(saveName);
			bf.Serialize(file, state);
			file.Close();
		}
	}

	/// <summary>
	/// Returns true only when the binary file deserializes or LoadStatePrefs succeeds; once
	/// save_migrated is 1 the binary file is never read.
	/// </summary>
	public bool LoadState()
	{

		if (PlayerPrefs.GetInt("save_migrated", 0) == 0)
		{
			saveName = Application.persistentDataPath + "/save.dat";
			if (File.Exists(saveName))
			{
				try
				{
					BinaryFormatter bf = new BinaryFormatter();
					using FileStream fs = File.Open(saveName, FileMode.Open, FileAccess.Read);

					state = (State)bf.Deserialize(fs);
					fs.Close();

					Debug.Log(state);

					return true;
				}
				catch (Exception e)
				{
					// A failed read is only logged; control falls through to the defaults below
					// and false is returned.
					Debug.Log(e.Message);
				}
			}

			// Leaves state and its stats non-null after a missing or unreadable file.
			if (state == null) state = new State(null);
			if (state.stats == null) state.stats = new Stats();
		}
		else
		{
			return LoadStatePrefs();
		}
		return false;

	}

	/// <summary>
	/// Lists are stored as name.length plus per-index suit, value and wild keys. Stacks go bottom
	/// first: a stock pushed A, B, C gives ToArray C, B, A, reversed to A, B, C, and LoadStatePrefs
	/// pushes them in index order, so C is on top again. The length keys bound reading, so leftover
	/// keys from a longer earlier save are ignored.
	/// </summary>
	private void SaveStateImmediatePrefs()
	{
		SaveStats(state.stats, string.Empty);

		PlayerPrefs.SetInt("save_migrated", 1);
		PlayerPrefs.SetInt("score", state.score);

		PlayerPrefs.SetInt("deals", state.deals);
		PlayerPrefs.SetInt("undos", state.undos);
		PlayerPrefs.SetInt("gameOver", state.gameOver ? 1 : 0);
		PlayerPrefs.SetInt("finished", state.finished);
		PlayerPrefs.SetInt("peaks", state.peaks);
		PlayerPrefs.SetInt("chain", state.chain);

		PlayerPrefs.SetInt("stock.length", state.StockSize);

		CardData[] sarr = state.Stock.ToArray();
		Array.Reverse(sarr);
		for (int s = 0; s < state.StockSize; s++)
		{
			PlayerPrefs.SetInt("stock_" + s + "_suit", (int)sarr[s].suit);
			PlayerPrefs.SetInt("stock_" + s + "_value", sarr[s].value);
			PlayerPrefs.SetInt("stock_" + s + "_wild", sarr[s].wild ? 1 : 0);
			
		}

		PlayerPrefs.SetInt("draw.length", state.DrawSize);
		
		CardData[] darr = state.Draw.ToArray();
		Array.Reverse(darr);
		for (int d = 0; d < state.DrawSize; d++)
		{
			PlayerPrefs.SetInt("draw_" + d + "_suit", (int)darr[d].suit);
			PlayerPrefs.SetInt("draw_" + d+ "_value", darr[d].value);
			PlayerPrefs.SetInt("draw_" + d + "_wild", darr[d].wild ? 1 : 0);
			
		}


		PlayerPrefs.SetInt("deck.length", state.deckData.Count);
		CardData[] deckArr = state.deckData.ToArray();
		for (int d = 0; d < state.deckData.Count; d++)
		{
			PlayerPrefs.SetInt("deck_" + d + "_suit", (int)deckArr[d].suit);
			PlayerPrefs.SetInt("deck_" + d + "_value", deckArr[d].value);
			PlayerPrefs.SetInt("deck_" + d + "_wild", deckArr[d].wild ? 1 : 0);
		}

		PlayerPrefs.SetInt("table.length", state.Table.Count);
		for (int c = 0; c < state.Table.Count; c++)
		{
			PlayerPrefs.SetInt("table_" + c + ".length", state.Table[c].Count);
			CardData[] cds = state.Table[c].ToArray();
			for (int d = 0; d < state.Table[c].Count; d++)
			{
				PlayerPrefs.SetInt("table_" + c + "_" + d + "_suit", (int)cds[d].suit);
				PlayerPrefs.SetInt("table_" + c + "_" + d + "_value", cds[d].value);
				PlayerPrefs.SetInt("table_" + c + "_" + d + "_wild", cds[d].wild ? 1 : 0);
			}
		}

		Move[] moveArr = state.moves.ToArray();
		Array.Reverse(moveArr);
		PlayerPrefs.SetInt("moves.length", state.moves.Count);
		for (int m = 0; m < state.moves.Count; m++)
		{
			PlayerPrefs.SetInt("move_" + m +"_cardValue", moveArr[m].card.value);
			PlayerPrefs.SetInt("move_" + m + "_cardSuit", (int)moveArr[m].card.suit);
			PlayerPrefs.SetInt("move_" + m + "_cardWild", moveArr[m].card.wild ? 1 : 0);
			
			PlayerPrefs.SetInt("move_" + m + "_fromStock", moveArr[m].fromStock ? 1 : 0);
			PlayerPrefs.SetInt("move_" + m + "_origScore", moveArr[m].origScore);

			// Keys such as move_0_origstats.xp keep snapshots apart from the live stats keys.
			SaveStats(moveArr[m].origStats, "move_" + m + "_orig");

			CardData[] co = moveArr[m].turnedOver.ToArray();

			PlayerPrefs.SetInt("move_" + m + "_turnedOver.length", co.Length);
			for (int c = 0; c < co.Length; c++)
			{
				// There is no separator before the index, e.g. move_0_turnedOver1_suit;
				// LoadStatePrefs reads the same form.
				PlayerPrefs.SetInt("move_" + m + "_turnedOver" + c + "_suit", (int)co[c].suit);
				PlayerPrefs.SetInt("move_" + m + "_turnedOver" + c + "_value", co[c].value);
				PlayerPrefs.SetInt("move_" + m + "_turnedOver" + c + "_wild", co[c].wild ? 1 : 0);
			}
		}

		PlayerPrefs.Save();

	}

	/// <summary>
	/// Booleans are stored as 1 or 0; LoadStats must use the same key names.
	/// </summary>
	private void SaveStats(Stats stats, string prefix)
	{
		PlayerPrefs.SetInt(prefix + "stats.totalPeaks", stats.totalPeaks);
		PlayerPrefs.SetInt(prefix + "stats.totalGames", stats.totalGames);
		PlayerPrefs.SetInt(prefix + "stats.totalBoards", stats.totalBoards);
		PlayerPrefs.SetInt(prefix + "stats.bestScore", stats.bestScore);
		PlayerPrefs.SetInt(prefix + "stats.bestBoardsPerGame", stats.bestBoardsPerGame);
		PlayerPrefs.SetInt(prefix + "stats.bestPeaksPerGame", stats.bestPeaksPerGame);
		PlayerPrefs.SetInt(prefix + "stats.longestChain", stats.longestChain);
		PlayerPrefs.SetInt(prefix + "stats.xp", stats.xp);
		PlayerPrefs.SetInt(prefix + "stats.defaultUndos", stats.defaultUndos);
		PlayerPrefs.SetInt(prefix + "stats.doAuthenticate", stats.doAuthenticate ? 1 : 0);
		PlayerPrefs.SetInt(prefix + "stats.sfx", stats.sfx ? 1 : 0);
		PlayerPrefs.SetInt(prefix + "stats.cardFace", stats.cardFace);
		PlayerPrefs.SetInt(prefix + "stats.cardBack", stats.cardBack);
	}

	/// <summary>
	/// Missing keys give 0 for totals and bests, 2 for defaultUndos, cardFace and cardBack, and
	/// false for both flags.
	/// </summary>
	private void LoadStats(Stats stats, string prefix)
	{
		stats.totalPeaks = PlayerPrefs.GetInt(prefix + "stats.totalPeaks", 0);
		stats.totalGames = PlayerPrefs.GetInt(prefix + "stats.totalGames", 0);
		stats.totalBoards = PlayerPrefs.GetInt(prefix + "stats.totalBoards", 0);
		stats.bestScore = PlayerPrefs.GetInt(prefix + "stats.bestScore", 0);
		stats.bestBoardsPerGame = PlayerPrefs.GetInt(prefix + "stats.bestBoardsPerGame", 0);
		stats.bestPeaksPerGame = PlayerPrefs.GetInt(prefix + "stats.bestPeaksPerGame", 0);
		stats.longestChain = PlayerPrefs.GetInt(prefix + "stats.longestChain", 0);
		stats.xp = PlayerPrefs.GetInt(prefix + "stats.xp", 0);
		stats.defaultUndos = PlayerPrefs.GetInt(prefix + "stats.defaultUndos", 2);
		stats.doAuthenticate = PlayerPrefs.GetInt(prefix + "stats.doAuthenticate", 0) == 1;
		stats.sfx = PlayerPrefs.GetInt(prefix + "stats.sfx", 0) == 1;
		stats.cardFace = PlayerPrefs.GetInt(prefix + "stats.cardFace", 2);
		stats.cardBack = PlayerPrefs.GetInt(prefix + "stats.cardBack", 2);
	}


	/// <summary>
	/// A deck.length of 0 means no PlayerPrefs save: returns false with state untouched. Otherwise
	/// state must already exist; its stats are overwritten in place.
	/// </summary>
	public bool LoadStatePrefs()
	{
		int deckSize = PlayerPrefs.GetInt("deck.length", 0);
		if (deckSize == 0)
		{
			return false;
		}

		state.Reset();
		LoadStats(state.stats, string.Empty);

		state.score = PlayerPrefs.GetInt("score", 0);

		state.deals = PlayerPrefs.GetInt("deals", 0);
		state.undos = PlayerPrefs.GetInt("undos", 0);
		state.gameOver = PlayerPrefs.GetInt("gameOver", 0) == 1;
		state.finished = PlayerPrefs.GetInt("finished", 0);
		state.peaks = PlayerPrefs.GetInt("peaks", 0);
		state.chain = PlayerPrefs.GetInt("chain", 0);


		// Deck cards come first so every later entry can be resolved to one of these objects.
		for (int i = 0; i < deckSize; i++)
		{
			CardData cd = new CardData();
			cd.suit = (CardData.Suit)PlayerPrefs.GetInt("deck_" + i + "_suit", 0);
			cd.value = PlayerPrefs.GetInt("deck_" + i + "_value", 0);
			cd.wild = PlayerPrefs.GetInt("deck_" + i + "_wild", 0) == 1;
			state.deckData.Add(cd);
		}

		int stockCount = PlayerPrefs.GetInt("stock.length", 0);
		for (int s = 0; s < stockCount; s++)
		{
			CardData.Suit suit = (CardData.Suit)PlayerPrefs.GetInt("stock_" + s + "_suit", 0);
			int value = PlayerPrefs.GetInt("stock_" + s + "_value", 0);
			bool wild = PlayerPrefs.GetInt("stock_" + s + "_wild", 0) == 1;
			
			// An unmatched card is logged and skipped, so the pile comes back shorter; the draw,
			// table and turned-over entries are handled the same way.
			CardData found = FindCardFromDeck(suit, value, wild);
			if (found != null)
			{
				state.AddToStock(found);
			}
			else
			{
				Debug.LogWarning("Card data null in stock " + s);
			}
		}


		int drawCount = PlayerPrefs.GetInt("draw.length", 0);
		for (int d = 0; d < drawCount; d++)
		{
			CardData.Suit suit = (CardData.Suit) PlayerPrefs.GetInt("draw_" + d + "_suit", 0);
			int value = PlayerPrefs.GetInt("draw_" + d+ "_value", 0);
			bool wild = PlayerPrefs.GetInt("draw_" + d + "_wild", 0) == 1;

			CardData found = FindCardFromDeck(suit, value, wild);
			if (found != null)
			{
				state.AddToDraw(found);
			}
			else
			{
				Debug.LogWarning("Card data null in draw " + d);
			}
		}


		int tableCount = PlayerPrefs.GetInt("table.length", 0);
		for (int t = 0; t < tableCount; t++)
		{
			List<CardData> card = new List<CardData>();

			// There is no default, so a missing key gives 0 and an empty row.
			int tSize = PlayerPrefs.GetInt("table_" + t + ".length");
			for (int c = 0; c < tSize; c++)
			{
				CardData.Suit suit = (CardData.Suit)PlayerPrefs.GetInt("table_" + t + "_" + c + "_suit", 0);
				int value = PlayerPrefs.GetInt("table_" + t + "_" + c + "_value", 0);
				bool wild = PlayerPrefs.GetInt("table_" + t + "_" + c + "_wild", 0) == 1;

				CardData found = FindCardFromDeck(suit, value, wild);
				if (found != null)
				{
					card.Add(found);
				}
				else
				{
					Debug.LogWarning("Card data null in table " + t + ", " + c);
				}
			}
			state.Table.Add(card);
		}

		int moveCount = PlayerPrefs.GetInt("moves.length", 0);
		for (int m = 0; m < moveCount; m++)
		{
			Move move = new Move();

			CardData.Suit cardSuit = (CardData.Suit)PlayerPrefs.GetInt("move_" + m + "_cardSuit", 0);
			int cardValue = PlayerPrefs.GetInt("move_" + m + "_cardValue", 0);
			bool cardWild = PlayerPrefs.GetInt("move_" + m + "_cardWild", 0) == 1;

			// If nothing matches, move.card keeps its default and only a warning is logged.
			CardData cd = FindCardFromDeck(cardSuit, cardValue, cardWild);

			if (cd != null)
			{
				move.card = cd;
			}
			else
			{
				Debug.LogWarning("Card data null in move " + m);
			}

			move.fromStock = PlayerPrefs.GetInt("move_" + m + "_fromStock", 0) == 1;
			move.origScore = PlayerPrefs.GetInt("move_" + m + "_origScore", 0);

			move.origStats = new Stats();

			LoadStats(move.origStats, "move_" + m + "_orig");

			List<CardData> co = new List<CardData>();
			int turnedOverLen = PlayerPrefs.GetInt("move_" + m + "_turnedOver.length");
			for (int c = 0; c < turnedOverLen; c++)
			{
				cardSuit = (CardData.Suit)PlayerPrefs.GetInt("move_" + m + "_turnedOver" + c + "_suit", 0);
				cardValue = PlayerPrefs.GetInt("move_" + m + "_turnedOver" + c + "_value", 0);
				cardWild = PlayerPrefs.GetInt("move_" + m + "_turnedOver" + c + "_wild", 0) == 1;

				cd = FindCardFromDeck(cardSuit, cardValue, cardWild);
				if (cd != null)
				{
					co.Add(cd);
				}
				else
				{
					Debug.LogWarning("Card data null in move turn over " + m + ", " + c);
				}
			}
			move.turnedOver = co;

			// Moves were saved oldest first, so this order leaves the latest on top.
			state.moves.Push(move);
			
		}
		
		return true;
	}

//to keep consistent references
	private CardData FindCardFromDeck( CardData.Suit s, int v, bool w)
	{
		foreach (CardData cd in state.deckData)
		{
			if (cd.suit == s && cd.value == v && cd.wild == w)
			{
				return cd;
			}
		}
		return null;
	}


}
