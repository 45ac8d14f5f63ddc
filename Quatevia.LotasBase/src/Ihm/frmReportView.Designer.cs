namespace Quatevia.LotasBase.Ihm
{
    partial class frmReportView
    {
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur Windows Form

        private void InitializeComponent()
        {
            this.rpvErreur = new ReportView();
            this.SuspendLayout();
            // 
            // rpvErreur
            // 
            this.rpvErreur.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rpvErreur.Location = new System.Drawing.Point(0, 0);
            this.rpvErreur.Name = "rpvErreur";
            this.rpvErreur.Nomfichierhtml = null;
            this.rpvErreur.Nomfichierxml = null;
            this.rpvErreur.Size = new System.Drawing.Size(806, 420);
            this.rpvErreur.TabIndex = 0;
            // 
            // frmReportView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(806, 420);
            this.Controls.Add(this.rpvErreur);
            this.Name = "frmReportView";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Rapport d'erreur";
            this.Load += new System.EventHandler(this.frmReportView_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private ReportView rpvErreur;
    }
}
