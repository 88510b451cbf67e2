// Replacement for the RconSharp package, which NuGet does not serve: the INetworkSocket
// interface that RconMessenger is constructed with. The real socket work is done by CoreRCON
// inside RconMessenger, so this interface has no members.
namespace RconSharp
{
    public interface INetworkSocket
    {
    }
}
