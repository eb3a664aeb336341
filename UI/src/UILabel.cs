/*
 * A label drawn entirely in OnPaint: a background chosen from three sources, text laid out through
 * a StringFormat, a render hint and pixel offsets, and an optional border. TextAlign maps
 * ContentAlignment onto the two StringFormat alignments, and PosX and PosY shift the text
 * rectangle. The Text override keeps the string in its own field and, with AutoSize on, resizes
 * the width to fit it. Brushes are cached and recreated when colors or the parent change. Only
 * SetUserText raises OnUserTextChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace UI{
    public class UILabel:UIControl{
        
        [Browsable(true)]
        [Category("Appearance")]
        public int PosX{get;set;}
        [Browsable(true)]
        [Category("Appearance")]
        public int PosY{get;set;}
        
        [Browsable(true)]
        [Category("Appearance")]
        public TextRenderingHint TextRenderType
        {
            get { return textRenderType; }
            // Refresh repaints at once with the new hint.
            set { textRenderType = value; Refresh(); }
        }

        /// <summary>
        /// Rebuilt on each ForeColor change; OnPaint draws enabled text with it.
        /// </summary>
        private SolidBrush fontBrush;
        /// <summary>
        /// Cached background used only while UseBackColor is on; it holds either the label's own
        /// BackColor or the parent's, whichever changed last, and OnPaint creates it lazily if it
        /// is null.
        /// </summary>
        private SolidBrush brushBG;
        private bool useBorder;
        [Browsable(true)]
        [Category("Appearance")]
        public bool UseBorder{
            get{return useBorder;}
            set{
                useBorder=value;
                Invalidate();
            }
        }
        private bool useEditBackColor;
        [Browsable(true)]
        [Category("Appearance")]
        public bool UseEditBackColor{
            get{return useEditBackColor;}
            set{
                useEditBackColor=value;
                Invalidate();
            }
        }
        
        [Browsable(true)]
        [Category("Appearance")]
        public bool UseBackColor{get;set;}
        
        public Action OnUserTextChanged;
        
        string txt;
        /// <summary>
        /// Stores the text in txt without passing it to the base Control. With autoSize on, the
        /// width becomes the TextRenderer width plus 2, so a string measuring 50 pixels gives Width
        /// 52.
        /// </summary>
        public override string Text{get{return txt;}set{
                txt=value;
                if(autoSize) Width=TextRenderer.MeasureText(txt,Font).Width+2;
                Invalidate();
            }}

        private bool autoSize;
        /// <summary>
        /// Turning it on measures with Graphics.MeasureString plus 4, unlike the Text setter's
        /// TextRenderer plus 2; turning it off leaves the width unchanged.
        /// </summary>
        public override bool AutoSize{
            get{return autoSize;}
            set{
                autoSize=value;
                if (value){
                    System.Drawing.Graphics gfx = CreateGraphics();
                    this.Width=(int)gfx.MeasureString(this.Text, this.Font).Width+4;
                    gfx.Dispose();
                }
            }
        }
        /// <summary>
        /// The path for text changes that must notify listeners: the text is set first, then the
        /// callback runs.
        /// </summary>
        public void SetUserText(string val){
            Text=val;
            if (OnUserTextChanged!=null) OnUserTextChanged();
        }
        public System.Drawing.Text.TextRenderingHint textRenderType = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
        private StringFormat sf = new StringFormat();
        private System.Drawing.ContentAlignment textAlign = System.Drawing.ContentAlignment.TopLeft;
        private IContainer components;
        
        /// <summary>
        /// Sets ForeColor in the constructor so OnForeColorChanged can build fontBrush before the
        /// first paint.
        /// </summary>
        public UILabel():base(){
            ForeColor=UIConst.TextColor;
            sf.Alignment = System.Drawing.StringAlignment.Near;
            sf.LineAlignment = System.Drawing.StringAlignment.Near;
            Size = new System.Drawing.Size(75, 15);
            Font=new Font("MS Sans Serif", 8f, FontStyle.Regular, GraphicsUnit.Point);
            TabStop=false;
        }
        protected override void OnBackColorChanged(EventArgs e){
            base.OnBackColorChanged(e);
            // The brush is rebuilt only if UseBackColor is already on when the color changes.
            if (UseBackColor){
                if(brushBG!=null) brushBG.Dispose();
                brushBG=new SolidBrush(BackColor);
            }
        }
        protected override void OnParentChanged(EventArgs e){
            base.OnParentChanged(e);
            // Attaching to a parent replaces the brush with the parent's BackColor, overriding the
            // label's own color.
            if (UseBackColor && Parent!=null){
                if (brushBG!=null) brushBG.Dispose();
                brushBG=new SolidBrush(Parent.BackColor);
            }
        }
        protected override void OnTextChanged(EventArgs e){
            base.OnTextChanged(e);
            if(AutoSize) Width=TextRenderer.MeasureText(Text,Font).Width+2;
            Invalidate();
        }
        protected override void OnForeColorChanged(EventArgs e){
            base.OnForeColorChanged(e);
            if (fontBrush!=null) fontBrush.Dispose();
            fontBrush=new SolidBrush(ForeColor);
        }

        [DefaultValue(System.Drawing.ContentAlignment.TopLeft)]
        [Browsable(true)]
        [Category("Appearance")]
        public System.Drawing.ContentAlignment TextAlign{
            get { return textAlign; }
            set
            {
                textAlign = value;
                onTextAlignChanged();
                Refresh();
            }
        }
        /// <summary>
        /// Maps each of the nine ContentAlignment values: the horizontal part sets Alignment and
        /// the vertical part sets LineAlignment. For example, MiddleRight gives Far and Center.
        /// </summary>
        private void onTextAlignChanged(){
                switch (textAlign){
                    case System.Drawing.ContentAlignment.BottomCenter:
                        sf.Alignment = StringAlignment.Center;
                        sf.LineAlignment = StringAlignment.Far;
                        break;
                    case System.Drawing.ContentAlignment.BottomLeft:
                        sf.Alignment = StringAlignment.Near;
                        sf.LineAlignment = StringAlignment.Far;
                        break;
                    case System.Drawing.ContentAlignment.BottomRight:
                        sf.Alignment = StringAlignment.Far;
                        sf.LineAlignment = StringAlignment.Far;
                        break;
                    case System.Drawing.ContentAlignment.MiddleCenter:
                        sf.Alignment = StringAlignment.Center;
                        sf.LineAlignment = StringAlignment.Center;
                        break;
                    case System.Drawing.ContentAlignment.MiddleLeft:
                        sf.Alignment = StringAlignment.Near;
                        sf.LineAlignment = StringAlignment.Center;
                        break;
                    case System.Drawing.ContentAlignment.MiddleRight:
                        sf.Alignment = StringAlignment.Far;
                        sf.LineAlignment = StringAlignment.Center;
                        break;
                    case System.Drawing.ContentAlignment.TopCenter:
                        sf.Alignment = StringAlignment.Center;
                        sf.LineAlignment = StringAlignment.Near;
                        break;
                    case System.Drawing.ContentAlignment.TopLeft:
                        sf.Alignment = StringAlignment.Near;
                        sf.LineAlignment = StringAlignment.Near;
                        break;
                    case System.Drawing.ContentAlignment.TopRight:
                        sf.Alignment = StringAlignment.Far;
                        sf.LineAlignment = StringAlignment.Near;
                        break;
                }
        }
        protected override void OnPaint(PaintEventArgs e){
            // Background priority is UseBackColor, then useEditBackColor, then the shared main
            // brush.
            if (UseBackColor){
                if (brushBG==null) brushBG=new SolidBrush(BackColor);
                e.Graphics.FillRectangle(brushBG, ClientRectangle);
            }
            else if (useEditBackColor) e.Graphics.FillRectangle(UIConst.BackEditBrush, ClientRectangle);
            else e.Graphics.FillRectangle(UIConst.MainBrush, ClientRectangle);
            if (e.Graphics.SmoothingMode!=SmoothingMode.HighQuality)
                e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            if (e.Graphics.TextRenderingHint!=textRenderType)
                e.Graphics.TextRenderingHint = textRenderType;
            
            Rectangle textRect;
            //------ PosX
            if (TextAlign == ContentAlignment.MiddleRight || TextAlign == ContentAlignment.TopRight ||TextAlign == ContentAlignment.BottomRight)
                textRect = new Rectangle(ClientRectangle.X + PosX - 2, ClientRectangle.Y + PosY + 2, ClientRectangle.Width + 2, ClientRectangle.Height - 4);
            else
                textRect = new Rectangle(ClientRectangle.X + PosX, ClientRectangle.Y + PosY + 2, ClientRectangle.Width + 2, ClientRectangle.Height - 4);

            if (Enabled){
                e.Graphics.DrawString(Text, Font, fontBrush, textRect, sf);
            }
            else{
                // A disabled label is drawn with the shared dark text brush instead of fontBrush.
                e.Graphics.DrawString(Text, Font, UIConst.TextBrushDark100, textRect, sf);
            }
            
            if(useBorder){
                // The border is drawn to Width-1 and Height-1 so it stays inside the control.
                e.Graphics.DrawRectangle(UIConst.BorderPen, 0,0,Width-1,Height-1);
            }
        }
    }
}
