// Stand-in for the RCON side of an ARK game server (the game server itself is not rebuilt):
// a Source RCON listener on 127.0.0.1 that checks the admin password and answers each command
// with "Ran command: <command>". One thread per connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ArkServer
{
    public class RconServer : IDisposable
    {
        // Source RCON packet types.
        private const int ResponseValue = 0;
        private const int ExecCommand = 2;
        private const int AuthResponse = 2;
        private const int Auth = 3;
        private const int MaxBody = 4000;

        private readonly string password;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;

        public RconServer(int port, string password)
        {
            Port = port;
            this.password = password ?? "";
        }

        // After Start, the real port (also when 0 was asked for).
        public int Port { get; private set; }

        public event Action<string> CommandReceived;

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener?.Stop();
            lock (clients)
            {
                foreach (TcpClient client in clients)
                    client.Close();
                clients.Clear();
            }
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients)
                        clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                var reader = new BinaryReader(stream);
                bool loggedIn = false;
                while (true)
                {
                    // size, id, type, body, two NUL bytes; size counts from id on.
                    int size = reader.ReadInt32();
                    if (size < 10 || size > MaxBody + 100)
                        break;
                    int id = reader.ReadInt32();
                    int type = reader.ReadInt32();
                    byte[] rest = reader.ReadBytes(size - 8);
                    if (rest.Length != size - 8)
                        break;
                    string body = Encoding.UTF8.GetString(rest, 0, size - 10);

                    if (type == Auth)
                    {
                        loggedIn = body == password;
                        Send(stream, loggedIn ? id : -1, AuthResponse, "");
                        if (!loggedIn)
                            break;
                    }
                    else if (type == ExecCommand && loggedIn)
                    {
                        CommandReceived?.Invoke(body);
                        // Every command gets this same echo, whatever the command is, whereas a
                        // real game server's RCON answers with the command's own output.
                        string reply = "Ran command: " + body;
                        Send(stream, id, ResponseValue, reply.Length > MaxBody ? reply.Substring(0, MaxBody) : reply);
                    }
                    else if (type == ResponseValue && loggedIn)
                    {
                        // End-of-reply marker of multi-packet clients: mirrored back.
                        Send(stream, id, ResponseValue, "");
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                lock (clients)
                    clients.Remove(client);
                client.Close();
            }
        }

        private static void Send(Stream stream, int id, int type, string body)
        {
            byte[] text = Encoding.UTF8.GetBytes(body);
            var packet = new MemoryStream();
            var writer = new BinaryWriter(packet);
            writer.Write(text.Length + 10);
            writer.Write(id);
            writer.Write(type);
            writer.Write(text);
            writer.Write((short)0);
            byte[] bytes = packet.ToArray();
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
