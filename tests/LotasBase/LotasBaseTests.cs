/*
 * Tests the Tools archive and backup writers, archive transmission, and the ImporterSrv e-PMSI
 * lookup against a local folder used as the platform. The constructor makes a unique temporary
 * folder, points Settings.Default at it, writes a one-row CSV, and writes
 * EPOPClientConfiguration.xml in the application base folder with EpmsiURL set to the "epmsi"
 * subfolder; Dispose deletes the folder. Some tests rewrite the configuration halfway through to
 * point at a missing folder or a closed port. Because Settings.Default and the configuration file
 * are shared by the whole process, the class sits in a collection so its tests do not run in
 * parallel.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Quatevia.ePMSI;
using Quatevia.LotasBase;
using Quatevia.LotasBase.Common;
using Quatevia.LotasBase.Domaine;
using Quatevia.LotasBase.Service;
using Quatevia.Outils.ParamRep.Properties;
using Xunit;

namespace Quatevia.Tests.LotasBase
{
    /// <summary>Each test works in its own folder; Settings.Default and the client configuration file are shared, so these tests run one at a time.</summary>
    [Collection("Settings et configuration e-PMSI")]
    public class LotasBaseTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own GUID-named folder.
        /// </summary>
        private readonly string travail = Path.Combine(Path.GetTempPath(), "lotas-" + Guid.NewGuid().ToString("N"));
        private readonly string plateforme;
        private readonly string fichier;

        public LotasBaseTests()
        {
            // ReponseEpmsi writes the files the platform lookup reads here, and
            // TransmissionArchive copies archives into this folder.
            plateforme = Directory.CreateDirectory(Path.Combine(travail, "epmsi")).FullName;
            Settings.Default.RepertoireTravail = travail;
            Settings.Default.RepertoireSauvegarde = Path.Combine(travail, "Sauvegarde");
            fichier = Path.Combine(travail, "donnees.csv");
            File.WriteAllText(fichier, "finess;erreur\n750000011;1\n");
            Configuration(plateforme);
        }

        public void Dispose()
        {
            Directory.Delete(travail, true);
        }

        private static void Configuration(string epmsiUrl, bool direct = true, int port = 0)
        {
            EPOPClientConfiguration configuration = new EPOPClientConfiguration { DirectConnect = direct, EpmsiURL = epmsiUrl, EpopServerIP = "127.0.0.1", EpopServerPort = port };
            using (StreamWriter ecrivain = new StreamWriter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EPOPClientConfiguration.xml")))
            {
                new XmlSerializer(typeof(EPOPClientConfiguration)).Serialize(ecrivain, configuration);
            }
        }

        private static string[] Entrees(string zip)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                // Names are sorted so the assertions do not depend on entry order in the zip.
                return archive.Entries.Select(e => e.Name).OrderBy(n => n).ToArray();
            }
        }

        private void ReponseEpmsi(string nomArchive, string signature, string region = "true")
        {
            // The response file is named for finess 750000010, year 2023 and month 12; a null
            // region leaves out the VALIDATION line, and any other month or finess finds no file.
            File.WriteAllText(Path.Combine(plateforme, "750000010.2023.12.txt"), "NOM_ARCHIVE=" + nomArchive + "\nSIGNATURE=" + signature + "\n" + (region == null ? "" : "VALIDATION=region_validated:" + region + "\n"));
        }

        /// <summary>A pair NOM.&lt;suffixe&gt;.in.zip / .out.zip in the backup folder; gives the SHA-1 of the .in.zip.</summary>
        private string Paire(string dossier, string suffixe, params string[] fichiersSortie)
        {
            Directory.CreateDirectory(dossier);
            string entree = Path.Combine(dossier, "NOM." + suffixe + ".in.zip");
            File.WriteAllText(entree, "entree");
            using (ZipArchive sortie = ZipFile.Open(Path.Combine(dossier, "NOM." + suffixe + ".out.zip"), ZipArchiveMode.Create))
            {
                // Each output entry is a copy of the CSV under the given name, so only the entry
                // names matter to the tests.
                foreach (string nom in fichiersSortie) sortie.CreateEntryFromFile(fichier, nom);
            }
            using (SHA1 sha1 = SHA1.Create())
            {
                // BitConverter gives uppercase hex pairs joined by '-', which are removed to get
                // the form used as SIGNATURE.
                return BitConverter.ToString(sha1.ComputeHash(File.ReadAllBytes(entree))).Replace("-", "");
            }
        }

        [Fact]
        public void EcrireArchiveEpop_NommeParFinessGeoOuJuridiqueEtContientLesDonnees()
        {
            // The overload with the extra finess names the archive by that second finess
            // (750000011); the other uses the first one (750000010).
            string geo = Tools.EcrireArchiveEpop(fichier, "750000010", "750000011", "09022010143005", "dgf", Tools.Theme.PPHPP, "SIG", "2010", "2");
            string juridique = Tools.EcrireArchiveEpop(fichier, "750000010", "09022010143005", "dgf", Tools.Theme.DIA_RSF, "SIG", "2010", "2");

            Assert.Equal(travail + @"\Export\750000011.2010.2.09022010143005.hpp.ipaqh.zip", geo);
            Assert.Equal(travail + @"\Export\750000010.2010.2.09022010143005.dia_rsf.ipaqh.zip", juridique);
            Assert.Equal(new[] { "Data.zip", "ePOPArchive.xml" }, Entrees(geo));
            Assert.Equal(new[] { "Data.zip", "ePOPArchive.xml" }, Entrees(juridique));
            // The intermediate Data.zip and ePOPArchive.xml are left in Temp after writing, so
            // their contents can be checked.
            Assert.Equal(new[] { "donnees.csv" }, Entrees(Path.Combine(travail, "Temp", "Data.zip")));
            string descripteur = File.ReadAllText(Path.Combine(travail, "Temp", "ePOPArchive.xml"));
            Assert.Contains("<Finess>750000010</Finess>", descripteur);
            Assert.Contains("<SignatureApplicationGeneratrice>SIG</SignatureApplicationGeneratrice>", descripteur);
            // A missing input file gives an empty string instead of an exception.
            Assert.Equal(string.Empty, Tools.EcrireArchiveEpop(Path.Combine(travail, "absent.csv"), "750000010", "09022010143005", "dgf", Tools.Theme.OBE, "SIG", "2010", "2"));
        }

        [Fact]
        public void EcrireSauvegarde_ZippeLeFichierEtSaSynthese()
        {
            string synthese = Path.Combine(travail, "synthese.txt");
            File.WriteAllText(synthese, "3 erreurs");

            Tools.EcrireSauvegarde(fichier, synthese, "750000010", "09022010143005", Tools.Theme.OBE, "2010", "2");

            // Here the theme follows the date directly, with no dot, unlike the export archive
            // names.
            Assert.Equal(new[] { "donnees.csv", "synthese.txt" }, Entrees(Path.Combine(travail, "Sauvegarde", "750000010.2010.2.09022010143005obe.zip")));
            Assert.Throws<LotasException>(() => Tools.EcrireSauvegarde(fichier, Path.Combine(travail, "absent.txt"), "750000010", "1", Tools.Theme.OBE, "2010", "2"));
        }

        [Fact]
        public void TransmissionArchive_EnvoieLArchiveDeLAnneeEtDeLaDate()
        {
            string voulue = Tools.EcrireArchiveEpop(fichier, "750000010", "09022010143005", "dgf", Tools.Theme.OBE, "SIG", "2010", "2");
            Tools.EcrireArchiveEpop(fichier, "750000010", "10022010143005", "dgf", Tools.Theme.OBE, "SIG", "2010", "2");
            Tools.EcrireArchiveEpop(fichier, "750000010", "09022010143005", "dgf", Tools.Theme.OBE, "SIG", "2011", "2");

            // No archive exists for 2012, so nothing is copied.
            Tools.TransmissionArchive("2012", "Archive - 2010/02/09 14:30:05", Tools.Theme.OBE);
            Assert.Empty(Directory.GetFiles(plateforme));

            Tools.TransmissionArchive("2010", "Archive - 2010/02/09 14:30:05", Tools.Theme.OBE);
            // Only the archive whose year is 2010 and whose date matches the label's 2010/02/09
            // 14:30:05 is copied; the 10022010 archive and the 2011 archive stay behind.
            Assert.Equal(new[] { "750000010.2010.2.09022010143005.obe.ipaqh.zip" }, Directory.GetFiles(plateforme).Select(Path.GetFileName));
            Assert.Equal(File.ReadAllBytes(voulue), File.ReadAllBytes(Path.Combine(plateforme, "750000010.2010.2.09022010143005.obe.ipaqh.zip")));
        }

        [Fact]
        public void ChargerInfoPMSI_LitLaReponseDEpmsiOuEchoueHorsLigne()
        {
            ReponseEpmsi("NOM", "ABC123");
            ImporterSrv srv = new ImporterSrv();

            Assert.True(srv.ChargerInfoPMSI("750000010", 2023, 12, Statut.dgf));
            Assert.Equal("ABC123", srv.SignatureArchivePMSI);
            Assert.Equal("NOM", srv.NomArchivePMSI);
            Assert.Equal("true", srv.Region_validated);

            // No response file exists for month 11, and the lookup still returns true, with "KO"
            // as name and signature and "false" for the region.
            Assert.True(srv.ChargerInfoPMSI("750000010", 2023, 11, Statut.oqn));
            Assert.Equal("KO", srv.SignatureArchivePMSI);
            Assert.Equal("KO", srv.NomArchivePMSI);
            Assert.Equal("false", srv.Region_validated);

            Configuration(Path.Combine(travail, "absent"));
            Assert.False(srv.ChargerInfoPMSI("750000010", 2023, 12, Statut.dgf));

            TcpListener ecoute = new TcpListener(IPAddress.Loopback, 0);
            ecoute.Start();
            // Opening and then stopping a listener on port 0 gives a free port that nothing
            // listens on, so the connection fails.
            int portFerme = ((IPEndPoint)ecoute.LocalEndpoint).Port;
            ecoute.Stop();
            Configuration(plateforme, false, portFerme);
            Assert.False(srv.ChargerInfoPMSI("750000010", 2023, 12, Statut.dgf));
        }

        [Fact]
        public void RecupereFichierValiderEPmsi_ExtraitLeFichierRsaDeLArchiveValidee()
        {
            string sauvegarde = Path.Combine(travail, "archives");
            // The response's signature is the SHA-1 of NOM.a.in.zip, so this pair is the validated
            // archive.
            ReponseEpmsi("NOM", Paire(sauvegarde, "a", "resultat.rsa", "resultat.err.txt", "lisezmoi.txt"));
            ImporterSrv srv = new ImporterSrv { RepTrav = travail };

            string rsa = srv.RecupereFichierValiderEPmsi("750000010", 2023, 12, Statut.dgf, "mco", sauvegarde);

            Assert.Equal(Path.Combine(travail + @"\Temp\", "resultat.rsa"), rsa);
            // Temp gets the .rsa and lisezmoi.txt entries but not resultat.err.txt.
            Assert.Equal(new[] { "lisezmoi.txt", "resultat.rsa" }, Directory.GetFiles(Path.Combine(travail, "Temp")).Select(Path.GetFileName).OrderBy(n => n));
            // Month 11 has no response file, so no archive is found and the result is an empty
            // string.
            Assert.Equal("", srv.RecupereFichierValiderEPmsi("750000010", 2023, 11, Statut.dgf, "mco", sauvegarde));
        }

        [Fact]
        public void RecupereFichierValiderEPmsi_DitPourquoiIlNeTrouvePasLArchive()
        {
            string sauvegarde = Path.Combine(travail, "archives");
            string signature = Paire(sauvegarde, "a", "resultat.rsa");
            ImporterSrv srv = new ImporterSrv { RepTrav = travail };
            Func<string, string> recuperer = dossier => srv.RecupereFichierValiderEPmsi("750000010", 2023, 12, Statut.dgf, "mco", dossier);

            string nonValidee = "Erreur: l' « archive PMSI : NOM.*.zip » qui correspond à la dernière transmission e-PMSI, n'est pas validé par la région";
            // Each ReponseEpmsi call rewrites the response to change one condition; a region of
            // "false" and a missing VALIDATION line give the same message.
            ReponseEpmsi("NOM", signature, "false");
            Assert.Equal(nonValidee, recuperer(sauvegarde));
            ReponseEpmsi("NOM", signature, null);
            Assert.Equal(nonValidee, recuperer(sauvegarde));
            ReponseEpmsi("NOM", signature);
            Assert.Equal("Erreur: Vous devez sélectionner le répertoire de vos « archives PMSI » ", recuperer(""));
            ReponseEpmsi("AUTRE", signature);
            Assert.Equal("Erreur: Le dossier indiqué ne comporte aucune « archive PMSI » composée de 2 fichiers nommés 'AUTRE.*.in.zip' et 'AUTRE.*.out.zip'", recuperer(sauvegarde));
            // A signature that matches no .in.zip gives the not-found message.
            ReponseEpmsi("NOM", "0000");
            Assert.Equal("Erreur: Le dossier indiqué ne comporte pas l' « archive PMSI » qui correspond à la dernière transmission e-PMSI : NOM.*.zip", recuperer(sauvegarde));
            // The b pair's .in.zip has the same content as a's, so two pairs now share the
            // signature, and the expected message is still not-found.
            ReponseEpmsi("NOM", Paire(sauvegarde, "b", "resultat.rsa"));
            Assert.Equal("Erreur: Le dossier indiqué ne comporte pas l' « archive PMSI » qui correspond à la dernière transmission e-PMSI : NOM.*.zip", recuperer(sauvegarde));

            string sansRsa = Path.Combine(travail, "sansRsa");
            ReponseEpmsi("NOM", Paire(sansRsa, "a", "resultat.txt"));
            // A matching pair whose output holds no .rsa entry throws LotasException with
            // ARCHIVE_INTROUVABLE instead of returning a message.
            Assert.Equal(Message.ARCHIVE_INTROUVABLE, Assert.Throws<LotasException>(() => recuperer(sansRsa)).Message);
            Configuration(Path.Combine(travail, "absent"));
            // An unreachable platform throws here, while ChargerInfoPMSI returns false for the
            // same configuration.
            Assert.Throws<LotasException>(() => recuperer(sauvegarde));
        }
    }
}
