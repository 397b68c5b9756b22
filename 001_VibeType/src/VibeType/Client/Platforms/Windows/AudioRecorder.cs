using NAudio.Wave;
using VibeType.Core.Interfaces;
using VibeType.Core.Services;

namespace VibeType.Client.Platforms.Windows;

public class AudioRecorder : IAudioRecorder
{
    private WaveInEvent? _waveIn;
    private Task<string>? _file;

    public string[] GetMicrophones() =>
        Enumerable.Range(0, WaveInEvent.DeviceCount).Select(n => WaveInEvent.GetCapabilities(n).ProductName).ToArray();

    public void StartRecording(int deviceNumber = 0)
    {
        var path = Path.Combine(Directory.CreateDirectory(Path.Combine(SettingsService.DataFolder, "Recordings")).FullName, $"{DateTime.Now:yyyyMMdd_HHmmss}.wav");
        var waveIn = _waveIn = new WaveInEvent { DeviceNumber = deviceNumber, WaveFormat = new WaveFormat(16000, 16, 1) };
        var writer = new WaveFileWriter(path, waveIn.WaveFormat);
        var closed = new TaskCompletionSource<string>();
        _file = closed.Task;
        waveIn.DataAvailable += (_, e) => writer.Write(e.Buffer, 0, e.BytesRecorded);
        waveIn.RecordingStopped += (_, _) =>
        {
            writer.Dispose();
            waveIn.Dispose();
            closed.SetResult(path);
        };
        waveIn.StartRecording();
    }

    public Task<string> StopRecordingAsync()
    {
        _waveIn!.StopRecording();
        return _file!;
    }
}
