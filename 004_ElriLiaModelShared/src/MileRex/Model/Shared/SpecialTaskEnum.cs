namespace MileRex.Model.Shared;

/// <summary>
/// A task of the setup window other than a setup run. SpecAutoRenew and SpecSupportRequest are
/// aliases of Renew and Support.
/// </summary>
public enum SpecialTaskEnum
{
    None,
    Renew,
    SpecAutoRenew = Renew,
    Support,
    SpecSupportRequest = Support,
}
