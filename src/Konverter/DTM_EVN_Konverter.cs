/*
 * Reads an EDIFACT INVOIC file of itemized call records one segment at a time and writes each call
 * item as an EVN row, along with lookup rows for its invoice source, material, tariff time and
 * carrier. EDIZeile receives each segment as a list of elements. A three-stage state (header, item
 * data, footer) routes it to the H_, D_ and S_ handlers, which only fill instance fields. An item
 * is written by SPEICHERN when a MOA or DTM has marked it and the next LIN or the UNS segment
 * arrives, so segment order decides when data is stored. All database work goes through the shared
 * Comand object; when Comand collects rows in a DataSet instead, SpeichernDataSet bulk copies
 * those tables afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Windows.Forms;
using TEL_Konverter.DB;
using Brivevik.TELIS.GL;
using Brivevik.TELIS.DB.DP.pFB;

namespace Brivevik.TELIS.Konverter
{
    /// <summary>
    /// Keeps the whole parse state of one file in instance fields. Header handlers set
    /// message-level values and item handlers overwrite item values. After each stored item only
    /// the amounts, the duration and the three be_ flags are cleared, so every other item field
    /// keeps its last value until a later segment overwrites it.
    /// </summary>
    public class DTM_EVN_Konverter : Konverter
    {
        #region Eigenschaften / Parameter

        /// <summary>
        /// Holds element 1 of the latest UNH segment; EDIZeile sets it for every message, even
        /// while bIAR makes the handlers skip segments.
        /// </summary>
        public string sZeileUNH;
        /// <summary>
        /// Collects error text that H_UNB, H_UNH, H_BGM and H_DTM append across the whole file; an
        /// ERROR segment replaces the entire value with its element 1 instead of appending.
        /// </summary>
        public string sError;
        /// <summary>
        /// Taken from the first component of UNH element 4 and parsed as Int64 when the file list
        /// is updated, so it must hold digits whenever FirstAndLastTransfer is also set.
        /// </summary>
        public string SequenceOfTransfers;
        public string FirstAndLastTransfer;
        /// <summary>
        /// Count of UNH segments; together with iUNZ it decides isVollstaendig, and doWork and
        /// initKonverter reset both to zero.
        /// </summary>
        public int iUNH;
        public int iUNZ;
        #endregion
        #region Variablen

        /// <summary>
        /// While true, EDIZeile passes no segment to any handler, and a UNT sets it back to false;
        /// the UNH, UNZ and ERROR bookkeeping still runs before this check.
        /// </summary>
        protected bool bIAR;
        protected string h_rfn;
        /// <summary>
        /// EDIZeile moves between these three flags: LIN switches header to data, UNS switches data
        /// to footer, and UNT switches the footer back to the header for the next message in the
        /// same file.
        /// </summary>
        protected bool bKopf;
        protected bool bDaten;
        protected bool bFuss;
        protected string sKennung;
        /// <summary>
        /// Raw NAD element list of that party; the matching _ID field holds the address ID that
        /// Comand.UpdateDataGetId returns in H_NAD, and SPEICHERN uses the SE and PK IDs as part of
        /// the RFN key.
        /// </summary>
        protected List<string> ls_Adress_SE;
        protected long lon_Adress_SE_ID;
        protected List<string> ls_Adress_BY;
        protected long lon_Adress_BY_ID;
        protected List<string> ls_Adress_IV;
        protected long lon_Adress_IV_ID;
        protected List<string> ls_Adress_PK;
        protected long lon_Adress_PK_ID;
        protected List<string> ls_Bank_SE;
        protected List<string> ls_Bank_SEBK;
        protected List<string> ls_Bank_IV;
        protected List<string> ls_Bank_IVBK;
        protected string sTelefon;
        protected string sFax;
        protected string sMail;
        protected string sInternet;
        /// <summary>
        /// Header VAT rate from H_TAX; before each item MOA, EDIZeile copies it into
        /// deUmsatzsteuersatzD, so an item rate from D_TAX lasts only until the next MOA.
        /// </summary>
        protected decimal deUmsatzsteuersatzH;
        protected decimal deUmsatzsteuersatzD;
        protected decimal deUmsatzsteuerDritte;
        /// <summary>
        /// Billing year (four characters) and month (two characters) cut from a DTM value in H_DTM;
        /// both stay null until such a DTM arrives, and SPEICHERN writes them into every EVN row
        /// and into EVN_VIEW_INFO.
        /// </summary>
        protected string sm_RechJahr;
        protected string sm_RechMonat;
        protected string sM_Lieferdatum;
        protected string sM_Datum;
        protected string sM_VonDate;
        protected string sM_BisDate;
        protected string sM_zDatum;
        protected string sM_Faellig;
        protected string e_Materialnummer;      //ServiceIdentifier, ServiceCode, ContentType, Zeitart, z.B. CHARGEZEIT / CHARGEZEIT 
        protected string e_Materialtext;        //Text der Materialnummer, z.B. HYPERLINE 

        protected string sEDIDatei;
        public string str_Konverterversion = "8.1.4.15";		//Versionsnummer
        public DateTime TS_Konverterstand = new DateTime(2024, 10, 24, 16, 20, 0);
        public string str_EdifactVersion = "Dokument-Version: 1.18";		//Versionsnummer	

        /// <summary>
        /// When true, D_RFF builds m_fkto from RFF values by LIN level, and H_NAD copies the
        /// customer number into m_bkto after every NAD.
        /// </summary>
        protected bool bABBV = false;		//Abzugsberechtigungsverband
        protected bool bELSY = false;		//Elsy-Rechung 
        protected bool bTTDN = false;		//T-Mobile-EVN Rechung ?
        protected string sVersion = String.Empty;
        protected string sUNH = String.Empty;
        protected bool bsofortgut = false;
        protected string sH_FTX = String.Empty;
        /// <summary>
        /// Values of header RFF segments, one field per qualifier, set in H_RFF from component 1 of
        /// element 1.
        /// </summary>
        protected string m_HrffFC = String.Empty;
        protected string m_HrffVA = String.Empty;
        protected string m_HrffAHO = String.Empty;
        protected string m_HrffALV = String.Empty;
        protected string m_HrffXA = String.Empty;
        protected string m_HrffAHL = String.Empty;
        protected string m_HrffAHM = String.Empty;
        protected string rff_RENU = String.Empty;
        protected string m_HrffZZZ = String.Empty;

        /// <summary>
        /// Set by D_LIN from the last component of the LIN segment's last element; D_IMD_F, D_IMD_C
        /// and D_RFF pick their target fields by this level.
        /// </summary>
        protected int iStufe = 0;                   // Geht 0 bis 3
        protected bool brechnung = true;
        protected int vorzeichen = 1;               //Wenn Gutschrift dann -1
        protected string datt = String.Empty;
        /// <summary>
        /// Set by D_MOA and D_DTM; EDIZeile calls SPEICHERN at the next LIN or UNS only while it is
        /// true, and SPEICHERN clears it first.
        /// </summary>
        protected bool bSpeichern = false;
        protected bool bEpSpeichern = false;

        protected string m_fkto = String.Empty;
        protected string m_kundennr = String.Empty;
        protected string m_bkto = String.Empty;
        protected string m_KST = String.Empty;
        protected string m_feld2 = String.Empty;
        protected string m_feld3 = String.Empty;
        protected string m_feld4 = String.Empty;
        protected string m_feld5 = String.Empty;
        /// <summary>
        /// Set by H_DTM for the header date qualifiers 194 and 206; unlike the item-level be_
        /// flags, they are not reset after each stored item.
        /// </summary>
        protected bool bm_erstre = false;
        protected bool bm_schlussre = false;
        protected bool bm_aenderung = false;
        protected string m_rechendate = String.Empty;
        /// <summary>
        /// Sender code copied from h_rfn when BGM carries document code 130; SPEICHERN, S_MOA,
        /// D_LIN and H_BGM compare it with "EMM" or "383" to pick special handling.
        /// </summary>
        protected string m_rfn = String.Empty;

        /// <summary>
        /// Message amounts set by S_MOA and D_MOA, each multiplied by vorzeichen; leereSpeicher
        /// sets all of them back to zero after each stored item.
        /// </summary>
        protected decimal m_mpay = 0.00m;
        protected decimal m_fix = 0.00m;
        protected decimal m_var = 0.00m;
        protected decimal m_ein = 0.00m;
        protected decimal m_fremd = 0.00m;
        protected decimal m_rabatt = 0.00m;
        protected decimal m_gutschrift = 0.00m;
        protected decimal m_netto = 0.00m;
        protected decimal m_ustpfl = 0.00m;
        protected decimal m_ustfix = 0.00m;
        protected decimal m_ustvar = 0.00m;
        protected decimal m_ustein = 0.00m;
        protected decimal m_ustfremd = 0.00m;
        protected decimal m_ustrabatt = 0.00m;
        protected decimal m_ustgutschr = 0.00m;
        protected decimal m_ust = 0.00m;
        protected decimal m_brutto = 0.00m;
        protected decimal m_uebertrag = 0.00m;
        protected decimal m_gesamt = 0.00m;
        protected DateTime? m_Lieferdatum = null;
        protected DateTime? m_datum = null;
        protected DateTime? m_vondate = null;
        protected DateTime? m_bisdate = null;
        protected DateTime? m_zdatum = null;
        protected string sM_Tarifzeit = String.Empty;
        protected string m_waehrung = String.Empty;
        protected string m_renu = String.Empty;
        protected string sM_renu = String.Empty;
        protected string m_hauptrfn = String.Empty;
        protected DateTime? m_faellig = null;
        protected string m_zahlart = String.Empty;

        /// <summary>
        /// Item period dates and first/final flags from D_DTM; SPEICHERN resets the three be_ flags
        /// after each stored item but leaves the two dates in place.
        /// </summary>
        protected DateTime? e_vondate = null;
        protected DateTime? e_bisdate = null;
        protected bool be_erstre = false;
        protected bool be_schlussre = false;
        protected bool be_aenderung = false;
        /// <summary>
        /// Call duration in minutes, rounded to two decimals by D_DTM qualifier 48; leereSpeicher
        /// sets it back to zero after each stored item.
        /// </summary>
        protected decimal e_Dauer = 0.00m;
        protected string e_fg_nr = String.Empty;
        protected long e_verbindung = 0;
        protected long e_menge = 0;
        protected string e_text = String.Empty;
        protected decimal e_epreis = 0.00m;
        protected decimal e_gpreis = 0.00m;
        protected string e_pf = String.Empty;
        protected int ie_ggruppe = 0;
        /// <summary>
        /// Extra text lines gathered from FTX, NAD, TAX, MOA and IMD segments; the list is created
        /// once per converter, and nothing in this class removes entries, so it grows over the
        /// whole run.
        /// </summary>
        protected List<string> ls_ZusatzText = new List<string>();
        protected string e_meinheit = String.Empty;
        protected string e_rufnummer = String.Empty;
        protected string e_startrufnummer = String.Empty;
        protected string e_zielrufnummer = String.Empty;
        protected string e_Ortsnetz = String.Empty;
        protected string e_zielort = String.Empty;
        protected string e_Startzeit = String.Empty;
        protected string e_Startdatum = String.Empty;
        protected string e_referenz = String.Empty;
        /// <summary>
        /// Range unit, lower bound and upper bound from D_RNG, kept as text; r_proz holds the
        /// percentage from D_PCD and goes back to "0" once a MOA with qualifier 25 has used it.
        /// </summary>
        protected string r_einh = String.Empty;
        protected string r_von = String.Empty;
        protected string r_bis = String.Empty;
        protected string r_proz = "0";
        /// <summary>
        /// The single command object for every read and write; Initaliesiere creates it, and all
        /// three constructors call Initaliesiere, so every later method relies on it being set.
        /// </summary>
        private cmd_BASIS Comand;
        /// <summary>
        /// IDs returned by the lookup and insert calls in SPEICHERN and reused within the same call
        /// to build the EVN row and its link to the EDI file.
        /// </summary>
        private long lon_ID_EVN;
        private long lon_ID_EVN_TARIFZEIT;
        private long lon_ID_EVN_CARRIER;
        private long lon_ID_RFN;
        private long lon_ID_Material;
        private bool _bSichtbar = false;
        #endregion
        /// <summary>
        /// Exposes the DataSet inside Comand; DS_SPEICHERN bulk copies each of its tables when
        /// Comand collects rows instead of writing them directly.
        /// </summary>
        public DataSet ds_Ziel { get { return Comand.ds; } }

        #region Properties

        public DateTime dt_Startzeit { get; set; }

        public DateTime dt_Endzeit { get; set; }

        /// <summary>
        /// Passed to the base class and to cmd_BASIS; when it is true, Initaliesiere makes Comand
        /// write into its DataSet instead of into the database.
        /// </summary>
        public bool bo_Nutze_MS_DB { get; set; }

        #endregion
        #region Referenzierte-Prozeduren

        //Konstruktoren
        public DTM_EVN_Konverter(string _sDatei, bool bo_Nutze_MS_DB)
            : base(new GL_Connection(bo_Nutze_MS_DB).Connection, "ETM", bo_Nutze_MS_DB, new KonvertierungsWeg())
        {
            // Must be set before Initaliesiere, which reads this property to configure Comand.
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;

            // All three paths are "." here, and Comand gets the connection of a new GL_Connection
            // rather than the connection object handed to the base constructor.
            Initaliesiere(".", ".", ".", new GL_Connection(this.bo_Nutze_MS_DB).Connection);

            // Set after Initaliesiere; initKonverter assigns the same value again for runs that
            // start there.
            str_DateiEndungKonvertiert = "Z";

            // The complete conversion runs inside the constructor, so by the time construction
            // returns the file has been processed and the connection closed.
            doWork(_sDatei);
        }
        public DTM_EVN_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con, bool bo_Nutze_MS_DB)
            : base(Con, "ETM", bo_Nutze_MS_DB, new KonvertierungsWeg())
        {
            // This overload only prepares paths and the database and never calls doWork, so
            // reading a file is left to the caller.
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);

            str_DateiEndungKonvertiert = "Z";
        }
        public DTM_EVN_Konverter(string _sDatei, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con, bool bSichtbar, bool bo_Nutze_MS_DB)
            : base(Con, "ETM", bo_Nutze_MS_DB, new KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            // The input file is given directly, so the ELFE path is only "."; bSichtbar later
            // decides whether doWork ends with a message box or with console output.
            Initaliesiere(".", strPfad_EDIS, strPfad_LOGS, Con);

            _bSichtbar = bSichtbar;

            str_DateiEndungKonvertiert = "Z";
            doWork(_sDatei);
        }

        protected void Initaliesiere(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con)
        {
            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            // Pattern for picking input files; the constructors set the extension for converted
            // files separately.
            str_DateiEndungVorKonvertieren = "*.ETM";
            try
            {
                // Comand is built on the connection passed in, and the log object below receives
                // it, so logging and conversion share one command object.
                Comand = new cmd_BASIS(Con, bo_Nutze_MS_DB);
                // In this mode, rows are gathered only in Comand's DataSet, and DS_SPEICHERN
                // writes them later by bulk copy.
                if (bo_Nutze_MS_DB)
                {
                    Comand.bo_SchreibeDS = true;
                    Comand.bo_SchreibeZuDB = false;
                }
                // The connection is opened here and closed at the end of doWork; a failure to open
                // is only printed to the console, and construction continues.
                Comand.Connection.Open();

                if (Comand.Connection.State != ConnectionState.Open)
                    throw new Exception("Kein Verbindung zur Datenbank.[DTM_EVN_Konverter]");
            }
            catch (Exception expSE)
            {
                Console.WriteLine(expSE);
            }
            // Created after the try block, so this step also runs when opening the connection
            // failed.
            oDB_LOG = new DB_LOG_BASIS(Comand, bo_Nutze_MS_DB);
        }

        private void doWork(string _sDatei)
        {
            // Resets the counters and the routing flags so that every file starts in the header
            // stage with no skipped message.
            iUNH = 0;
            iUNZ = 0;
            bIAR = false;
            bKopf = true;
            bDaten = false;
            bFuss = false;

            oLogDatei.Log(String.Empty);
            oLogDatei.Log("Start EDI Aufbereitung für EVN-T-Mobile für die Datei: " + _sDatei);
            // Start receives the file name; the following line reads the field sDatei instead of
            // _sDatei.
            Start(_sDatei);
            // Takes the name between the last backslash and the last dot, dot included: for
            // "C:\in\A.ETM" the start is 6 and the length 7 - 5 = 2, giving "A.", which is
            // appended to the EDIS path.
            sEDIDatei = strPfad_EDIS + sDatei.Substring(sDatei.LastIndexOf(@"\") + 1, sDatei.LastIndexOf(".") - sDatei.LastIndexOf(@"\"));
            oLogDatei.Log("Quell-Datei: " + sEDIDatei);

            doEDIDatei();
            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für EVN-T-Mobile ");

            KonvertierenErfolgreichFertig();

            // Closed once after the whole file; DS_SPEICHERN opens and closes the connection again
            // around each bulk copy.
            Comand.Connection.Close();

            // Visible runs end with a message box and other runs with a console line carrying the
            // same text.
            if (_bSichtbar)
                MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für EVN-T-Mobile am " + DateTime.Now.ToString() + " Uhr ");
            else
                Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für EVN-T-Mobile am " + DateTime.Now.ToString() + " Uhr ");
        }

        protected override void initKonverter()
        {
            // Resets the same counters and routing flags as doWork, so a run that does not go
            // through doWork also starts in the header stage.
            iUNH = 0;
            iUNZ = 0;
            bIAR = false;
            bKopf = true;
            bDaten = false;
            bFuss = false;

            str_DateiEndungKonvertiert = "Z";

            oLogDatei.Log(String.Empty);
            oLogDatei.Log("Start EDI Aufbereitung für ELMO-EVN T-Mobile für die Datei: ");
        }

        public override DialogResult KonfiguriereKonverter(string strTitel)
        {
            // There is no configuration dialog; None is returned for any title.
            return DialogResult.None;
        }
        #endregion

        protected override long? get_ID_EDI_DATEI(string str_Datei)
        {
            // Forwards to the base overload with Comand, so the base lookup uses this converter's
            // connection.
            return get_ID_EDI_DATEI(str_Datei, Comand);
        }
        protected override void DeleteCurrentFileFromTheFileList()
        {
            // Same delegation with Comand as the EDI file lookup above.
            DeleteCurrentFileFromTheFileList(Comand);
        }

        protected void UpdateCurrentFileFromTheFileList(long lonIN_FOLGE, string strCH_TYP)
        {
            UpdateCurrentFileFromTheFileList(Comand, lonIN_FOLGE, strCH_TYP);
        }

        protected override bool isDuplikatEinlesen()
        {
            // The configuration flag bDuplikat_DTM_Einlesen is returned as it stands, cast to
            // bool.
            return (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_DTM_Einlesen);
        }

        private static string SqlText(string str_Wert)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal: "O'Neil"
            // becomes "O''Neil"; null becomes an empty string.
            return str_Wert == null ? String.Empty : str_Wert.Replace("'", "''");
        }

        private void SetzeINFOTabellen(string str_Jahr, string str_Monat)
        {
            // Gibt es Zeilen für das Jahr und den Monat
            if (str_Monat.Length == 1)
                str_Monat = "0" + str_Monat;
            DataTable dt_ExistJahrMonat = Comand.LoadDataTable("Select ID_EVN_VIEW_INFO FROM EVN_VIEW_INFO WHERE CH_RECHJAHR = '" + SqlText(str_Jahr) + "' AND CH_RECHMONAT = '" + SqlText(str_Monat) + "'");

            // A row is inserted only when none exists for the year and month, so this method never
            // adds a second row for the same pair.
            if (dt_ExistJahrMonat.Rows.Count == 0)
            {
                Comand.UpdateDataTable("INSERT INTO EVN_VIEW_INFO (CH_RECHJAHR, CH_RECHMONAT) VALUES('" + SqlText(str_Jahr) + "', '" + SqlText(str_Monat) + "')");
            }
        }

        public override void EDIZeile(List<string> sEdiZeile, long lonEdiZeile)
        {
            // This bookkeeping runs before the bIAR check, so isVollstaendig also counts messages
            // whose content is skipped.
            if (sEdiZeile[0] == "UNH")
            {
                iUNH += 1;
                sZeileUNH = sEdiZeile[1];
            }
            if (sEdiZeile[0] == "ERROR")
            {
                sError = sEdiZeile[1];
            }
            if (sEdiZeile[0] == "UNZ")
            {
                iUNZ += 1;
            }

            // While bIAR is set, only UNT is looked at, and it clears the flag.
            if (bIAR)
            {
                if (sEdiZeile[0] == "UNT")
                    bIAR = false;
            }
            else
            {
                #region Kopf

                // Header stage: segments fill message-level fields until the first LIN.
                if (bKopf)
                {
                    switch (sEdiZeile[0])
                    {
                        case "UNB":
                            H_UNB(sEdiZeile);
                            break;
                        case "UNH":
                            H_UNH(sEdiZeile); // Kürzung der Anzeige Kopfdaten / Auswahl von detailierter und Einzelverbindungsrechnung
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
                            // LIN ends the header. Because bDaten is checked after this switch,
                            // the same LIN is handled again by the data block in this call, where
                            // D_LIN reads its level.
                            bKopf = false;
                            bDaten = true;
                            H_LIN(sEdiZeile);
                            break;
                        default:
                            break;
                    }
                }
                #endregion

                #region Daten
                // Data stage: every segment between the first LIN and UNS belongs to the current
                // item.
                if (bDaten)
                {
                    switch (sEdiZeile[0])
                    {
                        case "LIN":
                            // The item gathered so far is stored before D_LIN changes iStufe and
                            // the item fields for the next one.
                            if (bSpeichern)
                                SPEICHERN();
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
                            // Every MOA starts again from the header VAT rate, so a rate read by
                            // D_TAX holds only until the next MOA.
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
                        case "UNS":
                            // The last item of the message is stored here because no further LIN
                            // follows; the footer block then runs in the same call but has no case
                            // for UNS.
                            if (bSpeichern)
                                SPEICHERN();
                            bDaten = false;
                            bFuss = true;
                            break;
                        default:
                            break;
                    }
                }
                #endregion

                #region Fuss

                // Footer stage: totals and tax lines after UNS, until UNT.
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
                            // UNT returns to the header stage, so a following UNH in the same file
                            // starts a new message with the same field state.
                            bKopf = true;
                            bDaten = false;
                            bFuss = false;
                            break;
                        default:
                            break;
                    }
                }
                #endregion
            }
        }

        public override void SpeichernDataSet()
        {
            DS_SPEICHERN();
        }

        private void DS_SPEICHERN()
        {
            // Runs only when Comand collected rows instead of writing them; otherwise the rows are
            // already in the database and nothing happens.
            if (!this.Comand.bo_SchreibeZuDB)
            {
                foreach (DataTable dt_Insert in this.ds_Ziel.Tables)
                {
                    // The query returns is_identity of the table's identity column, so
                    // lonPrimaryKey is 1 only for a table that has one.
                    long lonPrimaryKey = this.Comand.UpdateDataTableGetNewId("select cast(ic.is_identity as bigint) from sys.tables t left join sys.identity_columns ic on t.object_id = ic.object_id where t.name = '" + dt_Insert.TableName + "'");
                    this.oLogDatei.Log("Beginne Import von " + dt_Insert.TableName + " mit " + dt_Insert.Rows.Count.ToString() + " Zeilen " + (this.Comand.dic_IDs.ContainsKey(dt_Insert.TableName) ? "mit " : "ohne ") + "Primärschlüssel");
                    // Explicit IDs are switched on only when Comand recorded an ID for this table
                    // and the table has an identity column; the same test after the copy switches
                    // them off again.
                    if (this.Comand.dic_IDs.ContainsKey(dt_Insert.TableName) && lonPrimaryKey == 1)
                    {
                        this.Comand.UpdateDataTable("SET IDENTITY_INSERT " + dt_Insert.TableName + " ON");
                    }

                    // KeepIdentity keeps the ID values already in the DataTable instead of letting
                    // the server assign new ones.
                    System.Data.SqlClient.SqlBulkCopyOptions bulkCopyOptions = System.Data.SqlClient.SqlBulkCopyOptions.KeepIdentity;
                    System.Data.SqlClient.SqlBulkCopy bulkCopy = new System.Data.SqlClient.SqlBulkCopy((System.Data.SqlClient.SqlConnection)this.Comand.Connection, bulkCopyOptions, null);
                    bulkCopy.DestinationTableName = dt_Insert.TableName;
                    // SqlBulkCopy counts this timeout in seconds.
                    bulkCopy.BulkCopyTimeout = 50000;
                    // Columns are mapped by equal names, so every DataTable column must exist
                    // under the same name in the target table.
                    foreach (DataColumn dcCol in dt_Insert.Columns)
                    {
                        // Spalten der DataTable mit den Spalten im SQL Server mappen
                        bulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(dcCol.ColumnName, dcCol.ColumnName));
                    }

                    try
                    {
                        // Opened for each table and closed in finally even when WriteToServer
                        // throws; the exception still propagates to the caller.
                        this.Comand.Connection.Open();
                        bulkCopy.WriteToServer(dt_Insert);
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                    finally
                    {
                        this.Comand.Connection.Close();
                    }
                    if (this.Comand.dic_IDs.ContainsKey(dt_Insert.TableName) && lonPrimaryKey == 1)
                    {
                        this.Comand.UpdateDataTable("SET IDENTITY_INSERT " + dt_Insert.TableName + " OFF");
                        // After the copy, the identity seed is set to the ID stored in dic_IDs for
                        // this table, so later inserts by the server continue from that value.
                        this.Comand.UpdateDataTable("DBCC CHECKIDENT (" + dt_Insert.TableName + ", reseed, " + this.Comand.dic_IDs[dt_Insert.TableName] + ")");
                    }
                    this.oLogDatei.Log("Import abgeschlossen!");
                }
            }
        }

        private void SPEICHERN()
        {
            // Cleared first, so the early return below also ends the pending item.
            bSpeichern = false;
            if (bELSY)
            {
                // For ELSY files, m_rechendate takes four characters starting at index 2 of the
                // short date string, whose layout depends on the current culture.
                if (m_datum != null)
                    m_rechendate = m_datum.Value.ToShortDateString().Substring(2, 4);
            }
            // Items under sender code 383 are dropped while iAPPGL_SystemiSRA is 0. Because this
            // returns before leereSpeicher, their amounts and duration remain in the fields.
            if (m_rfn.Equals("383") && iAPPGL_SystemiSRA == 0)
            {
                return;
            }
            else if (m_rfn.Equals("383") && iAPPGL_SystemiSRA == 1)
            {
                // With iAPPGL_SystemiSRA at 1, the total moves into the unit price and BETRAG is
                // written as zero.
                e_epreis = e_gpreis;
                e_gpreis = 0.00m;
            }


            #region RFN

            // Keys, Values and Parameter get one entry per column in the same order, so one index
            // refers to one column in all three lists; KeyCheck names only the columns passed as
            // the check set.
            List<string> Keys_rfn = new List<string>();
            List<object> Values_rfn = new List<object>();
            List<object> Parameter_rfn = new List<object>();
            List<string> KeyCheck_rfn = new List<string>();

            Keys_rfn.Add("CH_RFN");
            Values_rfn.Add(h_rfn);
            // h_rfn comes from H_UNB; for the parameter list, null is replaced by an empty string.
            Parameter_rfn.Add((h_rfn != null) ? h_rfn : "");
            KeyCheck_rfn.Add("CH_RFN");

            Keys_rfn.Add("SERVICEPROVIDER_ID");
            Values_rfn.Add(lon_Adress_SE_ID);
            Parameter_rfn.Add(lon_Adress_SE_ID);
            KeyCheck_rfn.Add("SERVICEPROVIDER_ID");

            Keys_rfn.Add("AUSKUNFTSSTELLE_ID");
            Values_rfn.Add(lon_Adress_PK_ID);
            Parameter_rfn.Add(lon_Adress_PK_ID);
            KeyCheck_rfn.Add("AUSKUNFTSSTELLE_ID");

            // The RFN row is identified by sender code and the SE and PK address IDs from H_NAD;
            // if those NAD segments did not come before the first item, both IDs are still 0.
            lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", Keys_rfn, Parameter_rfn, Values_rfn, "ID_RFN", KeyCheck_rfn.ToArray());
            #endregion

            #region Material

            List<string> Keys_Material = new List<string>();
            List<object> Values_Material = new List<object>();
            List<object> Parameter_Material = new List<object>();
            List<string> KeyCheck_Material = new List<string>();

            Keys_Material.Add("CH_MATNUMMER");
            Values_Material.Add(e_Materialnummer);
            Parameter_Material.Add((e_Materialnummer != null) ? e_Materialnummer : string.Empty);
            KeyCheck_Material.Add("CH_MATNUMMER");

            Keys_Material.Add("VC_MATTEXT");
            Values_Material.Add(e_Materialtext);
            Parameter_Material.Add((e_Materialtext != null) ? e_Materialtext : string.Empty);
            KeyCheck_Material.Add("VC_MATTEXT");

            // Every column is in the check set, so material number and text together identify the
            // material row.
            lon_ID_Material = Comand.InsertDataGetNewId("EVN_MATERIAL", Keys_Material, Parameter_Material, Values_Material, "ID_EVN_MATERIAL", Keys_Material.ToArray());
            #endregion

            #region Tarifzeit

            List<string> Keys_Tarifzeit = new List<string>();
            List<object> Values_Tarifzeit = new List<object>();
            List<object> Parameter_Tarifzeit = new List<object>();
            List<string> KeyCheck_Tarifzeit = new List<string>();

            Keys_Tarifzeit.Add("CH_TARIFZEIT");
            Values_Tarifzeit.Add(sM_Tarifzeit);
            // sM_Tarifzeit comes from D_DTM qualifier 326 and is not cleared by leereSpeicher, so
            // an item without its own value reuses the previous one.
            Parameter_Tarifzeit.Add((sM_Tarifzeit != null) ? sM_Tarifzeit : string.Empty);
            KeyCheck_Tarifzeit.Add("CH_TARIFZEIT");

            lon_ID_EVN_TARIFZEIT = Comand.UpdateDataGetId("EVN_TARIFZEIT", Keys_Tarifzeit, Parameter_Tarifzeit, Values_Tarifzeit, "ID_EVN_TARIFZEIT", KeyCheck_Tarifzeit.ToArray());
            #endregion

            #region Carrier

            List<string> Keys_Carrier = new List<string>();
            List<object> Values_Carrier = new List<object>();
            List<object> Parameter_Carrier = new List<object>();
            List<string> KeyCheck_Carrier = new List<string>();

            Keys_Carrier.Add("CH_CARRIER");
            // Carrier code and text are constants, so every item refers to the same carrier row.
            Values_Carrier.Add("1071");
            Parameter_Carrier.Add("1071");
            KeyCheck_Carrier.Add("CH_CARRIER");

            Keys_Carrier.Add("VC_CARTEXT");
            Values_Carrier.Add("Deutsche Telekom Mobilfunk");
            Parameter_Carrier.Add("Deutsche Telekom Mobilfunk");
            KeyCheck_Carrier.Add("VC_CARTEXT");

            lon_ID_EVN_CARRIER = Comand.UpdateDataGetId("EVN_CARRIER", Keys_Carrier, Parameter_Carrier, Values_Carrier, "ID_EVN_CARRIER", KeyCheck_Carrier.ToArray());
            #endregion

            #region EVN
            List<string> Keys = new List<string>();
            List<object> Values = new List<object>();
            List<object> Parameter = new List<object>();
            List<string> KeyCheck = new List<string>();

            Keys.Add("RFN_ID");
            // RFN_ID links the call to the row obtained above but is not part of the check set.
            Values.Add(lon_ID_RFN);
            Parameter.Add(lon_ID_RFN);
            // Hier wird die Variable NICHT übernommen und stattdessen ein Leerstring eingefügt
            Keys.Add("FKTO");
            Parameter.Add("");
            Values.Add(m_fkto.Trim());
            KeyCheck.Add("FKTO");

            Keys.Add("RUFNUMMER");
            // Phone number, billing year and month, start date and time and target number join
            // FKTO in the check set.
            Values.Add(e_rufnummer.Trim());
            Parameter.Add((e_rufnummer != null) ? e_rufnummer : string.Empty);
            KeyCheck.Add("RUFNUMMER");

            Keys.Add("CH_RECHJAHR");
            Values.Add(sm_RechJahr.Trim());
            Parameter.Add((sm_RechJahr != null) ? sm_RechJahr : "");
            KeyCheck.Add("CH_RECHJAHR");

            Keys.Add("CH_RECHMONAT");
            Values.Add(sm_RechMonat.Trim());
            Parameter.Add((sm_RechMonat != null) ? sm_RechMonat : "");
            KeyCheck.Add("CH_RECHMONAT");

            Keys.Add("DA_DATUM");
            Values.Add(e_Startdatum.Trim());
            Parameter.Add((e_Startdatum != null) ? e_Startdatum : string.Empty);
            KeyCheck.Add("DA_DATUM");

            Keys.Add("CH_ZEIT");
            Values.Add(e_Startzeit.Trim());
            Parameter.Add((e_Startzeit != null) ? e_Startzeit : string.Empty);
            KeyCheck.Add("CH_ZEIT");

            Keys.Add("ZIELNUMMER");
            Values.Add(e_zielrufnummer.Trim());
            Parameter.Add((e_zielrufnummer != null) ? e_zielrufnummer : string.Empty);
            KeyCheck.Add("ZIELNUMMER");

            Keys.Add("DAUER");
            // From here on, columns are written but not added to KeyCheck, so duration, quantity,
            // unit, amount, currency, places and the lookup IDs take no part in the check set.
            Values.Add(e_Dauer);
            Parameter.Add(e_Dauer);

            Keys.Add("ANZAHL");
            Values.Add(e_menge);
            // The parameter is cast to decimal while Values keeps the long.
            Parameter.Add((decimal)e_menge);

            Keys.Add("EINHEITEN");
            Values.Add(e_meinheit.Trim());
            Parameter.Add((e_meinheit != null) ? e_meinheit : string.Empty);

            Keys.Add("BETRAG");
            Values.Add(e_gpreis);
            Parameter.Add(e_gpreis);

            Keys.Add("WAEHRUNG");
            Values.Add(m_waehrung.Trim());
            Parameter.Add((m_waehrung != null) ? m_waehrung : string.Empty);

            Keys.Add("CH_ORTSNETZ");
            Values.Add(e_Ortsnetz.Trim());
            Parameter.Add((e_Ortsnetz != null) ? e_Ortsnetz : string.Empty);

            Keys.Add("CH_ZIELORT");
            Values.Add(e_zielort.Trim());
            Parameter.Add((e_zielort != null) ? e_zielort : string.Empty);

            Keys.Add("EVN_TARIFZEIT_ID");
            Values.Add(lon_ID_EVN_TARIFZEIT);
            Parameter.Add(lon_ID_EVN_TARIFZEIT);

            Keys.Add("EVN_CARRIER_ID");
            Values.Add(lon_ID_EVN_CARRIER);
            Parameter.Add(lon_ID_EVN_CARRIER);

            Keys.Add("EVN_MATERIAL_ID");
            Values.Add(lon_ID_Material);
            Parameter.Add(lon_ID_Material);

            // The new EVN ID is needed below for the row that links the call to the EDI file.
            lon_ID_EVN = Comand.InsertDataGetNewId("EVN", Keys, Parameter, Values, "ID_EVN", KeyCheck.ToArray());
            // Runs after every stored item, so each item costs one lookup on EVN_VIEW_INFO with
            // the current year and month.
            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat);

            // The link row is written only when the base class holds an ID for the current EDI
            // file.
            if (lon_IDausEDI_DATEI != null)
            {
                #region Selektions-StG
                List<string> Keys_StG = new List<string>();
                List<object> Values_StG = new List<object>();
                List<object> Parameter_StG = new List<object>();
                List<string> KeyCheck_StG = new List<string>();


                Keys_StG.Add("EVN_ID");
                Values_StG.Add(lon_ID_EVN);
                Parameter_StG.Add(lon_ID_EVN);
                KeyCheck_StG.Add("EVN_ID");

                Keys_StG.Add("RECH_EDI_ID");
                Values_StG.Add(lon_IDausEDI_DATEI);
                Parameter_StG.Add(lon_IDausEDI_DATEI != null ? lon_IDausEDI_DATEI : 0L);
                KeyCheck_StG.Add("RECH_EDI_ID");

                Comand.InsertDataIfNotExistsGetId("EVN_JJJJ_EDI_DATEI", Keys_StG.ToArray(), Parameter_StG.ToArray(), Values_StG.ToArray(), "ID_EVN_JJJJ_EDI_DATEI", KeyCheck_StG.ToArray());
                #endregion
            }
            #endregion
            // Only amounts, duration and the be_ flags are reset; phone numbers, texts, dates,
            // unit, quantity and prices carry over to the next item unless a later segment
            // overwrites them.
            leereSpeicher();
            be_erstre = false;
            be_schlussre = false;
            be_aenderung = false;
        }

        private void leereSpeicher()
        {
            // Zeroes the message amounts and the item duration; it is called only from SPEICHERN,
            // so footer totals read after UNS stay until the next stored item.
            m_mpay = 0.00m;
            m_fix = 0.00m;
            m_var = 0.00m;
            m_ein = 0.00m;
            m_fremd = 0.00m;
            m_rabatt = 0.00m;
            m_gutschrift = 0.00m;
            m_netto = 0.00m;
            m_ustpfl = 0.00m;
            m_ustfix = 0.00m;
            m_ustvar = 0.00m;
            m_ustein = 0.00m;
            m_ustfremd = 0.00m;
            m_ustrabatt = 0.00m;
            m_ustgutschr = 0.00m;
            m_ust = 0.00m;
            m_brutto = 0.00m;
            m_uebertrag = 0.00m;
            m_gesamt = 0.00m;
            e_Dauer = 0.00m;
        }

        private void S_TAX(List<string> sEdiZeile)
        {
            // Only qualifier 3 is handled. With VTP, the rate is component 3 of element 3, parsed
            // with the current culture.
            if (sEdiZeile[1].Equals("3"))
            {
                List<string> ls_Temp = explode(cES, sEdiZeile[3], true, cRI);
                if (sEdiZeile[2].Equals("VTP"))
                {
                    deUmsatzsteuerDritte = decimal.Parse(ls_Temp[3]);
                }

                // Element 6 equal to "E" adds a fixed note to the extra text.
                if (sEdiZeile.Count > 6)
                {
                    if (sEdiZeile[6].Equals("E"))
                    {
                        ls_ZusatzText.Add("Positionen ReverseCharge Inland wird CODE E ausgewiesen. (Wiederverkäufer)");
                    }
                }
            }
        }

        private void S_MOA(List<string> sEdiZeile)
        {
            // Element 1 is split into the amount qualifier (component 0) and the amount (component
            // 1).
            List<string> ls_Temp = explode(cES, sEdiZeile[1], cRI);
            decimal m_Wert;
            try
            {
                m_Wert = decimal.Parse(ls_Temp[1]);
            }
            catch
            {
                m_Wert = 0;
            }

            switch (ls_Temp[0])
            {
                case "9":
                    m_gesamt = m_Wert * vorzeichen;
                    break;
                case "77":
                    m_brutto = m_Wert * vorzeichen;
                    // For the EMM sender, amount 77 also becomes the total.
                    if (m_rfn.Equals("EMM"))
                    {
                        m_gesamt = m_Wert * vorzeichen;
                    }
                    break;
                case "79":
                    m_netto = m_Wert * vorzeichen;
                    break;
                case "125":
                    // Only the first non-zero taxable amount is kept: 125 with 100 followed by 125
                    // with 50 leaves m_ustpfl at 100 when vorzeichen is 1.
                    if (this.m_ustpfl == decimal.Zero)
                    {
                        m_ustpfl = m_Wert * vorzeichen;
                    }
                    break;
                case "124":
                    if (this.m_ustpfl == decimal.Zero)
                    {
                        m_ust = m_Wert * vorzeichen;
                    }
                    break;
                case "136":
                    // Each case multiplies by vorzeichen, so the sign of every footer amount
                    // follows that one factor.
                    m_uebertrag = m_Wert * vorzeichen;
                    break;
                case "132":
                    m_mpay = m_Wert * vorzeichen;
                    break;
                default:
                    break;
            }
        }

        private void D_RNG(List<string> sEdiZeile)
        {
            // Element 2 must have at least three components: unit, lower bound and upper bound,
            // all kept as text.
            List<string> ls_Temp = explode(cES, sEdiZeile[2], cRI);
            r_einh = ls_Temp[0];
            r_von = ls_Temp[1];
            r_bis = ls_Temp[2];
        }

        private void D_PCD(List<string> sEdiZeile)
        {
            List<string> ls_Temp = explode(cES, sEdiZeile[1], cRI);
            // The percentage stays as text until a MOA with qualifier 25 writes it into a discount
            // note.
            r_proz = ls_Temp[1];
        }

        private void D_COM(List<string> sEdiZeile)
        {
            List<string> ls_Temp = explode(cES, sEdiZeile[1], cRI);
            switch (ls_Temp[1])
            {
                case "FX":
                    string e_Rufnr_FAX = ls_Temp[1];
                    break;
                case "TE":
                    string e_Rufnr_TELE = ls_Temp[1];
                    break;
                case "EM":
                    string e_Rufnr_MAIL = ls_Temp[1];
                    break;
                case "AH":
                    string e_Rufnr_INT = ls_Temp[1];
                    break;
                default:
                    break;
            }
        }

        private void D_NAD(List<string> sEdiZeile)
        {
            // DP needs at least six elements: element 3 goes to m_KST and element 5 becomes a text
            // line; SU adds element 3 as a text line.
            switch (sEdiZeile[1])
            {
                case "DP":
                    m_KST = sEdiZeile[3];
                    ls_ZusatzText.Add(sEdiZeile[5]);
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

            // The rate is component 5 of element 5; it replaces the header rate that EDIZeile
            // copied at the last MOA.
            List<string> ls_Temp = explode(cES, sEdiZeile[5], cRI);
            deUmsatzsteuersatzD = decimal.Parse(ls_Temp[5]);
            if (sEdiZeile.Count > 6)
            {
                if (sEdiZeile[6].Equals("E"))
                {
                    ls_ZusatzText.Add("Positionen ReverseCharge Inland wird CODE E ausgewiesen.");
                }
            }
        }

        private void D_RFF(List<string> sEdiZeile) //++++++++++++ ABBV
        {
            List<string> ls_Temp = explode(cES, sEdiZeile[1], cRI);
            // In ABBV or TTDN mode, level 0 replaces m_fkto and level 1 appends to it, so a
            // level-1 RFF after a level-0 one joins both values. Without these modes, each value
            // is appended to e_referenz followed by a space.
            if (this.bABBV || this.bTTDN)
            {
                if (iStufe == 0)
                {
                    m_fkto = ls_Temp[1];
                }
                if (iStufe == 1)
                {
                    m_fkto = m_fkto + ls_Temp[1];
                }
            }
            else
                e_referenz = e_referenz + ls_Temp[1] + " ";
        }

        private void D_PRI(List<string> sEdiZeile)
        {
            List<string> ls_Temp = explode(cES, sEdiZeile[1], cRI);
            // The unit price is component 1, converted by StringToDecimal.
            e_epreis = StringToDecimal(ls_Temp[1]);
            bEpSpeichern = true;
        }

        private void D_LOC(List<string> sEdiZeile)
        {
            // Logs the location qualifier and the element count at debug level.
            oLogDatei.Log("D_LOC+" + sEdiZeile[1] + "+" + sEdiZeile.Count, enum_State_LOG.Debug);
            // Qualifier 8 fills the target number and place, qualifier 5 the start number and
            // local network; other qualifiers are ignored.
            if (sEdiZeile[1].Equals("8"))
            {
                #region Zielnummer

                if (sEdiZeile.Count > 2)
                {
                    // Because the test is IndexOf > 0, a separator at position 0 is not treated as
                    // a split, and the whole element becomes the number.
                    if (sEdiZeile[2].IndexOf(cES) > 0)
                    {
                        List<string> ls_TempRuf_Ziel = explode(cES, sEdiZeile[2]);
                        e_zielrufnummer = ls_TempRuf_Ziel[0];
                        if (ls_TempRuf_Ziel.Count > 1)
                        {
                            // With element "12345" + cES + "ABC", the number is "12345" and the
                            // place is "ABC"; with more components, the place is always the last
                            // one, passed through VariablerSubString with 0 and 60.
                            e_zielort = VariablerSubString(ls_TempRuf_Ziel[ls_TempRuf_Ziel.Count - 1], 0, 60);
                        }
                    }
                    else
                    {
                        e_zielrufnummer = sEdiZeile[2];
                    }
                }
                #endregion
            }
            else if (sEdiZeile[1].Equals("5"))
            {
                #region Startrufnummer
                if (sEdiZeile.Count > 2)
                {
                    if (sEdiZeile[2].IndexOf(cES) > 0)
                    {
                        List<string> ls_TempRuf_Start = explode(cES, sEdiZeile[2]);
                        e_startrufnummer = ls_TempRuf_Start[0];
                        if (ls_TempRuf_Start.Count > 1)
                        {
                            // Same split as for the target number: the first component is the
                            // number and the last one is the local network.
                            e_Ortsnetz = VariablerSubString(ls_TempRuf_Start[ls_TempRuf_Start.Count - 1], 0, 60);
                        }
                    }
                    else
                    {
                        e_startrufnummer = sEdiZeile[2];
                    }
                }
                #endregion
            }
        }

        private void D_MOA(List<string> sEdiZeile)
        {
            // Any MOA marks the item for storing, whatever its qualifier.
            bSpeichern = true;
            List<string> ls_Temp = explode(cES, sEdiZeile[1], cRI);
            decimal m_Wert;
            // The dot is replaced by a comma and the value is converted with the de-DE culture,
            // which uses comma as decimal separator: "12.34" becomes "12,34"
            // and reads as 12.34.
            string s_Temp = ls_Temp[1].Replace(".", ",");
            m_Wert = Convert.ToDecimal(s_Temp, System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
            switch (ls_Temp[0])
            {
                case "38":
                    // Qualifiers 38 and 66 replace the total; 138 also keeps the amount in m_mpay.
                    e_gpreis = m_Wert * vorzeichen;
                    break;
                case "138":
                    m_mpay = m_Wert * vorzeichen;
                    e_gpreis = m_mpay;
                    break;
                case "160":
                    // Adds to the current total, so 38 with 10.00 followed by 160 with 2.50 gives
                    // 12.50 when vorzeichen is 1.
                    e_gpreis = e_gpreis + (m_Wert * vorzeichen);    //kassieren
                    break;
                case "25":
                    // Qualifier 25 writes a discount note with r_proz, sets r_proz back to "0" and
                    // sets the total without applying vorzeichen.
                    ls_ZusatzText.Add(" Rabatt " + r_proz + " % aus " + m_Wert.ToString());
                    r_proz = "0";
                    e_gpreis = m_Wert;
                    break;
                case "66":
                    e_gpreis = m_Wert * vorzeichen;
                    break;
                default:
                    // Qualifiers starting with "T" add an information note and set the unit price
                    // instead of the total.
                    if (ls_Temp[0].Substring(0, 1).Equals("T"))
                    {
                        ls_ZusatzText.Add(" Informationsbetrag" + ls_Temp[0] + "=" + ls_Temp[0]);
                        e_epreis = m_Wert;
                    }
                    break;
            }
            if (ls_Temp.Count < 2)
            {
                if (ls_Temp[3].Equals("9"))
                {
                    e_epreis = e_gpreis;
                    e_gpreis = 0.00m;
                }
            }
            bEpSpeichern = true;
        }

        private void D_FTX(List<string> sEdiZeile)
        {
            // Text der Rufnummer die dieser Konto Zuordnung zugeordnet wird
            List<string> ls_Temp = explode(cES, sEdiZeile[3], true, cRI);
            // Each component of element 3 becomes its own text line.
            foreach (string s in ls_Temp)
            {
                this.ls_ZusatzText.Add(s);
            }
        }

        private void D_DTM(List<string> sEdiZeile)
        {
            // Any item DTM marks the item for storing, even one whose qualifier sets nothing
            // below.
            bSpeichern = true;
            int i_Jahr = 2000;
            try
            {
                // The date is read from element 2 as yyyyMMdd. Each part falls back on its own
                // when missing or not numeric: the year to 1990, month and day to 1.
                i_Jahr = int.Parse(sEdiZeile[2].Substring(0, 4));
            }
            catch
            {
                i_Jahr = 1990;
            }
            int i_Monat = 1;
            try
            {
                i_Monat = int.Parse(sEdiZeile[2].Substring(4, 2));
            }
            catch
            {
                i_Monat = 1;
            }
            int i_Tag = 1;
            try
            {
                i_Tag = int.Parse(sEdiZeile[2].Substring(6, 2));
            }
            catch
            {
                i_Tag = 1;
            }
            DateTime d_Datum = new DateTime(i_Jahr, i_Monat, i_Tag);
            // The qualifier composite is split on ':' directly, not through explode with cES.
            List<string> ls_Temp = explode(":", sEdiZeile[1]);
            switch (ls_Temp[0])
            {
                case "7":
                    e_vondate = d_Datum;
                    break;
                case "18":
                    e_vondate = d_Datum;
                    be_erstre = true;
                    be_aenderung = true;
                    break;
                case "36":
                    e_bisdate = d_Datum;
                    be_schlussre = true;
                    be_aenderung = true;
                    break;
                case "48":
                    // Qualifier 48 carries a duration whose format code is component 2.
                    if (ls_Temp[1] != null)
                    {
                        if (ls_Temp[1] != null && ls_Temp[2].Equals("402"))    // Min und Sek
                        {
                            // Format 402 is HHMMSS: "012530" gives h = 1, m = 25, s = 30, so m =
                            // 25 + 60 + 0.5 = 85.50 minutes.
                            decimal h = System.Convert.ToDecimal(ls_Temp[1].Substring(0, 2), System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
                            decimal m = System.Convert.ToDecimal(ls_Temp[1].Substring(2, 2), System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
                            decimal s = System.Convert.ToDecimal(ls_Temp[1].Substring(4, 2), System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
                            m = m + h * 60;
                            m = m + s / 60;
                            e_Dauer = Math.Round(m, 2);
                        }
                        else if (ls_Temp[1] != null && ls_Temp[2].Equals("405"))    // Nur Min
                        {
                            // Format 405 has four minute digits, then seconds: "001245" gives 12 +
                            // 45/60 = 12.75 minutes.
                            decimal m = System.Convert.ToDecimal(ls_Temp[1].Substring(0, 4), System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
                            decimal s = System.Convert.ToDecimal(ls_Temp[1].Substring(4, 2), System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
                            m = m + s / 60;
                            e_Dauer = Math.Round(m, 2);
                        }
                    }
                    break;
                case "126":
                    e_bisdate = d_Datum;
                    break;
                case "163":
                    // Qualifier 163 holds eight date digits (yyyyMMdd) followed by HHMMSS;
                    // "143000" after the date becomes "14:30:00".
                    string st_Zeit = ls_Temp[1].Substring(8);
                    st_Zeit = st_Zeit.Substring(0, 2) + ":" + st_Zeit.Substring(2, 2) + ":" + st_Zeit.Substring(4, 2);
                    string st_Datum = ls_Temp[1].Substring(0, 8);
                    // The start date is stored as a short date string, so its layout follows the
                    // current culture.
                    string temp = new DateTime(Convert.ToInt32(st_Datum.Substring(0, 4)), Convert.ToInt32(st_Datum.Substring(4, 2)), Convert.ToInt32(st_Datum.Substring(6, 2))).ToShortDateString();
                    e_Startdatum = temp;
                    e_Startzeit = st_Zeit;
                    break;
                case "194":
                    e_vondate = d_Datum;
                    break;
                case "206":
                    e_bisdate = d_Datum;
                    break;
                case "326":
                    // Qualifier 326 keeps component 1 as the tariff time, which SPEICHERN looks up
                    // in EVN_TARIFZEIT.
                    sM_Tarifzeit = ls_Temp[1].ToString();
                    break;
                default:
                    break;
            }
        }

        private void D_QTY(List<string> sEdiZeile)
        {
            List<string> ls_Temp = explode(cES, sEdiZeile[1], cRI);
            // Only qualifier 107 sets the unit; for other qualifiers the previous unit stays while
            // the quantity below is still updated.
            switch (ls_Temp[0])
            {
                case "107":
                    switch (ls_Temp[2])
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
                            // Any unit code not listed falls back to "STK".
                            e_meinheit = "STK";
                            break;
                    }
                    break;
                default:
                    break;
            }
            try
            {
                // At most the first ten characters are parsed as long; a decimal value such as
                // "12.5" fails to parse and gives 0.
                e_menge = long.Parse(VariablerSubString(ls_Temp[1], 0, 10));
            }
            catch
            {
                e_menge = 0;
            }
        }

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
                    // IMD type B is read only in version 95A files and ignored otherwise.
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
        {   // Feldname für die detailierte Rechnung
            // Component 3 carries the text in every case; the qualifier switch and the level block
            // below both read it.
            List<string> ls_Temp = explode(cES, sEdiZeile[3], cRI);
            if (ls_Temp.Count > 0)
            {
                switch (ls_Temp[0])
                {
                    case "z88":     // Format 99B
                        m_hauptrfn = ls_Temp[3];
                        break;
                    case "F88":     // Format DTM
                        m_hauptrfn = ls_Temp[3];
                        break;
                    case "88":
                        e_Materialtext = ls_Temp[3];
                        break;
                    default:
                        break;
                }
                // At level 0, this overwrites any m_hauptrfn just set by z88 or F88, passing
                // component 3 through VariablerSubString with 0 and 35, and also sets m_fkto.
                if (iStufe == 0)
                {
                    m_fkto = ls_Temp[3];
                    m_hauptrfn = VariablerSubString(ls_Temp[3], 0, 35);
                }
                if (iStufe == 1)
                {
                    // At level 1, the text is the phone number of the call; a fifth component
                    // replaces the material text.
                    e_rufnummer = VariablerSubString(ls_Temp[3], 0, 35);
                    if (ls_Temp.Count > 4)
                    {
                        e_Materialtext = ls_Temp[4];
                    }
                }
                if (iStufe == 2)
                {
                    e_zielort = VariablerSubString(ls_Temp[3], 0, 60);
                }
                if (iStufe == 3)
                {
                    // With five components, the text joins components 3 and 4 with cES. The first
                    // level-3 text fills e_text and later ones go to the extra text; leereSpeicher
                    // does not clear e_text, so this holds across items.
                    string text = ls_Temp[3];
                    if (ls_Temp.Count == 5)
                    {
                        text = text + cES + ls_Temp[4];
                    }

                    if (e_text.Equals(string.Empty))
                    {
                        e_text = text;
                    }
                    else
                    {
                        ls_ZusatzText.Add(text);
                    }
                }
            }
        }

        private void D_IMD_C(List<string> sEdiZeile)
        {   //FeldName für die detailierte Rechnung
            List<string> ls_Temp = explode(cES, sEdiZeile[3], cRI);
            // Only level 3 with at least four components is used; e_fg_nr first takes component 3,
            // and the cases below may replace it or move it into e_text.
            if (iStufe == 3)
            {
                if (ls_Temp.Count > 3)
                {
                    e_fg_nr = ls_Temp[3];
                    switch (ls_Temp[1])
                    {
                        // Type 001 with 212 also stores component 3 in e_pf; with any other value,
                        // e_fg_nr takes component 4.
                        case "001":
                            if (ls_Temp[2].Equals("212"))
                            {
                                e_pf = ls_Temp[3];
                            }
                            else
                            {
                                e_fg_nr = ls_Temp[4];
                            }
                            break;
                        case "011":
                            // Types 011 and BC3 move the value into e_text and clear e_fg_nr; NE1
                            // moves it and sets e_fg_nr to "NE1".
                            e_text = e_fg_nr;
                            e_fg_nr = "";
                            break;
                        case "NE1":
                            e_text = e_fg_nr;
                            e_fg_nr = "NE1";
                            break;
                        case "88":
                            // Type 88 takes the material number from component 4; 033 with 212
                            // takes it from component 3.
                            e_Materialnummer = ls_Temp[4];
                            break;
                        case "BC3":  //Summenzeilen
                            e_text = e_fg_nr;
                            e_fg_nr = "";
                            break;
                        case "033":
                            if (ls_Temp[2].Equals("212"))
                            {
                                e_Materialnummer = ls_Temp[3].ToString();
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private void D_IMD_B(List<string> sEdiZeile)
        {   // Feldname für die detailierte Rechnung
            // Elements 2 and 3 are taken as they are, without splitting into components.
            e_fg_nr = sEdiZeile[2];
            e_text = sEdiZeile[3];
        }

        private void D_LIN(List<string> sEdiZeile)
        {       //LIneItemNumber, ItemNumber, ItemNumberType, Level
            string s_laNr = sEdiZeile[1];
            // The level is the last component of the last element, so a last element "A" + cES +
            // "2" gives iStufe 2; a non-numeric value makes int.Parse throw.
            List<string> ls_Temp = explode(cES, sEdiZeile[sEdiZeile.Count - 1], true, cRI);
            iStufe = int.Parse(ls_Temp[ls_Temp.Count - 1]);
            switch (iStufe)
            {
                case 0:
                    // A new level-0 line clears the phone number, so a later level-1 IMD must
                    // supply it again.
                    e_rufnummer = string.Empty;
                    if (sVersion.Equals("95A"))
                    {
                        m_fkto = sEdiZeile[3];
                    }

                    if (m_rfn.Equals("EMM"))
                    {
                        // For the EMM sender, element 3 with the suffix " B" replaces any value
                        // set for 95A just before.
                        m_fkto = sEdiZeile[3] + " B";
                    }
                    break;
                case 1:
                    // For the EMM sender, element 3 of a level-1 line is parsed as the group
                    // number.
                    if (m_rfn.Equals("EMM"))
                        ie_ggruppe = int.Parse(sEdiZeile[3]);
                    break;
                case 2:
                    // Each level-2 line adds an empty line to the extra text.
                    ls_ZusatzText.Add(string.Empty);
                    break;
                case 3:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads nothing; the same LIN is handled by D_LIN right after in EDIZeile.
        /// </summary>
        private void H_LIN(List<string> sEdiZeile)
        {
        }

        private void H_CUX(List<string> sEdiZeile)
        {
            // The currency is component 1 of element 1; SPEICHERN writes it into every EVN row of
            // the message.
            List<string> ls_Temp = explode(cES, sEdiZeile[1], cRI);
            m_waehrung = ls_Temp[1];
        }

        private void H_TAX(List<string> sEdiZeile)
        {
            // Only qualifier 9 with VAT sets a rate; component 3 of element 3 goes into both the
            // header rate and the item rate.
            if (sEdiZeile[1].Equals("9") && sEdiZeile[2].Equals("VAT"))
            {
                List<string> ls_Temp = explode(cES, sEdiZeile[3], true, cRI);
                deUmsatzsteuersatzH = decimal.Parse(ls_Temp[3]);
                deUmsatzsteuersatzD = decimal.Parse(ls_Temp[3]);
            }
        }

        private void H_COM(List<string> sEdiZeile)
        {   //Ansprechpartner
            // Component 0 holds the value and component 1 its type; unknown types are ignored.
            List<string> ls_Temp = explode(cES, sEdiZeile[1], cRI);
            switch (ls_Temp[1])
            {
                case "TE":
                    sTelefon = ls_Temp[0];
                    break;
                case "FX":
                    sFax = ls_Temp[0];
                    break;
                case "EM":
                    sMail = ls_Temp[0];
                    break;
                case "AH":
                    sInternet = ls_Temp[0];
                    break;
                default:
                    break;
            }
        }

        private void H_NAD(List<string> sEdiZeile)
        {	//Adressen
            #region Query
            // Parameter and KeyCheck stay empty here; only Keys and Values are filled and passed
            // to UpdateDataGetId for the party named in element 1.
            List<string> Keys = new List<string>();
            List<object> Values = new List<object>();
            List<object> Parameter = new List<object>();
            List<string> KeyCheck = new List<string>();
            // With exactly four elements, element 3 is a composite: component 0 is the name,
            // component 3 the street and component 4 postcode and town.
            if (sEdiZeile.Count == 4)
            {
                List<string> ls_Temp = explode(cES, sEdiZeile[3], true, cRI);
                Keys.Add("VC_NAME");
                Values.Add(ls_Temp[0]);

                if (ls_Temp.Count > 3)
                {
                    if (!sEdiZeile[3].Equals(String.Empty))
                    {
                        Keys.Add("VC_STRASSE");
                        Values.Add(ls_Temp[3]);
                    }
                }
                if (ls_Temp.Count > 4)
                {	//PLZ/Ort
                    Keys.Add("VC_PLZ");
                    // Postcode and town are split after the last digit: "D-12345 Ort" gives
                    // "D-12345" and "Ort". Without any digit, the postcode is empty and the whole
                    // value is the town.
                    Values.Add(ls_Temp[4].Substring(0, ls_Temp[4].LastIndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) + 1));
                    Keys.Add("VC_ORT");
                    Values.Add((ls_Temp[4].Substring(ls_Temp[4].LastIndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) + 1)).TrimStart());
                }
            }
            // With more than four elements, each address part has its own element, and the name
            // joins elements 3 and 4.
            if (sEdiZeile.Count > 4)
            {
                if (!sEdiZeile[3].Equals(String.Empty))
                {
                    Keys.Add("VC_NAME");
                    Values.Add(sEdiZeile[3] + sEdiZeile[4]);
                }
            }
            if (sEdiZeile.Count > 5)
            {
                if (!sEdiZeile[5].Equals(String.Empty))
                {
                    // Element 5 longer than 16 characters is taken as a street, and a shorter one
                    // as a post box.
                    if (sEdiZeile[5].Length > 16)
                    {
                        Keys.Add("VC_STRASSE");
                    }
                    else
                    {
                        Keys.Add("VC_POSTFACH");
                    }
                    Values.Add(sEdiZeile[5]);
                }
            }
            if (sEdiZeile.Count > 6)
            {
                if (!sEdiZeile[6].Equals(String.Empty))
                {
                    Keys.Add("VC_ORT");
                    Values.Add(sEdiZeile[6]);
                }
            }
            if (sEdiZeile.Count > 7)
            {
                if (!sEdiZeile[7].Equals(String.Empty))
                {
                    // Element 7 is appended to the name when one of the forms above added VC_NAME.
                    if (Keys.IndexOf("VC_NAME") >= 0)
                        Values[Keys.IndexOf("VC_NAME")] += sEdiZeile[7];
                }
            }
            if (sEdiZeile.Count > 8)
            {
                if (!sEdiZeile[8].Equals(String.Empty))
                {
                    Keys.Add("VC_PLZ");
                    // Postcode and country are each passed through VariablerSubString with 0 and
                    // 10.
                    Values.Add(VariablerSubString(sEdiZeile[8], 0, 10));
                }
            }
            if (sEdiZeile.Count > 9)
            {
                if (!sEdiZeile[9].Equals(String.Empty))
                {
                    Keys.Add("CH_LAND");
                    Values.Add(VariablerSubString(sEdiZeile[9], 0, 10));
                }
            }
            #endregion
            // Only the listed parties store their list and ID; NAD segments with other qualifiers
            // build the query and store nothing.
            switch (sEdiZeile[1])
            {
                case "SE":		// Kunde
                    ls_Adress_SE = sEdiZeile;
                    lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", Keys, Parameter, Values, "ID_ADRESE", KeyCheck.ToArray());
                    break;
                case "II":		// Auskunft
                    // In version 95A, II is stored in the SE fields and so becomes part of the RFN
                    // key.
                    if (sVersion.Equals("95A")) { ls_Adress_SE = sEdiZeile; lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", Keys, Parameter, Values, "ID_ADRESE", KeyCheck.ToArray()); }
                    break;
                case "BY":		// Versand
                    ls_Adress_BY = sEdiZeile;
                    lon_Adress_BY_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", Keys, Parameter, Values, "ID_ADRESE", KeyCheck.ToArray());
                    break;
                case "IV":		// Rechnung
                    ls_Adress_IV = sEdiZeile;
                    lon_Adress_IV_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", Keys, Parameter, Values, "ID_ADRESE", KeyCheck.ToArray());
                    // IV also takes element 2 as the customer number, which the check below may
                    // copy into m_bkto.
                    m_kundennr = sEdiZeile[2];
                    break;
                case "PK":		// Dienstleister
                    ls_Adress_PK = sEdiZeile; lon_Adress_PK_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", Keys, Parameter, Values, "ID_ADRESE", KeyCheck.ToArray());
                    break;
                default:
                    break;
            }
            // The non-short-circuit | and & evaluate both sides. With ABBV, or with ELSY while
            // m_bkto is ten zeros, m_bkto takes the customer number current at this NAD.
            if (this.bABBV | (this.bELSY & this.m_bkto.Equals("0000000000")))
            {
                this.m_bkto = this.m_kundennr;
            }
        }

        private void H_RFF(List<string> sEdiZeile)
        { //Rechnungsdaten
            List<string> ls_Temp = explode(cES, sEdiZeile[1], cRI);
            // The qualifier is component 0 and the value component 1; unknown qualifiers are
            // ignored.
            switch (ls_Temp[0])
            {
                case "ADE":
                    // ADE sets both accounts: m_fkto becomes the same value with the suffix " B".
                    m_bkto = ls_Temp[1];
                    m_fkto = m_bkto + " B";
                    break;
                case "FC":
                    m_HrffFC = ls_Temp[1];
                    break;
                case "VA":
                    m_HrffVA = ls_Temp[1];
                    break;
                case "AHO":
                    m_HrffAHO = ls_Temp[1];
                    break;
                case "ALV":
                    m_HrffALV = ls_Temp[1];
                    break;
                case "XA":
                    m_HrffXA = ls_Temp[1];
                    break;
                case "AHL":
                    m_HrffAHL = ls_Temp[1];
                    break;
                case "AHM":
                    m_HrffAHM = ls_Temp[1];
                    break;
                case "IT":
                    m_kundennr = ls_Temp[1];
                    break;
                case "IV": //Rechnungs-Nr
                    // The invoice number is stored twice; H_BGM later replaces m_renu with its own
                    // value.
                    m_renu = ls_Temp[1];
                    rff_RENU = ls_Temp[1];
                    break;
                case "ZZZ": // Reklamation ?
                    m_HrffZZZ = ls_Temp[1];
                    break;
                default:
                    break;
            }
        }

        private void H_FTX(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "INV":
                    {   //<<RECHNUNGSHINWEIS>>  Art des Hinweises für die Rechnung unter TABELLE allgemeine Hinweise A30
                        // Each component is wrapped into lines of at most 110 characters, broken
                        // at the last space within the first 110.
                        List<string> ls_Temp = explode(cES, sEdiZeile[3], cRI);
                        foreach (string s in ls_Temp)
                        {
                            string m = s.Replace(cRI, String.Empty);
                            while (m.Length > 110)
                            {
                                string temp = m.Substring(0, 110);
                                int i = temp.LastIndexOf(" ");
                                // Without a space after position 0, the line is cut hard at 110.
                                // The rest keeps its leading space, so 130 characters with the
                                // last early space at index 100 give a 100-character line and a
                                // 30-character line starting with that space.
                                if (i <= 0)
                                    i = 110;
                                sH_FTX += m.Substring(0, i);
                                sH_FTX += Environment.NewLine;
                                m = m.Substring(i);
                            }
                            sH_FTX += m;
                            sH_FTX += Environment.NewLine;
                        }
                        // A blank line separates one FTX segment from the next in sH_FTX, which
                        // grows over the whole file.
                        sH_FTX += Environment.NewLine;
                    }
                    break;
                // ACB texts are ignored, the same as unlisted qualifiers.
                case "ACB":
                    break;
                default:
                    break;
            }
        }

        private void H_DTM(List<string> sEdiZeile)
        {
            List<string> ls_Temp = explode(cES, sEdiZeile[1], cRI);
            DateTime d_Datum;
            // Only format 102 (yyyyMMdd) is parsed, each part falling back on its own as in D_DTM;
            // any other format gives year 1900, month 1, day 1 and appends an error.
            if (ls_Temp[2].Equals("102"))
            {
                int j = 2000;
                try
                {
                    j = int.Parse(ls_Temp[1].Substring(0, 4));
                }
                catch
                {
                    j = 1990;
                }
                int k = 1;
                try
                {
                    k = int.Parse(ls_Temp[1].Substring(4, 2));
                }
                catch
                {
                    k = 1;
                }
                int l = 1;
                try
                {
                    l = int.Parse(ls_Temp[1].Substring(6, 2));
                }
                catch
                {
                    l = 1;
                }
                d_Datum = new DateTime(j, k, l);
            }
            else
            {
                d_Datum = new DateTime(1900, 1, 1);
                sError = sError + "Unbekanntes DatumFormat.";
            }
            switch (ls_Temp[0])
            {
                case "3":
                    m_datum = d_Datum;
                    sM_Datum = "Rechnungsdatum:          " + d_Datum.ToShortDateString();
                    // The configuration flag bAbrechnungszeitraum decides where year and month
                    // come from: the invoice date 3 when true, and 167 or 263 when false.
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bAbrechnungszeitraum))
                    {
                        sm_RechJahr = ls_Temp[1].Substring(0, 4);
                        sm_RechMonat = ls_Temp[1].Substring(4, 2);
                    }
                    break;
                case "167":
                    m_vondate = d_Datum;
                    if (!(bool)GL_Config.getVCWert(enum_GLConfig.bAbrechnungszeitraum))
                    {
                        sm_RechJahr = ls_Temp[1].Substring(0, 4);
                        sm_RechMonat = ls_Temp[1].Substring(4, 2);
                    }
                    sM_VonDate = "Abrechnungszeitraum vom: " + d_Datum.ToShortDateString();
                    break;
                case "168":
                    m_bisdate = d_Datum;
                    sM_BisDate = "Rechnungsdatum:          " + d_Datum.ToShortDateString();
                    // Qualifier 168 supplies year and month only when no earlier DTM has set them.
                    if (sm_RechJahr == null)
                    {
                        sm_RechJahr = ls_Temp[1].Substring(0, 4);
                        sm_RechMonat = ls_Temp[1].Substring(4, 2);
                    }
                    break;
                case "194":
                    m_datum = d_Datum;
                    bm_erstre = true;
                    sM_Datum = "Rechnungsdatum:          " + d_Datum.ToShortDateString() + "      Erstrechnung!";
                    break;
                case "206":
                    m_datum = d_Datum;
                    bm_schlussre = true;
                    sM_Datum = "Rechnungsdatum:          " + d_Datum.ToShortDateString();
                    break;
                case "13":
                    m_zdatum = d_Datum;
                    // Each date 13 is put in front of the earlier text, so several of them build a
                    // list with the latest first.
                    sM_zDatum = d_Datum.ToShortDateString() + " " + sM_zDatum;
                    break;
                case "263":		// 263:103:610  Im Format 610->YYYYMM
                    m_vondate = d_Datum;
                    if (!(bool)GL_Config.getVCWert(enum_GLConfig.bAbrechnungszeitraum))
                    {
                        sm_RechJahr = ls_Temp[1].Substring(0, 4);
                        sm_RechMonat = ls_Temp[1].Substring(4, 2);
                    }
                    sM_VonDate = "Abrechnungszeitraum:     " + ls_Temp[1].Substring(0, 6);
                    break;
                case "2":
                    m_Lieferdatum = d_Datum;
                    sM_Lieferdatum = "Lieferdatum:             " + d_Datum.ToShortDateString();
                    break;
                default:
                    break;
            }
        }

        private void H_BGM(List<string> sEdiZeile)
        {	//BGM+130++9:17
            #region BGM
            sM_renu = "Rechnung Nummer:         ";
            // The invoice number is the part after the last "/": "AB/123" gives "123", and a value
            // without "/" is taken whole.
            m_renu = sEdiZeile[2].Substring(sEdiZeile[2].LastIndexOf("/") + 1);
            switch (sEdiZeile[1])
            {
                case "380":
                case "381":
                case "326":
                case "383":	//Zu DA magel->Telekom: (Telekom nutzt dtm als Datenquelle für die Gutschriften) 
                case "385":
                case "84":
                    // These document codes stop the conversion: the target name gets the .DTM
                    // ending, the file leaves the file list and bStoppen is set.
                    oLogDatei.Log("Datei ist eine EDI-Rechnung" + sEdiZeile[1] + " Sie wurde nach:" + sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".DTMUmbenannt.");
                    sDatei_Fertig_XYZFehler = sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".DTM";
                    DeleteCurrentFileFromTheFileList();
                    bStoppen = true;
                    break;
                case "130":		// Rechnung
                    // Code 130 fixes m_rfn to the sender code from H_UNB, so H_UNB must come
                    // before BGM.
                    m_rfn = h_rfn;
                    if (h_rfn.Equals("EMM"))
                    {
                        m_bkto = m_renu;
                    }
                    sM_renu += "      ";
                    break;
                default:
                    sM_renu += "      ";
                    break;
            }
            // Outside version 99B, m_bkto always becomes m_renu, overriding the EMM case above and
            // any ADE value read so far.
            if (!sVersion.Equals("99B"))
            {
                m_bkto = m_renu;
            }
            // Message function 9 adds nothing, 7 marks a duplicate in the heading text, and any
            // other value appends a two-line error.
            switch (sEdiZeile[3])
            {
                case "9":      //Orginal
                    break;
                case "7":
                    sM_renu += "      <<EINZELVERBINDUNGSDUBLIKAT>>";
                    break;
                default:
                    sError = sError + "  Ursache:  Unerwarteter MessageFunctionCode" + Environment.NewLine;
                    sError = sError + "  Vorgehen: Bitte setzen Sie sich mit der Firma Brivevik in Verbindung und senden Sie uns die genannte EDIFACT Datei zu." + Environment.NewLine;
                    break;
            }
            #endregion
        }
        private void H_UNH(List<string> sEdiZeile)
        {	// Kürzung der Anzeige Kopfdaten / Auswahl von detailierter und Einzelverbindungsrechnung
            // The first three characters of the message reference must be "EVM"; other prefixes
            // only add an error text.
            string evm = sEdiZeile[1].Substring(0, 3);
            switch (evm)
            {
                case "EVM":	// Inbound   
                    break;
                default:
                    sError += " Fehler! Unbekannte Kennung " + evm + " im UNH-Segment (Message Header)." + Environment.NewLine;
                    break;
            }
            // The version is read from the first twelve characters of element 2; an unknown syntax
            // clears sVersion, so later 95A and 99B checks fail.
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
                sError += " Fehler! Unbekanntes Invoic " + evm + " im UNH-Segment (Message Header)." + Environment.NewLine;
                sVersion = String.Empty;
            }
            // The printable heading is built only for known versions.
            if (sVersion.Equals("99B") || sVersion.Equals("95A"))
            {
                sUNH = "TELIS                                                                                               " + DateTime.Now.ToShortDateString() + Environment.NewLine;
                // A file name of 60 characters or more goes on its own line.
                if (sDatei.Length < 60)
                    sUNH += evm + " Edifact-Einzelverbindung in Datei " + sDatei + Environment.NewLine;
                else
                {
                    sUNH += evm + " Edifact-Einzelverbindung in Datei " + Environment.NewLine;
                    sUNH += sDatei + Environment.NewLine;
                }
                if (sDatei.Length < 60)
                    sUNH += evm + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + sDatei + Environment.NewLine;
                else
                {
                    sUNH += evm + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + Environment.NewLine;
                    sUNH += sDatei + Environment.NewLine;
                }

                sUNH += "--------------------------------------------------------------------------------------------------------------" + Environment.NewLine;
            }
            // Element 4 holds the transfer sequence number and the first/last marker.
            if (sEdiZeile.Count > 4)
            {
                if (!sEdiZeile[4].Equals(string.Empty))
                {
                    List<string> arr = explode(cES, sEdiZeile[4], true, cRI);
                    SequenceOfTransfers = arr[0];
                    if (arr.Count >= 2)
                    {
                        FirstAndLastTransfer = arr[1];
                    }
                }

                // The file list is updated only when both values are known. Neither field is reset
                // between messages, so a UNH without element 4 can reuse values from an earlier
                // one.
                if (SequenceOfTransfers != null && FirstAndLastTransfer != null)
                {
                    // The sequence number is parsed with Int64.Parse, so a non-numeric value
                    // throws here.
                    this.UpdateCurrentFileFromTheFileList(Int64.Parse(SequenceOfTransfers), FirstAndLastTransfer);
                }

                oLogDatei.Log("Status bei Transfer: " + FirstAndLastTransfer + "|" + SequenceOfTransfers, enum_State_LOG.Detail);
            }
        }

        private void H_UNB(List<string> sEdiZeile)
        {	// UNO: Konstante Doku 003078
            // Any syntax identifier other than UNOA:4 is passed to doError, and reading continues
            // with element 2.
            if (sEdiZeile[1] != "UNOA:4")
            {
                this.doError("Falscher SYNTAX IDENTIFIER");
            }
            // sender
            h_rfn = sEdiZeile[2].Substring(5);
            // The sender code starts after five characters: "XXXXXDTM123" gives "DTM123" and then
            // "DTM". Any other sender appends an error and keeps two characters.
            if (h_rfn.Substring(0, 3).Equals("DTM"))
            {
                h_rfn = h_rfn.Substring(0, 3);
            }
            else
            {
                sError = sError + "Interchange Sender Code ist Unbekannt!" + h_rfn + Environment.NewLine;
                h_rfn = h_rfn.Substring(0, 2);
            }
            m_feld2 = sEdiZeile[3];
            // sKennung is element 5 up to its first "/".
            sKennung = sEdiZeile[5].Substring(0, (sEdiZeile[5].IndexOf("/")));
        }
        /// <summary>
        /// The file counts as complete when a UNZ closed its UNH segments. For example, two
        /// messages with one interchange trailer give true, and two messages without a trailer
        /// give false.
        /// </summary>
        public bool isVollstaendig()
        {
            // Zero UNH with zero UNZ also counts as complete through the equality, while one UNZ
            // with no UNH gives false.
            if ((iUNZ > 0 && iUNH >= iUNZ) || iUNH == iUNZ)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Decides how SPEICHERN treats items under sender code 383: 0 drops them, and 1 moves the
        /// total into the unit price.
        /// </summary>
        public int iAPPGL_SystemiSRA { get; set; }
    }
}
