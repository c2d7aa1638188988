// Stand-in for the Windows shell (Explorer), which loads the context-menu extension: it registers
// the extension as COM registration would, then, as on a right-click of the root folder, hands it
// a data object holding that folder's item ID list, prints the items offered and invokes a verb.
// Usage: Shell.exe [verb | unregister]   (the verb is newConnection when none is given)
using System;
using System.Runtime.InteropServices;
using SkySoftware.EZShellExtensions;
using SkySoftware.EZShellExtensions.Interop;

namespace Shell
{
    public class DataObject : IOleDataObject
    {
        public DataObject(params IntPtr[] itemIDLists)
        {
            ItemIDLists = itemIDLists;
        }

        public IntPtr[] ItemIDLists { get; }
    }

    public static class Program
    {
        /// <summary>
        /// The root folder's item ID list: one item holding the folder class, then the zero size.
        /// </summary>
        public static IntPtr RootFolderIDList()
        {
            byte[] clsid = new Guid("6EC97137-BE18-44b9-BB5B-92240A8D3481").ToByteArray();
            IntPtr pidl = Marshal.AllocCoTaskMem(2 + clsid.Length + 2);
            Marshal.WriteInt16(pidl, 0, (short)(2 + clsid.Length));
            Marshal.Copy(clsid, 0, pidl + 2, clsid.Length);
            Marshal.WriteInt16(pidl, 2 + clsid.Length, 0);
            return pidl;
        }

        [STAThread]
        static void Main(string[] args)
        {
            Type type = typeof(RootFolderContextMenu.RootFolderContextMenu);
            if (args.Length > 0 && args[0] == "unregister")
            {
                RootFolderContextMenu.RootFolderContextMenu.UnRegister(type);
                Console.WriteLine("Unregistered " + type.FullName);
                return;
            }
            RootFolderContextMenu.RootFolderContextMenu.Register(type);
            Console.WriteLine("Registered " + type.FullName + " " + type.GUID.ToString("B"));

            RootFolderContextMenu.RootFolderContextMenu extension = new RootFolderContextMenu.RootFolderContextMenu();
            IntPtr pidl = RootFolderIDList();
            if (!extension.Initialize(new DataObject(pidl)))
                Console.WriteLine("No menu offered");
            else
            {
                foreach (MenuItem item in extension.GetMenuItems())
                    Console.WriteLine("Menu item: " + item.Text + " (" + item.Verb + ")");
                string verb = args.Length > 0 ? args[0] : "newConnection";
                Console.WriteLine("Invoked " + verb + ": " + extension.InvokeCommand(verb));
            }
            Marshal.FreeCoTaskMem(pidl);
        }
    }
}
