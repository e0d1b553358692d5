/*
 * Wraps a raw window handle as an IWin32Window, usable as a Windows Forms dialog owner.
 */
using System;
using System.Windows.Forms;

namespace Utils
{
    public class Win32Window : IWin32Window
    {
        public Win32Window(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle
        {
            get;
            private set;
        }
    }
}
