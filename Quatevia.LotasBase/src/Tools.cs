/*
 * Static helpers for LOTAS theme files. They map each Theme to its file-name suffix and build
 * ipaqh ePOP archives in the export folder under the working directory. They also zip a data file
 * and its summary into the backup folder, and find a previously built archive by data year and
 * timestamp so it can be transmitted. EcrireArchiveEpop names archives by joining parts with dots,
 * and TransmissionArchive splits names on dots to read back the year and timestamp, so the two
 * must change together. Folder paths are built by joining Settings values and the REP_EXPORT and
 * REP_TEMP app settings as plain strings.
 */
using System;
using Quatevia.Outils.ParamRep.Properties;
using System.Configuration;
using Quatevia.ePMSI.Tools;
using System.IO;
using Quatevia.LotasBase.Common;

namespace Quatevia.LotasBase
{
    public static class Tools
    {
        #region Enumerations
        //Liste des types de fichier gérés par LOTAS
        public enum Theme
        {
            /// <summary>
            /// Each member needs a case in GetFileExtensionTheme; otherwise its suffix is empty,
            /// and archive names and search patterns lose that part.
            /// </summary>
            ATBIR,
            PCC,
            AVC,
            CA,
            DAN,
            DIA_RSF,
            DIA_RSS,
            DPA,
            OBE,
            PPHPP,
            RCP
        }
        #endregion
        /// <summary>
        /// Retourne l'extension du theme a partir du theme
        /// </summary>
        /// <param name="theme">Theme en entree</param>
        /// <returns>Extension du theme (string)</returns>
        public static string GetFileExtensionTheme(Theme theme)
        {
            // Each suffix is the lowercase member name, except PPHPP, which gives "hpp".
            switch (theme)
            {
                case Theme.OBE: return "obe";
                case Theme.AVC: return "avc";
                case Theme.CA: return "ca";
                case Theme.PPHPP: return "hpp";
                case Theme.DIA_RSF: return "dia_rsf";
                case Theme.DIA_RSS: return "dia_rss";
                case Theme.RCP: return "rcp";
                case Theme.DPA: return "dpa";
                case Theme.DAN: return "dan";
                case Theme.ATBIR: return "atbir";
                case Theme.PCC: return "pcc";
            }
            // Reached only for a value with no case, such as an integer cast to Theme; the result
            // is then an empty suffix.
            return string.Empty;
        }

