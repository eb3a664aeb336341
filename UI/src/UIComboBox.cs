/*
 * A drop-down selector control that keeps its choices in Nodes, shows the current node's name as
 * its text, and opens a popup form shared by all instances to pick a new node. DropDown refreshes
 * the list through UpdateList, copies Nodes into the shared tree, then sizes the popup, places it
 * below the control and records this control as the popup's owner (CBox). The popup writes the
 * pick back through Node. Because the popup is static, the combo that opened it last owns it, and
 * hiding or reopening checks that owner. Up and Down keys step through Nodes directly, without the
 * popup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace UI
{
    public class UIComboBox : UIControl
    {
        /// <summary>
        /// The button at the right edge; a mouse down on it toggles the popup the same way a click
        /// on the body does.
        /// </summary>
        private UIButton dropButton = new UIButton();
        private UITextBox valueEdit = new UITextBox();

        /// <summary>
        /// Список узлов комбобокса
        /// </summary>
        public List<UITreeNode> Nodes = new List<UITreeNode>();

        /// <summary>
        /// Цвет границы
        /// </summary>        
        Color borderColor = UIConst.BorderColor;

        [Browsable(true)]
        [Category("Appearance")]
        public Color BorderColor
        {
            get { return borderColor; }

            set
            {
                borderColor = value;
                // The old pen is disposed before a new one is built, so repeated colour changes do
                // not pile up pens; OnPaint draws the border with borderPen.
                if (borderPen != null) borderPen.Dispose();
                borderPen = new Pen(borderColor);
                Invalidate();
            }
        }

        /// <summary>
        /// Кисть границы
        /// </summary>
        private Pen borderPen = new Pen(UIConst.BorderColor);

        /// <summary>
        /// Called first in DropDown, before Nodes are copied into the tree, so a handler can refill
        /// Nodes on every opening.
        /// </summary>
        public Action UpdateList;

        /// <summary>
        /// Runs after UpdateList and after the expand handler is installed, but before the tree is
        /// cleared and refilled.
        /// </summary>
        public Action OnDropDown;

        /// <summary>
        /// Asked by the popup before a picked node is accepted; returning false closes the popup
        /// and leaves Node unchanged.
        /// </summary>
        public Func<UITreeNode, bool> OnCheck;

        /// <summary>
        /// Raised by the popup only after Node has been set from a pick; SelectedName,
        /// SelectedIndex, MoveUp and MoveDown set Node without raising it.
        /// </summary>
        public Action OnChange;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string SelectedName
        {
            // Matches by name, not by reference, so it returns the first node whose NodeName
            // equals the current node's name. It returns "" when there is no current node, the
            // list is empty or no name matches.
            get { if (Nodes.Count == 0) return ""; else
                {
                    for(int i=0;i<Nodes.Count;i++)
                    {
                        if (currNode != null && Nodes[i].NodeName == currNode.NodeName) return Nodes[i].NodeName;
                    }
                    return "";
                }
            }

            set
            {
                if (Nodes.Count > 0)
                {
                    for(int i=0;i<Nodes.Count;i++)
                    {
                        // The first node with an exactly equal name wins; an unknown name leaves
                        // the current node as it is.
                        if(Nodes[i].NodeName==value)
                        {
                            Node = Nodes[i];
                            break;
                        }
                    }
                }
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int SelectedIndex
        {
            // Matches by reference. It returns 0 both when the first node is current and when
            // nothing is current or the list is empty, so 0 alone does not prove a selection.
            get { if (Nodes.Count == 0) return 0; else
                {
                    for(int i=0;i<Nodes.Count;i++)
                    {
                        if (Nodes[i] == currNode) return i;
                    }

                    return 0;
                }
            }

            set
            {
                // -1 keeps the current node, so an "unselected" index can be assigned without
                // clearing Node.
                if (value == -1) return;

                // An index at or past Nodes.Count is ignored: with 3 nodes, 3 does nothing and 2
                // selects the last one.
                if (Nodes.Count > 0 && Nodes.Count > value)
                {
                    Node = Nodes[value];
                }
            }
        }

        /// <summary>
        /// Тип комбобокса
        /// </summary>
        public int Typ;

        public bool Sorted = false;                

        /// <summary>
        /// Copied into the shared tree's ShowPlusMinus on every opening, as ImageList is copied
        /// into its IconList.
        /// </summary>
        public bool UseTree = false;

        public ImageList ImageList = null;

        /// <summary>
        /// Текущий узел с данными
        /// </summary>
        UITreeNode currNode;

        /// <summary>
        /// Blocks opening by left click on the body, and it blocks the Up and Down keys.
        /// </summary>
        public bool ReadOnly = false;

        /// <summary>
        /// When set, the popup hides this control whenever the popup itself is hidden while this
        /// control owns it.
        /// </summary>
        public bool HideAfterPopupHide = false;

        public Action<int, int> OnPopupSize;

        public int PopupWidth = 0, PopupHeight = 0;

        /// <summary>
        /// Called by the popup after a pick with the popup's current size. DropDown reuses that
        /// size on the next opening only when both saved dimensions exceed the computed ones.
        /// </summary>
        public void SetPopupSize(int w, int h)
        {
            PopupWidth = w; PopupHeight = h;
          if(OnPopupSize!=null) OnPopupSize(w, h);
        }

        public UITreeNode Node
        {
            get { return currNode; }

            // Sets Text to the node's name, or "" for null, and repaints. It does not check that
            // the node is in Nodes, and it does not raise OnChange.
            set
            {
                currNode = value;
                Text = (currNode != null) ? currNode.NodeName : "";
                Invalidate();
            }
        }

        /// <summary>
        /// Высота выпадающего списка
        /// </summary>
        int dropDownHeight = 400;

        /// <summary>
        /// Caps the height computed from the row count when the popup opens; the later
        /// screen-bottom clipping can make the popup shorter still.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        public int DropDownHeight
        {
            get { return dropDownHeight; }
            set { dropDownHeight = value; }
        }

        /// <summary>
        /// Ширина поля ввода редактора
        /// </summary>
        internal int editWidth
        {
            get
            {
                // With the default Width 120 and the 19 px button: 120 − 19 − 4 = 97.
                return Width - dropButton.Width - 4;
            }
        }

        public UIComboBoxForm TreeForm
        {
            get { return treeForm; }
        }

        /// <summary>
        /// A single popup form for all combo boxes, created with the class. Each instance's
        /// constructor and DropDown reconfigure this same form and tree.
        /// </summary>
        static UIComboBoxForm treeForm = new UIComboBoxForm();

        /// <summary>
        /// Данные об иконке в формате Base64
        /// </summary>
        private string iconData = "iVBORw0KGgoAAAANSUhEUgAAAAoAAAAQCAYAAAAvf+5AAAAABGdBTUEAALGPC/xhBQAAALtJREFUKFPljr8KgzAQxgWhfVNdXKQWB9GgRkpGRVFaSVxcbB0cXPMMzdNk85oES+kjlP7guH/ffZz1n3ieJ4qikHmeyyzLZJqmJnSNMZaEEBlF0VMLz8MwbEII4JzDsiwwTROM42hy0zQbQuhkXH3fJ5RSmOcZGGPQdR3ovixLUK4XI3oTBMGtrmto2xb6vtdOoF647usPruvaYRg+tIs+iOP47jiOva+/US8ckyRZlWitquqwj38Ey3oB+vNr51JYqzcAAAAASUVORK5CYII=";

        public UIComboBox()
        {
            Width = 120;
            Height = 23;            
            dropButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;                          //Устанавливаем свойства кнопки комбобокса
            dropButton.Font = new Font("Wingdings 3", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(2)));
            // The button icon is decoded from iconData afresh for each new combo.
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(iconData)))
            {
                ms.Position = 0;
                //Загружаем иконку на кнопку
                // A copy, since an image read from a stream needs that stream for its whole life.
                using (Image img = Image.FromStream(ms))
                    dropButton.Icon = new Bitmap(img);
            }
            dropButton.IconX = 0; dropButton.IconY = 0;
            dropButton.Size = new Size(19, 19);
            // The button sits 2 px from the top and right edges: at the default width, x = 120 −
            // 19 − 2 = 99. The right anchor keeps that gap when the control is resized.
            dropButton.Location = new Point(Width - dropButton.Width - 2, 2);
            dropButton.Name = "dropButton";
            dropButton.NeedClick = false;
            dropButton.RoundRad = 3;
            dropButton.TabIndex = 1;
            dropButton.TextX = 0;
            dropButton.TextY = 0;

            dropButton.MouseDown += dropButton_MouseDown;
            Controls.Add(dropButton);

            valueEdit.Visible = false;

            // These settings go to the shared tree, so every new combo sets them again to the same
            // values.
            treeForm.Tree.IsComboBoxTree = true;

            treeForm.Tree.UseBorder = false;
        }

        /// <summary>
        /// Изменение контента
        /// </summary>
        private void valueTextChanged(object sender, EventArgs e)
        {
        }

        public void Clear()
        {
            // Node is cleared first so Text becomes "" before the nodes are released; Free is
            // called only on nodes whose Use flag is set.
            Node = null;
            foreach (var item in Nodes)
            {
                if (item.Use) { item.Free(); }
            }
            Nodes.Clear();
        }

        /// <summary>
        /// Drop комбобокса
        /// </summary>
        public void DropDown()
        {
            if (UpdateList != null) UpdateList();

            // Starts each opening with an empty search, so the list is unfiltered.
            treeForm.findTextBox.Text = "";

            treeForm.Tree.ShowPlusMinus = UseTree;

            treeForm.Tree.IconList = ImageList;

            var popUpPos = this.PointToScreen(new Point(0, 20));

            // The expand handler is set only once, on the shared tree, so it works on the combo
            // that owns the popup (CBox). It limits the height to 600 px and to the screen space
            // below that combo.
            if (treeForm.Tree.OnNodeExpanded == null)
            {
                // The first opening installs this handler, and later openings skip it. It reads
                // its owner from treeForm.CBox at expand time, so it always acts on the combo that
                // opened the popup last.
                treeForm.Tree.OnNodeExpanded = node =>
                {
                    var box = treeForm.CBox;
                    var c = treeForm.Tree.OpenedNodesCount;
                    const int limitMax = 600;
                    // Example with a row height of 20: 25 open rows give 21 × 25 + 10 = 535 px,
                    // while 40 rows give 850, which is capped at 600.
                    var n = (treeForm.Tree.RowHeight + 1) * c + 10;
                    if (n > limitMax) treeForm.Height = limitMax; else
                    treeForm.Height = n;

                    Screen curScreen = Screen.FromControl(box);

                    Point p1 = box.Parent.PointToScreen(new Point(box.Left, box.Top + box.Height));

                    if (curScreen.WorkingArea.Bottom - p1.Y < treeForm.Height)
                    {
                        treeForm.Height = curScreen.WorkingArea.Bottom - p1.Y;
                    }

                    // Expanding can reveal longer or deeper rows, so the width is measured again.
                    treeForm.SetWidth();
                };
            }
            if (OnDropDown != null) OnDropDown();

            //Чистим дерево для быстрого заполнения
            treeForm.Tree.Nodes.Clear();            

            // The nodes are added by reference to the tree's root, so the tree and this combo
            // share the same node objects.
            for (int i = 0; i < Nodes.Count; i++)
            {
                treeForm.Tree.Node.Add(Nodes[i]);
            }

            treeForm.Tree.CalcAll();
            // This is a provisional width; it is replaced by getDropWidth once the form has been
            // shown.
            treeForm.Width = Width; //Устанавливваем ширину окна выпадающего списка                        

            Point loc = Parent.PointToScreen(new Point(Left, Top + Height));

            // Setting the owner here makes the popup's pick, hide and expand logic act on this
            // combo.
            treeForm.CBox = this;
            //Устанавливаем ссылку на главную форму для правильного позиционировкания
            Control parent = Parent;
            // Walks up to the top-level control. ParentMainForm is replaced only when that control
            // is a Form; otherwise the shared form keeps its previous value, which the popup's
            // timer reads.
            for (; parent.Parent != null; parent = parent.Parent) ;
            if (parent is Form) treeForm.ParentMainForm = (Form)parent;

            // Example with a row height of 20: 5 open rows give 21 × 5 + 10 = 115, below the
            // default cap of 400, so the height is 115. 30 rows give 640, so the height becomes
            // 400.
            var m = (treeForm.Tree.RowHeight + 1) * treeForm.Tree.OpenedNodesCount + 10;

            treeForm.findPanel.Visible = false;

            if (m < dropDownHeight)
            {
                // An empty list still gets a fixed 39 px popup rather than a height of 10.
                if (Nodes.Count == 0)
                    treeForm.Height = 4 + 30 + 4 + 1; // min 30, 30+1 для рамки
                else
                    treeForm.Height = m;
            }
            else
            {
                treeForm.Height = dropDownHeight;
            }

            // The form is shown and hidden once at −1000,−1000 before its first real opening.
            // Because the form is shared, FirstShow then stays false for every combo.
            if (treeForm.FirstShow)
            {
                treeForm.Top = -1000;
                treeForm.Left = -1000;
                treeForm.Show();
                treeForm.Top = -1000;
                treeForm.Left = -1000;
                treeForm.Hide();
                treeForm.FirstShow = false;
            }

            Screen screen = Screen.FromControl(this);

            Point p = Parent.PointToScreen(new Point(Left, Top + Height));
            // The location is assigned both before and after Show, so the form ends up just below
            // the control's bottom edge.
            treeForm.Top = p.Y;
            treeForm.Left = p.X;
            treeForm.Tree.CalcAll();
            treeForm.Show();
            treeForm.Top = p.Y;
            treeForm.Left = p.X;
            // The content width is also stored as DefWidth, the minimum that SetWidth keeps when
            // nodes are expanded.
            treeForm.DefWidth = treeForm.Width = getDropWidth();
            
            // The saved size wins only if it is larger in both dimensions: a saved 300×500
            // replaces a computed 180×400, but 300×300 does not.
            if (PopupWidth > treeForm.Width && PopupHeight > treeForm.Height)
            {
                treeForm.Width = PopupWidth;
                treeForm.Height = PopupHeight;
            }

            // Clips the popup to the screen's working area: with the bottom at 1040 and p.Y at
            // 900, a 400 px popup shrinks to 140.
            if (screen.WorkingArea.Bottom - p.Y < treeForm.Height)
            {
                treeForm.Height = screen.WorkingArea.Bottom - p.Y;
            }

            treeForm.Tree.CalcAll();
        }

        /// <summary>
        /// Показать поле ввода
        /// </summary>
        private void showEditValue()
        {
            valueEdit.Text = "";                                                    //Размещаем textbox над комбобоксом
            valueEdit.Left = 2;
            valueEdit.Top = 2;
            // 21 is the 19 px button plus its 2 px margin, so the edit box ends before the button.
            valueEdit.Width = Width - 21 - 2;
            valueEdit.TextControl.Focus();
            valueEdit.Visible = true;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only Ctrl on its own counts, because ModifierKeys must equal Control exactly;
            // Ctrl+Shift falls through to the left-button branch.
            if (ModifierKeys == Keys.Control)
            {
                UIComboBox_DoubleClick(this, e);
            }
            else if (e.Button == MouseButtons.Left && !ReadOnly)
            {
                BoxClick();
            }
        }

        /// <summary>
        /// Click по комбобоксу
        /// </summary>
        public void BoxClick()
        {
            // Acts as a toggle. If the open popup belongs to another combo, it is hidden and then
            // reopened for this one.
            if (treeForm.Visible)
            {
                treeForm.Hide();
                if (treeForm.CBox != this) DropDown();
            }
            else DropDown();           
        }


        public void MoveUp()
        {
            // Matches the current node by reference and stops at the first item without wrapping.
            for (int i = 0; i < Nodes.Count; i++)
            {
                if (Nodes[i] == Node)
                {
                    if (i > 0) Node = Nodes[i - 1];
                    return;
                }
            }
        }

        public void MoveDown()
        { 
            for (int i = 0; i < Nodes.Count; i++)
            {
                if (Nodes[i] == Node)
                {
                    // Stops at the last item without wrapping.
                    if (i < Nodes.Count - 1) Node = Nodes[i+1];
                    return;
                }
            }
        }
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (!Visible)
            {
                // Only a popup owned by this combo is closed and cleared; a popup open for another
                // combo is left alone.
                if (treeForm.Visible && treeForm.CBox == this)
                {
                    treeForm.Visible = false;
                    treeForm.Tree.Clear();
                }
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Up)
            {
                // Up and Down change the value at once without opening the popup, unless the combo
                // is ReadOnly. A current node that is not in Nodes is left unchanged.
                if (!ReadOnly) MoveUp();
                // Returning true marks the key as handled, so the arrow keys do not move focus to
                // another control.
                return true;
            }
            else if (keyData == Keys.Down)
            {
                if (!ReadOnly) MoveDown();
                return true;
            }
            else return base.ProcessCmdKey(ref msg,keyData);
        }

        /// <summary>
        /// Обработка события отрисовки
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            //Рисуется только для визабл компонентов
            if(Visible && Parent != null)
            {
                if (e.Graphics.SmoothingMode != System.Drawing.Drawing2D.SmoothingMode.HighQuality)
                    e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                if (e.Graphics.TextRenderingHint != System.Drawing.Text.TextRenderingHint.AntiAliasGridFit)
                    e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                // The background and border are inset by 1 px with a radius of 3. The text is
                // drawn twice: first with the shadow brush into UIConst.Add(t, 1), then over it
                // with the text brush, or with the darker brush when the control is disabled.
                GR.FillRoundRectangle(e.Graphics, UIConst.BackEditBrush,
                                       1, 1, Width - 4, Height - 2, 3);
                GR.DrawRoundRectangle(e.Graphics, borderPen,
                                       1, 1, Width - 3, Height - 3, 3);

                Rectangle t = new Rectangle(ClientRectangle.X+3, ClientRectangle.Y,                  //прямоугольник для отрисовки
                                    ClientRectangle.Width, ClientRectangle.Height);
            
                e.Graphics.DrawString(Text, Font, UIConst.BrushTextShadow,
                                   UIConst.Add(t, 1), UIConst.RBStringFormat);
                e.Graphics.DrawString(Text, Font, Enabled ? UIConst.TextBrush : UIConst.TextBrushDark120,
                                   t, UIConst.RBStringFormat);
            }
        }

        /// <summary>
        /// Estimates 10 px per character of the longest name, but never less than the control's
        /// width. For example, 18 characters give 180; 8 characters give 80, which is raised to
        /// Width.
        /// </summary>
        private int getDropWidth()
        {
            var maxLen = 0;
            foreach (var node in Nodes)
{
                if (node.NodeName.Length > maxLen)
                    maxLen = node.NodeName.Length;
            }

            maxLen *= 10;
            if (maxLen < Width)
                maxLen = Width;
            return maxLen;
            }
        /// <summary>
        /// Клик по кнопке выпадающего списка
        /// </summary>
        private void dropButton_MouseDown(object sender, EventArgs e)
        {
            // Uses the same Ctrl rule as OnMouseDown; any other mouse down toggles the popup.
            if (ModifierKeys == Keys.Control)
            {
                UIComboBox_DoubleClick(this, e);
            }
            else BoxClick();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.DoubleClick += new System.EventHandler(this.UIComboBox_DoubleClick);
            this.ResumeLayout(false);

        }

        private void UIComboBox_DoubleClick(object sender, EventArgs e)
        {

        }
    }
}
