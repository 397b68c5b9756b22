/*
 * Drives the running host end to end: the app and settings windows, dictation through the keyboard
 * hook, the settings view model, and update checks. Each test class reaches services through
 * TestHost and steers the app by raising events on Devices. It then asserts on what Devices prints
 * into TestHost.Output, on the requests a LocalServer recorded, or on what the services return.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using VibeType.Client.Services;
using VibeType.Core.Enums;
using VibeType.Core.Interfaces;
using VibeType.Core.Models;
using VibeType.Core.Services;
using VibeType.Core.ViewModels;
using VibeType.WindowsHost;

namespace VibeType.Tests;

public class AppTests
{
    [Fact]
    public async Task FirstStartOpensOneSettingsWindowThatClosingOnlyHides()
    {
        // The second window is taken as the settings window that first start opens; its version
        // label and screen position are checked together as one tuple.
        var tray = (Devices)TestHost.Get<ITrayIcon>();
        var windows = await MainThread.InvokeOnMainThreadAsync(() => Application.Current!.Windows.ToList());
        var appWindow = ((Microsoft.UI.Xaml.Window)windows[1].Handler!.PlatformView!).AppWindow;
        Assert.Equal(("Version 1.0.0", new(535, 170)), (windows[1].Page!.FindByName<Label>("VersionText").Text, appWindow.Position));

        // RequestClose must leave the window hidden rather than closed, so the tray's
        // SettingsRequested event can show the same window again and the window count stays at
        // two.
        await MainThread.InvokeOnMainThreadAsync(appWindow.RequestClose);
        Assert.False(appWindow.IsVisible);
        await MainThread.InvokeOnMainThreadAsync(() => tray.Raise("SettingsRequested", EventArgs.Empty));
        Assert.True(appWindow.IsVisible);
        Assert.Equal(2, await MainThread.InvokeOnMainThreadAsync(() => Application.Current!.Windows.Count));

        // Resolving a SettingsPage while AppContext.BaseDirectory reports /proc/ fails this step
        // only if construction throws; the data is set back to null afterwards so the property
        // falls back to the real base directory for later tests.
        AppContext.SetData("APP_CONTEXT_BASE_DIRECTORY", "/proc/");
        await MainThread.InvokeOnMainThreadAsync(TestHost.Get<Client.Views.SettingsPage>);
        AppContext.SetData("APP_CONTEXT_BASE_DIRECTORY", null);
    }

    [Fact]
    public void MainPageCountsClicksAndAnnouncesThem()
    {
        // The result is discarded: the call only makes sure the host has started, which also
        // points Console output at TestHost.Output so the announcement below can be found there.
        TestHost.Get<ITrayIcon>();
        var button = new Client.MainPage().FindByName<Button>("CounterBtn");
        ((IButton)button).Clicked();
        ((IButton)button).Clicked();
        Assert.Equal("Clicked 2 times", button.Text);
        Assert.Contains("SemanticScreenReader.Announce(Clicked 2 times)", TestHost.Output.ToString());
    }
}

/// <summary>
/// xUnit builds a new instance for each test, so every test gets its own LocalServer, an empty
/// Requests list and a fresh data folder whose settings point OpenAI calls at that server and
/// select the one prompt profile.
/// </summary>
public class DictationTests : IDisposable
{
    private readonly Devices _keyboard = (Devices)TestHost.Get<IGlobalKeyboardHook>();
    private readonly LocalServer _server = new();

    public DictationTests()
    {
        TestHost.NewDataFolder();
        var profile = new LlmPromptProfile { Prompt = "Tidy it." };
        TestHost.Get<ISettingsService>().SaveSettings(new() { OpenAIBaseUrl = _server.Url, LlmPromptProfiles = [profile], SelectedProfileId = profile.Id });
        // The transcript is padded with spaces; the typed text checked below is the trimmed hello
        // world.
        _server.Answer("/audio/transcriptions", """{"text":" hello world "}""");
    }

    public void Dispose() => _server.Dispose();

    /// <summary>
    /// Clears earlier output, presses and releases the hotkey, then polls every 50 ms, up to 100
    /// times or about 5 seconds, until the icon returns to Idle; on timeout it still returns the
    /// output, so the caller's assertions fail instead.
    /// </summary>
    private async Task<string> DictateAsync(string hotkey = "CtrlAltStateChanged")
    {
        TestHost.Output.GetStringBuilder().Clear();
        _keyboard.Raise(hotkey, true);
        _keyboard.Raise(hotkey, false);
        for (var i = 0; i < 100 && !TestHost.Output.ToString().Contains("SetIcon(Idle)"); i++) await Task.Delay(50);
        return TestHost.Output.ToString();
    }

    [Fact]
    public async Task ADictationIsTypedAndKeptButNotWhilePaused()
    {
        var orchestrator = TestHost.Get<DictationOrchestrator>();
        // The press happens while paused and is never released; unpausing afterwards must not
        // start a recording late, which the absent StartRecording line shows.
        orchestrator.IsPaused = true;
        TestHost.Output.GetStringBuilder().Clear();
        _keyboard.Raise("CtrlAltStateChanged", true);
        orchestrator.IsPaused = false;
        Assert.DoesNotContain("StartRecording", TestHost.Output.ToString());

        var output = await DictateAsync();

        Assert.Contains("SetIcon(Recording)", output);
        Assert.Contains("TypeTextAsync(hello world)", output);
        var recording = Assert.Single(await TestHost.Get<IHistoryService>().GetRecordingsAsync());
        // The single saved recording names the cloud model, is not marked local, and still has its
        // audio file on disk.
        Assert.Equal(("whisper-1", false, true), (recording.ModelName, recording.IsLocalModel, File.Exists(recording.AudioPath)));
    }

    [Fact]
    public async Task TheLanguageModelGetsTheProfilePromptAndItsTokensAreKept()
    {
        _server.Answer("/chat/completions", """{"choices":[{"message":{"content":"Hello, world."}}],"usage":{"total_tokens":12}}""");

        // The secondary hotkey adds the chat step; Requests[1] is the second body this server
        // received, after the transcription upload at index 0, and must carry the profile prompt
        // as the system message.
        Assert.Contains("TypeTextAsync(Hello, world.)", await DictateAsync("SecondaryHotkeyStateChanged"));
        Assert.Contains("\"system\",\"content\":\"Tidy it.\"", _server.Requests[1]);
        // 12 comes from usage.total_tokens in the chat answer above.
        Assert.Equal(12, (await TestHost.Get<IHistoryService>().GetRecordingsAsync())[0].TokensUsed);
    }

    [Fact]
    public async Task AFailedTranscriptionIsNotifiedAndTheStateReturnsToIdle()
    {
        // A 401 replaces the constructor's answer; the notification must quote the status and the
        // body, and no recording is saved.
        _server.Answer("/audio/transcriptions", """{"error":"Incorrect API key"}""", 401);

        Assert.Contains("ShowNotification(Dictation failed, OpenAI returned 401: {\"error\":\"Incorrect API key\"})", await DictateAsync());
        Assert.Empty(await TestHost.Get<IHistoryService>().GetRecordingsAsync());
    }
}

public class SettingsTests : IDisposable
{
    /// <summary>
    /// Field initializers run in this order: if the host is not running yet, resolving the service
    /// starts it, and its own NewDataFolder call changes XDG_DATA_HOME, so creating _folder
    /// afterwards keeps it the folder in use.
    /// </summary>
    private readonly ISettingsService _settingsService = TestHost.Get<ISettingsService>();
    private readonly string _folder = TestHost.NewDataFolder();
    private readonly LocalServer _server = new();

    public void Dispose() => _server.Dispose();

    [Fact]
    public void SaveStoresTheSettingsAppliesTheHotkeysAndCloses()
    {
        var viewModel = TestHost.Get<SettingsViewModel>();
        var closed = false;
        viewModel.CloseRequested = () => closed = true;
        viewModel.SelectedHotkey = viewModel.HotkeyCombos.Single(c => c.DisplayName == "Left Ctrl + Right Shift");
        Assert.False(_settingsService.ConfigurationExists());

        // No configuration exists yet, so Save must write one, invoke CloseRequested and apply the
        // chosen combo to the keyboard hook, seen as SetHotkeyCombo in the output.
        viewModel.SaveCommand.Execute(null);

        Assert.True(closed);
        Assert.Equal(HotkeyCombo.LeftCtrlRightShift, _settingsService.LoadSettings().HotkeyCombo);
        Assert.Contains("SetHotkeyCombo(LeftCtrlRightShift)", TestHost.Output.ToString());
    }

    [Fact]
    public async Task HistoryRowsAreShownDeletedWithTheirAudioAndCleared()
    {
        var history = TestHost.Get<IHistoryService>();
        var audio = Path.Combine(_folder, "older.wav");
        File.WriteAllText(audio, "RIFF");
        await history.AddRecordingAsync(new() { AudioPath = audio, Transcript = "older" });
        // The newer row's audio path has no file, so only older.wav exists to be deleted.
        await history.AddRecordingAsync(new() { AudioPath = audio + "2", Transcript = "newer" });
        var viewModel = TestHost.Get<SettingsViewModel>();
        // The view model loads history asynchronously; this waits up to 50 × 20 ms, about 1
        // second, for both rows, which are listed newest first.
        for (var i = 0; i < 50 && viewModel.Recordings.Count < 2; i++) await Task.Delay(20);
        Assert.Equal(["newer", "older"], viewModel.Recordings.Select(r => r.Model.Transcript));

        // Index 1 is the older row, so deleting it must remove older.wav.
        await viewModel.DeleteRecordingCommand.ExecuteAsync(viewModel.Recordings[1]);
        Assert.False(File.Exists(audio));
        await viewModel.ClearHistoryCommand.ExecuteAsync(null);
        Assert.Empty(viewModel.Recordings);
        Assert.Empty(await history.GetRecordingsAsync());
    }

    [Fact]
    public async Task RefreshingTheModelsFillsTheListOrSaysWhyNot()
    {
        // The list comes back sorted rather than in feed order; once the server is disposed the
        // port refuses connections and the status text must say so.
        _server.Answer("/models", """{"data":[{"id":"whisper-1"},{"id":"gpt-4o"}]}""");
        _settingsService.SaveSettings(new() { OpenAIBaseUrl = _server.Url });
        var viewModel = TestHost.Get<SettingsViewModel>();

        await viewModel.RefreshModelsCommand.ExecuteAsync(null);
        Assert.Equal(["gpt-4o", "whisper-1"], viewModel.AvailableModels);

        _server.Dispose();
        await viewModel.RefreshModelsCommand.ExecuteAsync(null);
        Assert.Contains("refused", viewModel.StatusText);
    }

    [Fact]
    public async Task TheLocalModelDownloadsWithItsProgress()
    {
        // 300,000 zero bytes served under ModelDownloadUrl for the Tiny model; the 100 ms pause
        // after the download lets the last progress text settle before both status strings are
        // checked.
        _server.Answers["/ggml-tiny.bin"] = (200, new byte[300_000]);
        _settingsService.SaveSettings(new() { ModelDownloadUrl = _server.Url, LocalModel = LocalModelType.Tiny });
        var viewModel = TestHost.Get<SettingsViewModel>();
        Assert.Equal("Not downloaded", viewModel.ModelStatus);

        await viewModel.DownloadModelCommand.ExecuteAsync(null);
        await Task.Delay(100);
        Assert.Equal(("Downloaded", "Downloading model: 100%"), (viewModel.ModelStatus, viewModel.StatusText));
    }
}

public class UpdateTests : IDisposable
{
    private readonly LocalServer _server = new();
    /// <summary>
    /// Built directly rather than taken from the container, so each test gets its own instance;
    /// resolving ISettingsService here also starts the host before the constructor picks a new data
    /// folder.
    /// </summary>
    private readonly UpdateService _updates = new(TestHost.Get<ISettingsService>());

    public UpdateTests()
    {
        TestHost.NewDataFolder();
        TestHost.Get<ISettingsService>().SaveSettings(new() { UpdateUrl = _server.Url + "update.json" });
        // The feed offers 1.2.0 with an installer on the same server; the app shows Version 1.0.0,
        // so 1.2.0 counts as newer.
        _server.Answer("/update.json", $$"""{"version":"1.2.0","url":"{{_server.Url}}VibeTypeSetup.exe"}""");
    }

    public void Dispose() => _server.Dispose();

    [Fact]
    public async Task ChecksCompareTheFeedWithTheRunningVersionAndTheAutomaticOneAnnouncesIt()
    {
        var announced = 0;
        _updates.UpdateAvailable += (_, _) => announced++;
        _updates.StartAutomaticChecks();
        Assert.Equal(new UpdateCheckResult(true, true, "1.2.0"), await _updates.CheckForUpdatesAsync());
        // Waits six seconds for the automatic check to run and expects exactly one UpdateAvailable
        // announcement in that time.
        await Task.Delay(6000);
        Assert.Equal(1, announced);

        // A feed at the running version gives the same first flag but false for the second, with
        // 1.0.0 reported.
        _server.Answer("/update.json", """{"version":"1.0.0","url":""}""");
        Assert.Equal(new UpdateCheckResult(true, false, "1.0.0"), await _updates.CheckForUpdatesAsync());
    }

    [Fact]
    public async Task TheUpdateDownloadsTheInstallerAndAGoneFeedFailsTheCheck()
    {
        _server.Answers["/VibeTypeSetup.exe"] = (200, [1, 2, 3]);
        await _updates.CheckForUpdatesAsync();
        // Any exception from applying the update is swallowed; only the installer bytes saved as
        // VibeTypeSetup.exe in the temp folder are checked.
        await Record.ExceptionAsync(_updates.DownloadAndApplyUpdateAsync);
        Assert.Equal([1, 2, 3], File.ReadAllBytes(Path.Combine(Path.GetTempPath(), "VibeTypeSetup.exe")));

        _server.Dispose();
        Assert.Contains("refused", (await _updates.CheckForUpdatesAsync()).ErrorMessage);
    }
}
