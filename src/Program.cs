/*
 * Entry point: creates the named single-instance mutex, then runs the main form on the STA thread.
 * Check.OccupyInstance later takes ownership of AppInstance. Exit is the shared shutdown path. It
 * saves the typed user name, reports any error, and then ends the process.
 */
using System;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace MelroLia
{
    public static class Program
    {
        public static Mutex AppInstance;

        [STAThread]
        private static void Main()
        {
            CreateMutexInstance();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm.frmMain());
        }

        private static void CreateMutexInstance()
        {
            Assembly myAssembly = Assembly.GetExecutingAssembly();

            object[] myAttributeArray = myAssembly.GetCustomAttributes(typeof(GuidAttribute), false);
            string guidString = ((GuidAttribute)myAttributeArray[0]).Value;
            // The "Global\" prefix makes the name visible across sessions. The doubled braces
            // yield literal braces around the GUID. The assembly must carry a Guid attribute, or
            // index 0 fails.
            string mutexName = string.Format("Global\\{{{0}}}", guidString);
            // Created without ownership, so that the instance check can claim it with WaitOne.
            AppInstance = new Mutex(false, mutexName);

            // Full control for the World SID lets launchers running under other accounts open the
            // same mutex.
            var allowEveryoneRule = new MutexAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                MutexRights.FullControl, AccessControlType.Allow);

            var securitySettings = new MutexSecurity();
            securitySettings.AddAccessRule(allowEveryoneRule);
            try { AppInstance.SetAccessControl(securitySettings); }
            catch (PlatformNotSupportedException) { }
        }
        /// <summary>
        /// Reads the user box from frmMain.In, so the main form must exist. The exit code is 0 even
        /// when an error is passed, and Error.Throw runs before the process ends.
        /// </summary>
        public static void Exit(string err = null)
        {
            string user = MainForm.frmMain.In.txtUser.Text;

            if (user != String.Empty)
            {
                Settings.In.SetUser(user);
                Settings.In.SaveUser();
            }

            #region Error Checking
            if (err != null)
                Utilities.Error.Throw(err);
            #endregion

            Environment.Exit(0);
        }
    }
}
