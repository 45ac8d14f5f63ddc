// Stand-in for the settings of the maker's ParamRep library (Quatevia.Outils.ParamRep.Properties.Settings):
// the working and backup folders, first read from the program's appSettings under the same names.
using System.Configuration;

namespace Quatevia.Outils.ParamRep.Properties
{
    public class Settings
    {
        private static readonly Settings defaultInstance = new Settings();

        public static Settings Default { get { return defaultInstance; } }

        public string RepertoireTravail { get; set; } = ConfigurationManager.AppSettings["RepertoireTravail"];

        public string RepertoireSauvegarde { get; set; } = ConfigurationManager.AppSettings["RepertoireSauvegarde"];
    }
}
