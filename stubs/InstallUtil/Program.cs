// Stand-in for the setup runtime that runs the custom actions (Windows Installer, with the setup's
// CustomActionData), since Mono's installutil passes no parameters.
// Usage: InstallUtil.exe [/u] /Key=Value... assembly
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;
using Microsoft.Win32;

namespace InstallUtil
{
    class Program
    {
        static void Main(string[] args)
        {
            // Windows always has the current user's Run key; Mono's registry starts empty.
            Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").Close();
            bool uninstall = args[0].ToLower() == "/u";
            // Mono's InstallContext does not parse /Key=Value, so the pairs are put in by hand.
            InstallContext context = new InstallContext();
            foreach (string arg in args)
                if (arg.StartsWith("/") && arg.Contains("="))
                    context.Parameters[arg.Substring(1, arg.IndexOf('=') - 1)] = arg.Substring(arg.IndexOf('=') + 1);
            foreach (Type type in Assembly.LoadFrom(args[args.Length - 1]).GetTypes())
            {
                RunInstallerAttribute runInstaller = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                if (runInstaller == null || !runInstaller.RunInstaller || !typeof(Installer).IsAssignableFrom(type))
                    continue;
                Installer installer = (Installer)Activator.CreateInstance(type);
                installer.Context = context;
                Hashtable state = new Hashtable();
                Console.WriteLine((uninstall ? "Uninstall: " : "Install and Commit: ") + type.FullName);
                if (uninstall)
                    installer.Uninstall(state);
                else
                {
                    installer.Install(state);
                    installer.Commit(state);
                }
            }
        }
    }
}
