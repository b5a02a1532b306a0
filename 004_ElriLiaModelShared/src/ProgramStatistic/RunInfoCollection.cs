using System.Collections.Generic;
using System.Linq;

namespace ElriLia.Model.Shared.ProgramStatistic;

/// <summary>
/// What is known of one run of a program: the program, the machine and session, the employee.
/// </summary>
public class RunInfoCollection
{
    public List<RunProgramInfo> Programs { get; } = new List<RunProgramInfo>();

    public List<EmployeeInfo> Employees { get; } = new List<EmployeeInfo>();

    /// <summary>Facts of the machine and session, by name.</summary>
    public Dictionary<string, string> RunInfo { get; } = new Dictionary<string, string>();

    public void AddRunProgram(RunProgramInfo programInfo) => Programs.Add(programInfo);

    public void AddEmployee(EmployeeInfo employeeInfo) => Employees.Add(employeeInfo);

    /// <summary>
    /// The facts as "name=value" lines, at most maxCount of them.
    /// </summary>
    public RunInfoList CreateList(int maxCount)
    {
        var list = new RunInfoList();
        list.AddRange(Programs.SelectMany(p => new[] { $"ProgramId={p.Id}", $"ProgramDisk={p.ProgramDisk}", $"ProgramSize={p.ProgramSize}" })
            .Concat(RunInfo.Select(m => $"{m.Key}={m.Value}"))
            .Concat(Employees.Where(e => !string.IsNullOrEmpty(e.Nummer)).Select(e => $"Employee={e.Nummer} {e.Name}"))
            .Take(maxCount));
        return list;
    }
}

public class RunInfoList : List<string>
{
}

public class RunProgramInfo
{
    public string Id { get; set; }

    /// <summary>A file in the program folder.</summary>
    public string ProgramDisk { get; set; }

    public long ProgramSize { get; set; }
}
