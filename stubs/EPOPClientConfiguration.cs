// Stand-in for the client configuration of the maker's e-PMSI client (Quatevia.ePMSI.EPOPClientConfiguration):
// LoadFromFile reads it from EPOPClientConfiguration.xml in the program's folder (XmlSerializer).
// In direct mode the e-PMSI platform is EpmsiURL, a folder (local path or file:// URI) standing in for it;
// else it is the ePOP server http://EpopServerIP:EpopServerPort/.
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace Quatevia.ePMSI
{
    public class EPOPClientConfiguration
    {
        public bool DirectConnect { get; set; }
        public string EpmsiURL { get; set; }
        public string EpmsiUser { get; set; }
        public string EpmsiPassword { get; set; }
        public bool UseProxy { get; set; }
        public string ProxyHost { get; set; }
        public int ProxyPort { get; set; }
        public bool UseProxyAutentification { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPassword { get; set; }
        public string EpopServerIP { get; set; }
        public int EpopServerPort { get; set; }
        public bool EncryptTransmission { get; set; }

        public void LoadFromFile()
        {
            using (StreamReader lecteur = new StreamReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EPOPClientConfiguration.xml")))
            {
                object lue = new XmlSerializer(typeof(EPOPClientConfiguration)).Deserialize(lecteur);
                foreach (PropertyInfo propriete in typeof(EPOPClientConfiguration).GetProperties())
                {
                    propriete.SetValue(this, propriete.GetValue(lue));
                }
            }
        }
    }
}
