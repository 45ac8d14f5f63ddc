// Stand-in for the transmission of the maker's e-PMSI client (Quatevia.ePMSI.UI.ClientTransmitter): connects
// as the configuration says, then copies each file of the basket to the platform (see Basket.cs).
using System;

namespace Quatevia.ePMSI.UI
{
    public static class ClientTransmitter
    {
        /// <summary>True when every file went; false when the platform can't be reached.</summary>
        public static bool TransmitBasket(Basket panier, EPOPClientConfiguration configuration)
        {
            try
            {
                Connecter(panier, configuration);
                panier.Transmitter.TestURL();
                panier.Fichiers.ForEach(panier.Transmitter.Envoyer);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static void Connecter(Basket panier, EPOPClientConfiguration config)
        {
            if (config.DirectConnect)
            {
                panier.Connect(config.EpmsiURL, config.EpmsiUser, config.EpmsiPassword, config.UseProxy, config.ProxyHost, config.ProxyPort, config.UseProxyAutentification, config.ProxyUser, config.ProxyPassword);
            }
            else
            {
                panier.Connect(config.EpopServerIP, config.EpopServerPort, config.EpmsiUser, config.EpmsiPassword, config.EncryptTransmission);
            }
        }
    }
}
