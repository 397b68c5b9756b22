/*
 * Checks an update feed, which is JSON with Version and Url fetched from the settings' UpdateUrl,
 * for a version newer than the running app. It can also download the feed's installer to the temp
 * folder, start it and quit the app. The feed from the last successful check is kept, so
 * DownloadAndApplyUpdateAsync needs such a check first.
 */
using System.Diagnostics;
using System.Net.Http.Json;
using Microsoft.Maui.ApplicationModel;
using VibeType.Core.Interfaces;

namespace VibeType.Client.Services;

public record UpdateCheckResult(bool Success, bool UpdateAvailable = false, string? ServerVersion = null, string? ErrorMessage = null);

public record UpdateFeed(string Version, string Url);

public class UpdateService(ISettingsService settingsService)
{
    private static readonly HttpClient Http = new();
    private UpdateFeed? _feed;
    private string? _notifiedVersion;
    private Timer? _timer;

    public event EventHandler? UpdateAvailable;

    public void StartAutomaticChecks()
    {
        // The first check runs after 5 seconds and then every 4 hours, on a thread-pool thread;
        // UpdateAvailable fires once per new server version.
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
            var feed = (await Http.GetFromJsonAsync<UpdateFeed>(settingsService.LoadSettings().UpdateUrl))!;
            var newer = Version.Parse(feed.Version) > AppInfo.Version;
            _feed = feed;
            return new UpdateCheckResult(true, newer, feed.Version);
        }
        catch (Exception ex)
        {
            // Any failure, such as a bad URL, a network error or an unparsable version, becomes
            // Success false with the exception message.
            return new UpdateCheckResult(false, ErrorMessage: ex.Message);
        }
    }

    public async Task DownloadAndApplyUpdateAsync()
    {
        var installerPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(_feed!.Url).LocalPath));
        await File.WriteAllBytesAsync(installerPath, await Http.GetByteArrayAsync(_feed.Url));
        Process.Start(new ProcessStartInfo(installerPath) { UseShellExecute = true });
        Application.Current?.Quit();
    }
}
