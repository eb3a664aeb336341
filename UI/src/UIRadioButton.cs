/*
 * Implements a radio button whose click and key handlers go through doChange. doChange asks
 * OnCheck for permission, toggles Checked, clears sibling UIRadioButtons in the same parent for a
 * normal choice, and then raises CheckedChanged. A right click, or Ctrl with Enter or Space,
 * toggles without clearing siblings, so several buttons can be on at once or one can be turned
 * off. OnPaint draws either underlined text alone or a circle marker beside the text, with dimmed
 * brushes when disabled.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace UI
{
	/// <summary>
	/// Управляющий элемент для переключения группы выходов
	/// </summary>
	public class UIRadioButton : UIControl
	{
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Appearance")]
		public bool OnlyText { get; set; }

		/// <summary>
		/// Признак выбранного состояния
		/// </summary>
		public bool Checked
		{
			get { return check; }
			set
			{
				check = value;
				Invalidate();
			}
		}
		/// <summary>
        /// Обработчик предварительного события перед выбором,
		/// если обработчик вернул false, то выбор не истинный
		/// </summary>
		public System.Func<bool> OnCheck;
        /// <summary>
        /// Обработчик события выбора, в котором нельзя запретить выбор
        /// </summary>
		public System.Action CheckedChanged;
		/// <summary>
		/// Конструктор
		/// </summary>
		public UIRadioButton()
			: base()
		{
			Width = 120;
			Height = 20;
		}

		private void doChange(bool multi)
		{
			// A false from OnCheck stops everything: Checked stays as it was, siblings are
			// untouched and CheckedChanged is not raised.
			if (OnCheck != null)
				if (!OnCheck()) return;

			Checked = !Checked;
			if (Checked && multi == false)
			{
				if (Parent != null)
				{
					// Only direct siblings are cleared: with A checked, a left click on B checks B
					// and unchecks A, while buttons in other containers keep their state.
					foreach (Control c in Parent.Controls)
					{
						if (c is UIRadioButton && c != this)
						{
							((UIRadioButton)c).Checked = false;
							c.Invalidate();
						}
					}

				}
			}
			Invalidate();
			if (CheckedChanged != null) CheckedChanged();
		}

        /// <summary>
        /// обработчик клика мышки
        /// </summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			// A left click on a checked button does nothing, so a normal choice never turns itself
			// off.
			if (!Checked || e.Button == MouseButtons.Right)
				doChange(e.Button == MouseButtons.Right);
		}

        /// <summary>
        /// обработчик нажатия кнопок на клавиатуре
        /// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Space)
			{
				if (!Checked || e.Control)
					doChange(e.Control);
			}
		}

		Font activeFont;
		bool check = false;

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The underlined Font is made again on every paint, and the previous one is disposed.
			activeFont?.Dispose();
			activeFont = new Font(Font.Name, Font.Size, Font.Style | FontStyle.Underline);
			if (OnlyText)
			{
				Rectangle r = new Rectangle(0, 0, Width, Height);
				if (Enabled)
				{
					if (Checked)
					{
						e.Graphics.DrawString(Text, activeFont, UIConst.HLBrush, r, UIConst.RBStringFormat);
					}
					else
					{
						e.Graphics.DrawString(Text, Font, UIConst.TextBrush, r, UIConst.RBStringFormat);
					}
				}
				else
				{
					if (Checked)
					{
						e.Graphics.DrawString(Text, activeFont, UIConst.TextBrushDark100, r, UIConst.RBStringFormat);
					}
					else
					{
						e.Graphics.DrawString(Text, Font, UIConst.TextBrushDark100, r, UIConst.RBStringFormat);
					}
				}

			}
			else
			{
				if (e.Graphics.SmoothingMode != SmoothingMode.HighQuality)
					e.Graphics.SmoothingMode = SmoothingMode.HighQuality;


				// Text starts 16 pixels in, leaving room for the 12-pixel circle.
				Rectangle r = new Rectangle(16, 0, Width - 16, Height);
				if (Enabled)
				{
					if (Checked)
					{
						// The circles are centred vertically: at a height of 20 the outer one
						// starts at y 4 and the 8-pixel inner one at x 2, y 6, which leaves a
						// ring.
						e.Graphics.FillEllipse(UIConst.HLBrush, 0, (Height - 12) / 2, 12, 12);
						e.Graphics.FillEllipse(UIConst.MainBrushDark30, 2, (Height - 8) / 2, 8, 8);
						e.Graphics.DrawString(Text, Font, UIConst.TextBrush, r, UIConst.RBStringFormat);
					}
					else
					{
						e.Graphics.FillEllipse(UIConst.TextBrush, 0, (Height - 12) / 2, 12, 12);
						e.Graphics.DrawString(Text, Font, UIConst.TextBrush, r, UIConst.RBStringFormat);
					}
				}
				else
				{
					if (Checked)
					{
						e.Graphics.FillEllipse(UIConst.HLBrushDark90, 0, (Height - 12) / 2, 12, 12);
						e.Graphics.FillEllipse(UIConst.MainBrushDark30, 2, (Height - 8) / 2, 8, 8);
						e.Graphics.DrawString(Text, Font, UIConst.TextBrushDark100, r, UIConst.RBStringFormat);
					}
					else
					{
						e.Graphics.FillEllipse(UIConst.TextBrushDark100, 0, (Height - 12) / 2, 12, 12);
						e.Graphics.DrawString(Text, Font, UIConst.TextBrushDark100, r, UIConst.RBStringFormat);
					}
				}
			}
		}
	}
}
