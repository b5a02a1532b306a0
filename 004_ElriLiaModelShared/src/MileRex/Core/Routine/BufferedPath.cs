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

        public string ExpandedRoute => Path.GetFullPath(_route.Replace("$Here$", AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, '/')));
    }
}
