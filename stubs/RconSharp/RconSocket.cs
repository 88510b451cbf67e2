// Replacement for the RconSharp.Net45 package, which NuGet does not serve: the RconSocket
// class handed to RconMessenger. CoreRCON opens the TCP connection, so this is only a marker.
namespace RconSharp.Net45
{
    public class RconSocket : INetworkSocket
    {
    }
}
