/*
 * A borderless window with a title, a file name and a progress bar running from 0 to 100, used to
 * show download progress.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MusicSystem
{
  class ProgressForm : UI.UIBaseForm
  {
    private UI.UILabel titleLabel;
    private UI.UIProgressBar progressBar;
    private UI.UILabel fileLabel;

    public ProgressForm()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Resets the bar and centers the form on the primary working area; a 500-pixel-wide form on a
    /// 1920-pixel area gets Left = 710.
    /// </summary>
    public void ShowProgress(string fileName)
    {
      titleLabel.Text = Tags.ProgressForm.TitleLabel;
      fileLabel.Text = fileName;
      progressBar.Value = 0;
      Show();
      Left = (Screen.PrimaryScreen.WorkingArea.Width - Width) / 2;
      Top = (Screen.PrimaryScreen.WorkingArea.Height - Height) / 2;
    }

    /// <summary>
    /// The bar's Maximum is 100, so the value is expected to be a percentage.
    /// </summary>
    public void Progress(int val)
    {
      progressBar.Value = val;
    }

    private void InitializeComponent()
    {
      this.titleLabel = new UI.UILabel();
      this.progressBar = new UI.UIProgressBar();
      this.fileLabel = new UI.UILabel();
      this.SuspendLayout();
      // 
      // titleLabel
      // 
      this.titleLabel.Align = System.Windows.Forms.TabAlignment.Left;
      this.titleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.titleLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(196)))));
      this.titleLabel.Interval = 4;
      this.titleLabel.Location = new System.Drawing.Point(12, 11);
      this.titleLabel.Name = "titleLabel";
      this.titleLabel.PosX = 0;
      this.titleLabel.PosY = 0;
      this.titleLabel.Size = new System.Drawing.Size(476, 24);
      this.titleLabel.TabIndex = 1;
      this.titleLabel.TabStop = false;
      this.titleLabel.Text = "Downloading";
      this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.titleLabel.TextRenderType = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
      this.titleLabel.UseBackColor = false;
      this.titleLabel.UseBorder = false;
      this.titleLabel.UseEditBackColor = false;
      // 
      // progressBar
      // 
      this.progressBar.Align = System.Windows.Forms.TabAlignment.Left;
      this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.progressBar.Interval = 4;
      this.progressBar.Location = new System.Drawing.Point(12, 76);
      this.progressBar.Maximum = 100;
      this.progressBar.Name = "progressBar";
      this.progressBar.Size = new System.Drawing.Size(476, 16);
      this.progressBar.TabIndex = 2;
      this.progressBar.Text = "uiProgressBar1";
      this.progressBar.Value = 0;
      this.progressBar.Vertical = false;
      // 
      // fileLabel
      // 
      this.fileLabel.Align = System.Windows.Forms.TabAlignment.Left;
      this.fileLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.fileLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.fileLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(196)))));
      this.fileLabel.Interval = 4;
      this.fileLabel.Location = new System.Drawing.Point(12, 43);
      this.fileLabel.Name = "fileLabel";
      this.fileLabel.PosX = 0;
      this.fileLabel.PosY = 0;
      this.fileLabel.Size = new System.Drawing.Size(476, 24);
      this.fileLabel.TabIndex = 3;
      this.fileLabel.TabStop = false;
      this.fileLabel.Text = null;
      this.fileLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.fileLabel.TextRenderType = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
      this.fileLabel.UseBackColor = false;
      this.fileLabel.UseBorder = false;
      this.fileLabel.UseEditBackColor = false;
      // 
      // ProgressForm
      // 
      this.ClientSize = new System.Drawing.Size(500, 118);
      this.Controls.Add(this.fileLabel);
      this.Controls.Add(this.progressBar);
      this.Controls.Add(this.titleLabel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "ProgressForm";
      this.Title = "ProgressForm";
      this.ResumeLayout(false);

    }
  }
}
