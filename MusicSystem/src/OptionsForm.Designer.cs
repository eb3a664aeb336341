namespace MusicSystem
{
    partial class OptionsForm
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истины, если управляемый ресурс должен быть удален; иначе ложь.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
        this.langLabel = new UI.UILabel();
        this.langBox = new UI.UIComboBox();
        this.SuspendLayout();
        // 
        // langLabel
        // 
        this.langLabel.Align = System.Windows.Forms.TabAlignment.Left;
        this.langLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
        this.langLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(196)))));
        this.langLabel.Interval = 4;
        this.langLabel.Location = new System.Drawing.Point(16, 69);
        this.langLabel.Name = "langLabel";
        this.langLabel.PosX = 0;
        this.langLabel.PosY = 0;
        this.langLabel.Size = new System.Drawing.Size(75, 15);
        this.langLabel.TabIndex = 3;
        this.langLabel.TabStop = false;
        this.langLabel.Text = "Lang";
        this.langLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.langLabel.TextRenderType = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
        this.langLabel.UseBackColor = false;
        this.langLabel.UseBorder = false;
        this.langLabel.UseEditBackColor = false;
        // 
        // langBox
        // 
        this.langBox.Align = System.Windows.Forms.TabAlignment.Left;
        this.langBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(86)))));
        this.langBox.DropDownHeight = 400;
        this.langBox.Interval = 4;
        this.langBox.Location = new System.Drawing.Point(97, 65);
        this.langBox.Name = "langBox";
        this.langBox.Node = null;
        this.langBox.SelectedIndex = 0;
        this.langBox.SelectedName = "";
        this.langBox.Size = new System.Drawing.Size(218, 23);
        this.langBox.TabIndex = 4;
        // 
        // OptionsForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(360, 159);
        this.Controls.Add(this.langBox);
        this.Controls.Add(this.langLabel);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.Name = "OptionsForm";
        this.Text = "Options";
        this.UseHideBut = false;
        this.UseMaxBut = false;
        this.ResumeLayout(false);

        }

        #endregion
        private UI.UILabel langLabel;
        private UI.UIComboBox langBox;
    }
}
