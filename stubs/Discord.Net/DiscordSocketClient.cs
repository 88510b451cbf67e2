// Discord.Net stand-in: a client for Discord's gateway (v10, JSON text frames, no compression).
// Replaces DiscordSocketClient of the NuGet package Discord.Net with only what Form1 uses:
// login, start, presence (status and activity) and the MessageReceived event.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Discord.WebSocket
{
    public class DiscordSocketClient
    {
        public const string DefaultGatewayHost = "wss://gateway.discord.gg/?v=10&encoding=json";

        // GUILDS | GUILD_MESSAGES | DIRECT_MESSAGES | MESSAGE_CONTENT
        private const int Intents = (1 << 0) | (1 << 9) | (1 << 12) | (1 << 15);

        private readonly Uri _gateway;
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        private readonly object _lock = new object();
        private ClientWebSocket _socket;
        private Task _dispatch = Task.CompletedTask;
        private string _token;
        private long? _sequence;
        private bool _ready;
        private UserStatus? _status;
        private JObject _activity;

        public event Func<SocketMessage, Task> MessageReceived;

        public DiscordSocketClient() : this(new DiscordSocketConfig())
        {
        }

        public DiscordSocketClient(DiscordSocketConfig config)
        {
            string host = config?.GatewayHost;
            _gateway = new Uri(string.IsNullOrWhiteSpace(host) ? DefaultGatewayHost : host);
        }

        /// <summary>
        /// Only records the token and ignores tokenType and validateToken. Discord.Net's LoginAsync
        /// checks the token and signs in over REST, so a bad token fails at login there. In this
        /// stub, a bad token shows up only after StartAsync, when the gateway closes with 4004 and
        /// RunAsync logs it and stops.
        /// </summary>
        public Task LoginAsync(TokenType tokenType, string token, bool validateToken = true)
        {
            _token = token;
            return Task.CompletedTask;
        }

        /// <summary>Returns once connected (a failed first connection throws); then runs in the background
        /// and reconnects, with a new IDENTIFY, whenever the connection drops.</summary>
        public async Task StartAsync()
        {
            await ConnectAsync().ConfigureAwait(false);
            _ = Task.Run(RunAsync);
        }

        public Task SetStatusAsync(UserStatus status)
        {
            lock (_lock) { _status = status; }
            return SendPresenceAsync();
        }

        public Task SetGameAsync(string name, string streamUrl = null, ActivityType type = ActivityType.Playing)
        {
            var activity = new JObject { ["name"] = name, ["type"] = (int)type };
            if (streamUrl != null)
            {
                activity["url"] = streamUrl;
            }
            lock (_lock) { _activity = name == null ? null : activity; }
            return SendPresenceAsync();
        }

        private async Task ConnectAsync()
        {
            var socket = new ClientWebSocket();
            await socket.ConnectAsync(_gateway, CancellationToken.None).ConfigureAwait(false);
            lock (_lock) { _socket = socket; _sequence = null; }
        }

        private async Task RunAsync()
        {
            while (true)
            {
                ClientWebSocket socket = _socket;
                try
                {
                    await ReceiveLoopAsync(socket).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Discord gateway: " + ex.Message);
                }
                lock (_lock) { _ready = false; }
                socket.Abort();
                int code = (int)(socket.CloseStatus ?? 0);
                if (code == 4004 || code >= 4010) // bad token, intents not allowed, ...: retrying will not help
                {
                    Console.Error.WriteLine($"Discord gateway closed the connection: {code} {socket.CloseStatusDescription}");
                    return;
                }
                do
                {
                    await Task.Delay(5000).ConfigureAwait(false);
                }
                while (!await TryAsync(ConnectAsync).ConfigureAwait(false));
            }
        }

        private static async Task<bool> TryAsync(Func<Task> action)
        {
            try
            {
                await action().ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Discord gateway: " + ex.Message);
                return false;
            }
        }

        private async Task ReceiveLoopAsync(ClientWebSocket socket)
        {
            var buffer = new byte[16384];
            var text = new MemoryStream();
            while (socket.State == WebSocketState.Open)
            {
                WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    return;
                }
                text.Write(buffer, 0, result.Count);
                if (result.EndOfMessage)
                {
                    JObject payload = JObject.Parse(Encoding.UTF8.GetString(text.ToArray()));
                    text.SetLength(0);
                    await HandleAsync(socket, payload).ConfigureAwait(false);
                }
            }
        }

        private async Task HandleAsync(ClientWebSocket socket, JObject payload)
        {
            if (payload["s"]?.Type == JTokenType.Integer)
            {
                _sequence = (long)payload["s"];
            }
            JToken d = payload["d"];
            switch ((int)payload["op"])
            {
                case 0 when (string)payload["t"] == "READY":
                    bool presenceSet;
                    lock (_lock) { _ready = true; presenceSet = _status != null || _activity != null; }
                    if (presenceSet)
                    {
                        await SendPresenceAsync().ConfigureAwait(false);
                    }
                    break;
                case 0 when (string)payload["t"] == "MESSAGE_CREATE":
                    SocketMessage message = ToMessage(d);
                    _dispatch = _dispatch.ContinueWith(_ => RaiseMessageReceived(message)).Unwrap(); // in order, off the receive loop
                    break;
                case 1: // HEARTBEAT asked for
                    await SendAsync(socket, 1, _sequence).ConfigureAwait(false);
                    break;
                case 7: // RECONNECT
                case 9: // INVALID_SESSION
                    socket.Abort();
                    break;
                case 10: // HELLO
                    _ = HeartbeatAsync(socket, (int)d["heartbeat_interval"]);
                    var properties = new JObject { ["os"] = Environment.OSVersion.Platform.ToString(), ["browser"] = "Discord.Net", ["device"] = "Discord.Net" };
                    await SendAsync(socket, 2, new JObject { ["token"] = _token, ["intents"] = Intents, ["properties"] = properties }).ConfigureAwait(false);
                    break;
            }
        }

        private async Task HeartbeatAsync(ClientWebSocket socket, int interval)
        {
            while (await TryAsync(() => Task.Delay(interval)).ConfigureAwait(false) && socket.State == WebSocketState.Open)
            {
                await TryAsync(() => SendAsync(socket, 1, _sequence)).ConfigureAwait(false);
            }
        }

        private static SocketMessage ToMessage(JToken d)
        {
            JToken author = d["author"];
            return new SocketMessage
            {
                Id = ToId(d["id"]),
                Content = (string)d["content"],
                Channel = new SocketChannel { Id = ToId(d["channel_id"]) },
                Author = new SocketUser { Id = ToId(author?["id"]), Username = (string)author?["username"], GlobalName = (string)author?["global_name"] }
            };
        }

        private static ulong ToId(JToken id)
        {
            ulong.TryParse((string)id, out ulong value);
            return value;
        }

        private async Task RaiseMessageReceived(SocketMessage message)
        {
            // Discord.Net reports a failing handler through its Log event; this stub has no Log
            // event and writes the exception to standard error instead.
            foreach (Func<SocketMessage, Task> handler in MessageReceived?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    await handler(message).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Discord MessageReceived handler failed: " + ex);
                }
            }
        }

        /// <summary>Sends the recorded status and activity once READY has come; before that, READY sends them.</summary>
        private Task SendPresenceAsync()
        {
            JObject presence;
            ClientWebSocket socket;
            lock (_lock)
            {
                if (!_ready)
                {
                    return Task.CompletedTask;
                }
                UserStatus current = _status ?? UserStatus.Online;
                string status = current == UserStatus.DoNotDisturb ? "dnd" : current == UserStatus.AFK ? "idle" : current.ToString().ToLowerInvariant();
                var activities = _activity == null ? new JArray() : new JArray(_activity);
                presence = new JObject { ["status"] = status, ["since"] = null, ["afk"] = false, ["activities"] = activities };
                socket = _socket;
            }
            return SendAsync(socket, 3, presence);
        }

        private async Task SendAsync(ClientWebSocket socket, int op, JToken d)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(new JObject { ["op"] = op, ["d"] = d }.ToString(Newtonsoft.Json.Formatting.None));
            await _sendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).ConfigureAwait(false);
            }
            finally
            {
                _sendLock.Release();
            }
        }
    }
}
