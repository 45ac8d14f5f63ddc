/*
 * Checks the parsers of the PMSI line layouts (RSF invoice A/B, RSF A/B, ANO, ASO, TRA) on lines
 * built with Ligne, or a raw string for ASO. Each test parses a good line, compares its fields,
 * then checks that a line of the wrong record type or size gives null.
 */
using System;
using System.Collections.Generic;
using QUATEVIA.UtilsLoTas;
using Quatevia.Lotas.Domaine;
using Xunit;
using static Quatevia.Tests.Domaine.Lignes;

namespace Quatevia.Tests.Domaine
{
    public class FichiersTests
    {
        [Fact]
        public void Rsf_LitLaLigneA()
        {
            Rsf rsf = Rsf.Parse(Ligne(187, 0, "a", 10, "        1234", 50, "FACT00001"));

            // Blanks then 1234 come back zero-padded to 20 characters.
            Assert.Equal("00000000000000001234", rsf.NumeroRss);
            Assert.Equal("FACT00001", rsf.NoFacture);
            // The lowercase "a" above is accepted, so the record type is matched without case; a
            // line built with 186 instead of 187 is refused.
            Assert.Null(Rsf.Parse(Ligne(187, 0, "B")));
            Assert.Null(Rsf.Parse(Ligne(186, 0, "A")));
        }

        [Fact]
        public void RsfFacture_LitLesLignesAEtB()
        {
            string ligneA = Ligne(168, 0, "A", 1, "750000011", 30, "1", 32, "1234567890123", 50, "FACT00001", 68, "15061980", 77, "01032023", 85, "05032023");
            RSF_A a = RSF_A.Parse(ligneA);
            RSF_B b = RSF_B.Parse(Ligne(154, 0, "b", 1, "750000011", 30, "1234567890123", 48, "FACT00001", 62, "01032023", 70, "0503202x", 78, "ghs  ", 83, " 2 ", 139, "6523"));

            Assert.Equal(new object[] { "750000011", "FACT00001", "1234567890123", "M", new DateTime(1980, 6, 15), new DateTime(2023, 3, 5) },
                new object[] { a.Finess, a.NoFacture, a.NoSecu, a.Sexe, a.DateNaissance, a.DateFin });
            // Born 15/06/1980 and ending 05/03/2023: 2023 minus 1980 is 43, less one because the
            // June birthday is not yet reached, giving 42.
            Assert.Equal(42, a.Age);
            // "ghs  " is trimmed and upper-cased, " 2 " reads as 2, and the unreadable "0503202x"
            // gives DATE_FIN_DEFAUT.
            Assert.Equal(new object[] { "GHS", 2, "6523", new DateTime(2023, 3, 1), UtilsLoTas.DATE_FIN_DEFAUT },
                new object[] { b.CodeActe, b.Quantite, b.NoGhs, b.DateDebut, b.DateFin });
            // Two parses of one line are equal, and VerifDansList finds a match; changing only the
            // invoice number makes it absent.
            Assert.True(a.Equals(RSF_A.Parse(ligneA)));
            Assert.True(a.VerifDansList(new List<RSF_A> { RSF_A.Parse(ligneA) }));
            Assert.False(a.VerifDansList(new List<RSF_A> { RSF_A.Parse(ligneA.Replace("FACT00001", "FACT00002")) }));
            // Equal although record-type case, act code, dates, quantity and GHS number differ;
            // only finess, social security number and invoice match.
            Assert.True(b.Equals(RSF_B.Parse(Ligne(154, 0, "B", 1, "750000011", 30, "1234567890123", 48, "FACT00001", 78, "AUTRE"))));
        }

        [Fact]
        public void RsfFacture_DateIllisibleSexeEtLigneRefusee()
        {
            RSF_A a = RSF_A.Parse(Ligne(168, 0, "A", 30, "2", 68, "31021980", 77, "01032023"));

            // Both dates give DATE_FIN_DEFAUT: 31 February does not exist, and the end date is
            // read at offset 85, left blank here; a missing date makes Age -1.
            Assert.Equal(UtilsLoTas.DATE_FIN_DEFAUT, a.DateNaissance);
            Assert.Equal(UtilsLoTas.DATE_FIN_DEFAUT, a.DateFin);
            Assert.Equal(-1, a.Age);
            // Sex code "2" reads as "F", as "1" gave "M" above.
            Assert.Equal("F", a.Sexe);
            Assert.Null(RSF_A.Parse(Ligne(168, 0, "B")));
            Assert.Null(RSF_A.Parse(Ligne(167, 0, "A")));
            Assert.Null(RSF_B.Parse(Ligne(154, 0, "A")));
            Assert.Null(RSF_B.Parse(Ligne(155, 0, "B")));
        }

