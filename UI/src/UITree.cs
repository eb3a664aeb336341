/*
 * Shows a hierarchy of UITreeNode objects as a scrollable list of rows that this control draws
 * itself. CalcAll flattens the shown nodes into drawList, which painting, hit-testing and keyboard
 * movement all read, so node changes appear only after CalcAll runs. Scrolling is one non-positive
 * offset, ScrollDelta, which checkScroll clamps to the range the content allows. A left click is
 * sorted by its x position into expand, check or select. Each callback is raised after the tree
 * has updated its own state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace UI
{
    /// <summary>
    /// Custom-drawn tree. The rows are the nodes under Node that CalcAll lists; each row is painted
    /// by UITreeNode.DrawNode, whose geometry the mouse handling below follows: a row starts at
    /// ScrollDelta + row number * RowHeight + 5, with the plus/minus box, the check box, the icon
    /// and the text from the node's indent to the right.
    /// </summary>
    public class UITree : UIControl
    {
        /// <summary>
        /// Signature of OnDrawValue. The value is passed by reference, so a handler can replace the
        /// text passed in.
        /// </summary>
        public delegate void DrawValueEvent(UITreeNode node, ref string value);

        /// <summary>
        /// Root node. Its children are the top rows; the root itself is a row only with UseMainNode.
        /// </summary>
        public UITreeNode Node = UITreeNode.New();

        public List<UITreeNode> Nodes { get { return Node.Nodes; } }

        /// <summary>
        /// Flattened rows in display order: entry i is row i for painting and hit-testing. Only
        /// CalcAll refills it.
        /// </summary>
        private List<UITreeNode> drawList = new List<UITreeNode>();

        public int RowHeight = 20;
        public int RowIndent = 16;
        public int RowLeft = 2;
        public int RowRight = 2;
        /// <summary>
        /// Width of the scroll bar track and thumb that OnPaint draws at the right edge.
        /// </summary>
        public int scrollWidth = 8;
        /// <summary>
        /// CalcAll sets this when the rows are taller than the control. It widens the range
        /// checkScroll allows and turns on the scroll bar.
        /// </summary>
        public bool HasScroll;
        /// <summary>
        /// Vertical offset of the rows in pixels. It is 0 at the top and negative when scrolled
        /// down.
        /// </summary>
        public int ScrollDelta { get; set; }

        public Image PlusImage { get; set; }
        public Image MinusImage { get; set; }
        public Image CheckBGImage { get; set; }
        public Image CheckFullImage { get; set; }
        public Image CheckPartImage { get; set; }
        public ImageList IconList { get; set; }

        public bool ShowPlusMinus { get; set; } = true;
        public bool ShowPlusMinusAllways { get; set; }
        public bool ShowCheck { get; set; }
        public bool ShowValues { get; set; }
        public bool UseMainNode { get; set; }
        public bool UseEditBackColor { get; set; }
        public bool IsMouseHover { get; set; }
        public bool EnterAsDblClick { get; set; }
        public bool IsComboBoxTree { get; set; }
        public Color SelectionColor { get; set; }
        public bool UseDragDrop { get; set; }
        public bool UseEditValue { get; set; }
        public bool UseRightLeft { get; set; }

        /// <summary>
        /// Folder that UITreeNode.SaveDir starts from.
        /// </summary>
        public string SaveFilePath = "";

        public DrawValueEvent OnDrawValue;
        /// <summary>
        /// When set, a click on the check box toggles the node only if this returns true. A false
        /// result lets the click fall through to selection.
        /// </summary>
        public Func<UITreeNode, bool> OnCheckCkeckingNode;
        public Action<UITreeNode> OnAfterSelect;
        public Action<UITreeNode> OnNodeClick;
        public Action<UITreeNode> OnNodeExpanded;
        public Action<UITreeNode> OnCheckNode;

        public bool UseBorder = true;
        private Color borderColor = UIConst.HLColor;
        private float borderWidth = 1.7f;
        /// <summary>
        /// The BorderColor and BorderWidth setters rebuild this pen from both values and dispose
        /// the previous one.
        /// </summary>
        private Pen penBorder;
        private SolidBrush bgBrush;

        [Browsable(true)]
        [Category("Appearance")]
        public Color BorderColor
        {
            get { return borderColor; }
            set
            {
                borderColor = value;
                if (penBorder != null) penBorder.Dispose();
                penBorder = new Pen(borderColor, borderWidth);
                Invalidate();
            }
        }

        [Browsable(true)]
        [Category("Appearance")]
        public float BorderWidth
        {
            get { return borderWidth; }
            set
            {
                borderWidth = value;
                if (penBorder != null) penBorder.Dispose();
                penBorder = new Pen(borderColor, borderWidth);
                Invalidate();
            }
        }

        [Browsable(true)]
        [Category("Appearance")]
        public int Radius { get; set; } = 5;

        UITreeNode selectedNode;

        /// <summary>
        /// OnAfterSelect is called when the selection moves to another node.
        /// </summary>
        [Browsable(false)]
        public UITreeNode SelectedNode
        {
            get { return selectedNode; }
            set
            {
                // An equal value returns early, so selecting the current node again neither
                // repaints nor raises OnAfterSelect.
                if (selectedNode == value) return;
                selectedNode = value;
                Invalidate();
                // Setting null clears the selection and repaints, but raises no callback.
                if (value != null && OnAfterSelect != null) OnAfterSelect(value);
            }
        }

        public UITree()
        {
            penBorder = new Pen(borderColor, borderWidth);
            Node.SetTree(this);
        }

        /// <summary>
        /// Rows shown below the root.
        /// </summary>
        public int OpenedNodesCount
        {
            get
            {
                // GetOpenedNodesCount adds to this count by reference as it walks the nodes.
                int n = 0;
                Node.GetOpenedNodesCount(ref n);
                return n;
            }
        }

        /// <summary>
        /// Rebuilds the shown rows, keeps the scroll offset in range and repaints.
        /// </summary>
        public void CalcAll()
        {
            // The list is cleared first, so the rows are rebuilt from scratch.
            drawList.Clear();
            Node.CalcDrawList(drawList, this);
            // HasScroll must be set before checkScroll, which uses it to choose the lowest allowed
            // offset.
            HasScroll = contentHeight > Height;
            checkScroll();
            Invalidate();
        }

        /// <summary>
        /// 5 px above the first row; the last pixel line of each row is the gap to the next.
        /// </summary>
        int contentHeight { get { return drawList.Count * RowHeight + 4; } }

        /// <summary>
        /// Top of a shown row, as UITreeNode.DrawNode places it.
        /// </summary>
        int rowTop(int row) { return ScrollDelta + row * RowHeight + 5; }

        void checkScroll()
        {
            // Example: Height 100 and 10 rows of 20 give contentHeight 204, so ScrollDelta is kept
            // between -104 and 0. Without a scroll bar it is forced to 0.
            int min = HasScroll ? Height - contentHeight : 0;
            if (ScrollDelta < min) ScrollDelta = min;
            if (ScrollDelta > 0) ScrollDelta = 0;
        }

        public void GetImageIndex(UITreeNode node)
        {
            // The icon index is the sum of the node's type number and state number.
            node.ImageIndex = node.NodeType + node.NodeState;
        }

        /// <summary>
        /// Empties the root and the selection. The nodes are not freed, because the shared combo
        /// popup shows nodes that its combo boxes own.
        /// </summary>
        public void Clear()
        {
            Node.Nodes.Clear();
            selectedNode = null;
            // Rebuilding empties drawList, so no removed row can still be painted or clicked.
            CalcAll();
        }

        public UITreeNode GetNodeAt(int x, int y)
        {
            // Example with RowHeight 20 and ScrollDelta 0: y 30 gives dy 25 and row 1. Any y above
            // 5, any x outside the width, or any point below the last row gives null.
            int dy = y - rowTop(0);
            if (dy < 0 || x < 0 || x > Width) return null;
            int row = dy / RowHeight;
            return row < drawList.Count ? drawList[row] : null;
        }

        public void SelectNextNode()
        {
            // IndexOf gives -1 when nothing shown is selected, so Down then selects row 0. An
            // empty list leaves the selection alone.
            int i = drawList.IndexOf(selectedNode);
            if (i < drawList.Count - 1) selectRow(i + 1);
        }

        public void SelectPriorNode()
        {
            // With no selection, Up also starts at row 0. On the first row it does nothing.
            int i = drawList.IndexOf(selectedNode);
            if (i > 0) selectRow(i - 1);
            else if (i < 0 && drawList.Count > 0) selectRow(0);
        }

        void selectRow(int row)
        {
            SelectedNode = drawList[row];
            // Scrolls just enough for the row to stand inside the control.
            int top = rowTop(row);
            // Example: a row whose top is at -15 adds 15 to ScrollDelta, and a row whose last
            // pixel lies 7 below Height subtracts 7. checkScroll then clamps the result.
            if (top < 0) ScrollDelta -= top;
            else if (top + RowHeight - 1 > Height) ScrollDelta -= top + RowHeight - 1 - Height;
            checkScroll();
            Invalidate();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Returning true marks Up and Down as handled, so they move the selection instead of
            // going on to the form.
            if (keyData == Keys.Up)
            {
                SelectPriorNode();
                return true;
            }
            else if (keyData == Keys.Down)
            {
                SelectNextNode();
                return true;
            }
            else return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Any mouse button focuses the tree, but only the left button acts on a row.
            Focus();
            UITreeNode node = GetNodeAt(e.X, e.Y);
            if (node == null || e.Button != MouseButtons.Left) return;

            int lev = node.GetLevel(this);
            // x is where the node's indent starts: RowIndent times its level, with a negative
            // level counted as 0. Example: level 2 with RowIndent 16 gives 32.
            int x = RowIndent * (lev < 0 ? 0 : lev);
            int xPlus = 0;
            // The plus/minus zone exists only when both images are set and the node is not the
            // main node. Its width is the plus image's width.
            if (ShowPlusMinus && PlusImage != null && MinusImage != null && !node.MainNode) xPlus = PlusImage.Width;

            // A click in the zone toggles only nodes with children. On a childless node it also
            // misses the check zone and selects the node.
            if (xPlus > 0 && e.X >= x && e.X < x + xPlus && node.Nodes.Count > 0)
            {
                node.ChangeExpand(this);
                // The rows are rebuilt before OnNodeExpanded runs, so the handler sees the new
                // layout.
                CalcAll();
                if (OnNodeExpanded != null) OnNodeExpanded(node);
            }
            else if (ShowCheck && CheckBGImage != null && CheckFullImage != null
                && (OnCheckCkeckingNode == null || OnCheckCkeckingNode(node))
                && e.X >= x + xPlus && e.X < x + xPlus + CheckBGImage.Width)
            {
                // The node's new state goes to SetNodesChecked, then setParentChecked runs. Both
                // happen before the repaint and OnCheckNode.
                node.Checked = !node.Checked;
                node.SetNodesChecked(node.Checked);
                node.setParentChecked();
                Invalidate();
                if (OnCheckNode != null) OnCheckNode(node);
            }
            else
            {
                SelectedNode = node;
                if (OnNodeClick != null) OnNodeClick(node);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // With IsMouseHover the selection follows the pointer. OnAfterSelect is raised each
            // time the pointer enters another row.
            if (IsMouseHover)
            {
                UITreeNode node = GetNodeAt(e.X, e.Y);
                if (node != null) SelectedNode = node;
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // One wheel notch (Delta 120) moves one row, and integer division drops a partial
            // delta under 120. A positive delta scrolls toward the top, where checkScroll clamps
            // at 0.
            ScrollDelta += e.Delta / 120 * RowHeight;
            checkScroll();
            Invalidate();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Height decides HasScroll and the scroll range, so a resize rebuilds the rows and
            // clamps the offset again.
            CalcAll();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // The brush is made again only when BackColor has changed since the last paint.
            if (bgBrush == null || bgBrush.Color != BackColor)
                bgBrush = new SolidBrush(BackColor);
            g.FillRectangle(bgBrush, ClientRectangle);

            for (int i = 0; i < drawList.Count; i++)
            {
                int y = rowTop(i);
                // Only rows that overlap the visible height are drawn.
                if (y + RowHeight >= 0 && y <= Height) drawList[i].DrawNode(g, this);
            }

            if (HasScroll)
            {
                // The thumb stands for the shown part of the rows and moves with ScrollDelta.
                int h = Height - 4;
                // The thumb is at least one row tall. Example: Height 100 and contentHeight 204
                // give h 96 and a thumb of max(20, 9600 / 204 = 47) = 47.
                int thumb = Math.Max(RowHeight, h * Height / contentHeight);
                // Continuing that example, at ScrollDelta -104 the top is 2 + 49 * 104 / 104 = 51,
                // so the thumb ends at 98, the bottom of the track.
                int top = 2 + (h - thumb) * -ScrollDelta / (contentHeight - Height);
                g.FillRectangle(UIConst.MainBrushLight10, Width - scrollWidth - 2, 2, scrollWidth, h);
                GR.FillRoundRectangle(g, UIConst.MainBrushLight40, Width - scrollWidth - 2, top, scrollWidth, thumb, 3);
            }

            if (UseBorder)
            {
                if (g.SmoothingMode != System.Drawing.Drawing2D.SmoothingMode.HighQuality)
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                // The border is drawn last, so no row paints over it.
                GR.DrawRoundRectangle(g, penBorder, 1, 0, Width - 2, Height - 1, Radius);
            }
        }
    }
}
