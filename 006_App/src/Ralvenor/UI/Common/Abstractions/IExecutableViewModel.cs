namespace Ralvenor.UI.Common.Abstractions;

/// <summary>
/// A view model that starts its work when asked.
/// </summary>
public interface IExecutableViewModel
{
}
