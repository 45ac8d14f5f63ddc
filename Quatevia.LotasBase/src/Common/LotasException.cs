using System;

namespace Quatevia.LotasBase.Common
{
    /// <summary>
    /// Failure of a LOTAS method; it writes itself to the log when it is created, thrown or not.
    /// </summary>
    public class LotasException : Exception
    {
        public LotasException(string message, string stackTrace, Exception inner, string methodName)
            : base(message, inner)
        {
            LogManager.trace("Erreur dans " + methodName + " : " + message + Environment.NewLine + stackTrace);
        }
    }
}
