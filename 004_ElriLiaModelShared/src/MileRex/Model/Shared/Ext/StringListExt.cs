using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MileRex.Model.Shared.Ext
{
    public static class StringListExt
    {
        /// <summary>
        /// Adds the items; an item equal to one already in the list replaces it.
        /// </summary>
        public static void AddRangeRep<T>(this List<T> list, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                var index = list.IndexOf(item);
                if (index >= 0)
                    list[index] = item;
                else
                    list.Add(item);
            }
        }

        /// <summary>"Downloading" tied to "a.rnw" gives "Downloading: a.rnw".</summary>
        public static string TieToDelimited(this string text, string value) => $"{text}: {value}";

        /// <summary>Runs of white space become one space; none is left at the ends.</summary>
        public static string TieToSpaceDelimited(this string text) => Regex.Replace(text, @"\s+", " ").Trim();

        public static string EnsureNotNull(this string text) => text ?? throw new ArgumentNullException(nameof(text));
    }
}
