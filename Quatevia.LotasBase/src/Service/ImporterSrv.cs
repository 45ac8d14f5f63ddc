/*
 * Fetches ePMSI platform information for an establishment, year and period, then uses it to find
 * the matching backup archive. ChargerInfoPMSI checks that the platform can be reached, reads its
 * information table, and sets the archive name, the archive signature and the region validation
 * flag. The three guarded getters throw until that call has stored non-empty values.
 * RecupereFichierValiderEPmsi calls ChargerInfoPMSI first, then searches the backup folder. It
 * returns a file path, an empty string when the signature is "KO", or a message starting with
 * "Erreur:", and callers must tell these apart by content.
 */
using System;
using Quatevia.ePMSI.ePmsiInfo;
using System.Collections;
using Quatevia.LotasBase.Common;
using Quatevia.LotasBase.Domaine;
using Quatevia.ePMSI;
using Quatevia.ePMSI.Tools;
using System.Configuration;
using Quatevia.Outils.ParamRep.Properties;

namespace Quatevia.LotasBase.Service
{
   public class ImporterSrv
    {
         /// <summary>
         /// Prefix for the temporary folder used by the archive search; it is joined to the
         /// REP_TEMP app setting as plain strings, with no separator added.
         /// </summary>
         public string RepTrav { get; set; }
         /// <summary>
         /// Holds the text "true" or "false" once ChargerInfoPMSI has run; before that it is null
         /// and the getter throws.
         /// </summary>
         private string _region_validated;

         public string Region_validated
         {
             get 
             {
                 if (string.IsNullOrEmpty(_region_validated))
                     throw new Exception("Il faut charger les infos PMSI avec la méthode ChargerInfoPMSI");
                 return _region_validated; 
             }
         }
         /// <summary>
         /// Set to "KO" when the information table is null or has no NOM_ARCHIVE key; error
         /// messages test for that value before quoting the name.
         /// </summary>
         private string _nomArchivePMSI;
         public string NomArchivePMSI
         {
             get
             {
                 if (string.IsNullOrEmpty(_nomArchivePMSI))
                     throw new Exception("Il faut charger les infos PMSI avec la méthode ChargerInfoPMSI");
                 return _nomArchivePMSI; 
             }
         }
        /// <summary>
        /// Replaced with whatever table the platform returns, which may be null; ChargerInfoPMSI
        /// resets it to an empty table before connecting.
        /// </summary>
        public Hashtable InfoPMSI { get; set; }
        private string _signatureArchivePMSI;
        public string SignatureArchivePMSI
        {
            get
            {
                if (string.IsNullOrEmpty(_signatureArchivePMSI))
                    throw new Exception("Il faut charger les infos PMSI avec la méthode ChargerInfoPMSI");
                return _signatureArchivePMSI;
            }
        }        

