using System;
using System.IO;
using Microsoft.Maui.Controls;

namespace VibeType.Client;

public partial class AppShell : Shell
{
    public AppShell()
    {
        try
        {
            // Start and end markers go to the temp folder, so a failure inside InitializeComponent
            // leaves a trace on disk.
            var logPath = Path.Combine(Path.GetTempPath(), "vibetype_appshell_log.txt");
            File.AppendAllText(logPath, "AppShell Constructor Start\n");
            InitializeComponent();
            File.AppendAllText(logPath, "AppShell Constructor End\n");
        }
        catch (Exception ex)
        {
            File.WriteAllText(Path.Combine(Path.GetTempPath(), "vibetype_appshell_error.txt"), ex.ToString());
            // The error is written to disk, then rethrown so startup still fails as it would
            // without the log.
            throw;
        }
    }
}
