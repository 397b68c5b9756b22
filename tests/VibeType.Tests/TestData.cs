[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VibeType.Tests;

internal static class TestData
{
    /// <summary>Points the app's data folder at a new empty folder and returns it.</summary>
    public static string NewDataFolder()
    {
        var folder = Directory.CreateTempSubdirectory("vibetype-").FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        return Path.Combine(folder, "VibeType");
    }
}
