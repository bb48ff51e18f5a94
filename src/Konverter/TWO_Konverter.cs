/*
 * Reads an EDIFACT INVOIC transfer file segment by segment and turns each message into database
 * rows and into three kinds of plain-text printouts. EDIZeile receives every segment as a list of
 * elements and routes it through three phases: header, item data and footer. The header handlers
 * (H_*) fill shared fields such as addresses, dates, account numbers and tax rate. The item
 * handlers (D_*) collect one line item at a time in the e_* fields. When the next LIN or UNS
 * arrives, B_SCHREIBEN prints the finished item, B_SPEICHERN stores the voucher sums and
 * EPOS_SPEICHERN stores the item. At UNT, S_SCHREIBEN closes the text files, R_SPEICHERN stores
 * the invoice totals, and leereSpeicher and S_UNT reset the per-message state. get_ID_Rech upserts
 * the key row that every later table references, and with bo_Nutze_MS_DB the rows collect in a
 * DataSet that DS_SPEICHERN bulk-copies to SQL Server at the end.
 */
using Brivevik.TELIS.DB;
using Brivevik.TELIS.GL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using Brivevik.TELIS.DB.DP.pFB;
using Brivevik.TELIS.Dialogs;
using System.Windows.Forms;

namespace Brivevik.TELIS.Konverter
{
    /// <summary>
    /// All parse state lives in instance fields, not in locals. A handler therefore only works
    /// correctly when the segments before it have already filled the fields it reads, for example a
    /// NAD before the first LIN, or a DTM invoice date before any row is stored.
    /// </summary>
    public class TWO_Konverter : Konverter
    {
        /// <summary>
        /// Master-data helper built on Comand. B_SPEICHERN uses it to turn the cost-centre and
        /// extra-field texts into ids and to get the STAM_JJJJ key. Initaliesiere creates it, so it
        /// exists before the first segment is handled.
        /// </summary>
        private Vorbelegung Stammdaten;

        #region Public Datenfelder

        /// <summary>
        /// The command object's DataSet. DS_SPEICHERN walks its tables when rows were collected in
        /// memory instead of being written straight to the database.
        /// </summary>
        public DataSet ds_Ziel
        {
            get { return Comand.ds; }
        }

        /// <summary>
        /// Second element of the most recent UNH segment. EDIZeile captures it before any phase
        /// check, so it is also set inside skipped blocks.
        /// </summary>
        public string sZeileUNH;
        /// <summary>
        /// Replaced by the text of an ERROR segment, and extended by H_DTM, H_BGM and H_UNH when
        /// they meet a value they cannot handle.
        /// </summary>
        public string sError;
        /// <summary>
        /// Taken from the first component of the fifth UNH element. It is not reset between
        /// messages, so a later UNH with an empty fifth element passes the previous value to
        /// UpdateCurrentFileFromTheFileList again.
        /// </summary>
        public string SequenceOfTransfers;
        /// <summary>
        /// Second component of that same UNH element, passed along as the type code with the
        /// sequence number.
        /// </summary>
        public string FirstAndLastTransfer;
        /// <summary>
        /// Counts UNH segments; isVollstaendig compares this count with iUNZ.
        /// </summary>
        public int iUNH;
        /// <summary>
        /// Counts UNZ segments, incremented in EDIZeile regardless of the phase.
        /// </summary>
        public int iUNZ;

        /// <summary>
        /// References, not copies, to the column, value, default and key lists of the last
        /// successful RECH_JJJJ_KENNUNG upsert in get_ID_Rech. B_SPEICHERN writes the STAM_JJJJ_ID
        /// it finds into the value list and repeats the update with these same lists.
        /// </summary>
        public List<string> strTempSpalten_letzteRechKennung = new List<string>();
        public List<object> objTempWerte_letzteRechKennung = new List<object>();
        /// <summary>
        /// Despite its name, this holds the default-value list, which B_SPEICHERN passes as the
        /// defaults of that repeated update.
        /// </summary>
        public List<object> objTempType_letzteRechKennung = new List<object>();
        public List<string> strTempKeySpalten_letzteRechKennung = new List<string>();

        #endregion Public Datenfelder

        #region Geschützte Datenfelder

        /// <summary>
        /// Protected switches read by H_NAD, R_SPEICHERN and B_SPEICHERN. Within this class they
        /// are only initialised to false.
        /// </summary>
        protected bool bABBV = false;
        protected bool bELSY = false;
        protected bool bTTDN = false;

        /// <summary>
        /// Set by H_UNH to "99B", "95A" or empty, taken from the message type. H_BGM, H_NAD, H_PAI
        /// and D_LIN choose their branches by this value.
        /// </summary>
        protected string sVersion = string.Empty;

        /// <summary>
        /// While true, EDIZeile ignores every segment until the next UNT. doWork, initKonverter and
        /// that UNT set it to false, and this class contains no assignment to true.
        /// </summary>
        protected bool bIAR = false;
        /// <summary>
        /// Set to "TWO" by H_UNB and copied into m_rfn by H_BGM for document types 380 and 381.
        /// get_ID_Rech uses it as the CH_RFN key of the RFN row.
        /// </summary>
        protected string h_rfn = "";

        /// <summary>
        /// Phase flags for EDIZeile. At most the header flag or one of data and footer is active
        /// after a switch, but a single LIN or UNS can run through two phases in the same call.
        /// </summary>
        protected bool bKopf = false;
        protected bool bDaten = false;
        protected bool bFuss = false;

        /// <summary>
        /// Second component of the sixth UNB element, when present.
        /// </summary>
        protected string sKennung;

        /// <summary>
        /// Banner text built in H_UNH. schreibeDenHeader prints it first in every header.
        /// </summary>
        protected string sUNH = string.Empty;
        /// <summary>
        /// Set when BGM carries document type 381, together with the negative sign.
        /// </summary>
        protected bool bsofortgut = false;

        /// <summary>
        /// INV free text collected by H_FTX with line breaks already inserted. schreibedasENDE
        /// prints it, and S_UNT clears it for the next message.
        /// </summary>
        protected string sH_FTX = string.Empty;
        /// <summary>
        /// SUR free text, collected and printed like sH_FTX and cleared at the same point.
        /// </summary>
        protected string sH_FTX_SUR = string.Empty;

        /// <summary>
        /// Tax number from RFF FC, printed in the header next to the VAT id.
        /// </summary>
        protected string m_HrffFC = string.Empty;
        /// <summary>
        /// VAT id from RFF VA.
        /// </summary>
        protected string m_HrffVA = string.Empty;
        /// <summary>
        /// Court of registration text from RFF AHO, printed only when not empty.
        /// </summary>
        protected string m_HrffAHO = string.Empty;
        /// <summary>
        /// Registered-seat text from RFF ALV, printed only when not empty.
        /// </summary>
        protected string m_HrffALV = string.Empty;
        /// <summary>
        /// WEEE registration number from RFF XA. When both this and AHL are present,
        /// schreibeDenHeader prints them side by side.
        /// </summary>
        protected string m_HrffXA = string.Empty;
        /// <summary>
        /// Creditor id from RFF AHL.
        /// </summary>
        protected string m_HrffAHL = string.Empty;
        /// <summary>
        /// Mandate reference from RFF AHM, printed in the recipient block.
        /// </summary>
        protected string m_HrffAHM = string.Empty;
        /// <summary>
        /// Account number from RFF ADE. H_NAD copies it into m_bkto when bELSY is set.
        /// </summary>
        protected string m_HrffADE_BKTO = string.Empty;

        /// <summary>
        /// Raw sender segment, taken from NAD SE, NAD II (95A only) or FII RH.
        /// </summary>
        protected List<string> ls_Adress_SE;
        /// <summary>
        /// Sender address printed by schreibeDenHeader without a null check, so a NAD SE (or NAD II
        /// for 95A) has to come before the first LIN.
        /// </summary>
        protected Adresse Ad_SE;
        /// <summary>
        /// Id of the sender's DATEN_ADRESSE row and a key column of the RFN row in get_ID_Rech.
        /// S_UNT resets it to 0.
        /// </summary>
        protected long lon_Adress_SE_ID = 0;

        protected List<string> ls_Adress_BY;
        /// <summary>
        /// Buyer address from NAD BY. Only its id is written, as VERTRAGSPARTNER_ID.
        /// </summary>
        protected Adresse Ad_BY;
        protected long lon_Adress_BY_ID = 0;

        protected long lon_Adress_STANDORT_ID = 0;

        protected List<string> ls_Adress_IV;
        /// <summary>
        /// Invoicee address from NAD IV, printed as the recipient. schreibeDenHeader reads it
        /// without a null check.
        /// </summary>
        protected Adresse Ad_IV;
        /// <summary>
        /// Id of the invoicee's address. R_SPEICHERN writes it as ADRESSE_ID only when it is
        /// greater than 0.
        /// </summary>
        protected long lon_Adress_IV_ID = 0;

        protected List<string> ls_Adress_PK;
        protected Adresse Ad_PK;
        /// <summary>
        /// Id of the NAD PK address and the third key column of the RFN row.
        /// </summary>
        protected long lon_Adress_PK_ID = 0;

        /// <summary>
        /// When not null, schreibeDenBelegsatz prints this site address under each item.
        /// </summary>
        protected Adresse Ad_Standort;

        /// <summary>
        /// Raw FII segments for bank data. schreibeDenHeader prints elements 2 and 3 as IBAN and
        /// BIC when a list has at least four elements.
        /// </summary>
        protected List<string> ls_Bank_SE;
        /// <summary>
        /// Second bank line of the sender. H_FII fills it from FII BK while sender bank data is
        /// present.
        /// </summary>
        protected List<string> ls_Bank_SEBK;
        /// <summary>
        /// Invoicee bank segment from FII IV.
        /// </summary>
        protected List<string> ls_Bank_IV;
        /// <summary>
        /// Invoicee's second bank line. H_FII fills it from FII BK only when no sender bank segment
        /// was seen but an SEBK line already exists.
        /// </summary>
        protected List<string> ls_Bank_IVBK;

        /// <summary>
        /// Contact data from COM segments, printed in the sender block of the header.
        /// </summary>
        protected string sTelefon;
        protected string sFax;
        protected string sMail;
        protected string sInternet;

        /// <summary>
        /// Fourth UNH element and the invoice number from RFF IV, stored for reference.
        /// </summary>
        protected string unh_RENU = "";
        protected string rff_RENU = "";
        /// <summary>
        /// Optional group heading printed above an item. B_SCHREIBEN clears it after every item it
        /// prints.
        /// </summary>
        protected string sGruppe = string.Empty;
        /// <summary>
        /// Optional line printed first in an item block and cleared together with sGruppe.
        /// </summary>
        protected string sFKTO;

        /// <summary>
        /// Header VAT rate from TAX 1 VAT. Each item MOA copies it into deUmsatzsteuersatzD first.
        /// With a rate of 19, a net amount of 100 yields 19 of tax in B_SPEICHERN.
        /// </summary>
        protected decimal deUmsatzsteuersatzH;
        protected decimal deUmsatzsteuersatzD;
        /// <summary>
        /// Rate from a footer TAX 3 VTP segment, stored by S_TAX.
        /// </summary>
        protected decimal deUmsatzsteuerDritte;

        /// <summary>
        /// Four-digit year and two-digit month of the invoice. The DTM qualifier they come from
        /// depends on bRzD_TWO, and they drive the record limit check and the year and month
        /// columns of the key row.
        /// </summary>
        protected string sm_RechJahr;
        protected string sm_RechMonat;
        /// <summary>
        /// Preformatted header lines built by H_DTM and printed as they are by schreibeDenHeader.
        /// </summary>
        protected string sM_Datum;
        protected string sM_VonDate;
        protected string sM_BisDate;
        /// <summary>
        /// Payment-method text from H_PAI, printed after the due date and only when a due date was
        /// given.
        /// </summary>
        protected string sM_ZahlungsArt;
        protected string sM_Faellig;

        /// <summary>
        /// Level of the current LIN, taken from its last element. D_IMD reads the charge-group text
        /// only on level 1.
        /// </summary>
        protected int iStufe = 0;
        /// <summary>
        /// BGM sets this to true for types 380 and 381 and to false for any other type; when it is
        /// false, EDIZeile skips B_SCHREIBEN's output and every store.
        /// </summary>
        protected bool brechnung = true;
        /// <summary>
        /// Sign multiplied into footer and item amounts. H_BGM sets -1 for a credit note, and
        /// leereSpeicher restores 1 after each invoice, so the sign lasts for one message.
        /// </summary>
        protected int vorzeichen = 1;

        protected string datt = "";

        /// <summary>
        /// Has two roles. In the item phase it marks a voucher to be stored at the next LIN or UNS.
        /// In the footer, schreibeDenSatz reads it to choose between the full sum block and the
        /// single tax line, and then clears it.
        /// </summary>
        protected bool bSpeichern;
        /// <summary>
        /// Set by D_MOA and by LIN level 3. It gates B_SCHREIBEN and EPOS_SPEICHERN, and
        /// EPOS_SPEICHERN clears it only after actually storing the item.
        /// </summary>
        protected bool bEpSpeichern;

        //Satz Rechnungsspeicher
        protected string m_fkto = "";
        /// <summary>
        /// Sub-account for which the voucher text file was last opened. B_SCHREIBEN compares it
        /// with m_fkto to decide whether to continue the open file or switch files.
        /// </summary>
        protected string m_fktoSchreiben = "";
        protected string m_kundennr = "";
        protected string m_bkto = "";
        protected string m_KST = "";
        protected string m_feld2 = "";
        protected string m_feld5 = "";
        protected string m_feld7 = "";
        protected string m_feld8 = "";
        protected string m_feld9 = "";
        protected string m_feld10 = "";
        /// <summary>
        /// Set by DTM 194 and DTM 206, and cleared by leereSpeicher.
        /// </summary>
        protected bool bm_erstre = false;
        protected bool bm_schlussre = false;
        protected bool bm_aenderung = false;
        /// <summary>
        /// Four characters of the short invoice date, taken when bELSY is set. What they hold
        /// depends on the current culture's date format.
        /// </summary>
        protected string m_rechendate = ""; // m_datum
        protected string m_rfn = ""; // h_rfn
        /// <summary>
        /// Invoice totals. Footer MOAs set them through S_MOA, while B_SPEICHERN adds the
        /// per-voucher amounts of the ALIB, MPAY, FIX, VAR, EIN and GUTSCHRIFT groups and their
        /// tax.
        /// </summary>
        protected decimal M_Rech_MPAY = 0, m_sonst = 0, m_last = 0, M_Rech_ALIB;
        protected decimal M_Rech_FIX, M_Rech_VAR, M_Rech_EIN, M_Rech_FREMD;
        protected decimal M_Rech_RABATT, M_Rech_GUTSCHRIFT, M_Rech_NETTO, M_Rech_USTPFL;
        protected decimal M_Rech_USTFIX, M_Rech_USTVAR, M_Rech_USTEIN, M_Rech_USTFREMD;
        protected decimal M_Rech_USTRABATT, M_Rech_USTGUTSCHR, M_Rech_UST;
        protected decimal M_Rech_BRUTTO, M_Rech_UEBERTRAG, M_Rech_GESAMT;

        //Satz Belegsummenspeicher
        protected decimal M_B_ALIB, M_B_MPAY, M_B_FIX, M_B_VAR, M_B_EIN, M_B_FREMD, M_B_RABATT;
        protected decimal M_B_GUTSCHRIFT, M_B_NETTO, M_B_USTPFL, M_B_USTFIX, M_B_USTVAR, M_B_USTEIN;
        protected decimal M_B_USTFREMD, M_B_USTRABATT, M_B_USTGUTSCHR, M_B_UST, M_B_BRUTTO, M_B_UEBERTRAG, M_B_GESAMT;
        protected string M_WAEHRUNG = "";
        /// <summary>
        /// Running voucher sums for the current sub-account. B_SPEICHERN adds each item to them and
        /// writes the sums, not the single amounts, into RECH_JJJJ_GEBUEHREN. leereBelegSummen
        /// resets them.
        /// </summary>
        protected decimal M_BS_ALIB, M_BS_MPAY, M_BS_FIX, M_BS_VAR, M_BS_EIN, M_BS_FREMD, M_BS_RABATT;
        protected decimal M_BS_GUTSCHRIFT, M_BS_NETTO, M_BS_USTPFL, M_BS_USTFIX, M_BS_USTVAR, M_BS_USTEIN;
        protected decimal M_BS_USTFREMD, M_BS_USTRABATT, M_BS_USTGUTSCHR, M_BS_UST, M_BS_BRUTTO, M_BS_UEBERTRAG;
        protected decimal M_BS_GESAMT;

        //Satz Rechnungsposten
        protected DateTime? m_datum;
        protected DateTime? m_vondate;
        protected DateTime? m_bisdate;
        protected string m_waehrung = "";
        /// <summary>
        /// Invoice number with every '/' replaced by '-'. It is a key column of the key row and
        /// part of every text file name, so "12/3" becomes "12-3".
        /// </summary>
        protected string m_renu = "";
        /// <summary>
        /// Header line "Rechnungsnummer" with the invoice number and an optional marker such as the
        /// credit-note or duplicate tag.
        /// </summary>
        protected string sM_renu = "";
        protected string m_hauptrfn = "";
        protected DateTime? m_faellig;
        /// <summary>
        /// Payment code from PAI, possibly remapped for EMM, and written to RECH_JJJJ_DATEN when
        /// not empty.
        /// </summary>
        protected string m_zahlart = "";

        //Satz Einzelpositionsspeicher
        protected DateTime? e_vondate;
        protected DateTime? e_bisdate;
        protected bool be_erstre = false;
        protected bool be_schlussre = false;
        protected bool be_aenderung = false;
        protected string e_fg_nr = "";
        /// <summary>
        /// Printed as the call count of an item and written to EPOS. It is only ever reset to 0
        /// here.
        /// </summary>
        protected long e_verbindung = 0;
        protected Int64 e_menge = 0;
        protected string e_text = "";
        /// <summary>
        /// Unit price. D_MOA moves the total into it for information amounts, which keeps those
        /// amounts out of the sums in B_SPEICHERN, because the sums only add e_gpreis.
        /// </summary>
        protected decimal e_epreis = 0;
        /// <summary>
        /// Item total after the sign has been applied. This is the amount B_SPEICHERN classifies
        /// and adds up.
        /// </summary>
        protected decimal e_gpreis = 0;
        protected string e_pf = "";
        /// <summary>
        /// Extra text lines of the current item, each stored as an EPOS_TEXT row. Header handlers
        /// (COM, CTA, RFF Z01/Z02) add to it as well, so those texts land on the first item stored
        /// after them.
        /// </summary>
        protected List<string> ls_ZusatzText = new List<string>();
        /// <summary>
        /// Numeric charge group set by D_MOA for qualifiers 38, 203 and 132, and cleared by each
        /// D_LIN.
        /// </summary>
        protected int? ie_ggruppe;
        /// <summary>
        /// Text charge group from a level-1 IMD. B_SPEICHERN checks its prefix to choose the sum
        /// column. D_LIN does not clear it, so it carries over to later items.
        /// </summary>
        protected string se_ggruppe;
        protected string e_meinheit = "";
        protected string e_rufnummer = "";
        protected string e_referenz = "";
        protected string r_einh = "";
        protected string r_von = "";
        protected string r_bis = "";
        /// <summary>
        /// Percentage printed in the discount text of MOA 25 and reset to "0" after use. Nothing in
        /// this class assigns any other value.
        /// </summary>
        protected string r_proz = "0";

        /// <summary>
        /// Id of the current RECH_JJJJ_KENNUNG row. It is 0 after UNH, -1 after a failed upsert,
        /// and R_SPEICHERN and B_SPEICHERN also set it from their RECH_JJJJ_DATEN insert or update.
        /// </summary>
        private long lon_ID_Rech;
        /// <summary>
        /// Key-row id for which B_SCHREIBEN last opened or switched a voucher file. A different
        /// current id means a new voucher has begun.
        /// </summary>
        private long lon_ID_LetzteRech = 0;
        /// <summary>
        /// Id returned by the last RECH_JJJJ_GEBUEHREN insert.
        /// </summary>
        private long lon_ID_Rech_GEB;
        /// <summary>
        /// Id of the RFN row from get_ID_Rech. It is stored in the key row and passed to
        /// setzeSTAM_JJJJ_KENNUNG.
        /// </summary>
        private long lon_ID_RFN;
        /// <summary>
        /// Id of the STAM_BKTO row for m_bkto. EPOS_SPEICHERN and get_ID_Rech write DBNull when it
        /// is null.
        /// </summary>
        private long? lon_ID_BKTO;
        /// <summary>
        /// Ids of the items stored for the current invoice, in insertion order. EPOS_TEXT rows use
        /// the last one, and leereSpeicher clears the list.
        /// </summary>
        private List<long> lon_ID_EPOS = new List<long>();

