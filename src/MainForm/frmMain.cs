/*
 * Runs the launcher window: a borderless form that starts a background worker once it is first
 * shown, and re-enables its controls when Settings.In raises ThreadFinished. Code on the worker
 * reaches back through the static In reference and UpdateUI, whose helpers change controls through
 * Invoke. Login refreshes the VIP list and server status, hashes the password, fills the login URL
 * template and splits the reply. On success it hands the token to a form that hides this one as it
 * loads. Image buttons swap pictures on hover, press, leave and enable changes, and dragging the
 * title label moves the window.
 */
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

        /// <summary>
        /// Set in CreateClassInstances so that code on the worker, such as Update.Client, can reach
        /// this form and call Invoke on it. It holds the most recently constructed frmMain.
        /// </summary>
        public static frmMain In;
        /// <summary>
        /// Runs Main.Procedure. It is created in the constructor and started once, from Form_Shown,
        /// because a Thread object can be started only once.
        /// </summary>
        Thread mainThread;
        /// <summary>
        /// Used only by the fallback drag. StartPoint is the mouse position inside lblTitle when
        /// the button is pressed, and each move subtracts it.
        /// </summary>
        bool IsDragging = false;
        Point StartPoint = new Point(0, 0);

        /// <summary>
        /// Native drag: releasing capture and then sending WM_NCLBUTTONDOWN with HT_CAPTION makes
        /// the system treat the press as a press on a title bar, so the system moves the borderless
        /// window itself.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
        public static extern bool ReleaseCapture();
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        /// <summary>
        /// 161 is 0xA1, the Win32 non-client left-button-down message, and 2 is the caption
        /// hit-test code.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 161;
        public const int HT_CAPTION = 2;


        #region ----- Functions -----
        /// <summary>
        /// The order matters: controls must exist before they are wired, and CreateClassInstances
        /// must create Settings.In before CreateEventHandlers subscribes to its events.
        /// </summary>
        public frmMain()
        {
            InitializeComponent();

            CreateClassInstances();
            CreateEventHandlers();
        }

        /// <summary>
        /// Lays out a 600x400 borderless window. The login panel sits at (175,120), the title label
        /// across the top doubles as the drag strip, and five 100x32 image buttons run along y=350,
        /// 115 pixels apart. Both text boxes accept at most 20 characters.
        /// </summary>
        private void InitializeComponent() {
            this.plLogin = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.btnExit = new System.Windows.Forms.PictureBox();
            this.btnLogin = new System.Windows.Forms.PictureBox();
            this.pbUsername = new System.Windows.Forms.PictureBox();
            this.pbPassword = new System.Windows.Forms.PictureBox();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.txtPass = new System.Windows.Forms.TextBox();
            this.btnHomepage = new System.Windows.Forms.PictureBox();
            this.btnVote = new System.Windows.Forms.PictureBox();
            this.btnFacebook = new System.Windows.Forms.PictureBox();
            this.btnOptions = new System.Windows.Forms.PictureBox();
            this.btnRepatch = new System.Windows.Forms.PictureBox();
            this.plLogin.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnExit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnLogin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbUsername)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnHomepage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnVote)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnFacebook)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnOptions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnRepatch)).BeginInit();
            this.SuspendLayout();
            // 
            // plLogin
            // 
            this.plLogin.BackColor = System.Drawing.Color.Transparent;
            this.plLogin.BackgroundImage = global::MelroLia.Properties.Resources.Login_Container;
            this.plLogin.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.plLogin.Controls.Add(this.btnLogin);
            this.plLogin.Controls.Add(this.txtPass);
            this.plLogin.Controls.Add(this.pbPassword);
            this.plLogin.Controls.Add(this.txtUser);
            this.plLogin.Controls.Add(this.pbUsername);
            this.plLogin.Location = new System.Drawing.Point(175, 120);
            this.plLogin.Name = "plLogin";
            this.plLogin.Size = new System.Drawing.Size(250, 170);
            this.plLogin.TabIndex = 0;
            // 
            // lblTitle
            // 
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            this.lblTitle.ForeColor = System.Drawing.Color.White;
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(570, 24);
            this.lblTitle.TabIndex = 1;
            this.lblTitle.Text = "Solvolia Online:: Launcher";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnExit
            // 
            this.btnExit.BackColor = System.Drawing.Color.Transparent;
            this.btnExit.BackgroundImage = global::MelroLia.Properties.Resources.Exit_Def;
            this.btnExit.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnExit.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnExit.Location = new System.Drawing.Point(574, 2);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(22, 20);
            this.btnExit.TabIndex = 2;
            this.btnExit.TabStop = false;
            // 
            // btnLogin
            // 
            this.btnLogin.BackColor = System.Drawing.Color.Transparent;
            this.btnLogin.BackgroundImage = global::MelroLia.Properties.Resources.Login_Def;
            this.btnLogin.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnLogin.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnLogin.Location = new System.Drawing.Point(60, 115);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(130, 36);
            this.btnLogin.TabIndex = 3;
            this.btnLogin.TabStop = false;
            // 
            // pbUsername
            // 
            this.pbUsername.BackColor = System.Drawing.Color.Transparent;
            this.pbUsername.BackgroundImage = global::MelroLia.Properties.Resources.Username;
            this.pbUsername.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pbUsername.Location = new System.Drawing.Point(20, 25);
            this.pbUsername.Name = "pbUsername";
            this.pbUsername.Size = new System.Drawing.Size(24, 24);
            this.pbUsername.TabStop = false;
            // 
            // pbPassword
            // 
            this.pbPassword.BackColor = System.Drawing.Color.Transparent;
            this.pbPassword.BackgroundImage = global::MelroLia.Properties.Resources.Password;
            this.pbPassword.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pbPassword.Location = new System.Drawing.Point(20, 70);
            this.pbPassword.Name = "pbPassword";
            this.pbPassword.Size = new System.Drawing.Size(24, 24);
            this.pbPassword.TabStop = false;
            // 
            // txtUser
            // 
            this.txtUser.Font = new System.Drawing.Font("Verdana", 9F);
            this.txtUser.Location = new System.Drawing.Point(50, 26);
            this.txtUser.MaxLength = 20;
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(180, 22);
            this.txtUser.TabIndex = 1;
            // 
            // txtPass
            // 
            this.txtPass.Font = new System.Drawing.Font("Verdana", 9F);
            this.txtPass.Location = new System.Drawing.Point(50, 71);
            this.txtPass.MaxLength = 20;
            this.txtPass.Name = "txtPass";
            this.txtPass.PasswordChar = '*';
            this.txtPass.Size = new System.Drawing.Size(180, 22);
            this.txtPass.TabIndex = 2;
            // 
            // btnHomepage
            // 
            this.btnHomepage.BackColor = System.Drawing.Color.Transparent;
            this.btnHomepage.BackgroundImage = global::MelroLia.Properties.Resources.Home_Def;
            this.btnHomepage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnHomepage.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnHomepage.Location = new System.Drawing.Point(20, 350);
            this.btnHomepage.Name = "btnHomepage";
            this.btnHomepage.Size = new System.Drawing.Size(100, 32);
            this.btnHomepage.TabIndex = 4;
            this.btnHomepage.TabStop = false;
            // 
            // btnVote
            // 
            this.btnVote.BackColor = System.Drawing.Color.Transparent;
            this.btnVote.BackgroundImage = global::MelroLia.Properties.Resources.Vote_Def;
            this.btnVote.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnVote.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnVote.Location = new System.Drawing.Point(135, 350);
            this.btnVote.Name = "btnVote";
            this.btnVote.Size = new System.Drawing.Size(100, 32);
            this.btnVote.TabIndex = 5;
            this.btnVote.TabStop = false;
            // 
            // btnFacebook
            // 
            this.btnFacebook.BackColor = System.Drawing.Color.Transparent;
            this.btnFacebook.BackgroundImage = global::MelroLia.Properties.Resources.Facebook_Def;
            this.btnFacebook.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnFacebook.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnFacebook.Location = new System.Drawing.Point(250, 350);
            this.btnFacebook.Name = "btnFacebook";
            this.btnFacebook.Size = new System.Drawing.Size(100, 32);
            this.btnFacebook.TabIndex = 6;
            this.btnFacebook.TabStop = false;
            // 
            // btnOptions
            // 
            this.btnOptions.BackColor = System.Drawing.Color.Transparent;
            this.btnOptions.BackgroundImage = global::MelroLia.Properties.Resources.Options_Def;
            this.btnOptions.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnOptions.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnOptions.Location = new System.Drawing.Point(365, 350);
            this.btnOptions.Name = "btnOptions";
            this.btnOptions.Size = new System.Drawing.Size(100, 32);
            this.btnOptions.TabIndex = 7;
            this.btnOptions.TabStop = false;
            // 
            // btnRepatch
            // 
            this.btnRepatch.BackColor = System.Drawing.Color.Transparent;
            this.btnRepatch.BackgroundImage = global::MelroLia.Properties.Resources.Repatch_Def;
            this.btnRepatch.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnRepatch.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRepatch.Location = new System.Drawing.Point(480, 350);
            this.btnRepatch.Name = "btnRepatch";
            this.btnRepatch.Size = new System.Drawing.Size(100, 32);
            this.btnRepatch.TabIndex = 8;
            this.btnRepatch.TabStop = false;
            // 
            // frmMain
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackgroundImage = global::MelroLia.Properties.Resources.Launcher_Background;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(600, 400);
            this.Controls.Add(this.btnRepatch);
            this.Controls.Add(this.btnOptions);
            this.Controls.Add(this.btnFacebook);
            this.Controls.Add(this.btnVote);
            this.Controls.Add(this.btnHomepage);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.plLogin);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = global::MelroLia.Properties.Resources.Solvolia;
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Solvolia Online:: Launcher";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.plLogin.ResumeLayout(false);
            this.plLogin.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnExit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnLogin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbUsername)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnHomepage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnVote)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnFacebook)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnOptions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnRepatch)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Wired in InitializeComponent but empty; start-up work begins from Form_Shown.
        /// </summary>
        void frmMain_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Locks the user out while the checks and updates run; UpdateFinishUI undoes every one of
        /// these steps. Disabling the three image buttons also shows their disabled images through
        /// the EnabledChanged handlers.
        /// </summary>
        void StartMainThread()
        {
            btnRepatch.Enabled = false;
            btnOptions.Enabled = false;
            btnLogin.Enabled = false;
            txtUser.Enabled = false;
            txtPass.Enabled = false;
            mainThread.Start();
        }

        /// <summary>
        /// Creates Settings.In and publishes In before the worker exists, because code on the
        /// worker reads both.
        /// </summary>
        void CreateClassInstances()
        {
            Settings.In = new Settings();
            In = this;
            mainThread = new Thread(Main.Procedure);
            // STA is the apartment Windows Forms needs for any form shown from this thread. As a
            // background thread, the worker does not keep the process alive.
            mainThread.SetApartmentState(ApartmentState.STA);
            mainThread.IsBackground = true;
        }

        /// <summary>
        /// No MouseUp handlers are attached, so a pressed image stays until the pointer leaves the
        /// button.
        /// </summary>
        void CreateEventHandlers()
        {
            FormClosing += frmMain_FormClosing;
            Shown += Form_Shown;

            // The worker's progress reaches the form only through these two Settings events.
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
            lblTitle.MouseMove += new MouseEventHandler(lblTitle_MouseMove);
            lblTitle.MouseUp += new MouseEventHandler(lblTitle_MouseUp);
        }

        /// <summary>
        /// Runs on the UI thread. It returns early, with an error, when a field is empty or when
        /// the status fetch fails. Otherwise it disables btnLogin for the request, then re-enables
        /// it and clears the password field on both the rejected and the attempted branches.
        /// </summary>
        void PerformLogin()
        {
            // Empty Username/Password
            if (txtUser.Text == "" || txtPass.Text == "")
            {
                Error.Throw("Username/Password cannot be empty"); return;
            }

            WebClient wc = new WebClient();
            try
            {
                // Refreshes Settings.In.VIPList and ServerOnline before they are read below. A
                // WebException here is shown with its own message.
                Methods.Load.VIPList();
                Methods.Load.ServerStatus();
            }
            catch (WebException ex) { Error.Throw(ex.Message); return; }

            btnLogin.Enabled = false; string[] response; 
            string username = txtUser.Text;
            string password = txtPass.Text;
            bool serverStat = Settings.In.ServerOnline;
            string[] vipList = Settings.In.VIPList;
            string loginString = GLB.LoginString;
            char loginSplit = GLB.LOGIN_SPLIT;

            // VIP Access
            if (!serverStat && !vipList.Contains(username))
            { 
                // Reached only when the server is offline and the username is not in the VIP list.
                // Contains compares exactly and is case-sensitive, so "Admin" does not match
                // "admin".
                Error.Throw(Error.FAIL_CONN_MAINT); 
            }
            else
            {
                // Login
                string hashed = Cryptor.GetSHA384Hash(password);
                // Only the SHA-384 hash of the password is sent, and the username is
                // percent-escaped. The two values fill the first and second placeholders of
                // GLB.LoginString, and DownloadString sends the request as a GET.
                string postcode = string.Format(loginString, Uri.EscapeDataString(username), hashed);
                try
                {
                    string data = wc.DownloadString(postcode);
                    // A reply of OK, the separator and then a token splits into two parts, with
                    // the status first.
                    response = data.Split(new[] { loginSplit });

                    // Any exception while handling the reply, such as an OK with no token or a
                    // failure to open the next form, is reported as FAIL_START_GAME.
                    try { HandleLoginResponse(response); }
                    catch (Exception) { Error.Throw(Error.FAIL_START_GAME); }
                }
                catch (WebException ex) { Error.Throw(ex.Message); }
            }
            btnLogin.Enabled = true;
            txtPass.Text = string.Empty;
        }

        /// <summary>
        /// Checks only the first element, and only for exact matches. A wrong username and a wrong
        /// password produce the same message, so the user cannot tell which one was wrong.
        /// </summary>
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

        /// <summary>
        /// The next form is shown modelessly. This form is hidden, not closed, when that form
        /// loads, so FormClosing does not run here.
        /// </summary>
        void ExecuteLogin(string token, string storeURL)
        {
            FileSecurityForm frmSec = new FileSecurityForm(token, storeURL);
            frmSec.Load += (sender, e) => { Hide(); };
            frmSec.Show();
        }

        /// <summary>
        /// Only a Win32Exception leads to the fallback; any other exception is not caught here.
        /// </summary>
        void OpenURL(string URL)
        {
            // Mono's shell execute hands no URL on to the desktop; its URL opener takes it.
            try { Process.Start(URL); }
            catch (System.ComponentModel.Win32Exception) { Process.Start("xdg-open", URL); }
        }

        /// <summary>
        /// The obj parameter is never read, and any UIMethod value other than Finish or Version
        /// does nothing.
        /// </summary>
        public void UpdateUI(UIMethod method, object obj = null)
        {
            switch (method)
            {
                case UIMethod.Finish: { UpdateFinishUI(); break; }
                case UIMethod.Version: { UpdateVersionUI(); break; }
            }
        }

        /// <summary>
        /// Builds the title from LauncherTitle, with the local version filling its first
        /// placeholder. Invoke sets it on the UI thread and blocks the caller until the text is
        /// applied.
        /// </summary>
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

        /// <summary>
        /// Fills in the username that Load.User stored. Focus goes to the password box when a
        /// username is present and to the username box otherwise.
        /// </summary>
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
        /// <summary>
        /// Shown fires after the window first appears, so the window is already visible while the
        /// checks run.
        /// </summary>
        void Form_Shown(object sender, EventArgs e) { StartMainThread(); }

        /// <summary>
        /// The version argument is ignored; UpdateVersionUI reads Settings.In.LocalVersion again.
        /// </summary>
        void Settings_LocalVersionChanged(int version) { UpdateUI(UIMethod.Version); }
        void Settings_ThreadFinished() { UpdateUI(UIMethod.Finish); }

        /// <summary>
        /// Each image button has three images: _Enter on hover, _MDown while pressed and _Def when
        /// the pointer leaves.
        /// </summary>
        void btnFacebook_MouseLeave(object sender, EventArgs e) { btnFacebook.BackgroundImage = Resources.Facebook_Def; }
        void btnFacebook_MouseDown(object sender, MouseEventArgs e) { btnFacebook.BackgroundImage = Resources.Facebook_MDown; }
        void btnFacebook_MouseEnter(object sender, EventArgs e) { btnFacebook.BackgroundImage = Resources.Facebook_Enter; }
        void btnFacebook_Click(object sender, EventArgs e)
        {
            string URL = GLB.FacebookURL; OpenURL(URL);
        }
        void btnVote_MouseLeave(object sender, EventArgs e) { btnVote.BackgroundImage = Resources.Vote_Def; }
        void btnVote_MouseDown(object sender, MouseEventArgs e) { btnVote.BackgroundImage = Resources.Vote_MDown; }
        void btnVote_MouseEnter(object sender, EventArgs e) { btnVote.BackgroundImage = Resources.Vote_Enter; }
        void btnVote_Click(object sender, EventArgs e) { 
            string URL = GLB.VoteURL;
            OpenURL(URL);
        }
        void btnLogin_MouseLeave(object sender, EventArgs e) { btnLogin.BackgroundImage = Resources.Login_Def; }
        /// <summary>
        /// Re-enabling restores the default image even if the pointer is over the button.
        /// </summary>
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
            string URL = GLB.HomeURL; OpenURL(URL);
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
        /// <summary>
        /// Modal and owned by this form, so the launcher cannot be used until Options closes.
        /// </summary>
        void btnOptions_Click(object sender, EventArgs e)
        {
            frmOptions frmconfig = new frmOptions();
            frmconfig.ShowDialog(this);
        }
        void btnLogin_Click(object sender, EventArgs e)
        {
            PerformLogin();
        }
        /// <summary>
        /// A close raised by Application.Exit passes straight through. Every other close, such as
        /// Alt+F4, is cancelled and sent to Program.Exit(null) instead.
        /// </summary>
        void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall) return;
            e.Cancel = true; Program.Exit(null);
        }
        void lblTitle_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                try
                {
                    ReleaseCapture();
                    SendMessage(Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
                }
                // No user32 (Mono): the window follows the mouse until the button is released.
                catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
                {
                    IsDragging = true; StartPoint = e.Location;
                }
            }
        }
        /// <summary>
        /// This works because lblTitle sits at the origin of a borderless form. For example,
        /// pressed at (40,10) with the cursor now at screen (500,300), the form moves to (460,290).
        /// </summary>
        void lblTitle_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsDragging)
            {
                Point point = lblTitle.PointToScreen(e.Location);
                Location = new Point(point.X - StartPoint.X, point.Y - StartPoint.Y);
            }
        }
        void lblTitle_MouseUp(object sender, MouseEventArgs e) { IsDragging = false; }
        void txtUser_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return) txtPass.Focus();
        }
        void txtPass_KeyDown(object sender, KeyEventArgs e)
        {
            // Passing nulls is fine because the handler reads neither argument.
            if (e.KeyCode == Keys.Return) { btnLogin_MouseDown(null, null); PerformLogin(); }
        }
        /// <summary>
        /// Deletes the client version file and restarts, so the start-up checks run again without
        /// it. File.Delete does not throw for a missing file, and on any failure no restart
        /// happens.
        /// </summary>
        void btnRepatch_Click(object sender, EventArgs e)
        {
            try
            {
                string versionFile = GLB.VersionFile;
                System.IO.File.Delete(versionFile);
                Application.Restart();
            }
            catch (Exception ex) { Error.Throw(ex.Message); }
        }
        #endregion
    }
}
