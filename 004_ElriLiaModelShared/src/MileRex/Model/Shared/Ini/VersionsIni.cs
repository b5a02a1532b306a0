using System;
using System.IO;
using IniParser.Model;
using MileRex.Model.Shared.Enums;

namespace MileRex.Model.Shared.Ini
{
    /// <summary>
    /// The versions list of an FTP distribution (Versions.ini). Its [Renew] section names the
    /// distribution's folders: "Key.RenewMode.OSRouteMode=path", e.g. ProgrammSubDirectory.Internet.OSRouteModeOff=demo.
    /// </summary>
    public partial class VersionsIni
    {
        private IniData _data;

        /// <summary>"~" is the versions list of the template program (in its folder).</summary>
        public VersionsIni(string filePath)
        {
            FilePath = filePath == "~" ? Path.Combine(ElriLia.Model.Shared.PathManager.Current.TemplatePath, Ftp.FtpDistribNavigator.ListFileName) : filePath;
            Reload();
        }

        public string FilePath { get; }

        public void Reload() => _data = IniFile.Read(FilePath);

        public enum ConfigFileType
        {
            Renew
        }

        public T GetIni<T>(ConfigFileType type) where T : RenewIniList, new()
        {
            var list = new T();
            if (!_data.Sections.ContainsSection(type.ToString()))
                return list;
            foreach (var key in _data.Sections[type.ToString()])
            {
                var parts = key.KeyName.Split('.');
                if (parts.Length == 3 && Enum.TryParse(parts[1], out RenewModeEnum mode) && Enum.TryParse(parts[2], out OSRouteMode route))
                    list.Add((parts[0], mode, route, key.Value));
            }
            return list;
        }
    }
}
