/*
 * One played card, whether it came from the stock, the cards it turned over, and the score and
 * stats before it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[Serializable()]
public struct Move
{
	public CardData card;
	public bool fromStock;
	public List<CardData> turnedOver;
	public int origScore;
	public Stats origStats;

	public override string ToString()
	{
		return card.ToString() + " " + fromStock;
	}
}
