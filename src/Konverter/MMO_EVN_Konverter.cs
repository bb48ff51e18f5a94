/*
 * Converts EDIFACT INVOIC 95B call-detail files into rows of the EVN table and its lookup tables
 * (billing sender, tariff time, tariff zone, carrier). EDIZeile takes one split segment at a time
 * and moves through three phases held in bKopf, bDaten and bFuss. Header segments (H_ methods)
 * fill invoice-level fields, data segments (D_ methods) fill the e_ fields of one call record, and
 * footer segments (S_ methods) fill totals. A record is written by SPEICHERN when the next LIN or
 * the UNS arrives after a LOC segment has marked it pending. All database access goes through the
 * shared cmd_BASIS in Comand; with bo_Nutze_MS_DB set, writes are gathered in ds_Ziel and
 * DS_SPEICHERN bulk-copies them to SQL Server. Checks in H_BGM and H_DTM can end a run early by
 * setting bStoppen and giving the file a new target name.
 */
using FirebirdSql.Data.FirebirdClient;
using ICSharpCode.SharpZipLib.Zip;
using Brivevik.TELIS.DB.DP.pFB;
using Brivevik.TELIS.GL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Windows.Forms;
using TEL_Konverter;
using TEL_Konverter.DB;


namespace Brivevik.TELIS.Konverter
{
    /// <summary>
    /// Konverter für Edifact-Einzelverbindungsnachweise von Vodafone Mobil (früher O_Plus)
    /// </summary>
    public class MMO_EVN_Konverter : Konverter
    {
        //Varabiablen die in IAR Verwendet werden
        /// <summary>
        /// Konverterversion
        /// </summary>
        public string str_Konverterversion = "8.0.5.8";

        /// <summary>
        /// DateTime.Now des Konverter-Standes
        /// </summary>
        public DateTime TS_Konverterstand = new DateTime(2021, 09, 24, 16, 20, 00);

        /// <summary>
        /// Nachrichtennr.
        /// </summary>
        public String sZeileUNH;

        /// <summary>
        /// Zähler für Fehlermeldungen
        /// </summary>
        public string sError;

        /// <summary>
        /// Zählt die Pakete des Sendeablaufs
        /// </summary>
        public string SequenceOfTransfers;

        /// <summary>
        /// Ist dies das letzte Paket des Sendeablaufs?
        /// </summary>
        public string FirstAndLastTransfer;

        /// <summary>
        /// Version der EDIFACT.nachricht
        /// </summary>
        public string str_EdifactVersion = "dBase 7.7 Code";

        /// <summary>
        /// zählt Nachrichten
        /// </summary>
        public int iUNH = 0;

        /// <summary>
        /// Zählt Fehlermeldungen UNZ
        /// </summary>
        public int iUNZ = 0;

        /// <summary>
        /// Zwichenspeicher für den referenz-eintrag aus dem UNB-Segment
        /// </summary>
        protected string h_rfn;
        /// <summary>
        /// While set, EDIZeile ignores every segment until the next UNT and then clears it; doWork
        /// and initKonverter reset it to false before a file starts.
        /// </summary>
        protected bool bIAR = false;


        //aus Kopf übernommen
        protected bool bABBV = false;
        /// <summary>
        /// When set, SPEICHERN derives m_rechendate from m_datum, and H_NAD may copy m_kundennr
        /// into m_bkto.
        /// </summary>
        protected bool bELSY = false;
        /// <summary>
        /// Together with bABBV, makes D_RFF build m_fkto from RFF values instead of collecting them
        /// in e_referenz.
        /// </summary>
        protected bool bTTDN = false;
        /// <summary>
        /// bKopf, bDaten and bFuss hold the current phase of a message for EDIZeile: header until
        /// LIN, data until UNS, footer until UNT, after which the header phase starts again. After
        /// each of these transitions exactly one of the three is set.
        /// </summary>
        protected bool bKopf;
        protected bool bDaten = false;
        protected bool bFuss = false;
        protected string sKennung;
        /// <summary>
        /// Set by H_UNH to "95B" for a recognised message type or to empty otherwise; H_BGM copies
        /// m_renu into m_bkto unless it is "99B", and D_IMD calls D_IMD_B only when it is "95A".
        /// </summary>
        protected string sVersion = String.Empty;
        /// <summary>
        /// Text header built by H_UNH for 95B and 99B messages: a title line with today's short
        /// date, the message type with the file name, and a dashed rule.
        /// </summary>
        protected string sUNH = String.Empty;
        protected List<string> ls_Adress_SE;
        /// <summary>
        /// H_NAD sets this and the other three address IDs back to 0 on every header NAD; SPEICHERN
        /// writes the SE and PK IDs into RECH_JJJJ_EDI_RFN as SERVICEPROVIDER_ID and
        /// AUSKUNFTSSTELLE_ID.
        /// </summary>
        protected long lon_Adress_SE_ID = 0;
        protected List<string> ls_Adress_BY;
        protected long lon_Adress_BY_ID = 0;
        protected List<string> ls_Adress_IV;
        protected long lon_Adress_IV_ID = 0;
        protected List<string> ls_Adress_PK;
        protected long lon_Adress_PK_ID = 0;

        protected List<string> ls_Bank_SE;
        protected List<string> ls_Bank_SEBK;
        protected List<string> ls_Bank_IV;
        protected List<string> ls_Bank_IVBK;

        /// <summary>
        /// Filled by H_COM from header COM segments, chosen by the qualifier in the segment's
        /// second component.
        /// </summary>
        protected String sTelefon;
        protected String sFax;
        protected String sMail;
        protected String sInternet;

        /// <summary>
        /// Header VAT rate; EDIZeile copies it into deUmsatzsteuersatzD before each data MOA, so a
        /// line rate set by D_TAX is replaced by the header rate whenever a MOA follows it.
        /// </summary>
        protected decimal deUmsatzsteuersatzH = decimal.Zero;
        protected decimal deUmsatzsteuersatzD = decimal.Zero;
        /// <summary>
        /// Set by S_TAX from a footer TAX segment of category 3 and type VTP.
        /// </summary>
        protected decimal deUmsatzsteuerDritte = decimal.Zero;

        protected bool bsofortgut = false;
        protected string sH_FTX = String.Empty;
        /// <summary>
        /// Copy of the invoice number from header RFF+IV, kept next to m_renu.
        /// </summary>
        protected String rff_RENU = String.Empty;

        //für Gutschriften
        protected string m_HrffCN = String.Empty;
        /// <summary>
        /// These references are each filled by H_RFF from the RFF qualifier matching their suffix;
        /// H_RFF only ever overwrites them, so a value stays until a later RFF with the same
        /// qualifier replaces it.
        /// </summary>
        protected string m_HrffRB = String.Empty;
        protected string m_HrffAGB = String.Empty;
        protected string m_HrffAKI = String.Empty;
        protected string m_HrffABO = String.Empty;
        protected string m_HrffAGT = String.Empty;
        protected string m_HrffSZ = String.Empty;
        protected string m_HrffABU = String.Empty;
        protected string m_HrffACF = String.Empty;



        //aus Daten übernommen

        protected int iStufe = 0;
        protected bool brechnung = true;
        /// <summary>
        /// Sign factor applied to amounts in D_MOA and S_MOA; it starts at 1 and nothing in this
        /// class changes it, so amounts keep the sign they have in the file.
        /// </summary>
        protected int vorzeichen = 1;
        protected string datt = String.Empty;
        /// <summary>
        /// Marks that the current LIN group holds a call record to write: D_LOC sets it, and the
        /// next LIN or UNS calls SPEICHERN and clears it. A LIN group without any LOC segment is
        /// therefore never written.
        /// </summary>
        protected bool bSpeichern = false;
        protected bool bEpSpeichern = false;