        /// <summary>
        /// Cette méthode permet de charger les informations epmsi
        /// </summary>
        /// <param name="finess"></param>
        /// <param name="annee"></param>
        /// <param name="periode"></param>
        /// <param name="statut"></param>
        /// <returns></returns>
        public bool ChargerInfoPMSI(string finess, int annee, int periode, Statut statut)
        {
            // Any failure other than the connection check is wrapped in a LotasException carrying
            // the method name; a connection failure returns false instead.
            try
            {
                //Instanciation
                LogManager.trace("Début du chargement des informations de ePmsi");

                ParamInfoPMSI paramInfoPMSI = new ParamInfoPMSI();

                // Reset before connecting, so a call that fails the connection check leaves an
                // empty table. The three guarded fields are not reset, though, and values from an
                // earlier successful call stay readable.
                InfoPMSI = new Hashtable();
                


                //initialisation des parametres
                paramInfoPMSI.Annee = annee;
                paramInfoPMSI.Finess = finess;
                paramInfoPMSI.Periode = periode;
                // The PMSI field is always mco, parsed from its enum name.
                paramInfoPMSI.ChampDuPMSI = (Quatevia.ePMSI.ePmsiInfo.EnumParamEpmsi.ChampPMSI)Enum.Parse(typeof(Quatevia.ePMSI.ePmsiInfo.EnumParamEpmsi.ChampPMSI), "mco");

                // Statuses are compared by enum name: oqn maps to PRIVES and every other value to
                // PUBLICS.
                if (statut.ToString() == 
                    Quatevia.LotasBase.Domaine.Statut.oqn.ToString())
                    paramInfoPMSI.StatutEtablissement = (EnumParamEpmsi.StatutEtab)Enum.Parse(typeof(EnumParamEpmsi.StatutEtab), "PRIVES");
                else
                    paramInfoPMSI.StatutEtablissement = (EnumParamEpmsi.StatutEtab)Enum.Parse(typeof(EnumParamEpmsi.StatutEtab), "PUBLICS");

                // Its InfosPMSI and SignatureArchive are read further down to fill this service's
                // state.
                GetInfoPMSI epmsiInfos = new GetInfoPMSI(paramInfoPMSI);

                // The file-based client configuration decides both the connection mode and whether
                // a proxy is used.
                EPOPClientConfiguration config = new EPOPClientConfiguration();
                config.LoadFromFile();

                // This basket is used only to check that the server can be reached; nothing is
                // added to it.
                Basket panier = new Basket(string.Empty);
                try
                {
                    // DirectConnect uses the platform URL with optional proxy settings; otherwise
                    // the call goes through the EPOP server address, port and encryption option.
                    if (config.DirectConnect)
                    {
                        panier.Connect(config.EpmsiURL, config.EpmsiUser, config.EpmsiPassword, config.UseProxy, config.ProxyHost, config.ProxyPort, config.UseProxyAutentification, config.ProxyUser, config.ProxyPassword);
                    }
                    else
                    {
                        panier.Connect(config.EpopServerIP, config.EpopServerPort, config.EpmsiUser, config.EpmsiPassword, config.EncryptTransmission);
                    }
                    // Any exception from Connect or TestURL is swallowed below and turns into a
                    // false return. RecupereFichierValiderEPmsi then reports this as a connection
                    // problem.
                    panier.Transmitter.TestURL();
                    LogManager.trace("1-Vérification de la disponibilité du serveur epmsi (panier.Transmitter.TestURL())");

                }
                catch
                {
                    return false;
                }

                if (config.UseProxy)
                {
                    // The proxy is attached to the information request only after the reachability
                    // check has passed.
                    epmsiInfos.ProxyParam = Quatevia.ePMSI.Tools.Library.CreateProxy(config.UseProxy, config.ProxyHost, config.ProxyPort, config.UseProxyAutentification, config.ProxyUser, config.ProxyPassword);
                    LogManager.trace("2-Proxy utilisé : " + epmsiInfos.ProxyParam.Address.AbsoluteUri);
                }

                // Entries are logged with a running number, so the first one appears as "1-
                // KEY:value".
                int iNumParam = 1;
                LogManager.trace("3-InfosPMSI:");
                if (epmsiInfos.InfosPMSI != null)
                {
                    foreach (DictionaryEntry entry in epmsiInfos.InfosPMSI)
                    {
                        LogManager.trace("  " + (iNumParam) + "- " + entry.Key + ":" + entry.Value);
                        iNumParam++;
                    }
                }
                else
                { LogManager.trace("  Aucune valeur"); }


                InfoPMSI = epmsiInfos.InfosPMSI;
                // The signature is taken as returned; "KO" is the value
                // RecupereFichierValiderEPmsi treats as no transmitted data.
                _signatureArchivePMSI = epmsiInfos.SignatureArchive;
                _nomArchivePMSI = string.Empty;
                
                if (InfoPMSI != null && InfoPMSI.Contains("NOM_ARCHIVE"))
                    _nomArchivePMSI = InfoPMSI["NOM_ARCHIVE"].ToString();
                else
                    _nomArchivePMSI = "KO";//info de la plateforme pas obtenue

                // With no entry carrying the flag this stays "false": not validated.
                _region_validated = "false";
                if (InfoPMSI != null)
                {
                    
                    // Values, not keys, are searched. Any value containing "region_validated" sets
                    // the flag from whether that same value contains "true", and a later matching
                    // entry overwrites an earlier one. For example, "region_validated=true" gives
                    // "true", while "region_validated=false" gives "false".
                    foreach (DictionaryEntry entry in InfoPMSI)
                    {
                        if (entry.Value.ToString().Contains("region_validated"))
                        {
                            _region_validated = entry.Value.ToString().Contains("true") ? "true" : "false";
                        }
                    }                    
                }
                else
                {
                    // infos pas obtenues, on considère comme non valide
                    _region_validated = "false";
                }
                LogManager.trace("Fin du chargement des informations de ePmsi");
                // Also returns true when the platform gave no table; the name is then "KO" and the
                // flag "false".
                return true;                
            }
            catch (Exception ex)
            {
                // Wrapping here uses the original message and stack trace, so callers see one
                // exception type whatever failed.
                throw new LotasException(ex.Message, ex.StackTrace, ex, new System.Diagnostics.StackFrame().GetMethod().Name);
            }
        }

