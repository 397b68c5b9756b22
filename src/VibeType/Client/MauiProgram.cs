/*
 * Creates the MAUI builder for App, registering the core services and the orchestrator as shared
 * singletons and the settings view model and page as new instances per resolve.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using VibeType.Client.Services;
using VibeType.Client.Views;
using VibeType.Core.Interfaces;
using VibeType.Core.Services;
using VibeType.Core.ViewModels;

namespace VibeType.Client;

public static class MauiProgram
{
    public static MauiAppBuilder CreateBuilder()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();
        builder.Services
            .AddSingleton<ISettingsService, SettingsService>()
            .AddSingleton<IHistoryService, HistoryService>()
            .AddSingleton<IOpenAIService, OpenAIService>()
            .AddSingleton<ILocalWhisperService, LocalWhisperService>()
            .AddSingleton<DictationOrchestrator>()
            .AddSingleton<UpdateService>()
            .AddTransient<SettingsViewModel>()
            .AddTransient<SettingsPage>();
        // Left unbuilt so callers can still add device services before Build.
        return builder;
    }
}
