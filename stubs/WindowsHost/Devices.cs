// Stand-ins for the devices behind the Windows classes: each prints what the app does to it; the
// host's typed commands raise the tray's and the keyboard's events.
using Microsoft.Extensions.DependencyInjection;
using VibeType.Core.Enums;
using VibeType.Core.Interfaces;
using VibeType.Core.Models;
using VibeType.Core.Services;

namespace VibeType.WindowsHost;

public static class Devices
{
    public static void Add(IServiceCollection services, string? microphoneWav) => services
        .AddSingleton<ITrayIcon, HostTray>().AddSingleton<IGlobalKeyboardHook, HostKeyboard>()
        .AddSingleton<IAudioRecorder>(new HostMicrophone(microphoneWav)).AddSingleton<IInputInjector, HostTargetWindow>()
        .AddSingleton<ISoundService, HostSpeakers>().AddSingleton<ISystemAudioService, HostMixer>()
        .AddSingleton<IAutostartService, HostAutostart>();

    public static void Print(string line) => Console.WriteLine(line);
}

public sealed class HostTray : ITrayIcon
{
    public event EventHandler? Click, DoubleClick, ExitRequested, SettingsRequested, PauseToggled, CheckForUpdatesRequested, NotificationClicked;

    public void SetIcon(DictationState state) => Devices.Print($"tray icon: {state}");
    public void SetTooltip(string text) => Devices.Print($"tray tooltip: {text}");
    public void ShowNotification(string title, string message) => Devices.Print($"notification: {title}: {message}");
    public void Dispose() => Devices.Print("tray icon removed");

    public bool Raise(string command)
    {
        var handler = command switch
        {
            "click" => Click, "settings" => SettingsRequested, "notification" => NotificationClicked,
            "pause" => PauseToggled, "exit" => ExitRequested, _ => null
        };
        handler?.Invoke(this, EventArgs.Empty);
        return handler != null;
    }
}

public sealed class HostKeyboard : IGlobalKeyboardHook
{
    private HotkeyCombo _combo, _secondaryCombo;

    public event EventHandler<bool>? CtrlAltStateChanged, SecondaryHotkeyStateChanged;

    public void SetHotkeyCombo(HotkeyCombo combo) => _combo = combo;
    public void SetSecondaryHotkeyCombo(HotkeyCombo combo) => _secondaryCombo = combo;
    public void Dispose() => Devices.Print("keyboard hook removed");

    public void Press(bool secondary, bool down)
    {
        Devices.Print($"keyboard: {(secondary ? _secondaryCombo : _combo)} {(down ? "down" : "up")}");
        (secondary ? SecondaryHotkeyStateChanged : CtrlAltStateChanged)?.Invoke(this, down);
    }
}

/// <summary>What the microphone hears is the WAV file given on the command line.</summary>
public sealed class HostMicrophone(string? wav) : IAudioRecorder
{
    public string[] GetMicrophones() => ["Stand-in microphone"];
    public void StartRecording(int deviceNumber = 0) => Devices.Print($"microphone {deviceNumber}: recording");

    public Task<string> StopRecordingAsync()
    {
        var path = Path.Combine(Directory.CreateDirectory(Path.Combine(SettingsService.DataFolder, "Recordings")).FullName, $"{DateTime.Now:yyyyMMdd_HHmmss_fff}.wav");
        File.Copy(wav ?? throw new FileNotFoundException("The host was started without a WAV file."), path);
        Devices.Print($"microphone: stopped, {path}");
        return Task.FromResult(path);
    }
}

public sealed class HostTargetWindow : IInputInjector
{
    public Task TypeTextAsync(string text) => Task.Run(() => Devices.Print($"typed: {text}"));
    public Task<string> GetPreviousCharactersAsync(int count) => Task.FromResult(string.Empty);
}

public sealed class HostSpeakers : ISoundService
{
    public void PlayStartSound() => Devices.Print("sound: start cue");
    public void PlayLlmStartSound() => Devices.Print("sound: language model start cue");
    public void PlayStopSound() => Devices.Print("sound: stop cue");
    public void StopPlayback() => Devices.Print("sound: playback stopped");
    public Task PlayAudioFile(string path) => Task.Run(() => Devices.Print($"sound: playing {path}"));
}

public sealed class HostMixer : ISystemAudioService
{
    private readonly List<string> _changed = new();

    public Task<List<AudioDeviceConfig>> GetOutputDevicesAsync() =>
        Task.FromResult(new List<AudioDeviceConfig> { new() { DeviceId = "1", DeviceName = "Speakers" }, new() { DeviceId = "2", DeviceName = "Headphones" } });

    public void ApplyAudioActions(List<AudioDeviceConfig> configs)
    {
        foreach (var config in configs.Where(c => c.Action != AudioAction.None))
        {
            _changed.Add(config.DeviceName);
            Devices.Print($"audio: {config.DeviceName} {config.Action}");
        }
    }

    public void RestoreAudioState()
    {
        _changed.ForEach(name => Devices.Print($"audio: {name} restored"));
        _changed.Clear();
    }
}

public sealed class HostAutostart : IAutostartService
{
    public bool IsAutostartEnabled { get; set; }
}
