/*
 * A thin drag bar that resizes one neighbouring panel while the mouse is held down on it. Mouse
 * down starts a drag, each mouse move changes the panel's size by the cursor's offset inside the
 * bar, and mouse up ends the drag and raises OnChanged. The four side panels are checked in a
 * fixed order, and only the first one that is set is resized. The bar paints itself in its
 * parent's background colour.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace UI
{
    public class UISplitter : Control
    {
        /// <summary>
        /// Raised on every mouse up, even when the mouse did not move.
        /// </summary>
        public System.Action OnChanged;
        /// <summary>
        /// Set by mouse down and cleared by mouse up, so moves resize only while a button is held.
        /// </summary>
        private bool useMove = false;

        [Browsable(true), Category("Appearance")]
        public IPanel LeftPanel { get; set; }

        [Browsable(true), Category("Appearance")]
        public IPanel TopPanel { get; set; }

        [Browsable(true), Category("Appearance")]
        public IPanel RightPanel { get; set; }

        [Browsable(true), Category("Appearance")]
        public IPanel BottomPanel { get; set; }

        [Browsable(true), Category("Appearance")]
        public IPanel CenterPanel { get; set; }

        public UISplitter()
        {
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams param = base.CreateParams;
                if (!this.DesignMode)
                {
                    param.ExStyle |= 0x02000000;
                }
                return param;
            }
        }

        protected override void OnParentBackgroundImageChanged(EventArgs e)
        {

        }


        protected override void OnMouseUp(MouseEventArgs e)
        {
            useMove = false;
            base.OnMouseUp(e);
            OnChanged?.Invoke();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // Left or right panels take priority over top and bottom when choosing the cursor.
            if (this.LeftPanel != null || this.RightPanel != null)
            {
                this.Cursor = Cursors.VSplit;
            }
            else if (this.TopPanel != null || this.BottomPanel != null)
            {
                this.Cursor = Cursors.HSplit;
            }
            else this.Cursor = Cursors.Default;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            useMove = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // e.X and e.Y are measured inside the bar. A cursor 5 px right of the bar's left edge
            // adds 5 to LeftPanel.Width. Right and bottom panels lose that amount because they
            // grow the other way.
            if (useMove)
                if (this.LeftPanel != null)
                {
                    this.LeftPanel.Width += e.X;
                }
                else if (this.RightPanel != null)
                {
                    this.RightPanel.Width -= e.X;
                }
                else if (this.TopPanel != null)
                {
                    this.TopPanel.Height += e.Y;
                }
                else if (this.BottomPanel != null)
                {
                    this.BottomPanel.Height -= e.Y;
                }

            // Runs on every move, even when no drag is in progress.
            if (this.CenterPanel != null)
            {
                this.CenterPanel.Invalidate();
            }
        }

        /// <summary>
        /// Left empty because OnPaint fills the whole client area itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // With no parent, nothing is drawn.
            if(this.Parent != null)
            {
                using (SolidBrush b = new SolidBrush(this.Parent.BackColor))
                {
                    e.Graphics.FillRectangle(b, ClientRectangle);
                }
            }
        }
    }
}
