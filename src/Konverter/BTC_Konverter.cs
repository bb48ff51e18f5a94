using System;
using System.Collections.Generic;
using System.Data.Common;
using Brivevik.TELIS.GL;
using System.IO;
using System.Windows.Forms;
using Brivevik;
using Brivevik.TELIS.DB;
using Brivevik.TELIS.DB.DP.pFB;

namespace Brivevik.TELIS.Konverter
{
    public class BTC_Konverter : Konverter
    {
        /// <summary>
        /// Master-data helper built on Comand; B_SPEICHERN uses it to turn cost centre and
        /// master-field texts into ids and to create the STAM_JJJJ key row. The single-file
        /// constructor builds it again after processing.
        /// </summary>
        private Vorbelegung Stammdaten;

        /// <summary>
        /// Database flavour flag handed to cmd_BASIS, DB_LOG_BASIS and Vorbelegung when
        /// Initaliesiere builds them.
        /// </summary>
        public bool bo_Nutze_MS_DB { get; set; }

        public int iAPPGL_SystemiSRA { get; set; }

        #region Variablen

        #region Konverter

        public string str_Konverterversion = "8.0.1.20";

        public string str_EdifactVersion = "Dokument-Version: 1.16";

        public DateTime TS_Konverterstand = new DateTime(2017, 2, 10, 12, 0, 0);

        #endregion Konverter

        #region RechnungsDatei

        /// <summary>
        /// Document name code from element 1 of BGM; B_SPEICHERN checks it for 383 and 385 before
        /// dropping a collective-invoice record.
        /// </summary>
        protected string h_bgm = string.Empty;

        /// <summary>
        /// Sender code from UNB, cut to "BT" when the sender starts with those letters and
        /// otherwise kept at five characters; H_UNH sets it to "BT" again for each message. H_BGM
        /// copies it to m_rfn, and get_ID_Rech stores it as CH_RFN.
        /// </summary>
        protected string h_rfn;

        /// <summary>
        /// "95A" when the UNH message type starts with INVOIC:D:95A, otherwise empty. Several
        /// handlers act only on "95A": IMD with format B, NAD II, the account parsing on LIN level
        /// 0, the pending flag on LIN level 2 and the title block built in H_UNH.
        /// </summary>
        protected string sVersion = string.Empty;

        /// <summary>
        /// Title block built by H_UNH; schreibeDenHeader writes it as the first line of every
        /// listing.
        /// </summary>
        protected string sUNH = string.Empty;

        /// <summary>
        /// Message reference (element 1) of the most recent UNH.
        /// </summary>
        public string sZeileUNH;

        /// <summary>
        /// Collected problem text: an unknown message type, an unknown sender code and an
        /// unexpected message function code are appended, while an ERROR line replaces the whole
        /// value.
        /// </summary>
        public string sError;

        /// <summary>
        /// When set, H_NAD copies a non-empty customer number into m_bkto after each header NAD.
        /// </summary>
        protected bool bABBV = false;

        /// <summary>
        /// Switches several rules: m_rechendate is filled when storing, DTM 263 reads bRzD_SYS
        /// instead of bRzD, the MSN rule in D_IMD_F is skipped, and H_NAD may replace m_bkto as the
        /// iBKTO_DTF setting chooses.
        /// </summary>
        protected bool bELSY = false;

        protected bool bTTDN = false;

        /// <summary>
        /// Set by BGM 381, together with the sign -1 in vorzeichen.
        /// </summary>
        protected bool bsofortgut = false;

        /// <summary>
        /// Free text from header FTX INV, already wrapped at 110 characters;
        /// schreibeInformationZurRechnung writes it into every listing's trailer and S_UNT clears
        /// it.
        /// </summary>
        protected string sH_FTX = string.Empty;

        /// <summary>
        /// Same as sH_FTX for FTX SUR, written right after it in the trailer.
        /// </summary>
        protected string sH_FTX_SUR = string.Empty;

        /// <summary>
        /// Count of UNH segments, raised in EDIZeile before any phase check; isVollstaendig
        /// compares it with iUNZ.
        /// </summary>
        public int iUNH;

        /// <summary>
        /// Count of UNZ segments, raised the same way as iUNH.
        /// </summary>
        public int iUNZ;

        /// <summary>
        /// While true, EDIZeile ignores every segment until the next UNT, which clears it.
        /// </summary>
        protected bool bIAR;

        /// <summary>
        /// Phase flags of EDIZeile. A message starts in bKopf; the first LIN switches to bDaten,
        /// UNS to bFuss and UNT back to bKopf. initKonverter and doWork set this start state.
        /// </summary>
        protected bool bKopf;

        protected bool bDaten;

        protected bool bFuss;

        /// <summary>
        /// Element 5 of UNB.
        /// </summary>
        protected string sKennung;

        /// <summary>
        /// Folder strPfad_EDIS plus the source file name up to and including its last dot, built in
        /// doWork or vorVerarbeitung.
        /// </summary>
        protected string sEDIDatei;

        #endregion RechnungsDatei

        #region BelegDatei

        #region Header

        /// <summary>
        /// Sender references from header RFF (FC, VA, AHO, ALV, XA, AHL, AHM); schreibeDenHeader
        /// prints each one only when it is not empty.
        /// </summary>
        protected string m_HrffFC = string.Empty;

        protected string m_HrffVA = string.Empty;

        protected string m_HrffAHO = string.Empty;

        protected string m_HrffALV = string.Empty;

        protected string m_HrffXA = string.Empty;

        protected string m_HrffAHL = string.Empty;

        protected string m_HrffAHM = string.Empty;

        /// <summary>
        /// Copy of the header RFF ADE value. H_NAD puts it back into m_bkto when iBKTO_DTF asks for
        /// the customer reference, and names it in the text added when another number replaces the
        /// account.
        /// </summary>
        protected string m_HrffADE_BKTO;

        protected string unh_RENU = string.Empty;

        protected string rff_RENU = string.Empty;

        /// <summary>
        /// Raw NAD SE segment; Ad_SE holds its parsed address and lon_Adress_SE_ID the
        /// DATEN_ADRESSE id that get_ID_Rech stores as SERVICEPROVIDER_ID. S_UNT resets the id to
        /// 0.
        /// </summary>
        protected List<string> ls_Adress_SE = null;

        protected Adresse Ad_SE = null;

        protected long lon_Adress_SE_ID = 0;

        /// <summary>
        /// Raw NAD BY segment and its parsed address; the id becomes VERTRAGSPARTNER_ID in
        /// RECH_JJJJ_DATEN, and Ad_BY is printed as the right-hand address column in the listing
        /// header.
        /// </summary>
        protected List<string> ls_Adress_BY = null;

        protected Adresse Ad_BY = null;

        protected long lon_Adress_BY_ID = 0;

        /// <summary>
        /// DATEN_ADRESSE id of the location address from item NAD P1, stored by B_SPEICHERN and
        /// written as STANDORT_ID when not negative.
        /// </summary>
        protected long lon_Adress_STANDORT_ID = 0;

        /// <summary>
        /// Raw NAD IV segment; Ad_IV is printed as the recipient and its id is written as
        /// ADRESSE_ID.
        /// </summary>
        protected List<string> ls_Adress_IV = null;

        protected Adresse Ad_IV = null;

        protected long lon_Adress_IV_ID = 0;

        /// <summary>
        /// Raw NAD PK segment; its id is stored as AUSKUNFTSSTELLE_ID in the call-number row built
        /// by get_ID_Rech.
        /// </summary>
        protected List<string> ls_Adress_PK = null;

        protected Adresse Ad_PK = null;

        protected long lon_Adress_PK_ID = 0;

        /// <summary>
        /// Location from item NAD P1. B_SPEICHERN stores it, schreibeDenBelegsatz prints it below
        /// the record line, and SVtD_BELEG sets it back to null after each stored record.
        /// </summary>
        protected Adresse Ad_Standort = null;

        /// <summary>
        /// Raw FII segments for the sender's bank; the header prints elements 2 and 3 as IBAN and
        /// BIC only when a list has at least four elements.
        /// </summary>
        protected List<string> ls_Bank_SE = null;
        protected List<string> ls_Bank_SEBK = null;

        /// <summary>
        /// Raw FII BI segments for the recipient's bank, printed the same way below the recipient
        /// address.
        /// </summary>
        protected List<string> ls_Bank_IV = null;
        protected List<string> ls_Bank_IVBK = null;

        /// <summary>
        /// Contact values from header COM, chosen by the qualifier in component 1 and printed in
        /// the sender block.
        /// </summary>
        protected string sTelefon;

        protected string sFax;

        protected string sMail;

        protected string sInternet;

        /// <summary>
        /// Group label printed above the item text; B_SCHREIBEN clears it after each record.
        /// </summary>
        protected string sGruppe;

        /// <summary>
        /// Two-line account block built on LIN level 0 by D_IMD_F; printed at the top of the next
        /// record and then cleared by B_SCHREIBEN, so it appears once per account.
        /// </summary>
        protected string sFKTO;

        /// <summary>
        /// Header VAT rate in percent, from header TAX 1 VAT or footer TAX 3 VAT. It is printed in
        /// the header and the totals, and the item rate is reset to it at each item MOA.
        /// </summary>
        protected decimal deUmsatzsteuersatzH;

        /// <summary>
        /// Item VAT rate in percent. D_TAX sets it from an item TAX; B_SPEICHERN computes VAT from
        /// it, EPOS_SPEICHERN stores it as UST and the listing prints it unless it is 0.01.
        /// </summary>
        protected decimal deUmsatzsteuersatzD;

        /// <summary>
        /// Rate from a footer TAX whose element 2 is "7".
        /// </summary>
        protected decimal deUmsatzsteuerDritte;

        /// <summary>
        /// Billing year and month as text (four and two characters), taken from a header DTM as
        /// bRzD chooses. They go into the invoice key and into the ECO record-limit check.
        /// </summary>
        protected string sm_RechJahr = null;

        protected string sm_RechMonat = null;

        /// <summary>
        /// Ready-made header lines for the listings, filled by H_DTM and H_PAI.
        /// </summary>
        protected string sM_Datum = null;

        protected string sM_ExchangeDate = null;

        protected string sM_VonDate = null;

        protected string sM_BisDate = null;

        protected string sM_ZahlungsArt = null;

        protected string sM_Faellig = null;

        /// <summary>
        /// Fee group number that selects the bucket in B_SPEICHERN. LIN level 1 sets it from
        /// element 3, and an item MOA with qualifier 38, 66, 25, 8 or 124 sets it to that
        /// qualifier; 8 also makes EDIZeile store the record at once. It is not reset between
        /// records.
        /// </summary>
        protected int? ie_ggruppe;

        /// <summary>
        /// Text fee group; EPOS_SPEICHERN uses its first eight characters only when ie_ggruppe is
        /// null.
        /// </summary>
        protected string se_ggruppe;

        #endregion Header

        #region RechnungsZeilen

        protected string datt = string.Empty;

        /// <summary>
        /// Account or connection number the records belong to, written as FKTO with at most 35
        /// characters. Header RFF ADE, any RFF or IMD F on LIN level 0, LIN level 0 in 95A and the
        /// MSN rule set it; a new value starts a new item file.
        /// </summary>
        protected string m_fkto = string.Empty;

        /// <summary>
        /// m_fkto of the item file currently open; B_SCHREIBEN compares the two to decide whether
        /// to start a new file.
        /// </summary>
        protected string m_fktoSchreiben = string.Empty;

        /// <summary>
        /// Customer number from header RFF IT or element 2 of NAD IV; written as KUNDENNR in
        /// RECH_JJJJ_DATEN and printed in the header.
        /// </summary>
        protected string m_kundennr = string.Empty;

        /// <summary>
        /// Booking account from header RFF ADE, possibly replaced in H_NAD; it names the listing
        /// files, becomes a STAM_BKTO row and is stored as KUNDENNR of each item.
        /// </summary>
        protected string m_bkto = string.Empty;

        /// <summary>
        /// Cost centre from item NAD DP or from a header NAD part starting with KST or
        /// KOSTENSTELLE; stored through Stammdaten when bSchreibeStammfeldKST_DTF is on.
        /// </summary>
        protected string m_KST = string.Empty;

        /// <summary>
        /// Master-field texts; each goes to its STAM_FELDn table when the matching
        /// bSchreibeStammfeldn_DTF setting is on. feld2 comes from UNB element 3 or a header NAD,
        /// feld3 and feld4 from FII BI, feld5 from NAD DP, feld7 and feld8 from NAD BY, feld9 and
        /// feld10 from NAD IV.
        /// </summary>
        protected string m_feld2 = string.Empty;

        protected string m_feld3 = string.Empty;

        protected string m_feld4 = string.Empty;

        protected string m_feld5 = string.Empty;

        protected string m_feld7 = string.Empty;

        protected string m_feld8 = string.Empty;

        protected string m_feld9 = string.Empty;

        protected string m_feld10 = string.Empty;

        protected bool bm_erstre = false;

        protected bool bm_schlussre = false;

        protected bool bm_aenderung = false;

        /// <summary>
        /// Set from the invoice date only under bELSY: Substring(2, 4) of the short date string, so
        /// its content depends on the current culture's date format.
        /// </summary>
        protected string m_rechendate = string.Empty;

        //RCH
        protected string m_rfn = string.Empty;

        /// <summary>
        /// Invoice-level amounts. FIX, VAR, EIN, FREMD, RABATT, GUTSCHRIFT and their VAT parts are
        /// summed record by record in B_SPEICHERN; NETTO, USTPFL, UST, BRUTTO, UEBERTRAG, GESAMT
        /// and MPAY come from footer MOA. R_SPEICHERN writes them and SVtD_RECHNUNG zeroes them.
        /// </summary>
        protected decimal M_Rech_MPAY = new decimal(0.00);

        /// <summary>
        /// Footer MOA 264 and 211 amounts; the totals block prints each line only when its value is
        /// not zero.
        /// </summary>
        protected decimal m_sonst = new decimal(0.00);

        protected decimal m_last = new decimal(0.00);

        protected decimal M_Rech_FIX = new decimal(0.00);

        protected decimal M_Rech_VAR = new decimal(0.00);

        protected decimal M_Rech_EIN = new decimal(0.00);

        protected decimal M_Rech_FREMD = new decimal(0.00);

        protected decimal M_Rech_RABATT = new decimal(0.00);

        protected decimal M_Rech_GUTSCHRIFT = new decimal(0.00);

        protected decimal M_Rech_NETTO = new decimal(0.00);

        protected decimal M_Rech_USTPFL = new decimal(0.00);

        protected decimal M_Rech_USTFIX = new decimal(0.00);

        protected decimal M_Rech_USTVAR = new decimal(0.00);

        protected decimal M_Rech_USTEIN = new decimal(0.00);

        protected decimal M_Rech_USTFREMD = new decimal(0.00);

        protected decimal M_Rech_USTRABATT = new decimal(0.00);

        protected decimal M_Rech_USTGUTSCHR = new decimal(0.00);

        protected decimal M_Rech_UST = new decimal(0.00);

        protected decimal M_Rech_BRUTTO = new decimal(0.00);

        protected decimal M_Rech_UEBERTRAG = new decimal(0.00);

        protected decimal M_Rech_GESAMT = new decimal(0.00);

        //BLG
        protected decimal M_B_MPAY = new decimal(0.00);

        protected decimal M_B_FIX = new decimal(0.00);

        protected decimal M_B_VAR = new decimal(0.00);

        protected decimal M_B_EIN = new decimal(0.00);

        protected decimal M_B_FREMD = new decimal(0.00);

        protected decimal M_B_RABATT = new decimal(0.00);

        protected decimal M_B_GUTSCHRIFT = new decimal(0.00);

        protected decimal M_B_NETTO = new decimal(0.00);

        protected decimal M_B_USTPFL = new decimal(0.00);

        protected decimal M_B_USTFIX = new decimal(0.00);

        protected decimal M_B_USTVAR = new decimal(0.00);

        protected decimal M_B_USTEIN = new decimal(0.00);

        protected decimal M_B_USTFREMD = new decimal(0.00);

        protected decimal M_B_USTRABATT = new decimal(0.00);

        protected decimal M_B_USTGUTSCHR = new decimal(0.00);

        protected decimal M_B_UST = new decimal(0.00);

        protected decimal M_B_BRUTTO = new decimal(0.00);

        protected decimal M_B_UEBERTRAG = new decimal(0.00);

        protected decimal M_B_GESAMT = new decimal(0.00);

        protected string M_WAEHRUNG = string.Empty;

        //BLG SUMMEN
        protected decimal M_BS_MPAY = new decimal(0.00);

        protected decimal M_BS_FIX = new decimal(0.00);

        protected decimal M_BS_VAR = new decimal(0.00);

        protected decimal M_BS_EIN = new decimal(0.00);

        protected decimal M_BS_FREMD = new decimal(0.00);

        protected decimal M_BS_RABATT = new decimal(0.00);

        protected decimal M_BS_GUTSCHRIFT = new decimal(0.00);

        protected decimal M_BS_NETTO = new decimal(0.00);

        protected decimal M_BS_USTPFL = new decimal(0.00);

        protected decimal M_BS_USTFIX = new decimal(0.00);

        protected decimal M_BS_USTVAR = new decimal(0.00);

        protected decimal M_BS_USTEIN = new decimal(0.00);

        protected decimal M_BS_USTFREMD = new decimal(0.00);

        protected decimal M_BS_USTRABATT = new decimal(0.00);

        protected decimal M_BS_USTGUTSCHR = new decimal(0.00);

        protected decimal M_BS_UST = new decimal(0.00);

        protected decimal M_BS_BRUTTO = new decimal(0.00);

        protected decimal M_BS_UEBERTRAG = new decimal(0.00);

        protected decimal M_BS_GESAMT = new decimal(0.00);

        /// <summary>
        /// Header dates: invoice date (DTM 3) and billing period (DTM 155 or 263 and DTM 156);
        /// written to RECH_JJJJ_DATEN when set.
        /// </summary>
        protected DateTime? m_datum = null;

        protected DateTime? m_vondate = null;

        protected DateTime? m_bisdate = null;

        /// <summary>
        /// Currency from header CUX, printed after every amount.
        /// </summary>
        protected string m_waehrung = string.Empty;

        /// <summary>
        /// Invoice number: the part of BGM element 2 after its last slash, overwritten by a header
        /// or item RFF IV. It is stored as RENU and names the listing files.
        /// </summary>
        protected string m_renu = string.Empty;

        protected string m_renu_bgm = string.Empty;

        /// <summary>
        /// Printed invoice number line, with a marker appended for credit notes and duplicates.
        /// </summary>
        protected string sM_renu = string.Empty;

        /// <summary>
        /// Main phone number from IMD F; used as RUFNUMMER for items without their own number and
        /// printed with each record. SVtD_BELEG clears it after each stored record.
        /// </summary>
        protected string m_hauptrfn = string.Empty;

        /// <summary>
        /// Due date from header DTM 13.
        /// </summary>
        protected DateTime? m_faellig = null;

        /// <summary>
        /// Payment means code from PAI component 2, stored as ZAHLART.
        /// </summary>
        protected string m_zahlart = string.Empty;

        /// <summary>
        /// Level of the current LIN, taken from its last element; it decides where RFF and IMD F
        /// values go (0 account, 1 connection, 3 item text).
        /// </summary>
        protected int iStufe = 0;

        //BLG
        protected bool brechnung = true;

        //Vorzeichen bei Gutschriften
        protected int vorzeichen = 1;

        /// <summary>
        /// Pending flag for a record to go through B_SPEICHERN. PRI and LIN level 3 (and level 2 in
        /// 95A) set it; LIN levels 0 to 2 and an MOA whose amount moves to the unit price clear it,
        /// as do the callers after storing at MOA 8, RFF LI and UNS. S_SCHREIBEN also uses it to
        /// request the totals block.
        /// </summary>
        protected bool bSpeichern = false;

        /// <summary>
        /// Item period; DTM qualifiers 7, 18, 155 and 194 set the start, 36, 126, 156 and 206 the
        /// end.
        /// </summary>
        protected DateTime? e_vondate = null;

        protected DateTime? e_bisdate = null;

        /// <summary>
        /// Record state flags: DTM 18 sets first and change, DTM 36 final and change, QTY 3 and 61
        /// change. They become bits of IN_RECHTYP and pick the wording of the printed dates.
        /// </summary>
        protected bool be_erstre = false;

        protected bool be_schlussre = false;

        protected bool be_aenderung = false;

        /// <summary>
        /// Article number from IMD B, printed in the Art. column and stored as ARTIKELNR.
        /// </summary>
        protected string e_fg_nr = string.Empty;

        /// <summary>
        /// Printed as the call-count line of each record and stored as VERBINDUNG.
        /// </summary>
        protected long e_verbindung = 0;