        /// <summary>
        /// Account key written as FKTO in the EVN values; H_BGM (code 130), H_RFF (ADE, only while
        /// empty), D_RFF and D_IMD_F can each set it.
        /// </summary>
        protected string m_fkto = String.Empty;
        protected string m_kundennr = String.Empty;
        protected string m_bkto = String.Empty;
        protected string m_KST = String.Empty;
        protected string m_feld2 = String.Empty;
        protected string m_feld3 = String.Empty;
        protected string m_feld4 = String.Empty;
        protected string m_feld5 = String.Empty;
        protected bool bm_erstre = false;
        protected bool bm_schlussre = false;
        protected bool bm_aenderung = false;
        /// <summary>
        /// Set only when bELSY is on, from the four characters starting at index 2 of m_datum's
        /// short date string, so its content depends on the current culture's date format.
        /// </summary>
        protected string m_rechendate = String.Empty;
        /// <summary>
        /// Record type key: H_BGM 130 copies h_rfn into it and H_LIN sets "MMO" at the first line
        /// item; SPEICHERN treats "383" as a credit note and S_MOA treats "EMM" specially.
        /// </summary>
        protected string m_rfn = String.Empty;
        /// <summary>
        /// Footer amounts set by S_MOA, each holding one MOA qualifier's value times vorzeichen;
        /// m_ustpfl keeps only the first non-zero value it receives.
        /// </summary>
        protected decimal m_mpay = decimal.Zero;
        protected decimal m_fix = decimal.Zero;
        protected decimal m_var = decimal.Zero;
        protected decimal m_ein = decimal.Zero;
        protected decimal m_fremd = decimal.Zero;
        protected decimal m_rabatt = decimal.Zero;
        protected decimal m_gutschrift = decimal.Zero;
        protected decimal m_netto = decimal.Zero;
        protected decimal m_ustpfl = decimal.Zero;
        protected decimal m_ustfix = decimal.Zero;
        protected decimal m_ustvar = decimal.Zero;
        protected decimal m_ustein = decimal.Zero;
        protected decimal m_ustfremd = decimal.Zero;
        protected decimal m_ustrabatt = decimal.Zero;
        protected decimal m_ustgutschr = decimal.Zero;
        protected decimal m_ust = decimal.Zero;
        protected decimal m_brutto = decimal.Zero;
        protected decimal m_uebertrag = decimal.Zero;
        protected decimal m_gesamt = decimal.Zero;
        /// <summary>
        /// Invoice date from header DTM 3; m_vondate and m_bisdate hold the period start (51 or
        /// 263) and the end (52) from H_DTM.
        /// </summary>
        protected DateTime? m_datum = null;
        protected DateTime? m_vondate = null;
        protected DateTime? m_bisdate = null;
        protected DateTime? m_zdatum = null;
        /// <summary>
        /// Display lines built in H_DTM from a fixed label followed by the short date of the parsed
        /// value.
        /// </summary>
        protected String sM_Datum;
        protected String sM_VonDate;
        protected String sM_BisDate;
        protected String sM_zDatum;
        /// <summary>
        /// Tariff time key written to EVN_TARIFZEIT; D_PIA (108, 126) and D_DTM (326) set it, and
        /// SPEICHERN does not clear it, so it carries into following records until a segment
        /// replaces it.
        /// </summary>
        protected String sM_Tarifzeit = String.Empty;
        protected string m_waehrung = String.Empty;
        /// <summary>
        /// Billing year and month as text, cut from a header DTM value (first four and next two
        /// characters); which qualifier supplies them depends on the bRzD_MMO setting.
        /// SetzeINFOTabellen needs both to be non-null.
        /// </summary>
        protected string sm_RechJahr;
        protected string sm_RechMonat;
        protected string m_renu = String.Empty;
        protected string sM_renu = String.Empty;
        protected string m_hauptrfn = String.Empty;
        protected string m_zahlart = String.Empty;
        protected DateTime? m_faellig = null;
        protected String sM_Faellig;
        /// <summary>
        /// Per-record fields start with e_; SPEICHERN clears only the flags, destination number,
        /// destination place, tariff zone fields and duration, so values such as amount, count,
        /// start date and calling number stay from the previous record unless a segment overwrites
        /// them.
        /// </summary>
        protected DateTime? e_vondate = null;
        protected DateTime? e_bisdate = null;
        protected bool be_erstre = false;
        protected bool be_schlussre = false;
        protected bool be_aenderung = false;
        /// <summary>
        /// Duration or volume figure; D_QTY adds seconds, minutes and hours as minutes, so a SEC
        /// value of 90 and a MIN value of 2 in one record give 3.5, while DTM 48 and several QTY
        /// units replace it.
        /// </summary>
        protected decimal e_Dauer = decimal.Zero;
        protected string e_fg_nr = String.Empty;
        protected long e_verbindung = 0;
        /// <summary>
        /// Count written as ANZAHL; D_QTY always ends by setting it from the second QTY component.
        /// </summary>
        protected long e_menge = 0;
        protected String e_text = String.Empty;
        protected decimal e_epreis = decimal.Zero;
        protected decimal e_gpreis = decimal.Zero;
        protected String e_pf = String.Empty;
        protected int ie_ggruppe = 0;
        /// <summary>
        /// Collects extra text lines from header COM and CTA and from data NAD, IMD, MOA and FTX
        /// handling; this class only adds to it.
        /// </summary>
        protected List<String> ls_ZusatzText = new List<String>();
        protected String e_meinheit = String.Empty;
        /// <summary>
        /// Calling number written as RUFNUMMER; H_BGM 130 sets it from the raw element 2, and
        /// D_IMD_F sets it at level 1.
        /// </summary>
        protected String e_rufnummer = String.Empty;
        protected String e_startrufnummer = String.Empty;
        /// <summary>
        /// Destination number and place are filled by D_LOC only while empty, so the first LOC
        /// value in a record stays until SPEICHERN clears them.
        /// </summary>
        protected String e_zielrufnummer = String.Empty;
        protected String e_Zielort = String.Empty;
        /// <summary>
        /// Carrier code and text written to EVN_CARRIER; H_LIN and D_LIN set a fixed default for
        /// each item, and D_LOC 1 can replace the code, and the text for three listed codes.
        /// </summary>
        protected String e_Carrier = String.Empty;
        protected String e_CarrierText = String.Empty;
        /// <summary>
        /// Start time and date as short time and date strings from DTM 163, formatted with the
        /// current culture.
        /// </summary>
        protected String e_Startzeit = String.Empty;
        protected String e_Startdatum = String.Empty;
        /// <summary>
        /// D_RFF appends each reference followed by a space when neither bABBV nor bTTDN is set.
        /// </summary>
        protected String e_referenz = String.Empty;
        /// <summary>
        /// Range unit and bounds from RNG segments; r_proz holds the percentage from PCD and starts
        /// as "0".
        /// </summary>
        protected string r_einh = String.Empty;
        protected string r_von = String.Empty;
        protected string r_bis = String.Empty;
        protected string r_proz = "0";
        /// <summary>
        /// Tariff zone key and text written to EVN_TBEREICH; set by D_PIA and D_IMD_C, cleared
        /// after each record by SPEICHERN and at start by initKonverter.
        /// </summary>
        protected string e_Tarifbereich = String.Empty;
        protected string e_TarifbereichText = String.Empty;
        /// <summary>
        /// Set only by the constructor taking bSichtbar; doWork then shows the completion message
        /// in a MessageBox instead of writing it to the console.
        /// </summary>
        private bool _bSichtbar = false;



        /// <summary>
        /// Einzugehende Datei.
        /// </summary>
        protected string sEDIDatei;
        /// <summary>
        /// Shared command object through which every query, insert and bulk copy of this class
        /// runs; created in Initaliesiere.
        /// </summary>
        private cmd_BASIS Comand;

        /// <summary>
        /// The DataSet held by Comand; DS_SPEICHERN bulk-copies each of its tables.
        /// </summary>
        public DataSet ds_Ziel { get { return Comand.ds; } }

        /// <summary>
        /// Keys resolved in SPEICHERN for the current record; lon_ID_RFN and the three lookup IDs
        /// go into the EVN row, and lon_ID_EVN links that row to the EDI file.
        /// </summary>
        private long lon_ID_EVN = 0, lon_ID_RFN = 0, lon_ID_EVN_TARIFZEIT = 0, lon_ID_EVN_TARIFBEREICH = 0, lon_ID_EVN_CARRIER = 0;
        public DateTime dt_Startzeit { get; set; }
        public DateTime dt_Endzeit { get; set; }
        /// <summary>
        /// Selects SQL Server mode: Initaliesiere then sends writes into the DataSet, and
        /// DS_SPEICHERN copies them in bulk.
        /// </summary>
        public bool bo_Nutze_MS_DB { get; set; }

        /// <summary>
        /// Konvertierung von Edi Verbindungen auf ELFE per SELECT
        /// </summary>
        /// <param name="_sDatei">(immer vollständiger Pfad, inkl. .EDI)</param>
        public MMO_EVN_Konverter(String _sDatei, bool bo_Nutze_MS_DB)
            : base(new GL_Connection(bo_Nutze_MS_DB).Connection, "MMO", bo_Nutze_MS_DB, new KonvertierungsWeg())
        {
            // All three paths are "." and Initaliesiere receives the connection of its own new
            // GL_Connection; the file is converted at once by doWork, so constructing the object
            // runs the whole conversion.
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            str_DateiEndungKonvertiert = "Z";
            Initaliesiere(".", ".", ".", new GL_Connection(this.bo_Nutze_MS_DB).Connection);

            doWork(_sDatei);
        }
        public MMO_EVN_Konverter(String strPfad_ELFE, String strPfad_EDIS, String strPfad_LOGS, DbConnection Con, bool bo_Nutze_MS_DB)
            : base(Con, "MMO", bo_Nutze_MS_DB, new KonvertierungsWeg())
        {
            // Sets up paths and the connection only; unlike the other two constructors it does not
            // call doWork, so the caller drives the conversion.
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            str_DateiEndungKonvertiert = "Z";
            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);
        }

        /// <summary>
        /// Konvertierung von Edi Verbindungen auf ELFE per SELECT
        /// </summary>
        /// <param name="_sDatei">(immer vollständiger Pfad, inkl. .EDI)</param>
        public MMO_EVN_Konverter(String _sDatei, String strPfad_EDIS, String strPfad_LOGS, DbConnection Con, Boolean bSichtbar, bool bo_Nutze_MS_DB)
            : base(Con, "MMO", bo_Nutze_MS_DB, new KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            // Initaliesiere and the _bSichtbar assignment come before doWork, because doWork uses
            // the paths, Comand and _bSichtbar.
            Initaliesiere(".", strPfad_EDIS, strPfad_LOGS, Con);
            _bSichtbar = bSichtbar;
            str_DateiEndungKonvertiert = "Z";
            doWork(_sDatei);

        }

        /// <summary>
        /// Initalisiert den Konverter bzw. die Systemabhängigkeit eines einzelnen Parameters.
        /// </summary>
        /// <param name="strPfad_ELFE"></param>
        /// <param name="strPfad_EDIS"></param>
        /// <param name="strPfad_LOGS"></param>
        protected void Initaliesiere(String strPfad_ELFE, String strPfad_EDIS, String strPfad_LOGS, DbConnection Con)
        {
            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;


            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;
            // The input pattern is set before the try block, so it is in place even if opening the
            // connection fails.
            str_DateiEndungVorKonvertieren = "*.EMO";
            try
            {
                Comand = new cmd_BASIS(Con, bo_Nutze_MS_DB);
                if (bo_Nutze_MS_DB)
                {
                    // In SQL Server mode writes go into Comand's DataSet instead of the database,
                    // to be bulk-copied later by DS_SPEICHERN.
                    Comand.bo_SchreibeDS = true;
                    Comand.bo_SchreibeZuDB = false;
                }
                // The connection opened here stays open through doWork, which closes it at the
                // end.
                Comand.Connection.Open();
                if (Comand.Connection.State != ConnectionState.Open)
                    throw new Exception("Kein Verbindung zur Datenbank.[DTK_EVN_Konverter]");
            }
            catch (Exception e)
            {
                // Any failure, including a connection that did not open, is only written to the
                // console; construction continues and oDB_LOG is still created with Comand, which
                // stays null if the cmd_BASIS constructor itself threw.
                Console.WriteLine(e);
            }
            oDB_LOG = new DB_LOG_BASIS(Comand, bo_Nutze_MS_DB);
        }

