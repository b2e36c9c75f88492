// Stands in for Unity's Playables and Timeline: a director keeps the asset it plays; its duration comes from the asset's data.
namespace UnityEngine.Playables
{
    public enum DirectorWrapMode { Hold, Loop, None }

    public class PlayableAsset : ScriptableObject
    {
        public double duration;
    }

    public class PlayableDirector : Behaviour
    {
        PlayableAsset _asset;
        public DirectorWrapMode extrapolationMode { get; set; }
        public double duration => _asset ? _asset.duration : 0;

        public void Play(PlayableAsset asset, DirectorWrapMode mode)
        {
            _asset = asset;
            extrapolationMode = mode;
        }
    }
}

namespace UnityEngine.Timeline
{
    public class TimelineAsset : Playables.PlayableAsset { }
}
