/*
 * Reads EVN call-record CSV lines and writes each record into the EVN tables. The two constructors
 * that take a file store paths and flags and then run doWork. doWork opens its own command on the
 * connection, hands the file to the inherited Start and doCSVDatei, then reports completion and
 * closes the connection. EDIZeile, the override that receives one split CSV line, picks a reader
 * by the layout of the fields. The readers fill the protected fields and call SPEICHERN, which
 * resolves carrier, material, address and RFN IDs before inserting the EVN row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Data.Common;
using Brivevik.TELIS.DB;
using Brivevik.TELIS.GL;
using Brivevik.TELIS.Dialogs;
using Brivevik.TELIS.DB.DP.pFB;
using FirebirdSql.Data.FirebirdClient;
namespace Brivevik.TELIS.Konverter
{
    public class TSYS_EVN_Konverter : Konverter
    {
        #region Variablen

        /// <summary>
        /// Command used for all inserts and lookups. doWork and Initaliesiere each replace it with
        /// a new cmd_BASIS.
        /// </summary>
        private Brivevik.TELIS.DB.DP.pFB.cmd_BASIS Comand;
        /// <summary>
        /// IDs obtained during one SPEICHERN call and written into the EVN row and its link row.
        /// </summary>
        private long lon_ID_EVN = 0;
        private long lon_ID_RFN = 0;
        private long lon_ID_Carrier = 0;
        private long lon_ID_Material = 0;
        private long lon_Adresse_ID = 0;


        #endregion


        /// <summary>
        /// Parsed values of the current CSV line. After each save, leereSpeicher resets only
        /// e_Dauer, e_Menge, e_meinheit and e_gpreis. Every other field keeps the previous line's
        /// value until a reader overwrites it, so a field a reader does not assign is saved with an
        /// earlier line's value.
        /// </summary>
        protected string m_fkto = null; //String[10]
        protected string e_rufnummer = null; //String[21]
        protected string sm_RechJahr = null;
        protected string sm_RechMonat = null;
        protected string e_Startdatum = null; //date(10)
        protected string e_Startzeit = null; //date(8)
        protected string e_zielrufnummer = null; //string(13)
        protected decimal e_Dauer = 0; //aktuell in Minuten
        protected long e_Menge = 0;
        protected string e_meinheit = null; //string(2)
        protected decimal e_gpreis = 0;
        protected string m_waehrung = null; //string(3)
        protected string m_carrier = null; //string(32)
        protected string e_Zielort = null;
        protected string e_zielnetz = null;
        protected string e_Materialnummer = null;
        protected string e_Materialtext = null;
        protected string sAdresse = null;
        protected string sAdresse2 = null;
        protected string Kundennummer = null;

        public bool bo_Nutze_MS_DB
        {
            get; set;
        }

        #region Konstructor
        public TSYS_EVN_Konverter()
        {

        }


        /// <summary>
        /// erstelle einen EVN mithilfe einer T-System-Datei
        /// </summary>
        public TSYS_EVN_Konverter(String _sDatei,bool bo_Nutze_MS_DB)
        {
            // No connection is passed to the base constructor here; doWork gets its connection
            // from a new GL_Connection for the same database choice.
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            str_DateiEndungKonvertiert = "Z";
            VerarbeiteCSVDaten("T-System (CSV)", false);
            doWork(_sDatei, new GL_Connection(this.bo_Nutze_MS_DB).Connection);
        }
        private bool _bSichtbar = false;


        public TSYS_EVN_Konverter(string strPfad_ELFE,
                             string strPfad_EDIS,
                             string strPfad_LOGS,
                             DbConnection Con,
                             bool bo_Nutze_MS_DB)
            : base(Con, "SYS",bo_Nutze_MS_DB, new TEL_Konverter.DB.KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            // This constructor only sets up paths, the command and the log; it reads no file,
            // because doWork is not called.
            Initaliesiere(strPfad_ELFE,
                          strPfad_EDIS,
                          strPfad_LOGS,
                          Con);
        }




        /// <summary>
        /// Liest eine T-System EVN ein
        /// </summary>
        /// <param name="_sDatei">Pfad zur EDI-DATEI</param>
        /// <param name="strPfad_EDIS">EDIS-Pfad</param>
        /// <param name="strPfad_LOGS">LOGS-Pfad</param>
        /// <param name="Con">Verbindung</param>
        public TSYS_EVN_Konverter(String _sDatei,
                                String strPfad_EDIS,
                                String strPfad_LOGS,
                                DbConnection Con,
                                bool bSichtbar,
                                bool bo_Nutze_MS_DB)
            : base(Con, "TSYSEVN",bo_Nutze_MS_DB, new TEL_Konverter.DB.KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;

            // The paths are stored as given, without the trailing backslash that Initaliesiere
            // would add, and Initaliesiere is not called on this path.
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            _bSichtbar = bSichtbar;

            // The whole file is converted before the constructor returns.
            this.doWork(_sDatei,Con);
        }
        #endregion
        /// <summary>
        /// hier wird die einzelnen base-klassen erstellt  
        /// </summary>
        /// <param name="Con">Datenbankverbindung</param>
        protected void Initaliesiere(string strPfad_ELFE,
                                     string strPfad_EDIS,
                                     string strPfad_LOGS,
                                     DbConnection Con)
        {

            #region Pfade initialisieren
            // Each path gets a trailing backslash so file names can be appended directly; for
            // example, "EDI" becomes "EDI\".
            if (!strPfad_ELFE.EndsWith("\\")) strPfad_ELFE += "\\";
            if (!strPfad_EDIS.EndsWith("\\")) strPfad_EDIS += "\\";
            if (!strPfad_LOGS.EndsWith("\\")) strPfad_LOGS += "\\";

            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            str_DateiEndungKonvertiert = "Z";
            str_DateiEndungVorKonvertieren = "*.CSV";
            #endregion

            #region Connection öffnen
            try
            {
                // A failed open, including the state check below, is only written to the console.
                // The method then still creates oDB_LOG with this command.
                Comand = new cmd_BASIS(Con,bo_Nutze_MS_DB);
                Comand.Connection.Open();
                if (Comand.Connection.State != System.Data.ConnectionState.Open)
                {
                    throw new Exception("Kein Verbindung zur Datenbank.[VST_Konverter]");
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp);
            }
            #endregion

            oDB_LOG = new DB_LOG_BASIS(Comand,bo_Nutze_MS_DB);

        }
        /// <summary>
        /// holt die Edi-Datei 
        /// </summary>
        /// <param name="_sDatei">Name der Edidatei</param>
        /// <param name="Con">Datenbankverbindung</param>
        private void doWork(String _sDatei, DbConnection Con)
        {
            oLogDatei.Log(string.Empty);
            oLogDatei.Log("Start CSV Aufbereitung für EVN-T-System für die Datei: " + _sDatei);
            #region Datenbankverbindung öffnen
            // A connection failure returns before Start, so no file is read and no completion is
            // logged or reported.
            try
            {
                Comand = new cmd_BASIS(Con,bo_Nutze_MS_DB);
                Comand.Connection.Open();
                if (Comand.Connection.State != System.Data.ConnectionState.Open)
                {
                    throw new Exception("Kein Verbindung zur Datenbank.");
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp);
                return;
            }
            #endregion
            // Order matters: Start receives the file, doCSVDatei processes it,
            // KonvertierenErfolgreichFertig runs after processing, and the connection is closed
            // last.
            Start(_sDatei);
            doCSVDatei();
            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für EVN-T-System ");
            KonvertierenErfolgreichFertig();
            Comand.Connection.Close();
            // Only the six-argument constructor sets _bSichtbar. After the two-argument
            // constructor it stays false, and completion goes to the console.
            if (_bSichtbar)
            {
                MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für EVN-T-System am " + DateTime.Now.ToString() + " Uhr ");
            }
            else
            {
                Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für EVN-T-System am " + DateTime.Now.ToString() + " Uhr ");
            }
        }
        #region CSV Dialog

        /// <summary>
        /// This converter needs no setup and shows no configuration dialog; KonfiguriereKonverter
        /// always returns DialogResult.None.
        /// </summary>
        protected override void initKonverter()
        {
        }


        public override DialogResult KonfiguriereKonverter(string strTitel)
        {
            return DialogResult.None;
        }

        protected override void DeleteCurrentFileFromTheFileList()
        {
            // Passes this converter's command, so the inherited removal uses the same connection.
            base.DeleteCurrentFileFromTheFileList(Comand);
        }


       
        #endregion
        #region CSV BEARBEITEN

        /// <summary>
        /// Dispatches one split CSV line to a reader by its layout. Three kinds of line are skipped
        /// without a message: an empty first field, a first field not starting with a digit, and,
        /// outside the extended format, any field count other than 17 or 20.
        /// </summary>
        public override void EDIZeile(List<string> sEdiZeile, Int64 lonEdiZeile)
        {
            if (sEdiZeile.Count > 0)
            {
                if (sEdiZeile[0].Length > 0)
                {
                    // IndexOfAny on a one-character string returns 0 only when that character is a
                    // digit, so lines starting with letters or blanks are skipped.
                    if (sEdiZeile[0].Substring(0, 1).IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) == 0)
                    {
                        // A first field of exactly 7 characters with '-' at position 4 marks the
                        // extended format.
                        if (sEdiZeile[0].Length.Equals(7) && sEdiZeile[0].Substring(4, 1).Equals("-"))
                        {
                            // Lines in this format are only reported on the console, and nothing
                            // is saved for them.
                            LeseEinErweitertEVN(sEdiZeile);
                        }
                        else
                        {
                            if (sEdiZeile.Count.Equals(17)) //200608 EVN 
                            {
                                LeseEinEVNTyp200608CSV(sEdiZeile);
                            }
                            else
                            {
                                if (sEdiZeile.Count.Equals(20)) //2015_06 EVN
                                {
                                    // In the 20-field layout, a ':' after the first character of
                                    // field 11 marks an HHH:MM:SS duration and selects
                                    // LeseEinEVNTyp2015_06. Otherwise field 11 is read as a rate
                                    // by LeseEinEVNTyp2015_06cv, and a ':' at position 0 also
                                    // leads there.
                                    if (sEdiZeile[11].IndexOf(":") > 0)
                                    {
                                        LeseEinEVNTyp2015_06(sEdiZeile);
                                    }
                                    else
                                    {
                                        LeseEinEVNTyp2015_06cv(sEdiZeile);
                                    }
                                }
                                else
                                {
                                }
                            }
                        }
                    }
                    else
                    {
                    }
                }
            }
            else
            {
            }
        }
        /// <summary>
        /// Saves the current fields as one EVN row. Carrier, material, address and RFN IDs are
        /// fetched first, because the EVN row stores them in its EVN_CARRIER_ID, EVN_MATERIAL_ID,
        /// ADRESSE_ID and RFN_ID columns. The carrier name is the fixed tag set by the reader, and
        /// CH_RFN is always "SYS".
        /// </summary>
        private void SPEICHERN()
        {
            #region neues
            #region Träger einfügen
            List<string> VC_TRAEGER_SPALTE_COLLNAMEs = new List<string>();
            List<object> Prm_COLLNAMEs = new List<object>();
            VC_TRAEGER_SPALTE_COLLNAMEs.Add("CH_CARRIER");
            Prm_COLLNAMEs.Add(m_carrier);
            lon_ID_Carrier = Comand.InsertDataGetNewId("EVN_CARRIER", VC_TRAEGER_SPALTE_COLLNAMEs, Prm_COLLNAMEs, "ID_EVN_CARRIER");
            #endregion
            #region Material einfügen
            List<string> VC_MATERIAL_SPALTE_COLLNAMEs = new List<string>();
            List<object> Prm_MATERIAL_COLLNAMEs = new List<object>();
            VC_MATERIAL_SPALTE_COLLNAMEs.Add("CH_MATNUMMER");
            Prm_MATERIAL_COLLNAMEs.Add(e_Materialnummer);
            VC_MATERIAL_SPALTE_COLLNAMEs.Add("VC_MATTEXT");
            Prm_MATERIAL_COLLNAMEs.Add(e_Materialtext);
            lon_ID_Material = Comand.InsertDataGetNewId("EVN_MATERIAL", VC_MATERIAL_SPALTE_COLLNAMEs, Prm_MATERIAL_COLLNAMEs, "ID_EVN_MATERIAL");
            #endregion
            #region Adresse einfügen
            List<string> VC_Adresse_SPALTE_COLLNAMEs = new List<string>();
            List<object> Prm_Adresse_COLLNAMEs = new List<object>();
            VC_Adresse_SPALTE_COLLNAMEs.Add("VC_NAME");
            Prm_Adresse_COLLNAMEs.Add(sAdresse);
            VC_Adresse_SPALTE_COLLNAMEs.Add("VC_NAME2");
            Prm_Adresse_COLLNAMEs.Add(sAdresse2);
            lon_Adresse_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", VC_Adresse_SPALTE_COLLNAMEs, Prm_Adresse_COLLNAMEs, "ID_ADRESE");
            #endregion
            #region RFN einfügen
            List<string> VC_RFN_SPALTE_COLLNAMEs = new List<string>();
            List<object> Prm_RFN_COLLNAMEs = new List<object>();
            VC_RFN_SPALTE_COLLNAMEs.Add("CH_RFN");
            Prm_RFN_COLLNAMEs.Add("SYS");
            lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", VC_RFN_SPALTE_COLLNAMEs, Prm_RFN_COLLNAMEs, "ID_RFN");
            #endregion
            #region EVN EINFÜGEN
            List<string> VC_EVN_SPALTE_COLLNAMEs = new List<string>();
            List<object> Prm_EVN_COLLNAMEs = new List<object>();
            VC_EVN_SPALTE_COLLNAMEs.Add("RFN_ID");
            Prm_EVN_COLLNAMEs.Add(lon_ID_RFN);
            VC_EVN_SPALTE_COLLNAMEs.Add("FKTO");
            Prm_EVN_COLLNAMEs.Add(m_fkto);
            VC_EVN_SPALTE_COLLNAMEs.Add("RUFNUMMER");
            Prm_EVN_COLLNAMEs.Add(e_rufnummer);
            VC_EVN_SPALTE_COLLNAMEs.Add("CH_RECHJAHR");
            Prm_EVN_COLLNAMEs.Add(sm_RechJahr);
            VC_EVN_SPALTE_COLLNAMEs.Add("CH_RECHMONAT");
            Prm_EVN_COLLNAMEs.Add(sm_RechMonat);
            VC_EVN_SPALTE_COLLNAMEs.Add("DA_DATUM");
            Prm_EVN_COLLNAMEs.Add(e_Startdatum);
            VC_EVN_SPALTE_COLLNAMEs.Add("CH_ZEIT");
            Prm_EVN_COLLNAMEs.Add(e_Startzeit);
            VC_EVN_SPALTE_COLLNAMEs.Add("ZIELNUMMER");
            Prm_EVN_COLLNAMEs.Add(e_zielrufnummer);
            VC_EVN_SPALTE_COLLNAMEs.Add("DAUER");
            Prm_EVN_COLLNAMEs.Add(e_Dauer);
            VC_EVN_SPALTE_COLLNAMEs.Add("ANZAHL");
            Prm_EVN_COLLNAMEs.Add(e_Menge);
            VC_EVN_SPALTE_COLLNAMEs.Add("EINHEITEN");
            Prm_EVN_COLLNAMEs.Add(e_meinheit);
            VC_EVN_SPALTE_COLLNAMEs.Add("BETRAG");
            Prm_EVN_COLLNAMEs.Add(e_gpreis);
            VC_EVN_SPALTE_COLLNAMEs.Add("WAEHRUNG");
            Prm_EVN_COLLNAMEs.Add(m_waehrung);
            VC_EVN_SPALTE_COLLNAMEs.Add("CH_ORTSNETZ");
            Prm_EVN_COLLNAMEs.Add(e_zielnetz);
            VC_EVN_SPALTE_COLLNAMEs.Add("CH_ZIELORT");
            Prm_EVN_COLLNAMEs.Add(e_Zielort);
            VC_EVN_SPALTE_COLLNAMEs.Add("EVN_MATERIAL_ID");
            Prm_EVN_COLLNAMEs.Add(lon_ID_Material);
            VC_EVN_SPALTE_COLLNAMEs.Add("EVN_CARRIER_ID");
            Prm_EVN_COLLNAMEs.Add(lon_ID_Carrier);
            VC_EVN_SPALTE_COLLNAMEs.Add("ADRESSE_ID");
            Prm_EVN_COLLNAMEs.Add(lon_Adresse_ID);
            VC_EVN_SPALTE_COLLNAMEs.Add("KUNDENNUMMER");
            Prm_EVN_COLLNAMEs.Add(Kundennummer);

            // The new EVN ID is needed for the link row below.
            lon_ID_EVN = Comand.InsertDataGetNewId("EVN", VC_EVN_SPALTE_COLLNAMEs, Prm_EVN_COLLNAMEs, "ID_EVN");
            #endregion

            // Makes sure EVN_VIEW_INFO has a row for this line's year and month.
            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat);
            //Verknüpfung wenn Edi-Datei eingelesen wurde
            
            if (lon_IDausEDI_DATEI != null)
            {
                List<string> VC_EVN_JJJJ_EDI_DATEI_SPALTE_COLLNAMEs = new List<string>();
                List<object> Prm_EVN_JJJJ_EDI_DATEI_COLLNAMEs = new List<object>();
                VC_EVN_JJJJ_EDI_DATEI_SPALTE_COLLNAMEs.Add("EVN_ID");
                Prm_EVN_JJJJ_EDI_DATEI_COLLNAMEs.Add(lon_ID_EVN);
                VC_EVN_JJJJ_EDI_DATEI_SPALTE_COLLNAMEs.Add("RECH_EDI_ID");
                Prm_EVN_JJJJ_EDI_DATEI_COLLNAMEs.Add(lon_IDausEDI_DATEI);

                long lon_EVN_JJJJ_EDI_DATEI_ID = Comand.InsertDataGetNewId("EVN_JJJJ_EDI_DATEI", VC_EVN_JJJJ_EDI_DATEI_SPALTE_COLLNAMEs, Prm_EVN_JJJJ_EDI_DATEI_COLLNAMEs, "ID_EVN_JJJJ_EDI_DATEI");
            }
            // The reset must come after all inserts, because it clears values the EVN row has just
            // used.
            leereSpeicher();
            #endregion

        }
        /// <summary>
        /// Clears only the amount fields, so a reader that sets either duration or quantity leaves
        /// the other at 0 instead of the previous line's value.
        /// </summary>
        private void leereSpeicher()
        {
            e_Dauer = 0.00M;
            e_Menge = 0;
            e_meinheit = string.Empty;
            e_gpreis = 0.00M;
        }
        private void LeseEinErweitertEVN(List<string> sEdiZeile)
        {
            Console.WriteLine("ErweitertEVN");
        }
        /// <summary>
        /// Reads the 20-field variant in which field 10 is a duration in seconds and field 11 a
        /// rate. It throws when neither field 8 nor field 9 is ten characters long, and that
        /// exception leaves EDIZeile.
        /// </summary>
        private void LeseEinEVNTyp2015_06cv(List<String> sEdiZeile)
        {
            m_fkto = sEdiZeile[0];
            Kundennummer = sEdiZeile[2];
            // Year and month are cut from fixed positions, so "15.06.2015" gives year "2015" and
            // month "06".
            if (sEdiZeile[8].Length == 10)
            {
                sm_RechJahr = sEdiZeile[8].Substring(6, 4);
                sm_RechMonat = sEdiZeile[8].Substring(3, 2);
                e_Startdatum = sEdiZeile[8];
            }
            else if (sEdiZeile[9].Length == 10)
            {
                sm_RechJahr = sEdiZeile[9].Substring(6, 4);
                sm_RechMonat = sEdiZeile[9].Substring(3, 2);
                e_Startdatum = sEdiZeile[9];
            }
            else
            {
                throw new Exception("Ungültiger Zeitraum!");
            }
            // Field 3 is an extension. If field 1 already ends with it, a hyphen is inserted
            // before it ("0301234567" and "567" give "0301234-567"); otherwise it is appended
            // after a hyphen. An empty extension leaves field 1 unchanged.
            if (sEdiZeile[3] == null || sEdiZeile[3].Equals(string.Empty))
            {
                e_rufnummer = sEdiZeile[1];
            }
            else if (sEdiZeile[1].EndsWith(sEdiZeile[3]))
            {
                e_rufnummer = sEdiZeile[1].Insert(sEdiZeile[1].Length - sEdiZeile[3].Length, "-");
            }
            else
            {
                e_rufnummer = sEdiZeile[1] + "-" + sEdiZeile[3];
            }
            e_Startzeit = sEdiZeile[9];
            // Seconds become minutes with two decimals, rounded half away from zero; for example,
            // "90" gives 1.50.
            e_Dauer = decimal.Round(decimal.Parse(sEdiZeile[10]) / 60, 2, MidpointRounding.AwayFromZero);
            e_zielrufnummer = sEdiZeile[5];
            e_Zielort = sEdiZeile[16];
            e_zielnetz = sEdiZeile[15];
            e_Materialnummer = sEdiZeile[6];
            e_Materialtext = sEdiZeile[7];
            // Address values are set only when field 18 is non-empty; otherwise the previous
            // line's sAdresse and sAdresse2 stay.
            if (!sEdiZeile[18].Equals(string.Empty))
            {
                sAdresse = "Servicerufnummer";
                sAdresse2 = sEdiZeile[18];
            }
            // cDN is assigned before every StringToDecimal call in these readers.
            cDN = ".";
            // Without a total in field 12, the price is rate (field 11) times seconds / 60, e.g.
            // 0.06 * 90 / 60 = 0.09, rounded to the 4 places of BETRAG (Firebird takes no longer literal).
            if (sEdiZeile[12].Equals(string.Empty))
            {
                e_gpreis = decimal.Round(StringToDecimal(sEdiZeile[11]) * StringToDecimal(sEdiZeile[10]) / 60, 4, MidpointRounding.AwayFromZero);
            }
            else
            {
                // The total's '.' is turned into ',' and read with the German culture.
                e_gpreis = decimal.Parse(sEdiZeile[12].Replace('.', ','), System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
            }
            m_waehrung = sEdiZeile[13];
            // The carrier name records which reader produced the row and is inserted into
            // EVN_CARRIER.
            m_carrier = "TS201506cv";
            #region TabelleSpeichern

            SPEICHERN();
            #endregion
        }

        /// <summary>
        /// Reads the 20-field variant with an HHH:MM:SS duration in field 11. Unlike the cv reader,
        /// it takes the date only from field 9.
        /// </summary>
        private void LeseEinEVNTyp2015_06(List<String> sEdiZeile)
        {
            m_fkto = sEdiZeile[0];
            Kundennummer = sEdiZeile[2];
            sm_RechJahr = sEdiZeile[9].Substring(6, 4);
            sm_RechMonat = sEdiZeile[9].Substring(3, 2);
            e_Startdatum = sEdiZeile[9];
            // For the unit "MIN", field 11 is read as HHH:MM:SS at fixed positions. "001:02:30"
            // gives 60 + 2 + 30/60 = 62.50 minutes. Other units take the quantity from field 12
            // instead, and the duration stays 0.
            cDN = ".";
            if (sEdiZeile[13].Equals("MIN"))
            {
                e_Dauer = decimal.Parse(sEdiZeile[11].Substring(0, 3)) * 60;
                e_Dauer += decimal.Parse(sEdiZeile[11].Substring(4, 2));
                e_Dauer += decimal.Parse(sEdiZeile[11].Substring(7, 2)) / 60;
                e_Dauer = decimal.Round(e_Dauer, 2, MidpointRounding.AwayFromZero);
                e_gpreis = StringToDecimal(sEdiZeile[14]);
            }
            else
            {
                // e_Menge is set only for units other than MIN. After a MIN line it stays at the 0
                // that leereSpeicher left.
                e_Menge = long.Parse(sEdiZeile[12]);
                e_gpreis = StringToDecimal(sEdiZeile[14]);
            }
            e_meinheit = sEdiZeile[13];
            // Same number-and-extension rule as in LeseEinEVNTyp2015_06cv.
            if (sEdiZeile[3] == null || sEdiZeile[3].Equals(string.Empty))
            {
                e_rufnummer = sEdiZeile[1];
            }
            else if (sEdiZeile[1].EndsWith(sEdiZeile[3]))
            {
                e_rufnummer = sEdiZeile[1].Insert(sEdiZeile[1].Length - sEdiZeile[3].Length, "-");
            }
            else
            {
                e_rufnummer = sEdiZeile[1] + "-" + sEdiZeile[3];
            }
            e_Startzeit = sEdiZeile[10];
            e_zielrufnummer = sEdiZeile[5];
            // This reader does not set the address fields, so SPEICHERN uses whatever an earlier
            // cv line left in them, or null.
            e_Zielort = sEdiZeile[18];
            e_zielnetz = sEdiZeile[17];
            e_Materialnummer = sEdiZeile[7];
            e_Materialtext = sEdiZeile[8];
            m_waehrung = sEdiZeile[15];

            m_carrier = "TSYS201506";
            #region TabelleSpeichern

            SPEICHERN();
            #endregion
        }

        /// <summary>
        /// Analysiert eine EVN-Zeile von T-System (Format 2006-08) und speichert sie in der entsprechenden Tabelle
        /// </summary>
        /// <param name="sEdiZeile">Die Felder der CSV-Zeile</param>
        private void LeseEinEVNTyp200608CSV(List<String> sEdiZeile)
        {
            // Kundennummer is not read in this layout and keeps the value of an earlier line.
            Console.WriteLine("EVNTyp200608CV");

            /*Rechnungsdaten*/
            m_fkto = sEdiZeile[1];
            sm_RechJahr = sEdiZeile[8].Substring(6, 4);
            sm_RechMonat = sEdiZeile[8].Substring(3, 2);
            e_Startdatum = sEdiZeile[8];
            // The number is field 1, the same field used for m_fkto, joined to extension field 3
            // with a hyphen. There is no check whether field 1 already ends with the extension.
            if (sEdiZeile[3] == null || sEdiZeile[3].Equals(string.Empty))
            {
                e_rufnummer = sEdiZeile[1];
            }
            else
            {
                e_rufnummer = sEdiZeile[1] + "-" + sEdiZeile[3];
            }
            e_Startzeit = sEdiZeile[9];
            e_Dauer = decimal.Round(decimal.Parse(sEdiZeile[10]) / 60, 2, MidpointRounding.AwayFromZero);
            e_zielrufnummer = sEdiZeile[5];
            e_Zielort = sEdiZeile[7];
            e_zielnetz = sEdiZeile[15];
            cDN = ".";
            // With field 12 empty, the amount is the rate (field 11) times the seconds (field 10)
            // divided by 60, without rounding; for example, 0.06 * 90 / 60 = 0.09. Otherwise field
            // 11 itself is taken as the amount, with '.' read as the German decimal comma.
            if (sEdiZeile[12].Equals(string.Empty))
            {
                e_gpreis = StringToDecimal(sEdiZeile[11]) * StringToDecimal(sEdiZeile[10]) / 60;
            }
            else
            {
                e_gpreis = decimal.Parse(sEdiZeile[11].Replace('.', ','), System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
            }
            // Field 12 is stored as the currency in both cases.
            m_waehrung = sEdiZeile[12];
            m_carrier = "TSYS200608";
            #region TabelleSpeichern

            SPEICHERN();
            #endregion
        }
        private void LeseEintandardEVN(List<string> sEdiZeile)
        {
            Console.WriteLine("StandardEVN");
        }
        #endregion

        #region Repo
        /// <summary>
        /// Uses this converter's command for the inherited lookup.
        /// </summary>
        protected override Int64? get_ID_EDI_DATEI(String str_Datei)
        {
            return get_ID_EDI_DATEI(str_Datei, Comand);
        }
        #endregion

        #region Set-Daten

        /// <summary>
        /// Makes sure EVN_VIEW_INFO has a row for the given year and month, inserting one only when
        /// the lookup finds none.
        /// </summary>
        private void SetzeINFOTabellen(String str_Jahr, String str_Monat)
        {
            // A one-digit month is padded, so "6" matches a stored "06".
            if (str_Monat.Length == 1)
            {
                str_Monat = "0" + str_Monat;
            }
            // Single quotes are doubled because both values are placed directly into SQL literals;
            // a null year becomes an empty string.
            string str_JahrSql = (str_Jahr ?? string.Empty).Replace("'", "''");
            string str_MonatSql = str_Monat.Replace("'", "''");

            #region jährlich
            DataTable _dat_JAEHRLICH_Daten = Comand.LoadDataTable("Select ID_EVN_VIEW_INFO FROM EVN_VIEW_INFO "
                                                           + "WHERE CH_RECHJAHR = '" + str_JahrSql + "' AND CH_RECHMONAT = '" + str_MonatSql + "'");
            if(_dat_JAEHRLICH_Daten.Rows.Count ==0)
            {
                Comand.UpdateDataTable("INSERT INTO EVN_VIEW_INFO (CH_RECHJAHR, CH_RECHMONAT) " +
                                                    "VALUES('" + str_JahrSql + "', '" + str_MonatSql + "')");
            
            }

            #endregion


        }
        #endregion

    }

}
