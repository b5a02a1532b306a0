using System;
using System.IO;

namespace MileRex.Core.Routine
{
    /// <summary>
    /// A path with a root marker: "$Here$" stands for the folder of the running program.
    /// </summary>
    public class BufferedPath
    {
        private readonly string _route;

        public BufferedPath(string route)
        {
            _route = route;
        }

        /// <summary>The path of sub under this one.</summary>
        public BufferedPath SetSubroutes(string sub) => new BufferedPath(Path.Combine(_route, sub ?? string.Empty));

        public string ExpandedRoute => Path.GetFullPath(_route.Replace("$Here$", AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, '/')));
    }
}
