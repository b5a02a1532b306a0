using System;
using System.Reflection;
using MileRex.Model.Shared.UIInteraction.Interfaces;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.ViewModels;

namespace ElriLia.UI.Wpf
{
    /// <summary>
    /// Builds the window manager's view models: through the constructor that takes the questions
    /// handler where the view model has one (the progress window's), otherwise through the
    /// parameterless one. The caller's init fills in the rest.
    /// </summary>
    public class WpfViewModelFactory : IViewModelFactory
    {
        private readonly IUserQuestionsHandler _userQuestionsHandler;

        public WpfViewModelFactory(IUserQuestionsHandler userQuestionsHandler)
        {
            _userQuestionsHandler = userQuestionsHandler;
        }

        public T Create<T>(Action<T> init) where T : ViewModelExt
        {
            ConstructorInfo withHandler = typeof(T).GetConstructor(new[] { typeof(IUserQuestionsHandler) });
            T viewModel = withHandler != null
                ? (T)withHandler.Invoke(new object[] { _userQuestionsHandler })
                : Activator.CreateInstance<T>();
            init(viewModel);
            return viewModel;
        }
    }
}
