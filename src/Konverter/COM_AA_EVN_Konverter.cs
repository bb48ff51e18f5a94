using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

using TEL_Konverter.DB;
using ICSharpCode.SharpZipLib.Zip;
using System.Data.Common;
using System.Data;
using Brivevik.TELIS.DB.DP.pFB;
using Brivevik.TELIS.GL;

namespace Brivevik.TELIS.Konverter
{
    /// <summary>
    /// Für normale CSV-Dateien im TKonG Standart , bei dem immer dieselben Header und Separatoren denen im TKonG-
    ///  Standart entsprechen, und in dieser Vorlage besprochen wurden, ist die Klasse geeignet um neue 
    ///  Kostenstellenkonverter daraus zu erstellen.
    /// </summary>
    public class COM_AA_EVN_Konverter : Konverter
    {
        private cmd_BASIS Comand;

        private long lon_ID_EVN;
        private long lon_ID_RFN;

        private long lon_ID_Carrier;
        private long lon_ID_Material;
        private long lon_Adresse_ID;

        protected string m_fkto;
        protected string e_rufnummer;
        protected string sm_RechJahr;
        protected string sm_RechMonat;
        protected string e_Startdatum;
        protected string e_Startzeit;
        protected string e_zielrufnummer;
        protected decimal e_Dauer;
        protected long e_menge;
        protected string e_meinheit;
        protected decimal e_gpreis;
        protected string m_waehrung;
        protected string m_carrier;

        protected string e_Zielort;
        protected string e_zielnetz;
        protected string e_Materialnummer;
        protected string e_Materialtext;
        protected string sAdresse;
        protected string sAdresse2;
        protected string Kundennummer;

        /// <summary>
        /// Gibt an ob die Sql Server Datenbank genutzt wird.
        /// Falls false wird Firebird verwendet.
        /// </summary>
        public bool bo_Nutze_MS_DB { get; set; }

        private bool _bSichtbar = false;

        public COM_AA_EVN_Konverter()
        {            
        }

        public COM_AA_EVN_Konverter(string _sDatei, bool bo_Nutze_MS_DB)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            //Laden der Konstanten ...
            // File-Endung für konvertierte File!
            this.str_DateiEndungKonvertiert = "Z";
            //Lesen der Datei und Weiterverarbeitung ...
            VerarbeiteCSVDaten("COM AA EVN", false);

            // This constructor never calls Initaliesiere, so strPfad_* and the DATEI extension
            // filter stay as the base class leaves them.
            DbConnection Con = new GL.GL_Connection(bo_Nutze_MS_DB).Connection;
            
            doWork(_sDatei, Con);
        }

              

