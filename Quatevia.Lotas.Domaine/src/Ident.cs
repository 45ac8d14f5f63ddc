/*
 * Holds two strings, Finess and StatutEtablissement, with no behaviour.
 */
namespace Quatevia.Lotas.Domaine
{
	public class Ident
    {
        public string Finess { get; set; }

        public string StatutEtablissement { get; set; }

    }
}
