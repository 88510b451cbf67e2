/*
 * Runs a desktop window that links the chat of several game server installs listed in a grid. On
 * each tick of the Heartbeat timer it rereads the newest ServerGame log of every enabled server;
 * lines not yet keyed in ServersLog are classified by GetMessageType and routed by ProcessMessage.
 * Player chat goes to the other enabled servers as a ServerChat command over RCON, and chat, admin
 * and tribe lines can be posted to Discord webhooks. A Discord bot client, started from a tick,
 * feeds one channel back into the servers and lets listed admins run RCON commands or edit a
 * whitelist file. UpdateEnabledServersList must run before polling, since it builds EnabledServers
 * from the grid and seeds ServersLog so old log lines are not resent; all configuration lives in
 * Settings.Default.
 */
using Discord.WebSocket;
using Discord;
using RconSharp;
using RconSharp.Net45;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using System.Text;
using ARK_Cross_Ark_Chat.Properties;

namespace ARK_Cross_Ark_Chat
{
    /// <summary>
    /// Main window and the whole relay engine in one class. The grid holds one row per server
    /// install (map tag, install directory, enable flag), and everything else reads from the fields
    /// below. Timer ticks and WinForms events arrive on the UI thread, but Discord and RCON
    /// callbacks can resume elsewhere, which is why LogTextToTextBox marshals to the UI thread.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// Static, so it is shared by every instance of the form. It is opened lazily in append
        /// mode on the first WriteStringToLogFile call and kept open for the life of the process.
        /// </summary>
        private static StreamWriter logStreamWriter;
        /// <summary>
        /// Rebuilt from scratch by UpdateEnabledServersList. Holds only servers whose row passed
        /// every check: a valid ini, an existing log folder with a ServerGame file, a parsed IP and
        /// a parsed RCON port. Tock polls only these servers, and SendMessageToServers relays only
        /// to them.
        /// </summary>
        private List<GameServer> EnabledServers = new List<GameServer>();

        /// <summary>
        /// Parallel to AdminIDs by index: the name at index i belongs to the Discord user ID at
        /// index i. Both lists are filled from comma-separated settings in LoadAdmins, EditSettings
        /// and ImportSettings, so an empty setting gives a single empty entry.
        /// </summary>
        public List<string> Admins = new List<string>();
        /// <summary>
        /// Discord user IDs as strings. DiscordMessageReceived parses each with ulong.Parse and
        /// accepts admin-channel commands only from these authors. SendMessageToDiscordWebhook uses
        /// the ID at the same index as a matched admin name to build a mention.
        /// </summary>
        public List<string> AdminIDs = new List<string>();


        /// <summary>
        /// Full path of this session's exception log, set by BeginExceptionLogging. It stays empty
        /// until Form1_Load has called that method.
        /// </summary>
        private string LogLocation = "";

        /// <summary>
        /// Every log line already handled, keyed by its full text, with the server it came from as
        /// the value. A line is relayed only if its text is not yet a key, so a line seen at
        /// start-up is never sent again. Identical text on two servers, or repeated within a log,
        /// is also handled only once. Keys are only ever added, never removed.
        /// </summary>
        private Dictionary<string, GameServer> ServersLog = new Dictionary<string, GameServer>();
        /// <summary>
        /// Discord user IDs whose messages DiscordMessageReceived drops. SetExcludedIDs fills it
        /// from the webhook URLs, so posts this program makes through its own webhooks are not
        /// relayed back to the servers.
        /// </summary>
        private List<ulong> _excludedBotIds = new List<ulong>() { };
        /// <summary>
        /// Stays null until the first Tock that runs with the bot enabled;
        /// MakeSureDiscordBotIsOnline creates it once.
        /// </summary>
        private DiscordSocketClient _client;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer Heartbeat;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.DataGridView Servers;
        private System.Windows.Forms.TextBox LogTextBox;
        private System.Windows.Forms.NotifyIcon SysTrayIcon;
        private System.Windows.Forms.ContextMenuStrip SysTrayMenu;
        private System.Windows.Forms.ToolStripMenuItem SysTrayShow;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem SysTrayExit;
        private System.Windows.Forms.ToolStripMenuItem AboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ShowLogsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem EnableAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ExitToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem ExportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ImportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.MenuStrip MenuBar;
        private System.Windows.Forms.ToolStripMenuItem SettingsToolStripMenuItem1;
        private System.Windows.Forms.DataGridViewTextBoxColumn ServerMapName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ServerDirectory;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ServerCrossingChat;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        #region Event Handlers

