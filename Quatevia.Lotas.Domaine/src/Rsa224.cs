/*
 * Turns one fixed-width text line into an Rsa224 object; three of the four static parse methods
 * return it only when its FinessGeo equals the facility code passed in. Each parse method reads
 * the header fields at fixed positions, then locates the variable area that starts at 238:
 * nbum_agrege 7-character entries, nbumaut 2-character entries, NbRum 60-character unit blocks,
 * nbda 6-character diagnoses, 3 further characters and NbActes 24-character procedure entries.
 * From these blocks they build semicolon-terminated code lists and boolean flags by prefix and
 * substring tests. The methods differ in which unit block supplies the facility and unit fields
 * and in whether they filter, and any exception during parsing makes them return null.
 * VerifRsaDansList then matches parsed records against a list by IndexRSA.
 */
using System;
using System.Collections.Generic;
using QUATEVIA.UtilsLoTas;

namespace Quatevia.Lotas.Domaine
{
    /// <summary>
    /// Each parse call builds a new instance from one line, and nothing is shared between calls
    /// except the constant listrcp.
    /// </summary>
    public class Rsa224
    {
        #region public propertys
        #region Segment A

        public string DateSortie { get; set; }
        public string DateEntree { get; set; }
        public string NumeroRSS { get; set; }
        public string NumeroAdministratif { get; set; }
        public int NTas { get; set; }
        /// <summary>
        /// Parsed from the 10 characters at offset 12. VerifRsaDansList treats two records with the
        /// same value as the same record.
        /// </summary>
        public int IndexRSA { get; set; }
        /// <summary>
        /// Six characters at offset 41, uppercased. Its first two characters decide MatPrem2j.
        /// </summary>
        public string GhmGenrsa { get; set; }
        public string FinessGeo { get; set; }
        public int AgeEnAnnee { get; set; }
        public int AgeEnJour { get; set; }
        public int MoisSortie { get; set; }
        public int AnneeSortie { get; set; }
        public string ModeEntree { get; set; }
        public string Provenance { get; set; }
        public string ModeSortie { get; set; }
        public string TypeSejour { get; set; }
        public int DureeSejour { get; set; }
        public string Dp { get; set; }
        /// <summary>
        /// Five digits at offset 218. Besides being stored, it bounds both procedure loops, each of
        /// which reads one 24-character entry per count.
        /// </summary>
        public int NbActes { get; set; }
        /// <summary>
        /// Derived from the single character at offset 58: "1" gives "m", and every other value,
        /// blank included, gives "f".
        /// </summary>
        public string Sexe { get; set; }
        /// <summary>
        /// True when NbRum exceeds 1. A record with one unit or none gives false.
        /// </summary>
        public bool SejourMultirum { get; set; }
        public string Destination { get; set; }
        /// <summary>
        /// The getter recomputes _dc from ModeSortie on every read. A value assigned through the
        /// setter is therefore overwritten on the next read, and Dc always reports whether
        /// ModeSortie equals "9".
        /// </summary>
        public bool Dc
        {
            get
            {
                _dc = (ModeSortie == "9");
                return _dc;
            }
            set { _dc = value; }
        }
        /// <summary>
        /// Semicolon-terminated list of the first 11 characters of each procedure entry, so two
        /// entries give 24 characters. TRS and IRA are derived from it by substring search, so it
        /// must be filled before those flags are set.
        /// </summary>
        public string ListCCAM
        {
            get { return _ListCCAM; }
            set { _ListCCAM = value; }
        }
        public string ActiviteMco { get; set; }
        /// <summary>
        /// True when GhmGenrsa starts with "14". It is set once per parse and does not depend on
        /// the unit blocks.
        /// </summary>
        public bool MatPrem2j { get; set; }
        /// <summary>
        /// ReaPrem2j, SiPrem2j, SpPrem2j, ScPrem2j and ZsPrem2j come from searching the collected
        /// unit type codes for "01", "02", "08", "03" and "07" respectively, and only while the
        /// early-unit condition in the unit loop holds. After their reset to false they are only
        /// ever ORed toward true.
        /// </summary>
        public bool ReaPrem2j { get; set; }
        public bool SiPrem2j { get; set; }
        public bool SpPrem2j { get; set; }
        public bool ScPrem2j { get; set; }
        public bool ZsPrem2j { get; set; }
        public string TypeTas { get; set; }
        /// <summary>
        /// Six characters at offset 208, uppercased. The same characters also feed DrOBE.
        /// </summary>
        public string Dr { get; set; }
        #endregion
        #region Segment C
        /// <summary>
        /// Holds the DR characters exactly as read, not uppercased, when their uppercased form
        /// starts with "E66", and the empty string otherwise. ListDasOBE is seeded from it.
        /// </summary>
        public string DrOBE { get; set; }
        #endregion
        #region segment F
        /// <summary>
        /// NbSupNN1, NbSupNN2, NbSupNN3 and NbSupREP are consecutive 3-digit fields at offsets 161,
        /// 164, 167 and 170.
        /// </summary>
        public int NbSupNN1 { get; set; }
        public int NbSupNN2 { get; set; }
        public int NbSupNN3 { get; set; }
        public int NbSupREP { get; set; }
        /// <summary>
        /// Its rule depends on the parse method. Three of them search TypeUm for "07", and
        /// ParseLigneRSA(string) only checks whether TypeUm starts with "07".
        /// </summary>
        public bool TopUHCD { get; set; }
        public int LitSoinsPalliatifs { get; set; }
        /// <summary>
        /// True when any code in the diagnosis block starts with "Z37". The DR and the per-unit
        /// diagnoses are not examined for it.
        /// </summary>
        public bool SejourAccouch { get; set; }
        /// <summary>
        /// Set first from the diagnosis block (prefix "O720" or "O721"). Only if that finds nothing
        /// is it set from the DP and DR fields of every unit block.
        /// </summary>
        public bool SejourHPP { get; set; }
        /// <summary>
        /// True once any 11-character procedure code ends with "4".
        /// </summary>
        public bool SejourAnesth { get; set; }
        /// <summary>
        /// True once the trimmed first 8 characters of any procedure entry occur inside listrcp.
        /// </summary>
        public bool SejRcp { get; set; }
        #endregion
        public string NumSej { get; set; }
        /// <summary>
        /// Two digits at offset 50. Each counted unit is a 60-character block, so this value moves
        /// the diagnosis and procedure offsets by 60 per unit.
        /// </summary>
        public int NbRum { get; set; }
        public int NbSeances { get; set; }
        /// <summary>
        /// Built by appending, for each unit read, the 4-character codes at +40 and +50 of its
        /// block, each followed by ";". One unit gives 10 characters, and Substring(3, 1) is then
        /// the last character of the first code.
        /// </summary>
        public string TypeUm { get; set; }
        /// <summary>
        /// True when the fourth character of TypeUm, which is the last character of the first type
        /// code collected, is "P".
        /// </summary>
        public bool TypeUm1erP { get; set; }
        /// <summary>
        /// Per-unit DP codes of 6 characters each. Three parse methods join them with no separator,
        /// so two units give a 12-character string, while ParseLigneRSA_ATBIR_PCC adds ";" after
        /// each code.
        /// </summary>
        public string DpRum { get; set; }
        /// <summary>
        /// Plain wrapper over _trs. The parse methods reset it to false and set it to true when
        /// ListCCAM contains one of three listed codes.
        /// </summary>
        public bool TRS
        {
            get
            {
                return _trs;
            }
            set
            {
                _trs = value;
            }
        }
        /// <summary>
        /// Like TRS, a wrapper over _ira that the parse methods derive from three other codes in
        /// ListCCAM.
        /// </summary>
        public bool IRA
        {
            get
            {
                return _ira;
            }
            set
            {
                _ira = value;
            }
        }
        /// <summary>
        /// Every code of the diagnosis block in line order, each 6 characters followed by ";". An
        /// nbda of 0 leaves it empty.
        /// </summary>
        public string ListDas { get; set; }
        /// <summary>
        /// Starts as DrOBE plus "*;" when DrOBE is not empty, then receives each diagnosis whose
        /// uppercased form starts with "E66", followed by ";". The "*" is the only mark that tells
        /// the DR entry apart from the diagnosis-block entries.
        /// </summary>
        public string ListDasOBE { get; set; }
        /// <summary>
        /// Concatenated 6-character DR codes from the unit blocks. It is not reset before the unit
        /// loop: C# string concatenation treats its initial null as empty, and it stays null when
        /// no unit is read.
        /// </summary>
        public string DrRum { get; set; }
        public bool TopAdmissionMaisondeNaissance { get; set; }
        public bool TopRadiationPartielleAvastin { get; set; }
        public bool TopRadiationPartielleAlimta { get; set; }
        public bool TopGHSMinore { get; set; }
        public int TypeDeGenerationAutomatiqueDuRSA { get; set; }
        public string GHSSiNonPriseEnCompteDeInnovation { get; set; }
        public int NombreIVGAnterieures { get; set; }
        public int AnneeIVGPrécédente { get; set; }
        /// <summary>
        /// Stored as read from offset 200, counting units from 1. ParseLigneRSADPA and
        /// ParseLigneRSA_ATBIR_PCC re-read the same field and subtract 1 to get a zero-based unit
        /// index.
        /// </summary>
        public int NSequentielRUMAyantFourniLeDP { get; set; }
        /// <summary>
        /// Semicolon-terminated list of the Tools codes found in TypeActe. The order follows the
        /// fixed order of the checks, not the order of the procedures, and the value stays null
        /// when none is present.
        /// </summary>
        public string ActeCCAM { get; set; }
        #region Var
        /// <summary>
        /// Uppercased first 7 characters of each procedure entry, one item per entry with
        /// duplicates kept. The Tools codes are matched against it by exact equality.
        /// </summary>
        public List<string> TypeActe { get; set; }
        #endregion
        #endregion

