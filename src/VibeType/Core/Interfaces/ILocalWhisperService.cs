/*
 * Extends ITranscriptionService with local model handling: SetModel picks a LocalModelType, while
 * IsModelDownloaded and DownloadModelAsync, with optional integer progress, manage the file at
 * ModelPath.
 */
using VibeType.Core.Enums;

namespace VibeType.Core.Interfaces
{
    public interface ILocalWhisperService : ITranscriptionService
    {
        void SetModel(LocalModelType modelType);
        LocalModelType CurrentModelType { get; }
        string ModelPath { get; }
        string ModelName { get; }
        bool IsModelDownloaded();
        Task DownloadModelAsync(IProgress<int>? progress = null);
        Task<string> TranscribeAudioAsync(string filePath, string? apiKey = null, string? language = null, string? initialPrompt = null);
    }
}
