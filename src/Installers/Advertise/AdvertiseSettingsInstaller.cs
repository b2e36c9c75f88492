/*
 * An asset made from the Advertise/Settings menu. It binds its inspector-set video and
 * interstitial settings as instances, so classes that ask for those settings types receive these
 * objects.
 */
using Acme.Ad;
using UnityEngine;
using Zenject;

namespace Installers
{
    [CreateAssetMenu(fileName = "AdvertiseSettings", menuName = "Advertise/Settings")]
    public class AdvertiseSettingsInstaller : ScriptableObjectInstaller<AdvertiseSettingsInstaller>
    {
        [SerializeField] private Acme.Ad.AdVideoProvider.Settings _videoSettings;
        [SerializeField] private Acme.Ad.AdInterstitialProvider.Settings _interstitialSettings;
        public override void InstallBindings()
        {
            Container.BindInstance<AdVideoProvider.Settings>(_videoSettings);
            Container.BindInstance<AdInterstitialProvider.Settings>(_interstitialSettings);
        }
    }
}
