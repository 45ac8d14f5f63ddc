using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Quatevia.ControlFiness;
using Xunit;

namespace Quatevia.Tests.ControlFiness
{
    public class CtrlFinessSrvTests
    {
        /// <summary>
        /// Eleven fields, quoted, with a tab as the last field: Mco_Ace and Mco_Smur take Mco's
        /// value, and the year is empty.
        /// </summary>
        private const string ONZE = "\"750000011\";\"750000010\";\"750000012\";\"CH Exemple\";1;0;0;1;\"R11\";\"2\";\t";
        /// <summary>
        /// Thirteen unquoted fields: Mco, Mco_Ace, Mco_Smur, Ssr, Had, Psy, IdRes, Niveau and Annee
        /// each have their own field.
        /// </summary>
        private const string TREIZE = "920000022;920000020;920000023;Clinique;1;0;0;0;1;0;R11;1;2023";

        /// <summary>Writes the lines encrypted as the referential is: Base64 of AES-CBC, key SHA-256 and IV MD5 of the key string.</summary>
        private static string Referentiel(params string[] lignes)
        {
            byte[] cle = Encoding.UTF8.GetBytes("<DECRYPTION_KEY>");
            // The lines are joined with CRLF before encryption, so the loader splits the clear
            // text on line breaks.
            byte[] clair = Encoding.UTF8.GetBytes(string.Join("\r\n", lignes));
            using (Rijndael rijndael = Rijndael.Create())
            using (SHA256 sha256 = SHA256.Create())
            using (MD5 md5 = MD5.Create())
            using (ICryptoTransform crypteur = rijndael.CreateEncryptor(sha256.ComputeHash(cle), md5.ComputeHash(cle)))
            {
                string chemin = Path.GetTempFileName();
                File.WriteAllText(chemin, Convert.ToBase64String(crypteur.TransformFinalBlock(clair, 0, clair.Length)));
                return chemin;
            }
        }

        /// <summary>
        /// One referential of ONZE then TREIZE, loaded once and shared by every test of the class.
        /// </summary>
        private static readonly CtrlFinessSrv srv = new CtrlFinessSrv(Referentiel(ONZE, TREIZE));

        [Fact]
        public void Chargement_LitLesLignesDeOnzeEtTreizeChamps()
        {
            Assert.Equal(2, srv.LstFinessReferentiel.Count);
            CtrlFiness onze = srv.LstFinessReferentiel[0], treize = srv.LstFinessReferentiel[1];
            Assert.Equal(new[] { "750000011", "750000010", "750000012", "CH Exemple", "1", "1", "1", "0", "0", "1", "R11", "2", "" },
                new[] { onze.Finesspmsi, onze.NoFinessJur, onze.NoFinessEta, onze.RaiSocEt, onze.Mco, onze.Mco_Ace, onze.Mco_Smur, onze.Ssr, onze.Had, onze.Psy, onze.IdRes, onze.Niveau, onze.Annee });
            Assert.Equal(new[] { "920000022", "1", "0", "0", "0", "1", "0", "R11", "1", "2023" },
                new[] { treize.Finesspmsi, treize.Mco, treize.Mco_Ace, treize.Mco_Smur, treize.Ssr, treize.Had, treize.Psy, treize.IdRes, treize.Niveau, treize.Annee });
            // A two-field and a one-field line of digits are skipped without error, unlike
            // "abc;def" in Chargement_RefuseUneLigneFautive. The kept lines stay in file order.
            Assert.Equal(new[] { "750000011", "920000022" }, new CtrlFinessSrv(Referentiel("750000011;750000010", ONZE, "750000011", TREIZE)).LstFinessReferentiel.Select(f => f.Finesspmsi));
        }

        [Fact]
        public void RechListFinessParCol_DonneLesLignesDeLaValeur()
        {
            Assert.Equal("750000011", Assert.Single(srv.RechListFinessParCol(NomColonne.noFinessEta, "750000012")).Finesspmsi);
            // Both lines have Mco "1", so both are found.
            Assert.Equal(2, srv.RechListFinessParCol(NomColonne.Mco, "1").Count);
            // Only TREIZE has Mco_Smur "0"; ONZE's Mco_Smur is copied from its Mco of 1.
            Assert.Equal("920000022", Assert.Single(srv.RechListFinessParCol(NomColonne.mco_smur, "0")).Finesspmsi);
            // No match gives an empty list, not null.
            Assert.Empty(srv.RechListFinessParCol(NomColonne.annee, "1999"));
        }

        [Fact]
        public void ExistFiness_ParChampEtParAnnee()
        {
            Assert.True(srv.ExistFiness("750000011", "750000012", Champ.Mco));
            // McoAce is true for ONZE because its eleven fields give McoAce the value of Mco.
            Assert.True(srv.ExistFiness("750000011", "750000012", Champ.McoAce));
            Assert.False(srv.ExistFiness("750000011", "750000012", Champ.Ssr));
            // Both finess must be on the same line: ONZE's PMSI finess with TREIZE's establishment
            // gives false.
            Assert.False(srv.ExistFiness("750000011", "920000023", Champ.Mco));
            Assert.False(srv.ExistFiness("920000022", "920000023", Champ.mco_smur));
            // ExistFinessAnnee also compares the Annee field: "2022" fails below for the same
            // line.
            Assert.True(srv.ExistFinessAnnee("920000022", "920000023", Champ.Had, "2023"));
            Assert.False(srv.ExistFinessAnnee("920000022", "920000023", Champ.Had, "2022"));
            Assert.False(srv.ExistFinessAnnee("920000022", "920000023", Champ.Psy, "2023"));
        }

        [Fact]
        public void Chargement_RefuseUneLigneFautive()
        {
            // Assert.Throws needs exactly Exception, not a subclass. The message is the prefix,
            // the marker and a trailing space.
            Assert.Equal("Chargetablefiness : " + CtrlFConstantes.C_MSG_DELIMITEUR + " ",
                Assert.Throws<Exception>(() => new CtrlFinessSrv(Referentiel(ONZE, "abc;def"))).Message);
            // Removing "R11" leaves an empty IdRes field, and the line is refused.
            Assert.Equal("Chargetablefiness : " + CtrlFConstantes.C_MSG_ID_RES_VIDE + " ",
                Assert.Throws<Exception>(() => new CtrlFinessSrv(Referentiel(ONZE.Replace("\"R11\"", "")))).Message);
            // An empty year is refused on a thirteen-field line, though the eleven-field ONZE
            // loads with an empty year.
            Assert.Equal("Chargetablefiness : " + CtrlFConstantes.C_MSG_ANNEE_VIDE + " ",
                Assert.Throws<Exception>(() => new CtrlFinessSrv(Referentiel(TREIZE.Replace("2023", "")))).Message);
            // Each check must throw its own marker, or the three asserts above could not tell them
            // apart.
            Assert.NotEqual(CtrlFConstantes.C_MSG_ID_RES_VIDE, CtrlFConstantes.C_MSG_ANNEE_VIDE);
        }
    }
}
