using UnityEngine;

/// <summary>
/// A dialog that slides up and down: the menu and the statistics. The table closes it by
/// triggering "down" on anim itself, so isOut follows the animator's state.
/// </summary>
public class DialogController : MonoBehaviour
{
	public Animator anim;

	public bool isOut
	{
		get { return anim.GetCurrentAnimatorStateInfo(0).IsName("up"); }
	}

	public void Toggle()
	{
		anim.SetTrigger(isOut ? "down" : "up");
	}
}
