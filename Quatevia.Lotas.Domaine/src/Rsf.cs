/*
 * Reads NumeroRss and NoFacture from 187-character lines whose first character is "A" in either
 * case. Parse returns null for any other length or leading letter, and for any exception such as a
 * null line.
 */
using System;
using QUATEVIA.UtilsLoTas;

namespace Quatevia.Lotas.Domaine
{
    public class Rsf
    {
        public static int NumRss;
        public static bool bNumRss;
        public string NumeroRss { get; set; }
        public string NoFacture { get; set; }

        public Rsf()
        {

        }

        public static Rsf Parse(string lignersf)
        {
            try
            {
                if (lignersf.Length == 187)///A
                {
                    if (lignersf.Substring(0, 1).ToUpper().StartsWith("A"))/// type d'enregistrement
                    {
                        // Characters 10–29 are trimmed and left-padded with "0" to 20, so "123"
                        // becomes seventeen zeros then "123". NoFacture keeps its 9 characters at
                        // 50 untrimmed.
                        Rsf rsf = new Rsf
                        {
                            NumeroRss = lignersf.Substring(10, 20).Trim().PadLeft(20, '0'),
                            NoFacture = lignersf.Substring(50, 9),
                        };
                        return rsf;
                    }
                    return null;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
