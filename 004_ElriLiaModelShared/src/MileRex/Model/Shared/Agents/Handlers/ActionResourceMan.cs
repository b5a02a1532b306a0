using System.Collections.Generic;
using System.Linq;

namespace MileRex.Model.Shared.Agents.Handlers
{
    /// <summary>
    /// Texts of the actions a starter reports, by key. A key that is not in the table gets the text of
    /// the longest key it starts with (per-file keys share the text of their action).
    /// </summary>
    public class ActionResourceMan
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>
        {
            [ActionReceiverNames.NameOfActualAction] = "Загрузка файла",
            [".actualAction.Download." + ProgramInformation.AsyncDownloadCompleted] = "Загрузка завершена",
            [".actualAction.Download." + ProgramInformation.AsyncDownloadCanceled] = "Загрузка прервана",
            [".actualAction.Download." + ProgramInformation.DownloadProgressChanged] = "Загрузка обновления программы"
        };

        public static ActionResourceMan Instance { get; } = new ActionResourceMan();

        public string GetString(string key) =>
            _texts.TryGetValue(key, out var text) ? text : _texts.Where(m => key.StartsWith(m.Key)).OrderByDescending(m => m.Key.Length).Select(m => m.Value).FirstOrDefault();
    }
}
