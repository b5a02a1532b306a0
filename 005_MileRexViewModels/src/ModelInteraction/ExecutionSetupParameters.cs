/*
 * Carries the choices and inputs of one setup run between step view models, together with a result
 * object the run fills in. SpecialTaskData is an untyped payload that each step casts to the type
 * its special task needs, such as the renew settings data or the support request data.
 */
using MileRex.CheckVersion.ErrorResults;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.UIInteraction;
using System;
using System.Collections.Generic;

namespace MileRex.ViewModels.ModelInteraction
{
    public class ExecutionSetupResults
    {
        public bool Success { get; set; }

        public Model.Shared.InstallationData.SetupProgramInfo ResultProgramInfo { get; set; }

        public ExecutionSetupResults()
        {
        }
    }

    public class ExecutionSetupParameters
    {
        /// <summary>
        /// Creates the results object up front so steps can set Success and ResultProgramInfo
        /// without a null check.
        /// </summary>
        public ExecutionSetupParameters()
        {
            ExecutionSetupResults = new ExecutionSetupResults();
        }

        /// <summary>
        /// Выбранный "режим установки ярлыков"
        /// </summary>
        public MainFileShortcutLevel ShortcutLevel { get; set; }

        public bool SaveUserFiles { get; set; }

        public bool DoRalvenorRenewService { get; set; }

        public bool AutoRenewActive { get; set; }

        public bool AutoMode { get; set; }

        public string InstallDirectory { get; set; }

        public string TargetGroup { get; set; }

        public string SetupDirectory { get; set; }

        public string RenewFileName { get; set; }

        public IEnumerable<ICheckVerError> CheckVerErrors { get; set; }

        public SetupTaskEnum SetupTask { get; set; }

        /// <summary>
        /// Settable, so only the constructor guarantees that it starts out non-null.
        /// </summary>
        public ExecutionSetupResults ExecutionSetupResults { get; set; }

        /// <summary>
        /// Свойство содержит полное имя файла Ralvenor.exe
        /// </summary>
        public string MileRexPath { get; set; }

        public string ProgramVersionInstalled { get; set; }

        public bool NoRenewSvc { get; set; }

        public bool UseRenewSvc { get; set; }

        public Action<UIInteractionClass> RunAction { get; set; }

        /// <summary>
        /// True once a UI interaction callback has been supplied.
        /// </summary>
        public bool IsAction => RunAction != null;

        public SpecialTaskEnum SpecialTask { get; set; }

        public object SpecialTaskData { get; set; }
    }
}
