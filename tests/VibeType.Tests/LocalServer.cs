using System.Net;
using System.Net.Sockets;
using System.Text;

namespace VibeType.Tests;

/// <summary>An HTTP server on 127.0.0.1 that answers each path with what a test set and keeps the request bodies.</summary>
internal sealed class LocalServer : IDisposable
{
    private readonly HttpListener _listener = new();

    public LocalServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        _listener.Prefixes.Add(Url);
        _listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var context = await _listener.GetContextAsync();
                Requests.Add(await new StreamReader(context.Request.InputStream).ReadToEndAsync());
                var (status, body) = Answers.GetValueOrDefault(context.Request.Url!.AbsolutePath, (404, Encoding.UTF8.GetBytes("{\"error\":\"no route\"}")));
                context.Response.StatusCode = status;
                context.Response.ContentLength64 = body.Length;
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        });
    }

    public string Url { get; }
    public Dictionary<string, (int Status, byte[] Body)> Answers { get; } = new();
    public List<string> Requests { get; } = new();

    public void Answer(string path, string body, int status = 200) => Answers[path] = (status, Encoding.UTF8.GetBytes(body));

    public void Dispose() => _listener.Close();
}
