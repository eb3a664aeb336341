/*
 * Stores per-user settings as DWORD values under one fixed subkey of the current user's registry
 * hive. CurrLang reads and writes the language number. GetOptionsKey and SetOptionsKey read and
 * write any named integer option under the same subkey.
 */
using Microsoft.Win32;

namespace MusicSystem
{
    public static class DM
    {

        #region Registry
        const string REGISTRY_NAME = "MusicSystem";
        public const string REG_KEY = "Software\\" + REGISTRY_NAME;
        const string CURR_LANG = "Language";

        public static int CurrLang { 
            // Falls back to language 1 when the subkey does not exist or holds no Language value.
            get {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(REG_KEY, false))
                {
                    if (rk != null)
                        return (int)rk.GetValue(CURR_LANG, 1);
                }
                return 1;
            }
            set
            {
                
                // OpenSubKey does not create the subkey, so when it is absent the new value is not
                // stored.
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(REG_KEY, true))
                {
                    if (rk != null)
                        rk.SetValue(CURR_LANG, value, RegistryValueKind.DWord);
                }

            }
        }

        /// <summary>
        /// Returns -1 when the subkey has no value with this name.
        /// </summary>
        public static int GetOptionsKey(string name)
        {
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(REG_KEY))
            {
                return (int)rk.GetValue(name, -1);
            }
        }
        public static void SetOptionsKey(string name, int val)
        {
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(REG_KEY, RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                rk.SetValue(name, val, RegistryValueKind.DWord);
            }
        }
        #endregion

    }
}
