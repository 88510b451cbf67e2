// Discord.Net stand-in: the message, user and channel a MESSAGE_CREATE event carries.
// Replaces SocketMessage, SocketUser and ISocketMessageChannel of the NuGet package Discord.Net, as plain classes.
namespace Discord.WebSocket
{
    public class DiscordSocketConfig
    {
        /// <summary>Gateway address, used as given; empty means Discord's own.</summary>
        public string GatewayHost { get; set; }
    }

    public class SocketMessage
    {
        public ulong Id { get; set; }
        public string Content { get; set; }
        public SocketUser Author { get; set; }
        public SocketChannel Channel { get; set; }
    }

    public class SocketUser
    {
        public ulong Id { get; set; }
        public string Username { get; set; }
        public string GlobalName { get; set; }
    }

    public class SocketChannel
    {
        public ulong Id { get; set; }
    }
}
