/*
 * Loads a Win32 cursor from a cursor file through user32's LoadCursorFromFile and wraps the handle
 * in a WinForms Cursor, returning null instead of throwing when loading fails.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TelnoNo.UI
{
    /// <summary>
    /// Summary description for CursorFactory.
    /// </summary>
    public class CursorFactory
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadCursorFromFile(string str);

        public static Cursor Create(string filename)
        {
            IntPtr hCursor;
            Cursor cur = null;
            
            try 
            {
                hCursor = LoadCursorFromFile(filename);
                // A zero handle means the file could not be loaded; the exception thrown here is
                // caught below, so callers get null.
                if (!IntPtr.Zero.Equals(hCursor))
                {
                    cur = new Cursor(hCursor);
                }
                else
                {
                    throw new ApplicationException("Could not create cursor from file "+filename);
                }
            }
            catch(Exception)
            {
            }

            return cur;
        }

    }
}
