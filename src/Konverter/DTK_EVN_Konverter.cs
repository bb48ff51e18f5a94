/*
 * Reads an EDIFACT INVOIC interchange of itemized connection records and turns each record into an
 * EVN row, plus lookup rows for the sender, tariff time, tariff area and carrier. The constructors
 * that take a file run Initaliesiere, which creates the shared Comand and opens its connection,
 * and then doWork, which calls Start and later closes that connection. EDIZeile receives one
 * segment at a time as a token list and routes it by the flags bKopf, bDaten and bFuss to H_, D_
 * or S_ handlers, which fill the many fields kept between calls. A level-3 LIN marks a pending
 * record, and SPEICHERN writes it when the next LIN or UNS arrives. With bo_Nutze_MS_DB, Comand
 * gathers rows in its DataSet, and DS_SPEICHERN bulk-copies them to SQL Server afterwards.
 */
using Brivevik.TELIS.DB.DP.pFB;
using Brivevik.TELIS.GL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using TEL_Konverter.DB;

namespace Brivevik.TELIS.Konverter
{
    public class DTK_EVN_Konverter : Brivevik.TELIS.Konverter.Konverter
    {
        
        public string str_Konverterversion = "8.1.1.3";
        public DateTime TS_Konverterstand = new DateTime(2024, 2, 8, 11, 0, 0);

        public string str_EdifactVersion = "Dokument-Version: 1.17";

        /// <summary>
        /// Holds the second element of the most recent UNH. EDIZeile sets it before the bIAR check,
        /// so it is also set for a message that is otherwise skipped.
        /// </summary>
        public string sZeileUNH;
        /// <summary>
        /// Error text for the current file. An ERROR segment replaces it; H_DTM, H_BGM, H_UNH and
        /// H_UNB append to it.
        /// </summary>
        public string sError;

        /// <summary>
        /// While true, EDIZeile ignores every segment up to and including the next UNT, and that
        /// UNT clears it. doWork and initKonverter set it to false.
        /// </summary>
        protected bool bIAR;

        /// <summary>
        /// These flags switch alternative branches: D_RFF builds m_fkto from references instead of
        /// collecting e_referenz, SPEICHERN derives m_rechendate, and H_NAD may copy the customer
        /// number into m_bkto. This class assigns them only here.
        /// </summary>
        protected bool bABBV = false;
        protected bool bELSY = false;
        protected bool bTTDN = false;

        /// <summary>
        /// Set by H_UNH to "99B", "95A" or empty, from the INVOIC directory in the message header.
        /// IMD B handling, the LIN level-0 account, NAD II as sender and the m_bkto overwrite in
        /// H_BGM depend on it.
        /// </summary>
        protected string sVersion = string.Empty;

        /// <summary>
        /// Sender code from UNB. It becomes CH_RFN of the RECH_JJJJ_EDI_RFN row, and a BGM 130
        /// copies it into m_rfn.
        /// </summary>
        protected string h_rfn;
        /// <summary>
        /// UNH and UNZ counts over the whole file; isVollstaendig compares them. They are reset in
        /// doWork and initKonverter.
        /// </summary>
        public int iUNH;
        public int iUNZ;
        protected string sUNH = string.Empty;
        protected bool bsofortgut = false;
        protected string sH_FTX = string.Empty;

        /// <summary>
        /// Header reference values, one field per RFF qualifier handled in H_RFF. A later RFF with
        /// the same qualifier overwrites the earlier value.
        /// </summary>
        protected string m_HrffFC = string.Empty;
        protected string m_HrffVA = string.Empty;
        protected string m_HrffAHO = string.Empty;
        protected string m_HrffALV = string.Empty;
        protected string m_HrffXA = string.Empty;
        protected string m_HrffAHL = string.Empty;
        protected string m_HrffAHM = string.Empty;
        protected string rff_RENU = string.Empty;
        protected string m_HrffZZZ = string.Empty;

        /// <summary>
        /// Parse state for EDIZeile; at most one of the three is true. It starts in the header,
        /// switches to data at the first LIN, to the footer at UNS, and back to the header at UNT.
        /// </summary>
        protected bool bKopf;
        protected bool bDaten;
        protected bool bFuss;

        /// <summary>
        /// Text of the fifth UNB element before its first slash.
        /// </summary>
        protected string sKennung;

        /// <summary>
        /// Each ls_Adress_ list keeps the raw NAD token list for one party, and the matching _ID
        /// keeps the row id returned for its DATEN_ADRESSE row. The SE and PK ids are later written
        /// into the RFN row, and they stay 0 when no such NAD was read.
        /// </summary>
        protected List<string> ls_Adress_SE = null;
        protected long lon_Adress_SE_ID;
        protected List<string> ls_Adress_BY = null;
        protected long lon_Adress_BY_ID;
        protected List<string> ls_Adress_IV = null;
        protected long lon_Adress_IV_ID;
        protected List<string> ls_Adress_PK = null;
        protected long lon_Adress_PK_ID;

        protected List<string> ls_Bank_SE = null;
        protected List<string> ls_Bank_SEBK = null;
        protected List<string> ls_Bank_IV = null;
        protected List<string> ls_Bank_IVBK = null;

        /// <summary>
        /// Contact values from header COM segments, chosen by the qualifier in the second
        /// component.
        /// </summary>
        protected string sTelefon;
        protected string sFax;
        protected string sMail;
        protected string sInternet;

        /// <summary>
        /// Level taken from the last component of the last LIN element. It decides what IMD F and
        /// D_RFF fill. Level 3 marks a record to be saved.
        /// </summary>
        protected int iStufe = 0;
        protected bool brechnung = true;

        /// <summary>
        /// Sign factor multiplied into MOA amounts. Nothing in this class changes its initial 1, so
        /// amounts keep the sign they have in the file.
        /// </summary>
        protected int vorzeichen = 1;

        protected string datt = string.Empty;
        /// <summary>
        /// Set by a level-3 LIN. The next LIN or UNS in the data section saves the pending record
        /// through SPEICHERN and clears the flag.
        /// </summary>
        protected bool bSpeichern = false;
        protected bool bEpSpeichern = false;

        /// <summary>
        /// Account value stored as FKTO. It is set by header RFF ADE, by a level-0 LIN or IMD F,
        /// and by D_RFF when bABBV or bTTDN is set.
        /// </summary>
        protected string m_fkto = string.Empty;
        protected string m_kundennr = string.Empty;
        protected string m_bkto = string.Empty;
        protected string m_KST = string.Empty;
        protected string m_feld2 = string.Empty;
        protected string m_feld3 = string.Empty;
        protected string m_feld4 = string.Empty;
        protected string m_feld5 = string.Empty;
        /// <summary>
        /// VAT rate from the header TAX 9 VAT segment. EDIZeile copies it into deUmsatzsteuersatzD
        /// before each data MOA, and D_TAX can override that detail rate.
        /// </summary>
        protected decimal deUmsatzsteuersatzH;
        protected decimal deUmsatzsteuersatzD;
        protected decimal deUmsatzsteuerDritte;
        protected bool bm_erstre = false;
        protected bool bm_schlussre = false;
        protected bool bm_aenderung = false;
        protected string m_rechendate = string.Empty;
        /// <summary>
        /// Billing year and month as text from the header DTM. The config flag bRzD decides whether
        /// they come from the invoice date (3) or from the period start (167, 263). SPEICHERN
        /// stores them and passes them to SetzeINFOTabellen.
        /// </summary>
        protected string sm_RechJahr;
        protected string sm_RechMonat;

        protected string m_rfn = string.Empty;
        protected decimal         m_RatenBestand = 0.00M;
        protected decimal         m_RatenNeu = 0.00M;
        protected decimal         m_mpay = 0.00M;
        protected decimal         m_fix = 0.00M;
        protected decimal         m_var = 0.00M;
        protected decimal         m_ein = 0.00M;
        protected decimal         m_fremd = 0.00M;
        protected decimal         m_rabatt = 0.00M;
        protected decimal m_gutschrift = 0.00M;
        protected decimal         m_netto = 0.00M;
        protected decimal         m_ustpfl = 0.00M;
        protected decimal         m_ustfix = 0.00M;
        protected decimal         m_ustvar = 0.00M;
        protected decimal         m_ustein = 0.00M;
        protected decimal         m_ustfremd = 0.00M;
        protected decimal         m_ustrabatt = 0.00M;
        protected decimal         m_ustgutschr = 0.00M;
        protected decimal         m_ust = 0.00M;
        protected decimal         m_brutto = 0.00M;
        protected decimal         m_uebertrag = 0.00M;
        protected decimal         m_gesamt = 0.00M;
        /// <summary>
        /// Invoice-level dates from H_DTM, with matching display strings in the sM_ fields below.
        /// </summary>
        protected DateTime?       m_datum = null;
        protected DateTime?       m_vondate = null;
        protected DateTime?       m_bisdate = null;
        protected DateTime?       m_zdatum = null;
        protected string sM_Datum;
        protected string sM_VonDate;
        protected string sM_BisDate;
        protected string sM_zDatum;
        protected string sM_Faellig;
        protected string sM_Tarifzeit = string.Empty;
        protected string m_waehrung = string.Empty;
        protected string         m_renu = string.Empty;
        protected string         sM_renu = string.Empty;
        protected string         m_hauptrfn = string.Empty;
        protected DateTime?       m_faellig = null;
        protected string         m_zahlart = string.Empty;

