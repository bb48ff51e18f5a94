/*
 * Holds an address as thirteen public string fields, each starting as an empty string, and formats
 * two display lines from them: a place line of country, postcode and town, and a street line that
 * gives way to the post-box number when one is set.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using Brivevik.TELIS.GL;
using System.Runtime.CompilerServices;
using TEL_Konverter.DB;
using System.Windows.Forms;
using System.Data.SqlTypes;

namespace Brivevik.TELIS.Konverter
{
    public class Adresse
    {
        public String str_Name = string.Empty;
        public String str_Name2 = string.Empty;
        public String str_Ort = string.Empty;
        public String str_Postfach = string.Empty;
        public String str_Plz = string.Empty;
        public String str_Strasse = string.Empty;
        public String str_Land = string.Empty;
        public String str_Anrede = string.Empty;
        public String str_Vorname = string.Empty;
        public String str_Firma = string.Empty;
        public String str_Abteilung = string.Empty;
        public String str_HausNr = string.Empty;
        public String str_HausNrZusatz = string.Empty;

        /// <summary>
        /// Trim only strips the outer blanks, so an empty middle part leaves a double space; Land
        /// "D", Plz "12345" and Ort "" give "D 12345".
        /// </summary>
        public string getOrtszeile()
        {
            return (str_Land + " " + str_Plz + " " + str_Ort).Trim();
        }
        public string getStrassenzeile()
        {
            // A set post box replaces the street data. str_Postfach must not be null, because
            // Equals is called on it. The street line is not trimmed, so empty house-number parts
            // leave trailing blanks.
            if (str_Postfach.Equals(string.Empty))
            {
                return str_Strasse + " " + str_HausNr + " " + str_HausNrZusatz;
            }
            else
            {
                return "Postfach:" + str_Postfach;
            }
        }
    }


}
