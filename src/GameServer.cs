/*
 * Data holder for one game server's map, folder, RCON endpoint and password, and whitelist path;
 * it validates nothing.
 */
using System.Net;

namespace ARK_Cross_Ark_Chat
{
    public class GameServer
    {
        public string MapName { get; set; }
        public string ServerDirectory { get; set; }
        public IPAddress IP { get; set; }
        public int RCONPort { get; set; }
        public string AdminPassword { get; set; }
        public string WhitelistPath { get; set; }
    }
}
