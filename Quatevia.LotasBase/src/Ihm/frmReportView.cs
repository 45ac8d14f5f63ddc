/*
 * Hosts a single ReportView control and runs one report when the form loads. The caller sets the
 * public properties before showing the form. The Load handler then copies them onto the control
 * and starts the report. Any exception raised along the way is shown in an error message box and
 * does not reach the caller.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Quatevia.LotasBase.Ihm
{
    public partial class frmReportView : Form
    {
        #region Proprietes
        public ReportView.Module ModuleRapport { get; set; }
        public string RepertoireTravail { get; set; }
        public DataSet DataSetXml { get; set; }
        public string NomDataTable { get; set; }
        /// <summary>
        /// Maps straight onto the window caption, so setting it replaces the default title given at
        /// design time.
        /// </summary>
        public string TitreReport
        {
            get { return this.Text; }
            set { this.Text = value; }
        }
        public string Nomfichierxml { get; set; }
        public string Nomfichierhtml { get; set; }
        #endregion

        #region Constructeurs
        public frmReportView()
        {
            InitializeComponent();
        }

        #endregion

        #region Evenements
        /// <summary>
        /// The properties are read only here, so they must be set before Show or ShowDialog; later
        /// changes do not reach the control.
        /// </summary>
        private void frmReportView_Load(object sender, EventArgs e)
        {
            try
            {
                rpvErreur.ModuleRapport = ModuleRapport;
                rpvErreur.RepertoireTravail = RepertoireTravail;
                rpvErreur.DataSetXml = DataSetXml;
                rpvErreur.Nomfichierhtml = Nomfichierhtml;
                rpvErreur.Nomfichierxml = Nomfichierxml;
                rpvErreur.NomDataTable = NomDataTable;
                // Called after every input has been copied, so the control has all its data before
                // the report starts.
                rpvErreur.LancerRapport();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Erreur", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion
    }
}