        /// <summary>
        /// Méthode de construction du fichier epmsi (zip)
        /// </summary>
        /// <param name="fichier">nom du fichier csv</param>
        /// <param name="finess">chaine de 9 chiffres</param>
        /// <param name="finessgeo">finess géographique utilisé dans le nom de l'archive</param>
        /// <param name="date">Date + heure de la generation du fichier sous format : ddMMyyyyhhmmss</param>
        /// <returns>le chemin vers l'archive (zip)</returns>
        public static String EcrireArchiveEpop(string fichier, string finess, string finessgeo, string date, String statut, Theme theme, string signature, string annee, string mois)
        {

            try
            {
                //creation des répertoires de stockage si ils n'existent pas
                if (!Directory.Exists(Settings.Default.RepertoireTravail + ConfigurationManager.AppSettings["REP_EXPORT"]))
                {
                    // Both the export folder and the temporary folder are created if missing,
                    // because archive construction writes to both.
                    Directory.CreateDirectory(Settings.Default.RepertoireTravail + ConfigurationManager.AppSettings["REP_EXPORT"]);
                }
                if (!Directory.Exists(Settings.Default.RepertoireTravail + ConfigurationManager.AppSettings["REP_TEMP"]))
                {
                    Directory.CreateDirectory(Settings.Default.RepertoireTravail + ConfigurationManager.AppSettings["REP_TEMP"]);
                }



                Quatevia.ePMSI.ePOPArchive archiveObj = new Quatevia.ePMSI.ePOPArchive();
                string dossierDestination = null;
                string nomArchive = null;
                // The single CSV file becomes the archive's content.
                archiveObj.ajoutFichier(fichier);
                dossierDestination = Settings.Default.RepertoireTravail + ConfigurationManager.AppSettings["REP_EXPORT"];
                // The geographic identifier is used only in the file name. For theme CA the name
                // reads finessgeo.annee.mois.date.ca.ipaqh.zip, and TransmissionArchive reads the
                // second and fourth dot-separated parts back.
                nomArchive = finessgeo + "." + annee + "." + mois + "." + date + "." + GetFileExtensionTheme(theme) + ".ipaqh.zip";
                LogManager.trace("Nom de l'archive Epop: " + dossierDestination + nomArchive);

                // Archive metadata uses the legal finess, not finessgeo, and the month as the
                // period.
                archiveObj.Annee = annee;
                archiveObj.ApplicationCible = "ipaqh";

                archiveObj.ApplicationGeneratrice = "LOTAS " + System.Windows.Forms.Application.ProductVersion;

                archiveObj.ArchiveFilePath = dossierDestination + nomArchive;

                archiveObj.ChampPMSI = "mco";
                archiveObj.Statut = statut;
                archiveObj.Finess = finess;
                archiveObj.Periode = mois;

                archiveObj.TypeArchive = "ipaqh";
                // The archive id comes from the current clock ticks, so calls made at different
                // moments get different ids.
                archiveObj.ArchiveID = DateTime.Now.Ticks + ".ipaqh";

                // Correction POP epom3_38
                archiveObj.DatafileName = "Data.zip";

                archiveObj.Commentaire = "";
                archiveObj.NbPartiesArchive = "1";
                archiveObj.NumeroArchive = "0";

                archiveObj.RepertoireTemporaire = Settings.Default.RepertoireTravail + ConfigurationManager.AppSettings["REP_TEMP"];
                archiveObj.SignatureApplicationGeneratrice = signature;


                // Builds the zip at ArchiveFilePath; the same path is returned to the caller.
                archiveObj.construitArchive();
                return dossierDestination + nomArchive;
            }
            catch (Exception ex)
            {

                new LotasException(ex.Message, ex.StackTrace, ex, new System.Diagnostics.StackFrame().GetMethod().Name);
                // On any failure the caller gets an empty string instead of a path, so the result
                // must be checked before use.
                return string.Empty;
            }

        }

