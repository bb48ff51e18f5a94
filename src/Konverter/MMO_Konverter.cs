/*
 * Turns MMO EDIFACT INVOIC files into database rows and optional plain-text detail invoices. The
 * base class hands each segment, already split into elements, to EDIZeile, which runs a
 * three-state parser. Header segments fill fields through the H_ handlers, LIN switches to data
 * mode, where D_ handlers collect one position at a time, and UNS switches to footer mode, where
 * S_MOA and S_TAX collect the totals. A pending position is printed by B_SCHREIBEN and stored by
 * EPOS_SPEICHERN. At UNT, S_SCHREIBEN and R_SPEICHERN write the invoice. All handlers share
 * instance fields, which leereSpeicher, S_UNT and H_BGM reset between messages.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brivevik.TELIS.DB.DP.pFB;
using Brivevik.TELIS.DB;
using System.Data.Common;
using Brivevik.TELIS.GL;
using TEL_Konverter.DB;
using Brivevik.TELIS.DB.DP;
using Brivevik.TELIS.Dialogs;
using System.IO;
using System.Data;
using System.Data.SqlClient;

namespace Brivevik.TELIS.Konverter
{
    /// <summary>
    /// Passes the module name "MMO" to the base constructor, and overrides the base hooks used
    /// during conversion (initKonverter, vorVerarbeitung, EDIZeile and the end and storage steps).
    /// </summary>
    public class MMO_Konverter :Konverter
    {

        /// <summary>
        /// Defaults object built on Comand in Initaliesiere. The GUI-less constructor builds it a
        /// second time after its conversion run.
        /// </summary>
        private Vorbelegung Stammdaten;
        public string str_Konverterversion = "8.1.1.6";
        /// <summary>
        /// TS_Konverterstand = Datum , zu dem der Konverter letztmalig gelinkt worden ist.
        /// </summary>
        public DateTime TS_Konverterstand = new DateTime(2023, 10, 12, 12, 45, 0); 
        public string str_EdifactVersion = "Dokument-Version: 4.4   Stand: 12.06.2013";
        public string sZeileUNH;
        /// <summary>
        /// Collects error notes appended by H_UNH, H_DTM and H_BGM. An ERROR segment replaces the
        /// whole text with its element 1.
        /// </summary>
        public string sError;
        /// <summary>
        /// Transfer sequence and first/last marker from UNH element 4, handed to
        /// UpdateCurrentFileFromTheFileList. vorVerarbeitung resets them to "0" and empty before
        /// each file.
        /// </summary>
        public string SequenceOfTransfers;
        public string FirstAndLastTransfer;
        /// <summary>
        /// Counts of UNH and UNZ segments. EDIZeile counts them before the skip and mode checks, so
        /// skipped messages still count, and isVollstaendig compares the two counts.
        /// </summary>
        public int iUNH;
        public int iUNZ;
        /// <summary>
        /// EDIS path plus the source file name up to and including its last dot. It is set in
        /// doWork and in vorVerarbeitung and is written to the log.
        /// </summary>
        protected string sEDIDatei;
        /// <summary>
        /// Writers for the detail outputs. The ALLES and Deckblatt writers are opened per invoice
        /// in H_LIN, and a BELEG writer is opened per position account in B_SCHREIBEN. Each stays
        /// null while its konvertierungsWeg option is off. The write helpers skip a null writer.
        /// </summary>
        protected StreamWriter fEDIAllesDatei;
        protected StreamWriter fEDIDeckblattDatei;
        protected StreamWriter fEDIBelegDatei;
        /// <summary>
        /// Command object shared by every handler and created in Initaliesiere. In MS SQL mode its
        /// flags make rows collect in its DataSet, which DS_SPEICHERN later bulk-copies.
        /// </summary>
        private cmd_BASIS Comand;
        /// <summary>
        /// ID of the current RECH_JJJJ_KENNUNG row. H_BGM sets it to 0, and the first
        /// EPOS_SPEICHERN or R_SPEICHERN of the document fetches it through get_ID_Rech, so
        /// positions and totals share one ID.
        /// </summary>
        private long lon_ID_Rech = 0;
        /// <summary>
        /// Compared with lon_ID_Rech in B_SCHREIBEN to decide whether a position may start a new
        /// BELEG file or only adds to the open one.
        /// </summary>
        private long lon_ID_LetzteRech = 0;
        private long lon_ID_Rech_GEB = 0;
        private long lon_ID_RFN = 0;
        /// <summary>
        /// ID of the STAM_BKTO row for m_bkto, or null when m_bkto is empty. get_ID_Rech sets it,
        /// and both the KENNUNG key and the EPOS rows reuse it, writing DBNull when it is null.
        /// </summary>
        private long? lon_ID_BKTO = null;
        /// <summary>
        /// Mode flags read by D_RFF, H_NAD and R_SPEICHERN. With bABBV or bTTDN, a data RFF builds
        /// the position account instead of the reference text.
        /// </summary>
        protected bool bABBV = false;
        protected bool bELSY = false;
        protected bool bTTDN = false;
        /// <summary>
        /// True after BGM 190. It selects type "B" over "R" for the KENNUNG row, the M_B_ amounts
        /// for RECH_JJJJ_GEBUEHREN and the Beleg flag in IN_RECHTYP.
        /// </summary>
        bool bBeleg= false;
        protected bool bsofortgut = false;
        /// <summary>
        /// While set, EDIZeile dispatches nothing until a UNT clears it. The UNH, ERROR and UNZ
        /// counting above still runs.
        /// </summary>
        protected bool bIAR = false;
        /// <summary>
        /// Set to "MMO" by H_UNB. It is copied to m_rfn for BGM 190 and 381 and used as the CH_RFN
        /// key of RECH_JJJJ_EDI_RFN.
        /// </summary>
        protected string h_rfn = null;
        /// <summary>
        /// Parser state. Header starts true, LIN moves to data, UNS moves to footer and UNT returns
        /// to header, so one of the three is set between calls.
        /// </summary>
        protected bool bKopf = false;
        protected bool bDaten = false;
        protected bool bFuss = false;
        /// <summary>
        /// Document code from BGM, set only for 190 and 380 and kept until the next such BGM. 380
        /// enables the ALLES and Deckblatt output. 190 adds the info-only line to the header.
        /// </summary>
        protected long lonBGM = 000;
        /// <summary>
        /// Message version from UNH component 2. "95B" enables address parsing in H_NAD and the
        /// text header in H_UNH. Any value other than "99B" makes H_BGM copy m_renu into m_bkto.
        /// </summary>
        protected string sVersion = string.Empty;
        /// <summary>
        /// Text header block built by H_UNH. schreibeDenHeader writes it first in every detail
        /// file.
        /// </summary>
        protected string sUNH = string.Empty;
        private string m_feld3;
        private string m_feld4;
        /// <summary>
        /// Wrapped INV free text gathered by H_FTX. It closes every detail file and is cleared at
        /// UNT and in vorVerarbeitung.
        /// </summary>
        protected string sH_FTX = string.Empty;
        /// <summary>
        /// One group per NAD party (SE, BY, IV, PK): the raw address parts, the parsed Adresse and
        /// the DATEN_ADRESSE ID. Ad_SE and Ad_IV feed the sender and recipient blocks of the
        /// header. The IDs go back to 0 at UNT.
        /// </summary>
        protected List<string> ls_Adress_SE = null;
        protected Adresse Ad_SE = null;
        protected long lon_Adress_SE_ID = 0;
        protected List<string> ls_Adress_BY = null;
        protected Adresse Ad_BY = null;
        protected long lon_Adress_BY_ID = 0;
        protected List<string> ls_Adress_IV = null;
        protected Adresse Ad_IV = null;
        protected long lon_Adress_IV_ID=0;
        protected List<string> ls_Adress_PK = null;
        protected Adresse Ad_PK = null;
        protected long lon_Adress_PK_ID=0;
        /// <summary>
        /// Bank data printed in the header. A list needs at least four entries, and entries 2 and 3
        /// are printed side by side.
        /// </summary>
        protected List<string> ls_Bank_SE = null;
        protected List<string> ls_Bank_SEBK = null;
        protected List<string> ls_Bank_IV = null;
        protected List<string> ls_Bank_IVBK = null;
        private string m_HrffRB = null;
        private string m_HrffCR = null;
        private string m_HrffPT = null;
        protected string sTelefon = null;
        protected string sFax = null;
        protected string sMail = null;
        protected string sInternet = null;
        protected string sGruppe = null;
        private List<string> ls_Bank_BI = null;
        private List<string> ls_Bank_RH = null;
        protected string sKartennummer = null;
        /// <summary>
        /// VAT rates in percent. H is the header rate, and D is the rate of the current position.
        /// EDIZeile resets D to H at every data MOA, so a position TAX only takes effect when it
        /// comes after the MOA.
        /// </summary>
        protected decimal deUmsatzsteuersatzH = 0;
        protected decimal deUmsatzsteuersatzD = 0;
        protected decimal deUmsatzsteuerDritte = 0;
        private string m_HrffACF;
        protected string m_HrffAHM = string.Empty;
        protected int iStufe = 0;
        protected bool brechnung = true;
        /// <summary>
        /// Sign applied to amounts: 1 normally and -1 after BGM 381. leereSpeicher sets it back to
        /// 1. Example: with -1, footer MOA 77 of 50 sets M_Rech_GESAMT to -50.
        /// </summary>
        protected int vorzeichen = 1;
        protected string datt = string.Empty;
        /// <summary>
        /// Invoice year and month as four- and two-character strings cut from DTM values. They feed
        /// the KENNUNG row and SetzeINFOTabellen, and leereSpeicher does not clear them.
        /// </summary>
        protected string sm_RechJahr = null;
        protected string sm_RechMonat = null;
        /// <summary>
        /// Ready-made header lines filled by H_DTM, H_RFF and H_PAI and printed by
        /// schreibeDenHeader.
        /// </summary>
        protected string sM_Datum = null;
        protected string sM_VonDate = null;
        protected string sM_BisDate = null;
        protected string sM_zDatum = null;
        protected string sM_ZahlungsArt = null;
        protected string sM_Faellig = null;
        protected string rff_RENU = string.Empty;
        /// <summary>
        /// bSpeichern makes schreibeDenSatz print the full totals block instead of a single VAT
        /// line. bEpSpeichern marks a pending position, which B_SCHREIBEN prints and EPOS_SPEICHERN
        /// stores and then clears.
        /// </summary>
        protected bool bSpeichern = false;
        protected bool bEpSpeichern = false;
        /// <summary>
        /// m_fkto is the account of the current position. m_fktoSchreiben holds the account the
        /// last BELEG file was opened for, so a new file starts only when the account changes.
        /// </summary>
        protected string m_fkto = string.Empty;
        protected string m_fktoSchreiben = string.Empty;
        protected string m_kundennr = string.Empty;
        /// <summary>
        /// Customer account of the invoice. It names the output files, fills FKTO of "R" rows and
        /// fills KUNDENNR of EPOS rows.
        /// </summary>
        protected string m_bkto = string.Empty;
        protected string m_KST = string.Empty;
        protected string m_feld2 = string.Empty;
        protected string m_feld5 = string.Empty;
        protected bool bm_erstre = false;
        protected bool bm_schlussre = false;
        protected bool bm_aenderung = false;
        protected string m_rechendate = string.Empty;
        /// <summary>
        /// Copy of h_rfn for BGM 190 and 381. It is a key part in EPOS_CTPF and EPOS_CTGGRUPPE, and
        /// R_SPEICHERN compares it with "383".
        /// </summary>
        protected string m_rfn = string.Empty;
        /// <summary>
        /// Invoice sums. S_MOA fills them from the footer, EPOS_SPEICHERN adds every position to
        /// one bucket and its tax bucket, and R_SPEICHERN writes them for type "R".
        /// </summary>
        protected decimal M_Rech_MPAY = 0;
        protected decimal m_sonst = 0;
        protected decimal m_last = 0;
        protected decimal M_Rech_FIX = 0;
        protected decimal M_Rech_VAR = 0;
        protected decimal M_Rech_EIN = 0;
        protected decimal M_Rech_FREMD = 0;
        protected decimal M_Rech_RABATT = 0;
        protected decimal M_Rech_GUTSCHRIFT = 0;
        protected decimal M_Rech_NETTO = 0;
        protected decimal M_Rech_USTPFL = 0;
        protected decimal M_Rech_USTFIX = 0;
        protected decimal M_Rech_USTVAR = 0;
        protected decimal M_Rech_USTEIN = 0;
        protected decimal M_Rech_USTFREMD = 0;
        protected decimal M_Rech_USTRABATT = 0;
        protected decimal M_Rech_USTGUTSCHR = 0;
        protected decimal M_Rech_UST = 0;
        protected decimal M_Rech_BRUTTO = 0;
        protected decimal M_Rech_UEBERTRAG = 0;
        protected decimal M_Rech_GESAMT = 0;
        /// <summary>
        /// The same buckets for a Beleg. EPOS_SPEICHERN adds to them alongside the M_Rech_ sums,
        /// and R_SPEICHERN writes them for type "B".
        /// </summary>
        protected decimal M_B_MPAY = 0;
        protected decimal M_B_FIX = 0;
        protected decimal M_B_VAR = 0;
        protected decimal M_B_EIN = 0;
        protected decimal M_B_FREMD = 0;
        protected decimal M_B_RABATT = 0;
        protected decimal M_B_GUTSCHRIFT = 0;
        protected decimal M_B_NETTO = 0;
        protected decimal M_B_USTPFL = 0;
        protected decimal M_B_USTFIX = 0;
        protected decimal M_B_USTVAR = 0;
        protected decimal M_B_USTEIN = 0;
        protected decimal M_B_USTFREMD = 0;
        protected decimal M_B_USTRABATT = 0;
        protected decimal M_B_USTGUTSCHR = 0;
        protected decimal M_B_UST = 0;
        protected decimal M_B_BRUTTO = 0;
        protected decimal M_B_UEBERTRAG = 0;
        protected decimal M_B_GESAMT = 0;
        protected string M_WAEHRUNG = string.Empty;
        protected decimal M_BS_MPAY = 0;
        protected decimal M_BS_FIX = 0;
        protected decimal M_BS_VAR = 0;
        protected decimal M_BS_EIN = 0;
        protected decimal M_BS_FREMD = 0;
        protected decimal M_BS_RABATT = 0;
        protected decimal M_BS_GUTSCHRIFT = 0;
        protected decimal M_BS_NETTO = 0;
        protected decimal M_BS_USTPFL = 0;
        protected decimal M_BS_USTFIX = 0;
        protected decimal M_BS_USTVAR = 0;
        protected decimal M_BS_USTEIN = 0;
        protected decimal M_BS_USTFREMD = 0;
        protected decimal M_BS_USTRABATT = 0;
        protected decimal M_BS_USTGUTSCHR = 0;
        protected decimal M_BS_UST = 0;
        protected decimal M_BS_BRUTTO = 0;
        protected decimal M_BS_UEBERTRAG = 0;
        protected decimal M_BS_GESAMT = 0;
        protected decimal M_BS_GESAMT_NETTO = 0;
        /// <summary>
        /// Invoice-level dates from header DTM segments. m_datum is required: get_ID_Rech throws
        /// without it, and the output file names use it.
        /// </summary>
        protected DateTime? m_datum = null;
        protected DateTime? m_vondate = null;
        protected DateTime? m_bisdate = null;
        protected DateTime? m_zdatum = null;
        protected string m_waehrung = string.Empty;
        protected string m_renu = string.Empty;
        protected string sM_renu = string.Empty;
        protected string m_hauptrfn = string.Empty;
        protected DateTime? m_faellig = null;
        protected string m_zahlart = string.Empty;
        /// <summary>
        /// Fields of the current position, filled by the D_ handlers and cleared at the end of
        /// EPOS_SPEICHERN.
        /// </summary>
        protected DateTime? e_vondate = null;
        protected DateTime? e_bisdate = null;
        protected bool be_erstre = false;
        protected bool be_schlussre = false;
        protected bool be_aenderung = false;
        protected string e_fg_nr = string.Empty;
        protected long e_verbindung = 0;
        protected long e_menge = 0;
        protected string e_text = string.Empty;
        protected decimal e_epreis = 0;
        protected decimal e_gpreis = 0;
        protected string e_pf = string.Empty;
        /// <summary>
        /// Fee group of the position. ie_ggruppe comes from IMD with 161 and 91, and se_ggruppe
        /// from MOA 203 or 204. EPOS_SPEICHERN does not reset them, so a later position without its
        /// own group keeps the last one.
        /// </summary>
        protected int? ie_ggruppe = null;
        protected string se_ggruppe = null;
        /// <summary>
        /// Extra text lines of the position, taken from FTX, NAD and rebate MOA segments. They are
        /// printed under the position, stored in EPOS_TEXT and then cleared.
        /// </summary>
        protected List<string> ls_ZusatzText = new List<string>();
        protected string e_meinheit = string.Empty;
        protected string e_rufnummer = string.Empty;
        private string e_vorwahl = null;
        private string e_nummer = null;
        protected string m_HrffVA = string.Empty;
        protected string m_HrffAHO = string.Empty;
        protected string m_HrffALV = string.Empty;
        protected string m_HrffXA = string.Empty;
        protected string m_HrffAHL = string.Empty;
        protected string m_HrffFC = string.Empty;
        protected string e_referenz = string.Empty;
        /// <summary>
        /// Range and percentage from RNG and PCD. r_proz goes into the rebate text of MOA 25 and is
        /// set back to "0" afterwards.
        /// </summary>
        protected string r_einh = string.Empty;
        protected string r_von = string.Empty;
        protected string r_bis = string.Empty;
        protected string r_proz = "0";
        /// <summary>
        /// Paths of the BELEG files recorded during the message. schreibedieEnden reopens each path
        /// to append the closing block and then empties the list.
        /// </summary>
        protected List<string> lsEDIBelege = new List<string>();
        /// <summary>
        /// IDs of the EPOS rows stored for the current invoice. The last one links the EPOS_TEXT
        /// rows, and leereSpeicher clears the list.
        /// </summary>
        private List<long> lon_ID_EPOS = new List<long>();

        /// <summary>
        /// When true, doWork reports the end in a message box; otherwise it reports on the console.
        /// </summary>
        bool _bSichtbar = false;

        public int iAPPGL_SystemiSRA { get; set; }

        /// <summary>
        /// DataSet of Comand. ErmittelRefRechID and DS_SPEICHERN work on its tables.
        /// </summary>
        public DataSet ds_Ziel { get { return Comand.ds; } }

        public DateTime dt_Startzeit { get; set; }
        public DateTime dt_Endzeit { get; set; }
        public bool bo_Nutze_MS_DB { get; set; }

        /// <summary>
        /// The column, value, type and key lists of the last KENNUNG write, stored by get_ID_Rech
        /// after that write.
        /// </summary>
        public List<string> strTempSpalten_letzteRechKennung = new List<string>();
        public List<object> objTempWerte_letzteRechKennung = new List<object>();
        public List<object> objTempType_letzteRechKennung = new List<object>();
        public List<string> strTempKeySpalten_letzteRechKennung = new List<string>();

        /// <summary>
        /// Runs the whole conversion inside the constructor. It builds one GL_Connection for the
        /// base and a second one for Initaliesiere, uses "." for all three folders, and then calls
        /// doWork on the file.
        /// </summary>
        public MMO_Konverter(string _sDatei,bool bo_Nutze_MS_DB,KonvertierungsWeg konvertierungsWeg)
            : base(new GL_Connection(bo_Nutze_MS_DB).Connection, "MMO", bo_Nutze_MS_DB, konvertierungsWeg)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            // "K" is the extension used for converted files.
            str_DateiEndungKonvertiert = "K";
            Initaliesiere(".", ".", ".", new GL_Connection(this.bo_Nutze_MS_DB).Connection);
            this.doWork(_sDatei);
        }

        /// <summary>
        /// Prepares the converter without converting. The paths get a trailing backslash in
        /// Initaliesiere, and processing runs later through the override hooks below.
        /// </summary>
        public MMO_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS,
                             DbConnection Con ,bool bo_Nutze_MS_DB, KonvertierungsWeg konvertierungsWeg)
            : base(Con, "MMO", bo_Nutze_MS_DB, konvertierungsWeg)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            this.Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS,Con);
        }

        /// <summary>
        /// EinzelDateVariante für Programme ohne GUI (keine Properties, kein Dialog)
        /// </summary>
        /// <param name="_sDatei"></param>
        /// <param name="strPfad_EDIS"></param>
        /// <param name="strPfad_LOGS"></param>
        /// <param name="Con"></param>
        /// <param name="bSichtbar"></param>
        /// <param name="bo_Nutze_MS_DB"></param>
        /// <param name="konvertierungsWeg"></param>
        public MMO_Konverter(string _sDatei, string strPfad_EDIS,
            string strPfad_LOGS, DbConnection Con, 
            bool bSichtbar, bool bo_Nutze_MS_DB, KonvertierungsWeg konvertierungsWeg)
            : base(Con, "MMO", bo_Nutze_MS_DB, konvertierungsWeg)
        {
            // GUI-less variant. The ELFE folder is ".", _bSichtbar is set before doWork so the end
            // message goes to the console, and Stammdaten is built again after the run.
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            this.Initaliesiere(".", strPfad_EDIS, strPfad_LOGS, Con);
            _bSichtbar = bSichtbar;
            str_DateiEndungKonvertiert = "K";
            this.doWork(_sDatei);
            Stammdaten = new Vorbelegung(this.Comand,this.bo_Nutze_MS_DB);
        }

        protected void Initaliesiere(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con)
        {
            // A trailing backslash lets file names be appended directly, e.g. "C:\out" becomes
            // "C:\out\".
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
            
            // File pattern the converter reads.
            str_DateiEndungVorKonvertieren = "*.MMO";
            try
            {
                // In MS SQL mode these flags send rows into the DataSet instead of the database,
                // and DS_SPEICHERN bulk-copies them at the end.
                Comand = new cmd_BASIS(Con,bo_Nutze_MS_DB);
                if (bo_Nutze_MS_DB)
                {
                    Comand.bo_SchreibeDS = true;
                    Comand.bo_SchreibeZuDB = false;
                }
                // A failed open or the state check both end in the catch below, which only prints
                // to the console. Construction then goes on with the connection as it is.
                Comand.Connection.Open();
                if (!(Comand.Connection.State== ConnectionState.Open))
                {
                    throw new Exception("Kein Verbindung zur Datenbank.[MMO_Konverter]");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            // Both objects take Comand, so they must be created after it.
            oDB_LOG = new DB_LOG_BASIS(Comand,bo_Nutze_MS_DB);
            Stammdaten = new Vorbelegung(Comand, bo_Nutze_MS_DB);
        }

        private void doWork(string _sDatei)
        {
            // Puts the parser into header mode before the base reads the file through Start and
            // doEDIDatei. After the run it finishes, closes the connection and reports.
            iUNH = 0;
            iUNZ = 0;
            bIAR = false;
            bKopf = true;
            bDaten = false;
            bFuss = false;

            oLogDatei.Log(string.Empty);
            oLogDatei.Log("Start EDI Aufbereitung für ELMMO-Vodafone für die Datei: " + _sDatei);

            Start(_sDatei);
            // Keeps the file name from after the last backslash up to and including the last dot.
            // Example: in "C:\in\A.MMO" the backslash is at 5 and the dot at 7, so Substring(6, 2)
            // gives "A.". Without a backslash the start is 0.
            sEDIDatei = strPfad_EDIS + this.sDatei.Substring(this.sDatei.LastIndexOf(@"\") + 1, this.sDatei.LastIndexOf(".") - this.sDatei.LastIndexOf(@"\"));
            oLogDatei.Log("Quell-Datei: " + sEDIDatei);

            doEDIDatei();

            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für ELMMO-Vodafone Mobil ");
            KonvertierenErfolgreichFertig();
            Comand.Connection.Close();

            if (_bSichtbar)
            {
                MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für ELMMO-Vodafone Mobil am " + DateTime.Now.ToString() + " Uhr ");
            }
            else
            {
                Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für ELMMO-Vodafone Mobil am " + DateTime.Now.ToString() + " Uhr ");
            }
        }

        public override DialogResult KonfiguriereKonverter(string _strTitel)
        {
            Konverter_MMO_Dialog e;

            // Opens the settings dialog with the current folders, module and configuration and
            // returns its result.
            e = new Konverter_MMO_Dialog(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, str_Modul, GL_Config);
            e.setTitelText(_strTitel);
            e.Refresh();

            return e.ShowDialog();
        }

        #region EDIFACT Überlagerung
        protected void UpdateCurrentFileFromTheFileList(long lonIN_FOLGE, String strCH_TYP)
        {
            // Passes the transfer sequence and first/last marker from H_UNH to the base together
            // with this converter's Comand.
            UpdateCurrentFileFromTheFileList(Comand, lonIN_FOLGE, strCH_TYP);
        }

        protected override void initKonverter()
        {
            // Resets the parser to header mode for a new file and sets the "K" extension before
            // the base initialisation.
            iUNH = 0;
            iUNZ = 0;
            bIAR = false;
            bKopf = true;
            bDaten = false;
            bFuss = false;

            str_DateiEndungKonvertiert = "K";

            oLogDatei.Log(string.Empty);
            oLogDatei.Log("Start EDI Aufbereitung für ELMMO-Vodafone für die Datei: ");

            base.initKonverterBASE();
        }

        protected override void vorVerarbeitung()
        {
            // Same base-name derivation as doWork, but with TELIS.strPfad_EDIS instead of the
            // instance field.
            sEDIDatei = TELIS.strPfad_EDIS + this.sDatei.Substring(this.sDatei.LastIndexOf(@"\") + 1, this.sDatei.LastIndexOf(".") - this.sDatei.LastIndexOf(@"\"));
            oLogDatei.Log(sEDIDatei);

            // Clears per-file state before the base pre-processing: the transfer fields, the four
            // address IDs, the header text and, through leereSpeicher, all sums.
            FirstAndLastTransfer = string.Empty;
            SequenceOfTransfers = "0";
            lon_Adress_SE_ID = 0;
            lon_Adress_BY_ID = 0;
            lon_Adress_IV_ID = 0;
            lon_Adress_PK_ID = 0;
            sH_FTX = string.Empty;
            leereSpeicher();

            base.vorVerarbeitung();


        }

        #endregion

        public override void KonvertierenErfolgreichFertig()
        {

            // When the ECO limit was passed, the three counters show how many documents, invoices
            // and positions were only counted and not stored.
            if (bool_CountRecordsAfertECO)
            {
                oLogDatei.Log("Grenze für die Eco "+GLCode.KON_MMO.getAnzahl().ToString()+" Version überschritten. (B:"+
                    lon_TooManyRecordsInBeleg.ToString()+"|R:"+ lon_TooManyRecordsInRechnung.ToString()
                    + "|EP:" +lon_TooManyRecordsInEinzelposition.ToString()+")");
            }
            base.KonvertierenErfolgreichFertig();
            oLogDatei.Log("Fertig mit Aufbereitung der " + sDatei_Orginal + " für ELMMO-Vodafone Mobil ");
        }

        protected override bool WennECODann(string _sRechJahr, string _sRechMonat)
        {
            Boolean bWennECODann = false;

            // True while the count from GLCode.KON_MMO is above the records already stored for the
            // month. Example: with a limit of 100, 99 stored gives true and 100 gives false.
            if (GLCode.KON_MMO.getAnzahl() > intNumberDataInMonth(_sRechJahr, _sRechMonat, this.Comand))
            {
                bWennECODann = true;
            }
            else
            {
                bWennECODann = false;
            }

            return bWennECODann;
        }

        protected override long? get_ID_EDI_DATEI(string str_Datei)
        {
            return get_ID_EDI_DATEI(str_Datei, this.Comand);
        }

        protected override void DeleteCurrentFileFromTheFileList()
        {
            DeleteCurrentFileFromTheFileList(Comand);
        }

        protected override bool isDuplikatEinlesen()
        {
            // Duplicate reading comes from the bDuplikat_MMO_Einlesen setting. H_BGM checks the
            // same setting for message function 7.
            return (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_MMO_Einlesen, 0);
        }

       

        #region private

        /// <summary>
        /// Das EDIFACT-Interpreter-Event
        /// Hier wird jede einzelne EDIFACT-Zeile übergeben und kann verarbeitet werden.
        /// </summary>
        /// <param name="sEdiZeile">Zeile von EdiFACT-File</param>
        public override void EDIZeile(List<string> sEdiZeile, long lonEdiZeile)
        {
            // UNH, ERROR and UNZ are counted or stored before the skip and mode checks, so skipped
            // messages are still counted. A UNH is also passed on to H_UNH in header mode.
            if (sEdiZeile.Count > 0)
            {
                // damit die Anzahl der Nachrichten in der UNZ geprüft werden kann
                if (sEdiZeile[0] == "UNH")
                {
                    this.iUNH++;
                    sZeileUNH = sEdiZeile[1];
                }
                if (sEdiZeile[0] == "ERROR")
                {
                    sError = sEdiZeile[1];
                }
                if (sEdiZeile[0] == "UNZ")
                {
                    this.iUNZ++;
                }

                // In skip mode the UNT only clears the flag and is not dispatched itself.
                if (bIAR)
                {
                    if (sEdiZeile[0] == "UNT") bIAR = false;
                }
                else
                {
                    if (bKopf)
                    {
                        #region Header
                       
                        // Header dispatch. DTM, FTX, RFF, NAD, COM and TAX reach different
                        // handlers here than in data mode, so the mode flag picks the handler.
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
                                // A new document starts with the totals-print flag cleared.
                                this.bSpeichern = false;
                                break;
                            case "DTM":
                                H_DTM(sEdiZeile);
                                break;
                            case "PAI":
                                H_PAI(sEdiZeile);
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
                            case "FII":
                                H_FII(sEdiZeile);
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
                            case "PAT":
                                H_PAT(sEdiZeile);
                                break;
                            case "LIN":
                                // The mode changes before the data block below, so this same LIN
                                // also reaches the data switch. There it prints and stores any
                                // pending position and runs D_LIN, after H_LIN has opened the
                                // output files.
                                bKopf = false;
                                bDaten = true;

                                H_LIN(sEdiZeile);
                                break;
                        }
                        #endregion
                    }
                    if (bDaten)
                    {
                        #region Daten
                        switch (sEdiZeile[0])
                        {
                            case "LIN":
                                // B_SCHREIBEN must run before EPOS_SPEICHERN, because
                                // EPOS_SPEICHERN clears the position fields that B_SCHREIBEN
                                // prints. brechnung only gates storing.
                                B_SCHREIBEN();
                                if (bEpSpeichern && brechnung) EPOS_SPEICHERN();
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
                            case "FTX":
                                D_FTX(sEdiZeile);
                                break;
                            case "MOA":
                                // The header rate is restored for every amount. A TAX before this
                                // MOA does not carry over, and a TAX after it sets the rate for
                                // the position.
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
                                // These segments print the pending position before their own
                                // values are read, so the printed lines do not include them. The
                                // position is stored only at the next LIN or UNS.
                                B_SCHREIBEN();
                                D_NAD(sEdiZeile);
                                break;
                            case "COM":
                                B_SCHREIBEN();
                                D_COM(sEdiZeile);
                                break;
                            case "PCD":
                                B_SCHREIBEN();
                                D_PCD(sEdiZeile);
                                break;
                            case "RNG":
                                B_SCHREIBEN();
                                D_RNG(sEdiZeile);
                                break;
                            // UNS ends the data part. The last position is printed and stored, the
                            // open BELEG file gets its sum and is closed, and the mode moves to
                            // footer, whose switch has no case for UNS.
                            case "UNS":
                                B_SCHREIBEN();
                                if (bEpSpeichern && brechnung) EPOS_SPEICHERN();
                                if (fEDIBelegDatei != null) beEndeDasSchreibenAufDenBelegsatz();
                                bDaten = false;
                                bFuss = true;
                                break;
                        }
                        #endregion
                    }
                    if (bFuss)
                    {
                        #region Footer
                        switch (sEdiZeile[0])
                        {
                            case "MOA":
                                S_MOA(sEdiZeile);
                                break;
                            case "TAX":
                                S_TAX(sEdiZeile);
                                break;
                            // The totals are written first (false), then the closing text and file
                            // closing (true). R_SPEICHERN stores the invoice and resets the sums,
                            // so it must follow both writes. S_UNT drops the writer references
                            // last.
                            case "UNT":
                                S_SCHREIBEN(false);
                                S_SCHREIBEN(true);
                                R_SPEICHERN();
                                bKopf = true;
                                bDaten = false;
                                bFuss = false;
                                S_UNT(sEdiZeile);
                                break;
                            case "UNZ":
                                break;


                        }
                        #endregion
                    }
                }
            }
            else
            {
                // An empty segment list stops processing.
                bStoppen = true;
            }
        }       

        public override void RefRechIDErmitteln()
        {
            ErmittelRefRechID();
        }

        /// <summary>
        /// Setzt in den Einzelpositionen die Referenz auf die Rechnung mit derselben Rechnungsnummer.
        /// </summary>
        private void ErmittelRefRechID()
        {
            // Links every EPOS row to the "R" row with the same RENU. Dictionary.Add throws when
            // two "R" rows share a RENU or two rows share an ID.
            Dictionary<string, long> dicRechnungen = new Dictionary<string, long>();
            Dictionary<long, string> dicRenu = new Dictionary<long, string>();

            foreach (DataRow row in ds_Ziel.Tables["RECH_JJJJ_KENNUNG"].Rows)
            {
                if (row["CH_TYP_RB"].ToString() == "R")
                {
                    dicRechnungen.Add(row["RENU"].ToString(), (long)row["ID_RECH"]);
                }
                dicRenu.Add((long)row["ID_RECH"], row["RENU"].ToString());
            }

            // Example: a Beleg row with ID 7 and RENU "A1" and an "R" row with ID 3 and RENU "A1"
            // give every EPOS row with RECH_ID 7 a REF_RECH_ID of 3. Without an "R" row for that
            // RENU the value is -1, and for a RECH_ID missing from KENNUNG it is -2.
            foreach (DataRow row in ds_Ziel.Tables["EPOS"].Rows)
            {
                long lonRechID = (long)row["RECH_ID"];
                if (dicRenu.ContainsKey(lonRechID))
                {
                    string strRenu = dicRenu[lonRechID];
                    if (dicRechnungen.ContainsKey(strRenu))
                    {
                        row["REF_RECH_ID"] = dicRechnungen[strRenu];
                    }
                    else
                    {
                        row["REF_RECH_ID"] = -1;
                    }
                }
                else
                {
                    row["REF_RECH_ID"] = -2;
                }
            }
        }

        public override void SpeichernDataSet()
        {
            DS_SPEICHERN();
        }

        /// <summary>
        /// Überträgt die gesammelten Tabellen per BulkCopy in die MS-SQL Datenbank.
        /// </summary>
        private void DS_SPEICHERN()
        {
            // Runs only when rows went to the DataSet instead of the database. Each table is
            // copied in full, in DataSet order.
            if (!Comand.bo_SchreibeZuDB)
            {
                foreach (DataTable dt in ds_Ziel.Tables)
                {
                    // Closing brackets in the name are doubled so the name stays one quoted
                    // identifier, e.g. a]b becomes [a]]b].
                    string strTabelle = "[" + dt.TableName.Replace("]", "]]") + "]";
                    // Asks the catalog whether the table has an identity column, which gives 1;
                    // quotes in the name are doubled for the string literal.
                    long lonIdentity = Comand.UpdateDataTableGetNewId("select cast(ic.is_identity as bigint) from sys.tables t left join sys.identity_columns ic on t.object_id = ic.object_id where t.name = '" + dt.TableName.Replace("'", "''") + "'");
                    oLogDatei.Log("Beginne Import von " + dt.TableName + " mit " + dt.Rows.Count.ToString() + " Zeilen " + (Comand.dic_IDs.ContainsKey(dt.TableName) ? "mit " : "ohne ") + "Primärschlüssel");
                    // Identity insert is switched on only for tables listed in dic_IDs that have
                    // an identity column, so KeepIdentity can write the IDs from the DataSet that
                    // other rows refer to.
                    if (Comand.dic_IDs.ContainsKey(dt.TableName) && lonIdentity == 1)
                    {
                        Comand.UpdateDataTable("SET IDENTITY_INSERT " + strTabelle + " ON");
                    }

                    SqlBulkCopy bulkCopy = new SqlBulkCopy((SqlConnection)Comand.Connection, SqlBulkCopyOptions.KeepIdentity, null);
                    bulkCopy.DestinationTableName = dt.TableName;
                    bulkCopy.BulkCopyTimeout = 50000;
                    // Columns are mapped by name, so the DataTable column order need not match the
                    // table's.
                    foreach (DataColumn col in dt.Columns)
                    {
                        bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(col.ColumnName, col.ColumnName));
                    }
                    // The connection is opened only for the copy and is closed even when
                    // WriteToServer throws.
                    try
                    {
                        Comand.Connection.Open();
                        bulkCopy.WriteToServer(dt);
                    }
                    finally
                    {
                        Comand.Connection.Close();
                    }

                    // Afterwards the identity seed is set to the value dic_IDs holds for the
                    // table, so later inserts continue from there.
                    if (Comand.dic_IDs.ContainsKey(dt.TableName) && lonIdentity == 1)
                    {
                        Comand.UpdateDataTable("SET IDENTITY_INSERT " + strTabelle + " OFF");
                        Comand.UpdateDataTable("DBCC CHECKIDENT ('" + dt.TableName.Replace("'", "''") + "', reseed, " + Comand.dic_IDs[dt.TableName].ToString() + ")");
                    }
                    oLogDatei.Log("Import abgeschlossen!");
                }
            }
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
        /// Hier wird nach 'UNT' die Datei abgeschlossen.
        /// </summary>
        /// <param name="sEdiZeile">Zeile von EdiFACT-File</param>
        private void S_UNT(List<string> sEdiZeile)
        {
            long lonUNT;
            string strUNT;
            // long.Parse throws when UNT element 1 is not a number.
            lonUNT = long.Parse(sEdiZeile[1]);

            strUNT = sEdiZeile[2];



            // Party IDs and header text are cleared so the next message's R_SPEICHERN does not
            // pick up these addresses. The writers were closed at UNS or by S_SCHREIBEN(true), and
            // only the references are dropped here.
            lon_Adress_SE_ID = 0;
            lon_Adress_BY_ID = 0;
            lon_Adress_IV_ID = 0;
            lon_Adress_PK_ID = 0;

            sH_FTX = string.Empty;

            fEDIBelegDatei = null;
            fEDIDeckblattDatei = null;
            fEDIAllesDatei = null;
        }

        private void S_TAX(List<string> sEdiZeile)
        {
            // Footer TAX with qualifier 3. For VAT, component 3 becomes the header rate through
            // decimal.Parse, which uses the current culture and throws on text it cannot read. For
            // VTP, StringToDecimal sets the third-party rate.
            if (sEdiZeile[1].Equals("3"))
            {
                List<String> _liSGElement = explode(cES, sEdiZeile[3], true, cRI);

                if (sEdiZeile[2].Equals("VAT"))
                {
                    deUmsatzsteuersatzH = decimal.Parse(_liSGElement[3]);
                }
                if (sEdiZeile[2].Equals("VTP"))
                {
                    deUmsatzsteuerDritte = StringToDecimal(_liSGElement[3]);
                }

            }
        }

        /// <summary>
        /// verwaltet die Tabellen
        ///  RECH_JJJJ_KENNUNG
        ///  RECH_JJJJ_EDI_RFN
        ///  RECH_JJJJ_EDI_DATEIEN
        /// </summary>
        /// <returns></returns>
        private long get_ID_Rech(string str_RechnungBeleg)
        {
            // Each table write uses parallel lists: column names, a type sample per column and the
            // value. The key list names the columns that identify an existing row. The ?? gives a
            // non-null string sample when the value is null.
            List<String> strSpalten = new List<string>();
            List<object> objWerte = new List<object>();
            List<object> objType= new List<object>();
            List<String> strKeySpalten = new List<string>();

            strSpalten.Add("CH_RFN");
            objWerte.Add(h_rfn);
            objType.Add(h_rfn?? "");
            strKeySpalten.Add("CH_RFN");

            strSpalten.Add("SERVICEPROVIDER_ID");
            objWerte.Add(lon_Adress_SE_ID);
            objType.Add(lon_Adress_SE_ID);
            strKeySpalten.Add("SERVICEPROVIDER_ID");

            strSpalten.Add("AUSKUNFTSSTELLE_ID");
            objWerte.Add(lon_Adress_PK_ID);
            objType.Add(lon_Adress_PK_ID);
            strKeySpalten.Add("AUSKUNFTSSTELLE_ID");

            // The RFN row is identified by CH_RFN and the SE and PK address IDs, and its ID goes
            // into the KENNUNG row below.
            lon_ID_RFN = this.Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", strSpalten, objType, objWerte, "ID_RFN", strKeySpalten.ToArray());

            // Reset first, so an empty m_bkto gives DBNull for BKTO_ID instead of the ID from the
            // previous invoice.
            lon_ID_BKTO = null;
            if (!(m_bkto.Equals(string.Empty)))
            {
                strSpalten = new List<string>();
                objWerte = new List<object>();
                objType = new List<object>();
                strKeySpalten = new List<string>();

                strSpalten.Add("VC_NAME");
                objWerte.Add(m_bkto);
                objType.Add(m_bkto ?? "");
                strKeySpalten.Add("VC_NAME");
                this.lon_ID_BKTO = this.Comand.UpdateDataGetId("STAM_BKTO", strSpalten, objType, objWerte, "ID_BKTO", strKeySpalten.ToArray());
            }

            strSpalten = new List<string>();
            objWerte = new List<object>();
            objType = new List<object>();
            strKeySpalten= new List<string>();

            strSpalten.Add("CH_TYP_RB");
            objWerte.Add(str_RechnungBeleg);
            objType.Add(str_RechnungBeleg ?? "");
            strKeySpalten.Add("CH_TYP_RB");

            strSpalten.Add("RFN_ID");
            objWerte.Add(lon_ID_RFN);
            objType.Add(lon_ID_RFN);


            // FKTO is a key. "R" rows store the customer account m_bkto and "B" rows the position
            // account m_fkto, so each account within a Beleg gets its own KENNUNG row. The sample
            // is added before the value, and the lists stay the same length.
            strSpalten.Add("FKTO");
            objType.Add("");
            if(str_RechnungBeleg.Equals("R"))
            {
                objWerte.Add(m_bkto);
            }
            else
            {
                objWerte.Add(m_fkto);
            }
            strKeySpalten.Add("FKTO");

            strSpalten.Add("BKTO_ID");
            if (lon_ID_BKTO.HasValue)
            {
                objWerte.Add(lon_ID_BKTO.Value);
            }
            else
            {
                objWerte.Add(DBNull.Value);
            }
            objType.Add(0L);
            strKeySpalten.Add("BKTO_ID");

            strSpalten.Add("RENU");
            objWerte.Add(m_renu);
            objType.Add(m_renu ?? "");
            strKeySpalten.Add("RENU");

            // A missing invoice date is fatal here: the error is recorded and printed, and the
            // exception leaves get_ID_Rech and its caller.
            if (m_datum.HasValue)
            {
                strSpalten.Add("DA_RECHDATUM");
                objWerte.Add(m_datum.Value.ToShortDateString());
                objType.Add(m_datum.Value.ToShortDateString() ?? "");
            }
            else
            {
                this.doError("Kein RechnungsDatum gesetzt!");
                Console.WriteLine("Kein RechnungsDatum gesetzt!");
                throw new Exception("Kein RechnungsDatum gesetzt!");
            }

            strSpalten.Add("CH_RECHJAHR");
            objWerte.Add(sm_RechJahr);
            objType.Add(sm_RechJahr ?? "");

            strSpalten.Add("CH_RECHMONAT");
            objWerte.Add(sm_RechMonat);
            objType.Add(sm_RechMonat ?? "");

            // STAM_JJJJ_ID is written as DBNull with a long type sample.
            strSpalten.Add("STAM_JJJJ_ID");
            objWerte.Add(DBNull.Value);
            objType.Add(0L);

            // The keys are CH_TYP_RB, FKTO, BKTO_ID and RENU. RFN_ID, the date and the year and
            // month are written but do not identify the row.
            this.lon_ID_Rech = this.Comand.UpdateDataGetId("RECH_JJJJ_KENNUNG", strSpalten,
               objType, objWerte,
               "ID_RECH", strKeySpalten.ToArray());

            // The public fields take the lists themselves, not copies, for later use of the last
            // KENNUNG write.
            strTempSpalten_letzteRechKennung = strSpalten;
            objTempWerte_letzteRechKennung = objWerte;
            objTempType_letzteRechKennung = objType;
            strTempKeySpalten_letzteRechKennung = strKeySpalten;

            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat, Comand);

            // When the file has its own ID, the invoice is linked to it in RECH_JJJJ_EDI_DATEIEN.
            // The link is inserted only when getIDbyString finds none (negative result), so a
            // second pass does not add it twice.
            if (lon_IDausEDI_DATEI.HasValue)
            {
                strSpalten = new List<string>();
                objWerte = new List<object>();
                objType = new List<object>();
                strKeySpalten = new List<string>();

                strSpalten.Add("RECH_ID");
                objWerte.Add(lon_ID_Rech);
                objType.Add(lon_ID_Rech);
                strKeySpalten.Add("RECH_ID");

                strSpalten.Add("RECH_EDI_ID");
                objWerte.Add(lon_IDausEDI_DATEI);
                objType.Add((lon_IDausEDI_DATEI.HasValue) ? lon_IDausEDI_DATEI : 0);
                strKeySpalten.Add("RECH_EDI_ID");

                if (Comand.getIDbyString("RECH_JJJJ_EDI_DATEIEN", strSpalten.ToArray(), objWerte.ToArray(), 
                    "RECH_ID", strKeySpalten.ToArray()) < 0)
                    Comand.InsertData("RECH_JJJJ_EDI_DATEIEN", strSpalten, objType, objWerte, strKeySpalten);
            }

            return lon_ID_Rech;
        }

        /// <summary>
        /// Speichert Rechnungs-Kennung, Gebühren und Rechnungsdaten.
        /// </summary>
        private void R_SPEICHERN()
        {
            // Over the ECO limit the invoice is only counted and nothing is stored. The flags and
            // sums are still reset at the end.
            if(bool_CountRecordsAfertECO)
            {
                this.lon_TooManyRecordsInRechnung++;
            }
            else
            {
                // With bELSY, m_rechendate keeps four characters from index 2 of the culture's
                // short date string.
                if (bELSY)
                {
                    if (m_datum.HasValue)
                    {
                        DateTime _tempDatum = m_datum.Value;
                        m_rechendate = _tempDatum.ToShortDateString().Substring(2, 4);
                    }
                }

                // With the summary-overview type and the "not read" setting, the method returns
                // after the state flags are reset and leereSpeicher has run.
                if (this.m_rfn.Equals("383")       //Sammelrechnungsübersicht                                                      
                    && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_MMO, 0) 
                    == enum_Konverter_Sammelrechnung.Nicht_Einlesen)
                {
                    be_erstre = false;
                    be_schlussre = false;
                    be_aenderung = false;
                    leereSpeicher();
                    return;
                }
                // With the Nur_Einlesen setting the summary overview keeps amounts only at
                // position level: the position total moves to the unit price, and every invoice
                // sum is zeroed before saving.
                if (this.m_rfn.Equals("383")       //Sammelrechnungsübersicht                                                      
                    && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_MMO, 0)
                        == enum_Konverter_Sammelrechnung.Nur_Einlesen)
                {
                    this.e_epreis = this.e_gpreis;
                    this.e_gpreis = 0;

                    this.M_Rech_MPAY = 0;
                    this.M_Rech_FIX = 0;
                    this.M_Rech_VAR = 0;
                    this.M_Rech_EIN = 0;
                    this.M_Rech_FREMD = 0;
                    this.M_Rech_RABATT = 0;
                    this.M_Rech_GUTSCHRIFT = 0;
                    this.M_Rech_NETTO = 0;
                    this.M_Rech_USTPFL = 0;
                    this.M_Rech_USTFIX = 0;
                    this.M_Rech_USTVAR = 0;
                    this.M_Rech_USTEIN = 0;
                    this.M_Rech_USTFREMD = 0;
                    this.M_Rech_USTRABATT = 0;
                    this.M_Rech_USTGUTSCHR = 0;
                    this.M_Rech_UST = 0;
                    this.M_Rech_BRUTTO = 0;
                    this.M_Rech_UEBERTRAG = 0;
                    this.M_Rech_GESAMT = 0;
                }

                // For a Beleg, UST, BRUTTO, USTPFL and GESAMT are derived here from the position
                // buckets and copied into the M_B_ fields. Example: NETTO 100 and USTFIX 19 with
                // the other tax buckets at 0 give UST 19, BRUTTO 119 and GESAMT 119 plus MPAY.
                if (this.bBeleg)
                {
                    lon_ID_Rech = get_ID_Rech("B");

                    #region Geb.-Summe bei Beleg
                    M_Rech_UST = M_Rech_USTFIX + M_Rech_USTVAR + M_Rech_USTEIN + M_Rech_USTFREMD + M_Rech_USTRABATT +
                        M_Rech_USTGUTSCHR;
                    M_Rech_BRUTTO = M_Rech_NETTO + M_Rech_UST;
                    M_Rech_USTPFL = M_Rech_NETTO;

                    M_Rech_GESAMT = M_Rech_BRUTTO + M_Rech_MPAY;

                    M_B_UST = M_Rech_UST;
                    M_B_BRUTTO = M_Rech_BRUTTO;
                    M_B_USTPFL = M_Rech_USTPFL;
                    M_B_GESAMT = M_Rech_GESAMT;
                    this.M_B_NETTO= M_Rech_NETTO;
                    #endregion
                }
                else
                {
                    lon_ID_Rech = get_ID_Rech("R");
                }

                // bStoppen, set for example by a duplicate, an unknown UNH or the date check in
                // H_DTM, skips every write below. The KENNUNG row from get_ID_Rech already exists
                // at this point.
                if (!bStoppen)
                {
                    #region speichern Rechnungs Kennung
                    Brivevik.TELIS.DB.enum_RECHSTATE enum_RECHT_Status = Brivevik.TELIS.DB.enum_RECHSTATE.NULL;
                    string[] vc_Spalten = new string[2];
                    Object[] objWerte = new Object[2];
                    Object[] objType = new Object[2];

                    vc_Spalten[0] = "RECH_ID"; objWerte[0] = lon_ID_Rech; objType[0] = lon_ID_Rech;  //update auf diesen Primary-Key
                    vc_Spalten[1] = "IN_RECHTYP";

                    // IN_RECHTYP is a flag set stored as long: Beleg or Rechnung, plus
                    // Erstrechnung, Aenderung, Schlussrechnung and Sammel as they apply. The be_
                    // flags come from position DTMs, so one position with 18 or 36 marks the whole
                    // invoice.
                    if (bBeleg)
                        enum_RECHT_Status = enum_RECHT_Status | Brivevik.TELIS.DB.enum_RECHSTATE.Beleg;
                    else
                        enum_RECHT_Status = enum_RECHT_Status | Brivevik.TELIS.DB.enum_RECHSTATE.Rechnung;
                    if (be_erstre) enum_RECHT_Status = enum_RECHT_Status | Brivevik.TELIS.DB.enum_RECHSTATE.Erstrechnung;
                    if (be_aenderung) enum_RECHT_Status = enum_RECHT_Status | Brivevik.TELIS.DB.enum_RECHSTATE.Aenderung;
                    if (be_schlussre) enum_RECHT_Status = enum_RECHT_Status | Brivevik.TELIS.DB.enum_RECHSTATE.Schlussrechnung;
                    if (this.m_rfn.Equals("383")) enum_RECHT_Status = enum_RECHT_Status | Brivevik.TELIS.DB.enum_RECHSTATE.Sammel;
                    objWerte[1] = (long)enum_RECHT_Status;
                    objType[1] = enum_RECHT_Status;

                    this.Comand.UpdateData("RECH_JJJJ_TYP", vc_Spalten, objType, objWerte, "RECH_ID", lon_ID_Rech);
                    #endregion
                    #region Gebührendaten und Summe bei Rechnung

                    // For a Beleg the fee row is inserted when getIDbyID finds no row for this
                    // RECH_ID (negative result) and updated otherwise. UEBERTRAG comes from the
                    // invoice field, not from an M_B_ field.
                    if (bBeleg)
                    {
                        #region speichern Geb.-Summe bei Beleg
                        List<String> strSpalten = new List<string>();
                        List<Object> objWerteGeb = new List<object>();
                        List<Object> objTypeGeb = new List<object>();
                        List<String> strKeys = new List<string>();

                        strSpalten.Add("RECH_ID");
                        objWerteGeb.Add(lon_ID_Rech);
                        objTypeGeb.Add(lon_ID_Rech);
                        strKeys.Add("RECH_ID");

                        strSpalten.Add("MKST");
                        objWerteGeb.Add("0");
                        objTypeGeb.Add("0");

                        strSpalten.Add("MPAY");
                        objWerteGeb.Add(this.M_B_MPAY);
                        objTypeGeb.Add(this.M_B_MPAY);

                        strSpalten.Add("FIX");
                        objWerteGeb.Add(this.M_B_FIX);
                        objTypeGeb.Add(this.M_B_FIX);

                        strSpalten.Add("UST_FIX");
                        objWerteGeb.Add(this.M_B_USTFIX);
                        objTypeGeb.Add(this.M_B_USTFIX);

                        strSpalten.Add("VAR");
                        objWerteGeb.Add(this.M_B_VAR);
                        objTypeGeb.Add(this.M_B_VAR);

                        strSpalten.Add("UST_VAR");
                        objWerteGeb.Add(this.M_B_USTVAR);
                        objTypeGeb.Add(this.M_B_USTVAR);

                        strSpalten.Add("FREMD");
                        objWerteGeb.Add(this.M_B_FREMD);
                        objTypeGeb.Add(this.M_B_FREMD);

                        strSpalten.Add("UST_FREMD");
                        objWerteGeb.Add(this.M_B_USTFREMD);
                        objTypeGeb.Add(this.M_B_USTFREMD);

                        strSpalten.Add("RABATT");
                        objWerteGeb.Add(this.M_B_RABATT);
                        objTypeGeb.Add(this.M_B_RABATT);

                        strSpalten.Add("UST_RABATT");
                        objWerteGeb.Add(this.M_B_USTRABATT);
                        objTypeGeb.Add(this.M_B_USTRABATT);

                        strSpalten.Add("GUTSCHRIFT");
                        objWerteGeb.Add(this.M_B_GUTSCHRIFT);
                        objTypeGeb.Add(this.M_B_GUTSCHRIFT);

                        strSpalten.Add("UST_GUTSCHRIFT");
                        objWerteGeb.Add(this.M_B_USTGUTSCHR);
                        objTypeGeb.Add(this.M_B_USTGUTSCHR);

                        strSpalten.Add("EIN");
                        objWerteGeb.Add(this.M_B_EIN);
                        objTypeGeb.Add(this.M_B_EIN);

                        strSpalten.Add("UST_EIN");
                        objWerteGeb.Add(this.M_B_USTEIN);
                        objTypeGeb.Add(this.M_B_USTEIN);

                        strSpalten.Add("NETTO");
                        objWerteGeb.Add(this.M_B_NETTO);
                        objTypeGeb.Add(this.M_B_NETTO);

                        strSpalten.Add("USTPFL");
                        objWerteGeb.Add(this.M_B_USTPFL);
                        objTypeGeb.Add(this.M_B_USTPFL);

                        strSpalten.Add("UST");
                        objWerteGeb.Add(this.M_B_UST);
                        objTypeGeb.Add(this.M_B_UST);

                        strSpalten.Add("BRUTTO");
                        objWerteGeb.Add(this.M_B_BRUTTO);
                        objTypeGeb.Add(this.M_B_BRUTTO);

                        strSpalten.Add("UEBERTRAG");
                        objWerteGeb.Add(this.M_Rech_UEBERTRAG);
                        objTypeGeb.Add(this.M_Rech_UEBERTRAG);

                        strSpalten.Add("GESAMT");
                        objWerteGeb.Add(this.M_B_GESAMT);
                        objTypeGeb.Add(this.M_B_GESAMT);

                        strSpalten.Add("WAEHRUNG");
                        objWerteGeb.Add(this.m_waehrung);
                        objTypeGeb.Add(this.m_waehrung ?? "");

                        if (this.Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", strSpalten[0], (long)objWerteGeb[0], "RECH_ID") < 0)
                            this.lon_ID_Rech_GEB = this.Comand.InsertDataGetNewId("RECH_JJJJ_GEBUEHREN", strSpalten, objTypeGeb, objWerteGeb,
                                "ID_RECH_JJJJ_GEB");
                        else
                            this.Comand.UpdateData("RECH_JJJJ_GEBUEHREN", strSpalten, objTypeGeb, objWerteGeb, "RECH_ID", lon_ID_Rech);
                        #endregion
                    }
                    else
                    {
                        #region speichern Geb.-Summe
                        // For a Rechnung a new fee row is always inserted.
                        List<String> strSpalten = new List<string>();
                        List<Object> objWerteGeb = new List<object>();
                        List<Object> objTypeGeb = new List<object>();
                        List<String> strKeys = new List<string>();

                        strSpalten.Add("RECH_ID");
                        objWerteGeb.Add(lon_ID_Rech);
                        objTypeGeb.Add(lon_ID_Rech);
                        strKeys.Add("RECH_ID");

                        strSpalten.Add("MKST");
                        objWerteGeb.Add("0");
                        objTypeGeb.Add("0");

                        strSpalten.Add("MPAY");
                        objWerteGeb.Add(this.M_Rech_MPAY);
                        objTypeGeb.Add(this.M_Rech_MPAY);

                        strSpalten.Add("FIX");
                        objWerteGeb.Add(this.M_Rech_FIX);
                        objTypeGeb.Add(this.M_Rech_FIX);

                        strSpalten.Add("UST_FIX");
                        objWerteGeb.Add(this.M_Rech_USTFIX);
                        objTypeGeb.Add(this.M_Rech_USTFIX);

                        strSpalten.Add("VAR");
                        objWerteGeb.Add(this.M_Rech_VAR);
                        objTypeGeb.Add(this.M_Rech_VAR);

                        strSpalten.Add("UST_VAR");
                        objWerteGeb.Add(this.M_Rech_USTVAR);
                        objTypeGeb.Add(this.M_Rech_USTVAR);

                        strSpalten.Add("FREMD");
                        objWerteGeb.Add(this.M_Rech_FREMD);
                        objTypeGeb.Add(this.M_Rech_FREMD);

                        strSpalten.Add("UST_FREMD");
                        objWerteGeb.Add(this.M_Rech_USTFREMD);
                        objTypeGeb.Add(this.M_Rech_USTFREMD);

                        strSpalten.Add("GUTSCHRIFT");
                        objWerteGeb.Add(this.M_Rech_GUTSCHRIFT);
                        objTypeGeb.Add(this.M_Rech_GUTSCHRIFT);

                        strSpalten.Add("UST_GUTSCHRIFT");
                        objWerteGeb.Add(this.M_Rech_USTGUTSCHR);
                        objTypeGeb.Add(this.M_Rech_USTGUTSCHR);

                        strSpalten.Add("RABATT");
                        objWerteGeb.Add(this.M_Rech_RABATT);
                        objTypeGeb.Add(this.M_Rech_RABATT);

                        strSpalten.Add("UST_RABATT");
                        objWerteGeb.Add(this.M_Rech_USTRABATT);
                        objTypeGeb.Add(this.M_Rech_USTRABATT);

                        strSpalten.Add("EIN");
                        objWerteGeb.Add(this.M_Rech_EIN);
                        objTypeGeb.Add(this.M_Rech_EIN);

                        strSpalten.Add("UST_EIN");
                        objWerteGeb.Add(this.M_Rech_USTEIN);
                        objTypeGeb.Add(this.M_Rech_USTEIN);

                        strSpalten.Add("NETTO");
                        objWerteGeb.Add(this.M_Rech_NETTO);
                        objTypeGeb.Add(this.M_Rech_NETTO);

                        strSpalten.Add("UST");
                        // UST and BRUTTO are rounded to the configured number of decimal places,
                        // while their type samples keep the unrounded values. The other amounts
                        // are written as summed.
                        objWerteGeb.Add(Math.Round(this.M_Rech_UST, 
                            (int)this.GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0)));
                        objTypeGeb.Add(this.M_Rech_UST);

                        strSpalten.Add("BRUTTO");
                        objWerteGeb.Add(Math.Round(this.M_Rech_BRUTTO,
                            (int)this.GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0)));
                        objTypeGeb.Add(this.M_Rech_BRUTTO);

                        strSpalten.Add("UEBERTRAG");
                        objWerteGeb.Add(this.M_Rech_UEBERTRAG);
                        objTypeGeb.Add(this.M_Rech_UEBERTRAG);

                        strSpalten.Add("USTPFL");
                        objWerteGeb.Add(this.M_Rech_USTPFL);
                        objTypeGeb.Add(this.M_Rech_USTPFL);

                        strSpalten.Add("GESAMT");
                        objWerteGeb.Add(this.M_Rech_GESAMT);
                        objTypeGeb.Add(this.M_Rech_GESAMT);

                        strSpalten.Add("WAEHRUNG");
                        objWerteGeb.Add(this.m_waehrung);
                        objTypeGeb.Add(this.m_waehrung??"");

                        this.lon_ID_Rech_GEB = this.Comand.InsertDataGetNewId("RECH_JJJJ_GEBUEHREN", strSpalten, objTypeGeb, objWerteGeb,
                            "ID_RECH_JJJJ_GEB");
                        #endregion
                    }

                    // RECH_JJJJ_DATEN gets only the columns that have values. ZAHLART is always
                    // written, even when empty.
                    List<String> strSpalten2 = new List<string>();
                    List<Object> objWerte2 = new List<object>();
                    List<Object> objType2 = new List<object>();
                    List<String> strKeys2 = new List<string>();

                    strSpalten2.Add("RECH_ID");
                    objWerte2.Add(lon_ID_Rech);
                    objType2.Add(lon_ID_Rech);
                    strKeys2.Add("RECH_ID");

                    if (!m_kundennr.Equals(string.Empty))
                    {
                        strSpalten2.Add("KUNDENNR");
                        objWerte2.Add(m_kundennr);
                        objType2.Add(m_kundennr ?? "");
                    }

                    if (m_vondate.HasValue )
                    {
                        strSpalten2.Add("VONDATE");
                        objWerte2.Add(m_vondate.Value.ToShortDateString());
                        objType2.Add(m_vondate.Value.ToShortDateString() ?? "");
                    }

                    if (m_bisdate.HasValue )
                    {
                        strSpalten2.Add("BISDAT");
                        objWerte2.Add(m_bisdate.Value.ToShortDateString());
                        objType2.Add(m_bisdate.Value.ToShortDateString() ?? "");
                    }

                    if (!m_hauptrfn.Equals(string.Empty))
                    {
                        strSpalten2.Add("HAUPTRFN");
                        objWerte2.Add(m_hauptrfn);
                        objType2.Add(m_hauptrfn ?? "");
                    }

                    if (m_faellig.HasValue )
                    {
                        strSpalten2.Add("FAELLIG");
                        objWerte2.Add(m_faellig.Value.ToShortDateString());
                        objType2.Add(m_faellig.Value.ToShortDateString() ?? "");
                    }

                    
                    strSpalten2.Add("ZAHLART");
                    objWerte2.Add(m_zahlart);
                    objType2.Add(m_zahlart ?? "");
                    

                    // Address IDs are written only when NAD gave one. A zero ID, which means
                    // no NAD was seen, leaves the column unset.
                    if (lon_Adress_IV_ID > 0)
                    {
                        strSpalten2.Add("ADRESSE_ID");
                        objWerte2.Add(lon_Adress_IV_ID);
                        objType2.Add(lon_Adress_IV_ID);
                    }

                    if (lon_Adress_BY_ID > 0)
                    {
                        strSpalten2.Add("VERTRAGSPARTNER_ID");
                        objWerte2.Add(lon_Adress_BY_ID);
                        objType2.Add(lon_Adress_BY_ID);
                    }

                    // A missing row for this RECH_ID is inserted, and lon_ID_Rech takes the
                    // returned ID. Otherwise the row is updated and lon_ID_Rech takes the RECH_ID
                    // value from the list.
                    if (Comand.getIDbyID("RECH_JJJJ_DATEN", 
                        strKeys2.ToArray(),
                            (long)objWerte2.ToArray()[0], objWerte2.ToArray(),"RECH_ID",strKeys2.ToArray()) < 0)
                        lon_ID_Rech =
                        Comand.InsertDataGetNewId("RECH_JJJJ_DATEN", strSpalten2, objType2, objWerte2, "RECH_ID", strKeys2.ToArray());
                    else
                    {
                        Comand.UpdateData("RECH_JJJJ_DATEN", strSpalten2.ToArray(), objType2.ToArray(), objWerte2.ToArray(),
                            "RECH_ID", lon_ID_Rech, "RECH_ID", strKeys2.ToArray());
                        lon_ID_Rech = (long)objWerte2.ToArray()[0];
                    }
                    #endregion
                }
            }

            // Reached on every path except the early Nicht_Einlesen return, so the next message
            // starts with cleared flags and sums.
            be_erstre = false;
            be_schlussre = false;
            be_aenderung = false;
            leereSpeicher();
        }

        /// <summary>
        /// Schreibt die Summen bzw. das Ende der Rechnungs- und Deckblattdateien.
        /// </summary>
        private void S_SCHREIBEN(bool bEnde)
        {
            // With bEnde, document 380 gets the closing VAT line and free text in ALLES and
            // Deckblatt. Both writers are closed when their option is on, and schreibedieEnden
            // finishes the BELEG files.
            if (bEnde)
            {
                if (lonBGM == 380)
                {
                    if (konvertierungsWeg.bo_DetailrechnungAlles)
                    {
                        schreibedasENDE(fEDIAllesDatei, true);
                    }
                    if (konvertierungsWeg.bo_DetailrechnungDeckblatt)
                    {
                        schreibedasENDE(fEDIDeckblattDatei, true);
                    }
                }
                if (konvertierungsWeg.bo_DetailrechnungAlles)
                {
                    fEDIAllesDatei.Flush();
                    fEDIAllesDatei.Close();
                    fEDIAllesDatei.Dispose();
                }
                if (konvertierungsWeg.bo_DetailrechnungDeckblatt)
                {
                    fEDIDeckblattDatei.Flush();
                    fEDIDeckblattDatei.Close();
                    fEDIDeckblattDatei.Dispose();
                }
                fEDIAllesDatei = null;
                fEDIDeckblattDatei = null;
                schreibedieEnden();
            }
            else
            {
                // Without bEnde (the first call at UNT), only document 380 gets the totals block.
                // bSpeichern is set before each call because schreibeDenSatz clears it after
                // printing the block, and the second file would otherwise get only the VAT line.
                bSpeichern = true;
                if (lonBGM == 380)
                {
                    schreibeDenSatz(fEDIAllesDatei, !bEnde);
                    if (konvertierungsWeg.bo_DetailrechnungAlles)
                    {
                        fEDIAllesDatei.Flush();
                    }
                    bSpeichern = true;
                    schreibeDenSatz(fEDIDeckblattDatei, !bEnde);
                    if (konvertierungsWeg.bo_DetailrechnungDeckblatt)
                    {
                        fEDIDeckblattDatei.Flush();
                    }
                }
            }
        }

        /// <summary>
        /// Schließt die Belegdateien mit dem Ende ab.
        /// </summary>
        private void schreibedieEnden()
        {
            // An open BELEG writer is closed first, because each recorded path is then reopened in
            // append mode to add the closing block. The block goes to every BELEG file of the
            // message, and the list is then emptied.
            if (fEDIBelegDatei != null && konvertierungsWeg.bo_DetailrechnungBeleg)
            {
                fEDIBelegDatei.Close();
                fEDIBelegDatei.Dispose();
                fEDIBelegDatei = null;
            }
            foreach (string strBelegDatei in lsEDIBelege)
            {
                if (konvertierungsWeg.bo_DetailrechnungBeleg)
                {
                    fEDIBelegDatei = new StreamWriter(strBelegDatei, true);
                    schreibedasENDE(fEDIBelegDatei, false);
                    fEDIBelegDatei.Close();
                    fEDIBelegDatei.Dispose();
                    fEDIBelegDatei = null;
                }
            }
            lsEDIBelege.Clear();
        }

        private void schreibeDenSatz(StreamWriter sw_FileforRechnungsatz, bool bEnde)
        {
            // Prints only when the BELEG or ALLES option is on, whichever file is passed, so a
            // Deckblatt file gets totals only when one of those options is also on.
            if ((konvertierungsWeg.bo_DetailrechnungBeleg || konvertierungsWeg.bo_DetailrechnungAlles) && sw_FileforRechnungsatz != null)
            {
                // bEnde with bSpeichern prints the full totals block once and clears the flag.
                // bEnde without the flag prints one VAT line. Without bEnde it prints a separator
                // and the Beleg net sum M_B_NETTO.
                if (bEnde)
                {
                    if (bSpeichern)
                    {
                        bSpeichern = false;
                        sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");
                        sw_FileforRechnungsatz.WriteLine("                                                  Summe der Positionsbeträge:                   " + WaehrungsString(M_Rech_USTPFL.ToString("C"), 10, " ") + " " + m_waehrung);
                        sw_FileforRechnungsatz.WriteLine("                                                  Umsatzsteuer:                                 " + WaehrungsString(M_Rech_UST.ToString("C"), 10, " ") + " " + m_waehrung);
                        sw_FileforRechnungsatz.WriteLine("                                                  Brutto:                                       " + WaehrungsString(M_Rech_BRUTTO.ToString("C"), 10, " ") + " " + m_waehrung);
                        // The optional lines appear only for non-zero amounts, and the amounts use
                        // the culture's currency format.
                        if (m_sonst != 0)
                        {
                            sw_FileforRechnungsatz.WriteLine("                                                  Andere T-Mobile Leistungen (brutto):          " + WaehrungsString(m_sonst.ToString("C"), 10, " ") + " " + m_waehrung);
                        }
                        if (M_Rech_MPAY != 0)
                        {
                            sw_FileforRechnungsatz.WriteLine("                                                  3rd Party Anbieter (brutto):                  " + WaehrungsString(M_Rech_MPAY.ToString("C"), 10, " ") + " " + m_waehrung);
                        }
                        if (M_Rech_UEBERTRAG != 0)
                        {
                            sw_FileforRechnungsatz.WriteLine("                                                  Übertrag Vormonat:                            " + WaehrungsString(M_Rech_UEBERTRAG.ToString("C"), 10, " ") + " " + m_waehrung);
                        }
                        sw_FileforRechnungsatz.WriteLine("                                                                                              ================");
                        if (m_last != 0)
                        {
                            sw_FileforRechnungsatz.WriteLine("                                                  Lastschriftbetrag:                            " + WaehrungsString(m_last.ToString("C"), 10, " ") + " " + m_waehrung);
                        }
                        sw_FileforRechnungsatz.WriteLine("                                                  zu zahlender Betrag:                          " + WaehrungsString(M_Rech_GESAMT.ToString("C"), 10, " ") + " " + m_waehrung);
                        sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");
                    }
                    else
                    {
                        sw_FileforRechnungsatz.WriteLine("   Enthaltene Umsatzsteuer  " + deUmsatzsteuersatzD.ToString("C") + " %  aus     " + M_Rech_USTPFL.ToString("C") + " " + m_waehrung + ":     " + M_Rech_UST.ToString("C") + " " + m_waehrung);
                    }
                }
                else
                {
                    sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");
                    sw_FileforRechnungsatz.WriteLine("                                                  Summe der Positionsbeträge:                   " + WaehrungsString(M_B_NETTO.ToString("C"), 10, " ") + " " + m_waehrung);
                }
            }
        }

        private void schreibedasENDE(StreamWriter sw_FileforRechnungsatz, bool bEnde)
        {
            if ((konvertierungsWeg.bo_DetailrechnungAlles ||
                 konvertierungsWeg.bo_DetailrechnungBeleg ||
                 konvertierungsWeg.bo_DetailrechnungDeckblatt) &&
                 sw_FileforRechnungsatz != null)
            {
                if (bEnde)
                {
                    // A zero M_Rech_UST means no footer VAT amount was read. In that case the line
                    // uses the M_B_ sums built from the positions and adds a note; otherwise it
                    // shows the footer sums.
                    if (M_Rech_UST == 0)
                    {
                        sw_FileforRechnungsatz.WriteLine("   Beträge wurden durch TELIS errechnet, da die Rechnungssummen nicht im Vodafone EDIFACT enthalten sind.");
                        sw_FileforRechnungsatz.WriteLine("   Enthaltene Umsatzsteuer  " + WaehrungsString(deUmsatzsteuersatzD.ToString("C"), 7, " ") + " %  aus     " + WaehrungsString(M_B_USTPFL.ToString("C"), 10, " ") + " " + m_waehrung + ":     " + WaehrungsString(M_B_UST.ToString("C"), 10, " ") + " " + m_waehrung);
                    }
                    else
                    {
                        sw_FileforRechnungsatz.WriteLine("   Enthaltene Umsatzsteuer  " + WaehrungsString(deUmsatzsteuersatzD.ToString("C"), 7, " ") + " %  aus     " + WaehrungsString(M_Rech_USTPFL.ToString("C"), 10, " ") + " " + m_waehrung + ":     " + WaehrungsString(M_Rech_UST.ToString("C"), 10, " ") + " " + m_waehrung);
                    }
                    sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");
                    sw_FileforRechnungsatz.WriteLine(sH_FTX);
                    sw_FileforRechnungsatz.WriteLine("______________________________________________________________________________________________________________");
                }
                else
                {
                    // Without bEnde (BELEG files) only the free-text block is added.
                    sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");
                    sw_FileforRechnungsatz.WriteLine(sH_FTX);
                    sw_FileforRechnungsatz.WriteLine("______________________________________________________________________________________________________________");
                }
            }
        }

        /// <summary>
        /// alle Speicher werden geleert
        /// </summary>
        private void leereSpeicher()
        {
            // Clears everything tied to one invoice: the flags, the M_Rech_ and M_B_ sums, dates,
            // currency, the sign and the stored EPOS IDs. Account, RENU, addresses and sm_RechJahr
            // and sm_RechMonat are left to H_BGM, S_UNT and H_DTM.
            m_feld5 = string.Empty;
            bm_erstre=false;
            bm_schlussre=false;
            bm_aenderung=false;
            m_rechendate = string.Empty;
            M_Rech_MPAY = 0;
            M_Rech_FIX = 0;
            M_Rech_VAR = 0;
            M_Rech_EIN = 0;
            M_Rech_FREMD = 0;
            M_Rech_RABATT = 0;
            M_Rech_GUTSCHRIFT = 0;
            M_Rech_NETTO = 0;
            M_Rech_USTPFL = 0;
            M_Rech_USTFIX = 0;
            M_Rech_USTVAR = 0;
            M_Rech_USTEIN = 0;
            M_Rech_USTFREMD = 0;
            M_Rech_USTRABATT = 0;
            M_Rech_USTGUTSCHR = 0;
            M_Rech_UST = 0;
            M_Rech_BRUTTO = 0;
            M_Rech_UEBERTRAG = 0;
            M_Rech_GESAMT = 0;
            m_datum = null;
            m_vondate = null;
            m_bisdate = null;
            m_waehrung = string.Empty;
            m_faellig = null;
            m_zahlart = string.Empty;

            M_B_MPAY = 0;
            M_B_FIX = 0;
            M_B_VAR = 0;
            M_B_EIN = 0;
            M_B_FREMD = 0;
            M_B_RABATT = 0;
            M_B_GUTSCHRIFT = 0;
            M_B_NETTO = 0;
            M_B_USTPFL = 0;
            M_B_USTFIX = 0;
            M_B_USTVAR = 0;
            M_B_USTEIN = 0;
            M_B_USTFREMD = 0;
            M_B_USTRABATT = 0;
            M_B_USTGUTSCHR = 0;
            M_B_UST = 0;
            M_B_BRUTTO = 0;
            M_B_UEBERTRAG = 0;
            M_B_GESAMT = 0;
            M_WAEHRUNG = string.Empty;
            vorzeichen = 1;
            lon_ID_EPOS.Clear();
        }

        private void EPOS_SPEICHERN()
        {
            // Over the ECO limit positions are only counted. The position fields are cleared at
            // the end in either case.
            if (bool_CountRecordsAfertECO)
            {
                this.lon_TooManyRecordsInEinzelposition++;
            }
            else
            {
                // Spaltenbezeichner in der EPOS Tabelle
                List<String> listSpaltenBezeichner = new List<string>();

                List<Object> objWerte = new List<object>();
                List<Object> objType = new List<object>();

                //Beziehung
                listSpaltenBezeichner.Add("RECH_ID");

                // lon_ID_Rech is 0 after each BGM, so the first stored position creates the
                // KENNUNG row as "B" or "R" before the invoice totals exist.
                if (!lon_ID_Rech.Equals(0))
                {
                    objWerte.Add(lon_ID_Rech);
                    objType.Add(lon_ID_Rech);
                }
                else
                {
                    if (bBeleg)
                    {
                        lon_ID_Rech = get_ID_Rech("B");
                    }
                    else
                    {
                        lon_ID_Rech = get_ID_Rech("R");
                    }
                    objWerte.Add(lon_ID_Rech);
                    objType.Add(lon_ID_Rech);
                }

                listSpaltenBezeichner.Add("FKTO");
                objWerte.Add(m_fkto);
                objType.Add("");

                listSpaltenBezeichner.Add("BKTO_ID");
                if (lon_ID_BKTO.HasValue)
                {
                    objWerte.Add(lon_ID_BKTO.Value);
                }
                else
                {
                    objWerte.Add(DBNull.Value);
                }
                objType.Add(0L);

                // KUNDENNR takes the customer account m_bkto, or DBNull when it is empty.
                listSpaltenBezeichner.Add("KUNDENNR");

                if (!m_bkto.Equals(string.Empty))
                {
                    objWerte.Add(m_bkto);
                }
                else
                {
                    objWerte.Add(DBNull.Value);
                }
                objType.Add("");


                // In DataSet mode (bo_SchreibeZuDB false) most optional columns are added even
                // when empty, so the column set does not depend on the position. In direct mode
                // they are added only when they have a value.
                if (!e_fg_nr.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    listSpaltenBezeichner.Add("ARTIKELNR");
                    objWerte.Add(e_fg_nr);
                    objType.Add(e_fg_nr ?? string.Empty);
                }

                listSpaltenBezeichner.Add("VERBINDUNG");
                objWerte.Add(e_verbindung);
                objType.Add(e_verbindung);

                listSpaltenBezeichner.Add("MENGE");
                objWerte.Add(e_menge);
                objType.Add(e_menge);

                if (!e_text.Equals(string.Empty) )
                {
                    listSpaltenBezeichner.Add("TEXT");
                    objWerte.Add(e_text);
                    objType.Add(e_text ?? string.Empty);
                }

                listSpaltenBezeichner.Add("EPREIS");
                objWerte.Add(e_epreis);
                objType.Add(e_epreis);

                listSpaltenBezeichner.Add("GPREIS");
                objWerte.Add(e_gpreis);
                objType.Add(e_gpreis);

                listSpaltenBezeichner.Add("UST");
                objWerte.Add(deUmsatzsteuersatzD);
                objType.Add(deUmsatzsteuersatzD);

                #region vorbelegen für Gebb-Summe bei Position
                decimal deMPay = 0;
                decimal deFix = 0;
                decimal deVar = 0;
                decimal deEin = 0;
                decimal deFremd = 0;
                decimal deRabatt = 0;
                decimal deGutschrift = 0;
                decimal deNetto = 0;
                decimal deUst = 0;
                decimal deUstFix = 0;
                decimal deUstVar = 0;
                decimal deUstEin = 0;
                decimal deUstFremd = 0;
                decimal deUstRabatt = 0;
                decimal deUstGutschr = 0;
                decimal deBrutto = 0;
                decimal deUebertrag = 0;
                decimal deGesammt = 0;
                #endregion

                deMPay = M_Rech_MPAY;
                // Each position goes into one bucket by its fee group, and its VAT at rate D goes
                // into the matching tax bucket. Example: 10.00 in group 140 at 19 % adds 10.00 to
                // FIX and 1.90 to USTFIX. A null or unlisted group falls to EIN, and 192, 292, 193
                // and 293 go to MPAY without VAT.
                if (ie_ggruppe.Equals(140) | ie_ggruppe.Equals(240))
                {
                    M_Rech_FIX += e_gpreis;
                    M_B_FIX += e_gpreis;
                    
                    deFix = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                    if (deUmsatzsteuersatzD != 0)
                    {
                        M_Rech_USTFIX += e_gpreis * deUmsatzsteuersatzD / 100;
                        M_B_USTFIX += e_gpreis * deUmsatzsteuersatzD / 100;
                        deUstFix = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100, (int)GL_Config.getVCWert
                            (enum_GLConfig.iDecimalPlaces, 0));
                    }
                }
                else if (ie_ggruppe.Equals(131) | ie_ggruppe.Equals(150) | ie_ggruppe.Equals(231) | ie_ggruppe.Equals(250))
                {
                    M_Rech_VAR += e_gpreis;
                    M_B_VAR += e_gpreis;
                    deVar = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                    if (deUmsatzsteuersatzD != 0)
                    {
                        M_Rech_USTVAR += e_gpreis * deUmsatzsteuersatzD / 100;
                        M_B_USTVAR += e_gpreis * deUmsatzsteuersatzD / 100;
                        deUstVar = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100, (int)GL_Config.getVCWert
                            (enum_GLConfig.iDecimalPlaces, 0));
                    }
                }
                else if (ie_ggruppe.Equals(0))
                {
                    M_Rech_FREMD += e_gpreis;
                    M_B_FREMD += e_gpreis;
                    deFremd = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                    if (deUmsatzsteuersatzD != 0)
                    {
                        M_Rech_USTFREMD += e_gpreis * deUmsatzsteuersatzD / 100;
                        M_B_USTFREMD += e_gpreis * deUmsatzsteuersatzD / 100;
                        deUstFremd = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100, (int)GL_Config.getVCWert
                            (enum_GLConfig.iDecimalPlaces, 0));
                    }
                }
                else if (ie_ggruppe.Equals(195) | ie_ggruppe.Equals(295))
                {
                    M_Rech_RABATT += e_gpreis;
                    M_B_RABATT += e_gpreis;
                    deRabatt = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                    if (deUmsatzsteuersatzD != 0)
                    {
                        M_Rech_USTRABATT += e_gpreis * deUmsatzsteuersatzD / 100;
                        M_B_USTRABATT += e_gpreis * deUmsatzsteuersatzD / 100;
                        deUstRabatt = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100, (int)GL_Config.getVCWert
                            (enum_GLConfig.iDecimalPlaces, 0));
                    }
                }
                else if (ie_ggruppe.Equals(180) | ie_ggruppe.Equals(280))
                {
                    M_Rech_GUTSCHRIFT += e_gpreis;
                    M_B_GUTSCHRIFT += e_gpreis;
                    deGutschrift = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                    if (deUmsatzsteuersatzD != 0)
                    {
                        M_Rech_USTGUTSCHR += e_gpreis * deUmsatzsteuersatzD / 100;
                        M_B_USTGUTSCHR += e_gpreis * deUmsatzsteuersatzD / 100;
                        deUstGutschr = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100, (int)GL_Config.getVCWert
                            (enum_GLConfig.iDecimalPlaces, 0));
                    }
                }
                else if (ie_ggruppe.Equals(192) | ie_ggruppe.Equals(292) | ie_ggruppe.Equals(193) | ie_ggruppe.Equals(293))
                {
                    M_Rech_MPAY += e_gpreis;
                    M_B_MPAY += e_gpreis;
                }
                else
                {
                    M_Rech_EIN += e_gpreis;
                    M_B_EIN += e_gpreis;
                    deEin = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                    if (deUmsatzsteuersatzD != 0)
                    {
                        M_Rech_USTEIN += e_gpreis * deUmsatzsteuersatzD / 100;
                        M_B_USTEIN += e_gpreis * deUmsatzsteuersatzD / 100;
                        deUstEin = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100, (int)GL_Config.getVCWert
                            (enum_GLConfig.iDecimalPlaces, 0));
                    }
                }
                // M_B_NETTO sums every position whatever its group.
                M_B_NETTO += e_gpreis;
                M_B_UST = deUst;

                // Vondatum Optional
                if (e_vondate.HasValue || !this.Comand.bo_SchreibeZuDB)
                {
                    listSpaltenBezeichner.Add("VONDATUM");
                    objWerte.Add((e_vondate.HasValue)? e_vondate.Value.ToShortDateString():null);
                    objType.Add((e_vondate.HasValue)? e_vondate.Value.ToShortDateString(): string.Empty);
                }
                // Bisdatum Optional
                if (e_bisdate.HasValue || !this.Comand.bo_SchreibeZuDB)
                {
                    listSpaltenBezeichner.Add("BISDATUM");
                    objWerte.Add((e_bisdate.HasValue) ? e_bisdate.Value.ToShortDateString() : null);
                    objType.Add((e_bisdate.HasValue) ? e_bisdate.Value.ToShortDateString() : string.Empty);
                }
                // Produktfamilie
                if (!e_pf.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    long lon_id_CTPF = 0;
                    List<String> cols = new List<string>();
                    List<Object> colTypes = new List<object>();
                    List<Object> colWerte = new List<object>();
                    List<String> keys = new List<string>();

                    cols.Add("CH_PRODFAM_IDS");
                    colWerte.Add(e_pf);
                    colTypes.Add(e_pf ?? "");
                    keys.Add("CH_PRODFAM_IDS");

                    cols.Add("CH_RFN");
                    colWerte.Add(m_rfn);
                    colTypes.Add(m_rfn ?? "");
                    keys.Add("CH_RFN");
                    lon_id_CTPF = Comand.UpdateDataGetId("EPOS_CTPF", cols, colTypes, colWerte, "ID_EPOS_CTPF", keys.ToArray());

                    if (lon_id_CTPF >= 0 || !Comand.bo_SchreibeZuDB)
                    {
                        listSpaltenBezeichner.Add("CH_PRODFAM_ID");
                        objWerte.Add(lon_id_CTPF);
                        objType.Add(lon_id_CTPF);
                    }
                }

                // gg Optional
                if ((ie_ggruppe.HasValue) || se_ggruppe != null)
                {
                    long lon_id_CTGGRUPPE =0;
                    List<String> cols = new List<string>();
                    List<Object> colTypes = new List<object>();
                    List<Object> colWerte = new List<object>();
                    List<String> keys = new List<string>();

                    // An integer group is formatted with "{00}", which is only format item 0, so
                    // 140 becomes "140" with an int sample. A text group over 8 characters writes
                    // its first 8 characters plus the full text as VC_NAME without keying them.
                    // One of exactly 8 characters adds no group column, so only CH_RFN identifies
                    // the row. Example: "TD" from MOA 203 is shorter and becomes a key.
                    if (ie_ggruppe.HasValue)
                    {
                        cols.Add("CH_GEBGRUPPE_IDS");
                        colWerte.Add(string.Format("{00}", ie_ggruppe));
                        colTypes.Add(ie_ggruppe.HasValue ? ie_ggruppe : 0);
                        keys.Add("CH_GEBGRUPPE_IDS");
                    }
                    else if (se_ggruppe != null)
                    {
                        if (se_ggruppe.Length > 8)
                        {
                            cols.Add("CH_GEBGRUPPE_IDS");
                            colWerte.Add(se_ggruppe.Substring(0, 8));
                            colTypes.Add(se_ggruppe.Substring(0, 8) ?? string.Empty);

                            cols.Add("VC_NAME");
                            colWerte.Add(se_ggruppe);
                            colTypes.Add(ie_ggruppe.HasValue ? ie_ggruppe : 0);
                        }
                        else if (se_ggruppe.Length < 8)
                        {
                            cols.Add("CH_GEBGRUPPE_IDS");
                            colWerte.Add(se_ggruppe);
                            colTypes.Add(se_ggruppe ?? string.Empty);
                            keys.Add("CH_GEBGRUPPE_IDS");
                        }
                    }


                    cols.Add("CH_RFN");
                    colWerte.Add(m_rfn);
                    colTypes.Add(m_rfn ?? string.Empty);
                    keys.Add("CH_RFN");

                    lon_id_CTGGRUPPE = this.Comand.UpdateDataGetId("EPOS_CTGGRUPPE", cols, colTypes, colWerte, "ID_EPOS_GEBGRUPPE", keys.ToArray());

                    // A negative ID leaves CH_GEBGRUPPE_ID out of the EPOS row.
                    if (!(lon_id_CTGGRUPPE < 0))
                    {
                        listSpaltenBezeichner.Add("CH_GEBGRUPPE_ID");
                        objWerte.Add(lon_id_CTGGRUPPE);
                        objType.Add(lon_id_CTGGRUPPE);
                    }
                }
                // DATUM Optional
                if (m_datum.HasValue || !Comand.bo_SchreibeZuDB)
                {
                    listSpaltenBezeichner.Add("EXDATE");
                    objWerte.Add(m_datum.Value.ToShortDateString());
                    objType.Add(m_datum.Value.ToShortDateString() ?? string.Empty);
                }

                // wät Optional
                if (!m_waehrung.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    listSpaltenBezeichner.Add("WAEHRUNG");
                    objWerte.Add(m_waehrung);
                    objType.Add(m_waehrung ?? string.Empty);
                }

                // meinh Optional
                if (!e_meinheit.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    listSpaltenBezeichner.Add("MEINHEIT");
                    objWerte.Add(e_meinheit);
                    objType.Add(e_meinheit ?? string.Empty);
                }

                // RUFNUMMER Optional
                if (!e_rufnummer.Equals(string.Empty) || !m_hauptrfn.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    listSpaltenBezeichner.Add("RUFNUMMER");
                    if (!e_rufnummer.Equals(string.Empty) )
                    {
                        objWerte.Add(e_rufnummer);
                        objType.Add(e_rufnummer ?? string.Empty);
                    }
                    else
                    {
                        objWerte.Add(m_hauptrfn);
                        objType.Add(m_hauptrfn ?? string.Empty);
                    }
                    
                }

                // Referenz Optional
                if (!e_referenz.Equals(string.Empty) && !Comand.bo_SchreibeZuDB)
                {
                    listSpaltenBezeichner.Add("REFERENZ");
                    objWerte.Add(e_referenz);
                    objType.Add(e_referenz ?? string.Empty);
                }

                // The new EPOS ID is appended so the texts below can link to the last entry.
                lon_ID_EPOS.Add(Comand.InsertDataGetNewId("EPOS", listSpaltenBezeichner, objType, objWerte, "ID_EPOS"));

                List<String> cols2 = new List<string>();
                
                List<Object> objWerte2 = new List<object>();
                List<Object> objType2 = new List<object>();
                
                // Non-empty texts are stored with positions counted from 0 over the non-empty
                // texts only. Example: the texts "a", "" and "b" get positions 0 and 1.
                long lonPosition = 0;
                foreach (string strTextElement in ls_ZusatzText)
                {
                    //Text
                    if (!strTextElement.Equals(string.Empty))
                    {
                        // Beziehung
                        cols2.Add("EPOS_ID");
                        objWerte2.Add(this.lon_ID_EPOS[this.lon_ID_EPOS.Count - 1]);
                        objType2.Add(this.lon_ID_EPOS[this.lon_ID_EPOS.Count - 1]);


                        cols2.Add("VC_TEXT");
                        objWerte2.Add(strTextElement);
                        objType2.Add(strTextElement ?? string.Empty);

                        cols2.Add("IN_POSITION");
                        objWerte2.Add(lonPosition);
                        objType2.Add(lonPosition);
                        

                        Comand.InsertData("EPOS_TEXT", cols2, objType2, objWerte2);
                        lonPosition++;

                        cols2.Clear();objWerte2.Clear();objType2.Clear();
                    }
                }
                // Clearing the flag ends the pending position, and the fields are reset below.
                // ie_ggruppe, se_ggruppe and e_rufnummer are not reset.
                bEpSpeichern = false;
            }

            e_vondate = null;
            e_bisdate = null;
            e_fg_nr = string.Empty;
            e_verbindung = 0;
            e_menge = 0;
            e_text = string.Empty;
            e_epreis = 0;
            e_gpreis = 0;
            e_pf = string.Empty;
            ls_ZusatzText.Clear();
            e_meinheit = string.Empty;
            e_referenz = string.Empty;

        }

        private void S_MOA(List<string> sEdiZeile)
        {
            // Footer amounts by qualifier, each multiplied by vorzeichen. 124 and 125 are taken
            // only while their field is still zero, so the first occurrence wins, and 125 also
            // replaces NETTO. 79 and 340 both set NETTO, and the later one wins.
            List<String> _liSGElement = explode(cES, sEdiZeile[1],cRI);
            decimal deBetrag = StringToDecimal(_liSGElement[1]);
            switch (_liSGElement[0])
            {
                case "77":
                    M_Rech_GESAMT = deBetrag * vorzeichen;
                    break;
                case "79":
                    M_Rech_NETTO = deBetrag * vorzeichen;
                    break;
                case "124":
                    if (M_Rech_UST == decimal.Zero) M_Rech_UST = deBetrag * vorzeichen;
                    break;
                case "125":
                    if (M_Rech_USTPFL == decimal.Zero) M_Rech_USTPFL = deBetrag * vorzeichen;
                    M_Rech_NETTO = M_Rech_USTPFL;
                    break;
                case "263":
                    M_Rech_UEBERTRAG = deBetrag * vorzeichen;
                    break;
                case "304":
                    M_Rech_BRUTTO = deBetrag * vorzeichen;
                    break;
                case "340":
                    M_Rech_NETTO = deBetrag * vorzeichen;
                    break;
            }
        }

        private void D_RNG(List<string> sEdiZeile)
        {
            // Element 2 holds unit, lower bound and upper bound in that order. Fewer than three
            // components make the indexing throw.
            List<String> _liSGElement = explode(cES, sEdiZeile[2], cRI);
            r_einh = _liSGElement[0];
            r_von = _liSGElement[1];
            r_bis = _liSGElement[2];
        }

        private void D_PCD(List<string> sEdiZeile)
        {
            // Component 1 is the percentage, kept as text for the rebate line of D_MOA.
            List<String> _liSGElement = explode(cES, sEdiZeile[1],cRI);
            r_proz = _liSGElement[1];
        }

        private void D_COM(List<string> sEdiZeile)
        {
            List<String> _liSGElement = explode(cES, sEdiZeile[1],cRI);
            switch (_liSGElement[1])
            {
                case "FX":
                    string sFax = _liSGElement[1];
                    break;
                case "TE":
                    string sTelefon = _liSGElement[1];
                    break;
                case "EM":
                    string sMail = _liSGElement[1];
                    break;
                case "AH":
                    string sInternet = _liSGElement[1];
                    break;
            }
        }

        private void D_NAD(List<string> sEdiZeile)
        {
            // DP gives the cost centre from element 2, and the cost-centre user from element 3,
            // which is also kept as extra text. SU adds elements 2 and 3 as extra text. The count
            // checks skip missing elements.
            switch (sEdiZeile[1])
            {
                case "DP":
                    //sonstige Daten
                    if (!(sEdiZeile.Count < 3))
                        m_KST = sEdiZeile[2];

                    if (!(sEdiZeile.Count < 4))
                    {
                        m_feld5 = sEdiZeile[3];
                        ls_ZusatzText.Add(sEdiZeile[3]);
                    }
                    break;
                case "SU":
                    if (!(sEdiZeile.Count < 3))
                        ls_ZusatzText.Add(sEdiZeile[2]);

                    if (!(sEdiZeile.Count < 4))
                        ls_ZusatzText.Add(sEdiZeile[3]);
                    break;

            }
        }

        private void D_TAX(List<string> sEdiZeile)
        {
            // Takes the last component of the last element as the position rate, whatever the
            // qualifiers are.
            List<String> _liSGElement = explode(cES, sEdiZeile[sEdiZeile.Count-1],cRI);
            deUmsatzsteuersatzD = StringToDecimal(_liSGElement[_liSGElement.Count - 1]);
        }

        private void D_RFF(List<string> sEdiZeile)
        {
            List<String> _liSGElement = explode(cES, sEdiZeile[1], cRI);

            // With bABBV or bTTDN the reference builds the position account: iStufe 0 replaces
            // m_fkto and iStufe 1 appends to it. Otherwise references accumulate, each followed by
            // a space, e.g. "R1" then "R2" give "R1 R2 ".
            if (bABBV || bTTDN)
            {
                if (iStufe == 0) m_fkto = _liSGElement[1];

                if (iStufe == 1) m_fkto = m_fkto + _liSGElement[1];
            }
            else
            {
                e_referenz = e_referenz + _liSGElement[1] + " ";
            }
        }

        private void D_PRI(List<string> sEdiZeile)
        {
            List<String> _liSGElement = explode(cES, sEdiZeile[1],cRI);
            // A unit price marks the position as pending and enables the totals block.
            e_epreis = StringToDecimal(_liSGElement[1]);

            bSpeichern = true;
            bEpSpeichern = true;
        }

        private void D_MOA(List<string> sEdiZeile)
        {
            List<String> _liSGElement = explode(cES, sEdiZeile[1], cRI);
            decimal deBetrag = StringToDecimal(_liSGElement[1]);
            // 66 sets the signed position total. 25 adds a rebate text with the current percentage
            // and sets the total without the sign. 203 and 204 set the signed total and the text
            // fee group "TD" or "MP". Any MOA marks the position as pending, whatever its
            // qualifier.
            switch (_liSGElement[0])
            {
                case "66":
                    e_gpreis = deBetrag * vorzeichen;
                    bSpeichern = true;
                    break;
                case "25":
                    ls_ZusatzText.Add(" Rabatt "+ r_proz + " % aus " + deBetrag.ToString());
                    r_proz = "0";
                    e_gpreis = deBetrag;
                    break;
                case "203":
                    se_ggruppe = "TD";
                    e_gpreis = deBetrag * vorzeichen;
                    bSpeichern = true;
                    break;
                case "204":
                    se_ggruppe = "MP";
                    e_gpreis = deBetrag * vorzeichen;
                    bSpeichern = true;
                    break;
            }
            bEpSpeichern = true;
        }

        private void D_FTX(List<string> sEdiZeile)
        {
            // Every component of element 3 becomes its own extra text line.
            List<String> _liSGElement = explode(cES, sEdiZeile[3],true, cRI);
            foreach (string text in _liSGElement)
                ls_ZusatzText.Add(text);
        }

        private void D_DTM(List<string> sEdiZeile)
        {
            // Splits on ":" directly and ignores qualifier 48. Characters 0–3, 4–5 and 6–7 give
            // year, month and day, with 1990, 1 and 1 when a part cannot be parsed. new DateTime
            // still throws on out-of-range values such as month 13.
            List<String> _liSGElement = explode(":", sEdiZeile[1]);
            if (_liSGElement[0].Equals("48"))
                return;
            int intJahr = 2000;
            try
            {
                intJahr = int.Parse(_liSGElement[1].Substring(0, 4));
            }
            catch
            {
                intJahr = 1990;
            }
            int intMonat = 1;
            try
            {
                intMonat = int.Parse(_liSGElement[1].Substring(4, 2));
            }
            catch
            {
                intMonat = 1;
            }
            int intTag = 1;
            try
            {
                intTag = int.Parse(_liSGElement[1].Substring(6, 2));
            }
            catch
            {
                intTag = 1;
            }
            DateTime dDatum = new DateTime(intJahr, intMonat, intTag);
            // 18 and 36 also set the first-invoice, final-invoice and change flags, which
            // R_SPEICHERN turns into IN_RECHTYP and schreibeDenBelegsatz into "Zugang am" and
            // "Wegfall am".
            switch (_liSGElement[0])
            {
                case "7": e_vondate = dDatum;  break;
                case "18": e_vondate = dDatum; be_erstre = true; be_aenderung = true;   break;
                case "36": e_bisdate = dDatum; be_schlussre = true; be_aenderung = true;   break;
                case "126": e_bisdate = dDatum;  break;
                case "194": e_vondate = dDatum;  break;
                case "206": e_bisdate = dDatum;  break;
                case "91": e_bisdate = dDatum;  break;

            }
        }

        private void D_QTY(List<string> sEdiZeile)
        {
            List<String> _liSGElement = explode(cES, sEdiZeile[1],cRI);
            // For 141 and 74 the last component picks the unit text, and an unknown unit becomes
            // empty. Example: "141:5" has two components, so its last one, "5", gives an empty
            // unit.
            switch (_liSGElement[0])
            {
                case "141":
                case "74":
                    switch (_liSGElement[_liSGElement.Count - 1])
                    {
                        case "SEC": e_meinheit = "SEK"; break;
                        case "PCE": e_meinheit = "STK"; break;
                        case "CO": e_meinheit = "STK"; break;
                        case "2P": e_meinheit = "KB";  break;
                        case "4L": e_meinheit = "MB"; break;
                        case "12": e_meinheit = "CEL"; break; //CEL==Grad Celsius
                        case "SG": e_meinheit = "SEG"; break;//SEG==Segmente
                        case "NAR": e_meinheit = "STK"; break;
                        case "QA":  e_meinheit = "Page"; break;
                        case "GB": e_meinheit = "GB"; break;
                        default: e_meinheit = string.Empty; break;
                    }
                    break;
                default:
                    break;
            }
            // With three or more components, 74 sets the connection count and any other qualifier
            // sets the quantity. With fewer, only 141 sets the connection count. Example:
            // "74:12:SEC" gives e_verbindung 12 and unit "SEK". Numbers that cannot be parsed
            // become 0.
            if (!(_liSGElement.Count < 3))
            {
                if (_liSGElement[0].Equals("74"))
                {
                    try
                    {
                        e_verbindung = long.Parse(_liSGElement[1]);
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
                        e_menge = long.Parse(_liSGElement[1]);
                    }
                    catch
                    {
                        e_menge = 0;
                    }
                }
            }
            else
            {
                if (_liSGElement[0].Equals("141"))
                {
                    try
                    {
                        e_verbindung = long.Parse(_liSGElement[1]);
                    }
                    catch
                    {
                        e_verbindung = 0;
                    }
                }
            }

            bEpSpeichern = true;
        }

        private void D_IMD(List<string> sEdiZeile)
        {
            List<String> _liSGElement = explode(cES, sEdiZeile[3], true, cRI);
            // Components "161" and "91" mark component 0 as the numeric fee group, and a parse
            // failure shows a message box and keeps the old group. Any other IMD gives the item
            // number and, with more than three components, the text.
            if (_liSGElement[1].Equals("161") & _liSGElement[2].Equals("91"))
            {
                try
                {
                    ie_ggruppe = int.Parse(_liSGElement[0]);
                }
                catch(Exception ex)
                {
                    MessageBox.Show("Segment-Error D_IMD:" + _liSGElement[0] + Environment.NewLine + ex.Message);
                }
            }
            else
            {
                e_fg_nr = _liSGElement[0];
                if (_liSGElement.Count > 3)
                    e_text = _liSGElement[3];
            }
        }

        private void D_LIN(List<string> sEdiZeile)
        {
            String _liSGElement = sEdiZeile[1];
            // LIN number "1" clears the call number and the totals-print flag.
            switch (_liSGElement)
            {
                case "1":
                    e_rufnummer = string.Empty;
                    bSpeichern = false;
                    break;
                default:
                    break;
            }
        }

        private void B_SCHREIBEN()
        {
            // Prints the pending position. A BELEG file starts only when no writer is open and
            // m_fkto differs from the account the last file was opened for. Its path is recorded
            // even with the BELEG option off, and the header and position then go to a null
            // writer, which prints nothing.
            if (bEpSpeichern)
            {
                if (!lon_ID_Rech.Equals(lon_ID_LetzteRech) || lon_ID_Rech.Equals(0) )
                {
                    bool b = false;
                    if (this.fEDIBelegDatei == null)
                    {
                        if (!this.m_fktoSchreiben.Equals(this.m_fkto) )
                        {
                            // speichern des Dateinamens
                            lsEDIBelege.Add(string.Empty + this.DateiImEDISPfad("BELEG_" + this.m_bkto + "_" + this.m_renu + "_" + this.m_datum.Value.ToShortDateString() + "_" + this.m_fkto + ".txt"));

                            if (konvertierungsWeg.bo_DetailrechnungBeleg)
                            {
                                this.fEDIBelegDatei = new StreamWriter(lsEDIBelege[lsEDIBelege.Count - 1], false);
                            }
                            this.m_fktoSchreiben = this.m_fkto;
                            this.schreibeDenHeader(this.fEDIBelegDatei, true);
                            this.schreibeDenBelegsatz(ref this.fEDIBelegDatei);
                        }
                    }
                    else
                    {
                        this.schreibeDenBelegsatz(ref this.fEDIBelegDatei);
                        b = true;
                    }
                }
                else
                {
                    // Within the same invoice ID the position goes to a BELEG file only when one
                    // is open.
                    if (fEDIBelegDatei != null) schreibeDenBelegsatz(ref this.fEDIBelegDatei);
                }

                // Document 380 also gets every position in the ALLES file.
                if (lonBGM == 380)
                {
                    schreibeDenBelegsatz(ref this.fEDIAllesDatei);
                }

                // These values are cleared so they print with one position only.
                sKartennummer = string.Empty;
                sGruppe = string.Empty;
            }
        }

        private void beEndeDasSchreibenAufDenBelegsatz()
        {
            // Adds the Beleg net sum before closing. The reference is set to null even with the
            // option off, so the next account can start a new file.
            schreibeDenSatz(this.fEDIBelegDatei, false); // Rechnungssumme
            if (konvertierungsWeg.bo_DetailrechnungBeleg)
            {
                this.fEDIBelegDatei.Flush();
                this.fEDIBelegDatei.Close();
                this.fEDIBelegDatei.Dispose();
            }
            this.fEDIBelegDatei = null;
        }

        private void schreibeDenBelegsatz(ref StreamWriter sw_FileforBelgsatz)
        {
            if ((konvertierungsWeg.bo_DetailrechnungBeleg || konvertierungsWeg.bo_DetailrechnungAlles) && sw_FileforBelgsatz != null)
            {
                // Each position prints optional card, call-number and cost-centre lines, then one
                // line with item number (13), quantity (9), unit (4), text (60), amount (18) and
                // VAT rate, followed by the wrapped text rest, connection count, extra texts,
                // period and reference.
                if (sKartennummer != null && !sKartennummer.Equals(string.Empty)) sw_FileforBelgsatz.WriteLine(sKartennummer);
                if(e_rufnummer != null && !e_rufnummer.Equals(String.Empty)) sw_FileforBelgsatz.WriteLine("Rufnummer:    " + e_rufnummer);
                if (m_KST != null && !m_KST.Equals(string.Empty)) sw_FileforBelgsatz.Write("Kostenstelle: " + m_KST + "  ");
                if (m_feld5 != null && !m_feld5.Equals(string.Empty)) sw_FileforBelgsatz.WriteLine("Kostenstellennutzer: " + m_feld5);
                sw_FileforBelgsatz.WriteLine(string.Empty);

                if (sGruppe != null && !sGruppe.Equals(string.Empty)) sw_FileforBelgsatz.WriteLine("                           " + sGruppe);
                sw_FileforBelgsatz.Write(VariablerSubString(e_fg_nr + "             ", 0, 13) + " ");
                if (e_menge == 0)
                {
                    sw_FileforBelgsatz.Write("         ");
                }
                else
                {
                    sw_FileforBelgsatz.Write(leftSubString("          " + e_menge.ToString() + " ", 9));
                }
                sw_FileforBelgsatz.Write(VariablerSubString(e_meinheit + "    ", 0, 4));

                string sText = e_text;
                string s;
                int i;
                // Texts over 60 characters wrap at the last space within the first 60 characters.
                // Example: a 75-character text with a space at position 55 prints 55 characters on
                // the item line, and the rest goes on an indented next line. A 60-character part
                // with no space is cut at 60 characters.
                if (e_text.Length > 60)
                {
                    // Umbruch an letzten freien Zwischenraum
                    s = sText.Substring(0, 60);
                    i = s.LastIndexOf(" ");
                    if (i < 0) { sText = sText.Insert(60, " "); i = 60; }
                    sw_FileforBelgsatz.Write(sText.Substring(0, i));
                    sText = sText.Substring(i + 1);
                }
                else
                {
                    sw_FileforBelgsatz.Write(VariablerSubString(e_text + "                                                                    ", 0, 60));
                }
                
                s = VariablerSubString(e_text, 0, 60);
                i = s.LastIndexOf(" ");

                // A unit price, when present, is shown in parentheses instead of the total,
                // matching the header note that amounts in parentheses are for information only.
                if (e_epreis == 0)
                {
                    sw_FileforBelgsatz.Write(VariablerSubString("      " + WaehrungsString(e_gpreis.ToString("C"), 10, " ") + "  ", 0, 18));
                }
                else
                {
                    sw_FileforBelgsatz.Write(VariablerSubString("     (" + WaehrungsString(e_epreis.ToString("C"), 10, " ") + ") ", 0, 18));
                }
                // A rate of exactly 0.01 leaves the rate column empty.
                if (deUmsatzsteuersatzD != 0.01M)
                {
                    sw_FileforBelgsatz.WriteLine(VariablerSubString(deUmsatzsteuersatzD.ToString() + " %", 0, 11));
                }
                else
                {
                    sw_FileforBelgsatz.WriteLine(string.Empty);
                }

                if (e_text.Length > 60)
                {
                    // Rest des Textes (wenn >60) Ausgeben
                    while (sText.Length > 60)
                    {
                        s = sText.Substring(0, 60);
                        i = s.LastIndexOf(" ");
                        if (i < 0) { sText = sText.Insert(60, " "); i = 60; }
                        sw_FileforBelgsatz.WriteLine("            " + sText.Substring(0, i));
                        sText = sText.Substring(i + 1);
                    }
                    sw_FileforBelgsatz.WriteLine("            " + sText);
                }


                // wenn e_verbindung != 0 : Anzahl Verbindungen schreiben.
                if (e_verbindung != 0) sw_FileforBelgsatz.WriteLine("            " + VariablerSubString(e_verbindung.ToString(), 0, 10) + " Gespräche");
                // Zusatztexte
                foreach (string s_vc_LSTEXT in ls_ZusatzText)
                {
                    sw_FileforBelgsatz.WriteLine("                           " + s_vc_LSTEXT);
                }
                // zeitraum von-bis
                if (e_vondate.HasValue)
                {
                    if (be_erstre)
                    {
                        sw_FileforBelgsatz.Write("                           Zugang am: " + e_vondate.Value.ToShortDateString());
                    }
                    else
                    {
                        sw_FileforBelgsatz.Write("                           vom: " + e_vondate.Value.ToShortDateString());
                    }
                }
                if (e_bisdate.HasValue)
                {
                    if (be_schlussre)
                    {
                        sw_FileforBelgsatz.Write("                           Wegfall am: " + e_bisdate.Value.ToShortDateString());
                    }
                    else
                    {
                        sw_FileforBelgsatz.Write(" bis: " + e_bisdate.Value.ToShortDateString());
                    }
                    sw_FileforBelgsatz.WriteLine(string.Empty);
                }

                // Referenz
                if (e_referenz != null && !e_referenz.Equals(string.Empty)) sw_FileforBelgsatz.WriteLine("                           Referenz: " + e_referenz);

                sw_FileforBelgsatz.WriteLine(String.Empty);
            }
        }

        private void H_LIN(List<string> sEdiZeile)
        {
            // The output files are opened at the first LIN of the invoice. An existing Deckblatt
            // file is appended to, and the ALLES file is always opened in append mode, so runs
            // with the same account, invoice number and date add to one file.
            if (fEDIDeckblattDatei == null && konvertierungsWeg.bo_DetailrechnungDeckblatt)
            {
                // A header DTM must set m_datum before LIN, because its value names the files.
                string strDeckblattDatei = DateiImEDISPfad("Deckblatt_" + m_bkto + "_" + m_renu + "_" + m_datum.Value.ToShortDateString() + ".txt");
                if (File.Exists(strDeckblattDatei))
                {
                    fEDIDeckblattDatei = File.AppendText(strDeckblattDatei);
                }
                else
                {
                    fEDIDeckblattDatei = new StreamWriter(strDeckblattDatei);
                }
            }

            if (fEDIAllesDatei == null && konvertierungsWeg.bo_DetailrechnungAlles)
            {
                if (this.SequenceOfTransfers != null)
                {
                    String strPartyteil = string.Empty;
                    if (this.FirstAndLastTransfer != null && this.FirstAndLastTransfer.Equals("F"))
                    {
                        strPartyteil = "Letzte";
                    }

                    fEDIAllesDatei = new StreamWriter(DateiImEDISPfad("ALLES_" + m_bkto + "_" + m_renu + "_" + m_datum.Value.ToShortDateString() + ".txt"),true);
                }
                else fEDIAllesDatei = new StreamWriter(DateiImEDISPfad("ALLES_" + m_bkto + "_" + m_renu + "_" + m_datum.Value.ToShortDateString() + ".txt"), true);
            }

            // With no BELEG writer yet, this call passes null and writes nothing. B_SCHREIBEN
            // writes the BELEG header when it opens the file.
            if (fEDIBelegDatei == null && konvertierungsWeg.bo_DetailrechnungBeleg)
            {
                schreibeDenHeader(fEDIBelegDatei, true);
            }

            // Only document 380 gets the ALLES header, with the column line, and the Deckblatt
            // header, without it.
            if (lonBGM == 380)
            {

                schreibeDenHeader(fEDIAllesDatei, true);
                schreibeDenHeader(fEDIDeckblattDatei, false);
            }


        }

        /// <summary>
        /// Liefert den Pfad einer Ausgabedatei im EDIS-Verzeichnis; im Dateinamen unzulässige Zeichen werden ersetzt.
        /// </summary>
        private string DateiImEDISPfad(string strDateiname)
        {
            // Replaces every character the platform forbids in file names with "_", e.g. "A/B.txt"
            // becomes "A_B.txt", which matters for short dates that contain slashes.
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                strDateiname = strDateiname.Replace(c, '_');
            }
            return strPfad_EDIS + strDateiname;
        }

        private void schreibeDenHeader(StreamWriter sw_FileforHeader, bool istBelegOderAlles)
        {
            // Writes only when at least one detail option is on and the writer exists. Ad_SE and
            // Ad_IV must have been set by header NAD segments; while either is null, the property
            // access throws.
            if ((konvertierungsWeg.bo_DetailrechnungAlles || 
                 konvertierungsWeg.bo_DetailrechnungBeleg ||
                 konvertierungsWeg.bo_DetailrechnungDeckblatt) && 
                 sw_FileforHeader != null)
            {
                sw_FileforHeader.WriteLine(sUNH);
                sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
                sw_FileforHeader.WriteLine("Kundenkonto:             " + m_bkto);
                sw_FileforHeader.WriteLine(sM_renu);
                sw_FileforHeader.WriteLine(sM_Datum);
                sw_FileforHeader.WriteLine(sM_VonDate);
                sw_FileforHeader.WriteLine(sM_BisDate);
                if(sM_zDatum != null && !sM_zDatum.Equals(string.Empty)) sw_FileforHeader.WriteLine("Zahlungsart:             " + sM_zDatum + sM_ZahlungsArt);
                sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
                sw_FileforHeader.WriteLine("Absender:");
                sw_FileforHeader.WriteLine(string.Empty);
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.str_Firma + "                                                  " , 0, 50));//Absender Firma
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.str_Name + "                                                  ", 0, 50)); //          Absender Name1
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.str_Name2 + "                                                  ", 0, 50)); //         Absender Name2
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.getStrassenzeile() + "                                                  ", 0, 50)); //           Absender Strasse
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.getOrtszeile() + "                                                  ", 0, 50)); //       Absender PLZ Ort

                sw_FileforHeader.WriteLine(string.Empty);

                // A bank line needs four or more entries and prints entries 2 and 3 side by side
                // in 50-character columns.
                if (ls_Bank_SE!= null && !(ls_Bank_SE.Count < 4))
                {
                    sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_SE[2].ToString() + "                                                     ", 0, 50)
                        + VariablerSubString("BICC: " + ls_Bank_SE[3].ToString() + "                                                     ", 0, 50));      // Absender Rechnungssteller Bankverbindung_1
                }

                if (ls_Bank_SEBK != null && !(ls_Bank_SEBK.Count < 4))
                {
                    sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_SEBK[2].ToString() + "                                                     ", 0, 50)
                        + VariablerSubString("BICC: " + ls_Bank_SEBK[3].ToString() + "                                                     ", 0, 50));      // Absender Rechnungssteller Bankverbindung_2
                }
                if (m_HrffAHO != null && !m_HrffAHO.Equals(string.Empty)) { sw_FileforHeader.WriteLine("Gerichtsstand,Handelsregistereintrag: " + m_HrffAHO); }            // Absender Rechnungssteller Gerichtsstand,Handelsregistereintrag
                if (m_HrffALV != null && !m_HrffALV.Equals(string.Empty)) { sw_FileforHeader.WriteLine("Sitz der Gesellschaft: " + m_HrffALV); }                         // Absender Rechnungssteller Sitz der Gesellschaft
                // Register details are paired on one line when both exist; otherwise the one
                // present is printed alone.
                if (m_HrffXA != null && !m_HrffXA.Equals(string.Empty) && m_HrffAHL != null && !m_HrffAHL.Equals(string.Empty))
                {
                    sw_FileforHeader.WriteLine(VariablerSubString("WEEE-Reg.Nr.: " + m_HrffXA + "                                                     ", 0, 50) + VariablerSubString("Gläubiger-ID: " + m_HrffAHL + "                                                  ", 0, 50));
                }
                else if (m_HrffXA != null && !m_HrffXA.Equals(string.Empty)) { sw_FileforHeader.WriteLine("WEEE-Reg.Nr.: " + m_HrffXA); }
                else if (m_HrffAHL != null && !m_HrffAHL.Equals(string.Empty)) { sw_FileforHeader.WriteLine("Gläubiger-ID: " + m_HrffAHL); }

                if (m_HrffFC != null && !m_HrffFC.Equals(string.Empty) && m_HrffVA != null && !m_HrffVA.Equals(string.Empty))
                {
                    sw_FileforHeader.WriteLine(VariablerSubString("Steuernummer: " + m_HrffFC + "                                                     ", 0, 50) + VariablerSubString("Umsatzsteuer ID: " + m_HrffVA + "                                                     ", 0, 50));
                }
                else if (m_HrffFC != null && !m_HrffFC.Equals(string.Empty)) { sw_FileforHeader.WriteLine("Steuernummer: " + m_HrffFC); }
                else if (m_HrffVA != null && !m_HrffVA.Equals(string.Empty)) { sw_FileforHeader.WriteLine("Umsatzsteuer ID: " + m_HrffVA); }

                sw_FileforHeader.WriteLine("Tel.: " + sTelefon + "   Fax.: " + sFax);
                if (sInternet != null && !sInternet.Equals(string.Empty)) { sw_FileforHeader.WriteLine("Internet: " + sInternet); }
                if (sMail != null && !sMail.Equals(string.Empty)) { sw_FileforHeader.WriteLine("E-Mail: " + sMail); }
                sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
                sw_FileforHeader.WriteLine("Empfänger");
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.str_Firma + "                                                  ", 0, 50));//  Empfänger Firma
                // A name line that starts with the street, or a second name line that starts with
                // the country, is printed blank.
                if (Ad_IV.str_Name.StartsWith(Ad_IV.str_Strasse)) { sw_FileforHeader.WriteLine(string.Empty); }
                else { sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.str_Name + "                                                  ", 0, 50)); }  //       Empfänger Name1
                if (Ad_IV.str_Name2.StartsWith(Ad_IV.str_Land)) { sw_FileforHeader.WriteLine(string.Empty); }
                else { sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.str_Name2 + "                                                  ", 0, 50)); }  //      Empfänger Name2
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getStrassenzeile() + "                                                  ", 0, 50));     //       Empfänger Strasse
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getOrtszeile() + "                                                  ", 0, 50));     //      Empfänger PLZ Ort
                sw_FileforHeader.WriteLine(string.Empty);

                if (ls_Bank_IV != null && !(ls_Bank_IV.Count < 4))
                {
                    sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_IV[2].ToString() + "                                                     ", 0, 50)
                        + VariablerSubString("BICC: " + ls_Bank_IV[3].ToString() + "                                                     ", 0, 50));      // Empfänger Rechnungsempfänger Bankverbindung_1
                }
                if (ls_Bank_IVBK != null && !(ls_Bank_IVBK.Count < 4))
                {
                    sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_IVBK[2].ToString() + "                                                     ", 0, 50)
                        + VariablerSubString("BICC: " + ls_Bank_IVBK[3].ToString() + "                                                     ", 0, 50));      // Empfänger Rechnungsempfänger Bankverbindung_2
                }
                if (m_HrffAHM != null && !m_HrffAHM.Equals(string.Empty)) { sw_FileforHeader.WriteLine("Mandatsreferenz-ID: " + m_HrffAHM); }                        // Empfänger Rechnungsempfänger Mandatsreferenz
                sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
                sw_FileforHeader.WriteLine("Soweit nicht anders ausgewiesen sind alle Beträge in " + m_waehrung + " ausgewiesen. Steuersatz " + deUmsatzsteuersatzH.ToString() + " %");
                sw_FileforHeader.WriteLine("Beträge in Klammern sind nicht rechnungsrelevant sondern sind nur zur Information aufgeführt.");
                // The info-only line is printed for document 190 in BELEG and ALLES headers.
                if (lonBGM == 190 & istBelegOderAlles) { sw_FileforHeader.WriteLine("Information zur Rechnung, nicht Bestandteil der Rechnung!"); }
                sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
                if (istBelegOderAlles)
                    sw_FileforHeader.WriteLine("Art.             Menge     Beschreibung                                                            Summe  Ust.");
            }
        }

        private void H_CUX(List<string> sEdiZeile)
        {
            List<String> _liSGElement = explode(cES, sEdiZeile[1], cRI);
            // Component 1 of element 1 is the currency used in all amount lines.
            m_waehrung = _liSGElement[1];
        }

        private void H_TAX(List<string> sEdiZeile)
        {
            // A header TAX with qualifier 9 and VAT sets both rates from component 3, so positions
            // start with the header rate.
            if (sEdiZeile[1].Equals("9"))
            {
                if (sEdiZeile[2].Equals("VAT"))
                {
                    List<String> _liSGElement = explode(cES, sEdiZeile[3],true, cRI);
                    deUmsatzsteuersatzH = StringToDecimal(_liSGElement[3]);
                    deUmsatzsteuersatzD = StringToDecimal(_liSGElement[3]);
                }
            }
        }

        private void H_COM(List<string> sEdiZeile)
        {
            List<String> _liSGElement = explode(cES, sEdiZeile[1],cRI);
            // Component 0 holds the value and component 1 the type. Unknown types are ignored.
            switch (_liSGElement[1])
            {
                case "TE":
                    sTelefon = _liSGElement[0];
                    break;
                case "FX":
                    sFax = _liSGElement[0];
                    break;
                case "EM":
                    sMail = _liSGElement[0];
                    break;
                case "AH":
                    sInternet = _liSGElement[0];
                    break;
            }
        }

        private void H_FII(List<string> sEdiZeile)
        {
            // The whole segment list is kept for BI and RH.
            switch (sEdiZeile[1])
            {
                case "BI": ls_Bank_BI = sEdiZeile; break;
                case "RH": ls_Bank_RH = sEdiZeile; break;
            }
        }

        private void H_NAD(List<string> sEdiZeile)
        {
            List<String> cols = new List<string>();
            List<Object> cWerte = new List<object>();
            List<object> cType = new List<object>();
            List<String> cKeys = new List<string>();
            List<String> _listLocalAdress=new List<String>();
            Adresse tmpAdresse = new Adresse();
            
                // Six address columns, all with empty values and all used as keys. The empty
                // values go in as the third argument of UpdateDataGetId below, and the parsed
                // parts collected in cType go in as the fourth.
                cols.Add("VC_NAME");
                cWerte.Add(string.Empty); cKeys.Add("VC_NAME");
                cols.Add("VC_NAME2");
                cWerte.Add(string.Empty); cKeys.Add("VC_NAME2");
                cols.Add("VC_STRASSE");
                cWerte.Add(string.Empty); cKeys.Add("VC_STRASSE");
                cols.Add("VC_PLZ");
                cWerte.Add(string.Empty); cKeys.Add("VC_PLZ");
                cols.Add("VC_ORT");
                cWerte.Add(string.Empty); cKeys.Add("VC_ORT");
                cols.Add("CH_LAND");
                cWerte.Add(string.Empty); cKeys.Add("CH_LAND");


                // Address parts are parsed only for version 95B and only for II and IV. For other
                // parties or versions the lists stay empty and tmpAdresse stays as constructed.
                if (sVersion.Equals("95B"))
                {
                    // II: company from element 4, element 5 split at its first space, PLZ with its
                    // trailing space, and Ort after the next space; element 9 is the country.
                    // Example: "Name 12345 Town" gives Name2 "Name", PLZ "12345 " and Ort "Town".
                    if (sEdiZeile[1].Equals("II"))
                    {
                        tmpAdresse.str_Firma = sEdiZeile[4];
                        cType.Add(tmpAdresse.str_Firma);
                        tmpAdresse.str_Name2 = sEdiZeile[5].Substring(0, sEdiZeile[5].IndexOf(" "));
                        cType.Add(tmpAdresse.str_Name2);
                        cType.Add(tmpAdresse.str_Strasse);
                        string tmpStr = sEdiZeile[5].Substring(sEdiZeile[5].IndexOf(" ") + 1);
                        tmpAdresse.str_Plz = tmpStr.Substring(0, tmpStr.IndexOf(" ") + 1);
                        cType.Add(tmpAdresse.str_Plz);
                        tmpAdresse.str_Ort = tmpStr.Substring(tmpStr.IndexOf(" ", 2) + 1);
                        cType.Add(tmpAdresse.str_Ort);
                        tmpAdresse.str_Land = sEdiZeile[9];
                        cType.Add(tmpAdresse.str_Land);
                    }
                    if (sEdiZeile[1].Equals("IV"))
                    {
                        // Example: the last two parts "Main 5" and "DE 12345 Town" give street
                        // "Main", house number " 5", country "DE", PLZ " 12345" and Ort " Town".
                        _listLocalAdress = explode(cES, sEdiZeile[3], cRI);
                        int iAnzahl = _listLocalAdress.Count - 1;
                        tmpAdresse.str_Firma = _listLocalAdress[0];
                        cType.Add(tmpAdresse.str_Firma);
                        tmpAdresse.str_Name = _listLocalAdress[1];
                        tmpAdresse.str_Name2 = _listLocalAdress[2];
                        cType.Add(tmpAdresse.str_Name + ' ' + tmpAdresse.str_Name2);
                        // For IV, the second-to-last part is "Strasse Nr" and the last part is
                        // "Land PLZ Ort". The street is split at the first space, the last part at
                        // its first and second space, and a part without these spaces makes
                        // Substring throw. PLZ and Ort keep their leading space.
                        string tmpStr = _listLocalAdress[iAnzahl - 1];
                        tmpAdresse.str_Strasse = tmpStr.Substring(0, tmpStr.IndexOf(" "));
                        tmpAdresse.str_HausNr = tmpStr.Substring(tmpStr.IndexOf(" "));
                        cType.Add(tmpAdresse.str_Strasse + ' ' + tmpAdresse.str_HausNr);
                        string tmpStrH = _listLocalAdress[iAnzahl];
                        int iLeer = tmpStrH.IndexOf(" "), iLeer2 = tmpStrH.IndexOf(" ", iLeer + 1);
                        tmpAdresse.str_Land = tmpStrH.Substring(0, iLeer);
                        tmpAdresse.str_Plz = tmpStrH.Substring(iLeer, iLeer2 - iLeer);
                        cType.Add(tmpAdresse.str_Plz);
                        tmpAdresse.str_Ort = tmpStrH.Substring(iLeer2);
                        cType.Add(tmpAdresse.str_Ort);
                        cType.Add(tmpAdresse.str_Land);
                    }
                }
                
                // SE and II both fill the sender. IV also takes the customer number from element
                // 2.
                switch (sEdiZeile[1])
                {
                    case "SE":
                        ls_Adress_SE = _listLocalAdress;
                        Ad_SE = tmpAdresse;
                        lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", cols, cWerte, cType, "ID_ADRESE", cKeys.ToArray());
    
                        break;
                    case "II":
                        ls_Adress_SE = _listLocalAdress;
                        Ad_SE = tmpAdresse;
                        lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", cols, cWerte, cType, "ID_ADRESE", cKeys.ToArray());
                        break;
                    case "BY":
                        ls_Adress_BY = _listLocalAdress;
                        Ad_BY = tmpAdresse;
                        lon_Adress_BY_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", cols, cWerte, cType, "ID_ADRESE", cKeys.ToArray());
                        break;
                    case "IV":
                        ls_Adress_IV = _listLocalAdress;
                        Ad_IV = tmpAdresse;
                        lon_Adress_IV_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", cols, cWerte, cType, "ID_ADRESE", cKeys.ToArray());
                        m_kundennr = sEdiZeile[2];
                        break;
                    case "PK":
                        ls_Adress_PK = _listLocalAdress;
                        Ad_PK = tmpAdresse;
                        lon_Adress_PK_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", cols, cWerte, cType, "ID_ADRESE", cKeys.ToArray());
                        break;
                }
            
            // With bABBV, or with bELSY and an all-zero account, the customer number becomes the
            // account.
            if ((bABBV) | (bELSY & m_bkto.Equals("0000000000")))
            {
                m_bkto = m_kundennr;
            }
        }

        private void H_RFF(List<string> sEdiZeile)
        {
            List<String> _liSGElement = explode(cES, sEdiZeile[1],cRI);
            // Component 0 is the qualifier and component 1 the value. ADE sets the account and a
            // position account with " B" appended, e.g. "123" gives "123 B". IT sets both customer
            // number and account. IV sets the invoice number and its header line.
            switch (_liSGElement[0])
            {
                case "ADE":
                    m_bkto = _liSGElement[1];
                    m_fkto = m_bkto + " B";
                    break;
                case "FC":
                    m_HrffFC = _liSGElement[1];
                    break;
                case "VA":
                    m_HrffVA = _liSGElement[1];
                    break;
                case "AHO":
                    m_HrffAHO = _liSGElement[1];
                    break;
                case "ALV":
                    m_HrffALV = _liSGElement[1];
                    break;
                case "XA":
                    m_HrffXA = _liSGElement[1];
                    break;
                case "AHL":
                    m_HrffAHL = _liSGElement[1];
                    break;
                case "ACF":
                    m_HrffACF = _liSGElement[1];
                    break;
                case "AHM":
                    m_HrffAHM = _liSGElement[1];
                    break;
                case "IT":
                    m_kundennr = _liSGElement[1];
                    m_bkto = _liSGElement[1];
                    break;
                case "IV":
                    sM_renu = "Rechnung Nummer:         ";
                    m_renu = _liSGElement[1];
                    sM_renu = sM_renu + m_renu;
                    rff_RENU = _liSGElement[1];
                    break;
                case "CN":
                    m_hauptrfn = _liSGElement[1];
                    break;
                case "RB":
                    m_HrffRB = _liSGElement[1];
                    break;
                case "CR":
                    m_HrffCR = _liSGElement[1];
                    break;
                case "PT":
                    m_HrffPT = _liSGElement[1];
                    break;
            }
        }

        private void H_FTX(List<string> sEdiZeile)
        {
            // Only INV text is collected. Each component has cRI removed, is wrapped and ends with
            // a newline, and an empty line follows every segment.
            switch (sEdiZeile[1])
            {
                case "INV":
                    List<String> _liSGElement = explode(cES, sEdiZeile[3], cRI);

                    foreach (string text in _liSGElement)
                    {
                        string s = text.Replace(cRI, string.Empty);

                        // Header texts wrap at 110 characters, at the last space within them.
                        // Example: a 150-character text with a space at position 100 gives two
                        // lines of 100 and 49 characters. A part with no space in its first 110
                        // characters is cut there.
                        while (s.Length > 110)
                        {
                            string t = s.Substring(0, 110);
                            int i = t.LastIndexOf(" ");
                            if (i < 0) { s = s.Insert(110, " "); i = 110; }
                            sH_FTX += s.Substring(0, i);
                            sH_FTX += Environment.NewLine;
                            s = s.Substring(i + 1);
                        }

                        sH_FTX += s;
                        sH_FTX += Environment.NewLine;
                    }
                    sH_FTX += Environment.NewLine;
                    break;
                case "ACB":
                    break;

            }
        }

        private void H_PAI(List<string> sEdiZeile)
        {
            // Component 2 is the payment type, stored as it is and mapped to a header text. "1"
            // has a text only for version 95A, and an unknown code keeps the earlier text.
            List<String> _liSGElement = explode(cES, sEdiZeile[1], true, cRI);
            m_zahlart = _liSGElement[2];

            switch (_liSGElement[2])
            {
                case "1":
                    if (sVersion.Equals("95A")) sM_ZahlungsArt = "  direkte Zahlung";
                    break;
                case "3":
                    sM_ZahlungsArt = "  Zahlung per Lastschrift";
                    break;
                case "20":
                    sM_ZahlungsArt = "  Zusendung eines Schecks";
                    break;
                case "30":
                    sM_ZahlungsArt = "  Zahlung per Überweisung";
                    break;
                case "31":
                    sM_ZahlungsArt = "  Zahlung per Lastschrift";
                    break;
                case "77":
                    sM_ZahlungsArt = "  Zahlung per Kreditkarte";
                    break;
                case "97":
                    sM_ZahlungsArt = "  Verrechnung mit der nächsten Rechnung";
                    break;
            }
        }

        private void H_DTM(List<string> sEdiZeile)
        {
            List<String> _liSGElement = explode(cES, sEdiZeile[1],cRI);
            DateTime dDatum;
            // Only format 102 is parsed, with the same fallbacks as D_DTM. Any other format gives
            // a fixed fallback date and an error note.
            if (_liSGElement[2].Equals("102"))
            {
                int intJahr = 2000;
                try
                {
                    intJahr = int.Parse(_liSGElement[1].Substring(0, 4));
                }
                catch
                {
                    intJahr = 1990;
                }
                int intMonat = 1;
                try
                {
                    intMonat = int.Parse(_liSGElement[1].Substring(4, 2));
                }
                catch
                {
                    intMonat = 1;
                }
                int intTag = 1;
                try
                {
                    intTag = int.Parse(_liSGElement[1].Substring(6, 2));
                }
                catch
                {
                    intTag = 1;
                }
                dDatum = new DateTime(intJahr, intMonat, intTag);
            }
            else
            {
                dDatum = new DateTime(1900,1,1);
                sError = sError + "Unbekanntes DatumFormat.";
            }

            // The bRzD_MMO setting decides where year and month come from: on, from the invoice
            // date (3); off, from the period start (167, 51, 263). The period end (168, 52) fills
            // them only while they are still null.
            switch (_liSGElement[0])
            {
                case "3":
                    m_datum = dDatum;
                    sM_Datum = "Rechnungsdatum:          " + dDatum.ToShortDateString();
                    //rechnungsDatum verwenden
                    if (((bool)(GL_Config.getVCWert(enum_GLConfig.bRzD_MMO, 0))))
                    {
                        sm_RechJahr = _liSGElement[1].Substring(0, 4);
                        sm_RechMonat = _liSGElement[1].Substring(4, 2);
                    }
                    break;
                case "167":
                case "51":
                    m_vondate = dDatum;
                    if (!((bool)(GL_Config.getVCWert(enum_GLConfig.bRzD_MMO, 0))))
                    {
                        sm_RechJahr = _liSGElement[1].Substring(0, 4);
                        sm_RechMonat = _liSGElement[1].Substring(4, 2);
                    }
                    sM_VonDate = "Abrechnungszeitraum vom: " + dDatum.ToShortDateString();
                    break;
                case "168":
                case "52":
                    m_bisdate = dDatum;
                    sM_BisDate = "                    bis: " + dDatum.ToShortDateString();
                    if (sm_RechJahr == null)
                    {
                        sm_RechJahr = _liSGElement[1].Substring(0, 4);
                        sm_RechMonat = _liSGElement[1].Substring(4, 2);
                    }
                    break;
                case "194":
                    m_datum = dDatum;
                    bm_erstre = true;
                    sM_Datum = "Rechnungsdatum:          " + dDatum.ToShortDateString() + "      Erstrechnung!";
                    break;
                case "206":
                    m_datum = dDatum;
                    bm_schlussre = true;
                    sM_Datum = "Rechnungsdatum:          " + dDatum.ToShortDateString();
                    break;
                case "13":
                    m_zdatum = dDatum;
                    // The due date is put in front of sM_zDatum, and the header prints it before
                    // the payment text from H_PAI.
                    sM_zDatum = dDatum.ToShortDateString() + " " + sM_zDatum;
                    break;
                case "263":
                    m_vondate = dDatum;
                    if (!((bool)(GL_Config.getVCWert(enum_GLConfig.bRzD_MMO, 0))))
                    {
                        sm_RechJahr = _liSGElement[1].Substring(0, 4);
                        sm_RechMonat = _liSGElement[1].Substring(4, 2);
                    }
                    sM_VonDate = "Abrechnungszeitraum:     " + _liSGElement[1].Substring(0, 6);
                    break;
            }
            #region Mietzeit vom Konv. überschritten
            // Every header date is checked against the rental period from GLCode.KON_MMO. A later
            // date renames the file to .ootp, removes it from the file list and stops processing.
            if (dDatum > GLCode.KON_MMO.getZeitraum())
            {
                oLogDatei.Log("Ihre Mietzeit ist ausgelaufen!" + Environment.NewLine + " Datei Wird nicht weiter bearbeitet." + sEdiZeile[1] + " Sie wurde nach:" + sDatei_Orginal + ".ootpUmbenannt.");
                this.sDatei_Fertig_XYZFehler = this.sDatei_Orginal + ".ootp";
                this.DeleteCurrentFileFromTheFileList();
                this.bStoppen = true;
            }
            #endregion
        }

        private void H_BGM(List<string> sEdiZeile)
        {
            // Reset so the first position or R_SPEICHERN of this document fetches a new KENNUNG
            // ID.
            lon_ID_Rech = 0;
            if (sEdiZeile[1].Equals("190"))
            {
                bBeleg = true;
            }
            else
            {
                // Every code except 190 clears the account and customer fields, so a Beleg keeps
                // those of the preceding document.
                bBeleg = false;
                m_fkto = string.Empty;
                m_kundennr = string.Empty;
                m_bkto = string.Empty;
                m_feld2 = string.Empty;
                m_feld3 = string.Empty;
                m_feld4 = string.Empty;
            }
            switch (sEdiZeile[1])
            {
                case "190":
                    m_rfn = h_rfn;
                    m_fkto = sEdiZeile[2];
                    e_rufnummer = sEdiZeile[2];

                    // A number with "/" after position 0 is split into prefix and number. The
                    // account is built from the prefix padded with zeros plus the number, using a
                    // length of 12 minus the number's length, e.g. 7 for a five-digit number.
                    if (sEdiZeile[2].IndexOf("/") > 0)
                    {
                        e_vorwahl = sEdiZeile[2].Substring(0, sEdiZeile[2].IndexOf("/"));
                        e_nummer = sEdiZeile[2].Substring(sEdiZeile[2].IndexOf("/") + 1);
                        m_fkto = VariablerSubString(e_vorwahl + "00000", 0, 12 - e_nummer.Length) + e_nummer;
                    }

                    lonBGM = 190; 
                    break;
                case "380":
                    m_bkto = sEdiZeile[2];
                    m_fkto = m_bkto;
                    lonBGM = 380;
                    break;
                // 381 negates all later amounts through vorzeichen until leereSpeicher runs.
                case "381":
                    m_rfn = h_rfn;
                    if (h_rfn.Equals("EMM"))
                    {
                        m_bkto = m_renu;
                    }
                    sM_renu += "      <<SOFORTGUTSCHRIFT>>";
                    bsofortgut = true;
                    vorzeichen = -1;
                    break;
                case "326":
                    sM_renu += "      <<Sammelrechnung, Infobeleg>>";
                    break;
                case "383":
                    sM_renu += "      <<Sammelrechnungsübersicht>>";
                    break;
                case "385":
                    sM_renu += "      <<Sammelrechnung>>";
                    break;
                case "84":
                    sM_renu += "      <<Separate Pre-Notification>>";
                    break;
                // Itemised connection files are not processed here. They are renamed with the .EMO
                // suffix, taken off the file list, and stopped.
                case "130":
                    // The rename target keeps the original name without its last extension and
                    // adds .EMO.
                    oLogDatei.Log("Datei ist eine EinzelVerindungsDatei(EVN) Sie wurde nach:" + sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".EMOUmbenannt.");
                    this.sDatei_Fertig_XYZFehler = sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".EMO";
                    this.DeleteCurrentFileFromTheFileList();
                    this.bStoppen = true;
                    break;
                default:
                    sM_renu += "      ";
                    break;
            }
            // For any version except "99B" the account becomes the invoice number here, overriding
            // what 380 and 381 set above.
            if (!sVersion.Equals("99B"))
            {
                m_bkto = m_renu;
            }

            // Element 3: 9 passes. 7 marks a duplicate, which the bDuplikat_MMO_Einlesen setting
            // either reads or stops. Any other value adds a note to sError.
            if (sEdiZeile.Count > 3)
            {
                switch (sEdiZeile[3])
                {
                    case "9":
                        break;
                    case "7":
                        if ((bool)(GL_Config.getVCWert(enum_GLConfig.bDuplikat_MMO_Einlesen, 0)))
                        {
                            oLogDatei.Log("Duplikat wird Eingelesen.");
                            System.Console.WriteLine("Duplikat wird Eingelesen.");
                        }
                        else
                        {
                            oLogDatei.Log("Duplikat");
                            System.Console.WriteLine("Duplikat");
                            this.bStoppen = true;
                        }
                        sM_renu += "      <<RECHNUNGSDUBLIKAT>>";
                        break;
                    default:
                       this.sError = this.sError + "  Ursache:  Unerwarteter MessageFunctionCode" + Environment.NewLine;
                       this.sError = this.sError + "  Vorgehen: Bitte setzen Sie sich mit der Firma Brivevik in Verbindung und senden Sie uns die genannte EDIFACT Datei zu." + Environment.NewLine;
                        break;
                }
            }
        }

        private void H_UNH(List<string> sEdiZeile)
        {
            // Element 1 needs at least six characters, and an unknown prefix only adds an error
            // note. Element 2 needs at least five components: INVOIC, D and 95B are required or
            // processing stops, and ARC31 or ELMI13 in component 4 rename the file and stop.
            string tmpStr = sEdiZeile[1].Substring(0, 6);
            switch (tmpStr)
            {
                case "ELMOD2":
                    break;
                default:
                    sError = sError + " Fehler! Unbekannte Kennung " + tmpStr + " im UNH-Segment (Message Header)." + Environment.NewLine;
                    break;
            }
            List<String> _liSGElement = explode(cES, sEdiZeile[2],true, cRI);
            if (_liSGElement[0].Equals("INVOIC"))
            {
            }
            else
            {
                bStoppen = true;
                sError = sError + " Fehler! Unbekanntes Invoic " + sEdiZeile[2] + " im UNH-Segment (Message Header)." + Environment.NewLine;
            }
            if (_liSGElement[1].Equals("D"))
            {
            }
            else
            {
                bStoppen = true;
                sError = sError + " Fehler! Unbekanntes Invoic " + sEdiZeile[2] + " im UNH-Segment (Message Header)." + Environment.NewLine;
            }
            if (_liSGElement[2].Equals("95B"))
            {
                sVersion = _liSGElement[2];
            }
            else
            {
                bStoppen = true;
                sError = sError + " Fehler! Unbekanntes Invoic " + sEdiZeile[2] + " im UNH-Segment (Message Header)." + Environment.NewLine;
                sVersion = _liSGElement[2];
            }

            if (_liSGElement[4].Equals("ARC31"))
            {
                oLogDatei.Log("Datei ist eine Vodavone Festnetzrechnung Sie wurde nach:" + sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".ARCUmbenannt.");
                this.sDatei_Fertig_XYZFehler = sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".ARC";
                this.DeleteCurrentFileFromTheFileList();
                this.bStoppen = true;
            }

            if (_liSGElement[4].Equals("ELMI13"))
            {
                oLogDatei.Log("Datei ist eine Vodavone harmonisierte Version Sie wurde nach:" + sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".mdvUmbenannt.");
                this.sDatei_Fertig_XYZFehler = sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".mdv";
                this.DeleteCurrentFileFromTheFileList();
                this.bStoppen = true;
            }

            // Transfer sequence and first/last marker are only read when the UNH has element 4. A
            // sequence that is not a number makes long.Parse throw.
            if (sEdiZeile.Count > 4)
            {
                List<String> lstStrTrans = explode(cES, sEdiZeile[4], true, cRI);
               SequenceOfTransfers = lstStrTrans[0];
                if (!(lstStrTrans.Count < 2))
                {
                    FirstAndLastTransfer = lstStrTrans[1];
                }
                if (SequenceOfTransfers != null)
                {
                    UpdateCurrentFileFromTheFileList(long.Parse(SequenceOfTransfers), FirstAndLastTransfer);
                }
                oLogDatei.Log("Status bei Transfer: " + FirstAndLastTransfer + "|" + SequenceOfTransfers, enum_State_LOG.Detail);
            }

            // The text header starts with a fixed title line and today's date. A file name of 60
            // or more characters goes on its own line.
            if (sVersion.Equals("95B"))
            {
                // Aufbereitung Kopfzeilen
                sUNH = "TELIS                                                                                               " + DateTime.Now.ToShortDateString() + Environment.NewLine;
                if (this.sDatei_Orginal.Length < 60)
                {
                    sUNH = sUNH + tmpStr + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + this.sDatei_Orginal + Environment.NewLine;
                }
                else
                {
                    sUNH = sUNH + tmpStr + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + Environment.NewLine;
                    sUNH = sUNH + this.sDatei_Orginal + Environment.NewLine;
                }
                sUNH = sUNH + "--------------------------------------------------------------------------------------------------------------" + Environment.NewLine;
            }
        }

        private void H_UNB(List<string> sEdiZeile)
        {
            // Only UNOB:2 and UNOC:1 are accepted; any other identifier goes to doError. h_rfn is
            // set either way.
            if (sEdiZeile[1] != "UNOB:2"
                && sEdiZeile[1] != "UNOC:1")
            {
                doError("Falscher SYNTAX IDENTIFIER");
            }
               
            h_rfn = "MMO";
        }

        /// <summary>
        /// The file counts as complete when a UNZ closed its UNH messages.
        /// </summary>
        public Boolean isVollstaendig()
        {
            //zum Prüfen, ob alle UNH mit den UNZ in einer Datei übereinstimmen
            if ((this.iUNZ > 0 && this.iUNH >= this.iUNZ) || this.iUNH == this.iUNZ)
            {
                // Examples: 3 UNH with 1 UNZ give true, 0 with 0 give true, and 2 UNH with no UNZ
                // give false.
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
