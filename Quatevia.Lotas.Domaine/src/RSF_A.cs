using System;
using System.Collections.Generic;
using UtilsLoTas = QUATEVIA.UtilsLoTas;

namespace Quatevia.Lotas.Domaine
{
	public class RSF_A : IEquatable<RSF_A>
	{
        /// <summary>
        /// Parse does not fill NTas or TypeTas, so they stay 0 and null.
        /// </summary>
        public int NTas;
        public string TypeTas;
        /// <summary>
        /// The column comments give length, then a 1-based position. Parse uses the zero-based
        /// offset one lower, so position 2 becomes Substring(1, 9).
        /// </summary>
        public string Finess;           //9 position 2
        public string NoFacture;    //9 position 51
        public string NoSecu;       //13 position 33
        public DateTime DateNaissance;          //8 position 69
        /// <summary>
        /// Holds -1 when the birth or start date fell back to its default, otherwise the completed
        /// years at DateDebut.
        /// </summary>
        public int Age;   //calcul
        public string Sexe;    //1 position 31
        public DateTime DateDebut;              //8 position 78
        public DateTime DateFin;                //8 position 86 

        #region Interface de comparaison

        /// <summary>
        /// Uses the same three fields as GetHashCode, so equal records hash alike in HashSet or
        /// Dictionary lookups.
        /// </summary>
        public bool Equals(RSF_A other)
        {
            return Finess == other.Finess && NoFacture == other.NoFacture && NoSecu == other.NoSecu;
        }
       

        public  override int  GetHashCode()
        {
            int hashFiness = Finess == null ? 0 : Finess.GetHashCode();
            int hashNoFact = NoFacture == null ? 0 : NoFacture.GetHashCode();
            int hashNoSecu = NoSecu == null ? 0 : NoSecu.GetHashCode();

            // XOR of the three hashes, with a null field counting as 0.
            return hashFiness ^ hashNoFact ^ hashNoSecu;
        }
        #endregion


        public bool VerifDansList(List<RSF_A> listeRSA)
        {
            return listeRSA.Exists(o => o.Finess == this.Finess && o.NoFacture == this.NoFacture);
        }

        /// <summary>
            /// Calcul l'age par rapport a une date
            /// </summary>
            /// <param name="BirthDate"></param>
            /// <param name="RefDate"></param>
            /// <returns></returns>
        static int CalculateAge(DateTime BirthDate, DateTime RefDate)
        {
            int years = RefDate.Year - BirthDate.Year;
            // Removes one year while the reference day is before the birthday in that year. For
            // birth month 5 day 20 and reference month 5 day 19, the difference of 24 becomes 23.
            if (RefDate.Month < BirthDate.Month || (RefDate.Month == BirthDate.Month && RefDate.Day < BirthDate.Day))
                years--;
            return years;
        }



        /// <summary>
        /// Fonction qui permet de convertir une chaine de caractère en instance RSF_A,
        /// crée une nouvelle instance de RSFA à partir d'une ligne de texte.
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static RSF_A Parse(string o)
        {
            // Any other length, or a first letter other than A or a, gives null.
            if(o.Length == 168)
            {
                if(o.ToUpper().StartsWith("A"))
                {
                    // Birth and end dates fall back to DATE_FIN_DEFAUT and the start date to
                    // DATE_DEB_DEFAUT. Age compares against these same sentinels to detect
                    // unreadable dates.
                    DateTime dtNaissance = UtilsLoTas.UtilsLoTas.Parse2DateTimeOrDefault(o.Substring(68, 8), UtilsLoTas.UtilsLoTas.DATE_FIN_DEFAUT);
                    DateTime dtDebut = UtilsLoTas.UtilsLoTas.Parse2DateTimeOrDefault(o.Substring(77, 8), UtilsLoTas.UtilsLoTas.DATE_DEB_DEFAUT);
                    DateTime dtFin = UtilsLoTas.UtilsLoTas.Parse2DateTimeOrDefault(o.Substring(85, 8), UtilsLoTas.UtilsLoTas.DATE_FIN_DEFAUT);

                    // Sexe is "M" for "1", "M" or "m", and "F" for anything else, blanks included.
                    return new RSF_A
                    {
                        Finess = o.Substring(1, 9),
                        NoFacture = o.Substring(50, 9),
                        NoSecu = o.Substring(32, 13),
                        DateNaissance = dtNaissance,                       
                        Age = dtNaissance != UtilsLoTas.UtilsLoTas.DATE_FIN_DEFAUT && dtDebut != UtilsLoTas.UtilsLoTas.DATE_DEB_DEFAUT ? CalculateAge(dtNaissance, dtDebut) : -1,                        
                        Sexe = o.Substring(30, 1) == "1" || o.Substring(30, 1).ToUpper() == "M" ? "M" : "F",
                        DateDebut = dtDebut,
                        DateFin = dtFin
                    };
                }
            }
            return null;
        }
    }
}
