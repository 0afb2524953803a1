/*
 * Runs the launcher's start-up sequence on the worker thread that frmMain starts. The groups run
 * in a fixed order, from instance checks to loading the user. The first exception stops all later
 * groups and is reported through Error.Throw, so SetThreadFinished runs only when every earlier
 * group completes.
 */
using MelroLia.Utilities;
using System;

namespace MelroLia.Methods
{
    /* Main Method Class */
    public static class Main
    {
        /// <summary>
        /// Thread entry point handed to new Thread in frmMain. RunGroups catches every exception,
        /// so none leaves the thread.
        /// </summary>
        public static void Procedure()
        {
            RunGroups();
        }

        static void RunGroups()
        {
            try
            {
                RunMainGroup(); RunFileGroup(); RunCleanupGroup(); RunVersionFileGroup();
                RunLoadVersionGroup(); RunUpdateGroup(); RunFinishGroup();
            }
            catch (Exception e) { Error.Throw(e.Message); }
        }

        static void RunMainGroup()
        {
            Check.InstanceExists();
            Check.ConnectionAddress();
        }

        static void RunFileGroup()
        {
            Check.DataFolder();
            Check.ConfigFile();
            Check.ClientFile();
            Check.ZipLibFile();
        }

        static void RunCleanupGroup()
        {
            Check.LeftoverPatchFiles();
            Check.BackupFile();
        }

        static void RunVersionFileGroup()
        {
            Check.LauncherVersionFile();
            Check.ClientVersionFile();
        }

        static void RunLoadVersionGroup()
        {
            Load.LauncherVersion();
            Load.ClientVersion();
        }

        static void RunUpdateGroup()
        {
            Check.LauncherVersion();
            Check.ClientVersion();
        }

        static void RunFinishGroup()
        {
            Load.User();
            // Must stay last, after Load.User, because the event it raises shows Settings.In.User
            // and re-enables the login controls.
            Settings.In.SetThreadFinished();
        }
    }
}
