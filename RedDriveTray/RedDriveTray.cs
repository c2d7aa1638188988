using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Configuration.Install;
using System.IO;
using Microsoft.Win32;
namespace RedDriveTray
{
    /// <summary>
    /// Installer that optionally configures the RedDrive tray application to launch at startup
    /// </summary>
    // This attribute identifies belows classes as needing installer instance
    [RunInstaller(true)]
    public class RedDriveTray : Installer
    {
        private const string REGISTRY_PATH = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string APPLICATION_NAME = @"RedDrive.Tray.exe";    // change to match the client app
        private const string PROCESS_NAME = "reddrive.tray";          // possibly match the client app
        private const string REGISTRY_KEY  = "Red Drive";                // change to match the client app
        private const string CONTEXT_KEY = "InstallationDir";            // this should not change
        
        /// <summary>
        /// Terminate existing processes to allow upgrades
        /// </summary>
        private static void KillProcesses()
        {
            Process[] processes = Process.GetProcesses();
            foreach(Process process in processes)
                if(process.ProcessName.ToLower().StartsWith(PROCESS_NAME))
                    process.Kill();
        }

        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public RedDriveTray()
        {
            InitializeComponent();
        }
        
        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
            // This parameter comes from the setup's custom action data. If it is absent,
            // Path.Combine throws on null and the commit fails.
            string installDir = Context.Parameters[CONTEXT_KEY];
            string appPath = Path.Combine(installDir, APPLICATION_NAME);
            
            // Set registry value and start for current user the current exe if asked
            if(Context.Parameters["Tray"] == "1")
            {
                // The key is opened writable and under HKCU, so the entry applies only to the user
                // running the installer.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(REGISTRY_PATH, true);
                // The path is quoted so that a path containing spaces is read as one command when
                // Windows runs the Run entry at logon.
                key.SetValue(REGISTRY_KEY, '"' + appPath + '"');
                key.Close();
                Process.Start(appPath);
             }
            else // Otherwise just cleanup
            {
                try
                {
                    // A missing file does not throw. Other failures, such as a locked file, are
                    // ignored so that the commit still completes.
                    File.Delete(appPath);
                }
                catch {}
            }
        }
        
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            
            // Remove the current user's startup entry and stop running instances
            try
            {
                // Any failure in this block is ignored, so uninstall never fails here.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(REGISTRY_PATH, true);
                key.DeleteValue(REGISTRY_KEY, false);
                key.Close();
                KillProcesses();
            }
            catch  {}
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
            {
            this.components = new System.ComponentModel.Container();
            }
            #endregion
     }
}
