using VibeType.Core.Models;
using VibeType.Core.Services;
using VibeType.WindowsHost;

namespace VibeType.Tests;

public class DictationTests : IDisposable
{
    private readonly LocalServer _server = new();
    private readonly StringWriter _output = new();
    private readonly HostKeyboard _keyboard = new();
    private readonly SettingsService _settingsService = new();
    private readonly DictationOrchestrator _orchestrator;
    private readonly Guid _profileId = Guid.NewGuid();

    public DictationTests()
    {
        var wav = Path.Combine(TestData.NewDataFolder(), "..", "speech.wav");
        File.WriteAllBytes(wav, [82, 73, 70, 70]);
        _settingsService.SaveSettings(new AppSettings
        {
            OpenAIApiKey = "key", OpenAIBaseUrl = _server.Url, Language = "en",
            LlmPromptProfiles = [new() { Id = _profileId, Prompt = "Tidy it." }], SelectedProfileId = _profileId
        });
        _server.Answer("/audio/transcriptions", """{"text":" hello world "}""");
        Console.SetOut(_output);
        _orchestrator = new DictationOrchestrator(_keyboard, new HostMicrophone(wav), new OpenAIService(_settingsService), new LocalWhisperService(_settingsService),
            new HostTargetWindow(), new HostTray(), _settingsService, new HostSpeakers(), new HostMixer(), new HistoryService());
        _orchestrator.Initialize();
    }

    public void Dispose() => _server.Dispose();

    private async Task<string> DictateAsync(bool secondary)
    {
        _output.GetStringBuilder().Clear();
        _keyboard.Press(secondary, true);
        _keyboard.Press(secondary, false);
        for (var i = 0; i < 100 && !_output.ToString().Contains("tray icon: Idle"); i++) await Task.Delay(50);
        return _output.ToString();
    }

    [Fact]
    public async Task CloudDictationTypesTheTranscriptAndKeepsTheRecording()
    {
        var output = await DictateAsync(false);

        Assert.Contains("tray icon: Recording", output);
        Assert.Contains("typed: hello world" + Environment.NewLine, output);
        Assert.Contains("name=language", _server.Requests[0]);
        var recording = Assert.Single(await new HistoryService().GetRecordingsAsync());
        Assert.Equal(("hello world", "whisper-1", false), (recording.Transcript, recording.ModelName, recording.IsLocalModel));
        Assert.True(File.Exists(recording.AudioPath));
    }

    [Fact]
    public async Task LanguageModelDictationSendsTheProfilePromptAndKeepsTheTokens()
    {
        _server.Answer("/chat/completions", """{"choices":[{"message":{"content":"Hello, world."}}],"usage":{"total_tokens":12}}""");

        var output = await DictateAsync(true);

        Assert.Contains("typed: Hello, world.", output);
        Assert.Contains("\"system\",\"content\":\"Tidy it.\"", _server.Requests[1]);
        Assert.Equal(12, (await new HistoryService().GetRecordingsAsync())[0].TokensUsed);
    }

    [Fact]
    public async Task PausedHotkeysDoNothing()
    {
        _orchestrator.IsPaused = true;
        Assert.DoesNotContain("microphone", await DictateAsync(false));

        _orchestrator.IsPaused = false;
        Assert.Contains("typed: hello world", await DictateAsync(false));
    }

    [Fact]
    public async Task AFailedTranscriptionNotifiesAndReturnsToIdle()
    {
        _server.Answer("/audio/transcriptions", """{"error":{"message":"Incorrect API key"}}""", 401);

        var output = await DictateAsync(false);

        Assert.Contains("notification: Dictation failed: OpenAI returned 401: {\"error\":{\"message\":\"Incorrect API key\"}}", output);
        Assert.DoesNotContain("typed", output);
        Assert.Empty(await new HistoryService().GetRecordingsAsync());
    }
}
