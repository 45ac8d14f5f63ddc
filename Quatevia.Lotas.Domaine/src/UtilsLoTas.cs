using System;
using System.Globalization;

namespace QUATEVIA.UtilsLoTas
{
    /// <summary>
    /// Conversions of the fixed-width fields read by the PMSI file parsers.
    /// </summary>
    public static class UtilsLoTas
    {
        public static readonly DateTime DATE_DEB_DEFAUT = DateTime.MinValue;
        public static readonly DateTime DATE_FIN_DEFAUT = DateTime.MaxValue;

        /// <summary>
        /// Integer written in the field, blanks around it allowed; 0 when the field holds none.
        /// </summary>
        public static int ConvertInteger(string valeur)
        {
            return ConvertInteger(valeur, 0);
        }

        /// <summary>
        /// Integer written in the field, blanks around it allowed; valeurDefaut when the field holds none.
        /// </summary>
        public static int ConvertInteger(string valeur, int valeurDefaut)
        {
            int resultat;
            return int.TryParse(valeur, NumberStyles.Integer, CultureInfo.InvariantCulture, out resultat) ? resultat : valeurDefaut;
        }

        /// <summary>
        /// Date field of 8 characters, ddMMyyyy; valeurDefaut when it is not such a date.
        /// </summary>
        public static DateTime Parse2DateTimeOrDefault(string valeur, DateTime valeurDefaut)
        {
            DateTime resultat;
            return DateTime.TryParseExact(valeur, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out resultat) ? resultat : valeurDefaut;
        }
    }
}
