// Stand-in for the game's servers (the ranking, events and tracking servlets and the live
// WebSocket feed): answers GETs from the JSON files under data/, also when asked as a proxy, and
// sends the lines of data/WebSocketServer/TestServlet.txt to each WebSocket client.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class GameServer
{
    static readonly string data = Path.Combine(AppContext.BaseDirectory, "data");
    static WebApplication app;

    public static WebApplication Start()
    {
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls("http://127.0.0.1:8080");
        app = builder.Build();
        app.UseWebSockets();
        app.Run(Answer);
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    public static void Stop() => app.StopAsync().GetAwaiter().GetResult();

    // A proxied request (an absolute URL) reaches here with its own host and path.
    static async Task Answer(HttpContext context)
    {
        HttpRequest request = context.Request;
        Console.WriteLine("server: " + request.Method + " " + request.Host + request.Path + request.QueryString);
        if (context.WebSockets.IsWebSocketRequest && request.Path == "/WebSocketServer/TestServlet")
        {
            await Feed(await context.WebSockets.AcceptWebSocketAsync());
            return;
        }
        string file = Path.Combine(data, request.Path.Value.TrimStart('/') + ".json");
        if (request.Method != "GET" || !File.Exists(file))
        {
            context.Response.StatusCode = 404;
            return;
        }
        context.Response.ContentType = "application/json";
        await context.Response.SendFileAsync(file);
    }

    // Sends every line in order, then keeps the socket open until the client closes it. The
    // package's client drops what arrives before its open handshake has finished on .NET (it
    // hands it on with delegate BeginInvoke, which .NET lacks), so the feed starts a moment later.
    static async Task Feed(WebSocket socket)
    {
        await Task.Delay(300);
        foreach (string line in File.ReadAllLines(Path.Combine(data, "WebSocketServer", "TestServlet.txt")))
            await socket.SendAsync(Encoding.UTF8.GetBytes(line), WebSocketMessageType.Text, true, app.Lifetime.ApplicationStopping);
        byte[] buffer = new byte[1024];
        while ((await socket.ReceiveAsync(buffer, app.Lifetime.ApplicationStopping)).MessageType != WebSocketMessageType.Close) { }
        await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, default);
    }
}
