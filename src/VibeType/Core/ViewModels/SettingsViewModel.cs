using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using VibeType.Core.Enums;
using VibeType.Core.Interfaces;
using VibeType.Core.Models;

namespace VibeType.Core.ViewModels;

public partial class SettingsViewModel(ISettingsService settingsService, IAutostartService autostartService, IOpenAIService openAIService,
    ILocalWhisperService localWhisperService, IHistoryService historyService, ISoundService soundService, IGlobalKeyboardHook keyboardHook) : ObservableObject
{
    [ObservableProperty] private string[] _availableModels = [];
    [ObservableProperty] private string _statusText = string.Empty;

    public SettingsViewModel(ISettingsService settingsService, IAutostartService autostartService, IAudioRecorder audioRecorder, ISystemAudioService systemAudioService,
        IOpenAIService openAIService, ILocalWhisperService localWhisperService, IHistoryService historyService, ISoundService soundService, IGlobalKeyboardHook keyboardHook)
        : this(settingsService, autostartService, openAIService, localWhisperService, historyService, soundService, keyboardHook)
    {
        Microphones = audioRecorder.GetMicrophones();
        Profiles = new(Settings.LlmPromptProfiles);
        localWhisperService.SetModel(Settings.LocalModel);
        AvailableModels = [Settings.LlmModel];
        _ = RunAsync(async () =>
        {
            foreach (var device in await systemAudioService.GetOutputDevicesAsync())
            {
                device.Action = Settings.AudioDevices.FirstOrDefault(d => d.DeviceId == device.DeviceId)?.Action ?? AudioAction.None;
                AudioDevices.Add(device);
            }
            foreach (var recording in await historyService.GetRecordingsAsync()) Recordings.Add(new RecordingViewModel(recording));
        });
    }

    public Action? CloseRequested { get; set; }
    public AppSettings Settings { get; } = settingsService.LoadSettings();
    public string[] Microphones { get; } = [];
    public bool IsAutostartEnabled { get; set; } = autostartService.IsAutostartEnabled;
    public ObservableCollection<LlmPromptProfile> Profiles { get; } = [];
    public ObservableCollection<AudioDeviceConfig> AudioDevices { get; } = new();
    public ObservableCollection<RecordingViewModel> Recordings { get; } = new();
    public LocalModelType[] LocalModels { get; } = Enum.GetValues<LocalModelType>();
    public AudioAction[] AudioActions { get; } = Enum.GetValues<AudioAction>();

    public List<HotkeyComboItem> HotkeyCombos { get; } = Enum.GetValues<HotkeyCombo>().Select(c => new HotkeyComboItem
    {
        Value = c,
        DisplayName = string.Join(" + ", Regex.Matches(c.ToString(), "(Left|Right)?(Ctrl|Shift|Alt)").Select(k => $"{k.Groups[1]} {k.Groups[2]}".Trim()))
    }).ToList();

    public HotkeyComboItem SelectedHotkey { get => HotkeyCombos.First(c => c.Value == Settings.HotkeyCombo); set => Settings.HotkeyCombo = value.Value; }
    public HotkeyComboItem SelectedSecondaryHotkey { get => HotkeyCombos.First(c => c.Value == Settings.SecondaryHotkeyCombo); set => Settings.SecondaryHotkeyCombo = value.Value; }
    public LlmPromptProfile? SelectedProfile { get => Profiles.FirstOrDefault(p => p.Id == Settings.SelectedProfileId); set => Settings.SelectedProfileId = value?.Id; }

    // The picker clears its choice while its list is replaced.
    public string? LlmModel { get => Settings.LlmModel; set => Settings.LlmModel = value ?? Settings.LlmModel; }

    public string ModelStatus => localWhisperService.IsModelDownloaded() ? "Downloaded" : "Not downloaded";

    public LocalModelType LocalModel
    {
        get => Settings.LocalModel;
        set
        {
            localWhisperService.SetModel(Settings.LocalModel = value);
            OnPropertyChanged(nameof(ModelStatus));
        }
    }

    [RelayCommand]
    private Task RefreshModels() => RunAsync(async () =>
    {
        var chosen = Settings.LlmModel;
        AvailableModels = await openAIService.GetAvailableModelsAsync(Settings.OpenAIApiKey);
        LlmModel = chosen;
        OnPropertyChanged(nameof(LlmModel));
    });

    [RelayCommand]
    private Task DownloadModel() => RunAsync(async () =>
    {
        await localWhisperService.DownloadModelAsync(new Progress<int>(percent => StatusText = $"Downloading model: {percent}%"));
        OnPropertyChanged(nameof(ModelStatus));
    });

    [RelayCommand] private void AddProfile() => Profiles.Add(new LlmPromptProfile { Name = "New profile" });
    [RelayCommand] private void RemoveProfile(LlmPromptProfile profile) => Profiles.Remove(profile);
    [RelayCommand] private void ToggleRecording(RecordingViewModel row) => row.IsExpanded = !row.IsExpanded;
    [RelayCommand] private Task PlayRecording(RecordingViewModel row) => RunAsync(() => soundService.PlayAudioFile(row.Model.AudioPath));
    [RelayCommand] private void StopPlayback() => soundService.StopPlayback();

    [RelayCommand]
    private async Task DeleteRecording(RecordingViewModel row)
    {
        await historyService.DeleteRecordingAsync(row.Model.Id);
        Recordings.Remove(row);
    }

    [RelayCommand]
    private async Task ClearHistory()
    {
        await historyService.ClearHistoryAsync();
        Recordings.Clear();
    }

    [RelayCommand]
    private void Save()
    {
        Settings.LlmPromptProfiles = Profiles.ToList();
        Settings.AudioDevices = AudioDevices.ToList();
        settingsService.SaveSettings(Settings);
        autostartService.IsAutostartEnabled = IsAutostartEnabled;
        keyboardHook.SetHotkeyCombo(Settings.HotkeyCombo);
        keyboardHook.SetSecondaryHotkeyCombo(Settings.SecondaryHotkeyCombo);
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
