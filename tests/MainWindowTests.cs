/*
 * Drives the main window through its menus, grid and dialogs, and checks what it shows, what it
 * keeps in Settings.Default and what it writes to files. Each test sets settings first, then
 * either starts the window through the shared Start or constructs Form1 directly, and works on
 * controls fetched by name. Dialogs open modally inside a menu click, so their answers are
 * registered beforehand with AnswerDialogs as callbacks. Restart closes, disposes and reloads
 * settings, so the next window sees only what the previous one saved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ARK_Cross_Ark_Chat.Properties;
using Xunit;

namespace ARK_Cross_Ark_Chat.Tests
{
    public class MainWindowTests : FormTest
    {
        /// <summary>
        /// Fetches a menu item by the name the form gives it, such as EnableAllToolStripMenuItem.
        /// </summary>
        ToolStripMenuItem Menu(string name) => Get<ToolStripMenuItem>(name);

        // Types a path into Mono's file dialog and clicks its Save or Open button. Mono opens the
        // dialog in the LastFolder kept in ~/.mono/mwf_config, or in ~/Desktop when that folder is
        // gone, and refuses a folder that does not exist; an existing InitialDirectory comes first.
        void AnswerFileDialog(string dialogField, string path)
        {
            FileDialog dialog = Get<FileDialog>(dialogField);
            // The path's folder must already exist, since the dialog refuses a missing
            // InitialDirectory as described above.
            dialog.InitialDirectory = Path.GetDirectoryName(path);
            // The dialog has no public way to type a name and press its button, so the callback
            // reaches the private fileNameComboBox and openSaveButton fields through reflection;
            // it runs once the dialog is showing.
            AnswerDialogs(d =>
            {
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).Text = path;
                ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).PerformClick();
            });
        }

        [Fact]
        public void StartShowsGridMenusHiddenLogPanelAndIcon()
        {
            // Form1 is only constructed, not started, so the columns, menu bar, collapsed log
            // panel and icon must already be set by the constructor.
            Form = new Form1();
            Assert.Equal(new[] { "Map Tag", "Server Directory", "Enable" }, Grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
            Assert.Equal(new[] { "File", "Edit", "View", "Help" }, Get<MenuStrip>("MenuBar").Items.Cast<ToolStripItem>().Select(i => i.Text));
            Assert.True(Get<SplitContainer>("splitContainer1").Panel2Collapsed);
            Assert.NotNull(Form.Icon);
        }

        [Fact]
        public void UpdateCheckLoadsSettingsWithoutPrompt()
        {
            // A saved server row is the map tag, directory and enabled flag joined by semicolons;
            // after loading, cell 1 holds the directory.
            Settings.Default.SavedServerTable = new System.Collections.Specialized.StringCollection { "TheIsland;/srv/island;false" };
            Form prompt = null;
            // Any dialog shown during start is recorded and closed at once, so an unwanted prompt
            // fails Assert.Null instead of blocking the test.
            using (AnswerDialogs(d => { prompt = d; d.Close(); }))
            {
                Start();
            }
            Assert.Null(prompt);
            // The result of the update check is written to the window's log.
            Assert.Contains("Online version: 1.0.0.0", LogText);
            Assert.Equal("/srv/island", Grid.Rows[0].Cells[1].Value);

            // An unreachable update host still lets the saved servers load, so closing keeps them.
            Form.Close();
            Form.Dispose();
            // Points the update check at a free local port with no update server behind it.
            Settings.Default["UpdateUrl"] = $"http://127.0.0.1:{FreePort()}/cross-chat";
            Start();
            Assert.Equal("/srv/island", Grid.Rows[0].Cells[1].Value);
        }

        [Fact]
        public void ClosingSavesWindowAndServersForTheNextStart()
        {
            string dir = MakeServer("TheIsland");
            Start();
            // Pump lets the window apply the new size and location before anything reads them
            // back.
            Form.Size = new Size(700, 380);
            Form.Location = new Point(40, 50);
            Pump();
            Get<SplitContainer>("splitContainer1").SplitterDistance = 300;
            AddRow("TheIsland", dir, true);
            Assert.Single(Enabled);
            Restart();
            Assert.Equal(new Point(40, 50), Form.Location);
            Assert.Equal(new Size(700, 380), Form.Size);
            Assert.Equal(300, Get<SplitContainer>("splitContainer1").SplitterDistance);
            // The log panel was never opened here, so it is still collapsed after the restart.
            Assert.True(Get<SplitContainer>("splitContainer1").Panel2Collapsed);
            // The row comes back with its Enable cell false and nothing in Enabled, so the tick
            // itself is not restored at start even though it was set before closing.
            Assert.Equal(new object[] { "TheIsland", dir, false }, Grid.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
            Assert.Empty(Enabled);

            // Opening the log panel before the next restart checks that the panel state and the
            // menu's check mark are kept as well.
            Menu("ShowLogsToolStripMenuItem").PerformClick();
            Restart();
            Assert.False(Get<SplitContainer>("splitContainer1").Panel2Collapsed);
            Assert.True(Menu("ShowLogsToolStripMenuItem").Checked);
        }

        void Restart()
        {
            // Pending messages run before Close, so the window saves its latest state; Reload then
            // replaces in-memory values the test set but the window never saved.
            Pump();
            Form.Close();
            Form.Dispose();
            Settings.Default.Reload();
            // Called after Reload so the reload does not undo whatever it sets.
            PointAtUpdateServer();
            Start();
        }

        [Fact]
        public void TickingAValidServerEnablesItAndReadsItsLog()
        {
            string dir = MakeServer("TheIsland", 27020);
            Start();
            AddRow("TheIsland", dir, true);
            GameServer server = Assert.Single(Enabled);
            // The IP, RCON port 27020 and the password built from the map name are all read from
            // the files MakeServer wrote into the server folder.
            Assert.Equal(("TheIsland", "127.0.0.1", 27020, "pwTheIsland"), (server.MapName, server.IP.ToString(), server.RCONPort, server.AdminPassword));
            // ServersLog is keyed by log line, so the presence of this line shows the log was read
            // as soon as the row was enabled.
            Assert.True(Get<Dictionary<string, GameServer>>("ServersLog").ContainsKey(Line("SERVER: started TheIsland")));

            // Removing the row also drops its server from Enabled.
            Grid.Rows.RemoveAt(0);
            Assert.Empty(Enabled);
        }

        [Fact]
        public void InvalidServersStayOutWithALogLine()
        {
            Start();
            string noLogs = MakeServer("NoLogs");
            Directory.Delete(Path.Combine(noLogs, "ShooterGame", "Saved", "Logs"), true);
            string noIni = MakeServer("NoIni");
            File.Delete(Path.Combine(noIni, "ShooterGame", "Saved", "Config", "WindowsServer", "GameUserSettings.ini"));
            // Each case is a row whose folder lacks one piece; unticked says whether the window
            // also clears the row's Enable cell. A missing IP, RCON port or log file keeps the
            // tick but still leaves the server out of Enabled.
            var cases = new (string map, string dir, string logLine, bool unticked)[]
            {
                ("", MakeServer("NoTag"), "Map tag is invalid.", true),
                ("Gone", Path.Combine(Temp, "missing"), "Directory is invalid.", true),
                ("NoIni", noIni, "GameUserSettings.ini was not found.", true),
                ("NoIP", MakeServer("NoIP", multiHome: false), "IP not found for \"NoIP\"", false),
                ("NoRcon", MakeServer("NoRcon", rcon: false), "RCON not found for \"NoRcon\"", false),
                ("NoLog", MakeServer("NoLog", log: false), "Log file(s) not found.", false),
                ("NoLogs", noLogs, "Logs doesn't exist.", true),
            };
            foreach (var c in cases)
            {
                AddRow(c.map, c.dir, true);
                Assert.Empty(Enabled);
                Assert.Contains(c.logLine, LogText);
                // The grid keeps a blank new row last, so Count - 2 is the row just added.
                Assert.Equal(!c.unticked, (bool)Grid.Rows[Grid.Rows.Count - 2].Cells[2].Value);
                // Removing the row before the next case keeps Enabled empty and the index pointing
                // at the new row.
                Grid.Rows.RemoveAt(Grid.Rows.Count - 2);
            }
        }

        [Fact]
        public void EnableAllTicksAndUnticksEveryRow()
        {
            Start();
            // Rows.Add fills the cells directly and unticked, unlike AddRow.
            Grid.Rows.Add("TheIsland", MakeServer("TheIsland"), false);
            Grid.Rows.Add("Ragnarok", MakeServer("Ragnarok"), false);
            // The first click ticks every row and both valid servers are enabled; the second click
            // unticks them all.
            Menu("EnableAllToolStripMenuItem").PerformClick();
            Assert.Equal(2, Enabled.Count);
            Menu("EnableAllToolStripMenuItem").PerformClick();
            Assert.Empty(Enabled);
            // The blank new row is skipped because its Enable cell holds no bool and the cast
            // would throw.
            Assert.All(Grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow), r => Assert.False((bool)r.Cells[2].Value));
        }

        [Fact]
        public void ShowLogsTogglesTheLogPanel()
        {
            Start();
            Menu("ShowLogsToolStripMenuItem").PerformClick();
            Assert.False(Get<SplitContainer>("splitContainer1").Panel2Collapsed);
            Menu("ShowLogsToolStripMenuItem").PerformClick();
            Assert.True(Get<SplitContainer>("splitContainer1").Panel2Collapsed);
        }

        [Fact]
        public void AboutOpensTheAboutDialog()
        {
            Start();
            Form seen = null;
            // Clicking AcceptButton closes the modal About box so PerformClick below can return.
            AnswerDialogs(d => { seen = d; ((IButtonControl)d.AcceptButton).PerformClick(); });
            Menu("AboutToolStripMenuItem").PerformClick();
            Assert.IsType<About>(seen);
            Assert.Contains("Version 1.0.0.0", string.Join(" ", seen.Controls.Cast<Control>().Select(c => c.Text)));
        }

        [Fact]
        public void SettingsDialogShowsAllAndSavesOnlyOnOk()
        {
            // The webhook URLs carry the ids 11 and 22 in their paths, which the dialog shows as
            // botWebhookId and adminWebhookId.
            Settings.Default.DiscordChatWebhook = "http://127.0.0.1/api/webhooks/11/chat";
            Settings.Default.DiscordAdminWebhook = "http://127.0.0.1/api/webhooks/22/admin";
            Settings.Default.DiscordAdmins = "Boss";
            Settings.Default.DiscordAdminIDs = "42";
            Start();
            EditSettingsForm shown = null;
            AnswerDialogs(d =>
            {
                shown = (EditSettingsForm)d;
                // 3000 comes from the UpdateTime setting, which this test leaves unchanged.
                Assert.Equal(("11", "22", 3000), (shown.botWebhookId, shown.adminWebhookId, shown.UpdateDelay));
                // The empty admin name is dropped together with its ID when saving, so
                // "Boss","","Helper" and "42","7","43" are stored as "Boss,Helper" and "42,43".
                shown.Admins = new List<string> { "Boss", "", "Helper" };
                shown.AdminIDs = new List<string> { "42", "7", "43" };
                shown.bRequireSlashAll = shown.EnableDiscordBot = true;
                shown.UpdateDelay = 1500;
                shown.TribeWebhook = "http://127.0.0.1/api/webhooks/33/tribe";
                ((IButtonControl)d.AcceptButton).PerformClick();
            });
            Menu("SettingsToolStripMenuItem1").PerformClick();
            // The dialog's own list still keeps the empty entry after OK.
            Assert.Equal(new[] { "Boss", "" }, shown.Admins.Take(2));
            Assert.Equal(("Boss,Helper", "42,43", true, true, 1500), (Settings.Default.DiscordAdmins, Settings.Default.DiscordAdminIDs, Settings.Default.SRequireSlashAll, Settings.Default.DiscordBotEnabled, Settings.Default.UpdateTime));
            Assert.Equal("http://127.0.0.1/api/webhooks/33/tribe", Settings.Default.DiscordTribeWebhook);

            // A malformed webhook no longer stops the dialog from opening; Cancel keeps everything.
            Settings.Default.DiscordAdminWebhook = "not a url";
            bool opened = false;
            AnswerDialogs(d =>
            {
                opened = true;
                ((EditSettingsForm)d).Admins = new List<string> { "Other" };
                ((EditSettingsForm)d).UpdateDelay = 9000;
                ((IButtonControl)d.CancelButton).PerformClick();
            });
            Menu("SettingsToolStripMenuItem1").PerformClick();
            Assert.True(opened);
            Assert.Equal(("Boss,Helper", 1500), (Settings.Default.DiscordAdmins, Settings.Default.UpdateTime));
            Assert.Equal(new[] { "Boss", "", "Helper" }, Get<List<string>>("Admins"));
        }

        [Fact]
        public void ExportThenImportGivesBackSettingsAdminsAndServers()
        {
            string island = MakeServer("TheIsland"), ragnarok = MakeServer("Ragnarok");
            Settings.Default.DiscordIntegrationEnabled = true;
            Settings.Default.DiscordChatWebhook = "http://127.0.0.1/api/webhooks/11/chat";
            Settings.Default.DiscordBotChatChannelID = "100";
            Settings.Default.DiscordBotToken = "token";
            Settings.Default.UpdateTime = 2000;
            Settings.Default.DiscordAdmins = "Boss,Helper";
            Settings.Default.DiscordAdminIDs = "42,43";
            Start();
            AddRow("TheIsland", island, true);
            AddRow("Ragnarok", ragnarok, false);
            string file = Path.Combine(Temp, "export.cfg");
            AnswerFileDialog("saveFileDialog", file);
            Menu("ExportToolStripMenuItem").PerformClick();
            string[] lines = File.ReadAllLines(file);
            // The first line holds the settings in a fixed order separated by commas, with unset
            // values left empty between the commas.
            Assert.Equal("True,http://127.0.0.1/api/webhooks/11/chat,False,,False,,False,,100,False,2000,token", lines[0]);
            // The admin and ID lines end with a trailing comma; each server line is tag, directory
            // and enabled flag.
            Assert.Equal(new[] { "Boss,Helper,", "42,43,", "TheIsland," + island + ",True", "Ragnarok," + ragnarok + ",False" }, lines.Skip(1).Take(4));

            // Settings and grid are emptied so the import is the only source of what follows.
            Settings.Default.Reset();
            Grid.Rows.Clear();
            AnswerFileDialog("openFileDialog", file);
            Menu("ImportToolStripMenuItem").PerformClick();
            Assert.Equal(("http://127.0.0.1/api/webhooks/11/chat", "100", "token", 2000, true), (Settings.Default.DiscordChatWebhook, Settings.Default.DiscordBotChatChannelID, Settings.Default.DiscordBotToken, Settings.Default.UpdateTime, Settings.Default.DiscordIntegrationEnabled));
            // The trailing comma in the admin line yields an empty last entry.
            Assert.Equal(new[] { "Boss", "Helper", "" }, Get<List<string>>("Admins"));
            Assert.Equal(new[] { "TheIsland", "Ragnarok" }, Grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[0].Value));
            // Rows come back unticked even though TheIsland was exported as True.
            Assert.All(Grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow), r => Assert.False((bool)r.Cells[2].Value));
        }

        [Theory]
        [InlineData("ExitToolStripMenuItem")]
        [InlineData("SysTrayExit")]
        public void ExitEndsTheProgram(string menuItem)
        {
            // Exit is tested inside a real Application.Run loop, with timers doing the clicking
            // from within it.
            Form = new Form1();
            bool timedOut = false;
            System.Windows.Forms.Timer click = new System.Windows.Forms.Timer { Interval = 500 };
            // The click timer disposes itself first so it fires only once, 500 ms after start.
            click.Tick += (s, e) => { click.Dispose(); Get<ToolStripMenuItem>(menuItem).PerformClick(); };
            System.Windows.Forms.Timer guard = new System.Windows.Forms.Timer { Interval = 10000 };
            // After 10 seconds the guard disposes the form so Run returns and the test fails on
            // timedOut instead of hanging.
            guard.Tick += (s, e) => { guard.Dispose(); timedOut = true; Form.Dispose(); };
            click.Start();
            guard.Start();
            Application.Run(Form);
            // The guard is disposed so it cannot fire later against a disposed form.
            guard.Dispose();
            Assert.False(timedOut);
            Assert.False(Form.Visible);
        }

        [Fact]
        public void CaughtExceptionsAreWrittenAsLinesAtOnce()
        {
            // logStreamWriter is static and shared between windows; disposing and clearing it
            // makes this Start open a fresh log file.
            FieldInfo writer = typeof(Form1).GetField("logStreamWriter", BindingFlags.Static | BindingFlags.NonPublic);
            ((StreamWriter)writer.GetValue(null))?.Dispose();
            writer.SetValue(null, null);
            Start();
            // The file is named by the second of the start, which an earlier test's start may share.
            string path = Get<string>("LogLocation");
            File.Delete(path);
            // A GameServer with only a map name makes each heartbeat fail, and every entry is
            // expected to hold "Value cannot be null".
            Enabled.Add(new GameServer { MapName = "Broken" });
            // Two ticks should give exactly two entries.
            Call("Heartbeat_Tick", null, EventArgs.Empty);
            Call("Heartbeat_Tick", null, EventArgs.Empty);
            Assert.StartsWith("XCPT ", Path.GetFileName(path));
            string[] entries = null;
            // Entries are the lines that begin with a "[20" timestamp; Assert.True fails if two
            // never appear while pumping.
            Assert.True(Pump(() => (entries = ReadShared(path).Split('\n').Where(l => l.StartsWith("[20")).ToArray()).Length == 2));
            Assert.All(entries, e => Assert.Contains("Value cannot be null", e));
            // The file ends with a newline, so each entry is written as a complete line.
            Assert.EndsWith(Environment.NewLine, ReadShared(path));
        }

        static string ReadShared(string path)
        {
            // FileShare.ReadWrite lets the file be read while the window's writer still holds it
            // open.
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
