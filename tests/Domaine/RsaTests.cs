/*
 * Checks the Rsa223, Rsa224 and Rsa225 line readers against lines built with RsaLigne. Each theory
 * runs one scenario for 224 and 225 through small helpers that return dynamic, so the same
 * assertions bind at run time to the members of whichever type the format number picked. The tests
 * cover header fields, unit, diagnosis and act lists, the computed flags, the readers filtered by
 * finess, DPA and ATBIR_PCC, fallback values for unreadable fields, and null or an exception for
 * lines that are too short.
 */
using System;
using System.Collections.Generic;
using Quatevia.Lotas.Domaine;
using Xunit;

namespace Quatevia.Tests.Domaine
{
    public class RsaTests
    {
        /// <summary>
        /// GEO is the first unit's finess in Sejour and AUTRE the second's, so the filtered readers
        /// keep or drop the line depending on which one is passed.
        /// </summary>
        private const string GEO = "750000011";
        private const string AUTRE = "920000022";

        /// <summary>Two units (GEO then AUTRE) behind one 2- and one 7-character block, two diagnoses, two acts.</summary>
        private static RsaLigne Sejour(string rumDp = "01")
        {
            // The header sets 58 to "1" and 61 to "032023", which the tests expect as Sexe "m",
            // month 3 and year 2023; rumDp overwrites the "01" the constructor put at 200.
            return new RsaLigne(7, "14Z02A").Set(58, "1").Set(61, "032023").Set(200, rumDp).Set(202, "o80   ").Set(208, "E660  ").Blocs(1, 1)
                .Um(GEO, "O800", "E660", "0001", "01  ").Um(AUTRE, "Z380", "", "0003", "07  ")
                .Da("Z370").Da("e669").Acte("HFMC00700").Acte("HFMA0090004");
        }

        /// <summary>
        /// A reader that rejects the line returns null, and Assert.Null accepts the dynamic null.
        /// </summary>
        private static dynamic Filtre(int format, string geo, string ligne)
        {
            return format == 224 ? (dynamic)Rsa224.ParseLigneRSA(geo, ligne) : Rsa225.ParseLigneRSA(geo, ligne);
        }

        private static dynamic SansFiltre(int format, string ligne)
        {
            return format == 224 ? (dynamic)Rsa224.ParseLigneRSA(ligne) : Rsa225.ParseLigneRSA(ligne);
        }

        private static dynamic Dpa(int format, string geo, string ligne)
        {
            return format == 224 ? (dynamic)Rsa224.ParseLigneRSADPA(geo, ligne) : Rsa225.ParseLigneRSADPA(geo, ligne);
        }

        private static dynamic AtbirPcc(int format, string geo, string ligne)
        {
            return format == 224 ? (dynamic)Rsa224.ParseLigneRSA_ATBIR_PCC(geo, ligne) : Rsa225.ParseLigneRSA_ATBIR_PCC(geo, ligne);
        }

        [Fact]
        public void Rsa223_LitLEnteteLesUnitesLesDiagnosticsEtLesActes()
        {
            string ligne = Sejour().ToString();
            Rsa223 rsa = Rsa223.ParseLigneRSA(ligne);

            Assert.Equal(7, rsa.IndexRSA);
            Assert.Equal("14Z02A", rsa.GhmGenrsa);
            Assert.Equal(2, rsa.NbRum);
            Assert.Equal("m", rsa.Sexe);
            Assert.Equal(3, rsa.MoisSortie);
            Assert.Equal(2023, rsa.AnneeSortie);
            // The header holds "o80   " at 202, and the expected Dp is "O80   ".
            Assert.Equal("O80   ", rsa.Dp);
            Assert.Equal("O800  Z380  ", rsa.DpRum);
            // Each unit contributes two 4-character types, each followed by ";", so two units give
            // four entries.
            Assert.Equal("01  ;    ;07  ;    ;", rsa.TypeUm);
            Assert.Equal("Z370  ;e669  ;", rsa.ListDas);
            // The first unit's DR E660 is listed with a '*' ahead of the diagnosis e669, and Z370
            // does not appear.
            Assert.Equal("E660  *;e669  ;", rsa.ListDasOBE);
            // TypeActe keeps the first 7 characters of each act in input order, while ActeCCAM
            // sorts them ascending and ends each with ";".
            Assert.Equal(new[] { "HFMC007", "HFMA009" }, rsa.TypeActe);
            Assert.Equal("HFMA009;HFMC007;", rsa.ActeCCAM);
            Assert.True(rsa.SejourAccouch);
            Assert.True(rsa.MatPrem2j && rsa.ReaPrem2j && rsa.ZsPrem2j && rsa.SejourMultirum);
            Assert.True(rsa.VerifRsaDansList(new List<Rsa223> { Rsa223.ParseLigneRSA(ligne) }));
            // A line with another index (8) and one unit does not match, so VerifRsaDansList
            // returns false.
            Assert.False(rsa.VerifRsaDansList(new List<Rsa223> { Rsa223.ParseLigneRSA(new RsaLigne(8).Um(GEO).ToString()) }));
        }

