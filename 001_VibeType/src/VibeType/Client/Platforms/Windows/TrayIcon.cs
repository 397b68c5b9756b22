using H.NotifyIcon.Core;
using VibeType.Core.Enums;
using VibeType.Core.Interfaces;

namespace VibeType.Client.Platforms.Windows;

public class TrayIcon : ITrayIcon
{
    private readonly TrayIconWithContextMenu _icon = new("VibeType");
    private readonly Dictionary<DictationState, System.Drawing.Icon> _icons = Enum.GetValues<DictationState>()
        .ToDictionary(s => s, s => new System.Drawing.Icon(Path.Combine(AppContext.BaseDirectory, "Resources", "TrayIcons", $"{s}.ico")));

    public TrayIcon()
    {
        _icon.ContextMenu = new PopupMenu
        {
            Items =
            {
                new PopupMenuItem("Settings", (_, _) => SettingsRequested?.Invoke(this, EventArgs.Empty)),
                new PopupMenuItem("Pause", (_, _) => PauseToggled?.Invoke(this, EventArgs.Empty)),
                new PopupMenuItem("Exit", (_, _) => ExitRequested?.Invoke(this, EventArgs.Empty))
            }
        };
        _icon.MessageWindow.MouseEventReceived += (_, e) =>
        {
            if (e.MouseEvent == MouseEvent.IconLeftMouseUp) Click?.Invoke(this, EventArgs.Empty);
            if (e.MouseEvent == MouseEvent.BalloonToolTipClicked) NotificationClicked?.Invoke(this, EventArgs.Empty);
        };
        _icon.Icon = _icons[DictationState.Idle].Handle;
        _icon.Create();
    }

    public event EventHandler? Click, DoubleClick, ExitRequested, SettingsRequested, PauseToggled, CheckForUpdatesRequested, NotificationClicked;

    public void SetIcon(DictationState state) => _icon.UpdateIcon(_icons[state].Handle);
    public void SetTooltip(string text) => _icon.UpdateToolTip(text);
    public void ShowNotification(string title, string message) => _icon.ShowNotification(title, message);
    public void Dispose() => _icon.Dispose();
}
