using System.Collections.Generic;
using System.Linq;
using BatchDTO;
using MileRex.Model.Shared.VersionsStuff;
using UpdateItemList = UpdateItemOrdering.UpdateItemList;

namespace ElriLia.Model.Shared.ProgramInfo.FileItems;

/// <summary>
///     Список для обновления
/// </summary>
public partial class UpdateItemsList : FileItemsListBase<UpdateItem> {
    private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();


    /// <inheritdoc />
    public UpdateItemsList() {
    }

    /// <inheritdoc />
    public UpdateItemsList(IEnumerable<UpdateItem> items)
        : base(items) { }

    /// <summary>
    ///     Все файлы в списке файлов для обновления.
    /// </summary>
    public override IEnumerable<UpdateItem> EnumerateAllFiles() {
        // Indexing re-reads Files.Count on every step, so items added to Files while the caller is
        // still enumerating are also yielded.
        for (var i = 0; i < Files.Count; i++)
            yield return Files[i];
    }

    /// <summary>
    ///     Самый самый минимальный файл из списка файлов для обновления.
    /// </summary>
    public UpdateItem MinVersionFromItem =>
        Files.Where(IsMinVersionFromCandidate).OrderByDescending(static n => n.Weight).ThenBy(static n => n.DepthLevel)
            .ThenBy(static n => n.VersionTo)
            .FirstOrDefault() ?? UpdateItem.StartAppFileItem;


    /// <summary>
    ///     Самый самый максимальный файл из списка файлов для обновления.
    /// </summary>
    public UpdateItem LastVersionFromItem {
        get {
            logger.Info($"Поиск последнего элемента");
            // Keeps only the heaviest item per VersionFrom, then prefers the highest VersionTo.
            // Items with a null version are dropped only after sorting. With no match it falls
            // back to StartAppFileItem when Files is empty, otherwise to the last of AllFiles.
            return Files.Where(IsLastVersionFromCandidate).GroupBy(static l => l.VersionFrom)
                .Select(static g => g.OrderByDescending(static n => n.Weight).FirstOrDefault())
                .OrderByDescending(static n => n.VersionTo)
                .ThenByDescending(static n => n.Weight)
                .ThenBy(static n => n.DepthLevel)
                .FirstOrDefault(x => x.VersionFrom != null && x.VersionTo != null)
                ?? (Files.Count == 0 ? UpdateItem.StartAppFileItem : AllFiles.Last());
        }
    }

    /// <summary>
    ///     Последняя версия файла для обновления.
    /// </summary>
    public UpdateItem LastVersionToItem {
        get {
            logger.Info($"Поиск последнего элемента");
            // Unlike LastVersionFromItem, null versions are filtered out before grouping. Within
            // each VersionFrom group, ties on weight go to the smaller DepthLevel and then the
            // higher VersionTo.
            return Files
                .Where(IsLastVersionToCandidate)
                .Where(m => m.VersionFrom != null && m.VersionTo != null)
                .GroupBy(static g => g.VersionFrom)
                .Select(static g => g
                    .OrderByDescending(static n => n.Weight).ThenBy(static n => n.DepthLevel)
                    .ThenByDescending(static n => n.VersionTo)
                    .FirstOrDefault())
                .OrderByDescending(static n => n.VersionTo)
                .ThenByDescending(static n => n.Weight)
                .ThenBy(static n => n.DepthLevel)
                .FirstOrDefault() ?? (Files.Count == 0 ? UpdateItem.StartAppFileItem : AllFiles.Last());
        }
    }

    /// <summary>
    ///     Построение обновления
    /// </summary>
    /// <param name="versionFrom">Входная версия</param>
    /// <param name="versionTo">Выходная версия</param>
    internal UpdateItemList BuildUpdateBatch(string versionFrom, string versionTo = "") {
        var res = BuildUpdateBatch(new RenewFileVersion(versionFrom), out _, versionTo);
        return res;
    }

    /// <summary>
    ///     Построение обновления
    /// </summary>
    /// <param name="versionFrom">Входная версия</param>
    /// <param name="versionTo">Выходная версия</param>
    internal UpdateItemList BuildUpdateBatch(string versionFrom, out Dictionary<RenewFileVersionPair, UpdateItemList> batchDic, string versionTo = "") {
        var res = BuildUpdateBatch(new RenewFileVersion(versionFrom), out batchDic, versionTo);
        return res;
    }


