// Stands in for Acme.Advertising.Signals.
namespace Acme.Advertising.Signals
{
    public class OnComplete : Zenject.Signal<OnComplete> { }
    public class OnNoAdsObtained : Zenject.Signal<OnNoAdsObtained> { }
}
