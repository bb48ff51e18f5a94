/*
 * Reads TeleMaXx call-record lines and stores each one as an EVN row, linked to carrier, material,
 * an address row, the fixed RFN "TMX" and, when known, the source file. The constructors that take
 * a file run everything through doWork, which opens a fresh cmd_BASIS and then calls Start,
 * doCSVDatei and KonvertierenErfolgreichFertig. In EDIZeile, a two-field header starting with
 * "Kundennr" sets Kundennummer, which every later EVN row carries, so that header has to come
 * before the data lines. Lines whose first field starts with a digit go to LeseEinEVN_TD, which
 * fills the shared members and calls SPEICHERN.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.Common;
using System.Windows.Forms;
using Brivevik.TELIS.DB.DP;
using TEL_Konverter.DB;
using Brivevik.TELIS.GL;
using FirebirdSql.Data.FirebirdClient;
using Brivevik.TELIS.DB.DP.pFB;

namespace Brivevik.TELIS.Konverter {
    public class TeleMaxX_EVN_Konverter : Konverter {
        #region Klassenvariablen
        /// <summary>
        /// Command object over the connection, built in Initaliesiere and again in doWork; all
        /// inserts, lookups and index-table queries use it.
        /// </summary>
        private cmd_BASIS Comand;
        private long lon_ID_EVN = 0;
        private long lon_ID_RFN = 0;
        private long lon_ID_Carrier = 0;
        private long lon_ID_Material = 0;
        /// <summary>
        /// Set by SPEICHERN from the DATEN_ADRESSE row before the EVN row is built.
        /// </summary>
        private long lon_Adresse_ID = 0;

        // Feldliste
        protected string m_fkto;
        /// <summary>
        /// Per-line values. LeseEinEVN_TD overwrites most of them and SPEICHERN copies them into
        /// EVN columns; those it does not assign keep their earlier value.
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
        /// Not nullable here, so BETRAG always receives a number.
        /// </summary>
        protected decimal e_gpreis;
        protected string m_waehrung;
        protected string m_carrier;
        protected string e_Zielort;
        protected string e_zielnetz;
        protected string e_Materialnummer;
        protected string e_Materialtext;
        protected string sAdresse;
        protected string sAdresse2;
        /// <summary>
        /// Set only from a "Kundennr" header line, then reused for every following data line until
        /// another such header appears.
        /// </summary>
        protected string Kundennummer;

        public bool bo_Nutze_MS_DB { get; set; }

        public string str_Konverterversion = "8.0.4.02";
        public DateTime TS_Konverterstand = new DateTime(2018, 10, 10, 15, 0, 0);
        public string str_EdifactVersion = @"Dokument-Version: EVN-Tabellenbeschreibung (TD123456-04-123456001-1.txt)";
        /// <summary>
        /// Sichtbar?
        /// Aufruf durch Dienst?
        /// </summary>
        private bool _bSichtbar = false;
        #endregion

        #region KonstruktorenDestruktor
        public TeleMaxX_EVN_Konverter() {
        }

        /// <summary>
        /// Runs a whole conversion inside the constructor with the parameterless base constructor,
        /// the ending "Z" for converted files, and a connection from GL_Connection.
        /// </summary>
        public TeleMaxX_EVN_Konverter(string _sDatei, bool bo_Nutze_MS_DB) {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            str_DateiEndungKonvertiert = "Z";
            VerarbeiteCSVDaten("TeleMaXx-EVN", false);
            doWork(_sDatei, new GL_Connection(this.bo_Nutze_MS_DB).Connection);
        }

        /// <summary>
        /// Reads no file; only prepares paths, endings and the command through Initaliesiere.
        /// </summary>
        public TeleMaxX_EVN_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con, bool bo_Nutze_MS_DB)
            : base(Con, "TXT", bo_Nutze_MS_DB, new KonvertierungsWeg()) {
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
        public TeleMaxX_EVN_Konverter(string _sDatei, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con, bool bSichtbar, bool bo_Nutze_MS_DB)
            : base(Con, "TSYSEVN", bo_Nutze_MS_DB, new KonvertierungsWeg()) {

            // The paths are stored as given, without the trailing backslash Initaliesiere adds,
            // and no ELFE path is set.
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;

            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            _bSichtbar = bSichtbar;

            // The file is processed completely before construction returns.
            doWork(_sDatei, Con);
        }

        /// <summary>
        /// Each directory gets a trailing backslash if it lacks one, e.g. "logs" becomes "logs\".
        /// The method then sets the endings ("Z" for converted files, "*.TXT" as the input
        /// pattern), opens the connection and builds the DB log object on the same command.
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
            str_DateiEndungVorKonvertieren = "*.TXT";

            // An open failure is printed and swallowed, so DB_LOG_BASIS is still created below.
            try {
                this.Comand = new cmd_BASIS(Con, this.bo_Nutze_MS_DB);
                Comand.Connection.Open();

                if (Comand.Connection.State != System.Data.ConnectionState.Open) {
                    throw new Exception("Kein Verbindung zur Datenbank.[VST_Konverter]");
                }
            } catch (Exception e) {
                Console.WriteLine(e);
            }
            this.oDB_LOG = new DB_LOG_BASIS(Comand, this.bo_Nutze_MS_DB);
        }

        /// <summary>
        /// Processes one file from start to finish. Comand is replaced and opened, and any failure
        /// there is printed before the method returns without reading. Otherwise the file is read
        /// and completed, the connection is closed, and the finish notice goes to a message box
        /// when _bSichtbar is true, or to the console otherwise.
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

            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für TeleMaxX-EVN ");

            KonvertierenErfolgreichFertig();

            Comand.Connection.Close();
            if (_bSichtbar)
                MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für TeleMaxX-EVN am " + DateTime.Now + " Uhr ");
            else
                Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für TeleMaxX-EVN am " + DateTime.Now + " Uhr ");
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
        /// Receives one line split into fields plus its line number, which is not used. Two-field
        /// lines are checked for header keys first. The digit test then decides whether the line is
        /// a call record. Lines starting with text, or with an empty first field, are otherwise
        /// ignored.
        /// </summary>
        public override void EDIZeile(System.Collections.Generic.List<string> sEdiZeile, long lonEdiZeile) {
            if (sEdiZeile.Count > 0) {
                if (sEdiZeile[0].Length > 0) {

                    // Header lines come as key and value, e.g. a first field "Kundennr" with the
                    // number in the second field.
                    if (sEdiZeile.Count.Equals(2)) {
                        if (sEdiZeile[0].StartsWith("Kundennr")) {
                            Kundennummer = sEdiZeile[1];
                        }
                        // These header keys are recognised, but each if has an empty statement as
                        // its body, so they change nothing.
                        if (sEdiZeile[0].StartsWith("Vertragsnr"))
                            /* Nichts machen */;
                        if (sEdiZeile[0].StartsWith("Rechnungsnr"))
                            /* Nichts machen */;
                        if (sEdiZeile[0].StartsWith("Abrechnungszeitraum"))
                            /* Nichts machen */;
                    }

                    // On a one-character substring, IndexOfAny returns 0 exactly when that
                    // character is a digit.
                    if (sEdiZeile[0].Substring(0, 1).IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) == 0) {
                        /* die erste Spalte muss mit eine Zahl anfangen */
                        this.LeseEinEVN_TD(sEdiZeile);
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
        /// Writes one call record. Carrier, material and address rows come first because their IDs
        /// go into the EVN row. The RFN "TMX" supplies RFN_ID, and the year/month index is updated
        /// after the EVN insert. The link to the source file is stored only when its ID is known;
        /// unlike TeleData, no progress is printed.
        /// </summary>
        private void SPEICHERN() {
            // Speichern Carrier
            List<string> lstspalten_Carrier = new List<string>();
            List<Object> lstwerte_Carrier = new List<Object>();

            lstspalten_Carrier.Add("CH_CARRIER");
            lstwerte_Carrier.Add(this.m_carrier);

            lon_ID_Carrier = this.Comand.InsertDataGetNewId("EVN_CARRIER", lstspalten_Carrier, lstwerte_Carrier, "ID_EVN_CARRIER");

            // Speichern Material
            List<string> lstspalten_Material = new List<string>();
            List<Object> lstwerte_Material = new List<Object>();

            lstspalten_Material.Add("CH_MATNUMMER");
            lstwerte_Material.Add(this.e_Materialnummer);

            lstspalten_Material.Add("VC_MATTEXT");
            lstwerte_Material.Add(this.e_Materialtext);

            lon_ID_Material = this.Comand.InsertDataGetNewId("EVN_MATERIAL", lstspalten_Material, lstwerte_Material, "ID_EVN_MATERIAL");

            List<string> lstspalten_Adresse = new List<string>();
            List<Object> lstwerte_Adresse = new List<Object>();

            lstspalten_Adresse.Add("VC_NAME");
            lstwerte_Adresse.Add(this.sAdresse);

            lstspalten_Adresse.Add("VC_NAME2");
            lstwerte_Adresse.Add(this.sAdresse2);

            // The address ID comes from sAdresse and sAdresse2 through UpdateDataGetId and becomes
            // ADRESSE_ID of the EVN row.
            lon_Adresse_ID = this.Comand.UpdateDataGetId("DATEN_ADRESSE", lstspalten_Adresse, lstwerte_Adresse, "ID_ADRESE");

            // Fester RFN für TeleMaXx
            List<string> lstspalten_RFN = new List<string>();
            List<Object> lstwerte_RFN = new List<Object>();

            lstspalten_RFN.Add("CH_RFN");
            lstwerte_RFN.Add("TMX");

            // Only CH_RFN is passed for this RFN, without a VC_NAME column.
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
            // Carries the value from the last "Kundennr" header, or null if none has been read
            // yet.
            lstwerte_EVN.Add(Kundennummer);

            lon_ID_EVN = this.Comand.InsertDataGetNewId("EVN", lstspalten_EVN, lstwerte_EVN, "ID_EVN");
            // Runs after every EVN insert with that row's billing year and month.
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
            }
        }

        /// <summary>
        /// Resets duration, count, unit and price to zero or empty.
        /// </summary>
        private void leereSpeicher() {
            e_Dauer = 0.00M;
            e_Menge = 0;
            e_meinheit = string.Empty;
            e_gpreis = 0.00M;
        }

        /// <summary>
        /// Maps one line by position: 0 account and caller number, 1 date, 2 start time, 3 target
        /// number, 4 target place, 5 target network, 6 duration, 7 price. At least eight fields are
        /// needed, otherwise indexing throws. Material number and text are not assigned here.
        /// Currency and carrier are fixed, and SPEICHERN runs last.
        /// </summary>
        private void LeseEinEVN_TD(List<string> sEdiZeile) {
            Console.WriteLine("TeleMaxXTD");
            m_fkto = sEdiZeile[0];
            // A 10-character date such as DD.MM.YYYY gives its year from positions 6–9. Other
            // lengths take positions 6–7 with "20" prefixed. The month always comes from positions
            // 3–4, and a date shorter than 8 characters makes Substring throw.
            if (sEdiZeile[1].Length == 10)
                sm_RechJahr = sEdiZeile[1].Substring(6, 4);
            else
                sm_RechJahr = "20" + sEdiZeile[1].Substring(6, 2);
            sm_RechMonat = sEdiZeile[1].Substring(3, 2);
            e_Startdatum = sEdiZeile[1];
            e_rufnummer = sEdiZeile[0];
            e_Startzeit = sEdiZeile[2];

            // Turns HH:MM:SS into minutes: hours times 60, plus minutes, plus seconds divided by
            // 60. For example, "01:02:30" gives 60 + 2 + 0.5 = 62.5. Each part is parsed with the
            // current culture, and the text needs at least eight characters.
            e_Dauer = (decimal.Parse(sEdiZeile[6].Substring(0, 2)) * 60)
                + decimal.Parse(sEdiZeile[6].Substring(3, 2))
                + (decimal.Parse(sEdiZeile[6].Substring(6, 2)) / 60);

            e_zielrufnummer = sEdiZeile[3];
            e_Zielort = sEdiZeile[4];

            e_zielnetz = sEdiZeile[5];
            // cDN is set to "." before the empty-price case calls StringToDecimal.
            cDN = ".";
            if (sEdiZeile[7].Equals(string.Empty)) {
                e_gpreis = StringToDecimal(sEdiZeile[7]);
            }
            else {
                // The dot is replaced with a comma and parsed with the German culture, where the comma
                // is the decimal separator. Unlike TeleData, "?,??" is not handled and makes
                // decimal.Parse throw.
                e_gpreis = decimal.Parse(sEdiZeile[7].Replace('.', ','), CultureInfo.GetCultureInfo("de-DE"));
            }

            // Currency and carrier name are the same for every TeleMaXx line.
            m_waehrung = "EUR";
            m_carrier = "TeleMaxXTD";

            SPEICHERN();
        }

        /// <summary>
        /// Only writes a console marker; it parses and stores nothing.
        /// </summary>
        private void LeseEintandardEVN(List<string> sEdiZeile) {
            Console.WriteLine("StandardEVN");
        }

        /// <summary>
        /// Delegates to the base overload, passing this converter's command.
        /// </summary>
        protected override long? get_ID_EDI_DATEI(string str_Datei)
        { return get_ID_EDI_DATEI(str_Datei, Comand); }
        #endregion

        #region SaveData

        /// <summary>
        /// Keeps one EVN_VIEW_INFO row per billing year and month. A one-digit month is padded,
        /// e.g. "9" becomes "09". If the year or month does not parse as an integer, the method
        /// returns without writing.
        /// </summary>
        private void SetzeINFOTabellen(string str_Jahr, string str_Monat) {
            if (str_Monat.Length == 1)
                str_Monat = "0" + str_Monat;
            int i_Jahr, i_Monat;
            if (!int.TryParse(str_Jahr, out i_Jahr) || !int.TryParse(str_Monat, out i_Monat))
                return;
            // Eintrag in EVN-IndexTabelle
            if (Comand.LoadDataTable("Select ID_EVN_VIEW_INFO FROM EVN_VIEW_INFO WHERE CH_RECHJAHR =" + str_Jahr + " AND CH_RECHMONAT = '" + str_Monat + "'").Rows.Count == 0) {
                // Runs only when the select found no matching row. The year is written unquoted
                // and the month quoted, as in the select.
                Comand.UpdateDataTable("INSERT INTO EVN_VIEW_INFO (CH_RECHJAHR, CH_RECHMONAT) VALUES(" + str_Jahr + ", '" + str_Monat + "')");
            }
        }

        #endregion
        #endregion
    }
}
