/*
 * Reads an EDIFACT invoice file segment by segment and stores its itemised call records in
 * database tables, as a Konverter subclass that does all database work through one cmd_BASIS
 * object. A constructor prepares the paths and the connection, and two of the constructors run
 * doWork at once, which hands the file to the base class and at the end closes the connection.
 * EDIZeile receives each segment as a list whose element 0 is the tag, and moves through header,
 * line-item and footer states. In each state it hands the tag to an H_, D_ or S_ method that
 * parses it into protected fields. Those fields build up until a LOC segment with qualifier 8
 * triggers SPEICHERN_EVN, which writes lookup rows, the record row and a per-month info row.
 * S_UNT, vorVerarbeitung and leereSpeicher clear parts of this state between messages.
 */
using System;

namespace Brivevik.TELIS.Konverter
{
    // Klasse Erbt von der Klasse Konverter
    //
    // in der EDIZeile wird die Zeile interpretiert.
    // Es werden die werte intern gesetzt. bis es gesichert werden darf.


    using System.Collections.Generic;
    using System.Data;
    using System.Windows.Forms;
    using Brivevik.TELIS.GL;
    using Brivevik.TELIS.DB.DP.pFB;
    using FirebirdSql.Data.FirebirdClient;

    /// <summary>
    /// Holds all parse state in instance fields, so one instance processes one file at a time. The
    /// header, data and footer handlers pass values to each other only through these fields. The
    /// order of segments in the file therefore decides which values a stored record carries.
    /// </summary>
    public class VST_EVN_Konverter : Konverter
    {
        #region PUBLIC variabeln

        /// <summary>
        /// Flag passed to the base class, GL_Connection, cmd_BASIS, DB_LOG_BASIS and Vorbelegung.
        /// Every constructor copies its argument here before Initaliesiere runs, because
        /// Initaliesiere reads this property and not a parameter.
        /// </summary>
        public bool bo_Nutze_MS_DB { get; set; }

        /// <summary>
        /// Version des Konverters
        /// </summary>
        public string str_Konverterversion = "8.1.0.1";

        /// <summary>
        /// Zeitstempel des Konverters.
        /// </summary>
        public System.DateTime TS_Konverterstand = new System.DateTime(2023, 2, 10, 17, 15, 00);

        public string str_EdifactVersion = "dBase 7.7 Code";

        /// <summary>
        /// Element 1 of the most recent UNH segment, set by EDIZeile whatever section the parser is
        /// in.
        /// </summary>
        public string sZeileUNH;
        /// <summary>
        /// Collects error text. EDIZeile overwrites it with element 1 of an ERROR segment, while
        /// H_UNH and H_DTM append to it, so an ERROR segment replaces any text gathered before it.
        /// </summary>
        public string sError;
        /// <summary>
        /// Filled from the transfer element of UNH and kept across messages. If a later UNH has an
        /// empty transfer element, the earlier value is passed to UpdateCurrentFileFromTheFileList
        /// again.
        /// </summary>
        public string SequenceOfTransfers;
        public string FirstAndLastTransfer;

        /// <summary>
        /// Counts of UNH and UNZ segments since the last reset in doWork or initKonverter;
        /// isVollstaendig compares them.
        /// </summary>
        public int iUNH;
        public int iUNZ;

        public int iAPPGL_SystemiSRA { get; set; }

        /// <summary>
        /// Set by D_PIA from a PIA with qualifier 1, and written by SPEICHERN_EVN into EVN_TBEREICH
        /// together with e_TBereichtext.
        /// </summary>
        public string e_TBereich { get; set; }

        public string e_TBereichtext { get; set; }

        #endregion PUBLIC variabeln

        #region PROTECTED Variabeln

        /// <summary>
        /// While true, EDIZeile ignores every segment except UNT, which clears it.
        /// </summary>
        protected bool bIAR;
        protected string h_rfn;
        /// <summary>
        /// bKopf, bDaten and bFuss select the active section in EDIZeile. LIN moves from header to
        /// data, UNS from data to footer, and UNT back to header.
        /// </summary>
        protected bool bKopf;
        protected bool bDaten;
        protected bool bFuss;
        protected string sKennung;

        #region Rechnung

        #region Hist_RECH

        #region Header

        /// <summary>
        /// bABBV and bTTDN make D_RFF build m_fkto instead of collecting references. bABBV and
        /// bELSY take part in the m_bkto check at the end of H_NAD.
        /// </summary>
        protected bool bABBV = false;
        protected bool bELSY = false;

        protected bool bTTDN = false;

        /// <summary>
        /// Release part of the UNH message identifier. H_UNH stores it and tests it for the page
        /// header, and H_PAI tests it for payment code 1.
        /// </summary>
        protected string sVersion = string.Empty;
        protected string sUNH = string.Empty;

        protected bool bsofortgut = false;

        /// <summary>
        /// Header free text built by H_FTX; S_UNT and vorVerarbeitung empty it.
        /// </summary>
        protected string sH_FTX = string.Empty;

        protected string m_HrffFC = string.Empty;
        protected string m_HrffVA = string.Empty;
        protected string m_HrffAHO = string.Empty;
        protected string m_HrffALV = string.Empty;
        protected string m_HrffXA = string.Empty;
        protected string m_HrffAHL = string.Empty;
        protected string m_HrffAHM = string.Empty;
        protected string rff_RENU = string.Empty;

        /// <summary>
        /// Level number taken from the last element of the latest LIN by D_LIN. D_IMD and D_RFF use
        /// it to decide which field a value belongs to.
        /// </summary>
        protected int iStufe = 0;
        protected bool brechnung = true;
        /// <summary>
        /// Sign factor multiplied into most amounts in D_MOA and S_MOA; leereSpeicher sets it back
        /// to 1.
        /// </summary>
        protected int vorzeichen = 1;

        protected string datt = string.Empty;


        /// <summary>
        /// Set to true by D_PRI, D_QTY, D_MOA and D_LIN at level 3. D_LIN at levels 0 to 2 clears
        /// bSpeichern.
        /// </summary>
        protected bool bSpeichern = false;
        protected bool bEpSpeichern = false;

        /// <summary>
        /// Account value written to the FKTO column. H_RFF with ADE, D_IMD at level 0 and D_RFF all
        /// assign it, so the last of these segments before a LOC+8 decides the stored value.
        /// </summary>
        protected string m_fkto = string.Empty;
        protected string m_fktoSchreiben = string.Empty;
        /// <summary>
        /// Set from RFF+IT or from element 2 of NAD+IV. H_NAD copies it into m_bkto when the
        /// condition at the end of that method holds.
        /// </summary>
        protected string m_kundennr = string.Empty;
        protected string m_bkto = string.Empty;
        protected string m_KST = string.Empty;
        protected string m_feld2 = string.Empty;
        protected string m_feld5 = string.Empty;

        protected bool bm_erstre = false;
        protected bool bm_schlussre = false;
        protected bool bm_aenderung = false;

        protected string m_rechendate = string.Empty;
        protected string m_rfn = string.Empty;

        /// <summary>
        /// Invoice totals filled by S_MOA from the footer. leereSpeicher zeroes them together with
        /// the M_B_ group.
        /// </summary>
        protected decimal M_Rech_MPAY = 0.00M;     //BT
        protected decimal m_sonst = 0.00M;     //BT
        protected decimal m_last = 0.00M;     //BT

        protected decimal M_Rech_FIX = 0.00M;     //AS
        protected decimal M_Rech_VAR = 0.00M;     //AS
        protected decimal M_Rech_EIN = 0.00M;     //MA
        protected decimal M_Rech_FREMD = 0.00M;
        protected decimal M_Rech_RABATT = 0.00M;     //AI
        protected decimal M_Rech_GUTSCHRIFT = 0.00M;     //AI
        protected decimal M_Rech_NETTO = 0.00M;     //AE    
        protected decimal M_Rech_USTPFL = 0.00M;     //U1
        protected decimal M_Rech_USTFIX = 0.00M;     //AJ
        protected decimal M_Rech_USTVAR = 0.00M;     //AJ
        protected decimal M_Rech_USTEIN = 0.00M;     //UM
        protected decimal M_Rech_USTFREMD = 0.00M;
        protected decimal M_Rech_USTRABATT = 0.00M;     //84
        protected decimal M_Rech_USTGUTSCHR = 0.00M;     //85
        protected decimal M_Rech_UST = 0.00M;     //S1   
        protected decimal M_Rech_BRUTTO = 0.00M;     //S3
        protected decimal M_Rech_UEBERTRAG = 0.00M;     //MT
        protected decimal M_Rech_GESAMT = 0.00M;     //PT

        protected string M_WAEHRUNG = string.Empty;

        /// <summary>
        /// Header dates set by H_DTM. leereSpeicher clears m_datum, m_vondate, m_bisdate and
        /// m_faellig, but not m_zdatum.
        /// </summary>
        protected System.DateTime? m_datum = null;
        protected System.DateTime? m_vondate = null;
        protected System.DateTime? m_bisdate = null;
        protected System.DateTime? m_zdatum = null;
        protected string m_waehrung = string.Empty;
        protected string m_renu = string.Empty;
        protected string sM_renu = string.Empty;
        protected string m_hauptrfn = string.Empty;
        protected System.DateTime? m_faellig = null;
        protected string m_zahlart = string.Empty;

        /// <summary>
        /// Display lines prepared by H_DTM and H_PAI. Each new due date is put in front of the
        /// existing content of sM_zDatum.
        /// </summary>
        protected string sM_Datum;
        protected string sM_VonDate;
        protected string sM_BisDate;
        protected string sM_zDatum;
        protected string sM_ZahlungsArt;
        protected string sM_Faellig;

        /// <summary>
        /// Billing year and month as four- and two-character strings from H_DTM. They go into
        /// CH_RECHJAHR and CH_RECHMONAT of each EVN row and into SetzeINFOTabellen. leereSpeicher
        /// does not reset them.
        /// </summary>
        protected string sm_RechJahr = null;
        protected string sm_RechMonat = null;

        private bool bBeleg = false;