        /// <summary>
        /// Fields of the record being built. After a save, SPEICHERN clears only some of them, so
        /// values such as e_rufnummer, e_Startdatum, e_menge and the tariff fields carry over to
        /// the next record unless a segment overwrites them.
        /// </summary>
        protected DateTime?       e_vondate = null;
        protected DateTime?       e_bisdate = null;
        protected bool        be_erstre = false;
        protected bool        be_schlussre = false;
        protected bool be_aenderung = false;
        /// <summary>
        /// Duration in minutes with two decimals, from a DTM 48 given in seconds.
        /// </summary>
        protected decimal e_Dauer = 0.00M;
        protected string e_fg_nr = string.Empty;
        protected long         e_verbindung = 0;
        protected long         e_menge = 0;
        protected string         e_text = string.Empty;
        protected decimal e_epreis = 0.00M;
        protected decimal e_gpreis = 0.00M;
        protected string         e_pf = string.Empty;
        protected int          ie_ggruppe = 0;
        /// <summary>
        /// Collects extra text lines from IMD, FTX, NAD and MOA handlers. This class only adds to
        /// it, so it grows over the whole file.
        /// </summary>
        protected List<string> ls_ZusatzText = new List<string>();
        protected string         e_meinheit = string.Empty;
        protected string         e_rufnummer = string.Empty;
        protected string         e_startrufnummer = string.Empty;
        protected string         e_zielrufnummer = string.Empty;
        protected string         e_Zielort = string.Empty;
        protected string         e_Startzeit = string.Empty;
        protected string         e_Startdatum = string.Empty;
        protected string         e_referenz = string.Empty;
        /// <summary>
        /// Range unit and bounds from the last RNG segment.
        /// </summary>
        protected string         r_einh = string.Empty;
        protected string         r_von = string.Empty;
        protected string         r_bis = string.Empty;
        /// <summary>
        /// Percentage from the last PCD segment. A rebate MOA 25 puts it into its text and sets it
        /// back to "0".
        /// </summary>
        protected string         r_proz = "0";
        /// <summary>
        /// Tariff area code and text from an IMD C whose second component is 003. SPEICHERN looks
        /// them up in EVN_TBEREICH.
        /// </summary>
        protected string         e_Tarifberiech = string.Empty;
        protected string         e_TarifberiechText = string.Empty;
        /// <summary>
        /// EDIS folder plus the original file name up to and including its last dot; doWork builds
        /// it.
        /// </summary>
        protected string         sEDIDatei;

        //####################################################################################################################
        Brivevik.TELIS.DB.DP.pFB.cmd_BASIS Comand;
        /// <summary>
        /// Comand, created in Initaliesiere, carries every lookup, insert and the connection.
        /// ds_Ziel exposes its DataSet, which DS_SPEICHERN walks when rows are gathered there
        /// instead of written directly.
        /// </summary>
        public DataSet ds_Ziel { get { return Comand.ds; } }

        public DateTime dt_Startzeit { get; set; }
        public DateTime dt_Endzeit { get; set; }
        /// <summary>
        /// Row ids from the latest SPEICHERN call, which the later inserts of that same call use as
        /// foreign keys.
        /// </summary>
        private long lon_ID_EVN = 0;
        private long lon_ID_RFN = 0;
        private long lon_ID_EVN_TARIFZEIT = 0;
        private long lon_ID_EVN_TARIFBEREICH = 0;
        private long lon_ID_EVN_CARRIER = 0;

        /// <summary>
        /// Chooses the connection kind and, in Initaliesiere, whether Comand writes to its DataSet
        /// instead of the database.
        /// </summary>
        public bool bo_Nutze_MS_DB { get; set; }

        /// <summary>
        /// When true, doWork reports the end in a message box; when false, on the console. Only the
        /// six-argument constructor sets it.
        /// </summary>
        bool _bSichtbar = false;
        //####################################################################################################################


        public DTK_EVN_Konverter(string _sDatei, bool bo_Nutze_MS_DB) : base(new GL_Connection(bo_Nutze_MS_DB).Connection, "EVA", bo_Nutze_MS_DB, new KonvertierungsWeg())
        {
            // The whole conversion of _sDatei happens inside this constructor. The paths are all
            // ".", and the object is finished when the constructor returns.
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            str_DateiEndungKonvertiert = "Z";

            // Here Initaliesiere runs before doWork, as in the other constructor that converts
            // a file.
            Initaliesiere(".", ".", ".", new GL_Connection(this.bo_Nutze_MS_DB).Connection);

            doWork(_sDatei);
        }


