using System;
using System.IO;
using System.Net.NetworkInformation;
using MileRex.Lst;
using MileRex.Model.Shared.InstallationData;

namespace MileRex.Model.Setup.Setup
{
    public static class DB
    {
        public static Lazy<SetupProgrammInfoGetter> SetupProgrammInfoGetter { get; } = new Lazy<SetupProgrammInfoGetter>(() => new SetupProgrammInfoGetter());
    }

    public class SetupProgrammInfoGetter
    {
        /// <summary>
        /// The program info of a distribution repository; with buildLstBag its file list is written
        /// from the starter file when the repository has none.
        /// </summary>
        public SetupProgramInfo GetProgramInfo(string repositoryDirectory, InstallableLst starterFile, bool access, bool buildLstBag)
        {
            var lstPath = Path.Combine(repositoryDirectory, InstallableLstFile.LstBagFileName);
            if (buildLstBag && starterFile?.LstList != null && !File.Exists(lstPath))
            {
                var lst = new InstallableLstFile();
                starterFile.LstList.ForEach(m => lst.ItemsDict[m.FullName] = m);
                lst.Save(lstPath);
            }
            return SetupProgramInfo.Load(null, repositoryDirectory);
        }
        /// <summary>
        /// The program info of a distribution repository with the file list it is built from: the
        /// repository's own list, or with buildFilesBag the list of the installed program when the
        /// repository has none.
        /// </summary>
        public SetupProgramInfo GetProgramInfo(string repositoryDirectory, string sourceDirectory, bool internetAccess, bool loadLst, bool buildFilesBag)
        {
            var info = SetupProgramInfo.Load(ElriLia.Model.Shared.Setup.Controller.Run.InstallDirectory, repositoryDirectory);
            var lst = new InstallableLstFile();
            if (loadLst && !lst.LoadLst(InstallableLstFile.LstBagFileName, sourceDirectory) && buildFilesBag)
                lst.LoadLst(InstallableLstFile.LstBagFileName, info.InstallDirectory);
            info.ProgrInstData = new ProgrInstData { InstalableLstFile = lst };
            return info;
        }
    }

    public class FirstPackageSettings
    {
        /// <summary>Whether a network the Internet may be reached through is up.</summary>
        public static bool InternetAccessPossibility => NetworkInterface.GetIsNetworkAvailable();
    }
}
