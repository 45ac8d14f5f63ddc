/*
 * Builds fixed-width test lines for the RSA readers. Lignes.Ligne writes texts at given offsets
 * into a line of spaces, and RsaLigne collects a 238-character header and separate buffers for
 * filler blocks, 60-character units, 6-character diagnoses and 24-character acts. The chained
 * calls (Set, Blocs, Um, Da, Acte) can come in any order, because ToString writes the counts into
 * the header and joins the parts only at the end.
 */
using System.Text;

namespace Quatevia.Tests.Domaine
{
    /// <summary>Fixed-width line written field by field at zero-based offsets.</summary>
    internal static class Lignes
    {
        /// <summary>
        /// Arguments come in pairs of an int offset and a string, and each text must fit inside
        /// longueur; for example Ligne(10, 2, "ab") gives "  ab      ".
        /// </summary>
        public static string Ligne(int longueur, params object[] positionsEtTextes)
        {
            // Starting from spaces leaves every field that is not given blank, which the readers
            // see as an empty field.
            char[] ligne = new string(' ', longueur).ToCharArray();
            for (int i = 0; i < positionsEtTextes.Length; i += 2)
            {
                string texte = (string)positionsEtTextes[i + 1];
                texte.CopyTo(0, ligne, (int)positionsEtTextes[i], texte.Length);
            }
            return new string(ligne);
        }
    }

    /// <summary>RSA line: the 238-character header, then the 2- and 7-character blocks, the 60-character units, the 6-character diagnoses, 3 characters and the 24-character acts.</summary>
    internal class RsaLigne
    {
        /// <summary>
        /// The header has a fixed size, so a Set whose text runs past 238 characters throws instead
        /// of growing the line.
        /// </summary>
        private readonly char[] entete = new string(' ', 238).ToCharArray();
        private readonly StringBuilder variable = new StringBuilder(), ums = new StringBuilder(), das = new StringBuilder(), actes = new StringBuilder();
        private int nbUm, nbDas, nbActes, nb2, nb7;

        public RsaLigne(int index, string ghm = "05M04T")
        {
            Set(12, index.ToString("D10")).Set(41, ghm).Set(200, "01");
        }

        public RsaLigne Set(int position, string texte)
        {
            // Later writes overwrite earlier ones at the same position, which lets a caller change
            // a default set by the constructor, such as the "01" at 200.
            texte.CopyTo(0, entete, position, texte.Length);
            return this;
        }

        /// <summary>Counts at 108 (2-character blocks) and 130 (7-character blocks), filled with "Z".</summary>
        public RsaLigne Blocs(int nb2, int nb7)
        {
            // Only the counts are stored here; ToString writes the counts at 108 and 130 and adds
            // nb2 * 2 + nb7 * 7 'Z' characters after the header.
            this.nb2 = nb2;
            this.nb7 = nb7;
            return this;
        }

        public RsaLigne Um(string finess, string dp = "", string dr = "", string duree = "0000", string type1 = "", string type2 = "")
        {
            // Unit fields sit at offsets 5, 14, 20, 36, 40 and 50 of a 60-character record; with
            // the defaults, the blank DP, DR and types stay spaces.
            ums.Append(Lignes.Ligne(60, 5, finess, 14, dp, 20, dr, 36, duree, 40, type1, 50, type2));
            nbUm++;
            return this;
        }

        public RsaLigne Da(string code)
        {
            das.Append(code.PadRight(6));
            nbDas++;
            return this;
        }

        public RsaLigne Acte(string debut)
        {
            actes.Append(debut.PadRight(24));
            nbActes++;
            return this;
        }

        public override string ToString()
        {
            // Counts are written last so that they cover every Um, Da and Acte call; the 2-,
            // 7-character block counts are unpadded, so a count above 9 spills into the next
            // position.
            Set(50, nbUm.ToString("D2")).Set(108, nb2.ToString()).Set(130, nb7.ToString()).Set(214, nbDas.ToString("D4")).Set(218, nbActes.ToString("D5"));
            // Length is 238 + 2*nb2 + 7*nb7 + 60*units + 6*diagnoses + 3 + 24*acts; for Sejour
            // this is 238 + 9 + 120 + 12 + 3 + 48 = 430 characters.
            return new string(entete) + new string('Z', nb2 * 2 + nb7 * 7) + ums + das + "   " + actes;
        }
    }
}