        /// <summary>
        /// Hauptroutine
        /// </summary>
        /// <param name="_sDatei">Verbindungsnachweis</param>
        private void doWork(String _sDatei)
        {

            // Resets the message counters and phase flags so the file starts in the header phase
            // with no skipped section.
            iUNH = 0;
            iUNZ = 0;
            bIAR = false;
            bKopf = true;
            bDaten = false;
            bFuss = false;

            oLogDatei.Log(string.Empty);
            oLogDatei.Log("Start EDI Aufbereitung für EVN-Vodafone Mobil für die Datei: " + _sDatei);
            // sDatei_Orginal is read only after Start has run.
            Start(_sDatei);
            // Takes the file name from after the last backslash up to and including the last dot
            // and prefixes the EDI path: for "in\abc.EMO" the start is 3 and the length 6 - 2 = 4,
            // giving "abc.".
            sEDIDatei = strPfad_EDIS + sDatei_Orginal.Substring(sDatei_Orginal.LastIndexOf(@"\") + 1, sDatei_Orginal.LastIndexOf('.') - sDatei_Orginal.LastIndexOf(@"\"));
            oLogDatei.Log("Quell-Datei: " + sEDIDatei);

            doEDIDatei();



            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für EVN-Vodafone Mobil ");

            KonvertierenErfolgreichFertig();

            // Comand's connection is closed here, after the file has been processed and marked as
            // finished.
            Comand.Connection.Close();


            // The completion message goes to a MessageBox only for the constructor that set
            // bSichtbar; otherwise it is written to the console with the current time.
            if (_bSichtbar)
            {
                MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für EVN-Vodafone Mobil am " + DateTime.Now.ToString() + " Uhr ");
            }
            else
            {
                Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für EVN-Vodafone Mobil am " + DateTime.Now.ToString() + " Uhr ");
            }
        }

        protected override void initKonverter()
        {
            // Same resets as doWork, plus the converted file ending and the tariff zone fields, so
            // a new file does not inherit the previous file's zone.
            iUNH = 0;
            iUNZ = 0;
            bIAR = false;
            bKopf = true;
            bDaten = false;
            bFuss = false;
            str_DateiEndungKonvertiert = "Z";
            oLogDatei.Log(string.Empty);
            oLogDatei.Log("Start EDI Aufbereitung für ELMMO-EVN-Vodafone Mobil  für die Datei: ");
            e_Tarifbereich = string.Empty;
            e_TarifbereichText = string.Empty;
        }

        public override DialogResult KonfiguriereKonverter(string strTitel)
        {
            // No configuration dialog exists for this converter; it always answers
            // DialogResult.None.
            return System.Windows.Forms.DialogResult.None;
        }

        protected override long? get_ID_EDI_DATEI(string str_Datei)
        {
            // Passes the shared Comand to the base implementation, as do the two file-list methods
            // below.
            return get_ID_EDI_DATEI(str_Datei, Comand);
        }

        /// <summary>
        /// Findet die Datei in der Filelist, und löscht sie.
        /// </summary>
        protected override void DeleteCurrentFileFromTheFileList()
        {
            DeleteCurrentFileFromTheFileList(Comand);
        }

        protected void UpdateCurrentFileFromTheFileList(long lonIN_FOLGE, string strCH_TYP)
        {
            UpdateCurrentFileFromTheFileList(Comand, lonIN_FOLGE, strCH_TYP);
        }

        protected override bool isDuplikatEinlesen()
        {
            // The unboxing cast throws if the stored setting is null or not a bool.
            return (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_MMO_Einlesen);
        }

        /// <summary>
        /// Setzt Datensätze für die Visu-übersicht.
        /// </summary>
        private void SetzeINFOTabellen(string str_Jahr, string str_Monat)
        {
            // Pads a one-digit month, so "3" becomes "03" and matches stored two-digit months; a
            // null month throws at Length.
            if (str_Monat.Length == 1)
            {
                str_Monat = "0" + str_Monat;
            }
            // Single quotes are doubled because the values are placed directly into the SQL text,
            // so O'X becomes O''X.
            string str_JahrSql = str_Jahr.Replace("'", "''");
            string str_MonatSql = str_Monat.Replace("'", "''");
            // Inserts a row only when none exists for that year and month, so further records of
            // the same month add no rows.
            if (Comand.LoadDataTable("Select ID_EVN_VIEW_INFO FROM EVN_VIEW_INFO WHERE " +
                "CH_RECHJAHR = '" + str_JahrSql + "' AND " +
                "CH_RECHMONAT = '" + str_MonatSql + "'").Rows.Count == 0)
            {
                Comand.UpdateDataTable("INSERT INTO EVN_VIEW_INFO (CH_RECHJAHR, CH_RECHMONAT) " +
                    "VALUES('" + str_JahrSql + "', '" + str_MonatSql + "')");
            }
        }



        public override void EDIZeile(List<string> sEdiZeile, long lonEdiZeile)
        {
            // UNH and UNZ are counted before any phase check, so isVollstaendig sees every message
            // header and trailer, including those inside a section skipped through bIAR.
            if (sEdiZeile[0] == "UNH")
            {
                iUNH++;
                sZeileUNH = sEdiZeile[1];
            }
            // A segment named ERROR replaces sError with its first element.
            if (sEdiZeile[0] == "ERROR")
            {
                sError = sEdiZeile[1];
            }
            if (sEdiZeile[0] == "UNZ")
            {
                iUNZ++;
            }
            // While bIAR is set, every segment except UNT is dropped, and UNT only ends the
            // skipped section without resetting the phase flags.
            if (bIAR)
            {
                if (sEdiZeile[0] == "UNT")
                {
                    bIAR = false;
                }
            }
            else
            {
                if (bKopf)
                {
                    switch (sEdiZeile[0])
                    {
                        case "UNB":
                            H_UNB(sEdiZeile);
                            break;
                        case "UNH":
                            H_UNH(sEdiZeile);
                            break;
                        case "BGM":
                            H_BGM(sEdiZeile);
                            break;
                        case "DTM":
                            H_DTM(sEdiZeile);
                            break;
                        case "RFF":
                            H_RFF(sEdiZeile);
                            break;
                        case "NAD":
                            H_NAD(sEdiZeile);
                            break;
                        case "CTA":
                            H_CTA(sEdiZeile);
                            break;
                        case "COM":
                            H_COM(sEdiZeile);
                            break;
                        case "CUX":
                            H_CUX(sEdiZeile);
                            break;
                        // LIN ends the header; because bDaten is now set, the data switch below
                        // handles this same LIN in the same call and runs D_LIN.
                        case "LIN":
                            bKopf = false;
                            bDaten = true;
                            H_LIN(sEdiZeile);
                            break;
                        default:
                            break;
                    }
                }

                if (bDaten)
                {
                    switch (sEdiZeile[0])
                    {
                        case "LIN":
                            // A pending record from the previous line item is written before the
                            // new item's segments start overwriting the e_ fields.
                            if (bSpeichern)
                            {
                                SPEICHERN();
                                bSpeichern = false;
                            }
                            D_LIN(sEdiZeile);
                            break;
                        case "IMD":
                            D_IMD(sEdiZeile);
                            break;
                        case "PIA":
                            D_PIA(sEdiZeile);
                            break;
                        case "QTY":
                            D_QTY(sEdiZeile);
                            break;
                        case "DTM":
                            D_DTM(sEdiZeile);
                            break;
                        case "LOC":
                            D_LOC(sEdiZeile);
                            break;
                        case "MOA":
                            // The line VAT rate is reset to the header rate at every MOA, before
                            // the amount is read.
                            deUmsatzsteuersatzD = deUmsatzsteuersatzH;
                            D_MOA(sEdiZeile);
                            break;
                        case "PRI":
                            D_PRI(sEdiZeile);
                            break;
                        case "RFF":
                            D_RFF(sEdiZeile);
                            break;
                        case "TAX":
                            D_TAX(sEdiZeile);
                            break;
                        case "NAD":
                            D_NAD(sEdiZeile);
                            break;
                        case "COM":
                            D_COM(sEdiZeile);
                            break;
                        case "PCD":
                            D_PCD(sEdiZeile);
                            break;
                        case "RNG":
                            D_RNG(sEdiZeile);
                            break;
                        // UNS writes the last pending record and switches to the footer; the
                        // footer switch then sees this UNS but has no case for it.
                        case "UNS":
                            if (bSpeichern)
                            {
                                SPEICHERN();
                                bSpeichern = false;
                            }
                            bDaten = false;
                            bFuss = true;
                            break;
                        default:
                            break;
                    }
                }

                if (bFuss)
                {
                    switch (sEdiZeile[0])
                    {
                        case "MOA":
                            S_MOA(sEdiZeile);
                            break;
                        case "TAX":
                            S_TAX(sEdiZeile);
                            break;
                        case "UNT":
                            // UNT returns to the header phase, so the next UNH in the interchange
                            // starts a new message.
                            bKopf = true;
                            bDaten = false;
                            bFuss = false;
                            break;
                        default:
                            break;
                    }
                }

            }
        }

        public override void SpeichernDataSet()
        {
            DS_SPEICHERN();
        }

        private void DS_SPEICHERN()
        {
            // Runs only when direct database writes are off, which Initaliesiere sets for SQL
            // Server mode, where rows were gathered in ds_Ziel.
            if (!Comand.bo_SchreibeZuDB)
            {
                foreach (DataTable oTable in ds_Ziel.Tables)
                {
                    // Asks SQL Server whether the target table has an identity column; the value
                    // is compared with 1 below.
                    long lonIdentity = Comand.UpdateDataTableGetNewId("select cast(ic.is_identity as bigint) " +
                        "from sys.tables t left join sys.identity_columns ic on t.object_id = ic.object_id " +
                        "where t.name = '" + oTable.TableName + "'");
                    oLogDatei.Log("Beginne Import von " + oTable.TableName + " mit " + oTable.Rows.Count.ToString() + " Zeilen " + (Comand.dic_IDs.ContainsKey(oTable.TableName) ? "mit " : "ohne ") + "Primärschlüssel");
                    // IDENTITY_INSERT is switched on only for tables that have an identity column
                    // and whose IDs are tracked in dic_IDs, so their rows can be written with the
                    // IDs they were given while gathered.
                    if (Comand.dic_IDs.ContainsKey(oTable.TableName) && lonIdentity == 1)
                    {
                        Comand.UpdateDataTable("SET IDENTITY_INSERT " + oTable.TableName + " ON");
                    }
                    // KeepIdentity makes the bulk copy keep the identity values from the DataTable
                    // instead of letting the server assign new ones, so the keys other rows refer
                    // to stay the same.
                    SqlBulkCopyOptions copyOptions = SqlBulkCopyOptions.KeepIdentity;
                    SqlBulkCopy bulkcopy = new SqlBulkCopy((SqlConnection)Comand.Connection, copyOptions, null)
                    {
                        DestinationTableName = oTable.TableName,
                        BulkCopyTimeout = 50000
                    };
                    // Columns are mapped by name, so every DataTable column name must exist in the
                    // target table; column order does not matter.
                    foreach (DataColumn oColumn in oTable.Columns)
                    {
                        bulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(oColumn.ColumnName, oColumn.ColumnName));
                    }
                    try
                    {
                        // The connection is opened just for the copy and closed in finally even
                        // when the copy fails; the exception is rethrown, so the tables after it
                        // are not copied.
                        Comand.Connection.Open();
                        bulkcopy.WriteToServer(oTable);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        Comand.Connection.Close();
                    }
                    if (Comand.dic_IDs.ContainsKey(oTable.TableName) && lonIdentity == 1)
                    {
                        Comand.UpdateDataTable("SET IDENTITY_INSERT " + oTable.TableName + " OFF");
                        // Reseeds the identity to the last tracked ID, so the next server-side
                        // insert continues after the imported rows; with the default increment a
                        // tracked value of 500 makes the next generated ID 501.
                        Comand.UpdateDataTable("DBCC CHECKIDENT (" + oTable.TableName + ", reseed, " + Comand.dic_IDs[oTable.TableName].ToString() + ")");
                    }
                    oLogDatei.Log("Import abgeschlossen!");
                }
            }
        }

        private void SPEICHERN()
        {
            // With bELSY set the invoice date is reduced to four characters of its
            // culture-dependent short date string before the record is built.
            if (bELSY)
            {
                if (m_datum.HasValue)
                {
                    m_rechendate = m_datum.Value.ToShortDateString().Substring(2, 4);
                }
            }


            //SPEICHERN VON GUTSCHRIFTEN
            if (m_rfn.Equals("383") && iAPPGL_SystemiSRA == 0)
            {
                // Credit notes (m_rfn "383") are not stored when iAPPGL_SystemiSRA is 0; the
                // resets at the end of this method are skipped too, so destination number, place
                // and duration carry into the next record.
                return;
            }
            else if (m_rfn.Equals("383") && iAPPGL_SystemiSRA == 1)
            {
                // With iAPPGL_SystemiSRA 1 the line total moves to the unit price and BETRAG is
                // written as zero; any other value stores the credit note like a normal call.
                e_epreis = e_gpreis; //negative beträge werden positiv dargestellt
                e_gpreis = decimal.Zero;
            }
            //SPEICHERN VON GUTSCHRIFTEN

            //################## RECH_JJJJ_EDI_RFN ####################

            List<string> columns = new List<string>();
            List<object> valuesupd = new List<object>();
            List<object> valuesins = new List<object>();
            List<string> queryargs = new List<string>();

            // The RECH_JJJJ_EDI_RFN key is resolved through Comand.UpdateDataGetId, matched on
            // CH_RFN and both address IDs, which are all listed in queryargs.
            columns.Add("CH_RFN");
            valuesupd.Add(h_rfn);
            valuesins.Add(h_rfn != null ? h_rfn : "");
            queryargs.Add("CH_RFN");

            columns.Add("SERVICEPROVIDER_ID");
            valuesupd.Add(lon_Adress_SE_ID);
            valuesins.Add(lon_Adress_SE_ID);
            queryargs.Add("SERVICEPROVIDER_ID");

            columns.Add("AUSKUNFTSSTELLE_ID");
            valuesupd.Add(lon_Adress_PK_ID);
            valuesins.Add(lon_Adress_PK_ID);
            queryargs.Add("AUSKUNFTSSTELLE_ID");

            lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", columns, valuesins, valuesupd, "ID_RFN", queryargs.ToArray());


            //################# EVN_TARIFZEIT ##################
            List<string> columnsN = new List<string>();
            List<object> valuesinsN = new List<object>();
            List<object> valuesupdN = new List<object>();
            List<string> queryargsN = new List<string>();

            // The tariff time, tariff zone and carrier tables are each resolved the same way,
            // matched on all their columns, so every distinct combination maps to one ID that the
            // EVN row refers to.
            columnsN.Add("CH_TARIFZEIT");
            valuesinsN.Add(sM_Tarifzeit);
            valuesupdN.Add(sM_Tarifzeit != null ? sM_Tarifzeit : string.Empty);
            queryargsN.Add("CH_TARIFZEIT");

            lon_ID_EVN_TARIFZEIT = Comand.UpdateDataGetId("EVN_TARIFZEIT", columnsN, valuesupdN, valuesinsN, "ID_EVN_TARIFZEIT", queryargsN.ToArray());


            //################## EVN_TBEREICH ####################  


            List<string> columnsT = new List<string>();
            List<object> valuesinsT = new List<object>();
            List<object> valuesupdT = new List<object>();
            List<string> queryargsT = new List<string>();



            columnsT.Add("CH_TBEREICH");
            valuesinsT.Add(e_Tarifbereich);
            valuesupdT.Add(e_Tarifbereich != null ? e_Tarifbereich : string.Empty);
            queryargsT.Add("CH_TBEREICH");


            columnsT.Add("VC_TBTEXT");
            valuesinsT.Add(e_TarifbereichText);
            valuesupdT.Add(e_TarifbereichText != null ? e_TarifbereichText : string.Empty);
            queryargsT.Add("VC_TBTEXT");

            lon_ID_EVN_TARIFBEREICH = Comand.UpdateDataGetId("EVN_TBEREICH", columnsT, valuesupdT, valuesinsT, "ID_EVN_TBEREICH", queryargsT.ToArray());


            //###################### EVN_CARRIER #####################  


            List<string> columnsC = new List<string>();
            List<object> valuesinsC = new List<object>();
            List<object> valuesupdC = new List<object>();
            List<string> queryargsC = new List<string>();

            columnsC.Add("CH_CARRIER");
            valuesinsC.Add(e_Carrier);
            valuesupdC.Add(e_Carrier != null ? e_Carrier : string.Empty);
            queryargsC.Add("CH_CARRIER");

            columnsC.Add("VC_CARTEXT");
            valuesinsC.Add(e_CarrierText);
            valuesupdC.Add(e_CarrierText != null ? e_CarrierText : string.Empty);
            queryargsC.Add("VC_CARTEXT");

            lon_ID_EVN_CARRIER = Comand.UpdateDataGetId("EVN_CARRIER", columnsC, valuesupdC, valuesinsC, "ID_EVN_CARRIER", queryargsC.ToArray());

            //##################EVN####################  
            columns.Clear();
            valuesupd.Clear();
            valuesins.Clear();
            queryargs.Clear();

            // RFN_ID is passed as a value but not listed in queryargs; the queryargs for EVN are
            // FKTO, RUFNUMMER, billing year and month, date, time and destination number, while
            // duration, count, unit, amount, currency, place and the lookup IDs are passed only as
            // values.
            columns.Add("RFN_ID");
            valuesins.Add(lon_ID_RFN);
            valuesupd.Add(lon_ID_RFN);

            columns.Add("FKTO");
            valuesupd.Add(string.Empty);
            valuesins.Add(m_fkto);
            queryargs.Add("FKTO");

            //Telefonnummer des Anrufenden
            columns.Add("RUFNUMMER");
            valuesins.Add(e_rufnummer);
            valuesupd.Add(e_rufnummer != null ? e_rufnummer : string.Empty);
            queryargs.Add("RUFNUMMER");

            columns.Add("CH_RECHJAHR");
            valuesins.Add(sm_RechJahr);
            valuesupd.Add(sm_RechJahr != null ? sm_RechJahr : "");
            queryargs.Add("CH_RECHJAHR");

            columns.Add("CH_RECHMONAT");
            valuesins.Add(sm_RechMonat);
            valuesupd.Add(sm_RechMonat != null ? sm_RechMonat : "");
            queryargs.Add("CH_RECHMONAT");

            columns.Add("DA_DATUM");
            valuesins.Add(e_Startdatum);
            valuesupd.Add(e_Startdatum != null ? e_Startdatum : string.Empty);
            queryargs.Add("DA_DATUM");

            columns.Add("CH_ZEIT");
            valuesins.Add(e_Startzeit);
            valuesupd.Add(e_Startzeit != null ? e_Startzeit : string.Empty);
            queryargs.Add("CH_ZEIT");

            columns.Add("ZIELNUMMER");
            valuesins.Add(e_zielrufnummer);
            valuesupd.Add(e_zielrufnummer != null ? e_zielrufnummer : string.Empty);
            queryargs.Add("ZIELNUMMER");

            columns.Add("DAUER");
            valuesins.Add(e_Dauer);
            valuesupd.Add(e_Dauer);

            columns.Add("ANZAHL");
            valuesins.Add(e_menge);
            valuesupd.Add((decimal)e_menge);

            columns.Add("EINHEITEN");
            valuesins.Add(e_meinheit);
            valuesupd.Add(e_meinheit != null ? e_meinheit : string.Empty);

            columns.Add("BETRAG");
            valuesins.Add(e_gpreis);
            valuesupd.Add(e_gpreis);

            columns.Add("WAEHRUNG");
            valuesins.Add(m_waehrung);
            valuesupd.Add(m_waehrung != null ? m_waehrung : string.Empty);

            columns.Add("CH_ZIELORT");
            valuesins.Add(e_Zielort);
            valuesupd.Add(e_Zielort != null ? e_Zielort : string.Empty);

            columns.Add("EVN_TBEREICH_ID");
            valuesins.Add(lon_ID_EVN_TARIFBEREICH);
            valuesupd.Add(lon_ID_EVN_TARIFBEREICH);

            columns.Add("EVN_TARIFZEIT_ID");
            valuesins.Add(lon_ID_EVN_TARIFZEIT);
            valuesupd.Add(lon_ID_EVN_TARIFZEIT);

            columns.Add("EVN_CARRIER_ID");
            valuesins.Add(lon_ID_EVN_CARRIER);
            valuesupd.Add(lon_ID_EVN_CARRIER);


            // The new EVN key is kept in lon_ID_EVN for the link row below.
            lon_ID_EVN = Comand.InsertDataGetNewId("EVN", columns, valuesupd, valuesins, "ID_EVN", queryargs.ToArray());

            // Registers the billing month for the overview table after each stored record; this
            // needs sm_RechJahr and sm_RechMonat to be set by a header DTM.
            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat);

            // The EVN row is linked to the EDI file only when the file's ID is known; the link is
            // added only if that pair does not exist yet.
            if (lon_IDausEDI_DATEI != null)
            {
                columns.Clear();
                valuesupd.Clear();
                valuesins.Clear();
                queryargs.Clear();

                columns.Add("EVN_ID");
                valuesins.Add(lon_ID_EVN);
                valuesupd.Add(lon_ID_EVN);
                queryargs.Add("EVN_ID");

                columns.Add("RECH_EDI_ID");
                valuesins.Add(lon_IDausEDI_DATEI);
                valuesupd.Add(lon_IDausEDI_DATEI != null ? lon_IDausEDI_DATEI : 0);
                queryargs.Add("RECH_EDI_ID");

                Comand.InsertDataIfNotExistsGetId("EVN_JJJJ_EDI_DATEI", columns.ToArray(), valuesupd.ToArray(), valuesins.ToArray(), "ID_EVN_JJJJ_EDI_DATEI", queryargs.ToArray());
            }




            // Clears only these per-record fields; everything else in the e_ fields stays for the
            // next line item.
            be_erstre = false;
            be_schlussre = false;
            be_aenderung = false;
            e_zielrufnummer = string.Empty;
            e_Zielort = string.Empty;
            e_Tarifbereich = string.Empty;
            e_TarifbereichText = string.Empty;
            e_Dauer = decimal.Zero;

        }

