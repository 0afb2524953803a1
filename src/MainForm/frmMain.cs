using MelroLia.FileSecurity;
using MelroLia.OptionsForm;
using MelroLia.Utilities;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using MelroLia.Methods;
using MelroLia.Properties;

namespace MelroLia.MainForm
{
    public class frmMain : Form
    {
        private Panel plLogin;
        private Label lblTitle;
        private PictureBox btnVote;
        private PictureBox btnRepatch;
        private PictureBox btnOptions;
        private PictureBox btnFacebook;
        private PictureBox btnHomepage;
        public TextBox txtUser;
        private TextBox txtPass;
        private PictureBox btnExit;
        private PictureBox btnLogin;
        private PictureBox pbUsername;
        private PictureBox pbPassword;

        public static frmMain In;
        Thread mainThread;

        [DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
        public static extern bool ReleaseCapture();
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        public const int WM_NCLBUTTONDOWN = 161;
        public const int HT_CAPTION = 2;


        #region ----- Functions -----
        public frmMain()
        {
            InitializeComponent();

            CreateClassInstances();
            CreateEventHandlers();
        }

        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // frmMain
            // 
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Name = "frmMain";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.ResumeLayout(false);

        }

        void frmMain_Load(object sender, EventArgs e)
        {

        }

        void StartMainThread()
        {
            btnRepatch.Enabled = false;
            btnOptions.Enabled = false;
            btnLogin.Enabled = false;
            txtUser.Enabled = false;
            txtPass.Enabled = false;
            mainThread.Start();
        }

        void CreateClassInstances()
        {
            Settings.In = new Settings();
            In = this;
            mainThread = new Thread(Main.Procedure);
            mainThread.SetApartmentState(ApartmentState.STA);
            mainThread.IsBackground = true;
        }

        void CreateEventHandlers()
        {
            FormClosing += frmMain_FormClosing;
            Shown += Form_Shown;

            Settings.In.ThreadFinished += Settings_ThreadFinished;
            Settings.In.LocalVersionChanged += Settings_LocalVersionChanged;

            btnLogin.MouseEnter += new EventHandler(btnLogin_MouseEnter);
            btnLogin.MouseDown += new MouseEventHandler(btnLogin_MouseDown);
            btnLogin.MouseLeave += new EventHandler(btnLogin_MouseLeave);
            btnLogin.EnabledChanged += new EventHandler(btnLogin_EnabledChanged);
            btnLogin.Click += btnLogin_Click;

            btnExit.MouseEnter += new EventHandler(btnExit_MouseEnter);
            btnExit.MouseDown += new MouseEventHandler(btnExit_MouseDown);
            btnExit.MouseLeave += new EventHandler(btnExit_MouseLeave);
            btnExit.Click += btnExit_Click;

            btnRepatch.MouseEnter += new EventHandler(btnRepatch_MouseEnter);
            btnRepatch.MouseDown += new MouseEventHandler(btnRepatch_MouseDown);
            btnRepatch.MouseLeave += new EventHandler(btnRepatch_MouseLeave);
            btnRepatch.EnabledChanged += new EventHandler(btnRepatch_EnabledChanged);
            btnRepatch.Click += btnRepatch_Click;

            btnOptions.MouseEnter += new EventHandler(btnOptions_MouseEnter);
            btnOptions.MouseDown += new MouseEventHandler(btnOptions_MouseDown);
            btnOptions.MouseLeave += new EventHandler(btnOptions_MouseLeave);
            btnOptions.EnabledChanged += new EventHandler(btnOptions_EnabledChanged);
            btnOptions.Click += btnOptions_Click;

            btnHomepage.MouseEnter += new EventHandler(btnHomepage_MouseEnter);
            btnHomepage.MouseDown += new MouseEventHandler(btnHomepage_MouseDown);
            btnHomepage.MouseLeave += new EventHandler(btnHomepage_MouseLeave);
            btnHomepage.Click += new EventHandler(btnHomepage_Click);

            btnVote.MouseEnter += new EventHandler(btnVote_MouseEnter);
            btnVote.MouseDown += new MouseEventHandler(btnVote_MouseDown);
            btnVote.MouseLeave += new EventHandler(btnVote_MouseLeave);
            btnVote.Click += new EventHandler(btnVote_Click);

            btnFacebook.MouseEnter += new EventHandler(btnFacebook_MouseEnter);
            btnFacebook.MouseDown += new MouseEventHandler(btnFacebook_MouseDown);
            btnFacebook.MouseLeave += new EventHandler(btnFacebook_MouseLeave);
            btnFacebook.Click += new EventHandler(btnFacebook_Click);

            txtUser.KeyDown += new KeyEventHandler(txtUser_KeyDown);
            txtPass.KeyDown += new KeyEventHandler(txtPass_KeyDown);

            lblTitle.MouseDown += new MouseEventHandler(lblTitle_MouseDown);
        }

