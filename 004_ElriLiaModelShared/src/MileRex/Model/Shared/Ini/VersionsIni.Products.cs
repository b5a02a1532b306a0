using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ElriLia.Model.Shared.ProgramInfo;
using MileRex.Model.Shared.PackedIniFile.Classes;
using MileRex.Model.Shared.VdSettings;

namespace MileRex.Model.Shared.Ini
{
    /// <summary>
    /// The local side of the versions list: its [Versions] section (ExtraInfo flags, GlobalConfig: the
    /// server folder of the packed product catalogue, Ds: the distribution folder) and the product list
    /// Products.ini beside it.
    /// </summary>
    public partial class VersionsIni
    {
        private const string VersionsSection = "Versions";
        public const string ProductsFileName = "Products.ini";
        public const string CubeCfgFileName = "Cube.ini";

        public string TemplateDir => Path.GetDirectoryName(Path.GetFullPath(FilePath));

        public string ProductConfigPath => Path.Combine(TemplateDir, ProductsFileName);

        public bool VersionExists => File.Exists(FilePath);

        public string Ds => GetVersionsValue("Ds");

        public string RootGlobalConfigDir => GetVersionsValue("GlobalConfig");

        public VdSettingsExtraInfoEnum ExtraInfo => Enum.TryParse(GetVersionsValue("ExtraInfo"), out VdSettingsExtraInfoEnum info) ? info : VdSettingsExtraInfoEnum.None;

        /// <summary>The products of the local product list; none when it is missing.</summary>
        public IEnumerable<ProductsIniItem> Load()
        {
            var products = new PackedProductsIni();
            if (File.Exists(ProductConfigPath))
                products.Read(File.ReadAllText(ProductConfigPath, Encoding.UTF8));
            return products.Items;
        }

        /// <summary>The folder the product is installed in (its install record); null when it is not installed.</summary>
        public string TryGetProgramInstalledDir(string productId)
        {
            var programs = new ProgramInfoLight();
            programs.SetProgramIdFilter(productId);
            programs.LoadLightAtClIniByProgramId();
            return programs.ProgramPath;
        }

        /// <summary>
        /// The cube config folder of the distribution folder ds (its subfolder name, "Cube" when null; the
        /// temp folder when ds is not set); true when it holds Cube.ini.
        /// </summary>
        public bool TryGetCubeCfg(string name, string ds, out string cubeDir, string tempDir)
        {
            cubeDir = string.IsNullOrEmpty(ds) ? tempDir : Path.Combine(ds, name ?? "Cube");
            return File.Exists(Path.Combine(cubeDir, CubeCfgFileName));
        }

        /// <summary>Every value of the folder's Cube.ini, as "Section.Key".</summary>
        public GlobalIniList GetCubeCfg(string cubeDir)
        {
            var list = new GlobalIniList();
            foreach (var section in IniFile.Read(Path.Combine(cubeDir, CubeCfgFileName)).Sections)
                foreach (var key in section.Keys)
                    list[section.SectionName + "." + key.KeyName] = key.Value;
            return list;
        }

        private string GetVersionsValue(string key) => _data.Sections.GetSectionData(VersionsSection)?.Keys[key];
    }

    /// <summary>The values of an ini file by "Section.Key".</summary>
    public class GlobalIniList : Dictionary<string, string>
    {
    }
}