        private void S_TAX(List<string> sEdiZeile)
        {
            // Only tax category 3 with type VTP in element 2 sets the third-party rate, taken from
            // the fourth component of element 3; decimal.Parse uses the current culture and throws
            // on text that is not a number.
            if (sEdiZeile[1].Equals("3"))//USt fremd
            {
                List<string> sv = explode(cES, sEdiZeile[3], true, cRI); //#3 MWST Satz drittanbieter
                if (sEdiZeile[2].Equals("VTP"))//MOBIL,IP
                {
                    deUmsatzsteuerDritte = decimal.Parse(sv[3]);
                }
            }
        }

        private void S_MOA(List<string> sEdiZeile)
        {
            List<string> sv = explode(cES, sEdiZeile[1], cRI);
            decimal amount;
            // A missing or unparsable amount counts as zero; decimal.Parse here uses the current
            // culture, while D_MOA turns the point into a comma and parses with de-DE.
            try { amount = decimal.Parse(sv[1]); } catch { amount = decimal.Zero; }
            switch (sv[0])
            {
                case "9":
                    m_gesamt = amount * vorzeichen;
                    break;
                case "77"://Total price of the goods or services in an itemized invoice including added charges, subtracted allowances but excluding taxes and service charges when applicable
                    m_brutto = amount * vorzeichen;
                    // For m_rfn "EMM" the 77 amount also becomes the grand total.
                    if (m_rfn.Equals("EMM"))
                    {
                        m_gesamt = amount * vorzeichen;
                    }
                    break;
                case "79"://Netto
                    m_netto = amount * vorzeichen;
                    break;
                case "125":
                    // Only the first non-zero taxable amount is kept; a stored value blocks later
                    // MOA 125 values.
                    if (m_ustpfl == decimal.Zero)
                    {
                        m_ustpfl = amount * vorzeichen;
                    }
                    break;
                case "124":
                    // The tax amount is taken only while no taxable amount has been stored, so a
                    // 125 that arrives before a 124 blocks it.
                    if (m_ustpfl == decimal.Zero)
                    {
                        m_ust = amount * vorzeichen;
                    }
                    break;
                case "136":
                    m_uebertrag = amount * vorzeichen;
                    break;
                case "132":
                    m_mpay = amount * vorzeichen;
                    break;
                default:
                    break;
            }
        }

