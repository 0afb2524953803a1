/*
 * Edits the game resolution stored in a fixed-layout binary options file. ReadOptions keeps 39
 * leading bytes, then reads width and height as unsigned 32-bit values, then 9 trailing bytes.
 * WriteOptions writes the padding back unchanged around the new sizes. The combo box lists the
 * primary screen size first, marked with " <", and parses its text into GameWidth and GameHeight
 * whenever the text or selection changes.
 */
using MelroLia.Utilities;
using System;
using System.IO;
using System.Windows.Forms;

namespace MelroLia.OptionsForm
{
    public class frmOptions : Form
    {
        /// <summary>
        /// These hold the parsed parts of the file from ReadOptions until WriteOptions.
        /// </summary>
        public uint GameWidth, GameHeight;
        public byte[] PadBack, PadFront;
        public int ScreenWidth, ScreenHeight;
        private Label label1;
        private Label lblVersion;
        private ComboBox cbSizes;
        private Button btnCancel;
        private Button btnConfirm;
        private Panel pnlBack;

        #region ----- EventHandlers -----
        /// <summary>
        /// Whether the write succeeds or fails, the form closes through the Cancel button's click.
        /// </summary>
        void btnConfirm_Click(object sender, EventArgs e)
        {
            try { WriteOptions(); }
            catch (Exception) { Error.Throw(Error.FAIL_WRITE_OPT); }
            finally { btnCancel.PerformClick(); }
        }

        void Form_Load(object sender, EventArgs e)
        {
            // The screen size must be known before ReadOptions builds the list. Any failure,
            // including a missing options file, reports FAIL_READ_OPT and closes the form.
            try { LoadLocalVersion(); GetScreenBounds(); ReadOptions(); }
            catch (Exception) { Error.Throw(Error.FAIL_READ_OPT); btnCancel.PerformClick(); }
        }

        void cbSizes_TextChanged(object sender, EventArgs e)
        {
            // For example, "1920x1080 <" becomes "1920x1080", which gives 1920 and 1080 when
            // OPT_SPLIT is 'x'. Empty text returns before any parsing.
            string resolution = cbSizes.Text.Replace(" <", "");
            char optSplit = GLB.OPT_SPLIT; string[] pieces = resolution.Split(optSplit);
            if (resolution == "") return;
            string width = pieces[0];
            string height = pieces[1];
            GameWidth = Convert.ToUInt32(width);
            GameHeight = Convert.ToUInt32(height);
        }

        void btnCancel_Click(object sender, EventArgs e) { this.Close(); }
        #endregion

        #region ----- Functions -----
        public frmOptions() { InitializeComponent(); CreateEventHandlers(); }