        /// <summary>
        /// Méthode de construction du fichier epmsi (zip)
        /// </summary>
        /// <param name="fichier">nom du fichier csv</param>
        /// <param name="finess">chaine de 9 chiffres</param>
        /// <param name="date">Date + heure de la generation du fichier sous format : ddMMyyyyhhmmss</param>
        /// <returns>le chemin vers l'archive (zip)</returns>
        public static String EcrireArchiveEpop(string fichier, string finess, string date, String statut, Theme theme, string signature, string annee, string mois)
        {

            try
            {
                //creation des répertoires de stockage si ils n'existent pas
                if (!Directory.Exists(Settings.Default.RepertoireTravail + ConfigurationManager.AppSettings["REP_EXPORT"]))
                {
                    Directory.CreateDirectory(Settings.Default.RepertoireTravail + ConfigurationManager.AppSettings["REP_EXPORT"]);
                }
                if (!Directory.Exists(Settings.Default.RepertoireTravail + ConfigurationManager.AppSettings["REP_TEMP"]))
                {
                    Directory.CreateDirectory(Settings.Default.RepertoireTravail + ConfigurationManager.AppSettings["REP_TEMP"]);
                }



                Quatevia.ePMSI.ePOPArchive archiveObj = new Quatevia.ePMSI.ePOPArchive();
                string dossierDestination = null;
                string nomArchive = null;
                archiveObj.ajoutFichier(fichier);
                dossierDestination = Settings.Default.RepertoireTravail + ConfigurationManager.AppSettings["REP_EXPORT"];
                // This overload differs from the one above only here: the legal finess is used
                // both in the file name and in the metadata.
                nomArchive = finess + "." + annee + "." + mois + "." + date + "." + GetFileExtensionTheme(theme) + ".ipaqh.zip";
                LogManager.trace("Nom de l'archive Epop: " + dossierDestination + nomArchive);

                archiveObj.Annee = annee;
                archiveObj.ApplicationCible = "ipaqh";

                archiveObj.ApplicationGeneratrice = "LOTAS " + System.Windows.Forms.Application.ProductVersion;

                archiveObj.ArchiveFilePath = dossierDestination + nomArchive;

                archiveObj.ChampPMSI = "mco";
                archiveObj.Statut = statut;
                archiveObj.Finess = finess;
                archiveObj.Periode = mois;

                archiveObj.TypeArchive = "ipaqh";
                archiveObj.ArchiveID = DateTime.Now.Ticks + ".ipaqh";

                // Correction POP epom3_38
                archiveObj.DatafileName = "Data.zip";

                archiveObj.Commentaire = "";
                archiveObj.NbPartiesArchive = "1";
                archiveObj.NumeroArchive = "0";

                archiveObj.RepertoireTemporaire = Settings.Default.RepertoireTravail + ConfigurationManager.AppSettings["REP_TEMP"];
                archiveObj.SignatureApplicationGeneratrice = signature;


                archiveObj.construitArchive();
                return dossierDestination + nomArchive;
            }
            catch (Exception ex)
            {

                new LotasException(ex.Message, ex.StackTrace, ex, new System.Diagnostics.StackFrame().GetMethod().Name);
                // As in the other overload, failure gives an empty string rather than an
                // exception.
                return string.Empty;
            }

        }
        /// <summary>
        /// Methode d'ecriture du dossier de sauvegarde a partir du fichier xml et du fichier de synthese
        /// </summary>
        /// <param name="fichierXmlouJson">chemin du fichier xml</param>
        /// <param name="fichierTxt">chemin du fichier texte(fichier de synthese)</param>
        /// <param name="finess">chaine de 9 chiffres</param>
        /// <param name="date">Date + heure de la generation du fichier sous format : ddMMyyyyhhmmss</param>
        public static void EcrireSauvegarde(string fichierXmlouJson, string fichierTxt, string finess, string date, Theme theme, string annee, string mois)
        {
            try
            {
                // The backup folder is created on first use.
                if (!Directory.Exists(Settings.Default.RepertoireSauvegarde))
                {
                    Directory.CreateDirectory(Settings.Default.RepertoireSauvegarde);
                }

                Quatevia.Outils.ZipLib.QuateviaZipNetLib zip = new Quatevia.Outils.ZipLib.QuateviaZipNetLib();
                zip.AddFileToZip(fichierXmlouJson);
                zip.AddFileToZip(fichierTxt);
                // No dot is placed between the date and the suffix. For theme CA the file is
                // finess.annee.mois.<date>ca.zip inside the backup folder.
                zip.ZipFileName = Settings.Default.RepertoireSauvegarde + @"\" + finess + "." + annee + "." + mois + "." + date + GetFileExtensionTheme(theme) + ".zip";
                zip.Zip();

            }
            catch (Exception ex)
            {
                // Zip or folder errors reach the caller as a LotasException carrying the method
                // name.
                throw new LotasException(ex.Message, ex.StackTrace, ex, new System.Diagnostics.StackFrame().GetMethod().Name);
            }
        }

