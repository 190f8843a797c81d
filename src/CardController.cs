using UnityEngine;

/// <summary>
/// The card on the table: taps, flips and travel. A prefab holds no scene references, so it finds
/// the table and the state manager itself.
/// </summary>
public class CardController : MonoBehaviour
{
	public CardData data = new CardData();
	public Vector2 tablePos;
	public SpriteRenderer sprite;
	public Animator anim;
	public BoxCollider2D collida;

	// The face shows when the flip animation is half way.
	private const float flipHalfTime = 0.15f;

	private TableController table;
	private StateManager stateMan;

	private bool moving;
	private bool flipOnArrival;
	private float moveStart;
	private Vector3? moveFrom;
	private Vector2 moveTarget;

	void Awake()
	{
		table = FindObjectOfType<TableController>();
		stateMan = FindObjectOfType<StateManager>();
	}

	void Update()
	{
		if (!moving || Time.time < moveStart) return;
		if (moveFrom == null) moveFrom = transform.position;
		// The travel takes table.animSpeed / 2 seconds: 0.4 s at the default 0.8.
		float t = (Time.time - moveStart) / (table.animSpeed * 0.5f);
		transform.position = Vector3.Lerp(moveFrom.Value, moveTarget, t);
		if (t >= 1f)
		{
			moving = false;
			if (flipOnArrival) Flip();
		}
	}

	public void Tapped()
	{
		if (table.IsNextDraw(gameObject))
		{
			table.DrawCard();
		}
		else
		{
			table.CardClicked(gameObject);
		}
	}

	/// <summary>
	/// Turns the card face up: it can be tapped at once, and its face shows a moment later.
	/// </summary>
	public void Flip()
	{
		collida.enabled = true;
		anim.SetTrigger("Flip");
		Invoke("ShowFace", flipHalfTime);
	}

	private void ShowFace()
	{
		sprite.sprite = data.wild ? table.wildSprite : stateMan.cardSprites[data];
	}

	public void MoveTo(Vector2 target, float delay = 0f, bool flip = false)
	{
		moving = true;
		flipOnArrival = flip;
		moveStart = Time.time + delay;
		moveTarget = target;
		moveFrom = null;
	}
}
