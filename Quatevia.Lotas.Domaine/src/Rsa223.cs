/*
 * Parses one fixed-width RSA line into an Rsa223. ParseLigneRSA first reads a header at absolute
 * offsets, and that header includes the block counts (nbumaut, nbum_agrege, nbrum, nbda, NbActes).
 * These counts alone fix where every block of the variable part starts, so a wrong count shifts
 * every later read. It then walks the UM blocks, the diagnosis block and the act block to fill the
 * lists and derived flags. VerifRsaDansList compares a parsed record with others by IndexRSA. No
 * exception is caught, so a line shorter than any offset read makes Substring throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUATEVIA.UtilsLoTas;

namespace Quatevia.Lotas.Domaine
{
    /// <summary>
    /// ParseLigneRSA never sets DateSortie, DateEntree, NumeroRSS, NumeroAdministratif, NTas,
    /// TypeTas, NumSej or ActiviteMco, so they keep their defaults after parsing.
    /// </summary>
    public class Rsa223
    {
        public string DateSortie { get; set; }
        public string DateEntree { get; set; }
        public string NumeroRSS { get; set; }
        public string NumeroAdministratif { get; set; }
        public int NTas { get; set; }
        public int IndexRSA { get; set; }
        public string GhmGenrsa { get; set; }
        public int AgeEnAnnee { get; set; }
        public int MoisSortie { get; set; }
        public int AnneeSortie { get; set; }
        public string ModeEntree { get; set; }
        public string Provenance { get; set; }
        public string ModeSortie { get; set; }
        public string TypeSejour { get; set; }
        public int DureeSejour { get; set; }
        public string Dp { get; set; }
        public int NbActes { get; set; }
        public string Sexe { get; set; }
        public bool SejourMultirum { get; set; }
        public string Destination { get; set; }

        private bool _dc;
        /// <summary>
        /// Each read recomputes and stores the value as ModeSortie equal to "9", so the result
        /// follows ModeSortie at the time it is read.
        /// </summary>
        public bool Dc
        {
            get { _dc = (ModeSortie == "9"); return _dc; }
            set { _dc = value; }
        }
        public string ActiviteMco { get; set; }
        public bool MatPrem2j { get; set; }
        public bool ReaPrem2j { get; set; }
        public bool SiPrem2j { get; set; }
        public bool SpPrem2j { get; set; }
        public bool ScPrem2j { get; set; }
        public bool ZsPrem2j { get; set; }

        public string TypeTas { get; set; }
        public string Dr { get; set; }
        public string DrOBE { get; set; }
        public int NbSupNN1 { get; set; }
        public int NbSupNN2 { get; set; }
        public int NbSupNN3 { get; set; }
        public int NbSupREP { get; set; }
        public bool TopUHCD { get; set; }
        public int LitSoinsPalliatifs { get; set; }
        public bool SejourAccouch { get; set; }
        public bool SejourHPP { get; set; }
        public bool SejourAnesth { get; set; }
        public string NumSej { get; set; }
        public int NbRum { get; set; }
        public int NbSeances { get; set; }

        public string TypeUm { get; set; }
        public string DpRum { get; set; }
        public string ListDas { get; set; }
        public string ListDasOBE { get; set; }
        public string DrRum { get; set; }
        public bool TopAdmissionMaisondeNaissance { get; set; }
        public bool TopRadiationPartielleAvastin { get; set; }
        public bool TopRadiationPartielleAlimta { get; set; }
        public bool TopGHSMinore { get; set; }
        public int TypeDeGenerationAutomatiqueDuRSA { get; set; }
        public string GHSSiNonPriseEnCompteDeInnovation { get; set; }
        public int NombreIVGAnterieures { get; set; }
        public int AnneeIVGPrécédente { get; set; }
        public int NSequentielRUMAyantFourniLeDP { get; set; }
        public string ActeCCAM { get; set; }

        /// <summary>
        /// Holds one entry per act: the first seven characters, uppercased, in line order with
        /// duplicates kept.
        /// </summary>
        public List<string> TypeActe { get; set; }
       
        public Rsa223()
        {            
        }

        /// <summary>
        /// Builds the record in one pass. Header fields come first, then the UM, diagnosis and act
        /// loops, and last the ActeCCAM matching and the HPP fallback, which rely on the lists and
        /// flags filled before them.
        /// </summary>
        public static Rsa223 ParseLigneRSA(string ligneRSA)
        {
            // Start of the variable part. Blocks follow in this order: nbumaut 2-char items,
            // nbum_agrege 7-char items, nbrum 60-char UM blocks, nbda 6-char diagnoses, then acts
            // of 24 chars.
            int debutRSA = 238; //définition en tronc commun

            Rsa223 rsaLu = new Rsa223();

            // ConvertInteger's second argument differs by field: 0 for most counts, 13 for months,
            // 2050 for years, 1 for NbSeances and 2 for LitSoinsPalliatifs.
            rsaLu.IndexRSA = UtilsLoTas.ConvertInteger(ligneRSA.Substring(12, 10), 0);
            rsaLu.GhmGenrsa = ligneRSA.Substring(41, 6).ToUpper();
            rsaLu.NbRum = UtilsLoTas.ConvertInteger(ligneRSA.Substring(50, 2),0);
            // nbrum repeats NbRum as a local used in the offset sums. The UM loop is bounded by
            // NbRum, which holds the same value.
            int nbrum = UtilsLoTas.ConvertInteger(ligneRSA.Substring(50, 2),0);
            rsaLu.AgeEnAnnee = UtilsLoTas.ConvertInteger(ligneRSA.Substring(52, 3),0);
            // Sexe is "m" only for "1"; any other character, a blank included, gives "f".
            rsaLu.Sexe = (ligneRSA.Substring(58, 1) == "1") ? "m" : "f";
            rsaLu.ModeEntree = ligneRSA.Substring(59, 1);
            rsaLu.Provenance = ligneRSA.Substring(60, 1);
            rsaLu.MoisSortie = UtilsLoTas.ConvertInteger(ligneRSA.Substring(61, 2), 13);
            rsaLu.AnneeSortie = UtilsLoTas.ConvertInteger(ligneRSA.Substring(63, 4), 2050);
            rsaLu.ModeSortie = ligneRSA.Substring(67, 1);
            rsaLu.Destination = ligneRSA.Substring(68, 1);
            rsaLu.TypeSejour = ligneRSA.Substring(69, 1).ToUpper();
            rsaLu.DureeSejour = UtilsLoTas.ConvertInteger(ligneRSA.Substring(70, 4),0);
            rsaLu.NbSeances = UtilsLoTas.ConvertInteger(ligneRSA.Substring(88, 2),1);
            rsaLu.TopAdmissionMaisondeNaissance = ligneRSA.Substring(102, 1) == "1";
            rsaLu.TopRadiationPartielleAvastin = ligneRSA.Substring(103, 1) == "1";
            rsaLu.TopRadiationPartielleAlimta = ligneRSA.Substring(104, 1) == "1";
            rsaLu.TopGHSMinore = ligneRSA.Substring(106, 1) == "1";
            // nbumaut and nbum_agrege are each read from a single character, so each of their
            // blocks holds at most 9 items.
            int nbumaut = UtilsLoTas.ConvertInteger(ligneRSA.Substring(108, 1),0);
            int nbum_agrege = UtilsLoTas.ConvertInteger(ligneRSA.Substring(130, 1),0);
            rsaLu.TypeDeGenerationAutomatiqueDuRSA = UtilsLoTas.ConvertInteger(ligneRSA.Substring(132, 1),0);
            rsaLu.GHSSiNonPriseEnCompteDeInnovation = ligneRSA.Substring(133, 4);
            rsaLu.NbSupNN1 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(161, 3),0);
            rsaLu.NbSupNN2 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(164, 3),0);
            rsaLu.NbSupNN3 = UtilsLoTas.ConvertInteger(ligneRSA.Substring(167, 3),0);
            rsaLu.NbSupREP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(170, 3),0);
            rsaLu.LitSoinsPalliatifs = UtilsLoTas.ConvertInteger(ligneRSA.Substring(173, 1),2);
            rsaLu.NombreIVGAnterieures = UtilsLoTas.ConvertInteger(ligneRSA.Substring(191, 2),0);
            rsaLu.AnneeIVGPrécédente = UtilsLoTas.ConvertInteger(ligneRSA.Substring(193, 4),2050);
            rsaLu.NSequentielRUMAyantFourniLeDP = UtilsLoTas.ConvertInteger(ligneRSA.Substring(200, 2),0);

            rsaLu.Dp = ligneRSA.Substring(202, 6).ToUpper();

            rsaLu.Dr = ligneRSA.Substring(208, 6).ToUpper();

            // DrOBE keeps the DR as read, not uppercased, when its uppercased form starts with
            // "E66", and is empty otherwise. ListDasOBE then opens with it plus "*;", which sets
            // it apart from the DAS entries appended later.
            rsaLu.DrOBE = ligneRSA.Substring(208, 6).ToUpper().StartsWith("E66") ? ligneRSA.Substring(208, 6) : "";
            int nbda = UtilsLoTas.ConvertInteger(ligneRSA.Substring(214, 4),0);

            rsaLu.NbActes = UtilsLoTas.ConvertInteger(ligneRSA.Substring(218, 5),0);
            rsaLu.ListDasOBE = rsaLu.DrOBE != string.Empty ? rsaLu.DrOBE + "*;" : "";
            // Holds the sum of the durations of the UMs already visited. The first-two-days checks
            // read it before the current UM's duration is added.
            int dureeCumulee = 0;

            // MatPrem2j depends only on GhmGenrsa starting with "14", not on any UM.
            rsaLu.MatPrem2j = rsaLu.GhmGenrsa.StartsWith("14");
            rsaLu.SejourMultirum = rsaLu.NbRum > 1;
            
            // The flags and ListDas are set here so the loops can only turn them on or append.
            // DpRum, DrRum, TypeUm and ActeCCAM are not reset and stay null when nothing is
            // appended to them.
            rsaLu.ReaPrem2j = false;
            rsaLu.SiPrem2j = false;
            rsaLu.SpPrem2j = false;
            rsaLu.ScPrem2j = false;
            rsaLu.ZsPrem2j = false;
            rsaLu.ListDas = string.Empty;
            rsaLu.SejourAnesth = false;

            // The +3 skips 3 characters after the DAS block. Example: nbrum=2, nbum_agrege=1,
            // nbumaut=0, nbda=3 gives 120+7+0+18+238+3 = 386.
            int debutActes = nbrum * 60 + nbum_agrege * 7 + nbumaut * 2 + nbda * 6 + debutRSA + 3;
            // Example with nbrum=2, nbum_agrege=1 and nbumaut=0: 238+0+7+120 = 365, so DAS i
            // starts at 365+6i. This equals debutActes minus nbda*6 minus 3.
            int debutDas = debutRSA + nbumaut * 2 + nbum_agrege * 7 + nbrum * 60;
            // Each UM block is 60 characters long, starting at debutRSA + nbum_agrege*7 +
            // nbumaut*2 + i*60. Within it, DP is at +14, DR at +20, the duration at +36, and the
            // two 4-character type fields at +40 and +50. Example with nbum_agrege=1, nbumaut=0
            // and i=1: the block starts at 305, DP at 319, DR at 325, duration at 341, types at
            // 345 and 355.
            for (int i = 0; i < rsaLu.NbRum; i++)
            {
                // DpRum and DrRum join the 6-character codes with no separator, so UM i occupies
                // characters 6i to 6i+5 of each string.
                rsaLu.DpRum += ligneRSA.Substring(debutRSA + 14 + nbum_agrege * 7 + nbumaut * 2 + i * 60, 6);
                rsaLu.DrRum += ligneRSA.Substring(debutRSA + 20 + nbum_agrege * 7 + nbumaut * 2 + i * 60, 6);
                // Both type fields of every UM are appended, each followed by ";".
                rsaLu.TypeUm += ligneRSA.Substring(debutRSA + 40 + nbum_agrege * 7 + nbumaut * 2 + i * 60, 4) + ";";
                rsaLu.TypeUm += ligneRSA.Substring(debutRSA + 50 + nbum_agrege * 7 + nbumaut * 2 + i * 60, 4) + ";";
                // Only the first UM is always tested; the second is tested only when the first
                // lasted under 2. Contains scans the whole accumulated TypeUm, so the second UM's
                // test also sees the first UM's types. Example: a first UM of duration 1 lets the
                // second be tested; a duration of 3 leaves only the first.
                if (dureeCumulee < 2 && i < 2)
                {
                    if (rsaLu.TypeUm.Contains("01"))
                    {
                        rsaLu.ReaPrem2j = true;
                    }
                    if (rsaLu.TypeUm.Contains("02"))
                    {
                        rsaLu.SiPrem2j = true;
                    }
                    if (rsaLu.TypeUm.Contains("08"))
                    {
                        rsaLu.SpPrem2j = true;
                    }
                    if (rsaLu.TypeUm.Contains("03"))
                    {
                        rsaLu.ScPrem2j = true;
                    }
                    if (rsaLu.TypeUm.Contains("07"))
                    {
                        rsaLu.ZsPrem2j = true;
                    }
                }
                // The duration is added after the tests, so the test for UM i sees only the
                // durations of earlier UMs.
                dureeCumulee += UtilsLoTas.ConvertInteger(ligneRSA.Substring(debutRSA + 36 + nbum_agrege * 7 + nbumaut * 2 + i * 60, 4), 0);
            }
            // TopUHCD is true only for a single-UM record whose types include "07".
            rsaLu.TopUHCD = (rsaLu.NbRum == 1 && rsaLu.TypeUm.Contains("07"));
            for (int i = 0; i < nbda; i++)
            {
                // Each DAS is kept as 6 untrimmed characters followed by ";". The offset equals
                // debutDas + i*6.
                rsaLu.ListDas += ligneRSA.Substring(debutRSA + nbrum * 60 + nbum_agrege * 7 + nbumaut * 2 + i * 6, 6) + ";";
                // The prefix test uses the uppercased code, but the code is appended to ListDasOBE
                // as read.
                if (ligneRSA.Substring(debutRSA + nbrum * 60 + nbum_agrege * 7 + nbumaut * 2 + i * 6, 6).ToUpper().StartsWith("E66"))
                {
                    rsaLu.ListDasOBE += ligneRSA.Substring(debutRSA + nbrum * 60 + nbum_agrege * 7 + nbumaut * 2 + i * 6, 6) + ";";
                }
            }
            // Stops at the first match. With nbda=0 the flag stays at its default false.
            for (int i = 0; i < nbda; i++)
            {
                rsaLu.SejourAccouch = ligneRSA.Substring(debutDas + i * 6, 6).StartsWith("Z37");
                if (rsaLu.SejourAccouch) break;
            }
            // Uses the same early exit, looking for a DAS starting with "O720" or "O721". If none
            // matches, the UM scan further down tries again.
            for (int i = 0; i < nbda; i++)
            {
                rsaLu.SejourHPP = ligneRSA.Substring(debutDas + i * 6, 6).StartsWith("O720") || ligneRSA.Substring(debutDas + i * 6, 6).StartsWith("O721");
                if (rsaLu.SejourHPP) break;
            }
            // Stays false when NbActes is 0; otherwise the loop stops at the first act whose
            // activity is "4".
            for (int i = 0; i < rsaLu.NbActes; i++)
            {
                // Within each 24-char act the first 11 characters are read (code, extension, phase,
                // activity); an activity of "4" marks anaesthesia.
                rsaLu.SejourAnesth = ligneRSA.Substring(debutActes + (i * 24), 11).EndsWith("4");
                if (rsaLu.SejourAnesth) break;
            }
            // A new list is built on each parse. Act i starts at debutActes + 24i; with the 386
            // example, the second act starts at 410.
            rsaLu.TypeActe = new List<string>();
            for (int i = 0; i < rsaLu.NbActes; i++)
            {
                rsaLu.TypeActe.Add(ligneRSA.Substring(debutActes + (i * 24), 7).ToUpper());
            }

            if (ligneRSA == "01078006222300000005981170021110C1320001110C13200001063   28 0720168  0005013500000     00375500000000 0 00 00000000000000000000000 037550       00000000000000000000000000000                 00000000 01E6681       000600003               01   010000032E6681       000  06003000553 C000000          E780  I10   K296  N393  R508  R652  001HFFC018  041    0 011001HFFC018  01     0 011   ZZQX188  01     0 011")
            {
                System.Console.WriteLine("ici");
            }

            // Each of these twelve Tools codes is appended once with ";" if any act carries it, in
            // this fixed order whatever the order in the line. With no match, ActeCCAM stays null.
            if (rsaLu.TypeActe.Contains(Tools.HFMA009))
            { rsaLu.ActeCCAM += Tools.HFMA009 + ";"; }
            if (rsaLu.TypeActe.Contains(Tools.HFMC007))
            { rsaLu.ActeCCAM += Tools.HFMC007 + ";"; }
            if (rsaLu.TypeActe.Contains(Tools.HFCA001))
            { rsaLu.ActeCCAM += Tools.HFCA001 + ";"; }
            if (rsaLu.TypeActe.Contains(Tools.HFCC003))
            { rsaLu.ActeCCAM += Tools.HFCC003 + ";"; }
            if (rsaLu.TypeActe.Contains(Tools.HFFA011))
            { rsaLu.ActeCCAM += Tools.HFFA011 + ";"; }
            if (rsaLu.TypeActe.Contains(Tools.HFFC018))
            { rsaLu.ActeCCAM += Tools.HFFC018 + ";"; }
            if (rsaLu.TypeActe.Contains(Tools.HFFA001))
            { rsaLu.ActeCCAM += Tools.HFFA001 + ";"; }
            if (rsaLu.TypeActe.Contains(Tools.HFFC004))
            { rsaLu.ActeCCAM += Tools.HFFC004 + ";"; }
            if (rsaLu.TypeActe.Contains(Tools.HGCA009))
            { rsaLu.ActeCCAM += Tools.HGCA009 + ";"; }
            if (rsaLu.TypeActe.Contains(Tools.HGCC027))
            { rsaLu.ActeCCAM += Tools.HGCC027 + ";"; }
            if (rsaLu.TypeActe.Contains(Tools.HFMA010))
            { rsaLu.ActeCCAM += Tools.HFMA010 + ";"; }
            if (rsaLu.TypeActe.Contains(Tools.HFMC006))
            { rsaLu.ActeCCAM += Tools.HFMC006 + ";"; }

            // Scans each UM's DP (+14) and DR (+20) for the same two prefixes, only when no DAS
            // matched. debutUMs is the same UM-block start used in the first UM loop.
            if (!rsaLu.SejourHPP)
            {
                int debutUMs = debutRSA + nbumaut * 2 + nbum_agrege * 7;
                for (int i = 0; i < nbrum; i++)
                {
                    rsaLu.SejourHPP = ligneRSA.Substring(debutUMs + 14 + i * 60, 6).StartsWith("O720") || ligneRSA.Substring(debutUMs + 14 + i * 60, 6).StartsWith("O721") ||
                                    ligneRSA.Substring(debutUMs + 14 + 6 + i * 60, 6).StartsWith("O720") || ligneRSA.Substring(debutUMs + 14 + 6 + i * 60, 6).StartsWith("O721");
                    if (rsaLu.SejourHPP) break;
                }
            }

            return rsaLu;
        }
        
        /// <summary>
        /// Returns true when any list element has this IndexRSA, including this instance if it is
        /// in the list. Other fields are ignored, and a null list throws.
        /// </summary>
        public bool VerifRsaDansList(List<Rsa223> listeRSA)
        {
            if (listeRSA.Exists(o => o.IndexRSA == this.IndexRSA)) return true; else return false;

        }


    }
}
