using UnityEngine;

/// <summary>
/// Sits on the card's inner child, the one with the Animator.
/// </summary>
public class InnerCardControl : MonoBehaviour
{
	public CardData data;
}
