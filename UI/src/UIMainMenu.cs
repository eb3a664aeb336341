/*
 * Menu strip for the application's forms: its renderer paints with UIConst.ColorTable and forces
 * UIConst.TextColor on arrows and item text. A mouse press on the strip more than 100 px from its
 * left edge drags the enclosing UIForm, as a title bar would.
 */
#region [Using directives]

using System;
using System.Windows.Forms;

#endregion

namespace UI
{
	/// <summary>
	/// System MainMenu.
	/// </summary>
	public class UIMainMenu : MenuStrip
	{
		private const int WM_SYSCOMMAND = 0x0112;
		/// <summary>
		/// SC_MOVE with the caption hit-test code added, so the system starts the same move loop
		/// that a title-bar drag would.
		/// </summary>
		private const int SC_MOVE_CAPTION = 0xF012;

		#region [MainMenuRenderer]

        class MainMenuRenderer : ToolStripProfessionalRenderer
        {
			public MainMenuRenderer():base(UIConst.ColorTable)
            {}
			protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
			{
				e.ArrowColor = UIConst.TextColor;
				base.OnRenderArrow (e);
			}
			protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
			{
				e.TextColor = UIConst.TextColor;
				base.OnRenderItemText (e);
			}
        }
		#endregion
		/////////////////////////////////////////////////////////////////////

		#region [OnMouseDown override]
		/// <summary>[OnMouseDown override]</summary>
		/// <param name="e">e</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			if (e.X > 100)
			{
				// Climbs past any panels to the nearest UIForm; if there is none, the press is
				// left to the menu alone.
				var parent = this.Parent;
				while (parent != null && !(parent is UIForm)) parent = parent.Parent;

                if (parent != null)
                {
                    // The strip holds mouse capture after the press; releasing it lets the system
                    // move loop take over the mouse.
                    Win32.ReleaseCapture();
                    Win32.SendMessage(parent.Handle, WM_SYSCOMMAND, (IntPtr)SC_MOVE_CAPTION, IntPtr.Zero);
                }
			}
		}
		#endregion
		/////////////////////////////////////////////////////////////////////

		#region [Constructor]
		/// <summary>
		/// SkinMainMenu Constructor.
		/// </summary>
		public UIMainMenu()
		{
			Renderer = new MainMenuRenderer();
		}
		#endregion
	}
}
