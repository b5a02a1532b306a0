using ElriLia.Model.Shared.UIInteraction;
using ElriLia.ViewModel;
using FenmeBex.Model;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.ForAuto;
using Ralvenor.Localization;
using Ralvenor.UI.Wpf;

namespace ElriLia.UI.Wpf
{
    /// <summary>
    /// The tools library's WPF host: RootViewModel is the library's window manager and opens its
    /// dialogs (progress, wizard, splash, about, news, message boxes) through the WPF view manager.
    /// </summary>
    public static class FenmeBexHost
    {
        /// <summary>
        /// Readies the windows and their texts as the setup program does, builds RootViewModel and
        /// hands it to the library as its window manager. A host program calls it once, on its UI
        /// thread, and calls the library through the wrapper it returns.
        /// </summary>
        public static FenmeBexWrapper Start()
        {
            MileRex.UI.App.Prepare(typeof(RootViewModel).Assembly);

            var uiInteraction = new UIInteractionClass(new ProgressInteractionAuto(), new UserQuestionsHandlerWpf());
            // Views asked for by name (the starters' progress view) have no window here: RootViewModel
            // hands them to the silent window manager.
            var rootViewModel = new RootViewModel(new MessageBoxService(uiInteraction), new WpfViewModelFactory(uiInteraction.UserQuestionsHandler),
                new WpfViewManager(), Localizer.Instance, uiInteraction, new SilentWindowManager(), new HelpService());
            return new FenmeBexWrapper(rootViewModel);
        }
    }
}