        #region privates vars
        /// <summary>
        /// Semicolon-joined list searched with string.Contains, so a procedure code counts when it
        /// occurs anywhere in this text, not only as a whole entry. Repeated entries have no effect
        /// on the result.
        /// </summary>
        private const string listrcp = "AANL0010;AANL0020;AGMP0010;AZNL0010;BHNL0012;EDLL0010;EDLL0020;FENL0010;JGNL0010;JGNL0010;JKNL0010;JKNL0010;JKNL0020;JKNL0030;JKNL0030;JKNL0040;JKNL0040;JKNL0050;JKNL0050;JKNL0060;JLNL0010;JLNL0010;JLNL0021;JLNL0022;JLNL0030;JLNL0030;JLNL0040;JLNL0040;JLNL0050;JLNL0050;JLNL0060;JLNL0070;JLNL0081;JLNL0082;KCNL0010;KCNL0020;KCNL0030;KCNL0040;PANL0010;PBLL0010;QZMP0030;QZNL0010;ZANL0010;ZZMK0010;ZZMK0020;ZZMK0080;ZZMK0110;ZZMK0130;ZZMK0140;ZZMK0160;ZZMK0170;ZZMK0180;ZZMK0190;ZZMK0200;ZZMK0220;ZZMK0240;ZZMK0250;ZZMK0260;ZZMK0270;ZZMK0280;ZZMK9000;ZZMN0010;ZZMN0030;ZZMN0040;ZZMP0010;ZZMP0060;ZZMP0080;ZZMP0100;ZZMP0110;ZZMP0122;ZZMP0130;ZZMP0160;ZZMP0180;ZZMP9000;ZZNL0010;ZZNL0010;ZZNL0020;ZZNL0030;ZZNL0040;ZZNL0050;ZZNL0050;ZZNL0060;ZZNL0060;ZZNL0070;ZZNL0070;ZZNL0080;ZZNL0090;ZZNL0090;ZZNL0100;ZZNL0100;ZZNL0110;ZZNL0120;ZZNL0120;ZZNL0130;ZZNL0130;ZZNL0140;ZZNL0150;ZZNL0160;ZZNL0170;ZZNL0170;ZZNL0180;ZZNL0191;ZZNL0192;ZZNL0450;ZZNL0460;ZZNL0470;ZZNL0480;ZZNL0490;ZZNL0500;ZZNL0510;ZZNL0520;ZZNL0530;ZZNL0540;ZZNL0550;ZZNL0580;ZZNL0590;ZZNL0600;ZZNL0610;ZZNL0620;ZZNL0630;ZZNL0640;ZZNL0650;ZZNL0660;ZZNL9000;ZZNL9020;ZZNL9030;ZZNL9040;ZZNL9050;ZZNL9060";
        /// <summary>
        /// Backing field for Dc. The setter writes here, but the getter replaces the value before
        /// returning it.
        /// </summary>
        private bool _dc;
        private string _ListCCAM;
        /// <summary>
        /// _trs and _ira start false, so a record that has not been through a parse method reports
        /// both flags as false.
        /// </summary>
        private bool _trs = false;
        private bool _ira = false;
        #endregion

        #region privates methods

