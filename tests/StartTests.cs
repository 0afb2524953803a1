/*
 * Exercises the launcher's start-up checks against a prepared game folder, reading stored values
 * back through Cryptor.DecryptString. It covers the version file, patching up to the version
 * Game.Serve sets for versn.php, the launcher update on a newer date.php value, and the rebuilding
 * of the config file. Several tests change the served value or the current directory and restore
 * it in a finally block, so later tests see the same values. Steps that end in message boxes are
 * passed by full name to Game.Child, and the text it returns is searched for the expected message.
 */
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MelroLia.Methods;
using MelroLia.Utilities;
using Xunit;

namespace MelroLia.Tests
{
    public class StartTests : LauncherTest
    {
        /// <summary>
        /// Reads a file under Game.Dir and decrypts it, so assertions compare the stored value
        /// rather than the encrypted text.
        /// </summary>
        private static string Decrypted(string file)
        {
            return Cryptor.DecryptString(File.ReadAllText(Path.Combine(Game.Dir, file)));
        }

        [Fact]
        public void VersionFile_WrittenFirst_ReadsBackAsVersion1()
        {
            // home keeps Game.Dir so the finally block can switch back; the new folder needs only
            // a data subfolder for the version file.
            string dir = Game.NewDir(), home = Game.Dir;
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            try
            {
                Directory.SetCurrentDirectory(dir);
                // The version file has to be written before it is loaded; in an empty folder the
                // new file loads back as version 1.
                Check.ClientVersionFile();
                Load.ClientVersion();
                Assert.Equal(1, Settings.In.LocalVersion);
            }
            finally { Directory.SetCurrentDirectory(home); }
        }

        [Fact]
        public void StartUp_MakesDataFiles_LoadsVersionAndUser_EnablesLogin()
        {
            // Starting the launcher leaves the decrypted date file, the zip library and none of
            // the leftover files listed below.
            var main = Game.Launcher();

            Assert.Equal("01/01/2001", Decrypted("data/DateL.fcf"));
            Assert.True(File.Exists(Path.Combine(Game.Dir, "Ionic.Zip.dll")));
            foreach (string leftover in new[] { "old.tmp", "old.zip", "fol.bak" })
                Assert.False(File.Exists(Path.Combine(Game.Dir, leftover)), leftover);
            // The controls are read inside Ui.Run, and the title is LauncherTitle filled in with
            // the loaded local version.
            Ui.Run(() =>
            {
                Assert.True(Harness.Field<PictureBox>(main, "btnLogin").Enabled);
                Assert.True(main.txtUser.Enabled);
                Assert.Equal("player", main.txtUser.Text);
                Assert.Equal(string.Format(GLB.LauncherTitle, Settings.In.LocalVersion), Harness.Field<Label>(main, "lblTitle").Text);
            });
        }

        [Fact]
        public void ClientPatch_DownloadsAndExtractsEachVersion_UpToTheServers()
        {
            var main = Game.Launcher();
            // Deleting and rewriting the version file resets the local version to 1, so patching
            // has to climb from 1 to the served 2.
            File.Delete(Path.Combine(Game.Dir, "data", "Versn.fcf"));
            Check.ClientVersionFile();
            Load.ClientVersion();
            Game.Serve("versn.php", "2");

            // Patching runs on its own thread and the join waits at most 60000 ms, so a stuck
            // download fails the test instead of hanging it.
            var patching = new Thread(Check.ClientVersion);
            patching.Start();
            Assert.True(patching.Join(60000), "patch did not finish");

            Assert.Equal("Patch 2", File.ReadAllText(Path.Combine(Game.Dir, "notice.txt")));
            Assert.Equal("2", Decrypted("data/Versn.fcf"));
            Assert.False(File.Exists(Path.Combine(Game.Dir, "2.zip")));
            Assert.Equal("Solvolia Online v2:: Launcher", Ui.Run(() => Harness.Field<Label>(main, "lblTitle").Text));

            // No 3.zip on the server: the failed download is shown, and nothing is extracted.
            string dir = Game.NewDir();
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            Game.Serve("versn.php", "3");
            try
            {
                // With 3 served and no 3.zip, the returned text holds the 404 and the version file
                // ends at 2, one step short of 3.
                string boxes = Game.Child(dir, "", "MelroLia.Methods.Check.ConnectionAddress", "MelroLia.Methods.Check.ClientVersionFile", "MelroLia.Methods.Load.ClientVersion", "MelroLia.Methods.Check.ClientVersion");
                Assert.Contains("(404) Not Found", boxes);
                Assert.Equal("2", Cryptor.DecryptString(File.ReadAllText(Path.Combine(dir, "data", "Versn.fcf"))));
            }
            finally { Game.Serve("versn.php", "2"); }
        }

