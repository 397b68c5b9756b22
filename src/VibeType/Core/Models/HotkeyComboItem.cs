/*
 * Pairs a HotkeyCombo value with the text shown for it.
 */
using VibeType.Core.Enums;

namespace VibeType.Core.Models
{
    public class HotkeyComboItem
    {
        public HotkeyCombo Value { get; set; }
        public string DisplayName { get; set; } = string.Empty;
    }
}
