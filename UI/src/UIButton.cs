/*
 * Draws a rounded, gradient-filled push button with an optional icon and offset text, switching
 * among a normal look, an up look (hover or Selected) and a pressed look. The mouse handlers only
 * flip the hover, down and afterClick flags and repaint; OnPaint reads those flags to pick drawUp,
 * drawDown or drawNormal, then draws the text and the icon. The gradient brushes are bound to the
 * client rectangle, so RefreshBrush rebuilds them and the rounded clip region when the size or
 * parent changes, skipping zero-sized states. A left press raises Click at once, and a grayscale
 * copy of the icon is kept for the disabled look.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace UI
{
    public class UIButton : UIControl
    {
        Image icon;
        /// <summary>
        /// Corner radius used by every painted shape and by the clip region built in updateRegion.
        /// </summary>
        int roundRad = 5;
        bool useBackColor = false;
        Color textColor = UIConst.TextColor;

        bool selected;
        int iconX;
        int iconY;
        int textX;
        int textY;
        bool needClick;

        public bool DrawFocus;

        public Pen FramePen = UIConst.ValidPen;
        public Color HLColor = UIConst.HLColor;

        bool showFrame;
        int sizeDelta = 3;

        /// <summary>
        /// Builds the disabled icon: each pixel becomes gray with luminance 0.3R + 0.59G + 0.11B,
        /// truncated, and its alpha is lowered by 100 but not below 0. For example, (R200, G100,
        /// B50, A255) gives gray 124 with alpha 155, and a pixel with alpha 100 or less becomes
        /// fully transparent. The caller owns the returned bitmap; the temporary copy is disposed
        /// here.
        /// </summary>
        private Bitmap toGrayScale(Image img)
        {
            Bitmap source = new Bitmap(img);
            Bitmap gray = new Bitmap(source.Width, source.Height);
            for (int x = 0; x < source.Width; x++)
            {
                for (int y = 0; y < source.Height; y++)
                {
                    Color c = source.GetPixel(x, y);
                    int r = (int)(c.R * .3 + c.G * .59 + c.B * .11);
                    byte alpha = (byte)(c.A - 100 < 0 ? 0 : c.A - 100);
                    Color nc = Color.FromArgb(alpha, r, r, r);
                    gray.SetPixel(x, y, nc);
                }
            }
            source.Dispose();
            return gray;
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public Image Icon
        {
            get { return icon; }
            // Replacing the icon disposes the previous grayscale copy and derives a new one, so
            // disIcon follows the icon; null clears both.
            set
            {
                icon = value;
                disIcon?.Dispose();
                if (icon != null)
                {
                    disIcon = toGrayScale(icon);
                }
                else
                {
                    disIcon = null;
                }
                Invalidate();
            }
        }
        /// <summary>
        /// Selected gives the up look even without hover, unless the button is pressed.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public bool Selected
        {
            get { return selected; }
            set { selected = value; Invalidate(); }
        }

        /// <summary>
        /// IconX and IconY shift the icon from its centred position; TextX and TextY shift the text
        /// layout rectangle, which keeps the full client size.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public int IconX
        {
            get { return iconX; }
            set { iconX = value; Invalidate(); }
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public int IconY
        {
            get { return iconY; }
            set { iconY = value; Invalidate(); }
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public int TextX
        {
            get { return textX; }
            set { textX = value; Invalidate(); }
        }


        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public int TextY
        {
            get { return textY; }
            set { textY = value; Invalidate(); }
        }

        /// <summary>
        /// The painted outline uses the new radius on the next repaint, but the clip region is
        /// rebuilt only in RefreshBrush, after a resize or a parent change.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public int RoundRad { get => roundRad; set { roundRad = value; Invalidate(); } }


        /// <summary>
        /// When set, the parent's colour fills the control before the button shape is drawn;
        /// Refresh repaints at once.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public bool UseBackColor { get => useBackColor; set { useBackColor = value; Refresh(); } }
        /// <summary>
        /// NeedClick switches the outer frame to UIConst.ErrorPen, which takes precedence over
        /// ShowFrame and FramePen.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public bool NeedClick { get => needClick; set { needClick = value; Invalidate(); } }
        /// <summary>
        /// A TextColor other than UIConst.TextColor overrides the hover and focus text brushes;
        /// setting it back to UIConst.TextColor restores them.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public Color TextColor { get => textColor; set { textColor = value; Invalidate(); } }
        /// <summary>
        /// Kept in the base Control, so a change raises TextChanged and repaints.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public override string Text
        {
            get => base.Text;

            set => base.Text = value;
        }
        public bool ShowFrame { get => showFrame; set { showFrame = value; Invalidate(); } }

        /// <summary>
        /// Grayscale icon drawn while disabled; this control owns it and the Icon setter
        /// regenerates it.
        /// </summary>
        Image disIcon;
        /// <summary>
        /// Pointer state set by the mouse handlers; when painting, down wins over hover and
        /// Selected.
        /// </summary>
        bool hover;
        bool down;
        /// <summary>
        /// Brushes and pens for the three looks; each is bound to the client rectangle it was built
        /// with, so RefreshBrush replaces them rather than resizing them.
        /// </summary>
        LinearGradientBrush brushBGNormal;
        LinearGradientBrush brushBGNormalF;
        LinearGradientBrush brushBorderNormal;
        Pen penBorderNormal;
        LinearGradientBrush brushBGAfterClick;
        LinearGradientBrush brushBGDown;
        LinearGradientBrush brushBorderDown;
        Pen penBorderDown;
        LinearGradientBrush brushBGUp;
        LinearGradientBrush brushBorderUp;
        Pen penBorderUp;
        /// <summary>
        /// Created only for a custom TextColor; drawText rebuilds it when the colour changes.
        /// </summary>
        SolidBrush textBrush;
        /// <summary>
        /// Holds the parent's colour as captured by setBgBrush; a later change of the parent's
        /// colour shows only after the next RefreshBrush.
        /// </summary>
        SolidBrush bgBrush;
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            Invalidate();
        }
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }
        /// <summary>
        /// Entering clears afterClick, repaints synchronously with Refresh and Update, then queues
        /// one more Invalidate.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            afterClick = false;
            hover = true;
            Refresh();//双缓冲有残影
            Update();
            Invalidate();
        }
        /// <summary>
        /// Leaving also clears down, so moving off while pressed goes back to the normal look.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            afterClick = false;
            hover = false;
            down = false;
            Refresh();
            Update();
            Invalidate();
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only the left button presses; the down look is painted first, then Click is raised
            // through base.OnClick, so Click comes from the press rather than the release.
            if (e.Button == MouseButtons.Left)
            {
                afterClick = true;
                down = true;
                Refresh();
                Update();
                Invalidate();
                base.OnClick(e);
            }
        }
        /// <summary>
        /// Set on press and release and cleared on enter and leave; while it is set, drawNormal
        /// fills with brushBGAfterClick.
        /// </summary>
        bool afterClick;
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Release sets hover, so the up look follows the pressed look.
            base.OnMouseUp(e);
            afterClick = true;
            down = false;
            hover = true;
            Invalidate();
        }
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // LinearGradientBrush rejects an empty rectangle, so the rebuild waits until
            // OnClientSizeChanged sees a real size.
            if (Width == 0 || Height == 0)
            {
                return;
            }
            RefreshBrush();
        }

        /// <summary>
        /// A UIPanelBase parent supplies its Color property, any other parent its BackColor; with
        /// no parent the old brush is kept.
        /// </summary>
        private void setBgBrush()
        {
            if (Parent != null)
            {
                if (bgBrush != null)
                {
                    bgBrush.Dispose();
                }
                if (this.Parent is UIPanelBase)
                {
                    bgBrush = new SolidBrush(((UIPanelBase)this.Parent).Color);
                }
                else
                    bgBrush = new SolidBrush(Parent.BackColor);
            }

        }
        /// <summary>
        /// Clips the control to the rounded rectangle, so the square corners are neither painted
        /// nor receive mouse input.
        /// </summary>
        void updateRegion()
        {
            if (this.Region != null)
            {
                this.Region.Dispose();//释放原region
            }
            this.Region = new Region(GR.GetRoundedRect(ClientRectangle, roundRad));//重新设定不规则形状
        }

        /// <summary>
        /// Empty so that Control does not raise Click on release; OnMouseDown raises it on press
        /// instead.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
        }

        /// <summary>
        /// Disposes and recreates each cached brush and pen from the current client rectangle and
        /// the theme colours, then rebuilds the region. HLColor is read only here, so changing that
        /// public field shows only after this method runs.
        /// </summary>
        public void RefreshBrush()
        {
            if (brushBGNormal != null)
                brushBGNormal.Dispose();
            if (brushBGNormalF != null)
                brushBGNormalF.Dispose();
            if (brushBGAfterClick != null)
                brushBGAfterClick.Dispose();
            if (brushBorderNormal != null)
                brushBorderNormal.Dispose();
            if (penBorderNormal != null)
                penBorderNormal.Dispose();
            setBgBrush();

            brushBGNormal = new LinearGradientBrush(
                ClientRectangle,
                UIConst.MainColorLight20,
            UIConst.MainColorLight2,
                LinearGradientMode.Vertical);

            brushBGNormalF = new LinearGradientBrush(
                ClientRectangle,
                UIConst.MainColorLight40,
                UIConst.MainColorLight4,
                LinearGradientMode.Vertical);

            brushBorderNormal = new LinearGradientBrush(
                ClientRectangle,
                UIConst.MainColorLight50,
                UIConst.MainColorLight4,
                LinearGradientMode.ForwardDiagonal);

            penBorderNormal = new Pen(brushBorderNormal, 1);
            brushBGAfterClick = new LinearGradientBrush(
ClientRectangle,
UIConst.MainColorLight80,
UIConst.MainColorLight10,
LinearGradientMode.Vertical);

            //down//////////////////////////////////////////
            if (brushBGDown != null)
                brushBGDown.Dispose();
            if (brushBorderDown != null)
                brushBorderDown.Dispose();
            if (penBorderDown != null)
                penBorderDown.Dispose();

            // The pressed border reverses the normal border's gradient ends (Light4 to Light50
            // instead of Light50 to Light4).
            brushBGDown = new LinearGradientBrush(
                ClientRectangle,
                UIConst.MainColorDark10,
            UIConst.MainColorLight10,
                LinearGradientMode.Vertical);

            brushBorderDown = new LinearGradientBrush(
                ClientRectangle,
                UIConst.MainColorLight4,
                UIConst.MainColorLight50,
                LinearGradientMode.ForwardDiagonal);

            penBorderDown = new Pen(brushBorderDown, 1);
            //up//////////////////////////////////////////
            if (brushBGUp != null)
                brushBGUp.Dispose();
            if (brushBorderUp != null)
                brushBorderUp.Dispose();
            if (penBorderUp != null)
                penBorderUp.Dispose();

            brushBGUp = new LinearGradientBrush(
ClientRectangle,
UIConst.Add(HLColor, 20),
UIConst.HLColorDark120,
LinearGradientMode.Vertical);

            brushBorderUp = new LinearGradientBrush(
                ClientRectangle,
                UIConst.Add(HLColor, 40),
                UIConst.HLColorDark140,
                LinearGradientMode.Vertical);

            penBorderUp = new Pen(brushBorderUp, 1);
            updateRegion();
        }

        private void drawText(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // When disabled, only one pass is drawn, with TextBrushDark100 and no shadow.
            if (Enabled)
            {
                if (textColor != UIConst.TextColor)
                {
                    // Rebuilt only when the brush is missing or its colour differs, so repaints
                    // reuse one brush.
                    if (textBrush == null || textBrush.Color != textColor)
                    {
                        textBrush?.Dispose();
                        textBrush = new SolidBrush(textColor);
                    }
                }
                else
                {
                    textBrush?.Dispose();
                    textBrush = null;
                }
                // The shadow pass is drawn one pixel right and down, then the main pass on top.
                g.DrawString(Text, Font, UIConst.BrushTextShadow,
 new RectangleF(ClientRectangle.X + 1 + textX, ClientRectangle.Y + 1 + textY, ClientRectangle.Width, ClientRectangle.Height), UIConst.ButtonStringFormat);
                // Brush priority: custom TextColor, then hover, then focus with DrawFocus set,
                // then the default text brush.
                g.DrawString(Text, Font, textBrush != null ? textBrush : hover ? UIConst.TextBrushLight30 : (Focused && DrawFocus ? UIConst.TextActiveBrush : UIConst.TextBrush)
, new Rectangle(ClientRectangle.X + textX, ClientRectangle.Y + textY, ClientRectangle.Width, ClientRectangle.Height), UIConst.ButtonStringFormat);
            }
            else
                g.DrawString(Text, Font, UIConst.TextBrushDark100,
 new Rectangle(ClientRectangle.X + textX, ClientRectangle.Y + textY, ClientRectangle.Width, ClientRectangle.Height), UIConst.ButtonStringFormat);
        }

        private void drawNormal(Graphics g)
        {
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.SmoothingMode = SmoothingMode.HighQuality;
            // The fill is inset by 1 px and shrunk by sizeDelta (3), leaving room for the outer
            // 1 px frame drawn at 0,0 with Width-1 and Height-1.
            GR.FillRoundRectangle(g, afterClick ? brushBGAfterClick : Focused && DrawFocus ? brushBGNormalF : brushBGNormal, 1, 1, Width - sizeDelta, Height - sizeDelta, roundRad);
            GR.DrawRoundRectangle(g, penBorderNormal, 1, 1, Width - sizeDelta, Height - sizeDelta, roundRad);
            GR.DrawRoundRectangle(g, needClick ? UIConst.ErrorPen : ShowFrame ? FramePen : UIConst.MainPenDark20, 0, 0, Width - 1, Height - 1, roundRad);
        }

        private void drawDown(Graphics g)
        {
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.SmoothingMode = SmoothingMode.HighQuality;
            GR.FillRoundRectangle(g, brushBGDown, 1, 1, Width - sizeDelta, Height - sizeDelta, roundRad);
            GR.DrawRoundRectangle(g, penBorderDown, 1, 1, Width - sizeDelta, Height - sizeDelta, roundRad);
            GR.DrawRoundRectangle(g, needClick ? UIConst.ErrorPen : ShowFrame ? FramePen : UIConst.MainPenDark20, 0, 0, Width - 1, Height - 1, roundRad);
        }
        private void drawUp(Graphics g)
        {
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.SmoothingMode = SmoothingMode.HighQuality;
            GR.FillRoundRectangle(g, brushBGUp, 1, 1, Width - sizeDelta, Height - sizeDelta, roundRad);
            GR.DrawRoundRectangle(g, penBorderUp, 1, 1, Width - sizeDelta, Height - sizeDelta, roundRad);
            GR.DrawRoundRectangle(g, needClick ? UIConst.ErrorPen : ShowFrame ? FramePen : UIConst.MainPenDark20, 0, 0, Width - 1, Height - 1, roundRad);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Zero width or height means the brushes may not exist yet, so nothing is drawn.
            if (Width == 0 || Height == 0)
            {
                return;
            }
            Graphics g = e.Graphics;
            if (Parent != null)
            {
                if (useBackColor)
                {
                    // Built lazily when RefreshBrush has not run yet with a parent present.
                    if (bgBrush == null)
                        setBgBrush();

                    g.FillRectangle(bgBrush, 0, 0, Width, Height);
                }
            }
            // Down takes precedence; otherwise hover or Selected gives the up look, and only an
            // idle, unselected button uses drawNormal.
            if ((hover || Selected) && !down)
                drawUp(g);
            else if (down)
                drawDown(g);
            else if (hover)
                drawUp(g);
            else
                drawNormal(g);
            // The icon is drawn after the text so it sits on top where they overlap.
            drawText(g);//顺序不要变

            if (Enabled)
            {
                if (icon != null)
                {
                    // The icon is centred, then offset: width 100 with a 32-pixel icon gives x =
                    // 34 + IconX; integer division drops the half pixel when the difference is
                    // odd.
                    int x = ((Width - Icon.Width) / 2) + iconX;
                    int y = ((Height - Icon.Height) / 2) + iconY;
                    g.DrawImage(icon, x, y, Icon.Width, Icon.Height);
                }
            }
            else
            {

                // While disabled, the grayscale copy is drawn at the same centred position.
                if (disIcon != null)
                {
                    int x = ((Width - disIcon.Width) / 2) + iconX;
                    int y = ((Height - disIcon.Height) / 2) + iconY;
                    g.DrawImage(disIcon, x, y, disIcon.Width, disIcon.Height);
                }
            }
        }
        /// <summary>
        /// Resizing rebuilds the brushes and region, since they are fixed to the old client
        /// rectangle.
        /// </summary>
        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
            if (Width == 0 || Height == 0)
            {
                return;
            }
            RefreshBrush();
        }
    }
}
