using System;

namespace MileRex.Model.Shared
{
    /// <summary>
    /// The process's environment.
    /// </summary>
    public static class EnvData
    {
        public static string WorkingDirectory => Environment.CurrentDirectory;
    }
}
