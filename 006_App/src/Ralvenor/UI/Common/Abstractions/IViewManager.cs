using System.Threading.Tasks;
using Ralvenor.UI.Common.ViewModels;

namespace Ralvenor.UI.Common.Abstractions;

/// <summary>
/// Shows a view model in its window as a modal dialog.
/// </summary>
public interface IViewManager
{
    Task<TResult> ShowModalAsync<TResult>(ViewModelExt<TResult> viewModel);

    Task ShowModalAsync(ViewModelExt viewModel);
}
