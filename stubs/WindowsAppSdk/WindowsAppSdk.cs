// Stand-in for the Windows App SDK types the client uses: a window keeps its size, position and
// visibility and reports each change; nothing is drawn.
using System;
using System.Collections.Generic;
using Microsoft.UI.Windowing;
using Windows.Graphics;

namespace Windows.Graphics
{
    public record struct SizeInt32(int Width, int Height);
    public record struct PointInt32(int X, int Y);
}

namespace Microsoft.UI
{
    public record struct WindowId(ulong Value);

    public static class Win32Interop
    {
        public static WindowId GetWindowIdFromWindow(IntPtr hwnd) => new((ulong)hwnd);
    }
}

namespace WinRT.Interop
{
    public static class WindowNative
    {
        public static IntPtr GetWindowHandle(object target) => (IntPtr)((Microsoft.UI.Xaml.Window)target).AppWindow.Id.Value;
    }
}

namespace Microsoft.UI.Xaml
{
    public class Window
    {
        public Window() => AppWindow = new AppWindow(this);
        public AppWindow AppWindow { get; }
        public event EventHandler? Closed;
        public void Activate() => AppWindow.Show();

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
        public SizeInt32 WorkArea { get; } = new(1920, 1040);
    }

    public class AppWindow
    {
        private static readonly List<AppWindow> Windows = new();
        private readonly Microsoft.UI.Xaml.Window _window;

        internal AppWindow(Microsoft.UI.Xaml.Window window)
        {
            _window = window;
            Windows.Add(this);
            Id = new((ulong)Windows.Count);
        }

        /// <summary>Each change to a window, for the host to print.</summary>
        public static event Action<AppWindow, string>? Changed;
        public event Action<AppWindow, AppWindowClosingEventArgs>? Closing;
        public WindowId Id { get; }
        public string Title { get; set; } = string.Empty;
        public SizeInt32 Size { get; private set; }
        public PointInt32 Position { get; private set; }
        public bool IsVisible { get; private set; }
        public bool IsShownInSwitchers { set => Report(value ? "shown in the taskbar" : "hidden from the taskbar"); }

        public static AppWindow GetFromWindowId(WindowId windowId) => Windows[(int)windowId.Value - 1];
        public void Resize(SizeInt32 size) => Report($"resized to {(Size = size).Width}x{size.Height}");
        public void Move(PointInt32 position) => Report($"moved to {(Position = position).X},{position.Y}");
        public void Show() { IsVisible = true; Report("shown"); }
        public void Hide() { IsVisible = false; Report("hidden"); }

        /// <summary>What the title bar's close button does.</summary>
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
        // The stand-in has no runtime to load.
        public static int WindowsAppRuntime_EnsureIsLoaded() => 0;
    }
}
