/*
 * Reads local files and server replies into Settings.In. The date and version files are stored
 * encrypted with Cryptor. Any read, decrypt or parse failure deletes the file and exits, so the
 * Check seeding methods recreate it on the next start. The server reads use GLB addresses and need
 * ConnectionAddress to have run.
 */
using System;
using System.IO;
using System.Net;
using MelroLia.Utilities;

namespace MelroLia.Methods
{
    public static class Load
    {
        public static void LauncherVersion()
        {
            string dateFile = GLB.DateFile;

            try
            {
                string encrypted = File.ReadAllText(dateFile);
                string decrypted = Cryptor.DecryptString(encrypted);

                Settings.In.SetLocalDate(decrypted);
            }
            catch (Exception)
            {
                File.Delete(dateFile);
                Program.Exit(Error.INVALD_DATE);
            }
        }
        public static void ClientVersion()
        {
            string versionFile = GLB.VersionFile;

            try
            {
                string encrypted = File.ReadAllText(versionFile);
                string decrypted = Cryptor.DecryptString(encrypted);

                // The decrypted text must be a whole number; otherwise the catch below deletes the
                // file.
                int version = Convert.ToInt32(decrypted);
                Settings.In.SetLocalVersion(version);
            }
            catch (Exception)
            {
                File.Delete(versionFile);
                Program.Exit(Error.INVALD_VER);
            }
        }
        public static void ServerStatus()
        {
            string statusDir = GLB.StatusDir;

            WebClient client = new WebClient();
            string resultStr = client.DownloadString(statusDir);

            // Only an exact "0" reply gives true. Any other text, including "0" followed by a
            // newline, gives false.
            bool result = resultStr == "0";

            Settings.In.SetServerStatus(result);
        }
        public static void VIPList()
        {
            string vipDir = GLB.VIPDir;
            char vipSplit = GLB.VIP_SPLIT;

            WebClient client = new WebClient();

            string resultRaw = client.DownloadString(vipDir);
            // An empty reply yields one empty entry, and a trailing '|' yields a trailing empty
            // entry.
            string[] resultFormatted = resultRaw.Split(vipSplit);

            Settings.In.SetVIPList(resultFormatted);
        }
        public static void User()
        {
            string defaultUser = "USER=";

            string configFile = GLB.ConfigFile;
            string fileContents = File.ReadAllText(configFile);

            // Removes every "USER=" occurrence. A file holding only the prefix gives an empty
            // user.
            string result = fileContents.Replace(defaultUser, "");

            Settings.In.SetUser(result);
        }
    }
}
