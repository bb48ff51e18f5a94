/*
 * Reads TeleData call-record lines and stores each one as an EVN row, linked to carrier, material,
 * the fixed RFN "TELD" and, when known, the source file. A run starts in a constructor: the two
 * constructors that take a file call doWork, which opens a fresh cmd_BASIS and then calls Start,
 * doCSVDatei and KonvertierenErfolgreichFertig in that order. Lines reach EDIZeile, and those
 * starting with a digit go to LeseEin, which fills the shared field members and then calls
 * SPEICHERN. SPEICHERN reads those members, so parsing must finish first, and each new line
 * overwrites them.
 */
using System.Collections.Generic;
using System;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using TEL_Konverter.DB;
using Brivevik.TELIS.GL;
using FirebirdSql.Data.FirebirdClient;
using Brivevik.TELIS.DB.DP.pFB;

namespace Brivevik.TELIS.Konverter {
    public class TeleData_Konverter : Konverter {
        #region Klassenvariablen
        /// <summary>
        /// Command object over the connection, built in Initaliesiere and again in doWork; every
        /// insert, lookup and index-table query of this class goes through it.
        /// </summary>
        private cmd_BASIS Comand;
        /// <summary>
        /// IDs returned by the last SPEICHERN call; they are overwritten for every saved line.
        /// </summary>
        private long lon_ID_EVN = 0;
        private long lon_ID_RFN = 0;
        private long lon_ID_Carrier = 0;
        private long lon_ID_Material = 0;
        /// <summary>
        /// Only read in this class, so every EVN row written here gets its initial value 0 as
        /// ADRESSE_ID.
        /// </summary>
        private long lon_Adresse_ID = 0;

        // Feldliste
        protected string m_fkto;
        /// <summary>
        /// Per-line values. LeseEin overwrites most of them for each line and SPEICHERN copies them
        /// into the EVN columns; those LeseEin does not assign keep whatever value they already
        /// hold.
        /// </summary>
        protected string e_rufnummer;
        protected string sm_RechJahr;
        protected string sm_RechMonat;
        protected string e_Startdatum;
        protected string e_Startzeit;
        protected string e_zielrufnummer;
        protected decimal e_Dauer;
        protected long e_Menge;
        protected string e_meinheit;
        /// <summary>
        /// Nullable so that the price placeholder "?,??" can be stored as an empty BETRAG.
        /// </summary>
        protected decimal? e_gpreis;
        protected string m_waehrung;
        protected string m_carrier;
        protected string e_Zielort;
        protected string e_zielnetz;
        protected string e_Materialnummer;
        protected string e_Materialtext;
        protected string sAdresse;
        protected string sAdresse2;
        protected string Kundennummer;

        public bool bo_Nutze_MS_DB { get; set; }

        public string str_Konverterversion = "0.0.0.03";
        public DateTime TS_Konverterstand = new DateTime(2024, 9, 18, 15, 15, 0);
        public string str_EdifactVersion = @"Dokument-Version: EVN_TELEDATA.DAT vom 20230901";
        /// <summary>
        /// Sichtbar?
        /// Aufruf durch Dienst?
        /// </summary>
        private bool _bSichtbar = false;
        #endregion

        #region KonstruktorenDestruktor
        public TeleData_Konverter() {
        }

        /// <summary>
        /// Runs a whole conversion inside the constructor. The base is chained without arguments,
        /// converted files get the ending "Z", and doWork receives a new connection taken from
        /// GL_Connection.
        /// </summary>
        public TeleData_Konverter(string _sDatei, bool bo_Nutze_MS_DB) {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            str_DateiEndungKonvertiert = "Z";
            VerarbeiteCSVDaten("TeleData-EVN", false);
            doWork(_sDatei, new GL_Connection(this.bo_Nutze_MS_DB).Connection);
        }

