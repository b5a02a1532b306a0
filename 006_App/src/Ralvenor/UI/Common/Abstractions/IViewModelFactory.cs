using System;
using Ralvenor.UI.Common.ViewModels;

namespace Ralvenor.UI.Common.Abstractions;

/// <summary>
/// Builds a view model and lets the caller fill it in before it is shown.
/// </summary>
public interface IViewModelFactory
{
    T Create<T>(Action<T> init) where T : ViewModelExt;
}