        private void InitializeComponent()
        {
            this.cbSizes = new System.Windows.Forms.ComboBox();
            this.pnlBack = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.btnConfirm = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlBack.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbSizes
            // 
            this.cbSizes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSizes.DropDownHeight = 150;
            this.cbSizes.FormattingEnabled = true;
            this.cbSizes.Items.AddRange(new object[] {
            "320x200",
            "320x240",
            "400x200",
            "640x400",
            "640x480",
            "720x480",
            "768x1024",
            "800x480",
            "800x600",
            "854x480",
            "1024x600",
            "1024x720",
            "1024x768",
            "1093x614",
            "1152x768",
            "1152x864",
            "1152x960",
            "1280x720",
            "1280x768",
            "1280x800",
            "1280x854",
            "1280x960",
            "1280x1024",
            "1360x720",
            "1360x768",
            "1360x1024",
            "1366x720",
            "1366x768",
            "1366x1024",
            "1400x1050",
            "1440x900",
            "1440x960",
            "1536x864",
            "1600x900",
            "1600x1200",
            "1680x1050",
            "1920x1080",
            "1920x1200",
            "2048x1152",
            "2048x1536",
            "2560x1440",
            "2560x1600",
            "2560x2048",
            "2880x1920",
            "3200x2400",
            "3840x2400",
            "4000x3000",
            "4096x3072",
            "5120x3200",
            "5120x4096",
            "6400x4800",
            "7680x4800"});
            this.cbSizes.Location = new System.Drawing.Point(122, 49);
            this.cbSizes.Name = "cbSizes";
            this.cbSizes.Size = new System.Drawing.Size(100, 23);
            this.cbSizes.TabIndex = 0;
            // 
            // pnlBack
            // 
            this.pnlBack.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlBack.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlBack.Controls.Add(this.btnCancel);
            this.pnlBack.Controls.Add(this.btnConfirm);
            this.pnlBack.Controls.Add(this.lblVersion);
            this.pnlBack.Controls.Add(this.label1);
            this.pnlBack.Controls.Add(this.cbSizes);
            this.pnlBack.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBack.Location = new System.Drawing.Point(0, 0);
            this.pnlBack.Name = "pnlBack";
            this.pnlBack.Size = new System.Drawing.Size(265, 213);
            this.pnlBack.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(45, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 15);
            this.label1.TabIndex = 1;
            this.label1.Text = "Resolution :";
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.ForeColor = System.Drawing.Color.Green;
            this.lblVersion.Location = new System.Drawing.Point(11, 188);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(19, 15);
            this.lblVersion.TabIndex = 2;
            this.lblVersion.Text = "v ";
            // 
            // btnConfirm
            // 
            this.btnConfirm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnConfirm.Location = new System.Drawing.Point(162, 165);
            this.btnConfirm.Name = "btnConfirm";
            this.btnConfirm.Size = new System.Drawing.Size(75, 23);
            this.btnConfirm.TabIndex = 3;
            this.btnConfirm.Text = "Confirm";
            this.btnConfirm.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Location = new System.Drawing.Point(81, 165);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // frmOptions
            // 
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(265, 213);
            this.Controls.Add(this.pnlBack);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmOptions";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = ":: Options Panel";
            this.pnlBack.ResumeLayout(false);
            this.pnlBack.PerformLayout();
            this.ResumeLayout(false);

        }

        void CreateEventHandlers()
        {
            cbSizes.TextChanged += cbSizes_TextChanged;
            // One handler serves both events, so the text set by ReadOptions and a choice made by
            // the user both update the sizes.
            cbSizes.SelectedIndexChanged += cbSizes_TextChanged;
            btnCancel.Click += btnCancel_Click;
            btnConfirm.Click += btnConfirm_Click;
            Load += Form_Load;
        }

        void GetScreenBounds()
        {
            Screen screen = Screen.PrimaryScreen;
            int width = screen.Bounds.Width;
            int height = screen.Bounds.Height;
            ScreenWidth = width; ScreenHeight = height;
        }

        void ReadOptions()
        {
            string path = GLB.OptionsFile;
            FileStream fs = File.Open(path, FileMode.Open);
            BinaryReader br = new BinaryReader(fs);

            PadFront = br.ReadBytes(39); GameWidth = br.ReadUInt32();
            GameHeight = br.ReadUInt32(); PadBack = br.ReadBytes(9);
            
            string gameRez = GameWidth + "x" + GameHeight;
            string screenRez = ScreenWidth + "x" + ScreenHeight;

            // For example, a 1920x1080 screen removes the plain "1920x1080" item and inserts
            // "1920x1080 <" at the top.
            if (cbSizes.Items.Contains(screenRez)) cbSizes.Items.Remove(screenRez);
            cbSizes.Items.Insert(0, screenRez + " <");

            // When the saved size equals the screen size, the marker is added so the text matches
            // that first item.
            var finalRez = gameRez; if (screenRez == gameRez) finalRez += " <";
            cbSizes.Text = finalRez;

            br.Close(); fs.Close();
        }

        void WriteOptions()
        {
            string path = GLB.OptionsFile;
            FileStream fs = File.Create(path);
            BinaryWriter bw = new BinaryWriter(fs);

            // Writes 39 + 4 + 4 + 9 = 56 bytes when the padding arrays kept their full read
            // lengths.
            bw.Write(PadFront); bw.Write(GameWidth); 
            bw.Write(GameHeight); bw.Write(PadBack);

            bw.Close(); fs.Close();
        }

        void LoadLocalVersion()
        {
            int localVer = Settings.In.LocalVersion;
            // A version of 0 or less leaves the label empty; version 7 shows "v7".
            string labelVer = localVer > 0 ? "v" + localVer : "";
            lblVersion.Text = labelVer;
        }
        #endregion
    }
}
