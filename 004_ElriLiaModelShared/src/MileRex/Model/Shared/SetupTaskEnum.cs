namespace MileRex.Model.Shared;

/// <summary>
/// The task a setup run performs. Where callers name one task two ways, the second name is an
/// alias of the first, so a task set under one name is read under the other; the first name is
/// the one ToString gives (it builds the localized text keys). An alias stays right after its
/// name: declared further down it would shift the values after it and change what ToString gives.
/// Remove and Restore are the finish page's names of Delete and Repair.
/// </summary>
public enum SetupTaskEnum
{
    NotSet,
    NotSelected = NotSet,
    Install,
    SetupWithRenew = Install,
    Update,
    Delete,
    Remove = Delete,
    Repair,
    RollBack = Repair,
    Restore = Repair,
    Renew,
    Check,
    Unpack,
    UnZip = Unpack,
    BuildDistr,
    CreateDistrib = BuildDistr,
    CreateControlStand,
    SetupWithoutRenew = CreateControlStand,
    CreateShortcuts,
    SetAutorenewService,
    RenewDistributionFiles,
    Full,

    /// <summary>
    /// A bit added to a task: download and filter the distribution before installing.
    /// </summary>
    HardwareSettings = 0x100,
}
