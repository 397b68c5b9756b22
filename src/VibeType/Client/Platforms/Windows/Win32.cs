/*
 * Hides a window, given its native handle, from the taskbar and Alt+Tab switchers.
 */
using Microsoft.UI;
using Microsoft.UI.Windowing;

namespace VibeType.Client.Platforms.Windows;

public static class Win32
{
    public static void HideFromTaskbar(IntPtr hwnd) =>
        AppWindow.GetFromWindowId(Win32Interop.GetWindowIdFromWindow(hwnd)).IsShownInSwitchers = false;
}
