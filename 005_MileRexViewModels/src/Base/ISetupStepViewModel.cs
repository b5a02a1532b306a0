using System.Threading.Tasks;

namespace MileRex.ViewModels.Base
{
    /// <summary>
    /// One page of the setup wizard as the main window drives it.
    /// </summary>
    public interface ISetupStepViewModel
    {
        bool SkipStep { get; }
        bool HideProgramInfo { get; }
        bool ButtonVisiblePrev { get; set; }
        bool ButtonVisibleNext { get; }
        bool ButtonVisibleCancel { get; }
        string HelpTopicName { get; }

        Task OnClickNext();
        void OnClickPrev();
        Task OnClickCancelAsync();
        Task OnClickExitAsync();
        ISetupStepViewModel Clone();
    }
}
