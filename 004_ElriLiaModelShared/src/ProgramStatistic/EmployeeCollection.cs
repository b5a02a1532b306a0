/*
 * Load clears a map keyed by employee number and refills it from the Employees section; a missing
 * section leaves it empty. Numbers match ignoring case, and a number met again overwrites the
 * earlier name.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ElriLia.Model.Shared.ProgramStatistic;

/// <summary>
/// The employees of the site, from [Employees] of Employees.ini in the standard program directory
/// (number=name).
/// </summary>
public class EmployeeCollection
{
    public const string FileName = "Employees.ini";

    private readonly Dictionary<string, EmployeeInfo> _items = new Dictionary<string, EmployeeInfo>(StringComparer.OrdinalIgnoreCase);

    public int Count => _items.Count;

    public void Load()
    {
        _items.Clear();
        var path = Path.Combine(PathManager.Current.ProgramsDirectory, FileName);
        var section = MileRex.Model.Shared.Ini.IniFile.Read(path).Sections.GetSectionData("Employees");
        foreach (var key in section?.Keys ?? new IniParser.Model.KeyDataCollection())
            _items[key.KeyName] = new EmployeeInfo { Nummer = key.KeyName, Name = key.Value };
    }

    /// <summary>
    /// A null number gives false instead of an exception.
    /// </summary>
    public bool ExistsEmployee(string nummer) => nummer != null && _items.ContainsKey(nummer);

    /// <summary>
    /// An unknown number throws KeyNotFoundException, so check ExistsEmployee first.
    /// </summary>
    public EmployeeInfo Item(string nummer) => _items[nummer];
}

public class EmployeeInfo
{
    public string Nummer { get; set; }

    public string Name { get; set; }
}
