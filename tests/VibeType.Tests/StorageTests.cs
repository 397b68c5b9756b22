using VibeType.Core.Enums;
using VibeType.Core.Models;
using VibeType.Core.Services;

namespace VibeType.Tests;

public class StorageTests
{
    [Fact]
    public async Task HistoryKeepsNewestFirstAndDeletesTheAudioWithItsRecording()
    {
        var folder = TestData.NewDataFolder();
        var history = new HistoryService();
        var audio = Path.Combine(Directory.CreateDirectory(folder).FullName, "a.wav");
        File.WriteAllText(audio, "RIFF");
        var older = new RecordingModel { AudioPath = audio, Transcript = "older" };
        await history.AddRecordingAsync(older);
        await history.AddRecordingAsync(new RecordingModel { AudioPath = audio + "2", Transcript = "newer" });
        Assert.Equal(["newer", "older"], (await history.GetRecordingsAsync()).Select(r => r.Transcript));

        await history.DeleteRecordingAsync(older.Id);
        Assert.False(File.Exists(audio));
        Assert.Equal("newer", Assert.Single(await history.GetRecordingsAsync()).Transcript);

        await history.ClearHistoryAsync();
        Assert.Empty(await history.GetRecordingsAsync());
    }

    [Fact]
    public async Task TheLocalModelDownloadsWithRisingProgress()
    {
        TestData.NewDataFolder();
        using var server = new LocalServer();
        server.Answers["/models/ggml-tiny.bin"] = (200, new byte[300_000]);
        var settingsService = new SettingsService();
        settingsService.SaveSettings(new AppSettings { ModelDownloadUrl = server.Url + "models/" });
        var whisper = new LocalWhisperService(settingsService);
        whisper.SetModel(LocalModelType.Tiny);
        var reported = new List<int>();

        await whisper.DownloadModelAsync(new Progress<int>(reported.Add));

        Assert.True(whisper.IsModelDownloaded());
        Assert.Equal(300_000, new FileInfo(whisper.ModelPath).Length);
        await Task.Delay(100);
        Assert.Equal(reported.Order(), reported);
        Assert.Equal(100, reported[^1]);
    }
}
