/*
 * Parses two fixed-width line kinds that share one prefix: a ten-character index at 0, a type
 * letter at 10, AnneeSortie at 15, MoisSortie at 19 and Finess at 21. RsfA.Parse takes
 * 165-character lines with "A" at 10, and RsfB.Parse takes 116-character lines with "B" at 10.
 * Each returns null for another length or letter, or on any exception. VerifDansList compares RsfA
 * records by Finess and IndexRsfA together.
 */
using System;
using System.Collections.Generic;
using QUATEVIA.UtilsLoTas;

namespace Quatevia.Lotas.Domaine
{
    /// <summary>
    /// Parse sets only IndexRsfA, AgeAnnee, Sexe, Finess, MoisSortie and AnneeSortie; every other
    /// property keeps its default.
    /// </summary>
    public class RsfA
    {
        public string DateSortie { get; set; }
        public int NTas { get; set; }
        public int IndexRsfA { get; set; }
        public string NumeroAdministratif { get; set; }
        public string NumeroRss { get; set; }
        public string NoFacture { get; set; }
        public int AgeAnnee { get; set; }
        public int MoisSortie { get; set; }
        public int AnneeSortie { get; set; }
        public string Sexe { get; set; }
        public string TypeTas { get; set; }
        public string DateEntree { get; set; }
        public string Finess { get; set; }

        public RsfA()
        {

        }

        public static RsfA Parse(string lignersfa)
        {
            try
            {
                if (lignersfa.Length == 165)//A
                {
                    if (lignersfa.Substring(10, 1).ToUpper().StartsWith("A"))
                    {
                        // Sexe is "m" only for "1". ConvertInteger gets 13 as second argument for
                        // the month and 2050 for the year, matching the Rsa223 parse.
                        RsfA rsfA = new RsfA()
                        {
                            IndexRsfA = UtilsLoTas.ConvertInteger(lignersfa.Substring(0, 10), 0),
                            AgeAnnee = UtilsLoTas.ConvertInteger(lignersfa.Substring(30, 3), 0),
                            Sexe = lignersfa.Substring(33, 1) == "1" ? "m" : "f",
                            Finess =lignersfa.Substring(21, 9),
                            MoisSortie =  UtilsLoTas.ConvertInteger( lignersfa.Substring(19, 2), 13),
                            AnneeSortie=  UtilsLoTas.ConvertInteger( lignersfa.Substring(15, 4), 2050), 
                            
                        };
                        return rsfA;
                    }
                    return null;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Two records match only when Finess and IndexRsfA both agree, so the same index under
        /// another Finess is not found. A null list throws.
        /// </summary>
        public bool VerifDansList(List<RsfA> listeRSA)
        {
            if (listeRSA.Exists(o => o.Finess==Finess && o.IndexRsfA == this.IndexRsfA)) return true; else return false;

        }
    }

    /// <summary>
    /// Parse fills IndexRsfA, Finess, AnneeSortie, MoisSortie, CodeActe, Quantite and NunGhs.
    /// IndexRsfA keeps that name here and is read from the same offset 0 as in RsfA.
    /// </summary>
    public class RsfB
    {
        public int NTas { get; set; }
        public int IndexRsfA { get; set; }

        public int AgeAnnee { get; set; }
        public int MoisSortie { get; set; }
        public int AnneeSortie { get; set; }
        public string Sexe { get; set; }
        public string TypeTas { get; set; }
        public string DateEntree { get; set; }
        public string DateSortie { get; set; }
        public string Finess { get; set; }

        public string CodeActe { get; set; }
        public string NunGhs { get; set; }
        public int Quantite { get; set; }



        public RsfB()
        {

        }

        public static RsfB Parse(string lignersfb)
        {
            try
            {
                if (lignersfb.Length == 116)//A
                {
                    if (lignersfb.Substring(10, 1).ToUpper().StartsWith("B"))
                    {
                        // CodeActe is five characters at 40, uppercased and trimmed. Quantite is
                        // three characters at 45, trimmed before conversion, with 0 as second
                        // argument. NunGhs is four characters at 101, uppercased and trimmed.
                        RsfB rsfb = new RsfB()
                        {
                            IndexRsfA = UtilsLoTas.ConvertInteger(lignersfb.Substring(0, 10), 0),
                            Finess= lignersfb.Substring(21,9),
                           
                            AnneeSortie = UtilsLoTas.ConvertInteger(lignersfb.Substring(15, 4), 2050),
                            MoisSortie = UtilsLoTas.ConvertInteger(lignersfb.Substring(19, 2), 13),
                            CodeActe = lignersfb.Substring(40, 5).ToUpper().Trim(),
                            Quantite = UtilsLoTas.ConvertInteger(lignersfb.Substring(45, 3).Trim(), 0),
                            NunGhs = lignersfb.Substring(101, 4).ToUpper().Trim()
                        };
                        return rsfb;
                    }
                    return null;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
