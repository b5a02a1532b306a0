using System.Text.RegularExpressions;

namespace MileRex.Model.Shared.Setup.SetupFilters
{
    /// <summary>
    /// Which distribution files a task takes.
    /// </summary>
    public class SetupFilters
    {
        private readonly Regex _regex;

        private SetupFilters(string pattern)
        {
            _regex = new Regex(pattern, RegexOptions.IgnoreCase);
        }

        /// <summary>The program's own files: no update packages and no temporary lists.</summary>
        public static SetupFilters BaseNameFilter { get; } = new SetupFilters(@"^(?!~).*(?<!\.rn.)$");

        public bool IfFit(string fileName) => _regex.IsMatch(fileName);
    }
}
