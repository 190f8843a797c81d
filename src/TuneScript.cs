using UnityEngine;
using TuneSDK;

public class TuneScript : MonoBehaviour
{
	/// <summary>
	/// Counts a session at startup; OnApplicationPause counts the later ones.
	/// </summary>
	void Awake()
	{
		Tune.Init("YOUR_ADVERTISER_ID",
		          "YOUR_CONVERSION_KEY");
		Tune.AutomateIapEventMeasurement (true);
		Tune.MeasureSession ();
	}
	//Since TUNE SDK 3.x.x, "MeasureSession()" must be called in "OnApplicationPause(bool pauseStatus)"
	void OnApplicationPause (bool pauseStatus)
	{
		// False means the app is resuming.
		if (!pauseStatus) {
			Tune.MeasureSession ();
		}
	}
}
