/*
 * Holds a constant French error text for a missing RSA file.
 */
namespace Quatevia.LotasBase.Common
{
    public static class Message
    {
        public const string ARCHIVE_INTROUVABLE = "Aucun fichier RSA n'a été trouvé dans l'« archive PMSI » validée sur e-PMSI";
    }
}
