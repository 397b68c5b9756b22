using CommunityToolkit.Mvvm.ComponentModel;

namespace VibeType.Core.ViewModels;

public partial class SettingsViewModel : ObservableObject
{
    public Action? CloseRequested { get; set; }
}
