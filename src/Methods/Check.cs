/*
 * Runs startup checks that compare local state with the server and create or repair local files.
 * The network checks read GLB addresses, so ConnectionAddress must run first to fix the port. The
 * version checks compare against values Load has already put into Settings.In. Problems that
 * cannot be repaired end the launcher through Program.Exit with an error code. InstanceExists
 * parks a background thread that holds the single-instance mutex for the life of the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net;
using System.Threading;
using MelroLia.Utilities;

namespace MelroLia.Methods
{
    public static class Check
    {
        /// <summary>
        /// The server date string is compared for any difference, not for being newer. It is stored
        /// in Settings before Update.Launcher runs.
        /// </summary>
        public static void LauncherVersion()
        {
            string dateDir = GLB.DateDir;

            WebClient client = new WebClient();
            string webDate = client.DownloadString(dateDir);
            string localDate = Settings.In.LocalDate;

            if (localDate != webDate)
            {
                Settings.In.SetServerDate(webDate);

                Update.Launcher();
            }
        }
        /// <summary>
        /// Calls itself again after each Update.Client, so patches are applied one version at a
        /// time. For example, local 3 against server 5 gives two updates and three checks, provided
        /// LocalVersion rises after each update. A non-numeric server reply makes Convert.ToInt32
        /// throw.
        /// </summary>
        public static void ClientVersion()
        {
            string versionDir = GLB.VersionDir;
            string versionFile = GLB.VersionFile;

            WebClient client = new WebClient();

            string result = client.DownloadString(versionDir);
            int webVersion = Convert.ToInt32(result);

            int localVersion = Settings.In.LocalVersion;

            if (localVersion < webVersion)
            {
                Update.Client();
                ClientVersion();
            }
            else if (localVersion > webVersion)
            {
                // A local version ahead of the server counts as invalid. Deleting the file lets
                // ClientVersionFile reseed it with FirstVersion on the next start.
                File.Delete(versionFile);
                Program.Exit(Error.INVALD_VER);
            }
        }

        /// <summary>
        /// Seeds the date file with the encrypted FirstDate only when it is missing. An existing
        /// file is left for Load.LauncherVersion to validate.
        /// </summary>
        public static void LauncherVersionFile()
        {
            string dateFile = GLB.DateFile;
            string firstDate = GLB.FirstDate;

            if (!File.Exists(dateFile))
            {
                string encrypted = Cryptor.EncryptString(firstDate);
                File.WriteAllText(dateFile, encrypted);
            }
        }
        /// <summary>
        /// Deletes every *.tmp and *.zip file in the working directory, not in subfolders. This
        /// clears downloads left by an interrupted patch, and it also removes any other zip files
        /// there.
        /// </summary>
        public static void LeftoverPatchFiles()
        {
            string dir = Environment.CurrentDirectory;

            string[] tmpFiles = Directory.GetFiles(dir, "*.tmp");
            string[] zipFiles = Directory.GetFiles(dir, "*.zip");

            foreach (string file in tmpFiles)
                File.Delete(file);

            foreach (string file in zipFiles)
                File.Delete(file);
        }
        public static void ClientVersionFile()
        {
            string versionFile = GLB.VersionFile;
            string firstVersion = GLB.FirstVersion;

            if (!File.Exists(versionFile))
            {
                string encrypted = Cryptor.EncryptString(firstVersion);
                File.WriteAllText(versionFile, encrypted);
            }
        }
        public static void GameRunning()
        {
            string clientExe = GLB.ClientExe;

            // Matching is by process name without the extension, so any process with that name
            // blocks the launch.
            string processName = Path.GetFileNameWithoutExtension(clientExe);
            Process[] processes = Process.GetProcessesByName(processName);

            if (processes.Length > 0)
                Program.Exit(Error.CLN_RUNNING);
        }
        /// <summary>
        /// Sends an HTTP request to the root on each port in turn. The first port answering 200 OK
        /// triggers UpdateURL and is returned formatted. If no port gives OK, the last formatted
        /// root is returned and the GLB templates stay unfilled.
        /// </summary>
        public static string ConnectionAddress()
        {
            string root = GLB.RootURL;
            string openRoot = root;
            int[] ports = GLB.Ports;

            foreach (int port in ports)
            {
                openRoot = String.Format(root, port);

                WebRequest request = WebRequest.Create(openRoot);
                HttpWebResponse response;
                // A closed port throws: the next one is tried; the last one's error is shown.
                try { response = (HttpWebResponse)request.GetResponse(); }
                catch (WebException) when (port != ports[ports.Length - 1]) { continue; }

                // Disposing the response frees the connection before the next port is probed.
                using (response)
                {
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        GLB.UpdateURL(port);
                        break;
                    }
                }
            }

            return openRoot;
        }
        /// <summary>
        /// Guarantees the config file contains the "USER=" prefix that Load.User strips. Contents
        /// without the prefix are overwritten, which drops any saved name.
        /// </summary>
        public static void ConfigFile()
        {
            string configFile = GLB.ConfigFile;
            string defaultUser = "USER=";

            if (File.Exists(configFile))
            {
                //Making sure file is not plastered by outside meddling
                string fileContents = File.ReadAllText(configFile);

                if (!fileContents.Contains(defaultUser))
                    File.WriteAllText(configFile, defaultUser);
            }
            else
                File.WriteAllText(configFile, defaultUser);
        }
        public static void DataFolder()
        {
            string dataDir = GLB.StoreDir;

            //Just in case data folder does not exst, create it
            Directory.CreateDirectory(dataDir);
        }
        /// <summary>
        /// The thread never finishes on its own. Because it is a background thread, it does not
        /// keep the process alive.
        /// </summary>
        public static void InstanceExists()
        {
            Thread instanceChecker = new Thread(OccupyInstance);

            instanceChecker.SetApartmentState(ApartmentState.STA);
            instanceChecker.IsBackground = true;

            instanceChecker.Start();
        }
        /// <summary>
        /// WaitOne with a zero timeout takes the mutex only if no other launcher holds it, and
        /// otherwise exits. A mutex is released when its owning thread ends, which is why this
        /// thread sleeps forever.
        /// </summary>
        private static void OccupyInstance()
        {
            bool IsMutexCreated = false;

            #region TryCatch
            try
            {
                try
                {
                    IsMutexCreated = Program.AppInstance.WaitOne(TimeSpan.Zero, false);

                    if (!IsMutexCreated)
                        Program.Exit();
                }
                catch (AbandonedMutexException)
                {
                    // An abandoned mutex means a previous owner died without releasing it.
                    // Ownership still passes to this thread.
                    IsMutexCreated = true;
                }

                while (true)
                {
                    // -1 is an infinite timeout, keeping the owning thread alive.
                    Thread.Sleep(-1);
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception)
            {
                Error.Throw("Unknown instance error");
            }
            #endregion
        }
        public static void BackupFile()
        {
            string oldExe = GLB.LauncherExeBak;

            // File.Delete does nothing when the backup file is absent.
            File.Delete(oldExe);
        }
        public static void ClientFile()
        {
            string clientExe = GLB.ClientExe;

            if (!File.Exists(clientExe))
            {
                Program.Exit(Error.INVALD_CLN);
            }
        }
        /// <summary>
        /// Fetches the zip library from the patcher folder only when it is missing from the working
        /// directory. frmPatch needs it to extract patches.
        /// </summary>
        public static void ZipLibFile()
        {
            string dllDir = GLB.ZipLibDir;
            string ionicFile = GLB.ZipLibFile;

            WebClient client = new WebClient();

            if (!File.Exists(ionicFile))
            {
                client.DownloadFile(dllDir, ionicFile);
            }
        }
    }
}
