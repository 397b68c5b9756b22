// The stand-in host's console: starts the app (a WAV file given is what the microphone hears),
// prints what the app does to its windows and devices, and takes one typed command a line.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.UI.Windowing;
using VibeType.Client.Views;
using VibeType.Core.Interfaces;
using VibeType.WindowsHost;

AppWindow.Changed += (window, change) => Devices.Print($"window {window.Title}: {change}");
var services = HostRuntime.Start(args.FirstOrDefault());
var tray = (Devices)services.GetRequiredService<ITrayIcon>();
var keyboard = (Devices)services.GetRequiredService<IGlobalKeyboardHook>();
while (Console.ReadLine()?.Trim() is { } command)
{
    await MainThread.InvokeOnMainThreadAsync(() =>
    {
        var page = Application.Current!.Windows.Select(w => w.Page).OfType<SettingsPage>().FirstOrDefault();
        var button = page?.GetVisualTreeDescendants().OfType<Button>().FirstOrDefault(b => "press " + b.Text == command);
        var trayEvent = typeof(ITrayIcon).GetEvents().FirstOrDefault(e => command != "" && e.Name.StartsWith(command, StringComparison.OrdinalIgnoreCase));
        if (trayEvent != null) tray.Raise(trayEvent.Name, EventArgs.Empty);
        else if (command.Split(' ') is [var key and ("hotkey" or "llm"), var move and ("down" or "up")])
            keyboard.Raise(key == "hotkey" ? "CtrlAltStateChanged" : "SecondaryHotkeyStateChanged", move == "down");
        else if (button != null) ((IButton)button).Clicked();
        else if (command == "close" && page != null) ((Microsoft.UI.Xaml.Window)page.Window.Handler!.PlatformView!).AppWindow.RequestClose();
        else Devices.Print($"not understood now: {command}");
    });
}
