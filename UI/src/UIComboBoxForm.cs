/*
 * A popup form that serves every UIComboBox: a tree of the owner's nodes, plus a search box that
 * appears when the user types. The owning combo (CBox) fills Tree and sizes the form. A click or
 * Enter on a leaf goes through onNodeClick, which asks CBox.OnCheck, sets CBox.Node, raises
 * OnChange, saves the popup size and hides the form. While the form is visible it registers as an
 * application message filter and runs a 100 ms timer, and both hide it when the mouse leaves the
 * relevant area. Typing two or more characters filters non-folder nodes by name, ignoring case.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace UI
{
    public struct CBValItem : IComparable<CBValItem>
    {
        public long ID;
        public int Typ;
        public String Name;        

        public int CompareTo(CBValItem other)
        {
            // The comparison is ordinal, so uppercase sorts before lowercase: "B" comes before
            // "a".
            return String.Compare(Name, other.Name, StringComparison.Ordinal);
        }

    }

    /// <summary>
    /// Форма профессионального проводника комбобокса
    /// </summary>
    public partial class UIComboBoxForm : UIForm, IMessageFilter
    {
        #region Fields
        /// <summary>
        /// Ссылка на комбобокс,порождающий данную форму
        /// </summary>
        public UIComboBox CBox;

        /// <summary>
        /// Ссылка на главную форму приложения для того чтобы сворачивать форму при перемещении родительского окна
        /// </summary>
        public Form ParentMainForm;

        /// <summary>
        /// Set by UIComboBox.DropDown; SetWidth never makes the form narrower than this.
        /// </summary>
        public int DefWidth;

        /// <summary>
        /// Ссылка на дерево выводимое в форме выпадающего меню комбобокса
        /// </summary>
        public UITree Tree;

        /// <summary>
        /// Таймер для отслеживания потерии фокуса приложением
        /// </summary>
        private Timer checktimer = new Timer();

        /// <summary>
        /// When true, a node with children is picked like a leaf instead of being expanded or
        /// collapsed.
        /// </summary>
        public bool SelectList = false;

        /// <summary>
        /// Метка отличает первое появление формы для предотвращения визуального эффекта формы в левом верхнем углу экрана
        /// </summary>
        public bool FirstShow = true;

        /// <summary>
        /// Set on each show, so the first timer tick after showing brings the form to the front and
        /// repaints it once.
        /// </summary>
        bool justShown = true;

        public UITextBox findTextBox;
        public UIPanelBase findPanel;

        #endregion

        #region Ctor
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public UIComboBoxForm()
        {
            InitializeComponent();
            Controls.Add(Tree);

            // The timer only runs while the form is visible; OnVisibleChanged enables and disables
            // it.
            checktimer.Interval = 100;
            checktimer.Tick += onCheckTimer;
            Tree.OnNodeClick = onNodeClick;
            Tree.ShowValues = false;

            VisibleChanged += (sender, args) =>
            {
                // When the owner asked for it, hiding the popup hides the owner too. On show,
                // focus goes to the search box so that typed keys reach it.
                if (!Visible && CBox != null && CBox.HideAfterPopupHide)
                {
                    CBox.Hide();
                }

                if (Visible)
                {
                    findTextBox.TextControl.Focus();
                }
            };

            findTextBox.TextControl.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Escape)
                {
                    // Escape closes the popup, and clearing the text refills the tree with the
                    // full list through TextChanged.
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    Hide();
                    findTextBox.Text = "";
                }
                else if (e.KeyCode == Keys.Up)
                {
                    // Up and Down move the tree selection while focus stays in the search box.
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    Tree.SelectPriorNode();
                }
                else if (e.KeyCode == Keys.Down)
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    Tree.SelectNextNode();
                }
                else if (e.KeyCode == Keys.Return)
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    if (Tree.SelectedNode != null)
                    {
                        onNodeClick(Tree.SelectedNode);
                    }
                }
            };
            findTextBox.TextControl.TextChanged += (sender, e) =>
            {
                // One character or none shows the full list; two or more characters filter it. For
                // example, "ab" keeps "Tabs" and "LAB". Each top node is tested, then its
                // descendants through EnumNodes, and folders are never listed.
                if (findTextBox.Text.Length > 1)
                {
                    if (CBox != null)
                    {
                        Tree.Nodes.Clear();
                        foreach (var node in CBox.Nodes)
                        {
                            if (!node.IsFolder && node.NodeName.ToLower().Contains(findTextBox.Text.ToLower()))
                            {
                                Tree.Node.Add(node);
                            }
                            node.EnumNodes((n) =>
                            {
                                if (!n.IsFolder && n.NodeName.ToLower().Contains(findTextBox.Text.ToLower()))
                                {
                                    Tree.Node.Add(n);
                                }
                            });
                        }
                        // The first hit is selected so that Enter picks it straight away.
                        if (Tree.Nodes.Count > 0) Tree.SelectedNode = Tree.Nodes[0];
                        Tree.CalcAll();
                    }
                }
                else
                {
                    Tree.Nodes.Clear();
                    for (int i = 0; i < CBox.Nodes.Count; i++)
                    {
                        Tree.Node.Add(CBox.Nodes[i]);
                    }
                    if (Tree.Nodes.Count > 0) Tree.SelectedNode = Tree.Nodes[0];
                    Tree.CalcAll();
                }
            };

            findTextBox.TextControl.LostFocus += (b, c) =>
            {
                // The panel hides on focus loss only when the search text is empty, so an active
                // filter stays visible.
                if (String.IsNullOrEmpty(findTextBox.TextControl.Text))
                {
                    findPanel.Visible = false;
                }
            };

            Tree.KeyDown += (sender, args) =>
            {
                // Enter picks the selected node; letter and digit keys open the search panel and
                // carry the typed character into it.
                if (args.KeyCode == Keys.Return)
                {
                    onNodeClick(Tree.SelectedNode);
                }
                else if (args.KeyCode >= Keys.D0 && args.KeyCode <= Keys.Z) //Цифры и буквы
                {
                    // The popup grows by the panel height, once, so the tree keeps its visible rows
                    // when the search panel appears.
                    if (!findPanel.Visible) Height += findPanel.Height;
                    findPanel.Visible = true;
                    Tree.BringToFront();
                    // The key is turned into a character by hand, because KeyDown gives a key code
                    // and not typed text. The caret then goes to the end.
                    findTextBox.TextControl.Text += getChar(args).ToString();
                    findTextBox.TextControl.SelectionStart = findTextBox.TextControl.Text.Length;
                    findTextBox.TextControl.Focus();
                }
                else if (args.KeyCode == Keys.Escape)
                {
                    // The form shrinks by the panel height only while the search box is visible,
                    // so Escape does not shrink it twice.
                    if (findTextBox.Visible)
                    {
                        Height -= findPanel.Height;
                        findPanel.Visible = false;
                        Tree.BringToFront();
                    }
                }
            };

        }

        /// <summary>
        /// Only letters get their case from Shift: the A key without Shift gives KeyValue 65 + 32 =
        /// 97, 'a', and with Shift it gives 'A'. Other keys, such as digits, are cast directly.
        /// </summary>
        private char getChar(KeyEventArgs e)
        {
            var keyCode = e.KeyValue;
            if ((!e.Shift) && (keyCode >= (int)Keys.A && keyCode <= (int)Keys.Z))
                return (char)(keyCode + 32);
            return (char)keyCode;
        }

        /// <summary>
        /// Each row's width is its indent plus 10 px per character: at level 2 with RowIndent 16, a
        /// 12-character name needs 32 + 120 = 152 px. The method recurses only into expanded nodes,
        /// so hidden rows do not widen the form.
        /// </summary>
        private void checkOpenedNode(ref int maxWidth, UITreeNode parent)
        {
            foreach (UITreeNode node in parent.Nodes)
            {
                var level = node.GetLevel(Tree); //Level
                const int wordLengthWithIndent = 10;
                int width = node.NodeName.Length * wordLengthWithIndent; //Длина 
                int concreteLineWidth = level * Tree.RowIndent + width;
                if (concreteLineWidth > maxWidth)
                {
                    maxWidth = concreteLineWidth;
                }
                if (node.IsExpanded(Tree))
                    checkOpenedNode(ref maxWidth, node);
            }
        }

        public void SetWidth()
        {
            // Repaints the tree immediately, before the rows are measured.
            Tree.Invalidate();
            Tree.Update();

            var maxLen = 0;
            // The root's children are the top rows, so those are measured too.
            checkOpenedNode(ref maxLen, Tree.Node);

            // Example: with DefWidth 180, rows measuring 152 leave the width at 180.
            if (maxLen < DefWidth) maxLen = DefWidth;

            Width = maxLen;
        }

        /// <summary>
        /// Обработка клика по нодам
        /// </summary>
        /// <param name="node">Нода породнившая событие</param>
        private void onNodeClick(UITreeNode node)
        {
            // Unless SelectList is set, a node with children is expanded or collapsed instead of
            // picked. A null node goes to the else branch, which only clears the search text.
            if (!SelectList && node != null && node.Nodes.Count > 0)
            {
                node.ChangeExpand(Tree);
                Tree.CalcAll();
            }
            else
            {
                // Clearing the search restores the full list before the pick is applied.
                findTextBox.Text = "";

                if (node != null && CBox != null)
                {
                    if (CBox.OnCheck != null)
                    {
                        if (!CBox.OnCheck(node))
                        {
                            Hide();
                            return;
                        }
                    }

                    CBox.Node = node;
                    if (CBox.OnChange != null) CBox.OnChange();
                    Tree.SelectedNode = node;

                    // The current size is handed back to the owner so that the next DropDown can
                    // reuse it.
                    CBox.SetPopupSize(Width, Height);

                    Hide();
                }
            }
        }
        #endregion

        #region Dtor

        ~UIComboBoxForm()
        {
            if (checktimer != null)
            {
                checktimer.Enabled = false;
                checktimer.Dispose();
                checktimer = null;
            }
        }
        #endregion

        #region Methods

        private void onCheckTimer(object sender, EventArgs eventArgs)
        {
            #region Сворачиваем окно при перемещении формы родителя параллельно с ним
            // The popup hides when the mouse is outside the main form's bounds, widened by 25 px
            // above and below, and also outside the popup itself. The mouse position is polled
            // every 100 ms, whether or not any button is pressed.
            Point mainFormLocation = new Point(ParentMainForm.Left, ParentMainForm.Top);
            Point location = Control.MousePosition;
            Point clientlocation = PointToClient(location);
            Rectangle rect = ClientRectangle;
            if (!(location.X > mainFormLocation.X && location.X < mainFormLocation.X + ParentMainForm.Width &&
                  location.Y > mainFormLocation.Y - 25 && location.Y < mainFormLocation.Y + ParentMainForm.Height + 25))
            {
                if (!rect.Contains(clientlocation))
                    Hide();
            }

            //Делаем так чтобы дерево сразу же было подсвечено при отображении
            if (justShown)
            {
                justShown = false;
                BringToFront();
                Invalidate();
            }
            #endregion
        }

        public bool PreFilterMessage(ref Message m)
        {
            // Only key-down messages are handled in this branch.
            if (m.Msg == 0x100) //Нажата клавиша
            {
                // The key code is taken from the low 16 bits of WParam.
                var key = (Keys)((int)m.WParam & 0xFFFF);
                if (key == Keys.Return)
                {
                    // Taken here, so the focused control's own Enter handling does not pick again.
                    onNodeClick(Tree.SelectedNode);
                    return true;
                }
                else if ((key >= Keys.D0 && key <= Keys.Z) || (key >= Keys.NumPad0 && key <= Keys.NumPad9))
                {
                    // The first letter or digit opens the panel, focuses the search box and
                    // re-sends the same key message to it so the character is typed there. Once
                    // the panel is visible, later keys are not touched here.
                    if (!findPanel.Visible)
                    {
                        Height += findPanel.Height;
                        findPanel.Visible = true;
                        Tree.BringToFront();
                        findTextBox.TextControl.Focus();
                        Win32.SendMessage(findTextBox.TextControl.Handle, m.Msg, m.WParam, m.LParam);
                    }
                }
                else if (key == Keys.Escape)
                {
                    // As in the tree's own handler, the form shrinks only while the search box is
                    // visible.
                    if (findTextBox.Visible)
                    {
                        Height -= findPanel.Height;
                        findPanel.Visible = false;
                        Tree.BringToFront();
                    }
                }
            }
            else if (m.Msg == 0x0202 || m.Msg == 0x0204)
            {
                // On a left or right button release, the popup closes when the pointer is outside
                // the form, widened by 25 px above and below.
                Point formLocation = new Point(Left, Top);
                Point location = Control.MousePosition;
                if (!(location.X > formLocation.X && location.X < formLocation.X + Width &&
                      location.Y > formLocation.Y - 25 && location.Y < formLocation.Y + Height + 25))
                {
                    Hide();
                }
            }
            // Apart from Enter, messages are passed on and not swallowed.
            return false;
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (Visible)
            {
                // The filter and the timer are paired with visibility: both start on show and both
                // stop on hide, so a hidden popup reacts to no input.
                Application.AddMessageFilter(this);
                justShown = true;
                checktimer.Enabled = true;
            }
            else
            {
                Application.RemoveMessageFilter(this);
                checktimer.Enabled = false;
            }
        }

        private void Tree_MouseMove(object sender, MouseEventArgs e)
        {
            // Hovering selects the row under the pointer, so a later Enter picks the row that was
            // last hovered.
            var nodeAt = Tree.GetNodeAt(e.X, e.Y);

            if (nodeAt != null)
            {
                Tree.SelectedNode = nodeAt;
                Tree.Invalidate();
            }
        }

        #endregion

        private void Tree_Click(object sender, EventArgs e)
        {
        }
    }
}