        /// <summary>
        /// Transmettre une archive au format zip à partir de sa date qui correspond à son nom 09_02_2010
        /// Elle recherche dans le dossier d'export 
        /// l'archive qui correspond à son nom Export.XX.02102010.XXXXXX.anf.POP.ipaqh.zip
        /// </summary>
        /// <param name="YearOfData"></param>
        /// <param name="NomArchive"></param>
        /// <param name="theme"></param>
        public static void TransmissionArchive(string YearOfData, string NomArchive, Theme theme)
        {
            try
            {
                LogManager.trace("Transmission de l'archive datée du " + NomArchive);
                // Only files ending in ".<suffix>.ipaqh.zip" for the given theme are considered,
                // in the order the file system returns them.
                string[] listearchives = Directory.GetFiles(Settings.Default.RepertoireTravail +ConfigurationManager.AppSettings["REP_EXPORT"], "*." + GetFileExtensionTheme(theme) + ".ipaqh.zip");
                string[] donnees;
                String fichier = string.Empty;
                foreach (string archive in listearchives)
                {
                    // Any name that does not fit is skipped by the empty catch below. This covers
                    // too few dot-separated parts, a fourth part shorter than 14 characters,
                    // non-digit date parts, or a NomArchive with no "-". A failed parse therefore
                    // never stops the loop.
                    try
                    {
                        // Removing the folder prefix leaves the bare name: part 0 is the
                        // identifier, part 1 the year, part 2 the month, and part 3 the timestamp.
                        donnees = archive.Replace(Settings.Default.RepertoireTravail +ConfigurationManager.AppSettings["REP_EXPORT"], "").Split(new char[] { '.' });
                        // correspondance epom3_33
                        DateTime dateArchive;
                        // The timestamp is read as ddMMyyyyhhmmss from its first 14 characters.
                        string temps = donnees[3].Substring(0, 14);

                        // Vérification par rapport au nom de l'année de donnée
                        if (donnees[1] == YearOfData)
                        {
                            // Characters 4 to 7 give the year, 2 to 3 the month, 0 to 1 the day, 8
                            // to 9 the hour, 10 to 11 the minute, and 12 to 13 the second.
                            dateArchive = new DateTime(Convert.ToInt32(temps.Substring(4, 4)), Convert.ToInt32(temps.Substring(2, 2)), Convert.ToInt32(temps.Substring(0, 2)), Convert.ToInt32(temps.Substring(8, 2)), Convert.ToInt32(temps.Substring(10, 2)), Convert.ToInt32(temps.Substring(12, 2)));
                            Console.WriteLine(Convert.ToDateTime(NomArchive.Split("-".ToCharArray())[1].Trim()));
                            Console.WriteLine(dateArchive);
                            // The text after the first "-" in NomArchive is parsed with the
                            // current culture and must equal the archive time to the second. The
                            // first match wins and ends the loop.
                            if (dateArchive.CompareTo(Convert.ToDateTime(NomArchive.Split("-".ToCharArray())[1].Trim())) == 0)
                            {
                                LogManager.trace("Fichier : " + archive + " trouvé.");
                                fichier = archive;
                                break;

                            }
                        }
                    }
                    catch { }
                }

                //Aucune archive correspondante : pas de transmission
                if (fichier == string.Empty)
                {
                    // Without a match the method returns quietly; nothing is sent and the caller
                    // is not told.
                    return;
                }

                //Client epop
                Quatevia.ePMSI.EPOPClientConfiguration configuration = new Quatevia.ePMSI.EPOPClientConfiguration();
                configuration.LoadFromFile();

                //Création du panier
                Quatevia.ePMSI.Basket panier = new Quatevia.ePMSI.Basket("");
                // The basket holds only the one matched archive.
                panier.AddFile(fichier);

                //Transmission du fichier
                if (Quatevia.ePMSI.UI.ClientTransmitter.TransmitBasket(panier, configuration))
                {
                    // The transmission result is only logged; the method returns nothing either
                    // way.
                    LogManager.trace("Transmission du fichier réussi");
                }
                else
                {
                    LogManager.trace("Transmission du fichier non réussi");
                }
            }
            catch
            {
                throw;
            }
        }

    }



}
