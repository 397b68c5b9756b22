/*
 * Backs the settings page by editing a loaded AppSettings in place; it writes the settings,
 * autostart and hotkeys only when Save runs. Profiles and audio devices are edited as separate
 * collections that Save copies back into Settings. Output devices and history load in the
 * background after construction. Commands that call services go through RunAsync, which shows a
 * failure's message in StatusText instead of throwing.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using VibeType.Core.Enums;
using VibeType.Core.Interfaces;
using VibeType.Core.Models;

namespace VibeType.Core.ViewModels;

public partial class SettingsViewModel : ObservableObject
{
    private readonly ISettingsService _settingsService;
    private readonly IAutostartService _autostartService;
    private readonly IOpenAIService _openAIService;
    private readonly ILocalWhisperService _localWhisperService;
    private readonly IHistoryService _historyService;
    private readonly ISoundService _soundService;
    private readonly IGlobalKeyboardHook _keyboardHook;

    [ObservableProperty] private string[] _availableModels;
    [ObservableProperty] private string _statusText = string.Empty;

    public SettingsViewModel(ISettingsService settingsService, IAutostartService autostartService, IAudioRecorder audioRecorder, ISystemAudioService systemAudioService,
        IOpenAIService openAIService, ILocalWhisperService localWhisperService, IHistoryService historyService, ISoundService soundService, IGlobalKeyboardHook keyboardHook)
    {
        _settingsService = settingsService;
        _autostartService = autostartService;
        _openAIService = openAIService;
        _localWhisperService = localWhisperService;
        _historyService = historyService;
        _soundService = soundService;
        _keyboardHook = keyboardHook;
        Settings = settingsService.LoadSettings();
        Microphones = audioRecorder.GetMicrophones();
        Profiles = new(Settings.LlmPromptProfiles);
        IsAutostartEnabled = autostartService.IsAutostartEnabled;
        localWhisperService.SetModel(Settings.LocalModel);
        // Starts with only the saved model so the picker can show it before the list is fetched.
        _availableModels = [Settings.LlmModel];
        // Fire-and-forget: the constructor returns before devices and history are filled in, and
        // errors land in StatusText.
        _ = RunAsync(async () =>
        {
            foreach (var device in await systemAudioService.GetOutputDevicesAsync())
            {
                // Each device the system reports gets its saved action, or None when nothing is
                // saved for it; saved devices that are no longer present are dropped at the next
                // Save.
                device.Action = Settings.AudioDevices.FirstOrDefault(d => d.DeviceId == device.DeviceId)?.Action ?? AudioAction.None;
                AudioDevices.Add(device);
            }
            foreach (var recording in await historyService.GetRecordingsAsync()) Recordings.Add(new RecordingViewModel(recording));
        });
    }

    public Action? CloseRequested { get; set; }
    public AppSettings Settings { get; }
    public string[] Microphones { get; }
    public bool IsAutostartEnabled { get; set; }
    public ObservableCollection<LlmPromptProfile> Profiles { get; }
    public ObservableCollection<AudioDeviceConfig> AudioDevices { get; } = new();
    public ObservableCollection<RecordingViewModel> Recordings { get; } = new();
    public LocalModelType[] LocalModels { get; } = Enum.GetValues<LocalModelType>();
    public AudioAction[] AudioActions { get; } = Enum.GetValues<AudioAction>();

    /// <summary>
    /// Display names come from the enum member names: CtrlAlt matches Ctrl and Alt with no side
    /// group, giving "Ctrl + Alt", while a Left or Right prefix is kept before its key.
    /// </summary>
    public List<HotkeyComboItem> HotkeyCombos { get; } = Enum.GetValues<HotkeyCombo>().Select(c => new HotkeyComboItem
    {
        Value = c,
        DisplayName = string.Join(" + ", Regex.Matches(c.ToString(), "(Left|Right)?(Ctrl|Shift|Alt)").Select(k => $"{k.Groups[1]} {k.Groups[2]}".Trim()))
    }).ToList();

    /// <summary>
    /// First throws if the saved combo is not one of the enum values; the setters write into
    /// Settings, which reaches disk only through Save.
    /// </summary>
    public HotkeyComboItem SelectedHotkey { get => HotkeyCombos.First(c => c.Value == Settings.HotkeyCombo); set => Settings.HotkeyCombo = value.Value; }
    public HotkeyComboItem SelectedSecondaryHotkey { get => HotkeyCombos.First(c => c.Value == Settings.SecondaryHotkeyCombo); set => Settings.SecondaryHotkeyCombo = value.Value; }
    public LlmPromptProfile? SelectedProfile { get => Profiles.FirstOrDefault(p => p.Id == Settings.SelectedProfileId); set => Settings.SelectedProfileId = value?.Id; }

    // The picker clears its choice while its list is replaced.
    public string? LlmModel { get => Settings.LlmModel; set => Settings.LlmModel = value ?? Settings.LlmModel; }

    public string ModelStatus => _localWhisperService.IsModelDownloaded() ? "Downloaded" : "Not downloaded";

    public LocalModelType LocalModel
    {
        get => Settings.LocalModel;
        set
        {
            // Keeps the whisper service's current model in step with the picker, so ModelStatus
            // checks the right file.
            _localWhisperService.SetModel(Settings.LocalModel = value);
            OnPropertyChanged(nameof(ModelStatus));
        }
    }

    [RelayCommand]
    private Task RefreshModels() => RunAsync(async () =>
    {
        var chosen = Settings.LlmModel;
        AvailableModels = await _openAIService.GetAvailableModelsAsync(Settings.OpenAIApiKey);
        // Restores the choice the picker cleared when AvailableModels was replaced; the explicit
        // notification makes the picker select it again.
        LlmModel = chosen;
        OnPropertyChanged(nameof(LlmModel));
    });

    [RelayCommand]
    private Task DownloadModel() => RunAsync(async () =>
    {
        // Progress<int> posts its reports through the synchronization context captured here, so
        // StatusText updates on the UI thread when one exists.
        await _localWhisperService.DownloadModelAsync(new Progress<int>(percent => StatusText = $"Downloading model: {percent}%"));
        OnPropertyChanged(nameof(ModelStatus));
    });

    [RelayCommand] private void AddProfile() => Profiles.Add(new LlmPromptProfile { Name = "New profile" });
    [RelayCommand] private void RemoveProfile(LlmPromptProfile profile) => Profiles.Remove(profile);
    [RelayCommand] private void ToggleRecording(RecordingViewModel row) => row.IsExpanded = !row.IsExpanded;
    [RelayCommand] private Task PlayRecording(RecordingViewModel row) => RunAsync(() => _soundService.PlayAudioFile(row.Model.AudioPath));
    [RelayCommand] private void StopPlayback() => _soundService.StopPlayback();

    [RelayCommand]
    private async Task DeleteRecording(RecordingViewModel row)
    {
        // Removes the entry from the history file first and then from the list, so a failed delete
        // leaves the row shown.
        await _historyService.DeleteRecordingAsync(row.Model.Id);
        Recordings.Remove(row);
    }

    [RelayCommand]
    private async Task ClearHistory()
    {
        await _historyService.ClearHistoryAsync();
        Recordings.Clear();
    }

    [RelayCommand]
    private void Save()
    {
        // Copies the collections back into Settings, so added or removed profiles and devices
        // reach Settings only here.
        Settings.LlmPromptProfiles = Profiles.ToList();
        Settings.AudioDevices = AudioDevices.ToList();
        _settingsService.SaveSettings(Settings);
        _autostartService.IsAutostartEnabled = IsAutostartEnabled;
        // The hook is updated at once, because the orchestrator reads the hotkeys only in
        // Initialize.
        _keyboardHook.SetHotkeyCombo(Settings.HotkeyCombo);
        _keyboardHook.SetSecondaryHotkeyCombo(Settings.SecondaryHotkeyCombo);
        CloseRequested?.Invoke();
    }

    private async Task RunAsync(Func<Task> action)
    {
        try
        {
            StatusText = string.Empty;
            await action();
        }
        catch (Exception ex)
        {
            StatusText = ex.Message;
        }
    }
}
