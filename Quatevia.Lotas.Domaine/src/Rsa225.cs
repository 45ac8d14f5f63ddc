/*
 * Parses one fixed-width RSA line into an Rsa225 object and derives flags from its codes. Every
 * parser reads the stay-level fields at fixed header offsets. It then uses three header counts to
 * find the unit blocks, secondary diagnoses and procedures that follow the 238-character header.
 * The four static parsers share these steps but differ in which units they read and how they pick
 * and filter FinessGeo. The filtering versions return null unless FinessGeo equals the given code,
 * and every version returns null when a step throws. VerifRsaDansList checks an already parsed
 * object against a list by IndexRSA.
 */
using QUATEVIA.UtilsLoTas;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Quatevia.Lotas.Domaine
{
    /// <summary>
    /// Holds the fields of one RSA line. The static parsers below create and fill each instance,
    /// and VerifRsaDansList is the only instance method.
    /// </summary>
    public class Rsa225
    {
        /// <summary>
        /// Semicolon-separated 8-character codes, searched with string.Contains for the trimmed
        /// first 8 characters of each procedure. The search runs on this whole string, so a trimmed
        /// value also counts as found when it appears inside an entry or across a separator.
        /// Repeated entries change nothing.
        /// </summary>
        private const string listrcp = "AANL0010;AANL0020;AGMP0010;AZNL0010;BHNL0012;EDLL0010;EDLL0020;FENL0010;JGNL0010;JGNL0010;JKNL0010;JKNL0010;JKNL0020;JKNL0030;JKNL0030;JKNL0040;JKNL0040;JKNL0050;JKNL0050;JKNL0060;JLNL0010;JLNL0010;JLNL0021;JLNL0022;JLNL0030;JLNL0030;JLNL0040;JLNL0040;JLNL0050;JLNL0050;JLNL0060;JLNL0070;JLNL0081;JLNL0082;KCNL0010;KCNL0020;KCNL0030;KCNL0040;PANL0010;PBLL0010;QZMP0030;QZNL0010;ZANL0010;ZZMK0010;ZZMK0020;ZZMK0080;ZZMK0110;ZZMK0130;ZZMK0140;ZZMK0160;ZZMK0170;ZZMK0180;ZZMK0190;ZZMK0200;ZZMK0220;ZZMK0240;ZZMK0250;ZZMK0260;ZZMK0270;ZZMK0280;ZZMK9000;ZZMN0010;ZZMN0030;ZZMN0040;ZZMP0010;ZZMP0060;ZZMP0080;ZZMP0100;ZZMP0110;ZZMP0122;ZZMP0130;ZZMP0160;ZZMP0180;ZZMP9000;ZZNL0010;ZZNL0010;ZZNL0020;ZZNL0030;ZZNL0040;ZZNL0050;ZZNL0050;ZZNL0060;ZZNL0060;ZZNL0070;ZZNL0070;ZZNL0080;ZZNL0090;ZZNL0090;ZZNL0100;ZZNL0100;ZZNL0110;ZZNL0120;ZZNL0120;ZZNL0130;ZZNL0130;ZZNL0140;ZZNL0150;ZZNL0160;ZZNL0170;ZZNL0170;ZZNL0180;ZZNL0191;ZZNL0192;ZZNL0450;ZZNL0460;ZZNL0470;ZZNL0480;ZZNL0490;ZZNL0500;ZZNL0510;ZZNL0520;ZZNL0530;ZZNL0540;ZZNL0550;ZZNL0580;ZZNL0590;ZZNL0600;ZZNL0610;ZZNL0620;ZZNL0630;ZZNL0640;ZZNL0650;ZZNL0660;ZZNL9000;ZZNL9020;ZZNL9030;ZZNL9040;ZZNL9050;ZZNL9060";

        public string DateSortie { get; set; }
        public string DateEntree { get; set; }
        public string NumeroRSS { get; set; }
        public string NumeroAdministratif { get; set; }
        public int NTas { get; set; }

        /// <summary>
        /// Read from the 10 characters at offset 12. VerifRsaDansList uses it as the only key when
        /// comparing parsed lines.
        /// </summary>
        public int IndexRSA { get; set; }

        /// <summary>
        /// Six characters at offset 41, uppercased before storage. MatPrem2j is true when this
        /// value starts with "14".
        /// </summary>
        public string GhmGenrsa { get; set; }

        /// <summary>
        /// Nine characters at offset 5 of a unit block. Which unit supplies it depends on the
        /// parser. It stays null when the parser assigns it from no unit, and the filtering parsers
        /// then return null unless sFinessGeo is null too.
        /// </summary>
        public string FinessGeo { get; set; }

        /// <summary>
        /// Three characters at offset 52. AgeEnJour comes from the next three characters, at offset
        /// 55.
        /// </summary>
        public int AgeEnAnnee { get; set; }

        public int AgeEnJour { get; set; }

        /// <summary>
        /// Two characters at offset 61, passed to UtilsLoTas.ConvertInteger with 13 as its second
        /// argument. AnneeSortie takes four characters at offset 63 with 2050.
        /// </summary>
        public int MoisSortie { get; set; }

        public int AnneeSortie { get; set; }

        public string ModeEntree { get; set; }

        public string Provenance { get; set; }

        /// <summary>
        /// One character at offset 67, stored as read. The Dc getter derives its value from this
        /// field.
        /// </summary>
        public string ModeSortie { get; set; }

        public string TypeSejour { get; set; }

        /// <summary>
        /// Four characters at offset 70 of the header. It is distinct from the per-unit durations
        /// that the parsers sum in dureeCumulee.
        /// </summary>
        public int DureeSejour { get; set; }

        /// <summary>
        /// Six characters at offset 202, uppercased. The per-unit principal diagnoses are collected
        /// separately in DpRum.
        /// </summary>
        public string Dp { get; set; }

        /// <summary>
        /// Five characters at offset 218. It bounds the procedure loops, and each procedure
        /// occupies a 24-character block.
        /// </summary>
        public int NbActes { get; set; }

        /// <summary>
        /// "m" only when the character at offset 58 is exactly "1". Any other character, a blank
        /// included, gives "f".
        /// </summary>
        public string Sexe { get; set; }

        /// <summary>
        /// True when NbRum is above 1, so a one-unit line and a line whose unit count reads as 0
        /// both give false.
        /// </summary>
        public bool SejourMultirum { get; set; }

        public string Destination { get; set; }

        /// <summary>
        /// last rum mode sortie
        /// </summary>
        private bool _dc = false;
        /// <summary>
        /// The getter recomputes _dc from ModeSortie on every read, so a value given to the setter
        /// is replaced at the next read. Dc is true only when ModeSortie is exactly "9".
        /// </summary>
        public bool Dc
        {
            get
            {
                _dc = (ModeSortie == "9");
                return _dc;
            }
            set
            {
                _dc = value;
            }
        }
        private string _ListCCAM;
        /// <summary>
        /// Every parser starts this at an empty string and then appends the first 11 characters of
        /// each procedure, each followed by ";". After a successful parse it is therefore never
        /// null, and it is empty when NbActes is 0.
        /// </summary>
        public string ListCCAM
        {
            get
            {
                return _ListCCAM;
            }
            set
            {
                _ListCCAM = value;
            }
        }

        public string ActiviteMco { get; set; }


        /// <summary>
        /// Set from GhmGenrsa starting with "14". Unlike the other *Prem2j flags, it does not
        /// depend on the unit durations.
        /// </summary>
        public bool MatPrem2j { get; set; }

        /// <summary>
        /// ReaPrem2j, SiPrem2j, SpPrem2j, ScPrem2j and ZsPrem2j are set only while reading the
        /// first two units, and only while the durations of the units already read add up to less
        /// than 2. Each flag is ORed, so once true it stays true.
        /// </summary>
        public bool ReaPrem2j { get; set; }

        public bool SiPrem2j { get; set; }

        public bool SpPrem2j { get; set; }

        public bool ScPrem2j { get; set; }

        public bool ZsPrem2j { get; set; }

        public string TypeTas { get; set; }

        /// <summary>
        /// Six characters at offset 208, uppercased. DrOBE looks at the same field.
        /// </summary>
        public string Dr { get; set; }

        /// <summary>
        /// The field at offset 208 exactly as read, not uppercased, when its uppercase form starts
        /// with "E66". Otherwise it is an empty string, never null, after a parse.
        /// </summary>
        public string DrOBE { get; set; }


        /// <summary>
        /// NbSupNN1, NbSupNN2, NbSupNN3 and NbSupREP are three-character counts read at offsets
        /// 161, 164, 167 and 170.
        /// </summary>
        public int NbSupNN1 { get; set; }

        public int NbSupNN2 { get; set; }

        public int NbSupNN3 { get; set; }

        public int NbSupREP { get; set; }



        /// <summary>
        /// Derived from a search for "07" in TypeUm, with a rule that differs per parser. It stays
        /// false when the parser reads no unit that passes its test.
        /// </summary>
        public bool TopUHCD { get; set; }

        /// <summary>
        /// One character at offset 173, passed to ConvertInteger with 2 as its second argument.
        /// </summary>
        public int LitSoinsPalliatifs { get; set; }

        /// <summary>
        /// True when any secondary diagnosis starts with "Z37". The test is case-sensitive because
        /// the diagnosis fields are not uppercased, unlike Dp.
        /// </summary>
        public bool SejourAccouch { get; set; }

        /// <summary>
        /// True when a secondary diagnosis, or the principal or related diagnosis of any unit,
        /// starts with "O720" or "O721". The secondary diagnoses are checked first.
        /// </summary>
        public bool SejourHPP { get; set; }

        /// <summary>
        /// True when the first 11 characters of any procedure block end with "4".
        /// </summary>
        public bool SejourAnesth { get; set; }

        /// <summary>
        /// True when the trimmed first 8 characters of any procedure are found in listrcp.
        /// </summary>
        public bool SejRcp { get; set; }

        public string NumSej { get; set; }

        /// <summary>
        /// Two characters at offset 50. The unit loops run this many times, and each unit block is
        /// 60 characters long.
        /// </summary>
        public int NbRum { get; set; }

        public int NbSeances { get; set; }

        /// <summary>
        /// Accumulates two 4-character fields from each unit read, each followed by ";". One unit
        /// therefore adds 10 characters, for example "AAAA;BBBB;". It starts null, and C# string
        /// concatenation treats null as empty.
        /// </summary>
        public string TypeUm { get; set; }

        /// <summary>
        /// True when character 3 of TypeUm is "P". That character is the last one of the first
        /// 4-character field of the first unit appended.
        /// </summary>
        public bool TypeUm1erP { get; set; }

        /// <summary>
        /// Per-unit principal diagnoses, 6 characters each. ParseLigneRSA, ParseLigneRSADPA and the
        /// single-argument ParseLigneRSA join them with no separator. ParseLigneRSA_ATBIR_PCC adds
        /// ";" after each.
        /// </summary>
        public string DpRum { get; set; }

        private bool _trs = false;
        /// <summary>
        /// Set by the parsers when ListCCAM contains FELF011, FELF004 or FELF001 anywhere,
        /// including inside any 11-character procedure piece.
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
        private bool _ira = false;
        /// <summary>
        /// Set by the parsers when ListCCAM contains JVJF002, JVJF005 or JVJB002, with the same
        /// substring search as TRS.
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
        /// Every secondary diagnosis as read, 6 characters each, followed by ";". It stays empty
        /// when nbda is 0.
        /// </summary>
        public string ListDas { get; set; }

        /// <summary>
        /// Starts with DrOBE followed by "*;" when DrOBE is not empty, so the "*" marks the entry
        /// taken from Dr. Each secondary diagnosis starting with "E66" after uppercasing is then
        /// appended as read, with ";".
        /// </summary>
        public string ListDasOBE { get; set; }

        /// <summary>
        /// Per-unit related diagnoses, 6 characters each. It starts null, and C# string
        /// concatenation treats null as empty, so the first unit simply supplies the first 6
        /// characters.
        /// </summary>
        public string DrRum { get; set; }
        /// <summary>
        /// Admission à la maison de naissance,
        /// true = patient admis suite à sortie maison de naissance
        /// false = patient admis par une autre source d’admission 
        /// </summary>
        public bool TopAdmissionMaisondeNaissance { get;  set; }

        /// <summary>
        /// bool : Radiation partielle Avastin
        /// </summary>
        public bool TopRadiationPartielleAvastin { get;  set; }

        /// <summary>
        /// bool : Radiation partielle Alimta
        /// </summary>
        public bool TopRadiationPartielleAlimta { get;  set; }

        /// <summary>
        /// bool : GHS minoré
        /// </summary>
        public bool TopGHSMinore { get;  set; }
         
        /// <summary>
        /// Int : type de génération automatique du RSA
        /// </summary>
        public int TypeDeGenerationAutomatiqueDuRSA { get;  set; }

        /// <summary>
        /// string GHS si non pris en compte d innovation
        /// </summary>
        public string GHSSiNonPriseEnCompteDeInnovation { get;  set; }

        /// <summary>
        /// Nombre d'IVG antérieures retrouvées dans le RSA si le patient est en âge de procréer (fpc)
        /// </summary>
        public int NombreIVGAnterieures { get;  set; }

        /// <summary>
        /// Année de la dernière IVG (fpc)
        /// </summary>
        public int AnneeIVGPrécédente { get;  set; }

        /// <summary>
        /// Two characters at offset 200. ParseLigneRSADPA and ParseLigneRSA_ATBIR_PCC subtract 1 to
        /// get a zero-based unit index, so a value of 1 selects the first unit.
        /// </summary>
        public int NSequentielRUMAyantFourniLeDP { get; set; }

        /// <summary>
        /// liste des actes codes ccam dans la chainne
        /// </summary>
        public string ActeCCAM { get; set; }

        /// <summary>
        /// Uppercased first 7 characters of each procedure, in line order with duplicates kept.
        /// ActeCCAM is built from exact matches against this list.
        /// </summary>
        public List<string> TypeActe { get; set; }

        /// <summary>
        /// Parse complet d'une chainne rsa
        /// </summary>
        public static Rsa225 ParseLigneRSA(string sFinessGeo, string ligneRSA)
        {
            // Any exception ends in the catch and returns null. An example is
            // ArgumentOutOfRangeException from Substring when the line is shorter than the offsets
            // its own counts describe. Callers cannot tell that null apart from a line rejected by
            // the FinessGeo filter.
            try
            {
                // Fixed header length. The variable part of the line starts here: nbum_agrege blocks
                // of 7 characters, then nbumaut blocks of 2, then nbrum unit blocks of 60, then nbda
                // diagnoses of 6, then procedures of 24.
                int idecData = 238;
                Rsa225 obj = new Rsa225();
                obj.IndexRSA = UtilsLoTas.ConvertInteger(ligneRSA.Substring(12, 10));
                obj.GhmGenrsa = ligneRSA.Substring(41, 6).ToUpper();
                obj.NbRum = UtilsLoTas.ConvertInteger(ligneRSA.Substring(50, 2));
                // nbrum repeats NbRum as a local for the offset arithmetic. Both come from the
                // same two characters, so they always agree.
                int nbrum = UtilsLoTas.ConvertInteger(ligneRSA.Substring(50, 2));
                obj.AgeEnAnnee = UtilsLoTas.ConvertInteger(ligneRSA.Substring(52, 3));  //5227 Ajout
                obj.AgeEnJour = UtilsLoTas.ConvertInteger(ligneRSA.Substring(55, 3));   //5228 Ajout
                obj.Sexe = ligneRSA.Substring(58, 1) == "1" ? "m" : "f";                //5229 Ajout
                obj.ModeEntree = ligneRSA.Substring(59, 1);
                obj.Provenance = ligneRSA.Substring(60, 1);                             //5230 Ajout

                obj.MoisSortie = UtilsLoTas.ConvertInteger(ligneRSA.Substring(61, 2), 13);  //5231 Ajout
                obj.AnneeSortie = UtilsLoTas.ConvertInteger(ligneRSA.Substring(63, 4), 2050);
                obj.ModeSortie = ligneRSA.Substring(67, 1);
                obj.Destination = ligneRSA.Substring(68, 1);               //5234 Ajout
                obj.TypeSejour = ligneRSA.Substring(69, 1).ToUpper();
                obj.DureeSejour = UtilsLoTas.ConvertInteger(ligneRSA.Substring(70, 4));
                obj.NbSeances = UtilsLoTas.ConvertInteger(ligneRSA.Substring(88, 2), 1);

                // Each top flag is true only when its character is exactly "1". A blank or any
                // other character gives false.
                obj.TopAdmissionMaisondeNaissance = ligneRSA.Substring(102, 1) == "1";  //5239 Ajout
                obj.TopRadiationPartielleAvastin = ligneRSA.Substring(103, 1) == "1";//Radiation partielle Avastin 5240
                obj.TopRadiationPartielleAlimta = ligneRSA.Substring(104, 1) == "1";//Radiation partielle Alimta
                obj.TopGHSMinore = ligneRSA.Substring(106, 1) == "1";//GHS minoré

                // nbumaut and nbum_agrege are one-digit counts. They shift every later offset, so
                // they must be read before any variable-part offset is computed.
                int nbumaut = UtilsLoTas.ConvertInteger(ligneRSA.Substring(108, 1));
                int nbum_agrege = UtilsLoTas.ConvertInteger(ligneRSA.Substring(130, 1));
                obj.TypeDeGenerationAutomatiqueDuRSA = UtilsLoTas.ConvertInteger(ligneRSA.Substring(132, 1));    //type de génération automatique du RSA
                obj.GHSSiNonPriseEnCompteDeInnovation = ligneRSA.Substring(133, 4); //GHS si non pris en compte d'innovation

                obj.NbSupNN1 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(161, 3));
                obj.NbSupNN2 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(164, 3));
                obj.NbSupNN3 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(167, 3));
                obj.NbSupREP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(170, 3));
                obj.LitSoinsPalliatifs = UtilsLoTas.ConvertInteger(ligneRSA.Substring(173, 1), 2);


                obj.NSequentielRUMAyantFourniLeDP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(200, 2));
                obj.Dp = ligneRSA.Substring(202, 6).ToUpper();
                obj.Dr = ligneRSA.Substring(208, 6).ToUpper();
                // The E66 test uses the uppercased field, but the value stored is the field as
                // read.
                obj.DrOBE = (ligneRSA.Substring(208, 6).ToUpper().StartsWith("E66") ? ligneRSA.Substring(208, 6) : "");
                // nbda is read from four characters and NbActes from five. Together with the unit
                // counts, they fix where the secondary diagnoses and the procedures lie.
                int nbda = UtilsLoTas.ConvertInteger(ligneRSA.Substring(214, 4));
                obj.NbActes = UtilsLoTas.ConvertInteger(ligneRSA.Substring(218, 5));
                // Built here so that the secondary-diagnosis loop below can append to it. Without
                // a matching Dr, it starts as an empty string.
                obj.ListDasOBE = (obj.DrOBE != string.Empty) ? (obj.DrOBE + "*;"): "";
                // Sum of the durations of the units already processed. The first-two-days flags
                // are updated only while it is below 2.
                int dureeCumulee = 0;
                obj.MatPrem2j = obj.GhmGenrsa.StartsWith("14");
                obj.SejourMultirum = obj.NbRum > 1;
                // These flags and ListDas are reset before the loops, because the loops only OR
                // into the flags and append to ListDas.
                obj.ReaPrem2j = false;
                obj.SiPrem2j = false;
                obj.SpPrem2j = false;
                obj.ScPrem2j = false;
                obj.ZsPrem2j = false;
                obj.ListDas = string.Empty;
                obj.SejourAnesth = false;
                obj.SejRcp = false;


                // Procedures start 3 characters after the last diagnosis. Example: nbrum=2,
                // nbum_agrege=1, nbumaut=0, nbda=3 gives 120+7+0+18+238+3 = 386.
                int actesdeb = ((((nbrum * 60) + (nbum_agrege * 7)) + (nbumaut * 2)) + (nbda * 6)) + idecData + 3;   //Adapté si 1 seul DA

                // Start of the secondary diagnoses: the header, the 7- and 2-character blocks,
                // then nbrum units of 60 characters. With the numbers of the actesdeb example it
                // is 238+0+7+120 = 365. Procedures then begin nbda*6 + 3 characters later.
                int dadeb = (idecData + (nbumaut * 2) + (nbum_agrege * 7) + (nbrum * 60));
                obj.DpRum = string.Empty;
                // Each unit block starts at idecData + nbum_agrege*7 + nbumaut*2 + i*60. Example:
                // nbum_agrege=1, nbumaut=0 and i=1 give 238+7+0+60 = 305. The unit's principal
                // diagnosis is then at 319, its related one at 325, its duration at 341 and its
                // two type fields at 345 and 355.
                for (int i = 0; i < obj.NbRum; i++)
                {
                    // No separator is added, so two units give a 12-character DpRum. A consumer
                    // must split it in fixed 6-character steps.
                    obj.DpRum += ligneRSA.Substring(idecData + 14 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 6);                    
                    obj.DrRum += ligneRSA.Substring(idecData + 20 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 6);
                    // Both 4-character type fields of the unit go into TypeUm. The first one of
                    // the first unit drives TypeUm1erP.
                    obj.TypeUm += ligneRSA.Substring(idecData + 40 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 4) + ";";
                    obj.TypeUm += ligneRSA.Substring(idecData + 50 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 4) + ";";

                    // dureeCumulee is added only after this test, so the first unit is always
                    // tested. The second unit is tested only when the first unit's duration is 0
                    // or 1; a first unit of 3 skips it. Contains runs over the whole accumulated
                    // TypeUm, so codes from earlier units still count.
                    if (dureeCumulee < 2)
                    {
                        if (i < 2)
                        {
                            obj.ReaPrem2j = (obj.ReaPrem2j || obj.TypeUm.Contains("01"));
                            obj.SiPrem2j = (obj.SiPrem2j || obj.TypeUm.Contains("02"));
                            obj.SpPrem2j = (obj.SpPrem2j || obj.TypeUm.Contains("08"));
                            obj.ScPrem2j = (obj.ScPrem2j || obj.TypeUm.Contains("03"));
                            obj.ZsPrem2j = (obj.ZsPrem2j || obj.TypeUm.Contains("07"));
                        }
                    }
                    // Four characters at unit offset 36, summed so the next unit's test sees the
                    // total of all earlier units.
                    dureeCumulee += UtilsLoTas.ConvertInteger(ligneRSA.Substring((idecData + 36 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60)), 4));

                    // Only the first unit is compared with sFinessGeo. When it differs, FinessGeo
                    // stays null and TopUHCD and TypeUm1erP stay false. The final check then
                    // rejects the line, even if a later unit carries the wanted code.
                    if ((i == 0) && (ligneRSA.Substring(idecData + 5 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 9) == sFinessGeo))
                    {
                        obj.FinessGeo = ligneRSA.Substring(idecData + 5 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 9);
                        // At i == 0, TypeUm holds only this unit's 10 characters. Index 3 is
                        // therefore the last character of its first type field.
                        obj.TypeUm1erP = obj.TypeUm.Substring(3, 1) == "P";
                        // True when "07" appears in either type field of the first unit, or across
                        // their separator.
                        obj.TopUHCD = obj.TypeUm.Contains("07");
                    }
                }

                // The offset used below equals dadeb + i*6, so each secondary diagnosis is a
                // consecutive 6-character field after the last unit block.
                for (int i = 0; i < nbda; i++)
                {
                    obj.ListDas += ligneRSA.Substring((idecData + (nbrum * 60) + (nbum_agrege * 7) + (nbumaut * 2) + (i * 6)), 6) + ";";

                    // The prefix test uppercases, but the appended value is kept as read, matching
                    // how DrOBE is stored.
                    if (ligneRSA.Substring((idecData + (nbrum * 60) + (nbum_agrege * 7) + (nbumaut * 2) + (i * 6)), 6).ToUpper().StartsWith("E66"))
                    {
                        obj.ListDasOBE += ligneRSA.Substring((idecData + (nbrum * 60) + (nbum_agrege * 7) + (nbumaut * 2) + (i * 6)), 6) + ";";
                    }
                }

                // Each pass overwrites the flag and the loop stops at the first "Z37" match. After
                // the loop, the flag is therefore true only if some diagnosis matched. When nbda
                // is 0, the loop does not run and the flag keeps the default false of a new
                // object.
                for (int i = 0; i < nbda; i++)
                {
                    obj.SejourAccouch = ligneRSA.Substring((dadeb + (i * 6)), 6).StartsWith("Z37");

                    if (obj.SejourAccouch)
                    {
                        break;
                    }
                }
                // Same first-match pattern for "O720" and "O721". A false result here triggers the
                // unit-level check further down.
                for (int i = 0; i < nbda; i++)
                {
                    obj.SejourHPP = ligneRSA.Substring((dadeb + (i * 6)), 6).StartsWith("O720") || ligneRSA.Substring((dadeb + (i * 6)), 6).StartsWith("O721");

                    if (obj.SejourHPP)
                    {
                        break;
                    }
                }

                obj.ListCCAM = string.Empty;
                // Each procedure block is 24 characters from actesdeb. The loop reads the first 11
                // characters for ListCCAM and the "4" test, and the first 8 for the listrcp
                // search. With actesdeb at 386, the second procedure starts at 410.
                for (int i = 0; i < obj.NbActes; i++)
                {
                    obj.ListCCAM += ligneRSA.Substring((actesdeb + (i * 24)), 11) + ";";

                    // Once a match sets the flag, later procedures skip this test. Only the first
                    // 11 characters are examined, not the whole 24-character block.
                    if (obj.SejourAnesth == false && ligneRSA.Substring((actesdeb + (i * 24)), 11).EndsWith("4"))
                    {
                        obj.SejourAnesth = true;
                    }

                    // Trim drops surrounding blanks, so a code shorter than 8 characters is
                    // searched without padding. As with every listrcp search, a match inside an
                    // entry also counts.
                    if (obj.SejRcp == false && listrcp.Contains(ligneRSA.Substring((actesdeb + (i * 24)), 8).Trim()))
                    {
                        obj.SejRcp = true;
                    }
                }
                // Contains searches the joined ListCCAM string, so a code counts wherever it sits
                // within an 11-character piece.
                obj.TRS = false;
                if (obj.ListCCAM.Contains("FELF011") || obj.ListCCAM.Contains("FELF004") || obj.ListCCAM.Contains("FELF001"))
                {
                    obj.TRS = true;
                }

                obj.IRA = false;
                if (obj.ListCCAM.Contains("JVJF002") || obj.ListCCAM.Contains("JVJF005") || obj.ListCCAM.Contains("JVJB002"))
                {
                    obj.IRA = true;
                }

                // Rebuilt from the procedure blocks in a separate loop, with the first 7
                // characters uppercased. ListCCAM keeps 11 characters in their original case.
                obj.TypeActe = new List<string>();

                for (int i = 0; i < obj.NbActes; i++)
                {
                    obj.TypeActe.Add(ligneRSA.Substring((actesdeb + (i * 24)), 7).ToUpper());
                }

                // Each Tools constant found in TypeActe by exact equality is appended once,
                // followed by ";". The order is that of these tests, whatever the constant's count
                // or position in the line. If none matches, ActeCCAM stays null. The first test
                // assigns rather than appends, which gives the same result on this new object.
                if (obj.TypeActe.Contains(Tools.HFMA009))
                {
                    obj.ActeCCAM = Tools.HFMA009 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFMC007))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFMC007 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFCA001))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFCA001 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFCC003))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFCC003 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFFA011))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFFA011 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFFC018))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFFC018 + ";";

                }

                if (obj.TypeActe.Contains(Tools.HFFA001))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFFA001 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFFC004))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFFC004 + ";";

                }

                if (obj.TypeActe.Contains(Tools.HGCA009))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HGCA009 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HGCC027))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HGCC027 + ";";

                }

                // The test order sets the output order. A line holding the Tools.HFMC006 value
                // before the Tools.HFMA009 value still yields the HFMA009 value first in ActeCCAM.
                if (obj.TypeActe.Contains(Tools.HFMA010))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFMA010 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFMC006))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFMC006 + ";";

                }


                // When no secondary diagnosis matched, the principal and related diagnoses of
                // every unit are also checked. deb_racine points at the principal diagnosis, and
                // deb_racine+6 at the related one.
                if (!obj.SejourHPP)
                {
                    // For nbumaut=0 and nbum_agrege=1, this is 238+0+7+14 = 259, the first unit's
                    // principal diagnosis. The related diagnosis is at 265, and each further unit
                    // adds 60.
                    int deb_racine = idecData + (nbumaut * 2) + (nbum_agrege * 7) + 14;

                    for (int i = 0; i < nbrum; i++)
                    {
                        // Each unit's two diagnosis fields are tested and the loop stops at the
                        // first unit that matches. Otherwise the flag is left false by the last
                        // unit.
                        obj.SejourHPP = ( ligneRSA.Substring((deb_racine + (i * 60)), 6).StartsWith("O720") || ligneRSA.Substring((deb_racine + (i * 60)), 6).StartsWith("O721") || ligneRSA.Substring((deb_racine + 6 + (i * 60)), 6).StartsWith("O720") || ligneRSA.Substring((deb_racine + 6 + (i * 60)), 6).StartsWith("O721"));
                        if (obj.SejourHPP)
                        {
                            break;
                        }

                    }
                }


                // FinessGeo is set only when the first unit matched, so the object comes back only
                // in that case. If sFinessGeo is null and the first unit did not match, null ==
                // null holds and the object is returned.
                if (obj.FinessGeo == sFinessGeo)
                {
                    return obj;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Parses the header, secondary diagnoses and procedures as ParseLigneRSA does. It reads
        /// unit fields only from the unit named by NSequentielRUMAyantFourniLeDP, and only when
        /// that unit's FinessGeo equals sFinessGeo. The object is returned only in that case, or
        /// null on any exception.
        /// </summary>
        public static Rsa225 ParseLigneRSADPA(string sFinessGeo, string ligneRSA)
        {
            try
            {
                int idecData = 238;
                Rsa225 obj = new Rsa225();
                obj.IndexRSA = UtilsLoTas.ConvertInteger(ligneRSA.Substring(12, 10));
                obj.GhmGenrsa = ligneRSA.Substring(41, 6).ToUpper();
                obj.NbRum = UtilsLoTas.ConvertInteger(ligneRSA.Substring(50, 2));
                int nbrum = UtilsLoTas.ConvertInteger(ligneRSA.Substring(50, 2));
                obj.AgeEnAnnee = UtilsLoTas.ConvertInteger(ligneRSA.Substring(52, 3));  //5227 Ajout
                obj.AgeEnJour = UtilsLoTas.ConvertInteger(ligneRSA.Substring(55, 3));   //5228 Ajout
                obj.Sexe = ligneRSA.Substring(58, 1) == "1" ? "m" : "f";                //5229 Ajout
                obj.ModeEntree = ligneRSA.Substring(59, 1);
                obj.Provenance = ligneRSA.Substring(60, 1);                             //5230 Ajout

                obj.MoisSortie = UtilsLoTas.ConvertInteger(ligneRSA.Substring(61, 2), 13);  //5231 Ajout
                obj.AnneeSortie = UtilsLoTas.ConvertInteger(ligneRSA.Substring(63, 4), 2050);
                obj.ModeSortie = ligneRSA.Substring(67, 1);
                obj.Destination = ligneRSA.Substring(68, 1);               //5234 Ajout
                obj.TypeSejour = ligneRSA.Substring(69, 1).ToUpper();
                obj.DureeSejour = UtilsLoTas.ConvertInteger(ligneRSA.Substring(70, 4));
                obj.NbSeances = UtilsLoTas.ConvertInteger(ligneRSA.Substring(88, 2), 1);

                obj.TopAdmissionMaisondeNaissance = ligneRSA.Substring(102, 1) == "1";  //5239 Ajout
                obj.TopRadiationPartielleAvastin = ligneRSA.Substring(103, 1) == "1";//Radiation partielle Avastin 5240
                obj.TopRadiationPartielleAlimta = ligneRSA.Substring(104, 1) == "1";//Radiation partielle Alimta
                obj.TopGHSMinore = ligneRSA.Substring(106, 1) == "1";

                int nbumaut = UtilsLoTas.ConvertInteger(ligneRSA.Substring(108, 1));
                int nbum_agrege = UtilsLoTas.ConvertInteger(ligneRSA.Substring(130, 1));
                obj.TypeDeGenerationAutomatiqueDuRSA = UtilsLoTas.ConvertInteger(ligneRSA.Substring(132, 1));    //type de génération automatique du RSA
                obj.GHSSiNonPriseEnCompteDeInnovation = ligneRSA.Substring(133, 4); //GHS si non pris en compte d'innovation

                obj.NbSupNN1 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(161, 3));
                obj.NbSupNN2 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(164, 3));
                obj.NbSupNN3 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(167, 3));
                obj.NbSupREP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(170, 3));
                obj.LitSoinsPalliatifs = UtilsLoTas.ConvertInteger(ligneRSA.Substring(173, 1), 2);


                obj.NSequentielRUMAyantFourniLeDP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(200, 2));
                obj.Dp = ligneRSA.Substring(202, 6).ToUpper();
                obj.Dr = ligneRSA.Substring(208, 6).ToUpper();
                obj.DrOBE = (ligneRSA.Substring(208, 6).ToUpper().StartsWith("E66") ? ligneRSA.Substring(208, 6) : "");
                int nbda = UtilsLoTas.ConvertInteger(ligneRSA.Substring(214, 4));
                obj.NbActes = UtilsLoTas.ConvertInteger(ligneRSA.Substring(218, 5));
                obj.ListDasOBE = (obj.DrOBE != string.Empty) ? (obj.DrOBE + "*;") : "";
                int dureeCumulee = 0;
                obj.MatPrem2j = obj.GhmGenrsa.StartsWith("14");
                obj.SejourMultirum = obj.NbRum > 1;
                obj.ReaPrem2j = false;
                obj.SiPrem2j = false;
                obj.SpPrem2j = false;
                obj.ScPrem2j = false;
                obj.ZsPrem2j = false;
                obj.ListDas = string.Empty;
                obj.SejourAnesth = false;
                obj.SejRcp = false;


                int actesdeb = ((((nbrum * 60) + (nbum_agrege * 7)) + (nbumaut * 2)) + (nbda * 6)) + idecData + 3;   //Adapté si 1 seul DA

                int dadeb = (idecData + (nbumaut * 2) + (nbum_agrege * 7) + (nbrum * 60));
                // Zero-based index of the unit to read: a field of "02" gives 1, the second unit.
                // A value of 0 or above NbRum matches no i, so no unit is read and the method
                // returns null unless sFinessGeo is null.
                int nSequentielRUMAyantFourniLeDP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(200, 2)) - 1;
                obj.DpRum = string.Empty;

                // The loop visits all units but acts on one at most. DpRum therefore holds at most
                // 6 characters, and DrRum and TypeUm stay null when that unit is skipped.
                for (int i = 0; i < obj.NbRum; i++)
                {

                    if (i == nSequentielRUMAyantFourniLeDP)
                    {
                        // A unit whose FinessGeo differs is skipped entirely. FinessGeo then stays
                        // null, and the final check rejects the line.
                        if ((ligneRSA.Substring(idecData + 5 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 9) == sFinessGeo))
                        {
                            obj.DpRum += ligneRSA.Substring(idecData + 14 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 6);
                            obj.DrRum += ligneRSA.Substring(idecData + 20 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 6);
                            obj.TypeUm += ligneRSA.Substring(idecData + 40 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 4) + ";";
                            obj.TypeUm += ligneRSA.Substring(idecData + 50 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 4) + ";";

                            // dureeCumulee is still 0 here because only one unit ever adds to it.
                            // The first-two-days flags therefore depend only on whether the
                            // selected unit is the first or second one.
                            if (dureeCumulee < 2)
                            {
                                if (i < 2)
                                {
                                    obj.ReaPrem2j = (obj.ReaPrem2j || obj.TypeUm.Contains("01"));
                                    obj.SiPrem2j = (obj.SiPrem2j || obj.TypeUm.Contains("02"));
                                    obj.SpPrem2j = (obj.SpPrem2j || obj.TypeUm.Contains("08"));
                                    obj.ScPrem2j = (obj.ScPrem2j || obj.TypeUm.Contains("03"));
                                    obj.ZsPrem2j = (obj.ZsPrem2j || obj.TypeUm.Contains("07"));
                                }
                            }

                            dureeCumulee += UtilsLoTas.ConvertInteger(ligneRSA.Substring((idecData + 36 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60)), 4));


                            obj.FinessGeo = ligneRSA.Substring(idecData + 5 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 9);
                            // TypeUm holds only the selected unit, so index 3 is the last
                            // character of that unit's first type field, not the first unit's.
                            obj.TypeUm1erP = obj.TypeUm.Substring(3, 1) == "P";
                            // Unlike the other parsers, TopUHCD also requires NbRum == 1. On a
                            // two-unit line it stays false even when the selected unit carries
                            // "07".
                            obj.TopUHCD = (obj.TypeUm.Contains("07") && (obj.NbRum == 1));

                        }
                    }
                }

                // Secondary diagnoses come from every position after all nbrum unit blocks, not
                // only the selected unit, so the lists match those of ParseLigneRSA.
                for (int i = 0; i < nbda; i++)
                {
                    obj.ListDas += ligneRSA.Substring((idecData + (nbrum * 60) + (nbum_agrege * 7) + (nbumaut * 2) + (i * 6)), 6) + ";";

                    if (ligneRSA.Substring((idecData + (nbrum * 60) + (nbum_agrege * 7) + (nbumaut * 2) + (i * 6)), 6).ToUpper().StartsWith("E66"))
                    {
                        obj.ListDasOBE += ligneRSA.Substring((idecData + (nbrum * 60) + (nbum_agrege * 7) + (nbumaut * 2) + (i * 6)), 6) + ";";
                    }
                }

                for (int i = 0; i < nbda; i++)
                {
                    obj.SejourAccouch = ligneRSA.Substring((dadeb + (i * 6)), 6).StartsWith("Z37");

                    if (obj.SejourAccouch)
                    {
                        break;
                    }
                }
                for (int i = 0; i < nbda; i++)
                {
                    obj.SejourHPP = ligneRSA.Substring((dadeb + (i * 6)), 6).StartsWith("O720") || ligneRSA.Substring((dadeb + (i * 6)), 6).StartsWith("O721");

                    if (obj.SejourHPP)
                    {
                        break;
                    }
                }

                // Procedure flags, ListCCAM, TRS, IRA, TypeActe and ActeCCAM below are derived
                // exactly as in ParseLigneRSA, from all procedures of the line.
                obj.ListCCAM = string.Empty;
                for (int i = 0; i < obj.NbActes; i++)
                {
                    obj.ListCCAM += ligneRSA.Substring((actesdeb + (i * 24)), 11) + ";";

                    if (obj.SejourAnesth == false && ligneRSA.Substring((actesdeb + (i * 24)), 11).EndsWith("4"))
                    {
                        obj.SejourAnesth = true;
                    }

                    if (obj.SejRcp == false && listrcp.Contains(ligneRSA.Substring((actesdeb + (i * 24)), 8).Trim()))
                    {
                        obj.SejRcp = true;
                    }
                }

                obj.TRS = false;
                if (obj.ListCCAM.Contains("FELF011") || obj.ListCCAM.Contains("FELF004") || obj.ListCCAM.Contains("FELF001"))
                {
                    obj.TRS = true;
                }

                obj.IRA = false;
                if (obj.ListCCAM.Contains("JVJF002") || obj.ListCCAM.Contains("JVJF005") || obj.ListCCAM.Contains("JVJB002"))
                {
                    obj.IRA = true;
                }
                obj.TypeActe = new List<string>();

                for (int i = 0; i < obj.NbActes; i++)
                {
                    obj.TypeActe.Add(ligneRSA.Substring((actesdeb + (i * 24)), 7).ToUpper());
                }

                if (obj.TypeActe.Contains(Tools.HFMA009))
                {
                    obj.ActeCCAM = Tools.HFMA009 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFMC007))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFMC007 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFCA001))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFCA001 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFCC003))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFCC003 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFFA011))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFFA011 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFFC018))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFFC018 + ";";

                }

                if (obj.TypeActe.Contains(Tools.HFFA001))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFFA001 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFFC004))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFFC004 + ";";

                }

                if (obj.TypeActe.Contains(Tools.HGCA009))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HGCA009 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HGCC027))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HGCC027 + ";";

                }

                if (obj.TypeActe.Contains(Tools.HFMA010))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFMA010 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFMC006))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFMC006 + ";";

                }


                // Unlike the unit loop above, this check scans the principal and related diagnoses
                // of every unit, not only the selected one.
                if (!obj.SejourHPP)
                {
                    int deb_racine = idecData + (nbumaut * 2) + (nbum_agrege * 7) + 14;

                    for (int i = 0; i < nbrum; i++)
                    {
                        obj.SejourHPP = (ligneRSA.Substring((deb_racine + (i * 60)), 6).StartsWith("O720") || ligneRSA.Substring((deb_racine + (i * 60)), 6).StartsWith("O721") || ligneRSA.Substring((deb_racine + 6 + (i * 60)), 6).StartsWith("O720") || ligneRSA.Substring((deb_racine + 6 + (i * 60)), 6).StartsWith("O721"));
                        if (obj.SejourHPP)
                        {
                            break;
                        }

                    }
                }


                // Returns the object only when the selected unit existed and matched. FinessGeo
                // was assigned only after that unit passed the comparison.
                if (obj.FinessGeo == sFinessGeo)
                {
                    return obj;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Reads every unit as ParseLigneRSA does, but assigns FinessGeo from the unit named by
        /// NSequentielRUMAyantFourniLeDP without comparing it first. It returns the object only
        /// when that value equals sFinessGeo, or null on any exception.
        /// </summary>
        public static Rsa225 ParseLigneRSA_ATBIR_PCC(string sFinessGeo, string ligneRSA)
        {
            try
            {
                int idecData = 238;
                Rsa225 obj = new Rsa225();
                obj.IndexRSA = UtilsLoTas.ConvertInteger(ligneRSA.Substring(12, 10));
                obj.GhmGenrsa = ligneRSA.Substring(41, 6).ToUpper();
                obj.NbRum = UtilsLoTas.ConvertInteger(ligneRSA.Substring(50, 2));
                int nbrum = UtilsLoTas.ConvertInteger(ligneRSA.Substring(50, 2));
                obj.AgeEnAnnee = UtilsLoTas.ConvertInteger(ligneRSA.Substring(52, 3));  //5227 Ajout
                obj.AgeEnJour = UtilsLoTas.ConvertInteger(ligneRSA.Substring(55, 3));   //5228 Ajout
                obj.Sexe = ligneRSA.Substring(58, 1) == "1" ? "m" : "f";                //5229 Ajout
                obj.ModeEntree = ligneRSA.Substring(59, 1);
                obj.Provenance = ligneRSA.Substring(60, 1);                             //5230 Ajout

                obj.MoisSortie = UtilsLoTas.ConvertInteger(ligneRSA.Substring(61, 2), 13);  //5231 Ajout
                obj.AnneeSortie = UtilsLoTas.ConvertInteger(ligneRSA.Substring(63, 4), 2050);
                obj.ModeSortie = ligneRSA.Substring(67, 1);
                obj.Destination = ligneRSA.Substring(68, 1);               //5234 Ajout
                obj.TypeSejour = ligneRSA.Substring(69, 1).ToUpper();
                obj.DureeSejour = UtilsLoTas.ConvertInteger(ligneRSA.Substring(70, 4));
                obj.NbSeances = UtilsLoTas.ConvertInteger(ligneRSA.Substring(88, 2), 1);

                obj.TopAdmissionMaisondeNaissance = ligneRSA.Substring(102, 1) == "1";  //5239 Ajout
                obj.TopRadiationPartielleAvastin = ligneRSA.Substring(103, 1) == "1";//Radiation partielle Avastin 5240
                obj.TopRadiationPartielleAlimta = ligneRSA.Substring(104, 1) == "1";//Radiation partielle Alimta
                obj.TopGHSMinore = ligneRSA.Substring(106, 1) == "1";

                int nbumaut = UtilsLoTas.ConvertInteger(ligneRSA.Substring(108, 1));
                int nbum_agrege = UtilsLoTas.ConvertInteger(ligneRSA.Substring(130, 1));
                obj.TypeDeGenerationAutomatiqueDuRSA = UtilsLoTas.ConvertInteger(ligneRSA.Substring(132, 1));    //type de génération automatique du RSA
                obj.GHSSiNonPriseEnCompteDeInnovation = ligneRSA.Substring(133, 4); //GHS si non pris en compte d'innovation

                obj.NbSupNN1 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(161, 3));
                obj.NbSupNN2 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(164, 3));
                obj.NbSupNN3 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(167, 3));
                obj.NbSupREP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(170, 3));
                obj.LitSoinsPalliatifs = UtilsLoTas.ConvertInteger(ligneRSA.Substring(173, 1), 2);


                obj.NSequentielRUMAyantFourniLeDP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(200, 2));
                obj.Dp = ligneRSA.Substring(202, 6).ToUpper();
                obj.Dr = ligneRSA.Substring(208, 6).ToUpper();
                obj.DrOBE = (ligneRSA.Substring(208, 6).ToUpper().StartsWith("E66") ? ligneRSA.Substring(208, 6) : "");
                int nbda = UtilsLoTas.ConvertInteger(ligneRSA.Substring(214, 4));
                obj.NbActes = UtilsLoTas.ConvertInteger(ligneRSA.Substring(218, 5));
                obj.ListDasOBE = (obj.DrOBE != string.Empty) ? (obj.DrOBE + "*;") : "";
                int dureeCumulee = 0;
                obj.MatPrem2j = obj.GhmGenrsa.StartsWith("14");
                obj.SejourMultirum = obj.NbRum > 1;
                obj.ReaPrem2j = false;
                obj.SiPrem2j = false;
                obj.SpPrem2j = false;
                obj.ScPrem2j = false;
                obj.ZsPrem2j = false;
                obj.ListDas = string.Empty;
                obj.SejourAnesth = false;
                obj.SejRcp = false;


                int actesdeb = ((((nbrum * 60) + (nbum_agrege * 7)) + (nbumaut * 2)) + (nbda * 6)) + idecData + 3;   //Adapté si 1 seul DA

                int dadeb = (idecData + (nbumaut * 2) + (nbum_agrege * 7) + (nbrum * 60));
                // Zero-based index of the unit whose FinessGeo is kept. An index matching no unit
                // leaves FinessGeo null, so the final check rejects the line unless sFinessGeo is
                // null.
                int nSequentielRUMAyantFourniLeDP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(200, 2)) - 1;
                obj.DpRum = string.Empty;

                for (int i = 0; i < obj.NbRum; i++)
                {
                    // Here each per-unit principal and related diagnosis is followed by ";". Two
                    // units give 14 characters each, such as "AAAAAA;BBBBBB;", unlike the
                    // unseparated form of the other parsers.
                    obj.DpRum = obj.DpRum + ligneRSA.Substring(idecData + 14 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 6) + ";";
                    obj.DrRum = obj.DrRum + ligneRSA.Substring(idecData + 20 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 6) + ";";
                    obj.TypeUm = obj.TypeUm + ligneRSA.Substring(idecData + 40 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 4) + ";";
                    obj.TypeUm = obj.TypeUm + ligneRSA.Substring(idecData + 50 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 4) + ";";

                    // All units pass through this test, so the flags behave as in ParseLigneRSA:
                    // the first unit is always tested, and the second only when the first unit's
                    // duration is below 2.
                    if (dureeCumulee < 2)
                    {
                        if (i < 2)
                        {
                            obj.ReaPrem2j = (obj.ReaPrem2j || obj.TypeUm.Contains("01"));
                            obj.SiPrem2j = (obj.SiPrem2j || obj.TypeUm.Contains("02"));
                            obj.SpPrem2j = (obj.SpPrem2j || obj.TypeUm.Contains("08"));
                            obj.ScPrem2j = (obj.ScPrem2j || obj.TypeUm.Contains("03"));
                            obj.ZsPrem2j = (obj.ZsPrem2j || obj.TypeUm.Contains("07"));
                        }
                    }

                    dureeCumulee += UtilsLoTas.ConvertInteger(ligneRSA.Substring((idecData + 36 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60)), 4));


                    if (i == nSequentielRUMAyantFourniLeDP)
                    {
                        // At this point TypeUm holds units 0 to i. TypeUm1erP therefore still
                        // reads the first unit's field, and TopUHCD is true when "07" appears in
                        // any of those units, not only in the selected one.
                        obj.FinessGeo = ligneRSA.Substring(idecData + 5 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 9);
                        obj.TypeUm1erP = obj.TypeUm.Substring(3, 1) == "P";
                        obj.TopUHCD = obj.TypeUm.Contains("07");

                    }
                }

                for (int i = 0; i < nbda; i++)
                {
                    obj.ListDas += ligneRSA.Substring((idecData + (nbrum * 60) + (nbum_agrege * 7) + (nbumaut * 2) + (i * 6)), 6) + ";";

                    if (ligneRSA.Substring((idecData + (nbrum * 60) + (nbum_agrege * 7) + (nbumaut * 2) + (i * 6)), 6).ToUpper().StartsWith("E66"))
                    {
                        obj.ListDasOBE += ligneRSA.Substring((idecData + (nbrum * 60) + (nbum_agrege * 7) + (nbumaut * 2) + (i * 6)), 6) + ";";
                    }
                }

                for (int i = 0; i < nbda; i++)
                {
                    obj.SejourAccouch = ligneRSA.Substring((dadeb + (i * 6)), 6).StartsWith("Z37");

                    if (obj.SejourAccouch)
                    {
                        break;
                    }
                }
                for (int i = 0; i < nbda; i++)
                {
                    obj.SejourHPP = ligneRSA.Substring((dadeb + (i * 6)), 6).StartsWith("O720") || ligneRSA.Substring((dadeb + (i * 6)), 6).StartsWith("O721");

                    if (obj.SejourHPP)
                    {
                        break;
                    }
                }

                obj.ListCCAM = string.Empty;
                for (int i = 0; i < obj.NbActes; i++)
                {
                    obj.ListCCAM += ligneRSA.Substring((actesdeb + (i * 24)), 11) + ";";

                    if (obj.SejourAnesth == false && ligneRSA.Substring((actesdeb + (i * 24)), 11).EndsWith("4"))
                    {
                        obj.SejourAnesth = true;
                    }

                    if (obj.SejRcp == false && listrcp.Contains(ligneRSA.Substring((actesdeb + (i * 24)), 8).Trim()))
                    {
                        obj.SejRcp = true;
                    }
                }
                obj.TRS = false;
                if (obj.ListCCAM.Contains("FELF011") || obj.ListCCAM.Contains("FELF004") || obj.ListCCAM.Contains("FELF001"))
                {
                    obj.TRS = true;
                }

                obj.IRA = false;
                if (obj.ListCCAM.Contains("JVJF002") || obj.ListCCAM.Contains("JVJF005") || obj.ListCCAM.Contains("JVJB002"))
                {
                    obj.IRA = true;
                }

                obj.TypeActe = new List<string>();

                for (int i = 0; i < obj.NbActes; i++)
                {
                    obj.TypeActe.Add(ligneRSA.Substring((actesdeb + (i * 24)), 7).ToUpper());
                }

                if (obj.TypeActe.Contains(Tools.HFMA009))
                {
                    obj.ActeCCAM = Tools.HFMA009 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFMC007))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFMC007 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFCA001))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFCA001 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFCC003))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFCC003 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFFA011))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFFA011 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFFC018))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFFC018 + ";";

                }

                if (obj.TypeActe.Contains(Tools.HFFA001))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFFA001 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFFC004))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFFC004 + ";";

                }

                if (obj.TypeActe.Contains(Tools.HGCA009))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HGCA009 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HGCC027))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HGCC027 + ";";

                }

                if (obj.TypeActe.Contains(Tools.HFMA010))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFMA010 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFMC006))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFMC006 + ";";

                }


                if (!obj.SejourHPP)
                {
                    int deb_racine = idecData + (nbumaut * 2) + (nbum_agrege * 7) + 14;

                    for (int i = 0; i < nbrum; i++)
                    {
                        obj.SejourHPP = (ligneRSA.Substring((deb_racine + (i * 60)), 6).StartsWith("O720") || ligneRSA.Substring((deb_racine + (i * 60)), 6).StartsWith("O721") || ligneRSA.Substring((deb_racine + 6 + (i * 60)), 6).StartsWith("O720") || ligneRSA.Substring((deb_racine + 6 + (i * 60)), 6).StartsWith("O721"));
                        if (obj.SejourHPP)
                        {
                            break;
                        }

                    }
                }

                // The filter compares the selected unit's FinessGeo. The first-two-days flags and
                // TypeUm may still include units with a different code.
                if (obj.FinessGeo == sFinessGeo)
                {
                    return obj;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Parses without a FinessGeo filter. Every unit is read, FinessGeo ends with the last
        /// unit's value, and the object is returned unless a step throws.
        /// </summary>
        public static Rsa225 ParseLigneRSA(string ligneRSA)
        {
            try
            {
                int idecData = 238;
                Rsa225 obj = new Rsa225();
                obj.IndexRSA = UtilsLoTas.ConvertInteger(ligneRSA.Substring(12, 10));
                obj.GhmGenrsa = ligneRSA.Substring(41, 6).ToUpper();
                obj.NbRum = UtilsLoTas.ConvertInteger(ligneRSA.Substring(50, 2));
                int nbrum = UtilsLoTas.ConvertInteger(ligneRSA.Substring(50, 2));

                obj.AgeEnAnnee = UtilsLoTas.ConvertInteger(ligneRSA.Substring(52, 3));  //5227 Ajout
                obj.AgeEnJour = UtilsLoTas.ConvertInteger(ligneRSA.Substring(55, 3));   //5228 Ajout
                obj.Sexe = ligneRSA.Substring(58, 1) == "1" ? "m" : "f";                //5229 Ajout
                obj.ModeEntree = ligneRSA.Substring(59, 1);
                obj.Provenance = ligneRSA.Substring(60, 1);                             //5230 Ajout

                obj.MoisSortie = UtilsLoTas.ConvertInteger(ligneRSA.Substring(61, 2), 13);  //5231 Ajout
                obj.AnneeSortie = UtilsLoTas.ConvertInteger(ligneRSA.Substring(63, 4), 2050);
                obj.ModeSortie = ligneRSA.Substring(67, 1);
                obj.Destination = ligneRSA.Substring(68, 1);               //5234 Ajout
                obj.TypeSejour = ligneRSA.Substring(69, 1).ToUpper();
                obj.DureeSejour = UtilsLoTas.ConvertInteger(ligneRSA.Substring(70, 4));
                obj.NbSeances = UtilsLoTas.ConvertInteger(ligneRSA.Substring(88, 2), 1);

                obj.TopAdmissionMaisondeNaissance = ligneRSA.Substring(102, 1) == "1";  //5239 Ajout
                obj.TopRadiationPartielleAvastin = ligneRSA.Substring(103, 1) == "1";//Radiation partielle Avastin 5240
                obj.TopRadiationPartielleAlimta = ligneRSA.Substring(104, 1) == "1";//Radiation partielle Alimta
                obj.TopGHSMinore = ligneRSA.Substring(106, 1) == "1";//GHS minoré

                int nbumaut = UtilsLoTas.ConvertInteger(ligneRSA.Substring(108, 1));
                int nbum_agrege = UtilsLoTas.ConvertInteger(ligneRSA.Substring(130, 1));
                obj.TypeDeGenerationAutomatiqueDuRSA = UtilsLoTas.ConvertInteger(ligneRSA.Substring(132, 1));    //type de génération automatique du RSA
                obj.GHSSiNonPriseEnCompteDeInnovation = ligneRSA.Substring(133, 4); //GHS si non pris en compte d'innovation

                obj.NbSupNN1 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(161, 3));
                obj.NbSupNN2 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(164, 3));
                obj.NbSupNN3 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(167, 3));
                obj.NbSupREP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(170, 3));
                obj.LitSoinsPalliatifs = UtilsLoTas.ConvertInteger(ligneRSA.Substring(173, 1), 2);


                obj.NSequentielRUMAyantFourniLeDP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(200, 2));
                obj.Dp = ligneRSA.Substring(202, 6).ToUpper();
                obj.Dr = ligneRSA.Substring(208, 6).ToUpper();
                obj.DrOBE = (ligneRSA.Substring(208, 6).ToUpper().StartsWith("E66") ? ligneRSA.Substring(208, 6) : "");
                int nbda = UtilsLoTas.ConvertInteger(ligneRSA.Substring(214, 4));
                obj.NbActes = UtilsLoTas.ConvertInteger(ligneRSA.Substring(218, 5));
                obj.ListDasOBE = (obj.DrOBE != string.Empty) ? (obj.DrOBE + "*;") : "";
                int dureeCumulee = 0;
                obj.MatPrem2j = obj.GhmGenrsa.StartsWith("14");
                obj.SejourMultirum = obj.NbRum > 1;
                obj.ReaPrem2j = false;
                obj.SiPrem2j = false;
                obj.SpPrem2j = false;
                obj.ScPrem2j = false;
                obj.ZsPrem2j = false;
                obj.ListDas = string.Empty;
                obj.SejourAnesth = false;
                obj.SejRcp = false;


                // Same variable-part layout as the other parsers. Without a filter, a line that
                // parses returns an object even when none of its units carry a particular
                // FinessGeo.
                int actesdeb = ((((nbrum * 60) + (nbum_agrege * 7)) + (nbumaut * 2)) + (nbda * 6)) + idecData + 3;   //Adapté si 1 seul DA

                int dadeb = (idecData + (nbumaut * 2) + (nbum_agrege * 7) + (nbrum * 60));
                obj.DpRum = string.Empty;
                for (int i = 0; i < obj.NbRum; i++)
                {
                    // Overwritten on each pass, so after the loop it holds the last unit's value.
                    // For a one-unit line, that is the first unit.
                    obj.FinessGeo = ligneRSA.Substring(idecData + 5 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 9);
                    obj.DpRum += ligneRSA.Substring(idecData + 14 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 6);
                    obj.DrRum += ligneRSA.Substring(idecData + 20 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 6);
                    obj.TypeUm += ligneRSA.Substring(idecData + 40 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 4) + ";";
                    obj.TypeUm += ligneRSA.Substring(idecData + 50 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60), 4) + ";";

                    if (dureeCumulee < 2)
                    {
                        if (i < 2)
                        {
                            obj.ReaPrem2j = (obj.ReaPrem2j || obj.TypeUm.Contains("01"));
                            obj.SiPrem2j = (obj.SiPrem2j || obj.TypeUm.Contains("02"));
                            obj.SpPrem2j = (obj.SpPrem2j || obj.TypeUm.Contains("08"));
                            obj.ScPrem2j = (obj.ScPrem2j || obj.TypeUm.Contains("03"));
                            obj.ZsPrem2j = (obj.ZsPrem2j || obj.TypeUm.Contains("07"));
                        }
                    }
                    dureeCumulee += UtilsLoTas.ConvertInteger(ligneRSA.Substring((idecData + 36 + (nbum_agrege * 7) + (nbumaut * 2) + (i * 60)), 4));
                }

                // After the loop, TypeUm starts with the first unit, so TypeUm1erP reads that
                // unit. When NbRum is 0, TypeUm is still null, Substring throws
                // NullReferenceException, and the catch returns null.
                obj.TypeUm1erP = obj.TypeUm.Substring(3, 1) == "P";
                // Stricter than the Contains test of the other parsers: only a first type field of
                // the first unit that begins with "07" sets TopUHCD. "07" in its second field or
                // in a later unit does not count.
                obj.TopUHCD = obj.TypeUm.Substring(0, 2) == "07";


                // Secondary diagnoses, then the Z37 and O720/O721 tests, follow the same
                // first-match rules as ParseLigneRSA, including the fallback to the unit-level
                // diagnoses.
                for (int i = 0; i < nbda; i++)
                {
                    obj.ListDas += ligneRSA.Substring((idecData + (nbrum * 60) + (nbum_agrege * 7) + (nbumaut * 2) + (i * 6)), 6) + ";";

                    if (ligneRSA.Substring((idecData + (nbrum * 60) + (nbum_agrege * 7) + (nbumaut * 2) + (i * 6)), 6).ToUpper().StartsWith("E66"))
                    {
                        obj.ListDasOBE += ligneRSA.Substring((idecData + (nbrum * 60) + (nbum_agrege * 7) + (nbumaut * 2) + (i * 6)), 6) + ";";
                    }
                }

                for (int i = 0; i < nbda; i++)
                {
                    obj.SejourAccouch = ligneRSA.Substring((dadeb + (i * 6)), 6).StartsWith("Z37");

                    if (obj.SejourAccouch)
                    {
                        break;
                    }
                }
                for (int i = 0; i < nbda; i++)
                {
                    obj.SejourHPP = ligneRSA.Substring((dadeb + (i * 6)), 6).StartsWith("O720") || ligneRSA.Substring((dadeb + (i * 6)), 6).StartsWith("O721");

                    if (obj.SejourHPP)
                    {
                        break;
                    }
                }

                // Procedure parsing matches the other parsers. NbActes of 0 leaves ListCCAM empty,
                // TypeActe an empty list and ActeCCAM null.
                obj.ListCCAM = string.Empty;
                for (int i = 0; i < obj.NbActes; i++)
                {
                    obj.ListCCAM += ligneRSA.Substring((actesdeb + (i * 24)), 11) + ";";

                    if (obj.SejourAnesth == false && ligneRSA.Substring((actesdeb + (i * 24)), 11).EndsWith("4"))
                    {
                        obj.SejourAnesth = true;
                    }

                    if (obj.SejRcp == false && listrcp.Contains(ligneRSA.Substring((actesdeb + (i * 24)), 8).Trim()))
                    {
                        obj.SejRcp = true;
                    }
                }
                obj.TRS = false;
                if (obj.ListCCAM.Contains("FELF011") || obj.ListCCAM.Contains("FELF004") || obj.ListCCAM.Contains("FELF001"))
                {
                    obj.TRS = true;
                }

                obj.IRA = false;
                if (obj.ListCCAM.Contains("JVJF002") || obj.ListCCAM.Contains("JVJF005") || obj.ListCCAM.Contains("JVJB002"))
                {
                    obj.IRA = true;
                }

                obj.TypeActe = new List<string>();

                for (int i = 0; i < obj.NbActes; i++)
                {
                    obj.TypeActe.Add(ligneRSA.Substring((actesdeb + (i * 24)), 7).ToUpper());
                }

                if (obj.TypeActe.Contains(Tools.HFMA009))
                {
                    obj.ActeCCAM = Tools.HFMA009 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFMC007))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFMC007 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFCA001))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFCA001 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFCC003))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFCC003 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFFA011))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFFA011 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFFC018))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFFC018 + ";";

                }

                if (obj.TypeActe.Contains(Tools.HFFA001))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFFA001 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFFC004))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFFC004 + ";";

                }

                if (obj.TypeActe.Contains(Tools.HGCA009))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HGCA009 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HGCC027))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HGCC027 + ";";

                }

                if (obj.TypeActe.Contains(Tools.HFMA010))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFMA010 + ";";
                }

                if (obj.TypeActe.Contains(Tools.HFMC006))
                {
                    obj.ActeCCAM = obj.ActeCCAM + Tools.HFMC006 + ";";

                }


                if (!obj.SejourHPP)
                {
                    int deb_racine = idecData + (nbumaut * 2) + (nbum_agrege * 7) + 14;

                    for (int i = 0; i < nbrum; i++)
                    {
                        obj.SejourHPP = (ligneRSA.Substring((deb_racine + (i * 60)), 6).StartsWith("O720") || ligneRSA.Substring((deb_racine + (i * 60)), 6).StartsWith("O721") || ligneRSA.Substring((deb_racine + 6 + (i * 60)), 6).StartsWith("O720") || ligneRSA.Substring((deb_racine + 6 + (i * 60)), 6).StartsWith("O721"));
                        if (obj.SejourHPP)
                        {
                            break;
                        }

                    }
                }


                // Returned regardless of FinessGeo. Callers that need a particular code must
                // compare FinessGeo themselves.
                return obj;

            }
            catch
            {
                return null;
            }
        }





        /// <summary>
        /// True when any element has the same IndexRSA as this object; no other field is compared.
        /// An empty list gives false. A null list throws NullReferenceException, as does a null
        /// element reached before a match.
        /// </summary>
        public bool VerifRsaDansList(List<Rsa225> listeRSA)
        {
            return listeRSA.Exists(o => o.IndexRSA == this.IndexRSA);
        }
    }
}
