using MileRex.Model.Setup.Setup;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared;
using ElriLia.Model.Shared.Setup.Starters;

namespace ElriLia.Model.Setup.Starters;

/// <summary>
/// All removal behaviour comes from DeleteStarterBase; this type adds nothing.
/// </summary>
public class DeleteStarter : DeleteStarterBase
{
}
