/*
 * Holds act codes as public static string fields whose values equal their names. ParseLigneRSA
 * matches twelve of them against the first seven characters of each act to build ActeCCAM. The
 * fields are not readonly, so reassigning one changes that matching.
 */
namespace Quatevia.Lotas.Domaine
{
    public static class Tools
    {
        public static string HFCA001 = "HFCA001";
        public static string HFCC003 = "HFCC003";
        public static string HFFA001 = "HFFA001";
        public static string HFFA011 = "HFFA011";
        public static string HFFC004 = "HFFC004";
        public static string HFFC018 = "HFFC018";
        public static string HFMA009 = "HFMA009";
        public static string HFMA010 = "HFMA010";
        public static string HFMC006 = "HFMC006";
        public static string HFMC007 = "HFMC007";
        public static string HGCA009 = "HGCA009";
        public static string HGCC027 = "HGCC027";
        public static string HFKC001 = "HFKC001";
        public static string HFKA002 = "HFKA002";
        public static string HFKA001 = "HFKA001";
        public static string HFMC008 = "HFMC008";
        public static string HFMA011 = "HFMA011";
    }
}
