/*
 * Disposable tray icon contract: the icon reflects a DictationState, shows notifications and
 * tooltips, and raises events for click, double-click, exit, settings, pause toggling, update
 * checks and notification clicks.
 */
using VibeType.Core.Enums;

namespace VibeType.Core.Interfaces
{
    public interface ITrayIcon : IDisposable
    {
        void SetIcon(DictationState state);
        void ShowNotification(string title, string message);
        void SetTooltip(string text);
        event EventHandler Click;
        event EventHandler DoubleClick;
        event EventHandler ExitRequested;
        event EventHandler SettingsRequested;
        event EventHandler PauseToggled;
        event EventHandler CheckForUpdatesRequested;
        event EventHandler NotificationClicked;
    }
}
