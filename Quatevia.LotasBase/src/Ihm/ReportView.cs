/*
 * LancerRapport reads only the properties, so DataSetXml, NomDataTable, RepertoireTravail and both
 * file names must be set first; it writes the XML, then the HTML, then binds the grid.
 */
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace Quatevia.LotasBase.Ihm
{
    /// <summary>
    /// Error report of a module: writes the DataSet as XML and its table as HTML in RepertoireTravail, and shows the table.
    /// </summary>
    public class ReportView : UserControl
    {
        //Un module par theme de Tools
        public enum Module
        {
            ATBIR,
            PCC,
            AVC,
            CA,
            DAN,
            DIA_RSF,
            DIA_RSS,
            DPA,
            OBE,
            PPHPP,
            RCP
        }

        private readonly DataGridView grille = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };

        public Module ModuleRapport { get; set; }
        public string RepertoireTravail { get; set; }
        public DataSet DataSetXml { get; set; }
        public string NomDataTable { get; set; }
        public string Nomfichierxml { get; set; }
        public string Nomfichierhtml { get; set; }

        public ReportView()
        {
            Controls.Add(grille);
        }

        public void LancerRapport()
        {
            // An unknown NomDataTable gives null here, so the HTML step throws after the XML file
            // is already written.
            DataTable table = DataSetXml.Tables[NomDataTable];
            DataSetXml.WriteXml(Path.Combine(RepertoireTravail, Nomfichierxml));

            // The enum name, e.g. OBE, needs no HTML encoding.
            StringBuilder html = new StringBuilder("<html><head><meta charset=\"utf-8\"><title>" + ModuleRapport + "</title></head><body><h1>" + ModuleRapport + "</h1><table border=\"1\"><tr>");
            foreach (DataColumn colonne in table.Columns)
                html.Append("<th>" + WebUtility.HtmlEncode(colonne.ColumnName) + "</th>");
            html.Append("</tr>");
            foreach (DataRow ligne in table.Rows)
            {
                html.Append("<tr>");
                // ItemArray follows column order, so cells line up with their headers; DBNull
                // prints as an empty cell.
                foreach (object valeur in ligne.ItemArray)
                    html.Append("<td>" + WebUtility.HtmlEncode(valeur.ToString()) + "</td>");
                html.Append("</tr>");
            }
            html.Append("</table></body></html>");
            // WriteAllText writes UTF-8 without a byte order mark, which matches the meta charset.
            File.WriteAllText(Path.Combine(RepertoireTravail, Nomfichierhtml), html.ToString());

            // The grid shows the live table, so later row changes reach the grid but not the files
            // already written.
            grille.DataSource = table;
        }
    }
}
