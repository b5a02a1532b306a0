/*
 * Takes all of its behaviour from DeleteStarterBase, adding no members of its own.
 */
using ElriLia.Model.Shared.Setup.Starters;

namespace ElriLia.Model.Setup.Starters;

public class DeleteStarter : DeleteStarterBase
{
}
