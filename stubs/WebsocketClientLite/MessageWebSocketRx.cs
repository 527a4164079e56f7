// Stand-in for the WebsocketClientLite.PCL library (not served): MessageWebSocketRx and
// ConnectionStatus with the members the two SecureSocket files use, handing on to ClientWebSocket.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reactive.Subjects;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IWebsocketClientLite.PCL;

namespace IWebsocketClientLite.PCL
{
    public enum ConnectionStatus
    {
        Connecting,
        Connected,
        Disconnected,
        Aborted,
        Closed,
        ClosedByServer,
        Close,
        Faulted
    }
}

namespace WebsocketClientLite.PCL
{
    public class MessageWebSocketRx : IDisposable
    {
        private readonly TcpClient _tcpClient;
        private readonly ClientWebSocket _socket = new ClientWebSocket();
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private readonly Subject<ConnectionStatus> _status = new Subject<ConnectionStatus>();
        private readonly Subject<string> _messages = new Subject<string>();

        public MessageWebSocketRx(TcpClient tcpClient)
        {
            _tcpClient = tcpClient;
        }

        public bool IgnoreServerCertificateErrors { get; set; }
        public IDictionary<string, string> Headers { get; set; }
        public SslProtocols TlsProtocolType { get; set; }
        public IObservable<ConnectionStatus> ConnectionStatusObservable => _status;
        public IObservable<string> MessageReceiverObservable => _messages;

        public async Task ConnectAsync(Uri uri, TimeSpan timeout = default)
        {
            if (IgnoreServerCertificateErrors)
                _socket.Options.RemoteCertificateValidationCallback = (s, c, ch, e) => true;
            if (Headers != null)
                foreach (var header in Headers)
                    _socket.Options.SetRequestHeader(header.Key, header.Value);
            _status.OnNext(ConnectionStatus.Connecting);
            using var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token);
            if (timeout > TimeSpan.Zero)
                timeoutCts.CancelAfter(timeout);
            try
            {
                await _socket.ConnectAsync(uri, timeoutCts.Token).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _status.OnNext(ConnectionStatus.Aborted);
                _status.OnNext(ConnectionStatus.Faulted);
                throw new WebSocketException($"Could not connect to {uri}", e);
            }
            _status.OnNext(ConnectionStatus.Connected);
            _ = Task.Run(ReceiveLoop);
        }

        private async Task ReceiveLoop()
        {
            var buffer = new byte[8192];
            var text = new StringBuilder();
            try
            {
                while (_socket.State == WebSocketState.Open)
                {
                    var result = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer), _cts.Token).ConfigureAwait(false);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        _status.OnNext(ConnectionStatus.ClosedByServer);
                        _status.OnNext(ConnectionStatus.Disconnected);
                        return;
                    }
                    text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                    if (result.EndOfMessage)
                    {
                        _messages.OnNext(text.ToString());
                        text.Clear();
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
                _status.OnNext(ConnectionStatus.Aborted);
                _status.OnNext(ConnectionStatus.Faulted);
            }
        }

        public Task SendTextAsync(string message)
        {
            var bytes = Encoding.UTF8.GetBytes(message);
            return _socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, _cts.Token);
        }

        public async Task DisconnectAsync()
        {
            if (_socket.State == WebSocketState.Open)
                await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ConfigureAwait(false);
            _cts.Cancel();
            _status.OnNext(ConnectionStatus.Closed);
            _status.OnNext(ConnectionStatus.Close);
        }

        public void Dispose()
        {
            _cts.Cancel();
            _socket.Dispose();
            _tcpClient?.Dispose();
        }
    }
}
