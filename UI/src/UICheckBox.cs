/*
 * A hand-painted check box control that shows either a pair of user images, with greyed copies
 * when disabled, or a small rounded box with a built-in checker mark, followed by optional text
 * with a shadow. A left mouse press on an enabled box that is not read-only goes through
 * PerformClick, which flips Checked and then calls both callbacks; setting Checked directly only
 * repaints. The brushes and border pen are cached in fields and rebuilt when their colour changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace UI
{
    public class UICheckBox : UIControl
    {
        private bool isChecked;

        [Browsable(true), Category("Appearance")]
        public Image YesImage { get; set; }

        [Browsable(true), Category("Appearance")]
        public Image NoImage { get; set; }

        [Browsable(true), Category("Appearance")]
        public ECheckAlign CheckAlign { get; set; }

        [Browsable(true), Category("Appearance")]
        public Image YesImageDis { get; set; }

        [Browsable(true), Category("Appearance")]
        public Image NoImageDis { get; set; }

        /////

        public Action OnCheckChanged; //On Click
        /// <summary>
        /// Both callbacks run after Checked has already changed: the first takes no arguments, and
        /// the second receives the box itself.
        /// </summary>
        public Action<UICheckBox> OnCheckBoxChanged; //On Click

        public bool Checked
        {
            get => isChecked;

            set
            {
                isChecked = value;
                Invalidate();
            }
        }

        /////Draw

        private Color borderColor = UIConst.ColorBorder;

        [Browsable(true), Category("Appearance")]
        public Color BorderColor
        {
            get => borderColor;

            set
            {
                borderColor = value;
                // The previous pen is disposed before its replacement is made, so repeated colour
                // changes do not pile up pens.
                if (borderPen != null)
                    borderPen.Dispose();
                borderPen = new Pen(borderColor);
                Invalidate();
            }
        }

        private Pen borderPen = new Pen(UIConst.ColorBorder);

        //

        public void PerformClick()
        {
            Checked = !isChecked;
            OnCheckChanged?.Invoke();
            OnCheckBoxChanged?.Invoke(this);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // ReadOnly blocks only mouse toggling; PerformClick and the Checked setter still work
            // from code.
            if (e.Button == MouseButtons.Left && !ReadOnly && Enabled)
            {
                PerformClick();
            }
        }

        public bool ReadOnly;


        /////////
        public UICheckBox()
        {
            // A height of 16 places the default 14-pixel box, when centred, at (16 - 14) / 2 = 1.
            Width = 108;
            Height = 16;

            ForeColor = UIConst.TextColor;
            BackColor = UIConst.MainColor;
        }

        private SolidBrush textBrush;
        private SolidBrush bgBrush;


        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            //Change Text Color
            textBrush?.Dispose();
            // Set to null so that the next paint builds a brush in the new colour.
            textBrush = null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (bgBrush == null || bgBrush.Color != BackColor)
            {
                bgBrush?.Dispose();
                bgBrush = new SolidBrush(BackColor);
            }

            e.Graphics.FillRectangle(bgBrush, ClientRectangle);

            // Center alignment centres the box vertically; any other CheckAlign value puts it at
            // the top.
            var y = CheckAlign == ECheckAlign.Center ? (Height - 14) / 2 : 0;

            if (YesImage != null && NoImage != null)
            {
                // With images, centring uses YesImage's height for both images.
                y = CheckAlign == ECheckAlign.Center ? (Height - YesImage.Height) / 2 : 0;

                if (Enabled)
                    e.Graphics.DrawImage(Checked ? YesImage : NoImage, new Point(0, y));
                else
                {
                    // The greyed images are made on the first disabled paint and stored in the
                    // public properties. Later changes to YesImage or NoImage therefore keep the
                    // old greyed copies unless these properties are reset to null.
                    if (YesImageDis == null)
                        YesImageDis = ToolStripRenderer.CreateDisabledImage(YesImage);

                    if (NoImageDis == null)
                        NoImageDis = ToolStripRenderer.CreateDisabledImage(NoImage);

                    e.Graphics.DrawImage(Checked ? YesImageDis : NoImageDis, new Point(0, y));
                }
            }
            else
            {
                // The default box is 14x14 at x 1 with corner radius 2, filled and then outlined;
                // the checker resource is drawn over it at 0,y.
                GR.FillRoundRectangle(e.Graphics, UIConst.MainBrushDark5, 1, y + 1, 14, 14, 2);
                GR.DrawRoundRectangle(e.Graphics, borderPen, 1, y + 1, 14, 14, 2);

                if (Checked)
                    e.Graphics.DrawImage(
                        Enabled ?
                        UI.Properties.Resources.checker16 :
                        UI.Properties.Resources.checker16_Dis,
                        new Point(0, y)
                    );
            }

            if (!string.IsNullOrEmpty(Text)) //Draw Text
            {
                if (textBrush == null || textBrush.Color != ForeColor)
                    textBrush = new SolidBrush(ForeColor);

                if (e.Graphics.TextRenderingHint != System.Drawing.Text.TextRenderingHint.ClearTypeGridFit)
                    e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

                var rc = ClientRectangle;
                // Text starts at x 18, to the right of the default box, and takes the remaining
                // width.
                rc.X = 18;
                rc.Y = 1;
                rc.Width = rc.Width - 18;

                // A shadow pass is drawn first, in the rectangle from UIConst.Add(rc, 1), and the
                // real text goes over it. Disabled text uses UIConst.TextBrushDark100 instead of
                // the fore-colour brush.
                e.Graphics.DrawString(Text, Font, UIConst.BrushTextShadow, UIConst.Add(rc, 1), UIConst.RBStringFormat);
                e.Graphics.DrawString(Text, Font, Enabled ? textBrush : UIConst.TextBrushDark100, rc, UIConst.RBStringFormat);
            }
        }
    }
}
