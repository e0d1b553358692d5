/*
 * Declares two user32 calls through P/Invoke, with a RECT laid out sequentially so its four ints
 * match the native window rectangle that GetWindowRect fills.
 */
using System;
using System.Runtime.InteropServices;

namespace Utils
{
    /// <summary>The few user32 calls the client makes.</summary>
    public static class WinAPI
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            /// <summary>
            /// The centre uses integer division, so halves truncate: Left 0 and Right 5 give X 2.
            /// </summary>
            public System.Drawing.Point Center => new System.Drawing.Point(Left + (Right - Left) / 2, Top + (Bottom - Top) / 2);
        }

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(HandleRef hWnd, ref RECT rect);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
    }
}
