// Stand-in for what Windows and WinUI do for the app: a UI thread, dispatcher, AppInfo, screen
// reader and native windows.
using System.Collections.Concurrent;
using HarmonyLib;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Accessibility;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Platform;
using VibeType.Client;
using NativeWindow = Microsoft.UI.Xaml.Window;

namespace VibeType.WindowsHost;

public class HostRuntime : SynchronizationContext, IDispatcher, IDispatcherProvider, IAppInfo
{
    private static readonly HostRuntime Ui = new();
    private readonly BlockingCollection<Action> _queue = new();
    private Thread? _thread;

    public bool IsDispatchRequired => Thread.CurrentThread != _thread;
    public bool Dispatch(Action action) { _queue.Add(action); return true; }
    /// <summary>
    /// Both throw here, whereas MAUI's dispatcher runs delayed work and creates timers.
    /// </summary>
    public bool DispatchDelayed(TimeSpan delay, Action action) => throw new NotSupportedException();
    public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
    public IDispatcher? GetForCurrentThread() => IsDispatchRequired ? null : this;
    public override void Post(SendOrPostCallback d, object? state) => Dispatch(() => d(state));

    public string PackageName => "VibeType";
    public string Name => "VibeType";
    public Version Version => typeof(App).Assembly.GetName().Version!;
    public string VersionString => Version.ToString();
    public string BuildString => Version.Revision.ToString();
    /// <summary>
    /// Does nothing, while MAUI's AppInfo opens the app's settings page.
    /// </summary>
    public void ShowSettingsUI() { }
    /// <summary>
    /// Fixed to Light, while MAUI's AppInfo reports the current system theme.
    /// </summary>
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

    public static IServiceProvider Start(string? microphoneWav)
    {
        var started = new TaskCompletionSource<IServiceProvider>();
        Ui._thread = new Thread(() =>
        {
            SetSynchronizationContext(Ui);
            started.SetResult(Launch(microphoneWav));
            foreach (var action in Ui._queue.GetConsumingEnumerable()) action();
        });
        Ui._thread.Start();
        return started.Task.Result;
    }

    private static IServiceProvider Launch(string? microphoneWav)
    {
        DispatcherProvider.SetCurrent(Ui);
        AccessTools.Method(typeof(AppInfo), "SetCurrent").Invoke(null, [Ui]);
        AccessTools.Method(typeof(SemanticScreenReader), "SetDefault").Invoke(null, [Devices.Create<ISemanticScreenReader, Devices>()]);
        var harmony = new Harmony("VibeType.WindowsHost");
        harmony.Patch(AccessTools.PropertyGetter(typeof(MainThread), "PlatformIsMainThread"), new(typeof(HostRuntime), nameof(IsMainThread)));
        harmony.Patch(AccessTools.Method(typeof(MainThread), "PlatformBeginInvokeOnMainThread"), new(typeof(HostRuntime), nameof(BeginInvoke)));

        var builder = MauiProgram.CreateBuilder();
        builder.ConfigureMauiHandlers(h => h.AddHandler<Microsoft.Maui.Controls.Application, ApplicationHandler>().AddHandler<Microsoft.Maui.Controls.Window, WindowHandler>());
        Devices.Add(builder.Services, microphoneWav);
        var services = builder.Build().Services;
        var app = services.GetRequiredService<IApplication>();
        app.ToHandler(new MauiContext(services));
        app.Handler!.Invoke(nameof(IApplication.OpenWindow), new OpenWindowRequest());
        return services;
    }

    private static bool IsMainThread(ref bool __result) { __result = !Ui.IsDispatchRequired; return false; }

    private static bool BeginInvoke(Action action) { Ui.Dispatch(action); return false; }

    private class ApplicationHandler() : ElementHandler<IApplication, object>(new PropertyMapper<IApplication, ApplicationHandler>(), new CommandMapper<IApplication, ApplicationHandler>
    {
        [nameof(IApplication.OpenWindow)] = (handler, app, args) =>
        {
            var context = new MauiContext(handler.MauiContext!.Services);
            var window = app.CreateWindow(new ActivationState(context, (args as OpenWindowRequest)?.State ?? new PersistedState()));
            window.ToHandler(context);
            window.Created();
        },
        [nameof(IApplication.CloseWindow)] = (handler, app, args) => ((NativeWindow)((IWindow)args!).Handler!.PlatformView!).Close(),
    })
    {
        protected override object CreatePlatformElement() => new();
    }

    /// <summary>
    /// The mapper is empty, so the title, size and position are applied once on connect; MAUI's own
    /// window handler also maps later changes.
    /// </summary>
    private class WindowHandler() : ElementHandler<IWindow, NativeWindow>(new PropertyMapper<IWindow, WindowHandler>())
    {
        protected override NativeWindow CreatePlatformElement() => new();

        protected override void ConnectHandler(NativeWindow platformView)
        {
            platformView.AppWindow.Title = VirtualView.Title ?? "VibeType";
            platformView.AppWindow.Show();
            platformView.AppWindow.Resize(new((int)VirtualView.Width, (int)VirtualView.Height));
            if (!double.IsNaN(VirtualView.X)) platformView.AppWindow.Move(new((int)VirtualView.X, (int)VirtualView.Y));
            platformView.Closed += (_, _) => VirtualView.Destroying();
        }
    }
}
