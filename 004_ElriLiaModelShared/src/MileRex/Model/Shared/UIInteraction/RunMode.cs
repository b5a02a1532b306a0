namespace MileRex.Model.Shared.UIInteraction;

/// <summary>
/// How a setup run is driven: by the wizard, or as the integrity check of a support request.
/// </summary>
public enum RunMode
{
    Interactive,
    CheckIntegrity,
}
