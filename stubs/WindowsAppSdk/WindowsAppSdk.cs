// Stand-in for the Windows App SDK types the client uses: windows report each change, drawing nothing.
using System;
using System.Collections.Generic;
using Microsoft.UI.Windowing;
using Windows.Graphics;

namespace Windows.Graphics
{
    public record struct SizeInt32(int Width, int Height);
    public record struct PointInt32(int X, int Y);
    public record struct RectInt32(int X, int Y, int Width, int Height);
}

namespace Microsoft.UI
{
    public static class Win32Interop
    {
        /// <summary>
        /// Returns the handle itself, while the real method returns a WindowId struct.
        /// </summary>
        public static IntPtr GetWindowIdFromWindow(IntPtr hwnd) => hwnd;
    }
}

namespace WinRT.Interop
{
    public static class WindowNative
    {
        /// <summary>
        /// Returns the counter id, not the native HWND that the real method gives.
        /// </summary>
        public static IntPtr GetWindowHandle(object target) => ((Microsoft.UI.Xaml.Window)target).AppWindow.Id;
    }
}

namespace Microsoft.UI.Xaml
{
    public class Window
    {
        public Window() => AppWindow = new AppWindow(this);
        public AppWindow AppWindow { get; }
        public event EventHandler? Closed;

        public void Close()
        {
            AppWindow.Report("closed");
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Microsoft.UI.Windowing
{
    public class AppWindowClosingEventArgs
    {
        public bool Cancel { get; set; }
    }

    public class DisplayArea
    {
        public static DisplayArea Primary { get; } = new();
        /// <summary>
        /// A fixed value, while the real property reports the primary monitor's work area.
        /// </summary>
        public RectInt32 WorkArea { get; } = new(0, 0, 1920, 1040);
    }

    public class AppWindow
    {
        private static readonly List<AppWindow> Windows = new();
        private readonly Microsoft.UI.Xaml.Window _window;

        internal AppWindow(Microsoft.UI.Xaml.Window window)
        {
            _window = window;
            Windows.Add(this);
            Id = Windows.Count;
        }

        public static event Action<AppWindow, string>? Changed;
        public event Action<AppWindow, AppWindowClosingEventArgs>? Closing;
        public IntPtr Id { get; }
        public string Title { get; set; } = string.Empty;
        public SizeInt32 Size { get; private set; }
        public PointInt32 Position { get; private set; }
        public bool IsVisible { get; private set; }
        /// <summary>
        /// Only reported here; the real setter hides the window from the taskbar and Alt+Tab.
        /// </summary>
        public bool IsShownInSwitchers { set => Report($"shown in switchers: {value}"); }

        public static AppWindow GetFromWindowId(IntPtr windowId) => Windows[(int)windowId - 1];
        public void Resize(SizeInt32 size) => Report($"resized to {(Size = size).Width}x{size.Height}");
        public void Move(PointInt32 position) => Report($"moved to {(Position = position).X},{position.Y}");
        public void Show() => Report($"visible: {IsVisible = true}");
        public void Hide() => Report($"visible: {IsVisible = false}");

        public void RequestClose()
        {
            var args = new AppWindowClosingEventArgs();
            Closing?.Invoke(this, args);
            if (!args.Cancel) _window.Close();
        }

        internal void Report(string change) => Changed?.Invoke(this, change);
    }
}

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    public static class NativeMethods
    {
        public static int WindowsAppRuntime_EnsureIsLoaded() => 0;
    }
}
