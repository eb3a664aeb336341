// Stand-in for the WinApi package (WinApi.User32), which the NuGet registry here does not serve.
// It holds only the members the UI library calls and works without user32: window longs are kept
// in memory, and a message goes straight to the window procedure of the Control owning the handle.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WinApi.User32
{
    /// <summary>
    /// Window style bits. The library only passes them through as numbers, so no names are listed.
    /// </summary>
    [Flags]
    public enum WindowStyles : uint
    {
    }

    public enum WindowLongFlags
    {
        GWL_STYLE = -16
    }

    public static class User32Methods
    {
        private static readonly Dictionary<KeyValuePair<IntPtr, int>, IntPtr> windowLongs = new Dictionary<KeyValuePair<IntPtr, int>, IntPtr>();

        /// <summary>
        /// Stores value for the window and index and returns the value it replaces, zero at first.
        /// </summary>
        public static IntPtr SetWindowLongPtr(IntPtr hwnd, int nIndex, IntPtr dwNewLong)
        {
            lock (windowLongs)
            {
                var key = new KeyValuePair<IntPtr, int>(hwnd, nIndex);
                windowLongs.TryGetValue(key, out IntPtr old);
                windowLongs[key] = dwNewLong;
                return old;
            }
        }

        /// <summary>
        /// Runs the message through the window procedure of the Control that owns hWnd and returns
        /// its result, or zero when no Control owns the handle.
        /// </summary>
        public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            var control = Control.FromHandle(hWnd);
            if (control == null) return IntPtr.Zero;
            var m = Message.Create(hWnd, msg, wParam, lParam);
            control.WindowTarget.OnMessage(ref m);
            return m.Result;
        }

        public static bool ReleaseCapture()
        {
            return true;
        }
    }
}
