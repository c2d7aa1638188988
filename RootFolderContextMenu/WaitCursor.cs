using System;
using System.Windows.Forms;

namespace Veltario.Ftp.GUI
{
    /// <summary>
    /// Shows the wait cursor until disposed, then puts the previous cursor back.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor previous = Cursor.Current;

        public WaitCursor()
        {
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = previous;
        }
    }
}
