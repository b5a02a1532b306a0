namespace MileRex.Model.Shared.Enums
{
    /// <summary>
    /// Main status of a running task, shown as its current action.
    /// </summary>
    public enum SetupStepEnum
    {
        Install,
        VerChecking,
        DistribConstructing
    }
}