        void PerformLogin()
        {
            // Empty Username/Password
            if (txtUser.Text == "" || txtPass.Text == "")
            {
                Error.Throw("Username/Password cannot be empty"); return;
            }

            WebClient wc = new WebClient();
            Methods.Load.VIPList();
            Methods.Load.ServerStatus();

            btnLogin.Enabled = false; string[] response; 
            string username = txtUser.Text;
            string password = txtPass.Text;
            bool serverStat = Settings.In.ServerOnline;
            string[] vipList = Settings.In.VIPList;
            string loginString = GLB.LoginString;
            char delimChar = '#';

            // VIP Access
            if (!serverStat && !vipList.Contains(username))
            { 
                Error.Throw("Server is under maintenance."); 
            }
            else
            {
                // Login
                string hashed = Cryptor.GetSHA384Hash(password);
                string postcode = string.Format(loginString, username, hashed);
                string data = wc.DownloadString(postcode);
                response = data.Split(new[] { delimChar });

                try { HandleLoginResponse(response); }
                catch (Exception) { Error.Throw("Failed to launch the game."); }
            }
            btnLogin.Enabled = true;
            txtPass.Text = string.Empty;
        }

        void HandleLoginResponse(string[] response)
        {
            string storeURL = GLB.StoreURL;
            if (response[0] == "OK")
            {
                string token = response[1]; ExecuteLogin(token, storeURL); return;
            }

            if (response[0] == "Wrong Username.") 
            {
                Error.Throw("Invalid Username/Password."); return;
            }
            if (response[0] == "Wrong Password.") 
            {
                Error.Throw("Invalid Username/Password."); return;
            }
            Error.Throw("Unknown error.");
        }

        void ExecuteLogin(string token, string storeURL)
        {
            FileSecurityForm frmSec = new FileSecurityForm(token, storeURL);
            frmSec.Load += (sender, e) => { Hide(); };
            frmSec.Show();
        }

        public void UpdateUI(UIMethod method, object obj = null)
        {
            switch (method)
            {
                case UIMethod.Finish: { UpdateFinishUI(); break; }
                case UIMethod.Version: { UpdateVersionUI(); break; }
            }
        }

        void UpdateVersionUI()
        {
            string format = GLB.LauncherTitle;
            string version = Settings.In.LocalVersion.ToString();
            string formTitle = string.Format(format, version);
            Invoke((MethodInvoker)delegate
            {
                lblTitle.Text = formTitle;
            });
        }

        void UpdateFinishUI()
        {
            Invoke((MethodInvoker)delegate
            {
                txtUser.Text = Settings.In.User;
                btnRepatch.Enabled = true;
                btnOptions.Enabled = true;
                btnLogin.Enabled = true;
                txtUser.Enabled = true;
                txtPass.Enabled = true;
                if (txtUser.Text == "") txtUser.Focus(); else txtPass.Focus();
            });
        }
        #endregion

        #region ----- EventHandlers -----
        void Form_Shown(object sender, EventArgs e) { StartMainThread(); }

        void Settings_LocalVersionChanged(int version) { UpdateUI(UIMethod.Version); }
        void Settings_ThreadFinished() { UpdateUI(UIMethod.Finish); }

