using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using ARK_Cross_Ark_Chat.Properties;
using ArkServer;
using Newtonsoft.Json;
using Xunit;

namespace ARK_Cross_Ark_Chat.Tests
{
    // Starts the Discord stand-in (stubs/DiscordServer) once for the bot tests.
    public class DiscordServerFixture : IDisposable
    {
        /// <summary>
        /// Found only after start-up, because port 0 lets the system choose the port.
        /// </summary>
        public readonly string Url;
        public readonly ConcurrentQueue<string> Output = new ConcurrentQueue<string>();
        readonly Process server;

        public DiscordServerFixture()
        {
            string project = Path.Combine(FormTest.Root, "stubs", "DiscordServer");
            // The build must finish before the built DLL can be started.
            Dotnet($"build \"{project}\" -o \"{Path.Combine(FormTest.Temp, "discord")}\"").WaitForExit();
            server = Dotnet($"\"{Path.Combine(FormTest.Temp, "discord", "DiscordServer.dll")}\" --urls http://127.0.0.1:0");
            server.OutputDataReceived += (s, e) => { if (e.Data != null) { Output.Enqueue(e.Data); } };
            server.BeginOutputReadLine();
            Assert.True(FormTest.Pump(() => Output.Any(l => l.Contains("Now listening on: ")), 60000));
            Url = Output.First(l => l.Contains("Now listening on: ")).Split(new[] { "Now listening on: " }, StringSplitOptions.None)[1].Trim();
        }

        static Process Dotnet(string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            // Names starting with MSBuild, in any case, are copied to an array first so they can
            // be removed while iterating.
            foreach (string name in start.EnvironmentVariables.Keys.Cast<string>().Where(n => n.StartsWith("MSBuild", StringComparison.OrdinalIgnoreCase)).ToArray())
            {
                start.EnvironmentVariables.Remove(name);
            }
            return Process.Start(start);
        }

        public void Dispose()
        {
            // Only the server is killed; the build process has already been waited for.
            server.Kill();
        }
    }

    public class DiscordTests : FormTest, IClassFixture<DiscordServerFixture>
    {
        readonly DiscordServerFixture discord;
        /// <summary>
        /// Points at FormTest's listener, which keys each post by the third path segment, so hook +
        /// "1/chat" yields posts starting "1 ".
        /// </summary>
        readonly string hook = $"http://127.0.0.1:{HttpPort}/api/webhooks/";

        public DiscordTests(DiscordServerFixture discord)
        {
            this.discord = discord;
        }

        [Fact]
        public void LogLinesGoToTheirOwnWebhooks()
        {
            Settings.Default.DiscordIntegrationEnabled = Settings.Default.DiscordAdminLoggingEnabled = true;
            Settings.Default.DiscordChatWebhook = hook + "1/chat";
            Settings.Default.DiscordAdminWebhook = hook + "2/admin";
            Settings.Default.DiscordTribeWebhook = hook + "3/tribe";
            Settings.Default.DiscordAdmins = "Boss";
            Settings.Default.DiscordAdminIDs = "42";
            string dir = MakeServer("TheIsland");
            Start();
            AddRow("TheIsland", dir, true);
            // Writes one admin command, one tribe line and one chat line; tribe logging is still
            // off at this point.
            File.AppendAllLines(LogPath(dir), new[] { Line("AdminCmd: KickPlayer 5 (PlayerName: Boss)"), Line("Tribe Raptors, ID 1: Day 5, 10:00:00: Alice froze Rex"), Line("Alice (Ally): hi @Boss @everyone") });
            Tick();
            Assert.True(Pump(() => Posts.Count == 2));
            // The extra pause lets a wrongly sent third post arrive before the assertion.
            Pump();
            // Sorted because the two webhooks can be posted in either order. The expected text
            // shows @Boss turned into <@42> and @everyone broken by a space.
            Assert.Equal(new[] { "1 [TheIsland] Alice (Ally): hi <@42> @ everyone", "2 [TheIsland] AdminCmd: KickPlayer 5 (PlayerName: Boss)" }, Posts.OrderBy(p => p));

            // Tribe logging was off above; switched on, the next tribe line reaches its webhook.
            Settings.Default.DiscordTribeLoggingEnabled = true;
            File.AppendAllLines(LogPath(dir), new[] { Line("Tribe Raptors, ID 1: Day 5, 10:01:00: Alice tamed Dodo") });
            Tick();
            Assert.True(Pump(() => Posts.Count == 3));
            Assert.Equal("3 [TheIsland] Tribe Raptors, ID 1: Day 5, 10:01:00: Alice tamed Dodo", Posts.Last());
        }

