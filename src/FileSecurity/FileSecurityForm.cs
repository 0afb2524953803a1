/*
 * A borderless splash window that, once shown, creates a Client and handles its CheckOK event by
 * launching the game executable with login IP, token and store arguments, then calling
 * Utility.Shutdown. The constructor stores token and store in static Program fields, which the
 * launch later reads. Mouse handlers let the user drag the window.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using MelroLia.FileSecurity.Networking.Security;
using MelroLia.Properties;
namespace MelroLia.FileSecurity
{
	public class FileSecurityForm : Form
	{
		private bool IsDragging = false;
		private Point StartPoint = new Point(0, 0);
		private IContainer components = null;
		public FileSecurityForm(string token, string store)
		{
			Program.FSMain();
			InitializeComponent();
			this.Text = string.Format("{0} File Security", Properties.Settings.Default.ServerName);
			// Stored statically because FileCheck_CheckOK reads them from Program when formatting
			// arguments.
			Program.Token = token;
			Program.Store = store;
		}
		private void Main_Load(object Sender, EventArgs Arguments)
		{
		}
		private void Main_Shown(object Sender, EventArgs Arguments)
		{
			Client client = new Client();
			client.CheckOK += new Client.FileSecurityEventHandler(FileCheck_CheckOK);
		}
		private void FileCheck_CheckOK()
		{
			string arguments = string.Format(GLB.GameString, GLB.LoginIP, Program.Token, Program.Store);
			// The path is Program.LocalPath and GLB.ClientExe joined with no separator added.
			ProcessStartInfo startInfo = new ProcessStartInfo(Program.LocalPath + GLB.ClientExe, arguments)
			{
				UseShellExecute = false
			};
			Process process = new Process();
			process.StartInfo = startInfo;
			// Exited is only raised when EnableRaisingEvents is true.
			process.EnableRaisingEvents = true;
			process.Exited += new EventHandler(StartGame_Exited);
			process.Start();
			Utility.Shutdown();
		}
		private void StartGame_Exited(object Sender, EventArgs Arguments)
		{
			Utility.Shutdown();
		}
		private void Main_MouseDown(object Sender, MouseEventArgs Arguments)
		{
			IsDragging = true;
			// Grab offset within the form. Example: grab at (10,20), cursor later at screen
			// (300,400) gives Location (290,380).
			StartPoint = new Point(Arguments.X, Arguments.Y);
		}
		private void Main_MouseMove(object Sender, MouseEventArgs Arguments)
		{
			if (IsDragging)
			{
				Point point = PointToScreen(Arguments.Location);
				Location = new Point(point.X - StartPoint.X, point.Y - StartPoint.Y);
			}
		}
		private void Main_MouseUp(object Sender, MouseEventArgs Arguments)
		{
			IsDragging = false;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			base.SuspendLayout();
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.AutoValidate = AutoValidate.EnableAllowFocusChange;
			BackColor = Color.Gray;
			BackgroundImage = Resources.SolvoliaSecurity_Logo;
			BackgroundImageLayout = ImageLayout.Stretch;
			base.ClientSize = new Size(250, 298);
			Cursor = Cursors.Arrow;
			DoubleBuffered = true;
			FormBorderStyle = FormBorderStyle.None;
			base.Icon = Resources.Solvolia;
			base.Name = "FileSecurityForm";
			StartPosition = FormStartPosition.CenterScreen;
			TransparencyKey = Color.Gray;
			base.Load += new EventHandler(Main_Load);
			base.Shown += new EventHandler(Main_Shown);
			MouseDown += new MouseEventHandler(Main_MouseDown);
			MouseMove += new MouseEventHandler(Main_MouseMove);
			MouseUp += new MouseEventHandler(Main_MouseUp);
			base.ResumeLayout(false);
		}
	}
}
