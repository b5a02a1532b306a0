using System;

namespace Ralvenor.Localization;

#nullable enable

/// <summary>
/// Builds keys whose assembly part comes from the service provider's runtime type, not from the
/// caller.
/// </summary>
public class LocalizeExtensionkKeyBuilder
{
    private readonly IServiceProvider serviceProvider = default!;

    /// <summary>
    /// Creates a new instance of the new LocalisationKeyBuilder.
    /// </summary>
    /// <param name="serviceProvider"></param>
    public LocalizeExtensionkKeyBuilder(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
    }

    /// <summary>
    /// Creates a new Localizer Key to request values for.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="scope"></param>
    public LocalizerItemKey Build(string key, string scope = "")
    {
        // The type of the provider instance decides the assembly name, so a provider defined in
        // another assembly yields that assembly's name.
        Type assType = serviceProvider.GetType();

        return new LocalizerItemKey()
        {
            Assembly = assType.Assembly.GetName().Name ?? typeof(Localizer).Assembly.GetName().Name!,
            Scope = scope,
            Key = key,
        };
    }
}
