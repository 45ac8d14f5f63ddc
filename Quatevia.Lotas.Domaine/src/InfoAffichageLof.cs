/*
 * Pairs a Finess string with a DateTime. The constructor sets both public fields.
 */
using System;

namespace Quatevia.Lotas.Domaine
{
    public class InfoAffichageLof
    {
        public string Finess;
        public DateTime DateTt;

        public InfoAffichageLof(string f, DateTime dt)
        {
            Finess = f;
            DateTt = dt;
        }
    }
}
