// Stand-in for the program's module DLLs (*Module.dll), which are shipped separately and can't be
// had here. It is one module window: its Title is its assembly's name without "Module", so the same
// source built under another *Module name is a second module.
using System.Drawing;
using System.Threading.Tasks;
using MusicSystem;
using UI;

namespace PlayerModule
{
    public class ModuleForm : UIBaseForm, IFormModule
    {
        private UIButton modulesBut;
        private UILabel infoLabel;

        public ModuleForm()
        {
            string name = GetType().Assembly.GetName().Name;
            Title = name.Substring(0, name.IndexOf("Module"));
            Text = Title;
            ClientSize = new Size(320, 110);
            modulesBut = new UIButton { Text = Tags.Player.ModulesBut, Location = new Point(12, 36), Size = new Size(120, 25) };
            modulesBut.Click += (s, e) => SendCommandProp(Com.APP_MODULES, new object[0]);
            infoLabel = new UILabel { Location = new Point(12, 72), Size = new Size(296, 24), ForeColor = UIConst.TextColor };
            Controls.Add(modulesBut);
            Controls.Add(infoLabel);
        }

        /// <summary>
        /// Called by the program once the modules are loaded.
        /// </summary>
        public void Init()
        {
            ShowModule();
        }

        public override Task<object> OnCommand(int id, params object[] param)
        {
            if (id == Com.HAS_UPDATE) infoLabel.Text = Tags.Player.HasUpdate;
            return base.OnCommand(id, param);
        }
    }
}
