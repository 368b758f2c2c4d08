// Stand-in for the store asset's simple WebSocket wrapper (global WebSocket class): a connect
// coroutine and a polled receive queue over the WebSocketSharp package's client.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Threading.Tasks;

public class WebSocket
{
    readonly WebSocketSharp.WebSocket socket;
    readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
    volatile bool open, closing;

    // Null until the connection fails or drops.
    public string error { get; private set; }

    public WebSocket(Uri url)
    {
        socket = new WebSocketSharp.WebSocket(url.ToString());
        socket.OnOpen += (sender, e) => open = true;
        socket.OnMessage += (sender, e) => received.Enqueue(e.Data);
        socket.OnError += (sender, e) => error ??= e.Message;
        socket.OnClose += (sender, e) => error ??= closing ? null : "closed " + e.Code + " " + e.Reason;
    }

    // Ends when the socket is open or has failed.
    public IEnumerator Connect()
    {
        // The package's ConnectAsync needs delegate BeginInvoke, which .NET does not have.
        Task.Run(socket.Connect);
        while (!open && error == null)
            yield return null;
    }

    // The next text message received, or null.
    public string RecvString() => received.TryDequeue(out string message) ? message : null;

    public void Close()
    {
        closing = true;
        socket.Close();
    }
}
