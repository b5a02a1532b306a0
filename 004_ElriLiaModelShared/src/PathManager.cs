using System;
using System.IO;

namespace ElriLia.Model.Shared;

/// <summary>
/// The folders of the tools library: the template directory (the program whose tools run) and the
/// standard program directory, in whose subfolders installed programs are found.
/// </summary>
public class PathManager
{
    public static PathManager Current { get; } = new PathManager();

    public string TemplatePath { get; private set; } = AppContext.BaseDirectory;

    /// <summary>
    /// Where installs go by default (a relative install folder lies under it).
    /// </summary>
    public string ProgramsDirectory { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

    public void SetTemplatePath(string templatePath) => TemplatePath = templatePath;

    /// <summary>
    /// The file of that name in the template's attachments folder; null when it is not there.
    /// </summary>
    public string GetAttachmentsFolderFileName(string fileName)
    {
        var path = Path.Combine(TemplatePath, "Attachments", fileName);
        return File.Exists(path) ? path : null;
    }
}