        /// <summary>
        /// Parses one line and returns the record only when the 9-character facility code in the
        /// first unit block equals sFinessGeo. DP, DR, type codes and counts are gathered from
        /// every unit block, but FinessGeo, TypeUm1erP and TopUHCD are set from the first one only.
        /// Returns null when that facility differs or when any step throws.
        /// </summary>
        public static Rsa224 ParseLigneRSA(string sFinessGeo, string ligneRSA)
        {
            try
            {
                #region Segment A

                // Start of the variable area. Each parse method declares its own 238, so a layout
                // change has to be made in all four.
                int decalsaut = 238;
                Rsa224 rsa = new Rsa224();

                // The header reads use absolute offsets that do not depend on any count; only the
                // blocks after 238 move.
                rsa.IndexRSA = UtilsLoTas.ConvertInteger(ligneRSA.Substring(12, 10));

                rsa.GhmGenrsa = ligneRSA.Substring(41, 6).ToUpper();

                // The same two characters are read again into the local nbrum, which the offset
                // formulas and the fallback loop use, so the property and the local always agree.
                rsa.NbRum = UtilsLoTas.ConvertInteger(ligneRSA.Substring(50, 2));
                int nbrum = UtilsLoTas.ConvertInteger(ligneRSA.Substring(50, 2));
                rsa.AgeEnAnnee = UtilsLoTas.ConvertInteger(ligneRSA.Substring(52, 3));
                rsa.AgeEnJour = UtilsLoTas.ConvertInteger(ligneRSA.Substring(55, 3));

                rsa.Sexe = (ligneRSA.Substring(58, 1) == "1") ? "m" : "f";
                rsa.ModeEntree = ligneRSA.Substring(59, 1);
                rsa.Provenance = ligneRSA.Substring(60, 1);
                rsa.MoisSortie = UtilsLoTas.ConvertInteger(ligneRSA.Substring(61, 2), 13);
                rsa.AnneeSortie = UtilsLoTas.ConvertInteger(ligneRSA.Substring(63, 4), 2050);
                rsa.ModeSortie = ligneRSA.Substring(67, 1);
                rsa.Destination = ligneRSA.Substring(68, 1);

                rsa.TypeSejour = ligneRSA.Substring(69, 1).ToUpper();
                rsa.DureeSejour = UtilsLoTas.ConvertInteger(ligneRSA.Substring(70, 4));
                rsa.NbSeances = UtilsLoTas.ConvertInteger(ligneRSA.Substring(88, 2), 1);
                // Each of these flags is true only when its character is exactly "1"; a blank or
                // any other value gives false.
                rsa.TopAdmissionMaisondeNaissance = ligneRSA.Substring(102, 1) == "1";
                rsa.TopRadiationPartielleAvastin = ligneRSA.Substring(103, 1) == "1";
                rsa.TopRadiationPartielleAlimta = ligneRSA.Substring(104, 1) == "1";
                rsa.TopGHSMinore = ligneRSA.Substring(106, 1) == "1";
                // nbumaut, nbum_agrege and nbda are not stored. They only size the blocks that come
                // before the unit, diagnosis and procedure areas, so each must be read before any
                // offset is computed.
                int nbumaut = UtilsLoTas.ConvertInteger(ligneRSA.Substring(108, 1));
                // Each counted entry occupies 7 characters ahead of the unit blocks. That is why
                // nbum_agrege * 7 appears in every variable offset.
                int nbum_agrege = UtilsLoTas.ConvertInteger(ligneRSA.Substring(130, 1));
                rsa.TypeDeGenerationAutomatiqueDuRSA = UtilsLoTas.ConvertInteger(ligneRSA.Substring(132, 1));
                // Kept as the raw 4 characters, with no conversion or trimming.
                rsa.GHSSiNonPriseEnCompteDeInnovation = ligneRSA.Substring(133, 4);
                rsa.NbSupNN1 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(161, 3));
                rsa.NbSupNN2 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(164, 3));
                rsa.NbSupNN3 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(167, 3));
                rsa.NbSupREP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(170, 3));
                rsa.LitSoinsPalliatifs = UtilsLoTas.ConvertInteger(ligneRSA.Substring(173, 1), 2);
                // Stored as read. This method does not use it, while ParseLigneRSADPA and
                // ParseLigneRSA_ATBIR_PCC re-read the same field to pick a unit.
                rsa.NSequentielRUMAyantFourniLeDP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(200, 2));
                rsa.Dp = ligneRSA.Substring(202, 6).ToUpper();
                rsa.Dr = ligneRSA.Substring(208, 6).ToUpper();
                // The E66 test ignores case through ToUpper, but the stored value keeps the
                // original case.
                rsa.DrOBE = (ligneRSA.Substring(208, 6).ToUpper().StartsWith("E66")) ? ligneRSA.Substring(208, 6) : "";

                // nbda is four digits and NbActes five. With nbda of 0 the diagnosis loops are
                // skipped, and the procedure block begins 3 characters after the last unit block.
                int nbda = UtilsLoTas.ConvertInteger(ligneRSA.Substring(214, 4));
                rsa.NbActes = UtilsLoTas.ConvertInteger(ligneRSA.Substring(218, 5));
                // Seeded before the diagnosis loop, so the DR entry marked with "*" always comes
                // first in the list.
                rsa.ListDasOBE = (rsa.DrOBE != string.Empty) ? rsa.DrOBE + "*;" : "";
                #endregion


                // Running sum of the 4-digit counts read at +36 of each unit block. It gates the
                // early-unit flags below.
                int dureeCumulee = 0;

                #region Segment B
                // on verifie que le segement B a été correctement remplit contient le finess geo
                rsa.MatPrem2j = rsa.GhmGenrsa.StartsWith("14");
                rsa.SejourMultirum = rsa.NbRum > 1;
                rsa.ReaPrem2j = false;
                rsa.SiPrem2j = false;
                rsa.SpPrem2j = false;
                rsa.ScPrem2j = false;
                rsa.ZsPrem2j = false;
                rsa.ListDas = string.Empty;
                rsa.SejourAnesth = false;
                rsa.SejRcp = false;
                // Start of the procedure block. It comes after the header (238), the unit entries
                // (7 each), the 2-character entries (nbumaut), the 60-character unit blocks and the
                // 6-character diagnoses, plus 3 more characters. For example, nbrum 2, nbum_agrege 1,
                // nbumaut 3 and nbda 4 give 120 + 7 + 6 + 24 + 238 + 3 = 398.
                int decalccam = nbrum * 60 + nbum_agrege * 7 + nbumaut * 2 + nbda * 6 + decalsaut + 3;
                // Start of the diagnosis block: the same sum without the diagnoses and the 3 extra
                // characters. With the numbers above it is 238 + 6 + 7 + 120 = 371, which is
                // decalccam - nbda * 6 - 3.
                int decaldiag = decalsaut + nbumaut * 2 + nbum_agrege * 7 + nbrum * 60;
                // Only DpRum is reset here. TypeUm, like DrRum, starts null and relies on
                // null-as-empty concatenation, and it stays null when NbRum is 0.
                rsa.DpRum = string.Empty;
                // Unit block i starts at 238 + nbum_agrege * 7 + nbumaut * 2 + i * 60. Inside that
                // block the code reads the facility at +5 (9 characters), DP at +14, DR at +20, the
                // count at +36 (4 characters) and two type codes at +40 and +50 (4 characters
                // each).
                for (int i = 0; i < rsa.NbRum; i++)
                {
                    // Each unit appends 6 characters with no separator, so unit i's DP sits at 6 *
                    // i in DpRum; for example, the second unit's code is DpRum.Substring(6, 6).
                    rsa.DpRum = rsa.DpRum + ligneRSA.Substring(decalsaut + 14 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 6);
                    rsa.DrRum = rsa.DrRum + ligneRSA.Substring(decalsaut + 20 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 6);
                    // The unit's two codes are appended before the flag checks run, so those
                    // checks see the current unit's codes together with those of earlier units.
                    rsa.TypeUm = rsa.TypeUm + ligneRSA.Substring(decalsaut + 40 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 4) + ";";
                    rsa.TypeUm = rsa.TypeUm + ligneRSA.Substring(decalsaut + 50 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 4) + ";";
                    // The condition is tested before this unit's count is added. Unit 0 is
                    // therefore always checked, and unit 1 only when unit 0's count is below 2; a
                    // first count of 3, for example, limits the flags to unit 0's codes. Units
                    // from index 2 on are never checked.
                    if (dureeCumulee < 2 && i < 2)
                    {
                        // Each flag is ORed, so once true it stays true for the rest of the loop.
                        rsa.ReaPrem2j = rsa.ReaPrem2j || rsa.TypeUm.Contains("01");
                        rsa.SiPrem2j = rsa.SiPrem2j || rsa.TypeUm.Contains("02");
                        rsa.SpPrem2j = rsa.SpPrem2j || rsa.TypeUm.Contains("08");
                        rsa.ScPrem2j = rsa.ScPrem2j || rsa.TypeUm.Contains("03");
                        rsa.ZsPrem2j = rsa.ZsPrem2j || rsa.TypeUm.Contains("07");
                    }
                    // The count is 4 characters at +36 of the unit block. In this method it only
                    // feeds the early-unit condition and no stored property.
                    dureeCumulee = dureeCumulee + UtilsLoTas.ConvertInteger(ligneRSA.Substring(decalsaut + 36 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 4));

                    // Only unit 0 is compared with sFinessGeo. When it matches, TypeUm holds
                    // exactly that unit's two codes, so TypeUm1erP tests its first code and the
                    // "07" search covers just those two. When it does not match, FinessGeo stays
                    // null and the final comparison with a non-null sFinessGeo fails.
                    if (i == 0 && ligneRSA.Substring(decalsaut + 5 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 9) == sFinessGeo)
                    {
                        rsa.FinessGeo = ligneRSA.Substring(decalsaut + 5 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 9);

                        //Test pour le temps partiel 1er séance		
                        rsa.TypeUm1erP = (rsa.TypeUm.Substring(3, 1) == "P");

                        //Test pour l'UHCD
                        rsa.TopUHCD = rsa.TypeUm.Contains("07");
                    }
                }
                // Diagnoses start right after the last unit block, at the same offset as
                // decaldiag. For nbrum 2, nbum_agrege 1 and nbumaut 3, code i is at 371 + 6 * i.
                for (int i = 0; i < nbda; i++)
                {
                    //inclure toutes les DAs pour la création des chainage
                    rsa.ListDas = rsa.ListDas + ligneRSA.Substring(decalsaut + nbrum * 60 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 6), 6) + ";";
                    // The prefix test uses the uppercased code, while the appended text keeps the
                    // original case, the same way DrOBE is stored.
                    if (ligneRSA.Substring(decalsaut + nbrum * 60 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 6), 6).ToUpper().StartsWith("E66"))
                    {
                        rsa.ListDasOBE = rsa.ListDasOBE + ligneRSA.Substring(decalsaut + nbrum * 60 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 6), 6) + ";";
                    }
                }
                // Stops at the first diagnosis starting with "Z37", so the flag ends true if any
                // diagnosis matches. With nbda of 0 the loop does not run and the flag stays
                // false.
                for (int i = 0; i < nbda; i++)
                {
                    rsa.SejourAccouch = ligneRSA.Substring(decaldiag + (i * 6), 6).StartsWith("Z37");
                    if (rsa.SejourAccouch) break;
                }
                // Same early-exit pattern as the Z37 loop, using the prefixes "O720" and "O721".
                // This test is case-sensitive, unlike the E66 checks, which uppercase first.
                for (int i = 0; i < nbda; i++)
                {
                    rsa.SejourHPP = ligneRSA.Substring(decaldiag + (i * 6), 6).StartsWith("O720") || ligneRSA.Substring(decaldiag + (i * 6), 6).StartsWith("O721");
                    if (rsa.SejourHPP) break;
                }
                // Reset before the loop. TRS and IRA read ListCCAM afterwards, so this loop must
                // run first.
                rsa.ListCCAM = string.Empty;
                // Entry i begins at decalccam + 24 * i. With decalccam 398, the third entry starts
                // at 446, and its code is characters 446 to 456.
                for (int i = 0; i < rsa.NbActes; i++)
                {
                    rsa.ListCCAM = rsa.ListCCAM + ligneRSA.Substring(decalccam + i * 24, 11) + ";";
                    // Guarded by !SejourAnesth so that a later non-matching entry cannot turn a
                    // true value back to false.
                    if (!rsa.SejourAnesth) rsa.SejourAnesth = ligneRSA.Substring(decalccam + i * 24, 11).EndsWith("4");
                    // Same guard as above. The 8-character prefix is trimmed before the search, so
                    // a shorter code padded with spaces is looked up without its padding.
                    if (!rsa.SejRcp) rsa.SejRcp = listrcp.Contains(ligneRSA.Substring(decalccam + i * 24, 8).Trim());
                }
                // Reset to false, then set when ListCCAM contains any of the three codes. Contains
                // finds a code anywhere in that text, so an 11-character entry that begins with
                // one of these 7-character codes sets the flag.
                rsa.TRS = false;
                if (rsa.ListCCAM.Contains("FELF011") || rsa.ListCCAM.Contains("FELF004") || rsa.ListCCAM.Contains("FELF001"))
                {
                    rsa.TRS = true;
                }
                // Same pattern as TRS, with a different set of three codes.
                rsa.IRA = false;
                if (rsa.ListCCAM.Contains("JVJF002") || rsa.ListCCAM.Contains("JVJF005") || rsa.ListCCAM.Contains("JVJB002"))
                {
                    rsa.IRA = true;
                }
                // TypeActe uses the first 7 characters uppercased, while ListCCAM keeps 11
                // characters as read, so the Tools checks below compare whole 7-character codes
                // exactly.
                rsa.TypeActe = new List<string>();
                for (int i = 0; i < rsa.NbActes; i++)
                {
                    rsa.TypeActe.Add(ligneRSA.Substring(decalccam + i * 24, 7).ToUpper());

                }
                // ActeCCAM starts null, and += on a null string yields just the added text, so
                // whichever check matches first starts the list; if none matches it stays null.
                // For example, TypeActe holding Tools.HFFA001 and Tools.HFMC007 gives
                // Tools.HFMC007 then Tools.HFFA001, each followed by ";", because the order of
                // these checks decides the output.
                if (rsa.TypeActe.Contains(Tools.HFMA009))
                    rsa.ActeCCAM = Tools.HFMA009 + ";";

                if (rsa.TypeActe.Contains(Tools.HFMC007))
                    rsa.ActeCCAM += Tools.HFMC007 + ";";

                if (rsa.TypeActe.Contains(Tools.HFCA001))
                    rsa.ActeCCAM += Tools.HFCA001 + ";";

                if (rsa.TypeActe.Contains(Tools.HFCC003))
                    rsa.ActeCCAM += Tools.HFCC003 + ";";

                if (rsa.TypeActe.Contains(Tools.HFFA011))
                    rsa.ActeCCAM += Tools.HFFA011 + ";";

                if (rsa.TypeActe.Contains(Tools.HFFC018))
                    rsa.ActeCCAM += Tools.HFFC018 + ";";

                if (rsa.TypeActe.Contains(Tools.HFFA001))
                    rsa.ActeCCAM += Tools.HFFA001 + ";";

                if (rsa.TypeActe.Contains(Tools.HFFC004))
                    rsa.ActeCCAM += Tools.HFFC004 + ";";

                if (rsa.TypeActe.Contains(Tools.HGCA009))
                    rsa.ActeCCAM += Tools.HGCA009 + ";";

                if (rsa.TypeActe.Contains(Tools.HGCC027))
                    rsa.ActeCCAM += Tools.HGCC027 + ";";

                if (rsa.TypeActe.Contains(Tools.HFMA010))
                    rsa.ActeCCAM += Tools.HFMA010 + ";";

                if (rsa.TypeActe.Contains(Tools.HFMC006))
                    rsa.ActeCCAM += Tools.HFMC006 + ";";


                //Si on n'a pas encore trouver le DP en hospitalisation partielle on va le chercher dans les racines DA				
                if (!rsa.SejourHPP)
                {
                    //joint position du debut des racines DA
                    int deb_racine = decalsaut + nbumaut * 2 + nbum_agrege * 7 + 14;
                    // deb_racine is the DP position inside unit block 0 (offset +14), and
                    // deb_racine + 6 is the DR position (+20). With nbumaut 3 and nbum_agrege 1 it
                    // is 265, so unit 1's DP is at 325 and its DR at 331.
                    for (int i = 0; i < nbrum; i++)
                    {
                        // Each pass overwrites SejourHPP, so the break on the first true value is
                        // what turns the result into a match on any unit.
                        rsa.SejourHPP = ligneRSA.Substring(deb_racine + i * 60, 6).StartsWith("O720") || ligneRSA.Substring(deb_racine + i * 60, 6).StartsWith("O721") ||
                            ligneRSA.Substring(deb_racine + 6 + i * 60, 6).StartsWith("O720") || ligneRSA.Substring(deb_racine + 6 + i * 60, 6).StartsWith("O721");
                        if (rsa.SejourHPP) break;
                    }
                }

                #endregion

                // Final filter: with a non-null sFinessGeo, only a record whose FinessGeo was set
                // from a matching first unit gets past this check.
                if (rsa.FinessGeo == sFinessGeo) return rsa;
                else return null;
            }
            catch
            {
                // Any exception, such as a Substring past the end of a line shorter than its
                // counts require, also gives null. Callers therefore see a malformed line and a
                // non-matching one the same way.
                return null;
            }
        }

        /// <summary>
        /// Variant that keeps only the unit named by the 1-based field at offset 200. That unit
        /// alone supplies DpRum, DrRum, TypeUm, the early-unit flags, FinessGeo, TypeUm1erP and
        /// TopUHCD, and only when its facility equals sFinessGeo. The header, diagnosis and
        /// procedure parts are read as in ParseLigneRSA.
        /// </summary>
        public static Rsa224 ParseLigneRSADPA(string sFinessGeo, string ligneRSA)
        {
            try
            {
                #region Segment A

                int decalsaut = 238;
                Rsa224 rsa = new Rsa224();



                #region Segment A

                rsa.IndexRSA = UtilsLoTas.ConvertInteger(ligneRSA.Substring(12, 10));
                rsa.GhmGenrsa = ligneRSA.Substring(41, 6).ToUpper();

                rsa.NbRum = UtilsLoTas.ConvertInteger(ligneRSA.Substring(50, 2));
                int nbrum = UtilsLoTas.ConvertInteger(ligneRSA.Substring(50, 2));
                rsa.AgeEnAnnee = UtilsLoTas.ConvertInteger(ligneRSA.Substring(52, 3));
                rsa.AgeEnJour = UtilsLoTas.ConvertInteger(ligneRSA.Substring(55, 3));

                rsa.Sexe = (ligneRSA.Substring(58, 1) == "1") ? "m" : "f";
                rsa.ModeEntree = ligneRSA.Substring(59, 1);
                rsa.Provenance = ligneRSA.Substring(60, 1);
                rsa.MoisSortie = UtilsLoTas.ConvertInteger(ligneRSA.Substring(61, 2), 13);
                rsa.AnneeSortie = UtilsLoTas.ConvertInteger(ligneRSA.Substring(63, 4), 2050);
                rsa.ModeSortie = ligneRSA.Substring(67, 1);
                rsa.Destination = ligneRSA.Substring(68, 1);

                rsa.TypeSejour = ligneRSA.Substring(69, 1).ToUpper();
                rsa.DureeSejour = UtilsLoTas.ConvertInteger(ligneRSA.Substring(70, 4));
                rsa.NbSeances = UtilsLoTas.ConvertInteger(ligneRSA.Substring(88, 2), 1);
                rsa.TopAdmissionMaisondeNaissance = ligneRSA.Substring(102, 1) == "1";
                rsa.TopRadiationPartielleAvastin = ligneRSA.Substring(103, 1) == "1";
                rsa.TopRadiationPartielleAlimta = ligneRSA.Substring(104, 1) == "1";
                rsa.TopGHSMinore = ligneRSA.Substring(106, 1) == "1";
                int nbumaut = UtilsLoTas.ConvertInteger(ligneRSA.Substring(108, 1));
                int nbum_agrege = UtilsLoTas.ConvertInteger(ligneRSA.Substring(130, 1));
                rsa.TypeDeGenerationAutomatiqueDuRSA = UtilsLoTas.ConvertInteger(ligneRSA.Substring(132, 1));
                rsa.GHSSiNonPriseEnCompteDeInnovation = ligneRSA.Substring(133, 4);
                rsa.NbSupNN1 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(161, 3));
                rsa.NbSupNN2 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(164, 3));
                rsa.NbSupNN3 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(167, 3));
                rsa.NbSupREP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(170, 3));
                rsa.LitSoinsPalliatifs = UtilsLoTas.ConvertInteger(ligneRSA.Substring(173, 1), 2);
                rsa.NSequentielRUMAyantFourniLeDP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(200, 2));
                rsa.Dp = ligneRSA.Substring(202, 6).ToUpper();
                rsa.Dr = ligneRSA.Substring(208, 6).ToUpper();
                // Same result as the conditional expression in the other parse methods: the raw DR
                // characters, or the empty string.
                if (ligneRSA.Substring(208, 6).ToUpper().StartsWith("E66"))
                { rsa.DrOBE = ligneRSA.Substring(208, 6); } else { rsa.DrOBE = ""; };

                int nbda = UtilsLoTas.ConvertInteger(ligneRSA.Substring(214, 4));
                rsa.NbActes = UtilsLoTas.ConvertInteger(ligneRSA.Substring(218, 5));
                rsa.ListDasOBE = (rsa.DrOBE != string.Empty) ? rsa.DrOBE + "*;" : "";
                #endregion

                #endregion

                int dureeCumulee = 0;

                #region Segment B
                // on verifie que le segement B a été correctement remplit contient le finess geo
                rsa.MatPrem2j = rsa.GhmGenrsa.StartsWith("14");
                rsa.SejourMultirum = rsa.NbRum > 1;
                rsa.ReaPrem2j = false;
                rsa.SiPrem2j = false;
                rsa.SpPrem2j = false;
                rsa.ScPrem2j = false;
                rsa.ZsPrem2j = false;
                rsa.ListDas = string.Empty;
                rsa.SejourAnesth = false;
                rsa.SejRcp = false;
                int decalccam = nbrum * 60 + nbum_agrege * 7 + nbumaut * 2 + nbda * 6 + decalsaut + 3;
                int decaldiag = decalsaut + nbumaut * 2 + nbum_agrege * 7 + nbrum * 60;
                rsa.DpRum = string.Empty;

                // The field counts units from 1, and subtracting 1 gives a loop index, so "02"
                // selects i = 1. A value that maps to no index in 0 to NbRum - 1 leaves FinessGeo
                // null.
                int nSequentielRUMAyantFourniLeDP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(200, 2)) - 1;

                for (int i = 0; i < rsa.NbRum; i++)
                {
                    // Both conditions must hold. Every other unit, and also the DP unit when its
                    // facility differs, adds nothing to the unit fields.
                    if (i == nSequentielRUMAyantFourniLeDP && ligneRSA.Substring(decalsaut + 5 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 9) == sFinessGeo)
                    {
                        rsa.DpRum = rsa.DpRum + ligneRSA.Substring(decalsaut + 14 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 6);
                        rsa.DrRum = rsa.DrRum + ligneRSA.Substring(decalsaut + 20 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 6);
                        rsa.TypeUm = rsa.TypeUm + ligneRSA.Substring(decalsaut + 40 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 4) + ";";
                        rsa.TypeUm = rsa.TypeUm + ligneRSA.Substring(decalsaut + 50 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 4) + ";";

                        // Only the selected unit reaches this point, and dureeCumulee is still 0
                        // then. The early-unit flags are therefore set only when the DP unit has
                        // index 0 or 1.
                        if (dureeCumulee < 2 && i < 2)
                        {
                            rsa.ReaPrem2j = rsa.ReaPrem2j || rsa.TypeUm.Contains("01");
                            rsa.SiPrem2j = rsa.SiPrem2j || rsa.TypeUm.Contains("02");
                            rsa.SpPrem2j = rsa.SpPrem2j || rsa.TypeUm.Contains("08");
                            rsa.ScPrem2j = rsa.ScPrem2j || rsa.TypeUm.Contains("03");
                            rsa.ZsPrem2j = rsa.ZsPrem2j || rsa.TypeUm.Contains("07");
                        }

                        dureeCumulee = dureeCumulee + UtilsLoTas.ConvertInteger(ligneRSA.Substring(decalsaut + 36 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 4));

                        // TypeUm now holds just this unit's two codes, so TypeUm1erP and TopUHCD
                        // describe the DP unit alone.
                        rsa.FinessGeo = ligneRSA.Substring(decalsaut + 5 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 9);
                        rsa.TypeUm1erP = (rsa.TypeUm.Substring(3, 1) == "P");
                        rsa.TopUHCD = rsa.TypeUm.Contains("07");
                    }
                }
                // From here to the end, diagnoses and procedures are handled as in ParseLigneRSA;
                // only the unit loop above differs.
                for (int i = 0; i < nbda; i++)
                {
                    //inclure toutes les DAs pour la création des chainage
                    rsa.ListDas = rsa.ListDas + ligneRSA.Substring(decalsaut + nbrum * 60 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 6), 6) + ";";
                    if (ligneRSA.Substring(decalsaut + nbrum * 60 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 6), 6).ToUpper().StartsWith("E66"))
                    {
                        rsa.ListDasOBE = rsa.ListDasOBE + ligneRSA.Substring(decalsaut + nbrum * 60 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 6), 6) + ";";
                    }
                }
                for (int i = 0; i < nbda; i++)
                {
                    rsa.SejourAccouch = ligneRSA.Substring(decaldiag + (i * 6), 6).StartsWith("Z37");
                    if (rsa.SejourAccouch) break;
                }
                for (int i = 0; i < nbda; i++)
                {
                    rsa.SejourHPP = ligneRSA.Substring(decaldiag + (i * 6), 6).StartsWith("O720") || ligneRSA.Substring(decaldiag + (i * 6), 6).StartsWith("O721");
                    if (rsa.SejourHPP) break;
                }
                rsa.ListCCAM = string.Empty;
                for (int i = 0; i < rsa.NbActes; i++)
                {
                    rsa.ListCCAM = rsa.ListCCAM + ligneRSA.Substring(decalccam + i * 24, 11) + ";";
                    if (!rsa.SejourAnesth) rsa.SejourAnesth = ligneRSA.Substring(decalccam + i * 24, 11).EndsWith("4");
                    if (!rsa.SejRcp) rsa.SejRcp = listrcp.Contains(ligneRSA.Substring(decalccam + i * 24, 8).Trim());
                }
                rsa.TRS = false;
                if (rsa.ListCCAM.Contains("FELF011") || rsa.ListCCAM.Contains("FELF004") || rsa.ListCCAM.Contains("FELF001"))
                {
                    rsa.TRS = true;
                }
                rsa.IRA = false;
                if (rsa.ListCCAM.Contains("JVJF002") || rsa.ListCCAM.Contains("JVJF005") || rsa.ListCCAM.Contains("JVJB002"))
                {
                    rsa.IRA = true;
                }
                rsa.TypeActe = new List<string>();
                for (int i = 0; i < rsa.NbActes; i++)
                {
                    rsa.TypeActe.Add(ligneRSA.Substring(decalccam + i * 24, 7).ToUpper());
                }

                if (rsa.TypeActe.Contains(Tools.HFMA009))
                    rsa.ActeCCAM = Tools.HFMA009 + ";";

                if (rsa.TypeActe.Contains(Tools.HFMC007))
                    rsa.ActeCCAM += Tools.HFMC007 + ";";

                if (rsa.TypeActe.Contains(Tools.HFCA001))
                    rsa.ActeCCAM += Tools.HFCA001 + ";";

                if (rsa.TypeActe.Contains(Tools.HFCC003))
                    rsa.ActeCCAM += Tools.HFCC003 + ";";

                if (rsa.TypeActe.Contains(Tools.HFFA011))
                    rsa.ActeCCAM += Tools.HFFA011 + ";";

                if (rsa.TypeActe.Contains(Tools.HFFC018))
                    rsa.ActeCCAM += Tools.HFFC018 + ";";

                if (rsa.TypeActe.Contains(Tools.HFFA001))
                    rsa.ActeCCAM += Tools.HFFA001 + ";";

                if (rsa.TypeActe.Contains(Tools.HFFC004))
                    rsa.ActeCCAM += Tools.HFFC004 + ";";

                if (rsa.TypeActe.Contains(Tools.HGCA009))
                    rsa.ActeCCAM += Tools.HGCA009 + ";";

                if (rsa.TypeActe.Contains(Tools.HGCC027))
                    rsa.ActeCCAM += Tools.HGCC027 + ";";

                if (rsa.TypeActe.Contains(Tools.HFMA010))
                    rsa.ActeCCAM += Tools.HFMA010 + ";";

                if (rsa.TypeActe.Contains(Tools.HFMC006))
                    rsa.ActeCCAM += Tools.HFMC006 + ";";


                //Si on n'a pas encore trouver le DP en hospitalisation partielle on va le chercher dans les racines DA				
                if (!rsa.SejourHPP)
                {
                    //joint position du debut des racines DA
                    int deb_racine = decalsaut + nbumaut * 2 + nbum_agrege * 7 + 14;
                    for (int i = 0; i < nbrum; i++)
                    {
                        rsa.SejourHPP = ligneRSA.Substring(deb_racine + i * 60, 6).StartsWith("O720") || ligneRSA.Substring(deb_racine + i * 60, 6).StartsWith("O721") ||
                            ligneRSA.Substring(deb_racine + 6 + i * 60, 6).StartsWith("O720") || ligneRSA.Substring(deb_racine + 6 + i * 60, 6).StartsWith("O721");
                        if (rsa.SejourHPP) break;
                    }
                }

                #endregion

                // Returns the record only when the DP unit matched. Otherwise FinessGeo is null,
                // and for a non-null sFinessGeo the method returns null.
                if (rsa.FinessGeo == sFinessGeo) return rsa;
                else return null;
            }
            catch
            {
                // As in ParseLigneRSA, a parse failure and a filtered-out line both return null.
                return null;
            }
        }

        /// <summary>
        /// Variant that gathers every unit block, as ParseLigneRSA does, but takes FinessGeo from
        /// the unit named by the field at offset 200 and filters on that unit's facility. Here
        /// DpRum and DrRum get a ";" after each 6-character code.
        /// </summary>
        public static Rsa224 ParseLigneRSA_ATBIR_PCC(string sFinessGeo, string ligneRSA)
        {
            try
            {
                #region Segment A

                int decalsaut = 238;
                Rsa224 rsa = new Rsa224();

                rsa.IndexRSA = UtilsLoTas.ConvertInteger(ligneRSA.Substring(12, 10));

                rsa.GhmGenrsa = ligneRSA.Substring(41, 6).ToUpper();

                rsa.NbRum = UtilsLoTas.ConvertInteger(ligneRSA.Substring(50, 2));
                int nbrum = UtilsLoTas.ConvertInteger(ligneRSA.Substring(50, 2));
                rsa.AgeEnAnnee = UtilsLoTas.ConvertInteger(ligneRSA.Substring(52, 3));
                rsa.AgeEnJour = UtilsLoTas.ConvertInteger(ligneRSA.Substring(55, 3));

                rsa.Sexe = (ligneRSA.Substring(58, 1) == "1") ? "m" : "f";
                rsa.ModeEntree = ligneRSA.Substring(59, 1);
                rsa.Provenance = ligneRSA.Substring(60, 1);
                rsa.MoisSortie = UtilsLoTas.ConvertInteger(ligneRSA.Substring(61, 2), 13);
                rsa.AnneeSortie = UtilsLoTas.ConvertInteger(ligneRSA.Substring(63, 4), 2050);
                rsa.ModeSortie = ligneRSA.Substring(67, 1);
                rsa.Destination = ligneRSA.Substring(68, 1);

                rsa.TypeSejour = ligneRSA.Substring(69, 1).ToUpper();
                rsa.DureeSejour = UtilsLoTas.ConvertInteger(ligneRSA.Substring(70, 4));
                rsa.NbSeances = UtilsLoTas.ConvertInteger(ligneRSA.Substring(88, 2), 1);
                rsa.TopAdmissionMaisondeNaissance = ligneRSA.Substring(102, 1) == "1";
                rsa.TopRadiationPartielleAvastin = ligneRSA.Substring(103, 1) == "1";
                rsa.TopRadiationPartielleAlimta = ligneRSA.Substring(104, 1) == "1";
                rsa.TopGHSMinore = ligneRSA.Substring(106, 1) == "1";
                int nbumaut = UtilsLoTas.ConvertInteger(ligneRSA.Substring(108, 1));
                int nbum_agrege = UtilsLoTas.ConvertInteger(ligneRSA.Substring(130, 1));
                rsa.TypeDeGenerationAutomatiqueDuRSA = UtilsLoTas.ConvertInteger(ligneRSA.Substring(132, 1));
                rsa.GHSSiNonPriseEnCompteDeInnovation = ligneRSA.Substring(133, 4);
                rsa.NbSupNN1 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(161, 3));
                rsa.NbSupNN2 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(164, 3));
                rsa.NbSupNN3 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(167, 3));
                rsa.NbSupREP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(170, 3));
                rsa.LitSoinsPalliatifs = UtilsLoTas.ConvertInteger(ligneRSA.Substring(173, 1), 2);
                rsa.NSequentielRUMAyantFourniLeDP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(200, 2));
                rsa.Dp = ligneRSA.Substring(202, 6).ToUpper();
                rsa.Dr = ligneRSA.Substring(208, 6).ToUpper();
                rsa.DrOBE = (ligneRSA.Substring(208, 6).ToUpper().StartsWith("E66")) ? ligneRSA.Substring(208, 6) : "";

                int nbda = UtilsLoTas.ConvertInteger(ligneRSA.Substring(214, 4));
                rsa.NbActes = UtilsLoTas.ConvertInteger(ligneRSA.Substring(218, 5));
                rsa.ListDasOBE = (rsa.DrOBE != string.Empty) ? rsa.DrOBE + "*;" : "";
                #endregion


                int dureeCumulee = 0;

                #region Segment B
                // on verifie que le segement B a été correctement remplit contient le finess geo
                rsa.MatPrem2j = rsa.GhmGenrsa.StartsWith("14");
                rsa.SejourMultirum = rsa.NbRum > 1;
                rsa.ReaPrem2j = false;
                rsa.SiPrem2j = false;
                rsa.SpPrem2j = false;
                rsa.ScPrem2j = false;
                rsa.ZsPrem2j = false;
                rsa.ListDas = string.Empty;
                rsa.SejourAnesth = false;
                rsa.SejRcp = false;
                int decalccam = nbrum * 60 + nbum_agrege * 7 + nbumaut * 2 + nbda * 6 + decalsaut + 3;
                int decaldiag = decalsaut + nbumaut * 2 + nbum_agrege * 7 + nbrum * 60;

                // Converted to a zero-based index exactly as in ParseLigneRSADPA.
                int nSequentielRUMAyantFourniLeDP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(200, 2)) - 1;

                rsa.DpRum = string.Empty;
                for (int i = 0; i < rsa.NbRum; i++)
                {

                    // Unlike the other parse methods, each DP and DR code is followed by ";". Two
                    // units therefore give 14 characters here instead of 12.
                    rsa.DpRum = rsa.DpRum + ligneRSA.Substring(decalsaut + 14 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 6) + ";";
                    rsa.DrRum = rsa.DrRum + ligneRSA.Substring(decalsaut + 20 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 6) + ";";
                    rsa.TypeUm = rsa.TypeUm + ligneRSA.Substring(decalsaut + 40 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 4) + ";";
                    rsa.TypeUm = rsa.TypeUm + ligneRSA.Substring(decalsaut + 50 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 4) + ";";
                    if (dureeCumulee < 2 && i < 2)
                    {
                        rsa.ReaPrem2j = rsa.ReaPrem2j || rsa.TypeUm.Contains("01");
                        rsa.SiPrem2j = rsa.SiPrem2j || rsa.TypeUm.Contains("02");
                        rsa.SpPrem2j = rsa.SpPrem2j || rsa.TypeUm.Contains("08");
                        rsa.ScPrem2j = rsa.ScPrem2j || rsa.TypeUm.Contains("03");
                        rsa.ZsPrem2j = rsa.ZsPrem2j || rsa.TypeUm.Contains("07");
                    }
                    dureeCumulee = dureeCumulee + UtilsLoTas.ConvertInteger(ligneRSA.Substring(decalsaut + 36 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 4));

                    // FinessGeo is taken from the DP unit without comparing it to sFinessGeo; the
                    // comparison happens only in the final check.
                    if (i == nSequentielRUMAyantFourniLeDP)
                    {
                        // At this point TypeUm already holds the codes of units 0 to i. TypeUm1erP
                        // still tests the first unit's first code, and the "07" search covers
                        // every unit up to the DP unit; for i = 2 that is six codes, 30
                        // characters.
                        rsa.FinessGeo = ligneRSA.Substring(decalsaut + 5 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 9);

                        //Test pour le temps partiel 1er séance		
                        rsa.TypeUm1erP = (rsa.TypeUm.Substring(3, 1) == "P");

                        //Test pour l'UHCD
                        rsa.TopUHCD = rsa.TypeUm.Contains("07");
                    }
                }
                // Diagnosis and procedure handling below is the same as in ParseLigneRSA.
                for (int i = 0; i < nbda; i++)
                {
                    //inclure toutes les DAs pour la création des chainage
                    rsa.ListDas = rsa.ListDas + ligneRSA.Substring(decalsaut + nbrum * 60 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 6), 6) + ";";
                    if (ligneRSA.Substring(decalsaut + nbrum * 60 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 6), 6).ToUpper().StartsWith("E66"))
                    {
                        rsa.ListDasOBE = rsa.ListDasOBE + ligneRSA.Substring(decalsaut + nbrum * 60 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 6), 6) + ";";
                    }
                }
                for (int i = 0; i < nbda; i++)
                {
                    rsa.SejourAccouch = ligneRSA.Substring(decaldiag + (i * 6), 6).StartsWith("Z37");
                    if (rsa.SejourAccouch) break;
                }
                for (int i = 0; i < nbda; i++)
                {
                    rsa.SejourHPP = ligneRSA.Substring(decaldiag + (i * 6), 6).StartsWith("O720") || ligneRSA.Substring(decaldiag + (i * 6), 6).StartsWith("O721");
                    if (rsa.SejourHPP) break;
                }
                rsa.ListCCAM = string.Empty;
                for (int i = 0; i < rsa.NbActes; i++)
                {
                    rsa.ListCCAM = rsa.ListCCAM + ligneRSA.Substring(decalccam + i * 24, 11) + ";";
                    if (!rsa.SejourAnesth) rsa.SejourAnesth = ligneRSA.Substring(decalccam + i * 24, 11).EndsWith("4");
                    if (!rsa.SejRcp) rsa.SejRcp = listrcp.Contains(ligneRSA.Substring(decalccam + i * 24, 8).Trim());
                }
                rsa.TRS = false;
                if (rsa.ListCCAM.Contains("FELF011") || rsa.ListCCAM.Contains("FELF004") || rsa.ListCCAM.Contains("FELF001"))
                {
                    rsa.TRS = true;
                }
                rsa.IRA = false;
                if (rsa.ListCCAM.Contains("JVJF002") || rsa.ListCCAM.Contains("JVJF005") || rsa.ListCCAM.Contains("JVJB002"))
                {
                    rsa.IRA = true;
                }
                rsa.TypeActe = new List<string>();
                for (int i = 0; i < rsa.NbActes; i++)
                {
                    rsa.TypeActe.Add(ligneRSA.Substring(decalccam + i * 24, 7).ToUpper());
                }

                if (rsa.TypeActe.Contains(Tools.HFMA009))
                    rsa.ActeCCAM = Tools.HFMA009 + ";";

                if (rsa.TypeActe.Contains(Tools.HFMC007))
                    rsa.ActeCCAM += Tools.HFMC007 + ";";

                if (rsa.TypeActe.Contains(Tools.HFCA001))
                    rsa.ActeCCAM += Tools.HFCA001 + ";";

                if (rsa.TypeActe.Contains(Tools.HFCC003))
                    rsa.ActeCCAM += Tools.HFCC003 + ";";

                if (rsa.TypeActe.Contains(Tools.HFFA011))
                    rsa.ActeCCAM += Tools.HFFA011 + ";";

                if (rsa.TypeActe.Contains(Tools.HFFC018))
                    rsa.ActeCCAM += Tools.HFFC018 + ";";

                if (rsa.TypeActe.Contains(Tools.HFFA001))
                    rsa.ActeCCAM += Tools.HFFA001 + ";";

                if (rsa.TypeActe.Contains(Tools.HFFC004))
                    rsa.ActeCCAM += Tools.HFFC004 + ";";

                if (rsa.TypeActe.Contains(Tools.HGCA009))
                    rsa.ActeCCAM += Tools.HGCA009 + ";";

                if (rsa.TypeActe.Contains(Tools.HGCC027))
                    rsa.ActeCCAM += Tools.HGCC027 + ";";

                if (rsa.TypeActe.Contains(Tools.HFMA010))
                    rsa.ActeCCAM += Tools.HFMA010 + ";";

                if (rsa.TypeActe.Contains(Tools.HFMC006))
                    rsa.ActeCCAM += Tools.HFMC006 + ";";


                //Si on n'a pas encore trouver le DP en hospitalisation partielle on va le chercher dans les racines DA				
                if (!rsa.SejourHPP)
                {
                    //joint position du debut des racines DA
                    int deb_racine = decalsaut + nbumaut * 2 + nbum_agrege * 7 + 14;
                    for (int i = 0; i < nbrum; i++)
                    {
                        rsa.SejourHPP = ligneRSA.Substring(deb_racine + i * 60, 6).StartsWith("O720") || ligneRSA.Substring(deb_racine + i * 60, 6).StartsWith("O721") ||
                            ligneRSA.Substring(deb_racine + 6 + i * 60, 6).StartsWith("O720") || ligneRSA.Substring(deb_racine + 6 + i * 60, 6).StartsWith("O721");
                        if (rsa.SejourHPP) break;
                    }
                }

                #endregion

                // A DP index outside 0 to NbRum - 1 leaves FinessGeo null, so with a non-null
                // sFinessGeo the record is dropped here.
                if (rsa.FinessGeo == sFinessGeo) return rsa;
                else return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Overload with no facility filter: it returns the parsed record unless an exception
        /// occurs. FinessGeo is overwritten for every unit and ends as the last unit's facility
        /// code.
        /// </summary>
        public static Rsa224 ParseLigneRSA(string ligneRSA)
        {
            try
            {
                #region Segment A

                int decalsaut = 238;
                Rsa224 rsa = new Rsa224();

                rsa.IndexRSA = UtilsLoTas.ConvertInteger(ligneRSA.Substring(12, 10));

                rsa.GhmGenrsa = ligneRSA.Substring(41, 6).ToUpper();

                rsa.NbRum = UtilsLoTas.ConvertInteger(ligneRSA.Substring(50, 2));
                int nbrum = UtilsLoTas.ConvertInteger(ligneRSA.Substring(50, 2));
                rsa.AgeEnAnnee = UtilsLoTas.ConvertInteger(ligneRSA.Substring(52, 3));
                rsa.AgeEnJour = UtilsLoTas.ConvertInteger(ligneRSA.Substring(55, 3));

                rsa.Sexe = (ligneRSA.Substring(58, 1) == "1") ? "m" : "f";
                rsa.ModeEntree = ligneRSA.Substring(59, 1);
                rsa.Provenance = ligneRSA.Substring(60, 1);
                rsa.MoisSortie = UtilsLoTas.ConvertInteger(ligneRSA.Substring(61, 2), 13);
                rsa.AnneeSortie = UtilsLoTas.ConvertInteger(ligneRSA.Substring(63, 4), 2050);
                rsa.ModeSortie = ligneRSA.Substring(67, 1);
                rsa.Destination = ligneRSA.Substring(68, 1);

                rsa.TypeSejour = ligneRSA.Substring(69, 1).ToUpper();
                rsa.DureeSejour = UtilsLoTas.ConvertInteger(ligneRSA.Substring(70, 4));
                rsa.NbSeances = UtilsLoTas.ConvertInteger(ligneRSA.Substring(88, 2), 1);
                rsa.TopAdmissionMaisondeNaissance = ligneRSA.Substring(102, 1) == "1";
                rsa.TopRadiationPartielleAvastin = ligneRSA.Substring(103, 1) == "1";
                rsa.TopRadiationPartielleAlimta = ligneRSA.Substring(104, 1) == "1";
                rsa.TopGHSMinore = ligneRSA.Substring(106, 1) == "1";
                int nbumaut = UtilsLoTas.ConvertInteger(ligneRSA.Substring(108, 1));
                int nbum_agrege = UtilsLoTas.ConvertInteger(ligneRSA.Substring(130, 1));
                rsa.TypeDeGenerationAutomatiqueDuRSA = UtilsLoTas.ConvertInteger(ligneRSA.Substring(132, 1));
                rsa.GHSSiNonPriseEnCompteDeInnovation = ligneRSA.Substring(133, 4);
                rsa.NbSupNN1 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(161, 3));
                rsa.NbSupNN2 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(164, 3));
                rsa.NbSupNN3 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(167, 3));
                rsa.NbSupREP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(170, 3));
                rsa.LitSoinsPalliatifs = UtilsLoTas.ConvertInteger(ligneRSA.Substring(173, 1), 2);
                rsa.NSequentielRUMAyantFourniLeDP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(200, 2));
                rsa.Dp = ligneRSA.Substring(202, 6).ToUpper();
                rsa.Dr = ligneRSA.Substring(208, 6).ToUpper();
                rsa.DrOBE = (ligneRSA.Substring(208, 6).ToUpper().StartsWith("E66")) ? ligneRSA.Substring(208, 6) : "";

                int nbda = UtilsLoTas.ConvertInteger(ligneRSA.Substring(214, 4));
                rsa.NbActes = UtilsLoTas.ConvertInteger(ligneRSA.Substring(218, 5));
                rsa.ListDasOBE = (rsa.DrOBE != string.Empty) ? rsa.DrOBE + "*;" : "";
                #endregion


                int dureeCumulee = 0;

                #region Segment B
                // on verifie que le segement B a été correctement remplit contient le finess geo
                rsa.MatPrem2j = rsa.GhmGenrsa.StartsWith("14");
                rsa.SejourMultirum = rsa.NbRum > 1;
                rsa.ReaPrem2j = false;
                rsa.SiPrem2j = false;
                rsa.SpPrem2j = false;
                rsa.ScPrem2j = false;
                rsa.ZsPrem2j = false;
                rsa.ListDas = string.Empty;
                rsa.SejourAnesth = false;
                rsa.SejRcp = false;
                int decalccam = nbrum * 60 + nbum_agrege * 7 + nbumaut * 2 + nbda * 6 + decalsaut + 3;
                int decaldiag = decalsaut + nbumaut * 2 + nbum_agrege * 7 + nbrum * 60;
                rsa.DpRum = string.Empty;
                for (int i = 0; i < rsa.NbRum; i++)
                {
                    // Assigned inside the loop, so with three units the value kept comes from unit
                    // 2. With NbRum of 0 it stays null.
                    rsa.FinessGeo = ligneRSA.Substring(decalsaut + 5 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 9);
                    rsa.DpRum = rsa.DpRum + ligneRSA.Substring(decalsaut + 14 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 6);
                    rsa.DrRum = rsa.DrRum + ligneRSA.Substring(decalsaut + 20 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 6);
                    rsa.TypeUm = rsa.TypeUm + ligneRSA.Substring(decalsaut + 40 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 4) + ";";
                    rsa.TypeUm = rsa.TypeUm + ligneRSA.Substring(decalsaut + 50 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 4) + ";";
                    if (dureeCumulee < 2 && i < 2)
                    {
                        rsa.ReaPrem2j = rsa.ReaPrem2j || rsa.TypeUm.Contains("01");
                        rsa.SiPrem2j = rsa.SiPrem2j || rsa.TypeUm.Contains("02");
                        rsa.SpPrem2j = rsa.SpPrem2j || rsa.TypeUm.Contains("08");
                        rsa.ScPrem2j = rsa.ScPrem2j || rsa.TypeUm.Contains("03");
                        rsa.ZsPrem2j = rsa.ZsPrem2j || rsa.TypeUm.Contains("07");
                    }
                    dureeCumulee = dureeCumulee + UtilsLoTas.ConvertInteger(ligneRSA.Substring(decalsaut + 36 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 60), 4));
                }
                // Read after the loop from the first unit's first code. With NbRum of 0, TypeUm is
                // still null, so this call throws and the catch returns null.
                rsa.TypeUm1erP = (rsa.TypeUm.Substring(3, 1) == "P");
                // Tests only the first two characters of TypeUm, the start of unit 0's first type
                // code, rather than searching all collected codes as the other parse methods do.
                rsa.TopUHCD = rsa.TypeUm.Substring(0, 2) == "07";
                // From here on, diagnoses and procedures are handled as in the other parse
                // methods.
                for (int i = 0; i < nbda; i++)
                {
                    //inclure toutes les DAs pour la création des chainage
                    rsa.ListDas = rsa.ListDas + ligneRSA.Substring(decalsaut + nbrum * 60 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 6), 6) + ";";
                    if (ligneRSA.Substring(decalsaut + nbrum * 60 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 6), 6).ToUpper().StartsWith("E66"))
                    {
                        rsa.ListDasOBE = rsa.ListDasOBE + ligneRSA.Substring(decalsaut + nbrum * 60 + (nbum_agrege) * 7 + (nbumaut * 2) + (i * 6), 6) + ";";
                    }
                }
                for (int i = 0; i < nbda; i++)
                {
                    rsa.SejourAccouch = ligneRSA.Substring(decaldiag + (i * 6), 6).StartsWith("Z37");
                    if (rsa.SejourAccouch) break;
                }
                for (int i = 0; i < nbda; i++)
                {
                    rsa.SejourHPP = ligneRSA.Substring(decaldiag + (i * 6), 6).StartsWith("O720") || ligneRSA.Substring(decaldiag + (i * 6), 6).StartsWith("O721");
                    if (rsa.SejourHPP) break;
                }
                rsa.ListCCAM = string.Empty;
                for (int i = 0; i < rsa.NbActes; i++)
                {
                    rsa.ListCCAM = rsa.ListCCAM + ligneRSA.Substring(decalccam + i * 24, 11) + ";";
                    if (!rsa.SejourAnesth) rsa.SejourAnesth = ligneRSA.Substring(decalccam + i * 24, 11).EndsWith("4");
                    if (!rsa.SejRcp) rsa.SejRcp = listrcp.Contains(ligneRSA.Substring(decalccam + i * 24, 8).Trim());
                }
                rsa.TRS = false;
                if (rsa.ListCCAM.Contains("FELF011") || rsa.ListCCAM.Contains("FELF004") || rsa.ListCCAM.Contains("FELF001"))
                {
                    rsa.TRS = true;
                }
                rsa.IRA = false;
                if (rsa.ListCCAM.Contains("JVJF002") || rsa.ListCCAM.Contains("JVJF005") || rsa.ListCCAM.Contains("JVJB002"))
                {
                    rsa.IRA = true;
                }
                rsa.TypeActe = new List<string>();
                for (int i = 0; i < rsa.NbActes; i++)
                {
                    rsa.TypeActe.Add(ligneRSA.Substring(decalccam + i * 24, 7).ToUpper());
                }

                if (rsa.TypeActe.Contains(Tools.HFMA009))
                    rsa.ActeCCAM = Tools.HFMA009 + ";";

                if (rsa.TypeActe.Contains(Tools.HFMC007))
                    rsa.ActeCCAM += Tools.HFMC007 + ";";

                if (rsa.TypeActe.Contains(Tools.HFCA001))
                    rsa.ActeCCAM += Tools.HFCA001 + ";";

                if (rsa.TypeActe.Contains(Tools.HFCC003))
                    rsa.ActeCCAM += Tools.HFCC003 + ";";

                if (rsa.TypeActe.Contains(Tools.HFFA011))
                    rsa.ActeCCAM += Tools.HFFA011 + ";";

                if (rsa.TypeActe.Contains(Tools.HFFC018))
                    rsa.ActeCCAM += Tools.HFFC018 + ";";

                if (rsa.TypeActe.Contains(Tools.HFFA001))
                    rsa.ActeCCAM += Tools.HFFA001 + ";";

                if (rsa.TypeActe.Contains(Tools.HFFC004))
                    rsa.ActeCCAM += Tools.HFFC004 + ";";

                if (rsa.TypeActe.Contains(Tools.HGCA009))
                    rsa.ActeCCAM += Tools.HGCA009 + ";";

                if (rsa.TypeActe.Contains(Tools.HGCC027))
                    rsa.ActeCCAM += Tools.HGCC027 + ";";

                if (rsa.TypeActe.Contains(Tools.HFMA010))
                    rsa.ActeCCAM += Tools.HFMA010 + ";";

                if (rsa.TypeActe.Contains(Tools.HFMC006))
                    rsa.ActeCCAM += Tools.HFMC006 + ";";


                //Si on n'a pas encore trouver le DP en hospitalisation partielle on va le chercher dans les racines DA				
                if (!rsa.SejourHPP)
                {
                    //joint position du debut des racines DA
                    int deb_racine = decalsaut + nbumaut * 2 + nbum_agrege * 7 + 14;
                    for (int i = 0; i < nbrum; i++)
                    {
                        rsa.SejourHPP = ligneRSA.Substring(deb_racine + i * 60, 6).StartsWith("O720") || ligneRSA.Substring(deb_racine + i * 60, 6).StartsWith("O721") ||
                            ligneRSA.Substring(deb_racine + 6 + i * 60, 6).StartsWith("O720") || ligneRSA.Substring(deb_racine + 6 + i * 60, 6).StartsWith("O721");
                        if (rsa.SejourHPP) break;
                    }
                }

                #endregion
                // No facility comparison here; the caller receives the record for any line that
                // parses.
                return rsa;
            }
            catch
            {
                // Since this overload never filters, null here means only that the line could not
                // be parsed.
                return null;
            }
        }


        #endregion

        /// <summary>
        /// Linear scan: true when any element of listeRSA has the same IndexRSA as this record, and
        /// false for an empty list. listeRSA must not be null, because Exists is called on it
        /// directly.
        /// </summary>
        public bool VerifRsaDansList(List<Rsa224> listeRSA)
        {
            return (listeRSA.Exists(o => (o.IndexRSA == this.IndexRSA)));

        }
    }
}
