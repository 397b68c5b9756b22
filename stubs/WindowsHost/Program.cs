// The stand-in host's console: starts the app (an optional WAV file is the microphone's input),
// prints what the app does to its windows and devices, and takes one typed command a line.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.UI.Windowing;
using VibeType.Core.Interfaces;
using VibeType.WindowsHost;

AppWindow.Changed += (window, change) => Devices.Print($"window {window.Title}: {change}");
var services = HostRuntime.Start(args.FirstOrDefault());
var tray = (HostTray)services.GetRequiredService<ITrayIcon>();
var keyboard = (HostKeyboard)services.GetRequiredService<IGlobalKeyboardHook>();

while (Console.ReadLine() is { } line)
{
    var command = line.Trim();
    try
    {
        await MainThread.InvokeOnMainThreadAsync(() =>
    {
        if (tray.Raise(command)) return;
        switch (command)
        {
            case "hotkey down": keyboard.Press(false, true); break;
            case "hotkey up": keyboard.Press(false, false); break;
            case "llm down": keyboard.Press(true, true); break;
            case "llm up": keyboard.Press(true, false); break;
            case "close": SettingsWindow.Close(); break;
            default:
                if (command.StartsWith("press ")) SettingsWindow.Press(command[6..]);
                else Devices.Print($"unknown command: {command}");
                break;
        }
    });
    }
    catch (InvalidOperationException)
    {
        Devices.Print($"nothing to {command}: the settings window is not open");
    }
}

internal static class SettingsWindow
{
    private static ContentPage Page => Application.Current!.Windows.Select(w => w.Page).OfType<VibeType.Client.Views.SettingsPage>().First();

    // As the title bar's close button would.
    public static void Close() => ((Microsoft.UI.Xaml.Window)Page.Window.Handler!.PlatformView!).AppWindow.RequestClose();

    public static void Press(string text) =>
        ((IButton)Page.GetVisualTreeDescendants().OfType<Button>().First(b => b.Text == text)).Clicked();
}
