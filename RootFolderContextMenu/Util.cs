using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace RedDrive
{
    public static class Util
    {
        public static void DebugWriteLine(string message, string stackTrace, string category)
        {
            // The stack trace goes on the line after the message, under the category.
            Debug.WriteLine(message + Environment.NewLine + stackTrace, category);
        }

        public static void ShowErrorDialog(Exception ex)
        {
            // Only the message is shown, not the stack trace.
            MessageBox.Show(ex.Message, "Red Drive", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// The current user's sites folder, created when missing.
        /// </summary>
        public static DirectoryInfo GetSitesDataDir()
        {
            // CreateDirectory creates missing parents and returns an existing folder unchanged.
            return Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Red Drive", "Sites"));
        }
    }
}
