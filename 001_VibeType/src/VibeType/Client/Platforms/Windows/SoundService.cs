using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using VibeType.Core.Interfaces;

namespace VibeType.Client.Platforms.Windows;

public class SoundService : ISoundService
{
    private WaveOutEvent? _playback;

    public void PlayStartSound() => PlayTone(880);
    public void PlayLlmStartSound() => PlayTone(1320);
    public void PlayStopSound() => PlayTone(440);

    private static void PlayTone(double frequency)
    {
        var output = new WaveOutEvent();
        output.Init(new SignalGenerator(44100, 1) { Frequency = frequency, Gain = 0.2 }.Take(TimeSpan.FromMilliseconds(120)));
        output.PlaybackStopped += (_, _) => output.Dispose();
        output.Play();
    }

    public async Task PlayAudioFile(string path)
    {
        StopPlayback();
        using var reader = new WaveFileReader(path);
        using var output = _playback = new WaveOutEvent();
        var finished = new TaskCompletionSource();
        output.PlaybackStopped += (_, _) => finished.SetResult();
        output.Init(reader);
        output.Play();
        await finished.Task;
    }

    public void StopPlayback() => _playback?.Stop();
}
