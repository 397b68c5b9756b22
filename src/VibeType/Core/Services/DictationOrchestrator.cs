/*
 * Runs push-to-talk dictation. Holding the primary hotkey records for plain transcription, and
 * holding the secondary one also passes the transcript through a chat model. Releasing the same
 * hotkey stops recording, transcribes locally or through the OpenAI API, types the text through
 * the input injector and adds it to history. A small state machine of Idle, Recording, Processing
 * and Paused gates hotkey events, and SetState mirrors it on the tray icon and tooltip. Initialize
 * must run once before any hotkey arrives, settings are reloaded at each start, and any failure
 * shows a tray notification and returns to Idle.
 */
using VibeType.Core.Enums;
using VibeType.Core.Interfaces;
using VibeType.Core.Models;

namespace VibeType.Core.Services;

public class DictationOrchestrator(IGlobalKeyboardHook keyboardHook, IAudioRecorder audioRecorder, IOpenAIService openAIService,
    ILocalWhisperService localWhisperService, IInputInjector inputInjector, ITrayIcon trayIcon, ISettingsService settingsService,
    ISoundService soundService, ISystemAudioService systemAudioService, IHistoryService historyService) : IDisposable
{
    private AppSettings _settings = new();
    private DictationState _state;
    private bool _isPaused;
    private bool _useLlm;
    private DateTimeOffset _startTime;

    /// <summary>
    /// Setting true enters Paused, where hotkeys do nothing because only Idle starts a recording;
    /// setting false returns to Idle.
    /// </summary>
    public bool IsPaused { get => _isPaused; set => SetState((_isPaused = value) ? DictationState.Paused : DictationState.Idle); }

    public void Initialize()
    {
        _settings = settingsService.LoadSettings();
        keyboardHook.SetHotkeyCombo(_settings.HotkeyCombo);
        keyboardHook.SetSecondaryHotkeyCombo(_settings.SecondaryHotkeyCombo);
        keyboardHook.CtrlAltStateChanged += (_, pressed) => OnHotkey(pressed, false);
        keyboardHook.SecondaryHotkeyStateChanged += (_, pressed) => OnHotkey(pressed, true);
        SetState(DictationState.Idle);
    }

    private async void OnHotkey(bool pressed, bool useLlm)
    {
        // A release finishes only when it comes from the hotkey that started the recording (useLlm
        // equals _useLlm); presses while Recording or Processing and releases of the other hotkey
        // are ignored.
        if (pressed && _state == DictationState.Idle)
        {
            StartDictation(useLlm);
        }
        else if (!pressed && _state == DictationState.Recording && useLlm == _useLlm)
        {
            await FinishDictationAsync();
        }
    }

    private void StartDictation(bool useLlm)
    {
        try
        {
            // Reloaded here so saved edits apply without a restart; FinishDictationAsync uses this
            // same snapshot.
            _settings = settingsService.LoadSettings();
            _useLlm = useLlm;
            if (useLlm) soundService.PlayLlmStartSound(); else soundService.PlayStartSound();
            // Audio actions are applied before recording starts and undone right after the
            // recording stops.
            systemAudioService.ApplyAudioActions(_settings.AudioDevices);
            audioRecorder.StartRecording(_settings.MicrophoneDeviceNumber);
            _startTime = DateTimeOffset.Now;
            SetState(DictationState.Recording);
        }
        catch (Exception ex)
        {
            Fail(ex);
        }
    }

    private async Task FinishDictationAsync()
    {
        var settings = _settings;
        // Duration runs from when recording started to the hotkey release.
        var duration = DateTimeOffset.Now - _startTime;
        try
        {
            var audioPath = await audioRecorder.StopRecordingAsync();
            systemAudioService.RestoreAudioState();
            soundService.PlayStopSound();
            SetState(DictationState.Processing);

            // Blank settings become null so neither is sent; the local model then detects the
            // language itself.
            var language = string.IsNullOrWhiteSpace(settings.Language) ? null : settings.Language;
            var prompt = string.IsNullOrWhiteSpace(settings.InitialPrompt) ? null : settings.InitialPrompt;
            string text, modelName;
            if (settings.UseLocalModel)
            {
                localWhisperService.SetModel(settings.LocalModel);
                text = await localWhisperService.TranscribeAudioAsync(audioPath, null, language, prompt);
                modelName = localWhisperService.ModelName;
            }
            else
            {
                text = await openAIService.TranscribeAudioAsync(audioPath, settings.OpenAIApiKey, language, prompt);
                modelName = "whisper-1";
            }

            var tokens = 0;
            if (_useLlm)
            {
                // No selection or no matching profile gives a null prompt, so the chat request
                // carries only the user message.
                var profile = settings.LlmPromptProfiles.FirstOrDefault(p => p.Id == settings.SelectedProfileId);
                var result = await openAIService.ProcessTextAsync(text, settings.LlmModel, settings.OpenAIApiKey, profile?.Prompt);
                (text, tokens, modelName) = (result.Text, result.TokensUsed, settings.LlmModel);
            }

            if (!string.IsNullOrWhiteSpace(text)) await inputInjector.TypeTextAsync(text);

            await historyService.AddRecordingAsync(new RecordingModel { Timestamp = _startTime, AudioPath = audioPath, Transcript = text, Duration = duration,
                TokensUsed = tokens, ModelName = modelName, IsLocalModel = settings.UseLocalModel });
            SetState(DictationState.Idle);
        }
        catch (Exception ex)
        {
            Fail(ex);
        }
    }

    private void Fail(Exception ex)
    {
        trayIcon.ShowNotification("Dictation failed", ex.Message);
        SetState(DictationState.Idle);
    }

    private void SetState(DictationState state)
    {
        _state = state;
        trayIcon.SetIcon(state);
        trayIcon.SetTooltip($"VibeType - {state}");
    }

    public void Dispose() => keyboardHook.Dispose();
}
