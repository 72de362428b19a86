/*
 * Returns a string from Unity Localization's string database by table name and entry key.
 */
using UnityEngine.Localization.Settings;

namespace ElleLia.Helpers
{
    public static class LocalizationManager
    {
        public static string GetLocalizedText(string p_table, string p_key)
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString(p_table, p_key);
        }
    }
}
