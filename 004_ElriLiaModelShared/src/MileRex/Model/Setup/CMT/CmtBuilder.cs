using System.Collections.Generic;
using System.IO;
using System.Linq;
using MileRex.Lst;
using MileRex.Model.Setup.AutoRenew.FileLoader;
using MileRex.Model.Shared.Ini;
using ElriLia.Model.Shared.Setup;

namespace MileRex.Model.Setup.CMT
{
    public enum TimerEvents
    {
        CmtLoaded = 1,
        CmtComplete = 2
    }

    /// <summary>
    /// Marks on a progress timer when a phase of a build ends.
    /// </summary>
    public class TimerController
    {
        private Progress.ProgressTimer _timer;
        private int _eventNumber;

        public void CreateInnerTimerController(Progress.ProgressTimer timer, int eventNumber)
        {
            _timer = timer;
            _eventNumber = eventNumber;
        }

        /// <summary>With elapsed, the phase ends now.</summary>
        public void InitChangeTimerController(bool elapsed)
        {
            if (elapsed)
                _timer?.Elapsed(_eventNumber);
        }
    }

    public static class StandardFactory
    {
        public static TimerController CreateTimerController() => new TimerController();

        public static CmtBuilder CreateCmtBuilder(TimerController timerController, InstallableLstFile lst, FileLoaderManager fileLoaderManager) =>
            new CmtBuilder(timerController, lst, fileLoaderManager);
    }

    /// <summary>
    /// Builds the run's distribution (its setup directory) from the installed program: the files of
    /// the list, their list and the program info file.
    /// </summary>
    public class CmtBuilder
    {
        private readonly TimerController _timerController;
        private readonly InstallableLstFile _lst;
        private readonly FileLoaderManager _loader;
        private readonly string _source = Controller.Run.InstallDirectory;
        private readonly string _target = Controller.Run.SetupDirectory;
        private SetupIni _programInfo;

        public CmtBuilder(TimerController timerController, InstallableLstFile lst, FileLoaderManager fileLoaderManager)
        {
            _timerController = timerController;
            _lst = lst;
            _loader = fileLoaderManager;
        }

        /// <summary>The listed files that the installed program has.</summary>
        public List<LstItem> Bag { get; private set; } = new List<LstItem>();

        public bool IsAborted => _loader.IsAborted;

        public void CreateBag() => Bag = _lst.ItemsDict.Values.Where(m => File.Exists(m.PathIn(_source))).ToList();

        /// <summary>The files of the bag take the contents they have on disk.</summary>
        public void InitFilesBag() => Bag.ForEach(m => m.Hash = InstallableLstFile.FileHash(m.PathIn(_source)));

        /// <summary>
        /// The program info of the distribution: the installed program's, without its install record;
        /// its version the installed one and its main file the first program file, unless skipped.
        /// </summary>
        public void StartCreateProgramInfoFile()
        {
            var run = Controller.Run;
            _programInfo = new SetupIni(null, _source);
            var installedVersion = _programInfo.LastVersion;
            _programInfo.ClearInstalled();
            if (!run.SkipSetOldVer && !string.IsNullOrEmpty(installedVersion))
                _programInfo.ProgramVersion = installedVersion;
            if (!run.SkipMainFileSetup && string.IsNullOrEmpty(_programInfo.MainFile))
                _programInfo.MainFile = Bag.FirstOrDefault(m => m.Exe == "1")?.FullName;
        }

        public void EndCreateProgramInfoFile()
        {
            if (_programInfo == null)
                StartCreateProgramInfoFile();
            Directory.CreateDirectory(_target);
            _programInfo.Save(Path.Combine(_target, SetupIni.DefaultFileName));
        }

        public void CreateLstFile()
        {
            var lst = new InstallableLstFile();
            Bag.ForEach(m => lst.ItemsDict[m.FullName] = m);
            lst.Save(Path.Combine(_target, InstallableLstFile.LstBagFileName));
        }

        /// <summary>Copies the files of the bag into the distribution.</summary>
        public void CreateMain()
        {
            _loader.Copy(Bag, _source, _target);
            _timerController.InitChangeTimerController(true);
        }
    }
}
