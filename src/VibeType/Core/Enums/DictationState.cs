/*
 * Names the four states dictation can be in, from Idle through Paused.
 */
namespace VibeType.Core.Enums
{
    public enum DictationState
    {
        Idle,
        Recording,
        Processing,
        Paused
    }
}
