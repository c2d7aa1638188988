/*
 * Runs as an installer class: on Commit and on Uninstall it hands the installer's Data and
 * Directory parameters to Register.Main, which registers or unregisters .NET assemblies for COM
 * interop. Register.Main splits Data into switches and file names, keeps them in static fields
 * shared by all its helpers, and collects probe directories from the files' folders and two
 * registry install directories. It hooks an assembly-resolve handler that searches those
 * directories, then processes each listed file. Results and errors go to the console instead of
 * being thrown.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration.Install;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Win32;

namespace RegisterExtension
{
	/// <summary>
	/// RunInstaller(true) marks this class as one that installer tools should discover and run.
	/// </summary>
	[RunInstaller(true)]
	public class RegisterExtension : Installer
	{
		public RegisterExtension(){}

		public override void Commit(IDictionary savedState)
		{
			base.Commit(savedState);
			// Registration runs after the base commit, once the install transaction has completed.
			Register.Main(Context.Parameters["Data"], Context.Parameters["Directory"]);
		}

		public override void Install(IDictionary stateSaver)
		{
			base.Install(stateSaver);
		}
 
		public override void Uninstall(System.Collections.IDictionary savedState)
		{
			base.Uninstall(savedState);
			// The same Data string is parsed here, and ProcessArguments defaults to install, so
			// Data must contain -u for this call to unregister.
			Register.Main(Context.Parameters["Data"], Context.Parameters["Directory"]);
		}
 
		class Register
		{
			/// <summary>
			/// Full paths of the assemblies to process, filled by ProcessArguments.
			/// </summary>
			static StringCollection files = new StringCollection();
			static bool install;
			static bool useCodeBase;
			static bool noFixup ;
			/// <summary>
			/// Directories searched by MyResolveEventHandler, kept free of duplicates by
			/// InitCodeBases.
			/// </summary>
			static StringCollection codeBases = new StringCollection();
			static StringCollection knownFiles = new StringCollection();

			static void RegasmAssembly(string assembly)
			{
				try
				{
					Assembly a = Assembly.LoadFrom(assembly);
					// ProcessArguments always sets useCodeBase to true, so SetCodeBase is used and
					// the assembly's path is written into its COM registration.
					AssemblyRegistrationFlags flags = useCodeBase ?
						AssemblyRegistrationFlags.SetCodeBase : AssemblyRegistrationFlags.None;
					// RegisterAssembly returns false when the assembly has no types eligible for
					// registration.
					if(new RegistrationServices().RegisterAssembly(a,flags))
					{
						Console.WriteLine("Assembly registered for COM Interop");
					}
					else
					{
						Console.WriteLine("COM Interop registeration of assembly failed!");
					}
				}
				catch(System.Exception ex)
				{
					Console.WriteLine("COM Interop registeration of assembly failed!" + 
						ex.ToString());
				}
			}

			static void UnRegasmAssembly(string assembly)
			{
				try
				{
					Assembly a = Assembly.LoadFrom(assembly);
					if(new RegistrationServices().UnregisterAssembly(a))
					{
						Console.WriteLine("Assembly unregistered from COM Interop");
					}
					else
					{
						Console.WriteLine("COM Interop unregisteration of assembly failed!");
					}
				}
				catch(System.Exception ex)
				{
					Console.WriteLine("COM Interop unregisteration of assembly failed!" + 
						ex.ToString());
				}
			}

			private static Assembly MyResolveEventHandler(object sender, ResolveEventArgs e)
			{
				Assembly assembly = null;
				string[] aName = e.Name.Split(",".ToCharArray());
				string assemblyName = aName[0] + ".dll";
				foreach(string item in codeBases)
				{
					string path = System.IO.Path.Combine(item, assemblyName);
					try
					{
						// Load errors are swallowed so the next directory is tried; the first
						// directory holding a loadable file wins, and null lets the runtime report
						// the failure.
						if(File.Exists(path))
							assembly = Assembly.LoadFrom(path);
					}
					catch
					{
					}
					if(null != assembly)
						return assembly;
				}
				return null;
			}

			static string GetEZNSEInstallDir()
			{
				string install_dir = null;
				using(RegistryKey reg = Registry.CurrentUser.OpenSubKey("SOFTWARE\\SkySoftware\\EZNamespaceExtensions.Net"))
				{
					if(null!= reg)
					{
						install_dir = reg.GetValue("InstallDir") as string;
					}
				}
				return install_dir;
			}

			static string GetEZSEInstallDir()
			{
				string install_dir = null;
				using(RegistryKey reg = Registry.CurrentUser.OpenSubKey("SOFTWARE\\SkySoftware\\EZShellExtensions.Net"))
				{
					if(null!= reg)
					{
						install_dir = reg.GetValue("InstallDir") as string;
					}
				}
				return install_dir;
			}

			/// <summary>
			/// The processed files' own folders are added before the registry directories, so a
			/// copy beside the file is found first.
			/// </summary>
			static void InitCodeBases()
			{
				foreach(string item in files)
				{
					string dir = Path.GetDirectoryName(item);
					if(false == codeBases.Contains(dir))
						codeBases.Add(dir);
				}

				string installDir = GetEZNSEInstallDir();
				if(null != installDir && false == codeBases.Contains(installDir))
				{
					codeBases.Add(installDir);
				}

				installDir = GetEZSEInstallDir();
				if(null != installDir && false == codeBases.Contains(installDir))
				{
					codeBases.Add(installDir);
				}

			}

			static void ProcessArguments(string[] args, string directory)
			{
				// Defaults are reset on every call; switches are matched case-insensitively, and
				// the last of -i or -u wins.
				useCodeBase = true;
				install = true;
				noFixup = false;
				foreach(string item in args)
				{
					string arg = item.ToLower();
					if(arg == "-i")
					{
						install = true;
					}
					else if(arg == "-u")
					{
						install = false;
					}
					else if(arg == "-nofixup") 
					{
						noFixup = true;
					}
					else
					{
						string dir = System.IO.Path.GetDirectoryName(item);
						// A bare name such as "My.dll" with directory "C:\App" becomes
						// "C:\App\My.dll"; a path with a folder is kept as given.
						if(null == dir || dir == string.Empty)
						{
							files.Add(System.IO.Path.Combine(directory, item));
						}						
						else
							files.Add(item);
					}
				}
			}

			/// <summary>
			/// For "C:\Proj\obj\Debug\My.dll", the folder above "Debug" is "obj", so
			/// "C:\Proj\bin\Debug\My.dll" is tried and, if absent, "C:\Proj\bin\My.dll" is
			/// returned; paths not under obj come back unchanged.
			/// </summary>
			static string FixupPath(string path)
			{
				string the_path = path;
				// Get the AssemblyName.dll
				string fileName = System.IO.Path.GetFileName(the_path);
				// Get the \obj\Debug
				string debugPath = System.IO.Path.GetDirectoryName(the_path);

				string configTypePath = System.IO.Path.GetFileName(debugPath);

				// Get the \obj
				debugPath = System.IO.Path.GetDirectoryName(debugPath);

				// Check if the term is obj;
				string sobj = System.IO.Path.GetFileName(debugPath);
				if(sobj.ToLower() == "obj")
				{
					debugPath = System.IO.Path.GetDirectoryName(debugPath);
					the_path = System.IO.Path.Combine(debugPath, "bin");
					the_path = System.IO.Path.Combine(the_path, configTypePath);
					the_path = System.IO.Path.Combine(the_path, fileName);

					// Check if file exist or not.
					// if not exist, use the file directly under bin.
					if(false == System.IO.File.Exists(the_path))
					{
						the_path = System.IO.Path.Combine(debugPath, "bin");
						the_path = System.IO.Path.Combine(the_path, fileName);
					}
				}
				return the_path;
			}

			static void InitKnownFiles()
			{
				// Names are stored in lower case because IsKnownFile lowers the candidate file
				// name before looking it up.
				knownFiles.Add("skysoftware.eznamespaceextensions.dll");
				knownFiles.Add("skysoftware.ezshellextensions.dll");
				knownFiles.Add("skysoftware.ezshellextensions20.dll");
				knownFiles.Add("skysoftware.propsheetextensionhelper.dll");
			}

			static bool IsKnownFile(string assembly)
			{
				string filename = System.IO.Path.GetFileName(assembly);
				return knownFiles.Contains(filename.ToLower());
			}

			public static void Main(string args, string directory)
			{	
				// The handler is attached before any assembly is loaded, so dependencies of the
				// processed assemblies can be resolved from codeBases.
				AppDomain.CurrentDomain.AssemblyResolve += 
			       new ResolveEventHandler(MyResolveEventHandler);
				
				// Data is semicolon-separated, for example "-u;My.dll" unregisters My.dll from the
				// given directory.
				string[] arguments = args.Split(";".ToCharArray());

				ProcessArguments(arguments, directory);
				
				InitKnownFiles();

				InitCodeBases();
				foreach(string item in files)
				{
					Console.WriteLine("\nProcessing file : " + item);
					// Known helper libraries are skipped, printing only the "Processing file"
					// line.
					if(!IsKnownFile(item))
					{
						// Existence is checked on the path as listed, before any obj-to-bin
						// remapping.
						if(!File.Exists(item))
						{
							Console.WriteLine("File not found");
						}
						else
						{
							string path = item;
							if(noFixup == false)
							{
								path = FixupPath(item);
							}
							if(install)
							{
								RegasmAssembly(path);
							}
							else
								UnRegasmAssembly(path);
						}
					}
				}
			}
		}
	}
}
