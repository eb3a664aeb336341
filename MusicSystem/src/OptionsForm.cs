/*
 * Lets the user pick the interface language from a combo box. The constructor applies captions
 * from Tags. OnLoad fills the box with each language that has both a string table in Tags.Lang and
 * a display name here, and it selects the current language. A new selection stores its number,
 * points Tags.Values at that language's table and reapplies the captions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using UI;

namespace MusicSystem
{
    public partial class OptionsForm : UIForm
    {

        private AppContext appContext;
        private const int LANG_RUSSIAN = 1;
        private const string LANG_RUSSIAN_NAME = "Русский";
        private const int LANG_ENGLISH = 2;
        private const string LANG_ENGLISH_NAME = "English";

        /// <summary>
        /// Maps the language numbers used as keys in Tags.Lang to the names shown in the box. A
        /// table whose number is missing here is not offered.
        /// </summary>
        private Dictionary<int, string> langNames = new Dictionary<int, string>()
        {
            {LANG_RUSSIAN, LANG_RUSSIAN_NAME },
            {LANG_ENGLISH, LANG_ENGLISH_NAME },
        };

        public OptionsForm(AppContext context)
        {
            appContext = context;
            ShowInTaskbar = false;
            InitializeComponent();
            setLang();
            langBox.OnChange = () => {
                // The selected node's NumID is the Tags.Lang key set in OnLoad. For example,
                // choosing English stores 2.
                AppContext.CurrLang = langBox.Node.NumID;
                // Assigns the dictionary reference itself, so the next Tags property read returns
                // the new language's text.
                Tags.Values.Values = Tags.Lang[AppContext.CurrLang];
                // The captions must be reapplied here because they were copied as strings and do
                // not update on their own.
                setLang();
            };
        }

        private void setLang()
        {
            Text = Tags.OptionsForm.TitleLabel;
            langLabel.Text = Tags.OptionsForm.LangLabel;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            foreach (var item in Tags.Lang)
            {
                if (langNames.ContainsKey(item.Key))
                {
                    var node = UI.UITreeNode.New();
                    node.NodeName = langNames[item.Key];
                    node.NumID = item.Key;
                    langBox.Nodes.Add(node);
                    if (AppContext.CurrLang == item.Key)
                        langBox.Node = node;
                }
            }           
        }


    }
}
