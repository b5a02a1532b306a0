using System;
using MileRex.Model.Shared.UIInteraction;

namespace MileRex.Model.Shared.InstallationData;

/// <summary>
/// How the setup window is started: the task to run at once (or a special task with its data),
/// whether it runs unattended, and the options given on the command line.
/// </summary>
public class SetupAutoRunDetails
{
    public SetupTaskEnum AutoStartType { get; set; }

    /// <summary>
    /// Unattended: questions get their default answers.
    /// </summary>
    public bool AutoMode { get; set; }

    /// <summary>
    /// Show the task selector instead of running AutoStartType at once.
    /// </summary>
    public bool Manual { get; set; }

    /// <summary>
    /// Run this instead of the setup engine's own task.
    /// </summary>
    public Action<UIInteractionClass> RunAction { get; set; }

    public SpecialTaskEnum SpecialTask { get; set; }

    public object SpecialTaskData { get; set; }

    public string HelpFileName { get; set; }

    public bool NoRenewSvc { get; set; }

    public bool UseRenewSvc { get; set; }

    public bool ShortcutDesktop { get; set; }

    public string MileRexPath { get; set; }

    public string TargetDir { get; set; }

    public string TargetGroup { get; set; }

    public string RenewFileName { get; set; }
}
