/*
 * Lists what can be done to an output device: nothing, mute, or dim.
 */
namespace VibeType.Core.Enums
{
    public enum AudioAction
    {
        None,
        Mute,
        Dim
    }
}
