using System.Diagnostics;
using System.Net.Http.Json;
using Microsoft.Maui.ApplicationModel;
using VibeType.Core.Interfaces;

namespace VibeType.Client.Services;

public record UpdateCheckResult(bool Success, bool UpdateAvailable = false, string? ServerVersion = null, string? ErrorMessage = null);

/// <summary>
/// The feed at the settings' UpdateUrl: {"version": "1.2.0", "url": "https://example.org/VibeTypeSetup.exe"}.
/// </summary>
public record UpdateFeed(string Version, string Url);

public class UpdateService
{
    private static readonly HttpClient Http = new();
    private readonly ISettingsService _settingsService;
    private UpdateFeed? _feed;
    private string? _notifiedVersion;
    private Timer? _timer;

    public UpdateService(ISettingsService settingsService)
    {
        _settingsService = settingsService;
    }

    public event EventHandler? UpdateAvailable;

    /// <summary>
    /// A check soon after start and then every four hours; each newer version is announced once.
    /// </summary>
    public void StartAutomaticChecks()
    {
        _timer = new Timer(async _ =>
        {
            var result = await CheckForUpdatesAsync();
            if (result.UpdateAvailable && result.ServerVersion != _notifiedVersion)
            {
                _notifiedVersion = result.ServerVersion;
                UpdateAvailable?.Invoke(this, EventArgs.Empty);
            }
        }, null, TimeSpan.FromSeconds(5), TimeSpan.FromHours(4));
    }

    public async Task<UpdateCheckResult> CheckForUpdatesAsync()
    {
        try
        {
            var feed = (await Http.GetFromJsonAsync<UpdateFeed>(_settingsService.LoadSettings().UpdateUrl))!;
            var newer = Version.Parse(feed.Version) > AppInfo.Version;
            _feed = feed;
            return new UpdateCheckResult(true, newer, feed.Version);
        }
        catch (Exception ex)
        {
            return new UpdateCheckResult(false, ErrorMessage: ex.Message);
        }
    }

    /// <summary>
    /// Downloads the installer of the version found by the last check into the temp folder,
    /// starts it and quits, so that the installer can replace the app.
    /// </summary>
    public async Task DownloadAndApplyUpdateAsync()
    {
        var installerPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(_feed!.Url).LocalPath));
        await File.WriteAllBytesAsync(installerPath, await Http.GetByteArrayAsync(_feed.Url));
        Process.Start(new ProcessStartInfo(installerPath) { UseShellExecute = true });
        Application.Current?.Quit();
    }
}
