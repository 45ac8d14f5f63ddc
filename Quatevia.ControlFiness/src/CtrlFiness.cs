namespace Quatevia.ControlFiness
{
    /// <summary>
    /// One row of the finess referential; a field of activity holds CtrlFConstantes.C_FINESS_ENABLED when it is open.
    /// </summary>
    public class CtrlFiness
    {
        public string Finesspmsi { get; set; }
        public string NoFinessJur { get; set; }
        public string NoFinessEta { get; set; }
        public string RaiSocEt { get; set; }
        public string Mco { get; set; }
        public string Mco_Ace { get; set; }
        public string Mco_Smur { get; set; }
        public string Ssr { get; set; }
        public string Had { get; set; }
        public string Psy { get; set; }
        public string IdRes { get; set; }
        public string Niveau { get; set; }
        public string Annee { get; set; }

        /// <summary>Row of the 11-field layout.</summary>
        public CtrlFiness(string finesspmsi, string noFinessJur, string noFinessEta, string raiSocEt, string mco, string ssr, string had, string psy, string idRes, string niveau, string annee)
            : this(finesspmsi, noFinessJur, noFinessEta, raiSocEt, idRes, niveau, annee)
        {
            Mco = mco;
            Ssr = ssr;
            Had = had;
            Psy = psy;
        }

        /// <summary>Row of the 13-field layout, whose fields of activity are set after.</summary>
        public CtrlFiness(string finesspmsi, string noFinessJur, string noFinessEta, string raiSocEt, string idRes, string niveau, string annee)
        {
            Finesspmsi = finesspmsi;
            NoFinessJur = noFinessJur;
            NoFinessEta = noFinessEta;
            RaiSocEt = raiSocEt;
            IdRes = idRes;
            Niveau = niveau;
            Annee = annee;
        }
    }
}