        /// <summary>
        /// Only prepares paths, Comand and the log object; no file is converted. Conversion has to
        /// start from outside, for example through the base class.
        /// </summary>
        public DTK_EVN_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, System.Data.Common.DbConnection Con, bool bo_Nutze_MS_DB) : base(Con, "EVA", bo_Nutze_MS_DB, new KonvertierungsWeg())
        { 
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            str_DateiEndungKonvertiert = "Z";

            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con); 
        }

        /// <summary>
        /// _bSichtbar is set before doWork because doWork reads it at the end. The ELFE path is
        /// fixed to ".".
        /// </summary>
        public DTK_EVN_Konverter(string _sDatei, string strPfad_EDIS, string strPfad_LOGS, System.Data.Common.DbConnection Con, bool bSichtbar, bool bo_Nutze_MS_DB) : base(Con, "EVA", bo_Nutze_MS_DB, new KonvertierungsWeg())
        { 
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(".", strPfad_EDIS, strPfad_LOGS, Con);
            _bSichtbar = bSichtbar;
            str_DateiEndungKonvertiert = "Z";

            doWork(_sDatei);
        }

        /// <summary>
        /// Stores the three paths, sets the input file pattern, creates Comand and opens its
        /// connection. An exception while creating or opening is written to the console and not
        /// rethrown, and oDB_LOG is created afterwards in every case.
        /// </summary>
        protected void Initaliesiere(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, System.Data.Common.DbConnection Con)
        {
            this.strPfad_ELFE  = strPfad_ELFE;
            this.strPfad_EDIS  = strPfad_EDIS;
            this.strPfad_LOGS  = strPfad_LOGS;
            this.strPfad_ELFE  = strPfad_ELFE;
            this.strPfad_EDIS  = strPfad_EDIS;
            this.strPfad_LOGS  = strPfad_LOGS;
            str_DateiEndungVorKonvertieren = "*.V0?";
            try
            {
                Comand = new Brivevik.TELIS.DB.DP.pFB.cmd_BASIS(Con, bo_Nutze_MS_DB);
                // With bo_Nutze_MS_DB, rows stay in Comand's DataSet. Because bo_SchreibeZuDB is
                // then false, DS_SPEICHERN's condition holds and it bulk-copies those rows later.
                if (this.bo_Nutze_MS_DB)
                {
                    Comand.bo_SchreibeDS = true;
                    Comand.bo_SchreibeZuDB = false;
                }
                Comand.Connection.Open();
                // Open can return without throwing, so the state is checked as well; a failed
                // check ends in the catch below.
                if (Comand.Connection.State != ConnectionState.Open) throw new Exception("Kein Verbindung zur Datenbank.[DTK_EVN_Konverter]");
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            // The log object shares Comand and therefore its connection.
            oDB_LOG = new DB_LOG_BASIS(Comand, bo_Nutze_MS_DB);
        }

        /// <summary>
        /// Chooses how SPEICHERN treats records while m_rfn is "383": 0 skips saving them, 1 moves
        /// the total into the unit price and stores a zero total, and other values leave them
        /// unchanged.
        /// </summary>
        public int iAPPGL_SystemiSRA { get; set; }

        /// <summary>
        /// Runs one file end to end. It resets the parse state, calls Start, builds sEDIDatei,
        /// calls doEDIDatei and KonvertierenErfolgreichFertig, then closes the connection opened in
        /// Initaliesiere and reports the end.
        /// </summary>
        private void doWork(string _sDatei)
        {
            iUNH   = 0;
            iUNZ   = 0;
            bIAR   = false;
            bKopf  = true;
            bDaten = false;
            bFuss  = false;

            oLogDatei.Log(string.Empty);
            oLogDatei.Log("Start EDI Aufbereitung für EVN-Telekom für die Datei: " + _sDatei);
            Start(_sDatei);

            // sDatei_Orginal must be set by now. The file name starts after the last backslash and
            // runs through the last dot; for example, "C:\in\abc.V01" gives start 6 and length 9 -
            // 5 = 4, so "abc." is appended to strPfad_EDIS.
            sEDIDatei = strPfad_EDIS + sDatei_Orginal.Substring(sDatei_Orginal.LastIndexOf("\\") + 1, sDatei_Orginal.LastIndexOf(".") - sDatei_Orginal.LastIndexOf("\\"));
            oLogDatei.Log("Quell-Datei: "  + sEDIDatei);
            
            doEDIDatei();

            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für EVN-Telekom ");

            KonvertierenErfolgreichFertig();

            // Closed only after KonvertierenErfolgreichFertig, because the steps before it still
            // use Comand's connection.
            Comand.Connection.Close();

            // Chooses the report channel, so the same code can run with or without a window.
            if (_bSichtbar)
                System.Windows.Forms.MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für EVN-Telekom am " + DateTime.Now.ToString() + " Uhr ");
            else
                Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für EVN-Telekom am " + DateTime.Now.ToString() + " Uhr ");
        }

        /// <summary>
        /// Resets the same parse state as doWork and sets the converted-file ending before
        /// initKonverterBASE runs. Unlike doWork, it logs no file name.
        /// </summary>
        protected override void initKonverter()
        {
            iUNH = 0;
            iUNZ = 0;
            bIAR = false;
            bKopf = true;
            bDaten = false;
            bFuss = false;

            str_DateiEndungKonvertiert = "Z";

            oLogDatei.Log(string.Empty);
            oLogDatei.Log("Start EDI Aufbereitung für ELMO-EVN-Telekom für die Datei: ");
            initKonverterBASE();
        }



        /// <summary>
        /// No settings dialog exists for this converter, so it returns None at once.
        /// </summary>
        public override DialogResult KonfiguriereKonverter(string strTitel)
        {
            return DialogResult.None;
        }

        /// <summary>
        /// Both overrides hand the call to the base overloads together with this instance's Comand.
        /// </summary>
        protected override long? get_ID_EDI_DATEI(string str_Datei)
        {
            return get_ID_EDI_DATEI(str_Datei, Comand);
        }

        protected override void DeleteCurrentFileFromTheFileList()
        {
            DeleteCurrentFileFromTheFileList(Comand);
        }

        /// <summary>
        /// Reads the config flag bDuplikat_DTF_Einlesen. The cast expects the stored value to be a
        /// bool.
        /// </summary>
        protected override bool isDuplikatEinlesen()
        {
            return (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_DTF_Einlesen, 0);
        }

        /// <summary>
        /// Makes sure EVN_VIEW_INFO holds a row for the given billing year and month, and inserts
        /// one when the select finds none.
        /// </summary>
        private void SetzeINFOTabellen(string str_Jahr, string str_Monat)
        {
            // Pads a one-digit month, so "3" becomes "03" and matches the two-character months
            // taken from DTM values.
            if (str_Monat.Length == 1)
                str_Monat = "0" + str_Monat;

            // The year is inserted without quotes, so only its digits are kept; "2x0" becomes
            // "20". Single quotes in the month are doubled so they stay inside the quoted literal.
            str_Jahr = new string((str_Jahr ?? string.Empty).Where(char.IsDigit).ToArray());
            str_Monat = str_Monat.Replace("'", "''");

            // SPEICHERN calls this once per record, so after the first record of a month the
            // select finds the row and nothing is inserted.
            if (Comand.LoadDataTable("Select ID_EVN_VIEW_INFO FROM EVN_VIEW_INFO WHERE CH_RECHJAHR =" + str_Jahr + " AND CH_RECHMONAT = '" + str_Monat + "'").Rows.Count == 0)
                Comand.UpdateDataTable("INSERT INTO EVN_VIEW_INFO (CH_RECHJAHR, CH_RECHMONAT) VALUES(" + str_Jahr + ", '" + str_Monat + "')");
        }

        //
        // Anfang Initialisierung.
        //
        public override void EDIZeile(List<string> sEdiZeile, long lonEdiZeile)
        {
            // UNH and UNZ counting and the ERROR text are recorded before the bIAR check, so they
            // happen even for segments that are otherwise skipped.
            if (sEdiZeile[0] == "UNH")
            {
                iUNH++;
                sZeileUNH = sEdiZeile[1];
            }

            if (sEdiZeile[0] == "ERROR")
            {
                sError = sEdiZeile[1];
            }

            if (sEdiZeile[0] == "UNZ")
            {
                iUNZ++;
            }

            // The early return keeps skipped segments away from every handler and state switch
            // below.
            if (bIAR)
            {
                if (sEdiZeile[0] == "UNT") bIAR = false;
                return;
            }

            // A segment can pass through more than one block in a single call. A LIN here switches
            // to data, and the bDaten block below then hands the same LIN to D_LIN. A UNS in data
            // switches to the footer block, which then ignores it.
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
                    case "FTX":
                        H_FTX(sEdiZeile);
                        break;
                    case "RFF":
                        H_RFF(sEdiZeile);
                        break;
                    case "NAD":
                        H_NAD(sEdiZeile);
                        break;
                    case "COM":
                        H_COM(sEdiZeile);
                        break;
                    case "TAX":
                        H_TAX(sEdiZeile);
                        break;
                    case "CUX":
                        H_CUX(sEdiZeile);
                        break;
                    case "LIN":
                        // Switching before the data block runs lets the first LIN also reach D_LIN
                        // in this same call, so its level is read.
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
                        // Saving before D_LIN matters: the pending record is written with the
                        // values its own segments set, before the new LIN starts to overwrite
                        // them.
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
                    case "QTY":
                        D_QTY(sEdiZeile);
                        break;
                    case "DTM":
                        D_DTM(sEdiZeile);
                        break;
                    case "LOC":
                        D_LOC(sEdiZeile);
                        break;
                    case "FTX":
                        D_FTX(sEdiZeile);
                        break;
                    case "MOA":
                        // Each data MOA starts with the header rate as the detail rate, so a
                        // detail TAX counts only until the next MOA.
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
                    // UNS closes the detail section, so the last pending record is saved here;
                    // without it, the final record of each message would be lost.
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
                    // UNT resets the section flags for the next message in the file, but the
                    // header and record fields keep their values.
                    case "UNT":
                        bKopf = true;
                        bDaten = false;
                        bFuss = false;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Public entry for writing gathered rows; it calls DS_SPEICHERN.
        /// </summary>
        public override void SpeichernDataSet()
        {
            DS_SPEICHERN();
        }

        /// <summary>
        /// Works only when Comand gathered rows in its DataSet. Table by table, it checks for an
        /// identity column, enables IDENTITY_INSERT when Comand has an id counter for that table,
        /// bulk-copies the rows, then turns the insert mode off and reseeds the counter.
        /// </summary>
        private void DS_SPEICHERN()
        {
            if (!Comand.bo_SchreibeZuDB)
            {
                foreach (DataTable tab in ds_Ziel.Tables)
                {
                    // The cast returns 1 for a table with an identity column; the lookup matches
                    // by table name only.
                    long lon_Identity = Comand.UpdateDataTableGetNewId("select cast(ic.is_identity as bigint) from sys.tables t left join sys.identity_columns ic on t.object_id = ic.object_id where t.name = '" + tab.TableName + "'");

                    oLogDatei.Log("Beginne Import von " + tab.TableName + " mit " + tab.Rows.Count.ToString() + " Zeilen " + (Comand.dic_IDs.ContainsKey(tab.TableName) ? "mit " : "ohne ") + "Primärschlüssel");

                    if (Comand.dic_IDs.ContainsKey(tab.TableName) && lon_Identity == 1)
                    {
                        // Lets the ids already assigned in the DataSet go in unchanged, together
                        // with KeepIdentity below.
                        Comand.UpdateDataTable("SET IDENTITY_INSERT " + tab.TableName + " ON");
                    }

                    var options = SqlBulkCopyOptions.KeepIdentity;

                    // The cast requires Comand's connection to be a SqlConnection. No transaction
                    // is passed, so tables that were already copied stay in place if a later table
                    // fails.
                    using (SqlBulkCopy sqlBC = new SqlBulkCopy((SqlConnection)Comand.Connection, options, null))
                    {
                        sqlBC.DestinationTableName = tab.TableName;
                        // The timeout is in seconds.
                        sqlBC.BulkCopyTimeout = 50000;
                        foreach (DataColumn col in tab.Columns)
                        {
                            // Columns are mapped by identical names, so each DataTable column
                            // needs a column of the same name in the destination table.
                            sqlBC.ColumnMappings.Add(new SqlBulkCopyColumnMapping(col.ColumnName, col.ColumnName));
                        }

                        try
                        {
                            // The connection is opened per table and closed in finally, so it must
                            // be closed when this method starts; calling Open on an open
                            // SqlConnection throws.
                            Comand.Connection.Open();
                            sqlBC.WriteToServer(tab);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        finally
                        {
                            Comand.Connection.Close();
                        }
                    }

                    if (Comand.dic_IDs.ContainsKey(tab.TableName) && lon_Identity == 1)
                    {
                        Comand.UpdateDataTable("SET IDENTITY_INSERT " + tab.TableName + " OFF");
                        // Reseeding to the last id used in the DataSet lets later identity inserts
                        // continue after the rows just copied.
                        Comand.UpdateDataTable("DBCC CHECKIDENT (" + tab.TableName + ", reseed, " + Comand.dic_IDs[tab.TableName] + ")");
                    }

                    oLogDatei.Log("Import abgeschlossen!");
                }
            }
        }

        /// <summary>
        /// Writes one record. It finds or creates the RFN, tariff-time, tariff-area and carrier
        /// rows, inserts the EVN row that references their ids, records the billing month, links
        /// the row to the EDI file row and clears part of the record state.
        /// </summary>
        private void SPEICHERN()
        {
            if (bELSY)
            {
                // Takes characters 2 to 5 of the short date string, whose layout depends on the
                // current culture.
                if (m_datum != null) m_rechendate = m_datum.Value.ToShortDateString().Substring(2, 4);
            }

            // m_rfn is set only by a BGM 130, from h_rfn. The early return below also skips the
            // partial reset at the end, so the total and duration carry into the next record.
            if (m_rfn.Equals("383"))
            {
                if (iAPPGL_SystemiSRA == 0)
                {
                    return;
                }
                else if (iAPPGL_SystemiSRA == 1)
                {
                    // The amount is kept in the unit price, and the stored BETRAG becomes 0.
                    e_epreis = e_gpreis;
                    e_gpreis = 0.00M;
                }
            }

            //Beginne hier

            List<string> ls_SpalteNameID_RFN = new List<string>();
            List<object> ls_WertID_RFN       = new List<object>();
            List<object> ls_ShowWertID_RFN   = new List<object>();
            List<string> ls_WhereSpalteID_RFN = new List<string>();

            // Every column gets a value in one list and a display value in another; null strings
            // become empty in the display list. The where list names the columns passed as the
            // row's key.
            ls_SpalteNameID_RFN.Add("CH_RFN");

            ls_WertID_RFN.Add(h_rfn);
            ls_ShowWertID_RFN.Add(h_rfn ?? string.Empty);

            ls_WhereSpalteID_RFN.Add("CH_RFN");

            ls_SpalteNameID_RFN.Add("SERVICEPROVIDER_ID");
            ls_WertID_RFN.Add(lon_Adress_SE_ID);
            ls_ShowWertID_RFN.Add(lon_Adress_SE_ID);
            ls_WhereSpalteID_RFN.Add("SERVICEPROVIDER_ID");

            ls_SpalteNameID_RFN.Add("AUSKUNFTSSTELLE_ID");
            ls_WertID_RFN.Add(lon_Adress_PK_ID);
            ls_ShowWertID_RFN.Add(lon_Adress_PK_ID);
            ls_WhereSpalteID_RFN.Add("AUSKUNFTSSTELLE_ID");

            // The RFN row combines h_rfn with the latest SE and PK address ids, which are 0 when
            // no such NAD was read.
            lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN",  ls_SpalteNameID_RFN, ls_ShowWertID_RFN, ls_WertID_RFN, "ID_RFN", ls_WhereSpalteID_RFN.ToArray());

            List<string> ls_SpalteName_EVN_TARIFZEIT = new List<string>();
            List<object> ls_Wert_EVN_TARIFZEIT = new List<object>();
            List<object> ls_ShowWert_EVN_TARIFZEIT = new List<object>();
            List<string> ls_WhereSpalte_EVN_TARIFZEIT = new List<string>();

            ls_SpalteName_EVN_TARIFZEIT.Add("CH_TARIFZEIT");
            ls_Wert_EVN_TARIFZEIT.Add(sM_Tarifzeit);
            ls_ShowWert_EVN_TARIFZEIT.Add(sM_Tarifzeit ?? string.Empty);
            ls_WhereSpalte_EVN_TARIFZEIT.Add("CH_TARIFZEIT");

            // The tariff time is the raw value of the last DTM 326 and may belong to an earlier
            // record.
            lon_ID_EVN_TARIFZEIT = Comand.UpdateDataGetId("EVN_TARIFZEIT", ls_SpalteName_EVN_TARIFZEIT, ls_ShowWert_EVN_TARIFZEIT, ls_Wert_EVN_TARIFZEIT, "ID_EVN_TARIFZEIT", ls_WhereSpalte_EVN_TARIFZEIT.ToArray());

            /////
            List<string> ls_SpalteName_EVN_TB = new List<string>();
            List<object> ls_Wert_EVN_TB = new List<object>();
            List<object> ls_ShowWert_EVN_TB = new List<object>();
            List<string> ls_WhereSpalte_EVN_TB = new List<string>();

            ls_SpalteName_EVN_TB.Add("CH_TBEREICH");
            ls_Wert_EVN_TB.Add(e_Tarifberiech);
            ls_ShowWert_EVN_TB.Add(e_Tarifberiech ?? string.Empty);
            ls_WhereSpalte_EVN_TB.Add("CH_TBEREICH");

            ls_SpalteName_EVN_TB.Add("VC_TBTEXT");
            ls_Wert_EVN_TB.Add(e_TarifberiechText);
            ls_ShowWert_EVN_TB.Add(e_TarifberiechText ?? string.Empty);
            ls_WhereSpalte_EVN_TB.Add("VC_TBTEXT");

            // Code and text both serve as key columns, so the same code with a different text gets
            // its own id.
            lon_ID_EVN_TARIFBEREICH = Comand.UpdateDataGetId("EVN_TBEREICH", ls_SpalteName_EVN_TB, ls_ShowWert_EVN_TB, ls_Wert_EVN_TB, "ID_EVN_TBEREICH", ls_WhereSpalte_EVN_TB.ToArray());
            /////

            /////
            List<string> ls_SpalteName_EVN_Carrier = new List<string>();
            List<object> ls_Wert_EVN_Carrier = new List<object>();
            List<object> ls_ShowWert_EVN_Carrier = new List<object>();
            List<string> ls_WhereSpalte_EVN_Carrier = new List<string>();

            // The carrier columns take fixed literals, so every saved record refers to the same
            // carrier row.
            ls_SpalteName_EVN_Carrier.Add("CH_CARRIER");    
            ls_Wert_EVN_Carrier.Add("1033");             
            ls_ShowWert_EVN_Carrier.Add("1033");            
            ls_WhereSpalte_EVN_Carrier.Add("CH_CARRIER");   

            ls_SpalteName_EVN_Carrier.Add("VC_CARTEXT"); 
            ls_Wert_EVN_Carrier.Add("Deutsche Telekom Festnetz");       
            ls_ShowWert_EVN_Carrier.Add("Deutsche Telekom Festnetz");      
            ls_WhereSpalte_EVN_Carrier.Add("VC_CARTEXT");    

            lon_ID_EVN_CARRIER = Comand.UpdateDataGetId("EVN_CARRIER", ls_SpalteName_EVN_Carrier, ls_ShowWert_EVN_Carrier, ls_Wert_EVN_Carrier, "ID_EVN_CARRIER", ls_WhereSpalte_EVN_Carrier.ToArray());
            /////

            // EVN Tabelle

            
            List<string> ls_SpalteName = new List<string>();
            List<object> ls_Wert       = new List<object>();
            List<object> ls_ShowWert   = new List<object>();
            List<string> ls_WhereSpalte = new List<string>();

            // RFN_ID, the amounts, currency, place and lookup ids are not key columns. Only FKTO,
            // RUFNUMMER, CH_RECHJAHR, CH_RECHMONAT, DA_DATUM, CH_ZEIT and ZIELNUMMER are added to
            // the where list.
            ls_SpalteName.Add("RFN_ID");
            ls_Wert.Add(lon_ID_RFN);
            ls_ShowWert.Add(lon_ID_RFN);

            ls_SpalteName.Add("FKTO");
            ls_Wert.Add(m_fkto);
            ls_ShowWert.Add("");
            ls_WhereSpalte.Add("FKTO");

            ls_SpalteName.Add("RUFNUMMER");
            ls_Wert.Add(e_rufnummer);
            ls_ShowWert.Add(e_rufnummer ?? string.Empty);
            ls_WhereSpalte.Add("RUFNUMMER");

            ls_SpalteName.Add("CH_RECHJAHR");
            ls_Wert.Add(sm_RechJahr);
            ls_ShowWert.Add(sm_RechJahr ?? "");
            ls_WhereSpalte.Add("CH_RECHJAHR");

            ls_SpalteName.Add("CH_RECHMONAT");
            ls_Wert.Add(sm_RechMonat);
            ls_ShowWert.Add(sm_RechMonat ?? "");
            ls_WhereSpalte.Add("CH_RECHMONAT");

            ls_SpalteName.Add("DA_DATUM");
            // DA_DATUM gets the short date string built in D_DTM from a DTM 163.
            ls_Wert.Add(e_Startdatum);
            ls_ShowWert.Add(e_Startdatum ?? string.Empty);
            ls_WhereSpalte.Add("DA_DATUM");

            ls_SpalteName.Add("CH_ZEIT");
            ls_Wert.Add(e_Startzeit);
            ls_ShowWert.Add(e_Startzeit ?? string.Empty);
            ls_WhereSpalte.Add("CH_ZEIT");

            ls_SpalteName.Add("ZIELNUMMER");
            ls_Wert.Add(e_zielrufnummer);
            ls_ShowWert.Add(e_zielrufnummer ?? string.Empty);
            ls_WhereSpalte.Add("ZIELNUMMER");

            ls_SpalteName.Add("DAUER");
            ls_Wert.Add(e_Dauer);
            ls_ShowWert.Add(e_Dauer);

            ls_SpalteName.Add("ANZAHL");
            ls_Wert.Add(e_menge);
            // The value stays a long; only the display entry is converted to decimal.
            ls_ShowWert.Add((decimal)e_menge);

            ls_SpalteName.Add("BETRAG");
            ls_Wert.Add(e_gpreis);
            ls_ShowWert.Add(e_gpreis);

            ls_SpalteName.Add("WAEHRUNG");
            ls_Wert.Add(m_waehrung);
            ls_ShowWert.Add(m_waehrung ?? string.Empty);

            ls_SpalteName.Add("CH_ZIELORT");
            ls_Wert.Add(e_Zielort);
            ls_ShowWert.Add(e_Zielort ?? string.Empty);

            ls_SpalteName.Add("EVN_TBEREICH_ID");
            ls_Wert.Add(lon_ID_EVN_TARIFBEREICH);
            ls_ShowWert.Add(lon_ID_EVN_TARIFBEREICH);

            ls_SpalteName.Add("EVN_TARIFZEIT_ID");
            ls_Wert.Add(lon_ID_EVN_TARIFZEIT);
            ls_ShowWert.Add(lon_ID_EVN_TARIFZEIT);

            ls_SpalteName.Add("EVN_CARRIER_ID");
            ls_Wert.Add(lon_ID_EVN_CARRIER);
            ls_ShowWert.Add(lon_ID_EVN_CARRIER);

            // The new id becomes the EVN_ID of the link row below.
            lon_ID_EVN = Comand.InsertDataGetNewId("EVN", ls_SpalteName, ls_ShowWert, ls_Wert, "ID_EVN", ls_WhereSpalte.ToArray());

            // Called once per record; repeated months find their existing row.
            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat);

            // EVN_JJJJ_EDI_DATEI

            if(lon_IDausEDI_DATEI != null)
            {
                    // The link to the EDI file row is written only when the base class supplied
                    // that file's id.
                    List<string> ls_SpalteName_EVN_JJJJ_EDI_DATEI   = new List<string>();
                    List<object> ls_Wert_EVN_JJJJ_EDI_DATEI         = new List<object>();
                    List<object> ls_ShowWert_EVN_JJJJ_EDI_DATEI     = new List<object>();
                    List<string> ls_WhereSpalte_EVN_JJJJ_EDI_DATEI  = new List<string>();

                    ls_SpalteName_EVN_JJJJ_EDI_DATEI.Add("EVN_ID");
                    ls_Wert_EVN_JJJJ_EDI_DATEI.Add(lon_ID_EVN);
                    ls_ShowWert_EVN_JJJJ_EDI_DATEI.Add(lon_ID_EVN);
                    ls_WhereSpalte_EVN_JJJJ_EDI_DATEI.Add("EVN_ID");

                    ls_SpalteName_EVN_JJJJ_EDI_DATEI.Add("RECH_EDI_ID");
                    ls_Wert_EVN_JJJJ_EDI_DATEI.Add(lon_IDausEDI_DATEI);
                    // The id is non-null here, so the 0 fallback is not reached.
                    ls_ShowWert_EVN_JJJJ_EDI_DATEI.Add(lon_IDausEDI_DATEI ?? 0);
                    ls_WhereSpalte_EVN_JJJJ_EDI_DATEI.Add("RECH_EDI_ID");

                    Comand.InsertDataIfNotExistsGetId("EVN_JJJJ_EDI_DATEI", ls_SpalteName_EVN_JJJJ_EDI_DATEI.ToArray(), ls_ShowWert_EVN_JJJJ_EDI_DATEI.ToArray(), ls_Wert_EVN_JJJJ_EDI_DATEI.ToArray(), "ID_EVN_JJJJ_EDI_DATEI", ls_WhereSpalte_EVN_JJJJ_EDI_DATEI.ToArray());
            }
            //Ende

            be_erstre = false;
            // The reset clears only the flags, duration, total and target number and place. Call
            // number, date, time, quantity, unit price, texts and tariff fields keep their values
            // until later segments overwrite them.
            be_schlussre = false;
            be_aenderung = false;
            e_Dauer = 0.00M;
            e_gpreis = 0.00M;
            e_zielrufnummer = string.Empty;
            e_Zielort = string.Empty;
        }

        private void S_TAX(List<string> sEdiZeile)
        {
            if (sEdiZeile[1].Equals("3"))
            {
                List<string> temp1 = explode(cES, sEdiZeile[3], true, cRI);
                if (sEDIDatei[2].Equals("VTP"))
                {
                    deUmsatzsteuerDritte = decimal.Parse(temp1[3]);
                }
            }
        }

        /// <summary>
        /// Stores footer totals by MOA qualifier. An amount that decimal.Parse rejects counts as 0.
        /// </summary>
        private void S_MOA(List<string> sEdiZeile)
        {
            List<string> t1 = explode(cES, sEdiZeile[1], cRI);

            decimal t0;

            try
            {
                t0 = decimal.Parse(t1[1]);
            }
            catch
            {
                t0 = 0.00M;
            }

            switch (t1[0])
            {
                case "9":
                    m_gesamt = t0 * vorzeichen;
                    break;
                case "77":
                    m_brutto = t0 * vorzeichen;
                    // For EMM, the gross amount also becomes the grand total.
                    if (m_rfn.Equals("EMM")) m_gesamt = t0 * vorzeichen;
                    break;
                case "79":
                    m_netto = t0 * vorzeichen;
                    break;
                case "125":
                    // The 125 and 124 checks test m_ustpfl, so once a nonzero 125 is stored, later
                    // 125 and 124 amounts are ignored; a first 125 of 100 followed by 125 of 50
                    // leaves 100.
                    if (m_ustpfl == 0.00M) m_ustpfl = t0 * vorzeichen;
                    break;
                case "124":
                    if (m_ustpfl == 0.00M) m_ust = t0 * vorzeichen;
                    break;
                case "136":
                    m_uebertrag = t0 * vorzeichen;
                    break;
                case "132":
                    m_mpay = t0 * vorzeichen;
                    break;
                case "T91":
                    m_RatenBestand = t0 * vorzeichen;
                    break;
                case "T92":
                    m_RatenNeu = t0 * vorzeichen;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The unit and the from and to bounds come from the first three components of the second
        /// element.
        /// </summary>
        private void D_RNG(List<string> sEdiZeile)
        {
            List<string> t1 = explode(cES, sEdiZeile[2], cRI);

            r_einh = t1[0];
            r_von = t1[1];
            r_bis = t1[2];
        }

        /// <summary>
        /// The second component is kept as text for the rebate line built in D_MOA.
        /// </summary>
        private void D_PCD(List<string> sEdiZeile)
        {
            List<string> t1 = explode(cES, sEdiZeile[1], cRI);
            r_proz = t1[1];
        }

        private void D_COM(List<string> sEdiZeile)
        {
            List<string> t1 = explode(cES, sEdiZeile[1], cRI);
            switch (t1[1])
            {
                case "FX": string t1111 = t1[1]; break;
                case "TE": string t1112 = t1[1]; break;
                case "EM": string t111 = t1[1]; break;
                case "AH": string t112 = t1[1]; break;
                default: break;
            }
        }

        /// <summary>
        /// DP sets the cost center from the third element and adds the sixth element as extra text;
        /// SU adds its third element.
        /// </summary>
        private void D_NAD(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "DP":
                    m_KST = sEdiZeile[3];
                    ls_ZusatzText.Add((sEdiZeile[5]));
                    break;
                case "SU":
                    ls_ZusatzText.Add(sEdiZeile[3]);
                    break;
                default:
                    break;
            }
        }

        private void D_TAX(List<string> sEdiZeile)
        {
            List<string> t1 = explode(cES, sEdiZeile[5], cRI);
            deUmsatzsteuersatzD = decimal.Parse(t1[3]);
        }

        /// <summary>
        /// With bABBV or bTTDN, level 0 replaces m_fkto and level 1 appends to it. Otherwise the
        /// reference is appended to e_referenz with a trailing space; SPEICHERN does not clear it,
        /// so it grows over the records.
        /// </summary>
        private void D_RFF(List<string> sEdiZeile)
        {
            List<string> t1 = explode(cES, sEdiZeile[1], cRI);
            if (bABBV || bTTDN)
            {
                if (iStufe == 0) m_fkto = t1[1];
                if (iStufe == 1) m_fkto += t1[1];
            }
            else
            {
                e_referenz = e_referenz + t1[1] + " ";
            }
        }

        /// <summary>
        /// The unit price is converted with StringToDecimal, not decimal.Parse.
        /// </summary>
        private void D_PRI(List<string> sEdiZeile)
        {
            List<string> t1 = explode(cES, sEdiZeile[1], cRI);
            e_epreis = StringToDecimal(t1[1]);
        }

        /// <summary>
        /// LOC 8 gives the target, LOC 5 the start number. For "12345:Ort", the number is "12345"
        /// and the place "Ort". With more parts, the place is the last part; with a single part,
        /// number and place are the same text.
        /// </summary>
        private void D_LOC(List<string> sEdiZeile)
        {
            if (sEdiZeile[1].Equals("8"))
            {
                List<string> p1 = explode(":", sEdiZeile[2]);
                if (p1.Count < 1)
                {
                    e_zielrufnummer = sEdiZeile[2];
                }
                else
                {
                    e_zielrufnummer = p1[0];
                    e_Zielort = p1[p1.Count - 1];
                }
            }
            else if (sEdiZeile[1].Equals("5"))
            {
                // The start number is kept in its field but is not among the EVN columns written
                // by SPEICHERN.
                e_startrufnummer = sEdiZeile[2];
            }
        }

        /// <summary>
        /// Converts the amount, then assigns it by qualifier: 38 and 66 replace the total, 160 adds
        /// to it, 25 sets it unsigned and logs a rebate line, and a qualifier starting with T sets
        /// the unit price. MOA 38 of 10.00 followed by 160 of 2.50 gives 12.50.
        /// </summary>
        private void D_MOA(List<string> sEdiZeile)
        {
            List<string> t1 = explode(cES, sEdiZeile[1], cRI);
            decimal t2;
            // The point is replaced by a comma and read with the German culture; 12.34 becomes
            // 12,34.
            string t3 = t1[1].Replace(".", ",");
            t2 = Convert.ToDecimal(t3, System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
            switch (t1[0])
            {
                case "38":
                    e_gpreis = t2 * vorzeichen;
                    break;
                case "160":
                    e_gpreis += t2 * vorzeichen;
                    break;
                case "25":
                    // Setting the percentage back to "0" keeps a later rebate from reusing an
                    // earlier PCD value.
                    ls_ZusatzText.Add(" Rabatt " + r_proz + " % aus " + t2.ToString());
                    r_proz = "0";
                    e_gpreis = t2;
                    break;
                case "66":
                    e_gpreis = t2 * vorzeichen;
                    break;
                default:
                    if (t1[0].Substring(0, 1).Equals("T"))
                    {
                        ls_ZusatzText.Add(" Informationsbetrag " + t1[0] + "=" + t1[0]);
                        e_epreis = t2;
                    }
                    break;
            }
            if (t1.Count < 2)
            {
                if (t1[3].Equals("9"))
                {
                    e_epreis = e_gpreis;
                    e_gpreis = 0.00M;
                }
            }
            bEpSpeichern = true;
        }

        /// <summary>
        /// Every component of the fourth element becomes its own line of extra text.
        /// </summary>
        private void D_FTX(List<string> sEdiZeile)
        {
            List<string> t1 = explode(cES, sEdiZeile[3], true, cRI);
            foreach (string s1 in t1)
            {
                ls_ZusatzText.Add(s1);
            }
        }

        /// <summary>
        /// Takes year, month and day from the first eight characters of the second element. A part
        /// that does not parse becomes year 1990, month 1 or day 1, so "2012" gives the first of
        /// January of 2012. Parts that form no valid date, such as month 13, make the DateTime
        /// constructor throw.
        /// </summary>
        private void D_DTM(List<string> sEdiZeile)
        {
            int t0 = 2000;
            try { t0 = int.Parse(sEdiZeile[2].Substring(0, 4)); }
            catch { t0 = 1990; }
            int t1 = 1;
            try { t1 = int.Parse(sEdiZeile[2].Substring(4, 2)); }
            catch { t1 = 1; }
            int t11 = 1;
            try { t11 = int.Parse(sEdiZeile[2].Substring(6, 2)); }
            catch { t11 = 1; }
            DateTime t2 = new DateTime(t0, t1, t11);
            // The qualifier is the part of the first element before the colon; for 48, 163 and 326
            // the part after it carries the value.
            List<string> t21 = explode(":", sEdiZeile[1]);
            switch (t21[0])
            {
                //Beginn der Destzverwendung | Datum (im Format Jahr Monat Tag, zB 20120101 für 1. Januar 2012)
                case "7":
                //Rechnungszeitraum   |  Von Datum (im Format Jahr Monat Tag, zB 20120101 für 1. Januar 2012)
                case "194":
                    e_vondate = t2; break;
                //Beginn diverse Tarifierungsinformationen| Datum (im Format Jahr Monat Tag, zB 20120101 für 1. Januar 2012)
                //Uhrzeit (im Format Stunde Minute Sekunde, zB 193754 für 19:37:54 Uhr)
                //Zeitzone (zB UTC für Coordinated Universal Time)
                case "18":
                    e_vondate = t2;
                    be_erstre = true;
                    be_aenderung = true;
                    break;
                //Ende der Destzverwendung
                //Datum Datum (im Format Jahr Monat Tag, zB 20120101 für 1. Januar 2012)
                //Uhrzeit (im Format Stunde Minute Sekunde, zB 193754 für 19:37:54 Uhr)
                //Zeitzone (zB UTC für Coordinated Universal Time)
                case "36":
                    e_bisdate = t2;
                    be_schlussre = true;
                    be_aenderung = true;
                    break;
                // The value is seconds; "48:125" gives 125 / 60 = 2.0833, rounded to 2.08 minutes.
                case "48":
                    if (t21[1] != null)
                        e_Dauer = Math.Round((decimal)Convert.ToInt64(t21[1]) / 60.00M, 2); break;
                //Rechnungszeitraum Bis Datum (im Format Jahr Monat Tag, zB 20120101 für 1. Januar 2012)
                case "126":
                //Rechnungszeitraum   |  Bis Datum (im Format Jahr Monat Tag, zB 20120101 für 1. Januar 2012)
                case "206":
                    e_bisdate = t2; break;
                case "163":
                    //2011092406185130
                    string temp2steil1 = t21[1].Substring(8);
                    // Digits 9 to 14 of the value become hh:mm:ss, and later digits are dropped;
                    // the value needs at least fourteen characters.
                    temp2steil1 = temp2steil1.Substring(0, 2) + ":" + temp2steil1.Substring(2, 2) + ":" + temp2steil1.Substring(4, 2);

                    string temp2steil2 = t21[1].Substring(0, 8);
                    string temp2 = Convert.ToDateTime(new DateTime(Convert.ToInt32(temp2steil2.Substring(0, 4)), Convert.ToInt32(temp2steil2.Substring(4, 2)), Convert.ToInt32(temp2steil2.Substring(6, 2)))).ToShortDateString();
                    e_Startdatum = temp2;
                    e_Startzeit = temp2steil1;
                    break;
                default:
                    break;
                // The raw tariff-time value is used as the EVN_TARIFZEIT key in SPEICHERN.
                case "326":
                    sM_Tarifzeit = t21[1].ToString();
                    break;
            }
        }

        /// <summary>
        /// For qualifier 107, the unit code in the third component is mapped to an internal
        /// abbreviation, and unknown codes are kept as given. The quantity is parsed for every
        /// qualifier, and a non-integer such as "2.5" makes it 0.
        /// </summary>
        private void D_QTY(List<string> sEdiZeile)
        {
            List<string> t1 = explode(cES, sEdiZeile[1], cRI);
            switch (t1[0])
            {
                case "107":
                    switch (t1[2])
                    {
                        case "SEC":
                            e_meinheit = "SEK";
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
                        case "MIN":
                            e_meinheit = "MIN";
                            break;
                        case "HUR":
                            e_meinheit = "STD";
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
                        case "GB":
                            e_meinheit = "GB";
                            break;
                        default:
                            e_meinheit = t1[2]; break;
                    }
                    break;
                default:
                    break;
            }
            try
            {
                e_menge = long.Parse(t1[1]);
            }
            catch
            {
                e_menge = 0;
            }
        }

        /// <summary>
        /// IMD F and C are handled in every version; IMD B only for 95A.
        /// </summary>
        private void D_IMD(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "F":
                    D_IMD_F(sEdiZeile);
                    break;
                case "C":
                    D_IMD_C(sEdiZeile);
                    break;
                case "B":
                    if (sVersion.Equals("95A")) D_IMD_B(sEdiZeile);
                    break;
            }
        }

        /// <summary>
        /// Splits the fourth element. z88 and F88 set the main number. Level 0 sets account and
        /// main number, and level 1 sets the call number from the fifth component when present,
        /// else the fourth. At level 3, the first text fills e_text and later ones go to extra
        /// text; SPEICHERN does not clear e_text.
        /// </summary>
        private void D_IMD_F(List<string> sEdiZeile)
        {
            List<string> t1 = explode(cES, sEdiZeile[3], cRI);
            if (t1.Count > 0)
            {
                switch (t1[0])
                {
                    case "z88":
                        m_hauptrfn = t1[3];
                        break;
                    case "F88":
                        m_hauptrfn = t1[3];
                        break;
                }

                if (iStufe == 0)
                {
                    m_fkto = t1[3];
                    m_hauptrfn = t1[3];
                }
                if (iStufe == 1)
                {
                    if (t1.Count >= 5)
                    {
                        e_rufnummer = t1[4];
                    }
                    else
                    {
                        e_rufnummer = t1[3];
                    }
                }
                if (iStufe == 3)
                {
                    string t11 = t1[3];
                    if (t1.Count == 5)
                        t11 = t11 + cES + t1[4];

                    // Five components are joined back with cES, so text split inside the component
                    // is kept.
                    if (e_text.Equals(string.Empty))
                        e_text = t11;
                    else
                        ls_ZusatzText.Add(t11);
                }
            }
        }

        /// <summary>
        /// Used only at level 3 with at least four components; the second component selects the
        /// case. 001 with 212 sets e_pf, otherwise the code from the fifth component. 003 sets the
        /// tariff area. 011 and BC3 move the code into the text and clear it. NE1 moves it and
        /// keeps "NE1" as the code.
        /// </summary>
        private void D_IMD_C(List<string> sEdiZeile)
        {
            List<string> t1 = explode(cES, sEdiZeile[3], cRI);
            if (iStufe == 3)
            {
                if (t1.Count >= 4)
                {
                    e_fg_nr = t1[3];
                    switch (t1[1])
                    {
                        case "001":
                            if (t1[2].Equals("212"))
                                e_pf = t1[3];
                            else
                                e_fg_nr = t1[4];
                            break;
                        case "003":
                            e_Tarifberiech = t1[0].ToString();
                            e_TarifberiechText = t1[3].ToString();
                            break;
                        case "011":
                            e_text = e_fg_nr;
                            e_fg_nr = string.Empty;
                            break;
                        case "NE1":
                            e_text = e_fg_nr;
                            e_fg_nr = "NE1";
                            break;
                        case "88":
                            ls_ZusatzText.Add(t1[3]);
                            ls_ZusatzText.Add(t1[4]);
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

        /// <summary>
        /// In 95A messages, IMD B carries code and text as plain elements two and three.
        /// </summary>
        private void D_IMD_B(List<string> sEdiZeile)
        {
            e_fg_nr = sEdiZeile[2];
            e_text = sEdiZeile[3];
        }

        /// <summary>
        /// Reads the level and acts on it. Level 0 clears the call number and sets the account for
        /// 95A or EMM, level 1 reads the EMM group, level 2 adds an empty extra-text line, and
        /// level 3 marks a record to save.
        /// </summary>
        private void D_LIN(List<string> sEdiZeile)
        {
            string temp = sEdiZeile[1];
            List<string> t1 = explode(cES, sEdiZeile[sEdiZeile.Count - 1], true, cRI);
            // The last component of the last element has to be an integer, else int.Parse throws;
            // "...:3" gives level 3.
            iStufe = int.Parse(t1[t1.Count - 1]);
            switch (iStufe)
            {
                case 0:
                    e_rufnummer = string.Empty;
                    if (sVersion.Equals("95A"))
                    {
                        m_fkto = sEdiZeile[3];
                    }
                    if (m_rfn.Equals("EMM"))
                    {
                        m_fkto = sEdiZeile[3] + " B";
                    }
                    break;
                case 1:
                    if (m_rfn.Equals("EMM")) ie_ggruppe = int.Parse(sEdiZeile[3]);
                    break;
                case 2:
                    ls_ZusatzText.Add(string.Empty);
                    break;
                case 3:
                    // The record is written later, when EDIZeile sees the next LIN or UNS, so the
                    // segments in between complete it.
                    bSpeichern = true;
                    break;
                default:
                    break;
            }
        }

        private void H_LIN(List<string> sEdiZeile)
        {

        }

        /// <summary>
        /// The currency is the second component of the first element and is written with every EVN
        /// row.
        /// </summary>
        private void H_CUX(List<string> sEdiZeile)
        {
            List<string> t1 = explode(cES, sEdiZeile[1], cRI);
            m_waehrung = t1[1];
        }

        /// <summary>
        /// Only TAX 9 VAT is read; its fourth component sets both the header and the detail rate.
        /// </summary>
        private void H_TAX(List<string> sEdiZeile)
        {
            if (sEdiZeile[1].Equals("9"))
            {
                if (sEdiZeile[2].Equals("VAT"))
                {
                    List<string> t1 = explode(cES, sEdiZeile[3], true, cRI);
                    deUmsatzsteuersatzH = decimal.Parse(t1[3]);
                    deUmsatzsteuersatzD = decimal.Parse(t1[3]);
                }
            }
        }

        /// <summary>
        /// The qualifier is in the second component and the value in the first.
        /// </summary>
        private void H_COM(List<string> sEdiZeile)
        {
            List<string> t1 = explode(cES, sEdiZeile[1], cRI);
            switch (t1[1])
            {
                case "TE":
                    sTelefon = t1[0];
                    break;
                case "FX":
                    sFax = t1[0];
                    break;
                case "EM":
                    sMail = t1[0];
                    break;
                case "AH":
                    sInternet = t1[0];
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds address columns from NAD and stores the row by party qualifier. Four elements
        /// mean the address sits in the composite third element; more elements mean separate name,
        /// street, city, postcode and country elements.
        /// </summary>
        private void H_NAD(List<string> sEdiZeile)
        {
            List<string> ls_AdresseSpatle = new List<string>();
            List<object> ls_AdresseWert = new List<object>();
            List<object> ls_AdresseShowWert = new List<object>();
            List<string> ls_AdresseWhereSpatle = new List<string>();


            if (sEdiZeile.Count == 4)
            {
                List<string> t1 = explode(cES, sEdiZeile[3], true, cRI);

                ls_AdresseSpatle.Add("VC_NAME");
                ls_AdresseWert.Add(t1[0]);
                ls_AdresseShowWert.Add(t1[0] ?? string.Empty);
                ls_AdresseWhereSpatle.Add("VC_NAME");


                if (t1.Count > 3)
                {
                    if (!sEdiZeile[3].Equals(string.Empty))
                    {
                        ls_AdresseSpatle.Add("VC_STRASSE");
                        ls_AdresseWert.Add(t1[3]);
                        ls_AdresseShowWert.Add(t1[3] ?? string.Empty);
                        ls_AdresseWhereSpatle.Add("VC_STRASSE");
                    }
                }
                // t1[4] needs at least five components.
                if (t1.Count >= 5)
                {
                    ls_AdresseSpatle.Add("VC_PLZ");
                    // Postcode and city are split after the last digit: "12345 Ort" gives "12345"
                    // and "Ort". Without any digit the postcode is empty and the whole text
                    // becomes the city.
                    ls_AdresseWert.Add(t1[4].Substring(0, t1[4].LastIndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) + 1));
                    ls_AdresseShowWert.Add(t1[4].Substring(0, t1[4].LastIndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) + 1) ?? string.Empty);
                    ls_AdresseWhereSpatle.Add("VC_PLZ");

                    ls_AdresseSpatle.Add("VC_ORT");
                    ls_AdresseWert.Add(t1[4].Substring(t1[4].LastIndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) + 1).TrimStart());
                    ls_AdresseShowWert.Add(t1[4].Substring(t1[4].LastIndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) + 1).TrimStart() ?? string.Empty);
                    ls_AdresseWhereSpatle.Add("VC_ORT");
                }
            }
            // With separate elements, elements three and four are joined without a separator into
            // the name, and a non-empty element seven is appended to it further down.
            if (sEdiZeile.Count > 4)
            {
                if (!sEdiZeile[3].Equals(string.Empty))
                {
                    ls_AdresseSpatle.Add("VC_NAME");
                    ls_AdresseWert.Add(sEdiZeile[3] + sEdiZeile[4]);
                    ls_AdresseShowWert.Add((sEdiZeile[3] + sEdiZeile[4]) ?? string.Empty);
                    ls_AdresseWhereSpatle.Add("VC_NAME");
                }
            }
            if (sEdiZeile.Count > 5)
            {
                if (!sEdiZeile[5].Equals(string.Empty))
                {
                    // Element five goes to VC_POSTFACH when longer than six characters, otherwise
                    // to VC_STRASSE.
                    if (sEdiZeile[5].Length > 6)
                    {
                        ls_AdresseSpatle.Add("VC_POSTFACH");
                    }
                    else
                    {
                        ls_AdresseSpatle.Add("VC_STRASSE");
                    }
                    ls_AdresseWert.Add(sEdiZeile[5]);
                }
            }
            if (sEdiZeile.Count > 6)
            {
                if (!sEdiZeile[6].Equals(string.Empty))
                {
                    ls_AdresseSpatle.Add("VC_ORT");
                    ls_AdresseWert.Add(sEdiZeile[6]);
                }
            }
            if (sEdiZeile.Count > 7)
            {
                if (!sEdiZeile[7].Equals(string.Empty))
                {
                    int i_Name = ls_AdresseSpatle.IndexOf("VC_NAME");
                    if (i_Name >= 0)
                        ls_AdresseWert[i_Name] = ls_AdresseWert[i_Name]?.ToString() + sEdiZeile[7];
                }
            }
            if (sEdiZeile.Count > 8)
            {
                if (!sEdiZeile[8].Equals(string.Empty))
                {
                    ls_AdresseSpatle.Add("VC_PLZ");
                    ls_AdresseWert.Add(VariablerSubString(sEdiZeile[8], 0, 10));
                }
            }
            if (sEdiZeile.Count > 9)
            {
                if (!sEdiZeile[9].Equals(string.Empty))
                {
                    ls_AdresseSpatle.Add("CH_LAND");
                    ls_AdresseWert.Add(VariablerSubString(sEdiZeile[9], 0, 10));
                }
            }
            // The qualifier decides which party slot takes the address id. II counts as sender
            // only for 95A, and IV also takes the customer number from element two.
            switch (sEdiZeile[1])
            {
                case "SE":
                    ls_Adress_SE = sEdiZeile;
                    lon_Adress_SE_ID =  Comand.UpdateDataGetId("DATEN_ADRESSE", ls_AdresseSpatle, ls_AdresseShowWert, ls_AdresseWert, "ID_ADRESE", ls_AdresseWhereSpatle.ToArray());
                    break;
                case "II":
                    if (sVersion.Equals("95A"))
                    {
                        ls_Adress_SE = sEdiZeile;
                        lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", ls_AdresseSpatle, ls_AdresseShowWert, ls_AdresseWert, "ID_ADRESE", ls_AdresseWhereSpatle.ToArray());
                    }
                    break;
                case "BY":
                    ls_Adress_BY = sEdiZeile; 
                    lon_Adress_BY_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", ls_AdresseSpatle, ls_AdresseShowWert, ls_AdresseWert, "ID_ADRESE", ls_AdresseWhereSpatle.ToArray());
                    break;
                case "IV":
                    ls_Adress_IV = sEdiZeile;
                    lon_Adress_IV_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", ls_AdresseSpatle, ls_AdresseShowWert, ls_AdresseWert, "ID_ADRESE", ls_AdresseWhereSpatle.ToArray());
                    m_kundennr = sEdiZeile[2];
                    break;
                case "PK":
                    ls_Adress_PK = sEdiZeile;
                    lon_Adress_PK_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", ls_AdresseSpatle, ls_AdresseShowWert, ls_AdresseWert, "ID_ADRESE", ls_AdresseWhereSpatle.ToArray());
                    break;
                default:
                    break;
            }

            // & binds tighter than |, so this reads bABBV or (bELSY and m_bkto equal to
            // "0000000000").
            if (bABBV | bELSY & m_bkto.Equals("0000000000")) m_bkto = m_kundennr;
        }

        /// <summary>
        /// Stores the value of the first element's second component in the field chosen by the
        /// qualifier; unlisted qualifiers are ignored.
        /// </summary>
        private void H_RFF(List<string> sEdiZeile)
        {
            List<string> t1 = explode(cES, sEdiZeile[1], cRI);
            switch (t1[0])
            {
                // ADE sets the account, and the FKTO account becomes that value with " B"
                // appended.
                case "ADE":
                    m_bkto = t1[1];
                    m_fkto = m_bkto + " B";
                    break;
                case "FC":
                    m_HrffFC = t1[1];
                    break;
                case "VA":
                    m_HrffVA = t1[1];
                    break;
                case "AHO":
                    m_HrffAHO = t1[1];
                    break;
                case "ALV":
                    m_HrffALV = t1[1];
                    break;
                case "XA":
                    m_HrffXA = t1[1];
                    break;
                case "AHL":
                    m_HrffAHL = t1[1];
                    break;
                case "AHM":
                    m_HrffAHM = t1[1];
                    break;
                case "IT":
                    m_kundennr = t1[1];
                    break;
                case "IV":
                    m_renu = t1[1];
                    rff_RENU = t1[1];
                    break;
                case "ZZZ":
                    m_HrffZZZ = t1[1];
                    break;
            }
        }

        /// <summary>
        /// Only INV text is kept. Each component has cRI removed and is wrapped into lines, and a
        /// blank line follows the segment.
        /// </summary>
        private void H_FTX(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "INV":
                    List<string> t1 = explode(cES, sEdiZeile[3], cRI);
                    foreach (string s1 in t1)
                    {
                        string temp = s1.Replace(cRI, string.Empty);
                        // The text is wrapped at the last space within 110 characters. The
                        // remainder keeps that space at its start, so the next line begins with a
                        // space. Without a space after the first character it is cut at 110.
                        while (temp.Length > 110)
                        {
                            string temp2 = temp.Substring(0, 110);
                            int imax = temp2.LastIndexOf(" ");
                            if (imax <= 0) imax = 110;
                            sH_FTX += temp.Substring(0, imax);
                            sH_FTX += System.Environment.NewLine;
                            temp = temp.Substring(imax);
                        }
                        sH_FTX += temp;
                        sH_FTX += System.Environment.NewLine;
                    }
                    // The empty line separates the text of one INV segment from the next.
                    sH_FTX += System.Environment.NewLine;
                    break;
                case "ACB":
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Parses the date only for format 102, then assigns it by qualifier to the invoice date,
        /// period start or end, or due date, with a display string. The config flag bRzD chooses
        /// whether qualifier 3 or qualifiers 167 and 263 set the billing year and month.
        /// </summary>
        private void H_DTM(List<string> sEdiZeile)
        {
            List<string> t1 = explode(cES, sEdiZeile[1], cRI);

            DateTime t2;
            // Other formats get a fixed fallback date and an error note, and the qualifier
            // handling below still runs.
            if (t1[2].Equals("102"))
            {
                int t0 = 2000;
                try { t0 = int.Parse(t1[1].Substring(0, 4)); }
                catch { t0 = 1990; }
                int t12 = 1;
                try { t12 = int.Parse(t1[1].Substring(4, 2)); }
                catch { t12 = 1; }
                int t112 = 1;
                try { t112 = int.Parse(t1[1].Substring(6, 2)); }
                catch { t112 = 1; }
                t2 = new DateTime(t0, t12, t112);
            }
            else
            {
                t2 = new DateTime(1900, 1, 1);
                sError += "Unbekanntes DatumFormat.";
            }
            switch (t1[0])
            {
                //Rechnungsdatum | Rechnungsdatum (im Format Jahr Monat Tag, zB 20120101 für 1. Januar 2012)
                case "3":
                    m_datum = t2;
                    sM_Datum = "Rechnungsdatum:          " + t2.ToShortDateString();

                    // Year and month are the first four and the next two characters of the raw
                    // value, not of the parsed date, so they keep any leading zeros.
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bRzD, 0))
                    {
                        sm_RechJahr = t1[1].Substring(0, 4);
                        sm_RechMonat = t1[1].Substring(4, 2);
                    }
                    break;
                case "167":
                    m_vondate = t2;
                    sM_VonDate = "Abrechnungszeitraum vom: " + t2.ToShortDateString();

                    if (!(bool)GL_Config.getVCWert(enum_GLConfig.bRzD, 0))
                    {
                        sm_RechJahr = t1[1].Substring(0, 4);
                        sm_RechMonat = t1[1].Substring(4, 2);
                    }
                    break;
                //Beginn des Abrechnungszeitraums | Datum Beginn des Abrechnungszeitraums (im Format Jahr Monat Tag, zB 20120101 für 1. Januar 2012)                
                case "263":
                    m_vondate = t2;

                    if (!(bool)GL_Config.getVCWert(enum_GLConfig.bRzD, 0))
                    {
                        sm_RechJahr = t1[1].Substring(0, 4);
                        sm_RechMonat = t1[1].Substring(4, 2);
                    }
                    sM_VonDate = "Abrechnungszeitraum:     " + t1[1].Substring(0, 6);
                    break;
                case "168":
                    m_bisdate = t2;
                    sM_BisDate = "Rechnungsdatum:          " + t2.ToShortDateString();

                    break;
                case "206":
                    m_datum = t2;
                    bm_schlussre = true;
                    sM_Datum = "Rechnungsdatum:          " + t2.ToShortDateString();
                    break;
                case "194":
                    m_datum = t2;
                    bm_erstre = true;
                    sM_Datum = "Rechnungsdatum:          " + t2.ToShortDateString() + "      Erstrechnung!";
                    break;
                case "13":
                    m_zdatum = t2;
                    // Each due date is put in front of the earlier ones, so the latest comes first
                    // in the text.
                    sM_zDatum = t2.ToShortDateString() + " " + sM_zDatum;
                    break;
            }
        }

        /// <summary>
        /// Takes the invoice number after the last slash of element two, then sorts by document
        /// code. The listed codes stop the file and give it an error name, for example "x.V01"
        /// becomes "x.R01". Code 130 copies h_rfn into m_rfn.
        /// </summary>
        private void H_BGM(List<string> sEdiZeile)
        {
            sM_renu = "Rechnung Nummer:         ";
            m_renu = sEdiZeile[2].Substring(sEdiZeile[2].LastIndexOf("/") + 1);

            switch (sEdiZeile[1])
            {
                case "380":
                case "381":
                case "326":
                case "383":
                case "385":
                case "84": //EDI-Rechnung
                    oLogDatei.Log("Datei ist eine EDI-Rechnung" + sEdiZeile[1] + " Sie wurde nach:" + sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".R" + sDatei_Orginal.Substring(sDatei_Orginal.Length - 2) + "Umbenannt.");

                    sDatei_Fertig_XYZFehler = sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".R" + sDatei_Orginal.Substring(sDatei_Orginal.Length - 2);
                    DeleteCurrentFileFromTheFileList();
                    bStoppen = true;
                    break;
                case "130":  //Nachsendung einer Rechnung
                    // For EMM, the account becomes the invoice number.
                    m_rfn = h_rfn;
                    if (h_rfn.Equals("EMM")) m_bkto = m_renu;
                    sM_renu += "      ";
                    break;
                default:
                    sM_renu += "      ";
                    break;
            }
            // This overwrites m_bkto for every version except 99B, including what the cases above
            // set.
            if (!sVersion.Equals("99B"))
            {
                m_bkto = m_renu;
            }
            // Element three is the message function: 9 is normal, 7 marks a duplicate in the
            // display text, and other values add an error note.
            switch (sEdiZeile[3])
            {
                case "9":
                    break;  //EDI-Rechnung
                case "7":
                    sM_renu += "      <<EINZELVERBINDUNGSDUBLIKAT>>";
                    break;
                default:
                    sError = sError + "  Ursache:  Unerwarteter MessageFunctionCode" + System.Environment.NewLine;
                    sError = sError + "  Vorgehen: Bitte setzen Sie sich mit der Firma Brivevik in Verbindung und senden Sie uns die genannte EDIFACT Datei zu." + System.Environment.NewLine;
                    break;
            }
        }

        private void H_UNH(List<string> sEdiZeile)
        {
            // The first three characters of the message reference identify the kind of message;
            // only EVA is accepted without an error.
            string t1 = sEdiZeile[1].Substring(0, 3);
            switch (t1)
            {
                case "EVA":
                    break;
                default:
                    sError = sError + " Fehler! Unbekannte Kennung " + t1 + " im UNH-Segment (Message Header)." + System.Environment.NewLine;
                    break;
            }

            // Element two needs at least twelve characters, else Substring throws.
            if (sEdiZeile[2].Substring(0, 12).Equals("INVOIC:D:99B"))
            {
                sVersion = "99B";
            }
            else if (sEdiZeile[2].Substring(0, 12).Equals("INVOIC:D:95A"))
            {
                sVersion = "95A";
            }
            else
            {
                sError = sError + " Fehler! Unbekanntes Invoic " + t1 + " im UNH-Segment (Message Header)." + System.Environment.NewLine;
                sVersion = string.Empty;
            }

            // The header text is built only for a known version. File names of 60 or more
            // characters are put on their own line.
            if (sVersion.Equals("99B") || sVersion.Equals("95A"))
            {
                sUNH = "TELIS                                                                                               " + System.DateTime.Now.ToShortDateString() + System.Environment.NewLine;
                if (sDatei_Orginal.Length < 60)
                {
                    sUNH = sUNH + t1 + " Edifact-Einzelverbindung in Datei " + sDatei_Orginal + System.Environment.NewLine;
                }
                else
                {
                    sUNH = sUNH + t1 + " Edifact-Einzelverbindung in Datei " + System.Environment.NewLine;
                    sUNH = sUNH + sDatei_Orginal + System.Environment.NewLine;
                }

                if (sDatei_Orginal.Length < 60)
                {
                    sUNH = sUNH + t1 + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + sDatei_Orginal + System.Environment.NewLine;
                }
                else
                {
                    sUNH = sUNH + t1 + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + System.Environment.NewLine;
                    sUNH = sUNH + sDatei_Orginal + System.Environment.NewLine;
                }
                sUNH = sUNH + "--------------------------------------------------------------------------------------------------------------" + System.Environment.NewLine;
            }
        }

        /// <summary>
        /// Checks the syntax identifier and derives h_rfn from element two after its first five
        /// characters. When the rest starts with RFN, its last three characters are kept, so
        /// "12345RFNX01" gives "X01"; otherwise two characters are kept and an error is noted.
        /// </summary>
        private void H_UNB(List<string> sEdiZeile)
        {
            if (!sEdiZeile[1].Equals("UNOA:4"))
            {
                doError("Falscher SYNTAX IDENTIFIER");
            }

            h_rfn = sEdiZeile[2].Substring(5);
            if (h_rfn.Substring(0, 3).Equals("RFN"))
            {
                h_rfn = h_rfn.Substring(h_rfn.Length - 3, 3);
            }
            else
            {
                sError = sError + "Interchange Sender Code ist Unbekannt!" + h_rfn + System.Environment.NewLine;
                h_rfn = h_rfn.Substring(0, 2);
            }
            m_feld2 = sEdiZeile[3];

            // Element five has to contain a slash, else Substring gets a length of -1 and throws.
            sKennung = sEdiZeile[5].Substring(0, sEdiZeile[5].IndexOf("/"));
            string S_Typ = sEdiZeile[5].Substring(sEdiZeile[5].IndexOf("/") + 1);
        }

        /// <summary>
        /// A file is complete when a UNZ closed its UNH messages; UNH without UNZ mean a broken
        /// interchange.
        /// </summary>
        public bool isVollstaendig()
        {
            // The counts are compared: UNH 2 and UNZ 1 gives true; 0 and 0 gives true; UNH 1 and
            // UNZ 0 gives false; UNH 0 and UNZ 1 gives false.
            if ((iUNZ > 0 && iUNH >= iUNZ) || iUNH == iUNZ)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

}
