/*
 * Holds the setup's user-facing texts in Russian: constants for fixed texts, and methods that put
 * a directory, file, version or list into a sentence. The texts are given as they stand, with no
 * lookup or translation step.
 */
namespace MileRex.Model.Shared.Localization
{
    /// <summary>
    /// Texts of the setup tasks' statuses and results.
    /// </summary>
    public static class Msg
    {
        /// <summary>
        /// The first seven constants are task names with no end punctuation; most constants after
        /// them are full sentences.
        /// </summary>
        public const string Install = "Установка";
        public const string Check = "Проверка";
        public const string Repair = "Восстановление";
        public const string Delete = "Удаление";
        public const string Renew = "Обновление";
        public const string Unpack = "Распаковка";
        public const string StationSetup = "Установка рабочего места";
        public const string CheckVerComplete = "Проверка версий завершена.";
        public const string DataBasesFileVerLost = "Список файлов программы утерян.";
        public const string CheckVerImpossible = "Проверка версий невозможна.";
        /// <summary>
        /// Ends with a colon and names no files itself, so the missing file names have to be
        /// written after it.
        /// </summary>
        public const string SomeFilesAreAbsent = "В дистрибутиве отсутствуют файлы:";
        public const string InstallNotComplete = "Установка не завершена.";
        public const string DistribCantInstall = "Дистрибутив не может быть установлен.";
        public const string ShortcutFolderAbsent = "Папка для ярлыка недоступна, ярлык не создан.";
        public const string StationNameEmpty = "Не задано имя рабочего места.";
        public const string DistribConstructing = "Создание дистрибутива";
        /// <summary>
        /// ProgressInteractionBase throws this same text as its own literal, not through this
        /// constant, when a cancelled run reaches its next step.
        /// </summary>
        public const string CancelledByUser = "Выполнение прервано пользователем.";
        public const string OldFilesLeave = "Рабочее место уже существует, его файлы остаются.";

        /// <summary>
        /// Each method interpolates its arguments unchanged, so a null argument leaves an empty
        /// gap. For example, DistribNotFound(@"C:\D") ends with ": C:\D".
        /// </summary>
        public static string DistribNotFound(string directory) => $"Дистрибутив не найден (нет Setup.ini или Setup.lst): {directory}";
        public static string StationCfgNotFound(string directory) => $"В дистрибутиве нет InstCfg.ini: {directory}";
        public static string FolderHoldsOtherProgram(string directory, string program) => $"В папке {directory} установлена другая программа: {program}";
        public static string ProgramNotInstalled(string directory) => $"Программа не установлена: {directory}";
        /// <summary>
        /// RenewFileDoesNotFit("a.rn1", "2.0") names the file first and the version last, in that
        /// order within the sentence.
        /// </summary>
        public static string RenewFileDoesNotFit(string file, string version) => $"Файл обновления {file} не подходит к установленной версии {version}.";
        public const string LogTitle = "Подготовка установки";
        public const string IniFileUpdateError = "Не удалось прочитать список файлов дистрибутива.";
        public const string OffAcces = "В списке файлов дистрибутива нет ни одного файла.";
        /// <summary>
        /// ConfirmReinstall("1.2", "1.3") asks about the installed version 1.2 first and offers
        /// distribution version 1.3 second; swapping the arguments swaps the question.
        /// </summary>
        public static string ConfirmReinstall(string installed, string distrib) => $"Установлена версия {installed}. Установить версию {distrib}?";
        public static string SameContentFiles(string files) => $"Файлы с одинаковым содержимым: {files}";
        public static string ServerNotAnswering(string version) => $"Сервер обновлений не ответил (версия {version}).";
        public static string StationExists(string directory) => $"Рабочее место {directory} уже есть. Установить в него?";
        public const string BuildDistribFromDisk = "Дистрибутив собирается из файлов программы.";
        /// <summary>
        /// The leading space is part of the text, so it stays apart from a sentence it is
        /// concatenated after.
        /// </summary>
        public const string CantBuildDistribFromDsk = " Собрать дистрибутив из файлов программы не удалось.";
        public static string UnfinishedUpdate(string files) => $"Предыдущее обновление не завершено, его файлы устанавливаются снова: {files}";
        public const string UpdgeDistrib = "Обновление дистрибутива";
        public const string BuildDistrTooShortErr = "В списке файлов программы нет ни одного файла, дистрибутив не собран.";
        public const string SetupToolIncorrect = "Восстановить можно только установленную программу или рабочее место.";
        public static string RemoteFileAbsent(string file) => $"На сервере обновлений нет файла {file}.";
        public const string RenewByService = "Обновление через службу обновления";
        /// <summary>
        /// MessageBoxConfirm passes its file names joined by ", ". With no names it passes an empty
        /// string, and the sentence then ends right after the colon.
        /// </summary>
        public static string RenewFilesNotDeleted(string files) => $"После обновления не удалось удалить файлы: {files}";
        public static string InitProgramVer(string version) => $"Версия программы: {version}";
    }
}
