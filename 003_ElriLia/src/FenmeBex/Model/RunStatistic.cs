using System;
using System.IO;
using System.Linq;
using ElriLia.Model.Shared.ProgramStatistic;

namespace FenmeBex.Model
{
    /// <summary>
    /// The facts of the machine and session that go with a program's run.
    /// </summary>
    public class SystemInfo
    {
        public void GetRunInfo(RunInfoCollection runInfo)
        {
            runInfo.RunInfo["Time"] = DateTime.UtcNow.ToString("o");
            runInfo.RunInfo["Computer"] = Environment.MachineName;
            runInfo.RunInfo["User"] = Environment.UserName;
            runInfo.RunInfo["OS"] = Environment.OSVersion.ToString();
        }

        /// <summary>True when the list holds something to send.</summary>
        public bool GetRunList(RunInfoList runList) => runList.Count > 0;
    }

    /// <summary>
    /// Keeps the runs of a program in RunList.log in its folder.
    /// </summary>
    public class RunLauncher
    {
        public const string FileName = "RunList.log";

        public void SaveRunList(RunInfoCollection runInfo)
        {
            foreach (var program in runInfo.Programs.Where(p => !string.IsNullOrEmpty(p.ProgramDisk)))
                File.AppendAllLines(Path.Combine(Path.GetDirectoryName(program.ProgramDisk), FileName), runInfo.CreateList(100).Append(""));
        }
    }
}
