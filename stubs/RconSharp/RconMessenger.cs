// Replacement for the RconSharp package, which NuGet does not serve: RconMessenger, with only the
// calls Form1 makes; the RCON protocol work is done by CoreRCON. The connection is closed after
// each command's reply, as Form1 makes a new messenger per message and never disposes it.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using CoreRCON;

namespace RconSharp
{
    public class RconMessenger
    {
        // CoreRCON 5.0.5 has no timeout on its async calls, so each one is bounded here.
        private const int TimeoutMilliseconds = 10000;

        private IPEndPoint endpoint;
        private RCON rcon;

        public RconMessenger(INetworkSocket socket)
        {
        }

        // Only records the server; AuthenticateAsync opens the connection.
        public async Task<bool> ConnectAsync(string host, int port)
        {
            // CoreRCON only opens IPv4 sockets.
            if (!IPAddress.TryParse(host, out IPAddress address))
                address = (await Dns.GetHostAddressesAsync(host)).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            Close();
            endpoint = new IPEndPoint(address, port);
            return true;
        }

        // False for a wrong password; SocketException if the server cannot be reached or times out.
        public async Task<bool> AuthenticateAsync(string password)
        {
            if (endpoint == null)
                throw new InvalidOperationException("Call ConnectAsync first.");
            Close();
            rcon = new RCON(endpoint, password ?? "");
            try
            {
                await WithTimeout(rcon.ConnectAsync());
                return true;
            }
            catch (AuthenticationException)
            {
                Close();
                return false;
            }
            catch
            {
                Close();
                throw;
            }
        }

        public async Task<string> ExecuteCommandAsync(string command)
        {
            if (rcon == null)
                throw new InvalidOperationException("Call AuthenticateAsync first.");
            try
            {
                Task<string> reply = rcon.SendCommandAsync(command);
                await WithTimeout(reply);
                return await reply;
            }
            finally
            {
                Close();
            }
        }

        private static async Task WithTimeout(Task task)
        {
            if (await Task.WhenAny(task, Task.Delay(TimeoutMilliseconds)) != task)
                throw new SocketException((int)SocketError.TimedOut);
            await task;
        }

        private void Close()
        {
            if (rcon == null)
                return;
            try
            {
                rcon.Dispose();
            }
            catch (Exception)
            {
                // Thrown when the socket never connected.
            }
            rcon = null;
        }
    }
}