        /// <summary>
        /// Permet de récupérer le fichier sauvegardé valider sur tree et lancer l'analyse
        /// </summary>
        /// <param name="finess"></param>
        /// <param name="annee"></param>
        /// <param name="periode"></param>
        /// <param name="statut"></param>
        /// <param name="champpmsi"></param>
        /// <param name="dossiersauvegarde"></param>
        /// <returns>chemin du fichier de données</returns>
        public string RecupereFichierValiderEPmsi(string finess, int annee, int periode, Statut statut, string champpmsi, string dossiersauvegarde)
        {
            LogManager.trace("Début de la récupération de la signature sur la plateforme epmsi");            
            
            Archive archive = null;
            string retFichierCSV = "";

            try
            {
                    // A false return means the server could not be reached. It becomes a
                    // LotasException, which the outer catch wraps once more.
                    if (!ChargerInfoPMSI(finess, annee, periode, statut))
                        throw new LotasException("Problème de connexion à la plateforme e-PMSI, veuillez réessayer plus tard", string.Empty, null, new System.Diagnostics.StackFrame().GetMethod().Name);

                //Pas d'import si pas de données validées
                if (SignatureArchivePMSI == "KO")
                {
                    LogManager.trace("Il n'y a pas de données transmises sur e-PMSI qui correspond à vos archives Genrsa ou Agraf");
                    LogManager.trace("Fin de la récupération de la signature sur la plateforme epmsi");

                    //Il n'y a pas de données transmises sur e-PMSI qui correspond à vos archives Genrsa ou Agraf
                    return retFichierCSV;
                }

                // The search works on the user's backup folder and uses the temporary folder under
                // RepTrav.
                archive = new Archive();
                archive.DossierSauvegarde = dossiersauvegarde;
                archive.RepertoireTmp = RepTrav + ConfigurationManager.AppSettings["REP_TEMP"];

                //Chercher l'archive dans le dossier de sauvegarde
                try
                {
                    //Définition d'un filtre pour les Backup
                    string[] libsExtensionsFiltrees = { "err.txt", "dif.txt", "log.txt", "lamda.info" };
                    // The suffix list is handed to the archive search as its ExtensionsFiltrees
                    // before searching.
                    archive.ExtensionsFiltrees = libsExtensionsFiltrees;
                    // Year and period are passed as plain numbers in text, for example 3 and not
                    // "03". The platform signature and archive name identify the archive wanted.
                    retFichierCSV = archive.SearchBackUpFile(finess, annee.ToString(), periode.ToString(), SignatureArchivePMSI, NomArchivePMSI);

                    // Even when a file was found, a region flag other than exactly "true" replaces
                    // the path with an error message, so the caller never gets the path.
                    if (Region_validated != "true")
                        retFichierCSV = "Erreur: l' « archive PMSI : " + NomArchivePMSI + ".*.zip » qui correspond à la dernière transmission e-PMSI, n'est pas validé par la région";
                }
                catch (EPmsiInfoException ex)
                {
                    /* 
                     0:Pas de répertoire d'entrée 
                     1:Archive introuvable 
                     2:Aucune archive epmsi dans le répertoire 
                     3:Plusieurs archive epmsi dans le répertoire 
                    */
                    string retour = "";
                    // Known search error codes become user messages that are returned as text
                    // rather than thrown.
                    if (ex.CodeErreur == EPmsiInfoException.CodErreur.PasDeRepertoire)
                    {
                        retour = "Erreur: Vous devez sélectionner le répertoire de vos « archives PMSI » ";
                    }
                    else if (ex.CodeErreur == EPmsiInfoException.CodErreur.ArchiveIntrouvable)
                    {
                        retour = "Erreur: Le dossier indiqué ne comporte aucune « archive PMSI » composée de 2 fichiers nommés '" + NomArchivePMSI + ".*.in.zip' et '" + NomArchivePMSI + ".*.out.zip'";
                    }
                    else if (ex.CodeErreur == EPmsiInfoException.CodErreur.AucunFichierDansRepertoire ||
                        ex.CodeErreur == EPmsiInfoException.CodErreur.PlusieursFichiersDansLeRepertoire)
                    {
                        // When the platform gave no archive name, the message leaves out the
                        // expected name.
                        if (NomArchivePMSI != "KO")
                        {
                            retour = "Erreur: Le dossier indiqué ne comporte pas l' « archive PMSI » qui correspond à la dernière transmission e-PMSI : " + NomArchivePMSI + ".*.zip";
                        }
                        else
                        {
                            retour = "Erreur: Le dossier indiqué ne comporte pas l' « archive PMSI » qui correspond à la dernière transmission e-PMSI.";
                        }
                    }
                    else
                    {
                        // Any other code falls back to the exception's own message.
                        retour = "Erreur: " + ex.Message;
                    }
                    LogManager.trace("Fin de la récupération de la signature sur la plateforme epmsi");                  

                    return retour;
                }
                catch (Exception ex)
                {
                    // Exceptions of other types are wrapped here and then wrapped again by the
                    // outer catch.
                    throw new LotasException(ex.Message, ex.StackTrace, ex, new System.Diagnostics.StackFrame().GetMethod().Name);
                }
                // Only reached with the region validated; an empty path then throws the "archive
                // not found" message, which the outer catch wraps.
                if (string.IsNullOrEmpty(retFichierCSV))
                    throw new Exception(Message.ARCHIVE_INTROUVABLE);     
          

                LogManager.trace("Fin de la récupération de la signature sur la plateforme epmsi");

                return retFichierCSV;
            }
            catch (Exception ex)
            {
                // Also catches the LotasExceptions thrown above, so they arrive wrapped a second
                // time.
                throw new LotasException(ex.Message, ex.StackTrace, ex, new System.Diagnostics.StackFrame().GetMethod().Name);
            }
        }


       

    }
}
