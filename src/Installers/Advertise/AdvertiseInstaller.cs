/*
 * Wires the advertising services with mock implementations. It declares the signals and the signal
 * manager, binds a mock no-ads status and mock providers, then binds the banner and both advertise
 * controllers as singletons under their interfaces and concrete types.
 */
using Acme.Ad;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Advertising.Interfaces;
using Acme.Advertising.Mock;
using Acme.Advertising.Signals;
using UnityEngine;
using Zenject;

namespace Installers
{
    public class AdvertiseInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            InstallSignals();

            Container.Bind<INoAdsStatus>().To<MockNoAdsStatus>().AsSingle();
            
            InstallProviders();

            Container.BindInterfacesAndSelfTo<BannerController>().AsSingle();
            Container.BindInterfacesAndSelfTo<PaidAdvertise>().AsSingle();
            Container.BindInterfacesAndSelfTo<RegularAdvertise>().AsSingle();
        }

        private void InstallProviders()
        {
            // Two instances are bound to the same IAdvertiseProvider contract, one per ad kind, so
            // consumers can inject them as a list.
            Container.Bind<IAdvertiseProvider>()
                .FromInstance(new MockAdvertise(Advertise.Interstitial))
                .AsTransient();

            Container.Bind<IAdvertiseProvider>()
                .FromInstance(new MockAdvertise(Advertise.Video))
                .AsTransient();

            Container.Bind<IBannerProvider>()
                .To<MockBanner>().AsSingle();
        }

        private void InstallSignals()
        {
            Container.Bind<SignalManager>().AsSingle();
            Container.DeclareSignal<OnComplete>();
            Container.DeclareSignal<OnNoAdsObtained>();

        }
    }
}
