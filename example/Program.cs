/*
 * Parses each line of the RSA file with Rsa225.ParseLigneRSA for the finess geo, printing parsed
 * stays and keeping null results in the LignesRejetees table. The referential then gives the PMSI
 * finess and whether MCO is open, the first stay's discharge month dates the ePOP archive, and the
 * rejects open in a frmReportView whose table name must match the one built here.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Quatevia.ControlFiness;
using Quatevia.Lotas.Domaine;
using Tools = Quatevia.LotasBase.Tools;
using Quatevia.LotasBase.Ihm;
using Quatevia.Outils.ParamRep.Properties;

namespace Quatevia.Exemple
{
    /// <summary>
    /// Reads an RSA file (format 225) for a finess geo, looks the finess up in the referential, writes the ePOP
    /// archive of the file and shows the lines that gave no RSA.
    /// Usage: exemple &lt;fichier rsa&gt; &lt;referentiel finess&gt; &lt;finess geo&gt;
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // Exits with 1 before any file or setting is touched; 0 comes only once the report
            // window is closed.
            if (args.Length != 3)
            {
                Console.WriteLine("Usage : exemple <fichier rsa> <referentiel finess> <finess geo>");
                return 1;
            }
            string fichierRsa = args[0], finessGeo = args[2];
            // The config's folders are relative to the current folder; Mono maps backslashes in full paths only.
            Settings.Default.RepertoireTravail = Path.GetFullPath(Settings.Default.RepertoireTravail);
            Settings.Default.RepertoireSauvegarde = Path.GetFullPath(Settings.Default.RepertoireSauvegarde);

            DataSet rejets = new DataSet("Rejets");
            DataTable lignesRejetees = rejets.Tables.Add("LignesRejetees");
            lignesRejetees.Columns.Add("Ligne", typeof(int));
            lignesRejetees.Columns.Add("Texte");
            // Stays null when no line parses; the archive date then falls back to today.
            Rsa225 premier = null;
            int numero = 0;
            foreach (string ligne in File.ReadLines(fichierRsa))
            {
                numero++;
                Rsa225 rsa = Rsa225.ParseLigneRSA(finessGeo, ligne);
                if (rsa == null)
                {
                    string texte = ligne.Trim();
                    // A 75-character line is stored as its first 60 characters plus "...", 63 in
                    // all.
                    lignesRejetees.Rows.Add(numero, texte.Length > 60 ? texte.Substring(0, 60) + "..." : texte);
                    continue;
                }
                premier = premier ?? rsa;
                Console.WriteLine("Ligne {0} : RSA {1}, GHM {2}, DP {3}, actes {4}", numero, rsa.IndexRSA, rsa.GhmGenrsa, rsa.Dp.Trim(), string.Join(" ", rsa.TypeActe));
            }
            Console.WriteLine("Lignes sans RSA pour {0} : {1}", finessGeo, string.Join(", ", lignesRejetees.Rows.Cast<DataRow>().Select(r => r["Ligne"])));

            CtrlFinessSrv referentiel = new CtrlFinessSrv(args[1]);
            // First referential row whose noFinessEta is the finess geo; null when none matches.
            string finessPmsi = referentiel.RechListFinessParCol(NomColonne.noFinessEta, finessGeo).Select(f => f.Finesspmsi).FirstOrDefault();
            // An unknown finess counts as closed, and ExistFiness is then not called.
            bool ouvert = finessPmsi != null && referentiel.ExistFiness(finessPmsi, finessGeo, Champ.Mco);
            Console.WriteLine("Finess {0} (PMSI {1}) ouvert en MCO : {2}", finessGeo, finessPmsi ?? "inconnu", ouvert ? "oui" : "non");

            // AnneeSortie 2023 and MoisSortie 3 give 1 March 2023, passed below as "2023" and "3",
            // without zero padding.
            DateTime sortie = premier != null ? new DateTime(premier.AnneeSortie, premier.MoisSortie, 1) : DateTime.Today;
            // Without a PMSI finess the finess geo is passed in its place; the archive ID is the
            // current time, e.g. 05032023143000.
            string archive = Tools.EcrireArchiveEpop(fichierRsa, finessPmsi ?? finessGeo, finessGeo, DateTime.Now.ToString("ddMMyyyyHHmmss"), "dgf", Tools.Theme.OBE, "exemple", sortie.Year.ToString(), sortie.Month.ToString());
            Console.WriteLine("Archive ePOP : {0}", archive);

            Application.Run(new frmReportView
            {
                TitreReport = "Lignes sans RSA",
                ModuleRapport = ReportView.Module.OBE,
                RepertoireTravail = Settings.Default.RepertoireTravail,
                DataSetXml = rejets,
                NomDataTable = "LignesRejetees",
                Nomfichierxml = "rejets.xml",
                Nomfichierhtml = "rejets.html"
            });
            return 0;
        }
    }
}
