// Stands in for Acme.Advertising.Interfaces: the ad, banner and no-ads providers.
using System;
using Acme.Advertising.Enums;

namespace Acme.Advertising.Interfaces
{
    public interface IAdvertiseProvider
    {
        Advertise Kind { get; }
        void Preload(Advertise placement);
        AdvertiseResult Show(Advertise placement, Action<AdvertiseResult> onComplete);
    }

    public interface IBannerProvider
    {
        void Show(BannerPosition position);
        void Hide();
    }

    public interface INoAdsStatus
    {
        bool HasNoAds { get; }
    }
}
