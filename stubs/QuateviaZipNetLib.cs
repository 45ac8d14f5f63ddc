// Stand-in for the maker's zip library (Quatevia.Outils.ZipLib.QuateviaZipNetLib): writes a real zip of
// the added files, each under its own name, with System.IO.Compression.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Quatevia.Outils.ZipLib
{
    public class QuateviaZipNetLib
    {
        private readonly List<string> fichiers = new List<string>();

        public string ZipFileName { get; set; }

        public void AddFileToZip(string fichier)
        {
            fichiers.Add(fichier);
        }

        public void Zip()
        {
            using (ZipArchive zip = new ZipArchive(File.Create(ZipFileName), ZipArchiveMode.Create))
            {
                foreach (string fichier in fichiers)
                {
                    zip.CreateEntryFromFile(fichier, Path.GetFileName(fichier));
                }
            }
        }
    }
}
