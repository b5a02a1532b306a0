using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Ralvenor.UI.Common.Commands;
using Ralvenor.UI.Common.ViewModels;

namespace Ralvenor.UI.Wpf;

/// <summary>
/// Shows a result with an optional question; confirming runs the action and closes with true,
/// any other close gives false.
/// </summary>
public sealed class ResultWithConfirmViewModel : ViewModelExt<bool>
{
    private readonly Action _action;

    public ResultWithConfirmViewModel(string resultMessage, string title, string confirmMessage, Action action)
    {
        ResultMessage = resultMessage;
        ConfirmMessage = confirmMessage;
        _action = action;
        ViewData.Title = title;
    }

    public string ResultMessage { get; }

    public string ConfirmMessage { get; }

    public ICommand ConfirmCommand => new RelayCommand(m => Close(Confirm()));

    /// <summary>
    /// Enter confirms.
    /// </summary>
    public override Task<bool> RequestClose()
    {
        DialogResult = Confirm();
        return Task.FromResult(true);
    }

    private bool Confirm()
    {
        _action();
        return true;
    }
}