        [Fact]
        public void RsfAEtB_LisentLesLignesEtCherchentLesDoublons()
        {
            RsfA a = RsfA.Parse(Ligne(165, 0, "0000000012", 10, "A", 15, "202303", 21, "750000011", 30, "042", 33, "1"));
            RsfB b = RsfB.Parse(Ligne(116, 0, "0000000012", 10, "b", 15, "2023xx", 21, "750000011", 40, "ghs", 45, "003", 101, "6523"));

            // "202303" splits into 2023 and 3, "042" reads as 42, and sex "1" gives lowercase "m",
            // unlike RSF_A.
            Assert.Equal(new object[] { 12, 2023, 3, "750000011", 42, "m" }, new object[] { a.IndexRsfA, a.AnneeSortie, a.MoisSortie, a.Finess, a.AgeAnnee, a.Sexe });
            // The unreadable month "xx" reads as 13.
            Assert.Equal(new object[] { 12, 2023, 13, "750000011", "GHS", 3, "6523" }, new object[] { b.IndexRsfA, b.AnneeSortie, b.MoisSortie, b.Finess, b.CodeActe, b.Quantite, b.NunGhs });
            // A match needs both finess and index to be equal.
            Assert.True(a.VerifDansList(new List<RsfA> { new RsfA { Finess = "750000011", IndexRsfA = 12 } }));
            Assert.False(a.VerifDansList(new List<RsfA> { new RsfA { Finess = "920000022", IndexRsfA = 12 } }));
            // Here the record type sits at offset 10, after the index.
            Assert.Null(RsfA.Parse(Ligne(165, 10, "B")));
            Assert.Null(RsfA.Parse(Ligne(164, 10, "A")));
            Assert.Null(RsfB.Parse(Ligne(116, 10, "A")));
            Assert.Null(RsfB.Parse(Ligne(117, 10, "B")));
        }

        [Fact]
        public void Ano_LitLIndexLeNumeroAnonymeEtLeCodeRetour()
        {
            Ano ano = Ano.ParseLigneANO(Ligne(79, 21, "0 0 0 0 1", 30, "ABCDEFGHIJKLMNOPQ", 64, "00042", 69, "0000000012"));

            Assert.Equal(12, ano.IndexRSA);
            Assert.Equal(42, ano.NumSejour);
            Assert.Equal("ABCDEFGHIJKLMNOPQ", ano.NumeroAnonyme);
            // Each blank of "0 0 0 0 1" reads as a zero, giving nine digits.
            Assert.Equal("000000001", ano.CodeRetour);
            Assert.Null(Ano.ParseLigneANO(Ligne(78)));
        }

        [Fact]
        public void Aso_LitLeCoupleGhmCode()
        {
            Aso aso = Aso.ParseLigneASO("05M04T;6");

            Assert.Equal("05M04T", aso.Ghm);
            Assert.Equal("6", aso.CodeAso);
            // An empty line or one without a semicolon gives null.
            Assert.Null(Aso.ParseLigneASO(""));
            Assert.Null(Aso.ParseLigneASO("05M04T"));
        }

        [Fact]
        public void Tra_LitLIndexLeNumeroRssEtLesDates()
        {
            Tra tra = Tra.ParseLigneTRA(Ligne(82, 0, "0000000012", 10, "1234", 40, "ADM42", 60, "05012016", 74, "07012016"));

            Assert.Equal(12, tra.IndexRSA);
            Assert.Equal("00000000000000001234", tra.NumeroRSS);
            // The administrative number keeps its trailing blanks, unlike the zero-padded RSS
            // number.
            Assert.Equal("ADM42".PadRight(20), tra.NumeroAdministratif);
            // Dates are rewritten from ddMMyyyy to dd/MM/yyyy, and the entry month and year come
            // from the entry date.
            Assert.Equal("05/01/2016", tra.DateEntree);
            Assert.Equal("07/01/2016", tra.DateSortie);
            Assert.Equal(new[] { 1, 2016 }, new[] { tra.MoisEntree, tra.AnneeEntree });
            Assert.Null(Tra.ParseLigneTRA(Ligne(81)));
        }
    }
}
