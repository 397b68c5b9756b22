/*
 * Holds the user settings that SettingsService saves as JSON; the initializers are what a fresh
 * install or a missing file gets. An empty Language or InitialPrompt means none is sent to
 * transcription, and SelectedProfileId is matched against LlmPromptProfiles by Id.
 */
using VibeType.Core.Enums;

namespace VibeType.Core.Models;

public class AppSettings
{
    public string OpenAIApiKey { get; set; } = string.Empty;
    public string OpenAIBaseUrl { get; set; } = "https://api.openai.com/v1";
    public bool UseLocalModel { get; set; }
    public LocalModelType LocalModel { get; set; } = LocalModelType.Base;
    public string ModelDownloadUrl { get; set; } = "https://huggingface.co/ggerganov/whisper.cpp/resolve/main/";
    public string Language { get; set; } = string.Empty;
    public string InitialPrompt { get; set; } = string.Empty;
    public int MicrophoneDeviceNumber { get; set; }
    public HotkeyCombo HotkeyCombo { get; set; } = HotkeyCombo.CtrlAlt;
    public HotkeyCombo SecondaryHotkeyCombo { get; set; } = HotkeyCombo.CtrlShift;
    public string LlmModel { get; set; } = "gpt-4o-mini";
    public List<LlmPromptProfile> LlmPromptProfiles { get; set; } = new();
    public Guid? SelectedProfileId { get; set; }
    public List<AudioDeviceConfig> AudioDevices { get; set; } = new();
    public string UpdateUrl { get; set; } = string.Empty;
}
