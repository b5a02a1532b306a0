using System;

namespace ElriLia.Shared.Extensions
{
    public static class StringExtensions
    {
        public static bool EqualsIgnoreCase(this string text, string other) => string.Equals(text, other, StringComparison.OrdinalIgnoreCase);

        /// <summary>The text, or an empty one for null.</summary>
        public static string CannotBeNull(this string text) => text ?? string.Empty;
    }

    public static class DateTimeHelper
    {
        /// <summary>The time marks of updates are kept to the second.</summary>
        public static DateTime DateMarkerNow()
        {
            var now = DateTime.Now;
            return now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
        }
    }

    public static class FileVersionByFileNameHelper
    {
        /// <summary>The shortened name as update file names carry it: upper case, no blanks.</summary>
        public static string Tie(string shortenName) => (shortenName ?? string.Empty).Replace(" ", string.Empty).ToUpperInvariant();
    }
}
