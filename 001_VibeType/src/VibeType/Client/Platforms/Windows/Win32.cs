using Microsoft.UI;
using Microsoft.UI.Windowing;

namespace VibeType.Client.Platforms.Windows;

public static class Win32
{
    // The window's AppWindow stops showing in the taskbar and in the Alt+Tab switcher.
    public static void HideFromTaskbar(IntPtr hwnd) =>
        AppWindow.GetFromWindowId(Win32Interop.GetWindowIdFromWindow(hwnd)).IsShownInSwitchers = false;
}
