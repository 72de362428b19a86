/*
 * Strips every whitespace character from a string, keeping the rest in order.
 */
using System.Linq;

namespace ElleLia.Core.Architecture.Data
{
    public static class TextUtility
    {
        public static string RemoveWhitespaces(string p_text) => new string(p_text.Where(x => !char.IsWhiteSpace(x)).ToArray());
    }
}
