// Stand-ins for the devices behind the Windows classes: each prints the calls the app makes to it.
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using VibeType.Core.Interfaces;
using VibeType.Core.Models;
using VibeType.Core.Services;

namespace VibeType.WindowsHost;

public class Devices : DispatchProxy
{
    private readonly Dictionary<string, Delegate?> _events = new();

    public static void Add(IServiceCollection services, string? microphoneWav) => services
        .AddSingleton(Create<ITrayIcon, Devices>()).AddSingleton(Create<IGlobalKeyboardHook, Devices>())
        .AddSingleton(Create<IInputInjector, Devices>()).AddSingleton(Create<ISoundService, Devices>())
        .AddSingleton<IAudioRecorder>(new HostMicrophone(microphoneWav)).AddSingleton<ISystemAudioService, HostMixer>()
        .AddSingleton<IAutostartService, HostAutostart>();

    public static void Print(string line) => Console.WriteLine(line);

    public void Raise(string name, object arg) => _events.GetValueOrDefault(name)?.DynamicInvoke(this, arg);

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        if (method!.IsSpecialName)
        {
            // Only add accessors are kept, and remove calls are ignored, so handlers stay
            // attached; with a C# event, -= detaches them.
            if (method.Name.StartsWith("add_")) _events[method.Name[4..]] = Delegate.Combine(_events.GetValueOrDefault(method.Name[4..]), (Delegate)args![0]!);
            return null;
        }
        Print($"{method.DeclaringType!.Name[1..]}.{method.Name}({string.Join(", ", args!)})");
        return method.ReturnType == typeof(Task) ? Task.CompletedTask : null;
    }
}

public class HostMicrophone(string? wav) : IAudioRecorder
{
    public string[] GetMicrophones() => ["Stand-in microphone"];
    public void StartRecording(int deviceNumber = 0) => Devices.Print($"AudioRecorder.StartRecording({deviceNumber})");

    public Task<string> StopRecordingAsync()
    {
        var path = Path.Combine(Directory.CreateDirectory(Path.Combine(SettingsService.DataFolder, "Recordings")).FullName, $"{Guid.NewGuid()}.wav");
        File.Copy(wav ?? throw new FileNotFoundException("The host was started without a WAV file."), path);
        return Task.FromResult(path);
    }
}

public class HostMixer : ISystemAudioService
{
    public Task<List<AudioDeviceConfig>> GetOutputDevicesAsync() =>
        Task.FromResult(new List<AudioDeviceConfig> { new() { DeviceId = "1", DeviceName = "Speakers" }, new() { DeviceId = "2", DeviceName = "Headphones" } });

    public void ApplyAudioActions(List<AudioDeviceConfig> configs) =>
        Devices.Print($"SystemAudio.ApplyAudioActions({string.Join(", ", configs.Select(c => $"{c.DeviceName} {c.Action}"))})");

    public void RestoreAudioState() => Devices.Print("SystemAudio.RestoreAudioState()");
}

public class HostAutostart : IAutostartService
{
    public bool IsAutostartEnabled { get; set; }
}
