using System;
using System.Diagnostics;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Threading;

namespace RestartExplorer
{
  /// <summary>
  /// RunInstaller(true) lets the setup runtime find and run this class.
  /// </summary>
  [RunInstaller(true)]
  public class RestartExplorer : Installer
  {
    static bool IsExplorerRunning() {

      // Only explorer of this session counts, as only that one is restarted.
      foreach (Process proc in Process.GetProcesses())
        if (IsOwnExplorer(proc))
          return true;
      return false;
    }

    static void VerifyExplorerRunning()
    {
      DateTime startTime = DateTime.Now;
      while (!IsExplorerRunning())
      {
          Thread.Sleep(200);
          // Once five seconds have passed, every 200 ms pass starts another explorer.exe until one
          // is seen running.
          if ((DateTime.Now - startTime).TotalMilliseconds > 5000)
              Process.Start("explorer.exe");
      }
    }

    static bool IsOwnExplorer(Process proc) {
      return proc.ProcessName.ToLower() == "explorer" && proc.SessionId == Process.GetCurrentProcess().SessionId;
    }

    static void KillExplorerProcesses() {
      foreach (Process proc in Process.GetProcesses())
      {
        if (IsOwnExplorer(proc))
          proc.Kill();
      }
    }

    static void Main() {

      try
      {
        // Debug mode lets Kill reach shell processes of higher rights.
        Process.EnterDebugMode();

        KillExplorerProcesses();
        
        // Explorer might take as little as 1 to many seconds to relaunch. Try 3 seconds pause.
        Thread.Sleep(3000);
        
        // See if Explorer is running and if it's not then launch it
        VerifyExplorerRunning();
        
        Process.LeaveDebugMode();
      }
      catch (Exception)
      {
        // Whatever failed, the shell is brought back before setup hears of the failure.
        VerifyExplorerRunning();
        throw;
      }
    }
    public override void Commit(IDictionary savedState)
    {
      base.Commit(savedState);

      // Runs after the base commit, so the shell restarts only once setup is committed.
      Main();
    }

    public override void Install(IDictionary stateSaver)
    {
      base.Install(stateSaver);
     }

    public override void Uninstall(IDictionary savedState)
    {
      base.Uninstall(savedState);

      Main();
    }
  }
}
