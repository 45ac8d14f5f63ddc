/*
 * Shows frmReportView bound to a two-row error table, processes pending window messages so the
 * form's load work runs, and checks the grid inside its ReportView control. After the form closes,
 * it rereads the XML file and checks the HTML file written to the working folder, then deletes
 * that folder.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Quatevia.LotasBase.Ihm;
using Xunit;

namespace Quatevia.Tests.LotasBase
{
    public class ReportViewTests
    {
        [Fact]
        public void FrmReportView_LanceLeRapportAuChargement()
        {
            string travail = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rapport-" + Guid.NewGuid().ToString("N"))).FullName;
            DataSet donnees = new DataSet("Rapport");
            DataTable erreurs = donnees.Tables.Add("Erreurs");
            erreurs.Columns.Add("Ligne");
            erreurs.Columns.Add("Motif");
            // The "<" and ">" in this value check that the HTML output escapes them.
            erreurs.Rows.Add("3", "finess <inconnu>");
            erreurs.Rows.Add("7", "ligne trop courte");

            using (frmReportView formulaire = new frmReportView { ModuleRapport = ReportView.Module.OBE, RepertoireTravail = travail, DataSetXml = donnees, NomDataTable = "Erreurs", Nomfichierxml = "erreurs.xml", Nomfichierhtml = "erreurs.html" })
            {
                formulaire.Show();
                // Show alone does not run the queued messages; DoEvents processes them so the grid
                // is filled before it is read.
                Application.DoEvents();
                DataGridView grille = formulaire.Controls.OfType<ReportView>().Single().Controls.OfType<DataGridView>().Single();

                Assert.Equal(2, grille.Rows.Count);
                Assert.Equal("finess <inconnu>", grille.Rows[0].Cells[1].Value);
                formulaire.Close();
            }

            // Reading the XML back into a fresh DataSet checks that both rows were saved under the
            // table name "Erreurs".
            DataSet relu = new DataSet();
            relu.ReadXml(Path.Combine(travail, "erreurs.xml"));
            Assert.Equal(2, relu.Tables["Erreurs"].Rows.Count);
            string html = File.ReadAllText(Path.Combine(travail, "erreurs.html"));
            // The title is expected to be the module name, OBE.
            Assert.Contains("<title>OBE</title>", html);
            Assert.Contains("<td>finess &lt;inconnu&gt;</td>", html);
            Directory.Delete(travail, true);
        }
    }
}
