// Stands in for Acme.Advertising.Mock: an ad plays at once and is watched to the end; a banner is only named.
using System;
using Acme.Advertising.Enums;
using Acme.Advertising.Interfaces;
using UnityEngine;

namespace Acme.Advertising.Mock
{
    public class MockAdvertise : IAdvertiseProvider
    {
        public MockAdvertise(Advertise kind)
        {
            Kind = kind;
        }

        public Advertise Kind { get; }

        public void Preload(Advertise placement)
        {
            Debug.Log($"[Ads] {Kind} preload {placement}");
        }

        public AdvertiseResult Show(Advertise placement, Action<AdvertiseResult> onComplete)
        {
            Debug.Log($"[Ads] {Kind} watched {placement}");
            onComplete?.Invoke(AdvertiseResult.Complete);
            return AdvertiseResult.Complete;
        }
    }

    public class MockBanner : IBannerProvider
    {
        public void Show(BannerPosition position)
        {
            Debug.Log($"[Ads] banner shown {position}");
        }

        public void Hide()
        {
            Debug.Log("[Ads] banner hidden");
        }
    }
}
