/*
 * Transcribes audio files, lists the models available to an API key, and runs text through a
 * model, returning an LlmResult.
 */
using VibeType.Core.Models;

namespace VibeType.Core.Interfaces
{
    public interface IOpenAIService
    {
        Task<string> TranscribeAudioAsync(string filePath, string? apiKey = null, string? language = null, string? initialPrompt = null);
        Task<string[]> GetAvailableModelsAsync(string apiKey);
        Task<LlmResult> ProcessTextAsync(string text, string model, string apiKey, string? systemPrompt = null);
    }
}
