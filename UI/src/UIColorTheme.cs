/*
 * Supplies the toolstrip, menu and status-strip colours of a ProfessionalColorTable from the
 * palette in UIConst. Each override returns a static field computed once, when the type is first
 * used, by passing a base colour and an integer offset to UIConst.Add, so later changes to UIConst
 * values are not seen. The offsets come from a few shared step values, which keeps the begin,
 * middle and end of each gradient in a fixed relation across button, strip and panel colours.
 */
using System.Drawing;
using System.Windows.Forms;
namespace UI
{
    //颜色外部主题类
    public class UIColorTheme : ProfessionalColorTable
    {

        /// <summary>
        /// Base colours for the pressed, selected, menu, menu-border and separator groups, captured
        /// from UIConst when the type is initialised.
        /// </summary>
        static Color ColorPress = UIConst.MainColorDark10;
        static Color ColorSel = UIConst.MainColorLight10;
        static Color ColorMenu = UIConst.MenuColor;
        static Color ColorMenuBord = UIConst.MenuColorLight80;
        static Color ColorFont = UIConst.TextColor;
        /// <summary>
        /// Static initialisers run in textual order, so these step values must stay above every
        /// field that uses them; if moved below, they would still read 0 when the colours are
        /// computed.
        /// </summary>
        static int stValue = 4;//start value
        static int midValue = 10;
        static int endValue = 20;
        static int borderValue = 4;

        /// <summary>
        /// hlValue is added for highlight colours, and presValue is subtracted for the pressed
        /// group.
        /// </summary>
        static int hlValue = 10;
        static int presValue = 10;
        /// <summary>
        /// Checked buttons use MainColor with offsets 4 (begin), 10 (middle) and 20 (end), and 14
        /// for both highlight and highlight border.
        /// </summary>
        static Color buttonCheckedGradientBegin = UIConst.Add(UIConst.MainColor, stValue); public override Color ButtonCheckedGradientBegin { get => buttonCheckedGradientBegin; }
        static Color buttonCheckedGradientEnd = UIConst.Add(UIConst.MainColor, endValue); public override Color ButtonCheckedGradientEnd { get => buttonCheckedGradientEnd; }
        static Color buttonCheckedGradientMiddle = UIConst.Add(UIConst.MainColor, midValue); public override Color ButtonCheckedGradientMiddle { get => buttonCheckedGradientMiddle; }
        static Color buttonCheckedHighlight = UIConst.Add(UIConst.MainColor, stValue + hlValue); public override Color ButtonCheckedHighlight { get => buttonCheckedHighlight; }
        static Color buttonCheckedHighlightBorder = UIConst.Add(UIConst.MainColor, borderValue + hlValue); public override Color ButtonCheckedHighlightBorder { get => buttonCheckedHighlightBorder; }

        /// <summary>
        /// Pressed offsets are shifted down by presValue: border and begin get 4 - 10 = -6, middle
        /// 0, end 10, and both highlight colours 4.
        /// </summary>
        static Color buttonPressedBorder = UIConst.Add(ColorPress, borderValue - presValue); public override Color ButtonPressedBorder { get => buttonPressedBorder; }
        static Color buttonPressedGradientBegin = UIConst.Add(ColorPress, stValue - presValue); public override Color ButtonPressedGradientBegin { get => buttonPressedGradientBegin; }
        static Color buttonPressedGradientEnd = UIConst.Add(ColorPress, endValue - presValue); public override Color ButtonPressedGradientEnd { get => buttonPressedGradientEnd; }
        static Color buttonPressedGradientMiddle = UIConst.Add(ColorPress, midValue - presValue); public override Color ButtonPressedGradientMiddle { get => buttonPressedGradientMiddle; }
        static Color buttonPressedHighlight = UIConst.Add(ColorPress, stValue - presValue + hlValue); public override Color ButtonPressedHighlight { get => buttonPressedHighlight; }
        static Color buttonPressedHighlightBorder = UIConst.Add(ColorPress, borderValue - presValue + hlValue); public override Color ButtonPressedHighlightBorder { get => buttonPressedHighlightBorder; }

