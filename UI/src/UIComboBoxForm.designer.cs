namespace UI
{
    partial class UIComboBoxForm
    {
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UIComboBoxForm));
            this.findTextBox = new UI.UITextBox();
            this.findPanel = new UI.UIPanelBase();
            this.Tree = new UI.UITree();
            this.findPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // findTextBox
            // 
            this.findTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.findTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.findTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(90)))), ((int)(((byte)(96)))));
            this.findTextBox.DefaultText = null;
            this.findTextBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(196)))));
            this.findTextBox.Location = new System.Drawing.Point(1, 1);
            this.findTextBox.MultiLine = false;
            this.findTextBox.Name = "findTextBox";
            this.findTextBox.PasswordChar = '\0';
            this.findTextBox.ReadOnly = false;
            this.findTextBox.Selectable = false;
            this.findTextBox.Size = new System.Drawing.Size(343, 21);
            this.findTextBox.TabIndex = 0;
            // 
            // findPanel
            // 
            this.findPanel.Controls.Add(this.findTextBox);
            this.findPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.findPanel.Location = new System.Drawing.Point(4, 4);
            this.findPanel.Name = "findPanel";
            this.findPanel.Size = new System.Drawing.Size(345, 26);
            this.findPanel.TabIndex = 2;
            this.findPanel.Text = "skinPanelBase1";
            this.findPanel.UseBackColor = false;
            // 
            // Tree
            // 
            this.Tree.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(56)))));
            this.Tree.CheckBGImage = null;
            this.Tree.CheckFullImage = null;
            this.Tree.CheckPartImage = null;
            this.Tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Tree.IconList = null;
            this.Tree.IsMouseHover = true;
            this.Tree.Location = new System.Drawing.Point(4, 30);
            this.Tree.MinusImage = ((System.Drawing.Image)(resources.GetObject("Tree.MinusImage")));
            this.Tree.Name = "Tree";
            this.Tree.PlusImage = ((System.Drawing.Image)(resources.GetObject("Tree.PlusImage")));
            this.Tree.ScrollDelta = 0;
            this.Tree.SelectionColor = System.Drawing.Color.Empty;
            this.Tree.ShowCheck = false;
            this.Tree.ShowPlusMinus = true;
            this.Tree.ShowValues = false;
            this.Tree.Size = new System.Drawing.Size(345, 511);
            this.Tree.TabIndex = 1;
            this.Tree.Text = "propTree1";
            this.Tree.UseDragDrop = false;
            this.Tree.UseEditBackColor = false;
            this.Tree.UseEditValue = false;
            this.Tree.UseMainNode = false;
            // 
            // UIComboBoxForm
            // 
            this.ClientSize = new System.Drawing.Size(353, 545);
            this.Controls.Add(this.Tree);
            this.Controls.Add(this.findPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "UIComboBoxForm";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.Radius = 5F;
            this.ShowInTaskbar = false;
            this.UseCloseBut = false;
            this.UseHideBut = false;
            this.UseMaxBut = false;
            this.UseTitleBar = false;
            this.findPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
