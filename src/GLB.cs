/*
 * Holds the launcher's shared values: separators, local file paths, launch and web templates, and
 * a chain of server address templates. The address templates start with a "{0}" placeholder and
 * are filled once a reachable port is known. UpdateURL fills them all in a fixed order, parent
 * before child. The static fields are set in textual order when the class is first used. That
 * includes SharedSecret and Salt, which Cryptor uses for the local encrypted files.
 */
using System;

namespace MelroLia
{
    public class GLB
    {
        #region Separators
        public const char LOGIN_SPLIT = '#';
        public const char VIP_SPLIT = '|';
        public const char OPT_SPLIT = 'x';
        #endregion

        #region Define Constants
        #region Addresses
        public static void UpdateURL(int port)
        {
            RootURL = String.Format(RootURL, port);
            MainURL = String.Format(MainURL, RootURL);
            InfoURL = String.Format(InfoURL, MainURL);
            PatcherURL = String.Format(PatcherURL, MainURL);
            PatchesURL = String.Format(PatchesURL, MainURL);
            UtilitiesURL = String.Format(UtilitiesURL, MainURL);
            PatcherDir = String.Format(PatcherDir, PatcherURL);
            ZipLibDir = String.Format(ZipLibDir, PatcherURL);
            VIPDir = String.Format(VIPDir, InfoURL);
            DateDir = String.Format(DateDir, InfoURL);
            StatusDir = String.Format(StatusDir, InfoURL);
            VersionDir = String.Format(VersionDir, InfoURL);
            LoginDir = String.Format(LoginDir, UtilitiesURL);
            // Only the address slot is filled here. "{0}" and "{1}" are passed back in, so the
            // user and password placeholders survive for a later String.Format.
            LoginString = String.Format(LoginString, LoginDir, "{0}", "{1}");
        }

        /// <summary>
        /// Check.ConnectionAddress probes these in this order and keeps the first that answers OK.
        /// </summary>
        public static int[] Ports = new[]
        {
            80,
            8080,
            8090,
            8100,
            8110
        };

        /// <summary>
        /// The port stays as "{0}" until UpdateURL runs. The host comes from application settings.
        /// </summary>
        public static string RootURL = "http://" + Properties.Settings.Default.LoginIP + ":{0}/";
        public static string LoginIP = Properties.Settings.Default.LoginIP;

        public static string StoreURL = "http://gameportal.example/";
        #endregion

        #region Client Data
        public static string FirstVersion = "1";
        public static string FirstDate = "01/01/2001";
        #endregion

        #region Client File Names
        public static string MutexName = "MelroLia_2014";
        public static string ClientExe = "Solvolia.exe";
        public static string LauncherExe = "MelroLia.exe";
        public static string LauncherExeBak = "fol.bak";
        public static string ZipLibFile = "Ionic.Zip.dll";
        #endregion

        #region Client Directory Names
        /// <summary>
        /// These are relative paths, so they resolve against the current working directory.
        /// StoreDir must exist, which Check.DataFolder ensures, before the files under it are
        /// written.
        /// </summary>
        public static string StoreDir = "data" + System.IO.Path.DirectorySeparatorChar;
        public static string DateFile = StoreDir + "DateL.fcf";
        public static string ConfigFile = StoreDir + "Config.fcf";
        public static string VersionFile = StoreDir + "Versn.fcf";
        public static string RessystemDir = "ressystem" + System.IO.Path.DirectorySeparatorChar;
        public static string OptionsFile = RessystemDir + "Option.mco";
        #endregion

        #region Window Titles
        public static string LauncherTitle = "Solvolia Online v{0}:: Launcher";
        #endregion
        #endregion

        #region Web Locations
        public static string HomeURL = "http://gameportal.example/";
        public static string VoteURL = "http://topofgames.com/?do=votes&id=76051";
        public static string FacebookURL = "https://www.facebook.com/ExampleGamePage";
        #endregion

        #region Client Strings
        /// <summary>
        /// Command-line argument template for the game client, taking three positional values.
        /// </summary>
        public static string GameString = "-osk_server {0} -osk_token {1} -osk_store {2}";

        public static string MainURL = "{0}launcher/";

        public static string InfoURL = "{0}info/";
        public static string PatcherURL = "{0}patcher/";

        public static string PatchesURL = "{0}patches/";
        public static string UtilitiesURL = "{0}utilities/";

        /// <summary>
        /// Formatted with PatcherURL, so the launcher executable and the zip library are fetched
        /// from the patcher folder.
        /// </summary>
        public static string PatcherDir = "{0}" + LauncherExe;
        public static string ZipLibDir = "{0}" + ZipLibFile;

        public static string VIPDir = "{0}vip.php";
        public static string DateDir = "{0}date.php";
        public static string StatusDir = "{0}maint.php";
        public static string VersionDir = "{0}versn.php";
        public static string LoginDir = "{0}login.php";

        /// <summary>
        /// After UpdateURL this becomes the login address followed by "?User={0}&amp;Pass={1}".
        /// </summary>
        public static string LoginString = "{0}?User={1}&Pass={2}";

        /// <summary>
        /// Both are computed at type initialization. The secret is the processor ID. The salt is
        /// the UTF-8 bytes of that ID's SHA-384 hex digest, so the derived key follows whatever ID
        /// this machine reports.
        /// </summary>
        public static string SharedSecret = Utilities.Cryptor.GetSharedSecret();
        public static byte[] Salt = Utilities.Converter.GetBytes(Utilities.Cryptor.GetSalt());
        #endregion

        public GLB()
        {
        }
    }
}
