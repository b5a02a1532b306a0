using System;
using System.Text;

namespace FenmeBex.Model
{
    /// <summary>
    /// Text helpers of the tools library: lists separated by ';' and UTF-16 text.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>The first item of a ';' list.</summary>
        public static string InterceptFirst(this string list)
        {
            var i = list.IndexOf(';');
            return (i < 0 ? list : list.Substring(0, i)).Trim();
        }

        /// <summary>The list without its first item; empty after the last.</summary>
        public static string CutFirst(this string list)
        {
            var i = list.IndexOf(';');
            return i < 0 ? "" : list.Substring(i + 1);
        }

        public static bool StartsWithUnicode(this string text, string value) => text.StartsWith(value, StringComparison.Ordinal);

        public static bool EndsWithUnicode(this string text, string value) => text.EndsWith(value, StringComparison.Ordinal);

        public static string SubStringUnicode(this string text, int startIndex) => text.Substring(startIndex);

        public static byte[] FromUnicode(this string text) => Encoding.Unicode.GetBytes(text);

        public static string ToUnicodeString(this byte code) => ((char)code).ToString();
    }
}
