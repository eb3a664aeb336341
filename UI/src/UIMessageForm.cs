/*
 * A borderless, topmost modal message dialog with a text label and one or two buttons, together
 * with static helpers that show it. showMsg sets the label, relabels and lays out the buttons for
 * the chosen button set, works the screen position out into NewLeft and NewTop, and calls
 * ShowDialog; OnShown then applies that position and focuses noBut. noBut gives the negative
 * result and okBut the positive one, each picked by whether the set is YesNo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UI
{
    public class UIMessageForm : UI.UIForm
    {
        #region Constructor

        public UIMessageForm()
        {
            InitializeComponent();
            // Any key pressed while noBut has focus closes the dialog with the negative result,
            // just as a click would.
            noBut.KeyDown += (sender, args) => { noBut_Click(null, null); };
        }

        #endregion

        private MessageBoxButtons buttons;

        public int NewLeft;
        public int NewTop;

        private UILabel textLabel;
        private UIButton noBut;
        private UIButton okBut;
        private System.ComponentModel.IContainer components = null;

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The position worked out in showMsg is applied here, once the form has been shown.
            Left = NewLeft;
            Top = NewTop;
            noBut.Focus();
        }

        public void showMsg(string msg, MessageBoxButtons buts, int posX, int posY)
        {
            textLabel.Text = msg;
            buttons = buts;
            // OK shows a single Close button stretched across the form with a 20-pixel margin on
            // each side. Button sets not listed here keep the designer texts No and Yes, with both
            // buttons visible.
            if (buts == MessageBoxButtons.OK)
            {
                noBut.Text = "Close";
                okBut.Visible = false;
                noBut.Left = 20;
                noBut.Width = Width - 40;
                noBut.Anchor = AnchorStyles.Bottom;
            }
            else if (buts == MessageBoxButtons.YesNo)
            {
                noBut.Text = "No";
                okBut.Text = "Yes";
                okBut.Visible = true;
            }
            else if (buts == MessageBoxButtons.OKCancel)
            {
                noBut.Text = "Cancel";
                okBut.Text = "OK";
                okBut.Visible = true;
            }

            // The screen holding UIConst.MainForm is used when that form is set, otherwise the
            // primary screen.
            var sc = Screen.PrimaryScreen;
            if (UIConst.MainForm != null)
                sc = Screen.FromControl(UIConst.MainForm);

            // Zero on an axis means centre on that axis, so an exact coordinate of 0 cannot be
            // requested. For a 1920x1040 working area at 0,0 and a 381x150 form, left is
            // (1920-381)/2 = 769 and top is (1040-150)/2 - 50 = 395, which sits 50 pixels above
            // true centre; the working area's own origin is added on other screens.
            NewLeft = posX == 0 ? sc.WorkingArea.Left + (sc.WorkingArea.Width - Width) / 2 : posX;
            NewTop = posY == 0 ? sc.WorkingArea.Top + (sc.WorkingArea.Height - Height) / 2 - 50 : posY;

            // Preset to the same negative result that noBut_Click sets.
            DialogResult = buttons == MessageBoxButtons.YesNo ? System.Windows.Forms.DialogResult.No :
                System.Windows.Forms.DialogResult.Cancel;

            noBut.Focus();
            ShowDialog();
        }

        private void noBut_Click(object sender, EventArgs e)
        {
            // YesNo maps to No; every other set, OK included, maps to Cancel.
            DialogResult = this.buttons == MessageBoxButtons.YesNo ? System.Windows.Forms.DialogResult.No :
                System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        private void okBut_Click(object sender, EventArgs e)
        {
            // YesNo maps to Yes; every other set maps to OK.
            DialogResult = this.buttons == MessageBoxButtons.YesNo ? System.Windows.Forms.DialogResult.Yes :
                System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void textLabel_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking the message copies its text to the clipboard.
            Clipboard.SetText(textLabel.Text);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(UIMessageForm));
            this.textLabel = new UILabel();
            this.noBut = new UIButton();
            this.okBut = new UIButton();
            this.SuspendLayout();
            // 
            // textLabel
            // 
            this.textLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.textLabel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.textLabel.ForeColor = Color.FromArgb(190, 190, 196);
            this.textLabel.Location = new Point(7, 31);
            this.textLabel.Name = "textLabel";
            this.textLabel.PosX = 0;
            this.textLabel.PosY = 0;
            this.textLabel.Size = new Size(367, 69);
            this.textLabel.TabIndex = 0;
            this.textLabel.TabStop = false;
            this.textLabel.Text = "skinLabel1";
            this.textLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.textLabel.TextRenderType = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.textLabel.UseBackColor = false;
            this.textLabel.DoubleClick += new EventHandler(this.textLabel_DoubleClick);
            // 
            // noBut
            // 
            this.noBut.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.noBut.Icon = null;
            this.noBut.IconX = 0;
            this.noBut.IconY = 0;
            this.noBut.Location = new Point(284, 115);
            this.noBut.Name = "noBut";
            this.noBut.NeedClick = false;
            this.noBut.RoundRad = 5;
            this.noBut.ShowFrame = false;
            this.noBut.Size = new Size(75, 23);
            this.noBut.TabIndex = 1;
            this.noBut.Text = "No";
            this.noBut.TextColor = Color.FromArgb(190, 190, 196);
            this.noBut.TextX = 0;
            this.noBut.TextY = 0;
            this.noBut.Click += new EventHandler(this.noBut_Click);
            // 
            // okBut
            // 
            this.okBut.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.okBut.Icon = null;
            this.okBut.IconX = 0;
            this.okBut.IconY = 0;
            this.okBut.Location = new Point(19, 115);
            this.okBut.Name = "okBut";
            this.okBut.NeedClick = false;
            this.okBut.RoundRad = 5;
            this.okBut.ShowFrame = false;
            this.okBut.Size = new Size(75, 23);
            this.okBut.TabIndex = 2;
            this.okBut.Text = "Yes";
            this.okBut.TextColor = Color.FromArgb(190, 190, 196);
            this.okBut.TextX = 0;
            this.okBut.TextY = 0;
            this.okBut.Click += new EventHandler(this.okBut_Click);
            // 
            // UIMessageForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(381, 150);
            this.Controls.Add(this.okBut);
            this.Controls.Add(this.noBut);
            this.Controls.Add(this.textLabel);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "UIMessageForm";
            this.TopMost = true;
            this.UseHideBut = false;
            this.UseMaxBut = false;
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Each call builds a new form and blocks on it, and the field keeps only the latest one. The
    /// form is disposed after ShowDialog returns and its result is read then.
    /// </summary>
    public static class UIMessage
    {
        private static UIMessageForm msgForm;

        //CursorCenter
        public static DialogResult ShowCursorCenter(string msg, string title,
            MessageBoxButtons buttons)
        {
            // This centres the form on the cursor. Because showMsg reads 0 as centre, a cursor at
            // 190,75 with a 381x150 form gives 0,0, and the form is then centred on the screen
            // instead.
            msgForm = new UIMessageForm();
            msgForm.Text = title;
            msgForm.showMsg(msg, buttons,
                Cursor.Position.X - msgForm.Width / 2, Cursor.Position.Y - msgForm.Height / 2);
            msgForm.Dispose();
            return msgForm.DialogResult;
        }
        //Pos
        public static DialogResult Show(string msg, string title, MessageBoxButtons buttons,
            int posX, int posY)
        {
            msgForm = new UIMessageForm();
            msgForm.Text = title;
            // Explicit coordinates are passed through, and a 0 on either axis still means centre.
            msgForm.showMsg(msg, buttons, posX, posY);
            msgForm.Dispose();
            return msgForm.DialogResult;
        }

        //CursorTopLeft
        public static DialogResult Show(string msg, string title,
            MessageBoxButtons buttons, Point pos)
        {
            msgForm = new UIMessageForm();
            msgForm.Text = title;
            msgForm.showMsg(msg, buttons, pos.X, pos.Y);
            msgForm.Dispose();
            return msgForm.DialogResult;
        }

        //CenterScreen
        public static DialogResult Show(string msg, string title = "Information",
            MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            msgForm = new UIMessageForm();
            msgForm.Text = title;
            // Passing 0 for both axes uses the screen-centred placement in showMsg.
            msgForm.showMsg(msg, buttons, 0, 0);
            msgForm.Dispose();
            return msgForm.DialogResult;
        }
    }
}
