namespace MileRex.CheckVersion.ErrorResults
{
    /// <summary>
    /// One finding of a version check of an installed program.
    /// </summary>
    public interface ICheckVerError
    {
        /// <summary>The file the finding is about, relative to the program folder; null when it is about the whole program.</summary>
        string FileName { get; }

        string DisplayMessage { get; }

        string GetMessage();
    }

    public abstract class CheckVerError : ICheckVerError
    {
        protected CheckVerError(string fileName, string message)
        {
            FileName = fileName;
            DisplayMessage = message;
        }

        public string FileName { get; }
        public string DisplayMessage { get; }
        public string GetMessage() => DisplayMessage;
    }

    /// <summary>A listed file is missing from the program folder.</summary>
    public class FileAbsentError : CheckVerError
    {
        public FileAbsentError(string fileName) : base(fileName, "Файл отсутствует: " + fileName) { }
    }

    /// <summary>A listed file differs from the distribution (its hash does not match).</summary>
    public class FileChangedError : CheckVerError
    {
        public FileChangedError(string fileName) : base(fileName, "Файл изменён: " + fileName) { }
    }

    /// <summary>The program's file list is lost, so versions cannot be checked.</summary>
    public class AppVerDbLostError : CheckVerError
    {
        public AppVerDbLostError(string programDirectory) : base(null, "Список файлов программы не найден: " + programDirectory) { }
    }

    /// <summary>The user stopped the check before it ended.</summary>
    public class CheckVerErrorUserCancelled : CheckVerError
    {
        public CheckVerErrorUserCancelled() : base(null, "Проверка прервана пользователем") { }
    }
}
