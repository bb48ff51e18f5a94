/*
 * Reads comma-separated itemized call records and writes each data line into the database as a set
 * of linked rows. A constructor adjusts the paths and opens a command object, and doWork then
 * hands the file to the base class through Start and doCSVDatei. EDIZeile is the override that
 * receives each split line: it removes the field quotes, skips the header line and passes data
 * lines to LeseEinVodafoneCSV. That method copies the fields into shared instance state and calls
 * SPEICHERN, so each line overwrites the values of the line before. doWork closes the command's
 * connection at the end, so no database call can follow it without reopening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data.OleDb;
using ICSharpCode.SharpZipLib;
using System.IO;
using System.Data;
using FirebirdSql.Data;
using FirebirdSql.Data.FirebirdClient;
using Brivevik.TELIS.GL;
using Brivevik.TELIS.DB;
using Brivevik.TELIS.DB.DP.pFB;
using Brivevik.TELIS.DB.DP;
using System.Data.Common;

namespace Brivevik.TELIS.Konverter
{
    public class vodafone_CSV_EVN_Konverter : Konverter
    {
        /// <summary>
        /// Ids returned by the inserts and look-ups in SPEICHERN; each is overwritten for every
        /// processed line before the record row uses it.
        /// </summary>
        private long lon_ID_EVN;
        private long lon_ID_RFN;
        private long lon_ID_Carrier;
        private long lon_ID_Material;
        /// <summary>
        /// Values written into the lookup and record rows; SPEICHERN reads them but the shown
        /// reading code does not assign all of them.
        /// </summary>
        protected string e_Materialnummer;
        protected string e_Materialtext;
        private long lon_ID_TBEREICH;
        protected string e_TBEREICHnummer;
        protected string e_TBEREICHtext;
        private long lon_Adresse_ID;
        protected string e_Startdatum;
        protected string e_Startzeit;
        protected decimal e_Dauer;
        protected long e_Menge;
        protected string m_carrier;
        protected string e_Zielort;
        protected string e_zielnetz;
        protected string sAdresse;
        protected string sAdresse2;
        protected string Kundennummer;

        //Vodafone CSV File Objekte
        protected string e_fg_nr = string.Empty;
        /// <summary>
        /// State taken from the current CSV line; LeseEinVodafoneCSV overwrites it for each data
        /// line rather than accumulating it.
        /// </summary>
        protected long e_verbindung = 0;
        protected long e_menge = 0;
        protected string e_text = string.Empty;
        protected decimal e_epreis = 0.00m;
        protected decimal e_gpreis = 0.00m;
        protected string m_waehrung = string.Empty;
        protected DateTime? m_datum = null;
        protected DateTime? m_vondate = null;
        protected DateTime? m_bisdate = null;
        protected DateTime? m_zdatum = null;
        protected string m_renu = string.Empty;
        /// <summary>
        /// Holds the same "VCSV" code that the constructors pass to the base class.
        /// </summary>
        protected string m_rfn = "VCSV";
        protected string m_hauptrfn = string.Empty;
        protected string e_pf = string.Empty;
        protected List<string> ls_ZusatzText = new List<string>();
        protected string e_meinheit = string.Empty;
        protected string e_rufnummer = string.Empty;
        protected string e_rufnummertext = string.Empty;
        protected string e_zielrufnummer = string.Empty;
        protected string e_referenz = string.Empty;
        protected string r_einh = string.Empty;
        protected string r_von = string.Empty;
        protected string r_bis = string.Empty;
        protected string r_proz = "0";

        protected string m_fkto = string.Empty;
        protected string m_fktoSchreiben = string.Empty;
        protected string m_kundennr = string.Empty;
        protected string m_Vertragspartnernummer = string.Empty;
        protected string m_bkto = string.Empty;

        protected string m_KST = string.Empty;
        protected string m_feld2 = string.Empty;
        protected string m_feld5 = string.Empty;

        /// <summary>
        /// Invoice-level flags and values that leereSpeicher resets to their defaults.
        /// </summary>
        protected bool bm_erstre = false;
        protected bool bm_schlussre = false;
        protected bool bm_aenderung = false;

        protected string m_rechendate = string.Empty;

        protected DateTime? e_vondate = null;
        protected DateTime? e_bisdate = null;
        protected string h_rfn;

        protected bool be_erstre = false;
        protected bool be_schlussre = false;
        protected bool be_aenderung = false;

        //USP-DB Objekte
        protected string sm_RechJahr;
        /// <summary>
        /// Year and month strings taken from field 3 of the current line; the month is always two
        /// digits because it is formatted with "MM".
        /// </summary>
        protected string sm_RechMonat;
        protected string sM_Datum;
        protected string sM_VonDate;
        protected string sM_BisDate;
        protected string sM_zDatum = null;
        protected string sM_ZahlungsArt;
        protected int? ie_ggruppe = null;
        protected string se_ggruppe;
        protected long lon_ID_NSTA;
        protected decimal deUmsatzsteuersatzD = 0;

        /// <summary>
        /// Shared command object that every database call in this class goes through; Initaliesiere
        /// creates it on the connection it receives.
        /// </summary>
        private cmd_BASIS Comand;
        protected string sEDIDatei;
        protected StreamWriter fEDIAllesDatei;
        protected StreamWriter fEDIDeckblattDatei;
        protected StreamWriter fEDIBelegDatei;
        private long lon_ID_Rech;
        private long lon_ID_LetzteRech;
        private long lon_ID_Rech_GEB;
        private long? lon_ID_BKTO;
        private long lon_NSTA;

        /// <summary>
        /// Ids collected by NSTA_SPEICHERN, one entry for each call.
        /// </summary>
        protected List<long> lslon_ID_NSTA = new List<long>();
        protected List<string> lsEDIBelege = new List<string>();
        private List<long> lslon_ID_Rech = new List<long>();
        private List<long> lsLon_ID_NSTA = new List<long>();
        private List<long> lslon_ID_NSTA_JJJJ_GEB = new List<long>();
        private bool _bSichtbar = false;

        public bool bo_Nutze_MS_DB { get; set; }
        #region Konstruktoren
        /// <summary>
        /// Converts the given file inside the constructor, after Initaliesiere runs with "."
        /// paths.
        /// </summary>
        public vodafone_CSV_EVN_Konverter(string _sDatei, bool bo_Nutze_MS_DB) 
            : 
            base(new Brivevik.TELIS.GL.GL_Connection(bo_Nutze_MS_DB).Connection, "VCSV", bo_Nutze_MS_DB,new TEL_Konverter.DB.KonvertierungsWeg()) 
        {
            // The base receives one connection and Initaliesiere a second, separately created one,
            // so Comand does not run on the base class's connection object. The file is converted
            // before the constructor returns.
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            str_DateiEndungKonvertiert = "K";
            Initaliesiere(".", ".", ".",new Brivevik.TELIS.GL.GL_Connection(this.bo_Nutze_MS_DB).Connection);
            doWork(_sDatei);
            
        }

        /// <summary>
        /// Only prepares paths and the command; no file is converted until a caller starts the
        /// work.
        /// </summary>
        public vodafone_CSV_EVN_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con,bool bo_Nutze_MS_DB)
            :
            base(Con, "VCSV", bo_Nutze_MS_DB, new TEL_Konverter.DB.KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);
        }

        /// <summary>
        /// Takes the input file instead of an input folder: the input path is set to "." and the
        /// file is converted at once, with bSichtbar choosing a message box or console output at
        /// the end.
        /// </summary>
        public vodafone_CSV_EVN_Konverter(string _sDatei, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con, bool bSichtbar, bool bo_Nutze_MS_DB)
            :
            base(Con, "VCSV", bo_Nutze_MS_DB, new TEL_Konverter.DB.KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(".", strPfad_EDIS, strPfad_LOGS, Con);

            _bSichtbar = bSichtbar;
            str_DateiEndungKonvertiert = "K";
            doWork(_sDatei);
        }

        /// <summary>
        /// Each path gets a trailing backslash if it lacks one, so "C:\in" becomes "C:\in\" and
        /// later file names can be appended directly.
        /// </summary>
        protected void Initaliesiere(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con)
        {
            this.str_DateiEndungKonvertiert = "K";
            if (!strPfad_ELFE.EndsWith("\\"))
            {
                strPfad_ELFE = strPfad_ELFE + "\\";
            }
            if (!strPfad_EDIS.EndsWith("\\"))
            {
                strPfad_EDIS = strPfad_EDIS + "\\";
            }
            if (!strPfad_LOGS.EndsWith("\\"))
            {
                strPfad_LOGS = strPfad_LOGS + "\\";
            }
            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;
            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;
            // Pattern for the input files: any extension that starts with C and has exactly three
            // characters.
            this.str_DateiEndungVorKonvertieren = "*.C??";
            // Exceptions from creating or opening the command, including the explicit not-open
            // check, are only written to the console and not rethrown, so construction continues.
            try
            {
                Comand = new cmd_BASIS(Con,this.bo_Nutze_MS_DB);
                Comand.Connection.Open();
                if (Comand.Connection.State != System.Data.ConnectionState.Open)
                {
                    throw new Exception("Kein Verbindung zur Datenbank.[VCSV_Konverter]");
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex);
            }
            // The log object is built from Comand after the try block, whether or not opening the
            // connection succeeded.
            oDB_LOG = new Brivevik.TELIS.Konverter.DB_LOG_BASIS(Comand, this.bo_Nutze_MS_DB);
        }
        #endregion
        /// <summary>
        /// Start, doCSVDatei and KonvertierenErfolgreichFertig must run in this order; the
        /// connection is closed only after them because all database work happens inside
        /// doCSVDatei.
        /// </summary>
        private void doWork(string _sDatei)
        {
            oLogDatei.Log(string.Empty);
            oLogDatei.Log("Start CSV Aufbereitung für Vodafone-CSV für die Datei: " + _sDatei);
            Start(_sDatei);
            doCSVDatei();
            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für Vodafone CSV ");
            KonvertierenErfolgreichFertig();
            Comand.Connection.Close();
            if (_bSichtbar)
                MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für Vodafone CSV am " + System.DateTime.Now.ToString() + " Uhr ");
            else
                Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für Vodafone CSV am " + System.DateTime.Now.ToString() + " Uhr ");
        }
        #region Methoden
        /// <summary>
        /// Clears the invoice-level state before processing and sets the separator to quote, comma,
        /// quote; doCSVDatei sets it back to a plain comma.
        /// </summary>
        protected override void vorVerarbeitung()
        {
            leereSpeicher();
            cDES = "\",\"";
        }
        public override void KonvertierenErfolgreichFertig()
        {
            base.KonvertierenErfolgreichFertig();
            oLogDatei.Log("Fertig mit Aufbereitung der " + this.sDatei_Orginal + " für Vodafone-CSV ");
        }
        /// <summary>
        /// Resets invoice-level fields and the collected invoice ids. The per-line fields filled by
        /// LeseEinVodafoneCSV are not reset here.
        /// </summary>
        private void leereSpeicher()
        {
            m_fkto = string.Empty;
            m_kundennr = string.Empty;
            m_bkto = string.Empty;
            m_KST = string.Empty;
            m_feld2 = string.Empty;
            m_feld5 = string.Empty;
            bm_erstre = false;
            bm_schlussre = false;
            bm_aenderung = false;
            m_rechendate = string.Empty;
            m_datum = null;
            m_vondate = null;
            m_bisdate = null;
            m_waehrung = string.Empty;
            m_renu = string.Empty;
            m_hauptrfn = string.Empty;
            sM_zDatum = null;
            lon_ID_Rech = 0;
            lslon_ID_Rech.Clear();
        }
        /// <summary>
        /// Writes one call record. The lookup rows must be written first, because the EVN row
        /// stores their ids. Carrier, material and tariff area rows are inserted through
        /// InsertDataGetNewId; the address and the number entry go through UpdateDataGetId.
        /// </summary>
        private void SPEICHERN()
        {
            List<string> lsFelder = new List<string>();
            List<object> lsObjekte = new List<object>();
            lsFelder.Add("CH_CARRIER");
            lsObjekte.Add(m_carrier);
            lon_ID_Carrier = Comand.InsertDataGetNewId("EVN_CARRIER", lsFelder, lsObjekte, "ID_EVN_CARRIER");
            lsFelder = new List<string>();
            lsObjekte = new List<object>();
            lsFelder.Add("CH_MATNUMMER");
            lsObjekte.Add(e_Materialnummer);
            lsFelder.Add("VC_MATTEXT");
            lsObjekte.Add(e_Materialtext);
            lon_ID_Material = Comand.InsertDataGetNewId("EVN_MATERIAL", lsFelder, lsObjekte, "ID_EVN_MATERIAL");
            lsFelder = new List<string>();
            lsObjekte = new List<object>();
            lsFelder.Add("CH_TBEREICH");
            lsObjekte.Add(e_TBEREICHnummer);
            lsFelder.Add("VC_TBTEXT");
            lsObjekte.Add(e_TBEREICHtext);
            lon_ID_TBEREICH = Comand.InsertDataGetNewId("EVN_TBEREICH", lsFelder, lsObjekte, "ID_EVN_TBEREICH");
            lsFelder = new List<string>();
            lsObjekte = new List<object>();
            lsFelder.Add("VC_NAME");
            lsObjekte.Add(sAdresse);
            lsFelder.Add("VC_NAME2");
            lsObjekte.Add(sAdresse2);
            // Address row identified by the two name fields; the returned id becomes ADRESSE_ID in
            // the record row.
            lon_Adresse_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", lsFelder, lsObjekte, "ID_ADRESE");
            lsFelder = new List<string>();
            lsObjekte = new List<object>();
            lsFelder.Add("CH_RFN");
            lsObjekte.Add(h_rfn);
            lsFelder.Add("VC_NAME");
            lsObjekte.Add("Vodafone-CSV");
            // Number entry using h_rfn, which LeseEinVodafoneCSV sets to "Vcsv" before it calls
            // this method.
            lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", lsFelder, lsObjekte, "ID_RFN");
            lsFelder = new List<string>();
            lsObjekte = new List<object>();
            // Column names and values are added in pairs, so each name at one index belongs to the
            // value at the same index; changing the order of only one list would shift every later
            // column.
            lsFelder.Add("RFN_ID");
            lsObjekte.Add(lon_ID_RFN);
            lsFelder.Add("FKTO");
            lsObjekte.Add(m_fkto);
            lsFelder.Add("RUFNUMMER");
            lsObjekte.Add(e_rufnummer);
            lsFelder.Add("CH_RECHJAHR");
            lsObjekte.Add(sm_RechJahr);
            lsFelder.Add("CH_RECHMONAT");
            lsObjekte.Add(sm_RechMonat);
            lsFelder.Add("DA_DATUM");
            lsObjekte.Add(e_Startdatum);
            lsFelder.Add("CH_ZEIT");
            lsObjekte.Add(e_Startzeit);
            lsFelder.Add("ZIELNUMMER");
            lsObjekte.Add(e_zielrufnummer);
            lsFelder.Add("DAUER");
            lsObjekte.Add(e_Dauer);
            lsFelder.Add("ANZAHL");
            lsObjekte.Add(e_menge);
            lsFelder.Add("EINHEITEN");
            lsObjekte.Add(e_meinheit);
            lsFelder.Add("BETRAG");
            lsObjekte.Add(e_gpreis);
            lsFelder.Add("WAEHRUNG");
            lsObjekte.Add(m_waehrung);
            lsFelder.Add("CH_ORTSNETZ");
            lsObjekte.Add(e_zielnetz);
            lsFelder.Add("CH_ZIELORT");
            lsObjekte.Add(e_Zielort);
            lsFelder.Add("EVN_MATERIAL_ID");
            lsObjekte.Add(lon_ID_Material);
            lsFelder.Add("EVN_TBEREICH_ID");
            lsObjekte.Add(lon_ID_TBEREICH);
            lsFelder.Add("EVN_CARRIER_ID");
            lsObjekte.Add(lon_ID_Carrier);
            lsFelder.Add("ADRESSE_ID");
            lsObjekte.Add(lon_Adresse_ID);
            lsFelder.Add("KUNDENNUMMER");
            lsObjekte.Add(Kundennummer);
            // The main record row; its id is kept in lon_ID_EVN for the link row below.
            lon_ID_EVN = Comand.InsertDataGetNewId("EVN", lsFelder, lsObjekte, "ID_EVN");
            // Ensures that an info row exists for the record's billing year and month.
            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat, Comand);
            // The record is linked to the source file only when the base class has an id for that
            // file.
            if (lon_IDausEDI_DATEI != null)
            {
                lsFelder = new List<string>();
                lsObjekte = new List<object>();
                lsFelder.Add("EVN_ID");
                lsObjekte.Add(lon_ID_EVN);
                lsFelder.Add("RECH_EDI_ID");
                lsObjekte.Add(lon_IDausEDI_DATEI);
                long lon_ID = Comand.InsertDataGetNewId("EVN_JJJJ_EDI_DATEI", lsFelder, lsObjekte, "ID_EVN_JJJJ_EDI_DATEI");
            }
        }
        /// <summary>
        /// Uses the base class overload with this class's command so the look-up runs on the same
        /// connection.
        /// </summary>
        protected override long? get_ID_EDI_DATEI(string str_Datei)
        {
            return get_ID_EDI_DATEI(str_Datei, Comand);
        }

        /// <summary>
        /// Shows a fixed text and returns the button the user pressed.
        /// </summary>
        public override DialogResult KonfiguriereKonverter(string strTitel)
        {
            return MessageBox.Show("Konverter Vodafone-CSV");
        }

        /// <summary>
        /// Uses the base class overload with this class's command object.
        /// </summary>
        protected override void DeleteCurrentFileFromTheFileList()
        {
            DeleteCurrentFileFromTheFileList(Comand);
        }
        /// <summary>
        /// Keeps only fields that both begin and end with a double quote and removes those quotes.
        /// Fields without quotes are dropped, so later fields move down: ["\"a\"", "b", "\"c\""]
        /// gives ["a", "c"].
        /// </summary>
        public List<string> lsTrimListe(List<string> sEdiZeile)
        {
            List<string> lsRückgabe = new List<string>();
            foreach (string sZ in sEdiZeile)
            {
                if (sZ.StartsWith("\"") && sZ.EndsWith("\""))
                {
                    lsRückgabe.Add(sZ.Substring(1, sZ.Length - 2));
                }

            }
            return lsRückgabe;
        }
        #region LESEN

        /// <summary>
        /// Field positions refer to the quote-trimmed list, so every index assumes that all fields
        /// of the line were quoted.
        /// </summary>
        private void LeseEinVodafoneCSV(List<string> sEdiZeile)
        {

            string strDateiname;
            // Takes the part after the last backslash; without a backslash LastIndexOf returns -1
            // and the whole name is kept.
            strDateiname = sDatei_Orginal.Substring(sDatei_Orginal.LastIndexOf("\\") + 1, sDatei_Orginal.Length - sDatei_Orginal.LastIndexOf("\\") - 1);
            // The stored reference is the file name without its directory, cut to 35 characters.
            m_renu = strDateiname.Substring(0, Math.Min(35, strDateiname.Length));
            // Field 3 is the invoice date; for "15.03.2024" under a German culture the year
            // becomes "2024" and the month "03". Parsing uses the current culture.
            sm_RechJahr = Convert.ToDateTime(sEdiZeile[3]).Year.ToString();
            sm_RechMonat = Convert.ToDateTime(sEdiZeile[3]).ToString("MM");
            m_fkto = sEdiZeile[1];
            e_Materialnummer = sEdiZeile[7];
            e_Materialtext = sEdiZeile[6];
            m_bkto = sEdiZeile[2];
            e_rufnummer = sEdiZeile[8];
            e_zielrufnummer = sEdiZeile[9];
            // A quantity that cannot be parsed is logged and stored as -1, so the line is still
            // saved.
            try
            {
                e_menge = long.Parse(sEdiZeile[13]);
            }
            catch (Exception ex)
            {
                oLogDatei.Log("Menge:[" + sEdiZeile[13] + "]-> -1 |" + ex.Message);
                e_menge = -1;
            }
            e_Zielort = sEdiZeile[11];
            try
            {
                // Tax rate, prices and totals are parsed with the invariant culture, so "12.50"
                // gives 12.50. A failed tax rate becomes -1; failed prices become 0.
                this.deUmsatzsteuersatzD = Convert.ToDecimal(sEdiZeile[15], System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                oLogDatei.Log("UmsatzsteuersatzD:[" + sEdiZeile[15] + "]-> -1 |" + ex.Message);
                this.deUmsatzsteuersatzD = -1;
            }

            try
            {
                e_epreis = Convert.ToDecimal(sEdiZeile[16], System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                oLogDatei.Log("EPreis:[" + sEdiZeile[16] + "]-> 0 |" + ex.Message);
                e_epreis = 0.0m;
            }

            try
            {
                e_gpreis = Convert.ToDecimal(sEdiZeile[18], System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                oLogDatei.Log("GPreis:[" + sEdiZeile[18] + "]-> 0 |" + ex.Message);
                e_gpreis = 0.0m;
            }

            // Fields 19 and 20 are the optional period start and end; an empty field gives null,
            // and any other text must parse as a date under the current culture or the call
            // throws.
            m_datum = Convert.ToDateTime(sEdiZeile[3]);
            if (!sEdiZeile[19].Equals(""))
            {
                e_vondate = Convert.ToDateTime(sEdiZeile[19]);
            }
            else
            {
                e_vondate = null;
            }
            if (!sEdiZeile[20].Equals(""))
            {
                e_bisdate = Convert.ToDateTime(sEdiZeile[20]);
            }
            else
            {
                e_bisdate = null;
            }
            m_waehrung = "EUR";
            // Overwrites the value from field 8, so the number stored with the record is field 1,
            // the same value as m_fkto.
            e_rufnummer = sEdiZeile[1];
            h_rfn = "Vcsv";
            // Each data line is stored immediately; nothing is buffered between lines.
            SPEICHERN();
        }
        /// <summary>
        /// Lines with fewer than five raw fields are ignored. Quotes are removed before the header
        /// check, and a first field beginning with USER_ID marks the header line, which is skipped.
        /// </summary>
        public override void EDIZeile(List<string> sEdiZeile, long lonEdiZeile)
        {
                if (sEdiZeile.Count>=5)
                {
                  sEdiZeile = lsTrimListe(sEdiZeile);

                  if (sEdiZeile[0].StartsWith("USER_ID"))
                  {
                  }
                  else
                  {
                      LeseEinVodafoneCSV(sEdiZeile);
                  }
                }
        }
        /// <summary>
        /// Finds or writes the number record for the current invoice state and returns its id;
        /// str_RechnungBeleg is written as CH_TYP_RB.
        /// </summary>
        private long get_ID_NSTA(string str_RechnungBeleg)
        {
            List<string> lsFelder = new List<string>();
            List<object> lsObjekte = new List<object>();
            lsFelder.Add("CH_RFN");
            lsObjekte.Add(h_rfn);
            lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", lsFelder, lsObjekte, "ID_RFN");

            #region Suche ID_BKTO
            lsFelder = new List<string>();
            lsObjekte = new List<object>();
            // An empty m_bkto gives no account id, and the column is then written as DBNull.
            if (!m_bkto.Equals(string.Empty))
            {
                lsFelder.Add("VC_NAME");
                lsObjekte.Add(m_bkto);
                lon_ID_BKTO = Comand.UpdateDataGetId("STAM_BKTO", lsFelder, lsObjekte, "ID_BKTO");
            }
            else
            {
                lon_ID_BKTO = null;
            }
            #endregion
            lsFelder = new List<string>();
            lsObjekte = new List<object>();
            lsFelder.Add("CH_TYP_RB");
            lsObjekte.Add(str_RechnungBeleg);
            lsFelder.Add("STARTRUFNUMMER");
            lsObjekte.Add(e_rufnummer);
            lsFelder.Add("RFN_ID");
            lsObjekte.Add(lon_ID_RFN);
            lsFelder.Add("FKTO");
            lsObjekte.Add(m_fkto);
            lsFelder.Add("BKTO_ID");
            if (lon_ID_BKTO != null) { lsObjekte.Add(lon_ID_BKTO.Value); }
            else { lsObjekte.Add(System.DBNull.Value); }
            lsFelder.Add("RENU");
            lsObjekte.Add(m_renu);
            // Without an invoice date the error is reported through doError and the console and
            // then thrown, so no number record is written. The date is written as a short-date
            // string in the current culture.
            if (m_datum != null)
            {
                lsFelder.Add("DA_RECHDATUM");
                lsObjekte.Add(m_datum.Value.ToShortDateString());
            }
            else { doError("Kein RechnungsDatum gesetzt!"); Console.WriteLine("Kein RechnungsDatum gesetzt!"); throw new Exception("Kein RechnungsDatum gesetzt!"); }
            lsFelder.Add("CH_RECHJAHR");
            lsObjekte.Add(sm_RechJahr);
            lsFelder.Add("CH_RECHMONAT");
            lsObjekte.Add(sm_RechMonat);

            lon_ID_NSTA = Comand.UpdateDataGetId("NSTA_JJJJ_KENNUNG", lsFelder, lsObjekte, "ID_NSTA");
            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat, Comand);
            // The link row is first looked up with the same values and is inserted only when
            // getIDbyString returns a negative id, so repeated calls do not add duplicates.
            if (lon_IDausEDI_DATEI != null)
            {
                lsFelder = new List<string>();
                lsObjekte = new List<object>();
                lsFelder.Add("NSTA_ID");
                lsObjekte.Add(lon_ID_Rech);
                lsFelder.Add("RECH_EDI_ID");
                lsObjekte.Add(lon_IDausEDI_DATEI);
                long lon_ID = Comand.getIDbyString("NSTA_JJJJ_EDI_DATEIEN", lsFelder.ToArray(), lsObjekte.ToArray(), "NSTA_ID");
                if (lon_ID < 0)
                {
                    Comand.InsertData("NSTA_JJJJ_EDI_DATEIEN", lsFelder, lsObjekte);
                }
            }
            return lon_ID_NSTA;
        }
        /// <summary>
        /// Gets the number record with type "N" and makes sure that a data row exists for it. It
        /// then inserts a fee row, whose id is collected in lslon_ID_NSTA_JJJJ_GEB.
        /// </summary>
        private void NSTA_SPEICHERN()
        {
            lon_ID_NSTA = get_ID_NSTA("N");
            List<string> lsFelder = new List<string>();
            List<object> lsObjekte = new List<object>();
            lsFelder.Add("NSTA_ID");
            lsObjekte.Add(lon_ID_NSTA);
            // Insert-or-update keyed on NSTA_ID, so a second call for the same number record
            // reuses the row; the returned id is collected in lslon_ID_NSTA.
            lslon_ID_NSTA.Add(Comand.InsertOrUpdateDataGetID("NSTA_JJJJ_Daten", lsFelder, lsObjekte, "NSTA_ID", "NSTA_ID", true));
            decimal deNSTA_JJJJ_Daten_MPAY = 0.00m;
            decimal deNSTA_JJJJ_Daten_FIX = 0.00m;
            decimal deNSTA_JJJJ_Daten_VAR = 0.00m;
            decimal deNSTA_JJJJ_Daten_EIN = 0.00m;
            decimal deNSTA_JJJJ_Daten_FREMD = 0.00m;
            decimal deNSTA_JJJJ_Daten_RABATT = 0.00m;
            decimal deNSTA_JJJJ_Daten_GUTSCHRIFT = 0.00m;
            decimal deNSTA_JJJJ_Daten_NETTO = 0.00m;
            decimal deNSTA_JJJJ_Daten_USTPFL = 0.00m;

            decimal deNSTA_JJJJ_Daten_UST_FIX = 0.00m;
            decimal deNSTA_JJJJ_Daten_UST_VAR = 0.00m;
            decimal deNSTA_JJJJ_Daten_UST_EIN = 0.00m;
            decimal deNSTA_JJJJ_Daten_UST_FREMD = 0.00m;
            decimal deNSTA_JJJJ_Daten_UST_RABATT = 0.00m;
            decimal deNSTA_JJJJ_Daten_UST = 0.00m;
            decimal deNSTA_JJJJ_Daten_BRUTTO = 0.00m;
            decimal deNSTA_JJJJ_Daten_GESAMT = 0.00m;
            lsFelder = new List<string>();
            lsObjekte = new List<object>();
            // All amounts are written as zero here; only the number record id and the currency
            // come from the current state.
            lsFelder.Add("NSTA_ID");
            lsObjekte.Add(lon_ID_NSTA);
            lsFelder.Add("MKST");
            // The cost-centre column gets a single space, not an empty value.
            lsObjekte.Add(" ");
            lsFelder.Add("FIX");
            lsObjekte.Add(deNSTA_JJJJ_Daten_FIX);
            lsFelder.Add("VAR");
            lsObjekte.Add(deNSTA_JJJJ_Daten_VAR);
            lsFelder.Add("EIN");
            lsObjekte.Add(deNSTA_JJJJ_Daten_EIN);
            lsFelder.Add("FREMD");
            lsObjekte.Add(deNSTA_JJJJ_Daten_FREMD);
            lsFelder.Add("RABATT");
            lsObjekte.Add(deNSTA_JJJJ_Daten_RABATT);
            lsFelder.Add("GUTSCHRIFT");
            lsObjekte.Add(deNSTA_JJJJ_Daten_GUTSCHRIFT);
            lsFelder.Add("NETTO");
            lsObjekte.Add(deNSTA_JJJJ_Daten_NETTO);
            lsFelder.Add("USTPFL");
            lsObjekte.Add(deNSTA_JJJJ_Daten_USTPFL);
            lsFelder.Add("UST_FIX");
            lsObjekte.Add(deNSTA_JJJJ_Daten_UST_FIX);
            lsFelder.Add("UST_VAR");
            lsObjekte.Add(deNSTA_JJJJ_Daten_UST_VAR);
            lsFelder.Add("UST_EIN");
            lsObjekte.Add(deNSTA_JJJJ_Daten_UST_EIN);
            lsFelder.Add("UST_FREMD");
            lsObjekte.Add(deNSTA_JJJJ_Daten_UST_FREMD);
            lsFelder.Add("UST_RABATT");
            lsObjekte.Add(deNSTA_JJJJ_Daten_UST_RABATT);
            lsFelder.Add("UST_GUTSCHRIFT");
            lsObjekte.Add(0.00m);
            lsFelder.Add("UST");
            lsObjekte.Add(deNSTA_JJJJ_Daten_UST);
            lsFelder.Add("BRUTTO");
            lsObjekte.Add(deNSTA_JJJJ_Daten_BRUTTO);
            lsFelder.Add("MPAY");
            lsObjekte.Add(deNSTA_JJJJ_Daten_MPAY);
            lsFelder.Add("UEBERTRAG");
            lsObjekte.Add(0.00m);
            lsFelder.Add("GESAMT");
            lsObjekte.Add(deNSTA_JJJJ_Daten_GESAMT);
            lsFelder.Add("WAEHRUNG");
            lsObjekte.Add(m_waehrung);
            lslon_ID_NSTA_JJJJ_GEB.Add(Comand.InsertDataGetNewId("NSTA_JJJJ_GEBUEHREN", lsFelder, lsObjekte, "ID_NSTA_JJJJ_GEB"));
        }
      
        #endregion

        protected override void initKonverter()
        {
        }

        /// <summary>
        /// Sets the three separator values used by the base class overload and then runs it, which
        /// reads the file line by line.
        /// </summary>
        public override void doCSVDatei()
        {
            cST = "\n";
            cRI = "/r";
            cDES = ",";
            doCSVDatei(cST, cRI, cDES);
        }
        /// <summary>
        /// A one-digit month is padded, so "3" becomes "03"; this matches the "MM" format that
        /// LeseEinVodafoneCSV produces, so both write the same key.
        /// </summary>
        protected void SetzeINFOTabellen(string str_Jahr, string str_Monat, cmd_BASIS _Comand)
        {
            if (str_Monat.Length == 1)
            {
                str_Monat = "0" + str_Monat;
            }
            List<dbp_Parameter_BASIS> lsParameter = new List<dbp_Parameter_BASIS>();
            // Each parameter carries both a query placeholder and a column name, so the same list
            // serves the select and the insert.
            dbp_Parameter_BASIS pType_1 = new dbp_Parameter_BASIS("@str_Jahr", "CH_RECHJAHR", DbType.String);
            pType_1.Value = str_Jahr;
            lsParameter.Add(pType_1);
            dbp_Parameter_BASIS pType_2 = new dbp_Parameter_BASIS("@str_Monat", "CH_RECHMONAT", DbType.String);
            pType_2.Value = str_Monat;
            lsParameter.Add(pType_2);
            // Runs inside the base class's transaction; a row is inserted only when none exists
            // for that year and month, so repeated calls for the same month keep a single info
            // row.
            if (_Comand.LoadDataTable("Select ID_EVN_VIEW_INFO FROM EVN_VIEW_INFO WHERE CH_RECHJAHR = @str_Jahr AND CH_RECHMONAT = @str_Monat", lsParameter,transaction).Rows.Count == 0)
            {
                _Comand.InsertDataGetNewId("EVN_VIEW_INFO", lsParameter, "ID_EVN_VIEW_INFO");
            }
        }
        #endregion
    }
}
