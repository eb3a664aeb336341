/*
 * Holds the UI's shared dark palette: base colors, lighter and darker shades derived from them,
 * and ready-made pens, brushes, a font and string formats, all built once when the class is first
 * used. Static field initializers run top to bottom before the static constructor, so each derived
 * shade reads base colors declared above it. The constructor then sets the alignment of the string
 * formats and creates the color table. Shades come from the Add extension, which converts to HSV
 * with ColorToHSV, shifts brightness and rebuilds RGB with ColorFromHSV, while DrawToolTip paints
 * tooltips with these brushes.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Linq;
using System;

namespace UI
{
   public static class UIConst
   {
      /// <summary>
      /// Nothing in this class assigns MainForm, so it stays null until it is set elsewhere.
      /// </summary>
      public static UIForm MainForm;

      /// <summary>
      /// Base palette: every Add-derived shade, pen and brush further down is computed from these
      /// values at class load, so changing one here moves all of its shades with it.
      /// </summary>
      public static Color ButFrameColor = Color.FromArgb(20, 20, 26);
      public static Color MainColor = Color.FromArgb(40, 40, 46);
      public static Color BorderColor = Color.FromArgb(80, 80, 86);
      public static Color BorderColor2 = Color.FromArgb(100, 100, 106);

      public static Color HLColor = Color.FromArgb(210, 110, 0);
      public static Color HeaderColor = Color.FromArgb(10, 160, 0);
      public static Color TextColor = Color.FromArgb(190, 190, 196);

      public static Color ValidColor = Color.FromArgb(50, 150, 0);
      public static Color ErrorColor = Color.FromArgb(210, 50, 0);

      public static Color MenuColor = Color.FromArgb(0, 40, 90);
      public static Color MenuColorLight80 = Color.FromArgb(0, 120, 170);

      /// <summary>
      /// ToolTipColor and ColorTextShadow feed BrushToolTip and BrushTextShadow below; DrawToolTip
      /// draws its visible text with BrushToolTip.
      /// </summary>
      public static Color ToolTipColor = Color.FromArgb(190, 190, 96);
      public static Color ColorTextShadow = Color.FromArgb(0, 0, 6);
      public static Color TextActiveColor = Color.FromArgb(190, 190, 6);
      public static Color TextBackColor = Color.FromArgb(100, 100, 106);


      /// <summary>
      /// ColorBG2 must stay above BrushBG2 and PenColorBG2, because static initializers run in
      /// textual order; a color moved below the pen or brush built from it would hand them the
      /// default, fully transparent Color instead.
      /// </summary>
      public static Color ColorBG2 = Color.FromArgb(45, 45, 50);
      public static SolidBrush BrushBG2 = new SolidBrush(ColorBG2);
      public static Pen PenColorBG2 = new Pen(ColorBG2);
      /// <summary>
      /// Alpha 180 makes the selection fill translucent; this color is used directly and not
      /// through Add, which resets alpha to 255.
      /// </summary>
      public static Color ColorSelectedItem = Color.FromArgb(180, 90, 90, 96);
      public static SolidBrush BrushSelectedItem = new SolidBrush(ColorSelectedItem);

      /// <summary>
      /// Colors for painting code, each paired with a pen or brush of the same color that is
      /// created once here.
      /// </summary>
      public static Color CodeColorLineNum = Color.FromArgb(38, 145, 175);
      public static Color CodeColorNewBar = Color.FromArgb(87, 116, 48);
      public static Color CodeColorLines = Color.FromArgb(180, 180, 186);
      public static Pen CodePenLines = new Pen(CodeColorLines, 1);
      public static SolidBrush CodeBrushLines = new SolidBrush(CodeColorLines);
      public static Color CodeColorLinesY = Color.FromArgb(250, 250, 000);
      public static Pen CodePenLinesY = new Pen(CodeColorLinesY, 1);
      /// <summary>
      /// Alpha 40 of 255, so this selection color only lightly tints what lies beneath it.
      /// </summary>
      public static Color CodeColorSelText = Color.FromArgb(40, 100, 150, 255);

      public static Color CodeColorText = Color.FromArgb(210, 210, 210);
      public static SolidBrush CodeBrushText = new SolidBrush(CodeColorText);
      public static Color CodeColorString = Color.FromArgb(214, 136, 82);
      public static SolidBrush CodeBrushString = new SolidBrush(CodeColorString);
      public static Color CodeColorKeyW = Color.FromArgb(67, 137, 222);
      public static SolidBrush CodeBrushKeyW = new SolidBrush(CodeColorKeyW);
      public static Color CodeColorClass = Color.FromArgb(78, 201, 176);
      public static SolidBrush CodeBrushClass = new SolidBrush(CodeColorClass);
      public static Color CodeColorNum = Color.FromArgb(165, 194, 87);
      public static SolidBrush CodeBrushNum = new SolidBrush(CodeColorNum);
      public static Color CodeColorSyn = Color.FromArgb(100, 189, 106);
      public static SolidBrush CodeBrushSyn = new SolidBrush(CodeColorSyn);
      public static Color CodeColorRem = Color.FromArgb(102, 102, 77);
      public static SolidBrush CodeBrushRem = new SolidBrush(CodeColorRem);
      public static Color CodeColorRemTag = Color.FromArgb(96, 139, 78);
      public static SolidBrush CodeBrushRemTag = new SolidBrush(CodeColorRemTag);

      public static SolidBrush BrushToolTip = new SolidBrush(ToolTipColor);

      public static int FORM_ICON_SIZE = 20;
      public static Font FormTitleFont = new Font(FontFamily.GenericSansSerif, 9);

      /// <summary>
      /// Pens and brushes here are single shared GDI+ objects handed to every caller; changing a
      /// property such as a pen's Width, or disposing one, affects every later draw that uses it.
      /// </summary>
      public static Pen ErrorPen = new Pen(ErrorColor);
      public static SolidBrush ErrorBrush = new SolidBrush(ErrorColor);

      public static Pen PenButFrame = new Pen(ButFrameColor);

      public static Pen BorderPen = new Pen(BorderColor);
      public static Pen BorderPen_2 = new Pen(BorderColor, 2);
      public static SolidBrush BorderBrush = new SolidBrush(BorderColor);

      public static Pen ValidPen = new Pen(ValidColor);
      public static Pen ValidPen_2 = new Pen(ValidColor, 2);
      public static SolidBrush ValidBrush = new SolidBrush(ValidColor);

      /// <summary>
      /// Add(20) brightens: ValidColor (50,150,0) has hue 100 and brightest channel 150, which
      /// becomes 170 with the hue kept, giving (57,170,0).
      /// </summary>
      public static Color ValidColor20 = ValidColor.Add(20);
      public static Pen ValidPen20 = new Pen(ValidColor20);
      public static Pen ValidPen20_2 = new Pen(ValidColor20, 2);
      public static SolidBrush ValidBrush20 = new SolidBrush(ValidColor20);

      public static SolidBrush TextBrush = new SolidBrush(TextColor);
      public static SolidBrush TextActiveBrush = new SolidBrush(TextActiveColor);
      public static SolidBrush TextBackBrush = new SolidBrush(TextBackColor);

      /// <summary>
      /// Negative offsets darken: TextColor (190,190,196) minus 100 drops the brightest channel to
      /// 96 and scales the others in proportion, giving (93,93,96).
      /// </summary>
      public static Color TextColorDark100 = TextColor.Add(-100);
      public static SolidBrush TextBrushDark100 = new SolidBrush(TextColorDark100);
      public static Color TextColorLight30 = TextColor.Add(+30);
      public static SolidBrush TextBrushLight30 = new SolidBrush(TextColorLight30);
      public static Color TextColorDark120 = TextColor.Add(-120);
      public static SolidBrush TextBrushDark120 = new SolidBrush(TextColorDark120);


      public static Pen HLPen = new Pen(HLColor);
      public static Pen HLPen_2 = new Pen(HLColor, 2);
      public static SolidBrush HLBrush = new SolidBrush(HLColor);
      public static SolidBrush HeaderBrush = new SolidBrush(HeaderColor);
      public static Pen HeaderPen_2 = new Pen(HeaderColor, 2);
      /// <summary>
      /// HLColor (210,110,0) has hue about 31.4 and full saturation; Add(-40) lowers the brightest
      /// channel to 170 and green follows at the same ratio, giving (170,89,0).
      /// </summary>
      public static Color HLColorDark40 = HLColor.Add(-40);
      public static Color HLColorDark60 = HLColor.Add(-60);
      public static Color HLColorDark120 = HLColor.Add(-120);
      public static Color HLColorDark140 = HLColor.Add(-140);

      public static Color HLColorDark90 = HLColor.Add(-90);
      public static Pen HLPenDark90 = new Pen(HLColorDark90);
      public static SolidBrush HLBrushDark90 = new SolidBrush(HLColorDark90);

      public static Color HLColorLight10 = HLColor.Add(10);
      public static Pen HLPenLight10 = new Pen(HLColorLight10);
      public static Pen HLPenLight10_2 = new Pen(HLColorLight10, 2);
      public static SolidBrush HLBrushLight10 = new SolidBrush(HLColorLight10);

      public static Color HLColorLight20 = HLColor.Add(20);
      public static Pen HLPenLight20 = new Pen(HLColorLight20);
      public static Pen HLPenLight20_2 = new Pen(HLColorLight20, 2);
      public static SolidBrush HLBrushLight20 = new SolidBrush(HLColorLight20);

      public static Color HLColorLight30 = HLColor.Add(30);
      public static Pen HLPenLight30 = new Pen(HLColorLight30);
      public static Pen HLPenLight30_2 = new Pen(HLColorLight30, 2);
      public static SolidBrush HLBrushLight30 = new SolidBrush(HLColorLight30);

      public static Color HLColorLight40 = HLColor.Add(40);
      public static Pen HLPenLight40 = new Pen(HLColorLight40);
      public static Pen HLPenLight40_2 = new Pen(HLColorLight40, 2);
      public static SolidBrush HLBrushLight40 = new SolidBrush(HLColorLight40);

      /// <summary>
      /// HLColor's brightest channel is 210, so +50 would reach 260; Add clamps brightness at 1,
      /// giving (255,134,0), only a little lighter than the +40 shade (250,131,0).
      /// </summary>
      public static Color HLColorLight50 = HLColor.Add(50);
      public static Pen HLPenLight50 = new Pen(HLColorLight50);
      public static Pen HLPenLight50_2 = new Pen(HLColorLight50, 2);
      public static SolidBrush HLBrushLight50 = new SolidBrush(HLColorLight50);

      /// <summary>
      /// BackColor copies MainColor at load time; Color is a struct, so assigning a new MainColor
      /// later changes neither BackColor nor any pen or brush built from either.
      /// </summary>
      public static Color BackColor = MainColor;
      public static Pen BackPen = new Pen(BackColor);
      public static SolidBrush BackBrush = new SolidBrush(BackColor);

      /// <summary>
      /// MainColor (40,40,46) minus 10 gives (31,31,36): Add moves the brightest channel by exactly
      /// the offset and scales the other two by the same factor, so the slight blue tint survives.
      /// </summary>
      public static Color ControlColor = MainColor.Add(-10);
      public static Pen ControlPen = new Pen(ControlColor);
      public static SolidBrush ControlBrush = new SolidBrush(ControlColor);

      public static Pen MainPen = new Pen(MainColor);
      public static SolidBrush MainBrush = new SolidBrush(MainColor);

      public static Color MainColorDark10 = MainColor.Add(-10);
      public static Color MainColorDark5 = MainColor.Add(-5);
      public static Pen MainPenDark5 = new Pen(MainColorDark5);
      public static SolidBrush MainBrushDark5 = new SolidBrush(MainColorDark5);

      public static Color MainColorDark20 = MainColor.Add(-20);
      public static Pen MainPenDark20 = new Pen(MainColorDark20);
      public static SolidBrush MainBrushDark20 = new SolidBrush(MainColorDark20);

      public static Color MainColorDark30 = MainColor.Add(-30);
      public static Pen MainPenDark30 = new Pen(MainColorDark30);
      public static SolidBrush MainBrushDark30 = new SolidBrush(MainColorDark30);

      public static Color MainColorLight2 = MainColor.Add(2);
      public static Color MainColorLight4 = MainColor.Add(4);
      public static Color MainColorLight6 = MainColor.Add(6);
      public static Color MainColorLight8 = MainColor.Add(8);

      public static Color MainColorLight10 = MainColor.Add(10);
      public static Pen MainPenLight10 = new Pen(MainColorLight10);
      public static SolidBrush MainBrushLight10 = new SolidBrush(MainColorLight10);

      public static Color MainColorLight20 = MainColor.Add(20);
      public static Pen MainPenLight20 = new Pen(MainColorLight20);
      public static SolidBrush MainBrushLight20 = new SolidBrush(MainColorLight20);

      public static Color MainColorLight30 = MainColor.Add(30);
      public static Pen MainPenLight30 = new Pen(MainColorLight30);
      public static SolidBrush MainBrushLight30 = new SolidBrush(MainColorLight30);

      public static Color MainColorLight40 = MainColor.Add(40);
      public static Pen MainPenLight40 = new Pen(MainColorLight40);
      public static Pen MainPenLight40_2 = new Pen(MainColorLight40, 2);
      public static SolidBrush MainBrushLight40 = new SolidBrush(MainColorLight40);

      public static Color MainColorLight50 = MainColor.Add(50);
      public static Pen MainPenLight50 = new Pen(MainColorLight50);
      public static Pen MainPenLight50_1_7 = new Pen(MainColorLight50, 1.7f);
      public static SolidBrush MainBrushLight50 = new SolidBrush(MainColorLight50);

      public static Color MainColorLight60 = MainColor.Add(60);
      public static Pen MainPenLight60 = new Pen(MainColorLight60);
      public static SolidBrush MainBrushLight60 = new SolidBrush(MainColorLight60);

      public static Color MainColorLight70 = MainColor.Add(70);
      public static Pen MainPenLight70 = new Pen(MainColorLight70);
      public static SolidBrush MainBrushLight70 = new SolidBrush(MainColorLight70);

      public static Color MainColorLight80 = MainColor.Add(80);
      public static Pen MainPenLight80 = new Pen(MainColorLight80);
      public static SolidBrush MainBrushLight80 = new SolidBrush(MainColorLight80);

      public static Color MainColorLight90 = MainColor.Add(90);
      public static Pen MainPenLight90 = new Pen(MainColorLight90);
      public static SolidBrush MainBrushLight90 = new SolidBrush(MainColorLight90);

      public static Color MainColorLight100 = MainColor.Add(100);
      public static Pen MainPenLight100 = new Pen(MainColorLight100);
      public static SolidBrush MainBrushLight100 = new SolidBrush(MainColorLight100);



      /// <summary>
      /// The edit backgrounds reuse MainColorDark20, so BackEdit and EditBG brushes paint the same
      /// shade.
      /// </summary>
      public static Color BackEditColor = MainColorDark20;
      public static Pen BackEditPen = new Pen(BackEditColor);
      public static SolidBrush BackEditBrush = new SolidBrush(BackEditColor);

      public static Color ColorEditBG = MainColorDark20;
      public static SolidBrush BrushEditBG = new SolidBrush(ColorEditBG);
      public static SolidBrush BrushTextShadow = new SolidBrush(ColorTextShadow);
      public static SolidBrush BrushTextDisabled = new SolidBrush(TextColorDark100);
      /// <summary>
      /// Borders use MainColorLight50, which works out to (83,83,96), a touch bluer and lighter
      /// than BorderColor (80,80,86).
      /// </summary>
      public static Color ColorBorder = MainColorLight50;
      public static Pen PenBorder1 = new Pen(ColorBorder);
      public static Pen PenBorder1_7 = new Pen(ColorBorder, 1.7f);
      public static Pen PenBorder2 = new Pen(ColorBorder, 2);

      /// <summary>
      /// Created empty here and configured in the static constructor; TreeSF is not set there, so
      /// it keeps StringFormat's defaults of near alignment on both axes with wrapping allowed.
      /// </summary>
      public static StringFormat RadioButtonStringFormat = new StringFormat();
      public static StringFormat ButtonStringFormat = new StringFormat();
      public static StringFormat RBStringFormat = new StringFormat();
      public static StringFormat DiagramTextStringFormat = new StringFormat();
      public static StringFormat SFHint = new StringFormat();
      public static StringFormat TreeSF = new StringFormat();
      public static StringFormat SFCenter = new StringFormat();
      public static StringFormat SFLeft = new StringFormat();
      public static StringFormat SFRight = new StringFormat();

      public static UIColorTheme ColorTable;

      /// <summary>
      /// Runs once, after every static field initializer above and before the class is first used;
      /// it only sets layout on the string formats and then creates ColorTable.
      /// </summary>
      static UIConst()
      {
         ButtonStringFormat.LineAlignment = StringAlignment.Center;
         ButtonStringFormat.Alignment = StringAlignment.Center;
         RBStringFormat.LineAlignment = StringAlignment.Center;
         RBStringFormat.Alignment = StringAlignment.Near;
         // NoWrap with EllipsisCharacter keeps text on a single line and ends overflowing text
         // with an ellipsis inside the layout rectangle.
         RBStringFormat.Trimming = StringTrimming.EllipsisCharacter;
         RBStringFormat.FormatFlags = StringFormatFlags.NoWrap;
         // LineAlignment Far places radio button text at the bottom of its rectangle, centered
         // horizontally.
         RadioButtonStringFormat.LineAlignment = StringAlignment.Far;
         RadioButtonStringFormat.Alignment = StringAlignment.Center;
         RadioButtonStringFormat.FormatFlags = StringFormatFlags.NoWrap;
         // SFHint centers text both ways but, unlike SFCenter, leaves wrapping and trimming at
         // their defaults, so long tooltip text can break onto more lines.
         SFHint.Alignment = StringAlignment.Center;
         SFHint.LineAlignment = StringAlignment.Center;
         SFCenter.LineAlignment = StringAlignment.Center;
         SFCenter.Trimming = StringTrimming.EllipsisCharacter;
         SFCenter.Alignment = StringAlignment.Center;
         SFCenter.FormatFlags = StringFormatFlags.NoWrap;

         SFLeft.Alignment = StringAlignment.Near;
         SFLeft.LineAlignment = StringAlignment.Center;
         SFLeft.Trimming = StringTrimming.EllipsisCharacter;
         SFLeft.FormatFlags = StringFormatFlags.NoWrap;
         SFRight.Alignment = StringAlignment.Far;
         SFRight.LineAlignment = StringAlignment.Center;
         SFRight.Trimming = StringTrimming.EllipsisCharacter;
         SFRight.FormatFlags = StringFormatFlags.NoWrap;
         // Diagram text starts at the top-left corner of its rectangle.
         DiagramTextStringFormat.LineAlignment = StringAlignment.Near;
         DiagramTextStringFormat.Alignment = StringAlignment.Near;
         DiagramTextStringFormat.Trimming = StringTrimming.EllipsisCharacter;
         DiagramTextStringFormat.FormatFlags = StringFormatFlags.NoWrap;

         // ColorTable is created last, after every field above already holds its value.
         ColorTable = new UIColorTheme();
      }
      //---------------------------------------------------------------------------
      public static void DrawToolTip(Font font, DrawToolTipEventArgs e)
      {
         // Paints a tooltip from DrawToolTipEventArgs: the whole bounds are filled with MainBrush
         // first so pixels outside the rounded corners take MainColor, then a darker rounded panel
         // and its border are drawn in r, which starts at 0,0 and is one pixel narrower and
         // shorter than the bounds.
         Rectangle r = new Rectangle(0, 0, e.Bounds.Width - 1, e.Bounds.Height - 1);
         e.Graphics.FillRectangle(MainBrush, e.Bounds);
         GR.FillRoundRectangle(e.Graphics, MainBrushDark20, r, 3);
         // Anti-aliasing is switched on before the rounded border is drawn and remains set on this
         // Graphics after the method returns.
         if (e.Graphics.SmoothingMode != SmoothingMode.HighQuality) e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
         GR.DrawRoundRectangle(e.Graphics, BorderPen, r, 3);
         // The text is drawn twice with SFHint centering, first a dark shadow and then the visible
         // text; for r of width W, r.Add(1) is (1,1,W+2,H+2), whose center lies at W/2+2, so the
         // shadow sits two pixels right of and below the text.
         e.Graphics.DrawString(e.ToolTipText, font, TextBrushDark120, r.Add(1), SFHint);
         e.Graphics.DrawString(e.ToolTipText, font, BrushToolTip, r, SFHint);
      }
      //---------------------------------------------------------------------------
      private static void ColorToHSV(Color color, out float hue, out float saturation, out float value)
      {
         // Brightness is the largest channel over 255 and saturation is 1 minus min/max; a black
         // color (max 0) gets saturation 0 instead of a division by zero, and alpha is ignored.
         int max = Math.Max(color.R, Math.Max(color.G, color.B));
         int min = Math.Min(color.R, Math.Min(color.G, color.B));

         // Color.GetHue returns degrees from 0 up to 360, and 0 for grays, where all channels are
         // equal.
         hue = color.GetHue();
         saturation = (max == 0) ? 0 : 1f - (1f * min / max);
         value = max / 255f;
      }
      //---------------------------------------------------------------------------
      private static Color ColorFromHSV(float hue, float saturation, float value)
      {
         // Splits the hue into one of six 60-degree sectors, with hue 360 wrapping to sector 0
         // through the modulo, and f, the position inside that sector from 0 to 1.
         int hi = Convert.ToInt32(Math.Floor(hue / 60)) % 6;
         double f = hue / 60 - Math.Floor(hue / 60);

         // v is the top channel, p the bottom one, and q and t the falling and rising channels of
         // the sector; Convert.ToInt32 rounds to the nearest integer, with halves going to the
         // even neighbor.
         value = value * 255;
         int v = Convert.ToInt32(value);
         int p = Convert.ToInt32(value * (1 - saturation));
         int q = Convert.ToInt32(value * (1 - f * saturation));
         int t = Convert.ToInt32(value * (1 - (1 - f) * saturation));

         // Each case orders v, p, q and t into R, G and B for its sector; alpha is always 255, so
         // any transparency of the source color is dropped.
         switch (hi)
         {
            case 0: return Color.FromArgb(255, v, t, p);
            case 1: return Color.FromArgb(255, q, v, p);
            case 2: return Color.FromArgb(255, p, v, t);
            case 3: return Color.FromArgb(255, p, q, v);
            case 4: return Color.FromArgb(255, t, p, v);
            default: return Color.FromArgb(255, v, p, q);
         }
      }
      //---------------------------------------------------------------------------
      public static Color AddPro(this Color c, int value)
      {
         // Shifts only the alpha channel by value; Color.FromArgb throws ArgumentException when
         // the result leaves 0 to 255, for example alpha 255 plus 1.
         return Color.FromArgb(c.A + value, c.R, c.G, c.B);
      }
      //---------------------------------------------------------------------------
      public static Color Add(this Color c, int value)
      {
         // Changes brightness in HSV space: value/255 is added to V and clamped to 0 to 1 while
         // hue and saturation are kept, so the brightest channel moves by about value and the
         // others keep their ratio to it; value -255 always gives opaque black, and a color whose
         // brightest channel is already 255 cannot get lighter.
         float h, s, v;
         ColorToHSV(c, out h, out s, out v);
         float delta = (float)value / 255;
         v += delta;
         if (v > 1) v = 1;
         if (v < 0) v = 0;
         return ColorFromHSV(h, s, v);
      }

      public static Rectangle Add(this Rectangle c, int value)
      {
         // Moves the origin by value on both axes and grows width and height by twice value, so
         // (0,0,10,10) with value 1 becomes (1,1,12,12); a negative value moves it back and
         // shrinks it.
         return new Rectangle(c.X + value, c.Y + value, c.Width + value * 2, c.Height + value * 2);
      }
   }
}
