// Stand-in for Unity's UnityEngine.SocialPlatforms namespace (imported by src, no member used).
namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform { }
}