        /// <summary>
        /// Quantity from QTY component 1; text that does not parse as a whole number gives 0, which
        /// prints as blanks.
        /// </summary>
        protected long e_menge = 0;

        // CUX
        protected string e_waehrung = string.Empty;

        // MOA
        protected decimal e_epreis = new decimal(0.00);

        /// <summary>
        /// Total price from item MOA; it is the amount B_SPEICHERN adds to the chosen bucket.
        /// </summary>
        protected decimal e_gpreis = new decimal(0.00);

        // FTX
        protected string e_pf = string.Empty;

        /// <summary>
        /// Texts of the current item. Index 0 is the description printed in the first column and
        /// stored as TEXT; the rest are printed under it and go to EPOS_TEXT. LIN level 2 adds an
        /// empty entry, and IMD inserts the description in front of it.
        /// </summary>
        protected ExtendedListString ls_ZusatzText = new ExtendedListString();

        // QTY
        protected string e_meinheit = string.Empty;

        // RFF
        protected string e_rufnummer = string.Empty;

        /// <summary>
        /// Item reference from RFF; printed as Referenz and stored as REFERENZ.
        /// </summary>
        protected string e_referenz = string.Empty;

        //RNG
        protected string r_einh = string.Empty;

        protected string r_von = string.Empty;

        protected string r_bis = string.Empty;

        //PCD
        protected string r_proz = "0";

        /// <summary>
        /// Paths of the item files opened for the current message; after UNT each one is reopened
        /// to append the trailer, then the list is cleared.
        /// </summary>
        protected List<string> lsEDIBelege = new List<string>();

        /// <summary>
        /// Full listing: header with column titles, every printed record, the account lines of LIN
        /// level 0 in 95A, the totals and the trailer.
        /// </summary>
        protected StreamWriter fEDIAllesDatei = null; //StreamWriter für Datei

        /// <summary>
        /// Cover sheet: header without column titles, the totals block, the rate line and the
        /// trailer.
        /// </summary>
        protected StreamWriter fEDIDeckblattDatei = null; //StreamWriter für Datei

        /// <summary>
        /// Item file of the current account; replaced when m_fkto changes.
        /// </summary>
        protected StreamWriter fEDIBelegDatei = null;

        /// <summary>
        /// Pending flag for an item: B_SCHREIBEN prints it and EPOS_SPEICHERN stores it. PRI, every
        /// item MOA and LIN level 3 set it.
        /// </summary>
        protected bool bEpSpeichern = false;

        /// <summary>
        /// Database command, opened in Initaliesiere and closed at the end of doWork; this class's
        /// own lookups and inserts, and those of Stammdaten, go through it.
        /// </summary>
        private cmd_BASIS Comand;

        /// <summary>
        /// RECH_JJJJ_KENNUNG id of the current invoice or record, set by get_ID_Rech and 0 after
        /// each UNH.
        /// </summary>
        private long lon_ID_Rech = 0;
        /// <summary>
        /// Invoice id for which the current item file was opened.
        /// </summary>
        private long lon_ID_LetzteRech = 0;
        /// <summary>
        /// Id of the fee row inserted by R_SPEICHERN.
        /// </summary>
        private long lon_ID_Rech_GEB = 0;
        /// <summary>
        /// Ids of the EPOS rows inserted for this invoice; the last one links the extra texts.
        /// SVtD_RECHNUNG clears the list.
        /// </summary>
        private List<long> lon_ID_EPOS = new List<long>();
        /// <summary>
        /// Id of the RECH_JJJJ_EDI_RFN row for the current sender code and addresses.
        /// </summary>
        private long lon_ID_RFN = 0;
        /// <summary>
        /// STAM_BKTO id of m_bkto, or null when the account is empty so that BKTO_ID is left out of
        /// the key row.
        /// </summary>
        private long? lon_ID_BKTO = null;

        #endregion RechnungsZeilen

        #endregion BelegDatei

        #endregion Variablen

        #region Konstruktoren und Initalisieren des Konverters

