/*
 * Adds a "New Connection" item to the shell context menu of the folder class named by
 * RED_DRIVE_GUID. OnInitializeEx reads the selected item lists from the shell's data object and
 * builds a root folder item from the first one. When the verb runs, a connection dialog is shown
 * and the root folder's view is then refreshed. The rootFolder field links these steps, so
 * execution relies on a successful initialization.
 */
using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;

using SkySoftware.EZShellExtensions;
using SkySoftware.EZShellExtensions.Interop;
using SkySoftware.EZNamespaceExtensions;

using Veltario.Ftp.GUI;

namespace RootFolderContextMenu
{
    [Guid("1301926A-08F2-43E8-A0BA-C73CAF4A4C82")]
	[TargetExtension(RegistryHive.ClassesRoot, RootFolderContextMenu.RED_DRIVE_GUID)]
	[ComVisible(true)]
	public class RootFolderContextMenu : ContextMenuExtension
	{
		/// <summary>
		/// The registry path of the drive's folder class, to which the menu is added.
		/// </summary>
		internal const string RED_DRIVE_GUID = @"CLSID\{6EC97137-BE18-44b9-BB5B-92240A8D3481}";
      
		  
		[ComRegisterFunction]
		public static void Register(Type t)
		{
			// The Type argument is ignored; this class is always the one registered.
			RootFolderContextMenu.RegisterExtension(typeof(RootFolderContextMenu));
		}
		
		[ComUnregisterFunction]
		public static void UnRegister(Type t)
		{
			RootFolderContextMenu.UnRegisterExtension(typeof(RootFolderContextMenu));
		}

		/// <summary>
		/// Stays null unless OnInitializeEx found at least one item list, yet OnExecuteMenuItem
		/// calls RefreshView on it.
		/// </summary>
		private RedDrive.RootFolderItem rootFolder;


		public RootFolderContextMenu()
		{
		}

        protected override bool OnInitializeEx(IOleDataObject dataObject)
        {
            // Starts empty so the finally loop has nothing to free if reading the data object
            // throws.
            IntPtr[] pIDLs = new IntPtr[0];
            try
            {
                pIDLs = Utils.GetPIDLListFromDataObject(dataObject);

                if (pIDLs.Length > 0)
                {
                    rootFolder = new RedDrive.RootFolderItem();
                    // Only the first item is used: with three selected items, only pIDLs[0] builds
                    // the root folder.
                    rootFolder.Initialize(pIDLs[0]);

                    return true;
                }
                return false;
            }
            catch
            {
                // Any failure, including one inside Initialize, is reported as false.
                return false;
            }
            finally
            {
                // Initialize keeps its own copy, so every item list is freed here, used or not
                foreach (IntPtr pIDL in pIDLs)
                    Marshal.FreeCoTaskMem(pIDL);
            }
        }
         
		protected override void OnGetMenuItems(GetMenuitemsEventArgs e) 
        {
            // The verb "newConnection" must match the case label in OnExecuteMenuItem.
            e.Menu.AddItem("New Connection", "newConnection", "New Connection");
        }
            
        protected override bool OnExecuteMenuItem(ExecuteItemEventArgs e)
        {
            try
            {
                using(WaitCursor wc = new WaitCursor())
                {
                    switch (e.MenuItem.Verb)
                    {
                        case "newConnection":
                            AddConnection(e);
                            // Runs after the dialog whether or not it reported an error.
                            rootFolder.RefreshView();
                            break;
                    }          
                    // Returns true for any verb, matched or not.
                    return true;
                }
            }                            
            catch(Exception ex)
            {
                RedDrive.Util.DebugWriteLine(ex.Message, ex.StackTrace, null);
                RedDrive.Util.ShowErrorDialog(ex);                

                return false;
            }
        }

        private void AddConnection(ExecuteItemEventArgs e)
        {
            try
            {
                RedDrive.EditConnection ec = new RedDrive.EditConnection(RedDrive.Util.GetSitesDataDir().FullName, new RedDrive.Site());
                ec.ShowDialog();
                // The site collection is reloaded only when the dialog reports no error.
                if (!ec.Error)
                {
                    RedDrive.SiteCollection.Refresh();
                }
            }
            catch(Exception ex)
            {
                RedDrive.Util.DebugWriteLine(ex.Message, ex.StackTrace, null);
                // Rethrown after logging so OnExecuteMenuItem shows the error dialog and returns
                // false.
                throw ex;
            }
        }

    }
}
