/*
 * Parses a fixed-width line into IndexRSA, NumeroRSS, NumeroAdministratif and the entry and exit
 * dates, using the private POSITION and TAILLE pairs as Substring start and length. ParseLigneTRA
 * returns null instead of a partly filled Tra when any read throws, for example on a line shorter
 * than 82 characters.
 */
using System;
using QUATEVIA.UtilsLoTas;

namespace Quatevia.Lotas.Domaine
{
    public class Tra
    {
        /// <summary>
        /// These pairs are static but not readonly, so changing one moves that field for every
        /// later parse.
        /// </summary>
        private static int POSITION_INDRSA = 0;
        private static int TAILLE_INDRSA = 10;

        private static int POSITION_NUMRSS = 10;
        private static int TAILLE_NUMRSS = 20;

        private static int POSITION_NUMADMSEJ = 40;
        private static int TAILLE_NUMADMSEJ = 20;

        private static int POSITION_DATEENTREE = 60;
        private static int TAILLE_DATEENTREE = 8;

        private static int POSITION_DATESORTIE = 74;
        private static int TAILLE_DATESORTIE = 8;

        public int IndexRSA { get; set; }
        public string NumeroRSS { get; set; }
        public string NumeroAdministratif { get; set; }
        public int MoisEntree { get; set; }
        public int AnneeEntree { get; set; }
        public string DateEntree { get; set; }
        public string DateSortie { get; set; }
        public static Tra ParseLigneTRA(string lignetra) 
        {
            Tra tra = new Tra();
            try
            {
              
                tra.IndexRSA = (UtilsLoTas.ConvertInteger(lignetra.Substring(POSITION_INDRSA, TAILLE_INDRSA), 0));
                // Trimmed and left-padded with "0" to 20 characters, the same form Rsf.Parse gives
                // NumeroRss. NumeroAdministratif is kept untrimmed.
                tra.NumeroRSS = lignetra.Substring(POSITION_NUMRSS, TAILLE_NUMRSS).Trim().PadLeft(20,'0');
                tra.NumeroAdministratif = lignetra.Substring(POSITION_NUMADMSEJ, TAILLE_NUMADMSEJ);

                string dateEntree = lignetra.Substring(POSITION_DATEENTREE, TAILLE_DATEENTREE);
                // The eight characters are split 2/2/4 and joined with "/", so "aabbcccc" becomes
                // "aa/bb/cccc". MoisEntree and AnneeEntree convert the middle and last parts, with
                // 13 and 2050 as second argument.
                tra.DateEntree = string.Format("{0}/{1}/{2}", dateEntree.Substring(0, 2), dateEntree.Substring(2,2), dateEntree.Substring(4,4));
                tra.MoisEntree =  UtilsLoTas.ConvertInteger(dateEntree.Substring(2, 2), 13);
                tra.AnneeEntree = UtilsLoTas.ConvertInteger(dateEntree.Substring(4, 4), 2050);

                string dateSortie = lignetra.Substring(POSITION_DATESORTIE, TAILLE_DATESORTIE);
                // The exit date gets the same formatting, but no month or year fields are taken
                // from it.
                tra.DateSortie = string.Format("{0}/{1}/{2}", dateSortie.Substring(0, 2), dateSortie.Substring(2, 2), dateSortie.Substring(4, 4));

                return tra;
            }
            catch
            {
                return null;
            }
        }
    }
}
