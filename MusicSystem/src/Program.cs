/*
 * Runs the Windows Forms message loop on an STA thread with visual styles on, until the AppContext
 * ends it.
 */
using System;
using System.Windows.Forms;

namespace MusicSystem
{
    static class Program
    {
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new AppContext());
        }
    }
}
