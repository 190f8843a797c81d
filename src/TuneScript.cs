using UnityEngine;
using TuneSDK;

public class TuneScript : MonoBehaviour
{
	/// <summary>
	/// Sets up the SDK; OnApplicationPause(false), which follows Awake, counts each session.
	/// </summary>
	void Awake()
	{
		Tune.Init("YOUR_ADVERTISER_ID",
		          "YOUR_CONVERSION_KEY");
		Tune.AutomateIapEventMeasurement (true);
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
