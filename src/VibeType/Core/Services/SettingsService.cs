/*
 * Stores AppSettings as indented JSON in settings.json under a VibeType folder in local
 * application data. Loading with no file, or with a file holding JSON null, gives fresh defaults,
 * and saving creates the folder first. DataFolder and JsonOptions are shared with the other
 * services.
 */
using System.Text.Json;
using VibeType.Core.Interfaces;
using VibeType.Core.Models;

namespace VibeType.Core.Services;

public class SettingsService : ISettingsService
{
    public static string DataFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VibeType");

    internal static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    private static string SettingsPath => Path.Combine(DataFolder, "settings.json");

    public AppSettings LoadSettings() =>
        ConfigurationExists() ? JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(SettingsPath), JsonOptions) ?? new() : new();

    public void SaveSettings(AppSettings settings)
    {
        Directory.CreateDirectory(DataFolder);
        File.WriteAllText(SettingsPath, JsonSerializer.Serialize(settings, JsonOptions));
    }

    public bool ConfigurationExists() => File.Exists(SettingsPath);
}
