// Stand-in for the basket and transmitter of the maker's e-PMSI client (Quatevia.ePMSI.Basket, Transmitter).
// The e-PMSI platform can't be reached from here: in direct mode a folder stands in for it (a local path
// or a file:// URI); through an ePOP server it is http://IP:port/, reached with the framework's web client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Quatevia.ePMSI
{
    public class Basket
    {
        internal readonly List<string> Fichiers = new List<string>();

        public Basket(string nom)
        {
        }

        public Transmitter Transmitter { get; private set; }

        public void AddFile(string fichier)
        {
            Fichiers.Add(fichier);
        }

        public void Connect(string url, string utilisateur, string motDePasse, bool useProxy, string proxyHost, int proxyPort, bool useProxyAutentification, string proxyUser, string proxyPassword)
        {
            Transmitter = new Transmitter(new Uri(url), Tools.Library.CreateProxy(useProxy, proxyHost, proxyPort, useProxyAutentification, proxyUser, proxyPassword));
        }

        public void Connect(string ip, int port, string utilisateur, string motDePasse, bool chiffrement)
        {
            Transmitter = new Transmitter(new Uri("http://" + ip + ":" + port + "/"), null);
        }
    }

    public class Transmitter
    {
        private readonly Uri plateforme;
        private readonly IWebProxy proxy;

        internal Transmitter(Uri plateforme, IWebProxy proxy)
        {
            this.plateforme = plateforme;
            this.proxy = proxy;
        }

        /// <summary>Throws when the platform can't be reached.</summary>
        public void TestURL()
        {
            if (!plateforme.IsFile)
            {
                using (WebClient client = Client(proxy))
                {
                    client.DownloadData(plateforme);
                }
            }
            else if (!Directory.Exists(plateforme.LocalPath))
            {
                throw new DirectoryNotFoundException(plateforme.LocalPath);
            }
        }

        internal void Envoyer(string fichier)
        {
            string nom = Path.GetFileName(fichier);
            if (plateforme.IsFile)
            {
                File.Copy(fichier, Path.Combine(plateforme.LocalPath, nom), true);
            }
            else
            {
                using (WebClient client = Client(proxy))
                {
                    client.UploadFile(new Uri(plateforme, nom), "PUT", fichier);
                }
            }
        }

        /// <summary>The platform's text of that name, or null when it has none.</summary>
        internal string Lire(string nom, IWebProxy proxyLecture)
        {
            if (plateforme.IsFile)
            {
                string chemin = Path.Combine(plateforme.LocalPath, nom);
                return File.Exists(chemin) ? File.ReadAllText(chemin) : null;
            }
            try
            {
                using (WebClient client = Client(proxyLecture ?? proxy))
                {
                    return client.DownloadString(new Uri(plateforme, nom));
                }
            }
            catch (WebException)
            {
                return null;
            }
        }

        private static WebClient Client(IWebProxy proxy)
        {
            WebClient client = new WebClient();
            if (proxy != null) client.Proxy = proxy;
            return client;
        }
    }
}
