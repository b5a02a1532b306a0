using System.IO;
using NLog;

namespace ElriLia.Model.Shared.Logger
{
    /// <summary>
    /// The setup's log and the folder its journals are kept in.
    /// </summary>
    public class SimpleLogger : NLog.Logger
    {
        public static SimpleLogger Default { get; } = LogManager.LogFactory.GetLogger<SimpleLogger>("Setup");

        public string LogDir => Path.Combine(Path.GetTempPath(), "MileRex", "Logs");
    }
}
