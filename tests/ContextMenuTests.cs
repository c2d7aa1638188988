using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using RedDrive;
using Xunit;
using Menu = RootFolderContextMenu.RootFolderContextMenu;

public class ContextMenuTests
{
    /// <summary>Once a dialog shows, fills its boxes and presses OK; closes any other form.</summary>
    static Timer Answer(params string[] entries)
    {
        // This is a Windows Forms timer: it ticks only while a message loop runs, such as the one
        // inside ShowDialog.
        Timer timer = new Timer { Interval = 200, Enabled = true };
        // The timer keeps ticking until disposed, so this keeps the entries from being typed
        // again.
        bool answered = false;
        timer.Tick += (sender, e) =>
        {
            // Copied first, because closing a form changes OpenForms during the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (!(form is EditConnection))
                    form.Close();
                else if (!answered)
                {
                    answered = true;
                    // OfType skips the labels, so the boxes come in the order the dialog added
                    // them: Name, Host, Port.
                    TextBox[] boxes = form.Controls.OfType<TextBox>().ToArray();
                    for (int i = 0; i < entries.Length; i++)
                        boxes[i].Text = entries[i];
                    // Posted rather than called, so the click runs after this tick handler
                    // returns.
                    form.BeginInvoke((Action)((Button)form.AcceptButton).PerformClick);
                }
            }
        };
        return timer;
    }

    [Fact]
    public void NewConnectionSavesTheConnectionAndReloadsTheSites()
    {
        // On Mono the ApplicationData folder follows XDG_CONFIG_HOME, which moves the sites folder
        // into a temp folder.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", StandIns.TempDir());
        Menu menu = new Menu();
        Assert.False(menu.Initialize(new Shell.DataObject()));

        IntPtr pidl = Shell.Program.RootFolderIDList();
        Assert.True(menu.Initialize(new Shell.DataObject(pidl)));
        // The ID list is freed right after Initialize, so the menu must not keep the pointer.
        Marshal.FreeCoTaskMem(pidl);
        Assert.Equal("newConnection", menu.GetMenuItems().Single().Verb);
        using (Answer("home", "localhost", "2121"))
            Assert.True(menu.InvokeCommand("newConnection"));

        Assert.True(File.Exists(Path.Combine(Util.GetSitesDataDir().FullName, "home.xml")));
        Site site = SiteCollection.Instance.Single();
        Assert.Equal(new object[] { "home", "localhost", 2121 }, new object[] { site.Name, site.Host, site.Port });
    }

    [Fact]
    public void EditConnectionWithoutNameShowsErrorAndSavesNothing()
    {
        string dir = StandIns.TempDir();
        EditConnection dialog = new EditConnection(dir, new Site());
        // Only the Name box is cleared; the name check throws before the port is read.
        using (Answer(""))
            dialog.ShowDialog();
        Assert.True(dialog.Error);
        Assert.Empty(Directory.GetFiles(dir));
    }

    [Fact]
    public void RegisterAddsTheShellHandlerAndUnRegisterRemovesIt()
    {
        string key = @"CLSID\{6EC97137-BE18-44b9-BB5B-92240A8D3481}\shellex\ContextMenuHandlers\" + typeof(Menu).FullName;
        Menu.Register(typeof(Menu));
        using (RegistryKey handler = Registry.ClassesRoot.OpenSubKey(key))
            Assert.Equal("{1301926a-08f2-43e8-a0ba-c73caf4a4c82}", handler.GetValue(null));
        Menu.UnRegister(typeof(Menu));
        Assert.Null(Registry.ClassesRoot.OpenSubKey(key));
    }
}
