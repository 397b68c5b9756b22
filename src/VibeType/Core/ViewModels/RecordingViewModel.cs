using CommunityToolkit.Mvvm.ComponentModel;
using VibeType.Core.Models;

namespace VibeType.Core.ViewModels;

/// <summary>
/// Represents a single row in the recordings table.
/// Encapsulates the logic for how the UI should display the raw data.
/// </summary>
public partial class RecordingViewModel : ObservableObject
{
    public RecordingModel Model { get; }

    [ObservableProperty]
    private bool _isExpanded;

    public RecordingViewModel(RecordingModel model)
    {
        Model = model;
    }

    public string DisplayModelType => Model.IsLocalModel ? "Local" : "Cloud";

    public string DisplayModelName => Model.ModelName;

    public string DisplayTokens
    {
        get
        {
            // A positive recorded count always wins; zero or negative falls back to estimating
            // from the transcript.
            if (Model.TokensUsed > 0)
            {
                return $"{Model.TokensUsed} Tokens";
            }
            else
            {
                // Estimate: ~4 characters per token for English text
                var estimatedTokens = (string.IsNullOrEmpty(Model.Transcript)) ? 0 : Model.Transcript.Length / 4;
                // Returns an empty string rather than "0 Tokens" when nothing can be estimated.
                return estimatedTokens > 0 ? $"~{estimatedTokens} Tokens (Est.)" : string.Empty;
            }
        }
    }

    /// <summary>
    /// True for any non-empty transcript, even when the estimate is 0.
    /// </summary>
    public bool ShowTokens => Model.TokensUsed > 0 || (!string.IsNullOrEmpty(Model.Transcript) && Model.Transcript.Length > 0);
}
