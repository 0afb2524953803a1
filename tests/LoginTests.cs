using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using MelroLia.FileSecurity;
using MelroLia.FileSecurity.Networking;
using MelroLia.FileSecurity.Networking.Security;
using MelroLia.MainForm;
using Xunit;

namespace MelroLia.Tests
{
    public class LoginTests : LauncherTest
    {
        private static FileSecurityForm security;
        /// <summary>
        /// Static so that Read can use it after the proxy test has set it up, and so that the
        /// connection outlives that test.
        /// </summary>
        private static TcpClient game;

        private static void LogIn(frmMain main, string user, string password)
        {
            // The login button is a private PictureBox, reached by reflection like the password
            // box.
            var button = Harness.Field<PictureBox>(main, "btnLogin");
            // The last login ends (and clears the password) after its box is closed.
            Game.WaitFor(() => Ui.Run(() => button.Enabled), "the last login did not end");
            // The text boxes belong to the UI thread, so they are set through Ui.Run.
            Ui.Run(() =>
            {
                main.txtUser.Text = user;
                Harness.Field<TextBox>(main, "txtPass").Text = password;
            });
            // Game.Click only posts OnClick to the UI thread, so callers wait for a box or a
            // window themselves.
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
            // Hiding the main window after a login is read on the UI thread and polled, because it
            // happens after File Security opens.
            Game.WaitFor(() => !Ui.Run(() => main.Visible), "the main window did not hide");
            return security;
        }

        [Fact]
        public void Login_OpensFileSecurityWithTheToken()
        {
            var form = OpenFileSecurity();

            // login.php answers "OK#" plus a Guid in "N" form, so the token must be 32 lowercase
            // hex digits.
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

                // "nobody" is not in accounts.txt, so the server answers "Wrong Username."; the
                // box nonetheless shows the general text.
                LogIn(main, "nobody", "secret");
                Assert.Equal("Invalid Username/Password.", Boxes.Next());

                // Maintenance is switched on, and "player" is not among the names served by
                // vip.php.
                Game.Serve("maint.php", "1");
                LogIn(main, "player", "secret");
                Assert.Equal("Server is under maintenance.", Boxes.Next());

                // A VIP passes maintenance and reaches login.php, which refuses the password.
                LogIn(main, "admin", "wrong");
                Assert.Equal("Invalid Username/Password.", Boxes.Next());

                // The server answers with an error: it is shown, and login can be tried again.
                System.IO.File.Delete(System.IO.Path.Combine(Game.Info, "vip.php"));
                LogIn(main, "player", "secret");
                Assert.Contains("(404) Not Found", Boxes.Next());
                Assert.True(Ui.Run(() => Harness.Field<PictureBox>(main, "btnLogin").Enabled));
            }
            finally { Game.Serve("maint.php", "0"); Game.Serve("vip.php", "admin|moderator"); }
        }

        [Fact]
        public void SecurityCheck_SameFiles_RaisesCheckOK()
        {
            Game.Launcher();
            var passed = new ManualResetEventSlim();
            // CheckPort is set back to the real check server, because OpenFileSecurity may already
            // have pointed it at the silent one.
            Properties.Settings.Default["CheckPort"] = Game.CheckPort;

            // The check starts when the Client is constructed; no other call is made.
            var client = new Client();
            client.CheckOK += passed.Set;

            // server/files and the game folder both hold the same Solvolia.exe, so every MD5
            // matches.
            Assert.True(passed.Wait(30000), "no CheckOK");

            // A list longer than one read (ByteSize) is checked once all of it has come.
            string[] names = Enumerable.Range(10, 16).Select(i => i + new string('n', 200)).ToArray();
            // Each name is two digits and 200 'n's, 202 characters. With Solvolia.exe, the
            // server's plain list is 16×202 + 12 + 16 commas = 3260 characters.
            string files = System.IO.Path.Combine(Game.Root, "server", "files");
            try
            {
                foreach (string name in names)
                {
                    // The same text goes in both copies, so their MD5s agree.
                    System.IO.File.WriteAllText(System.IO.Path.Combine(files, name), name);
                    System.IO.File.WriteAllText(System.IO.Path.Combine(Game.Dir, name), name);
                }
                // The first check has already set the event; without a reset, the wait would pass
                // at once.
                passed.Reset();
                new Client().CheckOK += passed.Set;
                Assert.True(passed.Wait(30000), "no CheckOK for a long list");
            }
            finally
            {
                // The extra files are removed, so any later check sees only Solvolia.exe again.
                foreach (string name in names)
                {
                    System.IO.File.Delete(System.IO.Path.Combine(files, name));
                    System.IO.File.Delete(System.IO.Path.Combine(Game.Dir, name));
                }
            }
        }

