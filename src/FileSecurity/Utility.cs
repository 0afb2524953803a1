/*
 * Static helpers for message boxes, for ending the program, and for the machine and file values
 * used in the integrity check. Error hides the login IP by replacing it with "[IP]" before showing
 * the text.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Linq;
using System.Timers;
using System.Management;
using System.Windows.Forms;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace MelroLia.FileSecurity
{
    class Utility
    {
        public static void Information(string Message, params object[] Arguments)
        {
            // Unlike Error, this always runs string.Format, even with no arguments.
            Message = string.Format(Message, Arguments);
            MessageBox.Show(Message, Properties.Settings.Default.ServerName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void Error(string Message, params object[] Arguments)
        {
            // A message without arguments is shown as it is, braces and all.
            if (Arguments.Length > 0) Message = string.Format(Message, Arguments);

            if (Message.Contains(GLB.LoginIP))
            {
                Message = Message.Replace(GLB.LoginIP, "[IP]");
            }

            MessageBox.Show(Message, Properties.Settings.Default.ServerName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void Shutdown()
        {
            // Calls Exit on MelroLia.Program, a different class from the Program in this
            // namespace.
            MelroLia.Program.Exit(null);
        }

        public static string MD5Hash(string FilePath)
        {
            using (var MD5 = System.Security.Cryptography.MD5.Create())
            {
                using (var File = System.IO.File.OpenRead(FilePath))
                {
                    // Produces 32 uppercase hex digits: BitConverter writes 'AB-CD-…' and the
                    // dashes are removed.
                    return BitConverter.ToString(MD5.ComputeHash(File)).Replace("-", "");
                }
            }
        }

        public static string MacAddress()
        {
            var Networks = NetworkInterface.GetAllNetworkInterfaces();

            foreach (var NetworkInterface in Networks)
            {
                // Returns the first interface that is up, in the order the system reports them;
                // null when none is.
                if (NetworkInterface.OperationalStatus == OperationalStatus.Up)
                {
                    return Convert.ToString(NetworkInterface.GetPhysicalAddress());
                }
            }
            return null;
        }

        public static string ProcessorID()
        {
            var MOS = new ManagementClass("win32_processor");
            var MOC = MOS.GetInstances();

            foreach (var MO in MOC)
            {
                // Only the first WMI processor instance is read; null when there are none.
                return Convert.ToString(MO.Properties["processorID"].Value);
            }
            return null;
        }
    }
}
