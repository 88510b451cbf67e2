/*
 * Checks how chat from one server's game log is relayed over RCON to the other servers, and how
 * log lines are sorted into message kinds. The relay test starts local RCON listeners that record
 * what they receive into one shared queue, points each server folder at a listener's port, appends
 * lines to a log, ticks the window, then pumps until the expected count arrives. The
 * classification test calls GetMessageType on a constructed Form1 with one sample line per kind.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ARK_Cross_Ark_Chat.Properties;
using ArkServer;
using Xunit;

namespace ARK_Cross_Ark_Chat.Tests
{
    public class RelayTests : FormTest
    {
        [Fact]
        public void PlayerChatReachesOnlyTheOtherServers()
        {
            ConcurrentQueue<string> received = new ConcurrentQueue<string>();
            // Both listeners feed one queue, with each entry naming the map that received it.
            using (RconServer island = StartRcon("TheIsland", received), ragnarok = StartRcon("Ragnarok", received))
            {
                // Each server folder is given its listener's port, so RCON commands reach that
                // listener.
                string islandDir = MakeServer("TheIsland", island.Port), ragnarokDir = MakeServer("Ragnarok", ragnarok.Port);
                Start();
                AddRow("TheIsland", islandDir, true);
                AddRow("Ragnarok", ragnarokDir, true);

                // The game pads the line counter with spaces while it is under 100.
                File.AppendAllLines(LogPath(islandDir), new[] { Line("Alice (Ally): hello all"), Line("Alice (Ally): padded").Replace("[123]", "[ 42]") });
                // A log of another name written later is not the game log and is not polled.
                string other = Path.Combine(Path.GetDirectoryName(LogPath(islandDir)), "ShooterGame.log");
                File.WriteAllLines(other, new[] { Line("Eve (Eve): not from the game log") });
                File.SetLastWriteTime(other, DateTime.Now.AddMinutes(1));
                Tick();
                // After the expected count arrives, a further Pump leaves time for any wrong extra
                // relay to show up in the queue.
                Assert.True(Pump(() => received.Count > 1));
                Pump();
                // Sorting removes dependence on arrival order; TheIsland receives nothing from its
                // own log.
                Assert.Equal(new[] { "Ragnarok got ServerChat [TheIsland] Alice (Ally): hello all", "Ragnarok got ServerChat [TheIsland] Alice (Ally): padded" }, received.OrderBy(r => r));

                // With "/all" required, only the line holding "/all " is relayed.
                Settings.Default.SRequireSlashAll = true;
                File.AppendAllLines(LogPath(ragnarokDir), new[] { Line("Bob (Bobby): just here"), Line("Bob (Bobby): /all everyone") });
                Tick();
                Assert.True(Pump(() => received.Count > 2));
                Pump();
                // Skip(2) looks only at new arrivals; Single proves "just here" was dropped, and
                // "/all" stays in the relayed text.
                Assert.Equal("TheIsland got ServerChat [Ragnarok] Bob (Bobby): /all everyone", Assert.Single(received.Skip(2)));
            }
        }

        [Fact]
        public void LogLinesAreClassifiedByKind()
        {
            // Form1 is only constructed; GetMessageType needs no started window.
            Form = new Form1();
            var lines = new Dictionary<string, MessageType>
            {
                [Line("AdminCmd: ListPlayers (PlayerName: Boss, ARKID: 1, SteamID: 2)")] = MessageType.Admin,
                [Line("SERVER: Restart in 5 minutes")] = MessageType.Server,
                ["[2026.12.14-10.00.00:000][  0]Log file open, 12/14/26 10:00:00"] = MessageType.Server,
                [Line("Alice joined this ARK!")] = MessageType.Server,
                [Line("Tribe Raptors, ID 1234: Day 5, 10:00:00: Alice froze Rex")] = MessageType.Tribe,
                [Line("Alice - Lvl 30 (Raptors) was killed by a Rex - Lvl 120 ()!")] = MessageType.Tribe,
                [Line("Alice of Tribe Raptors Tamed a Rex - Lvl 120 (Rex)!")] = MessageType.Tribe,
                [Line("Alice (Ally): hello")] = MessageType.Player,
                ["not a log line"] = MessageType.None,
                [""] = MessageType.None,
            };
            foreach (var line in lines)
            {
                // Pairing each line with its result makes a failure show which line was
                // misclassified.
                Assert.Equal((line.Key, line.Value), (line.Key, Form.GetMessageType(line.Key)));
            }
        }
    }
}
