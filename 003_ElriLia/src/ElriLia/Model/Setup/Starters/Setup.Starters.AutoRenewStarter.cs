using ElriLia.Model.Shared.Setup.Starters;

namespace ElriLia.Model.Setup.Starters;

/// <summary>
/// Adds nothing of its own; all behaviour comes from AutoRenewStarterBase.
/// </summary>
public class AutoRenewStarter : AutoRenewStarterBase
{
}