        /// <summary>
        /// Reads no file; only prepares paths, file endings and the database command through
        /// Initaliesiere.
        /// </summary>
        public TeleData_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con, bool bo_Nutze_MS_DB)
            : base(Con, "DAT", bo_Nutze_MS_DB, new KonvertierungsWeg()) {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);
        }

        /// <summary>
        /// Same as the five-argument constructor, but the caller's KonvertierungsWeg is handed to
        /// the base instead of a new one.
        /// </summary>
        public TeleData_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con, bool bo_Nutze_MS_DB, KonvertierungsWeg konvertierungsWeg)
            : base(Con, "DAT", bo_Nutze_MS_DB, konvertierungsWeg) {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);
        }

        /// <summary>
        /// Unterschied dieses Verfahrens zu den anderen: die Daten stehen in einem PFad
        /// und die DAten kommen in einen Anderen.
        /// 
        /// Diese Fuchtion organisiert eigene Ziele und soll gleichzeitig von der UI und per Dienst arbeiten
        /// 
        /// </summary>
        public TeleData_Konverter(string _sDatei, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con, bool bSichtbar, bool bo_Nutze_MS_DB)
            : base(Con, "DAT", bo_Nutze_MS_DB, new KonvertierungsWeg()) {

            // Unlike Initaliesiere, the paths are stored exactly as given, with no trailing
            // backslash added, and no ELFE path is set.
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;

            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            _bSichtbar = bSichtbar;

            // The conversion runs inside the constructor, so the file has been processed by the
            // time construction returns.
            doWork(_sDatei, Con);
        }

        /// <summary>
        /// Each directory gets a trailing backslash if it lacks one, e.g. "logs" becomes "logs\",
        /// before it is stored. The method then sets the endings ("Z" for converted files, "*.DAT"
        /// as the pattern of input files) and opens the connection. The DB log object is built on
        /// the same command.
        /// </summary>
        protected void Initaliesiere(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con) {

            if (!strPfad_ELFE.EndsWith(@"\")) {
                strPfad_ELFE += @"\";
            }

            if (!strPfad_EDIS.EndsWith(@"\")) {
                strPfad_EDIS += @"\";
            }

            if (!strPfad_LOGS.EndsWith(@"\")) {
                strPfad_LOGS += @"\";
            }

            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            str_DateiEndungKonvertiert = "Z";
            str_DateiEndungVorKonvertieren = "*.DAT";

            // An open failure is only printed to the console and swallowed, so construction
            // continues and DB_LOG_BASIS is still created afterwards.
            try {
                this.Comand = new cmd_BASIS(Con, this.bo_Nutze_MS_DB);
                Comand.Connection.Open();

                if (Comand.Connection.State != System.Data.ConnectionState.Open) {
                    throw new Exception("Kein Verbindung zur Datenbank.[TeleData_Konverter]");
                }
            } catch (Exception e) {
                Console.WriteLine(e);
            }
            this.oDB_LOG = new DB_LOG_BASIS(Comand, this.bo_Nutze_MS_DB);
        }


        /// <summary>
        /// Processes one file from start to finish. Comand is replaced with a new cmd_BASIS and
        /// opened. If opening throws, or the state is not Open, the exception goes to the console
        /// and the method returns before any reading. Otherwise the file is read and completed, the
        /// connection is closed, and the finish notice goes to a message box when _bSichtbar is
        /// true, or to the console otherwise.
        /// </summary>
        private void doWork(string _sDatei, DbConnection Con) {
            oLogDatei.Log(String.Empty);
            oLogDatei.Log("Start TXT Aufbereitung für EVN-TeleMaXx für die Datei: " + _sDatei);

            try {
                this.Comand = new cmd_BASIS(Con, this.bo_Nutze_MS_DB);
                Comand.Connection.Open();

                if (Comand.Connection.State != System.Data.ConnectionState.Open) {
                    throw new Exception("Kein Verbindung zur Datenbank.");
                }
            } catch (Exception e) {
                Console.WriteLine(e);
                return;
            }

            Start(_sDatei);

            doCSVDatei();

            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für TeleData-EVN ");

            KonvertierenErfolgreichFertig();

            Comand.Connection.Close();
            if (_bSichtbar)
                MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für TeleData-EVN am " + DateTime.Now + " Uhr ");
            else
                Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für TeleData-EVN am " + DateTime.Now + " Uhr ");
        }
        #endregion
        #region Methoden
        #region Initialiserung

        protected override void initKonverter() { }

        /// <summary>
        /// Returns DialogResult.None without showing any dialog.
        /// </summary>
        public override DialogResult KonfiguriereKonverter(string strTitel)
        { return DialogResult.None; }

        /// <summary>
        /// Delegates to the base overload, passing this converter's command.
        /// </summary>
        protected override void DeleteCurrentFileFromTheFileList()
        { DeleteCurrentFileFromTheFileList(Comand); }
        #endregion

        #region Daten einlesen


        /// <summary>
        /// Receives one line split into fields, plus its line number. Only a line whose first field
        /// is non-empty and begins with a digit is parsed and saved. Lines with text in the first
        /// field, or with an empty first field, are dropped without a log entry.
        /// </summary>
        public override void EDIZeile(System.Collections.Generic.List<string> sEdiZeile, long lonEdiZeile) {
            if (sEdiZeile.Count > 0) {
                if (sEdiZeile[0].Length > 0) {
                    // On a one-character substring, IndexOfAny returns 0 exactly when that
                    // character is a digit and -1 otherwise.
                    if (sEdiZeile[0].Substring(0, 1).IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) == 0) {
                        this.LeseEin(sEdiZeile, lonEdiZeile);
                    }
                    else {
                        /* Wenn nichts zutrifft dann ignorieren. Also ich weiß nicht was das ist */
                    }
                }
            }
            else {
                /* hier wird man nicht landen */
            }
        }

        /// <summary>
        /// Writes one call record. Carrier and material rows come first because their IDs are
        /// stored in the EVN row. The RFN row "TELD"/"TeleData" supplies RFN_ID through
        /// UpdateDataGetId. After the EVN insert, the year/month index is updated, and a link to
        /// the source file is stored only when the file ID is known.
        /// </summary>
        private void SPEICHERN() {
            // Speichern Carrier
            List<string> lstspalten_Carrier = new List<string>();
            List<Object> lstwerte_Carrier = new List<Object>();

            lstspalten_Carrier.Add("CH_CARRIER");
            lstwerte_Carrier.Add(this.m_carrier);

            lon_ID_Carrier = this.Comand.InsertDataGetNewId("EVN_CARRIER", lstspalten_Carrier, lstwerte_Carrier, "ID_EVN_CARRIER");

            List<string> lstspalten_Material = new List<string>();
            List<Object> lstwerte_Material = new List<Object>();

            lstspalten_Material.Add("CH_MATNUMMER");
            lstwerte_Material.Add(this.e_Materialnummer);

            lstspalten_Material.Add("VC_MATTEXT");
            lstwerte_Material.Add(this.e_Materialtext);

            lon_ID_Material = this.Comand.InsertDataGetNewId("EVN_MATERIAL", lstspalten_Material, lstwerte_Material, "ID_EVN_MATERIAL");

            // Fester RFN für TeleData
            List<string> lstspalten_RFN = new List<string>();
            List<Object> lstwerte_RFN = new List<Object>();

            lstspalten_RFN.Add("CH_RFN");
            lstwerte_RFN.Add("TELD");

            lstspalten_RFN.Add("VC_NAME");
            lstwerte_RFN.Add("TeleData");

            // The RFN values are constants, so every line passes the same pair.
            lon_ID_RFN = this.Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", lstspalten_RFN, lstwerte_RFN, "ID_RFN");

            // EVN
            List<string> lstspalten_EVN = new List<string>();
            List<Object> lstwerte_EVN = new List<Object>();

            // Columns and values are always added in pairs, which keeps both lists the same length
            // with matching positions.
            lstspalten_EVN.Add("RFN_ID");
            lstwerte_EVN.Add(lon_ID_RFN);

            lstspalten_EVN.Add("FKTO");
            lstwerte_EVN.Add(m_fkto);

            lstspalten_EVN.Add("RUFNUMMER");
            lstwerte_EVN.Add(e_rufnummer);

            lstspalten_EVN.Add("CH_RECHJAHR");
            lstwerte_EVN.Add(sm_RechJahr);

            lstspalten_EVN.Add("CH_RECHMONAT");
            lstwerte_EVN.Add(sm_RechMonat);

            lstspalten_EVN.Add("DA_DATUM");
            lstwerte_EVN.Add(e_Startdatum);

            lstspalten_EVN.Add("CH_ZEIT");
            lstwerte_EVN.Add(e_Startzeit);

            lstspalten_EVN.Add("ZIELNUMMER");
            lstwerte_EVN.Add(e_zielrufnummer);

            lstspalten_EVN.Add("DAUER");
            lstwerte_EVN.Add(e_Dauer);

            lstspalten_EVN.Add("ANZAHL");
            lstwerte_EVN.Add(e_Menge);

            lstspalten_EVN.Add("EINHEITEN");
            lstwerte_EVN.Add(e_meinheit);

            lstspalten_EVN.Add("BETRAG");
            // BETRAG is null here when the price field held "?,??".
            lstwerte_EVN.Add(e_gpreis);

            lstspalten_EVN.Add("WAEHRUNG");
            lstwerte_EVN.Add(m_waehrung);

            lstspalten_EVN.Add("CH_ORTSNETZ");
            lstwerte_EVN.Add(e_zielnetz);

            lstspalten_EVN.Add("CH_ZIELORT");
            lstwerte_EVN.Add(e_Zielort);

            lstspalten_EVN.Add("EVN_MATERIAL_ID");
            lstwerte_EVN.Add(lon_ID_Material);

            lstspalten_EVN.Add("EVN_CARRIER_ID");
            lstwerte_EVN.Add(lon_ID_Carrier);

            lstspalten_EVN.Add("ADRESSE_ID");
            lstwerte_EVN.Add(lon_Adresse_ID);

            lstspalten_EVN.Add("KUNDENNUMMER");
            lstwerte_EVN.Add(Kundennummer);

            lon_ID_EVN = this.Comand.InsertDataGetNewId("EVN", lstspalten_EVN, lstwerte_EVN, "ID_EVN");
            // Runs after every EVN insert with that row's billing year and month, so the index
            // table follows the data.
            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat);

            // When lon_IDausEDI_DATEI is null, the EVN row stays without a source-file link.
            if (this.lon_IDausEDI_DATEI != null) {
                List<string> lstspalten_EVN_JJJJ_EDI_DATEI = new List<string>();
                List<Object> lstwerte_EVN_JJJJ_EDI_DATEI = new List<Object>();

                lstspalten_EVN_JJJJ_EDI_DATEI.Add("EVN_ID");
                lstwerte_EVN_JJJJ_EDI_DATEI.Add(lon_ID_EVN);

                lstspalten_EVN_JJJJ_EDI_DATEI.Add("RECH_EDI_ID");
                lstwerte_EVN_JJJJ_EDI_DATEI.Add(lon_IDausEDI_DATEI);

                long lon_0 = this.Comand.InsertDataGetNewId("EVN_JJJJ_EDI_DATEI", lstspalten_EVN_JJJJ_EDI_DATEI, lstwerte_EVN_JJJJ_EDI_DATEI, "ID_EVN_JJJJ_EDI_DATEI");
                // Prints the new link ID as progress when it is a multiple of 500, e.g. 500, 1000,
                // 1500.
                if (lon_0 % 500 == 0) {
                    Console.Write(lon_0);
                }
            }
        }

        /// <summary>
        /// Maps one line by position: 0 material number, 1 account and caller number, 2 date, 3
        /// start time, 5 duration, 6 target number, 7 target place, 8 price, 9 target network;
        /// field 4 is not read. The line needs at least ten fields, otherwise indexing throws.
        /// Currency and carrier are fixed values, and SPEICHERN runs last, once all members are
        /// set.
        /// </summary>
        private void LeseEin(List<string> sEdiZeile, long lon_Zeile) {
            Console.WriteLine("TeleData");
            e_Materialnummer = sEdiZeile[0];
            m_fkto = sEdiZeile[1];
            // A 10-character date such as DD.MM.YYYY gives its year from positions 6–9. Any other
            // length takes positions 6–7 with "20" prefixed, so DD.MM.YY yields "20YY". The month
            // always comes from positions 3–4, and a date shorter than 8 characters makes
            // Substring throw.
            if (sEdiZeile[2].Length == 10)
                sm_RechJahr = sEdiZeile[2].Substring(6, 4);
            else
                sm_RechJahr = "20" + sEdiZeile[2].Substring(6, 2);
            sm_RechMonat = sEdiZeile[2].Substring(3, 2);
            e_Startdatum = sEdiZeile[2];
            e_rufnummer = sEdiZeile[1];
            e_Startzeit = sEdiZeile[3];
            // Parsed with the current culture, unlike the price below, which uses a fixed German
            // culture.
            e_Dauer = decimal.Parse(sEdiZeile[5]);
            e_zielrufnummer = sEdiZeile[6];
            e_Zielort = sEdiZeile[7];

            e_zielnetz = sEdiZeile[9];
            // cDN is set to "." before the empty-price case calls StringToDecimal.
            cDN = ".";
            // Three cases: an empty field goes through StringToDecimal, the placeholder "?,??" is
            // logged with its line number and stored as null, and anything else is parsed as a
            // number.
            if (sEdiZeile[8].Equals(string.Empty)) {
                e_gpreis = StringToDecimal(sEdiZeile[8]);
            }
            else if (sEdiZeile[8].Equals("?,??")) {
                oLogDatei.Log("Fehlerhafter DatenZeile in Position: " + lon_Zeile.ToString(), enum_State_LOG.Detail);
                e_gpreis = null;
            }
            else {
                // The dot is turned into a comma and read with the German culture, so "1.25"
                // reads as 1.25.
                e_gpreis = decimal.Parse(sEdiZeile[8].Replace('.', ','), System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
            }

            // Currency and carrier name are the same for every TeleData line.
            m_waehrung = "EUR";
            m_carrier = "TeleData";

            SPEICHERN();
        }

        /// <summary>
        /// Delegates to the base overload, passing this converter's command.
        /// </summary>
        protected override long? get_ID_EDI_DATEI(string str_Datei)
        { return get_ID_EDI_DATEI(str_Datei, Comand); }

        /// <summary>
        /// Answers false for every file.
        /// </summary>
        protected override bool isDuplikatEinlesen()
        { return false; }
        #endregion

        #region SaveData

        /// <summary>
        /// Keeps one EVN_VIEW_INFO row per billing year and month. A one-digit month is padded,
        /// e.g. "9" becomes "09". If the year or month does not parse as an integer, the method
        /// returns without touching the table.
        /// </summary>
        private void SetzeINFOTabellen(string str_Jahr, string str_Monat) {
            if (str_Monat.Length == 1)
                str_Monat = "0" + str_Monat;
            int i_Jahr, i_Monat;
            if (!int.TryParse(str_Jahr, out i_Jahr) || !int.TryParse(str_Monat, out i_Monat))
                return;
            // Eintrag in EVN-IndexTabelle
            if (Comand.LoadDataTable("Select ID_EVN_VIEW_INFO FROM EVN_VIEW_INFO WHERE CH_RECHJAHR =" + str_Jahr + " AND CH_RECHMONAT = '" + str_Monat + "'").Rows.Count == 0) {
                // Runs only when the select found no row. The year is written unquoted and the
                // month as a quoted string, matching the select above.
                Comand.UpdateDataTable("INSERT INTO EVN_VIEW_INFO (CH_RECHJAHR, CH_RECHMONAT) VALUES(" + str_Jahr + ", '" + str_Monat + "')");
            }
        }

        #endregion
        #endregion
    }
}