        public COM_AA_EVN_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con,
                                                                                    bool bo_Nutze_MS_DB)  
            : base(Con, "AAL", bo_Nutze_MS_DB, new TEL_Konverter.DB.KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            this.Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);
        }

        public COM_AA_EVN_Konverter(string _sDatei, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con, bool bSichtbar,
                                                                                              bool bo_Nutze_MS_DB)
            : base(Con, "AAL", bo_Nutze_MS_DB, new TEL_Konverter.DB.KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;

            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            _bSichtbar = bSichtbar;
            // Comand is not set yet here; doWork builds the log object again once it has opened Comand.
            oDB_LOG = new DB_LOG_BASIS(Comand, bo_Nutze_MS_DB);

            this.doWork(_sDatei, Con);
        }

        protected void Initaliesiere(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con)
        {
            // The three paths are always given a trailing backslash, so later code can add file
            // names straight onto them.
            if (!strPfad_ELFE.EndsWith(@"\"))
                strPfad_ELFE += @"\";

            if (!strPfad_EDIS.EndsWith(@"\"))
                strPfad_EDIS += @"\";

            if (!strPfad_LOGS.EndsWith(@"\"))
                strPfad_LOGS += @"\";

            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            str_DateiEndungKonvertiert = "Z";
            str_DateiEndungVorKonvertieren = "*.CSV";

            // A failure to open the connection is only written to the console and the constructor
            // carries on. Any later command then fails on the closed connection.
            try
            {
                Comand = new cmd_BASIS(Con, bo_Nutze_MS_DB);

                Comand.Connection.Open();
                if (Comand.Connection.State != ConnectionState.Open)
                {
                    throw new Exception("Kein Verbindung zur Datenbank.[VST_Konverter]");
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }

            // The log object is built from Comand after the try block. If cmd_BASIS threw, it
            // receives whatever value Comand had before.
            oDB_LOG = new DB_LOG_BASIS(Comand, bo_Nutze_MS_DB);
        }


        private void doWork(string _sDatei, DbConnection Con)
        {
            oLogDatei.Log("");
            oLogDatei.Log("Start CSV Aufbereitung für COM AA EVN für die Datei: " + _sDatei);

            try
            {
                Comand = new cmd_BASIS(Con, bo_Nutze_MS_DB);

                Comand.Connection.Open();
                if (Comand.Connection.State != ConnectionState.Open)
                {
                    throw new Exception("Kein Verbindung zur Datenbank.");
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
                return;
            }
            oDB_LOG = new DB_LOG_BASIS(Comand, bo_Nutze_MS_DB);
            
            // Start reads the file, and doCSVDatei then runs EDIZeile for each row. Both need the
            // Comand that was opened just above.
            Start(_sDatei);

            this.doCSVDatei();

            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für COM AA EVN ");

                // alles OK, also Lokalen File löschen, damit er nicht wieder konvertiert wird 
                //(hier keine Fehlbehandlung mehr nötig, erfolgt in der Basis-Methode).
                KonvertierenErfolgreichFertig();
            // The connection is closed here and not in a finally block, so an exception from Start
            // or doCSVDatei leaves it open.
            Comand.Connection.Close();
            if (_bSichtbar)
            {
                MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für COM AA EVN am " + DateTime.Now.ToString() + " Uhr ");
            }
            else
            {
                System.Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für COM AA EVN am " + DateTime.Now.ToString() + " Uhr ");
            }
        }

        /// <summary>
        /// falls vom Konverter noch wichtige Startwerte benötigt werden, so können die  in initKonverter() gesetz oder berechnet werden
        /// initKonverter() muss in  der abgeeitet Klasse immer vorhanden sein
        /// </summary>
        protected override void initKonverter()
        {
        }
        public override DialogResult KonfiguriereKonverter(string strTitel)
        {
            return DialogResult.None;
        }

        /// <summary>
        /// In Datenbank löschen
        /// </summary>
        protected override void DeleteCurrentFileFromTheFileList()
        {
            DeleteCurrentFileFromTheFileList(Comand);
        } //end function DeleteCurrentFileFromTheFileList

        /// <summary>
        /// hier werden die kostenstellenspezifischen Berechnungen durchgeführt, und in die
        /// Member-Variablen gestellt.
        /// </summary>
        /// <param name="sEdiZeile"> List(String)- Ein Array von Strings. Jeder String entspricht einem Wert einen Wertetuples.
        ///                              Für diese Kostenstelle muss dieser Parameter aus den 3. Header-Zeilen (Hauptzeilen), und 
        ///                              vollständigen Daten Zeilen (Datenzeilen) bestehen.
        ///                              Die andere erlaubten Zeilentypen, die sogenannten ergänzenden Zeilen,  
        ///                              sollen falls es welche gibt, und falls man sie braucht, bereits von den 
        ///                              den Methoden  iniHeaderEDIDaten oder  EDIZeile verarbeitet sein, und in 
        ///                              Member-Variablen gestellt werden. Bei der EDIZeile-Methode sind hier zudem 
        ///                              die Berechnungen durchzuführen die für diesen KoSte2 spezifisch sind, denn
        ///                              die ersten 2 Parameter in dieser Methode sind konstant und sind die jenigen 
        ///                              die für jede Kostenstelle zur Verfügung gestellt werden müssen.
        ///                              Die letzte Zeile einer *.csv Datei wird automatisch wie eine Datenzeile 
        ///                              verarbeitet.
        /// </param>
        /// <param name="lonEdiZeile">long- die Position die sEdiZeile im Original File hat, wenn sie überhaupt eine Position
        ///                               im File hat, sonst wird einfach eine  laufende Nummer beginnend mit 1 vergeben 
        ///                               .Sie 2 Parameter stehen immer am Beginn diser Methode.
        /// </param> 
        public override void EDIZeile(List<String> sEdiZeile, long lonEdiZeile)
        {
            List<String> sList = new List<string>();

            // Only three row shapes are handled. Nine fields are used as they are. A single field
            // is split on commas. Four fields keep their first three entries and split the fourth.
            // Any other row is written to the log and skipped.
            if (sEdiZeile.Count == 9)
            {
                Einlesen(sEdiZeile);
            }
            else if (sEdiZeile.Count == 1)
            {
                //FKTO	RUFNUMMER	DATUM	ZEIT	ZIELRUFNUMMER	ANZAHL	GPREIS	WAEHRUNG	
                sList.AddRange(explode(",", sEdiZeile[0], true, this.cRI));
                Einlesen(sList);
            }
            else if (sEdiZeile.Count == 4)
            {
                sList.Add(sEdiZeile[0]);
                sList.Add(sEdiZeile[1]);
                sList.Add(sEdiZeile[2]);
                sList.AddRange(explode(",", sEdiZeile[3], true, this.cRI));
                Einlesen(sList);
            }
            else
            {
                oLogDatei.Log("Zeile " + lonEdiZeile + " nicht eingelesen: " + string.Join(";", sEdiZeile));
            }
        }

        private void Einlesen(List<String> sEdiZeile)
        {
            if (sEdiZeile.Count > 0)
            {
                if (sEdiZeile[0].Length > 0)
                {
                    // Column 0 is the account and column 1 the phone number. A row whose first
                    // field is empty is skipped without being saved.
                    m_fkto = trimQuoteMark(sEdiZeile[0]);
                    e_rufnummer = trimQuoteMark(sEdiZeile[1]);                    
                    // The date field is read by fixed positions, so it must be at least ten
                    // characters after the quotes are removed, or Substring throws. For example,
                    // "15.03.2023" gives year "2023" from offset 6 and month "03" from offset 3.
                    sm_RechJahr = trimQuoteMark(sEdiZeile[2]).Substring(6,4);
                    sm_RechMonat = trimQuoteMark(sEdiZeile[2]).Substring(3, 2);

                    e_Startdatum = trimQuoteMark(sEdiZeile[2]);

                    // More than nine entries: the price was split at its decimal comma.
                    if (sEdiZeile.Count > 9)
                    {
                        // The price is joined back together from two fields with a comma. This
                        // happens because the line was split on commas earlier, which separated a
                        // decimal value like "1,23" into "1" and "23".
                        e_gpreis = StringToDecimal(trimQuoteMark(sEdiZeile[8]) + "," + trimQuoteMark(sEdiZeile[9]));
                    }
                    else
                    {
                        // Index 8 must exist, so with fewer than nine entries this line throws.
                        e_gpreis = StringToDecimal(trimQuoteMark(sEdiZeile[8]));
                    }
                    

                    e_Startzeit = trimQuoteMark(sEdiZeile[3]);
                    e_zielrufnummer = trimQuoteMark(sEdiZeile[4]);

                    e_Zielort = trimQuoteMark(sEdiZeile[5]);
                    e_zielnetz = trimQuoteMark(sEdiZeile[5]);
                    
                    e_Materialnummer = trimQuoteMark(sEdiZeile[7]);
                    e_Materialtext = trimQuoteMark(sEdiZeile[6]);

                    m_waehrung = "EUR";
                    m_carrier = "COMA";

                    SPEICHERN();
                }
            }
        }

        /// <summary>
        /// The quote and carriage-return strips are done in this order so that a field ending in
        /// "\"\r" loses both characters. Only one character is removed at each end. A null argument
        /// throws.
        /// </summary>
        private string trimQuoteMark(string _str_Zeichen)
        {
            if (_str_Zeichen.StartsWith("\""))
            {
                _str_Zeichen = _str_Zeichen.Substring(1);
            }

            if (_str_Zeichen.EndsWith("\r"))
            {
                _str_Zeichen = _str_Zeichen.Substring(0, _str_Zeichen.Length - 1);
            }

            if (_str_Zeichen.EndsWith("\""))
            {
                _str_Zeichen = _str_Zeichen.Substring(0, _str_Zeichen.Length - 1);
            }

            return _str_Zeichen;
        }

        /// <summary>
        /// Each call writes one call record. Carrier, material and address are looked up or
        /// inserted first, so their ids exist before the EVN row that refers to them.
        /// </summary>
        private void SPEICHERN()
        {
            List<string> Felder_Carrier = new List<string>();
            List<object> Werte_Carrier = new List<object>();
            Felder_Carrier.Add("CH_CARRIER");
            Werte_Carrier.Add(this.m_carrier);
            lon_ID_Carrier = Comand.UpdateDataGetId("EVN_CARRIER", Felder_Carrier, Werte_Carrier, "ID_EVN_CARRIER");

            List<string> Felder_Material = new List<string>();
            List<object> Werte_Material = new List<object>();
            Felder_Material.Add("CH_MATNUMMER");
            Werte_Material.Add(this.e_Materialnummer);
            Felder_Material.Add("VC_MATTEXT");
            Werte_Material.Add(this.e_Materialtext);
            lon_ID_Material = Comand.UpdateDataGetId("EVN_MATERIAL", Felder_Material, Werte_Material, "ID_EVN_MATERIAL");

            List<string> Felder_Adresse = new List<string>();
            List<object> Werte_Adresse = new List<object>();
            Felder_Adresse.Add("VC_NAME");
            Werte_Adresse.Add(this.sAdresse);
            Felder_Adresse.Add("VC_NAME2");
            Werte_Adresse.Add(this.sAdresse2);
            // sAdresse, sAdresse2, Kundennummer, e_Dauer, e_menge and e_meinheit are never
            // assigned in this class. Unless a base class sets them, they keep their defaults:
            // null or 0.
            lon_Adresse_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", Felder_Adresse, Werte_Adresse, "ID_ADRESE");

            #region RFN

            List<string> Felder_RFN = new List<string>();
            List<object> Werte_RFN = new List<object>();
            Felder_RFN.Add("CH_RFN");
            // The RFN key is the fixed string "AAL", the same code that is passed to the base
            // constructor.
            Werte_RFN.Add("AAL");
            lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", Felder_RFN, Werte_RFN, "ID_RFN");

            #endregion

            #region SQL-INSERT

            List<string> Felder = new List<string>();
            List<object> Werte = new List<object>();

            Felder.Add("RFN_ID");
            Werte.Add(this.lon_ID_RFN);

            Felder.Add("FKTO");
            Werte.Add(this.m_fkto);
            Felder.Add("RUFNUMMER");
            Werte.Add(this.e_rufnummer);
            Felder.Add("CH_RECHJAHR");
            Werte.Add(this.sm_RechJahr);
            Felder.Add("CH_RECHMONAT");
            Werte.Add(this.sm_RechMonat);
            Felder.Add("DA_DATUM");
            Werte.Add(this.e_Startdatum);
            Felder.Add("CH_ZEIT");
            Werte.Add(this.e_Startzeit);
            Felder.Add("ZIELNUMMER");
            Werte.Add(this.e_zielrufnummer);
            Felder.Add("DAUER");
            Werte.Add(this.e_Dauer);
            Felder.Add("ANZAHL");
            Werte.Add(this.e_menge);
            Felder.Add("EINHEITEN");
            Werte.Add(this.e_meinheit);
            Felder.Add("BETRAG");
            Werte.Add(this.e_gpreis);
            Felder.Add("WAEHRUNG");
            Werte.Add(this.m_waehrung);
            Felder.Add("CH_ORTSNETZ");
            Werte.Add(this.e_zielnetz);
            Felder.Add("CH_ZIELORT");
            Werte.Add(this.e_Zielort);
            Felder.Add("EVN_MATERIAL_ID");
            Werte.Add(this.lon_ID_Material);
            Felder.Add("EVN_CARRIER_ID");
            Werte.Add(this.lon_ID_Carrier);
            Felder.Add("ADRESSE_ID");
            Werte.Add(this.lon_Adresse_ID);
            Felder.Add("KUNDENNUMMER");
            Werte.Add(this.Kundennummer);

            this.lon_ID_EVN = Comand.InsertDataGetNewId("EVN", Felder, Werte, "ID_EVN");

            #endregion

            #region INFO-Tabelle setzen

            // This runs after the EVN insert, so every month that has a stored call also appears
            // in EVN_VIEW_INFO for reporting.
            this.SetzeINFOTabellen(this.sm_RechJahr, this.sm_RechMonat);

            #endregion

            #region EVN_JJJJ_EDI_DATEI

            // The link to the import file is only written when the current file has an id. Without
            // one, the call is stored with no source file recorded.
            if (lon_IDausEDI_DATEI != null)
            {
                List<string> Felder1 = new List<string>();
                List<object> Werte1 = new List<object>();
                Felder1.Add("EVN_ID");
                Werte1.Add(this.lon_ID_EVN);
                Felder1.Add("RECH_EDI_ID");
                Werte1.Add(lon_IDausEDI_DATEI);
                long Key = Comand.InsertDataGetNewId("EVN_JJJJ_EDI_DATEI", Felder1, Werte1, "ID_EVN_JJJJ_EDI_DATEI");
            }
            #endregion

        }


        protected override long? get_ID_EDI_DATEI(string str_Datei)
        {
            return get_ID_EDI_DATEI(str_Datei, Comand);
        }

        private void SetzeINFOTabellen(string str_Jahr, string str_Monat)
        {
            // A one-digit month is padded so "3" becomes "03". This matches the two-character
            // month that the date offsets produce.
            if (str_Monat.Length == 1)
            {
                str_Monat = "0" + str_Monat;
            }

            //Nur Ziffern in die Abfrage übernehmen
            if (!str_Jahr.All(char.IsDigit) || !str_Monat.All(char.IsDigit))
            {
                return;
            }

            //Prüfen ob Eintrag existiert
            if (Comand.LoadDataTable("Select ID_EVN_VIEW_INFO FROM EVN_VIEW_INFO WHERE CH_RECHJAHR =" + str_Jahr + " AND CH_RECHMONAT = '" + str_Monat + "'").Rows.Count == 0)
            {
                //Wenn nicht einfügen
                Comand.UpdateDataTable("INSERT INTO EVN_VIEW_INFO (CH_RECHJAHR, CH_RECHMONAT) VALUES(" + str_Jahr + ", '" + str_Monat + "')");
            }
        }
    }
}
