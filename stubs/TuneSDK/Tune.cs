// Stand-in for the attribution SDK: each call is logged, and the sessions measured are counted.
using UnityEngine;

namespace TuneSDK
{
    public static class Tune
    {
        public static int SessionsMeasured;

        public static void Init(string advertiserId, string conversionKey)
        {
            Debug.Log("Tune init " + advertiserId);
        }

        public static void AutomateIapEventMeasurement(bool automate)
        {
            Debug.Log("Tune automate IAP " + automate);
        }

        public static void MeasureSession()
        {
            SessionsMeasured++;
            Debug.Log("Tune session " + SessionsMeasured);
        }
    }
}