        /// <summary>
        /// Chosen by the third constructor. When set, doWork reports completion in a message box
        /// instead of on the console.
        /// </summary>
        private bool _bSichtbar = false;
        /// <summary>
        /// Set when the sub-account of the current item differs from the one before it. B_SPEICHERN
        /// then adds the database sums already stored for the voucher before updating, and clears
        /// the flag again.
        /// </summary>
        private bool bo_FKTOGewechselt = false;
        private string str_VorherigesFKTO = string.Empty;

        /// <summary>
        /// Shared command object that every database call in this class goes through. Initaliesiere
        /// creates and opens it.
        /// </summary>
        private Brivevik.TELIS.DB.DP.pFB.cmd_BASIS Comand;

        #region SchreibenAufTxTDateienFelder
        /// <summary>
        /// Output base name made of the EDI path plus the input file name up to and including its
        /// last dot.
        /// </summary>
        protected string sEDIDatei;
        /// <summary>
        /// Per-invoice "ALLES" printout, which receives every header, item and sum.
        /// </summary>
        protected StreamWriter fEDIAllesDatei;
        /// <summary>
        /// Per-invoice cover-sheet printout, with header and sums but no item column titles.
        /// </summary>
        protected StreamWriter fEDIDeckblattDatei;
        /// <summary>
        /// Writer of the currently open voucher file. The paths of all voucher files of the invoice
        /// are kept in lsEDIBelege.
        /// </summary>
        protected StreamWriter fEDIBelegDatei;
        /// <summary>
        /// Paths of every voucher file opened during the current invoice. schreibedieEnden appends
        /// the voucher sum to each and then clears the list.
        /// </summary>
        protected List<string> lsEDIBelege = new List<string>();
        #endregion

        #endregion Geschützte Datenfelder

        #region Eigenschaften

        public DateTime dt_Startzeit { get; set; }

        public DateTime dt_Endzeit { get; set; }

        /// <summary>
        /// True when rows are collected in the DataSet and bulk-copied at the end. Initaliesiere
        /// and AddiereBestehendeDBSummenMitWerten read it.
        /// </summary>
        public bool bo_Nutze_MS_DB { get; set; }
        #endregion Eigenschaften

        #region Versionierung
        public string str_Konverterversion = "8.0.5.5";
        public DateTime TS_Konverterstand = new DateTime(2023, 2, 12, 16, 50, 00); 
        public string str_EdifactVersion = "Dokument-Version: 1.0";
        #endregion Versionierung

        #region Konstruktoren

        /// <summary>
        /// doWork runs the whole conversion inside this constructor, after Initaliesiere assigns
        /// the paths and the command object.
        /// </summary>
        public TWO_Konverter(string _sDatei, bool bo_Nutze_MS_DB, TEL_Konverter.DB.KonvertierungsWeg konvertierungsWeg) :
            base(new GL_Connection(bo_Nutze_MS_DB).Connection, "TWO", bo_Nutze_MS_DB, konvertierungsWeg)
        {
            // Stored before Initaliesiere, because Initaliesiere reads this property to configure
            // the command object.
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            str_DateiEndungKonvertiert = "K";
            // The "." paths become ".\" in Initaliesiere. The command object gets its own new
            // connection here, separate from the one handed to the base class.
            Initaliesiere(".", ".", ".", new GL_Connection(bo_Nutze_MS_DB).Connection);
            doWork(_sDatei);
        }

