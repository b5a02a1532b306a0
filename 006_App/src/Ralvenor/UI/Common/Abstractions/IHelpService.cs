using System.Threading.Tasks;

namespace Ralvenor.UI.Common.Abstractions;

/// <summary>
/// Opens a help file at a topic.
/// </summary>
public interface IHelpService
{
    Task ShowHelp(string helpFileName, string topicName);
}
