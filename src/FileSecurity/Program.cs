/*
 * Holds process-wide values shared by the networking classes and starts the file-security side.
 * FSMain builds a hidden tray icon with an empty context menu, then creates the Listener, whose
 * constructor begins accepting local connections.
 */
using System;
using System.Windows.Forms;

namespace MelroLia.FileSecurity
{
    public static class Program
    {
        public static string LocalPath = string.Format("{0}{1}", Environment.CurrentDirectory, System.IO.Path.DirectorySeparatorChar);
        /// <summary>
        /// Sent by Client as the third field of its handshake.
        /// </summary>
        public static string Token;
        public static string Store;

        public static NotifyIcon MinimizeIcon;
        public static ContextMenu MinimizeMenu;

        public static void FSMain()
        {
            MinimizeMenu = new ContextMenu();
            MinimizeIcon = new NotifyIcon();
            MinimizeIcon.Text = string.Format("{0} File Security", Properties.Settings.Default.ServerName);
            MinimizeIcon.Icon = Properties.Resources.Solvolia;
            MinimizeIcon.ContextMenu = MinimizeMenu;
            MinimizeIcon.Visible = false;

            new Networking.Proxy.Listener();
        }

    }
}