        [Fact]
        public void Rsa223_DrapeauxAnesthesieUhcdHppEtPremiersJours()
        {
            // Anaesthesia is the activity, the 11th character of an act (after code, extension and phase);
            // HPP comes from a unit's DR when no diagnosis has it;
            // UHCD needs a single unit; a first unit of 2 days keeps the second unit out of the *Prem2j flags.
            Rsa223 un = Rsa223.ParseLigneRSA(new RsaLigne(1).Um(GEO, "A00", "O721", "0001", "07  ").Acte("HFMA0090004").ToString());
            // Here the first unit lasts "0002" and has type "03  ", and the act's 11th character
            // is '0', not '4'.
            Rsa223 deux = Rsa223.ParseLigneRSA(new RsaLigne(2).Um(GEO, "A00", "", "0002", "03  ").Um(AUTRE, "A00", "", "0000", "02  ").Da("O720").Acte("HFMA0090401").ToString());

            Assert.True(un.SejourAnesth && un.SejourHPP && un.TopUHCD && un.ZsPrem2j);
            Assert.False(un.SejourAccouch);
            Assert.False(deux.SejourAnesth || deux.TopUHCD || deux.SiPrem2j);
            Assert.True(deux.ScPrem2j && deux.SejourHPP);
        }

        [Fact]
        public void Rsa223_LigneTropCourteLeveUneException()
        {
            // 200 characters is shorter than the 238-character header; Rsa223 throws here, while
            // the 224 and 225 readers return null for a short line.
            Assert.Throws<ArgumentOutOfRangeException>(() => Rsa223.ParseLigneRSA(new string(' ', 200)));
        }

        [Theory]
        [InlineData(224)]
        [InlineData(225)]
        public void Rsa_FiltreParLaPremiereUniteEtSansFiltre(int format)
        {
            string ligne = Sejour().ToString();
            dynamic rsa = Filtre(format, GEO, ligne);

            // GEO matches the first unit, so the filtered reader keeps the line and reports that
            // finess.
            Assert.Equal(GEO, rsa.FinessGeo);
            Assert.Equal(7, rsa.IndexRSA);
            Assert.Equal("O800  Z380  ", rsa.DpRum);
            // DR values of both units are joined with no separator; the second unit's blank DR
            // gives six spaces.
            Assert.Equal("E660        ", rsa.DrRum);
            Assert.Equal("Z370  ;e669  ;", rsa.ListDas);
            Assert.Equal("E660  *;e669  ;", rsa.ListDasOBE);
            // ListCCAM keeps each full 11-character act, padded by the reader, in input order.
            Assert.Equal("HFMC00700  ;HFMA0090004;", rsa.ListCCAM);
            Assert.Equal("HFMA009;HFMC007;", rsa.ActeCCAM);
            Assert.True(rsa.SejourAccouch && rsa.SejourAnesth && rsa.ReaPrem2j && rsa.ZsPrem2j);
            Assert.False(rsa.TopUHCD);
            // The second unit's finess does not keep the line.
            Assert.Null(Filtre(format, AUTRE, ligne));

            dynamic tous = SansFiltre(format, ligne);
            // Without a filter the reported FinessGeo is AUTRE, the last unit's finess.
            Assert.Equal(AUTRE, tous.FinessGeo);
            Assert.Equal("O800  Z380  ", tous.DpRum);
            // The list's element type must match the format, so dynamic picks List<Rsa224> or
            // List<Rsa225> at run time for tous.
            Assert.True(rsa.VerifRsaDansList(format == 224 ? (dynamic)new List<Rsa224> { tous } : new List<Rsa225> { tous }));
            Assert.False(rsa.VerifRsaDansList(format == 224 ? (dynamic)new List<Rsa224>() : new List<Rsa225>()));
        }

        [Theory]
        [InlineData(224)]
        [InlineData(225)]
        public void Rsa_DpaGardeLUniteQuiADonneLeDp(int format)
        {
            // Setting 200 to "02" makes the second unit the one the DPA reader keeps.
            string ligne = Sejour("02").ToString();
            dynamic rsa = Dpa(format, AUTRE, ligne);

            Assert.Equal(AUTRE, rsa.FinessGeo);
            Assert.Equal("Z380  ", rsa.DpRum);
            // Only the second unit's two types remain, since the DPA reader keeps only that unit.
            Assert.Equal("07  ;    ;", rsa.TypeUm);
            Assert.True(rsa.ZsPrem2j);
            Assert.False(rsa.ReaPrem2j);
            Assert.Null(Dpa(format, GEO, ligne));
            // With "00" at 200 no unit is chosen, so the DPA reader returns null.
            Assert.Null(Dpa(format, AUTRE, Sejour("00").ToString()));
            // Overwriting the 10 digits at 12 changes the index read, here 2254.
            Assert.Equal(2254, Dpa(format, AUTRE, Sejour("02").Set(12, "0000002254").ToString()).IndexRSA);
        }

