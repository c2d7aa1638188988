using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

public class InstallerTests
{
    const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

    [Fact]
    public void TrayCommitAddsStartupEntryAndStartsTray_UninstallRemovesAndEndsIt()
    {
        string dir = StandIns.TempDir();
        string tray = Path.Combine(dir, "RedDrive.Tray.exe");
        // The real tray program is copied, because commit starts it from the installation folder.
        File.Copy(Path.Combine(StandIns.Bin, "RedDrive.Tray.exe"), tray);

        StandIns.Run("InstallUtil.exe", "/InstallationDir=" + dir, "/Tray=1", "RedDriveTray.dll");
        Assert.Equal(new[] { "RedDrive.Tray.exe" }, StandIns.Started(1));
        Process running = Process.GetProcessesByName("RedDrive.Tray")[0];
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey))
            Assert.Equal('"' + tray + '"', key.GetValue("Red Drive"));

        StandIns.Run("InstallUtil.exe", "/u", "RedDriveTray.dll");
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey))
            Assert.Null(key.GetValue("Red Drive"));
        // Uninstall must also end the running tray within 5 seconds.
        Assert.True(running.WaitForExit(5000));
    }

    [Fact]
    public void TrayCommitWithoutTrayDeletesTheClient_WithoutInstallationDirFails()
    {
        string dir = StandIns.TempDir();
        // An empty file is enough: with /Tray=0 the client is deleted, not started.
        File.WriteAllText(Path.Combine(dir, "RedDrive.Tray.exe"), "");
        StandIns.Run("InstallUtil.exe", "/InstallationDir=" + dir, "/Tray=0", "RedDriveTray.dll");
        Assert.Empty(Directory.GetFiles(dir));

        // Without /InstallationDir, commit throws ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => StandIns.Run("InstallUtil.exe", "/Tray=1", "RedDriveTray.dll"));
    }

    [Fact]
    public void RegisterExtensionResolvesSkipsFixesUpAndRegisters()
    {
        string dir = StandIns.TempDir();
        // Any loadable managed assembly works here.
        string assembly = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Run.exe");
        string debug = Path.Combine(dir, "obj", "Debug", "A.dll"), release = Path.Combine(dir, "obj", "Release", "B.dll");
        string library = Path.Combine(dir, "SkySoftware.EZShellExtensions.dll");
        Directory.CreateDirectory(Path.Combine(dir, "obj", "Debug"));
        Directory.CreateDirectory(Path.Combine(dir, "obj", "Release"));
        Directory.CreateDirectory(Path.Combine(dir, "bin", "Debug"));
        // The files under obj are no assemblies: only their fixed-up copies under bin can be loaded.
        foreach (string file in new[] { debug, release, library })
            File.WriteAllText(file, "");
        // obj\Debug\A.dll maps to bin\Debug\A.dll, but obj\Release\B.dll maps to bin\B.dll,
        // without a Release folder.
        File.Copy(assembly, Path.Combine(dir, "bin", "Debug", "A.dll"));
        File.Copy(assembly, Path.Combine(dir, "bin", "B.dll"));
        // These texts must match the program's output character for character.
        string failed = Environment.NewLine + "COM Interop registeration of assembly failed!System.NotImplementedException";

        // /Data is split on semicolons. Relative names resolve against /Directory, so missing.dll
        // becomes dir\missing.dll.
        string output = StandIns.Run("InstallUtil.exe", "/Data=missing.dll;SkySoftware.EZShellExtensions.dll;" + debug + ";" + release, "/Directory=" + dir, "RegisterExtension.dll");

        Assert.Contains("Processing file : " + Path.Combine(dir, "missing.dll") + Environment.NewLine + "File not found", output);
        // The library is only listed: nothing follows its blank line.
        Assert.Contains("Processing file : " + library + Environment.NewLine + Environment.NewLine, output);
        // Mono does not implement RegistrationServices: this line shows the assembly was handed to it.
        Assert.Contains("Processing file : " + debug + failed, output);
        Assert.Contains("Processing file : " + release + failed, output);

        output = StandIns.Run("InstallUtil.exe", "/u", "/Data=-u;-nofixup;" + debug, "/Directory=" + dir, "RegisterExtension.dll");
        // With -nofixup the empty file under obj is loaded itself, which raises
        // BadImageFormatException.
        Assert.Contains("Processing file : " + debug + Environment.NewLine + "COM Interop unregisteration of assembly failed!System.BadImageFormatException", output);
    }
}
