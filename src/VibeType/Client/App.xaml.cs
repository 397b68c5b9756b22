/*
 * Runs the app as a tray application with no visible main window. The constructor connects tray
 * icon events and update notices to the dictation orchestrator and to one shared settings window.
 * The settings window is always opened on the main thread. CreateWindow returns a 1x1 main window
 * far off screen, keeps it off the taskbar and hides it, and on first run, with no saved
 * configuration, opens settings. The settings window is created once and reused: closing it only
 * hides it, and the field is cleared only when MAUI destroys the window.
 */
using System;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.UI.Windowing;
using Windows.Graphics;
using WinRT.Interop;
using Microsoft.Extensions.DependencyInjection;
using VibeType.Client.Services;
using VibeType.Client.Views;
using VibeType.Core.Interfaces;
using VibeType.Core.Services;

namespace VibeType.Client;

public partial class App : Application
{
    private readonly DictationOrchestrator _orchestrator;
    private readonly ITrayIcon _trayIcon;
    private readonly ISettingsService _settingsService;
    private readonly IServiceProvider _serviceProvider;
    private readonly UpdateService _updateService;
    /// <summary>
    /// Holds the one settings window while it exists; ShowSettingsWindow reuses it and the
    /// Destroying handler clears it, so at most one is open at a time.
    /// </summary>
    private Microsoft.Maui.Controls.Window? _settingsWindow;

    /// <summary>
    /// Orchestrator Initialize runs before any tray handler is attached, and automatic update
    /// checks start only after the UpdateAvailable handler is in place.
    /// </summary>
    public App(DictationOrchestrator orchestrator, ITrayIcon trayIcon, ISettingsService settingsService, IServiceProvider serviceProvider, UpdateService updateService)
    {
        this.InitializeComponent();
        _orchestrator = orchestrator;
        _trayIcon = trayIcon;
        _settingsService = settingsService;
        _serviceProvider = serviceProvider;
        _updateService = updateService;

        // Initialize orchestrator and tray icon
        _orchestrator.Initialize();

        // Settings, click and notification events all post ShowSettingsWindow to the main thread,
        // because it creates and shows windows.
        _trayIcon.SettingsRequested += (s, e) =>
        {
            MainThread.BeginInvokeOnMainThread(() => ShowSettingsWindow());
        };

        _trayIcon.Click += (s, e) =>
        {
            MainThread.BeginInvokeOnMainThread(() => ShowSettingsWindow());
        };

        _trayIcon.PauseToggled += (s, e) =>
        {
            // Only flips the flag, on whatever thread raised the event; nothing is posted to the
            // main thread.
            _orchestrator.IsPaused = !_orchestrator.IsPaused;
        };

        // Disposes the orchestrator first, then the tray icon, then ends the process with exit
        // code 0.
        _trayIcon.ExitRequested += (s, e) =>
        {
            _orchestrator.Dispose();
            _trayIcon.Dispose();
            Environment.Exit(0);
        };

        _trayIcon.NotificationClicked += (s, e) =>
        {
            MainThread.BeginInvokeOnMainThread(() => ShowSettingsWindow());
        };

        _updateService.UpdateAvailable += (s, e) =>
        {
            // The text asks for a click, but in this class a notification click only opens the
            // settings window.
            _trayIcon.ShowNotification("Update Available", "A new version of VibeType is ready. Click to install.");
        };

        _updateService.StartAutomaticChecks();
    }

    /// <summary>
    /// MAUI needs a main window, so this one is 1x1 and placed at -10000,-10000 to keep it out of
    /// sight; its Created handler then hides it fully.
    /// </summary>
    protected override Microsoft.Maui.Controls.Window CreateWindow(Microsoft.Maui.IActivationState? activationState)
    {
        var window = new Microsoft.Maui.Controls.Window(new ContentPage())
        {
            Width = 1,
            Height = 1,
            X = -10000,
            Y = -10000
        };

        window.Created += (s, e) =>
        {
            // The native WinUI window is reachable only once the window is created; if
            // PlatformView is another type, nothing is hidden and settings are not opened.
            if (window.Handler.PlatformView is Microsoft.UI.Xaml.Window nativeWindow)
            {
                var hwnd = WindowNative.GetWindowHandle(nativeWindow);
                var windowId = Microsoft.UI.Win32Interop.GetWindowIdFromWindow(hwnd);
                var appWindow = AppWindow.GetFromWindowId(windowId);

                // Hide from taskbar
                Platforms.Windows.Win32.HideFromTaskbar(hwnd);

                // Ensure it's invisible
                appWindow.Resize(new SizeInt32(1, 1));
                appWindow.Hide();

                // Show settings when no configuration exists yet
                if (!_settingsService.ConfigurationExists())
                {
                    // First run: with no saved configuration, settings open as soon as the hidden
                    // main window exists.
                    ShowSettingsWindow();
                }
            }
        };

        return window;
    }

    /// <summary>
    /// The first call builds the settings window; later calls find the field set and only show the
    /// existing native window again.
    /// </summary>
    private void ShowSettingsWindow()
    {
        if (_settingsWindow != null)
        {
            if (_settingsWindow.Handler?.PlatformView is Microsoft.UI.Xaml.Window existingPlatformWindow)
            {
                var hwnd = WindowNative.GetWindowHandle(existingPlatformWindow);
                var windowId = Microsoft.UI.Win32Interop.GetWindowIdFromWindow(hwnd);
                var appWindow = AppWindow.GetFromWindowId(windowId);
                appWindow.Show();
            }
            // Returns even when the platform view is not a WinUI window, so a second window is
            // never built while the field is set.
            return;
        }

        // GetRequiredService throws if SettingsPage is not registered in the container.
        var page = _serviceProvider.GetRequiredService<SettingsPage>();
        _settingsWindow = new Microsoft.Maui.Controls.Window(page)
        {
            Title = "VibeType Settings",
            Width = 850,
            Height = 700
        };

        _settingsWindow.Destroying += (s, e) =>
        {
            // Clearing the field lets the next request build a fresh window.
            _settingsWindow = null;
        };

        _settingsWindow.Created += (s, e) =>
        {
            if (_settingsWindow.Handler.PlatformView is Microsoft.UI.Xaml.Window nativeWindow)
            {
                var hwnd = WindowNative.GetWindowHandle(nativeWindow);
                var windowId = Microsoft.UI.Win32Interop.GetWindowIdFromWindow(hwnd);
                var appWindow = AppWindow.GetFromWindowId(windowId);

                // Center on screen
                var displayArea = DisplayArea.Primary;
                if (displayArea != null)
                {
                    // Example: a 1920 by 1040 work area at 0,0 with an 850 by 700 window gives x 535
                    // and y 170; the work area's origin is added.
                    var x = displayArea.WorkArea.X + (displayArea.WorkArea.Width - appWindow.Size.Width) / 2;
                    var y = displayArea.WorkArea.Y + (displayArea.WorkArea.Height - appWindow.Size.Height) / 2;
                    appWindow.Move(new PointInt32(x, y));
                }

                appWindow.Closing += (sender, args) =>
                {
                    // Cancelling the close and hiding keeps the window alive, so the field stays
                    // set and the next request only calls Show.
                    args.Cancel = true;
                    sender.Hide();
                };
            }
        };

        Application.Current?.OpenWindow(_settingsWindow);
    }
}
