/*
 * Draws a panel clipped to a rounded rectangle, with an optional background fill, image, shadowed
 * text, border and hover outline. updateRegion rebuilds the Region from ClientRectangle and
 * radius. It runs on construction, on Radius changes and at the end of a resize. OnPaint also
 * calls it whenever the region bounds drift more than a pixel from the size. Pens and brushes are
 * cached in fields and recreated when the property they depend on changes. With Draggable set, a
 * left button press sends a system command to the window and then raises OnMoved.
 */
using System.Windows.Forms;
using System.Drawing;
using static System.Math;
using System.Drawing.Text;
using WinApi;



namespace UI
{
	/// <summary>
	/// Панель основного окна блока
	/// </summary>
	[System.ComponentModel.Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(System.ComponentModel.Design.IDesigner))]
	public class UIPanelRound : UIPanelBase
	{
		private Color borderColor;
		private int radius = 5;
		private float borderWidth = 1.7f;
		private int textX;
		private int textY;
		private bool drawText;
		private Color textColor = UIConst.TextColor;
		private bool draggable;
		private bool useHover;
		private bool resizable;
		/// <summary>
		/// Raised with this panel as argument after the drag command's SendMessage call returns;
		/// null means no listener.
		/// </summary>
		public System.Action<UIPanelBase> OnMoved;
		private Pen penBorder;
		private Pen penHover;
		private SolidBrush textBrush;

		/// <summary>
		/// Цвет рамки при отрисовке панели
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Appearance")]
		public Color BorderColor
		{
			get { return borderColor; }
			set
			{
				borderColor = value;
				if (penBorder != null) penBorder.Dispose();
				// The pen depends on both colour and width, so it is rebuilt here and in
				// BorderWidth to keep the two in step.
				penBorder = new Pen(borderColor, borderWidth);
				Invalidate();
			}
		}

		/// <summary>
		/// Радиус закругления при отрисовке панели
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Appearance")]
		public int Radius
		{
			get { return radius; }
			set
			{
				radius = value;
				// The clip region carries the radius, so it must be rebuilt, not just repainted.
				updateRegion();
				Invalidate();
			}
		}

		/// <summary>
		/// Толщина рамки при отрисовке панели
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Appearance")]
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

		/// <summary>
		/// Смещение текста по ширине
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Appearance")]
		public int TextX
		{
			get { return textX; }
			set
			{
				textX = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Смещение текста по высоте
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Appearance")]
		public int TextY
		{
			get { return textY; }
			set { textY = value; Invalidate(); }
		}

		/// <summary>
		/// Признак отрисовки текста на блоке
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Appearance")]
		public bool DrawText
		{
			get { return drawText; }
			set { drawText = value; Invalidate(); }
		}

		/// <summary>
		/// Цвет текста на блоке
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Appearance")]
		public Color TextColor
		{
			get { return textColor; }
			set { textColor = value; Invalidate(); }
		}

		/// <summary>
		/// Признак перетаскивания узла
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Appearance")]
		public bool Draggable
		{
			get { return draggable; }
			set { draggable = value; Invalidate(); }
		}

		/// <summary>
		/// Признак подсветки при наведении курсора
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Appearance")]
		public bool UseHover
		{
			get { return useHover; }
			set { useHover = value; Invalidate(); }
		}

		/// <summary>
		/// Признак возможности динамического расширения панели
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Appearance")]
		public bool Resizable
		{
			get { return resizable; }
			set { resizable = value; Invalidate(); }
		}

		public override string ToString()
		{
			return Name + "(" + GetType() + ")";
		}

		public bool UseBorder = true;
		public UIPanelRound() : base()
		{
			Padding = new System.Windows.Forms.Padding(3);
			borderColor = UIConst.HLColor;
			BackColor = UIConst.MainColor;
			// Created here because OnPaint uses penBorder without a null check.
			penBorder = new Pen(borderColor, borderWidth);
			Width = 100;
			Height = 100;
			// Builds the first rounded region for the 100 by 100 size.
			updateRegion();
		}

		public void ShowCenter()
		{
			// Needs a Parent and centres by integer halves: a parent 800 wide and a panel 200 wide
			// give Left 300, and a panel wider than its parent gets a negative offset.
			Left = (Parent.Width - Width) / 2;
			Top = (Parent.Height - Height) / 2;
			Show();
			BringToFront();
		}

		//=========================================================
		/// <summary>
		/// Действия перед перетаскиванием узла по свободной поверхности окна
		/// </summary>
		public void DoMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (draggable)
				{
					// Capture is released before the system command is sent, so this control no
					// longer holds the mouse when Windows handles the press.
					Win32.ReleaseCapture();
					Win32.SendMessage(Handle, 0x0112, (System.IntPtr)0xF012, System.IntPtr.Zero); //WM_SYSCOMMAND
					if (OnMoved != null) OnMoved(this);
				}
			}
		}
		//=========================================================
		/// <summary>
		/// Процедура вызывается при перетаскивании узла по свободной поверхности окна
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Same steps as DoMouseDown, run after the base handler has raised MouseDown.
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left)
			{
				if (draggable)
				{
					Win32.ReleaseCapture();
					Win32.SendMessage(Handle, 0x0112, (System.IntPtr)0xF012, System.IntPtr.Zero); //WM_SYSCOMMAND
					if (OnMoved != null) OnMoved(this);
				}
			}
		}
		//=========================================================
		/// <summary>
		/// принудительное обновление панели после внесения изменений в размерах или внешнего вида
		/// </summary>
		public void UpdatePanel()
		{
			// A stored size is restored only when it is positive; zero leaves the current size as
			// it is.
			if (oldWidth > 0)
				Width = oldWidth;
			if (oldHeight > 0)
				Height = oldHeight;
			updateRegion();
			Invalidate();
			// Update after Invalidate paints at once instead of waiting for the next paint
			// message.
			Update();
		}
		//=========================================================
		private void updateRegion()
		{
			if (Region != null)
			{
				// The old region is disposed before the new one is set, so each call leaves a
				// single live region.
				Region.Dispose();
			}
			Region = new Region(GR.GetRoundedRect(ClientRectangle, radius));
		}
		//=========================================================
		protected override void OnResizeBegin()
		{
			// Dropping the region lets the panel draw unclipped while its size changes;
			// OnResizeEnd clips it again.
			if (this.Region != null)
			{
				Region.Dispose();
				Region = null;
			}
		}
		//=========================================================
		protected override void OnResizeEnd()
		{
			updateRegion();
		}
		//=========================================================
		private int oldHeight;
		private int oldWidth;
		//=========================================================
		private bool hover = false;
		protected override void OnMouseEnter(System.EventArgs e)
		{
			base.OnMouseEnter(e);
			hover = true;
			// Refresh repaints at once, so the hover outline follows the cursor without delay.
			Refresh();
		}
		//=========================================================
		protected override void OnMouseLeave(System.EventArgs e)
		{
			base.OnMouseLeave(e);
			hover = false;
			Refresh();
		}
		//=========================================================
		private void drawPanelText(Graphics g)
		{
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
			g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

			if (Enabled)
			{
				// A private brush is used only for a non-default colour. It is reused while the
				// colour stays the same. It is disposed when the colour returns to the default,
				// and the shared TextBrush is used instead.
				if (textColor != UIConst.TextColor)
				{
					if (textBrush == null || textBrush.Color != textColor)
					{
						textBrush?.Dispose();
						textBrush = new SolidBrush(textColor);
					}
				}
				else
				{
					textBrush?.Dispose();
					textBrush = null;
				}

				//тень текста
				g.DrawString(Text, Font, UIConst.BrushTextShadow,
					new RectangleF(ClientRectangle.X + 1 + textX, ClientRectangle.Y + 1 + textY, ClientRectangle.Width, ClientRectangle.Height),
					UIConst.ButtonStringFormat);
				//сам текст
				g.DrawString(Text, Font, textBrush != null ? textBrush : UIConst.TextBrush, new Rectangle(ClientRectangle.X + textX, ClientRectangle.Y + textY, ClientRectangle.Width, ClientRectangle.Height),
					UIConst.ButtonStringFormat);
			}
			else
				g.DrawString(Text, Font, UIConst.TextBrushDark100, new Rectangle(ClientRectangle.X + textX, ClientRectangle.Y + textY, ClientRectangle.Width, ClientRectangle.Height),
					UIConst.ButtonStringFormat);
		}
		//=========================================================
		protected override void OnPaint(PaintEventArgs e)
		{
			// A resize that bypassed OnResizeEnd leaves a stale region. For a panel grown from 100
			// to 150 wide, the region bounds are still 100 wide. The difference of 50 exceeds 1,
			// so the region is rebuilt before drawing.
			if (Region != null && (Abs(Region.GetBounds(e.Graphics).Width - Width) > 1 ||
				Abs(Region.GetBounds(e.Graphics).Height - Height) > 1))
			{
				updateRegion();
			}
			// The full rectangle is filled first, and the rounded fills below are inset by 2
			// pixels and drawn over it.
			e.Graphics.FillRectangle(UIConst.MainBrush, 0, 0, Width, Height);
			if (UseBackColor)
			{
				if (brushBack == null)
				{
					brushBack = new SolidBrush(BackColor);
				}
				// The fill is inset: a 100 by 100 panel gets a rounded fill starting at (2,2) and
				// sized 95 by 95.
				GR.FillRoundRectangle(e.Graphics, brushBack, 2, 2, Width - 5, Height - 5, radius);
			}
			else
				if (useEditorBG)
				GR.FillRoundRectangle(e.Graphics, UIConst.MainBrushDark20, 2, 2, Width - 5, Height - 5, radius);

			// The image is drawn unscaled and cropped to the panel, then outlined with a rounded
			// edge so it follows the corner shape.
			if (BackgroundImage != null)
			{
				e.Graphics.DrawImageUnscaledAndClipped(BackgroundImage, new Rectangle(0, 0, Width - 1, Height - 1));
				if (UseBackColor)
				{
					if (penBack == null)
					{
						penBack = new Pen(BackColor);
					}
					GR.DrawRoundRectangle(e.Graphics, penBack, 0, 0, Width - 1, Height - 1, radius);
				}
				else
					GR.DrawRoundRectangle(e.Graphics, UIConst.MainPen, 0, 0, Width - 1, Height - 1, radius);
			}

			if (drawText) drawPanelText(e.Graphics);

			// With UseHover, the orange 3-pixel outline replaces the border while the cursor is
			// over the panel. Otherwise the border is drawn only when UseBorder is set.
			if (UseHover)
			{
				if (e.Graphics.SmoothingMode != System.Drawing.Drawing2D.SmoothingMode.HighQuality)
					e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

				if (hover)
				{
					if (penHover == null)
						penHover = new Pen(Color.Orange, 3f);
					GR.DrawRoundRectangle(e.Graphics, penHover, 1, 0, Width - 2, Height - 1, radius);
				}
				else if (UseBorder)
				{
					if (e.Graphics.SmoothingMode != System.Drawing.Drawing2D.SmoothingMode.HighQuality)
						e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
					GR.DrawRoundRectangle(e.Graphics, penBorder, 1, 0, Width - 2, Height - 1, radius);
				}
			}
			else
				if (UseBorder)
			{
				if (e.Graphics.SmoothingMode != System.Drawing.Drawing2D.SmoothingMode.HighQuality)
					e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				GR.DrawRoundRectangle(e.Graphics, penBorder, 1, 0, Width - 2, Height - 1, radius);
			}
		}
	}
}
