namespace Quatevia.LotasBase.Domaine
{
    /// <summary>
    /// Status of the establishment: dgf (public) or oqn (private).
    /// </summary>
    public enum Statut
    {
        dgf,
        oqn
    }
}
