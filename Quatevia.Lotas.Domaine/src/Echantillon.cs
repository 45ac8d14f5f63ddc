/*
 * Carries a list of Rsa223 items plus counts, a percentage and a stratification label, with no
 * logic.
 */
using System.Collections.Generic;

namespace Quatevia.Lotas.Domaine
{
    public class Echantillon
    {
        public Echantillon() { }

        /// <summary>
        /// Starts null, because the empty constructor does not create it.
        /// </summary>
        public List<Rsa223> ListeEchantillon { get; set; }

        public int NbEchantillonPourcentage { get; set; }

        public int Pourcentage { get; set; }

        public int NbTotalEchantillon { get; set; }

        public int NbEchantillonRestant { get; set; }

        public string Stratification { get; set; }

    }
}
