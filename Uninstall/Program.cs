/*
 * Starts the system's msiexec.exe to uninstall each product code given as a /u=code argument,
 * without waiting for it to finish.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Uninstall {
    class Program {
        static void Main(string[] args) {
            try {
                foreach (string str in args) {
                    // The key match ignores case; a bare "/u" has no index 1, so it throws, and
                    // the empty catch quietly ends the loop.
                    if (str.Split('=')[0].ToLower().Equals("/u")) {
                        string productCode = str.Split('=')[1];

                        //To get the filepath of our MsiExec
                        var systemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
                        var fullPath = Path.Combine(systemFolder, "msiexec.exe");
                        // Quotes are stripped so the code stays a single quoted argument after /x.
                        var processStartInfo = new ProcessStartInfo { FileName = fullPath, Arguments = $"/x \"{productCode.Replace("\"", string.Empty)}\"" };
                        Process.Start(processStartInfo);
                    }
                }
            }
            catch { }
        }
    }
}
