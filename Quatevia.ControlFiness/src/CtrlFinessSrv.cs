/*
 * Loads an encrypted, semicolon-separated table of establishment codes into memory once, during
 * construction, and answers queries against it afterwards. The constructor reads the whole file,
 * decrypts it to text, and turns each line of 11 or 13 fields into a CtrlFiness record after
 * stripping quotes, tabs and carriage returns and checking that required fields are non-empty. The
 * resulting list is the only shared state, and the search methods only read it.
 * RechListFinessParCol filters on one column by exact string equality, while ExistFiness and
 * ExistFinessAnnee test whether some row matches both codes with the chosen activity flag equal to
 * CtrlFConstantes.C_FINESS_ENABLED, the latter also matching the year. Errors in loading and
 * searching are rethrown as a plain Exception whose message puts a short label in front of the
 * original message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Quatevia.Outils.Crypto;
using System.Security;
using System.IO;

namespace Quatevia.ControlFiness
{
    /// <summary>Serveur de finess. contrôle finess secu.
    /// </summary>
    public class CtrlFinessSrv
    {
        /// <summary>
        /// Set only by ChargerTableFiness during construction; no method here adds, removes or
        /// replaces entries afterwards, so queries always see the table as loaded.
        /// </summary>
        private List<CtrlFiness> lstFinessReferentiel;

        /// <summary>liste des finess
        /// </summary>        
        public List<CtrlFiness> LstFinessReferentiel { get => lstFinessReferentiel; }

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="nomCheminRefFiness">le nom du fichier avec le chemin d'accès</param>
        public CtrlFinessSrv(string nomCheminRefFiness)
        {
            // Loading happens before the instance reaches the caller, so if any line is rejected
            // the constructor throws and no object with a partially filled table is handed out.
            try
            {
                ChargerTableFiness(nomCheminRefFiness);
            }

            catch (Exception ex)
            {
                // The exception is passed on as received, so its message already carries the
                // "Chargetablefiness : " prefix added by the loader.
                throw ex;
            }
        }

        /// <summary>retourne les finess qui correspondent au contenu de la colonne avec la valeur
        /// </summary>
        /// <param name="nomColonne">type de NomColonne</param>
        /// <param name="valeur">valeur recherchée</param>
        /// <returns>une liste de type CtrlFiness</returns>
        public List<CtrlFiness> RechListFinessParCol(NomColonne nomColonne, string valeur)
        {
            // Stays null when nomColonne matches no case below, so the caller gets null for an
            // unhandled column but an empty list for a handled column with no match.
            List<CtrlFiness> rechLstFiness = null;//liste des finess sélectionnés
            IEnumerable<CtrlFiness> lstFinesssResult = null;

            try
            {
                // Every case compares with string ==, which is exact, ordinal and case-sensitive
                // with no trimming: a search for "0123" does not find a row holding "123" or "0123
                // ". If the table is null because the file had no kept rows, Where throws and the
                // catch wraps it.
                switch (nomColonne)
                {
                    case NomColonne.finessPmsi:
                        lstFinesssResult = LstFinessReferentiel.Where(f => f.Finesspmsi == valeur);
                        break;

                    case NomColonne.noFinessJur:
                        lstFinesssResult = LstFinessReferentiel.Where(f => f.NoFinessJur == valeur);
                        break;

                    case NomColonne.noFinessEta:
                        lstFinesssResult = LstFinessReferentiel.Where(f => f.NoFinessEta == valeur);
                        break;

                    // This enum member filters on the RaiSocEt property, not on a property of the
                    // same name.
                    case NomColonne.EstablishmentCompanyName:
                        lstFinesssResult = LstFinessReferentiel.Where(f => f.RaiSocEt == valeur);
                        break;

                    case NomColonne.Mco:
                        lstFinesssResult = LstFinessReferentiel.Where(f => f.Mco == valeur);
                        break;

                    case NomColonne.McoAce:
                        lstFinesssResult = LstFinessReferentiel.Where(f => f.Mco_Ace == valeur);
                        break;

                    case NomColonne.Ssr:
                        lstFinesssResult = LstFinessReferentiel.Where(f => f.Ssr == valeur);
                        break;

                    case NomColonne.Had:
                        lstFinesssResult = LstFinessReferentiel.Where(f => f.Had == valeur);
                        break;

                    case NomColonne.Psy:
                        lstFinesssResult = LstFinessReferentiel.Where(f => f.Psy == valeur);
                        break;

                    case NomColonne.mco_smur:
                        lstFinesssResult = LstFinessReferentiel.Where(f => f.Mco_Smur == valeur);
                        break;

                    case NomColonne.idRes:
                        lstFinesssResult = LstFinessReferentiel.Where(f => f.IdRes == valeur);
                        break;

                    case NomColonne.niveau:
                        lstFinesssResult = LstFinessReferentiel.Where(f => f.Niveau == valeur);
                        break;

                    case NomColonne.annee:
                        lstFinesssResult = LstFinessReferentiel.Where(f => f.Annee == valeur);
                        break;
                }
                // Where is lazy; the filter actually runs in ToList, here inside the try, so any
                // failure while enumerating is wrapped by the catch.
                if (lstFinesssResult != null) rechLstFiness = lstFinesssResult.ToList();
            }

            catch (Exception ex)
            {
                throw new Exception("RechListFinessParCol : " + ex.Message + " ");
            }
            return rechLstFiness;
        }

        /// <summary>investigue dans le référentiel si le finess est valide
        /// </summary>
        /// <param name="finessPmsi">finess pmsi à tester</param>
        /// <param name="noFinessEta">noFinessEta finess à tester</param>
        /// <param name="champ">champ sur lequel effectuer la recherche</param>
        /// <returns>true si le finess existe, false sinon</returns>        
        public bool ExistFiness(string finessPmsi, string noFinessEta, Champ champ)
        {
            // Ignores the year, so a row from any year in the table is enough to return true.
            bool result = false;
            IEnumerable<CtrlFiness> lstFinesssResult = null;

            try
            {
                // A row counts only when both codes match exactly and the flag of the chosen
                // activity equals C_FINESS_ENABLED. A Champ value with no case leaves the query
                // null and the method returns false.
                switch (champ)
                {
                    case Champ.Psy:
                        lstFinesssResult = LstFinessReferentiel.Where(f => (f.Finesspmsi == finessPmsi && f.NoFinessEta == noFinessEta && f.Psy == CtrlFConstantes.C_FINESS_ENABLED));
                        break;

                    case Champ.Had:
                        lstFinesssResult = LstFinessReferentiel.Where(f => (f.Finesspmsi == finessPmsi && f.NoFinessEta == noFinessEta && f.Had == CtrlFConstantes.C_FINESS_ENABLED));
                        break;

                    case Champ.McoAce:
                        lstFinesssResult = LstFinessReferentiel.Where(f => (f.Finesspmsi == finessPmsi && f.NoFinessEta == noFinessEta && f.Mco_Ace == CtrlFConstantes.C_FINESS_ENABLED));
                        break;

                    case Champ.Mco:
                        lstFinesssResult = LstFinessReferentiel.Where(f => (f.Finesspmsi == finessPmsi && f.NoFinessEta == noFinessEta && f.Mco == CtrlFConstantes.C_FINESS_ENABLED));
                        break;

                    case Champ.mco_smur:
                        lstFinesssResult = LstFinessReferentiel.Where(f => (f.Finesspmsi == finessPmsi && f.NoFinessEta == noFinessEta && f.Mco_Smur == CtrlFConstantes.C_FINESS_ENABLED));
                        break;

                    case Champ.Ssr:
                        lstFinesssResult = LstFinessReferentiel.Where(f => (f.Finesspmsi == finessPmsi && f.NoFinessEta == noFinessEta && f.Ssr == CtrlFConstantes.C_FINESS_ENABLED));
                        break;
                }

                // One matching row is enough; duplicate rows for the same codes do not change the
                // result.
                if (lstFinesssResult != null && lstFinesssResult.Count() > 0)
                {
                    result = true;
                }
            }

            catch (Exception ex)
            {
                throw new Exception("RechListFinessParCol : " + ex.Message + " ");
            }
            return result;
        }

        /// <summary>investigue dans le référentiel si le finess est valide sur l'année
        /// </summary>
        /// <param name="finessPmsi">finess pmsi à tester</param>
        /// <param name="noFinessEta">noFinessEta finess à tester</param>
        /// <param name="champ">champ sur lequel effectuer la recherche</param>
        ///  <param name="sannee">année de validité recherchée</param>
        /// <returns>true si le finess existe, false sinon</returns>        
        public bool ExistFinessAnnee(string finessPmsi, string noFinessEta, Champ champ, string sannee)
        {
            // Same test as ExistFiness plus an exact string match on Annee. Because
            // NettoyerTableau removes no spaces, "2021" does not match a stored " 2021".
            bool result = false;

            try
            {
                IEnumerable<CtrlFiness> lstFinesssResult = null;
                // Unlisted Champ values fall through with a null query and give false, as in
                // ExistFiness.
                switch (champ)
                {
                    case Champ.Psy:
                        lstFinesssResult = LstFinessReferentiel.Where(f => (f.Finesspmsi == finessPmsi && f.NoFinessEta == noFinessEta && f.Psy == CtrlFConstantes.C_FINESS_ENABLED && f.Annee == sannee));
                        break;

                    case Champ.Had:
                        lstFinesssResult = LstFinessReferentiel.Where(f => (f.Finesspmsi == finessPmsi && f.NoFinessEta == noFinessEta && f.Had == CtrlFConstantes.C_FINESS_ENABLED && f.Annee == sannee));
                        break;

                    case Champ.McoAce:
                        lstFinesssResult = LstFinessReferentiel.Where(f => (f.Finesspmsi == finessPmsi && f.NoFinessEta == noFinessEta && f.Mco_Ace == CtrlFConstantes.C_FINESS_ENABLED && f.Annee == sannee));
                        break;

                    case Champ.Mco:
                        lstFinesssResult = LstFinessReferentiel.Where(f => (f.Finesspmsi == finessPmsi && f.NoFinessEta == noFinessEta && f.Mco == CtrlFConstantes.C_FINESS_ENABLED && f.Annee == sannee));
                        break;

                    case Champ.mco_smur:
                        lstFinesssResult = LstFinessReferentiel.Where(f => (f.Finesspmsi == finessPmsi && f.NoFinessEta == noFinessEta && f.Mco_Smur == CtrlFConstantes.C_FINESS_ENABLED && f.Annee == sannee));
                        break;

                    case Champ.Ssr:
                        lstFinesssResult = LstFinessReferentiel.Where(f => (f.Finesspmsi == finessPmsi && f.NoFinessEta == noFinessEta && f.Ssr == CtrlFConstantes.C_FINESS_ENABLED && f.Annee == sannee));
                        break;
                }

                if (lstFinesssResult != null && lstFinesssResult.Count() > 0)
                {
                    result = true;
                }
            }

            catch (Exception ex)
            {
                throw new Exception("RechListFinessParCol : " + ex.Message + " ");
            }
            return result;
        }


        /// <summary> nettoyer le tableau
        /// </summary>
        private void NettoyerTableau(ref string[] lstElts, ref string chaine)
        {
            // Works in place on the caller's array: every double quote, tab and carriage return is
            // removed from each element, then all elements are joined with "\n" into chaine.
            // Example: ["\"750\"", "A\t"] becomes ["750", "A"] and chaine becomes "750\nA".
            int index = 0;

            try
            {
                for (int i = 0; i < lstElts.Length; i++)
                {
                    index = 0;
                    // Removes one occurrence per pass and searches again until IndexOf returns -1,
                    // so every occurrence goes, not only the first.
                    do
                    {
                        index = lstElts[i].IndexOf('"');
                        if (index >= 0) lstElts[i] = lstElts[i].Remove(index, 1);
                    } while (index >= 0);

                    do
                    {
                        index = lstElts[i].IndexOf('\t');
                        if (index >= 0) lstElts[i] = lstElts[i].Remove(index, 1);
                    } while (index >= 0);

                    do
                    {
                        index = lstElts[i].IndexOf("\r");
                        if (index >= 0) lstElts[i] = lstElts[i].Remove(index, 1);
                    } while (index >= 0);
                }

                // Starts from null; concatenating null with a string yields that string, so the
                // first element is not preceded by anything.
                chaine = null;
                for (int j = 0; j < lstElts.Length; j++)
                {
                    chaine = chaine + lstElts[j] + "\n";
                }
                // Drops the "\n" added after the last element. Split always returns at least one
                // element, so chaine holds at least "\n" here and the removal has a character to
                // drop.
                chaine = chaine.Remove(chaine.Length - 1, 1);
            }

            catch (Exception ex)
            {
                throw new Exception("nettoiyeur : " + ex.Message + " ");
            }
        }

        /// <summary> tester si un finess est valide
        /// </summary>
        private bool ValiderFiness(string valeur)
        {
            // Only null or "" fail; a value made of spaces is accepted.
            bool result = true;
            try
            {
                if (String.IsNullOrEmpty(valeur)) result = false;
            }

            catch (Exception ex)
            {
                throw new Exception("ValiderFiness : " + ex.Message + " ");
            }
            return result;
        }

        /// <summary> tester si une entrée est valide
        /// </summary>
        private bool ValiderEntree(string valeur)
        {
            bool result = true;
            try
            {
                // A line passes as soon as the character 1 appears anywhere in it, in any field. A
                // line with no 1, including an empty line, fails, and the caller then aborts the
                // whole load.
                if (valeur.IndexOf("1") < 0) result = false;
            }

            catch (Exception ex)
            {
                throw new Exception("Validentree : " + ex.Message + " ");
            }
            return result;
        }
        /// <summary>
        /// préchargement du référentiel finess
        /// </summary>
        /// <param name="nomCheminRefFiness">le nom du fichier avec le chemin d'accès</param>
        private void ChargerTableFiness(string nomCheminRefFiness)
        {
            // Declared outside the try so the finally block can close whichever readers were
            // created.
            StreamReader streamReader = null;
            StringReader stringReader = null;
            try
            {
                string ligne = string.Empty;
                CtrlFiness finessRef = null;
                RijndaelSimple rijndaelSimple = new RijndaelSimple();

                // Encoding.Default depends on the runtime and the machine (the system ANSI code
                // page on .NET Framework, UTF-8 on .NET Core), so the same file may be read
                // differently elsewhere.
                streamReader = new System.IO.StreamReader(nomCheminRefFiness, Encoding.Default);

                // The whole file is read into one string before decryption, since the decryption
                // call works on the complete text.
                string chaineCrypte = streamReader.ReadToEnd();
                streamReader.Close();

                // A decryption failure surfaces as an exception that the catch below wraps, so the
                // load aborts and no table is built.
                string chaineFinessNonCrypt = rijndaelSimple.decrypterChaine("<DECRYPTION_KEY>", chaineCrypte);

                stringReader = new StringReader(chaineFinessNonCrypt);

                // StringReader.ReadLine ends a line at \n, \r\n or \r and returns the line without
                // them.
                while ((ligne = stringReader.ReadLine()) != null)
                {
                    // This check runs before the field count is examined, so even a line that
                    // would be skipped below must contain a 1, or the entire load fails.
                    if (!ValiderEntree(ligne)) throw new Exception(CtrlFConstantes.C_MSG_DELIMITEUR);

                    // Plain Split with no quote handling: a ';' inside a quoted value still splits
                    // it, which changes the field count and so the layout chosen below. "a;b;c"
                    // gives 3 fields.
                    string[] lstElts = ligne.Split(';');
                    // Passing ligne by ref replaces it with the cleaned fields joined by "\n";
                    // only lstElts is used afterwards.
                    NettoyerTableau(ref lstElts, ref ligne);

                    // The field count alone selects the layout; 11 and 13 are the only accepted
                    // counts.
                    switch (lstElts.Count())
                    {

                        // Fields 0-2 and 4-9 must be non-empty; fields 3 and 10 are passed to the
                        // constructor unchecked and may be empty.
                        case 11:
                            if (!ValiderFiness(lstElts[0])) throw new Exception(CtrlFConstantes.C_MSG_FIN_PMSI_VIDE);
                            if (!ValiderFiness(lstElts[1])) throw new Exception(CtrlFConstantes.C_MSG_NO_FIN_JUR_VIDE);
                            if (!ValiderFiness(lstElts[2])) throw new Exception(CtrlFConstantes.C_MSG_NO_FIN_ETA_VIDE);
                            if (!ValiderFiness(lstElts[4])) throw new Exception(CtrlFConstantes.C_MSG_MCO_VIDE);
                            if (!ValiderFiness(lstElts[5])) throw new Exception(CtrlFConstantes.C_MSG_SSR_VIDE);
                            if (!ValiderFiness(lstElts[6])) throw new Exception(CtrlFConstantes.C_MSG_HAD_VIDE);
                            if (!ValiderFiness(lstElts[7])) throw new Exception(CtrlFConstantes.C_MSG_PSY_VIDE);
                            if (!ValiderFiness(lstElts[8])) throw new Exception(CtrlFConstantes.C_MSG_ID_RES_VIDE);
                            if (!ValiderFiness(lstElts[9])) throw new Exception(CtrlFConstantes.C_MSG_NIVEAU_VIDE);

                            finessRef = new CtrlFiness(lstElts[0], lstElts[1], lstElts[2], lstElts[3], lstElts[4], lstElts[5], lstElts[6], lstElts[7], lstElts[8], lstElts[9], lstElts[10]);
                            // This layout has no ACE or SMUR column, so both are forced open.
                            // Lookups on Champ.McoAce or Champ.mco_smur therefore depend only on
                            // the other criteria for these rows.
                            finessRef.Mco_Ace = CtrlFConstantes.C_FINESS_ENABLED;
                            finessRef.Mco_Smur = CtrlFConstantes.C_FINESS_ENABLED;

                            break;

                        // Fields 0-2 and 4-12 must be non-empty; field 3 is unchecked. The six
                        // activity flags sit in fields 4-9 here, unlike the 11-field layout.
                        case 13:
                            if (!ValiderFiness(lstElts[0])) throw new Exception(CtrlFConstantes.C_MSG_FIN_PMSI_VIDE);
                            if (!ValiderFiness(lstElts[1])) throw new Exception(CtrlFConstantes.C_MSG_NO_FIN_JUR_VIDE);
                            if (!ValiderFiness(lstElts[2])) throw new Exception(CtrlFConstantes.C_MSG_NO_FIN_ETA_VIDE);
                            if (!ValiderFiness(lstElts[4])) throw new Exception(CtrlFConstantes.C_MSG_MCO_VIDE);
                            if (!ValiderFiness(lstElts[5])) throw new Exception(CtrlFConstantes.C_MSG_MCO_ACE_VIDE);
                            if (!ValiderFiness(lstElts[6])) throw new Exception(CtrlFConstantes.C_MSG_SMUR_VIDE);
                            if (!ValiderFiness(lstElts[7])) throw new Exception(CtrlFConstantes.C_MSG_SSR_VIDE);
                            if (!ValiderFiness(lstElts[8])) throw new Exception(CtrlFConstantes.C_MSG_HAD_VIDE);
                            if (!ValiderFiness(lstElts[9])) throw new Exception(CtrlFConstantes.C_MSG_PSY_VIDE);
                            if (!ValiderFiness(lstElts[10])) throw new Exception(CtrlFConstantes.C_MSG_ID_RES_VIDE);
                            if (!ValiderFiness(lstElts[11])) throw new Exception(CtrlFConstantes.C_MSG_NIVEAU_VIDE);
                            if (!ValiderFiness(lstElts[12])) throw new Exception(CtrlFConstantes.C_MSG_ANNEE_VIDE);

                            // This constructor takes the three codes, field 3 and fields 10-12;
                            // the activity flags are not constructor arguments and are assigned
                            // one by one below.
                            finessRef = new CtrlFiness(lstElts[0], lstElts[1], lstElts[2], lstElts[3], lstElts[10], lstElts[11], lstElts[12]);

                            // Mapping from file position: 4 Mco, 5 Mco_Ace, 6 Mco_Smur, 7 Ssr, 8
                            // Had, 9 Psy. For a line "P;J;E;X;a;b;c;d;e;f;R;N;Y", Mco gets "a" and
                            // Psy gets "f".
                            finessRef.Mco = lstElts[4];
                            finessRef.Mco_Ace = lstElts[5];
                            finessRef.Mco_Smur = lstElts[6];
                            finessRef.Ssr = lstElts[7];
                            finessRef.Had = lstElts[8];
                            finessRef.Psy = lstElts[9];
                            break;

                        // Any other field count (a header, a short line) is skipped.
                        default:
                            // continue, not break, bypasses the Add below; a break would add
                            // finessRef again, which is the previous row or null on the first
                            // line.
                            continue;

                    }
                    // The list is created on the first line kept only. For a file with none it stays
                    // null, and LstFinessReferentiel returns null.
                    if (lstFinessReferentiel == null) lstFinessReferentiel = new List<CtrlFiness>();
                    // Rows are appended in file order and duplicates are kept, so
                    // RechListFinessParCol can return the same codes more than once.
                    lstFinessReferentiel.Add(finessRef);
                }
            }

            catch (Exception ex)
            {
                // Nested messages stack their prefixes: an error in NettoyerTableau gives
                // "Chargetablefiness : nettoiyeur : ..." as the final message.
                throw new Exception("Chargetablefiness : " + ex.Message + " ");
            }
            finally
            {
                // Closing again after the explicit Close above is harmless. It covers a failure
                // between opening the file and that first Close.
                if (streamReader != null) streamReader.Close();
                // The StringReader holds only the decrypted text in memory, so closing it releases
                // no file handle.
                if (stringReader != null) stringReader.Close();
            }
        }
    }
}
