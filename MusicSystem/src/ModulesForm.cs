/*
 * Shows a borderless window that lists the app context's files as checkable tree nodes. Init
 * clears and rebuilds the tree from the context's file list. Checking or unchecking a node passes
 * that node's FileItem to the context's load or unload call. Closing frees the nodes, disposes the
 * tree and drops the context reference.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using UI;

namespace MusicSystem
{
    public class ModulesForm : UIForm
    {
        private UILabel titleLabel;
        private UITree moduleTree;

        private AppContext appContext;

        public ModulesForm(AppContext context)
        {
            
            appContext = context;            
            InitializeComponent();
            ShowInTaskbar = false;
            Text = Tags.ModulesForm.TitleLabel;
            titleLabel.Text = Tags.ModulesForm.TitleLabel;

            // Nodes with no attached object are ignored. The cast relies on Init storing a
            // FileItem in every node it adds.
            moduleTree.OnCheckNode = (node) =>
            {
            if (node.Object != null)
                {
                    if (node.Checked)
                    {
                        appContext.loadModule((FileItem)node.Object);
                    }
                    else
                        appContext.unLoadModule((FileItem)node.Object);

                }
        };
        }

        public void Init()
        {
            // Freeing the existing nodes first lets Init be called again without listing any file
            // twice.
            moduleTree.Node.FreeNodes();
            foreach (var item in appContext.fileList)
            {
                var node = UI.UITreeNode.New();
                node.NodeName = item.ToString();                
                // Only a stored option value of exactly 1 starts the node checked; any other value
                // leaves it unchecked.
                node.Checked = AppContext.GetOptionsKey(item.Name) == 1;
                node.Object = item;
                moduleTree.Node.Add(node);                     
                node.RefreshAll();
                // The layout is recalculated after each added node, so the tree stays consistent
                // while it grows.
                moduleTree.CalcAll();
            }
            
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (moduleTree != null)
            {
                moduleTree.Node.FreeNodes();
                moduleTree.Dispose();
            }
            appContext = null;
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModulesForm));
            this.titleLabel = new UI.UILabel();
            this.moduleTree = new UI.UITree();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Align = System.Windows.Forms.TabAlignment.Left;
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.titleLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(196)))));
            this.titleLabel.Interval = 4;
            this.titleLabel.Location = new System.Drawing.Point(7, 25);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.PosX = 0;
            this.titleLabel.PosY = 0;
            this.titleLabel.Size = new System.Drawing.Size(328, 27);
            this.titleLabel.TabIndex = 4;
            this.titleLabel.TabStop = false;
            this.titleLabel.Text = "Доступные модули";
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.titleLabel.TextRenderType = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.titleLabel.UseBackColor = false;
            this.titleLabel.UseBorder = false;
            this.titleLabel.UseEditBackColor = false;
            // 
            // moduleTree
            // 
            this.moduleTree.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.moduleTree.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(46)))));
            this.moduleTree.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(210)))), ((int)(((byte)(110)))), ((int)(((byte)(0)))));
            this.moduleTree.BorderWidth = 1.7F;
            this.moduleTree.CheckBGImage = ((System.Drawing.Image)(resources.GetObject("moduleTree.CheckBGImage")));
            this.moduleTree.CheckFullImage = ((System.Drawing.Image)(resources.GetObject("moduleTree.CheckFullImage")));
            this.moduleTree.CheckPartImage = null;
            this.moduleTree.EnterAsDblClick = false;
            this.moduleTree.IconList = null;
            this.moduleTree.IsDesigning = false;
            this.moduleTree.IsMouseHover = false;
            this.moduleTree.Location = new System.Drawing.Point(7, 58);
            this.moduleTree.MinusImage = null;
            this.moduleTree.Name = "moduleTree";
            this.moduleTree.PlusImage = null;
            this.moduleTree.Radius = 5;
            this.moduleTree.ScrollDelta = 0;
            this.moduleTree.SelectionColor = System.Drawing.Color.Empty;
            this.moduleTree.ShowCheck = true;
            this.moduleTree.ShowPlusMinus = false;
            this.moduleTree.ShowValues = false;
            this.moduleTree.Size = new System.Drawing.Size(328, 504);
            this.moduleTree.TabIndex = 5;
            this.moduleTree.UseBorder = true;
            this.moduleTree.UseDragDrop = false;
            this.moduleTree.UseEditBackColor = false;
            this.moduleTree.UseEditValue = false;
            this.moduleTree.UseMainNode = false;
            this.moduleTree.UseRightLeft = false;
            // 
            // ModulesForm
            // 
            this.ClientSize = new System.Drawing.Size(342, 569);
            this.Controls.Add(this.moduleTree);
            this.Controls.Add(this.titleLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ModulesForm";
            this.UseHideBut = false;
            this.UseMaxBut = false;
            this.ResumeLayout(false);

        }
    }
}
