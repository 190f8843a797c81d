// Stand-in for the mobile ads plugin: an ad request.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public List<string> TestDevices = new List<string>();

        public class Builder
        {
            /// <summary>
            /// This always returns an empty request; the plugin's builder carries over added
            /// settings.
            /// </summary>
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        TopLeft
    }
}
