// Stand-in for UnityEngine.Audio.AudioMixerGroup (Unity engine; only the namespace is needed).
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
