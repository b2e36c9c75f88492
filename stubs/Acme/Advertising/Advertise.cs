// Stands in for Acme.Advertising's services: rewarded videos, interstitials and banners over the bound providers.
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Advertising.Enums;
using Acme.Advertising.Interfaces;

namespace Acme.Advertising
{
    public class PaidAdvertise
    {
        private readonly IAdvertiseProvider _provider;

        public PaidAdvertise(List<IAdvertiseProvider> providers)
        {
            _provider = providers.First(p => p.Kind == Advertise.Video);
        }

        public void Preload(Advertise placement) => _provider.Preload(placement);

        public AdvertiseResult Show(Advertise placement, Action<AdvertiseResult> onComplete) => _provider.Show(placement, onComplete);
    }

    public class RegularAdvertise
    {
        private readonly IAdvertiseProvider _provider;

        public RegularAdvertise(List<IAdvertiseProvider> providers)
        {
            _provider = providers.First(p => p.Kind == Advertise.Interstitial);
        }

        public void Preload(Advertise placement) => _provider.Preload(placement);

        public void Show(Advertise placement) => _provider.Show(placement, null);
    }

    public class BannerController
    {
        private readonly IBannerProvider _provider;

        public BannerController(IBannerProvider provider)
        {
            _provider = provider;
        }

        public void Show(BannerPosition position) => _provider.Show(position);

        public void Hide() => _provider.Hide();
    }
}
