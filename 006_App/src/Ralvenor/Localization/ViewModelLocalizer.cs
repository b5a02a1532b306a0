using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Ralvenor.Localization;

namespace Ralvenor.Localization;

#nullable enable

/// <summary>
/// Provides get access to a Localizer but instead of hard-coding the scope we can use the ViewModel's
/// type as Scope.
/// </summary>
public sealed class ViewModelLocalizer
{
    private readonly string _scope;

    private readonly string _ass;

    /// <summary>
    /// Assembly and scope are fixed here from the view-model type; scope is its simple name, e.g.
    /// "MainViewModel".
    /// </summary>
    public ViewModelLocalizer(Type viewModelType)
    {
        _ass = viewModelType.Assembly.GetName().Name!;
        _scope = viewModelType.FullName!.Split(".").Last();
    }

    /// <summary>
    /// Provides a localized value by the given scope and key.
    /// </summary>
    public string GetValue(string? scope, [CallerMemberName] string key = "")
    {
        return Localizer.Instance.GetValue(_ass, scope ?? _scope, key);
    }

    /// <summary>
    /// Provides a localized value using the pre-defined scope, which is the same as the view-model type name.
    /// </summary>
    public string GetValue([CallerMemberName] string key = "")
    {
        return Localizer.Instance.GetValue(_ass, _scope, key);
    }

    /// <summary>
    /// Provides a localized value by the given scope and key.
    /// </summary>
    public string GetValueByScope(string? scope, [CallerMemberName] string key = "")
    {
        return Localizer.Instance.GetValue(_ass, scope ?? _scope, key);
    }
}