        /// <summary>
        /// Second group of totals, zeroed by leereSpeicher together with the invoice totals.
        /// </summary>
        protected decimal M_B_MPAY = 0.00M;     //BT
        protected decimal M_B_FIX = 0.00M;     //AS
        protected decimal M_B_VAR = 0.00M;     //AS
        protected decimal M_B_EIN = 0.00M;     //MA
        protected decimal M_B_FREMD = 0.00M;
        protected decimal M_B_RABATT = 0.00M;     //AI
        protected decimal M_B_GUTSCHRIFT = 0.00M;     //AI
        protected decimal M_B_NETTO = 0.00M;     //AE     
        protected decimal M_B_USTPFL = 0.00M;     //U1
        protected decimal M_B_USTFIX = 0.00M;     //AJ
        protected decimal M_B_USTVAR = 0.00M;     //AJ
        protected decimal M_B_USTEIN = 0.00M;     //UM
        protected decimal M_B_USTFREMD = 0.00M;
        protected decimal M_B_USTRABATT = 0.00M;     //84
        protected decimal M_B_USTGUTSCHR = 0.00M;     //85
        protected decimal M_B_UST = 0.00M;     //S1
        protected decimal M_B_BRUTTO = 0.00M;     //S3
        protected decimal M_B_UEBERTRAG = 0.00M;     //MT
        protected decimal M_B_GESAMT = 0.00M;     //PT

        /// <summary>
        /// D_MOA sets se_ggruppe to TD for qualifier 203 and to MP for qualifier 204.
        /// </summary>
        protected System.Nullable<int> ie_ggruppe = null;
        protected string se_ggruppe = null;

        #endregion Header

        #region Place

        /// <summary>
        /// For each party qualifier, H_NAD keeps the parsed parts, the Adresse object and the id
        /// returned for DATEN_ADRESSE. NAD+II also fills the SE slot.
        /// </summary>
        protected List<string> ls_Adress_SE = null;
        protected Adresse Ad_SE = null;

        protected long lon_Adress_SE_ID = 0;

        protected List<string> ls_Adress_BY = null;
        protected Adresse Ad_BY = null;

        protected long lon_Adress_BY_ID = 0;

        protected List<string> ls_Adress_IV = null;
        protected Adresse Ad_IV = null;

        protected long lon_Adress_IV_ID = 0;

        protected List<string> ls_Adress_PK = null;
        protected Adresse Ad_PK = null;

        protected long lon_Adress_PK_ID = 0;

        /// <summary>
        /// H_FII stores the whole FII segment list in ls_Bank_BI or ls_Bank_RH. The field refers to
        /// the caller's list object itself.
        /// </summary>
        protected List<string> ls_Bank_SE = null;
        protected List<string> ls_Bank_SEBK = null;
        protected List<string> ls_Bank_IV = null;
        protected List<string> ls_Bank_IVBK = null;
        private List<string> ls_Bank_BI = null;
        private List<string> ls_Bank_RH = null;

        /// <summary>
        /// Filled by H_COM: the qualifier is in part 1 of the element and the value in part 0.
        /// </summary>
        protected string sTelefon;    //R_TEL
        protected string sFax;    //R_FAX
        protected string sMail;   //R_MAIL
        protected string sInternet;   //R_AH
        protected string sGruppe;   //KSTELLE
        protected string sKartennummer;   //KSTELLE

        private string m_HrffRB;
        private string m_HrffCR;
        private string m_HrffPT;
        private string m_HrffACF;

        /// <summary>
        /// Tax rates. H is the header rate from H_TAX or S_TAX, D is the line rate from D_TAX or
        /// H_TAX, and Dritte comes from S_TAX with VTP. EDIZeile copies H into D before each line
        /// MOA.
        /// </summary>
        protected decimal deUmsatzsteuersatzH;
        protected decimal deUmsatzsteuersatzD;
        protected decimal deUmsatzsteuerDritte;

        #endregion Place

        #endregion Hist_RECH

        #endregion Rechnung

        #region Einzelposition

        /// <summary>
        /// Set by D_DTM: qualifier 18 sets be_erstre and qualifier 36 sets be_schlussre, and each
        /// also sets be_aenderung.
        /// </summary>
        protected bool be_erstre = false;
        protected bool be_schlussre = false;
        protected bool be_aenderung = false;

        /// <summary>
        /// Start date and time of a call as short strings in the current culture's format, from
        /// D_DTM qualifier 163. SPEICHERN_EVN stores them as DA_DATUM and CH_ZEIT.
        /// </summary>
        protected string e_Startdatum = null;
        protected string e_Startzeit = null;
        protected string e_zielrufnummer = null;
        /// <summary>
        /// Duration from D_DTM qualifier 48 with format 807: the raw number divided by 60 and
        /// rounded to two places.
        /// </summary>
        protected decimal e_Dauer;

        private string m_feld3;
        private string m_feld4;

        /// <summary>
        /// Quantity from D_QTY; zero when the number does not parse.
        /// </summary>
        protected string e_fg_nr = string.Empty;
        protected long e_menge = 0;
        private string e_vorwahl;
        private string e_nummer;

        /// <summary>
        /// e_epreis comes from PRI and e_gpreis from the line MOA; e_gpreis is stored as BETRAG.
        /// </summary>
        protected string e_text = string.Empty;
        protected decimal e_epreis = 0.00M;
        protected decimal e_gpreis = 0.00M;
        protected string e_pf = string.Empty;

        /// <summary>
        /// Extra text parts collected from NAD, FTX and discount MOA segments; D_LIN at level 2
        /// clears the list.
        /// </summary>
        protected List<string> ls_ZusatzText = new List<string>();

        protected string e_meinheit = string.Empty;
        protected string e_rufnummer = string.Empty;
        protected string e_referenz = string.Empty;

        /// <summary>
        /// Range from RNG and percentage from PCD. r_proz stays text and goes back to "0" once a
        /// discount MOA has used it.
        /// </summary>
        protected string r_einh = string.Empty;
        protected string r_von = string.Empty;
        protected string r_bis = string.Empty;
        protected string r_proz = "0";

        /// <summary>
        /// Period bounds of the current line, set by D_DTM.
        /// </summary>
        protected System.DateTime? e_vondate = null;
        protected System.DateTime? e_bisdate = null;

        #endregion Einzelposition

        #region EVN

        /// <summary>
        /// Record fields that SPEICHERN_EVN copies into each EVN row. m_carrier comes from IMD at
        /// level 2, e_Materialtext from IMD at level 3, and e_zielnetz and e_Zielort from LOC.
        /// </summary>
        protected string m_carrier = null;
        protected string e_Zielort = null;
        protected string e_zielnetz = null;
        protected string e_Materialnummer = null;
        protected string e_Materialtext = null;
        protected string e_TBereich_ID = null;
        protected string e_Bereich = null;
        protected string e_Bereichtext = null;
        /// <summary>
        /// Connection count from QTY with qualifier 74, kept apart from e_menge.
        /// </summary>
        protected long e_verbindung = 0;

        /// <summary>
        /// From BGM with document code 130; stored as KUNDENNUMMER.
        /// </summary>
        protected string Kundennummer = null;

        #endregion EVN

        #endregion PROTECTED Variabeln

        #region PRIVATE Variablen

        /// <summary>
        /// Comand carries every query of this class. Initaliesiere opens it and doWork closes it at
        /// the end.
        /// </summary>
        private Vorbelegung Stammdaten;
        private cmd_BASIS Comand;
        private long lon_ID_Rech = 0;
        private long lon_ID_LetzteRech = 0;
        private long lon_ID_Rech_GEB = 0;
        private long lon_ID_RFN = 0;
        private long? lon_ID_BKTO = null;

        /// <summary>
        /// Ids returned by the inserts in SPEICHERN_EVN for the latest record; lon_ID_EVN links the
        /// record to the EDI file row.
        /// </summary>
        private long lon_ID_EVN;
        private long lon_ID_Carrier;
        private long lon_ID_Material;
        private long lon_ID_BEREICH;

        private List<long> lon_ID_EPOS = new List<long>();

        /// <summary>
        /// Decides whether doWork ends with a message box or a console line. Only the constructor
        /// that takes an FbConnection sets it.
        /// </summary>
        private bool _bSichtbar = false;

        #endregion PRIVATE Variablen

        #region Konstruktoren

        /// <summary>
        /// Builds its own connection from GL_Connection, uses the current directory for all three
        /// paths and the converted-file ending K, and then converts _sDatei inside the constructor.
        /// </summary>
        public VST_EVN_Konverter(string _sDatei, bool bo_Nutze_MS_DB)
            : base(new GL_Connection(bo_Nutze_MS_DB).Connection, "VST", bo_Nutze_MS_DB, new TEL_Konverter.DB.KonvertierungsWeg())
        {
            // Must be copied before Initaliesiere, which reads the property when it creates
            // cmd_BASIS and the helper objects.
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;

            str_DateiEndungKonvertiert = "K";

            Initaliesiere(".", ".", ".", new GL_Connection(this.bo_Nutze_MS_DB).Connection);

            doWork(_sDatei);
        }

