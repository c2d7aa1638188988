// Stand-in for SkySoftware's EZNamespaceExtensions, a commercial library that no registry serves:
// only the folder base class that RootFolderItem derives from. The stand-in shell has no window,
// so refreshing the view prints that it was refreshed.
using System;
using System.Runtime.InteropServices;

namespace SkySoftware.EZNamespaceExtensions
{
    public class FolderItem
    {
        private byte[] itemIDList;

        /// <summary>Keeps a copy of the folder's item ID list; the caller frees pidl.</summary>
        public void Initialize(IntPtr pidl)
        {
            // Items, each led by its 16-bit size, ended by a zero size.
            int size = 2;
            while (Marshal.ReadInt16(pidl, size - 2) != 0)
                size += Marshal.ReadInt16(pidl, size - 2);
            itemIDList = new byte[size];
            Marshal.Copy(pidl, itemIDList, 0, size);
        }

        /// <summary>Asks the shell to show the folder's items again.</summary>
        public void RefreshView()
        {
            Console.WriteLine("View of the folder refreshed (item ID list of " + itemIDList.Length + " bytes)");
        }
    }
}
