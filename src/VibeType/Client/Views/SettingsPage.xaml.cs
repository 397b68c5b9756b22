/*
 * Settings page that binds a SettingsViewModel, shows the app version and runs a manual update
 * check. The constructor appends start and end markers to a temp log file. If construction throws,
 * it writes the exception to a separate temp file and rethrows. It then gives the view model a
 * CloseRequested callback that closes this page's window. The update button handler asks
 * UpdateService for a check result, asks the user to confirm, then downloads and applies the
 * update, reporting progress in a status label.
 */
using VibeType.Core.ViewModels;
using VibeType.Client.Services;

namespace VibeType.Client.Views;

public partial class SettingsPage : ContentPage
{
    private readonly UpdateService _updateService;

    public SettingsPage(SettingsViewModel viewModel, UpdateService updateService)
    {
        _updateService = updateService;
        try 
        {
            // Appending means the log grows with every page creation rather than holding one run.
            var logPath = Path.Combine(Path.GetTempPath(), "vibetype_settingspage_log.txt");
            File.AppendAllText(logPath, "SettingsPage Constructor Start\n");
            
            InitializeComponent();
            BindingContext = viewModel;

            if (VersionText != null)
            {
                // Get version from AppInfo
                string version = Microsoft.Maui.ApplicationModel.AppInfo.VersionString;
                if (System.Version.TryParse(version, out var v))
                {
                    VersionText.Text = $"Version {v.Major}.{v.Minor}.{v.Build}";
                }
                else
                {
                    VersionText.Text = "Version " + version;
                }
            }

            File.AppendAllText(logPath, "SettingsPage Constructor End\n");
        }
        catch (Exception ex)
        {
            var logPath = Path.Combine(Path.GetTempPath(), "vibetype_settingspage_error.txt");
            // WriteAllText overwrites, so only the most recent constructor failure is kept.
            File.WriteAllText(logPath, ex.ToString());
            throw;
        }

        // Attach close request
        viewModel.CloseRequested = () =>
        {
            // The callback is marshalled to the main thread because window operations must run
            // there. Window is read when the callback runs, and nothing happens if the page is not
            // in a window.
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
            {
                var window = Window;
                if (window != null)
                {
                    Application.Current?.CloseWindow(window);
                }
            });
        };
    }

    private async void OnCheckForUpdatesClicked(object? sender, EventArgs e)
    {
        var button = sender as Button;
        if (button != null)
        {
            // Disabling the button keeps a second click from starting an overlapping check while
            // this one awaits.
            button.IsEnabled = false;
            button.Text = "Checking...";
        }

        try
        {
            UpdateStatusLabel.Text = "Checking for updates...";
            var result = await _updateService.CheckForUpdatesAsync();

            if (result.Success)
            {
                if (result.UpdateAvailable)
                {
                    UpdateStatusLabel.Text = $"Update available: {result.ServerVersion}";
                    bool answer = await DisplayAlert("Update Available", 
                        $"Version {result.ServerVersion} is available. Do you want to download and install it now?", 
                        "Yes", "No");

                    if (answer)
                    {
                        if (button != null) button.Text = "Downloading...";
                        UpdateStatusLabel.Text = "Downloading update...";
                        await _updateService.DownloadAndApplyUpdateAsync();
                    }
                }
                else
                {
                    UpdateStatusLabel.Text = "You are using the latest version.";
                    await DisplayAlert("No Updates", "You are using the latest version.", "OK");
                }
            }
            else
            {
                UpdateStatusLabel.Text = "Check failed: " + result.ErrorMessage;
                await DisplayAlert("Update Check Failed", "Failed to check for updates: " + result.ErrorMessage, "OK");
            }
        }
        catch (Exception ex)
        {
            UpdateStatusLabel.Text = "An unexpected error occurred.";
            await DisplayAlert("Error", "An unexpected error occurred: " + ex.Message, "OK");
        }
        finally
        {
            // Runs after success, a declined update or an exception, so the button is always
            // re-enabled with its original label.
            if (button != null)
            {
                button.IsEnabled = true;
                button.Text = "Check for Updates";
            }
        }
    }
}