        /// <summary>
        /// Only prepares paths, command, log and master data. Unlike the other constructors it does
        /// not run the conversion, so the caller drives it through the base class.
        /// </summary>
        public TWO_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con,
            bool bo_Nutze_MS_DB, TEL_Konverter.DB.KonvertierungsWeg konvertierungsWeg) : base(Con, "TWO", bo_Nutze_MS_DB, konvertierungsWeg)

        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);
        }

        /// <summary>
        /// The conversion runs inside the constructor, after Initaliesiere.
        /// </summary>
        public TWO_Konverter(string _sDatei, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con, bool bSichtbar,
            bool bo_Nutze_MS_DB, TEL_Konverter.DB.KonvertierungsWeg konvertierungsWeg)
            : base(Con, "TWO", bo_Nutze_MS_DB, konvertierungsWeg)
        {
            // Initaliesiere assigns oDB_LOG again below, using the command object it creates.
            this.oDB_LOG = new DB_LOG_BASIS(Comand, bo_Nutze_MS_DB);


            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            _bSichtbar = bSichtbar;
            str_DateiEndungKonvertiert = "K";
            Initaliesiere(".", strPfad_EDIS, strPfad_LOGS, Con);
            doWork(_sDatei);
            // Replaces the master-data helper that Initaliesiere built, using the command object
            // as it stands after doWork has finished.
            Stammdaten = new Vorbelegung(Comand, bo_Nutze_MS_DB);
        }

        protected void Initaliesiere(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con)
        {
            // Each path gets a trailing backslash, so file names can be appended directly later,
            // for example "out" becomes "out\".
            if (!strPfad_ELFE.EndsWith(@"\"))
                strPfad_ELFE += @"\";

            if (!strPfad_EDIS.EndsWith(@"\"))
                strPfad_EDIS += @"\";

            if (!strPfad_LOGS.EndsWith(@"\"))
                strPfad_LOGS += @"\";

            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;
            // Input mask of files this converter picks up.
            str_DateiEndungVorKonvertieren = "*.TWO";

            // Connection errors are only written to the console, and set-up continues. If
            // cmd_BASIS itself throws, Comand stays null, and the DB_LOG and Vorbelegung objects
            // below are built on null.
            try
            {
                Comand = new cmd_BASIS(Con, bo_Nutze_MS_DB);
                // In DataSet mode rows are kept in memory and not written directly. DS_SPEICHERN
                // bulk-copies them once the file is done.
                if (bo_Nutze_MS_DB)
                {
                    Comand.bo_SchreibeDS = true;
                    Comand.bo_SchreibeZuDB = false;
                }
                Comand.Connection.Open();

                // An open that fails without throwing is turned into an exception, which the catch
                // below logs to the console.
                if (Comand.Connection.State != System.Data.ConnectionState.Open)
                {
                    throw new Exception("Kein Verbindung zur Datenbank.[TWO_Konverter]");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            oDB_LOG = new DB_LOG_BASIS(Comand, bo_Nutze_MS_DB);

            Stammdaten = new Vorbelegung(Comand, bo_Nutze_MS_DB);

        }

        #endregion Konstruktoren

        #region Methoden

        private void doWork(string _sDatei)
        {
            // Starts every file in the header phase with zero counters and no skipped block, the
            // same state initKonverter sets for runs driven by the base class.
            iUNH = 0;
            iUNZ = 0;

            bIAR = false;

            bKopf = true;
            bDaten = false;
            bFuss = false;

            oLogDatei.Log(string.Empty);
            oLogDatei.Log("Start EDI Aufbereitung für O2 Rechnungsdaten für die Datei: " + _sDatei);

            Start(_sDatei);

            // Takes the file name from after the last backslash up to and including the last dot.
            // For "in\ABC.TWO" the slice starts at index 3 with length 4, which gives "ABC.",
            // appended to the EDI path.
            sEDIDatei = strPfad_EDIS + sDatei.Substring(sDatei.LastIndexOf(@"\") + 1, (sDatei.LastIndexOf(".") - sDatei.LastIndexOf(@"\")));

            oLogDatei.Log("Quell-Datei: " + sEDIDatei);

            // Runs the inherited segment loop, which hands the segments of the file to EDIZeile.
            doEDIDatei();

            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für O2 Rechnungsdaten ");

            // Logs any record-limit overflow and finishes through the base class before the
            // command connection is closed.
            KonvertierenErfolgreichFertig();
            Comand.Connection.Close();
            // The visible mode blocks in a message box, while the other mode only writes the same
            // completion text to the console.
            if (_bSichtbar) System.Windows.Forms.MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für O2 Rechnungsdaten am " + System.DateTime.Now.ToString() + " Uhr ");
            else Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für O2 Rechnungsdaten am " + System.DateTime.Now.ToString() + " Uhr ");
        }



        protected override void initKonverter()
        {

            // Same reset as doWork, for conversions started by the base class. The file name is
            // not known yet, so the log line ends without one.
            iUNH = 0;
            iUNZ = 0;

            bIAR = false;

            bKopf = true;
            bDaten = false;
            bFuss = false;

            str_DateiEndungKonvertiert = "K";

            oLogDatei.Log(string.Empty);
            oLogDatei.Log("Start EDI Aufbereitung für O2 Rechnungsdaten für die Datei: ");
        }

        protected override void vorVerarbeitung()
        {
            // Same name derivation as in doWork, but the path comes from TELIS.strPfad_EDIS.
            sEDIDatei = TELIS.strPfad_EDIS + sDatei.Substring(sDatei.LastIndexOf(@"\") + 1, (sDatei.LastIndexOf(".") - sDatei.LastIndexOf(@"\")));
            oLogDatei.Log("Quell-Datei: " + sEDIDatei);

            base.vorVerarbeitung();
        }

        #region METHOD KONFIGURIERE KONVERTER
        public override DialogResult KonfiguriereKonverter(string _strTitel)
        {
            // Opens the TWO settings dialog with the current paths and configuration and returns
            // the user's choice.
            Konverter_TWO_Dialog k = new Konverter_TWO_Dialog(base.strPfad_ELFE, base.strPfad_EDIS, base.strPfad_LOGS, str_Modul, GL_Config);
            k.setTitelText(_strTitel);
            k.Refresh();
            return k.ShowDialog();
        }
        #endregion METHOD KONFIGURIERE KONVERTER

        public override void KonvertierenErfolgreichFertig()
        {
            // Only when the record limit was hit, the log gets the limit and how many vouchers
            // (B), invoices (R) and items (EP) were skipped.
            if (bool_CountRecordsAfertECO) oLogDatei.Log("Grenze für die Eco " + GLCode.KON_TWO.getAnzahl().ToString() + " Version überschritten. (B:" + lon_TooManyRecordsInBeleg.ToString() + "|R:" + lon_TooManyRecordsInRechnung.ToString() + "|EP:" + lon_TooManyRecordsInEinzelposition.ToString() + ")");
            base.KonvertierenErfolgreichFertig();
        }

        protected override bool WennECODann(string _sRechJahr, string _sRechMonat)
        {
            bool b = false;
            // True while the configured limit is greater than the number of rows already stored
            // for that year and month. For a limit of 1000 and 999 stored rows the result is true,
            // and for 1000 stored rows it is false.
            if (GLCode.KON_TWO.getAnzahl() > intNumberDataInMonth(_sRechJahr, _sRechMonat, Comand))
            {
                b = true;
            }
            else
            {
                b = false;
            }
            return b;
        }

        protected override long? get_ID_EDI_DATEI(string str_Datei)
        {
            // Passes this converter's command object to the base implementation, as do the two
            // wrappers below.
            return get_ID_EDI_DATEI(str_Datei, Comand);
        }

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
            // Returns the configured switch for reading duplicate invoices; H_BGM reads the same
            // setting.
            return (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_TWO_Einlesen, 0);
        }

        #region METHODEN ZEILEN
        public override void EDIZeile(List<string> sEdiZeile, long lonEdiZeile)
        {
            // An empty segment stops the run through bStoppen, and the rest of the method is
            // skipped.
            if (sEdiZeile.Count > 0)
            {
                // UNH, ERROR and UNZ are recorded before the phase check, so they count even
                // inside a block skipped by bIAR.
                if (sEdiZeile[0] == "UNH")
                {
                    iUNH++;
                    sZeileUNH = sEdiZeile[1];
                }

                if (sEdiZeile[0] == "ERROR") sError = sEdiZeile[1];

                if (sEdiZeile[0] == "UNZ") iUNZ++;


                if (bIAR)
                {
                    // Inside a skipped block only UNT is looked at, and it ends the skipping.
                    if (sEdiZeile[0] == "UNT") bIAR = false;
                }

                else
                {
                    if (bKopf == true)
                    {
                        switch (sEdiZeile[0])
                        {
                            case "UNB": H_UNB(sEdiZeile); break;
                            case "UNH": H_UNH(sEdiZeile); break;
                            case "BGM": H_BGM(sEdiZeile); break;
                            case "DTM": H_DTM(sEdiZeile); break;

                            case "PAI": H_PAI(sEdiZeile); break;

                            case "FTX": H_FTX(sEdiZeile); break;

                            case "RFF": H_RFF(sEdiZeile); break;
                            case "NAD": H_NAD(sEdiZeile); break;
                            case "FII": H_FII(sEdiZeile); break;
                            case "CTA": H_CTA(sEdiZeile); break;
                            case "COM": H_COM(sEdiZeile); break;
                            case "TAX": H_TAX(sEdiZeile); break;
                            case "CUX": H_CUX(sEdiZeile); break;

                            // The first LIN ends the header. H_LIN opens the printouts, and since
                            // bDaten is now true, the same LIN also runs through the data switch
                            // below, where it goes through B_SCHREIBEN and D_LIN.
                            case "LIN":
                                bKopf = false;
                                bDaten = true;
                                H_LIN(sEdiZeile);
                                break;
                        }
                    }

                    if (bDaten)
                    {
                        switch (sEdiZeile[0])
                        {
                            // A LIN closes the previous item. It is printed first, then its
                            // voucher is stored, then the item itself. B_SPEICHERN has to run
                            // before EPOS_SPEICHERN so that lon_ID_Rech points at the voucher's
                            // key row, and printing has to happen before EPOS_SPEICHERN clears the
                            // buffer.
                            case "LIN":
                                //Belegsatz schreiben
                                B_SCHREIBEN();

                                if (bSpeichern && brechnung)
                                {
                                    B_SPEICHERN();
                                    bSpeichern = false;
                                }

                                if (bEpSpeichern && brechnung) EPOS_SPEICHERN();

                                D_LIN(sEdiZeile);
                                break;

                            case "IMD": D_IMD(sEdiZeile); break;
                            case "MOA":
                                // Each item amount starts from the header VAT rate, so any
                                // per-item rate is replaced again at the next MOA.
                                deUmsatzsteuersatzD = deUmsatzsteuersatzH;
                                D_MOA(sEdiZeile);
                                break;
                            // UNS ends the item section. The last item is flushed the same way as
                            // at a LIN, then the footer phase begins. The footer switch below sees
                            // this same UNS but has no case for it.
                            case "UNS":
                                //Belegsatz schreiben
                                B_SCHREIBEN();

                                if (bSpeichern && brechnung)
                                {
                                    B_SPEICHERN();
                                    bSpeichern = false;
                                }

                                if (bEpSpeichern && brechnung) EPOS_SPEICHERN();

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
                            case "MOA": S_MOA(sEdiZeile); break;
                            // Each footer TAX first prints the position sum into the ALLES and
                            // cover files, and only then reads its rate.
                            case "TAX":
                                S_SCHREIBEN(false);
                                S_TAX(sEdiZeile);
                                break;
                            case "UNT":
                                // Closes the printouts and appends the voucher sums, then stores
                                // the invoice totals. R_SPEICHERN also calls leereSpeicher, so
                                // S_UNT runs after the totals are gone.
                                S_SCHREIBEN(true);

                                if (brechnung) R_SPEICHERN();

                                bKopf = true;
                                bDaten = false;
                                bFuss = false;
                                S_UNT(sEdiZeile);
                                break;
                        }
                    }
                }
            }
            else
            {
                // A segment without elements is treated as the end of the input.
                bStoppen = true;
            }
        }

        #region Speichern in MSSQL
        public override void SpeichernDataSet()
        {
            DS_SPEICHERN();
        }



        private void DS_SPEICHERN()
        {
            // Runs only in DataSet mode. With direct database writes the rows are already stored.
            if (Comand.bo_SchreibeZuDB == false)
            {
                foreach (DataTable dt in ds_Ziel.Tables)
                {

                    // The left join yields is_identity as 1 for a table with an identity column
                    // and null otherwise, and the check below compares the result with 1.
                    long lo_AktuellerID = Comand.UpdateDataTableGetNewId(@"select cast(ic.is_identity as bigint) from sys.tables t left join sys.identity_columns ic on t.object_id = ic.object_id where t.name = '" + dt.TableName + @"'");
                    oLogDatei.Log("Beginne Import von " + dt.TableName + " mit " + dt.Rows.Count.ToString() + " Zeilen " + ((Comand.dic_IDs.ContainsKey(dt.TableName)) ? "mit " : "ohne ") + "Primärschlüssel");
                    // Explicit ids are switched on only when the command recorded ids for this
                    // table and the table has an identity column. Both conditions decide the OFF
                    // and reseed below as well.
                    if (Comand.dic_IDs.ContainsKey(dt.TableName) && lo_AktuellerID == 1)
                    {
                        Comand.UpdateDataTable(@"SET IDENTITY_INSERT " + dt.TableName + " ON");
                    }
                    SqlBulkCopyOptions copyOptions = new SqlBulkCopyOptions();
                    // KeepIdentity keeps the ids assigned in the DataSet, which other rows already
                    // reference, instead of letting the server number them anew.
                    copyOptions = SqlBulkCopyOptions.KeepIdentity;
                    SqlBulkCopy sqlBulk = new SqlBulkCopy((SqlConnection)Comand.Connection, copyOptions, null);
                    sqlBulk.DestinationTableName = dt.TableName;
                    sqlBulk.BulkCopyTimeout = 50000;
                    // Mapping columns by name makes the column order of the DataTable irrelevant
                    // to the target table.
                    foreach (DataColumn dc in dt.Columns)
                    {
                        sqlBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(dc.ColumnName, dc.ColumnName));
                    }

                    // The connection is opened and closed for each table. An error is rethrown,
                    // which ends the loop, so later tables are not copied.
                    try
                    {
                        Comand.Connection.Open();
                        sqlBulk.WriteToServer(dt);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        Comand.Connection.Close();
                    }
                    // After the copy, explicit ids are switched off and the identity is reseeded
                    // to the last id the command handed out, so that later server inserts continue
                    // after it.
                    if (Comand.dic_IDs.ContainsKey(dt.TableName) && lo_AktuellerID == 1)
                    {
                        Comand.UpdateDataTable(@"SET IDENTITY_INSERT " + dt.TableName + " OFF");
                        Comand.UpdateDataTable(@"DBCC CHECKIDENT (" + dt.TableName + ", reseed, " + Comand.dic_IDs[dt.TableName].ToString() + ")");
                    }

                    oLogDatei.Log("Import abgeschlossen!");

                }
            }
        }

        #endregion

        #region S_UNT
        private void S_UNT(List<string> sEdiZeile)
        {
            // Resets the per-message address ids and free texts, so that the next invoice does not
            // inherit them as key columns or footer text.
            lon_Adress_SE_ID = 0;
            lon_Adress_BY_ID = 0;
            lon_Adress_IV_ID = 0;
            lon_Adress_PK_ID = 0;
            sH_FTX = string.Empty;
            sH_FTX_SUR = string.Empty;

            leereSpeicher();


            // By this point S_SCHREIBEN(true) and schreibedieEnden have closed all three writers,
            // and only the references are dropped here.
            fEDIBelegDatei = null;
            fEDIDeckblattDatei = null;
            fEDIAllesDatei = null;
        }
        #endregion METHOD S_UNT

        #region S_TAX
        private void S_TAX(List<string> sEdiZeile)
        {
            // Only a footer TAX with qualifier 3 and code VTP is used. Its rate comes from the
            // fourth component of the fourth element.
            if (sEdiZeile[1].Equals("3"))
            {
                List<string> MM_Vorspeicher = explode(cES, sEdiZeile[3], true, cRI);
                if (sEdiZeile[2].Equals("VTP"))
                {
                    deUmsatzsteuerDritte = StringToDecimal(MM_Vorspeicher[3]);
                }
            }
        }
        #endregion METHOD S_TAX

        #region Hilfsmethoden
        private long get_ID_Rech(String str_RechnungBeleg)
        {
            //Generiere RFN



            List<string> ls_Spalten = new List<string>();
            List<object> ls_Werte = new List<object>();
            List<object> ls_WerteDefault = new List<object>();
            List<string> ls_KeySpalten = new List<string>();

            #region Setzen RFN

            // The RFN row is keyed by the RFN code and the sender and PK address ids, so each
            // combination gets one row and repeated calls return the same id.
            ls_Spalten.Add("CH_RFN");
            ls_Werte.Add(h_rfn);
            ls_WerteDefault.Add((h_rfn == null) ? "" : h_rfn);
            ls_KeySpalten.Add("CH_RFN");

            ls_Spalten.Add("SERVICEPROVIDER_ID");
            ls_Werte.Add(lon_Adress_SE_ID);
            ls_WerteDefault.Add(lon_Adress_SE_ID);
            ls_KeySpalten.Add("SERVICEPROVIDER_ID");

            ls_Spalten.Add("AUSKUNFTSSTELLE_ID");
            ls_Werte.Add(lon_Adress_PK_ID);
            ls_WerteDefault.Add(lon_Adress_PK_ID);
            ls_KeySpalten.Add("AUSKUNFTSSTELLE_ID");

            lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", ls_Spalten, ls_WerteDefault, ls_Werte, "ID_RFN", ls_KeySpalten.ToArray());
            #endregion Setzen RFN

            #region Setzen BKTO
            ls_Spalten = new List<string>();
            ls_Werte = new List<object>();
            ls_WerteDefault = new List<object>();
            ls_KeySpalten = new List<string>();

            // Each account name gets one STAM_BKTO row, and its id becomes both a key column and a
            // value of the key row.
            ls_Spalten.Add("VC_NAME");
            ls_Werte.Add(m_bkto);
            ls_WerteDefault.Add((m_bkto == null) ? "" : m_bkto);
            ls_KeySpalten.Add("VC_NAME");

            lon_ID_BKTO = Comand.UpdateDataGetId("STAM_BKTO", ls_Spalten, ls_WerteDefault, ls_Werte, "ID_BKTO", ls_KeySpalten.ToArray());
            #endregion Setzen BKTO

            #region Setzen ID_RECH
            ls_Spalten = new List<string>();
            ls_Werte = new List<object>();
            ls_WerteDefault = new List<object>();
            ls_KeySpalten = new List<string>();

            // The key row is identified by type ("R" for invoice, "B" for voucher), FKTO, BKTO_ID
            // and RENU. RFN_ID is a plain value column, not a key.
            ls_Spalten.Add("CH_TYP_RB");
            ls_Werte.Add(str_RechnungBeleg);
            ls_WerteDefault.Add((str_RechnungBeleg == null) ? "" : str_RechnungBeleg);
            ls_KeySpalten.Add("CH_TYP_RB");

            ls_Spalten.Add("RFN_ID");
            ls_Werte.Add(lon_ID_RFN);
            ls_WerteDefault.Add(lon_ID_RFN);

            ls_Spalten.Add("FKTO");
            ls_WerteDefault.Add("");

            // An invoice row uses the account number as its FKTO, while a voucher row uses the
            // current sub-account. Both are cut to 35 characters, so vouchers of different
            // sub-accounts get separate rows.
            if (str_RechnungBeleg.Equals("R"))
            {
                ls_Werte.Add(VariablerSubString(m_bkto, 0, 35));
            }
            else
            {
                ls_Werte.Add(VariablerSubString(m_fkto, 0, 35));
            }

            ls_KeySpalten.Add("FKTO");

            ls_Spalten.Add("BKTO_ID");
            if (lon_ID_BKTO == null)
            {
                ls_Werte.Add(DBNull.Value);
            }
            else
            {
                ls_Werte.Add((long)lon_ID_BKTO);
            }
            ls_WerteDefault.Add(0L);
            ls_KeySpalten.Add("BKTO_ID");

            ls_Spalten.Add("RENU");
            ls_Werte.Add(m_renu);
            ls_WerteDefault.Add((m_renu == null) ? "" : m_renu);
            ls_KeySpalten.Add("RENU");

            // Without an invoice date nothing is stored. The exception leaves get_ID_Rech and
            // propagates through EDIZeile.
            if (m_datum != null)
            {
                ls_Spalten.Add("DA_RECHDATUM");
                ls_Werte.Add(((DateTime)m_datum).ToShortDateString());
                ls_WerteDefault.Add((((DateTime)m_datum).ToShortDateString() == null) ? "" : ((DateTime)m_datum).ToShortDateString());
            }
            else
            {
                doError("Kein RechnungsDatum gesetzt!");
                Console.WriteLine("Kein RechnungsDatum gesetzt!");
                throw new Exception("Kein RechnungsDatum gesetzt!");
            }

            // Year and month are stored but are not key columns, so a repeated invoice with
            // another period updates the same row.
            ls_Spalten.Add("CH_RECHJAHR");
            ls_Werte.Add(sm_RechJahr);
            ls_WerteDefault.Add((sm_RechJahr == null) ? "" : sm_RechJahr);

            ls_Spalten.Add("CH_RECHMONAT");
            ls_Werte.Add(sm_RechMonat);
            ls_WerteDefault.Add((sm_RechMonat == null) ? "" : sm_RechMonat);

            // Written as DBNull here; B_SPEICHERN fills it in later through the saved column
            // lists.
            ls_Spalten.Add("STAM_JJJJ_ID");
            ls_Werte.Add(DBNull.Value);
            ls_WerteDefault.Add(0L);
            #endregion Setzen ID_RECH

            // The column lists are kept after a successful upsert, so B_SPEICHERN can write
            // STAM_JJJJ_ID into the same key row later. On a database error a log line is
            // written, and lon_ID_Rech becomes -1 instead of keeping the earlier invoice's id.
            try
            {
                lon_ID_Rech = Comand.UpdateDataGetId("RECH_JJJJ_KENNUNG", ls_Spalten, ls_WerteDefault, ls_Werte, "ID_RECH", ls_KeySpalten.ToArray());

                strTempSpalten_letzteRechKennung = ls_Spalten;
                objTempWerte_letzteRechKennung = ls_Werte;
                objTempType_letzteRechKennung = ls_WerteDefault;
                strTempKeySpalten_letzteRechKennung = ls_KeySpalten;

            }
            catch (Exception ex)
            {
                oLogDatei.Log("DB Fehler!" + ex.Message.ToString(), enum_State_LOG.Normal);
                lon_ID_Rech = -1;
            }

            // Lets the base class record the year and month of this invoice.
            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat, Comand);

            // The file link row is added only when the input file has an id, and only when the
            // pair of key-row id and file id is not found.
            if (lon_IDausEDI_DATEI != null)
            {
                List<string> ls_SpaltenEDIRENU = new List<string>();
                List<object> ls_WerteEDIRENU = new List<object>();
                List<object> ls_WerteEDIRENUDefault = new List<object>();
                List<string> ls_KeySpaltenEDIRENU = new List<string>();

                ls_SpaltenEDIRENU.Add("RECH_ID");
                ls_WerteEDIRENU.Add(lon_ID_Rech);
                ls_WerteEDIRENUDefault.Add(lon_ID_Rech);
                ls_KeySpaltenEDIRENU.Add("RECH_ID");

                ls_SpaltenEDIRENU.Add("RECH_EDI_ID");
                ls_WerteEDIRENU.Add(lon_IDausEDI_DATEI);
                ls_WerteEDIRENUDefault.Add((lon_IDausEDI_DATEI == null) ? (long)0 : (long)lon_IDausEDI_DATEI);
                ls_KeySpaltenEDIRENU.Add("RECH_EDI_ID");

                if (Comand.getIDbyString("RECH_JJJJ_EDI_DATEIEN", ls_SpaltenEDIRENU.ToArray(), ls_WerteEDIRENU.ToArray(), "RECH_ID", ls_KeySpaltenEDIRENU.ToArray()) < 0)
                {
                    Comand.InsertData("RECH_JJJJ_EDI_DATEIEN", ls_SpaltenEDIRENU, ls_WerteEDIRENUDefault, ls_WerteEDIRENU, ls_KeySpaltenEDIRENU);
                }
            }

            return lon_ID_Rech;
        }
        #endregion Hilfsmethoden

        #region R_SPEICHERN
        /// <summary>
        /// Stores the invoice-level data at UNT: type flags, totals and head data. Whether or not
        /// anything is stored, it finally clears the invoice memory.
        /// </summary>
        private void R_SPEICHERN()
        {

            // Once the record limit was exceeded during this run, invoices are only counted, not
            // stored.
            if (bool_CountRecordsAfertECO == false)
            {

                if (bELSY)
                {
                    if (m_datum != null)
                    {
                        DateTime _value = (DateTime)m_datum;
                        m_rechendate = (_value).ToShortDateString().Substring(2, 4);

                    }
                }

                // For collective invoices (383) the iSRA setting decides the handling.
                // Nicht_Einlesen skips storing, so the flags and the memory below stay as they
                // are. Nur_Einlesen stores the invoice with every total set to 0.
                if (m_rfn.Equals("383") && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA, 0) == enum_Konverter_Sammelrechnung.Nicht_Einlesen)
                {
                    return;
                }
                else if (m_rfn.Equals("383") && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA, 0) == enum_Konverter_Sammelrechnung.Nur_Einlesen)
                {
                    e_epreis = e_gpreis;
                    e_gpreis = 0;
                    // Rechnungssummen sind 0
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

                }

                // Gets or creates the invoice-level key row ("R"), keyed by account instead of
                // sub-account.
                lon_ID_Rech = get_ID_Rech("R");


                //Rechnungstyp in RECH_JJJJ_TYP (1=Rechnung, 2=Beleg, 4=Sammel, 8=Info)
                Brivevik.TELIS.DB.enum_RECHSTATE rs = enum_RECHSTATE.NULL;

                object[] ob_Werte = new object[2];
                object[] ob_DefaultWert = new object[2];

                string[] st_KeySpalten = new string[2];
                st_KeySpalten[0] = "RECH_ID";
                ob_Werte[0] = lon_ID_Rech;
                ob_DefaultWert[0] = lon_ID_RFN;

                st_KeySpalten[1] = "IN_RECHTYP";
                // Flags are OR-combined. A first invoice that is also a collective invoice is
                // stored as Rechnung | Erstrechnung | Sammel.
                rs = rs | (enum_RECHSTATE.Rechnung);
                if (be_erstre)
                {
                    rs = rs | (enum_RECHSTATE.Erstrechnung);
                }
                if (be_aenderung)
                {
                    rs = rs | (enum_RECHSTATE.Aenderung);
                }
                if (be_schlussre)
                {
                    rs = rs | (enum_RECHSTATE.Schlussrechnung);
                }
                if (m_rfn.Equals("383"))
                {
                    rs = rs | (enum_RECHSTATE.Sammel);
                }
                ob_Werte[1] = (long)rs;
                ob_DefaultWert[1] = rs;
                Comand.UpdateData("RECH_JJJJ_TYP", st_KeySpalten, ob_DefaultWert, ob_Werte, "RECH_ID", lon_ID_Rech);

                //Satz Belegsummen schreiben in [RECH_JJJJ_GEBUEHREN]

                List<string> ls_Spalten = new List<string>();
                List<object> ls_Werte = new List<object>();
                List<object> ls_WerteDefault = new List<object>();
                List<string> ls_KeySpalten = new List<string>();

                ls_Spalten.Add("RECH_ID");
                ls_Werte.Add(lon_ID_Rech);
                ls_WerteDefault.Add(lon_ID_Rech);
                ls_KeySpalten.Add("RECH_ID");

                ls_Spalten.Add("USTpfl");
                ls_Werte.Add(M_Rech_USTPFL);
                ls_WerteDefault.Add(M_Rech_USTPFL);

                ls_Spalten.Add("FIX");
                ls_Werte.Add(M_Rech_FIX);
                ls_WerteDefault.Add(M_Rech_FIX);

                ls_Spalten.Add("UST_FIX");
                // Tax amounts are rounded to the configured number of decimals, while the defaults
                // keep the raw value. With 2 decimals, 15.9599 becomes 15.96.
                ls_Werte.Add(Math.Round(M_Rech_USTFIX, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0)));
                ls_WerteDefault.Add(M_Rech_USTFIX);

                ls_Spalten.Add("VAR");
                ls_Werte.Add(M_Rech_VAR);
                ls_WerteDefault.Add(M_Rech_VAR);

                ls_Spalten.Add("UST_VAR");
                ls_Werte.Add(Math.Round(M_Rech_USTVAR, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0)));
                ls_WerteDefault.Add(M_Rech_USTVAR);

                ls_Spalten.Add("FREMD");
                ls_Werte.Add(M_Rech_FREMD);
                ls_WerteDefault.Add(M_Rech_FREMD);

                ls_Spalten.Add("UST_FREMD");
                ls_Werte.Add(Math.Round(M_Rech_USTFREMD, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0)));
                ls_WerteDefault.Add(M_Rech_USTFREMD);

                ls_Spalten.Add("GUTSCHRIFT");
                ls_Werte.Add(M_Rech_GUTSCHRIFT);
                ls_WerteDefault.Add(M_Rech_GUTSCHRIFT);

                ls_Spalten.Add("UST_GUTSCHRIFT");
                ls_Werte.Add(Math.Round(M_Rech_USTGUTSCHR, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0)));
                ls_WerteDefault.Add(M_Rech_USTGUTSCHR);

                ls_Spalten.Add("RABATT");
                ls_Werte.Add(M_Rech_RABATT);
                ls_WerteDefault.Add(M_Rech_RABATT);

                ls_Spalten.Add("UST_RABATT");
                ls_Werte.Add(Math.Round(M_Rech_USTRABATT, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0)));
                ls_WerteDefault.Add(M_Rech_USTRABATT);

                ls_Spalten.Add("EIN");
                ls_Werte.Add(M_Rech_EIN);
                ls_WerteDefault.Add(M_Rech_EIN);

                ls_Spalten.Add("UST_EIN");
                ls_Werte.Add(Math.Round(M_Rech_USTEIN, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0)));
                ls_WerteDefault.Add(M_Rech_USTEIN);

                ls_Spalten.Add("NETTO");
                ls_Werte.Add(M_Rech_NETTO);
                ls_WerteDefault.Add(M_Rech_NETTO);

                ls_Spalten.Add("UST");
                ls_Werte.Add(Math.Round(M_Rech_UST, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0)));
                ls_WerteDefault.Add(M_Rech_UST);

                ls_Spalten.Add("BRUTTO");
                ls_Werte.Add(Math.Round(M_Rech_BRUTTO, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0)));
                ls_WerteDefault.Add(M_Rech_BRUTTO);

                ls_Spalten.Add("UEBERTRAG");
                ls_Werte.Add(M_Rech_UEBERTRAG);
                ls_WerteDefault.Add(M_Rech_UEBERTRAG);

                ls_Spalten.Add("GESAMT");
                ls_Werte.Add(M_Rech_GESAMT);
                ls_WerteDefault.Add(M_Rech_GESAMT);

                ls_Spalten.Add("WAEHRUNG");
                ls_Werte.Add(m_waehrung);
                ls_WerteDefault.Add((m_waehrung == null) ? "" : m_waehrung);

                lon_ID_Rech_GEB = Comand.InsertDataGetNewId("RECH_JJJJ_GEBUEHREN", ls_Spalten, ls_WerteDefault, ls_Werte, "ID_RECH_JJJJ_GEB");

                //Satz Rechnungsposten in DP.RECH_JJJJ_DATEN

                ls_Spalten = new List<string>();
                ls_Werte = new List<object>();
                ls_WerteDefault = new List<object>();
                ls_KeySpalten = new List<string>();

                ls_Spalten.Add("RECH_ID");
                ls_Werte.Add(lon_ID_Rech);
                ls_WerteDefault.Add(lon_ID_Rech);
                ls_KeySpalten.Add("RECH_ID");

                // Optional head data is added only when it is present, so an update leaves
                // existing values for missing fields unchanged.
                if (!m_kundennr.Equals(string.Empty))
                {
                    ls_Spalten.Add("KUNDENNR");
                    ls_Werte.Add(m_kundennr);
                    ls_WerteDefault.Add((m_kundennr == null) ? "" : m_kundennr);
                }

                if (m_vondate != null)
                {
                    ls_Spalten.Add("VONDATE");
                    ls_Werte.Add(((DateTime)m_vondate).ToShortDateString());
                    ls_WerteDefault.Add((((DateTime)m_vondate).ToShortDateString() == null) ? "" : ((DateTime)m_vondate).ToShortDateString());
                }

                if (m_bisdate != null)
                {
                    ls_Spalten.Add("BISDAT");
                    ls_Werte.Add(((DateTime)m_bisdate).ToShortDateString());
                    ls_WerteDefault.Add((((DateTime)m_bisdate).ToShortDateString() == null) ? "" : ((DateTime)m_bisdate).ToShortDateString());
                }

                if (!m_hauptrfn.Equals(string.Empty))
                {
                    ls_Spalten.Add("HAUPTRFN");
                    ls_Werte.Add(m_hauptrfn);
                    ls_WerteDefault.Add((m_hauptrfn == null) ? "" : m_hauptrfn);
                }

                if (m_faellig != null)
                {
                    ls_Spalten.Add("FAELLIG");
                    ls_Werte.Add(((DateTime)m_faellig).ToShortDateString());
                    ls_WerteDefault.Add((((DateTime)m_faellig).ToShortDateString() == null) ? "" : ((DateTime)m_faellig).ToShortDateString());
                }

                if (!m_zahlart.Equals(string.Empty))
                {
                    ls_Spalten.Add("ZAHLART");
                    ls_Werte.Add(m_zahlart);
                    ls_WerteDefault.Add((m_zahlart == null) ? "" : m_zahlart);
                }

                // Address IDs are added when NAD gave one.
                if (lon_Adress_IV_ID > 0)
                {
                    ls_Spalten.Add("ADRESSE_ID");
                    ls_Werte.Add(lon_Adress_IV_ID);
                    ls_WerteDefault.Add(lon_Adress_IV_ID);
                }

                if (lon_Adress_BY_ID > 0)
                {
                    ls_Spalten.Add("VERTRAGSPARTNER_ID");
                    ls_Werte.Add(lon_Adress_BY_ID);
                    ls_WerteDefault.Add(lon_Adress_BY_ID);
                }

                // Looks the data row up by RECH_ID. It is inserted when missing and updated
                // otherwise, and either way lon_ID_Rech ends up holding that RECH_ID.
                if (Comand.getIDbyID("RECH_JJJJ_DATEN", ls_KeySpalten.ToArray(), (long)ls_Werte.ToArray()[0], ls_Werte.ToArray(), "RECH_ID", ls_KeySpalten.ToArray()) < 0)
                {
                    lon_ID_Rech = Comand.InsertDataGetNewId("RECH_JJJJ_DATEN", ls_Spalten, ls_WerteDefault, ls_Werte, "RECH_ID", ls_KeySpalten.ToArray());
                }
                else
                {
                    Comand.UpdateData("RECH_JJJJ_DATEN", ls_Spalten.ToArray(), ls_WerteDefault.ToArray(), ls_Werte.ToArray(), "RECH_ID", lon_ID_Rech,
                        "RECH_ID", ls_KeySpalten.ToArray());
                    lon_ID_Rech = (long)ls_Werte.ToArray()[0];
                }

            }
            else
            {
                // Only counted, for the log line in KonvertierenErfolgreichFertig.
                lon_TooManyRecordsInRechnung++;
            }

            be_erstre = false;
            be_schlussre = false;
            be_aenderung = false;

            //Leeren des Rechnungsspeichers
            leereSpeicher();
        }
        #endregion METHOD R_SPEICHERN

        #region S_SCHREIBEN
        /// <summary>
        /// With bEnde set it closes the invoice: it prints the tax line and free texts into the
        /// ALLES and cover files, closes both, and then appends the voucher sums. Otherwise it
        /// prints the position sum block into both files.
        /// </summary>
        private void S_SCHREIBEN(bool bEnde)
        {
            if (bEnde)
            {
                // Expects H_LIN to have opened both writers during this message, since they are
                // used here without a null check.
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
                // bSpeichern is set before each call, because schreibeDenSatz clears it after
                // printing the full sum block. Without the second assignment the cover file would
                // receive only the tax line.
                bSpeichern = true;
                schreibeDenSatz(fEDIAllesDatei, !bEnde);
                bSpeichern = true;
                schreibeDenSatz(fEDIDeckblattDatei, !bEnde);
            }
        }
        #endregion METHOD S_SCHREIBEN

        #region schreibedieEnden
        /// <summary>
        /// Closes the open voucher writer, then reopens each voucher file of the invoice in append
        /// mode and prints the current running net sum M_BS_NETTO into it. Clearing the list starts
        /// the next invoice with no voucher files.
        /// </summary>
        private void schreibedieEnden()
        {
            if (fEDIBelegDatei != null)
            {
                fEDIBelegDatei.Close();
                fEDIBelegDatei.Dispose();
                fEDIBelegDatei = null;
            }
            foreach(string strEDIFile in lsEDIBelege)
            {
                
                fEDIBelegDatei = new StreamWriter(strEDIFile, true);
                schreibeDenSatz(fEDIBelegDatei, false);
                fEDIBelegDatei.Close();
                fEDIBelegDatei.Dispose();
                fEDIBelegDatei = null;
            }
            lsEDIBelege.Clear();
        }
        #endregion

        #region schreibeDenSatz
        private void schreibeDenSatz(StreamWriter sw_FileforRechnungsatz, bool bEnde)
        {
            // Three outputs: the full sum block (bEnde and bSpeichern), a single tax line (bEnde
            // without bSpeichern), or a separator with the running voucher net sum (no bEnde).
            if (bEnde)
            {
                if (bSpeichern == true)
                {
                    bSpeichern = false;
                    sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");
                    // Amounts are formatted as currency in the current culture and followed by the
                    // invoice currency code.
                    sw_FileforRechnungsatz.WriteLine("                                                  Summe der Positionsbeträge:                   " + (WaehrungsString(M_Rech_USTPFL.ToString("C"), 10, " ") + " " + m_waehrung));
                    sw_FileforRechnungsatz.WriteLine("                                                  Umsatzsteuer:                                 " + WaehrungsString(M_Rech_UST.ToString("C"), 10, " ") + " " + m_waehrung);
                    sw_FileforRechnungsatz.WriteLine("                                                  Brutto:                                       " + WaehrungsString(M_Rech_BRUTTO.ToString("C"), 10, " ") + " " + m_waehrung);

                    // nur anzeigen, falls ungleich 0
                    if (m_sonst != 0.00m)
                    {
                        sw_FileforRechnungsatz.WriteLine("                                                        Andere O² Leistungen (brutto):          " + (WaehrungsString((m_sonst).ToString("C"), 10, " ") + " " + m_waehrung));
                    }

                    if (M_Rech_ALIB != 0.00m)
                    {
                        sw_FileforRechnungsatz.WriteLine("                                                        Andere O² Leistungen (brutto):        " + WaehrungsString((M_Rech_ALIB).ToString("C"), 10, " ") + " " + m_waehrung);
                    }


                    if (M_Rech_MPAY != 0.00m)
                    {
                        sw_FileforRechnungsatz.WriteLine("                                                  3rd Party Anbieter (brutto):                  " + (WaehrungsString((M_Rech_MPAY).ToString("C"), 10, " ") + " " + m_waehrung));
                    }

                    // Ausgabe bisheriger Übertrag
                    if (M_Rech_UEBERTRAG != 0.00m)
                    {
                        sw_FileforRechnungsatz.WriteLine("                                                  Übertrag Vormonat:                            " + (WaehrungsString((M_Rech_UEBERTRAG).ToString("C"), 10, " ") + " " + m_waehrung));
                    }

                    sw_FileforRechnungsatz.WriteLine("                                                                                              " + "================");

                    if (m_last != 0.00m)
                    {
                        sw_FileforRechnungsatz.WriteLine("                                                  Lastschriftbetrag:                            " + (WaehrungsString((m_last).ToString("C"), 10, " ") + " " + m_waehrung));
                    }
                    sw_FileforRechnungsatz.WriteLine("                                                  zu zahlender Betrag:                          " + (WaehrungsString((M_Rech_GESAMT).ToString("C"), 10, " ") + " " + m_waehrung));
                    sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");
                }
                else
                {
                    sw_FileforRechnungsatz.WriteLine("   Enthaltene Umsatzsteuer  " + deUmsatzsteuersatzH.ToString("C") + " %  aus     " + M_Rech_USTPFL.ToString("C") + " " + m_waehrung + ":     " + M_Rech_UST.ToString("C") + " " + m_waehrung);
                }

            }
            else
            {
                sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");
                sw_FileforRechnungsatz.WriteLine("                                                  Summe der Positionsbeträge:                   " + (WaehrungsString(M_BS_NETTO.ToString("C"), 10, " ") + " " + m_waehrung));
            }
        }
        #endregion


        #region schreibedasENDE
        private void schreibedasENDE(StreamWriter sw_FileforRechnungsatz)
        {
            // Prints the header rate, the taxable amount and the tax, followed by the INV and SUR
            // free texts collected by H_FTX.
            sw_FileforRechnungsatz.WriteLine("   Enthaltene Umsatzsteuer  " + WaehrungsString(deUmsatzsteuersatzH.ToString("C"), 7, " ") + " %  aus     " + WaehrungsString(M_Rech_USTPFL.ToString("C"), 10, " ") + " " + m_waehrung + ":     " + WaehrungsString(M_Rech_UST.ToString("C"), 10, " ") + " " + m_waehrung);

            sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");

            sw_FileforRechnungsatz.WriteLine(sH_FTX); //INV
            sw_FileforRechnungsatz.WriteLine(sH_FTX_SUR); //SUR
            sw_FileforRechnungsatz.WriteLine("______________________________________________________________________________________________________________");

        }
        #endregion


        #region leereSpeicher
        /// <summary>
        /// Resets the invoice memory, the invoice items and the voucher amounts, and resets the
        /// sign to +1. The running voucher sums M_BS_* and the item fields are not reset here.
        /// </summary>
        private void leereSpeicher()
        {
            //Satz Rechnungsspeicher leeren
            m_fkto = string.Empty;
            m_kundennr = string.Empty;
            m_bkto = string.Empty;
            m_KST = string.Empty;
            m_feld2 = string.Empty;
            m_feld5 = string.Empty;
            m_feld7 = string.Empty;
            m_feld8 = string.Empty;
            m_feld9 = string.Empty;
            m_feld10 = string.Empty;
            bm_erstre = false;
            bm_schlussre = false;
            bm_aenderung = false;
            m_rechendate = string.Empty;
            M_Rech_ALIB = 0.00m;
            m_sonst = 0.00m;
            m_last = 0.00m;
            M_Rech_MPAY = 0.00m;
            M_Rech_FIX = 0.00m;
            M_Rech_VAR = 0.00m;
            M_Rech_EIN = 0.00m;
            M_Rech_FREMD = 0.00m;
            M_Rech_RABATT = 0.00m;
            M_Rech_GUTSCHRIFT = 0.00m;
            M_Rech_NETTO = 0.00m;
            M_Rech_USTPFL = 0.00m;
            M_Rech_USTFIX = 0.00m;
            M_Rech_USTVAR = 0.00m;
            M_Rech_USTEIN = 0.00m;
            M_Rech_USTFREMD = 0.00m;
            M_Rech_USTRABATT = 0.00m;
            M_Rech_USTGUTSCHR = 0.00m;
            M_Rech_UST = 0.00m;
            M_Rech_BRUTTO = 0.00m;
            M_Rech_UEBERTRAG = 0.00m;
            M_Rech_GESAMT = 0.00m;

            //Satz Rechnungsposten
            m_datum = null;
            m_vondate = null;
            m_bisdate = null;
            m_waehrung = string.Empty;
            m_renu = string.Empty;
            m_hauptrfn = string.Empty;
            m_faellig = null;
            m_zahlart = string.Empty;

            //Satz Belegsummenspeicher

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
            M_WAEHRUNG = "";

            // Restores the positive sign, because a credit-note sign from H_BGM must not carry
            // into the next invoice.
            vorzeichen = 1;
            // Drops the item ids of the finished invoice, so EPOS_TEXT rows of the next invoice
            // cannot point at them.
            lon_ID_EPOS.Clear();
        }
        #endregion

        #region Spciehren der Einzelposition
        /// <summary>
        /// Stores one item in EPOS, together with its product family, charge group and extra texts,
        /// and then resets the item buffer whether it was stored or not.
        /// </summary>
        private void EPOS_SPEICHERN()
        {
            if (bool_CountRecordsAfertECO == false)
            {

                List<string> ls_Spalten = new List<string>();
                List<object> ls_Werte = new List<object>();
                List<object> ls_WerteDefault = new List<object>();

                //Satz Einzelposition schreiben

                ls_Spalten.Add("RECH_ID");
                // With no key row yet (0 after UNH), get_ID_Rech("B") creates one. It assigns
                // lon_ID_Rech as a side effect before the default below is added, so both lists
                // carry the new id.
                if (lon_ID_Rech.Equals(0))
                {
                    ls_Werte.Add(get_ID_Rech("B"));
                    ls_WerteDefault.Add(lon_ID_Rech);
                }
                else
                {
                    ls_Werte.Add(lon_ID_Rech);
                    ls_WerteDefault.Add(lon_ID_Rech);
                }

                // FKTO is stored untruncated here, while the key row cuts it to 35 characters.
                ls_Spalten.Add("FKTO");
                ls_Werte.Add(m_fkto);
                ls_WerteDefault.Add("");

                ls_Spalten.Add("BKTO_ID");
                if (lon_ID_BKTO == null)
                {
                    ls_Werte.Add(DBNull.Value);
                }
                else
                {
                    ls_Werte.Add((long)lon_ID_BKTO);
                }
                ls_WerteDefault.Add(0L);

                // KUNDENNR receives the account number, or DBNull when there is none.
                ls_Spalten.Add("KUNDENNR");
                if (m_bkto.Equals(string.Empty))
                {
                    ls_Werte.Add(DBNull.Value);
                }
                else
                {
                    ls_Werte.Add(m_bkto);
                }
                ls_WerteDefault.Add("");

                // In DataSet mode (bo_SchreibeZuDB false) optional columns are added even when
                // empty. With direct writes, empty values are left out. The single '|' evaluates
                // both sides but gives the same result as '||'.
                if (!e_fg_nr.Equals(string.Empty) | Comand.bo_SchreibeZuDB == false)
                {
                    ls_Spalten.Add("ARTIKELNR");
                    ls_Werte.Add(e_fg_nr);
                    ls_WerteDefault.Add(((e_fg_nr == null) ? string.Empty : e_fg_nr));
                }

                ls_Spalten.Add("VERBINDUNG");
                ls_Werte.Add(e_verbindung);
                ls_WerteDefault.Add(e_verbindung);

                ls_Spalten.Add("MENGE");
                ls_Werte.Add(e_menge);
                ls_WerteDefault.Add(e_menge);

                if (!e_text.Equals(string.Empty) | Comand.bo_SchreibeZuDB == false)
                {
                    ls_Spalten.Add("TEXT");
                    ls_Werte.Add(e_text);
                    ls_WerteDefault.Add(((e_text == null) ? string.Empty : e_text));
                }

                ls_Spalten.Add("EPREIS");
                ls_Werte.Add(e_epreis);
                ls_WerteDefault.Add(e_epreis);

                ls_Spalten.Add("GPREIS");
                ls_Werte.Add(e_gpreis);
                ls_WerteDefault.Add(e_gpreis);

                ls_Spalten.Add("UST");
                ls_Werte.Add(deUmsatzsteuersatzD);
                ls_WerteDefault.Add(deUmsatzsteuersatzD);

                if (e_vondate != null || Comand.bo_SchreibeZuDB == false)
                {
                    ls_Spalten.Add("VONDATUM");
                    ls_Werte.Add((e_vondate != null) ? ((DateTime)e_vondate).ToShortDateString() : null);
                    ls_WerteDefault.Add((e_vondate != null) ? ((DateTime)e_vondate).ToShortDateString() : string.Empty);
                }
                if (e_bisdate != null || Comand.bo_SchreibeZuDB == false)
                {
                    ls_Spalten.Add("BISDATUM");
                    ls_Werte.Add((e_bisdate != null) ? ((DateTime)e_bisdate).ToShortDateString() : null);
                    ls_WerteDefault.Add((e_bisdate != null) ? ((DateTime)e_bisdate).ToShortDateString() : string.Empty);
                }

                // The product family gets one EPOS_CTPF row per family and RFN code, and the item
                // references its id.
                if (!e_pf.Equals(string.Empty) | Comand.bo_SchreibeZuDB == false)
                {
                    List<string> ls_SpaltenPROD = new List<string>();
                    List<object> ls_WertePROD = new List<object>();
                    List<object> ls_WertePRODDefault = new List<object>();
                    List<string> ls_KeySpaltenPROD = new List<string>();

                    ls_SpaltenPROD.Add("CH_PRODFAM_IDS");
                    ls_WertePROD.Add(e_pf);
                    ls_WertePRODDefault.Add((e_pf == null) ? "" : e_pf);
                    ls_KeySpaltenPROD.Add("CH_PRODFAM_IDS");

                    ls_SpaltenPROD.Add("CH_RFN");
                    ls_WertePROD.Add(m_rfn);
                    ls_WertePRODDefault.Add((m_rfn == null) ? "" : m_rfn);
                    ls_KeySpaltenPROD.Add("CH_RFN");

                    long lon_ID_Prod = Comand.UpdateDataGetId("EPOS_CTPF", ls_SpaltenPROD, ls_WertePRODDefault, ls_WertePROD, "ID_EPOS_CTPF", ls_KeySpaltenPROD.ToArray());

                    // A negative id is taken as failure and leaves the column out, except in
                    // DataSet mode.
                    if (lon_ID_Prod >= 0 || Comand.bo_SchreibeZuDB == false)
                    {
                        ls_Spalten.Add("CH_PRODFAM_ID");
                        ls_Werte.Add(lon_ID_Prod);
                        ls_WerteDefault.Add(lon_ID_Prod);
                    }
                }

                if (ie_ggruppe != null || se_ggruppe != null)
                {
                    List<string> ls_SpaltenGG = new List<string>();
                    List<object> ls_WerteGG = new List<object>();
                    List<object> ls_WerteGGDefault = new List<object>();
                    List<string> ls_KeySpaltenGG = new List<string>();
                    if (ie_ggruppe != null)
                    {
                        ls_SpaltenGG.Add("CH_GEBGRUPPE_IDS");
                        // "{00}" is placeholder 0, so the group number is written as its plain
                        // text: 38 becomes "38".
                        ls_WerteGG.Add(String.Format("{00}", ie_ggruppe));
                        ls_WerteGGDefault.Add((ie_ggruppe != null) ? ie_ggruppe : 0);
                        ls_KeySpaltenGG.Add("CH_GEBGRUPPE_IDS");
                    }
                    else if (se_ggruppe != null)
                    {

                        // A group text longer than 8 characters uses its first 8 as the id text
                        // and keeps the full text as name. For example "Monatliche Gebühren" gives
                        // "Monatlic". A shorter text is the key itself. A text of exactly 8
                        // characters adds neither, which leaves CH_RFN as the only key.
                        if (se_ggruppe.Length > 8)
                        {

                            ls_SpaltenGG.Add("CH_GEBGRUPPE_IDS");
                            ls_WerteGG.Add(se_ggruppe.Substring(0, 8));
                            ls_WerteGGDefault.Add((se_ggruppe.Substring(0, 8) == null) ? string.Empty : se_ggruppe.Substring(0, 8));

                            ls_SpaltenGG.Add("VC_NAME");
                            ls_WerteGG.Add(se_ggruppe);
                            ls_WerteGGDefault.Add((ie_ggruppe != null) ? ie_ggruppe : 0);

                        }
                        else if (se_ggruppe.Length < 8)
                        {
                            ls_SpaltenGG.Add("CH_GEBGRUPPE_IDS");
                            ls_WerteGG.Add(se_ggruppe);
                            ls_WerteGGDefault.Add((se_ggruppe == null) ? string.Empty : se_ggruppe);

                            ls_KeySpaltenGG.Add("CH_GEBGRUPPE_IDS");
                        }
                    }

                    ls_SpaltenGG.Add("CH_RFN");
                    ls_WerteGG.Add(m_rfn);
                    ls_WerteGGDefault.Add((m_rfn == null) ? string.Empty : m_rfn);
                    ls_KeySpaltenGG.Add("CH_RFN");

                    long lon_ID_GG = Comand.UpdateDataGetId("EPOS_CTGGRUPPE", ls_SpaltenGG, ls_WerteGGDefault, ls_WerteGG, "ID_EPOS_GEBGRUPPE", ls_KeySpaltenGG.ToArray());

                    // The charge group is linked only when the upsert returned a non-negative id.
                    if (lon_ID_GG >= 0)
                    {
                        ls_Spalten.Add("CH_GEBGRUPPE_ID");
                        ls_Werte.Add(lon_ID_GG);
                        ls_WerteDefault.Add(lon_ID_GG);
                    }
                }
                if (m_datum != null || Comand.bo_SchreibeZuDB == false)
                {
                    ls_Spalten.Add("EXDATE");
                    ls_Werte.Add(((DateTime)m_datum).ToShortDateString());
                    ls_WerteDefault.Add((((DateTime)m_datum).ToShortDateString() == null) ? string.Empty : ((DateTime)m_datum).ToShortDateString());
                }

                if (!m_waehrung.Equals(string.Empty) | Comand.bo_SchreibeZuDB == false)
                {
                    ls_Spalten.Add("WAEHRUNG");
                    ls_Werte.Add(m_waehrung);
                    ls_WerteDefault.Add((m_waehrung == null) ? string.Empty : m_waehrung);
                }

                if (!e_meinheit.Equals(string.Empty) | Comand.bo_SchreibeZuDB == false)
                {
                    ls_Spalten.Add("MEINHEIT");
                    ls_Werte.Add(e_meinheit);
                    ls_WerteDefault.Add((e_meinheit == null) ? string.Empty : e_meinheit);
                }

                // The phone column takes the item's own number and falls back to the main number.
                // It is added when either one is set, or always in DataSet mode.
                if (!(e_rufnummer.Equals(string.Empty) & m_hauptrfn.Equals(string.Empty)) | Comand.bo_SchreibeZuDB == false)
                {
                    ls_Spalten.Add("RUFNUMMER");
                    if (!e_rufnummer.Equals(string.Empty))
                    {
                        ls_Werte.Add(e_rufnummer);
                        ls_WerteDefault.Add((e_rufnummer == null) ? string.Empty : e_rufnummer);
                    }
                    else
                    {
                        ls_Werte.Add(m_hauptrfn);
                        ls_WerteDefault.Add((m_hauptrfn == null) ? string.Empty : m_hauptrfn);
                    }
                }

                if (!e_referenz.Equals(string.Empty) | Comand.bo_SchreibeZuDB == false)
                {
                    ls_Spalten.Add("REFERENZ");
                    ls_Werte.Add(e_referenz);
                    ls_WerteDefault.Add((e_referenz == null) ? string.Empty : e_referenz);
                }

                // The new id is appended, and the extra texts below attach to it as the last entry
                // of the list.
                lon_ID_EPOS.Add(Comand.InsertDataGetNewId("EPOS", ls_Spalten, ls_WerteDefault, ls_Werte, "ID_EPOS"));

                //Positionstext in DP.EPOS_TEXT
                List<string> ls_SpaltenET = new List<string>();
                List<object> ls_WerteET = new List<object>();
                List<object> ls_WerteETDefault = new List<object>();
                List<string> ls_KeySpaltenET = new List<string>();
                long lon_OrderID = 0;
                // Each non-empty extra text becomes its own EPOS_TEXT row. Empty texts are skipped
                // without using up a position, so ["", "A", "B"] stores A at position 0 and B at
                // position 1.
                foreach (string ls in ls_ZusatzText)
                {
                    if (ls.Equals(string.Empty)) continue;

                    ls_SpaltenET.Add("EPOS_ID");
                    ls_WerteET.Add(lon_ID_EPOS[lon_ID_EPOS.Count - 1]);
                    ls_WerteETDefault.Add(lon_ID_EPOS[lon_ID_EPOS.Count - 1]);

                    ls_SpaltenET.Add("VC_TEXT");
                    ls_WerteET.Add(ls);
                    ls_WerteETDefault.Add((ls == null) ? string.Empty : ls);

                    ls_SpaltenET.Add("IN_POSITION");
                    ls_WerteET.Add(lon_OrderID);
                    ls_WerteETDefault.Add(lon_OrderID);

                    lon_OrderID++;

                    // The lists are emptied after each insert so that the next text starts with a
                    // fresh set of columns.
                    Comand.InsertData("EPOS_TEXT", ls_SpaltenET, ls_WerteETDefault, ls_WerteET, ls_KeySpaltenET);
                    ls_SpaltenET.Clear();
                    ls_WerteET.Clear();
                    ls_WerteETDefault.Clear();
                    ls_KeySpaltenET.Clear();
                }
                // Cleared only when the item was stored. Over the limit it stays set, so the next
                // LIN still runs B_SCHREIBEN and this method.
                bEpSpeichern = false;
            }
            else
            {
                lon_TooManyRecordsInEinzelposition++;
            }
            //Leeren des Einzelpositionsspeichers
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
        #endregion METHOD EPOS_SPEICHERN

        #region METHOD EPOS_SCHREIBEN
        private void EPOS_SCHREIBEN()
        {
            if (fEDIBelegDatei == null)
            {
                schreibeDenHeader(fEDIBelegDatei, true);
            }
        }
        #endregion METHOD E_SCHREIBEN

        #region METHOD S_MOA
        private void S_MOA(List<string> sEdiZeile)
        {
            // The second element holds qualifier, amount and possibly more components. The amount
            // is multiplied by the invoice sign, so for a credit note "77:119.00" gives a gross
            // total of -119.00.
            List<string> a = explode(cES, sEdiZeile[1], cRI);
            decimal b = StringToDecimal(a[1]);
            switch (a[0])
            {
                //Rechnungssumme
                case "9": M_Rech_GESAMT = b * vorzeichen; break;

                //Rechnungssumme
                case "77": M_Rech_BRUTTO = b * vorzeichen;
                    // For EMM the gross amount is also taken as the amount payable.
                    if (m_rfn.Equals("EMM"))
                    {
                        M_Rech_GESAMT = b * vorzeichen;
                    }
                    break;

                case "79": M_Rech_NETTO = (b * vorzeichen); break;

                //Rechnungssumme
                case "125":
                    // Only the first non-zero value is kept, and later 125 or 124 segments in the
                    // same footer are ignored.
                    if (M_Rech_USTPFL == 0)
                    {
                        M_Rech_USTPFL = b * vorzeichen;
                    }
                    break;

                //Rechnungssumme
                case "124":
                    if (M_Rech_UST == 0)
                    {
                        M_Rech_UST = b * vorzeichen;
                    }
                    break;
                case "136": M_Rech_UEBERTRAG = b * vorzeichen; break;

                // Folgende fälschlich als Summe deklarierte Felder werden einzelnen Posten zugewiesen
                case "132": M_Rech_MPAY = (b * vorzeichen); break;       // mpay 
                case "264": m_sonst = b * vorzeichen; break;             // andere 
                case "211": m_last = b * vorzeichen; break;             // letztschrift 
            } //endswitch
        }
        #endregion METHOD S_MOA

        #region METHOD D_MOA
        /// <summary>
        /// Sets the amounts of the current item from its qualifier. A third component "9" marks the
        /// amount as information only: it moves into the unit price, the total becomes 0, and no
        /// voucher is stored for it.
        /// </summary>
        private void D_MOA(List<string> sEdiZeile)
        {
            List<string> a = explode(cES, sEdiZeile[1], cRI);
            decimal b = StringToDecimal(a[1]);
            switch (a[0])
            {
                // Qualifier 38 makes the item an information amount. B_SPEICHERN later moves its
                // total into the unit price and flags the voucher row as Info.
                case "38":
                    ie_ggruppe = 38;
                    ls_ZusatzText.Add(" Informationsbetrag");
                    e_gpreis = (b * vorzeichen);
                    if (a.Count > 2)
                    {
                        if (a[2].Equals("9"))
                        {
                            e_epreis = e_gpreis;
                            e_gpreis = 0;
                            bSpeichern = false;
                        };
                    }
                    break;

                // The discount text uses r_proz, and the amount is taken without the invoice sign.
                case "25":
                    ls_ZusatzText.Add(" Rabatt " + r_proz + " % aus " + (b.ToString()));
                    r_proz = "0";
                    e_gpreis = (b);
                    break;

                // Without a third component, bSpeichern keeps the value set by D_LIN.
                case "66":
                    e_gpreis = b * vorzeichen;
                    if (a.Count > 2)
                    {
                        if (a[2].Equals("9"))
                        {
                            e_epreis = e_gpreis;
                            e_gpreis = 0;
                            bSpeichern = false;
                        }
                        else
                        {
                            bSpeichern = true;
                        }
                    }
                    break;

                // Qualifier 203 puts the amount into the ALIB sums in B_SPEICHERN.
                case "203":
                    ie_ggruppe = 203; //Close_User_Group
                    e_gpreis = b * vorzeichen;
                    if (a.Count > 2)
                    {
                        if (a[2].Equals("9"))
                        {
                            e_epreis = e_gpreis;
                            e_gpreis = 0;
                            bSpeichern = false;
                        }
                        else
                        {
                            bSpeichern = true;
                        }
                    }
                    break;

                // Qualifier 132 puts the amount into the MPAY sums in B_SPEICHERN.
                case "132":
                    ie_ggruppe = 132; //MPAY
                    e_gpreis = b * vorzeichen;
                    if (a.Count > 2)
                    {
                        if (a[2].Equals("9"))
                        {
                            e_epreis = e_gpreis;
                            e_gpreis = 0;
                            bSpeichern = false;
                        }
                        else
                        {
                            bSpeichern = true;
                        }
                    }
                    break;

                default:
                    // Other qualifiers starting with "T" count as information. Their amount
                    // becomes the unit price only when the item has no amount yet.
                    if (a[0].Substring(0, 1).Equals("T"))
                    {
                        ls_ZusatzText.Add(" Informationsbetrag");
                        if (e_epreis == 0 && e_gpreis == 0)
                        {
                            e_epreis = b;
                        }
                    }
                    break;
            } //endswitch

            // Any item MOA marks the item to be stored and printed at the next LIN or UNS.
            bEpSpeichern = true;
        }
        #endregion METHOD D_MOA

        #region METHOD D_IMD
        private void D_IMD(List<string> sEdiZeile)
        {
            // The fourth element carries the description code in component 2 and the texts in
            // components 4 and 5.
            List<string> a = explode(cES, sEdiZeile[3], true, cRI);
            switch (a[1])
            {
                case "VI2": e_text = a[3]; break;
                case "VI3": ls_ZusatzText.Add(a[3] + a[4]); break;
                // VI4 carries the phone number, which serves as both the item number and the
                // sub-account. A change against the previous sub-account restarts the running
                // voucher sums, and the first number seen only becomes the reference.
                case "VI4":
                    m_fkto = a[3];
                    e_rufnummer = m_fkto;
                    if (str_VorherigesFKTO.Equals(string.Empty))
                    {
                        str_VorherigesFKTO = m_fkto;
                    }
                    else if (m_fkto.Equals(str_VorherigesFKTO))
                    {
                        bo_FKTOGewechselt = false;
                    }
                    else
                    {
                        bo_FKTOGewechselt = true;
                        str_VorherigesFKTO = m_fkto;
                        leereBelegSummen();
                    }

                    break;

                default:
                    // On a level-1 LIN the text is the charge-group name that B_SPEICHERN uses to
                    // pick the FIX, VAR or GUTSCHRIFT column.
                    if (iStufe.Equals(1))
                    {
                        ls_ZusatzText.Add(a[3]);
                        se_ggruppe = a[3];
                    }
                    else
                    {
                        ls_ZusatzText.Add(a[3] + a[4]);
                    }
                    break;
            }
        }
        #endregion METHOD D_IMD

        #region METHOD D_LIN
        /// <summary>
        /// The level is taken from the last LIN element, and Parse throws if it is not numeric.
        /// Level 1 starts a voucher with sub-account bkto+"B". Level 2 adds an empty text line, and
        /// stores only for 95A. Level 3 always stores. The charge group of the previous item's MOA
        /// is cleared, as that item has been stored by now.
        /// </summary>
        private void D_LIN(List<string> sEdiZeile)
        {
            ie_ggruppe = null;
            string a = sEdiZeile[1];
            iStufe = Int32.Parse(sEdiZeile[sEdiZeile.Count - 1]);
            switch (iStufe)
            {
                case 0: break;

                case 1:
                    e_rufnummer = string.Empty;
                    bSpeichern = false;
                    // A level-1 item uses the account number with "B" appended as its sub-account,
                    // and it is compared with the previous one in the same way as in D_IMD.
                    m_fkto = m_bkto + "B";
                    if (str_VorherigesFKTO.Equals(string.Empty))
                    {
                        str_VorherigesFKTO = m_fkto;
                    }
                    else if (m_fkto.Equals(str_VorherigesFKTO))
                    {
                        bo_FKTOGewechselt = false;
                    }
                    else
                    {
                        bo_FKTOGewechselt = true;
                        str_VorherigesFKTO = m_fkto;
                        leereBelegSummen();
                    }
                    e_text = string.Empty;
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
            }
        }
        #endregion METHOD D_LIN

        #region METHOD B_SPEICHERN
        /// <summary>
        /// Stores the voucher of the finished item: the type flags, the running voucher sums in
        /// RECH_JJJJ_GEBUEHREN, the head data in RECH_JJJJ_DATEN and, if configured, master fields
        /// linked to the key row.
        /// </summary>
        private void B_SPEICHERN()
        {
            // Over the record limit the flag is set and only counted. R_SPEICHERN and
            // EPOS_SPEICHERN check that flag, so nothing more is stored for the rest of the run.
            if (isRecordsInECOLimit(sm_RechJahr, sm_RechMonat))
            {
                if (bELSY)
                {
                    if (m_datum != null)
                    {
                        DateTime _value = (DateTime)m_datum;
                        m_rechendate = (_value).ToShortDateString().Substring(2, 4);
                    }
                }

                if (m_rfn.Equals("383") && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_TWO, 0) == enum_Konverter_Sammelrechnung.Nicht_Einlesen)
                {
                    return;
                }
                else if (m_rfn.Equals("383") && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_TWO, 0) == enum_Konverter_Sammelrechnung.Nur_Einlesen)
                {
                    e_epreis = e_gpreis;
                    e_gpreis = 0;
                }

                // Gets or creates the voucher key row for the current sub-account ("B"), whose id
                // all tables below use.
                lon_ID_Rech = get_ID_Rech("B");

                //Rechnungstyp in RECH_JJJJ_TYP (1=Rechnung, 2=Beleg, 4=Sammel, 8=Info)
                Brivevik.TELIS.DB.enum_RECHSTATE rs = enum_RECHSTATE.NULL;

                object[] ob_Werte = new object[2];
                object[] ob_DefaultWert = new object[2];

                string[] st_KeySpalten = new string[2];
                st_KeySpalten[0] = "RECH_ID";
                ob_Werte[0] = lon_ID_Rech;
                ob_DefaultWert[0] = lon_ID_Rech;

                st_KeySpalten[1] = "IN_RECHTYP";
                rs = rs | (enum_RECHSTATE.Beleg);
                if (be_erstre)
                {
                    rs = rs | (enum_RECHSTATE.Erstrechnung);
                }
                if (be_aenderung)
                {
                    rs = rs | (enum_RECHSTATE.Aenderung);
                }
                if (be_schlussre)
                {
                    rs = rs | (enum_RECHSTATE.Schlussrechnung);
                }
                if (m_rfn.Equals("383"))
                {
                    rs = rs | (enum_RECHSTATE.Sammel);
                }
                // The flag check on the nullable group is true only when the group has the value
                // 38.
                if (ie_ggruppe.Equals(38))
                {
                    rs = rs | (enum_RECHSTATE.Info);
                }
                ob_Werte[1] = (long)rs;
                ob_DefaultWert[1] = (long)rs;
                Comand.UpdateData("RECH_JJJJ_TYP", st_KeySpalten, ob_DefaultWert, ob_Werte, "RECH_ID", lon_ID_Rech);

                decimal m_ALIB = 0.00m, m_MPAY = 0.00m, m_FIX = 0.00m, m_VAR = 0.00m, m_EIN = 0.00m;
                decimal m_FREMD = 0.00m, m_RABATT = 0.00m, m_GUTSCHRIFT = 0.00m, m_NETTO = 0.00m, m_USTPFL = 0.00m;
                decimal m_USTFIX = 0.00m, m_USTVAR = 0.00m, m_USTEIN = 0.00m, m_USTFREMD = 0.00m, m_USTRABATT = 0.00m;
                decimal m_USTGUTSCHR = 0.00m, m_UST = 0.00m, m_BRUTTO = 0.00m, m_UEBERTRAG = 0.00m, m_GESAMT = 0.00m;

                // m_MPAY starts from the invoice's MPAY total so far and is added into m_GESAMT
                // below.
                m_MPAY = M_Rech_MPAY;

                // An information amount moves into the unit price, so 0 enters the sums below.
                if (ie_ggruppe.Equals(38))
                {
                    e_epreis = e_gpreis;
                    e_gpreis = 0;
                }

                // 203 and 132 go to ALIB and MPAY. Otherwise the group text decides: "Monatliche"
                // to FIX, "Verbindungen" to VAR, "Gutschriften" to GUTSCHRIFT, and anything else
                // to EIN.
                if (ie_ggruppe.Equals(203))
                {
                    M_Rech_ALIB += e_gpreis;
                    M_B_ALIB = e_gpreis;
                    m_ALIB = e_gpreis;
                }
                else if (ie_ggruppe.Equals(132))
                {
                    M_Rech_MPAY += e_gpreis;
                    M_B_MPAY = e_gpreis;
                }
                else if (se_ggruppe.StartsWith("Monatliche"))
                {
                    //FixBetragsSummenmonatliche
                    M_Rech_FIX += e_gpreis;
                    M_B_FIX = e_gpreis;
                    m_FIX = e_gpreis;
                    // Tax is added only when the header rate is non-zero, but it is computed with
                    // the item rate. For 10.00 at 19, 1.90 is added to the invoice and voucher
                    // tax.
                    if (deUmsatzsteuersatzH != 0)
                    {
                        M_Rech_USTFIX += ((e_gpreis * deUmsatzsteuersatzD) / 100);
                        M_B_USTFIX = ((e_gpreis * deUmsatzsteuersatzD) / 100);
                        m_USTFIX = ((e_gpreis * deUmsatzsteuersatzD) / 100);
                    }
                }
                else if (se_ggruppe.StartsWith("Verbindungen"))
                {
                    //VarBetragsSummenemonatliche
                    M_Rech_VAR += e_gpreis;
                    M_B_VAR = e_gpreis;
                    m_VAR = e_gpreis;
                    if (deUmsatzsteuersatzH != 0)
                    {
                        M_Rech_USTVAR += ((e_gpreis * deUmsatzsteuersatzD) / 100);
                        M_B_USTVAR = ((e_gpreis * deUmsatzsteuersatzD) / 100);
                        m_USTVAR = ((e_gpreis * deUmsatzsteuersatzD) / 100);
                    }
                }
                else if (se_ggruppe.StartsWith("Gutschriften"))
                {
                    M_Rech_GUTSCHRIFT += e_gpreis;
                    M_B_GUTSCHRIFT = e_gpreis;
                    m_GUTSCHRIFT = e_gpreis;
                    if (deUmsatzsteuersatzH != 0)
                    {
                        M_Rech_USTGUTSCHR += ((e_gpreis * deUmsatzsteuersatzD) / 100);
                        M_B_USTGUTSCHR = ((e_gpreis * deUmsatzsteuersatzD) / 100);
                        m_USTGUTSCHR = ((e_gpreis * deUmsatzsteuersatzD) / 100);
                    }
                }
                else
                {
                    M_Rech_EIN += e_gpreis;
                    M_B_EIN = e_gpreis;
                    m_EIN = e_gpreis;
                    if (deUmsatzsteuersatzH != 0)
                    {
                        M_Rech_USTEIN += ((e_gpreis * deUmsatzsteuersatzD) / 100);
                        M_B_USTEIN = ((e_gpreis * deUmsatzsteuersatzD) / 100);
                        m_USTEIN = ((e_gpreis * deUmsatzsteuersatzD) / 100);
                    }
                }
                // Net amount, taxable amount and tax of the item. For 10.00 at 19 this gives UST
                // 1.90, BRUTTO 11.90, and GESAMT 11.90 plus the MPAY total.
                M_B_NETTO = e_gpreis;
                m_NETTO = e_gpreis;
                M_B_UST = 0;
                if (deUmsatzsteuersatzD != 0)
                {
                    M_B_USTPFL = e_gpreis;
                    m_USTPFL = M_B_USTPFL;
                    m_UST = ((e_gpreis * deUmsatzsteuersatzD) / 100);
                    M_B_UST = m_UST;
                }

                m_BRUTTO = M_B_NETTO + M_B_UST;
                m_GESAMT = m_BRUTTO + m_MPAY;
                M_WAEHRUNG = m_waehrung;


                List<string> ls_Spalten = new List<string>();
                List<object> ls_Werte = new List<object>();
                List<object> ls_WerteDefault = new List<object>();
                List<string> ls_KeySpalten = new List<string>();

                ls_Spalten.Add("RECH_ID");
                ls_Werte.Add(lon_ID_Rech);
                ls_WerteDefault.Add(lon_ID_Rech);
                ls_KeySpalten.Add("RECH_ID");

                //Falls noch nicht vorhanden, Belegsummen neu beginnen
                if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", ls_Spalten.ToArray(), lon_ID_Rech, ls_Werte.ToArray(), "RECH_ID", ls_KeySpalten.ToArray()) == -1)
                {
                    leereBelegSummen();
                }

                // The item is added to the running sums, and the sums, not the single amounts, are
                // what get written.
                M_BS_ALIB += m_ALIB;
                M_BS_MPAY += m_MPAY;
                M_BS_FIX += m_FIX;
                M_BS_VAR += m_VAR;
                M_BS_EIN += m_EIN;
                M_BS_FREMD += m_FREMD;
                M_BS_RABATT += m_RABATT;
                M_BS_GUTSCHRIFT += m_GUTSCHRIFT;
                M_BS_NETTO += m_NETTO;
                M_BS_USTPFL += m_USTPFL;
                M_BS_USTFIX += m_USTFIX;
                M_BS_USTVAR += m_USTVAR;
                M_BS_USTEIN += m_USTEIN;
                M_BS_USTFREMD += m_USTFREMD;
                M_BS_USTRABATT += m_USTRABATT;
                M_BS_USTGUTSCHR += m_USTGUTSCHR;
                M_BS_UST += m_UST;
                M_BS_BRUTTO += m_BRUTTO;
                M_BS_UEBERTRAG += m_UEBERTRAG;
                M_BS_GESAMT += m_GESAMT;

                m_ALIB = M_BS_ALIB;
                m_MPAY = M_BS_MPAY;
                m_FIX = M_BS_FIX;
                m_VAR = M_BS_VAR;
                m_EIN = M_BS_EIN;
                m_FREMD = M_BS_FREMD;
                m_RABATT = M_BS_RABATT;
                m_GUTSCHRIFT = M_BS_GUTSCHRIFT;
                m_NETTO = M_BS_NETTO;
                m_USTPFL = M_BS_USTPFL;
                m_USTFIX = M_BS_USTFIX;
                m_USTVAR = M_BS_USTVAR;
                m_USTEIN = M_BS_USTEIN;
                m_USTFREMD = M_BS_USTFREMD;
                m_USTRABATT = M_BS_USTRABATT;
                m_USTGUTSCHR = M_BS_USTGUTSCHR;
                m_UST = M_BS_UST;
                m_BRUTTO = M_BS_BRUTTO;
                m_UEBERTRAG = M_BS_UEBERTRAG;
                m_GESAMT = M_BS_GESAMT;

                // Only these amounts are rounded to the configured decimals. The tax amounts,
                // BRUTTO and GESAMT are written unrounded.
                m_ALIB = Math.Round(m_ALIB, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                m_MPAY = Math.Round(m_MPAY, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                m_FIX = Math.Round(m_FIX, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                m_VAR = Math.Round(m_VAR, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                m_EIN = Math.Round(m_EIN, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                m_FREMD = Math.Round(m_FREMD, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                m_RABATT = Math.Round(m_RABATT, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                m_GUTSCHRIFT = Math.Round(m_GUTSCHRIFT, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                m_NETTO = Math.Round(m_NETTO, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                m_USTPFL = Math.Round(m_USTPFL, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                m_UEBERTRAG = Math.Round(m_UEBERTRAG, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));


                ls_Spalten.Add("MKST");
                ls_Werte.Add("0");
                ls_WerteDefault.Add("0");

                ls_Spalten.Add("ALIB");
                ls_Werte.Add(m_ALIB);
                ls_WerteDefault.Add(m_ALIB);

                ls_Spalten.Add("MPAY");
                ls_Werte.Add(m_MPAY);
                ls_WerteDefault.Add(m_MPAY);

                ls_Spalten.Add("FIX");
                ls_Werte.Add(m_FIX);
                ls_WerteDefault.Add(m_FIX);

                ls_Spalten.Add("UST_FIX");
                ls_Werte.Add(m_USTFIX);
                ls_WerteDefault.Add(m_USTFIX);

                ls_Spalten.Add("VAR");
                ls_Werte.Add(m_VAR);
                ls_WerteDefault.Add(m_VAR);

                ls_Spalten.Add("UST_VAR");
                ls_Werte.Add(m_USTVAR);
                ls_WerteDefault.Add(m_USTVAR);

                ls_Spalten.Add("FREMD");
                ls_Werte.Add(m_FREMD);
                ls_WerteDefault.Add(m_FREMD);

                ls_Spalten.Add("UST_FREMD");
                ls_Werte.Add(m_USTFREMD);
                ls_WerteDefault.Add(m_USTFREMD);

                ls_Spalten.Add("RABATT");
                ls_Werte.Add(m_RABATT);
                ls_WerteDefault.Add(m_RABATT);

                ls_Spalten.Add("UST_RABATT");
                ls_Werte.Add(m_USTRABATT);
                ls_WerteDefault.Add(m_USTRABATT);

                ls_Spalten.Add("GUTSCHRIFT");
                ls_Werte.Add(m_GUTSCHRIFT);
                ls_WerteDefault.Add(m_GUTSCHRIFT);


                ls_Spalten.Add("UST_GUTSCHRIFT");
                ls_Werte.Add(m_USTGUTSCHR);
                ls_WerteDefault.Add(m_USTGUTSCHR);

                ls_Spalten.Add("EIN");
                ls_Werte.Add(m_EIN);
                ls_WerteDefault.Add(m_EIN);

                ls_Spalten.Add("UST_EIN");
                ls_Werte.Add(m_USTEIN);
                ls_WerteDefault.Add(m_USTEIN);

                ls_Spalten.Add("NETTO");
                ls_Werte.Add(m_NETTO);
                ls_WerteDefault.Add(m_NETTO);

                ls_Spalten.Add("USTPFL");
                ls_Werte.Add(m_USTPFL);
                ls_WerteDefault.Add(m_USTPFL);

                ls_Spalten.Add("UST");
                ls_Werte.Add(m_UST);
                ls_WerteDefault.Add(m_UST);

                ls_Spalten.Add("BRUTTO");
                ls_Werte.Add(m_BRUTTO);
                ls_WerteDefault.Add(m_BRUTTO);

                ls_Spalten.Add("UEBERTRAG");
                // The carry-over column takes the invoice-level carry-over from the footer, not
                // the voucher sum.
                ls_Werte.Add(M_Rech_UEBERTRAG);
                ls_WerteDefault.Add(M_Rech_UEBERTRAG);

                ls_Spalten.Add("GESAMT");
                ls_Werte.Add(m_GESAMT);
                ls_WerteDefault.Add(m_GESAMT);

                ls_Spalten.Add("WAEHRUNG");
                ls_Werte.Add(m_waehrung);
                ls_WerteDefault.Add((m_waehrung == null) ? string.Empty : m_waehrung);

                // A missing fee row is inserted. An existing one is updated, and when the
                // sub-account changed since the last item, the stored values are added first and
                // become the new running sums. With FIX 20 stored and 5 running, 25 is written and
                // M_BS_FIX becomes 25.
                if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", ls_KeySpalten.ToArray(), (long)ls_Werte.ToArray()[0], ls_Werte.ToArray(), "RECH_ID", ls_KeySpalten.ToArray()) < 0)
                {
                    lon_ID_Rech_GEB = Comand.InsertDataGetNewId("RECH_JJJJ_GEBUEHREN", ls_Spalten, ls_WerteDefault, ls_Werte, "ID_RECH_JJJJ_GEB", ls_KeySpalten.ToArray());
                    bo_FKTOGewechselt = false;
                }
                else
                {
                    if (bo_FKTOGewechselt)
                    {
                        ls_Werte = AddiereBestehendeDBSummenMitWerten("RECH_JJJJ_GEBUEHREN", ls_Spalten, ls_Werte, "RECH_ID", lon_ID_Rech);
                        M_BS_ALIB = (decimal)ls_Werte[ls_Spalten.IndexOf("ALIB")];
                        M_BS_MPAY = (decimal)ls_Werte[ls_Spalten.IndexOf("MPAY")];
                        M_BS_FIX = (decimal)ls_Werte[ls_Spalten.IndexOf("FIX")];
                        M_BS_VAR = (decimal)ls_Werte[ls_Spalten.IndexOf("VAR")];
                        M_BS_EIN = (decimal)ls_Werte[ls_Spalten.IndexOf("EIN")];
                        M_BS_FREMD = (decimal)ls_Werte[ls_Spalten.IndexOf("FREMD")];
                        M_BS_RABATT = (decimal)ls_Werte[ls_Spalten.IndexOf("RABATT")];
                        M_BS_GUTSCHRIFT = (decimal)ls_Werte[ls_Spalten.IndexOf("GUTSCHRIFT")];
                        M_BS_NETTO = (decimal)ls_Werte[ls_Spalten.IndexOf("NETTO")];
                        M_BS_USTPFL = (decimal)ls_Werte[ls_Spalten.IndexOf("USTPFL")];
                        M_BS_USTFIX = (decimal)ls_Werte[ls_Spalten.IndexOf("UST_FIX")];
                        M_BS_USTVAR = (decimal)ls_Werte[ls_Spalten.IndexOf("UST_VAR")];
                        M_BS_USTEIN = (decimal)ls_Werte[ls_Spalten.IndexOf("UST_EIN")];
                        M_BS_USTFREMD = (decimal)ls_Werte[ls_Spalten.IndexOf("UST_FREMD")];
                        M_BS_USTRABATT = (decimal)ls_Werte[ls_Spalten.IndexOf("UST_RABATT")];
                        M_BS_USTGUTSCHR = (decimal)ls_Werte[ls_Spalten.IndexOf("UST_GUTSCHRIFT")];
                        M_BS_UST = (decimal)ls_Werte[ls_Spalten.IndexOf("UST")];
                        M_BS_BRUTTO = (decimal)ls_Werte[ls_Spalten.IndexOf("BRUTTO")];
                        M_BS_UEBERTRAG = (decimal)ls_Werte[ls_Spalten.IndexOf("UEBERTRAG")];
                        M_BS_GESAMT = (decimal)ls_Werte[ls_Spalten.IndexOf("GESAMT")];
                        bo_FKTOGewechselt = false;
                    }
                    Comand.UpdateData("RECH_JJJJ_GEBUEHREN", ls_Spalten.ToArray(), ls_WerteDefault.ToArray(), ls_Werte.ToArray(), "RECH_ID", lon_ID_Rech, "ID_RECH_JJJJ_GEB", ls_KeySpalten.ToArray());
                }

                //Rechnungssatz schreiben

                ls_Spalten = new List<string>();
                ls_Werte = new List<object>();
                ls_WerteDefault = new List<object>();
                ls_KeySpalten = new List<string>();

                ls_Spalten.Add("RECH_ID");
                ls_Werte.Add(lon_ID_Rech);
                ls_WerteDefault.Add((decimal)lon_ID_Rech);
                ls_KeySpalten.Add("RECH_ID");

                ls_Spalten.Add("KUNDENNR");
                ls_Werte.Add(m_kundennr);
                ls_WerteDefault.Add((m_kundennr == null) ? string.Empty : m_kundennr);

                ls_Spalten.Add("VONDATE");
                // Missing period or due dates are written as today's date, whereas R_SPEICHERN
                // leaves them out.
                ls_Werte.Add((m_vondate != null) ? ((DateTime)m_vondate).ToShortDateString() : DateTime.Now.ToShortDateString());
                ls_WerteDefault.Add((m_vondate != null) ? ((DateTime)m_vondate).ToShortDateString() : DateTime.Now.ToShortDateString());

                ls_Spalten.Add("BISDAT");
                ls_Werte.Add((m_bisdate != null) ? ((DateTime)m_bisdate).ToShortDateString() : DateTime.Now.ToShortDateString());
                ls_WerteDefault.Add((m_bisdate != null) ? ((DateTime)m_bisdate).ToShortDateString() : DateTime.Now.ToShortDateString());

                ls_Spalten.Add("HAUPTRFN");
                ls_Werte.Add(m_hauptrfn);
                ls_WerteDefault.Add((m_hauptrfn == null) ? string.Empty : m_hauptrfn);

                ls_Spalten.Add("FAELLIG");
                ls_Werte.Add((m_faellig != null) ? ((DateTime)m_faellig).ToShortDateString() : DateTime.Now.ToShortDateString());
                ls_WerteDefault.Add((m_faellig != null) ? ((DateTime)m_faellig).ToShortDateString() : DateTime.Now.ToShortDateString());

                ls_Spalten.Add("ZAHLART");
                ls_Werte.Add(m_zahlart);
                ls_WerteDefault.Add((m_zahlart == null) ? string.Empty : m_zahlart);

                ls_Spalten.Add("ADRESSE_ID");
                ls_Werte.Add(lon_Adress_IV_ID);
                ls_WerteDefault.Add(lon_Adress_IV_ID);

                ls_Spalten.Add("VERTRAGSPARTNER_ID");
                ls_Werte.Add(lon_Adress_BY_ID);
                ls_WerteDefault.Add(lon_Adress_BY_ID);

                // The head data row is keyed by RECH_ID, and is inserted or updated just as in
                // R_SPEICHERN.
                if (Comand.getIDbyID("RECH_JJJJ_DATEN", ls_KeySpalten.ToArray(), (long)ls_Werte.ToArray()[0], ls_Werte.ToArray(), "RECH_ID", ls_KeySpalten.ToArray()) < 0)
                {
                    lon_ID_Rech = Comand.InsertDataGetNewId("RECH_JJJJ_DATEN", ls_Spalten, ls_WerteDefault, ls_Werte, "RECH_ID", ls_KeySpalten.ToArray());
                }
                else
                {
                    Comand.UpdateData("RECH_JJJJ_DATEN", ls_Spalten.ToArray(), ls_WerteDefault.ToArray(), ls_Werte.ToArray(), "RECH_ID", lon_ID_Rech,
                        "RECH_ID", ls_KeySpalten.ToArray());
                    lon_ID_Rech = (long)ls_Werte.ToArray()[0];
                }

                //Stammfelder
                bool bo_StammfeldGesetzt = false;

                ls_Spalten = new List<string>();
                ls_Werte = new List<object>();
                ls_WerteDefault = new List<object>();
                ls_KeySpalten = new List<string>();

                // Each enabled master field turns its text into an id through Stammdaten. The
                // STAM_JJJJ part below runs only when at least one field is enabled.
                if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeldKST_TWO, 0))
                {
                    bo_StammfeldGesetzt = true;
                    ls_Spalten.Add("KST_ID");
                    ls_Werte.Add(Stammdaten.setWerttoDB("STAM_KST", "VC_NAME", m_KST));
                    ls_WerteDefault.Add(0L);
                }

                if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld2_TWO, 0))
                {
                    bo_StammfeldGesetzt = true;
                    ls_Spalten.Add("STAM_FELD2_ID");
                    ls_Werte.Add(Stammdaten.setWerttoDB("STAM_FELD2", "VC_NAME", m_feld2));
                    ls_WerteDefault.Add(0L);
                }

                if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld5_TWO, 0))
                {
                    bo_StammfeldGesetzt = true;
                    ls_Spalten.Add("STAM_FELD5_ID");
                    ls_Werte.Add(Stammdaten.setWerttoDB("STAM_FELD5", "VC_NAME", m_feld5));
                    ls_WerteDefault.Add(0L);
                }

                if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld7_TWO, 0))
                {
                    bo_StammfeldGesetzt = true;
                    ls_Spalten.Add("STAM_FELD7_ID");
                    ls_Werte.Add(Stammdaten.setWerttoDB("STAM_FELD7", "VC_NAME", m_feld7));
                    ls_WerteDefault.Add(0L);
                }

                if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld8_TWO, 0))
                {
                    bo_StammfeldGesetzt = true;
                    ls_Spalten.Add("STAM_FELD8_ID");
                    ls_Werte.Add(Stammdaten.setWerttoDB("STAM_FELD8", "VC_NAME", m_feld8));
                    ls_WerteDefault.Add(0L);
                }

                if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld9_TWO, 0))
                {
                    bo_StammfeldGesetzt = true;
                    ls_Spalten.Add("STAM_FELD9_ID");
                    ls_Werte.Add(Stammdaten.setWerttoDB("STAM_FELD9", "VC_NAME", m_feld9));
                    ls_WerteDefault.Add(0L);
                }

                if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld10_TWO, 0))
                {
                    bo_StammfeldGesetzt = true;
                    ls_Spalten.Add("STAM_FELD10_ID");
                    ls_Werte.Add(Stammdaten.setWerttoDB("STAM_FELD10", "VC_NAME", m_feld10));
                    ls_WerteDefault.Add(0L);
                }

                if (bo_StammfeldGesetzt)
                {
                    // These are the lists of the last successful key-row upsert. Their
                    // STAM_JJJJ_ID entry is overwritten, so get_ID_Rech has to have succeeded
                    // before this point.
                    List<string> ls_TempSpalten = strTempSpalten_letzteRechKennung;
                    List<object> ls_TempWerte = objTempWerte_letzteRechKennung;
                    List<object> ls_TempTyp = objTempType_letzteRechKennung;

                    ls_Spalten.Add("STAM_JJJJ_ID");
                    ls_Werte.Add(Stammdaten.setzeSTAM_JJJJ_KENNUNG(lon_ID_RFN, m_fkto, lon_ID_BKTO, null, sm_RechJahr, sm_RechMonat));
                    ls_WerteDefault.Add(0L);

                    ls_KeySpalten.Add("STAM_JJJJ_ID");

                    long lon_ID_STAM_JJJJ = -1;

                    // An existing STAM_JJJJ_DATEN row for the key is updated, and a missing one is
                    // inserted. Either way its id goes into the saved key-row values, and the
                    // update below writes it to RECH_JJJJ_KENNUNG.
                    lon_ID_STAM_JJJJ = Comand.getIDbyString("STAM_JJJJ_DATEN", ls_Spalten.ToArray(), ls_Werte.ToArray(), "STAM_JJJJ_ID", ls_KeySpalten.ToArray());

                    if (lon_ID_STAM_JJJJ == -1)
                    {

                        ls_TempWerte[ls_TempSpalten.IndexOf("STAM_JJJJ_ID")] = Comand.InsertDataGetNewId("STAM_JJJJ_DATEN", ls_Spalten.ToArray(), ls_WerteDefault.ToArray(), ls_Werte.ToArray(), "STAM_JJJJ_ID", ls_KeySpalten.ToArray());

                    }
                    else
                    {
                        Comand.UpdateData("STAM_JJJJ_DATEN", ls_Spalten.ToArray(), ls_WerteDefault.ToArray(), ls_Werte.ToArray(), "STAM_JJJJ_ID", lon_ID_STAM_JJJJ,
                            "STAM_JJJJ_ID", ls_KeySpalten.ToArray());

                        ls_TempWerte[ls_TempSpalten.IndexOf("STAM_JJJJ_ID")] = (long)lon_ID_STAM_JJJJ;
                    }
                    Comand.UpdateData("RECH_JJJJ_KENNUNG", ls_TempSpalten.ToArray(), ls_TempTyp.ToArray(), ls_TempWerte.ToArray(),
                        "ID_RECH", lon_ID_Rech, "ID_RECH", strTempKeySpalten_letzteRechKennung.ToArray());
                }

                // The first/last/change flags and the main number apply to one voucher and are
                // cleared after it has been stored.
                be_erstre = false;
                be_schlussre = false;
                be_aenderung = false;
                m_hauptrfn = string.Empty;
            }
            else
            {
                bool_CountRecordsAfertECO = true;
                lon_TooManyRecordsInBeleg++;
            }
        }
        #endregion METHOD B_SPEICHERN AND SET SOME STUFF FOR USTs ETC.

        #region Berechne Neue Belegsumme und schreibe diese
        /// <summary>
        /// Adds the values of an existing row to the values about to be written. Every decimal
        /// column except PAUSCHAL and NETTO_SOLL is summed, and only the first matching row is
        /// read.
        /// </summary>
        private List<object> AddiereBestehendeDBSummenMitWerten(string str_TabellenName, List<string> lst_SpaltenNamen, List<object> lst_SpaltenWerte, string str_ReferenzSpalte, long lo_ReferenzWert)
        {
            DataTable dt;

            if (bo_Nutze_MS_DB)
            {
                // In DataSet mode the row comes from the in-memory table. CopyToDataTable throws
                // when nothing matches, so the caller must already know that the row exists.
                dt = Comand.ds.Tables[str_TabellenName].Select(str_ReferenzSpalte + " = " + lo_ReferenzWert.ToString()).CopyToDataTable();
            }
            else
            {
                dt = Comand.LoadDataTable("SELECT * FROM " + str_TabellenName + " WHERE " + str_ReferenzSpalte + " = " + lo_ReferenzWert.ToString());
            }

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataColumn dc in dt.Columns)
                {
                    if (dc.DataType == typeof(decimal) && dc.ColumnName != "PAUSCHAL" && dc.ColumnName != "NETTO_SOLL")
                    {
                        // Every summed column has to be in the name list and hold a boxed decimal.
                        // A missing name gives index -1, and the indexer then throws.
                        int i_KeyPos = lst_SpaltenNamen.IndexOf(dc.ColumnName);
                        lst_SpaltenWerte[i_KeyPos] = (decimal)lst_SpaltenWerte[i_KeyPos] + Convert.ToDecimal(dt.Rows[0][dc]);
                    }
                }
            }

            return lst_SpaltenWerte;
        }
        #endregion

        #region METHODE leereBelegSummen
        /// <summary>
        /// Restarts the running voucher sums. It is called when the sub-account changes and when a
        /// voucher has no fee row yet.
        /// </summary>
        private void leereBelegSummen()
        {
            M_BS_ALIB = 0;
            M_BS_MPAY = 0;
            M_BS_FIX = 0;
            M_BS_VAR = 0;
            M_BS_EIN = 0;
            M_BS_FREMD = 0;
            M_BS_RABATT = 0;
            M_BS_GUTSCHRIFT = 0;
            M_BS_NETTO = 0;
            M_BS_USTPFL = 0;
            M_BS_USTFIX = 0;
            M_BS_USTVAR = 0;
            M_BS_USTEIN = 0;
            M_BS_USTFREMD = 0;
            M_BS_USTRABATT = 0;
            M_BS_USTGUTSCHR = 0;
            M_BS_UST = 0;
            M_BS_BRUTTO = 0;
            M_BS_UEBERTRAG = 0;
            M_BS_GESAMT = 0;
        }
        #endregion

        #region METHOD B_SCHREIBEN
        /// <summary>
        /// Prints the finished item into the voucher file of its sub-account and always into the
        /// ALLES file. Voucher files are opened, switched or reopened in append mode whenever the
        /// key row or sub-account changes.
        /// </summary>
        private void B_SCHREIBEN()
        {
            if (bEpSpeichern && brechnung)
            {
                // A new key row, or none at all, means the current voucher may need another file.
                // Otherwise the open file simply continues.
                if (lon_ID_Rech != lon_ID_LetzteRech || lon_ID_Rech == 0)
                {
                    if (fEDIBelegDatei == null)
                    {
                        //wenn fkto = letzterFkto keine neue Datei anfangen
                        if (m_fktoSchreiben.Equals(m_fkto))
                        {
                        }
                        else
                        {
                            // The file name is "BELEG_" + account + "_" + invoice number + "_" +
                            // short date + "_" + sub-account + ".txt". EntferneSonderZeichen is
                            // applied to the parts other than the date.
                            lsEDIBelege.Add(string.Empty + strPfad_EDIS + @"BELEG_" + TELIS_Directory.EntferneSonderZeichen(m_bkto) + @"_" + TELIS_Directory.EntferneSonderZeichen(m_renu) + @"_" +  m_datum.Value.ToShortDateString() + "_" + TELIS_Directory.EntferneSonderZeichen(m_fkto) + @".txt");
                            fEDIBelegDatei = new StreamWriter(lsEDIBelege[lsEDIBelege.Count - 1], false);
                            lon_ID_LetzteRech = lon_ID_Rech;
                            m_fktoSchreiben = m_fkto;
                            schreibeDenHeader(fEDIBelegDatei, true);
                            schreibeDenBelegsatz(ref fEDIBelegDatei);
                        }
                    }
                    else
                    {
                        //wenn fkto = letzterFkto dann schreibe weiter
                        if (m_fktoSchreiben.Equals(m_fkto))
                        {
                            schreibeDenBelegsatz(ref fEDIBelegDatei);
                        }
                        else
                        {
                            // On a sub-account change the current file is closed. A file already
                            // created for the new sub-account is reopened in append mode,
                            // otherwise a new one is created with a header. Because of this, the
                            // items of one sub-account can be spread through the input and still
                            // end up in one file.
                            fEDIBelegDatei.Flush();
                            fEDIBelegDatei.Close();
                            if (lsEDIBelege.Contains(string.Empty + strPfad_EDIS + @"BELEG_" + TELIS_Directory.EntferneSonderZeichen(m_bkto) + @"_" + TELIS_Directory.EntferneSonderZeichen(m_renu) + @"_" + m_datum.Value.ToShortDateString() + "_" + TELIS_Directory.EntferneSonderZeichen(m_fkto) + @".txt"))
                            {
                                int i = lsEDIBelege.IndexOf(string.Empty + strPfad_EDIS + @"BELEG_" + TELIS_Directory.EntferneSonderZeichen(m_bkto) + @"_" + TELIS_Directory.EntferneSonderZeichen(m_renu) + @"_" + m_datum.Value.ToShortDateString() + "_" + TELIS_Directory.EntferneSonderZeichen(m_fkto) + @".txt");
                                fEDIBelegDatei = new StreamWriter(lsEDIBelege[i], true);
                            }
                            else
                            {
                                lsEDIBelege.Add(string.Empty + strPfad_EDIS + @"BELEG_" + TELIS_Directory.EntferneSonderZeichen(m_bkto) + @"_" + TELIS_Directory.EntferneSonderZeichen(m_renu) + @"_" + m_datum.Value.ToShortDateString() + "_" + TELIS_Directory.EntferneSonderZeichen(m_fkto) + @".txt");
                                fEDIBelegDatei = new StreamWriter(lsEDIBelege[lsEDIBelege.Count - 1], false);
                                schreibeDenHeader(fEDIBelegDatei, true);
                            }
                            lon_ID_LetzteRech = lon_ID_Rech;
                            m_fktoSchreiben = m_fkto;

                            schreibeDenBelegsatz(ref fEDIBelegDatei);
                        }
                    }

                }
                else
                {
                    if (fEDIBelegDatei != null)
                    {
                        schreibeDenBelegsatz(ref fEDIBelegDatei);
                    }
                }

                // Every printed item also goes into the invoice's ALLES file.
                schreibeDenBelegsatz(ref fEDIAllesDatei);
                sFKTO = string.Empty;
                sGruppe = string.Empty;

            }
        }
        #endregion METHOD B_SCHREIBEN

        #region METHODE schreibeDenBelegsatz
        /// <summary>
        /// Prints one item block: account lines, a fixed-width item line, the wrapped description,
        /// the call count, the extra texts, the period and the reference. Texts longer than 60
        /// characters wrap at the last space within the first 60, or are cut at 60 without one.
        /// </summary>
        private void schreibeDenBelegsatz(ref StreamWriter sw_FileforBelgsatz)
        {
            string strTeil;
            string strLangerText;
            int iTrenner;
            String fg_nr = e_fg_nr;

            if (sFKTO != null && !(sFKTO.Equals(string.Empty)))
            {
                sw_FileforBelgsatz.WriteLine(sFKTO);
            }
            if (m_hauptrfn != null && !(m_hauptrfn.Equals(string.Empty)))
            {
                sw_FileforBelgsatz.WriteLine("Hauptrufnummer     : " + m_hauptrfn);
            }
            if (e_rufnummer != null && !(e_rufnummer.Equals(string.Empty)))
            {
                sw_FileforBelgsatz.WriteLine("Rufnummer          : " + e_rufnummer);
            }
            if (m_KST != null && !(m_KST.Equals(string.Empty)))
            {
                sw_FileforBelgsatz.Write("Kostenstelle       : " + m_KST + "  ");
            }
            if (m_feld5 != null && !(m_feld5.Equals(string.Empty)))
            {
                sw_FileforBelgsatz.WriteLine("Kostenstellennutzer: " + m_feld5);
            }
            sw_FileforBelgsatz.WriteLine(string.Empty);
            if (sGruppe != null && !(sGruppe.Equals(string.Empty)))
            {
                sw_FileforBelgsatz.WriteLine("                           " + sGruppe);
            }

            // The article number is padded with spaces and cut to 13 characters, so the columns
            // after it stay aligned.
            sw_FileforBelgsatz.Write(VariablerSubString(fg_nr + "             ", 0, 13) + " ");
            fg_nr = string.Empty;

            if (e_menge == 0)
            {
                sw_FileforBelgsatz.Write("         ");
            }
            else
            {
                sw_FileforBelgsatz.Write(leftSubString("          " + e_menge.ToString() + " ", 10));
            }

            sw_FileforBelgsatz.Write(VariablerSubString(e_meinheit + "    ", 0, 4));

            strLangerText = e_text;
            // Only the first part of a long text goes on the item line. For 75 characters with the
            // last space at index 52 in the first 60, characters 0 to 51 are printed there and the
            // remainder after the space is wrapped below.
            if (e_text.Length > 60)
            {
                strTeil = strLangerText.Substring(0, 60);
                iTrenner = strTeil.LastIndexOf(" ");
                if (iTrenner < 0) { strLangerText = strLangerText.Insert(60, " "); iTrenner = 60; }
                sw_FileforBelgsatz.Write(strLangerText.Substring(0, iTrenner));
                strLangerText = strLangerText.Substring(iTrenner + 1);
            }
            else
            {
                sw_FileforBelgsatz.Write(VariablerSubString(e_text + "                                                                    ", 0, 60));
            }

            strTeil = VariablerSubString(e_text, 0, 60);
            iTrenner = strTeil.LastIndexOf(" ");

            // The unit price is shown when there is one, which also covers information amounts.
            // Otherwise the total is shown.
            if (e_epreis == 0)
            {
                sw_FileforBelgsatz.Write(VariablerSubString("      " + WaehrungsString(e_gpreis.ToString("C"), 10, " ") + "  ", 0, 18));
            }
            else
            {
                sw_FileforBelgsatz.Write(VariablerSubString("      " + WaehrungsString(e_epreis.ToString("C"), 10, " ") + "  ", 0, 18));
            }

            if (deUmsatzsteuersatzD != 0.010m)
            {
                sw_FileforBelgsatz.WriteLine(VariablerSubString(deUmsatzsteuersatzD.ToString() + " %", 0, 11));
            }
            else
            {
                sw_FileforBelgsatz.WriteLine(string.Empty);
            }

            if (Ad_Standort != null)
            {
                sw_FileforBelgsatz.WriteLine("            Standort:       " + Ad_Standort.str_Name);
                sw_FileforBelgsatz.WriteLine("                            " + Ad_Standort.str_Strasse);
                sw_FileforBelgsatz.WriteLine("                            " + Ad_Standort.str_Plz + " " + Ad_Standort.str_Ort);
            }

            if (e_text.Length > 60)
            {
                // The remaining text is wrapped into indented lines of at most 60 characters,
                // using the same space rule.
                while (strLangerText.Length > 60)
                {
                    strTeil = strLangerText.Substring(0, 60);
                    iTrenner = strTeil.LastIndexOf(" ");
                    if (iTrenner < 0) { strLangerText = strLangerText.Insert(60, " "); iTrenner = 60; }
                    sw_FileforBelgsatz.WriteLine("            " + strLangerText.Substring(0, iTrenner));
                    strLangerText = strLangerText.Substring(iTrenner + 1);
                }
                sw_FileforBelgsatz.WriteLine("            " + strLangerText);

            }

            //Anzahl der Einzelwerte
            sw_FileforBelgsatz.WriteLine("            " + VariablerSubString(e_verbindung.ToString(), 0, 10) + " Gespräche");
            // Extra texts longer than 60 characters are wrapped with an indent of 12. Shorter ones
            // are printed with the deeper indent of 27.
            foreach (string strZusatzTextEinwenig in ls_ZusatzText)
            {
                if (strZusatzTextEinwenig.Length > 60)
                {
                    strLangerText = strZusatzTextEinwenig;
                    while (strLangerText.Length > 60)
                    {
                        strTeil = strLangerText.Substring(0, 60);
                        iTrenner = strTeil.LastIndexOf(" ");
                        if (iTrenner < 0) { strLangerText = strLangerText.Insert(60, " "); iTrenner = 60; }
                        sw_FileforBelgsatz.WriteLine("            " + strLangerText.Substring(0, iTrenner));
                        strLangerText = strLangerText.Substring(iTrenner + 1);
                    }
                    sw_FileforBelgsatz.WriteLine("            " + strLangerText);
                }
                else
                {
                    sw_FileforBelgsatz.WriteLine("                           " + strZusatzTextEinwenig);
                }
            }
            // A first invoice prints "Zugang am" instead of "vom", and a final invoice prints
            // "Wegfall am" instead of "bis".
            if (e_vondate != null)
            {
                if (be_erstre)
                {
                    sw_FileforBelgsatz.Write("                           Zugang am: " + ((DateTime)e_vondate).ToShortDateString());
                }
                else
                {
                    sw_FileforBelgsatz.Write("                           vom: " + ((DateTime)e_vondate).ToShortDateString());
                }
            }
            if (e_bisdate != null)
            {
                if (be_schlussre)
                {
                    sw_FileforBelgsatz.Write("                           Wegfall am: " + ((DateTime)e_bisdate).ToShortDateString());
                }
                else
                {
                    sw_FileforBelgsatz.Write(" bis: " + ((DateTime)e_bisdate).ToShortDateString());
                }
                sw_FileforBelgsatz.WriteLine(string.Empty);
            }
            if (e_referenz != null && (!string.IsNullOrEmpty(e_referenz)))
            {
                sw_FileforBelgsatz.WriteLine("                           Referenz: " + e_referenz);
            }
            sw_FileforBelgsatz.WriteLine(string.Empty);
        }
        #endregion

        #region METHOD H_LIN
        /// <summary>
        /// Called on the first LIN of a message. It opens the cover and ALLES files if they are not
        /// open, names them from account, invoice number and date, and prints the headers.
        /// </summary>
        private void H_LIN(List<string> sEdiZeile)
        {
            if (fEDIDeckblattDatei == null)
            {
                // m_datum.Value throws when no DTM invoice date came before the first LIN.
                fEDIDeckblattDatei = new StreamWriter(strPfad_EDIS + @"DECKBLATT_" + TELIS_Directory.EntferneSonderZeichen(m_bkto) + "_" + TELIS_Directory.EntferneSonderZeichen(m_renu) + @"_" + m_datum.Value.ToShortDateString() +  @".txt", false);
            }
            if(fEDIAllesDatei == null)
            {
                fEDIAllesDatei = new StreamWriter(strPfad_EDIS + @"ALLES_" + TELIS_Directory.EntferneSonderZeichen(m_bkto) + "_" + TELIS_Directory.EntferneSonderZeichen(m_renu) + @"_" + m_datum.Value.ToShortDateString() + @".txt", false);
            }
            if (fEDIBelegDatei == null)
            {

            }
            else
            {
                // A voucher writer still open at this point also gets a fresh header.
                schreibeDenHeader(fEDIBelegDatei, true);
            }

            // The cover sheet gets no item column titles, while the ALLES file and voucher files
            // do.
            schreibeDenHeader(fEDIDeckblattDatei, false);
            schreibeDenHeader(fEDIAllesDatei, true);

        }
        #endregion METHOD H_LIN
        #region METHODE
        /// <summary>
        /// Prints the banner, the invoice data, the sender with bank and legal references, the
        /// recipient with bank and mandate, and the currency note. The column titles are added only
        /// when istTitelPositionen is set.
        /// </summary>
        private void schreibeDenHeader(StreamWriter sw_FileforHeader, bool istTitelPositionen)
        {
            sw_FileforHeader.WriteLine(sUNH);
            sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
            sw_FileforHeader.WriteLine("Kundennummer:            " + m_kundennr);
            sw_FileforHeader.WriteLine(sM_renu);
            sw_FileforHeader.WriteLine("Buchungskonto:           " + m_bkto);
            sw_FileforHeader.WriteLine(sM_Datum);
            sw_FileforHeader.WriteLine(sM_VonDate);
            sw_FileforHeader.WriteLine(sM_BisDate);
            if (sM_Faellig != null && !(sM_Faellig.Equals(string.Empty)))
            {
                sw_FileforHeader.WriteLine("Zahlungsart:             " + sM_Faellig + sM_ZahlungsArt);
            }
            sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
            sw_FileforHeader.WriteLine("Absender:                                         ");
            sw_FileforHeader.WriteLine(string.Empty);
            sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.str_Name + "                                                  ", 0, 50));
            sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.str_Name2 + "                                                  ", 0, 50));
            sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.getStrassenzeile() + "                                                  ", 0, 50));
            sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.getOrtszeile() + "                                                  ", 0, 50));

            sw_FileforHeader.WriteLine(string.Empty);
            if (ls_Bank_SE != null && ls_Bank_SE.Count >= 4)
            {
                sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_SE[2].ToString() + "                                                     ", 0, 50) +
                    VariablerSubString("BICC: " + ls_Bank_SE[3].ToString() + "                                                     ", 0, 50));
            }
            if (ls_Bank_SEBK != null && ls_Bank_SEBK.Count >= 4)
            {
                sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_SEBK[2].ToString() + "                                                     ", 0, 50) +
                    VariablerSubString("BICC: " + ls_Bank_SEBK[3].ToString() + "                                                     ", 0, 50));
            }
            if (m_HrffAHO != null && !(m_HrffAHO.Equals(string.Empty)))
            {
                sw_FileforHeader.WriteLine("Gerichtsstand,Handelsregistereintrag: " + m_HrffAHO);
            }
            if (m_HrffALV != null && !(m_HrffALV.Equals(string.Empty)))
            {
                sw_FileforHeader.WriteLine("Sitz der Gesellschaft: " + m_HrffALV);
            }
            // WEEE number and creditor id share one line in two 50-character columns when both are
            // present, and otherwise each is printed alone.
            if (m_HrffXA != null && !(m_HrffXA.Equals(string.Empty)) && m_HrffAHL != null && !(m_HrffAHL.Equals(string.Empty)))
            {
                sw_FileforHeader.WriteLine(VariablerSubString("WEEE-Reg.Nr.: " + m_HrffXA + "                                                     ", 0, 50) +
                    VariablerSubString("Gläubiger-ID: " + m_HrffAHL + "                                                  ", 0, 50));
            }
            else if (m_HrffXA != null && !(m_HrffXA.Equals(string.Empty)))
            {
                sw_FileforHeader.WriteLine("WEEE-Reg.Nr.: " + m_HrffXA);
            }
            else if (m_HrffAHL != null && !(m_HrffAHL.Equals(string.Empty)))
            {
                sw_FileforHeader.WriteLine("Gläubiger-ID: " + m_HrffAHL);
            }
            sw_FileforHeader.WriteLine(VariablerSubString("Steuernummer: " + m_HrffFC + "                                                     ", 0, 50) +
                VariablerSubString("Umsatzsteuer ID: " + m_HrffVA + "                                                     ", 0, 50));
            sw_FileforHeader.WriteLine(VariablerSubString("Telefon: " + sTelefon + "                                                     ", 0, 50) +
                VariablerSubString("Fax.: " + sFax + "                                                     ", 0, 50));
            if (sInternet != null && !(sInternet.Equals(string.Empty)))
            {
                sw_FileforHeader.WriteLine("Internet: " + sInternet);
            }
            if (sMail != null && !(sMail.Equals(string.Empty)))
            {
                sw_FileforHeader.WriteLine("E-Mail: " + sMail);
            }
            sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
            sw_FileforHeader.WriteLine("Empfänger                                         ");
            sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.str_Name + "                                                  ", 0, 50));
            sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.str_Name2 + "                                                  ", 0, 50));
            sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getStrassenzeile() + "                                                  ", 0, 50));
            sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getOrtszeile() + "                                                  ", 0, 50));
            sw_FileforHeader.WriteLine(string.Empty);
            if (ls_Bank_IV != null && ls_Bank_IV.Count >= 4)
            {
                sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_IV[2].ToString() + "                                                     ", 0, 50) +
                    VariablerSubString("BICC: " + ls_Bank_IV[3].ToString() + "                                                     ", 0, 50));
            }
            if (ls_Bank_IVBK != null && ls_Bank_IVBK.Count >= 4)
            {
                sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_IVBK[2].ToString() + "                                                     ", 0, 50) +
                    VariablerSubString("BICC: " + ls_Bank_IVBK[3].ToString() + "                                                     ", 0, 50));
            }
            if (m_HrffAHM != null && !(m_HrffAHM.Equals(string.Empty)))
            {
                sw_FileforHeader.WriteLine("Mandatsreferenz-ID: " + m_HrffAHM);
            }
            sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");

            // The currency and the header VAT rate printed here apply to the whole printout.
            sw_FileforHeader.WriteLine("Soweit nicht anders ausgewiesen sind alle Beträge in " + m_waehrung + " ausgewiesen. Steuersatz " + deUmsatzsteuersatzH.ToString() + " %");
            sw_FileforHeader.WriteLine("Beträge in Klammern sind nicht rechnungsrelevant sondern sind nur zur Information aufgeführt.");
            sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
            if (istTitelPositionen)
            {
                sw_FileforHeader.WriteLine("Art.             Menge     Beschreibung                                                           Summe  Ust.");
            }
        }
        #endregion METHODE
        #region METHOD H_CUX
        private void H_CUX(List<string> sEdiZeile)
        {
            // The currency code is the second component, for example "2:EUR:4" gives "EUR".
            List<string> a = explode(cES, sEdiZeile[1], cRI);
            m_waehrung = a[1];
        }
        #endregion METHOD H_CUX

        #region METHOD H_TAX
        private void H_TAX(List<string> sEdiZeile)
        {
            // Only TAX 1 VAT in the header sets the rate, taken from the fourth component of the
            // sixth element. It sets both the header and the item rate.
            if (sEdiZeile[1].Equals("1"))
            {
                if (sEdiZeile[2].Equals("VAT"))
                {
                    List<string> a = explode(cES, sEdiZeile[5], true, cRI);
                    deUmsatzsteuersatzH = StringToDecimal(a[3]);
                    deUmsatzsteuersatzD = StringToDecimal(a[3]);
                }
            }
        }
        #endregion METHOD H_TAX

        #region METHOD H_COM
        private void H_COM(List<string> sEdiZeile)
        {
            // The number comes first and the channel code second. Phone and fax numbers are also
            // added to the extra texts of the next stored item.
            List<string> a = explode(cES, sEdiZeile[1], cRI);
            switch (a[1])
            {
                case "TE":
                    sTelefon = a[0];
                    ls_ZusatzText.Add("Telefon: " + sTelefon);
                    break;
                case "FX":
                    sFax = a[0];
                    ls_ZusatzText.Add("FAX: " + sFax);
                    break;
                case "EM":
                    sMail = a[0];
                    break;
                case "AH":
                    sInternet = a[0];
                    break;
                default: break;
            }
        }
        #endregion METHOD H_COM

        #region METHOD CTA
        private void H_CTA(List<string> sEdiZeile)
        {
            // Contact function IC adds a general-information line to the extra texts.
            if (sEdiZeile[1].Equals("IC"))
            {
                ls_ZusatzText.Add("allgemeine Auskünfte");
            }
        }
        #endregion METHOD H_CTA

        #region METHOD FII
        private void H_FII(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "RH":
                    ls_Adress_SE = sEdiZeile;
                    break;
                case "SE":
                    ls_Bank_SE = sEdiZeile;
                    break;

                case "BK":
                    // '&&' binds tighter than '||'. The first BK without any sender bank data goes
                    // to SEBK. With sender bank data present, BK replaces SEBK. With no sender
                    // bank segment but an SEBK line already stored, BK goes to IVBK.
                    if (ls_Bank_SE != null || ls_Bank_SEBK != null && ls_Bank_SEBK.Count > 0)
                    {
                        if (ls_Bank_SE != null && ls_Bank_SE.Count > 0)
                        {
                            ls_Bank_SEBK = sEdiZeile;
                        }
                        else
                        {
                            ls_Bank_IVBK = sEdiZeile;
                        }
                    }
                    else
                    {
                        ls_Bank_SEBK = sEdiZeile;
                    }
                    break;

                case "IV":
                    ls_Bank_IV = sEdiZeile;
                    break;

                default: break;
            }
        }
        #endregion METHOD H_FII
        #region METHOD H_NAD
        private void H_NAD(List<string> sEdiZeile)
        {
            List<string> ls_Adress = new List<string>();
            List<object> lsw_AdressDefault = new List<object>();

            Adresse a_Adress = new Adresse();

            // The address parts are read from elements 4 to 10 as far as the segment reaches, with
            // column names and values collected in parallel. A NAD with four elements yields only
            // the name.
            if (!(sEdiZeile.Count < 4))
            {
                a_Adress.str_Name = sEdiZeile[3];
                ls_Adress.Add("VC_NAME");
                lsw_AdressDefault.Add(a_Adress.str_Name);
            }
            if (!(sEdiZeile.Count < 5))
            {
                a_Adress.str_Name2 = sEdiZeile[4];
                ls_Adress.Add("VC_NAME2");
                lsw_AdressDefault.Add(a_Adress.str_Name2);
            }
            if (!(sEdiZeile.Count < 6))
            {
                a_Adress.str_Strasse = sEdiZeile[5];
                ls_Adress.Add("VC_STRASSE");
                lsw_AdressDefault.Add(a_Adress.str_Strasse);
            }
            if (!(sEdiZeile.Count < 7))
            {
                a_Adress.str_Ort = sEdiZeile[6];
                ls_Adress.Add("VC_ORT");
                lsw_AdressDefault.Add(a_Adress.str_Ort);
            }
            if (!(sEdiZeile.Count < 8))
            {
                a_Adress.str_Postfach = sEdiZeile[7];
                ls_Adress.Add("VC_POSTFACH");
                lsw_AdressDefault.Add(a_Adress.str_Postfach);
            }
            if (!(sEdiZeile.Count < 9))
            {
                a_Adress.str_Plz = sEdiZeile[8];
                ls_Adress.Add("VC_PLZ");
                lsw_AdressDefault.Add(a_Adress.str_Plz);
            }
            if (!(sEdiZeile.Count < 10))
            {
                a_Adress.str_Land = sEdiZeile[9];
                ls_Adress.Add("CH_LAND");
                lsw_AdressDefault.Add(a_Adress.str_Land);
            }

            switch (sEdiZeile[1])
            {
                // Each role upserts the address and keeps its id. II counts as sender only in 95A
                // messages.
                case "SE":
                    ls_Adress_SE = sEdiZeile;
                    Ad_SE = a_Adress;
                    lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", ls_Adress, lsw_AdressDefault, "ID_ADRESE");
                    break;

                case "II":
                    if (sVersion.Equals("95A"))
                    {
                        ls_Adress_SE = sEdiZeile;
                        Ad_SE = a_Adress;
                        lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", ls_Adress, lsw_AdressDefault, "ID_ADRESE");
                    }
                    break;

                case "BY":
                    ls_Adress_BY = sEdiZeile;
                    Ad_BY = a_Adress;
                    lon_Adress_BY_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", ls_Adress, lsw_AdressDefault, "ID_ADRESE");
                    // For BY and IV segments with more than four elements, element 7 becomes an
                    // extra field. Element 3 is always taken.
                    if (!sEdiZeile.Count.Equals(4))
                    {
                        m_feld7 = sEdiZeile[6];
                    }
                    m_feld8 = sEdiZeile[2];
                    break;

                case "IV":
                    ls_Adress_IV = sEdiZeile;
                    Ad_IV = a_Adress;
                    lon_Adress_IV_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", ls_Adress, lsw_AdressDefault, "ID_ADRESE");
                    if (!sEdiZeile.Count.Equals(4))
                    {
                        m_feld9 = sEdiZeile[6];
                    }
                    m_feld10 = sEdiZeile[2];
                    break;

                case "PK":
                    ls_Adress_PK = sEdiZeile;
                    Ad_PK = a_Adress;
                    lon_Adress_PK_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", ls_Adress, lsw_AdressDefault, "ID_ADRESE");
                    break;

                default: break;
            }

            // '&' binds tighter than '|', so this reads bABBV or (bELSY and account "0000000000").
            // In that case a known customer number replaces the account.
            if (bABBV | bELSY & m_bkto.Equals("0000000000"))
            {
                if (!(m_kundennr.Equals(string.Empty)))
                {
                    m_bkto = m_kundennr;
                }
            }
            // With bELSY the account from RFF ADE wins over every earlier assignment.
            if (bELSY)
            {
                m_bkto = m_HrffADE_BKTO;
            }
        }
        #endregion METHOD H_NAD

        #region
        private void H_RFF(List<string> sEdiZeile)
        {
            if (!(sEdiZeile.Count < 2))
            {
                List<string> ls_ListSV = new List<string>();
                // The reference is split into qualifier and value, and segments with fewer than
                // two parts are ignored.
                ls_ListSV = explode(cES, sEdiZeile[1], cRI);
                if (!(ls_ListSV.Count < 2))
                {
                    switch (ls_ListSV[0])
                    {
                        // ADE sets the account and derives the sub-account with " B" appended.
                        case "ADE":
                            m_HrffADE_BKTO = ls_ListSV[1];
                            m_bkto = ls_ListSV[1];
                            m_fkto = m_bkto + " B";
                            break;

                        case "FC":
                            m_HrffFC = ls_ListSV[1];
                            break;

                        case "VA":
                            m_HrffVA = ls_ListSV[1];
                            break;

                        case "AHO":
                            m_HrffAHO = ls_ListSV[1];
                            break;

                        case "ALV":
                            m_HrffALV = ls_ListSV[1];
                            break;

                        case "XA":
                            m_HrffXA = ls_ListSV[1];
                            break;

                        case "AHL":
                            m_HrffAHL = ls_ListSV[1];
                            break;

                        case "AHM":
                            m_HrffAHM = ls_ListSV[1];
                            break;

                        case "IT":
                            m_kundennr = ls_ListSV[1];
                            break;

                        // The invoice number is stored with every '/' replaced by '-', as in
                        // H_BGM.
                        case "IV":
                            string replacer = string.Empty;
                            if (ls_ListSV[1].Contains("/"))
                            {
                                replacer = ls_ListSV[1].Replace("/", "-");
                            }
                            else
                            {
                                replacer = ls_ListSV[1];
                            }
                            m_renu = replacer;
                            rff_RENU = replacer;

                            break;

                        // CT overwrites the account number set by BGM or ADE when it comes later.
                        case "CT":
                            m_bkto = ls_ListSV[1];
                            break;

                        case "Z01":
                            ls_ZusatzText.Add("ZusatzangabenZeile1" + ls_ListSV[1]);
                            break;

                        case "Z02":
                            ls_ZusatzText.Add("ZusatzangabenZeile2" + ls_ListSV[1]);
                            break;

                        default: break;
                    }
                }
            }
        }
        #endregion
        #region METHOD H_FTX
        /// <summary>
        /// INV and SUR free texts are wrapped at the last space within 110 characters, or cut at
        /// 110 characters where there is no space. Each
        /// component ends with a line break, and one more follows after the segment.
        /// </summary>
        private void H_FTX(List<string> sEdiZeile)
        {
            List<string> a = new List<string>();
            switch (sEdiZeile[1])
            {
                case "INV":
                    // The texts are taken from the fifth element, and each component is handled
                    // separately after cRI is removed.
                    a = explode(cES, sEdiZeile[4], true, cRI);
                    foreach (string h in a)
                    {
                        string d = h.Replace(cRI, string.Empty);
                        while (d.Length > 110)
                        {
                            string tempD = d.Substring(0, 110);
                            int trennzeichen = tempD.LastIndexOf(' ');
                            if (trennzeichen < 0) { d = d.Insert(110, " "); trennzeichen = 110; }
                            sH_FTX += d.Substring(0, trennzeichen);
                            sH_FTX += Environment.NewLine;
                            d = d.Substring(trennzeichen + 1);
                        }
                        sH_FTX += d;
                        sH_FTX += Environment.NewLine;
                    }
                    sH_FTX += Environment.NewLine;
                    break;

                // ACB free text is ignored.
                case "ACB":
                    break;

                case "SUR":
                    a = explode(cES, sEdiZeile[4], true, cRI);
                    foreach (string g in a)
                    {
                        string d = g.Replace(cRI, string.Empty);
                        while (d.Length > 110)
                        {
                            string tempD = d.Substring(0, 110);
                            int trennzeichen = tempD.LastIndexOf(' ');
                            if (trennzeichen < 0) { d = d.Insert(110, " "); trennzeichen = 110; }
                            sH_FTX_SUR += d.Substring(0, trennzeichen);
                            sH_FTX_SUR += Environment.NewLine;
                            d = d.Substring(trennzeichen + 1);
                        }
                        sH_FTX_SUR += d;
                        sH_FTX_SUR += Environment.NewLine;
                    }
                    sH_FTX_SUR += Environment.NewLine;
                    break;
                default: break;
            }
        }
        #endregion METHOD H_FTX

        #region METHOD H_PAI
        private void H_PAI(List<string> sEdiZeile)
        {
            List<string> a = explode(cES, sEdiZeile[1], true, cRI);
            // The payment code is the third component, stored as it is except for the EMM swaps
            // below.
            m_zahlart = a[2];
            switch (a[2])
            {
                case "1":
                    if (sVersion.Equals("95A")) { sM_ZahlungsArt = "  direkte Zahlung"; }
                    break;
                case "3":
                    sM_ZahlungsArt = "  Zahlung per Lastschrift";
                    break;
                case "20":
                    sM_ZahlungsArt = "  Zusendung eines Schecks";
                    break;
                case "30":
                    if (sVersion.Equals("95A")) { sM_ZahlungsArt = "  Zahlung per Überweisung"; }
                    else if (sVersion.Equals("99B")) { sM_ZahlungsArt = "  Überweisung auf Ihr Konto"; }
                    // For EMM invoices code 30 is stored as 31, and code 31 below is stored as 3.
                    if (m_rfn.Equals("EMM")) { m_zahlart = "31"; }
                    break;
                case "31":
                    if (sVersion.Equals("95A")) { sM_ZahlungsArt = "  Zahlung per Lastschrift"; }
                    else if (sVersion.Equals("99B")) { sM_ZahlungsArt = "  Zahlung per Überweisung"; }
                    if (m_rfn.Equals("EMM")) { m_zahlart = "3"; }
                    break;
                case "77":
                    sM_ZahlungsArt = "  Zahlung per Kreditkarte";
                    break;
                case "97":
                    sM_ZahlungsArt = "  Verrechnung mit der nächsten Rechnung";
                    break;
                default: break;
            }
        }
        #endregion METHOD D_PAI

        #region METHOD H_DTM
        private void H_DTM(List<string> sEdiZeile)
        {
            // The second element holds qualifier, value and format. Only format 102 is parsed as
            // yyyymmdd, and other formats give a fixed fallback date and an error text.
            List<string> a = explode(cES, sEdiZeile[1], cRI);
            DateTime b;
            if (a[2].Equals("102"))
            {
                int lsYear = 2000;
                int lsMonth = 1;
                int lsDay = 1;
                // Each part has its own fallback on a parse error: year 1990, month 1, day 1. A
                // month like 13 parses fine and then makes the DateTime constructor throw.
                try
                {
                    lsYear = Int32.Parse((a[1]).Substring(0, 4));
                }
                catch
                {
                    lsYear = 1990;
                }
                try
                {
                    lsMonth = Int32.Parse((a[1]).Substring(4, 2));
                }
                catch
                {
                    lsMonth = 1;
                }
                try
                {
                    lsDay = Int32.Parse((a[1]).Substring(6, 2));
                }
                catch
                {
                    lsDay = 1;
                }
                b = new DateTime(lsYear, lsMonth, lsDay); //Format as yyyymmdd
            }
            else
            {
                b = new DateTime(1900, 1, 1);
                sError += "Unbekanntes DatumFormat.";
            }

            switch (a[0])
            {
                //Rechnungsdatum
                case "3":
                    // With bRzD_TWO the billing year and month come from the invoice date.
                    // Otherwise the period start (155 or 263) supplies them.
                    m_datum = b;
                    sM_Datum = "Rechnungsdatum:          " + b.ToShortDateString();
                    if (Convert.ToBoolean(GL_Config.getVCWert(enum_GLConfig.bRzD_TWO, 0)))
                    {
                        sm_RechJahr = (a[1]).Substring(0,4);
                        sm_RechMonat = (a[1]).Substring(4,2);
                    }
                    break;
                //Abrechnungszeitraum - Beginn ab
                case "155":
                    m_vondate = b;
                    if(!Convert.ToBoolean(GL_Config.getVCWert(enum_GLConfig.bRzD_TWO, 0)))
                    {
                        sm_RechJahr = (a[1]).Substring(0, 4);
                        sm_RechMonat = (a[1]).Substring(4, 2);
                    }
                    sM_VonDate = "Abrechnungszeitraum vom: " + (b.ToShortDateString());
                    break;

                //Abrechnungszeitraum - Ende bis
                case "156":
                    m_bisdate = b;
                    sM_BisDate = "Rechnungsdatum Bis:      " + b.ToShortDateString();
                    break;

                //Erstrechnung
                case "194":
                    // A first invoice also sets the invoice date and marks the header line with
                    // "Erstrechnung!".
                    m_datum = b;
                    bm_erstre = true;
                    sM_Datum = "Rechnungsdatum:          " + b.ToShortDateString() + "      Erstrechnung!";
                    break;

                //Schlußrechnung
                case "206":
                    m_datum = b;
                    bm_schlussre = true;
                    sM_Datum = "Rechnungsdatum:          " + b.ToShortDateString();
                    break;

                //fällig am
                case "13":
                    m_faellig = b;
                    sM_Faellig = b.ToShortDateString();
                    break;

                //Version 95A
                case "263":
                    m_vondate = b;
                    if (!Convert.ToBoolean(GL_Config.getVCWert(enum_GLConfig.bRzD_TWO, 0)))
                    {
                        sm_RechJahr = (a[1]).Substring(0, 4);
                        sm_RechMonat = (a[1]).Substring(4, 2);

                    }
                    // For 95A only the first six digits (year and month) are shown as the period.
                    sM_VonDate = "Abrechnungszeitraum:     " + (a[1]).Substring(0, 6);
                    break;
                default: break;
            }
        }
        #endregion METHOD D_DTM

        #region METHOD H_BGM
        private void H_BGM(List<string> sEdiZeile)
        {
            // The invoice number is the third element, stored with '/' replaced by '-'.
            sM_renu = "Rechnungsnummer:         ";
            String replacer = string.Empty;
            if (sEdiZeile[2].Contains("/"))
            {
                replacer = sEdiZeile[2].Replace("/", "-");
            }
            else
            {
                replacer = sEdiZeile[2];
            }
            m_renu = replacer;
            sM_renu += m_renu;
            brechnung = true;

            switch (sEdiZeile[1])
            {
                // Types 380 and 381 are invoices to store, with 381 as a credit note carrying sign
                // -1. Type 130 marks a call-detail file, which is renamed to ".EWO", removed from
                // the file list and stopped. Any other type is read but not stored.
                case "380": m_rfn = h_rfn; sM_renu += "      "; break;
                case "381": m_rfn = h_rfn; sM_renu += "      <<SOFORTGUTSCHRIFT>>"; bsofortgut = true; vorzeichen = -1; break;
                case "130":
                    oLogDatei.Log("Datei ist eine EinzelVerindungsDatei(EVN) Sie wurde nach:" + sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".EWO Umbenannt.");
                    sDatei_Fertig_XYZFehler = sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".EWO";
                    DeleteCurrentFileFromTheFileList();
                    bStoppen = true;
                    break;

                default: sM_renu += "      "; brechnung = false; break;
            }
            // Outside 99B the invoice number also serves as the account number.
            if (!sVersion.Equals("99B"))
            {
                m_bkto = m_renu;
            }
            // Function code 9 is an original. Code 7 is a duplicate, which continues with a marker
            // when duplicates may be read and otherwise stops the file. Any other code only adds
            // an error text.
            switch (sEdiZeile[3])
            {
                case "9":
                    break;

                case "7":
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_TWO_Einlesen, 0))
                    {
                        oLogDatei.Log("Duplikat wird Eingelesen.");
                        System.Console.WriteLine("Duplikat wird Eingelesen.");
                        sM_renu += "      <<RECHNUNGSDUBLIKAT>>";
                        break;
                    }
                    oLogDatei.Log("Duplikat");
                    System.Console.WriteLine("Duplikat");
                    bStoppen = true;
                    sM_renu += "      <<RECHNUNGSDUBLIKAT>>";
                    break;

                default:
                    sError += "  Ursache:  Unerwarteter MessageFunctionCode" + System.Environment.NewLine;
                    sError += "  Vorgehen: Bitte setzen Sie sich mit der Firma Brivevik in Verbindung und senden Sie uns die genannte EDIFACT Datei zu." + System.Environment.NewLine;
                    break;
            }
        }
        #endregion METHOD H_BGM

        #region METHOD H_UNH
        private void H_UNH(List<string> sEdiZeile)
        {
            string ad = sEdiZeile[1];
            // Each message is its own invoice: its items must not attach to the previous one.
            lon_ID_Rech = 0;

            // The message type is compared on its first 12 characters, so a shorter second element
            // makes Substring throw.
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
                sError += " Fehler! Unbekanntes Invoic " + sEdiZeile[1] + " im UNH-Segment (Message Header)." + System.Environment.NewLine;
                sVersion = string.Empty;
            }

            if (sEdiZeile.Count > 3)
            {
                unh_RENU = sEdiZeile[3];
            }

            // Sequence number and first/last marker come from the fifth element. Int64.Parse
            // throws when the sequence number is not numeric.
            if (!(sEdiZeile.Count < 5))
            {
                if (!sEdiZeile[4].Equals(string.Empty))
                {
                    List<string> temp = explode(cES, sEdiZeile[4], true, cRI);
                    SequenceOfTransfers = temp[0];
                    if (!(temp.Count < 2))
                    {
                        FirstAndLastTransfer = temp[1];
                    }
                }
                if (SequenceOfTransfers != null)
                {
                    UpdateCurrentFileFromTheFileList(Int64.Parse(SequenceOfTransfers), FirstAndLastTransfer);
                    
                }
                oLogDatei.Log("Status bei Transfer: " + FirstAndLastTransfer + "|" + SequenceOfTransfers, enum_State_LOG.Detail);
            }

            // The subset id in the sixth element decides the outcome: ETEB01 continues, VIMOEV is
            // renamed as a call-detail file and stopped, and anything else stops with a log entry.
            if (sEdiZeile.Count > 5)
            {
                //Message Subset Identification
                List<string> temp = explode(cES, sEdiZeile[5], true, cRI);
                switch (temp[0])
                {
                    case "ETEB01":
                        break;
                    case "VIMOEV":
                        bStoppen = true;
                        oLogDatei.Log("Datei ist eine EinzelVerindungsDatei(EVN) Sie wurde nach:" + sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".EWOUmbenannt.");
                        sDatei_Fertig_XYZFehler = sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".EWO";
                        DeleteCurrentFileFromTheFileList();
                        break;
                    default:
                        bStoppen = true;
                        oLogDatei.Log(" Fehler! Unbekannte Message Subset Identification " + temp[0] + " im UNH-Segment (Message Header)." + sEDIDatei.ToString());
                        break;
                }
            }

            // The banner is built only for a known version. File names shorter than 60 characters
            // share the line with their label, and longer ones get a line of their own.
            if (sVersion.Equals("99B")|| sVersion.Equals("95A"))
            {
                sUNH = "TELIS                                                                                               " + DateTime.Now.ToShortDateString() + System.Environment.NewLine;
                if (sDatei.Length < 60)
                {
                    sUNH += "O² Edifact-Rechnung in Datei " + sDatei + System.Environment.NewLine;
                }
                else
                {
                    sUNH += "O² Edifact-Rechnung in Datei " + System.Environment.NewLine;
                    sUNH += sDatei + System.Environment.NewLine;
                }

                if (sDatei_Orginal.Length < 60)
                {
                    // The last four characters of the original name are dropped, which removes an
                    // extension such as ".TWO".
                    sUNH = sUNH + "O² Detailrechnung Format " + sEdiZeile[2] + " in Datei " + sDatei_Orginal.Substring(0, sDatei_Orginal.Length - 4) + System.Environment.NewLine;
                }
                else
                {
                    sUNH = sUNH + "O² Detailrechnung Format " + sEdiZeile[2] + " in Datei " + System.Environment.NewLine;
                    sUNH = sUNH + sDatei_Orginal.Substring(0, sDatei_Orginal.Length - 4) + System.Environment.NewLine;
                }
                sUNH += "--------------------------------------------------------------------------------------------------------------" + System.Environment.NewLine;
            }
        }
        #endregion METHOD H_UNH

        #region METHOD H_UNB
        private void H_UNB(List<string> sEdiZeile)
        {
            // Any syntax id other than "UNOC:4" is reported through doError, and the rest of the
            // segment is still read.
            if (!(sEdiZeile[1] == "UNOC:4"))
            {
                doError("Falscher SYNTAX IDENTIFIER");
            }

            h_rfn = sEdiZeile[2].Substring(5);

            h_rfn = "TWO";


            // The fourth element is stored as extra field 2, and B_SPEICHERN can write it as a
            // master field.
            m_feld2 = sEdiZeile[3];

            List<string> humbugSpeicher = new List<string>();
            humbugSpeicher = explode(cES, sEdiZeile[4], cRI);
            string sZielID = humbugSpeicher[0];
            string sZielUser = humbugSpeicher[1];
            List<string> list = new List<string>();
            // The sixth element's second component, when present, becomes sKennung.
            list = explode(cES, sEdiZeile[5], true, cRI);
            string sAnkuMID = list[0];
            if (!(list.Count < 2))
            {
                sKennung = list[1];
            }
        }
        #endregion METHOD H_UNB
        #endregion
        #endregion Methoden

        /// <summary>
        /// Complete when a UNZ closed the UNH segments.
        /// </summary>
        public bool isVollstaendig()
        {
            // Both counts at 0 also give true. Two UNH with one UNZ give true, and one UNH with no
            // UNZ gives false.
            if ((iUNZ > 0 && iUNH >= iUNZ) || iUNH == iUNZ)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public int iAPPGL_SystemiSRA { get; set; }
    }
}
