using System;
using System.Diagnostics;
using NLog;

namespace FenmeBex.Model
{
    /// <summary>
    /// Logs how long a call of the tools library took, when it is disposed.
    /// </summary>
    public sealed class PerformanceLogger : IDisposable
    {
        private readonly Logger _logger;
        private readonly string _name;
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public PerformanceLogger(Logger logger, string name)
        {
            _logger = logger;
            _name = name;
            _logger.Debug($"{_name} started");
        }

        public void Dispose() => _logger.Debug($"{_name} took {_stopwatch.ElapsedMilliseconds} ms");
    }

    public static class TaskPerformanceCounterLogger
    {
        public static IDisposable Log(string name, Logger logger) => new PerformanceLogger(logger, name);
    }

    /// <summary>
    /// The facade's log of the failures it keeps from the host.
    /// </summary>
    internal static class NLogger
    {
        private static readonly Logger Logger = LogManager.GetLogger(nameof(FenmeBexWrapper));

        public static void LogDebug(string message, params object[] args) => Logger.Debug(message, args);
    }
}