    /// <summary>
    ///     Построение полного обновления
    /// </summary>
    /// <param name="countVersionsFromMax">Количество доступных для обновления версий из последней</param>
    /// <returns>Батч для обновления файлов</returns>
    internal UpdateItemList BuildDownloadBatch(int countVersionsFromMax) {
        // Distinct VersionFrom values, newest first, skipping countVersionsFromMax of them. For
        // keys 5,4,3,2 and a count of 2 this yields 3; a count of 0 yields 5.
        var versionFromIndex = Files
            .GroupBy(n => n.VersionFrom)
            .OrderByDescending(g => g.Key)
            .Skip(countVersionsFromMax)
            .FirstOrDefault()?.Key;
        // When the count reaches or exceeds the number of distinct versions, the build starts from
        // the minimal candidate instead.
        var versionFrom = versionFromIndex ?? MinVersionFromItem.VersionFrom;
        return BuildUpdateBatch(versionFrom, out _);
    }

    /// <summary>
    ///     Построение обновления
    /// </summary>
    /// <param name="versionFrom">Входная версия</param>
    /// <param name="versionTo">Выходная версия</param>
    internal UpdateItemList BuildUpdateBatch(RenewFileVersion versionFrom, out Dictionary<RenewFileVersionPair, UpdateItemList> batchDic, RenewFileVersion versionTo = default) {
        //Определение последней версии файла
        if (versionTo == default)
            versionTo = LastVersionToItem.VersionTo;

        //Комбинации версий для обновления.
        batchDic = new Dictionary<RenewFileVersionPair, UpdateItemList>();

        //Каждому файлу обновления соответствует свой порядок пересоздания.
        var allFilesDic = Files
            .GroupBy(n => n.VersionTo)
            .ToDictionary(g => g.Key, g => g
                .OrderByDescending(n => n.Weight)
                .ToArray());

        //Данные для завершения цикла
        var minWeight = allFilesDic[versionTo].Min(static n => n.Weight);
        // versionTo must be the VersionTo of some file, otherwise the dictionary indexer above
        // throws KeyNotFoundException. minWeight is the lightest item of that version.
        var stackWeight = 0;
        var batch = new UpdateItemList {
            Title = $"{versionTo}",
            Files = new List<UpdateItemList>()
        };

        // minWeight and stackWeight are passed by ref, so every level and sibling branch adds to
        // one running total for the whole build.
        BuildRecurse(allFilesDic, new Stack<UpdateItem>(), batchDic, batch,
            versionFrom, versionTo, ref minWeight, ref stackWeight);

        //Логирование
        var keys = batchDic.Keys.OrderBy(static n => n.VersionFrom)
            .ThenBy(static n => n.VersionTo).ToList();
        // The return below takes only pairs ending at versionTo and keeps the one with the highest
        // VersionFrom. When none exists, the default pair gives a null result.
        logger.Trace($"Построение обновления с '{versionFrom}' до '{versionTo}' завершено.\n" +
                     $"Перечень коупов: '{string.Join(", ", keys)}'.");


        //Возвращение значения
        return batchDic.Where(kv => kv.Key.VersionTo == versionTo).OrderByDescending(static m => m.Key.VersionFrom)
            .FirstOrDefault().Value;
    }

    /// <summary>
    ///     Построения списка обновления
    /// </summary>
    /// <param name="versionFromString">Начальная версия</param>
    /// <returns>Список комбинаций для обновления</returns>
    public List<RenewFileVersionPair> BuildBatchesList(string versionFromString) {
        //Вход в функцию производим по версии... 
        var fileVersion = new RenewFileVersion(versionFromString);
        //Определение последней версии файла
        var versionTo = LastVersionToItem.VersionTo;

        //Комбинации версий для обновления.
        var batchDic = new Dictionary<RenewFileVersionPair, UpdateItemList>();

        //Каждому файлу обновления соответствует свой порядок пересоздания.
        var allFilesDic = Files
            .GroupBy(n => n.VersionTo)
            .ToDictionary(g => g.Key, g => g
                .OrderByDescending(n => n.Weight).ToArray());

        //Данные для завершения цикла
        var minWeight = allFilesDic[versionTo].Min(static n => n.Weight);
        var stackWeight = 0;
        var batch = new UpdateItemList {
            Title = $"{versionTo}",
            Files = new List<UpdateItemList>()
        };

        // Same precondition as in BuildUpdateBatch: versionTo must be a key of allFilesDic.
        BuildRecurse(allFilesDic, new Stack<UpdateItem>(), batchDic, batch,
            fileVersion, versionTo, ref minWeight, ref stackWeight);

        //Логирование
        var keys = batchDic.Keys.OrderBy(static n => n.VersionFrom)
            .ThenBy(static n => n.VersionTo).ToList();
        // Unlike BuildUpdateBatch, every recorded pair is returned, ordered descending by
        // RenewFileVersionPairComparer.
        logger.Trace($"Построение обновления с '{fileVersion}' до '{versionTo}' завершено.\n" +
                     $"Перечень коупов: '{string.Join(", ", keys)}'.");


        //Возвращение значений
        return batchDic
            .OrderByDescending(static m => m.Key, new RenewFileVersionPairComparer())
            .Select(static m => m.Key)
            .ToList();
    }

