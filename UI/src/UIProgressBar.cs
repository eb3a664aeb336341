using System;
using System.Drawing;
using System.Windows.Forms;

namespace UI
{
    ///<summary>ProgressBar</summary>
    public class UIProgressBar : UIControl
    {
        #region Fields
        private Rectangle barRect;
        private System.Drawing.SolidBrush barBrush=null;
        private System.Drawing.SolidBrush bgBrush = null;

        private int maximum = 100;  // max
        private int val = 0;        // current value
        private bool vertical = false;
        private System.Drawing.Color foreColor = System.Drawing.Color.SeaGreen;
        private System.Drawing.Color backColor = Color.FromArgb(40,40,46);

        #endregion

        public UIProgressBar()
        {
            this.DoubleBuffered = true;

            barRect = new Rectangle();

            // vertical is still false here, so only the horizontal branch runs. OnSizeChanged
            // keeps the bar's cross size in step with the control afterwards.
            if (vertical)
                barRect.Width = Width;
            else
            {
                barRect.Height = Height;
                barRect.X = 0;
                barRect.Width = 0;
            }

            this.SetStyle(
                ControlStyles.UserPaint |           // общий фон рисуем сами
                ControlStyles.AllPaintingInWmPaint |// WndProc вызывает только OnPaint
                ControlStyles.DoubleBuffer |
                ControlStyles.OptimizedDoubleBuffer,// двойная буферизация
                true);
        }


        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public int Maximum
        {
            get
            {
                return this.maximum;
            }
            set
            {
                // Lowering Maximum pulls the current value down to it. Nothing else checks the
                // range, so zero or negative maxima can be set.
                this.maximum = value;
            
                if (this.val > this.maximum)
                    this.val = this.maximum;

            }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public int Value
        {
            get
            {
                return this.val;
            }
            // Only the upper bound is enforced; negative values are stored as given.
            set
            {
                // Ограничиваем величину переменной val
                // с иключением рекурсии (повторного вызова)
                if (value > this.maximum)
                    this.val = this.maximum;
                else
                    this.val = value;
                // Определяем графический прогресс
                this.Invalidate();
            }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public bool Vertical
        {
            get
            {
                return this.vertical;
            }
            set
            {
                this.vertical = value;
                // The bar takes the control's cross size at once, as OnSizeChanged keeps it.
                this.barRect = vertical ? new Rectangle(0, 0, Width, 0) : new Rectangle(0, 0, 0, Height);
                this.Invalidate();
            }
        }

        #region override

        public override Color BackColor
        {
            get
            {
                // Color.Empty means the parent's BackColor is shown.
                if (backColor == Color.Empty)
                    return this.Parent.BackColor;
                else
                    return backColor;
            }
            set
            {
                this.backColor = value;
                if(this.bgBrush!=null) this.bgBrush.Dispose();
                // Made again on paint from BackColor, which gives the parent's colour for Empty.
                this.bgBrush = null;
            }
        }
        public override Color ForeColor
        {
            get
            {
                return foreColor;
            }

            set
            {
                this.foreColor = value;
                if (barBrush!=null) barBrush.Dispose();
                barBrush = new System.Drawing.SolidBrush(foreColor);
            }
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            if (vertical)
                barRect.Width = Width;
            else
                barRect.Height = Height;
        }
        /// <summary>
        /// OnPaint fills the whole client area itself, so the background pass is skipped.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Style |= 0x04; 
                // The composited style is left off while in the designer.
                if (!this.DesignMode)
                {
                    cp.ExStyle |= 0x02000000; // Turn on WS_EX_COMPOSITED 
                }
                return cp;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Each brush is created here from the current colour when it is null: barBrush until
            // ForeColor is set, bgBrush until the first paint and after each BackColor change.
            if (bgBrush == null)
                bgBrush = new System.Drawing.SolidBrush(this.BackColor);
            
            e.Graphics.FillRectangle(bgBrush, this.ClientRectangle);

            if (barBrush == null)
                barBrush = new System.Drawing.SolidBrush(this.ForeColor);
           

            if (this.vertical)
            {
                // The bar grows up from the bottom, and a maximum of zero or less gives no bar.
                // Example: val 25, maximum 100 and Height 80 give a 20 px bar at Y 60.
                this.barRect.Height = maximum > 0 ? (this.val * this.Height) / this.maximum : 0;
                this.barRect.Y = this.Height - this.barRect.Height;
            }
            else  // This is a horizontal progress bar
            {
                if (maximum>0)
                {
                    this.barRect.X = 0;
                    // Widened to long so val * Width cannot overflow int, e.g. 30,000,000 * 100.
                    // Example: val 30, maximum 120 and Width 200 give 50 px. The result is capped
                    // at Width.
                    long v = this.val;
                    int w = (int)((v * this.Width) / this.maximum);
                    if (w > this.Width) w = this.Width;
                    this.barRect.Width = w;
                }
                else this.barRect.Width = 0;

            }

            // draw bar
            e.Graphics.FillRectangle(barBrush, this.barRect);

            // draw border
            var r = this.ClientRectangle;
            // DrawRectangle covers Width+1 by Height+1 pixels, so the outline is shrunk by one to
            // stay inside the client area.
            r.Width -= 1;
            r.Height -= 1;
            e.Graphics.DrawRectangle(Pens.Gray, r);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                barBrush?.Dispose();
                bgBrush?.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
