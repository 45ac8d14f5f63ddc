namespace Quatevia.ControlFiness
{
    /// <summary>
    /// Values number from zero in declaration order, so reordering or inserting members changes
    /// them.
    /// </summary>
    public enum NomColonne
    {
        finessPmsi,
        noFinessJur,
        noFinessEta,
        EstablishmentCompanyName,
        Mco,
        Ssr,
        Had,
        Psy,
        McoAce,
        mco_smur,
        idRes,
        niveau,
        annee,
    }

    /// <summary>
    /// Reuses six NomColonne member names with different numbers: Mco is 4 there, 0 here.
    /// </summary>
    public enum Champ
    {
        Mco,
        Ssr,
        Had,
        Psy,
        McoAce,
        mco_smur,
    }
}
