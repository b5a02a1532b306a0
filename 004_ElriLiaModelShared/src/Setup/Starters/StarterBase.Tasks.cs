using System.Collections.Generic;
using MileRex;
using MileRex.CheckVersion.ErrorResults;
using MileRex.Model.Setup.Setup;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.LogJournals;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.MessagesHandler;
using ElriLia.Model.Setup.Installing;

namespace ElriLia.Model.Shared.Setup.Starters
{
    /// <summary>
    /// What the task starters share: the run they were built for (Setup.Controller), its
    /// progress, program info and messages.
    /// </summary>
    public abstract partial class StarterBase
    {
        /// <summary>
        /// A starter for the program and interaction of the current setup run.
        /// </summary>
        protected StarterBase() : this(Controller.Run.ProgramId, Controller.Run.InstallDirectory, Controller.Run.UIInteraction, Controller.Run.WindowManager)
        {
        }

        protected string installDirectory;

        protected Progress Progress { get; private set; }

        protected ProgressBar ProgressBar { get; } = new ProgressBar();

        protected UIInteractionClass UI { get; set; }

        protected SetupProgramInfo ProgramInfo { get; private set; }

        /// <summary>
        /// Prepares a task: its interaction and progress, and the program info of the run's folders.
        /// </summary>
        protected void InitStart()
        {
            UI = CreateUIInteraction();
            Progress = new Progress(UI);
            installDirectory = _programPath;
            ProgramInfo = SetupProgramInfo.Load(_programPath, Controller.Run.SetupDirectory);
        }

        /// <summary>
        /// A second interaction on the starter's progress, questions and messages.
        /// </summary>
        protected UIInteractionClass CreateUIInteraction() => new UIInteractionClass(_uiInteraction);

        protected IEnumerable<ICheckVerError> CheckAppVersions(UIInteractionClass uiInteraction, LogJournalItem task)
        {
            var errors = Installer.Check(installDirectory, Progress);
            task.Write($"{errors.Count} error(s) in {installDirectory}");
            return errors;
        }

        /// <summary>
        /// Shows a text to the user of the given interaction.
        /// </summary>
        protected void UIAction(UIInteractionClass uiInteraction, object data, string message) =>
            uiInteraction.ResultMessagesHandler.HandleMessage(message, ResultMessageType.Warning);
    }
}
