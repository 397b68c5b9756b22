// The stand-in host's console: starts the app and takes one typed command a line.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.UI.Windowing;
using VibeType.Client.Views;
using VibeType.Core.Interfaces;
using VibeType.WindowsHost;

// Starts the host with the optional first argument, then handles each console line on the main
// thread as a tray event, a hotkey press or release, a settings-page button click, a view listing
// or edit, or a window close, until input ends.
AppWindow.Changed += (window, change) => Devices.Print($"window {window.Title}: {change}");
var services = HostRuntime.Start(args.FirstOrDefault());
var tray = (Devices)services.GetRequiredService<ITrayIcon>();
var keyboard = (Devices)services.GetRequiredService<IGlobalKeyboardHook>();
while (Console.ReadLine()?.Trim() is { } command)
{
    await MainThread.InvokeOnMainThreadAsync(() =>
    {
        var page = Application.Current!.Windows.Select(w => w.Page).OfType<SettingsPage>().FirstOrDefault();
        var views = page?.GetVisualTreeDescendants().OfType<View>().Where(v => v.IsVisible && Show(v) != null).ToList() ?? [];
        var button = views.OfType<Button>().FirstOrDefault(b => "press " + b.Text == command);
        var trayEvent = typeof(ITrayIcon).GetEvents().FirstOrDefault(e => command != "" && e.Name.StartsWith(command, StringComparison.OrdinalIgnoreCase));
        if (trayEvent != null) tray.Raise(trayEvent.Name, EventArgs.Empty);
        else if (command.Split(' ') is [var key and ("hotkey" or "llm"), var move and ("down" or "up")])
            keyboard.Raise(key == "hotkey" ? "CtrlAltStateChanged" : "SecondaryHotkeyStateChanged", move == "down");
        else if (button != null) ((IButton)button).Clicked();
        else if (command == "show") for (var i = 0; i < views.Count; i++) Devices.Print($"{i + 1} {views[i].GetType().Name}: {Show(views[i])}");
        else if (command.Split(' ', 3) is ["set", var number, var text] && int.TryParse(number, out var n) && views.ElementAtOrDefault(n - 1) is { } view && Set(view, text)) { }
        else if (command == "close" && page != null) ((Microsoft.UI.Xaml.Window)page.Window.Handler!.PlatformView!).AppWindow.RequestClose();
        else Devices.Print($"not understood now: {command}");
    });
}

static string? Show(View view) => view switch
{
    Label label => label.Text,
    InputView input => $"{input.Placeholder}: {input.Text}",
    CheckBox box => box.IsChecked.ToString(),
    Picker picker => $"{picker.Title}: {picker.Items.ElementAtOrDefault(picker.SelectedIndex)} [{string.Join(", ", picker.Items)}]",
    Button button => button.Text,
    _ => null,
};

static bool Set(View view, string text)
{
    if (view is InputView input) input.Text = text;
    else if (view is CheckBox box && bool.TryParse(text, out var isChecked)) box.IsChecked = isChecked;
    else if (view is Picker picker && picker.Items.IndexOf(text) is >= 0 and var index) picker.SelectedIndex = index;
    else return false;
    return true;
}
