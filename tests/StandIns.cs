using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the parts as their users would, with the stand-ins of stubs/bin first on PATH.
/// </summary>
static class StandIns
{
    public static readonly string Bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/bin"));
    static readonly string Log = Path.GetTempFileName();

    static StandIns()
    {
        Environment.SetEnvironmentVariable("PATH", Bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        Environment.SetEnvironmentVariable("STUB_LOG", Log);
    }

    /// <summary>Runs a program's Main in this process, its console output returned.</summary>
    public static string Run(string program, params string[] args)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program), args);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>The lines the stand-ins have logged since the last call, once there are count of them.</summary>
    public static string[] Started(int count)
    {
        for (int i = 0; i < 50 && File.ReadAllLines(Log).Length < count; i++)
            Thread.Sleep(100);
        Thread.Sleep(300);
        string[] lines = File.ReadAllLines(Log);
        File.WriteAllText(Log, "");
        return lines;
    }

    public static void Kill(string name)
    {
        foreach (Process process in Process.GetProcessesByName(name))
            process.Kill();
    }

    public static string TempDir()
    {
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
    }
}
