// Stands in for Acme.Ad: the ad SDK component and its providers' settings.
using System;
using UnityEngine;

namespace Acme.Ad
{
    public class AdSdk : MonoBehaviour
    {
    }

    public class AdVideoProvider
    {
        [Serializable]
        public class Settings
        {
        }
    }

    public class AdInterstitialProvider
    {
        [Serializable]
        public class Settings
        {
        }
    }
}
