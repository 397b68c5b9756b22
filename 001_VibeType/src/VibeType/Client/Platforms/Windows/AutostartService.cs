using Microsoft.Win32;
using VibeType.Core.Interfaces;

namespace VibeType.Client.Platforms.Windows;

public class AutostartService : IAutostartService
{
    private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

    public bool IsAutostartEnabled
    {
        get => Registry.CurrentUser.OpenSubKey(RunKey)?.GetValue("VibeType") != null;
        set
        {
            using var key = Registry.CurrentUser.CreateSubKey(RunKey);
            if (value) key.SetValue("VibeType", $"\"{Environment.ProcessPath}\"");
            else key.DeleteValue("VibeType", false);
        }
    }
}
