using System;

namespace Quatevia.Lotas.Domaine
{
	public class Aso
    {
        public string Ghm { get; set; }
        public string CodeAso { get; set; }



        /// <summary>
        /// Lecture et affectation des couples GHM/Code_ASO par ligne du fichier ASO
        /// Format : Code_GHM;Code_ASO;CRLF
        /// Exemple : 05M04T;6
        /// </summary>
        /// <param name="ligneaso"></param>
        /// <returns></returns>
        public static Aso ParseLigneASO(string ligneaso){

            if (String.IsNullOrEmpty(ligneaso))
            {
                return null;
            }
            

            Aso aso = new Aso();
            try
            {
                string[] value = ligneaso.Split(';');
                aso.Ghm = value[0];
                aso.CodeAso = value[1];
                return aso;
            }
            catch(Exception)
            {
                return null;
            }

        }

    }
}