        [Fact]
        public void VersionFile_AheadOfServerOrNotDecrypting_IsDeletedAndEnds()
        {
            string dir = Game.NewDir();
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            string versionFile = Path.Combine(dir, "data", "Versn.fcf");
            try
            {
                // Serving 0 puts the newly written local version ahead of the server, which is
                // reported as a modified file that gets deleted.
                Game.Serve("versn.php", "0");
                var ahead = Game.Child(dir, "", "MelroLia.Methods.Check.ConnectionAddress", "MelroLia.Methods.Check.ClientVersionFile", "MelroLia.Methods.Load.ClientVersion", "MelroLia.Methods.Check.ClientVersion");
                Assert.Contains("Version file has been modified.", ahead);
                Assert.False(File.Exists(versionFile));

                // Text that does not decrypt gets the same message and deletion, this time from
                // the load step alone.
                File.WriteAllText(versionFile, "not encrypted");
                var garbled = Game.Child(dir, "", "MelroLia.Methods.Load.ClientVersion");
                Assert.Contains("Version file has been modified.", garbled);
                Assert.False(File.Exists(versionFile));
            }
            finally { Game.Serve("versn.php", "1"); }
        }

        [Fact]
        public void ClientMissing_EndsWithCorruptClient()
        {
            // A new, empty folder holds no client, so the file check reports it as corrupt.
            string boxes = Game.Child(Game.NewDir(), "", "MelroLia.Methods.Check.ClientFile");

            Assert.Contains("Your client is corrupt.", boxes);
        }

        [Fact]
        public void LauncherUpdate_OnNewServerDate_ReplacesAndStartsTheLauncher()
        {
            string dir = Game.NewDir();
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            // Known contents let the test confirm that the old launcher is moved to the backup
            // name.
            File.WriteAllText(Path.Combine(dir, GLB.LauncherExe), "old launcher");
            try
            {
                // A served date newer than 01/01/2001 triggers the update, and WaitFor polls for
                // Solvolia.args as the sign that the new launcher started.
                Game.Serve("date.php", "02/02/2002");
                Game.Child(dir, "", "MelroLia.Methods.Check.ConnectionAddress", "MelroLia.Methods.Check.LauncherVersionFile", "MelroLia.Methods.Load.LauncherVersion", "MelroLia.Methods.Check.LauncherVersion");

                Assert.Equal("old launcher", File.ReadAllText(Path.Combine(dir, GLB.LauncherExeBak)));
                Assert.Equal("02/02/2002", Cryptor.DecryptString(File.ReadAllText(Path.Combine(dir, "data", "DateL.fcf"))));
                Game.WaitFor(() => File.Exists(Path.Combine(dir, "Solvolia.args")), "the new launcher was not started");
            }
            finally { Game.Serve("date.php", "01/01/2001"); }
        }

        [Fact]
        public void ConfigFile_MissingOrTampered_HoldsAnEmptyUser()
        {
            string config = Path.Combine(Game.Dir, "data", "Config.fcf");
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            // The current contents, or USER= if the file is absent, are written back in the
            // finally block.
            string kept = File.Exists(config) ? File.ReadAllText(config) : "USER=";
            try
            {
                // A file that fails to read and a missing file are both replaced by USER=, an
                // entry with an empty user.
                File.WriteAllText(config, "tampered");
                Check.ConfigFile();
                Assert.Equal("USER=", File.ReadAllText(config));

                File.Delete(config);
                Check.ConfigFile();
                Assert.Equal("USER=", File.ReadAllText(config));
            }
            finally { File.WriteAllText(config, kept); }
        }
    }
}
