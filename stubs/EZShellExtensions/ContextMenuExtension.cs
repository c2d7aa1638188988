// Stand-in for SkySoftware's EZShellExtensions, a commercial library that no registry serves: only
// what RootFolderContextMenu and the Shell stand-in call. The shell calls Initialize, GetMenuItems
// and InvokeCommand in place of the library's COM interfaces.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using SkySoftware.EZShellExtensions.Interop;

namespace SkySoftware.EZShellExtensions.Interop
{
    /// <summary>The shell's data object: the item ID lists of the selected items, owned by the shell.</summary>
    public interface IOleDataObject
    {
        IntPtr[] ItemIDLists { get; }
    }
}

namespace SkySoftware.EZShellExtensions
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TargetExtensionAttribute : Attribute
    {
        public TargetExtensionAttribute(RegistryHive hive, string key)
        {
            Hive = hive;
            Key = key;
        }

        public RegistryHive Hive { get; }
        public string Key { get; }
    }

    public class MenuItem
    {
        public MenuItem(string text, string verb, string helpText)
        {
            Text = text;
            Verb = verb;
            HelpText = helpText;
        }

        public string Text { get; }
        public string Verb { get; }
        public string HelpText { get; }
    }

    public class Menu
    {
        public List<MenuItem> Items { get; } = new List<MenuItem>();

        public void AddItem(string text, string verb, string helpText)
        {
            Items.Add(new MenuItem(text, verb, helpText));
        }
    }

    public class GetMenuitemsEventArgs : EventArgs
    {
        public Menu Menu { get; } = new Menu();
    }

    public class ExecuteItemEventArgs : EventArgs
    {
        public ExecuteItemEventArgs(MenuItem menuItem)
        {
            MenuItem = menuItem;
        }

        public MenuItem MenuItem { get; }
    }

    public abstract class ContextMenuExtension
    {
        private Menu menu;

        protected virtual bool OnInitializeEx(IOleDataObject dataObject) { return true; }
        protected virtual void OnGetMenuItems(GetMenuitemsEventArgs e) { }
        protected virtual bool OnExecuteMenuItem(ExecuteItemEventArgs e) { return false; }

        /// <summary>False means the extension offers no menu for this selection.</summary>
        public bool Initialize(IOleDataObject dataObject)
        {
            return OnInitializeEx(dataObject);
        }

        public List<MenuItem> GetMenuItems()
        {
            GetMenuitemsEventArgs e = new GetMenuitemsEventArgs();
            OnGetMenuItems(e);
            menu = e.Menu;
            return menu.Items;
        }

        /// <summary>Invokes the offered item with this verb; false when none is offered.</summary>
        public bool InvokeCommand(string verb)
        {
            MenuItem item = menu == null ? null : menu.Items.Find(i => i.Verb == verb);
            return item != null && OnExecuteMenuItem(new ExecuteItemEventArgs(item));
        }

        public static void RegisterExtension(Type t)
        {
            foreach (TargetExtensionAttribute target in t.GetCustomAttributes(typeof(TargetExtensionAttribute), false))
                using (RegistryKey key = RegistryKey.OpenBaseKey(target.Hive, RegistryView.Default).CreateSubKey(HandlerKey(target, t)))
                    key.SetValue(null, t.GUID.ToString("B"));
        }

        public static void UnRegisterExtension(Type t)
        {
            foreach (TargetExtensionAttribute target in t.GetCustomAttributes(typeof(TargetExtensionAttribute), false))
                RegistryKey.OpenBaseKey(target.Hive, RegistryView.Default).DeleteSubKeyTree(HandlerKey(target, t), false);
        }

        private static string HandlerKey(TargetExtensionAttribute target, Type t)
        {
            return target.Key + @"\shellex\ContextMenuHandlers\" + t.FullName;
        }
    }

    public static class Utils
    {
        /// <summary>A CoTaskMem copy of each selected item ID list; the caller frees them.</summary>
        public static IntPtr[] GetPIDLListFromDataObject(IOleDataObject dataObject)
        {
            IntPtr[] copies = new IntPtr[dataObject.ItemIDLists.Length];
            for (int i = 0; i < copies.Length; i++)
            {
                // Items, each led by its 16-bit size, ended by a zero size.
                IntPtr pidl = dataObject.ItemIDLists[i];
                int size = 2;
                while (Marshal.ReadInt16(pidl, size - 2) != 0)
                    size += Marshal.ReadInt16(pidl, size - 2);
                byte[] bytes = new byte[size];
                Marshal.Copy(pidl, bytes, 0, size);
                copies[i] = Marshal.AllocCoTaskMem(size);
                Marshal.Copy(bytes, 0, copies[i], size);
            }
            return copies;
        }
    }
}
