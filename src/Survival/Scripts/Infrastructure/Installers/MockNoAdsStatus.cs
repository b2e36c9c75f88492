using Acme.Advertising.Interfaces;
using Zenject;

namespace Installers
{
    /// <summary>
    /// A stand-alone no-ads flag. It starts false and is changed only by On, Off and Toggle.
    /// </summary>
    public class MockNoAdsStatus : INoAdsStatus
    {
        [Inject]
        public MockNoAdsStatus()
        {
        }
        
        public bool HasNoAds { get; private set; }
        public void On() => HasNoAds = true;
        public void Off() => HasNoAds = false;
        public void Toggle() => HasNoAds = !HasNoAds;
    }
}
