/*
 * Loads and saves AppSettings and reports whether a saved configuration exists.
 */
using VibeType.Core.Models;

namespace VibeType.Core.Interfaces
{
    public interface ISettingsService
    {
        AppSettings LoadSettings();
        void SaveSettings(AppSettings settings);
        bool ConfigurationExists();
    }
}
