/*
 * Holds the user-facing error message texts and shows them to the user in a dialog box.
 */
using System;
using System.Windows.Forms;

namespace MelroLia.Utilities
{
    public static class Error
    {
        public const string INVALD_CLN = "Your client is corrupt.";
        public const string FAIL_READ_OPT = "Failed to read options.";
        public const string FAIL_WRITE_OPT = "Failed to save options.";
        public const string INVALD_DATE = "Date file has been modified.";
        public const string FAIL_START_GAME = "Failed to launch the game.";
        public const string INVALD_VER = "Version file has been modified.";
        public const string FAIL_CONN_MAINT = "Server is under maintenance.";
        public const string CLN_RUNNING = "The game client is already running.";
        public const string FAIL_EXTRACT = "A problem occured while extracting.";
        public const string L_UP_FAIL = "Something went wrong while updating launcher.";

        /// <summary>
        /// Shows a modal message box captioned "error" and returns once the user dismisses it; no
        /// exception is raised, so the caller decides whether to go on.
        /// </summary>
        public static void Throw(string message)
        {
            MessageBox.Show(message, "error");
        }
    }
}
