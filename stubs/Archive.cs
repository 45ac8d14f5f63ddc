// Stand-in for the search of the validated PMSI archive of the maker's e-PMSI client (Quatevia.ePMSI.ePmsiInfo).
// In DossierSauvegarde a PMSI archive is a pair <nomArchive>.<anything>.in.zip and .out.zip; it is the validated
// one when the SHA-1 (hexadecimal) of its .in.zip equals the signature that e-PMSI gives.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;

namespace Quatevia.ePMSI.ePmsiInfo
{
    public class EPmsiInfoException : Exception
    {
        public enum CodErreur
        {
            PasDeRepertoire,
            ArchiveIntrouvable,
            AucunFichierDansRepertoire,
            PlusieursFichiersDansLeRepertoire
        }

        public CodErreur CodeErreur { get; private set; }

        public EPmsiInfoException(CodErreur codeErreur, string message) : base(message)
        {
            CodeErreur = codeErreur;
        }
    }

    public class Archive
    {
        public string DossierSauvegarde { get; set; }
        public string RepertoireTmp { get; set; }
        public string[] ExtensionsFiltrees { get; set; }

        /// <summary>
        /// Extracts the validated archive's .out.zip, less the entries ending with one of ExtensionsFiltrees,
        /// into RepertoireTmp; returns the path of the extracted .rsa file, or "" when there is none.
        /// </summary>
        public string SearchBackUpFile(string finess, string annee, string periode, string signature, string nomArchive)
        {
            if (string.IsNullOrEmpty(DossierSauvegarde) || !Directory.Exists(DossierSauvegarde))
                throw new EPmsiInfoException(EPmsiInfoException.CodErreur.PasDeRepertoire, "Pas de répertoire d'entrée");

            string[] paires = Directory.GetFiles(DossierSauvegarde, nomArchive + ".*.in.zip").Where(e => File.Exists(Sortie(e))).ToArray();
            if (paires.Length == 0)
                throw new EPmsiInfoException(EPmsiInfoException.CodErreur.ArchiveIntrouvable, "Archive introuvable");

            string[] validees = paires.Where(e => string.Equals(Empreinte(e), signature, StringComparison.OrdinalIgnoreCase)).ToArray();
            if (validees.Length == 0)
                throw new EPmsiInfoException(EPmsiInfoException.CodErreur.AucunFichierDansRepertoire, "Aucune archive epmsi dans le répertoire");
            if (validees.Length > 1)
                throw new EPmsiInfoException(EPmsiInfoException.CodErreur.PlusieursFichiersDansLeRepertoire, "Plusieurs archives epmsi dans le répertoire");

            string fichierRsa = "";
            Directory.CreateDirectory(RepertoireTmp);
            using (ZipArchive zip = ZipFile.OpenRead(Sortie(validees[0])))
            {
                foreach (ZipArchiveEntry entree in zip.Entries)
                {
                    if (entree.Name == "" || ExtensionsFiltrees.Any(x => entree.Name.EndsWith(x, StringComparison.OrdinalIgnoreCase))) continue;
                    string chemin = Path.Combine(RepertoireTmp, entree.Name);
                    entree.ExtractToFile(chemin, true);
                    if (chemin.EndsWith(".rsa", StringComparison.OrdinalIgnoreCase)) fichierRsa = chemin;
                }
            }
            return fichierRsa;
        }

        private static string Sortie(string entree)
        {
            return entree.Substring(0, entree.Length - "in.zip".Length) + "out.zip";
        }

        private static string Empreinte(string fichier)
        {
            using (SHA1 sha1 = SHA1.Create())
            using (FileStream flux = File.OpenRead(fichier))
            {
                return BitConverter.ToString(sha1.ComputeHash(flux)).Replace("-", "");
            }
        }
    }
}
