using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using VibeType.Client.Views;
using VibeType.Core.Interfaces;
using VibeType.Core.Models;
using VibeType.Core.Services;
using VibeType.WindowsHost;

namespace VibeType.Tests;

public class StartTests
{
    [Fact]
    public async Task FirstStartOpensOneSettingsWindowThatClosingOnlyHides()
    {
        TestData.NewDataFolder();
        var tray = (HostTray)HostRuntime.Start(null).GetRequiredService<ITrayIcon>();
        var app = Application.Current!;

        var windows = await MainThread.InvokeOnMainThreadAsync(() => app.Windows.ToList());
        Assert.Equal(2, windows.Count);
        Assert.IsType<SettingsPage>(windows[1].Page);
        var appWindow = ((Microsoft.UI.Xaml.Window)windows[1].Handler!.PlatformView!).AppWindow;
        Assert.Equal(new Windows.Graphics.PointInt32(535, 170), appWindow.Position);

        await MainThread.InvokeOnMainThreadAsync(appWindow.RequestClose);
        Assert.False(appWindow.IsVisible);
        await MainThread.InvokeOnMainThreadAsync(() => tray.Raise("settings"));
        await MainThread.InvokeOnMainThreadAsync(() => tray.Raise("click"));
        Assert.True(appWindow.IsVisible);
        Assert.Equal(2, await MainThread.InvokeOnMainThreadAsync(() => app.Windows.Count));
    }

    [Fact]
    public void ConfigurationExistsOnlyOnceSaved()
    {
        TestData.NewDataFolder();
        var settingsService = new SettingsService();
        Assert.False(settingsService.ConfigurationExists());
        Assert.Equal("https://api.openai.com/v1", settingsService.LoadSettings().OpenAIBaseUrl);

        settingsService.SaveSettings(new AppSettings { Language = "de" });
        Assert.True(settingsService.ConfigurationExists());
        Assert.Equal("de", settingsService.LoadSettings().Language);
    }
}