        /// <summary>
        /// Only prepares paths and the connection; unlike the other two constructors it does not
        /// call doWork.
        /// </summary>
        public VST_EVN_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, System.Data.Common.DbConnection Con, bool bo_Nutze_MS_DB)
            : base(Con, "VST", bo_Nutze_MS_DB, new TEL_Konverter.DB.KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);
        }

        /// <summary>
        /// Uses the given connection, the visibility flag and the Z ending, and converts at once.
        /// The ELFE path is fixed to the current directory.
        /// </summary>
        public VST_EVN_Konverter(string _sDatei, string strPfad_EDIS, string strPfad_LOGS, FbConnection Con, bool bSichtbar, bool bo_Nutze_MS_DB)
            : base(Con, "VST", bo_Nutze_MS_DB, new TEL_Konverter.DB.KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(".", strPfad_EDIS, strPfad_LOGS, Con);
            _bSichtbar = bSichtbar;
            str_DateiEndungKonvertiert = "Z";
            doWork(_sDatei);
            // Replaces the Vorbelegung made in Initaliesiere after the conversion has finished, so
            // doWork ran with the earlier instance.
            Stammdaten = new Vorbelegung(Comand, bo_Nutze_MS_DB);
        }

        /// <summary>
        /// Normalises the paths, sets the search pattern for input files, and creates and opens
        /// Comand. It must run before doWork, because every handler and the log object use Comand.
        /// </summary>
        protected void Initaliesiere(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, System.Data.Common.DbConnection Con)
        {
            // Appends a backslash when it is missing, so each stored path ends with one; "."
            // becomes ".\".
            if (!strPfad_ELFE.EndsWith("\\"))
                strPfad_ELFE += "\\";
            if (!strPfad_EDIS.EndsWith("\\"))
                strPfad_EDIS += "\\";
            if (!strPfad_LOGS.EndsWith("\\"))
                strPfad_LOGS += "\\";

            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            str_DateiEndungVorKonvertieren = "*.EST";

            // A failure to create or open the connection, including the exception thrown when the
            // state is not Open, is only printed to the console. Construction goes on, and the log
            // and Vorbelegung objects below are still built with whatever Comand holds.
            try
            {
                Comand = new cmd_BASIS(Con, bo_Nutze_MS_DB);
                Comand.Connection.Open();
                if (!(Comand.Connection.State == ConnectionState.Open))
                    throw new Exception("Kein Verbindung zur Datenbank.[VST_Konverter]");
            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex);
            }
            oDB_LOG = new DB_LOG_BASIS(Comand, bo_Nutze_MS_DB);
            Stammdaten = new Vorbelegung(Comand, bo_Nutze_MS_DB);
        }

        #region doWork

        /// <summary>
        /// Runs one whole conversion. It resets the segment counters and section flags, passes the
        /// file to Start and then doEDIDatei, finishes, and closes Comand. Database calls after
        /// that Close need the connection to be opened again.
        /// </summary>
        private void doWork(string _sDatei)
        {
            //Initalisiere Variablen
            iUNH = 0;
            iUNZ = 0;
            bIAR = false;
            bKopf = true;
            bDaten = false;
            bFuss = false;

            oLogDatei.Log(string.Empty);
            oLogDatei.Log("Start EDI Aufbereitung für 1&1 Versatel für die Datei: " + _sDatei);

            Start(_sDatei);

            doEDIDatei();

            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für 1&1 Versatel ");

            // Completion logging and the base-class finish run while Comand is still open.
            KonvertierenErfolgreichFertig();
            Comand.Connection.Close();
            // The final notice goes to a dialog only when the FbConnection constructor set the
            // visibility flag; otherwise it goes to standard output.
            if (_bSichtbar)
                MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für 1&1 Versatel am " + DateTime.Now.ToString() + " Uhr ");
            else
                Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für 1&1 Versatel am " + DateTime.Now.ToString() + " Uhr ");

        }

        #endregion doWork

        #endregion Konstruktoren

        #region PROTECTED Methoden

        /// <summary>
        /// Resets the same counters and section flags as doWork and forces the Z ending before the
        /// base class fills the rest, so a reused instance starts each file in the header section.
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
            oLogDatei.Log("Start EDI Aufbereitung für 1&1 Versatel für die Datei: ");

            //die Rest Variabeln werden in der Basisklasse belegt
            initKonverterBASE();
        }

        /// <summary>
        /// Clears the stored address ids, the header text and all invoice totals before the
        /// base-class step runs. S_UNT repeats the address part at the end of each message.
        /// </summary>
        protected override void vorVerarbeitung()
        {
            lon_Adress_SE_ID = 0;
            lon_Adress_BY_ID = 0;
            lon_Adress_IV_ID = 0;
            lon_Adress_PK_ID = 0;

            sH_FTX = string.Empty;

            leereSpeicher();
            base.vorVerarbeitung();
        }

        /// <summary>
        /// Opens the settings dialog for this converter with the current paths, the module name and
        /// GL_Config, and returns the result of ShowDialog. The call blocks until the dialog
        /// closes.
        /// </summary>
        public override DialogResult KonfiguriereKonverter(string _strTitel)
        {
            Dialogs.Konverter_VST_EVN_Dialog konverter_VST_EVN_Dialog = new Dialogs.Konverter_VST_EVN_Dialog(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, str_Modul, GL_Config);
            konverter_VST_EVN_Dialog.setTitelText(_strTitel);
            konverter_VST_EVN_Dialog.Refresh();
            return konverter_VST_EVN_Dialog.ShowDialog();
        }

        /// <summary>
        /// Adds a log line with the three over-limit counters only when bool_CountRecordsAfertECO
        /// is set. Then it lets the base class finish before writing the closing log line.
        /// </summary>
        public override void KonvertierenErfolgreichFertig()
        {
            if (bool_CountRecordsAfertECO)
                oLogDatei.Log("Grenze für die Eco " + GLCode.KON_VST.getAnzahl() + " Version überschritten. (B:" + lon_TooManyRecordsInBeleg + "|R:" + lon_TooManyRecordsInRechnung + "|EP:" + lon_TooManyRecordsInEinzelposition + ")");
            base.KonvertierenErfolgreichFertig();
            oLogDatei.Log("Fertig mit Aufbereitung der " + sDatei_Orginal + " für 1&1 Versatel EVN ");
        }

        /// <summary>
        /// True when GLCode.KON_VST.getAnzahl() is strictly greater than the count
        /// intNumberDataInMonth returns for the year and month through Comand. For example, 500
        /// against 499 gives true and 500 against 500 gives false.
        /// </summary>
        protected override bool WennECODann(string _sRechJahr, string _sRechMonat)
        {
            bool b = false;

            if (GLCode.KON_VST.getAnzahl() > intNumberDataInMonth(_sRechJahr, _sRechMonat, Comand))
            {
                b = true;
            }
            else
            {
                b = false;
            }
            return b;
        }

        /// <summary>
        /// This method, DeleteCurrentFileFromTheFileList and UpdateCurrentFileFromTheFileList pass
        /// on to the base-class overloads, adding this instance's Comand.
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
        /// Makes sure EVN_VIEW_INFO holds a row for the year and month of the record just stored.
        /// It looks the pair up and inserts it only when the select returns no rows.
        /// </summary>
        private void SetzeINFOTabellen(string str_Jahr, string str_Monat)
        {
            // Pads a one-digit month, so "3" becomes "03" and matches the two-character months cut
            // from the date values.
            if (str_Monat.Length == 1)
                str_Monat = "0" + str_Monat;

            int i_Jahr;
            // A year that is not an integer ends the method without touching the table. The parsed
            // number is only a check; the original text goes into the SQL.
            if (!int.TryParse(str_Jahr, out i_Jahr))
                return;
            // Doubles single quotes because the month is placed inside a quoted SQL literal.
            str_Monat = str_Monat.Replace("'", "''");

            if (Comand.LoadDataTable("Select ID_EVN_VIEW_INFO FROM EVN_VIEW_INFO WHERE CH_RECHJAHR =" + str_Jahr + " AND CH_RECHMONAT = '" + str_Monat + "'").Rows.Count == 0)
                Comand.UpdateDataTable("INSERT INTO EVN_VIEW_INFO (CH_RECHJAHR, CH_RECHMONAT) VALUES(" + str_Jahr + ", '" + str_Monat + "')");
        }

        protected void UpdateCurrentFileFromTheFileList(long lonIN_FOLGE, string strCH_TYP)
        {
            UpdateCurrentFileFromTheFileList(Comand, lonIN_FOLGE, strCH_TYP);
        }

        /// <summary>
        /// Reads the duplicate setting for this converter from GL_Config; the cast needs the stored
        /// value to be a bool.
        /// </summary>
        protected override bool isDuplikatEinlesen()
        {
            return (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_VST_Einlesen);
        }

        #endregion PROTECTED Methoden

        #region PUBLIC Methoden

        /// <summary>
        /// Interprets one segment whose element 0 is the tag. The counters and the ERROR capture
        /// run in every section. After that, either the bIAR skip applies, or the header, data and
        /// footer blocks run one after another in the same call. The blocks do not exclude each
        /// other, so a segment that switches section is also seen by the next block. An empty list
        /// sets bStoppen.
        /// </summary>
        public override void EDIZeile(List<string> sEdiZeile, long lonEdiZeile)
        {
            if (sEdiZeile.Count > 0)
            {
                // Counted here for every UNH, including those skipped while bIAR is set, so
                // isVollstaendig sees all messages.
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

                // Datei wird Zeilenweise übergeben und hier interpretiert

                #region IAR

                if (bIAR)
                {
                    // Only UNT ends the skipped block, and that UNT is not passed to S_UNT.
                    if (sEdiZeile[0] == "UNT") bIAR = false;
                }

                #endregion IAR

                else
                {
                    #region Header

                    if (bKopf)
                    {
                        switch (sEdiZeile[0])
                        {
                            case "UNB":
                                {
                                    H_UNB(sEdiZeile);
                                }
                                break;

                            case "UNH":
                                {
                                    H_UNH(sEdiZeile);
                                }
                                break;

                            case "BGM":
                                {
                                    H_BGM(sEdiZeile);
                                }
                                break;

                            case "DTM":
                                {
                                    H_DTM(sEdiZeile);
                                }
                                break;

                            case "RFF":
                                {
                                    H_RFF(sEdiZeile); break;
                                }

                            case "NAD":
                                {
                                    H_NAD(sEdiZeile);
                                }
                                break;

                            case "COM":
                                {
                                    H_COM(sEdiZeile);
                                }
                                break;

                            case "CUX":
                                {
                                    H_CUX(sEdiZeile);
                                }
                                break;

                            // Leaving the header here lets the data block below handle the same
                            // LIN, so D_LIN sets the level for the first line item.
                            case "LIN":
                                {
                                    bKopf = false; bDaten = true;
                                    H_LIN(sEdiZeile);
                                }
                                break;

                            default:

                                break;
                        }
                    }

                    #endregion Header

                    #region Positionen
                    if (bDaten)
                    {
                        switch (sEdiZeile[0])
                        {
                            case "LIN":
                                {
                                    D_LIN(sEdiZeile); break;
                                }
                            case "PIA":
                                {
                                    D_PIA(sEdiZeile); break;
                                }
                            case "IMD":
                                {
                                    D_IMD(sEdiZeile); break;
                                }
                            case "LOC":
                                {
                                    D_LOC(sEdiZeile); break;
                                }
                            case "QTY":
                                {
                                    D_QTY(sEdiZeile); break;
                                }
                            case "DTM":
                                {
                                    D_DTM(sEdiZeile); break;
                                }
                            case "FTX":
                                {
                                    D_FTX(sEdiZeile); break;
                                }
                            // The header rate replaces any rate D_TAX stored earlier in this line
                            // item, so a TAX segment only affects deUmsatzsteuersatzD until the
                            // next MOA.
                            case "MOA":
                                {
                                    deUmsatzsteuersatzD = deUmsatzsteuersatzH;
                                    D_MOA(sEdiZeile); break;
                                }
                            case "PRI":
                                {
                                    D_PRI(sEdiZeile); break;
                                }
                            case "RFF":
                                {
                                    D_RFF(sEdiZeile); break;
                                }
                            case "TAX":
                                {
                                    D_TAX(sEdiZeile); break;
                                }
                            case "NAD":
                                {
                                    D_NAD(sEdiZeile); break;
                                }
                            case "COM":
                                {
                                    D_COM(sEdiZeile); break;
                                }
                            case "PCD":
                                {
                                    D_PCD(sEdiZeile); break;
                                }
                            case "RNG":
                                {
                                    D_RNG(sEdiZeile); break;
                                }
                            // Switches to the footer; the footer switch runs next in this call but
                            // has no case for UNS.
                            case "UNS":
                                {
                                    bDaten = false; bFuss = true; break;
                                }
                            default:

                                break;
                        }
                    }

                    #endregion Positionen

                    #region Fuss

                    if (bFuss)
                    {
                        switch (sEdiZeile[0])
                        {
                            case "MOA":
                                {
                                    S_MOA(sEdiZeile); break;
                                }
                            case "TAX":
                                {
                                    S_TAX(sEdiZeile); break;
                                }
                            // Going back to the header section lets the next UNH be handled by
                            // H_UNH.
                            case "UNT":
                                {
                                    bKopf = true; bDaten = false; bFuss = false;
                                    S_UNT(sEdiZeile); break;
                                }
                            default:

                                break;
                        }
                    }

                    #endregion Fuss
                }
            }
            else
                bStoppen = true;
        }

        private void H_PAT(List<string> sEdiZeile)
        {
            if (sEdiZeile[1].Equals("5"))
            {
            }

            if (sEdiZeile.Count > 3)
            {
            }
        }

        /// <summary>
        /// At the end of a message, drops the address ids and header text so the next message does
        /// not inherit them; the totals are left for leereSpeicher.
        /// </summary>
        private void S_UNT(List<string> sEdiZeile)
        {
            lon_Adress_SE_ID = 0;
            lon_Adress_BY_ID = 0;
            lon_Adress_IV_ID = 0;
            lon_Adress_PK_ID = 0;
            sH_FTX = string.Empty;
        }

        /// <summary>
        /// Reads the rate from part 3 of element 3, for qualifier 3 only. For VAT the value goes
        /// through decimal.Parse, which throws on text it cannot read in the current culture; for
        /// VTP it goes through StringToDecimal.
        /// </summary>
        private void S_TAX(List<string> sEdiZeile)
        {
            if (sEdiZeile[1].Equals("3"))
            {
                List<string> oSplitString = explode(cES, sEdiZeile[3], true, cRI);

                if (sEdiZeile[2].Equals("VAT"))
                    deUmsatzsteuersatzH = decimal.Parse(oSplitString[3]);
                if (sEdiZeile[2].Equals("VTP"))
                    deUmsatzsteuerDritte = StringToDecimal(oSplitString[3]);
            }
        }

        /// <summary>
        /// Writes one call record from the fields collected so far. It first gets ids for carrier,
        /// material, telephony area and the RFN entry, then inserts the EVN row that references
        /// them. It registers the billing month in EVN_VIEW_INFO and, when the source file has an
        /// id, links the record to it. Each call inserts new carrier and material rows; only the
        /// area goes through InsertDataIfNotExistsGetId.
        /// </summary>
        private void SPEICHERN_EVN()
        {
            ////CARRIER
            List<string> CH_CARRIER = new List<string>();
            List<object> CH_CARRIERVALUE = new List<object>();
            CH_CARRIER.Add("CH_CARRIER"); CH_CARRIERVALUE.Add(m_carrier);
            lon_ID_Carrier = Comand.InsertDataGetNewId("EVN_CARRIER", CH_CARRIER, CH_CARRIERVALUE, "ID_EVN_CARRIER");

            ////MATERIAL
            List<string> CH_MAT = new List<string>();
            List<object> CH_MATVALUE = new List<object>();
            CH_MAT.Add("CH_MATNUMMER"); CH_MATVALUE.Add(e_Materialnummer);
            CH_MAT.Add("VC_MATTEXT"); CH_MATVALUE.Add(e_Materialtext);
            lon_ID_Material = Comand.InsertDataGetNewId("EVN_MATERIAL", CH_MAT, CH_MATVALUE, "ID_EVN_MATERIAL");

            //TELEFONIEBEREICH
            List<string> CH_TBEREICH = new List<string>();
            List<object> CH_TBEREICHALUE = new List<object>();

            CH_TBEREICH.Add("CH_TBEREICH"); CH_TBEREICHALUE.Add(e_TBereich);
            CH_TBEREICH.Add("VC_TBTEXT"); CH_TBEREICHALUE.Add(e_TBereichtext);

            // The area id is added as a column below only when it is zero or greater; with a
            // negative id the EVN row gets no EVN_TBEREICH_ID value.
            lon_ID_BEREICH = Comand.InsertDataIfNotExistsGetId("EVN_TBEREICH", CH_TBEREICH, CH_TBEREICHALUE, "ID_EVN_TBEREICH");

            //RFN
            List<string> CH_RFN = new List<string>();
            List<object> CH_RFNVALUE = new List<object>();
            // The RFN row always carries the same code and name, so UpdateDataGetId gets constant
            // values for every record.
            CH_RFN.Add("CH_RFN"); CH_RFNVALUE.Add("VST");
            CH_RFN.Add("VC_NAME"); CH_RFNVALUE.Add("1und1 Versatel");
            lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", CH_RFN, CH_RFNVALUE, "ID_RFN");

            //EVN
            List<string> CH_EVN = new List<string>();
            List<object> CH_EVNVALUE = new List<object>();

            // Column and value lists are parallel; each Add pair must stay together so that a name
            // and its value share an index.
            CH_EVN.Add("RFN_ID"); CH_EVNVALUE.Add(lon_ID_RFN);
            CH_EVN.Add("FKTO"); CH_EVNVALUE.Add(m_fkto);
            CH_EVN.Add("RUFNUMMER"); CH_EVNVALUE.Add(e_rufnummer);
            CH_EVN.Add("CH_RECHJAHR"); CH_EVNVALUE.Add(sm_RechJahr);
            CH_EVN.Add("CH_RECHMONAT"); CH_EVNVALUE.Add(sm_RechMonat);
            CH_EVN.Add("DA_DATUM"); CH_EVNVALUE.Add(e_Startdatum);
            CH_EVN.Add("CH_ZEIT"); CH_EVNVALUE.Add(e_Startzeit);
            CH_EVN.Add("ZIELNUMMER"); CH_EVNVALUE.Add(e_zielrufnummer);
            // DAUER holds e_Dauer from D_DTM and ANZAHL the QTY count. If the current record lacks
            // those segments, the values left from an earlier record are written again.
            CH_EVN.Add("DAUER"); CH_EVNVALUE.Add(e_Dauer);
            CH_EVN.Add("ANZAHL"); CH_EVNVALUE.Add(e_menge);
            CH_EVN.Add("EINHEITEN"); CH_EVNVALUE.Add(e_meinheit);
            CH_EVN.Add("BETRAG"); CH_EVNVALUE.Add(e_gpreis);
            CH_EVN.Add("WAEHRUNG"); CH_EVNVALUE.Add(m_waehrung);
            CH_EVN.Add("CH_ORTSNETZ"); CH_EVNVALUE.Add(e_zielnetz);
            CH_EVN.Add("CH_ZIELORT"); CH_EVNVALUE.Add(e_Zielort);
            CH_EVN.Add("EVN_MATERIAL_ID"); CH_EVNVALUE.Add(lon_ID_Material);

            if (lon_ID_BEREICH >= 0)
            {
                CH_EVN.Add("EVN_TBEREICH_ID"); CH_EVNVALUE.Add(lon_ID_BEREICH);
            }
            CH_EVN.Add("EVN_CARRIER_ID"); CH_EVNVALUE.Add(lon_ID_Carrier);
            CH_EVN.Add("KUNDENNUMMER"); CH_EVNVALUE.Add(Kundennummer);

            lon_ID_EVN = Comand.InsertDataGetNewId("EVN", CH_EVN, CH_EVNVALUE, "ID_EVN");

            // Runs after the EVN insert, so the year and month of every stored record are
            // registered, even when they differ from earlier records.
            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat);


            // lon_IDausEDI_DATEI comes from the base class; when it is null the record is stored
            // without a file link.
            if (lon_IDausEDI_DATEI != null)
            {
                List<string> CH_JJJJ = new List<string>();
                List<object> CH_JJJJVALUE = new List<object>();
                CH_JJJJ.Add("EVN_ID"); CH_JJJJVALUE.Add(lon_ID_EVN);
                CH_JJJJ.Add("RECH_EDI_ID"); CH_JJJJVALUE.Add(lon_IDausEDI_DATEI);
                long ID_EVN_JJJJ_EDI_DATEI = Comand.InsertDataGetNewId("EVN_JJJJ_EDI_DATEI", CH_JJJJ, CH_JJJJVALUE, "ID_EVN_JJJJ_EDI_DATEI");
            }
        }

        /// <summary>
        /// Resets the invoice-level working set: flags, dates, currency, both total groups, the
        /// sign factor and the EPOS id list. Line and record fields such as e_rufnummer, e_gpreis
        /// and m_fkto, and the billing year and month, keep their values.
        /// </summary>
        private void leereSpeicher()
        {
            m_feld5 = string.Empty;

            bm_erstre = false;
            bm_schlussre = false;
            bm_aenderung = false;

            m_rechendate = string.Empty;

            M_Rech_MPAY = 0.00M;
            M_Rech_FIX = 0.00M;
            M_Rech_VAR = 0.00M;
            M_Rech_EIN = 0.00M;
            M_Rech_FREMD = 0.00M;
            M_Rech_RABATT = 0.00M;
            M_Rech_GUTSCHRIFT = 0.00M;
            M_Rech_NETTO = 0.00M;
            M_Rech_USTPFL = 0.00M;
            M_Rech_USTFIX = 0.00M;
            M_Rech_USTVAR = 0.00M;
            M_Rech_USTEIN = 0.00M;
            M_Rech_USTFREMD = 0.00M;
            M_Rech_USTRABATT = 0.00M;
            M_Rech_USTGUTSCHR = 0.00M;
            M_Rech_UST = 0.00M;
            M_Rech_BRUTTO = 0.00M;
            M_Rech_UEBERTRAG = 0.00M;
            M_Rech_GESAMT = 0.00M;

            m_datum = null;
            m_vondate = null;
            m_bisdate = null;
            m_waehrung = string.Empty;
            m_faellig = null;
            m_zahlart = string.Empty;

            M_B_MPAY = 0.00M;
            M_B_FIX = 0.00M;
            M_B_VAR = 0.00M;
            M_B_EIN = 0.00M;
            M_B_FREMD = 0.00M;
            M_B_RABATT = 0.00M;
            M_B_GUTSCHRIFT = 0.00M;
            M_B_NETTO = 0.00M;
            M_B_USTPFL = 0.00M;
            M_B_USTFIX = 0.00M;
            M_B_USTVAR = 0.00M;
            M_B_USTEIN = 0.00M;
            M_B_USTFREMD = 0.00M;
            M_B_USTRABATT = 0.00M;
            M_B_USTGUTSCHR = 0.00M;
            M_B_UST = 0.00M;
            M_B_BRUTTO = 0.00M;
            M_B_UEBERTRAG = 0.00M;
            M_B_GESAMT = 0.00M;

            M_WAEHRUNG = string.Empty;

            vorzeichen = 1;

            lon_ID_EPOS.Clear();
        }

        #region S_SEGMENTE

        /// <summary>
        /// Stores footer amounts from element 1, with part 0 as qualifier and part 1 as value, each
        /// multiplied by vorzeichen. Qualifiers 124 and 125 only take a value while the target is
        /// still zero after leereSpeicher, and 125 also overwrites the net total. So 79, 125 and
        /// 340 compete for M_Rech_NETTO by order: 79 with 100 followed by 125 with 90 leaves 90.
        /// </summary>
        private void S_MOA(List<string> sEdiZeile)
        {
            List<string> oSplitString = explode(cES, sEdiZeile[1], cRI);
            decimal dWert = StringToDecimal(oSplitString[1]);

            switch (oSplitString[0])
            {
                case "77":
                    M_Rech_GESAMT = dWert * vorzeichen;
                    break;

                case "79":
                    M_Rech_NETTO = dWert * vorzeichen;
                    break;

                case "124":
                    if (M_Rech_UST == 0) M_Rech_UST = dWert * vorzeichen;
                    break;

                case "125":
                    if (M_Rech_USTPFL == 0) M_Rech_USTPFL = dWert * vorzeichen;
                    M_Rech_NETTO = M_Rech_USTPFL;
                    break;

                case "263":
                    M_Rech_UEBERTRAG = dWert * vorzeichen;
                    break;

                case "304":
                    M_Rech_BRUTTO = dWert * vorzeichen;
                    break;

                case "340":
                    M_Rech_NETTO = dWert * vorzeichen;
                    break;
            }
        }

        #endregion S_SEGMENTE

        #region D_SEGMENTE

        /// <summary>
        /// Takes unit, lower bound and upper bound from parts 0 to 2 of element 2; with fewer than
        /// three parts the indexing throws.
        /// </summary>
        private void D_RNG(List<string> sEdiZeile)
        {
            List<string> oSplitString = explode(cES, sEdiZeile[2], cRI);
            r_einh = oSplitString[0];
            r_von = oSplitString[1];
            r_bis = oSplitString[2];
        }

        /// <summary>
        /// Keeps part 1 of element 1 as text for the next discount MOA with qualifier 25, which
        /// puts it into the extra text and resets it.
        /// </summary>
        private void D_PCD(List<string> sEdiZeile)
        {
            List<string> oSplitString = explode(cES, sEdiZeile[1], cRI);
            r_proz = oSplitString[1];
        }

        private void D_COM(List<string> sEdiZeile)
        {
            List<string> oSplitString = explode(cES, sEdiZeile[1], cRI);

            switch (oSplitString[1])
            {
                case "FX":
                    {
                        string e_fax = oSplitString[1];
                        break;
                    }
                case "TE":
                    {
                        string e_phone = oSplitString[1];
                        break;
                    }
                case "EM":
                    {
                        string e_email = oSplitString[1];
                        break;
                    }
                case "AH":
                    {
                        string e_www = oSplitString[1];
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// For qualifier DP, element 2 becomes m_KST, and element 3 becomes both m_feld5 and an
        /// extra text line. For SU, elements 2 and 3 go to the extra text. The count checks stop
        /// shorter segments from indexing past the end.
        /// </summary>
        private void D_NAD(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "DP":
                    {
                        if (sEdiZeile.Count >= 3) m_KST = sEdiZeile[2];
                        if (sEdiZeile.Count >= 4)
                        {
                            m_feld5 = sEdiZeile[3];
                            ls_ZusatzText.Add(sEdiZeile[3]);
                        }
                        break;
                    }
                case "SU":
                    {
                        if (sEdiZeile.Count >= 3)
                        {
                            ls_ZusatzText.Add(sEdiZeile[2]);
                        }
                        if (sEdiZeile.Count >= 4) ls_ZusatzText.Add(sEdiZeile[3]);
                        break;
                    }
                default:

                    break;
            }
        }

        /// <summary>
        /// Takes the last part of the last element as the line rate, whatever the qualifiers say.
        /// EDIZeile replaces it with the header rate at the next line MOA.
        /// </summary>
        private void D_TAX(List<string> sEdiZeile)
        {
            List<string> oSplitString = explode(cES, sEdiZeile[sEdiZeile.Count - 1], cRI);
            deUmsatzsteuersatzD = StringToDecimal(oSplitString[oSplitString.Count - 1]);
        }

        /// <summary>
        /// When bABBV or bTTDN is set, the reference builds the account: level 0 replaces m_fkto
        /// and level 1 appends to it, so A followed by B gives AB. Otherwise the value and a
        /// trailing space are appended to e_referenz, which grows across segments.
        /// </summary>
        private void D_RFF(List<string> sEdiZeile)
        {
            List<string> oSplitString = explode(cES, sEdiZeile[1], cRI);

            if (bABBV || bTTDN)
            {
                if (iStufe == 0)
                    m_fkto = oSplitString[1];
                if (iStufe == 1)
                    m_fkto += oSplitString[1];
            }
            else
            {
                e_referenz += oSplitString[1] + " ";
            }
        }

        /// <summary>
        /// Takes part 1 of element 1 as the unit price and marks the line as ready to store.
        /// </summary>
        private void D_PRI(List<string> sEdiZeile)
        {
            List<string> oSplitString = explode(cES, sEdiZeile[1], cRI);
            e_epreis = StringToDecimal(oSplitString[1]);
            bSpeichern = true;
            bEpSpeichern = true;
        }

        /// <summary>
        /// Sets e_gpreis from element 1 according to the qualifier in part 0. Qualifiers 66, 203
        /// and 204 apply vorzeichen, while 38 and 25 do not. 203 and 204 also set se_ggruppe. The
        /// last MOA before LOC+8 gives the amount stored as BETRAG, and bEpSpeichern is set even
        /// for unknown qualifiers.
        /// </summary>
        private void D_MOA(List<string> sEdiZeile)
        {
            List<string> oSplitString = explode(cES, sEdiZeile[1], cRI);
            decimal dWert = StringToDecimal(oSplitString[1]);

            switch (oSplitString[0])
            {
                // Positionsbetrag netto
                case "38":
                    {
                        e_gpreis = dWert;
                        break;
                    }

                // Warenwert aus MOA + 66
                case "66":
                    {
                        e_gpreis = dWert * vorzeichen;
                        bSpeichern = true;
                        break;
                    }

                // Rabatt aus MOA + 25
                case "25":
                    {
                        // Example: after PCD gives 10 and this MOA carries 5, the text reads
                        // Rabatt 10 % aus 5, with the amount formatted by its string conversion.
                        // The percentage then goes back to "0" for the next discount.
                        ls_ZusatzText.Add(" Rabatt " + r_proz + " % aus " + dWert);
                        r_proz = "0";

                        e_gpreis = dWert;
                        break;
                    }

                // Warenwert
                case "203":
                    {
                        // MOA + 203 steht auch in der Grundgebühr-Position in den neuen Formaten
                        // und muss unterschiedlich behandelt werden. Auch wenn die Bedingungen
                        // bisher sehr vage sind; zur Sicherheit dadurch abfangen.
                        se_ggruppe = "TD";
                        e_gpreis = dWert * vorzeichen;
                        break;
                    }

                // Positionsbetrag netto
                case "204":
                    {
                        se_ggruppe = "MP";
                        e_gpreis = dWert * vorzeichen;
                        bSpeichern = true;
                        break;
                    }
                default:
                    break;
            }
            bEpSpeichern = true;
        }

        /// <summary>
        /// Adds every part of element 3 to the extra text; only D_LIN at level 2 clears that list.
        /// </summary>
        private void D_FTX(List<string> sEdiZeile)
        {
            List<string> oSplitString = explode(cES, sEdiZeile[3], true, cRI);

            foreach (string sPart in oSplitString)
            {
                ls_ZusatzText.Add(sPart);
            }
        }

        /// <summary>
        /// Splits element 1 on a colon into qualifier, value and format; with fewer than three
        /// parts nothing changes. Format 807 keeps a plain number, 204 a date with time and 102 a
        /// date, and each missing or non-numeric piece falls back to the value in its catch. The
        /// qualifier then picks the target: period start or end, first or final flag, duration, or
        /// call start.
        /// </summary>
        private void D_DTM(List<string> sEdiZeile)
        {
            List<string> oSplitString = explode(":", sEdiZeile[1]);

            // Datumsformatstring abhängig von der Länge.

            DateTime tmpDatumTime;
            int iJ = 2000;
            int iM = 01;
            int iT = 01;
            int iStd = 0;
            int iS = 0;
            int iM_S = 0;
            decimal deMinuten = 0;

            // Default used when the format is 807 or unknown, so any qualifier other than 48 then
            // receives this preset value.
            tmpDatumTime = new DateTime(iJ, iM, iT);

            if (oSplitString.Count >= 3)
            {
                switch (oSplitString[2])
                {
                    case "807":
                        deMinuten = decimal.Parse(oSplitString[1]);
                        break;

                    // Positions 0-3 are year, 4-5 month, 6-7 day, 8-9 hour, 10-11 minute and 12-13
                    // second. With only eight digits, Substring throws for the time parts, so the
                    // time ends at midnight.
                    case "204":
                        {
                            try
                            {
                                iJ = int.Parse(oSplitString[1].Substring(0, 4));
                            }
                            catch
                            {
                                iJ = 1990;
                            };
                            try
                            {
                                iM = int.Parse(oSplitString[1].Substring(4, 2));
                            }
                            catch
                            {
                                iM = 1;
                            };
                            try
                            {
                                iT = int.Parse(oSplitString[1].Substring(6, 2));
                            }
                            catch
                            {
                                iT = 1;
                            };
                            try
                            {
                                iStd = int.Parse(oSplitString[1].Substring(8, 2));
                            }
                            catch
                            {
                                iStd = 0;
                            };
                            try
                            {
                                iS = int.Parse(oSplitString[1].Substring(10, 2));
                            }
                            catch
                            {
                                iS = 0;
                            };
                            try
                            {
                                iM_S = int.Parse(oSplitString[1].Substring(12, 2));
                            }
                            catch
                            {
                                iM_S = 0;
                            };
                            tmpDatumTime = new DateTime(iJ, iM, iT, iStd, iS, iM_S);
                            break;
                        }

                    case "102":
                        {
                            try
                            {
                                iJ = int.Parse(oSplitString[1].Substring(0, 4));
                            }
                            catch
                            {
                                iJ = 1990;
                            };
                            try
                            {
                                iM = int.Parse(oSplitString[1].Substring(4, 2));
                            }
                            catch
                            {
                                iM = 1;
                            };
                            try
                            {
                                iT = int.Parse(oSplitString[1].Substring(6, 2));
                            }
                            catch
                            {
                                iT = 1;
                            };
                            tmpDatumTime = new DateTime(iJ, iM, iT);
                            break;
                        }
                    default:

                        break;
                }

                switch (oSplitString[0])
                {
                    // von
                    case "7":
                        {
                            e_vondate = tmpDatumTime;
                            break;
                        }

                    //erstre Einzelverbindung
                    case "18":
                        {
                            e_vondate = tmpDatumTime;
                            be_erstre = true;
                            be_aenderung = true;
                            break;
                        }

                    //schlussre Einzelverbindung
                    case "36":
                        {
                            e_bisdate = tmpDatumTime;
                            be_schlussre = true;
                            be_aenderung = true;
                            break;
                        }

                    //Zeitspanne
                    case "48":
                        {
                            // Only format 807 gives a duration: the number divided by 60, rounded
                            // to two places away from zero. So 125 gives 2.08 and 0.3 gives 0.01.
                            if (oSplitString[2].Equals("807"))
                            {
                                e_Dauer = decimal.Round((deMinuten / 60), 2, MidpointRounding.AwayFromZero);
                            }

                            break;
                        }
                    //MPay bis
                    case "126":
                        {
                            e_bisdate = tmpDatumTime;
                            break;
                        }
                    //Telefon Start
                    case "163":
                        {
                            // These strings follow the current culture's short formats, and this
                            // text is what SPEICHERN_EVN stores.
                            e_Startdatum = tmpDatumTime.ToShortDateString();
                            e_Startzeit = tmpDatumTime.ToShortTimeString();
                            break;
                        }
                    // von
                    case "194":
                        {
                            e_vondate = tmpDatumTime;
                            break;
                        }

                    // bis
                    case "206":
                        {
                            e_bisdate = tmpDatumTime;
                            break;
                        }

                    // bis
                    case "91":
                        {
                            e_bisdate = tmpDatumTime;
                            break;
                        }

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// For qualifiers 141, 107 and 74, the last part is a unit code mapped to a short unit
        /// name, and unknown codes give an empty unit; other qualifiers leave e_meinheit unchanged.
        /// With at least three parts, the number in part 1 goes to e_verbindung for 74 and to
        /// e_menge for every other qualifier, or zero if it does not parse. Example: parts 107, 5
        /// and SEC give unit SEK and quantity 5.
        /// </summary>
        private void D_QTY(List<string> sEdiZeile)
        {
            List<string> oSplitString = explode(cES, sEdiZeile[1], cRI);

            switch (oSplitString[0])
            {
                case "141":
                case "107":
                case "74":
                    {
                        switch (oSplitString[oSplitString.Count - 1])
                        {
                            // Sekunden
                            case "SEC":
                                {
                                    e_meinheit = "SEK";
                                    break;
                                }

                            // Stück
                            case "PCE":
                                {
                                    e_meinheit = "STK";
                                    break;
                                }

                            // Connections
                            case "CO":
                                {
                                    e_meinheit = "STK";
                                    break;
                                }

                            // Kilo bit
                            case "2P":
                                {
                                    e_meinheit = "KB";
                                    break;
                                }

                            // Mega bit
                            case "4L":
                                {
                                    e_meinheit = "MB";
                                    break;
                                }

                            // Grad celsius
                            case "12":
                                {
                                    e_meinheit = "CEL";
                                    break;
                                }

                            // Segment
                            case "SG":
                                {
                                    e_meinheit = "SEG";
                                    break;
                                }

                            // Seitenabrufe
                            case "NAR":
                                {
                                    e_meinheit = "STK";
                                    break;
                                }

                            // PageImpression
                            case "QA":
                                {
                                    e_meinheit = "Page";
                                    break;
                                }

                            // GigaBytes
                            case "GB":
                                {
                                    e_meinheit = "GB";
                                    break;
                                }
                            default:
                                e_meinheit = string.Empty;
                                break;
                        }
                        break;
                    }
                default:

                    break;
            }

            // Die Anzahl keine blöden Texte als Eingabe umwandeln.
            if (oSplitString.Count >= 3)
                if (oSplitString[0].Equals("74"))
                {
                    try
                    {
                        e_verbindung = long.Parse(oSplitString[1]);
                    }
                    catch
                    {
                        e_verbindung = 0;
                    }
                }
                else
                {
                    try
                    {
                        e_menge = long.Parse(oSplitString[1]);
                    }
                    catch
                    {
                        e_menge = 0;
                    }
                }

            bEpSpeichern = true;
        }

        /// <summary>
        /// Only qualifier 1 is used. The raw element 2, not split, becomes the area text, and the
        /// result of VariablerSubString with 0 and 10 becomes the area code that SPEICHERN_EVN
        /// stores.
        /// </summary>
        private void D_PIA(List<string> sEdiZeile)
        {
            if (sEdiZeile[1].Equals("1"))
            {
                e_TBereich = VariablerSubString(sEdiZeile[2], 0, 10);
                e_TBereichtext = sEdiZeile[2];
            }
        }

        /// <summary>
        /// Qualifier 1 supplies the calling number, target number and target network from parts 0,
        /// 2 and 3. Qualifier 8 overwrites the target number with part 0, sets the target place
        /// from part 3 and then stores the record. Each LOC+8 therefore produces one EVN row, and
        /// any segment of the same line that comes after it is not part of that row.
        /// </summary>
        private void D_LOC(List<string> sEdiZeile)
        {
            List<string> _List = explode(cES, sEdiZeile[2], true, cRI);
            switch (sEdiZeile[1])
            {
                // Anschlussnummer A-Teilnehmer 
                case "1":
                    {
                        e_rufnummer = _List[0];
                        e_zielrufnummer = _List[2];
                        e_zielnetz = _List[3];
                        break;
                    }

                // Anschlussnummer B-Teilnehmer
                case "8":
                    {
                        e_zielrufnummer = _List[0];
                        e_Zielort = _List[3];
                        // Storing happens here, not at UNT or at the next LIN, so every field the
                        // row needs must be set by segments before this one.
                        SPEICHERN_EVN();
                        break;
                    }
                default:

                    break;
            }
        }

        /// <summary>
        /// Only qualifier F is read, from part 3 of element 3. Where the value goes depends on
        /// iStufe from the preceding LIN; at level 2, for example, it becomes m_carrier. Levels
        /// outside 0 to 3 ignore it.
        /// </summary>
        private void D_IMD(List<string> sEdiZeile)
        {
            //stufe 0: Rechnungskopf
            //stufe 1: Mutter für einzelverbindung
            //stufe 2: die Einzelverbindung selbst
            //stufe 3: Umsatzsteuer

            if (sEdiZeile[1].Equals("F"))
            {
                List<string> oSplitString = explode(cES, sEdiZeile[3], true, cRI);

                // Stufe 0 Rechnungsdaten
                if (iStufe.Equals(0))
                {
                    m_fkto = oSplitString[3];
                }

                // Stufe 1 Rufnummer
                if (iStufe.Equals(1))
                {
                    e_rufnummer = oSplitString[3];
                }

                // Stufe 2 Subscribe
                if (iStufe.Equals(2))
                {
                    m_carrier = oSplitString[3];
                }

                // Stufe 3 Entgeltbezeichnung
                if (iStufe.Equals(3))
                {
                    e_Materialtext = oSplitString[3];
                }
            }
        }

        /// <summary>
        /// Sets iStufe from the last element; int.Parse throws when that element is not a number.
        /// Levels 0 and 1 clear the calling number, so IMD or LOC must supply a new one. Level 2
        /// clears the extra text for the new record, and level 3 fixes m_rfn and marks the line for
        /// storing.
        /// </summary>
        private void D_LIN(List<string> sEdiZeile)
        {
            string poa = sEdiZeile[1];

            iStufe = int.Parse(sEdiZeile[sEdiZeile.Count - 1]);

            //stufe 0: Rechnungskopf
            //stufe 1: Mutter für einzelverbindung
            //stufe 2: die Einzelverbindung selbst
            //stufe 3: Umsatzsteuer
            switch (iStufe)
            {
                case 0:
                    {
                        e_rufnummer = string.Empty;
                        bSpeichern = false;
                        break;
                    }

                case 1:
                    {
                        e_rufnummer = string.Empty;
                        bSpeichern = false;
                        break;
                    }

                case 2:
                    {
                        ls_ZusatzText.Clear();
                        bSpeichern = false;
                        break;
                    }
                case 3:
                    {
                        m_rfn = "VST";
                        bSpeichern = true;
                        break;
                    }
                default:

                    break;
            }
        }

        #endregion D_SEGMENTE

        #region H_Segmente

        private void H_LIN(List<string> sEdiZeile)
        {
        }

        /// <summary>
        /// Currency from part 1 of element 1, stored in each EVN row as WAEHRUNG; leereSpeicher
        /// empties it.
        /// </summary>
        private void H_CUX(List<string> sEdiZeile)
        {
            List<string> oSplitString = explode(cES, sEdiZeile[1], cRI);
            m_waehrung = oSplitString[1];
        }

        /// <summary>
        /// For qualifier 9 with VAT, part 3 of element 3 sets both the header rate and the line
        /// rate.
        /// </summary>
        private void H_TAX(List<string> sEdiZeile)
        {
            if (sEdiZeile[1].Equals("9"))
            {
                if (sEdiZeile[2].Equals("VAT"))
                {
                    List<string> Split = explode(cES, sEdiZeile[3], true, cRI);
                    deUmsatzsteuersatzH = StringToDecimal(Split[3]);
                    deUmsatzsteuersatzD = StringToDecimal(Split[3]);
                }
            }
        }

        /// <summary>
        /// Part 1 of element 1 is the channel qualifier and part 0 the value; unknown qualifiers
        /// are ignored.
        /// </summary>
        private void H_COM(List<string> sEdiZeile)
        {
            List<string> oSplitString = explode(cES, sEdiZeile[1], cRI);

            switch (oSplitString[1])
            {
                case "TE":
                    {
                        sTelefon = oSplitString[0];
                        break;
                    }
                case "FX":
                    {
                        sFax = oSplitString[0];
                        break;
                    }
                case "EM":
                    {
                        sMail = oSplitString[0];
                        break;
                    }
                case "AH":
                    {
                        sInternet = oSplitString[0];
                        break;
                    }
            }
        }

        /// <summary>
        /// Keeps the whole FII segment for qualifiers BI and RH. The list object itself is stored,
        /// so later changes the caller makes to it show here.
        /// </summary>
        private void H_FII(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "BI":
                    {
                        ls_Bank_BI = sEdiZeile;
                        break;
                    }
                case "RH":
                    {
                        ls_Bank_RH = sEdiZeile;
                        break;
                    }
            }
        }

        /// <summary>
        /// Builds an Adresse from a NAD segment, writes it to DATEN_ADRESSE and keeps the returned
        /// id for each party qualifier. The elements from index 3 on, or from 2 for PK and BY, are
        /// split and joined into one part list. The layout is then read from the end: a
        /// two-character last part is a country, and a numeric second-to-last part is a postcode.
        /// For example, the parts name, extra, street, number, city, 12345, DE give city, then
        /// street and number as one street, and extra as second name.
        /// </summary>
        private void H_NAD(List<string> sEdiZeile)
        {
            List<string> sColumnName = new List<string>();
            List<object> sColumnValue = new List<object>();

            List<string> oSplitString = new List<string>();
            List<string> oSplitStringOfPart = new List<string>();
            Adresse tmp_Adresse = new Adresse();

            if (sEdiZeile.Count >= 3)
            {
                int i = 3;

                // For PK and BY the party id element is also read as address text. For other
                // qualifiers element 2 is left out, and for IV it becomes m_kundennr.
                if (sEdiZeile[1].Equals("PK") || sEdiZeile[1].Equals("BY"))
                    i = 2;

                for (int I = i; I < sEdiZeile.Count; I++)
                {
                    oSplitStringOfPart = explode(cES, sEdiZeile[I], true, cRI);
                    oSplitString.AddRange(oSplitStringOfPart);
                    oSplitStringOfPart.Clear();
                }
            }
            // The layout needs at least two parts; a segment with fewer stores no address.
            if (oSplitString.Count < 2)
                return;
            #region ADRESSEN_SPEICHERN

            bool b_Land = false;
            if (oSplitString[oSplitString.Count - 1].Length.Equals(2))
            {
                tmp_Adresse.str_Land = oSplitString[oSplitString.Count - 1];
                b_Land = true;
            }
            else
            {
                // Without a country, a last part of five or more characters is taken as the city
                // and the part before it as the street. Neither is added to the columns here; only
                // the else branch below writes a city.
                if (oSplitString[oSplitString.Count - 1].Length >= 5)
                {
                    tmp_Adresse.str_Ort = oSplitString[oSplitString.Count - 1];
                    tmp_Adresse.str_Strasse = oSplitString[oSplitString.Count - 2];
                }
            }
            long lon_tmp_PLZ = 0;
            bool bPLZ = long.TryParse(oSplitString[oSplitString.Count - 2], out lon_tmp_PLZ);
            if (bPLZ)
            {
                tmp_Adresse.str_Plz = oSplitString[oSplitString.Count - 2];
                sColumnName.Add("VC_PLZ"); sColumnValue.Add(tmp_Adresse.str_Plz);
            }
            tmp_Adresse.str_Name = oSplitString[0];
            sColumnName.Add("VC_NAME"); sColumnValue.Add(tmp_Adresse.str_Name);

            // With more than four parts and a country, the full street or post-box layout applies.
            // The & operator on bools evaluates both sides.
            if (oSplitString.Count > 4 & b_Land)
            {
                tmp_Adresse.str_Ort = oSplitString[oSplitString.Count - 3];
                sColumnName.Add("VC_ORT"); sColumnValue.Add(tmp_Adresse.str_Ort);

                if (oSplitString[oSplitString.Count - 4].StartsWith("POSTFACH"))
                {
                    tmp_Adresse.str_Postfach = oSplitString[oSplitString.Count - 4];
                    sColumnName.Add("VC_POSTFACH"); sColumnValue.Add(tmp_Adresse.str_Postfach);

                    // The parts between the name and the post box form the second name, each
                    // followed by a space.
                    for (int I = 1; I < oSplitString.Count - 4; I++)
                    {
                        tmp_Adresse.str_Name2 += oSplitString[I] + " ";
                    }
                    sColumnName.Add("VC_NAME2"); sColumnValue.Add(tmp_Adresse.str_Name2);
                }
                else
                {
                    tmp_Adresse.str_Strasse = oSplitString[oSplitString.Count - 5] + " " + oSplitString[oSplitString.Count - 4];
                    sColumnName.Add("VC_STRASSE"); sColumnValue.Add(tmp_Adresse.str_Strasse);

                    // The parts between the name and the street form the second name, each
                    // preceded by a space.
                    for (int I = 1; I < oSplitString.Count - 5; I++)
                    {
                        tmp_Adresse.str_Name2 += " " + oSplitString[I];
                    }

                    sColumnName.Add("VC_NAME2"); sColumnValue.Add(tmp_Adresse.str_Name2);
                }
            }
            else
            {
                // With a country the part before postcode and country is the city; without one
                // the fourth part, or the last when there are fewer.
                tmp_Adresse.str_Ort = b_Land ? oSplitString[Math.Max(oSplitString.Count - 3, 0)] : oSplitString[Math.Min(3, oSplitString.Count - 1)];
                sColumnName.Add("VC_ORT"); sColumnValue.Add(tmp_Adresse.str_Ort);
            }

            // An unknown qualifier still builds the address but writes nothing to the database.
            switch (sEdiZeile[1])
            {
                case "SE":
                    {
                        ls_Adress_SE = oSplitString;
                        Ad_SE = tmp_Adresse;
                        lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", sColumnName, sColumnValue, "ID_ADRESE");
                        break;
                    }
                case "II":    //Auftraggeber
                    {
                        ls_Adress_SE = oSplitString;
                        Ad_SE = tmp_Adresse;
                        lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", sColumnName, sColumnValue, "ID_ADRESE");
                        break;
                    }
                case "BY":
                    {
                        ls_Adress_BY = oSplitString;
                        Ad_BY = tmp_Adresse;
                        lon_Adress_BY_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", sColumnName, sColumnValue, "ID_ADRESE");
                        break;
                    }
                case "IV":
                    {
                        ls_Adress_IV = oSplitString;
                        Ad_IV = tmp_Adresse;
                        lon_Adress_IV_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", sColumnName, sColumnValue, "ID_ADRESE");
                        m_kundennr = sEdiZeile[2];
                        break;
                    }
                case "PK":
                    {
                        ls_Adress_PK = oSplitString;
                        Ad_PK = tmp_Adresse;
                        lon_Adress_PK_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", sColumnName, sColumnValue, "ID_ADRESE");
                        break;
                    }
            }
            // Because & binds tighter than |, this reads as bABBV, or else bELSY together with the
            // m_bkto comparison; when it holds, m_bkto takes the customer number.
            if (bABBV | bELSY & m_bkto.Equals("0000000000"))
            {
                m_bkto = m_kundennr;
            }

            #endregion ADRESSEN_SPEICHERN
        }

        /// <summary>
        /// Stores the value in part 1 under the qualifier in part 0, and ignores unknown
        /// qualifiers. ADE sets both m_bkto and m_fkto, IT sets both m_kundennr and m_bkto, and IV
        /// sets both invoice number fields. So whichever of ADE or IT comes later decides m_bkto.
        /// </summary>
        private void H_RFF(List<string> sEdiZeile)
        {
            List<string> Split = explode(cES, sEdiZeile[1], cRI);

            switch (Split[0])
            {
                case "ADE":
                    m_bkto = Split[1];
                    m_fkto = m_bkto;
                    break;

                case "FC":
                    m_HrffFC = Split[1];
                    break;

                case "VA":
                    m_HrffVA = Split[1];
                    break;

                case "AHO":
                    m_HrffAHO = Split[1];
                    break;

                case "ALV":
                    m_HrffALV = Split[1];
                    break;

                case "XA":
                    m_HrffXA = Split[1];
                    break;

                case "AHL":
                    m_HrffAHL = Split[1];
                    break;

                case "ACF":
                    m_HrffACF = Split[1];
                    break;

                case "AHM":
                    m_HrffAHM = Split[1];
                    break;

                case "IT":
                    m_kundennr = Split[1];
                    m_bkto = Split[1];
                    break;

                case "IV":
                    m_renu = Split[1];
                    rff_RENU = Split[1];
                    break;

                case "CN":
                    m_hauptrfn = Split[1];
                    break;

                case "RB":
                    m_HrffRB = Split[1];
                    break;

                case "CR":
                    m_HrffCR = Split[1];
                    break;

                case "PT":
                    m_HrffPT = Split[1];
                    break;
            }
        }

        /// <summary>
        /// For qualifier INV, each part of element 3 is appended to sH_FTX, wrapped at the last
        /// space within the first 110 characters. A 250-character part with a space at index 100
        /// gives a 100-character line and continues with the remaining 149. Each part ends with a
        /// line break, and the whole segment ends with an empty line.
        /// </summary>
        private void H_FTX(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "INV":
                    {
                        List<string> s = explode(cES, sEdiZeile[3], cRI);
                        foreach (string str in s)
                        {
                            string tmp_str = str.Replace(cRI, string.Empty);
                            while (tmp_str.Length > 110)
                            {
                                string str_pruef = tmp_str.Substring(0, 110);
                                int neuerString = str_pruef.LastIndexOf(" ");
                                // If the window holds no space, a space is inserted at 110, so the
                                // cut falls there and the +1 below drops the inserted space.
                                if (neuerString < 0) { tmp_str = tmp_str.Insert(110, " "); neuerString = 110; }
                                sH_FTX += tmp_str.Substring(0, neuerString);
                                sH_FTX += Environment.NewLine;
                                tmp_str = tmp_str.Substring(neuerString + 1);
                            }
                            sH_FTX += tmp_str;
                            sH_FTX += Environment.NewLine;
                        }
                        sH_FTX += Environment.NewLine;
                        break;
                    }
                case "ACB":
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Takes the payment code from part 2 of element 1 into m_zahlart and picks a display text.
        /// Code 1 has a text only for version 95A, and other unknown codes leave the earlier text
        /// in place.
        /// </summary>
        private void H_PAI(List<string> sEdiZeile)
        {
            List<string> Split = explode(cES, sEdiZeile[1], true, cRI);
            m_zahlart = Split[2];
            switch (Split[2])
            {
                case "1":
                    {
                        if (sVersion.Equals("95A"))
                            sM_ZahlungsArt = "  direkte Zahlung";
                        break;
                    }

                case "3":
                    {
                        sM_ZahlungsArt = "  Zahlung per Lastschrift";
                        break;
                    }

                case "20":
                    {
                        sM_ZahlungsArt = "  Zusendung eines Schecks";
                        break;
                    }

                case "30":
                    {
                        sM_ZahlungsArt = "  Zahlung per Überweisung";
                        break;
                    }

                case "31":
                    {
                        sM_ZahlungsArt = "  Zahlung per Lastschrift";
                        break;
                    }

                case "77":
                    {
                        sM_ZahlungsArt = "  Zahlung per Kreditkarte";
                        break;
                    }

                case "97":
                    {
                        sM_ZahlungsArt = "  Verrechnung mit der nächsten Rechnung";
                        break;
                    }

                default:
                    break;
            }
        }

        /// <summary>
        /// Reads qualifier, value and format from element 1. Only format 102 is parsed, as year,
        /// month and day digits with the catch values as fallback; any other format gives a fixed
        /// fallback date and an error note. The qualifier then picks invoice, period, due or change
        /// date. Depending on the bAbrechnungszeitraum_VST_EVN setting, it may also set the billing
        /// year and month from the first six characters of the value.
        /// </summary>
        private void H_DTM(List<string> sEdiZeile)
        {
            List<string> Split = explode(cES, sEdiZeile[1], cRI);

            // Datumsformatstring abhängig von der Länge.

            DateTime tmpDatumTime;
            if (Split[2].Equals("102"))
            {
                int iJ = 2000;
                try
                {
                    iJ = int.Parse(Split[1].Substring(0, 4));
                }
                catch
                {
                    iJ = 1990;
                };
                int iM = 01;

                try
                {
                    iM = int.Parse(Split[1].Substring(4, 2));
                }
                catch
                {
                    iM = 1;
                };
                int iT = 01;
                try
                {
                    iT = int.Parse(Split[1].Substring(6, 2));
                }
                catch
                {
                    iT = 1;
                };

                tmpDatumTime = new DateTime(iJ, iM, iT);
            }
            else
            {
                tmpDatumTime = new DateTime(1900, 01, 01);
                sError += "Unbekanntes DatumFormat.";
            }
            switch (Split[0])
            {
                // rechnungsdatum
                case "3":
                    {
                        m_datum = tmpDatumTime;
                        sM_Datum = "Rechnungsdatum:          " + tmpDatumTime.ToShortDateString();
                        // With the setting on, the invoice date and the period start define the
                        // billing month.
                        if ((bool)GL_Config.getVCWert(enum_GLConfig.bAbrechnungszeitraum_VST_EVN))
                        {
                            sm_RechJahr = Split[1].Substring(0, 4);
                            sm_RechMonat = Split[1].Substring(4, 2);
                        }
                        break;
                    }
                // verbrauchsdatum ab
                case "167":
                case "51":
                    {
                        m_vondate = tmpDatumTime;
                        if ((bool)GL_Config.getVCWert(enum_GLConfig.bAbrechnungszeitraum_VST_EVN))
                        {
                            sm_RechJahr = Split[1].Substring(0, 4);
                            sm_RechMonat = Split[1].Substring(4, 2);
                        }

                        sM_VonDate = "Abrechnungszeitraum vom: " + tmpDatumTime.ToShortDateString();
                        break;
                    }
                // verbrauchsdatum bis
                case "168":
                case "52":
                    {
                        m_bisdate = tmpDatumTime;
                        sM_BisDate = "                    bis: " + tmpDatumTime.ToShortDateString();
                        // The period end is used only when no billing year is set yet and the
                        // setting is off. Because leereSpeicher does not clear sm_RechJahr, a year
                        // from an earlier message stops this.
                        if (sm_RechJahr == null)
                        {
                            if (!(bool)GL_Config.getVCWert(enum_GLConfig.bAbrechnungszeitraum_VST_EVN))
                            {
                                sm_RechJahr = Split[1].Substring(0, 4);
                                sm_RechMonat = Split[1].Substring(4, 2);
                            }
                        }
                        break;
                    }
                // Erstrechnung
                case "194":
                    {
                        m_datum = tmpDatumTime;
                        bm_erstre = true;
                        sM_Datum = "Rechnungsdatum:          " + tmpDatumTime.ToShortDateString() + "      Erstrechnung!";
                        break;
                    }
                // Schlussrechnung
                case "206":
                    {
                        m_datum = tmpDatumTime;
                        bm_schlussre = true;
                        sM_Datum = "Rechnungsdatum:          " + tmpDatumTime.ToShortDateString();

                        break;
                    }
                // Faelligkeitsdatum
                case "13":
                    {
                        m_zdatum = tmpDatumTime;
                        // Puts the new date in front, so repeated due dates build a list with the
                        // newest first.
                        sM_zDatum = tmpDatumTime.ToShortDateString() + " " + sM_zDatum;
                        break;
                    }
                // Aenderungsdatum
                case "263":
                    {
                        m_vondate = tmpDatumTime;
                        // With the setting off, a change date defines the billing month.
                        if (!(bool)GL_Config.getVCWert(enum_GLConfig.bAbrechnungszeitraum_VST_EVN))
                        {
                            sm_RechJahr = Split[1].Substring(0, 4);
                            sm_RechMonat = Split[1].Substring(4, 2);
                        }

                        sM_VonDate = "Abrechnungszeitraum:     " + Split[1].Substring(0, 6);

                        break;
                    }
                default:

                    break;
            }
        }

        /// <summary>
        /// Document code 130 carries the customer number in element 2, which SPEICHERN_EVN later
        /// stores as KUNDENNUMMER.
        /// </summary>
        private void H_BGM(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "130":

                    Kundennummer = sEdiZeile[2];
                    break;

                default:

                    break;
            }
        }

        /// <summary>
        /// Checks the message header and records transfer information. The first four characters of
        /// element 1 must be one of two known identifiers, or an error text is added without
        /// stopping; Substring throws when the element is shorter. The type, version and release
        /// parts of element 2 must match, or bStoppen is set.
        /// </summary>
        private void H_UNH(List<string> sEdiZeile)
        {
            string sVI = sEdiZeile[1].Substring(0, 4);

            switch (sVI)
            {
                case "VELI":
                    break;

                case "VELE":
                    break;

                default:
                    sError += " Fehler! Unbekannte Kennung " + sVI + " im UNH-Segment (Message Header)." + Environment.NewLine;

                    break;
            }

            List<string> Split = explode(cES, sEdiZeile[2], true, cRI);

            if (Split[0].Equals("INVOIC"))
            {
            }
            else
            {
                bStoppen = true;
                sError += " Fehler! Unbekanntes Invoic " + sEdiZeile[2] + " im UNH-Segment (Message Header)." + Environment.NewLine;
            }

            if (Split[1].Equals("D"))
            {
            }
            else
            {
                bStoppen = true;
                sError += " Fehler! Unbekanntes Invoic " + sEdiZeile[2] + " im UNH-Segment (Message Header)." + Environment.NewLine;
            }

            if (Split[2].Equals("99B"))
            {
                // sVersion takes the release in both branches, so the later checks see the value
                // from the file.
                sVersion = Split[2];
            }
            else
            {
                bStoppen = true;
                sError += " Fehler! Unbekanntes Invoic " + sEdiZeile[2] + " im UNH-Segment (Message Header)." + Environment.NewLine;
                sVersion = Split[2];
            }

            if (Split[3].Equals("UN"))
            {

            }
            else
            {
            }

            //// Transfer
            if (sEdiZeile.Count > 4)
            {
                // An empty transfer element keeps the earlier SequenceOfTransfers, which is then
                // reported again.
                if (!sEdiZeile[4].Equals(string.Empty))
                {
                    List<string> subEdiZeile = explode(cES, sEdiZeile[4], true, cRI);

                    SequenceOfTransfers = subEdiZeile[0];

                    if (subEdiZeile.Count >= 2)
                    {
                        FirstAndLastTransfer = subEdiZeile[1];
                    }
                }

                // long.Parse throws if the sequence is not numeric.
                if (SequenceOfTransfers != null)
                    UpdateCurrentFileFromTheFileList(long.Parse(SequenceOfTransfers), FirstAndLastTransfer);

                oLogDatei.Log("Status bei Transfer: " + FirstAndLastTransfer + "|" + SequenceOfTransfers, enum_State_LOG.Detail);
            }

            // Builds the page header only for the accepted release. The file name goes on the same
            // line when it is shorter than 60 characters, and on a line of its own otherwise.
            if (sVersion.Equals("99B"))
            {
                sUNH = "TELIS                                                                                               " + DateTime.Now.ToShortDateString() + Environment.NewLine;

                if (sDatei_Orginal.Length < 60)
                {
                    sUNH += sVI + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + sDatei_Orginal + Environment.NewLine;
                }
                else
                {
                    sUNH += sVI + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + Environment.NewLine;
                    sUNH += sDatei_Orginal + Environment.NewLine;
                }
                sUNH += "--------------------------------------------------------------------------------------------------------------" + Environment.NewLine;
            }
        }

        /// <summary>
        /// Element 1 must equal the syntax identifier shown, and any other value is reported
        /// through doError; h_rfn is set to VST either way.
        /// </summary>
        private void H_UNB(List<string> sEdiZeile)
        {
            if (!sEdiZeile[1].Equals("UNOC:4"))
            {
                doError("Falscher SYNTAX IDENTIFIER");
            }

            h_rfn = "VST";
        }

        /// <summary>
        /// The file is complete only when a UNZ closed its UNH messages.
        /// </summary>
        public bool isVollstaendig()
        {
            // Counts of 3 UNH and 1 UNZ give true, 0 UNH and 1 UNZ give false, and 0 and 0 give
            // true through the equality test.
            if ((iUNZ > 0 && iUNH >= iUNZ) || iUNH == iUNZ)
                return true;
            return false;
        }

        #endregion H_Segmente

        #endregion PUBLIC Methoden
    }
}
