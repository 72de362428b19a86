using UnityEngine.Localization;

namespace ElleLia.Core.Localization.Logic
{
    public static class LocalizedStringExtensions
    {
        /// <summary>
        /// The text at once, or an empty string when the reference is missing or names no entry.
        /// </summary>
        public static string GetLocalizedStringImmediateSafe(this LocalizedString p_string)
        {
            return p_string == null || p_string.IsEmpty ? string.Empty : p_string.GetLocalizedString();
        }
    }
}
