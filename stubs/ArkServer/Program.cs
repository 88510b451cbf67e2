// Stand-in for the RCON side of an ARK game server: `ArkServer.exe PORT PASSWORD` listens on
// 127.0.0.1:PORT and prints each command it runs, until the process is killed.
using System;
using System.Threading;

namespace ArkServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("Usage: ArkServer.exe PORT PASSWORD");
                return 2;
            }

            var server = new RconServer(port, args[1]);
            server.CommandReceived += command => Console.WriteLine($"127.0.0.1:{server.Port} ran: {command}");
            server.Start();
            Console.WriteLine($"RCON listening on 127.0.0.1:{server.Port}");

            // Not Console.ReadLine: it must keep running in the background with no stdin.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
