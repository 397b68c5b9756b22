/*
 * Shares one lazily started host across all tests, gives each caller a fresh data folder through
 * XDG_DATA_HOME, and serves canned HTTP answers by path from a local listener. Test
 * parallelization is off because the host, the console output and the environment variable are
 * process-wide.
 */
using System.Net;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using VibeType.WindowsHost;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VibeType.Tests;

internal static class TestHost
{
    public static readonly StringWriter Output = new();

    /// <summary>
    /// The first Get runs this once: output is redirected before Start so everything the host
    /// prints lands in Output, and the small wav file's path is passed as the host's argument.
    /// </summary>
    private static readonly Lazy<IServiceProvider> Services = new(() =>
    {
        var wav = Path.Combine(NewDataFolder(), "speech.wav");
        File.WriteAllText(wav, "RIFF");
        Console.SetOut(Output);
        return HostRuntime.Start(wav);
    });

    public static T Get<T>() where T : notnull => Services.Value.GetRequiredService<T>();

    public static string NewDataFolder()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        return Directory.CreateDirectory(Path.Combine(folder, "VibeType")).FullName;
    }
}

internal sealed class LocalServer : IDisposable
{
    private readonly HttpListener _listener = new();

    public LocalServer()
    {
        // Next excludes its upper bound, so the port falls in 20000–59999.
        Url = $"http://127.0.0.1:{Random.Shared.Next(20000, 60000)}/";
        _listener.Prefixes.Add(Url);
        _listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var context = await _listener.GetContextAsync();
                Requests.Add(await new StreamReader(context.Request.InputStream).ReadToEndAsync());
                // Unknown paths get 404 with an empty JSON object; every request body, even an
                // empty one, is appended to Requests before answering.
                var (status, body) = Answers.GetValueOrDefault(context.Request.Url!.AbsolutePath, (404, "{}"u8.ToArray()));
                context.Response.StatusCode = status;
                context.Response.ContentLength64 = body.Length;
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        });
    }

    public string Url { get; }
    public Dictionary<string, (int, byte[])> Answers { get; } = new();
    public List<string> Requests { get; } = new();

    public void Answer(string path, string body, int status = 200) => Answers[path] = (status, Encoding.UTF8.GetBytes(body));

    public void Dispose() => _listener.Close();
}
