using System;
using System.Windows.Input;

namespace Ralvenor.UI.Common.Commands;

#nullable enable

/// <summary>
/// A command that runs the given action with the command parameter.
/// </summary>
public class RelayCommand : ICommand
{
    private readonly Action<object> _execute;

    public RelayCommand(Action<object> execute)
    {
        _execute = execute;
    }

    /// <summary>
    /// The command is always available, so this never fires.
    /// </summary>
#pragma warning disable CS0067
    public event EventHandler? CanExecuteChanged;
#pragma warning restore CS0067

    public bool CanExecute(object? parameter) => true;

    public void Execute(object? parameter) => _execute(parameter!);
}
