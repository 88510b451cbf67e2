using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ARK_Cross_Ark_Chat.Properties;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ARK_Cross_Ark_Chat.Tests
{
    // Shared by the tests: settings in a folder of their own, one local HTTP server that plays the
    // update server (files under stubs/updates) and the Discord webhooks, and reflection on Form1.
    public abstract class FormTest : IDisposable
    {
        public static readonly string Root = FindRoot();
        public static readonly string Temp = Path.Combine(Path.GetTempPath(), "xchat-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly int HttpPort = FreePort();
        public static readonly ConcurrentQueue<string> Posts = new ConcurrentQueue<string>();
        static readonly HttpListener Http = new HttpListener();
        protected Form1 Form;
        readonly System.Windows.Forms.Timer guard = new System.Windows.Forms.Timer { Interval = 1000 };
        readonly System.Collections.Generic.List<string> unanswered = new System.Collections.Generic.List<string>();

        static FormTest()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Temp, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Temp, "config"));
            Http.Prefixes.Add($"http://127.0.0.1:{HttpPort}/");
            Http.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        protected FormTest()
        {
            Settings.Default.Reset();
            PointAtUpdateServer();
            while (Posts.TryDequeue(out _)) { }

            // A dialog that stays open for five seconds was not expected: it is closed, newest
            // first, so the test ends, and Dispose fails the test.
            int ticks = 0;
            guard.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => !(f is Form1) && f.Visible);
                ticks = dialog == null ? 0 : ticks + 1;
                if (ticks > 5)
                {
                    unanswered.Add(dialog.GetType().Name + " \"" + dialog.Text + "\"");
                    dialog.Close();
                }
            };
            guard.Start();
        }

        // UpdateUrl is application-scoped, so each Reset or Reload brings back the placeholder host.
        protected static void PointAtUpdateServer()
        {
            Settings.Default["UpdateUrl"] = $"http://127.0.0.1:{HttpPort}/cross-chat";
        }

        public virtual void Dispose()
        {
            foreach (Form open in Application.OpenForms.Cast<Form>().ToArray()) { open.Dispose(); }
            Form?.Dispose();
            guard.Dispose();
            Assert.Empty(unanswered);
        }

        // Webhook posts are kept as "id content"; any GET is a file under stubs/updates.
        static void Serve()
        {
            while (true)
            {
                HttpListenerContext context = Http.GetContext();
                string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                try
                {
                    if (context.Request.HttpMethod == "POST")
                    {
                        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        Posts.Enqueue(path[2] + " " + JObject.Parse(body)["content"]);
                        context.Response.StatusCode = 204;
                    }
                    else
                    {
                        byte[] file = File.ReadAllBytes(Path.Combine(new[] { Root, "stubs", "updates" }.Concat(path).ToArray()));
                        context.Response.OutputStream.Write(file, 0, file.Length);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("test HTTP server: " + e.Message);
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs"))) { dir = Path.GetDirectoryName(dir); }
            return dir;
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // Shows a Form1 as Program does, which runs Form1_Load.
        protected Form1 Start()
        {
            Form = new Form1();
            Form.Show();
            Pump();
            return Form;
        }

        public static bool Pump(Func<bool> until = null, int milliseconds = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(until == null ? 300 : milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                if (until != null && until()) { return true; }
                Thread.Sleep(20);
            }
            return until == null;
        }

        // Answers the modal dialogs that a click opens: each open form other than Form1 is handed
        // to answer once.
        protected static System.Windows.Forms.Timer AnswerDialogs(Action<Form> answer)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is Form1) && f.Visible);
                if (dialog != null)
                {
                    timer.Dispose();
                    answer(dialog);
                }
            };
            timer.Start();
            return timer;
        }

        protected object Call(string name, params object[] args)
        {
            return typeof(Form1).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(Form, args);
        }

        protected T Get<T>(string name)
        {
            return (T)typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);
        }

        protected DataGridView Grid => Get<DataGridView>("Servers");
        protected string LogText => Get<TextBox>("LogTextBox").Text;
        protected System.Collections.Generic.List<GameServer> Enabled => Get<System.Collections.Generic.List<GameServer>>("EnabledServers");

        // A server directory as Form1 expects it; each key of the ini can be left out.
        protected static string MakeServer(string name, int rconPort = 27020, bool multiHome = true, bool rcon = true, bool log = true)
        {
            string dir = Path.Combine(Temp, "servers", name + Guid.NewGuid().ToString("N"));
            string config = Path.Combine(dir, "ShooterGame", "Saved", "Config", "WindowsServer");
            Directory.CreateDirectory(config);
            Directory.CreateDirectory(Path.Combine(dir, "ShooterGame", "Saved", "Logs"));
            Directory.CreateDirectory(Path.Combine(dir, "ShooterGame", "Binaries", "Win64"));
            File.WriteAllLines(Path.Combine(config, "GameUserSettings.ini"), new[] { "[ServerSettings]",
                multiHome ? "MultiHome=127.0.0.1" : "", rcon ? "RCONPort=" + rconPort : "", "ServerAdminPassword=pw" + name });
            if (log) { File.WriteAllLines(LogPath(dir), new[] { Line("SERVER: started " + name) }); }
            File.WriteAllLines(Path.Combine(dir, "ShooterGame", "Binaries", "Win64", "PlayersExclusiveJoinList.txt"), new[] { "1001" });
            return dir;
        }

        protected static string LogPath(string dir) => Path.Combine(dir, "ShooterGame", "Saved", "Logs", "ServerGame.log");

        // A game log line: file stamp, counter, game stamp, then the text.
        protected static string Line(string text) => "[2026.12.14-10.00.00:000][123]2026.12.14_10.00.00: " + text;

        // Starts a game-server stand-in on a free port; each command it runs is queued as "Map got command".
        protected static ArkServer.RconServer StartRcon(string map, ConcurrentQueue<string> received)
        {
            ArkServer.RconServer server = new ArkServer.RconServer(0, "pw" + map);
            server.CommandReceived += c => received.Enqueue(map + " got " + c);
            server.Start();
            return server;
        }

        protected void Tick() => Call("Heartbeat_Tick", null, EventArgs.Empty);

        // Adds a grid row and ends its edit, as a user ticking Enable does.
        protected void AddRow(string map, string dir, bool enable)
        {
            int index = Grid.Rows.Add(map, dir, enable);
            Call("Servers_CellEndEdit", Grid, new DataGridViewCellEventArgs(2, index));
        }
    }
}
