using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using WinApi.User32;

namespace UI
{
    /// <summary>
    /// Window API helpers of the library. The calls go through the WinApi package's User32Methods.
    /// </summary>
    public static class Win32
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Names of the window messages the library handles, for debug output.
        /// </summary>
        public static Dictionary<int, string> MessageList = new Dictionary<int, string>()
        {
            { 0x000D, "WM_GETTEXT" },
            { 0x000E, "WM_GETTEXTLENGTH" },
            { 0x0014, "WM_ERASEBKGND" },
            { 0x0083, "WM_NCCALCSIZE" },
            { 0x0084, "WM_NCHITTEST" },
            { 0x0085, "WM_NCPAINT" },
            { 0x0100, "WM_KEYDOWN" },
            { 0x0112, "WM_SYSCOMMAND" },
            { 0x0202, "WM_LBUTTONUP" },
            { 0x0204, "WM_RBUTTONDOWN" },
        };

        public static bool ReleaseCapture()
        {
            return User32Methods.ReleaseCapture();
        }

        public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            return User32Methods.SendMessage(hWnd, msg, wParam, lParam);
        }
    }
}
