using VibeType.Client.Platforms.Windows;
using VibeType.Core.Enums;

namespace VibeType.Tests;

public class HotkeyTests
{
    private const int LeftShift = 0xA0, RightShift = 0xA1, LeftCtrl = 0xA2, RightCtrl = 0xA3, RightAlt = 0xA5;

    [Fact]
    public void ASideNeutralComboTakesEitherSideUntilAKeyIsReleased()
    {
        var pressed = new HashSet<int> { RightCtrl };
        Assert.False(GlobalKeyboardHook.IsComplete(HotkeyCombo.CtrlAlt, pressed));
        pressed.Add(RightAlt);
        Assert.True(GlobalKeyboardHook.IsComplete(HotkeyCombo.CtrlAlt, pressed));
        pressed.Remove(RightCtrl);
        Assert.False(GlobalKeyboardHook.IsComplete(HotkeyCombo.CtrlAlt, pressed));
    }

    [Fact]
    public void ASideSpecificComboTakesOnlyItsSides()
    {
        Assert.True(GlobalKeyboardHook.IsComplete(HotkeyCombo.LeftCtrlRightShift, new HashSet<int> { LeftCtrl, RightShift }));
        Assert.False(GlobalKeyboardHook.IsComplete(HotkeyCombo.LeftCtrlRightShift, new HashSet<int> { LeftCtrl, LeftShift }));
        Assert.False(GlobalKeyboardHook.IsComplete(HotkeyCombo.LeftCtrlAlt, new HashSet<int> { RightCtrl, RightAlt }));
    }
}
