/*
 * Provides fixed string values for the control code: one literal flag value and a series of
 * message texts. Each message is a read-only property that fetches its text by a fixed integer
 * offset through ReadMessageAt, which forwards to ProtectedStrings.Reader.
 */
namespace Quatevia.ControlFiness
{
    public static class CtrlFConstantes
    {
        /// <summary>
        /// Value of an open field of activity in the referential.
        /// </summary>
        public const string C_FINESS_ENABLED = "1";

        /// <summary>
        /// Every access calls ReadMessageAt again, and nothing is cached here. The result is cast
        /// to string, so a null result gives null, while a non-string object throws
        /// InvalidCastException.
        /// </summary>
        public static string C_MSG_FIN_PMSI_VIDE { get { return (string)ReadMessageAt(0); } }
        public static string C_MSG_NO_FIN_JUR_VIDE { get { return (string)ReadMessageAt(60); } }
        public static string C_MSG_NO_FIN_ETA_VIDE { get { return (string)ReadMessageAt(122); } }
        public static string C_MSG_RAI_SOC_ET_VIDE { get { return (string)ReadMessageAt(184); } }
        public static string C_MSG_MCO_VIDE { get { return (string)ReadMessageAt(240); } }
        public static string C_MSG_MCO_ACE_VIDE { get { return (string)ReadMessageAt(286); } }
        public static string C_MSG_SSR_VIDE { get { return (string)ReadMessageAt(340); } }
        public static string C_MSG_HAD_VIDE { get { return (string)ReadMessageAt(386); } }
        public static string C_MSG_PSY_VIDE { get { return (string)ReadMessageAt(432); } }
        public static string C_MSG_SMUR_VIDE { get { return (string)ReadMessageAt(478); } }
        public static string C_MSG_ID_RES_VIDE { get { return (string)ReadMessageAt(534); } }
        public static string C_MSG_NIVEAU_VIDE { get { return (string)ReadMessageAt(584); } }
        public static string C_MSG_ANNEE_VIDE { get { return (string)ReadMessageAt(636); } }
        public static string C_MSG_DELIMITEUR { get { return (string)ReadMessageAt(686); } }

        /// <summary>
        /// All the properties go through this single call, which passes the offset unchanged and
        /// returns the reader's object as is.
        /// </summary>
        internal static object ReadMessageAt(int offset)
        {
            return ProtectedStrings.Reader.Read(offset);
        }
    }
}
