using MelroLia.Utilities;
using System;

namespace MelroLia.Methods
{
    /* Main Method Class */
    public static class Main
    {
        public static void Procedure()
        {
            RunGroups();
        }

        static void RunGroups()
        {
            try
            {
                RunMainGroup(); RunGroup1(); RunGroup2(); RunGroup3();
                RunGroup4(); RunGroup5(); RunFinishGroup();
            }
            catch (Exception e) { Error.Throw(e.Message); }
        }

        static void RunMainGroup()
        {
            Check.InstanceExists();
            Check.ConnectionAddress();
        }

        static void RunGroup1()
        {
            Check.DataFolder();
            Check.ConfigFile();
            Check.ClientFile();
            Check.ZipLibFile();
        }

        static void RunGroup2()
        {
            Check.LeftoverPatchFiles();
            Check.BackupFile();
        }

        static void RunGroup3()
        {
            Check.LauncherVersionFile();
            Check.ClientVersionFile();
        }

        static void RunGroup4()
        {
            Load.LauncherVersion();
            Load.ClientVersion();
        }

        static void RunGroup5()
        {
            Check.LauncherVersion();
            Check.ClientVersion();
        }

        static void RunFinishGroup()
        {
            Load.User();
            Settings.In.SetThreadFinished();
        }
    }
}
