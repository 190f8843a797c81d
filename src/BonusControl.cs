/*
 * Start subscribes to the shared rewarded video and loads one. The bonus button appears once a
 * video is loaded, Yes shows the video, and the reward adds a wild card, closes the question and
 * loads the next video.
 */
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Offers a wild card for watching a rewarded video.
/// </summary>
public class BonusControl : MonoBehaviour
{
	public GameObject bonusButton;
	public GameObject questionPanel;
	public TableController table;

	public bool buttonEnabled;

	void Start()
	{
		RewardBasedVideoAd.Instance.OnAdRewarded += HandleRewarded;
		LoadVideo();
	}

	void OnDestroy()
	{
		// The ad instance is static, so the handler is removed here; otherwise it would keep
		// calling into a destroyed component.
		RewardBasedVideoAd.Instance.OnAdRewarded -= HandleRewarded;
	}

	private void LoadVideo()
	{
		RewardBasedVideoAd.Instance.LoadAd(new AdRequest.Builder().Build(), "ADMOB_REWARDED_AD_UNIT_ID");
	}

	public void ShowAddButtonIfAdLoaded()
	{
		// The flag guard keeps a second call from toggling the button back off.
		if (!buttonEnabled && RewardBasedVideoAd.Instance.IsLoaded())
		{
			ToggleEnabled();
			table.LogBonusEvent("button shown");
		}
	}

	public void ToggleEnabled()
	{
		buttonEnabled = !buttonEnabled;
		bonusButton.SetActive(buttonEnabled);
	}

	public void OpenQuestion()
	{
		questionPanel.SetActive(true);
		table.LogBonusEvent("question");
	}

	public void Yes()
	{
		table.LogBonusEvent("yes");
		RewardBasedVideoAd.Instance.Show();
	}

	public void No()
	{
		questionPanel.SetActive(false);
		table.LogBonusEvent("no");
	}

	private void HandleRewarded(object sender, Reward reward)
	{
		table.LogBonusEvent("rewarded");
		table.AddWild();
		questionPanel.SetActive(false);
		LoadVideo();
	}
}
