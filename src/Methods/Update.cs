/*
 * Launcher replaces the launcher executable with a download from the patcher address, saves the
 * server date and restarts. Client shows the patch dialog on the UI thread. When the dialog
 * reports completion, the new client version is saved. Both values are written to disk encrypted
 * and then stored in Settings.In.
 */
using MelroLia.MainForm;
using MelroLia.PatchForm;
using MelroLia.Utilities;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace MelroLia.Methods
{
    /* Update Method Class*/
    public static class Update
    {
        public static void Launcher()
        {
            // File Path
            string dateFile = GLB.DateFile;
            string srvDate = Settings.In.ServerDate;
            string patcherPath = GLB.PatcherDir;
            string currExePath = GLB.LauncherExe;
            string bakExePath = GLB.LauncherExeBak;

            WebClient wc = new WebClient(); string text;
            try
            {
                // The running executable is moved to the backup path first so the download can
                // take its place. On any failure the new file is deleted and the backup moved
                // back.
                File.Move(currExePath, bakExePath);
                wc.DownloadFile(patcherPath, currExePath);
                text = Cryptor.EncryptString(srvDate);
                File.WriteAllText(dateFile, text);
                Settings.In.SetLocalDate(srvDate);
            }
            catch (Exception)
            {
                File.Delete(currExePath); File.Move(bakExePath, currExePath);
                Error.Throw(Error.L_UP_FAIL);
            }
            finally
            {
                // Runs in both outcomes: it starts whichever executable now sits at the launcher
                // path, new or restored, and then ends this process.
                Process.Start(currExePath);
                Program.Exit(null);
            }
        }

        /// <summary>
        /// Called from the worker. Invoke runs ShowDialog on the UI thread and blocks the worker
        /// until the patch dialog closes.
        /// </summary>
        public static void Client()
        {
            var patcher = new frmPatch();
            patcher.PatchComplete += PatchForm_PatchComplete;
            Check.GameRunning();
            frmMain.In.Invoke((MethodInvoker)delegate
            {
                patcher.ShowDialog(frmMain.In);
            });
        }

        static void PatchForm_PatchComplete(frmPatch sender, int newVer)
        {
            string versionFile = GLB.VersionFile;

            // For example, version 42 is saved as the encrypted form of the text "42".
            string strVersion = Convert.ToString(newVer);
            string text = Cryptor.EncryptString(strVersion);
            File.WriteAllText(versionFile, text);
            Settings.In.SetLocalVersion(newVer);
        }
    }
}
