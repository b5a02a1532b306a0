using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using IniParser.Parser;
using MileRex.Model.Shared.PackedIniFile.Classes;

namespace MileRex.Model.Shared.Ini
{
    /// <summary>
    /// The product catalogue: one [ProductId] section per product with its Name. Packed
    /// (DefaultIniFileName) it is a zip of Products.ini and Products.sha256, the SHA-256 of the ini in
    /// hex; a packed catalogue whose hash does not match is refused.
    /// </summary>
    public class PackedProductsIni
    {
        public const string DefaultIniFileName = "Products.zip";
        public const string IniEntryName = "Products.ini";
        public const string HashEntryName = "Products.sha256";

        private readonly Dictionary<string, ProductsIniItem> _items = new Dictionary<string, ProductsIniItem>();

        /// <summary>The catalogue that Open fills; this one when not set.</summary>
        public PackedProductsIni PackedIniDescription { get; set; }

        public IEnumerable<ProductsIniItem> Items => _items.Values;

        /// <summary>The product's entry; null when the catalogue has none.</summary>
        public ProductsIniItem this[string productId] => productId != null && _items.TryGetValue(productId, out var item) ? item : null;

        /// <summary>
        /// Reads a packed catalogue; false when it is no such zip or, with checkHash, its hash does
        /// not match (nothing is read then).
        /// </summary>
        public bool Open(byte[] packed, bool checkHash)
        {
            try
            {
                using var zip = new ZipArchive(new MemoryStream(packed), ZipArchiveMode.Read);
                var ini = ReadEntry(zip, IniEntryName);
                if (ini == null)
                    return false;
                if (checkHash && !string.Equals(Encoding.ASCII.GetString(ReadEntry(zip, HashEntryName) ?? Array.Empty<byte>()).Trim(),
                    Convert.ToHexString(SHA256.HashData(ini)), StringComparison.OrdinalIgnoreCase))
                    return false;
                (PackedIniDescription ?? this).Read(Encoding.UTF8.GetString(ini));
                return true;
            }
            catch (InvalidDataException)
            {
                return false;
            }
        }

        public bool OpenFromFile(string path, bool checkHash) => File.Exists(path) && Open(File.ReadAllBytes(path), checkHash);

        /// <summary>Adds the products of an unpacked catalogue (Products.ini text).</summary>
        public void Read(string iniText)
        {
            foreach (var section in new IniDataParser().Parse(iniText.TrimStart('\uFEFF')).Sections)
                _items[section.SectionName] = new ProductsIniItem { ProductId = section.SectionName, Line_Name = section.Keys["Name"] };
        }

        private static byte[] ReadEntry(ZipArchive zip, string name)
        {
            var entry = zip.GetEntry(name);
            if (entry == null)
                return null;
            using var stream = entry.Open();
            using var memory = new MemoryStream();
            stream.CopyTo(memory);
            return memory.ToArray();
        }
    }
}
