using System;
using UtilsLoTas = QUATEVIA.UtilsLoTas;

namespace Quatevia.Lotas.Domaine
{
	public class RSF_B : IEquatable<RSF_B>
    {
        public string Finess;
        public string NoFacture;
        public string NoSecu;
        public string CodeActe;
        public string NoGhs;
        public int Quantite;
        public DateTime DateDebut;
        public DateTime DateFin;

        #region Interface de comparaison
        public bool Equals(RSF_B other)
        {
            return Finess == other.Finess && NoFacture == other.NoFacture && NoSecu == other.NoSecu;
        }


        /// <summary>
        /// XOR of the three field hashes, with null as 0, consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            int hashFiness = Finess == null ? 0 : Finess.GetHashCode();
            int hashNoFact = NoFacture == null ? 0 : NoFacture.GetHashCode();
            int hashNoSecu = NoSecu == null ? 0 : NoSecu.GetHashCode();

            return hashFiness ^ hashNoFact ^ hashNoSecu;
        }
        #endregion

        /// <summary>
        /// Fonction qui permet de convertir une chaine de caractère en instance RSF B
        /// crée une nouvelle instance de RSFB à partir d'une ligne du fichier.
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static RSF_B Parse(string o)
        {
            // Any other length, or a first letter other than B or b, gives null.
            if (o.Length == 154)
            {
                if (o.ToUpper().StartsWith("B"))
                {
                    // An unreadable start falls back to DATE_DEB_DEFAUT and an unreadable end to
                    // DATE_FIN_DEFAUT, which callers can compare against.
                    DateTime dtDebut = UtilsLoTas.UtilsLoTas.Parse2DateTimeOrDefault(o.Substring(62, 8), UtilsLoTas.UtilsLoTas.DATE_DEB_DEFAUT);
                    DateTime dtFin = UtilsLoTas.UtilsLoTas.Parse2DateTimeOrDefault(o.Substring(70, 8), UtilsLoTas.UtilsLoTas.DATE_FIN_DEFAUT);

                    // CodeActe and NoGhs are upper-cased and trimmed, so an all-blank field
                    // becomes an empty string. Quantite is trimmed first and passes 0 as
                    // ConvertInteger's fallback.
                    return new RSF_B
                    {
                        Finess = o.Substring(1, 9),
                        NoFacture = o.Substring(48, 9),
                        NoSecu = o.Substring(30, 13),
                        CodeActe = o.Substring(78, 5).ToUpper().Trim(),
                        NoGhs = o.Substring(139, 4).ToUpper().Trim(),
                        Quantite = UtilsLoTas.UtilsLoTas.ConvertInteger(o.Substring(83, 3).Trim(), 0),
                        DateDebut = dtDebut,
                        DateFin = dtFin
                    };
                }
            }
            return null;
        }
    }
}
