// DiscordServer: a plain stand-in for the parts of Discord that the program talks to.
// Replaces Discord's webhook API (POST /api/webhooks/{id}/{token}) and its bot gateway (a WebSocket, v10 JSON);
// POST /channels/{channelId}/messages lets a person speak in a channel as any user.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

// Plays Discord for the tests: webhook posts and gateway events are printed to the console, and a
// message posted to a channel is sent as MESSAGE_CREATE to each bot connection that has
// identified.
var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning); // keeps "Now listening on: ..." and this program's lines
var app = builder.Build();
app.UseWebSockets();

var bots = new ConcurrentDictionary<Bot, bool>();
long sequence = 0;
long messageId = 1000000000000000000;

app.MapPost("/api/webhooks/{id}/{token}", async (string id, HttpRequest request) =>
{
    string content = (await ReadJsonAsync(request))?["content"]?.ToString();
    if (string.IsNullOrEmpty(content))
    {
        Print($"[webhook {id}] rejected: empty message");
        return Results.Json(new { message = "Cannot send an empty message", code = 50006 }, statusCode: 400);
    }
    Print($"[webhook {id}] {content}");
    return Results.NoContent();
});

app.MapPost("/channels/{channelId}/messages", async (string channelId, HttpRequest request) =>
{
    JsonNode body = await ReadJsonAsync(request);
    string id = Interlocked.Increment(ref messageId).ToString();
    var data = new JsonObject
    {
        ["id"] = id,
        ["channel_id"] = channelId,
        ["author"] = new JsonObject
        {
            ["id"] = body?["author_id"]?.ToString(),
            ["username"] = body?["username"]?.ToString(),
            ["global_name"] = body?["global_name"]?.ToString()
        },
        ["content"] = body?["content"]?.ToString()
    };
    int delivered = 0;
    foreach (Bot bot in bots.Keys)
    {
        if (await bot.TrySendAsync(Dispatch("MESSAGE_CREATE", data.DeepClone())))
        {
            delivered++;
        }
    }
    Print($"[channel {channelId}] {data["author"]["username"]} ({data["author"]["id"]}): {data["content"]} -> {delivered} bot(s)");
    return Results.Json(new { id, channel_id = channelId, delivered });
});

app.Map("/{**path}", async (HttpContext context) =>
{
    if (!context.WebSockets.IsWebSocketRequest)
    {
        context.Response.StatusCode = 400;
        await context.Response.WriteAsync("Discord stand-in: the gateway takes WebSocket connections only.\n");
        return;
    }
    var bot = new Bot(await context.WebSockets.AcceptWebSocketAsync());
    Print("[gateway] connected");
    await bot.TrySendAsync(new JsonObject { ["op"] = 10, ["d"] = new JsonObject { ["heartbeat_interval"] = 41250 } });
    try
    {
        for (JsonNode payload; (payload = await bot.ReceiveAsync(app.Lifetime.ApplicationStopping)) != null;)
        {
            JsonNode d = payload["d"];
            switch ((int)payload["op"])
            {
                case 1:
                    await bot.TrySendAsync(new JsonObject { ["op"] = 11 });
                    Print($"[gateway] heartbeat {d?.ToJsonString() ?? "null"} answered");
                    break;
                // Discord closes with 4004 only for a token it does not accept; this stub accepts
                // any non-empty token.
                case 2 when string.IsNullOrEmpty(d?["token"]?.ToString()):
                    Print("[gateway] identify rejected: no token");
                    await bot.CloseAsync(4004, "Authentication failed.");
                    break;
                case 2:
                    var user = new JsonObject { ["id"] = "1000000000000000001", ["username"] = "bot", ["bot"] = true };
                    // Discord's READY also carries session_id and resume_gateway_url, which this
                    // stub leaves out.
                    var ready = new JsonObject { ["v"] = 10, ["user"] = user, ["guilds"] = new JsonArray(), ["private_channels"] = new JsonArray() };
                    await bot.TrySendAsync(Dispatch("READY", ready));
                    bots[bot] = true;
                    Print($"[gateway] bot identified: token {d?["token"]}, intents {d?["intents"]}");
                    break;
                case 3:
                    Print($"[gateway] presence update {d?.ToJsonString()}");
                    break;
            }
        }
    }
    catch (Exception ex) when (ex is WebSocketException || ex is JsonException || ex is OperationCanceledException)
    {
    }
    bots.TryRemove(bot, out _);
    Print("[gateway] disconnected");
});

app.Run();

JsonObject Dispatch(string type, JsonNode data) =>
    new JsonObject { ["op"] = 0, ["s"] = Interlocked.Increment(ref sequence), ["t"] = type, ["d"] = data };

static async Task<JsonNode> ReadJsonAsync(HttpRequest request)
{
    try { return await JsonNode.ParseAsync(request.Body); }
    catch (JsonException) { return null; }
}

static void Print(string line)
{
    Console.WriteLine(line);
    Console.Out.Flush();
}

class Bot(WebSocket socket)
{
    private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);

    public async Task<bool> TrySendAsync(JsonNode payload)
    {
        await _sendLock.WaitAsync();
        try
        {
            await socket.SendAsync(Encoding.UTF8.GetBytes(payload.ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None);
            return true;
        }
        catch (Exception) { return false; }
        finally { _sendLock.Release(); }
    }

    public Task CloseAsync(int code, string reason) => socket.CloseOutputAsync((WebSocketCloseStatus)code, reason, CancellationToken.None);

    public async Task<JsonNode> ReceiveAsync(CancellationToken stopping)
    {
        var buffer = new byte[16384];
        var text = new MemoryStream();
        while (true)
        {
            WebSocketReceiveResult result = await socket.ReceiveAsync(buffer, stopping);
            if (result.MessageType == WebSocketMessageType.Close)
            {
                return null;
            }
            text.Write(buffer, 0, result.Count);
            if (result.EndOfMessage)
            {
                return JsonNode.Parse(text.ToArray());
            }
        }
    }
}