        /// <summary>
        /// Only builds the controls. Saved settings are applied later, in Form1_Load, once the
        /// window handle and controls exist.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every event handler in this region runs its work inside a try/catch that writes the
        /// exception to the session log file, so no failure reaches the user as an unhandled
        /// exception. Logging is set up first so LogLocation is known before CheckForUpdates or
        /// LoadProperties can fail. If the update check throws, the settings are not loaded.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            try
            {
                BeginExceptionLogging();
                CheckForUpdates();
                LoadProperties();
            }
            catch (Exception xcpt)
            {
                ExceptionCaught(xcpt, true);
            }
        }

        /// <summary>
        /// Saves window layout, grid rows and settings on every close, including closes started by
        /// the two Exit menu items.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                SaveProperties();
            }
            catch (Exception xcpt)
            {
                ExceptionCaught(xcpt, true);
            }
        }

        private void ShowLogsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ToggleLogVisibility();
            }
            catch (Exception xcpt)
            {
                ExceptionCaught(xcpt, true);
            }
        }

        /// <summary>
        /// Application.Exit raises FormClosing on open forms, so Form1_FormClosing still saves the
        /// settings.
        /// </summary>
        private void SysTrayExit_Click(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Forms.Application.Exit();
            }
            catch (Exception xcpt)
            {
                ExceptionCaught(xcpt, true);
            }
        }

        /// <summary>
        /// Setting WindowState to Normal raises Resize, and ShowHideSysTrayTaskbar then hides the
        /// tray icon and shows the taskbar button again.
        /// </summary>
        private void SysTrayShow_Click(object sender, EventArgs e)
        {
            try
            {
                RestoreForm();
            }
            catch (Exception xcpt)
            {
                ExceptionCaught(xcpt, true);
            }
        }

        /// <summary>
        /// Resize also fires on minimize and restore, which is when the window switches between the
        /// taskbar and the tray icon.
        /// </summary>
        private void Form1_Resize(object sender, EventArgs e)
        {
            try
            {
                ShowHideSysTrayTaskbar();
            }
            catch (Exception xcpt)
            {
                ExceptionCaught(xcpt, true);
            }
        }

        private void ExitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Forms.Application.Exit();
            }
            catch (Exception xcpt)
            {
                ExceptionCaught(xcpt, true);
            }
        }

        private void EnableAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ToggleAll();
            }
            catch (Exception xcpt)
            {
                ExceptionCaught(xcpt, true);
            }
        }

        /// <summary>
        /// Finishing an edit in any cell rebuilds the whole enabled list and rereads the logs of
        /// every checked row, not only the edited one.
        /// </summary>
        private void Servers_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                UpdateEnabledServersList();
            }
            catch (Exception xcpt)
            {
                ExceptionCaught(xcpt, true);
            }
        }

        /// <summary>
        /// Deleting rows rebuilds the enabled list, so a removed server stops being polled and
        /// stops receiving relays.
        /// </summary>
        private void Servers_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            try
            {
                UpdateEnabledServersList();
            }
            catch (Exception xcpt)
            {
                ExceptionCaught(xcpt, true);
            }
        }

        private void AboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ShowAboutInfo();
            }
            catch (Exception xcpt)
            {
                ExceptionCaught(xcpt, true);
            }
        }

        private void SettingsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            try
            {
                EditSettings();
            }
            catch (Exception xcpt)
            {
                ExceptionCaught(xcpt, true);
            }
        }

        private void ExportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExportSettings();
            }
            catch (Exception xcpt)
            {
                ExceptionCaught(xcpt, true);
            }
        }
        #endregion
        #region Print Exceptions

        /// <summary>
        /// Formats the message and stack trace. With writeToLogFile false it writes nothing;
        /// WriteStringToLogFile passes false from its own catch, so a failing log write cannot call
        /// itself again.
        /// </summary>
        private void ExceptionCaught(Exception xcpt, bool writeToLogFile)
        {
            string text = xcpt.Message + Environment.NewLine + xcpt.StackTrace;

            if (!writeToLogFile) return;

            WriteStringToLogFile(text);
        }

        /// <summary>
        /// async void, so callers do not wait for the write and never see its exceptions; any
        /// failure ends in the catch below. The writer is created on the first call and reused
        /// afterwards.
        /// </summary>
        private async void WriteStringToLogFile(string text)
        {
            try
            {
                if(logStreamWriter == null)
                {
                    // Opened with append set to true, so text already in the file is kept if the
                    // same path is opened again.
                    logStreamWriter = new StreamWriter(LogLocation, true);
                }
                string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                string line = $"[{timestamp}] {text}";
                // Each entry is its own line, flushed at once so the file is readable while the
                // program runs.
                await logStreamWriter.WriteLineAsync(line);
                await logStreamWriter.FlushAsync();
            }
            catch(Exception xcpt)
            {
                ExceptionCaught(xcpt, false);
            }
        }

        /// <summary>
        /// Creates the log folder under the user's roaming application data when missing. It then
        /// builds a per-session file name of the form "XCPT yyyyMMdd-HHmmss.log", so each start of
        /// the program writes to its own file. The file itself is created only when the first
        /// exception is written.
        /// </summary>
        private void BeginExceptionLogging()
        {
            string logFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Cross-Ark Chat");
            if (!Directory.Exists(logFolderPath))
            {
                Directory.CreateDirectory(logFolderPath);
            }

            string timestamp = DateTime.Now.ToString("yyyyMMdd-HHmmss");
            string xcptLogFile = $"XCPT {timestamp}.log";
            LogLocation = Path.Combine(logFolderPath, xcptLogFile);
            LogTextToTextBox("Logging initiated.");
        }
        #endregion
        #region Settings

        /// <summary>
        /// Copies window, splitter, log panel and grid state into Settings.Default, then persists
        /// everything with one Save call. The copies must run before Save, or the stored values
        /// would be those of the last session.
        /// </summary>
        void SaveProperties()
        {
            SaveFormLocation();
            SaveFormSize();
            SaveSplitterPosition();
            SaveLogVisibility();
            SaveServers();
            Settings.Default.Save();
            LogTextToTextBox("Saved.");
        }

        void SetExcludedIDs()
        {
            string[] urls = new string[] { Settings.Default.DiscordChatWebhook, Settings.Default.DiscordAdminWebhook, Settings.Default.DiscordTribeWebhook };
            foreach (string url in urls)
            {
                if (!String.IsNullOrEmpty(url))
                {
                    long id = -1;
                    string[] split = url.Split('/');
                    // The ID is read at index 5, so at least six parts are needed; a shorter URL
                    // is skipped and the remaining webhooks are still checked.
                    if(split.Length < 6) { continue; }
                    // A segment that is not a valid long throws FormatException. That exception
                    // leaves this method and is caught by the calling handler, so webhooks later
                    // in the array are not read on that call.
                    id = long.Parse(split[5]);
                    if (id != -1)
                    {
                        ulong target = ulong.Parse(id.ToString());
                        _excludedBotIds.Add(target);
                        LogTextToTextBox($"Bot User ID(s) to ignore: {target}");
                    }


                }

            }
                
        }

        /// <summary>
        /// Stores the Panel2Collapsed flag, so a stored true means the log panel is hidden.
        /// LoadLogVisibility reads the setting back with the same meaning.
        /// </summary>
        void SaveLogVisibility()
        {
            Settings.Default.LogPanelShown = splitContainer1.Panel2Collapsed;
        }

        void SaveSplitterPosition()
        {
            Settings.Default.LogPanelSplitPosition = splitContainer1.SplitterDistance;
        }

        void SaveFormLocation()
        {
            Settings.Default.Location = this.Location;
        }

        void SaveFormSize()
        {
            Settings.Default.Size = this.Size;
        }

        /// <summary>
        /// Saves the grid as one delimited string per row; the format is set by
        /// DataGridViewAsStringCollection.
        /// </summary>
        void SaveServers()
        {
            Settings.Default.SavedServerTable = DataGridViewAsStringCollection(Servers);
        }

        /// <summary>
        /// Window geometry is restored before the data. LoadServers only fills the grid: saved rows
        /// always come back unchecked and are added in code, which raises no CellEndEdit, so
        /// nothing is polled until the user enables a row. SetExcludedIDs runs last and may throw
        /// on a malformed webhook URL; in that case the "Loaded." line is not logged.
        /// </summary>
        void LoadProperties()
        {
            LoadLocation();
            LoadSize();
            LoadSplitterPosition();
            LoadLogVisibility();
            LoadAdmins();
            LoadServers();
            LoadHeartbeat();
            SetExcludedIDs();
            LogTextToTextBox("Loaded.");
        }

        private void LoadServers()
        {
            LoadServerTable(Settings.Default.SavedServerTable, Servers);
        }

        /// <summary>
        /// Applies the saved polling period in milliseconds, replacing the 3000 set in
        /// InitializeComponent. A Timer throws ArgumentOutOfRangeException for an interval of zero
        /// or less.
        /// </summary>
        private void LoadHeartbeat()
        {
            Heartbeat.Interval = Settings.Default.UpdateTime;
        }

        /// <summary>
        /// Splitting "a,b" gives ["a", "b"], and the IDs pair with the names by position. Splitting
        /// an empty setting gives [""], a single empty name, which the other methods skip by
        /// checking IsNullOrEmpty.
        /// </summary>
        private void LoadAdmins()
        {
            Admins = Settings.Default.DiscordAdmins.Split(',').ToList();
            AdminIDs = Settings.Default.DiscordAdminIDs.Split(',').ToList();
        }

        private void LoadLogVisibility()
        {
            // The inner assignment collapses or shows the log panel from the setting, and its
            // value (true when hidden) is negated to tick the "Show Logs" menu item only when the
            // panel is visible.
            ShowLogsToolStripMenuItem.Checked = !(this.splitContainer1.Panel2Collapsed = Settings.Default.LogPanelShown);
        }

        private void LoadSplitterPosition()
        {
            this.splitContainer1.SplitterDistance = Settings.Default.LogPanelSplitPosition;
        }

        private void LoadSize()
        {
            this.Size = Settings.Default.Size;
        }

        private void LoadLocation()
        {
            this.Location = Settings.Default.Location;
        }

        #endregion
        #region Enable List/Validate Servers

        /// <summary>
        /// Rebuilds EnabledServers from the grid on every call, starting from an empty list. Each
        /// data row is validated; invalid rows are unchecked. A checked row is turned into a
        /// GameServer from its ini file and added only when its log folder holds a ServerGame file
        /// and both an IP and an RCON port were read. Every added server has its current log read
        /// into ServersLog first, so only lines written afterwards are relayed.
        /// </summary>
        void UpdateEnabledServersList()
        {
            var oldCount = EnabledServers.Count;
            EnabledServers.Clear();
            if(oldCount != 0)
            {
                LogTextToTextBox("Enabled Servers cleared.");
            }
            foreach (DataGridViewRow row in Servers.Rows)
            {

                if(!row.IsNewRow)
                {
                    DataGridViewCheckBoxCell checkbox = row.Cells[ServerCrossingChat.Index] as DataGridViewCheckBoxCell;

                    // IsValidServerData logs which check failed. Unchecking the box here keeps an
                    // invalid row out of later rebuilds until the user fixes it and checks it
                    // again.
                    if (!IsValidServerData(row))
                    {
                        // Clear out any saved cells if invalid data
                        checkbox.Value = false;
                        continue;
                    }

                    // A row the user never ticked holds null; otherwise Value is a bool, and its
                    // ToString "True" or "False" parses back.
                    if (checkbox.Value != null && bool.Parse(checkbox.Value.ToString()) == true)
                    {
                        // Valid path; Checkbox checked. Add server data.
                        string mapname = row.Cells[ServerMapName.Index].Value.ToString();

                        GameServer gameserver = GetGameServerFromRow(row);
                        if (gameserver == null)
                        {
                            continue;
                        }
                        // Logs are expected under ShooterGame\Saved\Logs inside the install
                        // directory. CheckLastUpdatedLog builds the same path on every tick.
                        string logFolder = Path.Combine(gameserver.ServerDirectory, "ShooterGame", "Saved", "Logs");
                        if (!Directory.Exists(logFolder))
                        {
                            LogTextToTextBox($"{logFolder} doesn't exist.");
                            checkbox.Value = false;
                            continue;
                        }
                        DirectoryInfo d = new DirectoryInfo(logFolder);
                        // In this branch and the next two the row stays checked but the server is
                        // not added, so the problem is only reported in the log panel.
                        if (d.GetFiles().Length == 0)
                        {
                            LogTextToTextBox($"Log file(s) not found.");
                        }
                        else if (gameserver.IP == IPAddress.None)
                        {
                            LogTextToTextBox($"IP not found for \"{mapname}\"");
                        }
                        else if(gameserver.RCONPort == -1)
                        {
                            LogTextToTextBox($"RCON not found for \"{mapname}\" ");
                        }
                        else
                        {
                            // The folder can hold files while none of them has "ServerGame" in its
                            // name; in that case the server is skipped without being added.
                            FileInfo newestFile = LastUpdatedFileInDirectory(d);
                            if(newestFile == null)
                            {
                                LogTextToTextBox("No valid log file found.");
                                continue;
                            }
                            EnabledServers.Add(gameserver);
                            LogTextToTextBox($"Added {mapname} to Enabled Servers");
                            LogTextToTextBox($"Last edited log: {newestFile.FullName}");
                            // Adds the existing lines to ServersLog without classifying them, so
                            // chat already in the log is not relayed again when a server is
                            // enabled or the list is rebuilt.
                            ReadInitialLogLines(newestFile.FullName, gameserver);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the most recently written file whose name contains "ServerGame", or null when
        /// the folder has no such file. OrderByDescending keeps the original order for equal times,
        /// so of two files with the same LastWriteTime the one GetFiles listed first wins.
        /// </summary>
        FileInfo LastUpdatedFileInDirectory(DirectoryInfo directory)
        {
            FileInfo[] files = directory.GetFiles();
            if (files.Count() < 1) { return null; }

            FileInfo[] serverLogs = files
                .Where(f => f.Name.Contains("ServerGame")).ToArray();

            if (serverLogs.Length < 1)
            {
                return null;
            }

            FileInfo newestFile = serverLogs
                .OrderByDescending(f => f.LastWriteTime)
                .First();
            return newestFile;
        }

        /// <summary>
        /// Opens the log with FileShare.ReadWrite so it can be read while the game server still has
        /// it open for writing. Each line not yet in ServersLog is echoed to the log panel and
        /// stored with this server, but nothing is sent anywhere.
        /// </summary>
        void ReadInitialLogLines(string path, GameServer server)
        {
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var sr = new StreamReader(fs))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    // Needed to prevent `Admins changed something` from reaching chat on initial log import
                    if(!ServersLog.ContainsKey(line))
                    {
                        LogTextToTextBox(line);
                        ServersLog.Add(line, server);
                    }
                }
            }
            LogTextToTextBox($"{path} contents read.");
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, logging a reason. The ini check
        /// is only reached after IsValidDirectory has passed, so the directory value used to build
        /// the message below is not null.
        /// </summary>
        bool IsValidServerData(DataGridViewRow row)
        {
            bool isValid = true;
            if (!IsValidMapName(row))
            {
                isValid = false;
                LogTextToTextBox("Map tag is invalid.");
                return isValid;
            }
            else if (!IsValidDirectory(row))
            {
                isValid = false;
                LogTextToTextBox("Directory is invalid.");
                return isValid;
            }
            else if (!IsValidIniFile(row))
            {
                string directory = row.Cells[ServerDirectory.Index].Value?.ToString();
                string gameUserSettingsPath = Path.Combine(directory, "ShooterGame", "Saved", "Config", "WindowsServer", "GameUserSettings.ini");
                isValid = false;
                LogTextToTextBox($"{gameUserSettingsPath} was not found.");
            }
            return isValid;
        }

        bool IsValidMapName(DataGridViewRow row)
        {
            return !string.IsNullOrEmpty(row.Cells[ServerMapName.Index].Value?.ToString());
        }

        bool IsValidDirectory(DataGridViewRow row)
        {
            string directory = row.Cells[ServerDirectory.Index].Value?.ToString();
            if (string.IsNullOrEmpty(directory)) { return false; }
            return Directory.Exists(directory);
        }

        /// <summary>
        /// Requires both the install directory and
        /// ShooterGame\Saved\Config\WindowsServer\GameUserSettings.ini inside it to exist.
        /// </summary>
        bool IsValidIniFile(DataGridViewRow row)
        {
            string directory = row.Cells[ServerDirectory.Index].Value?.ToString();
            if (string.IsNullOrEmpty(directory)) { return false; }
            if (!Directory.Exists(directory)) { return false; }
            string gameUserSettingsPath = Path.Combine(directory, "ShooterGame", "Saved", "Config", "WindowsServer", "GameUserSettings.ini");
            if (!File.Exists(gameUserSettingsPath)) { return false; }
            return File.Exists(gameUserSettingsPath);
        }

        /// <summary>
        /// Builds a new GameServer for the row on each call. Each of the three ini getters reads
        /// the whole file again and falls back to its own value on failure: IPAddress.None, -1 or
        /// an empty password. Only UpdateEnabledServersList checks the first two.
        /// </summary>
        GameServer GetGameServerFromRow(DataGridViewRow row)
        {
            GameServer gameServer = new GameServer();
            gameServer.MapName = GetMapNameFromRow(row);
            gameServer.ServerDirectory = GetServerDirectoryFromRow(row);

            string gameUserSettingsPath = GetGameUserSettingsFromGameServerDirectory(gameServer.ServerDirectory);
            gameServer.IP = GetIPFromServerINI(gameUserSettingsPath);
            gameServer.RCONPort = GetRCONFromServerINI(gameUserSettingsPath);
            gameServer.AdminPassword = GetAdminPasswordFromServerINI(gameUserSettingsPath);
            gameServer.WhitelistPath = GetWhitelistPath(gameServer.ServerDirectory);

            return gameServer;
        }
        /// <summary>
        /// The whitelist file sits next to the server binaries, under ShooterGame\Binaries\Win64.
        /// </summary>
        private string GetWhitelistPath(string directory)
        {
            return Path.Combine(directory, "ShooterGame", "Binaries", "Win64", "PlayersExclusiveJoinList.txt");
        }

        string GetGameUserSettingsFromGameServerDirectory(string directory)
        {
            return Path.Combine(directory, "ShooterGame", "Saved", "Config", "WindowsServer", "GameUserSettings.ini");
        }

        /// <summary>
        /// Takes the first line that starts with the key, matching case exactly, and returns the
        /// rest of that line. "ServerAdminPassword=abc" gives "abc". Missing keys, unreadable files
        /// and any other exception give an empty string, which SendMessage then passes to RCON
        /// authentication.
        /// </summary>
        string GetAdminPasswordFromServerINI(string gameUserSettingsIni)
        {
            try
            {
                string[] lines = File.ReadAllLines(gameUserSettingsIni);
                string StartsAt = "ServerAdminPassword=";
                string targetLine = Array.Find(lines, line => line.StartsWith(StartsAt));
                if (targetLine == null)
                {
                    return String.Empty;
                }
                return targetLine.Substring(StartsAt.Length);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// "RCONPort=27020" gives 27020. A missing key, a non-integer value or an unreadable file
        /// gives -1.
        /// </summary>
        int GetRCONFromServerINI(string gameUserSettingsIni)
        {
            try
            {
                string[] lines = File.ReadAllLines(gameUserSettingsIni);
                string StartsAt = "RCONPort=";
                string targetLine = Array.Find(lines, line => line.StartsWith(StartsAt));
                if(targetLine == null)
                {
                    return -1;
                }
                return Int32.Parse(targetLine.Substring(StartsAt.Length));
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Parses the text after "MultiHome=" as an IP address literal. A missing key, a host name
        /// that is not a literal, or an unreadable file all give the IPAddress.None instance.
        /// </summary>
        IPAddress GetIPFromServerINI(string gameUserSettingsIni)
        {
            try
            {
                string[] lines = File.ReadAllLines(gameUserSettingsIni);
                string StartsAt = "MultiHome=";
                string targetLine = Array.Find(lines, line => line.StartsWith(StartsAt));
                if (targetLine == null)
                {
                    return IPAddress.None;
                }
                return IPAddress.Parse(targetLine.Substring(StartsAt.Length));
            }
            catch
            {
                return IPAddress.None;
            }
        }

        /// <summary>
        /// Returns null for an empty cell.
        /// </summary>
        string GetServerDirectoryFromRow(DataGridViewRow row)
        {
            return row.Cells[ServerDirectory.Index].Value?.ToString();
        }

        string GetMapNameFromRow(DataGridViewRow row)
        {
            return row.Cells[ServerMapName.Index].Value?.ToString();
        }

        #endregion Enable List/Validate Servers
        #region Form Handlers

        /// <summary>
        /// Prefixes a timestamp and appends the text as one line to the log panel. When called off
        /// the UI thread it re-invokes itself there and waits, and the timestamp is taken again on
        /// that thread. If appending would pass the TextBox MaxLength (32767 by default), the box
        /// is replaced by the new line alone: with 32,700 characters shown and an 80-character
        /// line, 32,780 exceeds the limit and the earlier text is dropped. The caret is then moved
        /// to the end so the newest line stays in view.
        /// </summary>
        void LogTextToTextBox(string text)
        {
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string line = $"[{timestamp}] {text}" + Environment.NewLine;

            // TextBox updates must take place on the UI thread
            if (LogTextBox.InvokeRequired)
            {
                LogTextBox.Invoke((Action)(() => LogTextToTextBox(text)));
                return;
            }

            if (LogTextBox.TextLength + line.Length > LogTextBox.MaxLength)
            {
                LogTextBox.Text = line;
            }
            else
            {
                LogTextBox.AppendText(line);
            }
            LogTextBox.Select(LogTextBox.TextLength, 0);
            LogTextBox.ScrollToCaret();
        }

        /// <summary>
        /// The menu item has CheckOnClick set, so Checked has already flipped when Click runs; the
        /// panel is shown exactly when the item is checked.
        /// </summary>
        private void ToggleLogVisibility()
        {
            splitContainer1.Panel2Collapsed = !ShowLogsToolStripMenuItem.Checked;
        }

        private void RestoreForm()
        {
            this.WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// The tray icon is shown whenever the window is not in the Normal state (minimized or
        /// maximized), and the taskbar button is shown only when it is.
        /// </summary>
        private void ShowHideSysTrayTaskbar()
        {
            this.ShowInTaskbar = !(SysTrayIcon.Visible = (this.WindowState != FormWindowState.Normal));
        }

        /// <summary>
        /// The "Enable All" item also uses CheckOnClick, so every row gets the item's new checked
        /// state. The rebuild that follows unchecks again any row that fails validation.
        /// </summary>
        private void ToggleAll()
        {
            foreach(DataGridViewRow row in Servers.Rows)
            {
                if (!row.IsNewRow)
                {
                    DataGridViewCheckBoxCell checkbox = row.Cells[ServerCrossingChat.Index] as DataGridViewCheckBoxCell;
                    checkbox.Value = EnableAllToolStripMenuItem.Checked;
                }
            }
            UpdateEnabledServersList();
        }

        private void ShowAboutInfo()
        {
            About about = new About();
            about.ShowDialog();
        }

        /// <summary>
        /// Copies the current settings and admin lists into the dialog. It then shows the webhook
        /// IDs taken from index 5 of each URL. Nothing changes unless the dialog returns OK.
        /// </summary>
        private void EditSettings()
        {
            EditSettingsForm editSettings = new EditSettingsForm();
            editSettings.bRequireSlashAll = Settings.Default.SRequireSlashAll;
            editSettings.UpdateDelay = Settings.Default.UpdateTime;
            editSettings.Admins = Admins;
            editSettings.AdminIDs = AdminIDs;
            editSettings.EnableDiscord = Settings.Default.DiscordIntegrationEnabled;
            editSettings.EnableAdminLogging = Settings.Default.DiscordAdminLoggingEnabled;
            editSettings.EnableTribeLogging = Settings.Default.DiscordTribeLoggingEnabled;
            editSettings.DiscordChatWebhook = Settings.Default.DiscordChatWebhook;
            editSettings.AdminWebhook = Settings.Default.DiscordAdminWebhook;
            editSettings.TribeWebhook = Settings.Default.DiscordTribeWebhook;
            editSettings.EnableDiscordBot = Settings.Default.DiscordBotEnabled;
            editSettings.DiscordBotToken = Settings.Default.DiscordBotToken;
            editSettings.DiscordBotChannel = Settings.Default.DiscordBotChatChannelID;
            editSettings.AdminBotChannel = Settings.Default.DiscordBotAdminChannelID;
            // Index 5 of the split is the webhook ID, as in SetExcludedIDs; a URL with fewer than
            // six parts shows no ID.
            string[] adminSplit = Settings.Default.DiscordAdminWebhook.Split('/');
            if(editSettings.AdminWebhook != "" && adminSplit.Length > 5)
            {
                editSettings.adminWebhookId = adminSplit[5];
            }
            string[] chatSplit = Settings.Default.DiscordChatWebhook.Split('/');
            if (editSettings.DiscordChatWebhook != "" && chatSplit.Length > 5)
            {
                editSettings.botWebhookId = chatSplit[5];
            }


            DialogResult result = editSettings.ShowDialog();
            if (result == DialogResult.OK)
            {
                Settings.Default.SRequireSlashAll = editSettings.bRequireSlashAll;
                // The chained assignment applies the new polling period to the running timer and
                // also stores it.
                Settings.Default.UpdateTime = Heartbeat.Interval = editSettings.UpdateDelay;
                Settings.Default.DiscordIntegrationEnabled = editSettings.EnableDiscord;
                Settings.Default.DiscordAdminLoggingEnabled = editSettings.EnableAdminLogging;
                Settings.Default.DiscordTribeLoggingEnabled = editSettings.EnableTribeLogging;
                Settings.Default.DiscordChatWebhook = editSettings.DiscordChatWebhook;
                Settings.Default.DiscordAdminWebhook = editSettings.AdminWebhook;
                Settings.Default.DiscordTribeWebhook = editSettings.TribeWebhook;
                Settings.Default.DiscordBotEnabled = editSettings.EnableDiscordBot;
                Settings.Default.DiscordBotToken = editSettings.DiscordBotToken;
                Settings.Default.DiscordBotChatChannelID = editSettings.DiscordBotChannel;
                Settings.Default.DiscordBotAdminChannelID = editSettings.AdminBotChannel;
                // The form now holds the list objects returned by the dialog.
                Admins = editSettings.Admins;
                AdminIDs = editSettings.AdminIDs;
                string newAdmins = "";
                string newIDs = "";
                // Only names that are not empty are kept, each with the ID at the same index.
                // Admins ["a", "", "b"] with IDs ["1", "2", "3"] give "a,b," and "1,3," before
                // trimming.
                for(int i = 0; i < Admins.Count(); i++)
                {
                    if(!String.IsNullOrEmpty(Admins[i]))
                    {
                        newAdmins = newAdmins + Admins[i] + ",";
                        newIDs = newIDs + AdminIDs[i] + ",";
                    }
                }
                // Trim(',') removes the trailing comma left by the loop, so the stored strings are
                // "a,b" and "1,3".
                Settings.Default.DiscordAdmins = newAdmins.Trim(',');
                Settings.Default.DiscordAdminIDs = newIDs.Trim(',');
                Settings.Default.Save();

                // Adds the IDs of the webhook URLs just saved to _excludedBotIds; IDs already in
                // the list remain.
                SetExcludedIDs();
            }
        }

        private void ExportSettings()
        {
            List<string> export = new List<string>();

            string settings_line = $"{DiscordIntegrationEnabled()},{DiscordChatWebhook()},{AdminLoggingEnabled()},{AdminWebhook()},{TribeLoggingEnabled()},{TribeWebhook()},{DiscordBotEnabled()},{DiscordAdminChannelID()},{DiscordBotChannelID()},{RequireSlashAll()},{DelayTime()},{DiscordBotToken()}";

            export.Add(settings_line);
            string admins = "";
            string ids = "";
            for (int i = 0; i < Admins.Count(); i++)
            {
                admins = admins + Admins[i] +",";
                ids = ids + AdminIDs[i] + ",";
            }
            export.Add(admins);
            export.Add(ids);
            foreach (DataGridViewRow row in Servers.Rows)
            {
                string mapName = row.Cells[ServerMapName.Index]?.Value?.ToString();
                string directory = row.Cells[ServerDirectory.Index]?.Value?.ToString();
                // An unticked or new row has a null checkbox value, which is written as "false".
                string crossChatValue = (row.Cells[ServerCrossingChat.Index] as DataGridViewCheckBoxCell)?.Value?.ToString() ?? "false";
                export.Add(mapName + "," + directory + "," + crossChatValue);
            }
            // Suggests a timestamped file name; the dialog adds the default .cfg extension.
            saveFileDialog.FileName = DateTime.Now.ToString("yyyyMMdd HHmmss") + " export";
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                File.WriteAllLines(saveFileDialog.FileName, export);
            }
        }

        /// <summary>
        /// Replaces the grid and the settings with the contents of an exported file. The first nine
        /// settings fields are required: a missing field or a value that is not a bool throws, and
        /// the calling handler logs the error. Fields 9 to 11 are optional. Values are changed only
        /// in memory; they are written to disk when SaveProperties runs on closing. The grid is
        /// cleared before any field is read, so a failed import leaves the grid empty.
        /// </summary>
        private void ImportSettings()
        {
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                Servers.Rows.Clear();
                string[] lines = File.ReadAllLines(openFileDialog.FileName);
                string[] settings = lines[0].Split(',');
                Settings.Default.DiscordIntegrationEnabled = Boolean.Parse(settings[0]);
                Settings.Default.DiscordChatWebhook = settings[1];
                Settings.Default.DiscordAdminLoggingEnabled = Boolean.Parse(settings[2]);
                Settings.Default.DiscordAdminWebhook = settings[3];
                Settings.Default.DiscordTribeLoggingEnabled = Boolean.Parse(settings[4]);
                Settings.Default.DiscordTribeWebhook = settings[5];
                Settings.Default.DiscordBotEnabled = Boolean.Parse(settings[6]);
                Settings.Default.DiscordBotAdminChannelID = settings[7];
                Settings.Default.DiscordBotChatChannelID = settings[8];
                try {
                    // An older file without this field, or with a value that is not a bool, gives
                    // false.
                    Settings.Default.SRequireSlashAll = Boolean.Parse(settings[9]);
                } catch
                {
                    Settings.Default.SRequireSlashAll = false;
                }
                try {
                    // Parsed as a 16-bit integer, so a missing field, a non-number or a value
                    // above 32767 falls back to 3000 milliseconds.
                    Settings.Default.UpdateTime = Int16.Parse(settings[10]);
                } catch
                {
                    Settings.Default.UpdateTime = 3000;
                }
                try {
                    // A file without a token field leaves the current token unchanged.
                    Settings.Default.DiscordBotToken = settings[11];
                } catch (IndexOutOfRangeException)
                {
                }

                Admins.Clear();
                AdminIDs.Clear();

                // The trailing comma written by ExportSettings leaves an empty last entry: "a,b,"
                // gives ["a", "b", ""], and the empty name is skipped where names are used.
                string[] list = lines[1].Split(',');
                foreach(string name in list)
                {
                    Admins.Add(name);
                }
                string[] ids = lines[2].Split(',');
                foreach(string id in ids)
                {
                    AdminIDs.Add(id);
                }

                // Server rows start at the fourth line. Lines with fewer than three fields are
                // skipped, and a line whose map and directory are both empty ends the import at
                // once, before UpdateEnabledServersList runs.
                for (int i = 3; i < lines.Length; i++)
                {
                    if (lines[i] == null)
                    {
                        return;
                    }
                    string[] cellValues = lines[i].Split(',');
                    if (cellValues.Length >= 3)
                    {
                        string mapName = cellValues[0];
                        string directory = cellValues[1];
                        bool crossChatValue = false;
                        if (string.IsNullOrEmpty(mapName) && string.IsNullOrEmpty(directory))
                        {
                            return;
                        }
                        // The saved enable flag is ignored; every imported row starts unchecked,
                        // so the user has to enable servers again.
                        Servers.Rows.Add(mapName, directory, crossChatValue);
                    }
                }
                // With every row unchecked, this empties EnabledServers, so servers from before
                // the import stop being polled.
                UpdateEnabledServersList();
            }
        }

        /// <summary>
        /// These getters read Settings.Default each time they are called, so values changed by
        /// EditSettings or ImportSettings take effect on the next call without a restart.
        /// </summary>
        private int DelayTime()
        {
            return Settings.Default.UpdateTime;
        }

        private bool RequireSlashAll()
        {
            return Settings.Default.SRequireSlashAll;
        }

        private string DiscordChatWebhook()
        {
            return Settings.Default.DiscordChatWebhook;
        }

        private string AdminWebhook()
        {
            return Settings.Default.DiscordAdminWebhook;
        }

        private string TribeWebhook()
        {
            return Settings.Default.DiscordTribeWebhook;
        }
        private bool DiscordBotEnabled()
        {
            return Settings.Default.DiscordBotEnabled;
        }
        private string DiscordAdminChannelID()
        {
            return Settings.Default.DiscordBotAdminChannelID;
        }
        private string DiscordBotChannelID()
        {
            return Settings.Default.DiscordBotChatChannelID;
        }
        private bool AdminLoggingEnabled()
        {
            return Settings.Default.DiscordAdminLoggingEnabled;
        }
        private bool TribeLoggingEnabled()
        {
            return Settings.Default.DiscordTribeLoggingEnabled;
        }

        private bool DiscordIntegrationEnabled()
        {
            return Settings.Default.DiscordIntegrationEnabled;
        }

        /// <summary>
        /// Turns each data row into one string: every cell but the last, each followed by ';', then
        /// the literal "false" for the enable column. A row ("Island", "D:\Srv", checked) is stored
        /// as "Island;D:\Srv;false". That is why servers always come back unchecked. The grid's new
        /// row is not saved.
        /// </summary>
        private StringCollection DataGridViewAsStringCollection(DataGridView dataGridView)
        {
            StringCollection stringCollection = new StringCollection();
            foreach (DataGridViewRow dataRow in dataGridView.Rows)
            {
                if (!dataRow.IsNewRow)
                {
                    StringBuilder rowString = new StringBuilder();
                    for (int i = 0; i < dataRow.Cells.Count - 1; ++i)
                    {
                        DataGridViewCell cell = dataRow.Cells[i];
                        rowString.Append(cell.Value?.ToString() ?? string.Empty);
                        rowString.Append(";");
                    }
                    rowString.Append("false");
                    stringCollection.Add(rowString.ToString());
                }
            }
            return stringCollection;
        }

        /// <summary>
        /// A null collection, as on a first run with nothing saved, leaves the grid empty. Each
        /// stored string is split on ';' and placed into a new row, in column order.
        /// </summary>
        private void LoadServerTable(StringCollection stringCol, DataGridView servers)
        {
            if (stringCol == null)
            {
                return;
            }

            foreach (string rowData in stringCol)
            {
                if (IsValidRowData(rowData))
                {
                    string[] cellValues = rowData.Split(';');
                    int rowIndex = servers.Rows.Add();
                    DataGridViewRow row = servers.Rows[rowIndex];
                    PopulateRowCells(row, cellValues);
                }
            }
        }

        private bool IsValidRowData(string rowData)
        {
            if (String.IsNullOrEmpty(rowData))
            {
                return false;
            }
            return !rowData.Replace(";", "").Contains(';');
        }

        /// <summary>
        /// Fills cells by column index. The checkbox column uses bool.TryParse, so a missing or
        /// unparsable value gives false. Text cells with no matching value are left empty.
        /// "Island;D:\Srv;false" fills all three columns of the grid.
        /// </summary>
        private void PopulateRowCells(DataGridViewRow row, string[] cellValues)
        {
            for (int i = 0; i < row.DataGridView.ColumnCount; i++)
            {
                DataGridViewCell cell = row.Cells[i];
                if (cell is DataGridViewCheckBoxCell)
                {
                    bool value = false;
                    if (i < cellValues.Length)
                    {
                        bool.TryParse(cellValues[i], out value);
                    }
                    cell.Value = value;
                }
                else
                {
                    if (i < cellValues.Length)
                    {
                        cell.Value = cellValues[i];
                    }
                }
            }
        }

        private void ImportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ImportSettings();
            }
            catch (Exception xcpt)
            {
                ExceptionCaught(xcpt, true);
            }
        }

        /// <summary>
        /// Raised by the WinForms timer on the UI thread every Heartbeat.Interval milliseconds; an
        /// exception in one tick is logged and the next tick still runs.
        /// </summary>
        private void Heartbeat_Tick(object sender, EventArgs e)
        {
            try
            {
                Tock();
            }
            catch (Exception xcpt)
            {
                ExceptionCaught(xcpt, true);
            }
        }

        /// <summary>
        /// Returns at once while no server is enabled, so the Discord bot is only started once at
        /// least one server is being polled. Otherwise it checks each enabled server's log, then
        /// starts the bot if it is enabled and not yet created.
        /// </summary>
        private void Tock()
        {
            if (EnabledServers.Count <= 0) { return; }

            foreach (GameServer server in EnabledServers)
            {
                CheckLastUpdatedLog(server);
            }

            if (DiscordBotEnabled())
            {
                MakeSureDiscordBotIsOnline();
            }
        }

        #endregion Form Handlers

        /// <summary>
        /// Offers the update URL when VersionsMatch reports a difference. Choosing Yes passes the
        /// URL to Process.Start to be opened by the shell.
        /// </summary>
        private void CheckForUpdates()
        {
            if(!VersionsMatch())
            {
                DialogResult result = MessageBox.Show("Update available." + Environment.NewLine + Environment.NewLine + "Download now?", "New Version Available", MessageBoxButtons.YesNo);
                if(result == DialogResult.Yes)
                {
                    Process.Start(Settings.Default.UpdateUrl);
                }
            }
        }

        /// <summary>
        /// Creates and starts the client only while _client is null. After the first call this does
        /// nothing, whatever state the connection is in.
        /// </summary>
        private void MakeSureDiscordBotIsOnline()
        {
            if (_client == null)
            {
                InitializeDiscordClient();
                StartDiscordBotClient();
            }
        }

        /// <summary>
        /// The gateway host comes from settings. The message handler is attached before
        /// StartDiscordBotClient logs in, so no message is received without it.
        /// </summary>
        private void InitializeDiscordClient()
        {
            _client = new DiscordSocketClient(new DiscordSocketConfig { GatewayHost = Settings.Default.DiscordGatewayHost });
            _client.MessageReceived += DiscordMessageReceived;
        }

        /// <summary>
        /// async void: Tock does not wait for login, and an exception here is not caught by the
        /// handler's try/catch. Login must finish before StartAsync, and the activity is set last.
        /// </summary>
        private async void StartDiscordBotClient()
        {
            await _client.LoginAsync(TokenType.Bot, DiscordBotToken());
            await _client.StartAsync();
            await SetBotActivity();
        }

        string DiscordBotToken()
        {
            return Settings.Default.DiscordBotToken;
        }

        /// <summary>
        /// Handles every message the bot receives. Empty messages and messages from excluded
        /// webhook IDs are ignored. Messages in the chat channel go to all enabled servers under
        /// the tag "Discord". In the admin channel, the author's ID must appear in AdminIDs, and
        /// the text after the first '&gt;' is read as "&lt;map tag&gt; &lt;command&gt;". The
        /// command is either a whitelist action or a raw RCON command whose reply is posted to the
        /// admin webhook.
        /// </summary>
        private async Task DiscordMessageReceived(SocketMessage message)
        {
            if (message == null) { return; }
            if (string.IsNullOrEmpty(message.Content)) { return; }
            if (_excludedBotIds.Contains(message.Author.Id)) { return; }

            var chatChannel = message.Channel.Id;

            // DiscordChannel and AdminChannel return 0 when the stored ID is empty or not a
            // number.
            if (chatChannel == DiscordChannel())
            {
                // This GameServer is created per message and is not in EnabledServers, so
                // SendMessageToServers sends the text to every enabled server. The "Discord" map
                // name also keeps the text from going through NormalizeMessage.
                GameServer gameServer = new GameServer();
                gameServer.MapName = "Discord";

                string messageContent = message.Content;
                Regex regex = new Regex(@"^\<\@(.+)\>");
                var result = regex.Match(messageContent);
                // When the message starts with a mention, the mention and one following character
                // are cut off and the rest is prefixed with the author's names. "<@123> hello" has
                // a 6-character match, so the text starts at index 7, "hello", and the relayed
                // text becomes "GlobalName (Username): hello". Math.Min keeps the index within the
                // string when nothing follows the mention. A message without a leading mention is
                // relayed unchanged.
                if(result.Success)
                {
                    messageContent = NormalizeString(message.Author.GlobalName) + " (" + NormalizeString(message.Author.Username) + "): " + NormalizeString(message.Content.Substring(Math.Min(result.Groups[0].Value.Length + 1, message.Content.Length)));
                }

                SendMessageToServers(messageContent, gameServer, false);
            } 
            else if (chatChannel == AdminChannel())
            {
                foreach(string id in AdminIDs)
                {
                    ulong target = ulong.Parse(id);
                    var user = message.Author.Id;
                    if (target == user)
                    {
                        // For "<@bot> Island whitelistadd 42", parts[1] is " Island whitelistadd
                        // 42", and the leading space is removed below. Only the text up to the
                        // next '>' is used as the command.
                        string[] parts = message.Content.Split('>');
                        if(parts.Length < 2)
                        {
                            return;
                        }
                        string command = parts[1];
                        if (command.StartsWith(" ")) { command = command.Substring(1); }
                        foreach(GameServer server in EnabledServers)
                        {
                            string mapname = server.MapName;
                            // The map tag is matched case-insensitively at the start of the
                            // command. The remainder keeps its leading space, so " whitelistadd
                            // 42" matches the keywords below, which begin with a space, and "42"
                            // becomes the player ID.
                            if (command.ToLower().StartsWith(mapname.ToLower()))
                            {
                                string content = command.Substring(mapname.Length);
                                LogTextToTextBox(content);

                                string whitelistAdd = " whitelistadd ";
                                string whitelistRemove = " whitelistremove ";
                                string viewWhitelist = " whitelistview";

                                if (content.ToLower().StartsWith(viewWhitelist))
                                {
                                    ViewWhitelist(server);
                                    return;
                                }

                                if (content.ToLower().StartsWith(whitelistAdd))
                                {
                                    string playerID = content.Substring(whitelistAdd.Length);
                                    if(String.IsNullOrEmpty(playerID)) { return; }

                                    AddPlayerToWhitelist(playerID, server);
                                    return;
                                }

                                if (content.ToLower().StartsWith(whitelistRemove))
                                {
                                    string playerID = content.Substring(whitelistRemove.Length);
                                    if (String.IsNullOrEmpty(playerID)) { return; }

                                    RemovePlayerFromWhitelist(playerID, server);
                                    return;
                                }

                                // Anything that is not a whitelist keyword is sent as a raw RCON
                                // command with bAdminCommand true, so a non-empty reply is posted
                                // to the admin webhook.
                                SendMessage(content, server, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists every line of the server's whitelist file, joined with ", ", to the log panel and
        /// to the admin webhook. A missing file is reported instead.
        /// </summary>
        private async void ViewWhitelist(GameServer server)
        {
            string whitelistedPlayers = "Whitelisted players: ";

            // Check if the file exists
            if (File.Exists(server.WhitelistPath))
            {
                // Read the player IDs from the file
                List<string> playerIDs = File.ReadAllLines(server.WhitelistPath).ToList();

                // Format the player IDs
                whitelistedPlayers += string.Join(", ", playerIDs);
            }
            else
            {
                whitelistedPlayers += "Whitelist file not found.";
            }

            LogTextToTextBox(whitelistedPlayers);
            await ReplyToDiscord(Settings.Default.DiscordAdminWebhook, whitelistedPlayers);
        }

        /// <summary>
        /// Matching is exact and case-sensitive on whole lines. List.Remove drops only the first
        /// matching line before the file is rewritten. The result text goes to the log panel and
        /// the admin webhook.
        /// </summary>
        private async Task RemovePlayerFromWhitelist(string playerID, GameServer server)
        {
            string result;

            // Check if the file exists
            if (File.Exists(server.WhitelistPath))
            {
                // Read the player IDs from the file
                List<string> playerIDs = File.ReadAllLines(server.WhitelistPath).ToList();

                // Check if the player ID exists in the whitelist
                if (playerIDs.Contains(playerID))
                {
                    playerIDs.Remove(playerID);

                    // Write the updated player IDs back to the file
                    File.WriteAllLines(server.WhitelistPath, playerIDs);

                    result = "Player ID removed from the whitelist.";
                }
                else
                {
                    result = "Player ID does not exist in the whitelist.";
                }
            }
            else
            {
                result = "Whitelist file not found.";
            }

            LogTextToTextBox(result);
            await ReplyToDiscord(Settings.Default.DiscordAdminWebhook, result);
        }

        /// <summary>
        /// Appends the ID as a new line only when no existing line equals it exactly. ToList reads
        /// the whole file and closes it before the StreamWriter opens it for appending. The result
        /// is reported to the log panel and the admin webhook.
        /// </summary>
        private async void AddPlayerToWhitelist(string playerID, GameServer server)
        {
            string result;

            // Check if the file exists
            if (File.Exists(server.WhitelistPath))
            {
                // Read the player IDs from the file
                List<string> playerIDs = File.ReadLines(server.WhitelistPath).ToList();

                // Check if the player ID already exists in the whitelist
                if (!playerIDs.Contains(playerID))
                {
                    // Append the new player ID to the file
                    using (StreamWriter sw = new StreamWriter(server.WhitelistPath, true))
                    {
                        sw.WriteLine(playerID);
                    }
                    result = "Player ID added to the whitelist.";
                }
                else
                {
                    result = "Player ID already exists in the whitelist.";
                }
            }
            else
            {
                result = "Whitelist file not found.";
            }

            LogTextToTextBox(result);
            await ReplyToDiscord(Settings.Default.DiscordAdminWebhook, result);
        }

        private bool VersionsMatch()
        {
            string url_main_version_number = Settings.Default.UpdateUrl + "/Version";
            WebClient client = new WebClient();
            string this_version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

            Stream stream;
            try
            {
                stream = client.OpenRead(url_main_version_number);
            }
            catch (WebException xcpt)
            {
                // An unreachable update host is logged and counts as a match, so no update is
                // offered and start-up goes on to load the settings.
                ExceptionCaught(xcpt, true);
                return true;
            }
            using (stream)
            using (StreamReader reader = new StreamReader(stream))
            {
                string main_version;
                while ((main_version = reader.ReadLine()) != null)
                {
                    LogTextToTextBox("This version: " + this_version);
                    LogTextToTextBox("Online version: " + main_version);
                    if (this_version != main_version)
                    {
                        return false;
                    }

                    return true;
                }

            }

            return false;
        }

        /// <summary>
        /// Calls VersionsMatch again, which makes a new web request, and sets online status with a
        /// Watching activity only when that call returns false.
        /// </summary>
        private async Task SetBotActivity()
        {
            if (VersionsMatch())
            {
                return;
            }
            string activityString = " ARK: Survival Evolved";
            await _client.SetStatusAsync(UserStatus.Online);
            await _client.SetGameAsync(activityString, null, ActivityType.Watching);
        }

        /// <summary>
        /// Reads the chat channel ID from settings each time; an empty or non-numeric value gives
        /// 0.
        /// </summary>
        private ulong DiscordChannel()
        {
            ulong result = 0;

            try
            {
                result = ulong.Parse(Settings.Default.DiscordBotChatChannelID);
            }
            catch
            {
                return 0;
            }

            return result;
        }

        /// <summary>
        /// Same as DiscordChannel, for the admin channel ID.
        /// </summary>
        private ulong AdminChannel()
        {
            ulong result = 0;

            try
            {
                result = ulong.Parse(Settings.Default.DiscordBotAdminChannelID);
            } catch
            {
                return 0;
            }

            return result;
        }

        /// <summary>
        /// Picks the newest ServerGame log on each tick, so polling moves to a new log file as soon
        /// as the server starts writing one. A missing folder or a folder without such a file skips
        /// this server for this tick.
        /// </summary>
        private void CheckLastUpdatedLog(GameServer server)
        {
            string serverLogFolderPath = Path.Combine(server.ServerDirectory, "ShooterGame", "Saved", "Logs");
            if (!Directory.Exists(serverLogFolderPath))
            {
                return;
            }
            DirectoryInfo d = new DirectoryInfo(serverLogFolderPath);
            if (d.GetFiles().Length == 0)
            {
                return;
            }

            // Only ServerGame logs count, as when the server was enabled, so the newest game log is
            // polled.
            var newestFile = LastUpdatedFileInDirectory(d);
            if (newestFile == null) { return; }

            CheckForNewLines(newestFile.FullName, server);
        }

        /// <summary>
        /// Rereads the whole file from the start on every tick, with FileShare.ReadWrite so the
        /// running server can keep writing. Unseen lines are handled in file order; the work per
        /// tick grows with the length of the log.
        /// </summary>
        void CheckForNewLines(string path, GameServer server)
        {
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var sr = new StreamReader(fs))
            {
                string ln;
                while ((ln = sr.ReadLine()) != null)
                {
                    if(!ServersLog.ContainsKey(ln))
                    {
                        NewLinesFound(ln, server);
                    }
                }
            }
        }

        /// <summary>
        /// The line is stored in ServersLog before it is processed, so a repeat later in the same
        /// read, or a later tick, skips it even if processing fails.
        /// </summary>
        private void NewLinesFound(string message, GameServer server)
        {
            if (ServersLog.ContainsKey(message))
            {
                return;
            }

            ServersLog.Add(message, server);
            LogTextToTextBox(server.MapName + " >>>> " + message);
            ProcessMessage(message, server);
        }

        /// <summary>
        /// async void, so CheckForNewLines continues with the next line while webhook posts are
        /// still pending. Server lines are only logged. Admin and tribe lines go to their webhook
        /// when that logging is enabled. Player lines go to the other servers and, when Discord
        /// integration is enabled, to the chat webhook.
        /// </summary>
        private async void ProcessMessage(string message, GameServer server)
        {
            switch (GetMessageType(message))
            {
                case MessageType.Server:
                    LogTextToTextBox(MessageType.Server.ToString());
                    //No-op
                    break;

                case MessageType.Admin:
                    LogTextToTextBox(MessageType.Admin.ToString());
                    try
                    {
                        if (AdminLoggingEnabled())
                        {
                            await SendMessageToDiscordWebhook(Settings.Default.DiscordAdminWebhook, message, server.MapName);
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        LogTextToTextBox("Invalid admin webhook.");
                    }
                    break;

                case MessageType.Tribe:
                    LogTextToTextBox(MessageType.Tribe.ToString());
                    try
                    {
                        if (TribeLoggingEnabled())
                        {
                            await SendMessageToDiscordWebhook(Settings.Default.DiscordTribeWebhook, message, server.MapName);
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        LogTextToTextBox("Invalid tribe webhook.");
                    }
                    break;

                case MessageType.Player:
                    LogTextToTextBox(MessageType.Player.ToString());
                    // With "/all" required, chat without it is dropped before it reaches the other
                    // servers or Discord.
                    if (IsSAllRequiredAndMissingFromMessage(message))
                    {
                        break;
                    }
                    SendMessageToServers(message, server, false);
                    try
                    {
                        if (DiscordIntegrationEnabled())
                        {
                            await SendMessageToDiscordWebhook(Settings.Default.DiscordChatWebhook, message, server.MapName);
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        LogTextToTextBox("Invalid discord chat webhook.");
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sends to every enabled server except the origin, which is compared by reference. The
        /// text is prefixed with the origin's tag, for example "[Island] ". Lines from a game log
        /// are reduced by NormalizeMessage, while Discord text is already formatted and is sent as
        /// it is.
        /// </summary>
        private void SendMessageToServers(string message, GameServer origin, bool bAdminCommand)
        {
            foreach (GameServer target in EnabledServers)
            {
                if (target != origin)
                {
                    string relayedMessage = "[" + origin.MapName + "] ";
                    if (origin.MapName != "Discord")
                    {
                        relayedMessage += NormalizeMessage(message);
                    }
                    else
                    {
                        relayedMessage += message;
                    }
                    BroadcastMessageToOtherMaps(relayedMessage, target, bAdminCommand);
                }
            }
        }

        /// <summary>
        /// Cuts a chat log line down to "Name (Character): text". The pattern needs the bracketed
        /// engine timestamp, any three characters in brackets, then a game timestamp, a name and a
        /// colon. Group 1 starts at the game timestamp "YYYY.MM.DD_hh.mm.ss: " (19 characters plus
        /// ':' and one space, 21 in all), which Substring(21) removes. A line that does not match
        /// gives an empty string.
        /// </summary>
        string NormalizeMessage(string line)
        {
            Regex rx = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}\]\[...\](\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d{2}:\s+[^:]+:\s.+$)");
            Match match = rx.Match(line);

            if (match.Success)
            {

                string postTrim = match.Groups[1].Value;
                postTrim = NormalizeString(postTrim);
                return postTrim.Substring(21);
            }

            return string.Empty;
        }

        /// <summary>
        /// FormKD first splits compatibility characters into simple ones: a full-width letter
        /// becomes the plain letter, and "é" becomes "e" plus a combining accent. Only whitespace,
        /// letters, digits, punctuation and symbols are kept, so combining marks, control, format
        /// and private-use characters are dropped: "é" ends up as "e".
        /// </summary>
        string NormalizeString(string line)
        {
            // For special characters such as 'Ó∞Ä'
            return new string(
                (from c in line.Normalize(NormalizationForm.FormKD)
                    where Char.IsWhiteSpace(c) || Char.IsLetterOrDigit(c) || Char.IsPunctuation(c) || Char.IsSymbol(c)
                    select c)
                    .ToArray()
            );
        }

        /// <summary>
        /// Empty text sends nothing. async void: SendMessageToServers starts a send to each server
        /// without waiting, so sends to several servers overlap.
        /// </summary>
        public async void BroadcastMessageToOtherMaps(string message, GameServer target, bool bAdminCommand)
        {
            if (String.IsNullOrEmpty(message))
            {
                return;
            }
            string serverChatCommand = "ServerChat " + message;

            await SendMessage(serverChatCommand, target, bAdminCommand);
            
        }

        /// <summary>
        /// Opens a new RCON connection for every message. It connects to the server's MultiHome IP
        /// and RCON port and authenticates with the admin password read from its ini. The command
        /// runs only after authentication succeeds; a failed login is not logged. A non-empty reply
        /// goes to the admin webhook only for admin commands. A SocketException is reported in the
        /// log panel; any other exception goes to the log file.
        /// </summary>
        async Task SendMessage(string message, GameServer target, bool bAdminCommand)
        {
            try
            {               
                INetworkSocket socket = new RconSocket();
                RconMessenger messenger = new RconMessenger(socket);

                await messenger.ConnectAsync(target.IP.ToString(), target.RCONPort);
                bool bIsAuthed = await messenger.AuthenticateAsync(target.AdminPassword);
                if (bIsAuthed)
                {
                    var response = await messenger.ExecuteCommandAsync(message);
                    LogTextToTextBox(target.IP + ":" + target.RCONPort + " <<<< " + message);
                    string responseString = response.ToString();
                    if (String.IsNullOrEmpty(responseString))
                    {
                        return;
                    }
                    if (!bAdminCommand)
                    {
                        return;
                    }
                    await ReplyToDiscord(AdminWebhook(), responseString);
                }
                
            }
            catch(SocketException)
            {
                LogTextToTextBox("Server unresponsive.");
            }
            catch (Exception xcpt)
            {
                ExceptionCaught(xcpt, true);
            }
        }

        /// <summary>
        /// Case-insensitive, and the space is part of the test: "Hi /ALL everyone" passes, while
        /// "hi /all" at the very end of the line does not.
        /// </summary>
        bool IsSAllRequiredAndMissingFromMessage(string message)
        {
            return (RequireSlashAll() && !message.ToLower().Contains("/all "));
        }

        async Task SendMessageToDiscordWebhook(string webhook, string message, string serverName)
        {
            HttpClient client = new HttpClient();
            foreach(string admin in Admins)
            {
                if(!String.IsNullOrEmpty(admin) && message.ToLower().Contains("@" + admin.ToLowerInvariant())) {
                    message = message.Replace("@" + admin, "<@" + AdminIDs[Admins.IndexOf(admin)] + ">");
                    break;
                }
            }
            message = "[" + serverName + "] " + message.Substring(51);
            // A space is inserted into @here and @everyone, so a relayed line cannot mention a
            // whole Discord server.
            var sendContent = new StringContent(JsonConvert.SerializeObject(new { content = message.Replace("@here", "@ here").Replace("@everyone", "@ everyone") }), Encoding.UTF8, "application/json");
            await client.PostAsync(webhook, sendContent);
        }

        /// <summary>
        /// Posts the text unchanged as the "content" field of a JSON body to the given webhook.
        /// </summary>
        async Task ReplyToDiscord(string webhook, string message)
        {
            HttpClient client = new HttpClient();
            var sendContent = new StringContent(JsonConvert.SerializeObject(new { content = message }), Encoding.UTF8, "application/json");
            await client.PostAsync(webhook, sendContent);
        }

        /// <summary>
        /// Decides how a log line is routed, and the order of the checks matters. The Player
        /// pattern accepts any line with both timestamps followed by text, so join, leave and
        /// respawn lines must hit the Server patterns first, and kill and tame lines must hit the
        /// Tribe patterns first, or they would be relayed as chat. Admin commands are tested before
        /// everything else. An empty line, or one without the timestamp prefix, gives None, which
        /// ProcessMessage ignores.
        /// </summary>
        public MessageType GetMessageType(string message)
        {
            Regex regexAdminCommand = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}\]\[...\]\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d{2}:\s+AdminCmd:");

            Regex regexServer1 = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}\]\[...\]?\s*\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d{2}:\s+SERVER:");
            Regex regexServer2 = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}\]\[...\]Log file open, \d{2}/\d{2}/\d{2} \d{2}:\d{2}:\d{2}");
            Regex regexServer3 = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}\]\[...\]\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d{2}: Force respawning Wild Dinos!");
            Regex regexServer4 = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}]\[...\]\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d{2}: (.+) joined this ARK!");
            Regex regexServer5 = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}]\[...\]\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d{2}: (.+) left this ARK!");

            Regex regexTribe1 = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}\]\[...\]\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d+:\s+Tribe (.+)");
            Regex regexTribe2 = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}\]\[...\]\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d{2}:\s+.+\(.*\) was killed! \[KillerSID: \d+\]");
            Regex regexTribe3 = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}\]\[...\]\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d{2}:\s+.+ was killed by .+ - Lvl \d+ \(\)");
            Regex regexTribe4 = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}\]\[...\]\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d{2}:\s+.+ was killed by .+ - Lvl \d+ \(.+\)! \[KillerSID: \d+\]");
            Regex regexTribe5 = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}\]\[...\]\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d+: (.+) - Lvl \d+ \((.+)\) \((.+)\) was killed by a (.+) - Lvl \d+ \(\)!");
            Regex regexTribe6 = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}\]\[...\]\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d+: (.+) - Lvl \d+ \((.+)\) \((.+)\) was killed by an (.+) - Lvl \d+ \(\)!");
            Regex regexTribe7 = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}\]\[...\]\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d+: (.+) - Lvl \d+ \((.+)\) was killed by a (.+) - Lvl \d+ \(\)!");
            Regex regexTribe8 = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}\]\[...\]\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d+: (.+) - Lvl \d+ \((.+)\) was killed by an (.+) - Lvl \d+ \(\)!");
            Regex regexTribe9 = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}\]\[...\]\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d{2}:\s+.+\(.*\) was killed!");
            Regex regexTribe10 = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}\]\[...\]\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d{2}: (.+) of Tribe (.+) Tamed a (.+) - Lvl (.+) \((.+)\)!");
            Regex regexTribe11 = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}\]\[...\]\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d{2}: (.+) of Tribe (.+) Tamed an (.+) - Lvl (.+) \((.+)\)!");

            Regex regexPlayer1 = new Regex(@"^\[\d{4}\.\d{2}\.\d{2}-\d{2}\.\d{2}\.\d{2}:\d{3}]\[...\]\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d{2}: (.+)");

            if (String.IsNullOrEmpty(message))
            {
                return MessageType.None;
            }

            // "AdminCmd:" after the game timestamp marks a command run by a server admin; these go
            // to the admin webhook and never to chat.
            if (regexAdminCommand.IsMatch(message))
            {
                return MessageType.Admin;
            }

            if (regexServer1.IsMatch(message) || 
                regexServer2.IsMatch(message) || 
                regexServer3.IsMatch(message) || 
                regexServer4.IsMatch(message) || 
                regexServer5.IsMatch(message))
            {
                return MessageType.Server;
            }

            // Kill, tame and "Tribe" lines. Several patterns differ only in "a" or "an" before the
            // creature name, or in whether the killer's tribe is empty.
            if (regexTribe1.IsMatch(message) ||
                regexTribe2.IsMatch(message) ||
                regexTribe3.IsMatch(message) ||
                regexTribe4.IsMatch(message) ||
                regexTribe5.IsMatch(message) ||
                regexTribe6.IsMatch(message) ||
                regexTribe7.IsMatch(message) ||
                regexTribe8.IsMatch(message) ||
                regexTribe9.IsMatch(message) ||
                regexTribe10.IsMatch(message) ||
                regexTribe11.IsMatch(message))
            {
                return MessageType.Tribe;
            }

            // Anything else with both timestamps and some text is treated as player chat.
            if (regexPlayer1.IsMatch(message))
            {
                return MessageType.Player;
            }

            return MessageType.None;
        }

        /// <summary>
        /// The components container owns the Heartbeat timer, the tray icon and its menu, so
        /// disposing it stops the timer and removes the icon.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates and wires every control. The Heartbeat timer is enabled here with a 3000 ms
        /// interval, so ticks start as soon as the form runs; LoadHeartbeat later applies the saved
        /// interval. The log panel starts collapsed, and the grid's CellEndEdit and RowsRemoved
        /// events, the menu clicks and the form's Load, Resize and FormClosing events are bound to
        /// the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.Heartbeat = new System.Windows.Forms.Timer(this.components);
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.Servers = new System.Windows.Forms.DataGridView();
            this.ServerMapName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ServerDirectory = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ServerCrossingChat = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.LogTextBox = new System.Windows.Forms.TextBox();
            this.SysTrayIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.SysTrayMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.SysTrayShow = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.SysTrayExit = new System.Windows.Forms.ToolStripMenuItem();
            this.AboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ShowLogsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.EnableAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SettingsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.ExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.ExportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ImportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuBar = new System.Windows.Forms.MenuStrip();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Servers)).BeginInit();
            this.SysTrayMenu.SuspendLayout();
            this.MenuBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // Heartbeat
            // 
            this.Heartbeat.Enabled = true;
            this.Heartbeat.Interval = 3000;
            this.Heartbeat.Tick += new System.EventHandler(this.Heartbeat_Tick);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 24);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.Servers);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.LogTextBox);
            this.splitContainer1.Panel2Collapsed = true;
            this.splitContainer1.Size = new System.Drawing.Size(864, 328);
            this.splitContainer1.SplitterDistance = 469;
            this.splitContainer1.TabIndex = 9;
            // 
            // Servers
            // 
            this.Servers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.Servers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ServerMapName,
            this.ServerDirectory,
            this.ServerCrossingChat});
            this.Servers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Servers.Location = new System.Drawing.Point(0, 0);
            this.Servers.Name = "Servers";
            this.Servers.Size = new System.Drawing.Size(864, 328);
            this.Servers.TabIndex = 0;
            this.Servers.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.Servers_CellEndEdit);
            this.Servers.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.Servers_RowsRemoved);
            // 
            // ServerMapName
            // 
            this.ServerMapName.HeaderText = "Map Tag";
            this.ServerMapName.Name = "ServerMapName";
            this.ServerMapName.ToolTipText = "Identifyer that will be broadcasted indicating the source of the message. [Map Tag] Player (Character): message";
            this.ServerMapName.Width = 125;
            // 
            // ServerDirectory
            // 
            this.ServerDirectory.HeaderText = "Server Directory";
            this.ServerDirectory.Name = "ServerDirectory";
            this.ServerDirectory.ToolTipText = "Installation directory for the server.";
            this.ServerDirectory.Width = 275;
            // 
            // ServerCrossingChat
            // 
            this.ServerCrossingChat.HeaderText = "Enable";
            this.ServerCrossingChat.Name = "ServerCrossingChat";
            this.ServerCrossingChat.Width = 50;
            // 
            // LogTextBox
            // 
            this.LogTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LogTextBox.Location = new System.Drawing.Point(0, 0);
            this.LogTextBox.Multiline = true;
            this.LogTextBox.Name = "LogTextBox";
            this.LogTextBox.ReadOnly = true;
            this.LogTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.LogTextBox.Size = new System.Drawing.Size(96, 100);
            this.LogTextBox.TabIndex = 0;
            // 
            // SysTrayIcon
            // 
            this.SysTrayIcon.ContextMenuStrip = this.SysTrayMenu;
            this.SysTrayIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("SysTrayIcon.Icon")));
            this.SysTrayIcon.Text = "Cross Ark Chat";
            // 
            // SysTrayMenu
            // 
            this.SysTrayMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SysTrayShow,
            this.toolStripSeparator2,
            this.SysTrayExit});
            this.SysTrayMenu.Name = "NotifyMenu";
            this.SysTrayMenu.Size = new System.Drawing.Size(104, 54);
            // 
            // SysTrayShow
            // 
            this.SysTrayShow.Name = "SysTrayShow";
            this.SysTrayShow.Size = new System.Drawing.Size(103, 22);
            this.SysTrayShow.Text = "Show";
            this.SysTrayShow.Click += new System.EventHandler(this.SysTrayShow_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(100, 6);
            // 
            // SysTrayExit
            // 
            this.SysTrayExit.Name = "SysTrayExit";
            this.SysTrayExit.Size = new System.Drawing.Size(103, 22);
            this.SysTrayExit.Text = "Exit";
            this.SysTrayExit.Click += new System.EventHandler(this.SysTrayExit_Click);
            // 
            // AboutToolStripMenuItem
            // 
            this.AboutToolStripMenuItem.Name = "AboutToolStripMenuItem";
            this.AboutToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.AboutToolStripMenuItem.Text = "About";
            this.AboutToolStripMenuItem.Click += new System.EventHandler(this.AboutToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // ShowLogsToolStripMenuItem
            // 
            this.ShowLogsToolStripMenuItem.CheckOnClick = true;
            this.ShowLogsToolStripMenuItem.Name = "ShowLogsToolStripMenuItem";
            this.ShowLogsToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
            this.ShowLogsToolStripMenuItem.Text = "Show Logs";
            this.ShowLogsToolStripMenuItem.Click += new System.EventHandler(this.ShowLogsToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ShowLogsToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "View";
            // 
            // EnableAllToolStripMenuItem
            // 
            this.EnableAllToolStripMenuItem.CheckOnClick = true;
            this.EnableAllToolStripMenuItem.Name = "EnableAllToolStripMenuItem";
            this.EnableAllToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.EnableAllToolStripMenuItem.Text = "Enable All";
            this.EnableAllToolStripMenuItem.Click += new System.EventHandler(this.EnableAllToolStripMenuItem_Click);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.EnableAllToolStripMenuItem,
            this.SettingsToolStripMenuItem1});
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.settingsToolStripMenuItem.Text = "Edit";
            // 
            // SettingsToolStripMenuItem1
            // 
            this.SettingsToolStripMenuItem1.Name = "SettingsToolStripMenuItem1";
            this.SettingsToolStripMenuItem1.Size = new System.Drawing.Size(126, 22);
            this.SettingsToolStripMenuItem1.Text = "Settings";
            this.SettingsToolStripMenuItem1.Click += new System.EventHandler(this.SettingsToolStripMenuItem1_Click);
            // 
            // ExitToolStripMenuItem
            // 
            this.ExitToolStripMenuItem.Name = "ExitToolStripMenuItem";
            this.ExitToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F4)));
            this.ExitToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.ExitToolStripMenuItem.Text = "Exit";
            this.ExitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(132, 6);
            // 
            // ExportToolStripMenuItem
            // 
            this.ExportToolStripMenuItem.Name = "ExportToolStripMenuItem";
            this.ExportToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.ExportToolStripMenuItem.Text = "Export";
            this.ExportToolStripMenuItem.Click += new System.EventHandler(this.ExportToolStripMenuItem_Click);
            // 
            // ImportToolStripMenuItem
            // 
            this.ImportToolStripMenuItem.Name = "ImportToolStripMenuItem";
            this.ImportToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.ImportToolStripMenuItem.Text = "Import";
            this.ImportToolStripMenuItem.Click += new System.EventHandler(this.ImportToolStripMenuItem_Click);
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ImportToolStripMenuItem,
            this.ExportToolStripMenuItem,
            this.toolStripSeparator1,
            this.ExitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // MenuBar
            // 
            this.MenuBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.settingsToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.MenuBar.Location = new System.Drawing.Point(0, 0);
            this.MenuBar.Name = "MenuBar";
            this.MenuBar.Size = new System.Drawing.Size(864, 24);
            this.MenuBar.TabIndex = 8;
            this.MenuBar.Text = "menuStrip1";
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "cfg";
            this.openFileDialog.FileName = "export";
            this.openFileDialog.Filter = "Configuration Source File (*.cfg) | *.cfg";
            this.openFileDialog.RestoreDirectory = true;
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "cfg";
            this.saveFileDialog.Filter = "Configuration Source File (*.cfg) | *.cfg";
            this.saveFileDialog.RestoreDirectory = true;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(864, 352);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.MenuBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "ARK: Survival Evolved™ Cross-Ark Chat";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Resize += new System.EventHandler(this.Form1_Resize);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Servers)).EndInit();
            this.SysTrayMenu.ResumeLayout(false);
            this.MenuBar.ResumeLayout(false);
            this.MenuBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
