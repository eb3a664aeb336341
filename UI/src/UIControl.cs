using System;
using System.Drawing;
using System.Windows.Forms;
using WinApi.User32;
namespace UI
{
    /// <summary>
    /// Base for custom-drawn controls. It paints opaquely with double buffering, and Align and
    /// Interval drive UIStackPanel's layout.
    /// </summary>
    public class UIControl : Control
    {
        public bool IsDesigning;
        TabAlignment align = System.Windows.Forms.TabAlignment.Left;
        int interval = 4;
        /// <summary>
        /// 排列方式
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public TabAlignment Align { get => align; set { align = value; Invalidate(); if (Parent != null && Parent is UIStackPanel) ((UIStackPanel)Parent).UpdateControlPos(); } }
        /// <summary>
        /// 控件间距
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public int Interval { get => interval; set { interval = value; Invalidate(); if (Parent != null && Parent is UIStackPanel) ((UIStackPanel)Parent).UpdateControlPos(); } }

        /// <summary>
        /// Replaces the whole GWL_STYLE value, not individual bits, and returns the previous style.
        /// Reading Handle creates the window if it has none.
        /// </summary>
        public WindowStyles SetStyle(WindowStyles styles)
        {
            return (WindowStyles)(int)SetParam(WindowLongFlags.GWL_STYLE, new IntPtr((int)styles));
        }
        public IntPtr SetParam(WindowLongFlags index, IntPtr value)
        {
            return User32Methods.SetWindowLongPtr(Handle, (int)index, value);
        }

        protected UIControl()
        {
            // Opaque with AllPaintingInWmPaint means no background erase pass. Together with the
            // empty OnPaintBackground, OnPaint must cover every pixel or stale content remains.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.CacheText | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
        }
        //有效减少闪屏
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        SolidBrush bgBrush = null;
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Windows takes a null caption as none; Mono's X11 driver needs a string.
                if (cp.Caption == null) cp.Caption = "";
                // Composited drawing is skipped in the designer.
                if (!this.DesignMode)
                cp.ExStyle |= 0x02000000; //WS_EX_COMPOSITED
                return cp;
            }
        }
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (this.DesignMode)
            {
                base.WndProc(ref m);
                return;
            }
            switch (m.Msg)
            {
                // 0x0014 is WM_ERASEBKGND and 0x0083 WM_NCCALCSIZE. Returning 1 without calling
                // base suppresses each. Outside design mode this also drops any non-client border,
                // so WM_NCPAINT has nothing to paint; it goes on to base, without which Mono never
                // repaints an uncovered control.
                case 0x0014://消除背景，防止背景重绘
                case 0x0083:
                    m.Result = (IntPtr)0x01;
                    return;
            }
            base.WndProc(ref m);
        }
        protected override void OnPaint(PaintEventArgs e)
        {

            // The brush is cached and rebuilt only when BackColor has changed.
            if (bgBrush == null || bgBrush.Color != BackColor)
            {
                bgBrush?.Dispose();
                bgBrush = new SolidBrush(BackColor);
            }
            e.Graphics.FillRectangle(bgBrush, ClientRectangle);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing) bgBrush?.Dispose();
            base.Dispose(disposing);
        }
    }
}
