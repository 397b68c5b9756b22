/*
 * Shared contract turning an audio file into text, with optional API key, language and prompt.
 */
namespace VibeType.Core.Interfaces
{
    public interface ITranscriptionService
    {
        Task<string> TranscribeAudioAsync(string filePath, string? apiKey = null, string? language = null, string? initialPrompt = null);
    }
}
