using System.Threading.Tasks;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.ForAuto;

namespace ElriLia.ViewModel.ImageBased {
    /// <summary>
    /// The splash: program name, taglines, status text and progress. The caller reports status and
    /// progress through SplashInteraction.
    /// </summary>
    public class SplashViewModel : ImageBasedViewModelBase {
        private string _status;
        private int _progress;
        private int _showMiliseconds;

        /// <summary>
        /// showMiliseconds above 0 closes the splash that long after it is loaded, 0 closes it when
        /// the progress is full, below 0 leaves it open.
        /// </summary>
        public void Prepare(UIInteractionClass uiInteraction, string programId, string programName, string status, int showMiliseconds, bool showStatusPanel) {
            ProgramName = programName;
            Status = status;
            ShowStatusPanel = showStatusPanel;
            ImageType = showStatusPanel ? 1 : 2;
            _showMiliseconds = showMiliseconds;

            ViewData.Title = programName;
            ViewData.SizeToContent = true;
            ViewData.HasCloseButton = false;
            ViewData.HasMaximizeButton = false;
            ViewData.HasMinimizeButton = false;

            var progress = new ProgressInteractionAuto();
            progress.OnApplyReportProgress += value => {
                Progress = value;
                if (value >= progress.Maximum && _showMiliseconds == 0) {
                    Close();
                }
            };
            progress.ExecutionActionOnPropertyChange = () => Status = progress.ExecutionActionMessage.Message;
            SplashInteraction = new UIInteractionClass(progress, uiInteraction.UserQuestionsHandler);
        }

        public UIInteractionClass SplashInteraction { get; private set; }

        public bool ShowStatusPanel { get; private set; }

        public string Status {
            get => _status;
            private set => SetAndRaise(ref _status, value);
        }

        public int Progress {
            get => _progress;
            private set => SetAndRaise(ref _progress, value);
        }

        public string Tag1 => ViewModelLocalizer.GetValue();
        public string Tag2 => ViewModelLocalizer.GetValue();
        public string Tag3 => ViewModelLocalizer.GetValue();
        public string Tag4 => ViewModelLocalizer.GetValue();

        /// <summary> Set by the view once the window has really closed. </summary>
        public bool WindowClosed { get; set; }

        /// <summary> Called by the view when the window is shown: starts the show time. </summary>
        public void Loaded() {
            if (_showMiliseconds > 0) {
                Task.Delay(_showMiliseconds).ContinueWith(_ => Close());
            }
        }
    }
}
