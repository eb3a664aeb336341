using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace UI
{
    /// <summary>
    /// Window of a program module. The program hands in how to send a command to every module and
    /// how to ask them; it calls OnCommand with the commands the modules send.
    /// </summary>
    public class UIBaseForm : UIForm
    {
        /// <summary>
        /// Distance in pixels at which a magnet form snaps to an edge of another form.
        /// </summary>
        const int MAGNET = 10;

        /// <summary>
        /// Name of the module, the module's file name without "Module".
        /// </summary>
        public string Title { get; set; }

        public Action<int, object[]> SendCommandProp;

        public Func<int, object[], Task<object>> SendRequestProp;

        /// <summary>
        /// The module forms a magnet form snaps to.
        /// </summary>
        public List<UIBaseForm> FormList;

        public bool IsMagnetForm;

        public UIBaseForm()
        {
        }

        /// <summary>
        /// Handles a command sent to every module; a non-null result answers a request.
        /// </summary>
        public virtual Task<object> OnCommand(int id, params object[] param)
        {
            return Task.FromResult<object>(null);
        }

        public void ShowModule()
        {
            Show();
            BringToFront();
        }

        public void HideModule()
        {
            Hide();
        }

        /// <summary>
        /// The program keeps a module's window for its whole run: a user's close only hides it.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.CloseReason != CloseReason.UserClosing) return;
            e.Cancel = true;
            HideModule();
        }

        /// <summary>
        /// A moved magnet form takes the position of a near edge of the other visible forms. Edges
        /// count only where the two forms lie side by side or one above the other.
        /// </summary>
        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);
            if (!IsMagnetForm || FormList == null) return;
            int x = Left, y = Top;
            foreach (UIBaseForm f in FormList)
            {
                if (f == this || !f.Visible) continue;
                if (Top < f.Bottom + MAGNET && Bottom > f.Top - MAGNET) x = snap(x, Width, f.Left, f.Right);
                if (Left < f.Right + MAGNET && Right > f.Left - MAGNET) y = snap(y, Height, f.Top, f.Bottom);
            }
            if (x != Left || y != Top) Location = new Point(x, y);
        }

        static int snap(int pos, int size, int start, int end)
        {
            foreach (int edge in new[] { start, end })
            {
                if (Math.Abs(pos - edge) < MAGNET) return edge;
                if (Math.Abs(pos + size - edge) < MAGNET) return edge - size;
            }
            return pos;
        }
    }
}