        private void D_RNG(List<string> sEdiZeile)
        {
            // Unit, lower and upper bound are the first three components of element 2; fewer
            // components throw.
            List<string> sv = explode(cES, sEdiZeile[2], cRI);
            r_einh = sv[0];
            r_von = sv[1];
            r_bis = sv[2];
        }

        private void D_PCD(List<string> sEdiZeile)
        {
            // The percentage is the second component of element 1, kept as text.
            List<string> sv = explode(cES, sEdiZeile[1], cRI);
            r_proz = sv[1];
        }

        private void D_COM(List<string> sEdiZeile)
        {
            List<string> sv = explode(cES, sEdiZeile[1], cRI);
            switch (sv[1])
            {
                case "FX":
                    string sFax = sv[1];
                    break;
                case "TE":
                    string sTel = sv[1];
                    break;
                case "EM":
                    string sMail = sv[1];
                    break;
                case "AH":
                    string sInternet = sv[1];
                    break;
            }
        }

        private void D_NAD(List<string> sEdiZeile)
        {
            // DP sets m_KST from element 3 and keeps element 5 as extra text; SU keeps element 3
            // as extra text; other qualifiers are ignored.
            switch (sEdiZeile[1])
            {
                case "DP":
                    m_KST = sEdiZeile[3];
                    ls_ZusatzText.Add(sEdiZeile[5]);
                    break;
                case "SU":
                    ls_ZusatzText.Add(sEdiZeile[3]);
                    break;
            }
        }

        private void D_TAX(List<string> sEdiZeile)
        {
            // The line rate is the fourth component of element 5; EDIZeile replaces it with the
            // header rate at the next MOA.
            List<string> sv = explode(cES, sEdiZeile[5], cRI);
            deUmsatzsteuersatzD = decimal.Parse(sv[3]);


        }

        private void D_RFF(List<string> sEdiZeile)
        {
            List<string> sv = explode(cES, sEdiZeile[1], cRI);
            // In ABBV or TTDN mode the reference builds m_fkto: level 0 replaces it and level 1
            // appends to it.
            if (bABBV || bTTDN)
            {
                if (iStufe == 0)//0 rechnung 1 auftrag
                {
                    m_fkto = sv[1];
                }
                if (iStufe == 1)
                {
                    m_fkto += sv[1];
                }
            }
            else
            {
                // References are joined with a trailing space each, so values A1 and B2 give "A1
                // B2 ".
                e_referenz = e_referenz + sv[1] + " ";
            }
        }

        private void D_PRI(List<string> sEdiZeile)
        {
            List<string> sv = explode(cES, sEdiZeile[1], cRI);
            // The unit price is the second component of element 1, converted by StringToDecimal.
            e_epreis = StringToDecimal(sv[1]);
        }

        private void D_LOC(List<string> sEdiZeile)
        {
            // A LOC segment is what makes a line item storable: SPEICHERN runs for it at the next
            // LIN or UNS.
            bSpeichern = true;
            List<string> sv = explode(cES, sEdiZeile[2], cRI);
            // When element 2 yields no components, element 3 is used instead.
            if (sv.Count < 1)
            {
                sv = explode(cES, sEdiZeile[3], cRI);
            }
            // The qualifier in element 1 decides which component is the number and which the
            // place: 1 takes the number first and the place third, 15 the reverse, and 5 and 103
            // are ignored.
            switch (sEdiZeile[1])
            {
                case "1":
                    // In both branches the number is taken only when e_zielrufnummer is still
                    // empty, so a second LOC+1 in the same record leaves it unchanged.
                    if (sv[0].Length > 17)
                    {
                        if (e_zielrufnummer.Equals(string.Empty))
                            e_zielrufnummer = sv[0];
                    }
                    else
                    {
                        if (e_zielrufnummer.Equals(string.Empty))
                            e_zielrufnummer += sv[0];
                    }
                    if (sv.Count > 1)
                    {
                        // Three codes get a carrier text; any other code replaces only e_Carrier
                        // and keeps the text already set, by default the one from LIN.
                        switch (sv[1])
                        {
                            case "162":
                                e_Carrier = "162";
                                e_CarrierText = "internationale Vorwahl";
                                break;
                            case "140":
                                e_Carrier = "140";
                                e_CarrierText = "nationale Vorwahl";
                                break;
                            case "160":
                                e_Carrier = "160";
                                e_CarrierText = "Ortsnetzrufnummer";
                                break;
                            default:
                                e_Carrier = sv[1];
                                break;
                        }
                    }
                    // The third component, when present, becomes the destination place under the
                    // same only-while-empty rule.
                    if (sv.Count >= 3)
                    {
                        if (sv[2].Length > 17)
                        {
                            if (e_Zielort.Equals(string.Empty))
                                e_Zielort = sv[2];
                        }
                        else
                        {
                            if (e_Zielort.Equals(string.Empty))
                                e_Zielort += sv[2];
                        }
                    }
                    break;
                case "5":
                    //Quell-Mobilfunknetz egal
                    break;

                case "15":
                    //dp Ziel-Telefonnr
                    if (sv[0].Length > 17)
                    {
                        if (e_Zielort.Equals(string.Empty))
                            e_Zielort = sv[0];
                    }
                    else
                    {
                        if (e_Zielort.Equals(string.Empty))
                            e_Zielort = sv[0];
                    }

                    if (sv.Count >= 3)
                    {
                        if (sv[2].Length > 17)
                        {
                            if (e_zielrufnummer.Equals(string.Empty))
                                e_zielrufnummer = sv[2];
                        }
                        else
                        {
                            if (e_zielrufnummer.Equals(string.Empty))
                                e_zielrufnummer += sv[2];
                        }
                    }
                    break;
                case "103":
                    //dp Tarifbereich egal
                    break;
                default:
                    break;
            }
        }

        private void D_MOA(List<string> sEdiZeile)
        {
            //MOA+38:0.00'
            List<string> sv = explode(cES, sEdiZeile[1], cRI);
            decimal amount;

            //http://msdn.microsoft.com/de-de/library/system.globalization.cultureinfo(VS.80).aspx
            //http://www.iana.org/assignments/lang-tag-apps/Language_tags_template.csv
            //http://tools.ietf.org/rfc/bcp/bcp47.txt
            string sAmount = sv[1].Replace(".", ",");

            // The point is turned into a comma so the de-DE parse reads it as the decimal
            // separator: "12.34" becomes "12,34" and then 12.34.
            amount = System.Convert.ToDecimal(sAmount, System.Globalization.CultureInfo.GetCultureInfo("de-DE"));

            switch (sv[0])
            {
                // Qualifiers 203, 304 and 38 all set the line total, signed with vorzeichen.
                case "203":
                case "304":
                case "38"://give the total amount of the item
                    e_gpreis = amount * vorzeichen;
                    break;

                default:
                    // Other qualifiers starting with "T" are informational: the amount goes into
                    // the unit price without the sign factor and a label is added to the extra
                    // text. An empty qualifier throws at Substring.
                    if (sv[0].Substring(0, 1).Equals("T"))
                    {
                        ls_ZusatzText.Add(" Informationsbetrag");
                        e_epreis = amount;
                    }
                    break;
            }
            if (sv.Count < 2)
            {
                if (sv[3].Equals("9"))
                {
                    e_epreis = e_gpreis;
                    e_gpreis = decimal.Zero;
                }
            }

            bEpSpeichern = true;

        }

        private void D_FTX(List<string> sEdiZeile)
        {
            // Every component of element 3 becomes its own extra-text line.
            List<string> sv = explode(cES, sEdiZeile[3], true, cRI);
            foreach (String z in sv)
            {
                ls_ZusatzText.Add(z);
            }
        }

        private void D_DTM(List<string> sEdiZeile)
        {
            List<string> sv = explode(cES, sEdiZeile[1], cRI);
            DateTime sDatum;
            // The third component is the EDIFACT date format code; 102 reads year, month and day
            // from fixed positions in the second component.
            if (sv[2].Equals("102"))
            {
                // An unparsable year becomes 1990 and an unparsable month or day becomes 1; the
                // initial 2000 is always overwritten.
                int iYear = 2000;
                try
                {
                    iYear = int.Parse(sv[1].Substring(0, 4));
                }
                catch
                {
                    iYear = 1990;
                }
                int iMonth = 1;
                try
                {
                    iMonth = int.Parse(sv[1].Substring(4, 2));
                }
                catch
                {
                    iMonth = 1;
                }
                int iDay = 1;
                try
                {
                    iDay = int.Parse(sv[1].Substring(6, 2));
                }
                catch
                {
                    iDay = 1;
                }
                sDatum = new DateTime(iYear, iMonth, iDay);
            }
            else if (sv[2].Equals("610"))//ABBV-Mobil
            {
                // Format 610 has no day, so the first of the month is used.
                int iYear = 2000;
                try
                {
                    iYear = int.Parse(sv[1].Substring(0, 4));
                }
                catch
                {
                    iYear = 1990;
                }
                int iMonth = 1;
                try
                {
                    iMonth = int.Parse(sv[1].Substring(4, 2));
                }
                catch
                {
                    iMonth = 1;
                }
                int iDay = 1;
                sDatum = new DateTime(iYear, iMonth, iDay);
            }
            else if (sv[2].Equals("203"))
            {
                // Format 203 also reads hour, minute and second at positions 8, 10 and 12; any
                // part that cannot be read becomes 1.
                int iYear = 2000;
                try
                {
                    iYear = int.Parse(sv[1].Substring(0, 4));
                }
                catch
                {
                    iYear = 1990;
                }
                int iMonth = 1;
                try
                {
                    iMonth = int.Parse(sv[1].Substring(4, 2));
                }
                catch
                {
                    iMonth = 1;
                }
                int iDay = 1;
                try
                {
                    iDay = int.Parse(sv[1].Substring(6, 2));
                }
                catch
                {
                    iDay = 1;
                }
                int iHour = 1;
                try
                {
                    iHour = int.Parse(sv[1].Substring(8, 2));
                }
                catch
                {
                    iHour = 1;
                }
                int iMinute = 1;
                try
                {
                    iMinute = int.Parse(sv[1].Substring(10, 2));
                }
                catch
                {
                    iMinute = 1;
                }
                int iSecond = 1;
                try
                {
                    iSecond = int.Parse(sv[1].Substring(12, 2));
                }
                catch
                {
                    iSecond = 1;
                }
                sDatum = new DateTime(iYear, iMonth, iDay, iHour, iMinute, iSecond);

            }
            else if (sv[2].Equals("204"))
            {
                // Format 204 reads hour and minute; the second is always 1.
                int iYear = 2000;
                try
                {
                    iYear = int.Parse(sv[1].Substring(0, 4));
                }
                catch
                {
                    iYear = 1990;
                }
                int iMonth = 1;
                try
                {
                    iMonth = int.Parse(sv[1].Substring(4, 2));
                }
                catch
                {
                    iMonth = 1;
                }
                int iDay = 1;
                try
                {
                    iDay = int.Parse(sv[1].Substring(6, 2));
                }
                catch
                {
                    iDay = 1;
                }
                int iHour = 1;
                try
                {
                    iHour = int.Parse(sv[1].Substring(8, 2));
                }
                catch
                {
                    iHour = 1;
                }
                int iMinute = 1;
                try
                {
                    iMinute = int.Parse(sv[1].Substring(10, 2));
                }
                catch
                {
                    iMinute = 1;
                }
                int iSecond = 1;
                sDatum = new DateTime(iYear, iMonth, iDay, iHour, iMinute, iSecond);

            }
            else
            {
                // An unknown format gets a fixed fallback date and adds a note to sError; the
                // qualifier switch below still runs with that date.
                sDatum = new DateTime(1900, 01, 01);
                sError += "Unbekanntes DatumFormat.";
            }

            // The first component is the date qualifier and decides which record field receives
            // the parsed value.
            switch (sv[0])
            {
                case "7":
                    e_vondate = sDatum;
                    break;
                case "18":
                    e_vondate = sDatum;
                    // Qualifier 18 also flags a first invoice and a change, 36 a final invoice and
                    // a change; these flags are cleared by SPEICHERN.
                    be_erstre = true;
                    be_aenderung = true;
                    break;
                case "36":
                    e_bisdate = sDatum;
                    be_schlussre = true;
                    be_aenderung = true;
                    break;
                // Qualifier 48 holds a duration in seconds in the value component and replaces
                // e_Dauer with minutes rounded to two places, e.g. 125 becomes 2.08; a non-numeric
                // value throws in Convert.ToInt64.
                case "48":
                    if (sv[1] != null)
                        e_Dauer = decimal.Round((decimal)System.Convert.ToInt64(sv[1]) / 60.00m, 2, MidpointRounding.AwayFromZero);
                    break;
                case "126":
                    e_bisdate = sDatum;
                    break;
                case "163":
                    // Start date and time are stored as culture-formatted strings, not as
                    // DateTime.
                    e_Startdatum = sDatum.ToShortDateString();
                    e_Startzeit = sDatum.ToShortTimeString();
                    break;
                case "194":
                    e_vondate = sDatum;
                    break;
                case "206":
                    e_bisdate = sDatum;
                    break;
                case "326":
                    // Qualifier 326 stores the raw value as tariff time, without using the parsed
                    // date.
                    sM_Tarifzeit = sv[1].ToString();
                    break;
                default:
                    break;
            }
        }

