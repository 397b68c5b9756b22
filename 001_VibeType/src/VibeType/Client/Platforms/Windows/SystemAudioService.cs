using NAudio.CoreAudioApi;
using VibeType.Core.Enums;
using VibeType.Core.Interfaces;
using VibeType.Core.Models;

namespace VibeType.Client.Platforms.Windows;

public class SystemAudioService : ISystemAudioService
{
    private readonly MMDeviceEnumerator _devices = new();
    private readonly List<(AudioEndpointVolume Volume, bool Mute, float Level)> _changed = new();

    public Task<List<AudioDeviceConfig>> GetOutputDevicesAsync() => Task.FromResult(_devices.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active)
        .Select(d => new AudioDeviceConfig { DeviceId = d.ID, DeviceName = d.FriendlyName }).ToList());

    public void ApplyAudioActions(List<AudioDeviceConfig> configs)
    {
        foreach (var config in configs.Where(c => c.Action != AudioAction.None))
        {
            var volume = _devices.GetDevice(config.DeviceId).AudioEndpointVolume;
            _changed.Add((volume, volume.Mute, volume.MasterVolumeLevelScalar));
            if (config.Action == AudioAction.Mute) volume.Mute = true; else volume.MasterVolumeLevelScalar /= 5;
        }
    }

    public void RestoreAudioState()
    {
        foreach (var (volume, mute, level) in _changed)
        {
            volume.MasterVolumeLevelScalar = level;
            volume.Mute = mute;
        }
        _changed.Clear();
    }
}