        /// <summary>
        /// Selected offsets from ColorSel: border and begin 4, middle 10, end 20, highlight 10,
        /// highlight border 14.
        /// </summary>
        static Color buttonSelectedBorder = UIConst.Add(ColorSel, borderValue); public override Color ButtonSelectedBorder { get => buttonSelectedBorder; }
        static Color buttonSelectedGradientBegin = UIConst.Add(ColorSel, stValue); public override Color ButtonSelectedGradientBegin { get => buttonSelectedGradientBegin; }
        static Color buttonSelectedGradientEnd = UIConst.Add(ColorSel, endValue); public override Color ButtonSelectedGradientEnd { get => buttonSelectedGradientEnd; }
        static Color buttonSelectedGradientMiddle = UIConst.Add(ColorSel, midValue); public override Color ButtonSelectedGradientMiddle { get => buttonSelectedGradientMiddle; }
        static Color buttonSelectedHighlight = UIConst.Add(ColorSel, hlValue); public override Color ButtonSelectedHighlight { get => buttonSelectedHighlight; }
        static Color buttonSelectedHighlightBorder = UIConst.Add(ColorSel, borderValue + hlValue); public override Color ButtonSelectedHighlightBorder { get => buttonSelectedHighlightBorder; }

        /// <summary>
        /// The check background reuses the checked begin offset 4; the pressed check adds presValue
        /// instead of subtracting it (4 + 10 = 14), and the selected check uses the border offset
        /// 4.
        /// </summary>
        static Color checkBackground = UIConst.Add(UIConst.MainColor, stValue); public override Color CheckBackground { get => checkBackground; }
        static Color checkPressedBackground = UIConst.Add(ColorPress, stValue + presValue); public override Color CheckPressedBackground { get => checkPressedBackground; }
        static Color checkSelectedBackground = UIConst.Add(ColorSel, borderValue); public override Color CheckSelectedBackground { get => checkSelectedBackground; }

        /// <summary>
        /// Grip colours sit hlValue on either side of MainColor, at offsets -10 and 10.
        /// </summary>
        static Color gripDark = UIConst.Add(UIConst.MainColor, -hlValue); public override Color GripDark { get => gripDark; }
        static Color gripLight = UIConst.Add(UIConst.MainColor, hlValue); public override Color GripLight { get => gripLight; }

        /// <summary>
        /// All six image-margin colours are the same, so the margin gradient is flat.
        /// </summary>
        static Color imageMarginGradientBegin = UIConst.MainColorLight20; public override Color ImageMarginGradientBegin { get => imageMarginGradientBegin; }
        static Color imageMarginGradientEnd = UIConst.MainColorLight20; public override Color ImageMarginGradientEnd { get => imageMarginGradientEnd; }
        static Color imageMarginGradientMiddle = UIConst.MainColorLight20; public override Color ImageMarginGradientMiddle { get => imageMarginGradientMiddle; }
        static Color imageMarginRevealedGradientBegin = UIConst.MainColorLight20; public override Color ImageMarginRevealedGradientBegin { get => imageMarginRevealedGradientBegin; }
        static Color imageMarginRevealedGradientEnd = UIConst.MainColorLight20; public override Color ImageMarginRevealedGradientEnd { get => imageMarginRevealedGradientEnd; }
        static Color imageMarginRevealedGradientMiddle = UIConst.MainColorLight20; public override Color ImageMarginRevealedGradientMiddle { get => imageMarginRevealedGradientMiddle; }
        /// <summary>
        /// The menu border uses MainColor with borderValue, like the other border offsets.
        /// </summary>
        static Color menuBorder = UIConst.Add(UIConst.MainColor, borderValue); public override Color MenuBorder { get => menuBorder; }
        /// <summary>
        /// The menu item border is MenuColorLight80 taken directly, with no offset.
        /// </summary>
        static Color menuItemBorder = ColorMenuBord; public override Color MenuItemBorder { get => menuItemBorder; }
        /// <summary>
        /// Pressed and selected menu items share begin 20 and end -10 from MenuColor; the pressed
        /// state also defines a middle at 6.
        /// </summary>
        static Color menuItemPressedGradientBegin = UIConst.Add(ColorMenu, 20); public override Color MenuItemPressedGradientBegin { get => menuItemPressedGradientBegin; }
        static Color menuItemPressedGradientEnd = UIConst.Add(ColorMenu, -10); public override Color MenuItemPressedGradientEnd { get => menuItemPressedGradientEnd; }
        static Color menuItemPressedGradientMiddle = UIConst.Add(ColorMenu, 6); public override Color MenuItemPressedGradientMiddle { get => menuItemPressedGradientMiddle; }
        /// <summary>
        /// MenuItemSelected is MenuColor unshifted, while its gradient uses the 20 and -10 offsets.
        /// </summary>
        static Color menuItemSelected = ColorMenu; public override Color MenuItemSelected { get => menuItemSelected; }
        static Color menuItemSelectedGradientBegin = UIConst.Add(ColorMenu, 20); public override Color MenuItemSelectedGradientBegin { get => menuItemSelectedGradientBegin; }
        static Color menuItemSelectedGradientEnd = UIConst.Add(ColorMenu, -10); public override Color MenuItemSelectedGradientEnd { get => menuItemSelectedGradientEnd; }