        private void D_QTY(List<string> sEdiZeile)
        {
            List<string> sv = explode(cES, sEdiZeile[1], cRI);
            switch (sv[0]) //Schlüssel für Menge
            {
                case "47":
                    // Qualifier 47 reads the count from element 2, not from the component list.
                    e_menge = long.Parse(sEdiZeile[2]);
                    break;
                case "3":
                case "61":
                    bm_aenderung = true;
                    break;
                case "107":
                    // For qualifier 107 the unit code in the third component sets e_meinheit and,
                    // depending on the unit, adds to or replaces e_Dauer or sets e_menge.
                    switch (sv[2])
                    {
                        case "SEC":
                            e_meinheit = "Sek.";
                            // Seconds are added to e_Dauer as minutes rounded to two places, e.g.
                            // 90 adds 1.5; the point becomes a comma because the parse uses de-DE.
                            e_Dauer = e_Dauer + decimal.Round(decimal.Parse(sv[1].Replace(".", ","), System.Globalization.CultureInfo.GetCultureInfo("de-DE")) / 60, 2, MidpointRounding.AwayFromZero);
                            break;
                        case "KBS":
                            e_meinheit = "Kbps";
                            break;
                        case "BYT":
                            e_meinheit = "Byte";
                            e_menge = long.Parse(sv[1]);
                            break;
                        case "SEG":
                            e_meinheit = "Seg.";
                            e_menge = long.Parse(sv[1]);
                            break;
                        case "SEI":
                            e_meinheit = "Seite";
                            e_menge = long.Parse(sv[1]);
                            break;
                        case "KB":
                            e_meinheit = "KByte";
                            // KB, MB, TAK, MBS and BPS replace e_Dauer with the plain value
                            // rounded to two places instead of adding to it.
                            e_Dauer = decimal.Round(decimal.Parse(sv[1].Replace(".", ","), System.Globalization.CultureInfo.GetCultureInfo("de-DE")), 2, MidpointRounding.AwayFromZero);
                            break;
                        case "SMS":
                            e_meinheit = "SMS";
                            e_menge = long.Parse(sv[1]);
                            break;
                        case "MB":
                            e_meinheit = "MByte";
                            e_Dauer = decimal.Round(decimal.Parse(sv[1].Replace(".", ","), System.Globalization.CultureInfo.GetCultureInfo("de-DE")), 2, MidpointRounding.AwayFromZero);
                            break;
                        case "TAK":
                            e_meinheit = "Takte";
                            e_Dauer = decimal.Round(decimal.Parse(sv[1].Replace(".", ","), System.Globalization.CultureInfo.GetCultureInfo("de-DE")), 2, MidpointRounding.AwayFromZero);
                            break;
                        case "ZSK":
                            e_meinheit = "s";
                            e_menge = long.Parse(sv[1]);
                            break;
                        case "MBS":
                            e_meinheit = "Mbps";
                            e_Dauer = decimal.Round(decimal.Parse(sv[1].Replace(".", ","), System.Globalization.CultureInfo.GetCultureInfo("de-DE")), 2, MidpointRounding.AwayFromZero);
                            break;
                        case "EUR":
                            e_meinheit = "euro";
                            e_menge = long.Parse(sv[1]);
                            break;
                        case "MIN":
                            e_meinheit = "MIN";
                            // Minutes are added unchanged, rounded to two places.
                            e_Dauer = e_Dauer + decimal.Round(decimal.Parse(sv[1].Replace(".", ","), System.Globalization.CultureInfo.GetCultureInfo("de-DE")), 2, MidpointRounding.AwayFromZero);
                            break;
                        case "HOU":
                            e_meinheit = "STD";
                            // Hours are added as minutes, e.g. 1.5 adds 90.
                            e_Dauer = e_Dauer + decimal.Round(decimal.Parse(sv[1].Replace(".", ","), System.Globalization.CultureInfo.GetCultureInfo("de-DE")) * 60, 2, MidpointRounding.AwayFromZero);
                            break;
                        case "XXX":
                            e_meinheit = "cent";
                            e_menge = long.Parse(sv[1]);
                            break;
                        case "MMS":
                            e_meinheit = "MMS";
                            e_menge = long.Parse(sv[1]);
                            break;
                        case "GB":
                            e_meinheit = "GByte";
                            // GB replaces e_Dauer with the value times 1000, e.g. 0.25 becomes
                            // 250.
                            e_Dauer = decimal.Round(decimal.Parse(sv[1].Replace(".", ","), System.Globalization.CultureInfo.GetCultureInfo("de-DE")) * 1000, 2, MidpointRounding.AwayFromZero);
                            break;
                        case "MTR":
                            e_meinheit = "m";
                            e_menge = long.Parse(sv[1]);
                            break;
                        case "NDF":
                            e_meinheit = "noMU";
                            e_menge = long.Parse(sv[1]);
                            break;
                        case "KM":
                            e_meinheit = "Km";
                            // KM multiplies the count by 1000; like every e_menge set in this
                            // switch, the step after the switch replaces it.
                            e_menge = long.Parse(sv[1]) * 1000;
                            break;
                        case "EVT":
                            e_meinheit = "Event";
                            e_menge = long.Parse(sv[1]);
                            break;
                        case "BPS":
                            e_meinheit = "bps";
                            e_Dauer = decimal.Round(decimal.Parse(sv[1].Replace(".", ","), System.Globalization.CultureInfo.GetCultureInfo("de-DE")), 2, MidpointRounding.AwayFromZero);
                            break;
                        case "SER":
                            e_meinheit = "servi";
                            e_menge = long.Parse(sv[1]);
                            break;
                        case "PCE":
                            e_meinheit = "STK";
                            break;
                        case "CO":
                            e_meinheit = "STK";
                            break;
                        case "2P":
                            e_meinheit = "KB";
                            break;
                        case "4L":
                            e_meinheit = "MB";
                            break;
                        case "12":
                            e_meinheit = "CEL";
                            break;
                        case "SG":
                            e_meinheit = "SEG";
                            break;
                        case "DAY":
                            e_meinheit = "TAG";
                            break;
                        case "NAR":
                            e_meinheit = "STK";
                            break;
                        case "QA":
                            e_meinheit = "Page";
                            break;
                        default:
                            // Unknown unit codes are stored as they arrive.
                            e_meinheit = sv[2];
                            break;
                    }
                    break;
                default:
                    break;
            }
            try
            {
                // Runs for every QTY qualifier: e_menge ends as the second component read as a
                // whole number, or 0 if that fails, e.g. "12.5" gives 0.
                e_menge = long.Parse(sv[1]);
            }
            catch
            {
                e_menge = 0;
            }
        }

        private void D_PIA(List<string> sEdiZeile)
        {
            // Element 1 must be 1, 3 or 5; any other value calls doError.
            if (!sEdiZeile[1].Equals("1") &&
                !sEdiZeile[1].Equals("3") &&
                !sEdiZeile[1].Equals("5"))
            {
                doError("Fehler! in D_PIA erwarte eine 1 oder 3 oder 5 .");
            }
            List<string> sv = explode(cES, sEdiZeile[2], true, cRI);
            // The third component selects what the first two mean; in the zone cases the second
            // component is appended only when not empty, e.g. 130 with components A and B gives
            // "CIIAB".
            switch (sv[2])
            {
                case "108":
                    //Tarifzeit:Vormittagsgespräch, 50% Vergünstigung.
                    sM_Tarifzeit = sv[0];
                    // Unlike the other zone cases, 108 appends to the existing tariff zone instead
                    // of replacing it.
                    if (!sv[1].Equals(string.Empty))
                    {
                        e_Tarifbereich += sv[1];
                    }
                    break;
                case "130":
                    e_Tarifbereich = "CII" + sv[0];
                    if (!sv[1].Equals(string.Empty))
                    {
                        e_Tarifbereich += sv[1];
                    }
                    break;
                case "126":
                    sM_Tarifzeit = sv[0];
                    break;
                case "103":
                    e_Tarifbereich = sv[0];
                    if (!sv[1].Equals(string.Empty))
                    {
                        e_Tarifbereich += sv[1];
                    }
                    break;
                case "128":
                    e_Tarifbereich = sv[0];
                    if (!sv[1].Equals(string.Empty))
                    {
                        e_Tarifbereich += sv[1];
                    }
                    break;
                case "151":
                    e_Tarifbereich = "E:" + sv[0];
                    if (!sv[1].Equals(string.Empty))
                    {
                        e_Tarifbereich += sv[1];
                    }
                    break;
                default:
                    break;
            }
        }

        private void D_IMD(List<string> sEdiZeile)
        {
            // Element 1 selects the description type: F and C are handled, B only for sVersion
            // "95A", and anything else is ignored.
            switch (sEdiZeile[1])
            {
                case "F":
                    D_IMD_F(sEdiZeile);
                    break;
                case "C":
                    D_IMD_C(sEdiZeile);
                    break;
                case "B":
                    if (sVersion.Equals("95A"))
                    {
                        D_IMD_B(sEdiZeile);
                    }
                    break;
                default:
                    break;
            }
        }

