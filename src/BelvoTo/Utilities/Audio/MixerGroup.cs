/*
 * Declares four mixer groups, numbered 0 to 3 in the order listed, with Master as 0.
 */
using UnityEngine.Audio;

namespace BelvoTo.Utilities.Audio
{
    public enum MixerGroup
    {
        Master,
        Music,
        SFX,
        Other
    }
}
