/*
 * Plays each game sound through one AudioSource via Play, which sets the pitch and does nothing
 * while the saved stats have sfx off.
 */
using UnityEngine;

/// <summary>
/// The game's sound effects; none plays while the player has them off.
/// </summary>
public class AudioController : MonoBehaviour
{
	public AudioSource source;
	public StateManager stateMan;

	public AudioClip slideClip;
	public AudioClip putClip;
	public AudioClip peak1Clip;
	public AudioClip peak2Clip;
	public AudioClip dealClip;
	public AudioClip gameOverClip;
	public AudioClip boardWinClip;
	public AudioClip levelUpClip;

	private void Play(AudioClip clip, float pitch = 1f)
	{
		if (!stateMan.state.stats.sfx) return;
		source.pitch = pitch;
		source.PlayOneShot(clip);
	}

	public void Slide(float delay)
	{
		// Invoke calls SlideNow by name after the delay, so renaming that method silently stops
		// the sound.
		Invoke("SlideNow", delay);
	}

	private void SlideNow()
	{
		Play(slideClip);
	}

	/// <summary>The pitch rises with the chain.</summary>
	public void Put(int chain)
	{
		// A chain of 4 plays at pitch 1.2.
		Play(putClip, 1f + 0.05f * chain);
	}

	public void Peak(int peaksCleared)
	{
		// Any count other than 1, zero included, plays the second clip.
		Play(peaksCleared == 1 ? peak1Clip : peak2Clip);
	}

	public void Deal()
	{
		Play(dealClip);
	}

	public void GameOver()
	{
		Play(gameOverClip);
	}

	public void BoardWin()
	{
		Play(boardWinClip);
	}

	public void LevelUp()
	{
		Play(levelUpClip);
	}
}