        [Theory]
        [InlineData(224)]
        [InlineData(225)]
        public void Rsa_AtbirPccLitToutesLesUnitesEtFiltreSurLUniteDuDp(int format)
        {
            string ligne = Sejour("02").ToString();
            dynamic rsa = AtbirPcc(format, AUTRE, ligne);

            Assert.Equal(AUTRE, rsa.FinessGeo);
            // Unlike the filtered reader, each unit's DP and DR are listed with a ";" after each.
            Assert.Equal("O800  ;Z380  ;", rsa.DpRum);
            Assert.Equal("E660  ;      ;", rsa.DrRum);
            Assert.True(rsa.TopUHCD);
            Assert.Null(AtbirPcc(format, GEO, ligne));
        }

        [Theory]
        [InlineData(224)]
        [InlineData(225)]
        public void Rsa_DrapeauxRcpTrsIraHppEtTempsPartiel(int format)
        {
            // "xx" at 61 makes the month unreadable, giving 13 below; acts shorter than 24
            // characters are padded with spaces.
            string actes = new RsaLigne(1).Set(61, "xx").Um(GEO, "A00", "", "0002", "03AP").Um(AUTRE, "A00", "", "0000", "02  ").Da("O721")
                .Acte("FELF011").Acte("JVJF002").Acte("ZZNL0010").Acte("HFMA0090004").ToString();
            dynamic rsa = Filtre(format, GEO, actes);

            Assert.True(rsa.TRS && rsa.IRA && rsa.SejRcp && rsa.SejourAnesth && rsa.SejourHPP && rsa.TypeUm1erP && rsa.ScPrem2j);
            Assert.False(rsa.SiPrem2j || rsa.TopUHCD || rsa.SejourAccouch);
            Assert.Equal(13, rsa.MoisSortie);

            dynamic sansActe = Filtre(format, GEO, new RsaLigne(2).Um(GEO, "A00", "O720", "0001", "07  ").ToString());
            Assert.False(sansActe.TRS || sansActe.IRA || sansActe.SejRcp || sansActe.SejourAnesth || sansActe.TypeUm1erP);
            Assert.True(sansActe.SejourHPP && sansActe.TopUHCD);
            // With no act, ActeCCAM is null rather than an empty string.
            Assert.Null(sansActe.ActeCCAM);
        }

        [Fact]
        public void Rsa_ValeursDeRepliDesChampsIllisibles()
        {
            // At 61, the two spaces and "20x3" leave the month blank and the year unreadable; the
            // expected fallbacks are 13 and 2050.
            string ligne = new RsaLigne(1).Set(61, "  20x3").Um(GEO).ToString();
            Rsa223 rsa223 = Rsa223.ParseLigneRSA(ligne);
            Rsa225 rsa225 = Rsa225.ParseLigneRSA(ligne);

            Assert.Equal(new[] { 13, 2050, 1, 2, 2050 }, new[] { rsa223.MoisSortie, rsa223.AnneeSortie, rsa223.NbSeances, rsa223.LitSoinsPalliatifs, rsa223.AnneeIVGPrécédente });
            Assert.Equal(new[] { 13, 2050, 1, 2 }, new[] { rsa225.MoisSortie, rsa225.AnneeSortie, rsa225.NbSeances, rsa225.LitSoinsPalliatifs });
            // Position 58 is blank on this line, and Rsa225 gives "f".
            Assert.Equal("f", rsa225.Sexe);
        }

        [Theory]
        [InlineData(224)]
        [InlineData(225)]
        public void Rsa_LigneIllisibleDonneNull(int format)
        {
            // Cutting the 430-character Sejour line at 400 drops part of the act block, so the
            // line no longer matches its own counts.
            string courte = Sejour().ToString().Substring(0, 400);
            Assert.Null(Filtre(format, GEO, courte));
            Assert.Null(SansFiltre(format, courte));
            Assert.Null(Dpa(format, GEO, courte));
            Assert.Null(AtbirPcc(format, GEO, courte));
            // No unit: the unfiltered reader has no unit type to read.
            Assert.Null(SansFiltre(format, new RsaLigne(1).ToString()));
        }
    }
}
