/*
 * Holds one game's data: counters, the deck list, stock and draw stacks, table rows and the move
 * stack. Only Reset creates the stacks, the table and the move stack, so it must run before their
 * accessors are used. The constructor only supplies stats.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;


[Serializable()]
public class State
{
	public int score = 0;
	public int deals = 2;
	public int undos = 2;
	public bool gameOver = false;
	public int finished = 0;
	public int peaks = 0;
	public int chain = 0;
	public List<CardData> deckData = new List<CardData>();
	Stack<CardData> stock;
	Stack<CardData> draw;
	List<List<CardData>> table;
	public Stack<Move> moves;
	
	public Stats stats;

	public State(Stats stat)
	{
		if (stat == null)
		{
			stats = new Stats();
		}
		else
		{
			stats = stat;
		}
	}

	public int StockSize { get { return stock.Count; } }
	public int DrawSize { get { return draw.Count; } }

	/// <summary>
	/// Replaces the piles with empty ones and shuffles deckData in place; the deck list and its
	/// card objects are kept.
	/// </summary>
	public void Reset()
	{
		this.stock = new Stack<CardData>();
		this.draw = new Stack<CardData>();
		this.table = new List<List<CardData>>();
		this.moves = new Stack<Move>();

		Shuffle(deckData);
	}

	

	public void AddToStock(CardData cd)
	{
		this.stock.Push(cd);
	}

	public CardData TakeFromStock()
	{
		
		return stock.Pop();
	}

	public void AddToDraw(CardData cd)
	{
		this.draw.Push(cd);
	}

	public CardData TakeFromDraw()
	{
		return draw.Pop();
	}

	public Stack<CardData> Stock
	{
		get { return stock; }
	}

	public Stack<CardData> Draw
	{
		get { return draw; }
	}

	public List<List<CardData>> Table
	{
		get { return table; }
	}


	public Move newMove(CardData cd, bool fromStock)
	{
		Move m = new Move();
		m.card = cd;
		m.fromStock = fromStock;
		m.origScore = this.score;
		// Copied so that later changes to the live stats leave the snapshot alone; a shallow copy
		// is enough because Stats holds only ints and bools.
		m.origStats = (Stats) stats.Clone();
		m.turnedOver = new List<CardData>();

		return m;
	}

	// Fisher-Yates shuffle
	private void Shuffle<T>(IList<T> list)
	{
		int n = list.Count;
		while (n > 1)
		{
			n--;
			// Unity's integer Range excludes its max, so k runs from 0 to n and an element may
			// stay where it is.
			int k = UnityEngine.Random.Range(0, n + 1);
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}
	

}
