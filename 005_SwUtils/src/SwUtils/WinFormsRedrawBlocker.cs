/*
 * Stops a window from repainting while it lives by sending WM_SETREDRAW with 0 on construction and
 * with 1 on Dispose, so it is meant to wrap work in a using block. The window is given as either a
 * raw handle or a WinForms control.
 */
using SwUtils;
using System;
using System.Windows.Forms;
using Utils;

namespace SwUtils
{
    class WinFormsRedrawBlocker : IDisposable
    {
        /// <summary>
        /// The Windows WM_SETREDRAW message number.
        /// </summary>
        private const int WM_SETREDRAW = 11;

        private Control mControl;
        private IntPtr? mHandle;

        /// <summary>
        /// A handle given to the constructor wins, even IntPtr.Zero. Otherwise the control's handle
        /// is read through Invoke, which runs on the control's UI thread and waits for the result.
        /// With neither set, it logs and throws.
        /// </summary>
        private IntPtr Handle
        {
            get
            {
                if (mHandle != null)
                {
                    return (IntPtr)mHandle;
                }
                else if (mControl != null)
                {
                    IntPtr handle = IntPtr.Zero;
                    mControl.Invoke(new Action(() => handle = mControl.Handle));
                    return handle;
                }
                else
                {
                    Log.Trace("WinFormsRedrawBlocker is not initialized properly");
                    throw new Exception("WinFormsRedrawBlocker is not initialized properly");
                }
            }
        }

        public WinFormsRedrawBlocker(Control control)
        {
            this.mControl = control;
            this.SuspendDrawing();
        }

        public WinFormsRedrawBlocker(IntPtr handle)
        {
            this.mHandle = handle;
            this.SuspendDrawing();
        }

        private void SuspendDrawing()
        {
            WinAPI.SendMessage(Handle, WM_SETREDRAW, 0, 0);
        }

        private void ResumeDrawing()
        {
            WinAPI.SendMessage(Handle, WM_SETREDRAW, 1, 0);
        }

        /// <summary>
        /// Only turns drawing back on; it does not ask the window to repaint.
        /// </summary>
        public void Dispose()
        {
            this.ResumeDrawing();
        }
    }
}