        [Fact]
        public void SecurityCheck_MissingOrDifferentFile_IsShownAndEnds()
        {
            // A new folder has no Solvolia.exe. Showing that ends the process, so the Client is
            // constructed in a child process.
            var missing = Game.Child(Game.NewDir(), "", "new", "MelroLia.FileSecurity.Networking.Security.Client");
            Assert.Contains("Solvolia.exe Is Missing!", missing);

            string dir = Game.NewDir();
            // Different contents give an MD5 unlike that of the server's copy.
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "Solvolia.exe"), "changed");
            var different = Game.Child(dir, "", "new", "MelroLia.FileSecurity.Networking.Security.Client");
            Assert.Contains("Solvolia.exe differs from the server's copy.", different);
        }

        [Fact]
        public void Proxy_RelaysGameTrafficThroughTheServer()
        {
            // A busy game server: its queue is full, so the proxy's connect waits for a retry.
            var server = new TcpListener(IPAddress.Loopback, 0);
            // A backlog of 0 with one queued client keeps further connects waiting.
            server.Start(0);
            int port = ((IPEndPoint)server.LocalEndpoint).Port;
            var queued = new TcpClient("127.0.0.1", port);
            Properties.Settings.Default["ProxyPort"] = port;
            OpenFileSecurity();

            // The proxy ends the launcher when the game disconnects, so the connection stays open.
            game = new TcpClient("127.0.0.1", 9010);
            byte[] sent = Encoding.ASCII.GetBytes("move 10 20");
            game.GetStream().Write(sent, 0, sent.Length);
            // The pause lets the proxy attempt its connect. The first accept then takes the queued
            // client, and the second takes the proxy.
            Thread.Sleep(500);
            server.AcceptSocket();
            Socket proxy = server.AcceptSocket();
            // This echo loop plays the game server, so each byte sent must return unchanged
            // through the proxy.
            new Thread(() =>
            {
                var buffer = new byte[65536];
                int length;
                while ((length = proxy.Receive(buffer)) > 0) proxy.Send(buffer, length, SocketFlags.None);
            }) { IsBackground = true }.Start();

            Assert.Equal(sent, Read(sent.Length));

            // A full buffer encrypts to more than the proxy reads at once: it comes back in two reads.
            byte[] full = Encoding.ASCII.GetBytes(new string('x', Properties.Settings.Default.ByteSize));
            game.GetStream().Write(full, 0, full.Length);
            Assert.Equal(full, Read(full.Length));
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked, so this loops until count bytes have
        /// come. ReceiveTimeout makes a read that stalls for 10 s throw.
        /// </summary>
        private static byte[] Read(int count)
        {
            var received = new byte[count];
            game.ReceiveTimeout = 10000;
            for (int length = 0; length < count; )
                length += game.GetStream().Read(received, length, count - length);
            return received;
        }

        [Fact]
        public void Crypto_FileOverALongerOne_LeavesNoOldBytes()
        {
            string dir = Game.NewDir(), plain = System.IO.Path.Combine(dir, "plain"), cipher = System.IO.Path.Combine(dir, "sealed"), opened = System.IO.Path.Combine(dir, "opened");
            string key = Properties.Settings.Default.EncryptionKey;
            System.IO.File.WriteAllText(plain, "short");
            // The target files start longer than any result, so any bytes left over from them
            // would show.
            System.IO.File.WriteAllText(cipher, new string('o', 100));
            System.IO.File.WriteAllText(opened, new string('o', 100));

            Crypto.Encrypt(plain, cipher, key);
            Crypto.Decrypt(cipher, opened, key);

            // Five plain bytes give 16 cipher bytes, not the 100 that were there, so Encrypt
            // replaces the file rather than writing over its start.
            Assert.Equal(16, new System.IO.FileInfo(cipher).Length);
            Assert.Equal("short", System.IO.File.ReadAllText(opened));
        }
    }
}