    /// <summary>
    ///     Построение рекурсивного батча
    /// </summary>
    /// <param name="allFilesDic">Все файлы обновления сгруппированные по версии</param>
    /// <param name="batchStack">Стэк батча обновления для задействования в другом батче</param>
    /// <param name="batchDic">Словарь батчей обновления</param>
    /// <param name="batch">Батч обновления</param>
    /// <param name="versionFrom">Версия от</param>
    /// <param name="versionTo">Версия до</param>
    /// <param name="minWeight">Минимальная определенность файлов</param>
    /// <param name="stackWeight">Суммарная определенность файлов</param>
    /// <param name="level">Уровень глубины рекрсии</param>
    private void BuildRecurse(Dictionary<RenewFileVersion, UpdateItem[]> allFilesDic,
        Stack<UpdateItem> batchStack,
        Dictionary<RenewFileVersionPair, UpdateItemList> batchDic,
        UpdateItemList batch,
        RenewFileVersion versionFrom, RenewFileVersion versionTo,
        ref int minWeight, ref int stackWeight, int level = 1) {
        //Если в качестве версии от указана пустая версия,
        //то логика обновления изменяется.
        var isMinimalVersion = versionFrom == default;

        //Проверка наличия обновления для обновляемого файла
        //Если его нет, то выходим из рекурсии
        if (!allFilesDic.ContainsKey(versionTo)) {
            // Nothing is recorded for this branch.
            logger.Trace($"Обновление для версии '{versionTo}' отсутствует");
            return;
        }

        #region СозданиеКоупаОбновленияФайлов

        var files = allFilesDic[versionTo];
        // Zero-weight items are left out. The query is lazy, so it is re-run each time
        // BuildSubBatch enumerates it.
        var includesFiles = files.Where(m => m.Weight != 0)
            .GroupBy(n => n.IncludesVersion)
            .Select(static m => m.Key);

        //Перебор файлов обновления
        foreach (var updateItem in files) {
            logger.Debug($"Runtime: {versionFrom} -> {versionTo}  Level:{level} \t {updateItem}");

            //Построение подкоупов (Батч-файлов)
            logger.Debug($"\nBuildSubBatch...\n");
            BuildSubBatch(updateItem, includesFiles);
            logger.Debug($"\nOkay...\n");
        }

        #endregion СозданиеКоупаОбновленияФайлов

        //Определение выхода из рекурсии, исходя из условия...
        //Если достигнута версия from, значит, мы на самом верху
        if (versionTo.Equals(versionFrom)) {
            // This goes to the static overload, which keys the result by the versions passed in
            // rather than deriving them from Files.
            EndOfRecursion(batchStack, batchDic, versionFrom, versionTo);
            return;
        }

        //Каждый файл обновления пересоздается при сборке
        var versionsTo = !isMinimalVersion ? files.Max(n => n.VersionTo) : versionTo;
        foreach (var file in files) {
            //При обновлении с теоретической версии происходит обрыв истории обновления.
            if (file.VersionFrom is RenewFileVersion.NeedRenewFileVersion) {
                //Происходит определение, что после него идет.
                var s = file.IncludesVersion;
                //Теоретическая версия НЕ является полностью неопределенной
                if (s is not RenewFileVersion.NeedRenewFileVersion) {
                    // Precondition: the theoretical item's IncludesVersion must be a key of
                    // allFilesDic, and so must its latest VersionTo; otherwise the indexer throws.
                    var m = allFilesDic[s].Max(static n => n.VersionTo);
                    stackWeight += allFilesDic[m!].Sum(static v => v.Weight);
                    //Конец обработки 
                    batchStack.Push(file);
                    logger.Debug($"Теоретическая {s} -> {versionTo}  Level:{level} из Stack push \t {file}");
                    // After this, the item is popped and the method returns, so the remaining
                    // items of this version are not visited.
                    EndOfRecursion(batchStack, batchDic);
                    batchStack.Pop();
                    return;
                }

                // A fully undefined theoretical source ends the chain only when versionFrom is
                // default; otherwise the item is skipped.
                if (!isMinimalVersion) continue;

                stackWeight += file.Weight;
                batchStack.Push(file);
                logger.Debug($"Теоретическая {s} (any) -> {versionTo}  Level:{level} из Stack push \t {file}");
                EndOfRecursion(batchStack, batchDic);
                batchStack.Pop();
                return;
            }

            // Past the theoretical checks, VersionFrom is taken as non-null.
            var versionRecurse = file.VersionFrom!;
            // The chain under construction holds this package while the versions below it are visited.
            batchStack.Push(file);
            stackWeight += file.Weight;
            VisitRecurse(versionRecurse, allFilesDic, batchStack, batchDic, batch,
                versionFrom, versionsTo,
                ref minWeight, ref stackWeight, level);
            batchStack.Pop();
            stackWeight -= file.Weight;
        }
    }

