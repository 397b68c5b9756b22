/*
 * Lists output devices as AudioDeviceConfig items, applies each item's action, and restores the
 * earlier audio state.
 */
using VibeType.Core.Models;

namespace VibeType.Core.Interfaces
{
    public interface ISystemAudioService
    {
        Task<List<AudioDeviceConfig>> GetOutputDevicesAsync();
        void ApplyAudioActions(List<AudioDeviceConfig> configs);
        void RestoreAudioState();
    }
}
