/*
 * A disposable global key hook that watches two configurable combos and raises a bool event when
 * either one's state changes.
 */
using VibeType.Core.Enums;

namespace VibeType.Core.Interfaces
{
    public interface IGlobalKeyboardHook : IDisposable
    {
        event EventHandler<bool>? CtrlAltStateChanged;
        event EventHandler<bool>? SecondaryHotkeyStateChanged;
        void SetHotkeyCombo(HotkeyCombo combo);
        void SetSecondaryHotkeyCombo(HotkeyCombo combo);
    }
}