    private void VisitRecurse(RenewFileVersion versionRecurse, Dictionary<RenewFileVersion, UpdateItem[]> allFilesDic,
        Stack<UpdateItem> batchStack,
        Dictionary<RenewFileVersionPair, UpdateItemList> batchDic,
        UpdateItemList batch,
        RenewFileVersion versionFrom, RenewFileVersion versionTo,
        ref int minWeight, ref int stackWeight, int level = 1) {
        //Условие выхода из рекурсии
        var isFromEqualsRecurse = versionRecurse.Equals(versionFrom);
        //Если это самая последняя версия файлов,
        //то начинается рекурсия.
        if (versionTo.Equals(versionRecurse)) {
            // An item whose VersionFrom equals the current version re-enters the same level. That
            // is allowed only on reaching versionFrom, or while stackWeight is below minWeight.
            // Each pass adds the items' weights, which bounds it when weights are positive.
            if (isFromEqualsRecurse || stackWeight < minWeight) {
                ++level;
                BuildRecurse(allFilesDic, batchStack, batchDic, batch,
                    versionFrom, versionRecurse,
                    ref minWeight, ref stackWeight, level);
                --level;
            }
            else {
                EndOfRecursion(batchStack, batchDic);
            }
        }
        //Если рекурсия еще не дошла до конца
        else if (isFromEqualsRecurse) {
            // Passing level makes the commands go after the first entry of the cloned batch
            // instead of at its head.
            EndOfRecursion(batchStack, batchDic, level: level);
        }
        else {
            ++level;
            BuildRecurse(allFilesDic, batchStack, batchDic, batch,
                versionFrom, versionRecurse,
                ref minWeight, ref stackWeight, level);
            --level;
        }
    }

    /// <summary>
    /// Each command counts DefaultWeight if it has files and ApplyWeight otherwise. For example,
    /// two commands with files and one without give 2*DefaultWeight + ApplyWeight.
    /// </summary>
    private static void EndOfRecursion(Stack<UpdateItem> batchStack,
        Dictionary<RenewFileVersionPair, UpdateItemList> batchDic,
        RenewFileVersion versionFrom, RenewFileVersion versionTo) {
        var arrBatch = batchStack.Select(static m => m.LastCommand).ToArray();
        var weight = arrBatch.Sum(static m =>
            m.Files?.Count > 0 ? UpdateItem.DefaultWeight : UpdateItem.ApplyWeight);

        //Всегда выбирается минимальная версия по содержимому
        var batchStackFirst = batchStack.FirstOrDefault();
        // FirstOrDefault on a Stack is the most recently pushed item. An empty stack falls back to
        // the class defaults and the default temp folder.
        var directoriesMin = batchStackFirst?.MinFilesCountInSubDir ?? UpdateItem.DefaultMinFilesCountInSubDir;
        var workingPath = batchStackFirst?.Update?.WorkingPath ?? SoftwareModel.DefaultTempFolderString;

        var batchFromStack = new UpdateItemList {
                Files = arrBatch.ToList(),
                Title = $"Weight {weight}",
                ApplyWeight = weight,
                Update = {
                    VersionFrom = versionFrom.ToString(),
                    VersionTo = versionTo.ToString(),
                    WorkingPath = workingPath
                }
            }
            .ApplyRequireFiles(directoriesMin, weight);

        var key = new RenewFileVersionPair(versionFrom, versionTo);

        // For an existing pair, the lighter batch wins.
        if (batchDic.ContainsKey(key))
            batchDic[key] = weight < batchDic[key].ApplyWeight ? batchFromStack : batchDic[key];
        else batchDic.Add(key, batchFromStack);
    }

