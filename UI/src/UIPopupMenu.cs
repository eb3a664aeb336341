/*
 * Gives context menus a shared look by installing a renderer built on UIConst.ColorTable. The
 * renderer forces the arrow and item text colours and draws a filled circle instead of the usual
 * check mark.
 */
using System.Drawing;
using System.Windows.Forms;


namespace UI
{
	/// <summary>
	/// Всплывающее меню в едином стиле
	/// </summary>
	public class UIPopupMenu : ContextMenuStrip
	{
		public UIPopupMenu()
			: base()
		{
			Renderer = new PopupMenuRenderer();
		}

		private class PopupMenuRenderer : ToolStripProfessionalRenderer
		{
			public PopupMenuRenderer() : base(UIConst.ColorTable)
			{
			}


			protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
			{
				e.ArrowColor = UIConst.TextColor;
				base.OnRenderArrow(e);
			}

			protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
			{
				// The base check drawing is never called. A checked item gets a circle inset 4
				// pixels on each side, so a 16 by 16 image area yields an 8 by 8 dot.
				if (((ToolStripMenuItem)e.Item).Checked)
				{
					Rectangle rectC = new Rectangle(e.ImageRectangle.X + 4
						, e.ImageRectangle.Y + 4
						, e.ImageRectangle.Width - 8
						, e.ImageRectangle.Height - 8);
					e.Graphics.FillEllipse(UIConst.HLBrush, rectC);

				}
			}

			protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
			{
				e.TextColor = UIConst.TextColor;
				base.OnRenderItemText(e);
			}
		}
	}
}
