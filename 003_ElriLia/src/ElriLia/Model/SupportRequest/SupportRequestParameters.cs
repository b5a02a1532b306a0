using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using MileRex.CheckVersion.ErrorResults;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.InstallationData;

namespace ElriLia.Model.SupportRequest;

/// <summary>
/// What a support request tells: the program, the integrity check, the description, the
/// attachments and the contact details.
/// </summary>
public class SupportRequestParameters
{
    public SupportRequestParameters(SetupProgramInfo programInfo)
    {
        ProgramInfo = programInfo;
    }

    public SetupProgramInfo ProgramInfo { get; }
    public bool CheckWasExecuted { get; set; }
    public IEnumerable<ICheckVerError> LeftErrors { get; set; }
    public bool WereErrors { get; set; }
    public string Description { get; set; }
    public IEnumerable<SupportRequestAttachment> AttachedFiles { get; set; }
    public string FIO { get; set; }
    public string Company { get; set; }
    public string City { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }

    public string Subject => $"{ProgramInfo?.ProgramName} {ProgramInfo?.ProgramVersionInstalled}: {FIO}, {Company}";

    /// <summary>
    /// Keeps the request as a text file in the setup's temp folder, so it is not lost when
    /// sending fails.
    /// </summary>
    public void Save()
    {
        var dir = Directory.CreateDirectory(Path.Combine(IOHelperShared.GetSetupTempDirectory(), "SupportRequest")).FullName;
        File.WriteAllText(Path.Combine(dir, $"{ProgramInfo?.ProgramId}_{DateTime.Now:yyyyMMdd_HHmmss}.txt"), BuildBody(false));
    }

    /// <summary>
    /// The request text, as HTML for the mail or as plain text for the clipboard and the file.
    /// </summary>
    public string BuildBody(bool html)
    {
        var lines = new List<string>
        {
            $"Program: {ProgramInfo?.ProgramName} ({ProgramInfo?.ProgramId}), version {ProgramInfo?.ProgramVersionInstalled ?? ProgramInfo?.ProgramVersion}",
            $"Folder: {ProgramInfo?.InstallDirectory}",
            $"Name: {FIO}",
            $"Company: {Company}",
            $"City: {City}",
            $"E-mail: {Email}",
            $"Phone: {Phone}",
            string.Empty,
            Description,
            string.Empty,
            !CheckWasExecuted ? "Integrity check: not run" : $"Integrity check: {(WereErrors ? "errors found" : "no errors")}"
        };
        lines.AddRange((LeftErrors ?? Enumerable.Empty<ICheckVerError>()).Select(m => " - " + m.GetMessage()));
        lines.AddRange((AttachedFiles ?? Enumerable.Empty<SupportRequestAttachment>()).Select(m => "Attached: " + m.Name));
        return html
            ? string.Join("<br/>" + Environment.NewLine, lines.Select(WebUtility.HtmlEncode))
            : string.Join(Environment.NewLine, lines);
    }
}
