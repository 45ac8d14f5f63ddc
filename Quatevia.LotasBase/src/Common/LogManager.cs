/*
 * Sends each log message, unformatted, to the System.Diagnostics trace listeners.
 */
using System.Diagnostics;

namespace Quatevia.LotasBase.Common
{
    public static class LogManager
    {
        public static void trace(string message)
        {
            Trace.WriteLine(message);
        }
    }
}
