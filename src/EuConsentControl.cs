using UnityEngine;

/// <summary>
/// The consent notice, shown at start until the player accepts it.
/// </summary>
public class EuConsentControl : MonoBehaviour
{
	public GameObject theMenu;

	void Start()
	{
		theMenu.SetActive(PlayerPrefs.GetInt("eu_consent", 0) == 0);
	}

	public void Accept()
	{
		theMenu.SetActive(false);
		PlayerPrefs.SetInt("eu_consent", 1);
		PlayerPrefs.Save();
	}

	public void Details()
	{
		Application.OpenURL("PRIVACY_POLICY_URL");
	}
}