    /// <remarks>
    ///     Связывает команды в новом батче с предыдущими.
    /// </remarks>
    private void EndOfRecursion(Stack<UpdateItem> batchStack,
        Dictionary<RenewFileVersionPair, UpdateItemList> batchDic,
        UpdateItemList batch = default,
        int level = 0) {
        // A Stack enumerates top first, so the last pushed item's command leads the array.
        var arrBatch = batchStack.Select(static m => m.LastCommand).ToArray();
        var weight = arrBatch.Sum(static m =>
            m.Files?.Count > 0 ? UpdateItem.DefaultWeight : UpdateItem.ApplyWeight);

        //На случай, если рекурсия сразу вышла...
        batch ??= new UpdateItemList {
            Title = $"{batchStack.FirstOrDefault()} {weight}",
            Files = new List<UpdateItemList>()
        };


        // Всегда выбирается минимальная версия по содержимому
        var batchStackFirst = batchStack.FirstOrDefault();
        var directoriesMin = batchStackFirst?.MinFilesCountInSubDir ?? UpdateItem.DefaultMinFilesCountInSubDir;
        var workingPath = batchStackFirst?.Update?.WorkingPath ?? SoftwareModel.DefaultTempFolderString;

        //Клонирование батча...
        var currentBatch = batch.Clone()
            .ApplyRequireFiles(directoriesMin, weight);

        // Приоритезированные коллекции вначале батча
        currentBatch.Files.InsertRange(System.Math.Min(level == 0 ? 0 : 1, currentBatch.Files.Count), arrBatch);

        //Версия от и до при условии, что...
        //версия от - минимальная версия по дате последнего изменения
        //версия до - версия до по коллекции обновления
        RenewFileVersion versionFrom;
        RenewFileVersion versionTo;

        // For an invalid source version, it uses the VersionFrom of the item with the lowest
        // VersionTo (then lowest VersionFrom) that is not theoretical.
        if (batchStackFirst?.VersionFrom is RenewFileVersion.InvalidRenewObject) {
            versionFrom = Files
                .OrderBy(static n => n.VersionTo)
                .ThenBy(n => n.VersionFrom)
                .FirstOrDefault(n => n.VersionFrom is not RenewFileVersion.NeedRenewFileVersion)?.VersionFrom ??
                          UpdateItem.StartAppVersion;
        }
        else {
            versionFrom = batchStackFirst?.VersionFrom ?? UpdateItem.StartAppVersion;
        }


        // The target comes from the bottom of the stack: the package the chain ends with.
        versionTo = batchStack.LastOrDefault(static n => n.Update?.VersionTo is not null)?.Update.VersionTo ??
                    UpdateItem.StartAppVersion;


        // A default source collapses to the target, giving a pair such as (v, v).
        if (versionFrom.Equals(default)) versionFrom = versionTo;

        // The key is rebuilt from the text form, so pair equality follows how RenewFileVersion
        // parses that text.
        var pair = new RenewFileVersionPair(new RenewFileVersion(versionFrom.ToString()),
            new RenewFileVersion(versionTo.ToString()));

        // For an existing pair, the lighter batch wins.
        if (batchDic.ContainsKey(pair))
            batchDic[pair] = pair.VersionFrom == default || currentBatch.ApplyWeight < batchDic[pair].ApplyWeight
                ? currentBatch
                : batchDic[pair];
        else
            batchDic.Add(pair, currentBatch);

        currentBatch.Update = new BatchUpdateInfo {
            VersionFrom = versionFrom.ToString(),
            VersionTo = versionTo.ToString(),
            WorkingPath = workingPath
        };
    }
}
