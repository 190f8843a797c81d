using System;

/// <summary>
/// One card of the deck. Equality stays by reference: the piles resolve their cards against the
/// deck, so each card has one object.
/// </summary>
[Serializable()]
public class CardData
{
	// Spades and Hearts must stay first and last: InitPool walks Spades..Hearts.
	public enum Suit
	{
		Spades,
		Clubs,
		Diamonds,
		Hearts
	}

	public Suit suit;
	public int value;
	public bool wild;

	public override string ToString()
	{
		return wild ? "Wild" : suit + " " + value;
	}
}