        // Plays Discord: a user speaks in a channel, and the stand-in hands it to the bot.
        void Say(string channel, string authorId, string content)
        {
            string body = JsonConvert.SerializeObject(new { author_id = authorId, username = "user" + authorId, global_name = "User " + authorId, content });
            new HttpClient().PostAsync($"{discord.Url}/channels/{channel}/messages", new StringContent(body, Encoding.UTF8, "application/json")).Wait();
        }

        // Enables the servers and lets the heartbeat start the bot on the stand-in's gateway.
        void StartBot(params (string map, int port)[] servers)
        {
            Settings.Default["DiscordGatewayHost"] = discord.Url.Replace("http", "ws") + "/";
            Settings.Default.DiscordBotEnabled = true;
            Settings.Default.DiscordBotToken = "token";
            Settings.Default.DiscordBotChatChannelID = "100";
            Settings.Default.DiscordBotAdminChannelID = "200";
            Start();
            foreach (var server in servers)
            {
                AddRow(server.map, MakeServer(server.map, server.port), true);
            }
            // The fixture is shared by the class, so earlier tests' lines are counted first and
            // only a new identify ends the wait.
            int identified = discord.Output.Count(l => l.Contains("bot identified"));
            Tick();
            Assert.True(Pump(() => discord.Output.Count(l => l.Contains("bot identified")) > identified));
        }

        [Fact]
        public void BotChatChannelReachesEveryServerButNotOwnWebhookPosts()
        {
            ConcurrentQueue<string> received = new ConcurrentQueue<string>();
            // Both servers queue into one list, and each entry is prefixed with its map.
            using (RconServer island = StartRcon("TheIsland", received), ragnarok = StartRcon("Ragnarok", received))
            {
                // A malformed chat webhook must not stop the admin webhook's ID from being ignored.
                Settings.Default.DiscordChatWebhook = "not a url";
                Settings.Default.DiscordAdminWebhook = hook + "555/admin";
                StartBot(("TheIsland", island.Port), ("Ragnarok", ragnarok.Port));

                // The author is 555, the admin webhook's ID, so this message must reach no server.
                Say("100", "555", "posted by our own webhook");
                Say("100", "7", "<@1> hello games");
                Assert.True(Pump(() => received.Count == 2));
                // Waits a little longer so that a third delivery, if any, would show up.
                Pump();
                // The "<@1>" mention is stripped and the message reaches both servers; results are
                // sorted because their order varies.
                Assert.Equal(new[] { "Ragnarok got ServerChat [Discord] User 7 (user7): hello games", "TheIsland got ServerChat [Discord] User 7 (user7): hello games" }, received.OrderBy(r => r));
            }
        }

        [Fact]
        public void AdminCommandsChangeTheWhitelistOrGoOverRcon()
        {
            ConcurrentQueue<string> received = new ConcurrentQueue<string>();
            using (RconServer island = StartRcon("TheIsland", received))
            {
                Settings.Default.DiscordAdminWebhook = hook + "9/admin";
                Settings.Default.DiscordAdmins = "Boss";
                Settings.Default.DiscordAdminIDs = "42";
                StartBot(("TheIsland", island.Port));
                // MakeServer seeded this file with "1001".
                string whitelist = Enabled[0].WhitelistPath;

                Say("200", "42", "<@1> TheIsland whitelistadd 2002");
                Assert.True(Pump(() => Posts.Contains("9 Player ID added to the whitelist.")));
                Assert.Equal(new[] { "1001", "2002" }, File.ReadAllLines(whitelist));
                // The lower-case map name still finds TheIsland.
                Say("200", "42", "<@1> theisland whitelistview");
                Assert.True(Pump(() => Posts.Contains("9 Whitelisted players: 1001, 2002")));
                Say("200", "42", "<@1> TheIsland whitelistremove 1001");
                Assert.True(Pump(() => Posts.Contains("9 Player ID removed from the whitelist.")));
                Assert.Equal(new[] { "2002" }, File.ReadAllLines(whitelist));

                // A non-admin's command does nothing; an admin's goes over RCON and its reply is posted.
                Say("200", "77", "<@1> TheIsland DestroyWildDinos");
                Say("200", "42", "<@1> TheIsland ListPlayers");
                // The double space after the colon is part of the expected text.
                Assert.True(Pump(() => Posts.Contains("9 Ran command:  ListPlayers")));
                Pump();
                // Only the admin's ListPlayers reached RCON, so the command from 77 was dropped.
                Assert.Equal(new[] { "TheIsland got  ListPlayers" }, received);
            }
        }
    }
}