        /// <summary>
        /// Both separator colours use the same -20 offset from the text colour, so SeparatorDark
        /// and SeparatorLight match.
        /// </summary>
        static Color separatorDark = UIConst.Add(ColorFont, -20); public override Color SeparatorDark { get => separatorDark; }
        static Color separatorLight = UIConst.Add(ColorFont, -20); public override Color SeparatorLight { get => separatorLight; }
        /// <summary>
        /// Menu strip begin and end are both MainColor, giving a flat background.
        /// </summary>
        static Color menuStripGradientBegin = UIConst.MainColor; public override Color MenuStripGradientBegin { get => menuStripGradientBegin; }
        static Color menuStripGradientEnd = UIConst.MainColor; public override Color MenuStripGradientEnd { get => menuStripGradientEnd; }
        /// <summary>
        /// Overflow button, rafting container, status strip, toolstrip, toolstrip panel and content
        /// panel gradients all run from stValue to endValue (offsets 4 to 20), with midValue 10
        /// where a middle colour exists.
        /// </summary>
        static Color overflowButtonGradientBegin = UIConst.Add(UIConst.MainColor, stValue); public override Color OverflowButtonGradientBegin { get => overflowButtonGradientBegin; }
        static Color overflowButtonGradientEnd = UIConst.Add(UIConst.MainColor, endValue); public override Color OverflowButtonGradientEnd { get => overflowButtonGradientEnd; }
        static Color overflowButtonGradientMiddle = UIConst.Add(UIConst.MainColor, midValue); public override Color OverflowButtonGradientMiddle { get => overflowButtonGradientMiddle; }
        static Color raftingContainerGradientBegin = UIConst.Add(UIConst.MainColor, stValue); public override Color RaftingContainerGradientBegin { get => raftingContainerGradientBegin; }
        static Color raftingContainerGradientEnd = UIConst.Add(UIConst.MainColor, endValue); public override Color RaftingContainerGradientEnd { get => raftingContainerGradientEnd; }
        static Color statusStripGradientBegin = UIConst.Add(UIConst.MainColor, stValue); public override Color StatusStripGradientBegin { get => statusStripGradientBegin; }
        static Color statusStripGradientEnd = UIConst.Add(UIConst.MainColor, endValue); public override Color StatusStripGradientEnd { get => statusStripGradientEnd; }
        /// <summary>
        /// The toolstrip border is MainColor itself; the drop-down background uses a literal offset
        /// of 20, equal to endValue but not tied to it.
        /// </summary>
        static Color toolStripBorder = UIConst.MainColor; public override Color ToolStripBorder { get => toolStripBorder; }
        static Color toolStripDropDownBackground = UIConst.Add(UIConst.MainColor, 20); public override Color ToolStripDropDownBackground { get => toolStripDropDownBackground; }
        static Color toolStripGradientBegin = UIConst.Add(UIConst.MainColor, stValue); public override Color ToolStripGradientBegin { get => toolStripGradientBegin; }
        static Color toolStripGradientEnd = UIConst.Add(UIConst.MainColor, endValue); public override Color ToolStripGradientEnd { get => toolStripGradientEnd; }
        static Color toolStripGradientMiddle = UIConst.Add(UIConst.MainColor, midValue); public override Color ToolStripGradientMiddle { get => toolStripGradientMiddle; }
        static Color toolStripPanelGradientBegin = UIConst.Add(UIConst.MainColor, stValue); public override Color ToolStripPanelGradientBegin { get => toolStripPanelGradientBegin; }
        static Color toolStripPanelGradientEnd = UIConst.Add(UIConst.MainColor, endValue); public override Color ToolStripPanelGradientEnd { get => toolStripPanelGradientEnd; }
        static Color toolStripContentPanelGradientBegin = UIConst.Add(UIConst.MainColor, stValue); public override Color ToolStripContentPanelGradientBegin { get => toolStripContentPanelGradientBegin; }
        static Color toolStripContentPanelGradientEnd = UIConst.Add(UIConst.MainColor, endValue); public override Color ToolStripContentPanelGradientEnd { get => toolStripContentPanelGradientEnd; }

    }
}
