// Stand-in for the tools of the maker's e-PMSI client (Quatevia.ePMSI.Tools.Library).
using System.Net;

namespace Quatevia.ePMSI.Tools
{
    public static class Library
    {
        /// <summary>The proxy for the host and port, with credentials when proxy authentication is on; null when the proxy is off.</summary>
        public static WebProxy CreateProxy(bool useProxy, string proxyHost, int proxyPort, bool useProxyAutentification, string proxyUser, string proxyPassword)
        {
            if (!useProxy) return null;
            WebProxy proxy = new WebProxy(proxyHost, proxyPort);
            if (useProxyAutentification) proxy.Credentials = new NetworkCredential(proxyUser, proxyPassword);
            return proxy;
        }
    }
}
