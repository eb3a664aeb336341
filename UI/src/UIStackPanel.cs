/*
 * Container that paints a rounded background and border and lines up its UIControl children in one
 * row. Each such child is stretched to the inner height and placed by its Align: Left children are
 * packed from the left edge, all others from the right, with each child's Interval as spacing. The
 * row is laid out again whenever the size, padding or child list changes. Brushes and the border
 * pen are kept in fields and rebuilt when the colour or width behind them is set.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;


namespace UI
{
    /// <summary>
    /// System UIStackPanel
    /// </summary>
    [Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(IDesigner))]
    public class UIStackPanel : ContainerControl, IPanel
    {
        #region [UseEditorBG property]
        /// <summary>
        /// When UseBackColor is off, this picks UIConst.MainBrushDark20 over UIConst.BackBrush as
        /// the background fill.
        /// </summary>
        protected bool useEditorBG = false;
        /// <summary>[UseEditorBG property]</summary>
        /// <returns>result</returns>
        [Browsable(true),
        Category("Appearance")]
        public bool UseEditorBG
        {
            get { return this.useEditorBG; }
            set
            {
                this.useEditorBG = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The fill colour for brushBack; it takes effect only while UseBackColor is on.
        /// </summary>
        private Color color;
        /// <summary>
        /// Rebuilt whenever BorderColor or BorderWidth is set, and the old pen is disposed first.
        /// </summary>
        private Pen penBorder;
        private System.Drawing.Color borderColor;
        /// <summary>
        /// Created from Color in the setters; OnPaint falls back to BackColor only if no brush
        /// exists yet.
        /// </summary>
        private Brush brushBack;
        #endregion
        #region [ UseBackColor property]
        bool useBackColor = false;

        [Browsable(true),
        Category("Appearance")]
        public bool UseBackColor
        {
            get { return this.useBackColor; }
            set
            {
                this.useBackColor = value;
                // The brush is rebuilt only when this turns on; turning it off keeps the old
                // brush. Refresh repaints at once rather than waiting as Invalidate does.
                if (useBackColor)
                {
                    if(brushBack!=null)brushBack.Dispose();
                    brushBack = new SolidBrush(this.Color);
                }
                this.Refresh();
            }
        }
        #endregion
        #region [Color property]
        [Browsable(true),
        Category("Appearance")]
        public Color Color
        {
            get { return this.color; }
            set
            {
                this.color = value;
                // While UseBackColor is off, the new colour is only stored; it becomes the brush
                // the next time UseBackColor is set to true.
                if (useBackColor)
                {
                    if (brushBack != null) brushBack.Dispose();
                    brushBack = new SolidBrush(this.Color);
                }
                this.Refresh();
            }
        }
        #endregion
        #region [BorderColor property]
        [Browsable(true),
        Category("Appearance")]
        public Color BorderColor
        {
            get { return this.borderColor; }
            set
            {
                this.borderColor = value;      
                if (penBorder!=null) penBorder.Dispose();
                // The pen always pairs the current colour with the current borderWidth, so either
                // setter can rebuild it.
                this.penBorder = new Pen(borderColor, borderWidth);
                this.Invalidate();
            }
        }
        #endregion
        /////////////////////////////////////////////////////////////////////
        #region [Radius property]
        private int radius = 5;

        [Browsable(true)]
        [Category("Appearance")]
        public int Radius
        {
            get { return this.radius; }
            // Used as the corner radius for both the background fill and the border in OnPaint; no
            // range check is made.
            set { this.radius = value; this.Invalidate(); }
        }
        #endregion
        /////////////////////////////////////////////////////////////////////
        #region [BorderWidth property]
        [Browsable(true)]
        [Category("Appearance")]
        public float BorderWidth
        {
            get { return this.borderWidth; }
            set { this.borderWidth = value;
                if (penBorder != null) penBorder.Dispose();
                this.penBorder = new Pen(borderColor, borderWidth); this.Invalidate(); }
        }
        #endregion
        /////////////////////////////////////////////////////////////////////
        #region Fields
        private float borderWidth = 1.7f;
        #endregion
        /////////////////////////////////////////////////////////////////////

        #region [Constructor]
        /// <summary>
        /// SkinPanel Constructor.
        /// </summary>
        public UIStackPanel()
        {
            this.DoubleBuffered = true;            
            
            // Set before the pen is made below, because the pen takes its colour from this field.
            borderColor = UIConst.HLColor;
            
            this.BackColor=UIConst.MainColor;

            // UserPaint with AllPaintingInWmPaint leaves all drawing to OnPaint; the empty
            // OnPaintBackground below pairs with this.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer, true);
            // Made here so OnPaint has a border pen even if BorderColor and BorderWidth are never
            // set.
            penBorder = new Pen(borderColor, borderWidth);
            Width = 100;
            Height = 100;
        }
        /// <summary>
        /// GetType<BR></BR>
        /// Opcional. Returns a System.String containing the name of the System.Object.
        /// </summary>
        /// <returns>Name of object.</returns>
        public override string ToString()
        {
            // For example, Name "panel1" gives "panel1(UI.UIStackPanel)".
            return this.Name + "(" + this.GetType().ToString() + ")";
        }
        #endregion
        /////////////////////////////////////////////////////////////////////
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Skipped in the designer, so the composited style applies only at run time.
                if (!this.DesignMode)
                {
                    cp.ExStyle |= 0x02000000; // Turn on WS_EX_COMPOSITED 
                }
                return cp;
            }
        }
        /// <summary>
        /// Left empty because OnPaint fills the background itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }
        /////////////////////////////////////////////////////////////////////

        #region [OnSizeChanged()]
        /// <summary>
        /// OnSizeChanged()
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            this.UpdateControlPos();
        }
        #endregion
        #region OnPaddingChanged

        protected override void OnPaddingChanged(EventArgs e)
        {
            base.OnPaddingChanged(e);
            UpdateControlPos();
        }

        #endregion
        #region OnControlAdded

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            UpdateControlPos();
        }

        #endregion
        #region OnControlRemoved

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            UpdateControlPos();
        }

        #endregion
        public void UpdateControlPos()
        {
            // A zero-size panel skips layout entirely, so children keep their positions until a
            // later size change.
            if (this.Width > 0 && this.Height > 0)
            {
                // The inner edges sit at the integer part of borderWidth plus 1 plus padding; with
                // the default 1.7 and no padding, both left and right start at 2.
                int left = (int)borderWidth + 1 + this.Padding.Left;
                int right = (int)borderWidth + 1 + this.Padding.Right;

                // Walks Controls from the last entry to the first, so the last entry takes the
                // outermost slot on its side; children that are not UIControl are not moved.
                for (var i = this.Controls.Count - 1; i >= 0; i--)
                {
                    if (this.Controls[i] is UIControl)
                    {
                        var u = (UIControl)this.Controls[i];

                        u.Top = (int)borderWidth + 1 + this.Padding.Top;
                        // The bottom margin mirrors the top, so Padding.Bottom has no effect. For
                        // example, Height 40, borderWidth 1.7 and Padding.Top 0 give Top 2 and
                        // height 40 - 3 - 4 = 33.
                        u.Height = this.Height - (int)(borderWidth * 2f) - u.Top * 2;

                        if (u.Align == TabAlignment.Left)
                        {
                            // Interval is added as a gap before each child; with left 2, Interval
                            // 4 and Width 50, the child sits at 6 and the next one starts from 56
                            // + 4 = 60.
                            u.Left = left + u.Interval;
                            left += u.Width + u.Interval;
                        }
                        else
                        {
                            // Any Align other than Left packs from the right; with Width 200,
                            // right 2, child width 50 and Interval 4, the child sits at 144 and
                            // right becomes 56.
                            u.Left = this.Width - u.Width - right - u.Interval;
                            right += u.Width + u.Interval;
                        }
                    }
                }                
            }
        }
        #region [OnPaint()]
        protected override void OnPaint(PaintEventArgs e)
        {
            // The background choice goes in priority order: the Color brush, then the editor
            // brush, then UIConst.BackBrush, each drawn inset 2 px with Width - 5 by Height - 5.
            if (UseBackColor)
            {             
                if (brushBack == null) brushBack = new SolidBrush(this.BackColor);
                GR.FillRoundRectangle(e.Graphics, brushBack, 2, 2, this.Width - 5, this.Height - 5, radius);
            }
            else            
                if (useEditorBG)
                    GR.FillRoundRectangle(e.Graphics, UIConst.MainBrushDark20, 2, 2, this.Width - 5, this.Height - 5, radius);
                else
                    GR.FillRoundRectangle(e.Graphics, UIConst.BackBrush, 2, 2, this.Width - 5, this.Height - 5, radius);
            
            if (UseBorder)
            {
                // Smoothing is raised only for the border outline and stays set on this Graphics
                // for the rest of the paint.
                if (e.Graphics.SmoothingMode != System.Drawing.Drawing2D.SmoothingMode.HighQuality) 
                    e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                GR.DrawRoundRectangle(e.Graphics, penBorder, 1, 0, this.Width - 2, this.Height - 1, radius);
            }
        }
        #endregion

        /// <summary>
        /// A public field, not a property, so changing it does not repaint; call Invalidate
        /// afterwards.
        /// </summary>
        public bool UseBorder = true;

        /// <summary>
        /// The IPanel members forward to the Control's own size, position and Invalidate.
        /// </summary>
        int IPanel.Width { get => this.Width; set => this.Width = value; }
        int IPanel.Height { get => this.Height; set => this.Height = value; }
        int IPanel.Top { get => this.Top; set => this.Top = value; }
        int IPanel.Left { get => this.Left; set => this.Left = value; }

        void IPanel.Invalidate() => this.Invalidate();
    }
}