        private void D_IMD_F(List<string> sEdiZeile)
        {
            List<string> sv = explode(cES, sEdiZeile[3], cRI);
            if (sv.Count > 0)
            {
                // z88 and F88 in the first component take the main reference from the fourth
                // component.
                switch (sv[0])
                {
                    case "z88":
                        m_hauptrfn = sv[3];
                        break;
                    case "F88":
                        m_hauptrfn = sv[3];
                        break;
                }
                // At level 0 an item with more than three components sets both the account key and
                // the main reference from the fourth component.
                if (iStufe == 0)
                {
                    if (sv.Count > 3)
                    {
                        m_fkto = sv[3];
                        m_hauptrfn = sv[3];
                    }
                }
                // At level 1 the calling number is the fifth component when present, otherwise the
                // fourth.
                if (iStufe == 1)
                {
                    if (sv.Count > 4)
                    {
                        e_rufnummer = sv[4];
                    }
                    else
                    {
                        e_rufnummer = sv[3];
                    }
                }
                // At level 3 the text is the fourth component, joined with cES and the fifth when
                // there are exactly five; the first such text becomes e_text and later ones go to
                // the extra text.
                if (iStufe == 3)//Daten
                {
                    String vb = sv[3];
                    if (sv.Count == 5)
                    {
                        vb = vb + cES + sv[4];
                    }
                    if (e_text.Equals(string.Empty))
                    {
                        e_text = vb;
                    }
                    else
                    {
                        ls_ZusatzText.Add(vb);
                    }
                }
            }
        }

