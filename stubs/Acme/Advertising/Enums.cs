// Stands in for Acme.Advertising's enums: ad placements, show results, banner positions.
namespace Acme.Advertising.Enums
{
    public enum Advertise
    {
        Video,
        Interstitial,
        Pause,
        FullScreen,
        Rv,
        REWARD,
        OpenGift,
        CollectorCollectDouble,
        RewardDublon
    }

    // The callers name a full watch four ways: all the same result.
    public enum AdvertiseResult
    {
        Complete,
        Completed = Complete,
        Success = Complete,
        Successfully = Complete,
        Failed,
        Other,
        NotRead,
        LimitsAreReached,
        CallError,
        Skipped
    }
}

namespace Acme.Advertising
{
    public enum BannerPosition
    {
        Top,
        Bottom,
        BotCentral
    }
}
