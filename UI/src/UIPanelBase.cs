/*
 * Provides the base panel control, painted entirely by its own code. The constructor switches on
 * user painting and double buffering, and background erasing is skipped. OnPaint fills the whole
 * area with one of three brushes, then may draw a dot grid. The Color and UseBackColor setters
 * keep the cached brushBack in step with Color. Outside the designer, WndProc intercepts two
 * window messages and traces every message to debug output. SetStyle and SetParam write native
 * window styles through the handle, and the IPanel members forward to the Control properties.
 */
using System.Windows.Forms;
using System.Drawing;
using WinApi;

namespace UI
{
	/// <summary>
	/// Базовый класс для всех узлов
	/// </summary>
	public class UIPanelBase : ContainerControl, IPanel
	{
		protected bool useEditorBG = false;
		private Color color;

		public bool IsDesigning = false; //признак активации режима создания вывода
		public bool DrawGrid = false; //признак отрисовки сетки
		protected Brush brushBack;
		protected Pen penBack;

		/// <summary>
		/// Overload taking native window styles rather than ControlStyles; it returns the value
		/// Windows reports as the previous style, cast back to the flags type.
		/// </summary>
		public WinApi.User32.WindowStyles SetStyle(WinApi.User32.WindowStyles styles)
		{
			return (WinApi.User32.WindowStyles)(int)SetParam(WinApi.User32.WindowLongFlags.GWL_STYLE, new System.IntPtr((int)styles));
		}

		public System.IntPtr SetParam(WinApi.User32.WindowLongFlags index, System.IntPtr value)
		{
			// Reading Handle creates the native window if it does not exist yet, so this works
			// before the control is shown.
			return WinApi.User32.User32Methods.SetWindowLongPtr(this.Handle, (int)index, value);
		}

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Appearance")]
		public bool UseEditorBG
		{
			get { return useEditorBG; }
			set
			{
				useEditorBG = value;
				Invalidate();
			}
		}

		private bool useBackColor = false;
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Appearance")]
		public bool UseBackColor
		{
			get { return useBackColor; }
			set
			{
				useBackColor = value;
				// The brush is rebuilt only when switching on; while it is on, the Color setter
				// also rebuilds it, so brushBack matches Color whenever it is used.
				if (useBackColor)
				{
					if (brushBack != null) brushBack.Dispose();
					brushBack = new SolidBrush(Color);
				}
				Refresh();
			}
		}

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Appearance")]
		public Color Color
		{
			get { return color; }
			set
			{
				color = value;
				if (useBackColor)
				{
					if (brushBack != null) brushBack.Dispose();
					brushBack = new SolidBrush(Color);
				}
				Refresh();
			}
		}

		public UIPanelBase()
		{
			SetStyle(ControlStyles.UserPaint
				| ControlStyles.Opaque
				| ControlStyles.ResizeRedraw
				| ControlStyles.AllPaintingInWmPaint
				| ControlStyles.CacheText
				| ControlStyles.DoubleBuffer
				| ControlStyles.OptimizedDoubleBuffer, true);
			Width = 100;
			Height = 100;
		}

		public override string ToString()
		{
			return Name + "(" + GetType() + ")";
		}


		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// The extra extended style bit is added only at run time, so the designer's window
				// is left unchanged.
				if (!DesignMode)
				{
					cp.ExStyle |= 0x02000000;
				}
				return cp;
			}
		}

		/// <summary>
		/// Left empty because OnPaint fills the whole client area itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
		protected virtual void OnResizeBegin() { }
		protected virtual void OnResizeEnd() { }

		protected override void WndProc(ref Message m)
		{
			if (DesignMode)
			{
				base.WndProc(ref m);
			}
			else
			{
				// Each message is traced with its name when MessageList knows the code, otherwise
				// with the raw number.
				if (Win32.MessageList.ContainsKey(m.Msg))
					System.Diagnostics.Debug.WriteLine(Name + " " + Win32.MessageList[m.Msg]);
				else
					System.Diagnostics.Debug.WriteLine(Name + " " + m.Msg);

				switch (m.Msg)
				{
					// Reporting 1 tells Windows the background is already erased; a non-client
					// size of 1 leaves the whole window as client area, with no frame, so
					// WM_NCPAINT goes on to base: Mono repaints an uncovered panel only after it.
					case 0x0014: //WM_ERASEBKGND:
					case 0x0083: //WM_NCCALCSIZE
						m.Result = (System.IntPtr)1;
						return;

				}
				base.WndProc(ref m);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (useBackColor)
			{
				if (brushBack == null) brushBack = new SolidBrush(Color);
				e.Graphics.FillRectangle(brushBack, 0, 0, Width, Height);
			}
			else
				if (useEditorBG)
				e.Graphics.FillRectangle(UIConst.MainBrushDark20, 0, 0, Width, Height);
			else
				e.Graphics.FillRectangle(UIConst.MainBrush, 0, 0, Width, Height);

			if (DrawGrid)
			{
				// Integer division drops a partial last cell: with a step of 10 and a height of
				// 95, nine rows of dots are drawn, starting at the top-left corner.
				int rowS = Height / GR.GRID_STEP;
				int colS = Width / GR.GRID_STEP;
				for (int r = 0; r < rowS; r++)
				{
					for (int c = 0; c < colS; c++)
					{
						e.Graphics.DrawRectangle(UIConst.MainPenLight30, new Rectangle(c * GR.GRID_STEP, r * GR.GRID_STEP, 1, 1));
					}
				}
			}
		}

		/// <summary>
		/// These explicit IPanel members forward to the Control properties, so changes made through
		/// the interface move, resize and repaint the real control.
		/// </summary>
		int IPanel.Width { get => Width; set => Width = value; }
		int IPanel.Height { get => Height; set => Height = value; }
		int IPanel.Top { get => Top; set => Top = value; }
		int IPanel.Left { get => Left; set => Left = value; }

		void IPanel.Invalidate() => Invalidate();
	}
}