        /// <summary>
        /// Only prepares paths and the database; the run itself is driven through the base class.
        /// </summary>
        public BTC_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con,
            bool bo_Nutze_MS_DB)
            : base(Con, "BTC", bo_Nutze_MS_DB, new TEL_Konverter.DB.KonvertierungsWeg())
        {
            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con, bo_Nutze_MS_DB);
        }

        /// <summary>
        /// Chooses how doWork reports completion: a message box when true, the console otherwise.
        /// </summary>
        private bool _bSichtbar = false;

        /// <summary>
        /// Processes one file immediately inside the constructor, after Initaliesiere has created
        /// the command and opened its connection.
        /// </summary>
        public BTC_Konverter(string _sDatei, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con, bool bSichtbar
            , bool bo_Nutze_MS_DB)
            : base(Con, "BTC", bo_Nutze_MS_DB, new TEL_Konverter.DB.KonvertierungsWeg())
        {
            // These values are set again by Initaliesiere, with a trailing backslash added.
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;
            _bSichtbar = bSichtbar;
            // Suffix marker for converted files, also set by initKonverter.
            str_DateiEndungKonvertiert = "K";
            // "." becomes ".\" as the input folder; the file itself is passed straight to doWork.
            Initaliesiere(".", strPfad_EDIS, strPfad_LOGS, Con, bo_Nutze_MS_DB);
            // doWork reads and converts the whole file and closes the connection before the
            // constructor returns.
            this.doWork(_sDatei);
            // Built again after doWork has closed the connection.
            Stammdaten = new Vorbelegung(Comand, bo_Nutze_MS_DB);
        }

        /// <summary>
        /// Adds a trailing backslash to each folder so file names can be appended directly, e.g.
        /// C:\EDIS becomes C:\EDIS\. Then it creates and opens the command; an error while doing so
        /// is only written to the console, so construction goes on, and Comand stays null if
        /// cmd_BASIS itself threw. The log and Stammdaten are built on Comand either way.
        /// </summary>
        protected void Initaliesiere(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con,
            bool bo_Nutze_MS_DB)
        {
            if (!strPfad_ELFE.EndsWith("\\"))
            {
                strPfad_ELFE += "\\";
            }
            if (!strPfad_EDIS.EndsWith("\\"))
            {
                strPfad_EDIS += "\\";
            }
            if (!strPfad_LOGS.EndsWith("\\"))
            {
                strPfad_LOGS += "\\";
            }
            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;
            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;
            // Search pattern for the input files.
            str_DateiEndungVorKonvertieren = "*.BTC";

            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;

            #region Datenbankverbindung

            try
            {
                Comand = new cmd_BASIS(Con, this.bo_Nutze_MS_DB);
                Comand.Connection.Open();
                // A state other than Open after Open() is turned into an exception, which the
                // catch below only prints.
                if (Comand.Connection.State != System.Data.ConnectionState.Open)
                {
                    throw new Exception("Kein Verbindung zur Datenbank.[BTC_Konverter]");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            oDB_LOG = new DB_LOG_BASIS(Comand, this.bo_Nutze_MS_DB);
            Stammdaten = new Vorbelegung(Comand, this.bo_Nutze_MS_DB);

            #endregion Datenbankverbindung
        }

        #endregion Konstruktoren und Initalisieren des Konverters

        /// <summary>
        /// Converts one file from start to end: resets the segment counters and phase flags, logs,
        /// lets the base Start handle the file, derives sEDIDatei, runs doEDIDatei, finishes
        /// through KonvertierenErfolgreichFertig, closes the connection and reports by message box
        /// or console.
        /// </summary>
        private void doWork(string _sDatei)
        {
            this.iUNH = 0;
            this.iUNZ = 0;
            this.bIAR = false;
            this.bKopf = true;
            this.bDaten = false;
            this.bFuss = false;
            oLogDatei.LeereLogZeile();
            oLogDatei.Log("Verarbeitung ELFE British Telecommunications | Datei: " + _sDatei);
            this.Start(_sDatei);
            // Takes the file name after the last backslash up to and including the dot: for
            // C:\in\abc.BTC the start is 6 and the length 9 - 5 = 4, giving "abc.". Without a
            // backslash the start is 0 and the length the dot's index plus one.
            this.sEDIDatei = strPfad_EDIS + this.sDatei.Substring(this.sDatei.LastIndexOf("\\") + 1,
                                                            this.sDatei.LastIndexOf(
                                                                ".") - this.sDatei.LastIndexOf("\\")
                                                                          );
            oLogDatei.Log("Quell-Datei: " + this.sEDIDatei);
            this.doEDIDatei();

            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für ELFE British Telecommunications am " + DateTime.Now + " Uhr " + Environment.NewLine);

            this.KonvertierenErfolgreichFertig();

            // The connection opened in Initaliesiere is closed once the file is finished.
            this.Comand.Connection.Close();
            if (this._bSichtbar)
                System.Windows.Forms.MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für ELFE British Telecommunicationsm am " + DateTime.Now + " Uhr ");
            else
                Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für ELFE British Telecommunications am " + DateTime.Now + " Uhr ");
        }

        #region Methoden der Vaterklasse Konverter

        /// <summary>
        /// Resets counters and phase flags for a new file when the base class drives the run, then
        /// lets the base finish its own setup.
        /// </summary>
        protected override void initKonverter()
        {
            this.iUNH = 0;
            this.iUNZ = 0;
            this.bIAR = false;
            this.bKopf = true;
            this.bDaten = false;
            this.bFuss = false;
            str_DateiEndungKonvertiert = "K";
            oLogDatei.LeereLogZeile();
            oLogDatei.Log("Verarbeitung ELFE British Telecommunications.");
            initKonverterBASE();
        }

        protected override void vorVerarbeitung()
        {
            // Same derivation as in doWork, but the folder comes from TELIS.strPfad_EDIS.
            this.sEDIDatei = TELIS.strPfad_EDIS + this.sDatei.Substring(this.sDatei.LastIndexOf("\\") + 1, this.sDatei.LastIndexOf(".") - this.sDatei.LastIndexOf("\\"));
            oLogDatei.Log("Quell-Datei: " + this.sEDIDatei);

            base.vorVerarbeitung();
        }

        /// <summary>
        /// Shows the settings dialog with the current paths, module name and configuration and
        /// returns its result.
        /// </summary>
        public override DialogResult KonfiguriereKonverter(string _strTitel)
        {
            Brivevik.TELIS.Dialogs.Konverter_DTF_Dialog Dialog =
                new Brivevik.TELIS.Dialogs.Konverter_DTF_Dialog(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, str_Modul,
                                            GL_Config);
            Dialog.setTitelText(_strTitel);
            Dialog.Refresh();
            return Dialog.ShowDialog();
        }

        public override void KonvertierenErfolgreichFertig()
        {
            // When records were skipped because of the ECO limit, logs the limit and the skipped
            // counts of records, invoices and items before the base finishes.
            if (bool_CountRecordsAfertECO)
            {
                oLogDatei.Log("Grenze für die Eco " + GLCode.KON_DTM.getAnzahl() + " Version überschritten. (B:" + lon_TooManyRecordsInBeleg + "|R:" + lon_TooManyRecordsInRechnung + "|EP:" + lon_TooManyRecordsInEinzelposition + ")");
            }

            base.KonvertierenErfolgreichFertig();
        }

        /// <summary>
        /// Returns true while the configured KON_DTF count is greater than the number of records
        /// already stored for the given year and month; e.g. a limit of 500 with 120 stored gives
        /// true, with 500 stored false.
        /// </summary>
        protected override bool WennECODann(string _sRechJahr, string _sRechMonat)
        {
            bool return_bool = false;

            if (GLCode.KON_DTF.getAnzahl() > this.intNumberDataInMonth(_sRechJahr, _sRechMonat, this.Comand))
            {
                return_bool = true;
            }
            else
            {
                return_bool = false;
            }
            return return_bool;
        }

        /// <summary>
        /// Delegates to the base overload with this converter's command.
        /// </summary>
        protected override long? get_ID_EDI_DATEI(string str_Datei)
        {
            return this.get_ID_EDI_DATEI(str_Datei, Comand);
        }

        /// <summary>
        /// Delegates to the base overload with this converter's command.
        /// </summary>
        protected override void DeleteCurrentFileFromTheFileList()
        {
            this.DeleteCurrentFileFromTheFileList(Comand);
        }

        protected override bool isDuplikatEinlesen()
        {
            // Reads the bDuplikat_DTF_Einlesen setting; H_BGM checks bDuplikat_BTC_Einlesen for
            // duplicates marked in BGM.
            return (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_DTF_Einlesen);
        }

        #endregion Methoden der Vaterklasse Konverter

        #region Zeilenweises abarbeiten der EDIDatei

        /// <summary>
        /// Dispatches one segment by its tag in element 0 according to the current phase. Because
        /// the phase checks run one after another in the same call, a segment that switches the
        /// phase is also offered to the next phase: the first LIN runs H_LIN and then the item LIN
        /// handling, and UNS switches to the footer without matching a footer case.
        /// </summary>
        public override void EDIZeile(List<string> sEdiZeile, long lonEdiZeile)
        {
            // An empty segment list stops the run through bStoppen.
            if (sEdiZeile.Count > 0)
            {
                // UNH, ERROR and UNZ are noted before any phase check, so they count even inside
                // skipped messages.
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
                // bIAR skips the rest of a message up to its UNT.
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

                            case "LIN":
                                // Leaving the header here lets the bDaten block below handle the
                                // same LIN in this call.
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
                                // Order matters: B_SPEICHERN sets lon_ID_Rech, which B_SCHREIBEN
                                // uses to pick the item file, and B_SCHREIBEN prints the item
                                // fields before EPOS_SPEICHERN stores them and clears them through
                                // SVtD_EPOS. D_LIN then starts the next record.
                                if (bSpeichern && brechnung)
                                {
                                    B_SPEICHERN(true);
                                }
                                //BLG Schreiben
                                B_SCHREIBEN();
                                if (bEpSpeichern && brechnung)
                                {
                                    EPOS_SPEICHERN();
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

                            case "FTX":
                                D_FTX(sEdiZeile);
                                break;

                            case "MOA":
                                // The item rate falls back to the header rate at each MOA, so only
                                // a TAX after this MOA changes the rate used when the record is
                                // stored.
                                deUmsatzsteuersatzD = deUmsatzsteuersatzH;
                                D_MOA(sEdiZeile);
                                // A discount amount (MOA 8) is stored as its own record right
                                // away.
                                if (ie_ggruppe == 8)
                                {
                                    B_SPEICHERN(true);
                                    bSpeichern = false;
                                }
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

                            case "ALC":
                                D_ALC(sEdiZeile);
                                break;

                            case "PCD":
                                D_PCD(sEdiZeile);
                                break;

                            case "RNG":
                                D_RNG(sEdiZeile);
                                break;

                            case "UNS":
                                // End of items: the last pending record is stored and printed, the
                                // item file gets its sum line, the last item is stored, and the
                                // footer phase begins.
                                if (bSpeichern && brechnung)
                                {
                                    B_SPEICHERN(true);
                                    bSpeichern = false;
                                }
                                //BLG Schreiben
                                B_SCHREIBEN();
                                schreibeBelegSummen(true, null);
                                if (bEpSpeichern && brechnung)
                                {
                                    EPOS_SPEICHERN();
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
                                // Each footer TAX first writes the totals block to the full
                                // listing and the cover sheet with the rate known before this TAX,
                                // then reads the new rate.
                                S_SCHREIBEN(false);
                                S_TAX(sEdiZeile);
                                break;

                            case "UNT":
                                // Closes the message: writes the rate line and trailers, closes
                                // all listings, stores the invoice, returns to the header phase
                                // and clears the message state in S_UNT.
                                S_SCHREIBEN(true);
                                if (brechnung)
                                {
                                    R_SPEICHERN();
                                }

                                bKopf = true;
                                bDaten = false;
                                bFuss = false;
                                S_UNT(sEdiZeile);
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
            else
            {
                bStoppen = true;
            }
        }

        #endregion Zeilenweises abarbeiten der EDIDatei

        #region Syntax UNT

        /// <summary>
        /// Clears what a message leaves behind: address ids, header free texts, invoice and record
        /// state, running sums and item state. S_SCHREIBEN(true) has already closed the writers;
        /// only the references are dropped here.
        /// </summary>
        private void S_UNT(List<string> sEdiZeile)
        {
            lon_Adress_SE_ID = 0;
            lon_Adress_BY_ID = 0;
            lon_Adress_IV_ID = 0;
            lon_Adress_PK_ID = 0;

            sH_FTX = string.Empty;
            sH_FTX_SUR = string.Empty;

            SVtD_RECHNUNG();
            SVtD_BELEG();
            SVtD_BELEG_Summen();
            SVtD_EPOS();
            fEDIBelegDatei = null;
            fEDIDeckblattDatei = null;
            fEDIAllesDatei = null;
        }

        #endregion Syntax UNT

        #region Syntax TAX

        /// <summary>
        /// Reads the rate from the fourth component of the last element. With element 1 "3" and
        /// element 2 "VAT" it replaces the header rate, parsed with decimal.Parse and so in the
        /// current culture; otherwise element 2 "7" sets the third-party rate through
        /// StringToDecimal.
        /// </summary>
        private void S_TAX(List<string> sEdiZeile)
        {
            List<string> sTAX = explode(cES, sEdiZeile[sEdiZeile.Count - 1], true, cRI);
            if (sEdiZeile[1].Equals("3"))
            {
                if (sEdiZeile[2].Equals("VAT"))
                {
                    deUmsatzsteuersatzH = decimal.Parse(sTAX[3]);
                }
            }
            else if (sEdiZeile[2].Equals("7"))
            {
                deUmsatzsteuerDritte = StringToDecimal(sTAX[3]);
            }
        }

        #endregion Syntax TAX

        #region DataBase RECHUNG, BELEG, EPOS

        /// <summary>
        /// Builds the invoice key in three steps and returns its id: a RECH_JJJJ_EDI_RFN row for
        /// sender code and SE and PK address ids, an optional STAM_BKTO row for m_bkto, and a
        /// RECH_JJJJ_KENNUNG row with type "R" or "B", account, booking account, invoice number,
        /// date and billing month. R_SPEICHERN passes "R"; B_SPEICHERN and item RFF IV pass "B".
        /// </summary>
        private long get_ID_Rech(string str_RechnungBeleg)
        {
            List<string> str_Felder = new List<string>();
            List<object> objWerte = new List<object>();

            #region RechnungsNummer

            str_Felder.Add("CH_RFN");
            objWerte.Add(h_rfn);
            str_Felder.Add("SERVICEPROVIDER_ID");
            objWerte.Add(lon_Adress_SE_ID);
            str_Felder.Add("AUSKUNFTSSTELLE_ID");
            objWerte.Add(lon_Adress_PK_ID);

            lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", str_Felder, objWerte, "ID_RFN");

            #endregion RechnungsNummer

            #region Buchungskonto

            List<string> str_Felder2 = new List<string>();
            List<object> objWerte2 = new List<object>();
            if (!m_bkto.Equals(string.Empty))
            {
                str_Felder2.Add("VC_NAME");
                objWerte2.Add(m_bkto);
                lon_ID_BKTO = Comand.UpdateDataGetId("STAM_BKTO", str_Felder2, objWerte2, "ID_BKTO");
            }
            else
            {
                lon_ID_BKTO = null;
            }

            #endregion Buchungskonto

            #region Rechnungskennung

            List<string> str_Felder3 = new List<string>();
            List<object> objWerte3 = new List<object>();

            str_Felder3.Add("CH_TYP_RB");
            objWerte3.Add(str_RechnungBeleg);
            str_Felder3.Add("RFN_ID");
            objWerte3.Add(lon_ID_RFN);
            str_Felder3.Add("FKTO");
            // FKTO is cut to 35 characters.
            objWerte3.Add(VariablerSubString(m_fkto, 0, 35));
            if (lon_ID_BKTO != null)
            {
                str_Felder3.Add("BKTO_ID");
                objWerte3.Add(lon_ID_BKTO.Value);
            }
            str_Felder3.Add("RENU");
            objWerte3.Add(m_renu);
            // An invoice date is required; without a header DTM 3 the error is logged and an
            // exception leaves this method before the key row is written.
            if (m_datum != null)
            {
                str_Felder3.Add("DA_RECHDATUM");
                objWerte3.Add(m_datum.Value.ToShortDateString());
            }
            else
            {
                doError("Kein RechnungsDatum gesetzt!");
                Console.WriteLine("Kein RechnungsDatum gesetzt!");
                throw new Exception("Kein RechnungsDatum gesetzt!");
            }
            str_Felder3.Add("CH_RECHJAHR");
            objWerte3.Add(sm_RechJahr);
            str_Felder3.Add("CH_RECHMONAT");
            objWerte3.Add(sm_RechMonat);

            lon_ID_Rech = Comand.UpdateDataGetId("RECH_JJJJ_KENNUNG", str_Felder3, objWerte3, "ID_RECH");

            // Lets the base prepare its info tables for the billing year and month.
            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat, Comand);

            // Links the key to the EDI file row once; an existing link found through getIDbyString
            // is not inserted again.
            if (lon_IDausEDI_DATEI != null)
            {
                List<string> strKeys_int = new List<string>();
                List<object> objWerte_int = new List<object>();
                strKeys_int.Add("RECH_ID");
                objWerte_int.Add(lon_ID_Rech);
                strKeys_int.Add("RECH_EDI_ID");
                objWerte_int.Add(lon_IDausEDI_DATEI);
                if (Comand.getIDbyString("RECH_JJJJ_EDI_DATEIEN", strKeys_int.ToArray(), objWerte_int.ToArray(), "RECH_ID") < 0)
                {
                    Comand.InsertData("RECH_JJJJ_EDI_DATEIEN", strKeys_int, objWerte_int);
                }
            }
            return lon_ID_Rech;

            #endregion Rechnungskennung
        }

        /// <summary>
        /// Stores the invoice at UNT: its key as type "R", the state bits in RECH_JJJJ_TYP, a new
        /// RECH_JJJJ_GEBUEHREN row with the invoice amounts and a RECH_JJJJ_DATEN row with dates,
        /// numbers and address ids. Past the ECO limit it only counts the invoice.
        /// </summary>
        private void R_SPEICHERN()
        {
            if (bool_CountRecordsAfertECO)
            {
                lon_TooManyRecordsInRechnung++;
            }
            else
            {
                if (bELSY)
                {
                    if (m_datum != null)
                    {
                        m_rechendate = m_datum.Value.ToShortDateString().Substring(2, 4);
                    }
                }

                // A collective invoice (m_rfn "383") follows the iSRA setting: Nicht_Einlesen
                // stores nothing and returns before the reset at the end, which S_UNT then does;
                // Nur_Einlesen stores the rows with all invoice amounts set to zero.
                if (m_rfn.Equals("383"))
                {
                    if (((Brivevik.TELIS.GL.enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA)) == Brivevik.TELIS.GL.enum_Konverter_Sammelrechnung.Nicht_Einlesen)
                    {
                        return;
                    }
                    else if (((Brivevik.TELIS.GL.enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA)) == Brivevik.TELIS.GL.enum_Konverter_Sammelrechnung.Nur_Einlesen)
                    {
                        e_epreis = e_gpreis;
                        e_gpreis = new decimal(0.00);
                        M_Rech_MPAY = new decimal(0.00);
                        M_Rech_FIX = new decimal(0.00);
                        M_Rech_VAR = new decimal(0.00);
                        M_Rech_EIN = new decimal(0.00);
                        M_Rech_FREMD = new decimal(0.00);
                        M_Rech_RABATT = new decimal(0.00);
                        M_Rech_GUTSCHRIFT = new decimal(0.00);
                        M_Rech_NETTO = new decimal(0.00);
                        M_Rech_USTPFL = new decimal(0.00);
                        M_Rech_USTFIX = new decimal(0.00);
                        M_Rech_USTVAR = new decimal(0.00);
                        M_Rech_USTEIN = new decimal(0.00);
                        M_Rech_USTFREMD = new decimal(0.00);
                        M_Rech_USTRABATT = new decimal(0.00);
                        M_Rech_USTGUTSCHR = new decimal(0.00);
                        M_Rech_UST = new decimal(0.00);
                        M_Rech_BRUTTO = new decimal(0.00);
                        M_Rech_UEBERTRAG = new decimal(0.00);
                        M_Rech_GESAMT = new decimal(0.00);
                    }
                }
                #region Rechnung in LOKALER_DB

                lon_ID_Rech = get_ID_Rech("R");
                enum_RECHSTATE State = enum_RECHSTATE.NULL;
                string[] StrKey2 = new string[2];
                object[] ObjWert2 = new object[2];
                StrKey2[0] = "RECH_ID";
                ObjWert2[0] = lon_ID_Rech;
                StrKey2[1] = "IN_RECHTYP";
                // IN_RECHTYP is a bit set: the invoice bit plus the first, change, final and
                // collective bits as they apply.
                State = State | enum_RECHSTATE.Rechnung;
                if (be_erstre)
                {
                    State = State | enum_RECHSTATE.Erstrechnung;
                }
                if (be_aenderung)
                {
                    State = State | enum_RECHSTATE.Aenderung;
                }
                if (be_schlussre)
                {
                    State = State | enum_RECHSTATE.Schlussrechnung;
                }
                if (m_rfn.Equals("383"))
                {
                    State = State | enum_RECHSTATE.Sammel;
                }
                ObjWert2[1] = (long)State;

                Comand.UpdateData("RECH_JJJJ_TYP", StrKey2, ObjWert2, "RECH_ID", lon_ID_Rech);

                List<string> StrKey = new List<string>();
                List<object> ObjWert = new List<object>();
                StrKey.Add("RECH_ID");
                ObjWert.Add(lon_ID_Rech);
                StrKey.Add("USTpfl");
                ObjWert.Add(M_Rech_USTPFL);
                StrKey.Add("FIX");
                ObjWert.Add(M_Rech_FIX);
                StrKey.Add("UST_FIX");
                // Only the VAT parts are rounded, to the configured number of places; e.g. 12.3456
                // with 2 places becomes 12.35.
                ObjWert.Add(Math.Round(M_Rech_USTFIX, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces)));
                StrKey.Add("VAR");
                ObjWert.Add(M_Rech_VAR);
                StrKey.Add("UST_VAR");
                ObjWert.Add(Math.Round(M_Rech_USTVAR, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces)));
                StrKey.Add("FREMD");
                ObjWert.Add(M_Rech_FREMD);
                StrKey.Add("UST_FREMD");
                ObjWert.Add(Math.Round(M_Rech_USTFREMD, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces)));
                StrKey.Add("GUTSCHRIFT");
                ObjWert.Add(M_Rech_GUTSCHRIFT);
                StrKey.Add("UST_GUTSCHRIFT");
                ObjWert.Add(Math.Round(M_Rech_USTGUTSCHR, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces)));
                StrKey.Add("RABATT");
                ObjWert.Add(M_Rech_RABATT);
                StrKey.Add("UST_RABATT");
                ObjWert.Add(Math.Round(M_Rech_USTRABATT, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces)));
                StrKey.Add("EIN");
                ObjWert.Add(M_Rech_EIN);
                StrKey.Add("UST_EIN");
                ObjWert.Add(Math.Round(M_Rech_USTEIN, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces)));
                StrKey.Add("NETTO");
                ObjWert.Add(M_Rech_NETTO);
                StrKey.Add("UST");
                ObjWert.Add(M_Rech_UST);
                StrKey.Add("BRUTTO");
                ObjWert.Add(M_Rech_BRUTTO);
                StrKey.Add("UEBERTRAG");
                ObjWert.Add(M_Rech_UEBERTRAG);
                StrKey.Add("GESAMT");
                ObjWert.Add(M_Rech_GESAMT);
                StrKey.Add("WAEHRUNG");
                ObjWert.Add(m_waehrung);

                // A new fee row is inserted here; its id is kept in lon_ID_Rech_GEB.
                lon_ID_Rech_GEB = Comand.InsertDataGetNewId("RECH_JJJJ_GEBUEHREN", StrKey, ObjWert, "ID_RECH_JJJJ_GEB");

                List<string> StrKey3 = new List<string>();
                List<object> ObjWert3 = new List<object>();
                StrKey3.Add("RECH_ID");
                ObjWert3.Add(lon_ID_Rech);
                if (!m_kundennr.Equals(string.Empty))
                {
                    StrKey3.Add("KUNDENNR");
                    ObjWert3.Add(m_kundennr);
                }
                if (m_vondate != null)
                {
                    StrKey3.Add("VONDATE");
                    ObjWert3.Add(m_vondate.Value.ToShortDateString());
                }
                if (m_bisdate != null)
                {
                    StrKey3.Add("BISDAT");
                    ObjWert3.Add(m_bisdate.Value.ToShortDateString());
                }
                if (!m_hauptrfn.Equals(string.Empty))
                {
                    StrKey3.Add("HAUPTRFN");
                    ObjWert3.Add(m_hauptrfn);
                }
                if (m_faellig != null)
                {
                    StrKey3.Add("FAELLIG");
                    ObjWert3.Add(m_faellig.Value.ToShortDateString());
                }
                if (!m_zahlart.Equals(string.Empty))
                {
                    StrKey3.Add("ZAHLART");
                    ObjWert3.Add(m_zahlart);
                }
                // Address ids are included when not negative.
                if (lon_Adress_IV_ID > -1)
                {
                    StrKey3.Add("ADRESSE_ID");
                    ObjWert3.Add(lon_Adress_IV_ID);
                }
                if (lon_Adress_BY_ID > -1)
                {
                    StrKey3.Add("VERTRAGSPARTNER_ID");
                    ObjWert3.Add(lon_Adress_BY_ID);
                }

                Comand.InsertData("RECH_JJJJ_DATEN", StrKey3, ObjWert3);

                #endregion Rechnung in LOKALER_DB
            }
            // Clears invoice and record state also when only the ECO count was raised.
            SVtD_RECHNUNG();
        }

        #endregion DataBase RECHUNG, BELEG, EPOS

        #region ENDE Datei und Zwischendateien schliessen

        /// <summary>
        /// With bEnde the message's listings are finished: the rate line and trailer go to the full
        /// listing and the cover sheet, both are closed, and every item file gets its trailer.
        /// Without bEnde the totals block is written to both.
        /// </summary>
        private void S_SCHREIBEN(bool bEnde)
        {
            if (bEnde)
            {
                schreibedasENDE(fEDIAllesDatei);
                schreibedasENDE(fEDIDeckblattDatei);

                fEDIAllesDatei.Close();
                fEDIDeckblattDatei.Close();
                fEDIAllesDatei.Dispose();
                fEDIDeckblattDatei.Dispose();
                fEDIAllesDatei = null;
                fEDIDeckblattDatei = null;
                schreibedieEnden();
            }
            else
            {
                // schreibeDenSatz clears bSpeichern after writing, so it is set again before each
                // call to get the block into both files.
                bSpeichern = true;
                schreibeDenSatz(fEDIAllesDatei, !bEnde);
                bSpeichern = true;
                schreibeDenSatz(fEDIDeckblattDatei, !bEnde);
            }
        }

        /// <summary>
        /// Closes the open item file, then reopens each file of this message in append mode to add
        /// the trailer, and empties the list for the next message.
        /// </summary>
        private void schreibedieEnden()
        {
            if (fEDIBelegDatei != null)
            {
                fEDIBelegDatei.Close();
                fEDIBelegDatei.Dispose();
                fEDIBelegDatei = null;
            }
            foreach (string strFile in lsEDIBelege)
            {
                fEDIBelegDatei = new StreamWriter(strFile, true);
                schreibeInformationZurRechnung(fEDIBelegDatei);
                fEDIBelegDatei.Close();
                fEDIBelegDatei.Dispose();
                fEDIBelegDatei = null;
            }
            lsEDIBelege.Clear();
        }

        /// <summary>
        /// With bEnde and bSpeichern set, writes the totals block (sum, VAT, gross, optional other,
        /// third-party and carry-over lines, optional debit amount and the amount due) and clears
        /// bSpeichern; with bEnde and no bSpeichern it writes only the rate line. Amounts use the
        /// current culture's currency format, padded by WaehrungsString to width 10.
        /// </summary>
        private void schreibeDenSatz(StreamWriter sw_FileforRechnungsatz, bool bEnde)
        {
            if (bEnde)
            {
                if (bSpeichern)
                {
                    bSpeichern = false;
                    sw_FileforRechnungsatz.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                    sw_FileforRechnungsatz.WriteLine("                                                       Summe der Positionsbeträge:                   " + WaehrungsString(M_Rech_USTPFL.ToString("C"), 10, " ") + " " + m_waehrung);
                    sw_FileforRechnungsatz.WriteLine("                                                       Umsatzsteuer:                                 " + WaehrungsString(M_Rech_UST.ToString("C"), 10, " ") + " " + m_waehrung);
                    sw_FileforRechnungsatz.WriteLine("                                                       Brutto:                                       " + WaehrungsString(M_Rech_BRUTTO.ToString("C"), 10, " ") + " " + m_waehrung);
                    // Optional lines appear only for non-zero amounts.
                    if (m_sonst != new decimal(0.00))
                    {
                        sw_FileforRechnungsatz.WriteLine("                                                       Andere T-Mobile Leistungen (brutto):          " + WaehrungsString(m_sonst.ToString("C"), 10, " ") + " " + m_waehrung);
                    }
                    if (M_Rech_MPAY != new decimal(0.00))
                    {
                        sw_FileforRechnungsatz.WriteLine("                                                       3rd Party Anbieter (brutto):                  " + WaehrungsString(M_Rech_MPAY.ToString("C"), 10, " ") + " " + m_waehrung);
                    }
                    if (M_Rech_UEBERTRAG != new decimal(0.00))
                    {
                        sw_FileforRechnungsatz.WriteLine("                                                       Übertrag Vormonat:                            " + WaehrungsString(M_Rech_UEBERTRAG.ToString("C"), 10, " ") + " " + m_waehrung);
                    }
                    sw_FileforRechnungsatz.WriteLine("                                                                                                   ================");
                    if (m_last != new decimal(0.00))
                    {
                        sw_FileforRechnungsatz.WriteLine("                                                       Lastschriftbetrag:                            " + WaehrungsString(m_last.ToString("C"), 10, " ") + " " + m_waehrung);
                    }
                    sw_FileforRechnungsatz.WriteLine("                                                       zu zahlender Betrag:                          " + WaehrungsString(M_Rech_GESAMT.ToString("C"), 10, " ") + " " + m_waehrung);
                    sw_FileforRechnungsatz.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                }
                else
                {
                    sw_FileforRechnungsatz.WriteLine("   Enthaltene Umsatzsteuer  " + deUmsatzsteuersatzH.ToString("C") + " %  aus     " + M_Rech_USTPFL.ToString("C") + " " + m_waehrung + ":     " + M_Rech_UST.ToString("C") + " " + m_waehrung);
                }
            }
        }

        /// <summary>
        /// Writes the sum line of the running record net total. With bo_SWErzeugen it targets the
        /// open item file and writes nothing when none is open; otherwise it writes to the given
        /// writer.
        /// </summary>
        private void schreibeBelegSummen(bool bo_SWErzeugen, StreamWriter sw_FileforRechnungsatz)
        {
            if (bo_SWErzeugen)
            {
                if (fEDIBelegDatei != null)
                {
                    fEDIBelegDatei.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                    fEDIBelegDatei.WriteLine("                                                       Summe der Positionsbeträge:                   " + WaehrungsString(M_BS_NETTO.ToString("C"), 10, " ") + " " + m_waehrung);
                }
                else
                {
                    return;
                }
            }
            else
            {
                sw_FileforRechnungsatz.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                sw_FileforRechnungsatz.WriteLine("                                                       Summe der Positionsbeträge:                   " + WaehrungsString(M_BS_NETTO.ToString("C"), 10, " ") + " " + m_waehrung);
            }
        }

        private void schreibedasENDE(StreamWriter sw_FileforRechnungsatz)
        {
            // Rate line with the invoice's taxable base and VAT, followed by the trailer.
            sw_FileforRechnungsatz.WriteLine("   Enthaltene Umsatzsteuer  " + WaehrungsString(deUmsatzsteuersatzH.ToString("C"), 7, " ") + " %  aus     " + WaehrungsString(M_Rech_USTPFL.ToString("C"), 10, " ") + " " + m_waehrung + ":     " + WaehrungsString(M_Rech_UST.ToString("C"), 10, " ") + " " + m_waehrung);
            schreibeInformationZurRechnung(sw_FileforRechnungsatz);
        }

        private void schreibeInformationZurRechnung(StreamWriter sw_FileforRechnungsatz)
        {
            // Trailer: separator, the INV and SUR texts from the header, and a closing line; used
            // for the full listing, the cover sheet and, after UNT, each item file.
            sw_FileforRechnungsatz.WriteLine("-------------------------------------------------------------------------------------------------------------------");
            sw_FileforRechnungsatz.WriteLine(sH_FTX);
            sw_FileforRechnungsatz.WriteLine(sH_FTX_SUR);
            sw_FileforRechnungsatz.WriteLine("___________________________________________________________________________________________________________________");
        }

        #endregion ENDE Datei und Zwischendateien schliessen

        #region Speicher-Variablen zurück-setzen

        /// <summary>
        /// Resets invoice- and record-level state after an invoice is stored and at UNT. The
        /// running sums, header references, addresses, bank data and VAT rates are left alone here;
        /// S_UNT clears the sums and address ids, and the rest stays until a new header sets it.
        /// </summary>
        private void SVtD_RECHNUNG()
        {
            m_fkto = string.Empty;
            m_kundennr = string.Empty;
            m_bkto = string.Empty;
            m_KST = string.Empty;
            m_feld2 = string.Empty;
            m_feld3 = string.Empty;
            m_feld4 = string.Empty;
            m_feld5 = string.Empty;
            m_feld7 = string.Empty;
            m_feld8 = string.Empty;
            m_feld9 = string.Empty;
            m_feld10 = string.Empty;
            bm_erstre = false;
            bm_schlussre = false;
            bm_aenderung = false;
            m_rechendate = string.Empty;
            m_sonst = new decimal(0.00);
            m_last = new decimal(0.00);
            M_Rech_MPAY = new decimal(0.00);
            M_Rech_FIX = new decimal(0.00);
            M_Rech_VAR = new decimal(0.00);
            M_Rech_EIN = new decimal(0.00);
            M_Rech_FREMD = new decimal(0.00);
            M_Rech_RABATT = new decimal(0.00);
            M_Rech_GUTSCHRIFT = new decimal(0.00);
            M_Rech_NETTO = new decimal(0.00);
            M_Rech_USTPFL = new decimal(0.00);
            M_Rech_USTFIX = new decimal(0.00);
            M_Rech_USTVAR = new decimal(0.00);
            M_Rech_USTEIN = new decimal(0.00);
            M_Rech_USTFREMD = new decimal(0.00);
            M_Rech_USTRABATT = new decimal(0.00);
            M_Rech_USTGUTSCHR = new decimal(0.00);
            M_Rech_UST = new decimal(0.00);
            M_Rech_BRUTTO = new decimal(0.00);
            M_Rech_UEBERTRAG = new decimal(0.00);
            M_Rech_GESAMT = new decimal(0.00);
            m_datum = null;
            m_vondate = null;
            m_bisdate = null;
            m_waehrung = string.Empty;
            m_renu = string.Empty;
            m_hauptrfn = string.Empty;
            m_faellig = null;
            m_zahlart = string.Empty;
            be_erstre = false;
            be_schlussre = false;
            be_aenderung = false;

            M_B_MPAY = new decimal(0.00);
            M_B_FIX = new decimal(0.00);
            M_B_VAR = new decimal(0.00);
            M_B_EIN = new decimal(0.00);
            M_B_FREMD = new decimal(0.00);
            M_B_RABATT = new decimal(0.00);
            M_B_GUTSCHRIFT = new decimal(0.00);
            M_B_NETTO = new decimal(0.00);
            M_B_USTPFL = new decimal(0.00);
            M_B_USTFIX = new decimal(0.00);
            M_B_USTVAR = new decimal(0.00);
            M_B_USTEIN = new decimal(0.00);
            M_B_USTFREMD = new decimal(0.00);
            M_B_USTRABATT = new decimal(0.00);
            M_B_USTGUTSCHR = new decimal(0.00);
            M_B_UST = new decimal(0.00);
            M_B_BRUTTO = new decimal(0.00);
            M_B_UEBERTRAG = new decimal(0.00);
            M_B_GESAMT = new decimal(0.00);
            M_WAEHRUNG = string.Empty;
            // Credit-note sign back to normal for the next message.
            vorzeichen = 1;
            lon_ID_EPOS.Clear();
        }

        #endregion Speicher-Variablen zurück-setzen

        #region DataBase EPOS

        /// <summary>
        /// Stores the current item as an EPOS row, with lookups for product family and fee group,
        /// then its extra texts in EPOS_TEXT. Optional columns are added only when their value is
        /// set, keeping each name paired with its value. Past the ECO limit it only counts the
        /// item; in both cases SVtD_EPOS clears the item afterwards.
        /// </summary>
        private void EPOS_SPEICHERN()
        {
            if (bool_CountRecordsAfertECO)
            {
                lon_TooManyRecordsInEinzelposition++;
            }
            else
            {
                List<string> StrKey = new List<string>();
                List<object> ObjWert = new List<object>();

                StrKey.Add("RECH_ID");
                // A lon_ID_Rech of 0 means no invoice key row has been created yet. In that case a
                // message box is shown and DBNull is written for RECH_ID, so the key and value
                // lists stay aligned.
                if (!lon_ID_Rech.Equals(0))
                {
                    ObjWert.Add(lon_ID_Rech);
                }
                else
                {
                    MessageBox.Show("EPOSRECHID");
                    ObjWert.Add(DBNull.Value);
                }
                StrKey.Add("KUNDENNR");
                // KUNDENNR takes the booking account here.
                if (!m_bkto.Equals(string.Empty))
                {
                    ObjWert.Add(m_bkto);
                }
                else
                {
                    ObjWert.Add(DBNull.Value);
                }
                if (!e_fg_nr.Equals(string.Empty))
                {
                    StrKey.Add("ARTIKELNR");
                    ObjWert.Add(e_fg_nr);
                }
                StrKey.Add("VERBINDUNG");
                ObjWert.Add(e_verbindung);
                StrKey.Add("MENGE");
                ObjWert.Add(e_menge);
                if (ls_ZusatzText.Count > 0)
                {
                    if (!ls_ZusatzText[0].Equals(string.Empty))
                    {
                        StrKey.Add("TEXT");
                        ObjWert.Add(ls_ZusatzText[0]);
                    }
                }
                StrKey.Add("EPREIS");
                ObjWert.Add(e_epreis);
                StrKey.Add("GPREIS");
                ObjWert.Add(e_gpreis);
                StrKey.Add("UST");
                ObjWert.Add(deUmsatzsteuersatzD);
                if (e_vondate != null)
                {
                    StrKey.Add("VONDATUM");
                    ObjWert.Add(e_vondate.Value.ToShortDateString());
                }
                if (e_bisdate != null)
                {
                    StrKey.Add("BISDATUM");
                    ObjWert.Add(e_bisdate.Value.ToShortDateString());
                }

                if (!e_pf.Equals(string.Empty))
                {
                    List<string> StrKey2 = new List<string>();
                    List<object> ObjWert2 = new List<object>();
                    StrKey2.Add("CH_PRODFAM_IDS");
                    ObjWert2.Add(e_pf);
                    StrKey2.Add("CH_RFN");
                    ObjWert2.Add(m_rfn);

                    long id_posiprodfam = Comand.UpdateDataGetId("EPOS_CTPF", StrKey2, ObjWert2, "ID_EPOS_CTPF");
                    if (!(id_posiprodfam < 0))
                    {
                        StrKey.Add("CH_PRODFAM_ID");
                        ObjWert.Add(id_posiprodfam);
                    }
                }
                // The fee group row is keyed by the group text and the first four characters of
                // m_rfn; ie_ggruppe takes precedence over se_ggruppe.
                if (ie_ggruppe != null || se_ggruppe != null)
                {
                    List<string> StrKey2 = new List<string>();
                    List<object> ObjWert2 = new List<object>();
                    if (ie_ggruppe != null)
                    {
                        StrKey2.Add("CH_GEBGRUPPE_IDS");
                        ObjWert2.Add(string.Format("{00}", ie_ggruppe));
                    }
                    else if (se_ggruppe != null)
                    {
                        StrKey2.Add("CH_GEBGRUPPE_IDS");
                        ObjWert2.Add(se_ggruppe.Substring(0, 8));
                        if (se_ggruppe.Length > 8)
                        {
                            StrKey2.Add("VC_NAME");
                            ObjWert2.Add(se_ggruppe);
                        }
                    }
                    StrKey2.Add("CH_RFN");
                    ObjWert2.Add(VariablerSubString(m_rfn, 0, 4));

                    long id_posigebgruppe = Comand.UpdateDataGetId("EPOS_CTGGRUPPE", StrKey2, ObjWert2, "ID_EPOS_GEBGRUPPE");
                    if (!(id_posigebgruppe < 0))
                    {
                        StrKey.Add("CH_GEBGRUPPE_ID");
                        ObjWert.Add(id_posigebgruppe);
                    }
                }
                if (m_datum != null)
                {
                    StrKey.Add("EXDATE");
                    ObjWert.Add(m_datum.Value.ToShortDateString());
                }
                if (!m_waehrung.Equals(string.Empty))
                {
                    StrKey.Add("WAEHRUNG");
                    ObjWert.Add(e_waehrung);
                }
                if (!e_meinheit.Equals(string.Empty))
                {
                    StrKey.Add("MEINHEIT");
                    ObjWert.Add(e_meinheit);
                }
                // An item without its own number gets the main number.
                if (!e_rufnummer.Equals(string.Empty) || !m_hauptrfn.Equals(string.Empty))
                {
                    StrKey.Add("RUFNUMMER");
                    if (!e_rufnummer.Equals(string.Empty))
                    {
                        ObjWert.Add(e_rufnummer);
                    }
                    else
                    {
                        ObjWert.Add(m_hauptrfn);
                    }
                }
                if (!e_referenz.Equals(string.Empty))
                {
                    StrKey.Add("REFERENZ");
                    ObjWert.Add(e_referenz);
                }
                lon_ID_EPOS.Add(Comand.InsertDataGetNewId("EPOS", StrKey, ObjWert, "ID_EPOS"));

                // Extra texts are written only when the second entry is not empty. Each later
                // entry that is neither empty nor equal to the description gets the next position
                // from 0; e.g. ["Tarif", "Note A", "", "Note B"] gives "Note A" at 0 and "Note B"
                // at 1.
                if (ls_ZusatzText.Count > 1)
                {
                    if (!ls_ZusatzText[1].Equals(string.Empty))
                    {
                        List<string> StrKey2 = new List<string>();
                        List<object> ObjWert2 = new List<object>();
                        long l_Position = 0;

                        foreach (string item in ls_ZusatzText)
                        {
                            if (item.Equals(ls_ZusatzText[0])) continue;
                            if (item.Equals(string.Empty)) continue;

                            StrKey2.Add("EPOS_ID");
                            ObjWert2.Add(lon_ID_EPOS[lon_ID_EPOS.Count - 1]);
                            StrKey2.Add("VC_TEXT");
                            ObjWert2.Add(item);
                            StrKey2.Add("IN_POSITION");
                            ObjWert2.Add(l_Position);

                            Comand.InsertData("EPOS_TEXT", StrKey2, ObjWert2);
                            l_Position++;
                            StrKey2.Clear();
                            ObjWert2.Clear();
                        }
                    }
                }

                // Only a stored item clears the pending flag.
                bEpSpeichern = false;
            }
            SVtD_EPOS();
        }

        /// <summary>
        /// Clears the item fields. e_rufnummer, e_waehrung, the item rate and the fee group stay,
        /// so a following item keeps them until they are set again.
        /// </summary>
        private void SVtD_EPOS()
        {
            e_vondate = null;
            e_bisdate = null;
            e_fg_nr = string.Empty;
            e_verbindung = 0;
            e_menge = 0;
            e_epreis = new decimal(0.00);
            e_gpreis = new decimal(0.00);
            e_pf = string.Empty;
            ls_ZusatzText.Clear();
            e_meinheit = string.Empty;
            e_referenz = string.Empty;
        }

        private void EPOS_SCHREIBEN()
        {
            if (fEDIBelegDatei == null)
            {
                schreibeDenHeader(fEDIBelegDatei, true);
            }
        }

        #endregion DataBase EPOS

        #region Rechnungsdatei MOA

        /// <summary>
        /// Footer amount by qualifier, multiplied by the credit-note sign. 77 sets gross and the
        /// amount due, 9 only the amount due, so whichever comes last wins. 125 and 124 are taken
        /// only while the field is still zero, so the first non-zero value stays; e.g. 125 with 100
        /// and then 125 with 50 keeps 100.
        /// </summary>
        private void S_MOA(List<string> sEdiZeile)
        {
            oLogDatei.Log("S:" + sEdiZeile[1], enum_State_LOG.Test);
            List<string> sMOA = explode(cES, sEdiZeile[1], cRI);
            decimal dec = StringToDecimal(sMOA[1]);
            switch (sMOA[0])
            {
                case "9":
                    M_Rech_GESAMT = (dec * vorzeichen);
                    break;

                case "77":
                    M_Rech_BRUTTO = (dec * vorzeichen);
                    M_Rech_GESAMT = (dec * vorzeichen);
                    break;

                case "79":
                    M_Rech_NETTO = (dec * vorzeichen);
                    break;

                case "125":
                    if (M_Rech_USTPFL == decimal.Zero)
                    {
                        M_Rech_USTPFL = (dec * vorzeichen);
                    }
                    break;

                case "124":
                    if (M_Rech_UST == decimal.Zero)
                    {
                        M_Rech_UST = (dec * vorzeichen);
                    }
                    break;

                case "136":
                    M_Rech_UEBERTRAG = (dec * vorzeichen);
                    break;

                case "132":
                    M_Rech_MPAY = (dec * vorzeichen);
                    break;

                case "264":
                    m_sonst = (dec * vorzeichen);
                    break;

                case "211":
                    m_last = (dec * vorzeichen);
                    break;

                default:
                    break;
            }
        }

        #endregion Rechnungsdatei MOA

        #region Rechnungsdatei RNG

        /// <summary>
        /// Range of the item: unit, lower bound and upper bound from element 2; a missing upper
        /// bound becomes "0".
        /// </summary>
        private void D_RNG(List<string> sEdiZeile)
        {
            List<string> RNG = explode(cES, sEdiZeile[2], cRI);
            r_einh = RNG[0];
            r_von = RNG[1];
            if (RNG.Count > 2)
            {
                r_bis = RNG[2];
            }
            else
            {
                r_bis = "0";
            }
        }

        #endregion Rechnungsdatei RNG

        #region Rechnungsdatei PCD

        /// <summary>
        /// Percentage from component 1, kept for the discount text of MOA 25.
        /// </summary>
        private void D_PCD(List<string> sEdiZeile)
        {
            List<string> PCD = explode(cES, sEdiZeile[1], cRI);
            r_proz = PCD[1];
        }

        #endregion Rechnungsdatei PCD

        #region Rechnungsdatei CUX

        private void D_CUX(List<string> sEdiZeile)
        {
            List<string> CUX = explode(cES, sEdiZeile[1], cRI);
            e_waehrung = CUX[1];
        }

        #endregion Rechnungsdatei CUX

        #region Rechnungsdatei COM

        private void D_COM(List<string> sEdiZeile)
        {
            List<string> COM = explode(cES, sEdiZeile[1], cRI);
            switch (COM[1])
            {
                case "FX":
                    string s = COM[1];
                    break;
                case "TE":
                    string r = COM[1];
                    break;
                case "EM":
                    string e = COM[1];
                    break;
                //AH	WWW-Adresse	        Internet Address
                case "AH":
                    string a = COM[1];
                    break;
            }
        }

        #endregion Rechnungsdatei COM

        #region Rechnungsdatei ALC

        /// <summary>
        /// Allowance or charge texts: for indicator "H", element 2 is added when element 3 is "4",
        /// and with more than five elements the last two components of element 5 are added when not
        /// empty. Indicator "J" adds a fixed tariff-model line.
        /// </summary>
        private void D_ALC(List<string> sEdiZeile)
        {
            if (sEdiZeile[1].Equals("H"))
            {
                if (sEdiZeile[3].Equals("4"))
                {
                    ls_ZusatzText.AddWithCheck(sEdiZeile[2]);
                }
                if (sEdiZeile.Count > 5)
                {
                    List<string> group = explode(cES, sEdiZeile[5], true, cRI);
                    if (group[group.Count - 2].Length > 0)
                    {
                        ls_ZusatzText.AddWithCheck(group[group.Count - 2]);
                    }
                    if (group[group.Count - 1].Length > 0)
                    {
                        ls_ZusatzText.AddWithCheck(group[group.Count - 1]);
                    }
                }
            }
            if (sEdiZeile[1].Equals("J"))
            {
                ls_ZusatzText.AddWithCheck("Tarifmodell");
            }
        }

        #endregion Rechnungsdatei ALC

        #region Rechnungsdatei NAD

        /// <summary>
        /// Item NAD by party: DP gives the cost centre and its user, SU adds up to two text lines,
        /// P1 builds the location address. Elements are read only when the segment is long enough.
        /// </summary>
        private void D_NAD(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "DP":
                    if (sEdiZeile.Count >= 3)
                    {
                        m_KST = sEdiZeile[2];
                    }
                    // Index 4 needs at least five elements.
                    if (sEdiZeile.Count >= 5)
                    {
                        m_feld5 = sEdiZeile[4];
                        ls_ZusatzText.AddWithCheck(sEdiZeile[4]);
                    }
                    break;

                case "SU":
                    if (sEdiZeile.Count >= 3)
                    {
                        ls_ZusatzText.AddWithCheck(sEdiZeile[2]);
                    }
                    if (sEdiZeile.Count >= 4)
                    {
                        ls_ZusatzText.AddWithCheck(sEdiZeile[3]);
                    }
                    break;

                case "P1":
                    // Element 7 is not used; the country (index 9) may be left out.
                    if (sEdiZeile.Count >= 9)
                    {
                        Ad_Standort = new Adresse();
                        Ad_Standort.str_Name = sEdiZeile[4];
                        Ad_Standort.str_Strasse = sEdiZeile[5];
                        Ad_Standort.str_Ort = sEdiZeile[6];
                        Ad_Standort.str_Plz = sEdiZeile[8];
                        if (sEdiZeile.Count >= 10)
                        {
                            Ad_Standort.str_Land = sEdiZeile[9];
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        #endregion Rechnungsdatei NAD

        #region Rechnungsdatei TAX

        /// <summary>
        /// The item rate is the last component of the last element.
        /// </summary>
        private void D_TAX(List<string> sEdiZeile)
        {
            deUmsatzsteuersatzD = deUmsatzsteuersatzH;
            List<string> TAX = explode(cES, sEdiZeile[sEdiZeile.Count - 1], true, cRI);
            deUmsatzsteuersatzD = StringToDecimal(TAX[TAX.Count - 1]);
        }

        #endregion Rechnungsdatei TAX

        #region Rechnungsdatei RFF

        /// <summary>
        /// Item reference. On level 0 every RFF value becomes m_fkto, and on level 1 the item
        /// reference, whatever the qualifier; the qualifier then adds a text, changes the invoice
        /// number or stores the pending record.
        /// </summary>
        private void D_RFF(List<string> sEdiZeile)
        {
            List<string> RFF = explode(cES, sEdiZeile[1], cRI);
            if (iStufe == 0)
            {
                m_fkto = RFF[1];
            }
            if (iStufe == 1)
            {
                e_referenz = RFF[1];
            }
            switch (RFF[0])
            {
                // ADE is taken as booking account only for a collective invoice read with
                // Einlesen_und_Auswerten; otherwise it becomes a text line.
                case "ADE":
                    if (m_rfn.Equals("383") && ((Brivevik.TELIS.GL.enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA)).Equals(Brivevik.TELIS.GL.enum_Konverter_Sammelrechnung.Einlesen_und_Auswerten))
                    {
                        m_bkto = RFF[1];
                        e_referenz = RFF[1];
                    }
                    else
                    {
                        ls_ZusatzText.AddWithCheck("Buchungskonto (bei Sammelrechnungen): " + RFF[1]);
                    }
                    break;

                case "CT":
                    e_referenz = RFF[1];
                    break;

                case "INN":
                    ls_ZusatzText.AddWithCheck("Rufnummer nach der Umschaltung: " + RFF[1]);
                    break;

                case "INO":
                    ls_ZusatzText.AddWithCheck("Rufnummer vor der Umschaltung: " + RFF[1]);
                    break;

                case "OR":
                    ls_ZusatzText.AddWithCheck("Bestellnummer: " + RFF[1]);
                    break;

                // A new invoice number creates its key row at once, so the following records are
                // stored under it.
                case "IV":
                    ls_ZusatzText.AddWithCheck("Rechnungsnummer: " + RFF[1]);
                    m_renu = RFF[1];

                    lon_ID_Rech = get_ID_Rech("B");

                    break;

                case "AGY":
                    ls_ZusatzText.Add("Rufnummer (aus dem Referenzbeleg: " + RFF[1]);
                    break;

                case "AWE":
                    ls_ZusatzText.Add("Kundenindividuelle Referenznummer: " + RFF[1]);
                    break;

                case "CR":
                    ls_ZusatzText.Add("Kundenindividuelle Referenznummer: " + RFF[1]);
                    break;

                // A line item reference stores the pending record first.
                case "LI":
                    e_referenz = RFF[1];

                    if (bSpeichern && brechnung)
                    {
                        B_SPEICHERN(true);
                        bSpeichern = false;
                    }
                    break;
            }
        }

        #endregion Rechnungsdatei RFF

        #region Rechnungsdatei PRI

        /// <summary>
        /// Unit price from component 1; marks both a record and an item as pending.
        /// </summary>
        private void D_PRI(List<string> sEdiZeile)
        {
            List<string> PRI = explode(cES, sEdiZeile[1], cRI);
            e_epreis = StringToDecimal(PRI[1]);
            bSpeichern = true;
            bEpSpeichern = true;
        }

        #endregion Rechnungsdatei PRI

        #region Rechnungsdatei MOA

        /// <summary>
        /// Item amount by qualifier. 38 and 66 set the signed total; 25, 8 and 124 set it without
        /// the credit-note sign, and 25 and 8 also add discount texts. Each of these qualifiers
        /// becomes the fee group, and any MOA marks the item as pending.
        /// </summary>
        private void D_MOA(List<string> sEdiZeile)
        {
            oLogDatei.Log("D:" + sEdiZeile[1], enum_State_LOG.Test);
            List<string> MOA = explode(cES, sEdiZeile[1], cRI);

            decimal dec = StringToDecimal(MOA[1]);
            switch (MOA[0])
            {
                //Bemessungsgrundlage	Taxable Amount
                case "38":
                    ie_ggruppe = 38;
                    e_gpreis = (dec * vorzeichen);
                    // A third component "9" moves the amount to the unit price, sets the total to
                    // zero and cancels the pending record, so it is printed and stored as an item
                    // but not summed; e.g. qualifier 38, amount 12.50 and third component 9 give
                    // unit price 12.50 and total 0.
                    if (MOA.Count > 2)
                    {
                        if (MOA[2].Equals("9"))
                        {
                            e_epreis = e_gpreis;
                            e_gpreis = new decimal(0.00);
                            bSpeichern = false;
                        }
                    }
                    break;

                //Umsatzsteuerpflichtige Beträge insgesamt	Total Amount to Tax
                case "66":
                    ie_ggruppe = 66;
                    e_gpreis = (dec * vorzeichen);
                    if (MOA.Count > 2)
                    {
                        if (MOA[2].Equals("9"))
                        {
                            e_epreis = e_gpreis;
                            e_gpreis = new decimal(0.00);
                            bSpeichern = false;
                        }
                    }
                    break;

                case "25":
                    ie_ggruppe = 25;
                    ls_ZusatzText.AddWithCheck(" Rabatt " + r_proz + " % aus " + dec.ToString());
                    e_gpreis = dec;//Gesamtpreis, Preis der Lieferung - bezogen auf role / length / group
                    break;

                //Rabattbetrag	Allowance Amount
                case "8":
                    ie_ggruppe = 8;
                    ls_ZusatzText.AddWithCheck(" Rabattbetrag: " + dec.ToString());
                    e_gpreis = dec;//Gesamtpreis, Preis der Lieferung - bezogen auf role / length / group
                    break;

                //124	Umsatzsteuerbetrag	Duty/Tax/Fee Amount
                case "124":
                    ie_ggruppe = 124;
                    e_gpreis = dec;//Gesamtpreis, Preis der Lieferung - bezogen auf role / length / group
                    break;

                default:
                    // Qualifiers starting with T are informational: a text is added, and the
                    // amount becomes the unit price only when both prices are still zero.
                    if (MOA[0].Substring(0, 1).Equals("T"))//TP  TN TX TZ => Steuer bezogene Beträge
                    {
                        ls_ZusatzText.AddWithCheck(" Informationsbetrag");
                        if ((e_epreis == new decimal(0.00)) && (e_gpreis == new decimal(0.00)))
                        {
                            e_epreis = dec;
                        }
                    }
                    break;
            }
            bEpSpeichern = true;
        }

        #endregion Rechnungsdatei MOA

        #region Rechnungsdatei FTX

        /// <summary>
        /// Each component of element 4 becomes a text line of the item.
        /// </summary>
        private void D_FTX(List<string> sEdiZeile)
        {
            List<string> group = explode(cES, sEdiZeile[4], true, cRI);
            foreach (string gr in group)
            {
                ls_ZusatzText.AddWithCheck(gr);
            }
        }

        #endregion Rechnungsdatei FTX

        #region Rechnungsdatei DTM

        /// <summary>
        /// Item date, split at colons into qualifier, value and format code. The format code
        /// decides how the value is parsed: 204 and 102 read year, month and day (204 also hour,
        /// minute, second) from fixed positions, 402 and 405 build a time span, and 801, 802 and
        /// 804 read a count with a unit word. Each part that fails falls back on its own (year
        /// 1990, month and day 1, time 0). The qualifier then decides which field or text gets the
        /// result.
        /// </summary>
        private void D_DTM(List<string> sEdiZeile)
        {
            List<string> DTM = explode(":", sEdiZeile[1]);
            int jahr = 2000;
            int monat = 1;
            int tag = 1;
            int stunde = 0;
            int minute = 0;
            int sekunde = 0;
            decimal dec = 0;
            string str = string.Empty;
            TimeSpan time = new TimeSpan();

            DateTime d = new DateTime(jahr, monat, tag);
            // With fewer than three components the segment is ignored.
            if (!(DTM.Count < 3))
            {
                switch (DTM[2])
                {
                    //	807	Zeitanzahl bis zur Fälligkeit
                    case "807 ":
                        dec = decimal.Parse(DTM[1]);
                        break;
                    //	204	Datum und Zeit
                    case "204":
                        try
                        {
                            jahr = int.Parse(DTM[1].Substring(0, 4));
                        }
                        catch
                        {
                            jahr = 1990;
                        }
                        try
                        {
                            monat = int.Parse(DTM[1].Substring(4, 2));
                        }
                        catch
                        {
                            monat = 1;
                        }
                        try
                        {
                            tag = int.Parse(DTM[1].Substring(6, 2));
                        }
                        catch
                        {
                            tag = 1;
                        }
                        try
                        {
                            stunde = int.Parse(DTM[1].Substring(8, 2));
                        }
                        catch
                        {
                            stunde = 0;
                        }
                        try
                        {
                            minute = int.Parse(DTM[1].Substring(10, 2));
                        }
                        catch
                        {
                            minute = 0;
                        }
                        try
                        {
                            sekunde = int.Parse(DTM[1].Substring(12, 2));
                        }
                        catch
                        {
                            sekunde = 0;
                        }
                        d = new DateTime(jahr, monat, tag, stunde, minute, sekunde);
                        break;
                    //	102	Datum
                    case "102":
                        try
                        {
                            jahr = int.Parse(DTM[1].Substring(0, 4));
                        }
                        catch
                        {
                            jahr = 1990;
                        }
                        try
                        {
                            monat = int.Parse(DTM[1].Substring(4, 2));
                        }
                        catch
                        {
                            monat = 1;
                        }
                        try
                        {
                            tag = int.Parse(DTM[1].Substring(6, 2));
                        }
                        catch
                        {
                            tag = 1;
                        }
                        d = new DateTime(jahr, monat, tag);
                        break;
                    //402	Zeitspanne	hh[mm[ss]]
                    case "402":
                        // 402 reads hhmmss; a shorter value such as "0130" gives 1 hour and 30
                        // minutes with seconds 0, because the missing part throws and falls back.
                        try
                        {
                            stunde = int.Parse(DTM[1].Substring(0, 2));
                        }
                        catch
                        {
                            stunde = 0;
                        }
                        try
                        {
                            minute = int.Parse(DTM[1].Substring(2, 2));
                        }
                        catch
                        {
                            minute = 0;
                        }
                        try
                        {
                            sekunde = int.Parse(DTM[1].Substring(4, 2));
                        }
                        catch
                        {
                            sekunde = 0;
                        }
                        time = new TimeSpan(stunde, minute, sekunde);
                        break;
                    //405	Zeitpunkt
                    case "405":
                        // 405 reads minutes from the first four digits and seconds from the next
                        // two; e.g. "012530" gives 125 minutes and 30 seconds, a span of 2:05:30.
                        try
                        {
                            minute = int.Parse(DTM[1].Substring(0, 4));
                        }
                        catch
                        {
                            minute = 0;
                        }
                        try
                        {
                            sekunde = int.Parse(DTM[1].Substring(4, 2));
                        }
                        catch
                        {
                            sekunde = 0;
                        }
                        time = new TimeSpan(stunde, minute, sekunde);
                        break;
                    //801	Jahre
                    case "801":
                        dec = decimal.Parse(DTM[1]);
                        str = "Jahr(e)";
                        break;
                    //802	Monate
                    case "802":
                        dec = decimal.Parse(DTM[1]);
                        str = "Monat(e)";
                        break;
                    //804	Tage
                    case "804":
                        dec = decimal.Parse(DTM[1]);
                        str = "Tag(e)";
                        break;
                }
                // Start qualifiers fill e_vondate and end qualifiers e_bisdate; 18 and 36 also
                // mark a first or final record as a change, and the others only add text lines.
                switch (DTM[0])
                {
                    #region Beleg-DTM

                    // 7 = Berechnungsdatum vom
                    case "7":
                        e_vondate = d;
                        break;

                    // 18 Anfangsdatum	Commencement Date
                    case "18":
                        e_vondate = d;
                        be_erstre = true;
                        be_aenderung = true;
                        break;

                    // 36 Enddatum	Expiration Date
                    case "36":
                        e_bisdate = d;
                        be_schlussre = true;
                        be_aenderung = true;
                        break;

                    // 92 Vertragsbeginn
                    case "92":
                        ls_ZusatzText.AddWithCheck("Vertragsbeginn: " + d.ToShortDateString());
                        break;

                    //93 Aktuelles Ende Mindestvertragslaufzeit
                    case "93":
                        ls_ZusatzText.AddWithCheck("Aktuelles Ende Mindestvertragslaufzeit: " + d.ToShortDateString());
                        break;

                    //126 Vertragsabschluss
                    case "126":
                        ls_ZusatzText.AddWithCheck("Vertragsabschluss: " + d.ToShortDateString());
                        e_bisdate = d;
                        break;

                    // 155 Von Datum
                    case "155":
                        e_vondate = d;
                        break;

                    // 156 Bis Datum
                    case "156":
                        e_bisdate = d;
                        break;

                    // 163 Startzeit
                    case "163":
                        ls_ZusatzText.AddWithCheck("Startzeit: " + d.ToShortDateString());
                        break;

                    // 164 Endzeit
                    case "164":
                        ls_ZusatzText.AddWithCheck("Endzeit: " + d.ToShortDateString());
                        break;

                    //	173	Bis-Datum
                    case "173":
                        ls_ZusatzText.AddWithCheck("Termine bis " + d.ToShortDateString());
                        break;

                    // 194 Von Datum	Period Start
                    case "194":
                        e_vondate = d;
                        break;

                    // 206 Bis Datum	Period End
                    case "206":
                        e_bisdate = d;
                        break;

                    // 326 Tarifzeit
                    case "326":
                        ls_ZusatzText.AddWithCheck("Tarifzeit: " + DTM[1]);
                        break;

                    // 559 Kündigungsfrist
                    case "559":
                        ls_ZusatzText.AddWithCheck("Kündigungsfrist: " + d.ToShortDateString());
                        break;

                    // 667 Kündigungsfrist
                    case "667":
                        // Uses the count and unit word from formats 801, 802 or 804.
                        ls_ZusatzText.AddWithCheck("Kündigungsfrist in " + str + ": " + dec.ToString());
                        break;

                    // 699 Vertragsabnahme
                    case "699":
                        ls_ZusatzText.AddWithCheck("Vertragsabnahme: " + d.ToShortDateString());
                        break;

                    #endregion Beleg-DTM
                }
            }
        }

        #endregion Rechnungsdatei DTM

        #region Rechnungsdatei QTY

        /// <summary>
        /// 3 and 61 mark the record as a change. The quantity must parse as a whole number: "12"
        /// gives 12, while "12.5" throws and gives 0.
        /// </summary>
        private void D_QTY(List<string> sEdiZeile)
        {
            List<string> QTY = explode(cES, sEdiZeile[1], cRI);

            switch (QTY[0])
            {
                case "3":
                    be_aenderung = true;
                    break;

                case "61":
                    be_aenderung = true;
                    break;

                case "107":
                    break;

                case "47":
                    break;
            }
            try
            {
                e_menge = long.Parse(QTY[1]);
            }
            catch
            {
                e_menge = 0;
            }
        }

        #endregion Rechnungsdatei QTY

        #region Rechnungsdatei IMD

        /// <summary>
        /// Item description: format F always, format B only for version 95A.
        /// </summary>
        private void D_IMD(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "F":
                    D_IMD_F(sEdiZeile);
                    break;

                case "B":
                    if (sVersion.Equals("95A"))
                    {
                        D_IMD_B(sEdiZeile);
                    }
                    break;
            }
        }

        #endregion Rechnungsdatei IMD

        #region Rechnungsdatei IMD_F

        /// <summary>
        /// Reads the description element. Codes z88, Z88 and F88 give the main number from
        /// component 3; then the LIN level decides: level 0 sets the account and its printed block
        /// (component 4 as main number), level 1 the connection number, level 3 the item
        /// description.
        /// </summary>
        private void D_IMD_F(List<string> sEdiZeile)
        {
            List<string> IMD = explode(cES, sEdiZeile[3], cRI);
            switch (IMD[0])
            {
                case "z88":
                    m_hauptrfn = IMD[3];
                    break;

                case "Z88":
                    m_hauptrfn = IMD[3];
                    break;

                case "F88":
                    m_hauptrfn = IMD[3];
                    break;
            }

            if (iStufe == 0)
            {
                m_fkto = IMD[3];
                sFKTO = "-  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  - " + Environment.NewLine;
                sFKTO += "Verrechnungsnummer : " + m_fkto;
                if (IMD.Count > 4)
                {
                    m_hauptrfn = IMD[4];
                }
            }
            if (iStufe == 1)
            {
                if (!(IMD.Count < 5))
                {
                    e_rufnummer = IMD[4];
                }
                else
                {
                    e_rufnummer = IMD[3];
                }
                // With bMSN on and outside bELSY, a level-1 number of 10 to 12 characters also
                // becomes the account, so the item files split per number.
                if (((bool)GL_Config.getVCWert(enum_GLConfig.bMSN)) && IMD[3].Length > 9  && IMD[3].Length < 13 && !bELSY)
                {
                    m_fkto = IMD[3];
                }
            }
            if (iStufe == 3)
            {
                string str = IMD[3];
                // Exactly five components add component 4 after component 3, joined by the
                // component separator.
                if (IMD.Count == 5)
                {
                    str += cES + IMD[4];
                }
                // Puts the text in front of the empty placeholder from LIN level 2, which moves to
                // index 1; without a placeholder the text is added at the end.
                if (ls_ZusatzText.Count > 0 && ls_ZusatzText[0].Equals(string.Empty))
                {
                    ls_ZusatzText.Insert(0, str);
                }
                else
                {
                    ls_ZusatzText.AddWithCheck(str);
                }
            }
        }

        #endregion Rechnungsdatei IMD_F

        #region Rechnungsdatei IMD_B

        /// <summary>
        /// Article number from component 0 and description from component 3, placed in front of an
        /// empty placeholder as in D_IMD_F.
        /// </summary>
        private void D_IMD_B(List<string> sEdiZeile)
        {
            List<string> IMD = explode(cES, sEdiZeile[3]);
            e_fg_nr = IMD[0];
            if (ls_ZusatzText.Count > 0 && ls_ZusatzText[0].Equals(string.Empty))
            {
                ls_ZusatzText.Insert(0, IMD[3]);
            }
            else
            {
                ls_ZusatzText.AddWithCheck(IMD[3]);
            }
        }

        #endregion Rechnungsdatei IMD_B

        #region Rechnungsdatei LIN

        /// <summary>
        /// Starts a record at the level given by the last element. Level 0 (account) writes the
        /// pending sum line to the item file and, in 95A, takes the account from element 3; level 1
        /// (connection) takes the fee group from element 3; level 2 adds the empty description
        /// placeholder; level 3 marks record and item as pending.
        /// </summary>
        private void D_LIN(List<string> sEdiZeile)
        {
            string sM_LIN = sEdiZeile[1];
            iStufe = int.Parse(sEdiZeile[sEdiZeile.Count - 1]);

            switch (iStufe)
            {
                case 0:
                    schreibeBelegSummen(true, null);
                    e_rufnummer = string.Empty;
                    bSpeichern = false;
                    if (sVersion.Equals("95A"))
                    {
                        // The account is element 3 up to its first colon, then cut before a slash
                        // or backslash; e.g. "12345/6:X" gives "12345".
                        m_fkto = sEdiZeile[3].Substring(0, sEdiZeile[3].IndexOf(":"));
                        if (m_fkto.Contains("/"))
                        {
                            m_fkto = m_fkto.Substring(0, m_fkto.IndexOf("/"));
                        }
                        if (m_fkto.Contains("\\"))
                        {
                            m_fkto = m_fkto.Substring(0, m_fkto.IndexOf("\\"));
                        }
                        fEDIAllesDatei.WriteLine("-  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  - ");
                        fEDIAllesDatei.WriteLine("Fernmeldekonto-Nr.:  " + m_fkto);
                    }
                    if (m_rfn.Equals("EMM"))
                    {
                        // For m_rfn "EMM" the whole element 3 plus " B" becomes the account.
                        m_fkto = sEdiZeile[3] + " B";
                    }
                    break;

                case 1:
                    e_rufnummer = string.Empty;
                    bSpeichern = false;
                    // The fee group is the number before the first component separator of element
                    // 3.
                    ie_ggruppe = int.Parse(sEdiZeile[3].Substring(0, sEdiZeile[3].IndexOf(cES)));
                    break;

                case 2:
                    ls_ZusatzText.Add(string.Empty);
                    bSpeichern = false;
                    if (sVersion.Equals("95A"))
                    {
                        bSpeichern = true;
                    }
                    break;

                case 3:
                    bSpeichern = true;
                    bEpSpeichern = true;
                    break;

                default:
                    break;
            }
        }

        #endregion Rechnungsdatei LIN

        #region Rechnungsdatei Belege schreiben

        /// <summary>
        /// Stores one record. Within the ECO limit it writes the key as type "B" with its state
        /// bits, sorts e_gpreis into a bucket of the invoice and record totals, adds the record to
        /// the running sums and writes them into the single fee row of this invoice id, plus the
        /// data row, location and master fields. Past the limit it only sets the flag and counts.
        /// </summary>
        private void B_SPEICHERN(bool bo_SpeicherInDB)
        {
            if (isRecordsInECOLimit(sm_RechJahr, sm_RechMonat))
            {
                if (bELSY)
                {
                    if (m_datum != null)
                    {
                        m_rechendate = m_datum.Value.ToShortDateString().Substring(2, 4);
                    }
                }

                // A collective invoice with iSRA Nicht_Einlesen stores nothing; for BGM 383 or 385
                // the total also moves to the unit price and both pending flags are dropped.
                if (m_rfn.Equals("383") && ((Brivevik.TELIS.GL.enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA)).Equals(Brivevik.TELIS.GL.enum_Konverter_Sammelrechnung.Nicht_Einlesen))
                {
                    if (h_bgm.Equals("383") || h_bgm.Equals("385"))
                    {
                        e_epreis = e_gpreis;
                        e_gpreis = new decimal(0.00);
                        bSpeichern = false;
                        bEpSpeichern = false;
                    }
                }
                else
                {
                    // With Nur_Einlesen the total moves to the unit price, so the record counts as
                    // zero.
                    if (m_rfn.Equals("383") && ((Brivevik.TELIS.GL.enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA)).Equals(Brivevik.TELIS.GL.enum_Konverter_Sammelrechnung.Nur_Einlesen))
                    {
                        e_epreis = e_gpreis;
                        e_gpreis = new decimal(0.00);
                    }

                    #region Rechnungs-LOKAL-DB

                    lon_ID_Rech = get_ID_Rech("B");
                    enum_RECHSTATE State = enum_RECHSTATE.NULL;
                    string[] StrKey2 = new string[2];
                    object[] ObjWert2 = new object[2];
                    StrKey2[0] = "RECH_ID";
                    ObjWert2[0] = lon_ID_Rech;
                    StrKey2[1] = "IN_RECHTYP";
                    State = State | enum_RECHSTATE.Beleg;
                    if (be_erstre)
                    {
                        State = State | enum_RECHSTATE.Erstrechnung;
                    }
                    if (be_aenderung)
                    {
                        State = State | enum_RECHSTATE.Aenderung;
                    }
                    if (be_schlussre)
                    {
                        State = State | enum_RECHSTATE.Schlussrechnung;
                    }
                    if (m_rfn.Equals("383"))
                    {
                        State = State | enum_RECHSTATE.Sammel;
                    }
                    ObjWert2[1] = (long)State;

                    Comand.UpdateData("RECH_JJJJ_TYP", StrKey2, ObjWert2, "RECH_ID", lon_ID_Rech);

                    M_B_MPAY = new decimal(0.00);
                    M_B_FIX = new decimal(0.00);
                    M_B_VAR = new decimal(0.00);
                    M_B_EIN = new decimal(0.00);
                    M_B_FREMD = new decimal(0.00);
                    M_B_RABATT = new decimal(0.00);
                    M_B_GUTSCHRIFT = new decimal(0.00);
                    M_B_NETTO = new decimal(0.00);
                    M_B_USTPFL = new decimal(0.00);
                    M_B_USTFIX = new decimal(0.00);
                    M_B_USTVAR = new decimal(0.00);
                    M_B_USTEIN = new decimal(0.00);
                    M_B_USTFREMD = new decimal(0.00);
                    M_B_USTRABATT = new decimal(0.00);
                    M_B_USTGUTSCHR = new decimal(0.00);
                    M_B_UST = new decimal(0.00);
                    M_B_BRUTTO = new decimal(0.00);
                    M_B_UEBERTRAG = new decimal(0.00);
                    M_B_GESAMT = new decimal(0.00);

                    #region STUFFE

                    // Fee groups: 27–49 fixed charges, 50–59 variable, 75 third party, 26
                    // credits, 8 discounts, and anything else, including null, one-off charges.
                    M_B_MPAY = M_Rech_MPAY;
                    if ((ie_ggruppe > 26) && (ie_ggruppe < 50))
                    {
                        M_Rech_FIX = M_Rech_FIX + e_gpreis;
                        M_B_FIX = e_gpreis;
                        // Bucket VAT is computed only when the header rate is not zero, but from
                        // the item rate.
                        if (deUmsatzsteuersatzH != decimal.Zero)
                        {
                            M_Rech_USTFIX = M_Rech_USTFIX + (e_gpreis * deUmsatzsteuersatzD / 100);
                            M_B_USTFIX = e_gpreis * deUmsatzsteuersatzD / 100;
                        }
                    }
                    else if ((ie_ggruppe > 49) && (ie_ggruppe < 60))
                    {
                        M_Rech_VAR = M_Rech_VAR + e_gpreis;
                        M_B_VAR = e_gpreis;
                        if (deUmsatzsteuersatzH != decimal.Zero)
                        {
                            M_Rech_USTVAR = M_Rech_USTVAR + (e_gpreis * deUmsatzsteuersatzD / 100);
                            M_B_USTVAR = e_gpreis * deUmsatzsteuersatzD / 100;
                        }
                    }
                    else if (ie_ggruppe.Equals(75))
                    {
                        M_Rech_FREMD = M_Rech_FREMD + e_gpreis;
                        M_B_FREMD = e_gpreis;
                        if (deUmsatzsteuersatzH != decimal.Zero)
                        {
                            M_Rech_USTFREMD = M_Rech_USTFREMD + (e_gpreis * deUmsatzsteuersatzD / 100);
                            M_B_USTFREMD = e_gpreis * deUmsatzsteuersatzD / 100;
                        }
                    }
                    else if (ie_ggruppe.Equals(26))
                    {
                        M_Rech_GUTSCHRIFT = M_Rech_GUTSCHRIFT + e_gpreis;
                        M_B_GUTSCHRIFT = e_gpreis;
                        if (deUmsatzsteuersatzH != decimal.Zero)
                        {
                            M_Rech_USTGUTSCHR = M_Rech_USTGUTSCHR + (e_gpreis * deUmsatzsteuersatzD / 100);
                            M_B_USTGUTSCHR = e_gpreis * deUmsatzsteuersatzD / 100;
                        }
                    }
                    else if (ie_ggruppe.Equals(8))
                    {
                        M_Rech_RABATT = M_Rech_RABATT + e_gpreis;
                        M_B_RABATT = e_gpreis;
                        if (deUmsatzsteuersatzH != decimal.Zero)
                        {
                            M_Rech_USTRABATT = M_Rech_USTRABATT + (e_gpreis * deUmsatzsteuersatzD / 100);
                            M_B_USTRABATT = e_gpreis * deUmsatzsteuersatzD / 100;
                        }
                    }
                    else
                    {
                        M_Rech_EIN = M_Rech_EIN + e_gpreis;
                        M_B_EIN = e_gpreis;
                        if (deUmsatzsteuersatzH != decimal.Zero)
                        {
                            M_Rech_USTEIN = M_Rech_USTEIN + (e_gpreis * deUmsatzsteuersatzD / 100);
                            M_B_USTEIN = e_gpreis * deUmsatzsteuersatzD / 100;
                        }
                    }
                    // Record totals: e.g. e_gpreis 100 in group 30 with header and item rate 19
                    // gives FIX 100 and UST_FIX 19, net 100, taxable 100, VAT 19, gross 119 and a
                    // total of 119 plus MPAY. With an item rate of 0 the taxable base and VAT stay
                    // 0.
                    M_B_NETTO = e_gpreis;
                    if (deUmsatzsteuersatzD != decimal.Zero)
                    {
                        M_B_USTPFL = e_gpreis;
                        M_B_UST = (e_gpreis) * deUmsatzsteuersatzD / 100;
                    }
                    M_B_BRUTTO = M_B_NETTO + M_B_UST;
                    M_B_GESAMT = M_B_BRUTTO + M_B_MPAY;

                    // No fee row yet for this id means this is its first record, so the running
                    // sums start from zero.
                    if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", "RECH_ID", lon_ID_Rech, "RECH_ID") == -1)
                    {
                        SVtD_BELEG_Summen();
                    }
                    #endregion STUFFE

                    if (bo_SpeicherInDB)
                    {
                        // The running sums replace the record amounts, so the fee row always holds
                        // the total so far; the rounding below uses the configured places and the
                        // default midpoint rule, e.g. 2 places turn 119.005 into 119.00.
                        M_BS_MPAY += M_B_MPAY;
                        M_BS_FIX += M_B_FIX;
                        M_BS_VAR += M_B_VAR;
                        M_BS_EIN += M_B_EIN;
                        M_BS_FREMD += M_B_FREMD;
                        M_BS_RABATT += M_B_RABATT;
                        M_BS_GUTSCHRIFT += M_B_GUTSCHRIFT;
                        M_BS_NETTO += M_B_NETTO;
                        M_BS_USTPFL += M_B_USTPFL;
                        M_BS_USTFIX += M_B_USTFIX;
                        M_BS_USTVAR += M_B_USTVAR;
                        M_BS_USTEIN += M_B_USTEIN;
                        M_BS_USTFREMD += M_B_USTFREMD;
                        M_BS_USTRABATT += M_B_USTRABATT;
                        M_BS_USTGUTSCHR += M_B_USTGUTSCHR;
                        M_BS_UST += M_B_UST;
                        M_BS_BRUTTO += M_B_BRUTTO;
                        M_BS_UEBERTRAG += M_B_UEBERTRAG;
                        M_BS_GESAMT += M_B_GESAMT;

                        M_B_MPAY = M_BS_MPAY;
                        M_B_FIX = M_BS_FIX;
                        M_B_VAR = M_BS_VAR;
                        M_B_EIN = M_BS_EIN;
                        M_B_FREMD = M_BS_FREMD;
                        M_B_RABATT = M_BS_RABATT;
                        M_B_GUTSCHRIFT = M_BS_GUTSCHRIFT;
                        M_B_NETTO = M_BS_NETTO;
                        M_B_USTPFL = M_BS_USTPFL;
                        M_B_USTFIX = M_BS_USTFIX;
                        M_B_USTVAR = M_BS_USTVAR;
                        M_B_USTEIN = M_BS_USTEIN;
                        M_B_USTFREMD = M_BS_USTFREMD;
                        M_B_USTRABATT = M_BS_USTRABATT;
                        M_B_USTGUTSCHR = M_BS_USTGUTSCHR;
                        M_B_UST = M_BS_UST;
                        M_B_BRUTTO = M_BS_BRUTTO;
                        M_B_UEBERTRAG = M_BS_UEBERTRAG;
                        M_B_GESAMT = M_BS_GESAMT;

                        M_B_MPAY = Math.Round(M_B_MPAY, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                        M_B_FIX = Math.Round(M_B_FIX, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                        M_B_VAR = Math.Round(M_B_VAR, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                        M_B_EIN = Math.Round(M_B_EIN, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                        M_B_FREMD = Math.Round(M_B_FREMD, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                        M_B_RABATT = Math.Round(M_B_RABATT, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                        M_B_GUTSCHRIFT = Math.Round(M_B_GUTSCHRIFT, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                        M_B_NETTO = Math.Round(M_B_NETTO, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                        M_B_USTPFL = Math.Round(M_B_USTPFL, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                        M_B_UST = Math.Round(M_B_UST, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                        M_B_BRUTTO = Math.Round(M_B_BRUTTO, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                        M_B_UEBERTRAG = Math.Round(M_B_UEBERTRAG, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                        M_B_GESAMT = Math.Round(M_B_GESAMT, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));

                        List<string> StrKey = new List<string>();
                        List<object> ObjWert = new List<object>();
                        StrKey.Add("RECH_ID");
                        ObjWert.Add(lon_ID_Rech);
                        StrKey.Add("MKST");
                        ObjWert.Add("0");
                        StrKey.Add("MPAY");
                        ObjWert.Add(M_B_MPAY);
                        StrKey.Add("FIX");
                        ObjWert.Add(M_B_FIX);
                        StrKey.Add("UST_FIX");
                        ObjWert.Add(M_B_USTFIX);
                        StrKey.Add("VAR");
                        ObjWert.Add(M_B_VAR);
                        StrKey.Add("UST_VAR");
                        ObjWert.Add(M_B_USTVAR);
                        StrKey.Add("FREMD");
                        ObjWert.Add(M_B_FREMD);
                        StrKey.Add("UST_FREMD");
                        ObjWert.Add(M_B_USTFREMD);
                        StrKey.Add("RABATT");
                        ObjWert.Add(M_B_RABATT);
                        StrKey.Add("UST_RABATT");
                        ObjWert.Add(M_B_USTRABATT);
                        StrKey.Add("GUTSCHRIFT");
                        ObjWert.Add(M_B_GUTSCHRIFT);
                        StrKey.Add("UST_GUTSCHRIFT");
                        ObjWert.Add(M_B_USTGUTSCHR);
                        StrKey.Add("EIN");
                        ObjWert.Add(M_B_EIN);
                        StrKey.Add("UST_EIN");
                        ObjWert.Add(M_B_USTEIN);
                        StrKey.Add("NETTO");
                        ObjWert.Add(M_B_NETTO);
                        StrKey.Add("USTPFL");
                        ObjWert.Add(M_B_USTPFL);
                        StrKey.Add("UST");
                        ObjWert.Add(M_B_UST);
                        StrKey.Add("BRUTTO");
                        ObjWert.Add(M_B_BRUTTO);
                        StrKey.Add("UEBERTRAG");
                        // UEBERTRAG is taken from the invoice-level carry-over.
                        ObjWert.Add(M_Rech_UEBERTRAG);
                        StrKey.Add("GESAMT");
                        ObjWert.Add(M_B_GESAMT);
                        StrKey.Add("WAEHRUNG");
                        ObjWert.Add(m_waehrung);

                        // One fee row per invoice id: inserted the first time, updated afterwards.
                        if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", StrKey.ToArray()[0].ToString(), (long)ObjWert.ToArray()[0], "RECH_ID") < 0)
                        {
                            Comand.InsertData("RECH_JJJJ_GEBUEHREN", StrKey, ObjWert);
                        }
                        else
                        {
                            Comand.UpdateData("RECH_JJJJ_GEBUEHREN", StrKey, ObjWert, "RECH_ID", lon_ID_Rech);
                        }

                        List<string> StrKey3 = new List<string>();
                        List<object> ObjWert3 = new List<object>();
                        StrKey3.Add("RECH_ID");
                        ObjWert3.Add(lon_ID_Rech);
                        if (!m_kundennr.Equals(string.Empty))
                        {
                            StrKey3.Add("KUNDENNR");
                            ObjWert3.Add(m_kundennr);
                        }
                        if (m_vondate != null)
                        {
                            StrKey3.Add("VONDATE");
                            ObjWert3.Add(m_vondate.Value.ToShortDateString());
                        }
                        if (m_bisdate != null)
                        {
                            StrKey3.Add("BISDAT");
                            ObjWert3.Add(m_bisdate.Value.ToShortDateString());
                        }
                        if (!m_hauptrfn.Equals(string.Empty))
                        {
                            StrKey3.Add("HAUPTRFN");
                            ObjWert3.Add(m_hauptrfn);
                        }
                        if (m_faellig != null)
                        {
                            StrKey3.Add("FAELLIG");
                            ObjWert3.Add(m_faellig.Value.ToShortDateString());
                        }
                        if (!m_zahlart.Equals(string.Empty))
                        {
                            StrKey3.Add("ZAHLART");
                            ObjWert3.Add(m_zahlart);
                        }
                        if (!(lon_Adress_IV_ID < 0))
                        {
                            StrKey3.Add("ADRESSE_ID");
                            ObjWert3.Add(lon_Adress_IV_ID);
                        }
                        if (!(lon_Adress_BY_ID < 0))
                        {
                            StrKey3.Add("VERTRAGSPARTNER_ID");
                            ObjWert3.Add(lon_Adress_BY_ID);
                        }
                        // The location becomes its own address row; its id is added when not
                        // negative.
                        if (Ad_Standort != null)
                        {
                            List<string> StrKey4 = new List<string>();
                            List<object> ObjWert4 = new List<object>();
                            StrKey4.Add("VC_NAME");
                            ObjWert4.Add(Ad_Standort.str_Name);
                            StrKey4.Add("VC_STRASSE");
                            ObjWert4.Add(Ad_Standort.str_Strasse);
                            StrKey4.Add("VC_ORT");
                            ObjWert4.Add(Ad_Standort.str_Ort);
                            StrKey4.Add("VC_PLZ");
                            ObjWert4.Add(Ad_Standort.str_Plz);
                            StrKey4.Add("CH_LAND");
                            ObjWert4.Add(Ad_Standort.str_Land);

                            lon_Adress_STANDORT_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", StrKey4, ObjWert4, "ID_ADRESE");
                        }
                        if (!(lon_Adress_STANDORT_ID < 0))
                        {
                            StrKey3.Add("STANDORT_ID");
                            ObjWert3.Add(lon_Adress_STANDORT_ID);
                        }

                        // The data row is written only once per invoice id.
                        if (Comand.getIDbyID("RECH_JJJJ_DATEN", StrKey3.ToArray()[0].ToString(), (long)ObjWert3.ToArray()[0], "RECH_ID") < 0)
                        {
                            Comand.InsertData("RECH_JJJJ_DATEN", StrKey3, ObjWert3);
                        }
                        bool bo_Stammfeld = false;
                        List<string> fields = new List<string>();
                        List<object> values = new List<object>();
                        // Master fields are collected only when enabled and not blank; if any is,
                        // a STAM_JJJJ_DATEN row is created with the STAM_JJJJ key and linked to
                        // the invoice key.
                        if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeldKST_DTF))
                        {
                            if (!m_KST.Trim().Equals(string.Empty))
                            {
                                bo_Stammfeld = true;
                                fields.Add("KST_ID");
                                values.Add(Stammdaten.setWerttoDB("STAM_KST", "VC_NAME", m_KST));
                            }
                        }
                        if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld2_DTF))
                        {
                            if (!m_feld2.Trim().Equals(string.Empty))
                            {
                                bo_Stammfeld = true;
                                fields.Add("STAM_FELD2_ID");
                                values.Add(Stammdaten.setWerttoDB("STAM_FELD2", "VC_NAME", m_feld2));
                            }
                        }
                        if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld3_DTF))
                        {
                            if (!m_feld3.Trim().Equals(string.Empty))
                            {
                                bo_Stammfeld = true;
                                fields.Add("STAM_FELD3_ID");
                                values.Add(Stammdaten.setWerttoDB("STAM_FELD3", "VC_NAME", m_feld3));
                            }
                        }
                        if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld4_DTF))
                        {
                            if (!m_feld4.Trim().Equals(string.Empty))
                            {
                                bo_Stammfeld = true;
                                fields.Add("STAM_FELD4_ID");
                                values.Add(Stammdaten.setWerttoDB("STAM_FELD4", "VC_NAME", m_feld4));
                            }
                        }
                        if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld5_DTF))
                        {
                            if (!m_feld5.Trim().Equals(string.Empty))
                            {
                                bo_Stammfeld = true;
                                fields.Add("STAM_FELD5_ID");
                                values.Add(Stammdaten.setWerttoDB("STAM_FELD5", "VC_NAME", m_feld5));
                            }
                        }
                        if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld7_DTF))
                        {
                            if (!m_feld7.Trim().Equals(string.Empty))
                            {
                                bo_Stammfeld = true;
                                fields.Add("STAM_FELD7_ID");
                                values.Add(Stammdaten.setWerttoDB("STAM_FELD7", "VC_NAME", m_feld7));
                            }
                        }
                        if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld8_DTF))
                        {
                            if (!m_feld8.Trim().Equals(string.Empty))
                            {
                                bo_Stammfeld = true;
                                fields.Add("STAM_FELD8_ID");
                                values.Add(Stammdaten.setWerttoDB("STAM_FELD8", "VC_NAME", m_feld8));
                            }
                        }
                        if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld9_DTF))
                        {
                            if (!m_feld9.Trim().Equals(string.Empty))
                            {
                                bo_Stammfeld = true;
                                fields.Add("STAM_FELD9_ID");
                                values.Add(Stammdaten.setWerttoDB("STAM_FELD9", "VC_NAME", m_feld9));
                            }
                        }
                        if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld10_DTF))
                        {
                            if (!m_feld10.Trim().Equals(string.Empty))
                            {
                                bo_Stammfeld = true;
                                fields.Add("STAM_FELD10_ID");
                                values.Add(Stammdaten.setWerttoDB("STAM_FELD10", "VC_NAME", m_feld10));
                            }
                        }
                        if (bo_Stammfeld)
                        {
                            List<string> StrKey5 = new List<string>();
                            List<object> ObjWert5 = new List<object>();
                            StrKey5.Add("STAM_JJJJ_ID");
                            fields.Add("STAM_JJJJ_ID");
                            values.Add(Stammdaten.setzeSTAM_JJJJ_KENNUNG(lon_ID_RFN, m_fkto, lon_ID_BKTO,  null, sm_RechJahr, sm_RechMonat));
                            ObjWert5.Add(Comand.InsertDataGetNewId("STAM_JJJJ_DATEN", fields, values, "STAM_JJJJ_ID", 1));

                            Comand.UpdateData("RECH_JJJJ_KENNUNG", StrKey5, ObjWert5, "ID_RECH", lon_ID_Rech);
                        }
                        // Clears record flags, main number and location after the store.
                        SVtD_BELEG();
                    }
                    #endregion Rechnungs-LOKAL-DB
                }
            }
            else
            {
                // While this flag is set, R_SPEICHERN and EPOS_SPEICHERN only count, and
                // KonvertierenErfolgreichFertig logs the counts.
                bool_CountRecordsAfertECO = true;
                lon_TooManyRecordsInBeleg++;
            }
        }

        /// <summary>
        /// Resets what belongs to a single record.
        /// </summary>
        private void SVtD_BELEG()
        {
            be_erstre = false;
            be_schlussre = false;
            be_aenderung = false;
            m_hauptrfn = string.Empty;
            Ad_Standort = null;
        }

        /// <summary>
        /// Zeroes the running sums of the fee row.
        /// </summary>
        private void SVtD_BELEG_Summen()
        {
            M_BS_MPAY = new decimal(0.00);
            M_BS_FIX = new decimal(0.00);
            M_BS_VAR = new decimal(0.00);
            M_BS_EIN = new decimal(0.00);
            M_BS_FREMD = new decimal(0.00);
            M_BS_RABATT = new decimal(0.00);
            M_BS_GUTSCHRIFT = new decimal(0.00);
            M_BS_NETTO = new decimal(0.00);
            M_BS_USTPFL = new decimal(0.00);
            M_BS_USTFIX = new decimal(0.00);
            M_BS_USTVAR = new decimal(0.00);
            M_BS_USTEIN = new decimal(0.00);
            M_BS_USTFREMD = new decimal(0.00);
            M_BS_USTRABATT = new decimal(0.00);
            M_BS_USTGUTSCHR = new decimal(0.00);
            M_BS_UST = new decimal(0.00);
            M_BS_BRUTTO = new decimal(0.00);
            M_BS_UEBERTRAG = new decimal(0.00);
            M_BS_GESAMT = new decimal(0.00);
        }

        /// <summary>
        /// Removes characters not allowed in file names, e.g. "A/B:C" gives "ABC" on Windows; null
        /// or empty is returned as is.
        /// </summary>
        private static string DateinamenTeil(string str_Teil)
        {
            if (string.IsNullOrEmpty(str_Teil))
            {
                return str_Teil;
            }
            return string.Concat(str_Teil.Split(Path.GetInvalidFileNameChars()));
        }

        /// <summary>
        /// Prints the pending item to its item file and always to the full listing. A new invoice
        /// id, or none yet, may start a new item file: with no file open one is created only if the
        /// account differs from the last file's; with one open and a changed account it is closed
        /// and a new one started; the same account appends. Afterwards the account block and group
        /// label are cleared so they show once.
        /// </summary>
        private void B_SCHREIBEN()
        {
            if (bEpSpeichern && brechnung)
            {
                if ((lon_ID_Rech != lon_ID_LetzteRech) || lon_ID_Rech == 0)
                {
                    if (fEDIBelegDatei == null)
                    {
                        if (m_fktoSchreiben.Equals(m_fkto))
                        {
                        }
                        else
                        {
                            // Slashes and backslashes are removed from the account itself before
                            // it names the file.
                            if (m_fkto.Contains("/"))
                            {
                                m_fkto = m_fkto.Replace("/","");
                            }
                            if (m_fkto.Contains("\\"))
                            {
                                m_fkto = m_fkto.Replace("\\", "");
                            }
                            // File name: BELEG_, booking account, invoice number, short date and
                            // account joined by underscores, with .txt; an existing file is
                            // overwritten.
                            lsEDIBelege.Add(string.Empty + strPfad_EDIS + "BELEG_" + DateinamenTeil(m_bkto) + "_" + DateinamenTeil(m_renu) + "_" + m_datum.Value.ToShortDateString() + "_" + DateinamenTeil(m_fkto) + ".txt");
                            fEDIBelegDatei = new StreamWriter(lsEDIBelege[lsEDIBelege.Count - 1], false);
                            lon_ID_LetzteRech = lon_ID_Rech;
                            m_fktoSchreiben = m_fkto;
                            schreibeDenHeader(fEDIBelegDatei, true);
                            schreibeDenBelegsatz(ref fEDIBelegDatei);
                        }
                    }
                    else
                    {
                        if (m_fktoSchreiben.Equals(m_fkto))
                        {
                            schreibeDenBelegsatz(ref fEDIBelegDatei);
                        }
                        else
                        {
                            schreibeDenSatz(fEDIBelegDatei, false);
                            fEDIBelegDatei.Flush();
                            fEDIBelegDatei.Close();
                            if (m_fkto.Contains("\\"))
                            {
                                m_fkto = m_fkto.Replace("\\", "");
                            }
                            if (m_fkto.Contains("/"))
                            {
                                m_fkto = m_fkto.Replace("/", "");
                            }
                            lsEDIBelege.Add(string.Empty + strPfad_EDIS + "BELEG_" + DateinamenTeil(m_bkto) + "_" + DateinamenTeil(m_renu) + "_" + m_datum.Value.ToShortDateString() + "_" + DateinamenTeil(m_fkto) + ".txt");
                            fEDIBelegDatei = new StreamWriter(lsEDIBelege[lsEDIBelege.Count - 1], false);
                            lon_ID_LetzteRech = lon_ID_Rech;
                            m_fktoSchreiben = m_fkto;
                            schreibeDenHeader(fEDIBelegDatei, true);
                            schreibeDenBelegsatz(ref fEDIBelegDatei);
                        }
                    }
                }
                else
                {
                    // Same invoice id: the record is appended to the open file.
                    if (fEDIBelegDatei != null)
                    {
                        schreibeDenBelegsatz(ref fEDIBelegDatei);
                    }
                }
                schreibeDenBelegsatz(ref fEDIAllesDatei);
                sFKTO = string.Empty;
                sGruppe = string.Empty;
            }
        }

        #region Ausgabezeile erstellen

        /// <summary>
        /// Prints one record: account block, main and connection number, cost centre and user,
        /// group label, then a columned line with description (60), article (6), quantity (6), unit
        /// (4), unit price (18), total (18) and rate, followed by location, wrapped description,
        /// call count, extra texts, dates and reference.
        /// </summary>
        private void schreibeDenBelegsatz(ref StreamWriter sw_FileforBelgsatz)
        {
            string um;
            string str2;
            int l;
            string sLeistung = e_fg_nr;
            if (sFKTO != null && !sFKTO.Equals(string.Empty))
            {
                sw_FileforBelgsatz.WriteLine(sFKTO);
            }
            if (m_hauptrfn != null && !m_hauptrfn.Equals(string.Empty))
            {
                sw_FileforBelgsatz.WriteLine("Hauptrufnummer     : " + m_hauptrfn);
            }
            if (e_rufnummer != null && !e_rufnummer.Equals(string.Empty))
            {
                sw_FileforBelgsatz.WriteLine("Rufnummer          : " + e_rufnummer);
            }
            if (m_KST != null && !m_KST.Equals(string.Empty))
            {
                sw_FileforBelgsatz.Write("Kostenstelle       : " + m_KST + "  ");
            }
            if (m_feld5 != null && !m_feld5.Equals(string.Empty))
            {
                sw_FileforBelgsatz.WriteLine("Kostenstellennutzer: " + m_feld5);
            }
            sw_FileforBelgsatz.WriteLine(string.Empty);
            if (sGruppe != null && !sGruppe.Equals(string.Empty))
            {
                sw_FileforBelgsatz.WriteLine("                           " + sGruppe);
            }
            if (ls_ZusatzText.Count > 0)
            {
                um = ls_ZusatzText[0];
                // Wrapping at 60 characters breaks at a space within the first 60. If there is none,
                // the text is cut at 60.
                if (ls_ZusatzText.Count > 0 && ls_ZusatzText[0].Length > 60)
                {
                    str2 = um.Substring(0, 60);
                    l = str2.LastIndexOf(" ");
                    if (l < 0) { um = um.Insert(60, " "); l = 60; }
                    sw_FileforBelgsatz.Write(um.Substring(0, l));
                    um = um.Substring(l + 1);
                }
                else
                {
                    sw_FileforBelgsatz.Write(VariablerSubString(ls_ZusatzText[0] + "                                                                    ", 0, 60));
                }
                str2 = VariablerSubString(ls_ZusatzText[0], 0, 60);
                l = str2.LastIndexOf(" ");
            }
            // Columns are filled by padding and cutting to a fixed width.
            sw_FileforBelgsatz.Write(VariablerSubString(sLeistung + "      ", 0, 6) + " ");
            sLeistung = string.Empty;
            if (e_menge == 0)
            {
                sw_FileforBelgsatz.Write("      ");
            }
            else
            {
                sw_FileforBelgsatz.Write(leftSubString("          " + e_menge.ToString() + " ", 6));
            }
            sw_FileforBelgsatz.Write(VariablerSubString(e_meinheit + "    ", 0, 4));
            // A zero unit price prints as blank; the unit price uses four decimals and the total
            // two, in the current culture's currency format.
            if (e_epreis == decimal.Zero)
            {
                sw_FileforBelgsatz.Write(VariablerSubString("      " + WaehrungsString(" ", 10, " ") + "  ", 0, 18));
            }
            else
            {
                sw_FileforBelgsatz.Write(VariablerSubString("      " + WaehrungsString(e_epreis.ToString("C4"), 10, " ") + "  ", 0, 18));
            }
            sw_FileforBelgsatz.Write(VariablerSubString("   " + WaehrungsString(e_gpreis.ToString("C2"), 10, " ") + "  ", 0, 18));
            // A rate of exactly 0.01 leaves the rate column empty.
            if (deUmsatzsteuersatzD != 0.01m)
            {
                sw_FileforBelgsatz.WriteLine(VariablerSubString(deUmsatzsteuersatzD.ToString() + " %", 0, 11));
            }
            else
            {
                sw_FileforBelgsatz.WriteLine(string.Empty);
            }
            if (Ad_Standort != null)
            {
                sw_FileforBelgsatz.WriteLine("   Standort: " + Ad_Standort.str_Name);
                sw_FileforBelgsatz.WriteLine("             " + Ad_Standort.str_Strasse);
                sw_FileforBelgsatz.WriteLine("             " + Ad_Standort.str_Plz + " " + Ad_Standort.str_Ort);
            }
            if (ls_ZusatzText.Count > 0)
            {
                um = ls_ZusatzText[0];
                if (ls_ZusatzText[0].Length > 60)
                {
                    // Wraps at the last space within 60 characters; a run with no space is split
                    // at 60. E.g. 130 characters without spaces print as 60, 60 and 10.
                    while (um.Length > 60)
                    {
                        str2 = um.Substring(0, 60);
                        l = str2.LastIndexOf(" ");
                        if (l < 0) { um = um.Insert(60, " "); l = 60; }
                        sw_FileforBelgsatz.WriteLine("            " + um.Substring(0, l));
                        um = um.Substring(l + 1);
                    }
                    sw_FileforBelgsatz.WriteLine("            " + um);
                }
            }
            sw_FileforBelgsatz.WriteLine("                                                       " + VariablerSubString(e_verbindung.ToString(), 0, 10) + " Gespräche");
            foreach (string gr in ls_ZusatzText)
            {
                // Entries equal to the description are not printed again; long ones wrap like the
                // description.
                if (gr.Equals(ls_ZusatzText[0]))
                {
                }
                else if (gr.Length > 60)
                {
                    um = gr;
                    while (um.Length > 60)
                    {
                        str2 = um.Substring(0, 60);
                        l = str2.LastIndexOf(" ");
                        if (l < 0) { um = um.Insert(60, " "); l = 60; }
                        sw_FileforBelgsatz.WriteLine("            " + um.Substring(0, l));
                        um = um.Substring(l + 1);
                    }
                    sw_FileforBelgsatz.WriteLine("            " + um);
                }
                else
                {
                    sw_FileforBelgsatz.WriteLine("                           " + gr);
                }
            }
            // A first record prints the start as access date, a final record the end as removal
            // date.
            if (e_vondate != null)
            {
                if (be_erstre)
                {
                    sw_FileforBelgsatz.Write("   Zugang am: " + e_vondate.Value.ToShortDateString());
                }
                else
                {
                    sw_FileforBelgsatz.Write("    vom: " + e_vondate.Value.ToShortDateString());
                }
            }
            if (e_bisdate != null)
            {
                if (be_schlussre)
                {
                    sw_FileforBelgsatz.Write("    Wegfall am: " + e_bisdate.Value.ToShortDateString());
                }
                else
                {
                    sw_FileforBelgsatz.Write(" bis: " + e_bisdate.Value.ToShortDateString());
                }
                sw_FileforBelgsatz.WriteLine(string.Empty);
            }
            if (e_referenz != null && !e_referenz.Equals(string.Empty))
            {
                sw_FileforBelgsatz.WriteLine("    Referenz: " + e_referenz);
            }
            sw_FileforBelgsatz.WriteLine(string.Empty);
        }

        #endregion Ausgabezeile erstellen

        #endregion Rechnungsdatei Belege schreiben

        #region erstelle Datei

        /// <summary>
        /// Runs on the first LIN of a message: opens the full listing and the cover sheet if not
        /// yet open, named by booking account, invoice number and invoice date and overwriting
        /// older files, and writes their headers; an open item file gets a header too.
        /// </summary>
        private void H_LIN(List<string> sEdiZeile)
        {
            if (fEDIDeckblattDatei == null)
            {
                fEDIDeckblattDatei = new StreamWriter(strPfad_EDIS + "DECKBLATT_" + DateinamenTeil(m_bkto) + "_" + DateinamenTeil(m_renu) + "_" + m_datum.Value.ToShortDateString() + ".txt", false);
            }
            if (fEDIAllesDatei == null)
            {
                fEDIAllesDatei = new StreamWriter(strPfad_EDIS + "ALLES_" + DateinamenTeil(m_bkto) + "_" + DateinamenTeil(m_renu) + "_" + m_datum.Value.ToShortDateString() + ".txt", false);
            }
            if (fEDIBelegDatei == null)
            {
            }
            else
            {
                schreibeDenHeader(fEDIBelegDatei, true);
            }
            schreibeDenHeader(fEDIDeckblattDatei, false);
            schreibeDenHeader(fEDIAllesDatei, true);
        }

        /// <summary>
        /// Writes the common header: title block, customer, invoice number, booking account, dates
        /// and payment, sender bank and references, contact data, recipient and contract partner
        /// side by side when both exist, recipient bank, mandate reference and the currency and
        /// rate note. istTitelPositionen adds the column titles for record lines.
        /// </summary>
        private void schreibeDenHeader(StreamWriter sw_FileforHeader, bool istTitelPositionen)
        {
            #region Rechnungsdatei schreiben

            sw_FileforHeader.WriteLine(sUNH);

            sw_FileforHeader.WriteLine("-------------------------------------------------------------------------------------------------------------------");
            sw_FileforHeader.WriteLine("Kundennummer:            " + m_kundennr);
            sw_FileforHeader.WriteLine(sM_renu);
            sw_FileforHeader.WriteLine("Buchungskonto:           " + m_bkto);
            sw_FileforHeader.WriteLine(sM_Datum);
            sw_FileforHeader.WriteLine(sM_VonDate);
            sw_FileforHeader.WriteLine(sM_BisDate);
            if (sM_Faellig != null && !sM_Faellig.Equals(string.Empty))
            {
                sw_FileforHeader.WriteLine("Zahlungsart:             " + sM_Faellig + sM_ZahlungsArt);
            }
            sw_FileforHeader.WriteLine("-------------------------------------------------------------------------------------------------------------------");
            sw_FileforHeader.WriteLine("Absender:                                         Auskunftsstelle:");
            sw_FileforHeader.WriteLine(string.Empty);
            sw_FileforHeader.WriteLine(string.Empty);
            // Bank lines need at least four elements, since elements 2 and 3 are printed as IBAN
            // and BIC.
            if (ls_Bank_SE != null && !(ls_Bank_SE.Count < 4))
            {
                sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_SE[2].ToString() + "                                                     ", 0, 50) + VariablerSubString("BICC: " + ls_Bank_SE[3].ToString() + "                                                     ", 0, 50));
            }
            if (ls_Bank_SEBK != null && !(ls_Bank_SEBK.Count < 4))
            {
                sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_SEBK[2].ToString() + "                                                     ", 0, 50) + VariablerSubString("BICC: " + ls_Bank_SEBK[3].ToString() + "                                                     ", 0, 50));
            }
            if (m_HrffAHO != null && !m_HrffAHO.Equals(string.Empty))
            {
                sw_FileforHeader.WriteLine("Gerichtsstand,Handelsregistereintrag: " + m_HrffAHO);
            }
            if (m_HrffALV != null && !m_HrffALV.Equals(string.Empty))
            {
                sw_FileforHeader.WriteLine("Sitz der Gesellschaft: " + m_HrffALV);
            }
            // WEEE number and creditor id share one line when both exist.
            if ((m_HrffXA != null && !m_HrffXA.Equals(string.Empty)) && (m_HrffAHL != null && !m_HrffAHL.Equals(string.Empty)))
            {
                sw_FileforHeader.WriteLine(VariablerSubString("WEEE-Reg.Nr.: " + m_HrffXA + "                                                     ", 0, 50) + VariablerSubString("Gläubiger-ID: " + m_HrffAHL + "                                                  ", 0, 50));
            }
            else if (m_HrffXA != null && !m_HrffXA.Equals(string.Empty))
            {
                sw_FileforHeader.WriteLine("WEEE-Reg.Nr.: " + m_HrffXA);
            }
            else if (m_HrffAHL != null && !m_HrffAHL.Equals(string.Empty))
            {
                sw_FileforHeader.WriteLine("Gläubiger-ID: " + m_HrffAHL);
            }
            sw_FileforHeader.WriteLine(VariablerSubString("Steuernummer: " + m_HrffFC + "                                                     ", 0, 50) + VariablerSubString("Umsatzsteuer ID: " + m_HrffVA + "                                                     ", 0, 50));
            sw_FileforHeader.WriteLine(VariablerSubString("Telefon: " + sTelefon + "                                                     ", 0, 50) + VariablerSubString("Fax.: " + sFax + "                                                     ", 0, 50));
            if (!string.IsNullOrEmpty(sInternet))
            {
                sw_FileforHeader.WriteLine("Internet: " + sInternet);
            }
            if (sMail != null && !sMail.Equals(string.Empty))
            {
                sw_FileforHeader.WriteLine("E-Mail: " + sMail);
            }
            sw_FileforHeader.WriteLine("-------------------------------------------------------------------------------------------------------------------");
            // Addresses print in two 50-column halves; without a contract partner only the
            // recipient is shown, and with no recipient no address block.
            if (Ad_IV != null && Ad_BY != null)
            {
                sw_FileforHeader.WriteLine("Empfänger:                                        Vertragspartner:");
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.str_Name.Trim() + "                                                  ", 0, 50) + VariablerSubString(Ad_BY.str_Name.Trim() + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.str_Name2.Trim() + "                                                  ", 0, 50) + VariablerSubString(Ad_BY.str_Name2.Trim() + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getStrassenzeile() + "                                                  ", 0, 50) + VariablerSubString(Ad_BY.getStrassenzeile() + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getOrtszeile() + "                                                  ", 0, 50) + VariablerSubString(Ad_BY.getOrtszeile() + "                                                  ", 0, 50));
            }
            else
            {
                if (Ad_IV != null)
                {
                    sw_FileforHeader.WriteLine("Empfänger:");
                    sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.str_Name.Trim() + "                                                  ", 0, 50));
                    sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.str_Name2.Trim() + "                                                  ", 0, 50));
                    sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getStrassenzeile() + "                                                  ", 0, 50));
                    sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getOrtszeile() + "                                                  ", 0, 50));
                }
            }
            sw_FileforHeader.WriteLine(string.Empty);
            if (ls_Bank_IV != null && !(ls_Bank_IV.Count < 4))
            {
                sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_IV[2].ToString() + "                                                     ", 0, 50) + VariablerSubString("BICC: " + ls_Bank_IV[3].ToString() + "                                                     ", 0, 50));
            }
            if (ls_Bank_IVBK != null && !(ls_Bank_IVBK.Count < 4))
            {
                sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_IVBK[2].ToString() + "                                                     ", 0, 50) + VariablerSubString("BICC: " + ls_Bank_IVBK[3].ToString() + "                                                     ", 0, 50));
            }
            if (m_HrffAHM != null && !m_HrffAHM.Equals(string.Empty))
            {
                sw_FileforHeader.WriteLine("Mandatsreferenz-ID: " + m_HrffAHM);
            }

            sw_FileforHeader.WriteLine("-------------------------------------------------------------------------------------------------------------------");
            sw_FileforHeader.WriteLine("Soweit nicht anders ausgewiesen sind alle Beträge in " + m_waehrung + " ausgewiesen. Steuersatz " + deUmsatzsteuersatzH.ToString() + " %");
            sw_FileforHeader.WriteLine("Beträge in Klammern sind nicht rechnungsrelevant sondern sind nur zur Information aufgeführt.");
            sw_FileforHeader.WriteLine("-------------------------------------------------------------------------------------------------------------------");
            if (istTitelPositionen)
            {
                sw_FileforHeader.WriteLine("Beschreibung                                                Art.  Menge          Summe            Summe       Ust.");
            }

            #endregion Rechnungsdatei schreiben
        }

        #endregion erstelle Datei

        #region Rechnungsdatei CUX Kopf

        private void H_CUX(List<string> sEdiZeile)
        {
            // Header currency from component 1, also used as the item currency.
            List<string> CUX = explode(cES, sEdiZeile[1], cRI);
            m_waehrung = CUX[1];
            e_waehrung = CUX[1];
        }

        #endregion Rechnungsdatei CUX Kopf

        #region Rechnungsdatei TAX Kopf

        private void H_TAX(List<string> sEdiZeile)
        {
            // Only TAX 1 VAT sets the header and item rate, from component 3 of element 5.
            if (sEdiZeile[1].Equals("1"))
            {
                if (sEdiZeile[2].Equals("VAT"))
                {
                    List<string> TAX = explode(cES, sEdiZeile[5], true, cRI);
                    deUmsatzsteuersatzH = StringToDecimal(TAX[3]);
                    deUmsatzsteuersatzD = StringToDecimal(TAX[3]);
                }
            }
        }

        #endregion Rechnungsdatei TAX Kopf

        #region Rechnungsdatei COM Kopf

        private void H_COM(List<string> sEdiZeile)
        {
            // Component 1 names the kind of contact, component 0 is the value.
            List<string> COM = explode(cES, sEdiZeile[1], cRI);
            switch (COM[1])
            {
                case "TE":
                    sTelefon = COM[0];
                    break;
                case "FX":
                    sFax = COM[0];
                    break;
                case "EM":
                    sMail = COM[0];
                    break;
                //AH	WWW-Adresse	        Internet Address
                case "AH":
                    sInternet = COM[0];
                    break;
            }
        }

        #endregion Rechnungsdatei COM Kopf

        #region Rechnungsdatei FII Kopf

        private void H_FII(List<string> sEdiZeile)
        {
            // RH keeps the sender's bank segment; BI keeps the recipient's and also copies
            // elements 2 and 3 into master fields 3 and 4.
            switch (sEdiZeile[1])
            {
                case "RH":
                    ls_Bank_SE = sEdiZeile;
                    break;

                case "BI":
                    ls_Bank_IV = sEdiZeile;
                    if (!(sEdiZeile.Count < 4))
                    {
                        m_feld3 = sEdiZeile[2].ToString();
                        m_feld4 = sEdiZeile[3].ToString();
                    }
                    break;

                default:
                    break;
            }
        }

        #endregion Rechnungsdatei FII Kopf

        #region Rechnungsdatei NAD Kopf

        private void H_NAD(List<string> sEdiZeile)
        {
            //	SE: Postadresse des Dienstleisters
            //	II: Rechnungsempfänger
            //	BY: Rechnungsempfänger
            //	IV: Rechnungsempfänger
            //	PK: Sitz des Auskunftsgebers
            List<string> NAD = new List<string>();
            // Parses a header address into DATEN_ADRESSE by position. The composites from element
            // 3 (element 2 for PK and BY) are flattened into one list; the last part is the
            // country when it has two characters, the part before it the postcode when it parses
            // as a number, and the first part the name. The party code then decides where the
            // parsed address and its id go.
            List<string> sNAD_Composite = new List<string>();
            List<string> benutzerParamAdresse = new List<string>();
            List<object> dataParamAdresse = new List<object>();
            Adresse str_Adresse = new Adresse();
            bool bo_LetztesElementExistend;
            long l_eingelesenVonKundennummer;
            bool bo_KundennummerEingelesen;
            if (!(sEdiZeile.Count < 3))
            {
                int start = 3;

                if (sEdiZeile[1].Equals("PK") || sEdiZeile[1].Equals("BY"))
                {
                    start = 2;
                }

                for (int i = start; i < sEdiZeile.Count; i++)
                {
                    sNAD_Composite = explode(cES, sEdiZeile[i], true, cRI);
                    NAD.AddRange(sNAD_Composite);
                    sNAD_Composite.Clear();
                }
            }
            // The layout needs at least two parts; a segment with fewer stores no address.
            if (NAD.Count < 2)
            {
                return;
            }
            bo_LetztesElementExistend = false;
            if (NAD[NAD.Count - 1].Length.Equals(2))
            {
                str_Adresse.str_Land = NAD[NAD.Count - 1];
                benutzerParamAdresse.Add("CH_LAND");
                dataParamAdresse.Add(str_Adresse.str_Land);
                bo_LetztesElementExistend = true;
            }
            else
            {
                if (!(NAD[NAD.Count - 1].Length < 5))
                {
                    str_Adresse.str_Ort = NAD[NAD.Count - 1];
                    str_Adresse.str_Strasse = NAD[NAD.Count - 2];
                }
            }
            l_eingelesenVonKundennummer = 0;
            bo_KundennummerEingelesen = long.TryParse(NAD[NAD.Count - 2], out l_eingelesenVonKundennummer);
            if (bo_KundennummerEingelesen)
            {
                str_Adresse.str_Plz = NAD[NAD.Count - 2];
                benutzerParamAdresse.Add("VC_PLZ");
                dataParamAdresse.Add(str_Adresse.str_Plz);
            }
            str_Adresse.str_Name = NAD[0];
            benutzerParamAdresse.Add("VC_NAME");
            dataParamAdresse.Add(str_Adresse.str_Name);
            // With a country and more than four parts, city, street and second name are read from
            // the end; e.g. ["Name A", "Name B", "Road", "7", "Town", "12345", "XX"] gives country
            // XX, postcode 12345, city Town, street "Road 7" and second name "Name B" with a
            // leading space.
            if (NAD.Count > 4 & bo_LetztesElementExistend)
            {
                str_Adresse.str_Ort = NAD[NAD.Count - 3];
                benutzerParamAdresse.Add("VC_ORT");
                dataParamAdresse.Add(str_Adresse.str_Ort);
                // A part starting with POSTFACH is taken as a PO box; the parts between name and
                // PO box form the second name.
                if (NAD[NAD.Count - 4].StartsWith("POSTFACH"))
                {
                    str_Adresse.str_Postfach = NAD[NAD.Count - 4];
                    benutzerParamAdresse.Add("VC_POSTFACH");
                    dataParamAdresse.Add(str_Adresse.str_Postfach);
                    for (int w = 1; w < NAD.Count - 4; w++)
                    {
                        str_Adresse.str_Name2 = str_Adresse.str_Name2 + NAD[w] + " ";
                    }
                    benutzerParamAdresse.Add("VC_NAME2");
                    dataParamAdresse.Add(str_Adresse.str_Name2);
                }
                else
                {
                    str_Adresse.str_Strasse = NAD[NAD.Count - 5] + " " + NAD[NAD.Count - 4];
                    benutzerParamAdresse.Add("VC_STRASSE");
                    dataParamAdresse.Add(str_Adresse.str_Strasse);
                    for (int w = 1; w < NAD.Count - 5; w++)
                    {
                        str_Adresse.str_Name2 = str_Adresse.str_Name2 + " " + NAD[w];
                    }
                    benutzerParamAdresse.Add("VC_NAME2");
                    dataParamAdresse.Add(str_Adresse.str_Name2);
                }
            }
            else
            {
                // Otherwise all middle parts form the second name, part 1 becomes master field 2,
                // and a part 2 starting with KST or KOSTENSTELLE gives the cost centre from its
                // first space on; with no space the Substring throws and the whole part is used.
                for (int w = 1; w < NAD.Count - 2; w++)
                {
                    str_Adresse.str_Name2 = str_Adresse.str_Name2 + NAD[w] + " ";
                }
                benutzerParamAdresse.Add("VC_NAME2");
                dataParamAdresse.Add(str_Adresse.str_Name2);
                m_feld2 = NAD[1];

                if (NAD.Count >= 3 && (NAD[2].StartsWith("KST") || NAD[2].StartsWith("KOSTENSTELLE")))
                {
                    try
                    {
                        m_KST = NAD[2].Substring(NAD[2].IndexOf(" "));
                    }
                    catch (Exception)
                    {
                        m_KST = NAD[2];
                    }
                }
            }
            // SE, and II in 95A, fill the sender; BY the contract partner with master fields 7 and
            // 8; IV the recipient with customer number and master fields 9 and 10; PK the
            // information office.
            switch (sEdiZeile[1])
            {
                case "SE":
                    ls_Adress_SE = sEdiZeile;
                    Ad_SE = str_Adresse;
                    lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", benutzerParamAdresse, dataParamAdresse, "ID_ADRESE");
                    break;

                case "II":
                    if (sVersion.Equals("95A"))
                    {
                        ls_Adress_SE = sEdiZeile;
                        Ad_SE = str_Adresse;
                        lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", benutzerParamAdresse, dataParamAdresse, "ID_ADRESE");
                    }
                    break;

                case "BY":
                    ls_Adress_BY = sEdiZeile;
                    Ad_BY = str_Adresse;
                    lon_Adress_BY_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", benutzerParamAdresse, dataParamAdresse, "ID_ADRESE");
                    // A four-element segment takes the master field from the last parsed part,
                    // otherwise from element 6.
                    if (sEdiZeile.Count.Equals(4))
                    {
                        m_feld7 = NAD[NAD.Count - 1];
                    }
                    else
                    {
                        m_feld7 = sEdiZeile[6];
                    }

                    m_feld8 = sEdiZeile[2];
                    break;

                case "IV":
                    ls_Adress_IV = sEdiZeile;
                    Ad_IV = str_Adresse;
                    lon_Adress_IV_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", benutzerParamAdresse, dataParamAdresse, "ID_ADRESE");
                    m_kundennr = sEdiZeile[2];
                    if (sEdiZeile.Count.Equals(4))
                    {
                        m_feld9 = NAD[NAD.Count - 1];
                    }
                    else
                    {
                        m_feld9 = sEdiZeile[6];
                    }
                    m_feld10 = sEdiZeile[2];

                    break;

                case "PK":
                    ls_Adress_PK = sEdiZeile;
                    Ad_PK = str_Adresse;
                    lon_Adress_PK_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", benutzerParamAdresse, dataParamAdresse, "ID_ADRESE");
                    break;

                default:
                    break;
            }

            // The booking account can be replaced by the customer number; under bELSY iBKTO_DTF
            // chooses between the RFF ADE value, the customer number and the contract partner
            // number, adding a text line when ADE is replaced.
            if ((bABBV || (bELSY && m_bkto.Equals("0000000000"))))
            {
                if (!m_kundennr.Equals(string.Empty))
                {
                    m_bkto = m_kundennr;
                }
            }
            if (bELSY)
            {
                if (!m_bkto.Equals(string.Empty) && ((Brivevik.TELIS.GL.enum_Konverter_BKTO)GL_Config.getVCWert(enum_GLConfig.iBKTO_DTF)).Equals(Brivevik.TELIS.GL.enum_Konverter_BKTO.Kundenreferenznummer))
                {
                    m_bkto = m_HrffADE_BKTO;
                }
                else if (!m_feld10.Equals(string.Empty) && ((Brivevik.TELIS.GL.enum_Konverter_BKTO)GL_Config.getVCWert(enum_GLConfig.iBKTO_DTF)).Equals(Brivevik.TELIS.GL.enum_Konverter_BKTO.Kundennummer))
                {
                    ls_ZusatzText.AddWithCheck("Kundennummer:" + m_feld10 + " ersetzt ADE:" + m_HrffADE_BKTO);
                    m_bkto = m_feld10;
                }
                else if (!m_feld8.Equals(string.Empty) && ((Brivevik.TELIS.GL.enum_Konverter_BKTO)GL_Config.getVCWert(enum_GLConfig.iBKTO_DTF)).Equals(Brivevik.TELIS.GL.enum_Konverter_BKTO.Vertragspartnernummer))
                {
                    ls_ZusatzText.AddWithCheck("SAP-Vertragspartnernummer:" + m_feld8 + " ersetzt ADE:" + m_HrffADE_BKTO);
                    m_bkto = m_feld8;
                }
            }
        }

        #endregion Rechnungsdatei NAD Kopf

        #region Rechnungsdatei RFF Kopf

        private void H_RFF(List<string> sEdiZeile)
        {
            //Referenz
            if (!(sEdiZeile.Count < 2))
            {
                // The qualifier in component 0 decides which field gets component 1; segments or
                // references with fewer than two parts are ignored.
                List<string> RFF = explode(cES, sEdiZeile[1], cRI);
                if (!(RFF.Count < 2))
                {
                    switch (RFF[0])
                    {
                        #region Per Code Liste von ITU definierter Code für Referenzen

                        // ADE - Administrative Kontonummer
                        case "ADE":
                            // ADE sets the booking account and derives the account from it, e.g.
                            // "12345" gives "12345 B".
                            m_HrffADE_BKTO = RFF[1];
                            m_bkto = RFF[1];
                            m_fkto = m_bkto + " B";
                            break;

                        // FC - Eigener Fiskalcode; VA - Umsatzsteuer-Identifikationsnummer;
                        // AHO - Gerichtsstand, Handelsregistereintrag; ALV - Sitz der Gesellschaft;
                        // XA - WEEE-Registernummer; AHL - Gläubiger-ID; AHM - Mandatsreferenz-ID
                        case "FC":
                            m_HrffFC = RFF[1];
                            break;

                        case "VA":
                            m_HrffVA = RFF[1];
                            break;

                        case "AHO":
                            m_HrffAHO = RFF[1];
                            break;

                        case "ALV":
                            m_HrffALV = RFF[1];
                            break;

                        case "XA":
                            m_HrffXA = RFF[1];
                            break;

                        case "AHL":
                            m_HrffAHL = RFF[1];
                            break;

                        case "AHM":
                            m_HrffAHM = RFF[1];
                            break;

                        #endregion Per Code Liste von ITU definierter Code für Referenzen

                        #region Altes Programm

                        // Kundennummer
                        case "IT":
                            m_kundennr = RFF[1];
                            break;

                        // Rechnungsnummer
                        case "IV":
                            // Replaces the invoice number taken from BGM.
                            m_renu = RFF[1];
                            rff_RENU = RFF[1];
                            break;

                        #endregion Altes Programm
                    }
                }
            }
        }

        #endregion Rechnungsdatei RFF Kopf

        #region Rechnungsdatei FTX Kopf

        /// <summary>
        /// INV and SUR free texts are wrapped at 110 characters per component, with the release
        /// character removed, and collected for the trailer; each component ends with a line break
        /// and the segment with a blank line. ACB is ignored.
        /// </summary>
        private void H_FTX(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "INV":
                    if (sEdiZeile.Count > 4)
                    {
                        List<string> group = explode(cES, sEdiZeile[4], true, cRI);
                        foreach (string em in group)
                        {
                            string s = em.Replace(cRI, string.Empty);
                            // E.g. 250 characters without spaces become lines of 110, 110 and 30.
                            while (s.Length > 110)
                            {
                                string s2 = s.Substring(0, 110);
                                // A word over 110 characters has no space to wrap at, and is
                                // cut at 110.
                                int idx = s2.LastIndexOf(" ");
                                if (idx < 0) { s = s.Insert(110, " "); idx = 110; }
                                sH_FTX += s.Substring(0, idx);
                                sH_FTX += Environment.NewLine;
                                s = s.Substring(idx + 1);
                            }
                            sH_FTX += s;
                            sH_FTX += Environment.NewLine;
                        }
                        sH_FTX += Environment.NewLine;
                    }
                    break;

                case "ACB":
                    break;

                case "SUR":
                    {
                        // Same wrapping as INV, into the SUR text.
                        List<string> group = explode(cES, sEdiZeile[4], true, cRI);
                        foreach (string em in group)
                        {
                            string s = em.Replace(cRI, string.Empty);
                            while (s.Length > 110)
                            {
                                string s2 = s.Substring(0, 110);
                                int idx = s2.LastIndexOf(" ");
                                if (idx < 0) { s = s.Insert(110, " "); idx = 110; }
                                sH_FTX_SUR += s.Substring(0, idx);
                                sH_FTX_SUR += Environment.NewLine;
                                s = s.Substring(idx + 1);
                            }
                            sH_FTX_SUR += s;
                            sH_FTX_SUR += Environment.NewLine;
                        }
                        sH_FTX_SUR += Environment.NewLine;
                    }
                    break;

                default:
                    break;
            }
        }

        #endregion Rechnungsdatei FTX Kopf

        #region Rechnungsdatei PAI Kopf

        private void H_PAI(List<string> sEdiZeile)
        {
            // Payment means from component 2 becomes ZAHLART and a printed phrase; an unknown code
            // keeps the phrase set earlier.
            List<string> PAI = explode(cES, sEdiZeile[1], true, cRI);
            m_zahlart = PAI[2];
            switch (PAI[2])
            {
                //1 = Bargeldzahlung
                case "1":
                    sM_ZahlungsArt = "  direkte Zahlung";
                    break;
                //20 = Zusendung eines Schecks
                case "20":
                    sM_ZahlungsArt = "  Zusendung eines Schecks";
                    break;
                //30 = Kreditkartenzahlung
                case "30":
                    sM_ZahlungsArt = "  Zahlung per Kreditkarte";
                    break;
                //31 = Abbuchung
                case "31":
                    sM_ZahlungsArt = "  Zahlung per Lastschrift";
                    break;
                //42 = Überweisung auf ein Bankkonto
                case "42":
                    sM_ZahlungsArt = "  Zahlung per Überweisung";
                    break;
                default:
                    break;
            }
        }

        #endregion Rechnungsdatei PAI Kopf

        #region Rechnungsdatei DTM Kopf

        private void H_DTM(List<string> sEdiZeile)
        {
            // Header date: component 1 is read as CCYYMMDD with per-part fallbacks (year 1990,
            // month and day 1), and component 0 decides the field. Invoice date (3) and period
            // start (155, 263) may also set the billing year and month, chosen by bRzD, or
            // bRzD_SYS for 263 under bELSY.
            List<string> DTM = explode(cES, sEdiZeile[1], cRI);
            int jahr = 2000;
            try
            {
                jahr = int.Parse(DTM[1].Substring(0, 4));
            }
            catch
            {
                jahr = 1990;
            }
            int monat = 1;
            try
            {
                monat = int.Parse(DTM[1].Substring(4, 2));
            }
            catch
            {
                monat = 1;
            }
            int tag = 1;
            try
            {
                tag = int.Parse(DTM[1].Substring(6, 2));
            }
            catch
            {
                tag = 1;
            }
            DateTime d = new DateTime(jahr, monat, tag);
            switch (DTM[0])
            {
                case "3":
                    m_datum = d;
                    sM_Datum = "Rechnungsdatum:          " + d.ToShortDateString();
                    // With bRzD on, the billing month comes from the invoice date; otherwise from
                    // the period start.
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bRzD))
                    {
                        sm_RechJahr = DTM[1].Substring(0, 4);
                        sm_RechMonat = DTM[1].Substring(4, 2);
                    }
                    break;

                case "126":
                    break;

                //	Datum des Geldwechsels
                case "134":
                    sM_ExchangeDate = d.ToShortDateString();
                    break;

                // 155 = Von Datum
                case "155":
                    m_vondate = d;
                    if (!(bool)GL_Config.getVCWert(enum_GLConfig.bRzD))
                    {
                        sm_RechJahr = DTM[1].Substring(0, 4);
                        sm_RechMonat = DTM[1].Substring(4, 2);
                    }
                    sM_VonDate = "Abrechnungszeitraum von: " + d.ToShortDateString();
                    break;

                // 156 = Bis Datum
                case "156":
                    m_bisdate = d;
                    sM_BisDate = "Rechnungsdatum bis:      " + d.ToShortDateString();
                    break;

                //	13 = Fälligkeitsdatum
                case "13":
                    m_faellig = d;
                    sM_Faellig = d.ToShortDateString();
                    break;

                // 263 = Zeitraum von Datum
                case "263":
                    m_vondate = d;
                    if (bELSY)
                    {
                        if (!(bool)GL_Config.getVCWert(enum_GLConfig.bRzD_SYS))
                        {
                            sm_RechJahr = DTM[1].Substring(0, 4);
                            sm_RechMonat = DTM[1].Substring(4, 2);
                        }
                    }
                    else
                    {
                        if (!(bool)GL_Config.getVCWert(enum_GLConfig.bRzD))
                        {
                            sm_RechJahr = DTM[1].Substring(0, 4);
                            sm_RechMonat = DTM[1].Substring(4, 2);
                        }
                    }
                    // Printed as year and month only, the first six characters.
                    sM_VonDate = "Abrechnungszeitraum:     " + (DTM[1].Substring(0, 6));
                    break;
                default:
                    break;
            }
        }

        #endregion Rechnungsdatei DTM Kopf

        #region Rechnungsdatei BGM Kopf

        private void H_BGM(List<string> sEdiZeile)
        {
            // Reads the document code, invoice number and message function. The invoice number is
            // element 2 after its last slash, e.g. "AB/12/345" gives "345". Code 381 makes the
            // message a credit note with sign -1, and codes other than 380, 381 and 6 turn off
            // storing through brechnung.
            sM_renu = "Rechnungsnummer:         ";
            m_renu_bgm = sEdiZeile[2].Substring(sEdiZeile[2].LastIndexOf("/") + 1);
            m_renu = m_renu_bgm;
            sM_renu = sM_renu + m_renu;
            h_bgm = sEdiZeile[1];
            brechnung = true;
            switch (sEdiZeile[1])
            {
                case "380":
                    m_rfn = h_rfn;
                    sM_renu = sM_renu + "      ";
                    break;
                case "381":
                    m_rfn = h_rfn;
                    sM_renu = sM_renu + "      <<SOFORTGUTSCHRIFT>>";
                    bsofortgut = true;
                    vorzeichen = -1;
                    ls_ZusatzText.AddWithCheck("SOFORTGUTSCHRIFT");
                    break;
                case "6":
                    m_rfn = h_rfn;
                    break;
                default:
                    sM_renu = sM_renu + "      ";
                    brechnung = false;
                    break;
            }

            // Function 7 is a duplicate: it is read on when bDuplikat_BTC_Einlesen is set,
            // otherwise the run stops; 9 needs nothing; any other code adds an error text.
            switch (sEdiZeile[3])
            {
                case "9":
                    break;
                case "7":
                    if (((bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_BTC_Einlesen)))
                    {
                        oLogDatei.Log("Duplikat wird Eingelesen.");
                        Console.WriteLine("Duplikat wird Eingelesen.");
                    }
                    else
                    {
                        oLogDatei.Log("Duplikat");
                        Console.WriteLine("Duplikat");
                        bStoppen = true;
                    }
                    sM_renu = sM_renu + "      <<RECHNUNGSDUBLIKAT>>";
                    break;
                default:
                    sError = sError + "  Ursache:  Unerwarteter MessageFunctionCode" + Environment.NewLine;
                    sError = sError + "  Vorgehen: Bitte setzen Sie sich mit der Firma Brivevik in Verbindung und senden Sie uns die genannte EDIFACT Datei zu." + Environment.NewLine;
                    break;
            }
        }

        #endregion Rechnungsdatei BGM Kopf

        #region Rechnungsdatei UNH Kopf

        private void H_UNH(List<string> sEdiZeile)
        {
            // Each message starts without an invoice id, so its items get their own invoice row.
            lon_ID_Rech = 0;
            // Starts a message: sets the sender code to "BT", checks the message type for INVOIC
            // D.95A and, for that version, builds the title block with today's date and the
            // converted and original file names.
            string sM_UNH = sEdiZeile[1];
            h_rfn = "BT";

            if (sEdiZeile[2].Substring(0, 12).Equals("INVOIC:D:95A"))
            {
                sVersion = "95A";
            }
            else
            {
                sError = sError + " Fehler! Unbekanntes Invoic " + sM_UNH + " im UNH-Segment (Message Header)." + Environment.NewLine;
                sVersion = string.Empty;
            }
            if (!(sEdiZeile.Count < 5))
            {
                List<string> massage = explode(cES, sEdiZeile[4], true, cRI);
                string s3740 = massage[0];
                if (!(massage.Count < 2))
                {
                    string m = massage[1];
                }
            }
            if (sVersion.Equals("95A"))
            {
                sUNH = "TELIS                                                                                                    " + DateTime.Now.ToShortDateString() + Environment.NewLine;
                // Names of 60 or more characters go on their own line.
                if (sDatei.Length < 60)
                {
                    sUNH = sUNH + sM_UNH + " Edifact-Rechnung in Datei " + sDatei + Environment.NewLine;
                }
                else
                {
                    sUNH = sUNH + sM_UNH + " Edifact-Rechnung in Datei " + Environment.NewLine;
                    sUNH = sUNH + sDatei + Environment.NewLine;
                }
                if (sDatei_Orginal.Length < 60)
                {
                    // The last four characters of the original name are dropped, e.g. "abc.BTC"
                    // gives "abc".
                    sUNH = sUNH + sM_UNH + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + sDatei_Orginal.Substring(0, sDatei_Orginal.Length - 4) + Environment.NewLine;
                }
                else
                {
                    sUNH = sUNH + sM_UNH + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + Environment.NewLine;
                    sUNH = sUNH + sDatei_Orginal.Substring(0, sDatei_Orginal.Length - 4) + Environment.NewLine;
                }
                sUNH = sUNH + "-------------------------------------------------------------------------------------------------------------------" + Environment.NewLine;
            }
        }

        #endregion Rechnungsdatei UNH Kopf

        #region Rechnungsdatei UNB Kopf

        private void H_UNB(List<string> sEdiZeile)
        {
            // Checks the syntax identifier (anything but UNOC:4 is reported through doError and
            // the run goes on), takes the first five characters of the sender as code and shortens
            // it to "BT" when it starts that way, and keeps element 3 as master field 2 and
            // element 5 as sKennung.
            if (sEdiZeile[1] != "UNOC:4")
            {
                doError("Falscher SYNTAX IDENTIFIER");
            }
            h_rfn = sEdiZeile[2].Substring(0, 5);

            if (h_rfn.Substring(0, 2).Equals("BT"))
            {
                h_rfn = h_rfn.Substring(0, 2);
            }
            else
            {
                sError = sError + "Interchange Sender Code ist Unbekannt!" + h_rfn + Environment.NewLine;
                h_rfn = h_rfn.Substring(0, 5);
            }
            m_feld2 = sEdiZeile[3];
            sKennung = sEdiZeile[5];
            string M_UNB = sEdiZeile[5];
        }

        #endregion Rechnungsdatei UNB Kopf

        /// <summary>
        /// The file is complete when a UNZ closed its UNH messages. Both counters are reset in
        /// initKonverter and doWork.
        /// </summary>
        public bool isVollstaendig()
        {
            // E.g. 3 UNH and 1 UNZ give true, 0 and 0 give true, and 2 UNH with no UNZ give false.
            if ((iUNZ > 0 && iUNH >= iUNZ) || iUNH == iUNZ)
            {
                return true;
            }
            return false;
        }
    }
}
