using System.Threading.Tasks;

namespace ElriLia.Model.Shared.Setup.Starters;

public abstract class DeleteStarterBase : StarterBase
{
    /// <summary>
    /// Start returns when the delete has finished; its errors are in the interaction's messages.
    /// </summary>
    public override async Task<int> Start()
    {
        await Task.Run(async () =>
        {
            var actionInteraction = CreateUIInteraction();
            _ = await Setup.Controller.ApplyDelete(actionInteraction);
        });
        int result = 0;
        return result;
    }
}
