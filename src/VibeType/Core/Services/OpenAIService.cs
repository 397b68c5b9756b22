/*
 * Calls an OpenAI-compatible HTTP API for speech transcription, model listing and chat completion.
 * All three go through SendAsync, which builds the URL from the settings' OpenAIBaseUrl and adds
 * the API key as a bearer token. It turns any non-success status into an HttpRequestException that
 * carries the response body.
 */
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using VibeType.Core.Interfaces;
using VibeType.Core.Models;

namespace VibeType.Core.Services;

public class OpenAIService(ISettingsService settingsService) : IOpenAIService
{
    private static readonly HttpClient Http = new();

    public async Task<string> TranscribeAudioAsync(string filePath, string? apiKey = null, string? language = null, string? initialPrompt = null)
    {
        // Multipart upload of the whole file, read into memory, with the fixed model whisper-1;
        // the language and prompt fields are sent only when given.
        var content = new MultipartFormDataContent
        {
            { new ByteArrayContent(await File.ReadAllBytesAsync(filePath)), "file", Path.GetFileName(filePath) },
            { new StringContent("whisper-1"), "model" }
        };
        if (language != null) content.Add(new StringContent(language), "language");
        if (initialPrompt != null) content.Add(new StringContent(initialPrompt), "prompt");
        using var json = await SendAsync(HttpMethod.Post, "audio/transcriptions", apiKey, content);
        return json.RootElement.GetProperty("text").GetString()!.Trim();
    }

    public async Task<string[]> GetAvailableModelsAsync(string apiKey)
    {
        using var json = await SendAsync(HttpMethod.Get, "models", apiKey, null);
        // Returns every model id in the response's data array, sorted with the default string
        // comparer.
        return json.RootElement.GetProperty("data").EnumerateArray().Select(m => m.GetProperty("id").GetString()!).Order().ToArray();
    }

    public async Task<LlmResult> ProcessTextAsync(string text, string model, string apiKey, string? systemPrompt = null)
    {
        var messages = new List<object>();
        // A blank system prompt is left out, so the request holds only the user message.
        if (!string.IsNullOrWhiteSpace(systemPrompt)) messages.Add(new { role = "system", content = systemPrompt });
        messages.Add(new { role = "user", content = text });
        using var json = await SendAsync(HttpMethod.Post, "chat/completions", apiKey, new StringContent(JsonSerializer.Serialize(new { model, messages }), Encoding.UTF8, "application/json"));
        var root = json.RootElement;
        // Takes the first choice's message text and the total token count from usage.
        return new LlmResult(root.GetProperty("choices")[0].GetProperty("message").GetProperty("content").GetString()!,
            root.GetProperty("usage").GetProperty("total_tokens").GetInt32());
    }

    private async Task<JsonDocument> SendAsync(HttpMethod method, string path, string? apiKey, HttpContent? content)
    {
        // TrimEnd removes a trailing slash, so a base URL ending in /v1/ still yields /v1/models
        // rather than /v1//models.
        using var request = new HttpRequestMessage(method, $"{settingsService.LoadSettings().OpenAIBaseUrl.TrimEnd('/')}/{path}") { Content = content };
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
        using var response = await Http.SendAsync(request);
        var body = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode)
        {
            throw new HttpRequestException($"OpenAI returned {(int)response.StatusCode}: {body}");
        }
        return JsonDocument.Parse(body);
    }
}