        void btnFacebook_MouseLeave(object sender, EventArgs e) { btnFacebook.BackgroundImage = Resources.Facebook_Def; }
        void btnFacebook_MouseDown(object sender, MouseEventArgs e) { btnFacebook.BackgroundImage = Resources.Facebook_MDown; }
        void btnFacebook_MouseEnter(object sender, EventArgs e) { btnFacebook.BackgroundImage = Resources.Facebook_Enter; }
        void btnFacebook_Click(object sender, EventArgs e)
        {
            string URL = GLB.FacebookURL; Process.Start(URL);
        }
        void btnVote_MouseLeave(object sender, EventArgs e) { btnVote.BackgroundImage = Resources.Vote_Def; }
        void btnVote_MouseDown(object sender, MouseEventArgs e) { btnVote.BackgroundImage = Resources.Vote_MDown; }
        void btnVote_MouseEnter(object sender, EventArgs e) { btnVote.BackgroundImage = Resources.Vote_Enter; }
        void btnVote_Click(object sender, EventArgs e) { 
            string URL = GLB.VoteURL;
            Process.Start(URL);
        }
        void btnLogin_MouseLeave(object sender, EventArgs e) { btnLogin.BackgroundImage = Resources.Login_Def; }
        void btnLogin_EnabledChanged(object sender, EventArgs e)
        {
            if (btnLogin.Enabled) btnLogin.BackgroundImage = Resources.Login_Def;
            else btnLogin.BackgroundImage = Resources.Login_Disabled;
        }
        void btnLogin_MouseDown(object sender, MouseEventArgs e) { btnLogin.BackgroundImage = Resources.Login_MDown; }
        void btnLogin_MouseEnter(object sender, EventArgs e) { btnLogin.BackgroundImage = Resources.Login_Enter; }
        void btnOptions_MouseLeave(object sender, EventArgs e) { btnOptions.BackgroundImage = Resources.Options_Def; }
        void btnOptions_EnabledChanged(object sender, EventArgs e)
        {
            if (btnOptions.Enabled) btnOptions.BackgroundImage = Resources.Options_Def;
            else btnOptions.BackgroundImage = Resources.Options_Disabled;
        }
        void btnOptions_MouseDown(object sender, MouseEventArgs e) { btnOptions.BackgroundImage = Resources.Options_MDown; }
        void btnOptions_MouseEnter(object sender, EventArgs e) { btnOptions.BackgroundImage = Resources.Options_Enter; }
        void btnHomepage_MouseLeave(object sender, EventArgs e) { btnHomepage.BackgroundImage = Resources.Home_Def; }
        void btnHomepage_MouseDown(object sender, MouseEventArgs e) { btnHomepage.BackgroundImage = Resources.Home_MDown; }
        void btnHomepage_MouseEnter(object sender, EventArgs e) { btnHomepage.BackgroundImage = Resources.Home_Enter; }
        void btnHomepage_Click(object sender, EventArgs e)
        {
            string URL = GLB.HomeURL; Process.Start(URL);
        }
        void btnRepatch_MouseLeave(object sender, EventArgs e) { btnRepatch.BackgroundImage = Resources.Repatch_Def; }
        void btnRepatch_EnabledChanged(object sender, EventArgs e)
        {
            if (btnRepatch.Enabled) btnRepatch.BackgroundImage = Resources.Repatch_Def;
            else btnRepatch.BackgroundImage = Resources.Repatch_Disabled;
        }
        void btnRepatch_MouseDown(object sender, MouseEventArgs e) { btnRepatch.BackgroundImage = Resources.Repatch_MDown; }
        void btnRepatch_MouseEnter(object sender, EventArgs e) { btnRepatch.BackgroundImage = Resources.Repatch_Enter; }
        void btnExit_MouseDown(object sender, MouseEventArgs e) { btnExit.BackgroundImage = Resources.Exit_MDown; }
        void btnExit_MouseEnter(object sender, EventArgs e) { btnExit.BackgroundImage = Resources.Exit_Enter; }
        void btnExit_MouseLeave(object sender, EventArgs e) { btnExit.BackgroundImage = Resources.Exit_Def; }
        void btnExit_Click(object sender, EventArgs e) { Program.Exit(null); }
        void btnMini_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }
        void btnOptions_Click(object sender, EventArgs e)
        {
            frmOptions frmconfig = new frmOptions();
            frmconfig.ShowDialog(this);
        }
        void btnLogin_Click(object sender, EventArgs e)
        {
            PerformLogin();
        }
        void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason.ToString() == "ApplicationExitCall") return;
            e.Cancel = true; Program.Exit(null);
        }
        void lblTitle_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                SendMessage(Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
        }
        void txtUser_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return) txtPass.Focus();
        }
        void txtPass_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return) { btnLogin_MouseDown(null, null); PerformLogin(); }
        }
        void btnRepatch_Click(object sender, EventArgs e)
        {
            try
            {
                string versionFile = GLB.VersionFile;
                System.IO.File.Delete(versionFile);
                Application.Restart();
            }
            catch (Exception) { }
        }
        #endregion
    }
}
