/*
 * Observable setting that pairs an output device's id and name with the AudioAction to apply to
 * it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using VibeType.Core.Enums;

namespace VibeType.Core.Models
{
    public partial class AudioDeviceConfig : ObservableObject
    {
        /// <summary>
        /// The toolkit generates a change-notifying public property from each attributed field, so
        /// the class must stay partial.
        /// </summary>
        [ObservableProperty]
        private string _deviceId = string.Empty;

        [ObservableProperty]
        private string _deviceName = string.Empty;

        [ObservableProperty]
        private AudioAction _action = AudioAction.None;
    }
}
