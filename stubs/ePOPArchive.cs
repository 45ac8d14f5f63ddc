// Stand-in for the ePOP archive of the maker's e-PMSI client (Quatevia.ePMSI.ePOPArchive): zips the added
// files into RepertoireTemporaire/DatafileName, then writes ArchiveFilePath as a zip that holds that data
// zip and ePOPArchive.xml, the descriptor of the archive's properties.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Quatevia.Outils.ZipLib;

namespace Quatevia.ePMSI
{
    public class ePOPArchive
    {
        private readonly List<string> fichiers = new List<string>();

        public string Annee { get; set; }
        public string ApplicationCible { get; set; }
        public string ApplicationGeneratrice { get; set; }
        public string ArchiveFilePath { get; set; }
        public string ChampPMSI { get; set; }
        public string Statut { get; set; }
        public string Finess { get; set; }
        public string Periode { get; set; }
        public string TypeArchive { get; set; }
        public string ArchiveID { get; set; }
        public string DatafileName { get; set; }
        public string Commentaire { get; set; }
        public string NbPartiesArchive { get; set; }
        public string NumeroArchive { get; set; }
        public string RepertoireTemporaire { get; set; }
        public string SignatureApplicationGeneratrice { get; set; }

        public void ajoutFichier(string fichier)
        {
            fichiers.Add(fichier);
        }

        public void construitArchive()
        {
            QuateviaZipNetLib donnees = new QuateviaZipNetLib { ZipFileName = Path.Combine(RepertoireTemporaire, DatafileName) };
            fichiers.ForEach(donnees.AddFileToZip);
            donnees.Zip();

            string descripteur = Path.Combine(RepertoireTemporaire, "ePOPArchive.xml");
            using (StreamWriter ecrivain = new StreamWriter(descripteur))
            {
                new XmlSerializer(typeof(ePOPArchive)).Serialize(ecrivain, this);
            }

            QuateviaZipNetLib archive = new QuateviaZipNetLib { ZipFileName = ArchiveFilePath };
            archive.AddFileToZip(donnees.ZipFileName);
            archive.AddFileToZip(descripteur);
            archive.Zip();
        }
    }
}
