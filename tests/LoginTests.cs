using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using MelroLia.FileSecurity;
using MelroLia.FileSecurity.Networking.Security;
using MelroLia.MainForm;
using Xunit;

namespace MelroLia.Tests
{
    public class LoginTests : LauncherTest
    {
        private static FileSecurityForm security;
        private static TcpClient game;

        private static void LogIn(frmMain main, string user, string password)
        {
            var button = Harness.Field<PictureBox>(main, "btnLogin");
            // The last login ends (and clears the password) after its box is closed.
            Game.WaitFor(() => Ui.Run(() => button.Enabled), "the last login did not end");
            Ui.Run(() =>
            {
                main.txtUser.Text = user;
                Harness.Field<TextBox>(main, "txtPass").Text = password;
            });
            Game.Click(button);
        }

        /// <summary>Logs in once: the File Security window can open only once in a process.</summary>
        private static FileSecurityForm OpenFileSecurity()
        {
            if (security != null) return security;
            var main = Game.Launcher();
            // A server that never answers keeps the check, and so the launcher, from ending.
            Properties.Settings.Default["CheckPort"] = Game.SilentPort;
            LogIn(main, "player", "secret");
            Game.WaitFor(() => Application.OpenForms.OfType<FileSecurityForm>().Any(), "File Security did not open");
            security = Application.OpenForms.OfType<FileSecurityForm>().First();
            Game.WaitFor(() => !Ui.Run(() => main.Visible), "the main window did not hide");
            return security;
        }

        [Fact]
        public void Login_OpensFileSecurityWithTheToken()
        {
            var form = OpenFileSecurity();

            Assert.Matches(new Regex("^[0-9a-f]{32}$"), FileSecurity.Program.Token);
            Assert.Equal(GLB.StoreURL, FileSecurity.Program.Store);
            Assert.Equal("Solvolia File Security", Ui.Run(() => form.Text));
        }

        [Fact]
        public void Login_Refused_ShowsWhy()
        {
            var main = Game.Launcher();
            try
            {
                LogIn(main, "player", "");
                Assert.Equal("Username/Password cannot be empty", Boxes.Next());

                LogIn(main, "nobody", "secret");
                Assert.Equal("Invalid Username/Password.", Boxes.Next());

                Game.Serve("maint.php", "1");
                LogIn(main, "player", "secret");
                Assert.Equal("Server is under maintenance.", Boxes.Next());

                // A VIP passes maintenance and reaches login.php, which refuses the password.
                LogIn(main, "admin", "wrong");
                Assert.Equal("Invalid Username/Password.", Boxes.Next());
            }
            finally { Game.Serve("maint.php", "0"); }
        }

        [Fact]
        public void SecurityCheck_SameFiles_RaisesCheckOK()
        {
            Game.Launcher();
            var passed = new ManualResetEventSlim();
            Properties.Settings.Default["CheckPort"] = Game.CheckPort;

            var client = new Client();
            client.CheckOK += passed.Set;

            Assert.True(passed.Wait(30000), "no CheckOK");
        }

        [Fact]
        public void SecurityCheck_MissingOrDifferentFile_IsShownAndEnds()
        {
            var missing = Game.Child(Game.NewDir(), "", "new", "MelroLia.FileSecurity.Networking.Security.Client");
            Assert.Contains("Solvolia.exe Is Missing!", missing);

            string dir = Game.NewDir();
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "Solvolia.exe"), "changed");
            var different = Game.Child(dir, "", "new", "MelroLia.FileSecurity.Networking.Security.Client");
            Assert.Contains("Solvolia.exe differs from the server's copy.", different);
        }

        [Fact]
        public void Proxy_RelaysGameTrafficThroughTheServer()
        {
            OpenFileSecurity();
            // The proxy ends the launcher when the game disconnects, so the connection stays open.
            game = new TcpClient("127.0.0.1", 9010);
            Thread.Sleep(500);
            byte[] sent = Encoding.ASCII.GetBytes("move 10 20");
            game.GetStream().Write(sent, 0, sent.Length);

            var received = new byte[64];
            game.ReceiveTimeout = 10000;
            int length = game.GetStream().Read(received, 0, received.Length);

            Assert.Equal("move 10 20", Encoding.ASCII.GetString(received, 0, length));
        }
    }
}
