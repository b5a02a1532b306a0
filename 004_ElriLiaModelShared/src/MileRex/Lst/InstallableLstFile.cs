using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace MileRex.Lst
{
    /// <summary>
    /// The file list (.lst) of a distribution: one line per file, "relative path|SHA-256 hex|exe flag".
    /// </summary>
    public class InstallableLstFile
    {
        public const string LstBagFileName = "Setup.lst";

        /// <summary>Items keyed by relative path, case-insensitive.</summary>
        public Dictionary<string, LstItem> ItemsDict { get; } = new Dictionary<string, LstItem>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Reads the list file named lstFileName in dir; false when it is missing.
        /// </summary>
        public bool LoadLst(string lstFileName, string dir)
        {
            var path = Path.Combine(dir ?? string.Empty, lstFileName);
            if (!File.Exists(path))
                return false;
            foreach (var line in File.ReadAllLines(path).Where(m => m.Trim().Length > 0 && !m.StartsWith("#")))
            {
                var parts = line.Split('|');
                var item = new LstItem { FullName = LstItem.Normalize(parts[0].Trim()), Hash = parts.Length > 1 ? parts[1].Trim() : string.Empty, Exe = parts.Length > 2 ? parts[2].Trim() : "0" };
                ItemsDict[item.FullName] = item;
            }
            return true;
        }

        /// <summary>The list of name in dir; without a name it stays empty.</summary>
        public void LoadLstSimpleList(string lstFileName, string dir)
        {
            if (lstFileName != null)
                LoadLst(lstFileName, dir);
        }

        /// <summary>An empty backpack: no file of the old distribution is kept.</summary>
        public static InstallableLstFile BackPackEmpty => new InstallableLstFile();

        public void Save(string path)
        {
            File.WriteAllLines(path, ItemsDict.Values.Select(m => $"{m.FullName}|{m.Hash}|{m.Exe}"));
        }

        public static string FileHash(string path)
        {
            using (var stream = File.OpenRead(path))
                return Convert.ToHexString(SHA256.HashData(stream));
        }
    }

    public class LstItem
    {
        /// <summary>Path relative to the program folder, with '/' separators.</summary>
        public string FullName { get; set; }
        public string Hash { get; set; }
        /// <summary>"1" for an executable file.</summary>
        public string Exe { get; set; }

        public static string Normalize(string relativePath) => relativePath.Replace('\\', '/').TrimStart('/');

        /// <summary>The folder part of FullName; empty for a file at the root.</summary>
        public string PathOnly => FullName.Contains('/') ? FullName.Substring(0, FullName.LastIndexOf('/')) : string.Empty;

        public string FileNameOnly => FullName.Substring(FullName.LastIndexOf('/') + 1);

        public string PathIn(string dir) => Path.Combine(dir, FullName.Replace('/', Path.DirectorySeparatorChar));
    }

    /// <summary>
    /// The file list of a distribution as the starters use it.
    /// </summary>
    public class InstallableLst
    {
        public List<LstItem> LstList { get; private set; }

        /// <summary>
        /// Reads the list; a list without files counts as read only with forceOpen.
        /// </summary>
        public bool LoadLstBag(string lstFileName, string dir, bool forceOpen = false)
        {
            var file = new InstallableLstFile();
            if (!file.LoadLst(lstFileName, dir) || (!forceOpen && file.ItemsDict.Count == 0))
                return false;
            LstList = file.ItemsDict.Values.ToList();
            return true;
        }

        /// <summary>The list of the setup directory; null when it has none.</summary>
        public static InstallableLst Load(string dir)
        {
            var lst = new InstallableLst();
            return lst.LoadLstBag(InstallableLstFile.LstBagFileName, dir, forceOpen: true) ? lst : null;
        }
    }
}
