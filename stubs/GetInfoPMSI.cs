// Stand-in for the e-PMSI information service of the maker's e-PMSI client (Quatevia.ePMSI.ePmsiInfo):
// the platform (see Basket.cs) answers for a finess, year and period with a text <finess>.<annee>.<periode>.txt
// of KEY=VALUE lines (NOM_ARCHIVE, SIGNATURE, and a value holding region_validated with true or false).
using System.Collections;
using System.IO;
using System.Net;

namespace Quatevia.ePMSI.ePmsiInfo
{
    public static class EnumParamEpmsi
    {
        public enum ChampPMSI
        {
            mco
        }

        public enum StatutEtab
        {
            PUBLICS,
            PRIVES
        }
    }

    public class ParamInfoPMSI
    {
        public int Annee { get; set; }
        public string Finess { get; set; }
        public int Periode { get; set; }
        public EnumParamEpmsi.ChampPMSI ChampDuPMSI { get; set; }
        public EnumParamEpmsi.StatutEtab StatutEtablissement { get; set; }
    }

    public class GetInfoPMSI
    {
        private readonly ParamInfoPMSI param;
        private readonly EPOPClientConfiguration configuration = new EPOPClientConfiguration();
        private Hashtable infosPMSI;
        private bool lu;

        public GetInfoPMSI(ParamInfoPMSI param)
        {
            this.param = param;
            configuration.LoadFromFile();
        }

        /// <summary>Set after construction; the platform is read on the first look at InfosPMSI.</summary>
        public WebProxy ProxyParam { get; set; }

        /// <summary>The platform's answer, null when it has none.</summary>
        public Hashtable InfosPMSI
        {
            get
            {
                if (!lu) infosPMSI = Lire();
                lu = true;
                return infosPMSI;
            }
        }

        public string SignatureArchive
        {
            get { return InfosPMSI != null && InfosPMSI.Contains("SIGNATURE") ? (string)InfosPMSI["SIGNATURE"] : "KO"; }
        }

        private Hashtable Lire()
        {
            Basket panier = new Basket(string.Empty);
            UI.ClientTransmitter.Connecter(panier, configuration);
            string reponse = panier.Transmitter.Lire(param.Finess + "." + param.Annee + "." + param.Periode + ".txt", ProxyParam);
            if (reponse == null) return null;

            Hashtable infos = new Hashtable();
            string ligne;
            StringReader lecteur = new StringReader(reponse);
            while ((ligne = lecteur.ReadLine()) != null)
            {
                int egal = ligne.IndexOf('=');
                if (egal > 0) infos[ligne.Substring(0, egal).Trim()] = ligne.Substring(egal + 1).Trim();
            }
            return infos;
        }
    }
}
