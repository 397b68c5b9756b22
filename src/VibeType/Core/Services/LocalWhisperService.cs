/*
 * Transcribes audio files on the machine with Whisper.net, using a ggml model file kept under
 * Models in the data folder. SetModel picks which file ModelName and ModelPath refer to.
 * DownloadModelAsync fetches that file from the configured base URL, and TranscribeAudioAsync
 * loads it anew for each call.
 */
using System.Text;
using VibeType.Core.Enums;
using VibeType.Core.Interfaces;
using Whisper.net;

namespace VibeType.Core.Services;

public class LocalWhisperService(ISettingsService settingsService) : ILocalWhisperService
{
    private static readonly HttpClient Http = new();

    public LocalModelType CurrentModelType { get; private set; }

    /// <summary>
    /// Any model type not listed maps to the distil large v3 file.
    /// </summary>
    public string ModelName => CurrentModelType switch
    {
        LocalModelType.Tiny => "ggml-tiny.bin",
        LocalModelType.Base => "ggml-base.bin",
        LocalModelType.Small => "ggml-small.bin",
        LocalModelType.Medium => "ggml-medium.bin",
        LocalModelType.LargeV3 => "ggml-large-v3.bin",
        LocalModelType.DistilMediumEn => "ggml-distil-medium.en.bin",
        _ => "ggml-distil-large-v3.bin"
    };

    public string ModelPath => Path.Combine(SettingsService.DataFolder, "Models", ModelName);

    public void SetModel(LocalModelType modelType) => CurrentModelType = modelType;

    public bool IsModelDownloaded() => File.Exists(ModelPath);

    public async Task DownloadModelAsync(IProgress<int>? progress = null)
    {
        // The model name is appended directly to ModelDownloadUrl, so the URL needs its trailing
        // slash; completing at the headers lets the body stream to disk instead of being buffered
        // whole.
        using var response = await Http.GetAsync(settingsService.LoadSettings().ModelDownloadUrl + ModelName, HttpCompletionOption.ResponseHeadersRead);
        response.EnsureSuccessStatusCode();
        var total = response.Content.Headers.ContentLength ?? 0;
        Directory.CreateDirectory(Path.GetDirectoryName(ModelPath)!);
        await using var source = await response.Content.ReadAsStreamAsync();
        await using var target = File.Create(ModelPath);
        var buffer = new byte[81920];
        long done = 0;
        int read;
        while ((read = await source.ReadAsync(buffer)) > 0)
        {
            await target.WriteAsync(buffer.AsMemory(0, read));
            done += read;
            // Progress is reported only when the server sends a length; for example, 41943040 of
            // 167772160 bytes gives 4194304000 / 167772160 = 25.
            if (total > 0) progress?.Report((int)(done * 100 / total));
        }
    }

    public async Task<string> TranscribeAudioAsync(string filePath, string? apiKey = null, string? language = null, string? initialPrompt = null)
    {
        using var factory = WhisperFactory.FromPath(ModelPath);
        // A null language becomes auto-detection; the apiKey argument is not used here.
        var builder = factory.CreateBuilder().WithLanguage(language ?? "auto");
        if (initialPrompt != null) builder = builder.WithPrompt(initialPrompt);
        await using var processor = builder.Build();
        await using var audio = File.OpenRead(filePath);
        var text = new StringBuilder();
        await foreach (var segment in processor.ProcessAsync(audio))
        {
            text.Append(segment.Text);
        }
        return text.ToString().Trim();
    }
}
