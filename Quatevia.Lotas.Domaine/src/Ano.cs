/*
 * Turns one fixed-width ANO line into an Ano by cutting fields at the zero-based offsets and
 * lengths held in the static pairs below. ParseLigneANO fills four of the six properties and
 * returns null instead of throwing when the line cannot be cut.
 */
using System;
using UtilsLoTas = QUATEVIA.UtilsLoTas;

namespace Quatevia.Lotas.Domaine
{
	public class Ano
    {
        /// <summary>
        /// Offsets are zero-based. The furthest field ends at 69 + 10 = 79, so shorter lines fail.
        /// </summary>
        private static int POSITION_INDRSA = 69;
        private static int TAILLE_INDRSA = 10;

        private static int POSITION_NUMANONYME = 30;
        private static int TAILLE_NUMANONYME = 17;

        private static int POSITION_CODERETOUR = 21;
        private static int TAILLE_CODERETOUR = 9;

        private static int TAILLE_NUMSEJOUR = 5;
        private static int POSITION_NUMSEJOUR = 64;


        public int IndexRSA { get; set; }
        public string NumeroAnonyme { get; set; }
        public int NumSejour { get; set; }
        public string CodeRetour { get; set; }
        /// <summary>
        /// ParseLigneANO does not set this, so it stays DateTime.MinValue unless assigned later.
        /// </summary>
        public DateTime DateEntree { get; set; }
        public DateTime DateSortie { get; set; }



        /// <summary>
        /// Extrait les informations les plus importantes du fichier ANO soit indexRSA/Code ANO/CodeRetour (ainsi que le NumSejour à titre informatif)
        /// </summary>
        /// <param name="ligneAno"></param>
        /// <returns></returns>
        public static Ano ParseLigneANO(string ligneAno)
        {
            // A null line, or one under 79 characters, throws inside the block, and the catch
            // turns that into null.
            try
            {
                // Blanks in CodeRetour become zeros, so "  12     " reads "001200000". Both
                // integers pass 0 as ConvertInteger's fallback.
                Ano ano = new Ano
                {
                    IndexRSA = UtilsLoTas.UtilsLoTas.ConvertInteger(ligneAno.Substring(POSITION_INDRSA, TAILLE_INDRSA), 0),
                    NumSejour = UtilsLoTas.UtilsLoTas.ConvertInteger(ligneAno.Substring(POSITION_NUMSEJOUR, TAILLE_NUMSEJOUR), 0),
                    NumeroAnonyme = ligneAno.Substring(POSITION_NUMANONYME, TAILLE_NUMANONYME),
                    CodeRetour = ligneAno.Substring(POSITION_CODERETOUR, TAILLE_CODERETOUR).Replace(" ", "0"),
                    
                };
                return ano;
            }
            catch
            {
                return null;
            }
        }
    }
}
