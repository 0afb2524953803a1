/*
 * Downloads and installs the next single client patch. The zip named after LocalVersion + 1 is
 * fetched from PatchesURL, extracted over the working directory and deleted, and then
 * PatchComplete reports the new version. Download and extraction events update a label and a
 * picture box used as a thin progress bar, always through Invoke on the UI thread. The download
 * starts only once the form is shown. The form closes and unhooks its handlers when Settings.In
 * raises LocalVersionChanged.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Ionic.Zip;

namespace MelroLia.PatchForm
{
    public partial class frmPatch : Form
    {
        #region Variables
        private string patchFile;
        private string patchLink;
        private string patchesURL;

        private int localVersion;
        private int newLocalVersion;

        private ZipFile zipFile;
        private WebClient webClient;
        private Thread downloadThread;
        #endregion

        #region Declarations
        /// <summary>
        /// Only index 1, the percentage, is filled; UpdateDownloadUI reads nothing else.
        /// </summary>
        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            string[] args = new string[2];
            args[1] = e.ProgressPercentage.ToString();

            UpdateUI(UIMethod.Download, args);
        }
        /// <summary>
        /// Reports before each entry, so the figure counts entries already done. With 10 entries,
        /// the third shows 20 and the last shows 90.
        /// </summary>
        private void zipFile_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            if (e.EventType == ZipProgressEventType.Extracting_BeforeExtractEntry)
            {
                int total = e.EntriesTotal;
                int part = e.EntriesExtracted;
                string percent = DisplayPercent(part, total);

                string[] args = new string[2];
                args[0] = e.CurrentEntry.FileName;
                args[1] = percent;

                UpdateUI(UIMethod.Extract, args);
            }
        }
        /// <summary>
        /// The download was started from downloadThread, which has no UI synchronization context.
        /// That is why the UI helpers marshal through Invoke. On error, Program.Exit ends the
        /// process before extraction.
        /// </summary>
        private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            UpdateUIDefault();
            if (e.Error != null) Program.Exit(e.Error.Message);
            ExtractPatch();
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Program.Exit();
        }
        /// <summary>
        /// The event may arrive off the UI thread, so closing and unhooking are marshalled through
        /// Invoke.
        /// </summary>
        private void Settings_LocalVersionChanged(int version)
        {
            this.Invoke((MethodInvoker)delegate
            {
                this.Close();
                EventDispose();
            });
        }
        /// <summary>
        /// Starting here ensures the window handle exists before progress handlers call Invoke.
        /// </summary>
        private void Form_Shown(object sender, EventArgs e)
        {
            downloadThread.Start();
        }
        #endregion

        #region Methods
        private void DefineVariables()
        {
            localVersion = Settings.In.LocalVersion;
            patchesURL = GLB.PatchesURL;

            // For example, local version 4 gives "5.zip", fetched from PatchesURL + "5.zip" and
            // saved in the working directory.
            newLocalVersion = localVersion + 1;
            patchFile = newLocalVersion + ".zip";
            patchLink = patchesURL + patchFile;
        }
        private void CreateClassInstances()
        {
            zipFile = new ZipFile();
            webClient = new WebClient();

            // DownloadFileAsync returns at once, so this thread ends right after starting the
            // transfer.
            downloadThread = new Thread(DownloadPatch);
            downloadThread.SetApartmentState(ApartmentState.STA);
            downloadThread.IsBackground = true;
        }
        private string DisplayPercent(int part, int total)
        {
            return CalculatePercent(part, total).ToString();
        }
        /// <summary>
        /// Integer division truncates, so 2 of 3 gives 66. The total must not be zero.
        /// </summary>
        private int CalculatePercent(int part, int total)
        {
            return part * 100 / total;
        }
        /// <summary>
        /// Requires the WebClient made in CreateClassInstances.
        /// </summary>
        private void CreateEventHandlers()
        {
            webClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
            webClient.DownloadFileCompleted += WebClient_DownloadFileCompleted;
            Settings.In.LocalVersionChanged += Settings_LocalVersionChanged;

            btnCancel.Click += btnCancel_Click;

            Shown += Form_Shown;
        }

        private void DownloadPatch()
        {
            Uri url = new Uri(patchLink);

            webClient.DownloadFileAsync(url, patchFile);
        }
        /// <summary>
        /// Files in the working directory are overwritten without prompting. On failure
        /// Program.Exit ends the process, so the zip is deleted and PatchComplete raised only after
        /// a full extraction. PatchComplete needs a subscriber at that point.
        /// </summary>
        private void ExtractPatch()
        {
            const ExtractExistingFileAction action = ExtractExistingFileAction.OverwriteSilently;

            string destDir = Environment.CurrentDirectory;

            try
            {
                // Replaces the empty ZipFile created in CreateClassInstances. The using block
                // disposes it before the file is deleted.
                using (zipFile = ZipFile.Read(patchFile))
                {
                    zipFile.ExtractProgress += zipFile_ExtractProgress;
                    zipFile.ExtractAll(destDir, action);
                }
            }
            catch (Exception)
            {
                Program.Exit(Utilities.Error.FAIL_EXTRACT);
            }

            File.Delete(patchFile);

            PatchComplete(this, newLocalVersion);
        }
        public void UpdateUI(UIMethod method, object info)
        {
            string[] args = (string[])info;

            switch (method)
            {
                case UIMethod.Extract:
                    UpdateExtractUI(args);
                    break;
                case UIMethod.Download:
                    UpdateDownloadUI(args);
                    break;
            }
        }
        private void UpdateUIDefault()
        {
            string defaultText = "Downloading patch n/a ( 0% )";

            this.Invoke((MethodInvoker)delegate
            {
                //Call this to invalidate the old progress bar.
                pbProg.Invalidate();

                lblInfo.Text = defaultText;
            });
        }
        private void UpdateProgressBarUI(int percent)
        {
            int totalWidth = pbProg.Size.Width;

            int height = pbProg.Size.Height;
            Graphics g = pbProg.CreateGraphics();

            int width = (percent * totalWidth) / 100;

            Pen pen = new Pen(Color.DodgerBlue, height);
            g.DrawLine(pen, 0, 1, width, 1);
            pen.Dispose();

            g.Dispose();
        }
        /// <summary>
        /// For example, patch 5 at 42% shows "Downloading patch 5 ( 42% )". The same percentage
        /// drives the bar.
        /// </summary>
        private void UpdateDownloadUI(string[] info)
        {
            const string text = "Downloading patch ";

            string strInfo = String.Empty;
            int percent = 0;

            string[] args = new string[]
            {
                text,
                newLocalVersion + " ",
                "( " + info[1] + "% )"
            };

            strInfo = String.Join("", args);
            percent = Convert.ToInt32(info[1]);

            this.Invoke((MethodInvoker)delegate
            {
                UpdateProgressBarUI(percent);

                lblInfo.Text = strInfo;
            });
        }
        /// <summary>
        /// Index 0 is the entry's file name and index 1 is the percentage text from DisplayPercent.
        /// </summary>
        private void UpdateExtractUI(string[] info)
        {
            const string text = "Extracting ";

            string strInfo = String.Empty;
            int percent = 0;

            string[] args = new string[]
            {
                text,
                info[0] + " ",
                "( " + info[1] + "% )"
            };

            strInfo = String.Join("", args);
            percent = Convert.ToInt32(info[1]);

            this.Invoke((MethodInvoker)delegate
            {
                UpdateProgressBarUI(percent);

                lblInfo.Text = strInfo;
            });
        }
        /// <summary>
        /// Settings.In outlives this form. Without this, its event would keep the form reachable
        /// and call into it after closing.
        /// </summary>
        private void EventDispose()
        {
            webClient.DownloadProgressChanged -= WebClient_DownloadProgressChanged;
            webClient.DownloadFileCompleted -= WebClient_DownloadFileCompleted;
            Settings.In.LocalVersionChanged -= Settings_LocalVersionChanged;
            Shown -= Form_Shown;
        }
        #endregion

        #region Delegates
        public delegate void FormPatchComplete(frmPatch sender, int newVer);
        #endregion

        #region Events
        public event FormPatchComplete PatchComplete;
        #endregion

        /// <summary>
        /// Order matters: variables first, then the WebClient and thread, then the handlers that
        /// attach to them.
        /// </summary>
        public frmPatch()
        {
            InitializeComponent();
            DefineVariables();
            CreateClassInstances();
            CreateEventHandlers();
        }
    }
}
