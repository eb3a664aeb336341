/*
 * Wraps a standard TextBox with no border inside a custom control that paints its own rounded
 * background and outline. The inner box sits 4 px from the left and 3 px from the top, and it
 * stretches with the control's width, so the painted frame shows around it. Text, MultiLine,
 * PasswordChar and ReadOnly read and write the inner box directly and keep no state of their own.
 * Only the border colour and its pen are stored here.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace UI
{
    /// <summary>
    /// A borderless TextBox on a rounded edit background. Text and the edit options pass straight
    /// to TextControl.
    /// </summary>
    public class UITextBox : UIControl
    {
        public TextBox TextControl = new TextBox();

        public string DefaultText { get; set; }

        public bool Selectable { get; set; }

        Color borderColor = UIConst.BorderColor;
        /// <summary>
        /// The BorderColor setter disposes this pen before it makes a new one from the new colour,
        /// so each control holds one border pen.
        /// </summary>
        private Pen borderPen = new Pen(UIConst.BorderColor);

        [Browsable(true)]
        [Category("Appearance")]
        public Color BorderColor
        {
            get { return borderColor; }
            set
            {
                borderColor = value;
                if (borderPen != null) borderPen.Dispose();
                borderPen = new Pen(borderColor);
                Invalidate();
            }
        }

        public override string Text
        {
            get { return TextControl.Text; }
            set { TextControl.Text = value; }
        }

        public bool MultiLine
        {
            get { return TextControl.Multiline; }
            set { TextControl.Multiline = value; }
        }

        public char PasswordChar
        {
            get { return TextControl.PasswordChar; }
            set { TextControl.PasswordChar = value; }
        }

        public bool ReadOnly
        {
            get { return TextControl.ReadOnly; }
            set { TextControl.ReadOnly = value; }
        }

        public UITextBox()
        {
            Width = 120;
            Height = 21;
            TextControl.BorderStyle = BorderStyle.None;
            TextControl.BackColor = UIConst.BackEditColor;
            TextControl.ForeColor = UIConst.TextColor;
            TextControl.Location = new Point(4, 3);
            // Width minus 8 leaves 4 px on each side. The Right anchor then keeps that right
            // margin when the control is resized.
            TextControl.Width = Width - 8;
            TextControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(TextControl);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (e.Graphics.SmoothingMode != System.Drawing.Drawing2D.SmoothingMode.HighQuality)
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            // The background is filled first and the outline is drawn over it. Both start at (1,1)
            // and use a corner radius of 3.
            GR.FillRoundRectangle(e.Graphics, UIConst.BackEditBrush, 1, 1, Width - 4, Height - 2, 3);
            GR.DrawRoundRectangle(e.Graphics, borderPen, 1, 1, Width - 3, Height - 3, 3);
        }
    }
}