        private void D_IMD_C(List<string> sEdiZeile)
        {
            List<string> sv = explode(cES, sEdiZeile[3], cRI);
            // Only level 3 with at least four components is used; e_fg_nr is first set from the
            // fourth component, and the second component then decides how it is used.
            if (iStufe == 3)
            {
                if (sv.Count >= 4)
                {
                    e_fg_nr = sv[3];
                    switch (sv[1])
                    {
                        case "001":
                            // For 001 with 212 in the third component the fourth is kept as e_pf;
                            // otherwise the fifth component replaces e_fg_nr, which needs at least
                            // five components.
                            if (sv[2].Equals("212"))
                            {
                                e_pf = sv[3];
                            }
                            else
                            {
                                e_fg_nr = sv[4];
                            }
                            break;
                        case "003":
                            // 003 sets the tariff zone key from the first component and its text
                            // from the fourth.
                            e_Tarifbereich = sv[0];
                            e_TarifbereichText = sv[3];
                            break;
                        case "011":
                            // 011 and BC3 move the text into e_text and clear e_fg_nr, while NE1
                            // keeps the marker NE1 in e_fg_nr.
                            e_text = e_fg_nr;
                            e_fg_nr = string.Empty;
                            break;
                        case "NE1":
                            e_text = e_fg_nr;
                            e_fg_nr = "NE1";
                            break;
                        case "88":
                            // 88 adds the fourth and fifth components as extra text, so it needs
                            // at least five components.
                            ls_ZusatzText.Add(sv[3]);
                            ls_ZusatzText.Add(sv[4]);
                            break;
                        case "BC3":
                            e_text = e_fg_nr;
                            e_fg_nr = string.Empty;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private void D_IMD_B(List<string> sEdiZeile)
        {
            // Element 2 becomes e_fg_nr and element 3 the item text.
            e_fg_nr = sEdiZeile[2];
            e_text = sEdiZeile[3];
        }

        private void D_LIN(List<string> sEdiZeile)//line item
        {
            String zeilenNr = sEdiZeile[1];
            {
                // Every line item starts with the fixed default carrier, which D_LOC may replace.
                e_Carrier = "1072";
                e_CarrierText = "Vodafone  GmbH";
            }

            // When reached through EDIZeile the pending record was already written and bSpeichern
            // cleared, so this write happens only if the flag is still set.
            if (bSpeichern)// schreiben
            {
                SPEICHERN();
            }
            bSpeichern = false;
        }

        private void H_LIN(List<string> sEdiZeile)//line item
        {
            e_Carrier = "1072";
            e_CarrierText = "Vodafone  GmbH";
            // m_rfn becomes "MMO" at the first line item, replacing any value set by BGM 130.
            m_rfn = "MMO";
        }

        private void H_CUX(List<string> sEdiZeile)
        {
            List<string> sv = explode(cES, sEdiZeile[1], cRI);
            // The currency is the second component of element 1 and goes into WAEHRUNG of every
            // EVN row.
            m_waehrung =sv[1];
        }


        private void H_COM(List<string> sEdiZeile)
        {
            List<string> sv = explode(cES, sEdiZeile[1], cRI);
            // The qualifier is the second component and the value the first; phone and fax numbers
            // are also added to the extra text with a "T:" or "F:" prefix.
            switch (sv[1])
            {
                case "TE":
                    sTelefon = sv[0];
                    ls_ZusatzText.Add("T:" + sv[0]);
                    break;
                case "FX":
                    sFax = sv[0];
                    ls_ZusatzText.Add("F:" + sv[0]);
                    break;
                case "EM":
                    sMail = sv[0];
                    break;
                case "AH":
                    sInternet = sv[0];
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Telefon, Servicetelefon, Hotline z.B. von beenden der Dienste, usw.
        /// </summary>
        /// <param name="sEdiZeile"></param>
        private void H_CTA(List<string> sEdiZeile)//contact information
        {
            // Element 1 selects a label that is added to the extra text; unknown codes add
            // nothing.
            switch (sEdiZeile[1])
            {
                case "IC":
                    ls_ZusatzText.Add("Informationskontakt");
                    break;
                case "VN":
                    ls_ZusatzText.Add("Vanity Number");
                    break;
                case "TK":
                    ls_ZusatzText.Add("Technischer Kundenservice");
                    break;
                case "TV":
                    ls_ZusatzText.Add("Technischer Kundenservice / Vanity Number ");
                    break;
                default:
                    break;
            }
        }

        private void H_NAD(List<string> sEdiZeile)//name and adress
        {
            List<string> sv;
            List<string> cols = new List<string>();
            List<object> vals = new List<object>();
            // A four-element NAD carries the whole address in element 3: name first, street fourth
            // and postal code with town fifth.
            if (sEdiZeile.Count == 4)
            {
                sv = explode(cES, sEdiZeile[3], true, cRI);
                cols.Add("VC_NAME");
                vals.Add(sv[0]);
                if (sv.Count > 3)
                {
                    if (!sEdiZeile[3].Equals(string.Empty))
                    {
                        cols.Add("VC_STRASSE");
                        vals.Add(sv[3]);
                    }
                }
                if (sv.Count > 4)
                {
                    cols.Add("VC_PLZ");
                    // Postal code and town are split after the last digit: "12345 Town" gives
                    // "12345" and "Town"; with no digit the code is empty and the whole text
                    // becomes the town.
                    vals.Add(sv[4].Substring(0, sv[4].LastIndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) + 1));
                    cols.Add("VC_ORT");
                    vals.Add(sv[4].Substring(sv[4].LastIndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) + 1).TrimStart());
                }
            }
            // Longer NADs use separate elements: name from elements 3 and 4 joined, street or post
            // box from 5, town from 6, extra name text from 7, postal code and country from 8 and
            // 9 cut to 10 characters.
            if (sEdiZeile.Count > 4)
            {
                if (!sEdiZeile[3].Equals(string.Empty))
                {
                    cols.Add("VC_NAME");
                    vals.Add(sEdiZeile[3] + sEdiZeile[4]);
                }
            }
            if (sEdiZeile.Count > 5)
            {
                if (!sEdiZeile[5].Equals(string.Empty))
                {
                    // An element 5 longer than six characters is stored as VC_POSTFACH, otherwise
                    // as VC_STRASSE.
                    if (sEdiZeile[5].Length > 6)
                        cols.Add("VC_POSTFACH");
                    else
                        cols.Add("VC_STRASSE");

                    vals.Add(sEdiZeile[5]);
                }
            }
            if (sEdiZeile.Count > 6)
            {
                if (!sEdiZeile[6].Equals(string.Empty))
                {
                    cols.Add("VC_ORT");
                    vals.Add(sEdiZeile[6]);
                }
            }
            if (sEdiZeile.Count > 7)
            {
                if (!sEdiZeile[7].Equals(string.Empty))
                {
                    // Appended only when VC_NAME was added earlier.
                    if (cols.IndexOf("VC_NAME") >= 0)
                        vals[cols.IndexOf("VC_NAME")] = vals[cols.IndexOf("VC_NAME")] + sEdiZeile[7];
                }
            }
            if (sEdiZeile.Count > 8)
            {
                if (!sEdiZeile[8].Equals(string.Empty))
                {
                    cols.Add("VC_PLZ");
                    vals.Add(VariablerSubString(sEdiZeile[8], 0, 10));
                }
            }
            if (sEdiZeile.Count > 9)
            {
                if (!sEdiZeile[9].Equals(string.Empty))
                {
                    cols.Add("CH_LAND");
                    vals.Add(VariablerSubString(sEdiZeile[9], 0, 10));
                }
            }
            // All four address IDs return to 0 on every header NAD, whatever its party qualifier.
            lon_Adress_SE_ID = 0;
            lon_Adress_BY_ID = 0;
            lon_Adress_IV_ID = 0;
            lon_Adress_PK_ID = 0;

            switch (sEdiZeile[1])
            {
                case "IV":
                    // Only the IV party changes a field here: its element 2 becomes the customer
                    // number.
                    m_kundennr = sEdiZeile[2];
                    break;
                default:
                    break;
            }

            // && binds tighter than ||, so this reads bABBV || (bELSY && m_bkto is all zeros): in
            // ABBV mode m_bkto is always replaced by the customer number.
            if (bABBV||bELSY && m_bkto.Equals("0000000000"))
            {
                m_bkto=m_kundennr;
            }
        }

        private void H_RFF(List<string> sEdiZeile)//reference
        {
            List<string> sv = explode(cES, sEdiZeile[1], cRI);
            switch (sv[0])
            {
                case "ADE":
                    // ADE sets the booking account and, only if the account key is still empty,
                    // the key becomes that account plus " B", e.g. "1234" gives "1234 B".
                    m_bkto = sv[1];
                    if (m_fkto.Equals(string.Empty))
                    {
                        m_fkto = m_bkto + " B";
                    }
                    break;
                case "IT"://Teilnehmerbezug = Kundennummer mobil
                    m_kundennr = sv[1];
                    break;
                case "IV"://Invoice number //Rechnungsnummer!
                    m_renu = sv[1];
                    rff_RENU = sv[1];//NU für Abfragen ABBV
                    break;
                case "CN": //Referenz Gutschrift für diese Rechnung (EMMs)
                    m_HrffCN = sv[1];
                    break;
                case "RB": //Referenz Rechnung für diese Gutschrift (EMMs)
                    m_HrffRB = sv[1];
                    break;
                case "AGB":
                    m_HrffAGB = sv[1];
                    break;
                case "AKI":
                    m_HrffAKI = sv[1];
                    break;
                case "ABO":
                    m_HrffABO = sv[1];
                    break;
                case "AGT":
                    m_HrffAGT = sv[1];
                    break;
                case "SZ":
                    m_HrffSZ = sv[1];
                    break;
                case "ABU":
                    m_HrffABU = sv[1];
                    break;
                case "ACF":
                    m_HrffACF = sv[1];
                    break;
            }
        }


        private void H_DTM(List<string> sEdiZeile)//date/time/period
        {
            List<string> sv = explode(cES, sEdiZeile[1], cRI);
            DateTime sDatum;
            // Header dates accept only formats 102 and 610, with the same fallbacks as D_DTM;
            // anything else gets a fixed date and a note in sError.
            if (sv[2].Equals("102"))
            {
                int iYear = 2000;
                try
                {
                    iYear = int.Parse(sv[1].Substring(0, 4));
                }
                catch
                {
                    iYear = 1990;
                }
                int iMonth = 1;
                try
                {
                    iMonth = int.Parse(sv[1].Substring(4, 2));
                }
                catch
                {
                    iMonth = 1;
                }
                int iDay = 1;
                try
                {
                    iDay = int.Parse(sv[1].Substring(6, 2));
                }
                catch
                {
                    iDay = 1;
                }
                sDatum = new DateTime(iYear, iMonth, iDay);
            }
            else if (sv[2].Equals("610"))
            {
                int iYear = 2000;
                try
                {
                    iYear = int.Parse(sv[1].Substring(0, 4));
                }
                catch
                {
                    iYear = 1990;
                }
                int iMonth = 1;
                try
                {
                    iMonth = int.Parse(sv[1].Substring(4, 2));
                }
                catch
                {
                    iMonth = 1;
                }
                int iDay = 1;
                sDatum = new DateTime(iYear, iMonth, iDay);
            }
            else
            {
                sDatum = new DateTime(1900, 01, 01);
                sError += "Unbekanntes DatumFormat.";
            }

            switch (sv[0])
            {   // http://www.edifact.de/unece/codes/cl2005a/cl_2379.data
                case "3":
                    m_datum = sDatum;
                    sM_Datum = "Rechnungsdatum:          " + sDatum.ToShortDateString();
                    // With bRzD_MMO set, billing year and month come from the invoice date;
                    // otherwise DTM 51 or 263 supplies them. The cast throws if the setting is not
                    // a bool.
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bRzD_MMO))
                    {
                        sm_RechJahr = sv[1].Substring(0, 4);
                        sm_RechMonat = sv[1].Substring(4, 2);
                    }
                    break;
                case "51"://Period covered by the cost report
                    m_vondate = sDatum;

                    if (!(bool)GL_Config.getVCWert(enum_GLConfig.bRzD_MMO))
                    {
                        sm_RechJahr = sv[1].Substring(0, 4);
                        sm_RechMonat = sv[1].Substring(4, 2);
                    }
                    sM_VonDate = "Abrechnungszeitraum vom: " + sDatum.ToShortDateString();
                    break;
                case "52":
                    m_bisdate = sDatum;
                    sM_BisDate = "Rechnungsdatum:          " + sDatum.ToShortDateString();
                    break;
                case "263":
                    m_vondate = sDatum;

                    if (!(bool)GL_Config.getVCWert(enum_GLConfig.bRzD_MMO))
                    {
                        sm_RechJahr = sv[1].Substring(0, 4);
                        sm_RechMonat = sv[1].Substring(4, 2);
                    }
                    // For 263 the label uses the first six characters of the raw value, not the
                    // parsed date.
                    sM_VonDate = "Abrechnungszeitraum:     " + sv[1].Substring(0, 6);
                    break;
                default:
                    break;
            }
            // Every header DTM, whatever its qualifier, is compared with
            // GLCode.KON_MMO.getZeitraum(); a later date sets the target name to the original name
            // plus ".ootp", removes the file from the list and sets bStoppen.
            if (sDatum > GLCode.KON_MMO.getZeitraum())
            {
                oLogDatei.Log("Ihre Mietzeit ist ausgelaufen!" + System.Environment.NewLine +
                    " Datei Wird nicht weiter bearbeitet." + sEdiZeile[1] +
                    " Sie wurde nach:" + sDatei_Orginal + ".ootp Umbenannt.");
                sDatei_Fertig_XYZFehler = sDatei_Orginal + ".ootp";
                DeleteCurrentFileFromTheFileList();
                bStoppen = true;
            }
        }

        private void H_BGM(List<string> sEdiZeile)//beginning of message
        {
            switch (sEdiZeile[1])
            {
                case "380"://commercial invoice
                case "381"://Credit Note
                case "326"://partial invoice
                case "383"://debit note (interest)
                case "385"://In Ausnahmefällen wird das EMO AMO QUE NET (Quelle) verwendet
                case "84":
                    {
                        // BGM codes 380, 381, 326, 383, 385 and 84 mark the file as an invoice
                        // rather than a call list; it is renamed to ".MMO" with its last extension
                        // cut off, removed from the file list and processing stops.
                        oLogDatei.Log("Datei ist eine EDI-Rechnung" + sEdiZeile[1] + " Sie wurde nach:" + sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".MMOUmbenannt.");
                        sDatei_Fertig_XYZFehler = sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".MMO";
                        DeleteCurrentFileFromTheFileList();
                        bStoppen = true;
                        break;
                    }
                case "130"://Datenverarbeitungsstelle
                    // Code 130 takes the sender key from UNB as m_rfn and the raw element 2 as
                    // calling number.
                    m_rfn = h_rfn;
                    // A slash after the first character splits element 2: the left part gets five
                    // zeros appended and is cut to 12 minus the right part's length before the
                    // right part is added, so for "1234567/89" the left text "123456700000" is cut
                    // to 10 characters before "89" follows.
                    if (sEdiZeile[2].IndexOf("/") > 0)
                    {
                        string lbst1 = sEdiZeile[2].Substring(0, sEdiZeile[2].IndexOf("/"));
                        string lbst2 = sEdiZeile[2].Substring(sEdiZeile[2].IndexOf("/") + 1);
                        m_fkto = VariablerSubString(lbst1 + "00000", 0, 12 - lbst2.Length) + lbst2;
                    }
                    e_rufnummer = sEdiZeile[2];
                    break;
                default:
                    // Other document codes append six spaces to sM_renu.
                    sM_renu += "      ";
                    break;
            }

            // Unless sVersion is "99B", m_bkto becomes the invoice number; this runs after every
            // BGM, including the codes that stop processing.
            if (!sVersion.Equals("99B"))
            {
                m_bkto = m_renu;
            }
        }

        //zeile UNH+1HKD026DF31311+INVOIC:D:95B:UN:543399R'
        private void H_UNH(List<string> sEdiZeile)//message header
        {
            String unhNr = sEdiZeile[1];
            // Only the first twelve characters of element 2 are compared, so INVOIC:D:95B followed
            // by any further codes is accepted; an element shorter than twelve characters throws.
            if (sEdiZeile[2].Substring(0, 12).Equals("INVOIC:D:95B"))
            {
                sVersion = "95B";
            }
            else
            {
                oLogDatei.Log(" Fehler! Unbekanntes Invoic " + sEdiZeile[2] + " im UNH-Segment (Message Header)." + System.Environment.NewLine);
                sError += " Fehler! Unbekanntes Invoic " + sEdiZeile[2] + " im UNH-Segment (Message Header)." + System.Environment.NewLine;
                sVersion = string.Empty;
            }

            if (sEdiZeile.Count > 4)
            {
                if (!sEdiZeile[4].Equals(string.Empty))
                {
                    List<string> sv = explode(cES, sEdiZeile[4], true, cRI);
                    SequenceOfTransfers = sv[0];
                    if (sv.Count >= 2)
                    {
                        FirstAndLastTransfer = sv[1];
                    }
                }
                // SequenceOfTransfers is a field, so a later UNH without a transfer element passes
                // the previous sequence again; long.Parse throws on a non-numeric sequence, and
                // FirstAndLastTransfer may stay null.
                if (SequenceOfTransfers != null)
                {
                    UpdateCurrentFileFromTheFileList(long.Parse(SequenceOfTransfers), FirstAndLastTransfer);
                }

                oLogDatei.Log("Status bei Transfer: " + FirstAndLastTransfer + "|" + SequenceOfTransfers, enum_State_LOG.Detail);
            }

            if (sVersion.Equals("99B") || sVersion.Equals("95B"))
            {
                sUNH = "TELIS                                                                                               " + DateTime.Now.ToShortDateString() + System.Environment.NewLine;
                // Names under 60 characters share the line with the message type; longer ones go
                // on a line of their own.
                if (sDatei_Orginal.Length < 60)
                {
                    sUNH += sEdiZeile[2] + " Edifact-Einzelverbindung in Datei " + sDatei_Orginal + System.Environment.NewLine;
                }
                else
                {
                    sUNH += sEdiZeile[2] + " Edifact-Einzelverbindung in Datei " + System.Environment.NewLine;
                    sUNH += sDatei_Orginal + System.Environment.NewLine;
                }

                sUNH += "--------------------------------------------------------------------------------------------------------------" + System.Environment.NewLine;
            }
        }

        private void H_UNB(List<string> sEdiZeile)//interchange header
        {
            // Element 1 must be exactly "UNOB:2"; otherwise the problem is logged and doError is
            // called.
            if (sEdiZeile[1] != "UNOB:2")
            {
                oLogDatei.Log("Falscher SYNTAX IDENTIFIER" + System.Environment.NewLine);
                doError("Falscher SYNTAX IDENTIFIER");
            }
            // The sender key is element 2 from its sixth character on; the two listed sender codes
            // map to "MMO", any other is logged and cut to three characters, and an element
            // shorter than five characters throws at Substring.
            h_rfn = sEdiZeile[2].Substring(5);
            if (sEdiZeile[2].Equals("VODAFONE-EDI"))
            {
                h_rfn = "MMO";
            }
            else if (sEdiZeile[2].Equals("MDVEDI"))
            {
                h_rfn = "MMO";
            }
            else
            {
                oLogDatei.Log("Interchange Sender Code ist Unbekannt!" + h_rfn + System.Environment.NewLine);
                sError = "Interchange Sender Code ist Unbekannt!" + h_rfn + System.Environment.NewLine;
                h_rfn = VariablerSubString(h_rfn, 0, 3);
            }

            // Element 3 of UNB is kept in m_feld2.
            m_feld2 = sEdiZeile[3];

            List<string> sv = explode(cES, sEdiZeile[4], cRI);
            string n_flag1 = sEdiZeile[0];
            string n_flag2 = sEdiZeile[1];
            string n_feld5 = sEdiZeile[5];
        }


        /// <summary>
        /// The file counts as complete when an interchange trailer UNZ has been read for its UNH
        /// messages; a file with neither also counts as complete.
        /// </summary>
        public bool isVollstaendig()
        {
            // Two messages with one trailer give true (2 >= 1), no messages and no trailers give
            // true (0 == 0), and one message with two trailers gives false.
            if ((iUNZ > 0 && iUNH >= iUNZ) || iUNH == iUNZ)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Read by SPEICHERN for credit notes (m_rfn "383"): 0 drops them, 1 moves the line total
        /// into the unit price, and any other value stores them unchanged.
        /// </summary>
        public int iAPPGL_SystemiSRA { get; set; }
    }
}
