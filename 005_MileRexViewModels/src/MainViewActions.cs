/*
 * Holds the callbacks and shared objects a setup step needs from the main window: actions to go
 * back, to go forward to a given next step, or to cancel, plus the main view model and a function
 * that returns the window handle. All are set only in the constructor.
 */
using MileRex.ViewModels;
using MileRex.ViewModels.Base;
using System;

namespace MileRex.ViewModels
{
    public class MainViewActions
    {
        public MainViewActions
            (
                Action onPrev,
                Action<ISetupStepViewModel> onNext,
                Action onCancel,
                Ralvenor.UI.Common.ViewModels.ViewModelExt viewModel,
                Func<IntPtr> getHandleFunc
            )
        {
            OnPrev = onPrev;
            OnNext = onNext;
            OnCancel = onCancel;
            ViewModel = viewModel;
            GetHandle = getHandleFunc;
        }

        public Action OnPrev { get; private init; }
        public Action<ISetupStepViewModel> OnNext { get; private init; }
        public Action OnCancel { get; private init; }
        public Ralvenor.UI.Common.ViewModels.ViewModelExt ViewModel { get; private set; }
        public Func<IntPtr> GetHandle { get; private set; }
    }
}
