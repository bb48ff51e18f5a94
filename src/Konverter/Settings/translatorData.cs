using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Brivevik.TELIS.DB.DP.pFB;

namespace Brivevik.TELIS.Konverter.Settings
{
    /// <summary>
    /// Übersetzungen einer Sprache (Schlüssel=Text aus Sprache_{Sprache}.txt neben dem Programm).
    /// Alle Objekte einer Sprache teilen sich ein Wörterbuch, so sieht translator.GetString
    /// auch die Feldnamen, die ein Dialog mit AddFeldNamentoDIC hinzufügt.
    /// </summary>
    public class translatorData
    {
        private static readonly Dictionary<string, Dictionary<string, string>> dic_Sprachen = new Dictionary<string, Dictionary<string, string>>();

        public Dictionary<string, string> dic_translation { get; private set; }

        public translatorData() : this("de")
        {
        }

        public translatorData(string language)
        {
            lock (dic_Sprachen)
            {
                if (!dic_Sprachen.ContainsKey(language))
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    string strDatei = Path.Combine(Path.GetDirectoryName(typeof(translatorData).Assembly.Location), "Sprache_" + language + ".txt");
                    if (File.Exists(strDatei))
                    {
                        foreach (string strZeile in File.ReadAllLines(strDatei))
                        {
                            int i = strZeile.IndexOf('=');
                            if (i > 0)
                                dic[strZeile.Substring(0, i)] = strZeile.Substring(i + 1);
                        }
                    }
                    dic_Sprachen.Add(language, dic);
                }
                dic_translation = dic_Sprachen[language];
            }
        }

        /// <summary>
        /// Fügt die Anzeigenamen der Stammfelder (LT_STAM2 … LT_STAM10, LT_KST) aus der Tabelle
        /// STAM_FELD_NAMEN hinzu; die LTF_-Texte setzen sie für ihren Platzhalter &lt;@name@&gt; ein.
        /// </summary>
        public void AddFeldNamentoDIC(cmd_BASIS _Comand)
        {
            foreach (DataRow dr in _Comand.LoadDataTable("SELECT CH_FELD, VC_NAME FROM STAM_FELD_NAMEN").Rows)
            {
                dic_translation["LT_" + dr["CH_FELD"].ToString().Trim().ToUpper()] = dr["VC_NAME"].ToString();
            }
        }
    }
}
