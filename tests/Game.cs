using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ionic.Zip;
using MelroLia.MainForm;
using Xunit;

namespace MelroLia.Tests
{
    /// <summary>
    /// One game folder and one stand-in server (web, File Security, proxy) on free ports for the
    /// whole test run; the test process works in the game folder, as the launcher does.
    /// </summary>
    public static class Game
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "melrolia-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string Dir = Path.Combine(Root, "game");
        public static readonly string Info = Path.Combine(Root, "server", "web", "launcher", "info");
        public static readonly string Bin = Path.GetDirectoryName(typeof(Game).Assembly.Location);
        public static readonly byte[] Options = Enumerable.Range(1, 39).Select(i => (byte)i)
            .Concat(BitConverter.GetBytes(800u)).Concat(BitConverter.GetBytes(600u)).Concat(Enumerable.Repeat((byte)0xEE, 9)).ToArray();
        public static int WebPort, CheckPort, ProxyPort, SilentPort;
        private static TcpListener silent;
        private static frmMain main;

        static Game()
        {
            string web = Path.GetDirectoryName(Info);
            foreach (string dir in new[] { Info, Path.Combine(web, "patcher"), Path.Combine(web, "patches"), Path.Combine(Root, "server", "files"), Path.Combine(Dir, "ressystem") })
                Directory.CreateDirectory(dir);

            Serve("date.php", "01/01/2001"); Serve("versn.php", "1"); Serve("maint.php", "0"); Serve("vip.php", "admin|moderator");
            File.Copy(Path.Combine(Bin, "DotNetZip.dll"), Path.Combine(web, "patcher", "Ionic.Zip.dll"));
            File.Copy(Path.Combine(Bin, "Solvolia.exe"), Path.Combine(web, "patcher", "MelroLia.exe"));
            using (var zip = new ZipFile())
            {
                zip.AddEntry("notice.txt", "Patch 2");
                zip.Save(Path.Combine(web, "patches", "2.zip"));
            }
            File.WriteAllText(Path.Combine(Root, "server", "accounts.txt"), "player secret\nadmin adminpass\n");
            File.Copy(Path.Combine(Bin, "Solvolia.exe"), Path.Combine(Root, "server", "files", "Solvolia.exe"));

            File.Copy(Path.Combine(Bin, "Solvolia.exe"), Path.Combine(Dir, "Solvolia.exe"));
            File.WriteAllBytes(Path.Combine(Dir, "ressystem", "Option.mco"), Options);
            Directory.CreateDirectory(Path.Combine(Dir, "data"));
            File.WriteAllText(Path.Combine(Dir, "data", "Config.fcf"), "USER=player");
            foreach (string leftover in new[] { "old.tmp", "old.zip", "fol.bak" })
                File.WriteAllText(Path.Combine(Dir, leftover), "");

            WebPort = Harness.FreePort(); CheckPort = Harness.FreePort(); ProxyPort = Harness.FreePort();
            silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            SilentPort = ((IPEndPoint)silent.LocalEndpoint).Port;

            Harness.Configure(WebPort, CheckPort, ProxyPort);
            new StandInServer.Server(Path.Combine(Root, "server"), Properties.Settings.Default.EncryptionKey).Start(WebPort, CheckPort, ProxyPort);
            Environment.CurrentDirectory = Dir;
            Settings.In = Settings.In ?? new Settings();
        }

        public static void Ready()
        {
        }

        public static void Serve(string file, string text)
        {
            File.WriteAllText(Path.Combine(Info, file), text);
        }

        /// <summary>The main window, shown once; returns when its start-up procedure has finished.</summary>
        public static frmMain Launcher()
        {
            if (main != null) return main;

            var finished = new ManualResetEventSlim();
            Program.AppInstance = new Mutex();
            main = Ui.Run(() =>
            {
                var form = new frmMain();
                Settings.In.ThreadFinished += finished.Set;
                form.Show();
                return form;
            });
            Assert.True(finished.Wait(60000), "start-up procedure did not finish");
            return main;
        }

