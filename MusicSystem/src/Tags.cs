/*
 * Holds the interface strings for two languages in Tags.Lang, keyed first by language number and
 * then by numeric string id. Tags.Values is the active lookup table. Each property in the nested
 * structs reads one id from it at call time, so switching Values to another table changes every
 * caption read after the switch. TagValues can also load and save id=text lines from a file or
 * from compressed bytes, with a marker standing in for line breaks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelleRia;

namespace MusicSystem
{
    public static class Tags
    {
        /// <summary>
        /// These struct fields need no setup: their default values work because every property
        /// reads only the static Values.
        /// </summary>
        public static TagFolder_AppPopup AppPopup;
        public static TagFolder_Messages Messages;
        public static TagFolder_ModulesForm ModulesForm;
        public static TagFolder_OptionsForm OptionsForm;
        public static TagFolder_ProgressForm ProgressForm;
        public static TagFolder_Player Player;
        public static TagFolder_Files Files;
        public static TagFolder_Folders Folders;
        public static TagFolder_YaMusic YaMusic;

        /// <summary>
        /// The outer key is the language number stored as CurrLang (1 and 2 here). Both inner
        /// tables use the same ids. A collection initializer calls Add, so a repeated id inside one
        /// table throws when Tags is first used.
        /// </summary>
        public static Dictionary<int, Dictionary<int, string>> Lang = new Dictionary<int, Dictionary<int, string>>() {
            {
                1, new Dictionary<int, string>()
                {
                    {51536045, "Настройки" },
                    {51535890, "Выход" },
                    {51627327, "Закрепить" },
                    {51627369, "Открепить" },
                    {51637222, "Установите коэффициент громкости меньше или равно единице." },
                    {51711188, "Модули" },
                    {51712951, "Модули" },
                    {51713601, "Настройки" },
                    {51713612, "Язык" },
                    {51796254, "Подождите загрузка файла" },
                    {51880795, "Asio драйвер не найден. Установить Asio драйвер?" },
                    {51882310, "Не найден Asio драйвер. Установите Asio и запустите программу. Возможно нужно перезагрузить компьютер." },
                    {51884828, "Настройки Asio" },
                    {52138238, "Asio драйвер не может использоваться. Укажите другой драйвер." },
                    {52140524, "Player поддерживает файлы типа " },
                    {52144482, "Проигрывать как 24bit 96000Hz" },
                    {52144665, "Громкость" },
                    {52149640, "Папка" },
                    {52153678, "Показывать только указаные папки с музыкой" },
                    {52153742, "Музыкальные Папки" },
                    {52153786, "Удалить" },
                    {52153809, "Добавить" },
                    {52153825, "Закрыть" },
                    {52226070, "Обновить" },
                    {52226536, "Папки" },
                    {52313704, "Музыка Дня" },
                    {52313756, "Любимое" },
                    {52313791, "Моя Волна" },
                    {52313815, "Поиск" },
                    {52313837, "Плейлисты" },
                    {52316110, "Настройки" },
                    {52316136, "Имя" },
                    {52316161, "Пароль" },
                    {52316180, "Токен" },
                    {52316199, "Получить токен" },
                    {52316292, "Путь для Музыки" },
                    {52316320, "Закрыть" },
                    {52316336, "Сохранить" },
                    {52318957, "Подключение установлено." },
                    {52319063, "Ошибка подключения" },
                    {52319109, "Невозможно подключиться через логин пароль. Получите Токен." },
                    {52488025, "Получить токен через имя и пароль (если они есть)" },
                    {52488099, "Путь для сохранения файлов" },
                    {52488144, "Путь можно установить в окне папок" },
                    {52488290, "Добавить Путь" },
                    {52566212, "Найдено обновление. Перезагрузите программу." },
                    {52913150, "Подборка" },
                    {69857051, "Модули" },
                    {69857075, "Сохранить" },
                    
                }
            },
            {
                2, new Dictionary<int, string>()
                {
                    {51536045, "Options" },
                    {51535890, "Exit" },
                    {51627327, "Lock" },
                    {51627369, "UnLock" },
                    {51637222, "Please set valid float volume ratio <=1" },
                    {51711188, "Modules" },
                    {51712951, "Modules" },
                    {51713601, "Options" },
                    {51713612, "Language" },
                    {51796254, "Wait Downloading File" },
                    {51880795, "Asio driver not found. Install Asio driver?" },
                    {51882310, "Asio drivers not found. Please install Asio driver and start This app." },
                    {51884828, "Asio Options" },
                    {52138238, "Asio Driver is not valid. Please select Asio Driver;" },
                    {52140524, "Player supported only " },
                    {52144482, "UpSample to 24bit 96000Hz" },
                    {52144665, "Volume Ratio" },
                    {52149640, "Folder" },
                    {52153678, "Show only music folders" },
                    {52153742, "Music Folders" },
                    {52153786, "Remove" },
                    {52153809, "Add" },
                    {52153825, "Close" },
                    {52226070, "Refresh" },
                    {52226536, "Folders" },
                    {52313704, "Music Day" },
                    {52313756, "Liked" },
                    {52313791, "My Wave" },
                    {52313815, "Find" },
                    {52313837, "Playlists" },
                    {52316110, "Options" },
                    {52316136, "User Name" },
                    {52316161, "Password" },
                    {52316180, "Token" },
                    {52316199, "Get Token from Web Browser" },
                    {52316292, "Music Path" },
                    {52316320, "Close" },
                    {52316336, "Save" },
                    {52318957, "Logined OK" },
                    {52319063, "Error Register" },
                    {52319109, "Register not inpossessible Method" },
                    {52488025, "Reseive token by name and password" },
                    {52488099, "Path for save files" },
                    {52488144, "Path can set in folders window" },
                    {52488290, "Add Path" },
                    {52566212, "Found Update. Restart app." },
                    {52913150, "Random" },
                    {69857051, "Modules" },
                    {69857075, "Save" },
                    
                }
            },
        };

        /// <summary>
        /// Starts with an empty dictionary, so every tag reads as an empty string until Values is
        /// pointed at a Lang table or loaded.
        /// </summary>
        public static TagValues Values = new TagValues();

        /// <summary>
        /// For example, AppPopup.Close reads id 51535890, which gives "Exit" while Values holds
        /// table 2 and "Выход" while it holds table 1.
        /// </summary>
        public struct TagFolder_AppPopup
        {
            public string Close => Values[51535890];
            public string Options => Values[51536045];
            public string Lock => Values[51627327];
            public string UnLock => Values[51627369];
            /// <summary>
            /// This uses a different id from ModulesForm.TitleLabel even though both tables give
            /// the same text, so either caption can change without affecting the other.
            /// </summary>
            public string Modules => Values[51712951];
        }

        public struct TagFolder_Messages
        {
            /// <summary>
            /// A property returns an empty string, not an error, when its id is missing from the
            /// active table.
            /// </summary>
            public string SetValidVolumeRatio => Values[51637222];
        }
        public struct TagFolder_ModulesForm
        {
            /// <summary>
            /// Read once by the modules window's constructor to set both its caption and its title
            /// label.
            /// </summary>
            public string TitleLabel => Values[51711188];
        }

        public struct TagFolder_OptionsForm
        {
            /// <summary>
            /// Read again by OptionsForm each time the language changes.
            /// </summary>
            public string TitleLabel => Values[51713601];
            public string LangLabel => Values[51713612];
        }

        public struct TagFolder_ProgressForm
        {
            /// <summary>
            /// The same ids must exist in every language table, or this caption shows empty in that
            /// language.
            /// </summary>
            public string TitleLabel => Values[51796254];
        }

        public struct TagFolder_Player
        {
            public string AsioNotFound => Values[51880795];
            public string AsioNotFound2 => Values[51882310];
            public string DriverLabel => Values[51884828];
            public string AsioNotValid => Values[52138238];
            /// <summary>
            /// Both translations end with a space, so text appended after them stays separated.
            /// </summary>
            public string InvalidFileType => Values[52140524];
            public string UpSampleBox => Values[52144482];
            public string VolumeRatio => Values[52144665];
            public string HasUpdate => Values[52566212];
            /// <summary>
            /// These ids fall outside the range of the others, but lookup is by exact id only, so
            /// the gap has no effect.
            /// </summary>
            public string ModulesBut => Values[69857051];
            public string SaveBut => Values[69857075];
        }

        public struct TagFolder_Files
        {
            /// <summary>
            /// Files and YaMusic each have their own OptCloseBut with separate ids, and the texts
            /// can differ per window.
            /// </summary>
            public string Folder => Values[52149640];
            public string OnlyMusicBox => Values[52153678];
            public string MusicFodersLabel => Values[52153742];
            public string OptRemoveBut => Values[52153786];
            public string OptAddBut => Values[52153809];
            public string OptCloseBut => Values[52153825];
        }

        public struct TagFolder_Folders
        {
            /// <summary>
            /// Each struct only groups properties and holds no data, so copying it costs nothing.
            /// </summary>
            public string RefreshBut => Values[52226070];
            public string TitleLabel => Values[52226536];
        }

        public struct TagFolder_YaMusic
        {
            /// <summary>
            /// RandomBut (52913150) reads "Подборка" in table 1 and "Random" in table 2; the texts
            /// are not literal translations of each other.
            /// </summary>
            public string MusicDayBut => Values[52313704];
            public string LikedBut => Values[52313756];
            public string MyWaveBut => Values[52313791];
            public string FindBut => Values[52313815];
            public string PlayListLabel => Values[52313837];
            public string OptTitleLabel => Values[52316110];
            public string OptNameLabel => Values[52316136];
            public string OptPassLabel => Values[52316161];
            public string OptTokenLabel => Values[52316180];
            public string OptGetTokenBut => Values[52316199];
            public string OptMusicPath => Values[52316292];
            public string OptCloseBut => Values[52316320];
            public string OptSaveBut => Values[52316336];
            public string LoginedOK => Values[52318957];
            public string ErrorRegister => Values[52319063];
            public string RegisterMethodNone => Values[52319109];
            public string GetTokenByNamePass => Values[52488025];
            public string PathForSaveFiles => Values[52488099];
            public string PathForSaveFilesHint => Values[52488144];
            public string AddPathBut => Values[52488290];
            public string RandomBut => Values[52913150];
        }
    }


    /// <summary>
    /// Wraps an id-to-text dictionary behind an indexer that never throws on unknown ids. It reads
    /// and writes a line format id=text, where the marker #10#13 stands for a line break.
    /// </summary>
    public class TagValues
    {

        /// <summary>
        /// Public and replaceable. When OptionsForm assigns a Lang table here, writes through the
        /// indexer change that shared table in Tags.Lang.
        /// </summary>
        public Dictionary<int, string> Values = new Dictionary<int, string>();

        /// <summary>
        /// The getter returns an empty string for an unknown id. The setter adds the id or
        /// overwrites its text.
        /// </summary>
        public string this[int id]
        {
            get
            {
                if (Values.ContainsKey(id)) return Values[id]; else return "";
            }
            set
            {
                Values[id] = value;
            }
        }

        /// <summary>
        /// Exists and Contains give the same answer.
        /// </summary>
        public bool Exists(int id)
        {
            return Values.ContainsKey(id);
        }

        public bool Contains(int id)
        {
            return Values.ContainsKey(id);
        }

        /// <summary>
        /// Does nothing if the file does not exist. Loaded ids overwrite or add entries, and every
        /// other entry is kept.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                var s = File.ReadAllLines(fileName);
                string key;
                foreach (var data in s)
                {
                    // Lines without '=' are skipped. A line is split at its first '=', so the text
                    // may itself contain '='.
                    if (data.Contains("="))
                    {
                        key = data.Substring(0, data.IndexOf("="));
                        string text = data.Substring(data.IndexOf("=") + 1);
                        // For example, the line "52153809=Add#10#13Files" becomes id 52153809 with
                        // text "Add", a line break, then "Files".
                        text = text.Replace("#10#13", Environment.NewLine);
                        // Lines whose key is not an integer are skipped. TryParse's default style
                        // accepts surrounding spaces, so " 42 =x" loads as id 42.
                        if (int.TryParse(key, out int id))
                        {
                            Values[id] = text;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing for null or empty data. Otherwise it parses the decompressed text with the
        /// same rules as LoadFromFile.
        /// </summary>
        public void LoadFromData(byte[] data)
        {
            if (data != null && data.Length > 0)
            {
                var s = Utils.DecompressString(data);

                // Splitting on both '\r' and '\n' and dropping empty pieces handles either line
                // ending and skips blank lines.
                var sp = s.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                string key;
                string text;
                foreach (var line in sp)
                {
                    if (line.Contains("="))
                    {
                        key = line.Substring(0, line.IndexOf("="));
                        text = line.Substring(line.IndexOf("=") + 1);
                        text = text.Replace("#10#13", Environment.NewLine);
                        if (int.TryParse(key, out int id))
                        {
                            Values[id] = text;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes each entry as one id=text line, with line breaks in the text replaced by the
        /// marker, then compresses the whole string. The result is in the line format LoadFromData
        /// parses.
        /// </summary>
        public byte[] SaveToData()
        {
            var s = "";
            foreach (var kv in Values)
            {
                // Escaping is needed because a raw line break inside a text would split one entry
                // into two lines on reload.
                s += kv.Key + "=" + kv.Value.Replace(Environment.NewLine, "#10#13") + Environment.NewLine;
            }
            return Utils.CompressString(s);
        }

        /// <summary>
        /// Writes the same line format as a UTF-8 text file, in the dictionary's enumeration order,
        /// for LoadFromFile to read back.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            List<string> list = new List<string>();
            foreach (var kv in Values)
            {
                list.Add(kv.Key + "=" + kv.Value.Replace(Environment.NewLine, "#10#13"));
            }

            // WriteAllLines replaces any existing file.
            File.WriteAllLines(fileName, list.ToArray(), Encoding.UTF8);
        }
    }
}
