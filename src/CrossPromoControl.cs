using UnityEngine;

/// <summary>
/// Offers another game at game over until the player downloads it.
/// </summary>
public class CrossPromoControl : MonoBehaviour
{
	public GameObject crossPromoGO;

	public bool allGood
	{
		get { return PlayerPrefs.GetInt("crosspromo_downloaded", 0) == 0; }
	}

	public void Download()
	{
		Application.OpenURL("CROSSPROMO_STORE_URL");
		PlayerPrefs.SetInt("crosspromo_downloaded", 1);
		PlayerPrefs.Save();
		crossPromoGO.SetActive(false);
	}

	public void No()
	{
		crossPromoGO.SetActive(false);
	}
}
