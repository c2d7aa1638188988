using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public class ProgramTests
{
    [Fact]
    public void UninstallStartsMsiexecForEachCodeUntilASwitchWithoutValue()
    {
        // The quote is removed from the first code and the switch name ignores case. The bare /u
        // ends the list, so C is never uninstalled.
        StandIns.Run("Uninstall.exe", "/u={A\"1}", "/U=B", "/u", "/u=C");
        string[] started = StandIns.Started(2);
        StandIns.Kill("msiexec");
        // Sorted, because the two uninstalls may start in either order.
        Assert.Equal(new[] { "msiexec.exe /x B", "msiexec.exe /x {A1}" }, started.OrderBy(line => line, StringComparer.Ordinal));
    }

    [Fact]
    public void RunOpensTheFolderInExplorer()
    {
        StandIns.Run("Run.exe");
        string[] started = StandIns.Started(1);
        StandIns.Kill("explorer");
        // Mono splits the arguments by shell rules, where the backslash escapes the next character.
        Assert.Equal(new[] { "explorer /E,::{20D04FE0-3AEA-1069-A2D8-08002B30309D}::{6EC97137-BE18-44b9-BB5B-92240A8D3481}" }, started);
    }

    [Theory]
    [InlineData("RestartExplorer.exe")]
    [InlineData("InstallUtil.exe", "RestartExplorer.exe")]
    public void RestartExplorerEndsExplorerAndStartsItAgain(params string[] program)
    {
        Process explorer = Process.Start(Path.Combine(StandIns.Bin, "explorer"));
        // The copy has a different name and must survive, so only processes named exactly explorer
        // are ended.
        string other = Path.Combine(StandIns.TempDir(), "explorer-helper");
        File.Copy(Path.Combine(StandIns.Bin, "explorer"), other);
        Process unrelated = Process.Start(other);
        // Waits until both processes have started before the restart.
        StandIns.Started(2);
        StandIns.Run(program[0], program.Skip(1).ToArray());
        string[] started = StandIns.Started(1);
        StandIns.Kill("explorer");
        Assert.False(unrelated.HasExited);
        unrelated.Kill();
        Assert.True(explorer.HasExited);
        Assert.Equal("explorer.exe", started[0]);
    }
}