        /// <summary>
        /// Runs launcher steps in a child process (Harness), for steps that end the process;
        /// asserts that they ended it as Program.Exit does, and returns the boxes it showed.
        /// </summary>
        public static string Child(string dir, string user, params string[] steps)
        {
            var info = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" {2} {3} {4} \"{5}\" {6}",
                Assembly.GetExecutingAssembly().Location, dir, WebPort, CheckPort, ProxyPort, user, string.Join(" ", steps)))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process child = Process.Start(info))
            {
                var errors = child.StandardError.ReadToEndAsync();
                string output = child.StandardOutput.ReadToEnd();
                child.WaitForExit();
                Assert.True(child.ExitCode == 0, "exit code " + child.ExitCode + ": " + output + errors.Result);
                return output;
            }
        }

        public static string NewDir()
        {
            string dir = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static void Click(Control control)
        {
            Ui.Post(() => Raise(control, "OnClick", EventArgs.Empty));
        }

        /// <summary>Raises a control's event as its window does, by its On... method; call it on the UI thread.</summary>
        public static void Raise(Control control, string method, EventArgs arguments)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { arguments });
        }

        public static void WaitFor(Func<bool> done, string what)
        {
            for (int i = 0; i < 300 && !done(); i++) Thread.Sleep(100);
            Assert.True(done(), what);
        }
    }

    /// <summary>Sets the game up before a test method that names GLB is compiled.</summary>
    public abstract class LauncherTest
    {
        protected LauncherTest()
        {
            Game.Ready();
        }
    }

    /// <summary>A UI thread with a message loop, as the launcher's own.</summary>
    public static class Ui
    {
        private static Control pump;

        public static T Run<T>(Func<T> work)
        {
            Start();
            IAsyncResult call = pump.BeginInvoke(work);
            Assert.True(call.AsyncWaitHandle.WaitOne(60000), "the UI thread did not answer");
            return (T)pump.EndInvoke(call);
        }

        public static void Run(Action work)
        {
            Run(() => { work(); return 0; });
        }

        public static void Post(Action work)
        {
            Start();
            pump.BeginInvoke(work);
        }

        private static void Start()
        {
            if (pump != null) return;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                pump = new Control();
                pump.CreateControl();
                IntPtr handle = pump.Handle;
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.Wait();
        }
    }

    /// <summary>Error.Throw's message boxes, read and closed as a player would.</summary>
    public static class Boxes
    {
        /// <summary>Waits for the next box, hands its text to seen, closes it and returns the text.</summary>
        public static string Next(int milliseconds = 30000, Action<string> seen = null)
        {
            for (int waited = 0; waited < milliseconds; waited += 100)
            {
                try
                {
                    Form box = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                    if (box != null)
                    {
                        string text = Harness.Field<string>(box, "msgbox_text");
                        if (seen != null) seen(text);
                        box.Invoke((MethodInvoker)box.Close);
                        return text;
                    }
                }
                // The open forms change while they are read, from the threads that show them.
                catch (Exception) { }
                Thread.Sleep(100);
            }
            return null;
        }
    }

    /// <summary>
    /// The child process of Game.Child: args are the folder, the web, check and proxy ports, the
    /// user name in the main window, then the steps ("Type.Method", or "new Type"); each message
    /// box it shows is printed and closed. Exit code 3: the steps did not end the process.
    /// </summary>
    public static class Harness
    {
        [STAThread]
        public static int Main(string[] args)
        {
            Environment.CurrentDirectory = args[0];
            Configure(int.Parse(args[1]), int.Parse(args[2]), int.Parse(args[3]));
            var main = new frmMain();
            main.txtUser.Text = args[4];
            // A handle, so that the steps may invoke on the main window (the patch dialog).
            IntPtr handle = main.Handle;
            // Printed before the box closes: closing it may end the process.
            new Thread(() => { while (true) Boxes.Next(30000, Console.WriteLine); }) { IsBackground = true }.Start();

            for (int i = 5; i < args.Length; i++)
            {
                Assembly launcher = typeof(GLB).Assembly;
                if (args[i] == "new")
                {
                    Activator.CreateInstance(launcher.GetType(args[++i]), true);
                    continue;
                }
                int dot = args[i].LastIndexOf('.');
                MethodInfo step = launcher.GetType(args[i].Substring(0, dot)).GetMethod(args[i].Substring(dot + 1));
                step.Invoke(null, step.GetParameters().Select(p => p.DefaultValue).ToArray());
            }
            Thread.Sleep(20000);
            return 3;
        }

        /// <summary>
        /// Points the launcher at 127.0.0.1 and the stand-in's ports. GLB is reached by reflection
        /// only, so that it is first read after LoginIP is set: its address is fixed then.
        /// </summary>
        public static void Configure(int web, int check, int proxy)
        {
            // Read first: a value set before the settings are loaded is lost.
            Assert.NotNull(Properties.Settings.Default.LoginIP);
            Properties.Settings.Default["LoginIP"] = "127.0.0.1";
            Properties.Settings.Default["CheckPort"] = check;
            Properties.Settings.Default["ProxyPort"] = proxy;
            // Nothing listens on the first port: the launcher goes on to the next.
            typeof(GLB).GetField("Ports").SetValue(null, new[] { FreePort(), web });
            if ((string)typeof(GLB).GetField("LoginIP").GetValue(null) != "127.0.0.1")
                throw new InvalidOperationException("GLB was read before LoginIP was set");
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }
    }
}
