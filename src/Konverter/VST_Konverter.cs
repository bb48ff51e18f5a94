/*
 * Converts an EDIFACT INVOIC file into invoice, item and fee rows and into plain-text printouts of
 * each invoice. EDIZeile takes one segment at a time as a list whose element 0 is the tag, and
 * uses bKopf, bDaten and bFuss as a three-stage machine: header segments fill the m_ fields,
 * addresses and tax rate, item segments from the first LIN on fill the e_ fields, and after UNS
 * the footer MOA, TAX and UNT segments finish the message. A pending item is printed by
 * B_SCHREIBEN and saved by B_SPEICHERN and then EPOS_SPEICHERN when the next LIN or the UNS
 * arrives, and R_SPEICHERN saves the whole message at UNT. All of them share the instance fields
 * and the database helper Comand, and get_ID_Rech must have produced the record id before fee,
 * data or item rows are built. When bo_Nutze_MS_DB is set, Comand collects rows in a DataSet that
 * DS_SPEICHERN bulk-copies table by table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using FirebirdSql.Data.FirebirdClient;
using Brivevik.TELIS.DB;
using Brivevik.TELIS.DB.DP.pFB;
using Brivevik.TELIS.Dialogs;
using Brivevik.TELIS.GL;
using TEL_Konverter.DB;

namespace Brivevik.TELIS.Konverter
{
    /// <summary>
    /// Passes the module name "VST" to the base Konverter, which supplies members used here such as
    /// oLogDatei, bStoppen, GL_Config, sDatei and the ECO record counters.
    /// </summary>
    public class VST_Konverter : Konverter
    {
        /// <summary>
        /// Master-data helper bound to Comand; B_SPEICHERN uses it to turn the KST, field-2 and
        /// field-5 texts into ids and to get the STAM_JJJJ key. Initaliesiere creates it, and the
        /// third constructor creates it once more after doWork.
        /// </summary>
        private Vorbelegung Stammdaten;

        /// <summary>
        /// Hides the base member and exposes the DataSet that Comand fills while bo_SchreibeDS is
        /// set; DS_SPEICHERN iterates over its tables.
        /// </summary>
        public new DataSet ds_Ziel => Comand.ds;

        public new DateTime dt_Startzeit { get; set; }

        public DateTime dt_Endzeit { get; set; }

        /// <summary>
        /// Chooses the write mode: when true, Initaliesiere makes Comand collect rows in its
        /// DataSet instead of writing them to the database, and DS_SPEICHERN later bulk-copies
        /// them.
        /// </summary>
        public bool bo_Nutze_MS_DB { get; set; }

        public int iAPPGL_SystemiSRA { get; set; }

        public string str_Konverterversion = "8.1.0.1";

        public DateTime TS_Konverterstand = new DateTime(2023, 2, 10, 17, 15, 0);

        public string str_EdifactVersion = "dBase 7.7 Code";

        /// <summary>
        /// Format switches tested by D_RFF, H_NAD, R_SPEICHERN and B_SPEICHERN. They start false;
        /// with all three false, D_RFF treats references as item references and H_NAD leaves m_bkto
        /// as it is.
        /// </summary>
        protected bool bABBV = false;

        protected bool bELSY = false;

        protected bool bTTDN = false;

        /// <summary>
        /// Message version taken from UNH element 2, such as "99B"; it picks the fee-group mapping
        /// in B_SPEICHERN and the account handling in H_BGM, D_LIN and H_PAI.
        /// </summary>
        protected string sVersion = string.Empty;

        /// <summary>
        /// Element 1 of the last UNH segment, stored by EDIZeile before the segment is dispatched.
        /// </summary>
        public string sZeileUNH;

        /// <summary>
        /// Error text: the UNH, DTM and BGM handlers append to it, while an ERROR segment replaces
        /// its content with element 1.
        /// </summary>
        public string sError;

        /// <summary>
        /// Component 0 and, when present, component 1 of UNH element 4; H_UNH passes both to
        /// UpdateCurrentFileFromTheFileList. A UNH whose element 4 is empty leaves the previous
        /// values in place.
        /// </summary>
        public string SequenceOfTransfers;

        public string FirstAndLastTransfer;

        /// <summary>
        /// Title block for every printout, built by H_UNH for version 99B and written first by
        /// schreibeDenHeader.
        /// </summary>
        protected string sUNH = string.Empty;

        /// <summary>
        /// Counts of UNH and UNZ segments seen, including messages skipped while bIAR is set;
        /// isVollstaendig compares them.
        /// </summary>
        public int iUNH;

        public int iUNZ;

        /// <summary>
        /// While true, EDIZeile ignores every segment up to and including the next UNT, which
        /// clears it.
        /// </summary>
        protected bool bIAR;

        /// <summary>
        /// Set by BGM document code 381 together with vorzeichen = -1.
        /// </summary>
        protected bool bsofortgut = false;

        /// <summary>
        /// Footer text built from INV free text by H_FTX and written by schreibedasENDE at the end
        /// of every text file; cleared per file and per message.
        /// </summary>
        protected string sH_FTX = string.Empty;

        /// <summary>
        /// Set to "VST" by H_UNB; BGM codes 190, 380 and 381 copy it to m_rfn, and get_ID_Rech uses
        /// it as the CH_RFN key.
        /// </summary>
        protected string h_rfn;

        /// <summary>
        /// Header references from RFF: FC and VA are printed as tax number and VAT id, AHO, ALV,
        /// XA, AHL and AHM as further sender and recipient lines in schreibeDenHeader.
        /// </summary>
        protected string m_HrffFC = string.Empty;

        protected string m_HrffVA = string.Empty;

        protected string m_HrffAHO = string.Empty;

        protected string m_HrffALV = string.Empty;

        protected string m_HrffXA = string.Empty;

        protected string m_HrffAHL = string.Empty;

        protected string m_HrffAHM = string.Empty;

        /// <summary>
        /// Invoice number from RFF IV, kept beside m_renu.
        /// </summary>
        protected string rff_RENU = string.Empty;

        /// <summary>
        /// Level of the current LIN, read from the last element of the segment. D_RFF, D_IMD and
        /// D_LIN branch on it; for example an IMD with code C at level 3 carries the article
        /// number.
        /// </summary>
        protected int iStufe = 0;

        /// <summary>
        /// Both save steps in EDIZeile also require this flag; it starts true.
        /// </summary>
        protected bool brechnung = true;

        /// <summary>
        /// Sign applied to amounts in S_MOA and D_MOA: -1 after BGM 381, back to 1 in leereSpeicher
        /// at the end of each message. Example: MOA 9 with 50.00 in a 381 message gives
        /// M_Rech_GESAMT = -50.00.
        /// </summary>
        protected int vorzeichen = 1;

        protected string datt = string.Empty;

        /// <summary>
        /// Stage flags of EDIZeile for header, item data and footer; LIN moves from header to data,
        /// UNS from data to footer and UNT back to header.
        /// </summary>
        protected bool bKopf;

        protected bool bDaten;

        protected bool bFuss;

        /// <summary>
        /// bSpeichern marks an item amount for B_SPEICHERN (set by PRI and MOA 66, 38 and 204);
        /// bEpSpeichern marks an item for EPOS_SPEICHERN and B_SCHREIBEN. schreibeDenSatz also
        /// reads bSpeichern to choose the long summary block.
        /// </summary>
        protected bool bSpeichern = false;

        protected bool bEpSpeichern = false;

        protected string sKennung;

        /// <summary>
        /// Each NAD party keeps the raw segment, the parsed Adresse and its DATEN_ADRESSE id. SE
        /// (also filled by II) is printed as sender and IV as recipient; the ids return to 0 at
        /// each file start and message end.
        /// </summary>
        protected List<string> ls_Adress_SE;

        protected Adresse Ad_SE;

        protected long lon_Adress_SE_ID;

        protected List<string> ls_Adress_BY;

        protected Adresse Ad_BY;

        protected long lon_Adress_BY_ID;

        protected List<string> ls_Adress_IV;

        protected Adresse Ad_IV;

        protected long lon_Adress_IV_ID;

        protected List<string> ls_Adress_PK;

        protected Adresse Ad_PK;

        protected long lon_Adress_PK_ID;

        /// <summary>
        /// Bank segments printed by schreibeDenHeader as IBAN and BICC lines, only when a list
        /// holds at least four entries (entries 2 and 3 are printed).
        /// </summary>
        protected List<string> ls_Bank_SE;

        protected List<string> ls_Bank_SEBK;

        protected List<string> ls_Bank_IV;

        protected List<string> ls_Bank_IVBK;

        /// <summary>
        /// Contact values from header COM, printed in the sender block.
        /// </summary>
        protected string sTelefon;

        protected string sFax;

        protected string sMail;

        protected string sInternet;

        /// <summary>
        /// Optional lines printed before an item by schreibeDenBelegsatz; B_SCHREIBEN clears both
        /// after each item.
        /// </summary>
        protected string sGruppe;

        protected string sKartennummer;

        /// <summary>
        /// Header VAT rate in percent from header TAX 9 VAT or footer TAX 3 VAT; it is printed, and
        /// when it is zero B_SPEICHERN books no tax into the category totals.
        /// </summary>
        protected decimal deUmsatzsteuersatzH;

        /// <summary>
        /// Rate for the current item: each item MOA resets it to the header rate and an item TAX
        /// that follows overrides it, so with header 19 and a TAX giving 7 after the MOA the item
        /// is taxed at 7.
        /// </summary>
        protected decimal deUmsatzsteuersatzD;

        /// <summary>
        /// Rate from footer TAX 3 VTP.
        /// </summary>
        protected decimal deUmsatzsteuerDritte;

        /// <summary>
        /// Account number of the current item block, set by BGM, RFF ADE (account plus " B"), IMD F
        /// at level 0 or item RFF at levels 0 and 1. It is part of the RECH_JJJJ_KENNUNG key for
        /// "B" records and names the Beleg text files.
        /// </summary>
        protected string m_fkto = string.Empty;

        /// <summary>
        /// Account for which the open Beleg text file was created; B_SCHREIBEN opens a new file
        /// only when m_fkto differs from it.
        /// </summary>
        protected string m_fktoSchreiben = string.Empty;

        /// <summary>
        /// True until the account header line has been written into the current Beleg file.
        /// </summary>
        protected bool bErstefktoSchreiben = true;

        /// <summary>
        /// Customer number from NAD IV element 2 or RFF IT, written to KUNDENNR.
        /// </summary>
        protected string m_kundennr = string.Empty;

        /// <summary>
        /// Customer account from RFF IT or ADE, or the invoice number for versions other than 99B.
        /// It names the STAM_BKTO row, is the FKTO key of "R" records and is part of every text
        /// file name.
        /// </summary>
        protected string m_bkto = string.Empty;

        /// <summary>
        /// Text from item NAD DP element 2, printed as Kostenstelle and, with
        /// bSchreibeStammfeldKST_VST set, written as KST_ID.
        /// </summary>
        protected string m_KST = string.Empty;

        protected string m_feld2 = string.Empty;

        protected string m_feld5 = string.Empty;

        /// <summary>
        /// Set by header DTM 194 and 206 and cleared by leereSpeicher.
        /// </summary>
        protected bool bm_erstre = false;

        protected bool bm_schlussre = false;

        protected bool bm_aenderung = false;

        /// <summary>
        /// Billing year and month as text of four and two characters from header DTM; they go into
        /// RECH_JJJJ_KENNUNG, SetzeINFOTabellen and the ECO limit check.
        /// </summary>
        protected string sm_RechJahr;

        protected string sm_RechMonat;

        /// <summary>
        /// Filled only with bELSY set, in R_SPEICHERN and B_SPEICHERN, and cleared by
        /// leereSpeicher.
        /// </summary>
        protected string m_rechendate = string.Empty;

        /// <summary>
        /// Copied from h_rfn by BGM 190, 380 and 381. It is compared with "383" for the
        /// collective-invoice handling and the Sammel type, and keys the EPOS_CTPF and
        /// EPOS_CTGGRUPPE rows.
        /// </summary>
        protected string m_rfn = string.Empty;

        /// <summary>
        /// Totals of the whole message: footer MOA sets GESAMT, NETTO, UST, USTPFL, UEBERTRAG and
        /// BRUTTO, and B_SPEICHERN adds each item into the category fields FIX, VAR, EIN,
        /// GUTSCHRIFT and RABATT and their tax parts. R_SPEICHERN writes them, leereSpeicher clears
        /// them.
        /// </summary>
        protected decimal M_Rech_MPAY = 0.00m;

        /// <summary>
        /// Printed in the summary block only when non-zero.
        /// </summary>
        protected decimal m_sonst = 0.00m;

        protected decimal m_last = 0.00m;

        protected decimal M_Rech_FIX = 0.00m;

        protected decimal M_Rech_VAR = 0.00m;

        protected decimal M_Rech_EIN = 0.00m;

        protected decimal M_Rech_FREMD = 0.00m;

        protected decimal M_Rech_RABATT = 0.00m;

        protected decimal M_Rech_GUTSCHRIFT = 0.00m;

        protected decimal M_Rech_NETTO = 0.00m;

        protected decimal M_Rech_USTPFL = 0.00m;

        protected decimal M_Rech_USTFIX = 0.00m;

        protected decimal M_Rech_USTVAR = 0.00m;

        protected decimal M_Rech_USTEIN = 0.00m;

        protected decimal M_Rech_USTFREMD = 0.00m;

        protected decimal M_Rech_USTRABATT = 0.00m;

        protected decimal M_Rech_USTGUTSCHR = 0.00m;

        protected decimal M_Rech_UST = 0.00m;

        protected decimal M_Rech_BRUTTO = 0.00m;

        protected decimal M_Rech_UEBERTRAG = 0.00m;

        protected decimal M_Rech_GESAMT = 0.00m;

        /// <summary>
        /// Values of the last item saved by B_SPEICHERN; for Beleg messages R_SPEICHERN copies the
        /// recomputed message totals into them and writes them as the fee row.
        /// </summary>
        protected decimal M_B_MPAY = 0.00m;

        protected decimal M_B_FIX = 0.00m;

        protected decimal M_B_VAR = 0.00m;

        protected decimal M_B_EIN = 0.00m;

        protected decimal M_B_FREMD = 0.00m;

        protected decimal M_B_RABATT = 0.00m;

        protected decimal M_B_GUTSCHRIFT = 0.00m;

        protected decimal M_B_NETTO = 0.00m;

        protected decimal M_B_USTPFL = 0.00m;

        protected decimal M_B_USTFIX = 0.00m;

        protected decimal M_B_USTVAR = 0.00m;

        protected decimal M_B_USTEIN = 0.00m;

        protected decimal M_B_USTFREMD = 0.00m;

        protected decimal M_B_USTRABATT = 0.00m;

        protected decimal M_B_USTGUTSCHR = 0.00m;

        protected decimal M_B_UST = 0.00m;

        protected decimal M_B_BRUTTO = 0.00m;

        protected decimal M_B_UEBERTRAG = 0.00m;

        protected decimal M_B_GESAMT = 0.00m;

        protected string M_WAEHRUNG = string.Empty;

        /// <summary>
        /// Running totals over all items that share one RECH_ID. B_SPEICHERN resets them through
        /// leereBelegSummen when no fee row exists yet for the id and writes the sums, so the fee
        /// row holds the totals of all items saved so far.
        /// </summary>
        protected decimal M_BS_MPAY = 0.00m;

        protected decimal M_BS_FIX = 0.00m;

        protected decimal M_BS_VAR = 0.00m;

        protected decimal M_BS_EIN = 0.00m;

        protected decimal M_BS_FREMD = 0.00m;

        protected decimal M_BS_RABATT = 0.00m;

        protected decimal M_BS_GUTSCHRIFT = 0.00m;

        protected decimal M_BS_NETTO = 0.00m;

        protected decimal M_BS_USTPFL = 0.00m;

        protected decimal M_BS_USTFIX = 0.00m;

        protected decimal M_BS_USTVAR = 0.00m;

        protected decimal M_BS_USTEIN = 0.00m;

        protected decimal M_BS_USTFREMD = 0.00m;

        protected decimal M_BS_USTRABATT = 0.00m;

        protected decimal M_BS_USTGUTSCHR = 0.00m;

        protected decimal M_BS_UST = 0.00m;

        protected decimal M_BS_BRUTTO = 0.00m;

        protected decimal M_BS_UEBERTRAG = 0.00m;

        protected decimal M_BS_GESAMT = 0.00m;

        /// <summary>
        /// Sum of the item net amounts, printed as the item-sum line of a Beleg file.
        /// </summary>
        protected decimal M_BS_GESAMT_NETTO = 0.00m;

        /// <summary>
        /// Invoice date, period start and end and payment date from header DTM; get_ID_Rech needs
        /// m_datum and raises an exception without it.
        /// </summary>
        protected DateTime? m_datum = null;

        protected DateTime? m_vondate = null;

        protected DateTime? m_bisdate = null;

        protected DateTime? m_zdatum = null;

        /// <summary>
        /// Currency from CUX component 1, printed after every amount and stored with fee and item
        /// rows.
        /// </summary>
        protected string m_waehrung = string.Empty;

        /// <summary>
        /// Invoice number from BGM element 2 (or RFF IV), and its printed line with markers such as
        /// credit, collective invoice or duplicate.
        /// </summary>
        protected string m_renu = string.Empty;

        protected string sM_renu = string.Empty;

        /// <summary>
        /// Main number from RFF CN; it is the item RUFNUMMER when the item has none, and
        /// B_SPEICHERN clears it after each save.
        /// </summary>
        protected string m_hauptrfn = string.Empty;

        protected DateTime? m_faellig = null;

        protected string m_zahlart = string.Empty;

        /// <summary>
        /// Prepared header lines printed as they are by schreibeDenHeader.
        /// </summary>
        protected string sM_zDatum;

        protected string sM_Datum;

        protected string sM_VonDate;

        protected string sM_BisDate;

        protected string sM_ZahlungsArt;

        protected string sM_Faellig;

        /// <summary>
        /// Fee group of the item: a number from IMD or a text from MOA 203/204 or IMD C. It selects
        /// the category in B_SPEICHERN and the EPOS_CTGGRUPPE row.
        /// </summary>
        protected int? ie_ggruppe;

        protected string se_ggruppe;

        /// <summary>
        /// Id of the RECH_JJJJ_KENNUNG row for the current record, set by get_ID_Rech; H_UNH sets
        /// it to 0 and EPOS_SPEICHERN calls get_ID_Rech while it is still 0.
        /// </summary>
        private long lon_ID_Rech;

        /// <summary>
        /// Compared with lon_ID_Rech in B_SCHREIBEN to decide whether an item starts a new record.
        /// </summary>
        private long lon_ID_LetzteRech;

        private long lon_ID_Rech_GEB;

        /// <summary>
        /// Id of the RECH_JJJJ_EDI_RFN row from get_ID_Rech; B_SPEICHERN reuses it for the
        /// STAM_JJJJ key.
        /// </summary>
        private long lon_ID_RFN;

        /// <summary>
        /// STAM_BKTO id for m_bkto, or null when m_bkto is empty; written as BKTO_ID or DBNull.
        /// </summary>
        private long? lon_ID_BKTO;

        /// <summary>
        /// True for BGM document code 190. It selects type "B" in R_SPEICHERN and makes it
        /// recompute tax, gross and total from their parts.
        /// </summary>
        private bool bBeleg;

        /// <summary>
        /// Database helper for every read and write; opened in Initaliesiere and closed at the end
        /// of doWork.
        /// </summary>
        private cmd_BASIS Comand;

        /// <summary>
        /// Cleared by BGM for every document code other than 190.
        /// </summary>
        private string m_feld3;

        private string m_feld4;

        /// <summary>
        /// Item period from item DTM; printed under the item and stored as VONDATUM and BISDATUM,
        /// then reset by EPOS_SPEICHERN.
        /// </summary>
        protected DateTime? e_vondate = null;

        protected DateTime? e_bisdate = null;

        /// <summary>
        /// Item date flags from DTM 18 and 36; B_SPEICHERN and R_SPEICHERN turn them into type bits
        /// and reset them, and schreibeDenBelegsatz prints Zugang and Wegfall instead of vom and
        /// bis.
        /// </summary>
        protected bool be_erstre = false;

        protected bool be_schlussre = false;

        protected bool be_aenderung = false;

        /// <summary>
        /// Area code and number split from a BGM number containing "/"; H_BGM rebuilds m_fkto from
        /// them.
        /// </summary>
        private string e_vorwahl;

        private string e_nummer;

        /// <summary>
        /// Fields of the current item; EPOS_SPEICHERN writes and then resets them, except
        /// e_rufnummer, which D_LIN resets.
        /// </summary>
        protected string e_fg_nr = string.Empty;

        protected long e_verbindung = 0L;

        protected long e_menge = 0L;

        protected string e_text = string.Empty;

        protected decimal e_epreis = 0.00m;

        protected decimal e_gpreis = 0.00m;

        protected string e_pf = string.Empty;

        /// <summary>
        /// Extra text lines of the current item from NAD, FTX, IMD and discount MOA; printed under
        /// the item and stored as EPOS_TEXT rows.
        /// </summary>
        protected List<string> ls_ZusatzText = new List<string>();

        protected string e_meinheit = string.Empty;

        protected string e_rufnummer = string.Empty;

        protected string e_referenz = string.Empty;

        /// <summary>
        /// Range unit and limits from item RNG.
        /// </summary>
        protected string r_einh = string.Empty;

        protected string r_von = string.Empty;

        protected string r_bis = string.Empty;

        /// <summary>
        /// Percentage from PCD for the next discount text; D_MOA 25 sets it back to "0".
        /// </summary>
        protected string r_proz = "0";

        /// <summary>
        /// Base name of the output file, derived from sDatei in doWork and vorVerarbeitung.
        /// </summary>
        protected string sEDIDatei;

        /// <summary>
        /// Paths of Beleg text files created during the current message; schreibedieEnden reopens
        /// each to append the footer and then empties the list.
        /// </summary>
        protected List<string> lsEDIBelege = new List<string>();

        /// <summary>
        /// Text outputs: ALLES receives every item, Deckblatt only header and summary, and the
        /// Beleg writer the items of one account. H_LIN opens the first two and B_SCHREIBEN the
        /// third.
        /// </summary>
        protected StreamWriter fEDIAllesDatei;

        protected StreamWriter fEDIDeckblattDatei;

        protected StreamWriter fEDIBelegDatei;

        /// <summary>
        /// Ids of inserted EPOS rows; the last entry links the EPOS_TEXT rows, and leereSpeicher
        /// clears the list.
        /// </summary>
        private List<long> lon_ID_EPOS = new List<long>();

        private string m_HrffRB;

        private string m_HrffCR;

        private string m_HrffPT;

        private List<string> ls_Bank_BI;

        private List<string> ls_Bank_RH;

        private string m_HrffACF;

        /// <summary>
        /// Makes doWork report completion in a message box instead of on the console.
        /// </summary>
        private bool _bSichtbar = false;

        /// <summary>
        /// Columns, values, defaults and key columns of the last RECH_JJJJ_KENNUNG write.
        /// get_ID_Rech stores the list objects themselves, and B_SPEICHERN puts the STAM_JJJJ id
        /// into the values and writes the row again.
        /// </summary>
        public List<string> strTempSpalten_letzteRechKennung = new List<string>();

        public List<object> objTempWerte_letzteRechKennung = new List<object>();

        public List<object> objTempType_letzteRechKennung = new List<object>();

        public List<string> strTempKeySpalten_letzteRechKennung = new List<string>();

        /// <summary>
        /// This constructor processes the file at once, after Initaliesiere.
        /// </summary>
        public VST_Konverter(string _sDatei, bool bo_Nutze_MS_DB, KonvertierungsWeg konvertierungsWeg)
            : base(new GL_Connection(bo_Nutze_MS_DB).Connection, "VST", bo_Nutze_MS_DB, konvertierungsWeg)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            str_DateiEndungKonvertiert = "K";
            // The paths default to the working directory "."; Initaliesiere gets its own
            // GL_Connection connection, separate from the one passed to the base.
            Initaliesiere(".", ".", ".", new GL_Connection(this.bo_Nutze_MS_DB).Connection);
            // Processing runs inside the constructor, so the file has been converted when
            // construction returns.
            doWork(_sDatei);
        }

        /// <summary>
        /// Sets up paths, connection and logging only; no file is processed by this constructor.
        /// </summary>
        public VST_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con, bool bo_Nutze_MS_DB, KonvertierungsWeg konvertierungsWeg)
            : base(Con, "VST", bo_Nutze_MS_DB, konvertierungsWeg)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);
        }

        /// <summary>
        /// Processes _sDatei at once with the ELFE path "."; bSichtbar decides whether completion
        /// appears in a message box or on the console.
        /// </summary>
        public VST_Konverter(string _sDatei, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con, bool bSichtbar, bool bo_Nutze_MS_DB, KonvertierungsWeg konvertierungsWeg)
            : base(Con, "VST", bo_Nutze_MS_DB, konvertierungsWeg)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(".", strPfad_EDIS, strPfad_LOGS, Con);
            _bSichtbar = bSichtbar;
            str_DateiEndungKonvertiert = "K";
            doWork(_sDatei);
            // Stammdaten is built again after doWork, which has already closed the connection.
            Stammdaten = new Vorbelegung(Comand, bo_Nutze_MS_DB);
        }

        /// <summary>
        /// Normalises the three folder paths, stores them, opens Comand's connection and creates
        /// the log and master-data helpers. In MS mode Comand is switched to collect rows in its
        /// DataSet (bo_SchreibeDS) instead of writing to the database (bo_SchreibeZuDB).
        /// </summary>
        protected void Initaliesiere(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con)
        {
            // Paths need a trailing backslash because file names are appended directly: "X:\edi"
            // becomes "X:\edi\".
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
            // File mask of the input files handled by this converter.
            str_DateiEndungVorKonvertieren = "*.VST";
            try
            {
                Comand = new cmd_BASIS(Con, bo_Nutze_MS_DB);
                if (bo_Nutze_MS_DB)
                {
                    Comand.bo_SchreibeDS = true;
                    Comand.bo_SchreibeZuDB = false;
                }
                // An exception from opening, including the one thrown when the state is not Open,
                // only goes to the console; construction continues and the log and master-data
                // helpers are still created.
                Comand.Connection.Open();
                if (Comand.Connection.State != ConnectionState.Open)
                {
                    throw new Exception("Kein Verbindung zur Datenbank.[VST_Konverter]");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            oDB_LOG = new DB_LOG_BASIS(Comand, bo_Nutze_MS_DB);
            Stammdaten = new Vorbelegung(Comand, bo_Nutze_MS_DB);
        }

        /// <summary>
        /// Runs one file: resets the parser state, calls Start with the file, derives the output
        /// base name, calls doEDIDatei and KonvertierenErfolgreichFertig, closes the connection and
        /// reports completion.
        /// </summary>
        private void doWork(string _sDatei)
        {
            // Counters and stage flags are reset before Start so that EDIZeile begins in the
            // header stage.
            iUNH = 0;
            iUNZ = 0;
            bIAR = false;
            bKopf = true;
            bDaten = false;
            bFuss = false;
            oLogDatei.Log(string.Empty);
            oLogDatei.Log("Start EDI Aufbereitung für 1&1 Versatel für die Datei: " + _sDatei);
            Start(_sDatei);
            // Takes the file name after the last backslash up to and including the dot. Example:
            // "X:\in\abc.VST" has the backslash at 5 and the dot at 9, so Substring(6, 4) gives
            // "abc." and sEDIDatei is strPfad_EDIS + "abc.".
            sEDIDatei = strPfad_EDIS + sDatei.Substring(sDatei.LastIndexOf("\\") + 1, sDatei.LastIndexOf(".") - sDatei.LastIndexOf("\\"));
            oLogDatei.Log("Quell-Datei: " + sEDIDatei);
            doEDIDatei();
            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für 1&1 Versatel ");
            KonvertierenErfolgreichFertig();
            // After this close, Comand must be opened again before it is used.
            Comand.Connection.Close();
            if (_bSichtbar)
            {
                MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für 1&1 Versatel am " + DateTime.Now + " Uhr ");
            }
            else
            {
                Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für 1&1 Versatel am " + DateTime.Now + " Uhr ");
            }
        }

        /// <summary>
        /// Resets counters and stage flags as doWork does, sets the converted-file extension, logs
        /// the start and continues in initKonverterBASE.
        /// </summary>
        protected override void initKonverter()
        {
            iUNH = 0;
            iUNZ = 0;
            bIAR = false;
            bKopf = true;
            bDaten = false;
            bFuss = false;
            str_DateiEndungKonvertiert = "K";
            oLogDatei.Log(string.Empty);
            oLogDatei.Log("Start EDI Aufbereitung für 1&1 Versatel am " + DateTime.Now + " Uhr für die Datei: ");
            initKonverterBASE();
        }

        /// <summary>
        /// Prepares a file: derives sEDIDatei as doWork does but from TELIS.strPfad_EDIS, clears
        /// the party ids and footer text and empties the per-message memory before the base step.
        /// </summary>
        protected override void vorVerarbeitung()
        {
            sEDIDatei = TELIS.strPfad_EDIS + sDatei.Substring(sDatei.LastIndexOf("\\") + 1, sDatei.LastIndexOf(".") - sDatei.LastIndexOf("\\"));
            oLogDatei.Log(sEDIDatei);
            lon_Adress_SE_ID = 0L;
            lon_Adress_BY_ID = 0L;
            lon_Adress_IV_ID = 0L;
            lon_Adress_PK_ID = 0L;
            sH_FTX = string.Empty;
            leereSpeicher();
            base.vorVerarbeitung();
        }

        /// <summary>
        /// Opens the configuration dialog with the current paths, module and configuration and
        /// returns its result.
        /// </summary>
        public override DialogResult KonfiguriereKonverter(string _strTitel)
        {
            Konverter_VST_Dialog konverter_VST_Dialog = new Konverter_VST_Dialog(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, str_Modul, GL_Config);
            konverter_VST_Dialog.setTitelText(_strTitel);
            konverter_VST_Dialog.Refresh();
            return konverter_VST_Dialog.ShowDialog();
        }

        /// <summary>
        /// When B_SPEICHERN hit the ECO record limit, the numbers of skipped Beleg, invoice and
        /// item records are logged before the base completion.
        /// </summary>
        public override void KonvertierenErfolgreichFertig()
        {
            if (bool_CountRecordsAfertECO)
            {
                oLogDatei.Log("Grenze für die Eco " + GLCode.KON_VST.getAnzahl() + " Version überschritten. (B:" + lon_TooManyRecordsInBeleg + "|R:" + lon_TooManyRecordsInRechnung + "|EP:" + lon_TooManyRecordsInEinzelposition + ")");
            }
            base.KonvertierenErfolgreichFertig();
            oLogDatei.Log("Fertig mit Aufbereitung der " + sDatei_Orginal + " für 1&1 Versatel ");
        }

        /// <summary>
        /// True when the limit from GLCode.KON_VST.getAnzahl() is greater than the record count for
        /// the given year and month: limit 1000 with 999 records gives true, with 1000 records
        /// false.
        /// </summary>
        protected override bool WennECODann(string _sRechJahr, string _sRechMonat)
        {
            bool result = false;
            if (GLCode.KON_VST.getAnzahl() > intNumberDataInMonth(_sRechJahr, _sRechMonat, Comand))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// This override and the two following methods pass Comand to the base implementations.
        /// </summary>
        protected override long? get_ID_EDI_DATEI(string str_Datei)
        {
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

        /// <summary>
        /// Reads the duplicate switch from GL_Config; the cast needs the stored value to be a bool.
        /// </summary>
        protected override bool isDuplikatEinlesen()
        {
            return (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_VST_Einlesen, 0L);
        }

        /// <summary>
        /// Entry for one segment. UNH, ERROR and UNZ are counted or stored first; then the segment
        /// goes to the header, data or footer handlers according to the stage flags.
        /// </summary>
        public override void EDIZeile(List<string> sEdiZeile, long lonEdiZeile)
        {
            // An empty segment sets bStoppen instead of being dispatched.
            if (sEdiZeile.Count > 0)
            {
                // Counting happens before the bIAR check, so skipped messages still count for
                // isVollstaendig.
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
                if (bIAR)
                {
                    if (sEdiZeile[0] == "UNT")
                    {
                        bIAR = false;
                    }
                    return;
                }
                // Header stage: each tag listed has its handler; other tags are ignored here.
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
                        // The first LIN ends the header: it switches to the data stage and opens
                        // the text files through H_LIN. Because the data check below is a separate
                        // if, the same LIN is then also handled there and reaches D_LIN.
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
                        // A LIN closes the previous item first: B_SCHREIBEN prints it, B_SPEICHERN
                        // saves the amounts and sets lon_ID_Rech, and EPOS_SPEICHERN stores the
                        // item with that id and clears the e_ fields. In the other order
                        // B_SPEICHERN would see the cleared total 0.
                        case "LIN":
                            B_SCHREIBEN();
                            if (bSpeichern && brechnung)
                            {
                                B_SPEICHERN();
                                bSpeichern = false;
                            }
                            if (bEpSpeichern && brechnung)
                            {
                                EPOS_SPEICHERN();
                            }
                            D_LIN(sEdiZeile);
                            break;
                        case "PIA":
                            D_PIA(sEdiZeile);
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
                        // Each item MOA first resets the item rate to the header rate; an item TAX
                        // after the MOA overrides it for this item.
                        case "MOA":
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
                        // NAD, COM, PCD and RNG call B_SCHREIBEN before their handler, so the
                        // pending item is printed with the texts collected so far.
                        case "NAD":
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
                        // UNS ends the items: the last item is printed and saved, an open Beleg
                        // file gets its item sum and is closed, and the stage changes to footer.
                        // The footer switch below then has no case for UNS.
                        case "UNS":
                            B_SCHREIBEN();
                            if (bSpeichern && brechnung)
                            {
                                B_SPEICHERN();
                                bSpeichern = false;
                            }
                            if (fEDIBelegDatei != null)
                            {
                                beEndeDasSchreibenAufDenBelegsatz();
                            }
                            if (bEpSpeichern && brechnung)
                            {
                                EPOS_SPEICHERN();
                            }
                            bDaten = false;
                            bFuss = true;
                            break;
                    }
                }
                // Outside the footer stage nothing more is done with this segment.
                if (!bFuss)
                {
                    return;
                }
                switch (sEdiZeile[0])
                {
                    case "MOA":
                        S_MOA(sEdiZeile);
                        break;
                    // Footer TAX first writes the summary block into the ALLES and Deckblatt files
                    // and then reads the footer rate, so the block shows the rate known before
                    // this TAX.
                    case "TAX":
                        S_SCHREIBEN(bEnde: false);
                        S_TAX(sEdiZeile);
                        break;
                    // UNT closes the files, saves the message, returns to the header stage and
                    // clears party ids, footer text and writer references.
                    case "UNT":
                        S_SCHREIBEN(bEnde: true);
                        R_SPEICHERN();
                        bKopf = true;
                        bDaten = false;
                        bFuss = false;
                        S_UNT(sEdiZeile);
                        break;
                }
            }
            else
            {
                bStoppen = true;
            }
        }

        /// <summary>
        /// Writes the collected DataSet; it acts only while Comand does not write directly, see
        /// DS_SPEICHERN.
        /// </summary>
        public override void SpeichernDataSet()
        {
            DS_SPEICHERN();
        }

        /// <summary>
        /// Bulk-copies every table of ds_Ziel into the SQL Server table of the same name while
        /// Comand collects rows in memory. Columns map by equal name and the DataSet's identity
        /// values are kept; for a table with an identity column and an entry in dic_IDs,
        /// IDENTITY_INSERT is on around the copy and the seed is set to the stored id afterwards.
        /// </summary>
        private void DS_SPEICHERN()
        {
            if (!Comand.bo_SchreibeZuDB)
            {
                foreach (DataTable table in ds_Ziel.Tables)
                {
                    // The catalogue query yields 1 when the table has an identity column; for any
                    // other result the identity steps are skipped.
                    long lonIdentity = Comand.UpdateDataTableGetNewId("select cast(ic.is_identity as bigint) from sys.tables t left join sys.identity_columns ic on t.object_id = ic.object_id where t.name = '" + table.TableName.Replace("'", "''") + "'");
                    oLogDatei.Log("Beginne Import von " + table.TableName + " mit " + table.Rows.Count + " Zeilen " + ((!Comand.dic_IDs.ContainsKey(table.TableName)) ? "ohne " : "mit ") + "Primärschlüssel");
                    if (Comand.dic_IDs.ContainsKey(table.TableName) && lonIdentity == 1)
                    {
                        Comand.UpdateDataTable("SET IDENTITY_INSERT " + table.TableName + " ON");
                    }
                    // KeepIdentity writes the id values from the DataSet instead of letting the
                    // server generate new ones.
                    SqlBulkCopyOptions copyOptions = SqlBulkCopyOptions.KeepIdentity;
                    SqlBulkCopy sqlBulkCopy = new SqlBulkCopy((SqlConnection)Comand.Connection, copyOptions, null);
                    sqlBulkCopy.DestinationTableName = table.TableName;
                    // Timeout in seconds for a single copy.
                    sqlBulkCopy.BulkCopyTimeout = 50000;

                    foreach (DataColumn column in table.Columns)
                    {
                        sqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(column.ColumnName, column.ColumnName));
                    }
                    try
                    {
                        // The connection is opened for each table and closed in finally, also when
                        // WriteToServer throws; the exception is rethrown and ends the loop over
                        // the remaining tables.
                        Comand.Connection.Open();
                        sqlBulkCopy.WriteToServer(table);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        Comand.Connection.Close();
                    }
                    // DBCC CHECKIDENT with reseed sets the table's current identity value to the
                    // id stored in dic_IDs, so server-generated ids continue from it.
                    if (Comand.dic_IDs.ContainsKey(table.TableName) && lonIdentity == 1)
                    {
                        Comand.UpdateDataTable("SET IDENTITY_INSERT " + table.TableName + " OFF");
                        Comand.UpdateDataTable("DBCC CHECKIDENT (" + table.TableName + ", reseed, " + Comand.dic_IDs[table.TableName] + ")");
                    }
                    oLogDatei.Log("Import abgeschlossen!");
                }
            }
        }

        private void H_PAT(List<string> sEdiZeile)
        {
        }

        /// <summary>
        /// Resets per-message party ids, footer text and writer references after UNT. The ALLES and
        /// Deckblatt writers are already closed by S_SCHREIBEN; the Beleg reference is only dropped
        /// here.
        /// </summary>
        private void S_UNT(List<string> sEdiZeile)
        {
            lon_Adress_SE_ID = 0L;
            lon_Adress_BY_ID = 0L;
            lon_Adress_IV_ID = 0L;
            lon_Adress_PK_ID = 0L;
            sH_FTX = string.Empty;
            fEDIBelegDatei = null;
            fEDIDeckblattDatei = null;
            fEDIAllesDatei = null;
        }

        /// <summary>
        /// Footer TAX with qualifier 3: component 3 of element 5 is the rate, stored as header rate
        /// for VAT and as third-party rate for VTP.
        /// </summary>
        private void S_TAX(List<string> sEdiZeile)
        {
            if (sEdiZeile[1].Equals("3"))
            {
                List<string> ls_Elemente = explode(cES, sEdiZeile[5], bAllFelder: true, cRI);
                if (sEdiZeile[2].Equals("VAT"))
                {
                    deUmsatzsteuersatzH = StringToDecimal(ls_Elemente[3]);
                }
                if (sEdiZeile[2].Equals("VTP"))
                {
                    deUmsatzsteuerDritte = StringToDecimal(ls_Elemente[3]);
                }
            }
        }

        /// <summary>
        /// Resolves the record id for type "R" or "B". It gets the RFN id for h_rfn with the SE and
        /// PK address ids, then the STAM_BKTO id for m_bkto, then the RECH_JJJJ_KENNUNG id keyed by
        /// type, FKTO, BKTO_ID and RENU, and finally links the record to the current EDI file. The
        /// result is also stored in lon_ID_Rech.
        /// </summary>
        private long get_ID_Rech(string str_RechnungBeleg)
        {
            List<string> ls_SpaltenRFN = new List<string>();
            List<object> ls_WerteRFN = new List<object>();
            List<object> ls_WerteRFNDefault = new List<object>();
            List<string> ls_KeySpaltenRFN = new List<string>();
            // Each column goes into lists kept in step: the value, a default of the same type
            // (empty string instead of null) and, for key columns, the key list passed with them.
            ls_SpaltenRFN.Add("CH_RFN");
            ls_WerteRFN.Add(h_rfn);
            ls_WerteRFNDefault.Add((h_rfn == null) ? "" : h_rfn);
            ls_KeySpaltenRFN.Add("CH_RFN");
            ls_SpaltenRFN.Add("SERVICEPROVIDER_ID");
            ls_WerteRFN.Add(lon_Adress_SE_ID);
            ls_WerteRFNDefault.Add(lon_Adress_SE_ID);
            ls_KeySpaltenRFN.Add("SERVICEPROVIDER_ID");
            ls_SpaltenRFN.Add("AUSKUNFTSSTELLE_ID");
            ls_WerteRFN.Add(lon_Adress_PK_ID);
            ls_WerteRFNDefault.Add(lon_Adress_PK_ID);
            ls_KeySpaltenRFN.Add("AUSKUNFTSSTELLE_ID");
            // The SE and PK ids are 0 when the message had no such NAD, and the row is then keyed
            // with 0.
            lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", ls_SpaltenRFN, ls_WerteRFNDefault, ls_WerteRFN, "ID_RFN", ls_KeySpaltenRFN.ToArray());
            if (!m_bkto.Equals(string.Empty))
            {
                List<string> ls_SpaltenBKTO = new List<string>();
                List<object> ls_WerteBKTO = new List<object>();
                List<object> ls_WerteBKTODefault = new List<object>();
                List<string> ls_KeySpaltenBKTO = new List<string>();
                ls_SpaltenBKTO.Add("VC_NAME");
                ls_WerteBKTO.Add(m_bkto);
                ls_WerteBKTODefault.Add((m_bkto == null) ? "" : m_bkto);
                ls_KeySpaltenBKTO.Add("VC_NAME");
                lon_ID_BKTO = Comand.UpdateDataGetId("STAM_BKTO", ls_SpaltenBKTO, ls_WerteBKTODefault, ls_WerteBKTO, "ID_BKTO", ls_KeySpaltenBKTO.ToArray());
            }
            else
            {
                lon_ID_BKTO = null;
            }
            List<string> ls_Spalten = new List<string>();
            List<object> ls_Werte = new List<object>();
            List<object> ls_WerteDefault = new List<object>();
            List<string> ls_KeySpalten = new List<string>();
            ls_Spalten.Add("CH_TYP_RB");
            ls_Werte.Add(str_RechnungBeleg);
            ls_WerteDefault.Add((str_RechnungBeleg == null) ? "" : str_RechnungBeleg);
            ls_KeySpalten.Add("CH_TYP_RB");
            ls_Spalten.Add("RFN_ID");
            ls_Werte.Add(lon_ID_RFN);
            ls_WerteDefault.Add(lon_ID_RFN);
            // FKTO holds m_bkto for "R" records and m_fkto for "B" records; its default is added
            // before the branch and its value inside it, which keeps the lists in step.
            ls_Spalten.Add("FKTO");
            ls_WerteDefault.Add("");
            if (str_RechnungBeleg.Equals("R"))
            {
                ls_Werte.Add(m_bkto);
            }
            else
            {
                ls_Werte.Add(m_fkto);
            }
            ls_KeySpalten.Add("FKTO");
            // BKTO_ID is DBNull when m_bkto was empty, with 0 as its typed default.
            ls_Spalten.Add("BKTO_ID");
            if (lon_ID_BKTO.HasValue)
            {
                ls_Werte.Add(lon_ID_BKTO.Value);
            }
            else
            {
                ls_Werte.Add(DBNull.Value);
            }
            ls_WerteDefault.Add(0L);
            ls_KeySpalten.Add("BKTO_ID");
            ls_Spalten.Add("RENU");
            ls_Werte.Add(m_renu);
            ls_WerteDefault.Add((m_renu == null) ? "" : m_renu);
            ls_KeySpalten.Add("RENU");
            // A record needs an invoice date from header DTM 3, 194 or 206; without one the error
            // is logged and an exception ends the save.
            if (m_datum.HasValue)
            {
                ls_Spalten.Add("DA_RECHDATUM");
                ls_Werte.Add(m_datum.Value.ToShortDateString());
                ls_WerteDefault.Add((m_datum.Value.ToShortDateString() == null) ? "" : m_datum.Value.ToShortDateString());
            }
            else
            {
                doError("Kein RechnungsDatum gesetzt!");
                Console.WriteLine("Kein RechnungsDatum gesetzt!");
                throw new Exception("Kein RechnungsDatum gesetzt!");
            }
            ls_Spalten.Add("CH_RECHJAHR");
            ls_Werte.Add(sm_RechJahr);
            ls_WerteDefault.Add((sm_RechJahr == null) ? "" : sm_RechJahr);
            ls_Spalten.Add("CH_RECHMONAT");
            ls_Werte.Add(sm_RechMonat);
            ls_WerteDefault.Add((sm_RechMonat == null) ? "" : sm_RechMonat);
            // STAM_JJJJ_ID starts as DBNull; B_SPEICHERN fills it later through the saved lists
            // when master-data fields are configured.
            ls_Spalten.Add("STAM_JJJJ_ID");
            ls_Werte.Add(DBNull.Value);
            ls_WerteDefault.Add(0L);
            lon_ID_Rech = Comand.UpdateDataGetId("RECH_JJJJ_KENNUNG", ls_Spalten, ls_WerteDefault, ls_Werte, "ID_RECH", ls_KeySpalten.ToArray());
            // The lists are kept by reference, so B_SPEICHERN can change the STAM_JJJJ_ID entry
            // and write the same row again.
            strTempSpalten_letzteRechKennung = ls_Spalten;
            objTempWerte_letzteRechKennung = ls_Werte;
            objTempType_letzteRechKennung = ls_WerteDefault;
            strTempKeySpalten_letzteRechKennung = ls_KeySpalten;
            // SetzeINFOTabellen receives the billing year and month of this record.
            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat, Comand);
            // With an EDI_DATEI id for the file, a link row RECH_ID to RECH_EDI_ID is inserted
            // unless getIDbyString returns a non-negative id for it.
            if (lon_IDausEDI_DATEI.HasValue)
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
                ls_WerteEDIRENUDefault.Add(lon_IDausEDI_DATEI.HasValue ? lon_IDausEDI_DATEI : ((long?)0L));
                ls_KeySpaltenEDIRENU.Add("RECH_EDI_ID");
                if (Comand.getIDbyString("RECH_JJJJ_EDI_DATEIEN", ls_SpaltenEDIRENU.ToArray(), ls_WerteEDIRENU.ToArray(), "RECH_ID", ls_KeySpaltenEDIRENU.ToArray()) < 0)
                {
                    Comand.InsertData("RECH_JJJJ_EDI_DATEIEN", ls_SpaltenEDIRENU, ls_WerteEDIRENUDefault, ls_WerteEDIRENU, ls_KeySpaltenEDIRENU);
                }
            }
            return lon_ID_Rech;
        }

        /// <summary>
        /// Saves the message at UNT: the type row, the fee totals and the invoice data row of its
        /// record, then clears the per-message memory. While the ECO limit flag is set it only
        /// counts the message; for a collective invoice (m_rfn "383") the configuration decides
        /// between dropping it and reading it with zero amounts.
        /// </summary>
        private void R_SPEICHERN()
        {
            if (bool_CountRecordsAfertECO)
            {
                lon_TooManyRecordsInRechnung++;
            }
            else
            {
                // With bELSY set, m_rechendate takes four characters from index 2 of the date's
                // short text, so its content follows the current culture's date format.
                if (bELSY && m_datum.HasValue)
                {
                    DateTime dt_Rechnungsdatum = m_datum.Value;
                    m_rechendate = dt_Rechnungsdatum.ToShortDateString().Substring(2, 4);
                }
                // Nicht_Einlesen drops the collective invoice; its flags and memory are cleared
                // before returning, so the next message starts empty.
                if (m_rfn.Equals("383") && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_VST, 0L) == enum_Konverter_Sammelrechnung.Nicht_Einlesen)
                {
                    be_erstre = false;
                    be_schlussre = false;
                    be_aenderung = false;
                    leereSpeicher();
                    return;
                }
                // Nur_Einlesen keeps the record but zeroes all message totals, and the pending
                // item's total moves to its unit price.
                if (m_rfn.Equals("383") && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_VST, 0L) == enum_Konverter_Sammelrechnung.Nur_Einlesen)
                {
                    e_epreis = e_gpreis;
                    e_gpreis = 0.00m;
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
                }
                // Beleg messages recompute totals from their parts. Example: NETTO 100.00, tax
                // parts 12.00 and 7.00 and MPAY 5.00 give UST 19.00, BRUTTO 119.00, USTPFL 100.00
                // and GESAMT 124.00, which are copied to the M_B_ fields for the fee row.
                if (bBeleg)
                {
                    lon_ID_Rech = get_ID_Rech("B");
                    M_Rech_UST = M_Rech_USTFIX + M_Rech_USTVAR + M_Rech_USTEIN + M_Rech_USTFREMD + M_Rech_USTRABATT + M_Rech_USTGUTSCHR;
                    M_Rech_BRUTTO = M_Rech_NETTO + M_Rech_UST;
                    M_Rech_USTPFL = M_Rech_NETTO;
                    M_Rech_GESAMT = M_Rech_BRUTTO + M_Rech_MPAY;
                    M_B_UST = M_Rech_UST;
                    M_B_BRUTTO = M_Rech_BRUTTO;
                    M_B_USTPFL = M_Rech_USTPFL;
                    M_B_GESAMT = M_Rech_GESAMT;
                    M_B_NETTO = M_Rech_NETTO;
                }
                else
                {
                    lon_ID_Rech = get_ID_Rech("R");
                }
                // Nothing is written once bStoppen is set, but the memory is still cleared below.
                if (!bStoppen)
                {
                    enum_RECHSTATE enum_RECHSTATE = enum_RECHSTATE.NULL;
                    string[] st_Spalten = new string[2];
                    object[] ob_Werte = new object[2];
                    st_Spalten[0] = "RECH_ID";
                    ob_Werte[0] = lon_ID_Rech;
                    st_Spalten[1] = "IN_RECHTYP";
                    // IN_RECHTYP combines enum_RECHSTATE bits: Rechnung in this method, plus
                    // Erstrechnung, Aenderung and Schlussrechnung from the item date flags and
                    // Sammel for "383".
                    enum_RECHSTATE |= enum_RECHSTATE.Rechnung;
                    if (be_erstre)
                    {
                        enum_RECHSTATE |= enum_RECHSTATE.Erstrechnung;
                    }
                    if (be_aenderung)
                    {
                        enum_RECHSTATE |= enum_RECHSTATE.Aenderung;
                    }
                    if (be_schlussre)
                    {
                        enum_RECHSTATE |= enum_RECHSTATE.Schlussrechnung;
                    }
                    if (m_rfn.Equals("383"))
                    {
                        enum_RECHSTATE |= enum_RECHSTATE.Sammel;
                    }
                    ob_Werte[1] = (long)enum_RECHSTATE;
                    Comand.UpdateData("RECH_JJJJ_TYP", st_Spalten, ob_Werte, "RECH_ID", lon_ID_Rech);
                    // For Beleg the fee row is updated when one already exists for the record, for
                    // example from B_SPEICHERN, and inserted otherwise.
                    if (bBeleg)
                    {
                        decimal m_MPAY = 0.00m;
                        decimal m_FIX = 0.00m;
                        decimal m_VAR = 0.00m;
                        decimal m_EIN = 0.00m;
                        decimal m_FREMD = 0.00m;
                        decimal m_RABATT = 0.00m;
                        decimal m_GUTSCHRIFT = 0.00m;
                        decimal m_NETTO = 0.00m;
                        decimal m_USTPFL = 0.00m;
                        decimal m_USTFIX = 0.00m;
                        decimal m_USTVAR = 0.00m;
                        decimal m_USTEIN = 0.00m;
                        decimal m_USTFREMD = 0.00m;
                        decimal m_USTRABATT = 0.00m;
                        decimal m_USTGUTSCHR = 0.00m;
                        decimal m_UST = 0.00m;
                        decimal m_BRUTTO = 0.00m;
                        decimal m_UEBERTRAG = 0.00m;
                        decimal m_GESAMT = 0.00m;
                        m_MPAY = M_B_MPAY;
                        m_FIX = M_B_FIX;
                        m_VAR = M_B_VAR;
                        m_EIN = M_B_EIN;
                        m_FREMD = M_B_FREMD;
                        m_RABATT = M_B_RABATT;
                        m_GUTSCHRIFT = M_B_GUTSCHRIFT;
                        m_NETTO = M_B_NETTO;
                        m_USTPFL = M_B_USTPFL;
                        m_USTFIX = M_B_USTFIX;
                        m_USTVAR = M_B_USTVAR;
                        m_USTEIN = M_B_USTEIN;
                        m_USTFREMD = M_B_USTFREMD;
                        m_USTRABATT = M_B_USTRABATT;
                        m_USTGUTSCHR = M_B_USTGUTSCHR;
                        m_UST = M_B_UST;
                        m_BRUTTO = M_B_BRUTTO;
                        m_UEBERTRAG = M_B_UEBERTRAG;
                        m_GESAMT = M_B_GESAMT;
                        List<string> ls_SpaltenGEB = new List<string>();
                        List<object> ls_WerteGEB = new List<object>();
                        List<object> ls_WerteGEBDefault = new List<object>();
                        List<string> ls_KeySpaltenGEB = new List<string>();
                        ls_SpaltenGEB.Add("RECH_ID");
                        ls_WerteGEB.Add(lon_ID_Rech);
                        ls_WerteGEBDefault.Add(lon_ID_Rech);
                        ls_KeySpaltenGEB.Add("RECH_ID");
                        ls_SpaltenGEB.Add("MKST");
                        ls_WerteGEB.Add("0");
                        ls_WerteGEBDefault.Add("0");
                        ls_SpaltenGEB.Add("MPAY");
                        ls_WerteGEB.Add(m_MPAY);
                        ls_WerteGEBDefault.Add(m_MPAY);
                        ls_SpaltenGEB.Add("FIX");
                        ls_WerteGEB.Add(m_FIX);
                        ls_WerteGEBDefault.Add(m_FIX);
                        ls_SpaltenGEB.Add("UST_FIX");
                        ls_WerteGEB.Add(m_USTFIX);
                        ls_WerteGEBDefault.Add(m_USTFIX);
                        ls_SpaltenGEB.Add("VAR");
                        ls_WerteGEB.Add(m_VAR);
                        ls_WerteGEBDefault.Add(m_VAR);
                        ls_SpaltenGEB.Add("UST_VAR");
                        ls_WerteGEB.Add(m_USTVAR);
                        ls_WerteGEBDefault.Add(m_USTVAR);
                        ls_SpaltenGEB.Add("FREMD");
                        ls_WerteGEB.Add(m_FREMD);
                        ls_WerteGEBDefault.Add(m_FREMD);
                        ls_SpaltenGEB.Add("UST_FREMD");
                        ls_WerteGEB.Add(m_USTFREMD);
                        ls_WerteGEBDefault.Add(m_USTFREMD);
                        ls_SpaltenGEB.Add("RABATT");
                        ls_WerteGEB.Add(m_RABATT);
                        ls_WerteGEBDefault.Add(m_RABATT);
                        ls_SpaltenGEB.Add("UST_RABATT");
                        ls_WerteGEB.Add(m_USTRABATT);
                        ls_WerteGEBDefault.Add(m_USTRABATT);
                        ls_SpaltenGEB.Add("GUTSCHRIFT");
                        ls_WerteGEB.Add(m_GUTSCHRIFT);
                        ls_WerteGEBDefault.Add(m_GUTSCHRIFT);
                        ls_SpaltenGEB.Add("UST_GUTSCHRIFT");
                        ls_WerteGEB.Add(m_USTGUTSCHR);
                        ls_WerteGEBDefault.Add(m_USTGUTSCHR);
                        ls_SpaltenGEB.Add("EIN");
                        ls_WerteGEB.Add(m_EIN);
                        ls_WerteGEBDefault.Add(m_EIN);
                        ls_SpaltenGEB.Add("UST_EIN");
                        ls_WerteGEB.Add(m_USTEIN);
                        ls_WerteGEBDefault.Add(m_USTEIN);
                        ls_SpaltenGEB.Add("NETTO");
                        ls_WerteGEB.Add(m_NETTO);
                        ls_WerteGEBDefault.Add(m_NETTO);
                        ls_SpaltenGEB.Add("USTPFL");
                        ls_WerteGEB.Add(m_USTPFL);
                        ls_WerteGEBDefault.Add(m_USTPFL);
                        ls_SpaltenGEB.Add("UST");
                        ls_WerteGEB.Add(m_UST);
                        ls_WerteGEBDefault.Add(m_UST);
                        ls_SpaltenGEB.Add("BRUTTO");
                        ls_WerteGEB.Add(m_BRUTTO);
                        ls_WerteGEBDefault.Add(m_BRUTTO);
                        ls_SpaltenGEB.Add("UEBERTRAG");
                        ls_WerteGEB.Add(M_Rech_UEBERTRAG);
                        ls_WerteGEBDefault.Add(M_Rech_UEBERTRAG);
                        ls_SpaltenGEB.Add("GESAMT");
                        ls_WerteGEB.Add(m_GESAMT);
                        ls_WerteGEBDefault.Add(m_GESAMT);
                        M_B_GESAMT = m_GESAMT;
                        ls_SpaltenGEB.Add("WAEHRUNG");
                        ls_WerteGEB.Add(m_waehrung);
                        ls_WerteGEBDefault.Add((m_waehrung == null) ? string.Empty : m_waehrung);
                        if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", ls_KeySpaltenGEB.ToArray(), (long)ls_WerteGEB.ToArray()[0], ls_WerteGEB.ToArray(), "RECH_ID", ls_KeySpaltenGEB.ToArray()) < 0)
                        {
                            lon_ID_Rech_GEB = Comand.InsertDataGetNewId("RECH_JJJJ_GEBUEHREN", ls_SpaltenGEB, ls_WerteGEBDefault, ls_WerteGEB, "ID_RECH_JJJJ_GEB", ls_KeySpaltenGEB.ToArray());
                        }
                        else
                        {
                            Comand.UpdateData("RECH_JJJJ_GEBUEHREN", ls_SpaltenGEB.ToArray(), ls_WerteGEBDefault.ToArray(), ls_WerteGEB.ToArray(), "RECH_ID", lon_ID_Rech, "ID_RECH_JJJJ_GEB", ls_KeySpaltenGEB.ToArray());
                        }
                    }
                    else
                    {
                        // For type "R" the fee row is inserted without key columns, so each call
                        // adds one row; of the amounts only UST and BRUTTO are rounded to the
                        // configured decimal places.
                        List<string> ls_SpaltenGEB = new List<string>();
                        List<object> ls_WerteGEB = new List<object>();
                        List<object> ls_WerteGEBDefault = new List<object>();
                        List<string> ls_KeySpaltenGEB = new List<string>();
                        ls_SpaltenGEB.Add("RECH_ID");
                        ls_WerteGEB.Add(lon_ID_Rech);
                        ls_WerteGEBDefault.Add(lon_ID_Rech);
                        ls_KeySpaltenGEB.Add("RECH_ID");
                        ls_SpaltenGEB.Add("MKST");
                        ls_WerteGEB.Add("0");
                        ls_WerteGEBDefault.Add("0");
                        ls_SpaltenGEB.Add("MPAY");
                        ls_WerteGEB.Add(M_Rech_MPAY);
                        ls_WerteGEBDefault.Add(M_Rech_MPAY);
                        ls_SpaltenGEB.Add("FIX");
                        ls_WerteGEB.Add(M_Rech_FIX);
                        ls_WerteGEBDefault.Add(M_Rech_FIX);
                        ls_SpaltenGEB.Add("UST_FIX");
                        ls_WerteGEB.Add(M_Rech_USTFIX);
                        ls_WerteGEBDefault.Add(M_Rech_USTFIX);
                        ls_SpaltenGEB.Add("VAR");
                        ls_WerteGEB.Add(M_Rech_VAR);
                        ls_WerteGEBDefault.Add(M_Rech_VAR);
                        ls_SpaltenGEB.Add("UST_VAR");
                        ls_WerteGEB.Add(M_Rech_USTVAR);
                        ls_WerteGEBDefault.Add(M_Rech_USTVAR);
                        ls_SpaltenGEB.Add("FREMD");
                        ls_WerteGEB.Add(M_Rech_FREMD);
                        ls_WerteGEBDefault.Add(M_Rech_FREMD);
                        ls_SpaltenGEB.Add("UST_FREMD");
                        ls_WerteGEB.Add(M_Rech_USTFREMD);
                        ls_WerteGEBDefault.Add(M_Rech_USTFREMD);
                        ls_SpaltenGEB.Add("GUTSCHRIFT");
                        ls_WerteGEB.Add(M_Rech_GUTSCHRIFT);
                        ls_WerteGEBDefault.Add(M_Rech_GUTSCHRIFT);
                        ls_SpaltenGEB.Add("UST_GUTSCHRIFT");
                        ls_WerteGEB.Add(M_Rech_USTGUTSCHR);
                        ls_WerteGEBDefault.Add(M_Rech_USTGUTSCHR);
                        ls_SpaltenGEB.Add("RABATT");
                        ls_WerteGEB.Add(M_Rech_RABATT);
                        ls_WerteGEBDefault.Add(M_Rech_RABATT);
                        ls_SpaltenGEB.Add("UST_RABATT");
                        ls_WerteGEB.Add(M_Rech_USTRABATT);
                        ls_WerteGEBDefault.Add(M_Rech_USTRABATT);
                        ls_SpaltenGEB.Add("EIN");
                        ls_WerteGEB.Add(M_Rech_EIN);
                        ls_WerteGEBDefault.Add(M_Rech_EIN);
                        ls_SpaltenGEB.Add("UST_EIN");
                        ls_WerteGEB.Add(M_Rech_USTEIN);
                        ls_WerteGEBDefault.Add(M_Rech_USTEIN);
                        ls_SpaltenGEB.Add("NETTO");
                        ls_WerteGEB.Add(M_Rech_NETTO);
                        ls_WerteGEBDefault.Add(M_Rech_NETTO);
                        ls_SpaltenGEB.Add("UST");
                        ls_WerteGEB.Add(Math.Round(M_Rech_UST, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L)));
                        ls_WerteGEBDefault.Add(M_Rech_UST);
                        ls_SpaltenGEB.Add("BRUTTO");
                        ls_WerteGEB.Add(Math.Round(M_Rech_BRUTTO, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L)));
                        ls_WerteGEBDefault.Add(M_Rech_BRUTTO);
                        ls_SpaltenGEB.Add("UEBERTRAG");
                        ls_WerteGEB.Add(M_Rech_UEBERTRAG);
                        ls_WerteGEBDefault.Add(M_Rech_UEBERTRAG);
                        ls_SpaltenGEB.Add("USTPFL");
                        ls_WerteGEB.Add(M_Rech_USTPFL);
                        ls_WerteGEBDefault.Add(M_Rech_USTPFL);
                        ls_SpaltenGEB.Add("GESAMT");
                        ls_WerteGEB.Add(M_Rech_GESAMT);
                        ls_WerteGEBDefault.Add(M_Rech_GESAMT);
                        ls_SpaltenGEB.Add("WAEHRUNG");
                        ls_WerteGEB.Add(m_waehrung);
                        ls_WerteGEBDefault.Add((m_waehrung == null) ? string.Empty : m_waehrung);
                        lon_ID_Rech_GEB = Comand.InsertDataGetNewId("RECH_JJJJ_GEBUEHREN", ls_SpaltenGEB, ls_WerteGEBDefault, ls_WerteGEB, "ID_RECH_JJJJ_GEB", null);
                    }
                    // RECH_JJJJ_DATEN gets only the fields the message supplied: empty strings and
                    // null dates leave their column out.
                    List<string> ls_SpaltenDATEN = new List<string>();
                    List<object> ls_WerteDATEN = new List<object>();
                    List<object> ls_WerteDATENDefault = new List<object>();
                    List<string> ls_KeySpaltenDATEN = new List<string>();
                    ls_SpaltenDATEN.Add("RECH_ID");
                    ls_WerteDATEN.Add(lon_ID_Rech);
                    ls_WerteDATENDefault.Add(lon_ID_Rech);
                    ls_KeySpaltenDATEN.Add("RECH_ID");
                    if (!m_kundennr.Equals(string.Empty))
                    {
                        ls_SpaltenDATEN.Add("KUNDENNR");
                        ls_WerteDATEN.Add(m_kundennr);
                        ls_WerteDATENDefault.Add((m_kundennr == null) ? string.Empty : m_kundennr);
                    }
                    if (m_vondate.HasValue)
                    {
                        ls_SpaltenDATEN.Add("VONDATE");
                        ls_WerteDATEN.Add(m_vondate.Value.ToShortDateString());
                        ls_WerteDATENDefault.Add((m_vondate.Value.ToShortDateString() == null) ? string.Empty : m_vondate.Value.ToShortDateString());
                    }
                    if (m_bisdate.HasValue)
                    {
                        ls_SpaltenDATEN.Add("BISDAT");
                        ls_WerteDATEN.Add(m_bisdate.Value.ToShortDateString());
                        ls_WerteDATENDefault.Add((m_bisdate.Value.ToShortDateString() == null) ? string.Empty : m_bisdate.Value.ToShortDateString());
                    }
                    if (!m_hauptrfn.Equals(string.Empty))
                    {
                        ls_SpaltenDATEN.Add("HAUPTRFN");
                        ls_WerteDATEN.Add(m_hauptrfn);
                        ls_WerteDATENDefault.Add((m_hauptrfn == null) ? string.Empty : m_hauptrfn);
                    }
                    if (m_faellig.HasValue)
                    {
                        ls_SpaltenDATEN.Add("FAELLIG");
                        ls_WerteDATEN.Add(m_faellig.Value.ToShortDateString());
                        ls_WerteDATENDefault.Add((m_faellig.Value.ToShortDateString() == null) ? string.Empty : m_faellig.Value.ToShortDateString());
                    }
                    if (!m_zahlart.Equals(string.Empty))
                    {
                        ls_SpaltenDATEN.Add("ZAHLART");
                        ls_WerteDATEN.Add(m_zahlart);
                        ls_WerteDATENDefault.Add((m_zahlart == null) ? string.Empty : m_zahlart);
                    }
                    // The address ids are written when NAD gave one.
                    if (lon_Adress_IV_ID > 0L)
                    {
                        ls_SpaltenDATEN.Add("ADRESSE_ID");
                        ls_WerteDATEN.Add(lon_Adress_IV_ID);
                        ls_WerteDATENDefault.Add(lon_Adress_IV_ID);
                    }
                    if (lon_Adress_BY_ID > 0L)
                    {
                        ls_SpaltenDATEN.Add("VERTRAGSPARTNER_ID");
                        ls_WerteDATEN.Add(lon_Adress_BY_ID);
                        ls_WerteDATENDefault.Add(lon_Adress_BY_ID);
                    }
                    // Inserts when no data row exists for the record and updates otherwise; after
                    // an update lon_ID_Rech is read back from the value list, which holds the same
                    // id.
                    if (Comand.getIDbyID("RECH_JJJJ_DATEN", ls_KeySpaltenDATEN.ToArray(), (long)ls_WerteDATEN.ToArray()[0], ls_WerteDATEN.ToArray(), "RECH_ID", ls_KeySpaltenDATEN.ToArray()) < 0)
                    {
                        lon_ID_Rech = Comand.InsertDataGetNewId("RECH_JJJJ_DATEN", ls_SpaltenDATEN, ls_WerteDATENDefault, ls_WerteDATEN, "RECH_ID", ls_KeySpaltenDATEN.ToArray());
                    }
                    else
                    {
                        Comand.UpdateData("RECH_JJJJ_DATEN", ls_SpaltenDATEN.ToArray(), ls_WerteDATENDefault.ToArray(), ls_WerteDATEN.ToArray(), "RECH_ID", lon_ID_Rech, "RECH_ID", ls_KeySpaltenDATEN.ToArray());
                        lon_ID_Rech = (long)ls_WerteDATEN.ToArray()[0];
                    }
                }
            }
            // Both the saving and the ECO-counting path end here with cleared item flags and
            // message memory; the Nicht_Einlesen path does the same before its return.
            be_erstre = false;
            be_schlussre = false;
            be_aenderung = false;
            leereSpeicher();
        }

        /// <summary>
        /// With bEnde the ALLES and Deckblatt files get their closing block and are closed, and
        /// schreibedieEnden finishes all Beleg files. Without it both files get the summary block:
        /// true is passed to schreibeDenSatz, and bSpeichern is set before each call because
        /// schreibeDenSatz clears it after writing the block.
        /// </summary>
        private void S_SCHREIBEN(bool bEnde)
        {
            if (bEnde)
            {
                schreibedasENDE(fEDIAllesDatei, bEnde: true);
                schreibedasENDE(fEDIDeckblattDatei, bEnde: true);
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
                bSpeichern = true;
                schreibeDenSatz(fEDIAllesDatei, !bEnde);
                bSpeichern = true;
                schreibeDenSatz(fEDIDeckblattDatei, !bEnde);
            }
        }

        /// <summary>
        /// Closes the open Beleg writer, then reopens every Beleg file of the message in append
        /// mode to add the footer with sH_FTX, and empties the list so the next message starts a
        /// new set.
        /// </summary>
        private void schreibedieEnden()
        {
            if (fEDIBelegDatei != null)
            {
                fEDIBelegDatei.Close();
                fEDIBelegDatei.Dispose();
                fEDIBelegDatei = null;
            }
            foreach (string lsEDIBeleg in lsEDIBelege)
            {
                fEDIBelegDatei = new StreamWriter(lsEDIBeleg, append: true);
                schreibedasENDE(fEDIBelegDatei, bEnde: false);
                fEDIBelegDatei.Close();
                fEDIBelegDatei.Dispose();
                fEDIBelegDatei = null;
            }
            lsEDIBelege.Clear();
        }

        /// <summary>
        /// With bEnde true and bSpeichern set it writes the summary block (position sum, tax,
        /// gross, optional extra and carry-over lines, optional direct-debit amount and amount due)
        /// and clears bSpeichern; with bSpeichern clear only the tax line. With bEnde false it
        /// writes the Beleg item sum from M_BS_GESAMT_NETTO.
        /// </summary>
        private void schreibeDenSatz(StreamWriter sw_FileforRechnungsatz, bool bEnde)
        {
            if (bEnde)
            {
                if (bSpeichern)
                {
                    bSpeichern = false;
                    sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");
                    sw_FileforRechnungsatz.WriteLine("                                                  Summe der Positionsbeträge:                   " + WaehrungsString(M_Rech_USTPFL.ToString("C"), 10, " ") + " " + m_waehrung);
                    sw_FileforRechnungsatz.WriteLine("                                                  Umsatzsteuer:                                 " + WaehrungsString(M_Rech_UST.ToString("C"), 10, " ") + " " + m_waehrung);
                    sw_FileforRechnungsatz.WriteLine("                                                  Brutto:                                       " + WaehrungsString(M_Rech_BRUTTO.ToString("C"), 10, " ") + " " + m_waehrung);
                    // The optional lines of the block appear only for non-zero amounts.
                    if (m_sonst != 0.00m)
                    {
                        sw_FileforRechnungsatz.WriteLine("                                                  Andere T-Mobile Leistungen (brutto):          " + WaehrungsString(m_sonst.ToString("C"), 10, " ") + " " + m_waehrung);
                    }
                    if (M_Rech_MPAY != 0.00m)
                    {
                        sw_FileforRechnungsatz.WriteLine("                                                  3rd Party Anbieter (brutto):                  " + WaehrungsString(M_Rech_MPAY.ToString("C"), 10, " ") + " " + m_waehrung);
                    }
                    if (M_Rech_UEBERTRAG != 0.00m)
                    {
                        sw_FileforRechnungsatz.WriteLine("                                                  Übertrag Vormonat:                            " + WaehrungsString(M_Rech_UEBERTRAG.ToString("C"), 10, " ") + " " + m_waehrung);
                    }
                    sw_FileforRechnungsatz.WriteLine("                                                                                              ================");
                    if (m_last != 0.00m)
                    {
                        sw_FileforRechnungsatz.WriteLine("                                                  Lastschriftbetrag:                            " + WaehrungsString(m_last.ToString("C"), 10, " ") + " " + m_waehrung);
                    }
                    sw_FileforRechnungsatz.WriteLine("                                                  zu zahlender Betrag:                          " + WaehrungsString(M_Rech_GESAMT.ToString("C"), 10, " ") + " " + m_waehrung);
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
                sw_FileforRechnungsatz.WriteLine("                                                  Summe der Positionsbeträge:                   " + WaehrungsString(M_BS_GESAMT_NETTO.ToString("C"), 10, " ") + " " + m_waehrung);
            }
        }

        /// <summary>
        /// Closing block of a text file: with bEnde the tax line comes first, then a rule, the
        /// footer text sH_FTX and a closing underline; Beleg files get the block without the tax
        /// line.
        /// </summary>
        private void schreibedasENDE(StreamWriter sw_FileforRechnungsatz, bool bEnde)
        {
            if (bEnde)
            {
                sw_FileforRechnungsatz.WriteLine("   Enthaltene Umsatzsteuer  " + WaehrungsString(deUmsatzsteuersatzH.ToString("C"), 7, " ") + " %  aus     " + WaehrungsString(M_Rech_USTPFL.ToString("C"), 10, " ") + " " + m_waehrung + ":     " + WaehrungsString(M_Rech_UST.ToString("C"), 10, " ") + " " + m_waehrung);
                sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");
                sw_FileforRechnungsatz.WriteLine(sH_FTX);
                sw_FileforRechnungsatz.WriteLine("______________________________________________________________________________________________________________");
            }
            else
            {
                sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");
                sw_FileforRechnungsatz.WriteLine(sH_FTX);
                sw_FileforRechnungsatz.WriteLine("______________________________________________________________________________________________________________");
            }
        }

        /// <summary>
        /// Clears message-level memory: flags, M_Rech_ totals, dates, currency, due date, payment
        /// code, M_B_ item values, the sign and the EPOS id list. The running M_BS_ sums are reset
        /// separately by leereBelegSummen.
        /// </summary>
        private void leereSpeicher()
        {
            m_feld5 = string.Empty;
            bm_erstre = false;
            bm_schlussre = false;
            bm_aenderung = false;
            m_rechendate = string.Empty;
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
            m_datum = null;
            m_vondate = null;
            m_bisdate = null;
            m_waehrung = string.Empty;
            m_faellig = null;
            m_zahlart = string.Empty;
            M_B_MPAY = 0.00m;
            M_B_FIX = 0.00m;
            M_B_VAR = 0.00m;
            M_B_EIN = 0.00m;
            M_B_FREMD = 0.00m;
            M_B_RABATT = 0.00m;
            M_B_GUTSCHRIFT = 0.00m;
            M_B_NETTO = 0.00m;
            M_B_USTPFL = 0.00m;
            M_B_USTFIX = 0.00m;
            M_B_USTVAR = 0.00m;
            M_B_USTEIN = 0.00m;
            M_B_USTFREMD = 0.00m;
            M_B_USTRABATT = 0.00m;
            M_B_USTGUTSCHR = 0.00m;
            M_B_UST = 0.00m;
            M_B_BRUTTO = 0.00m;
            M_B_UEBERTRAG = 0.00m;
            M_B_GESAMT = 0.00m;
            M_WAEHRUNG = string.Empty;
            vorzeichen = 1;
            lon_ID_EPOS.Clear();
        }

        /// <summary>
        /// Inserts one EPOS row for the current item, with product family and fee group ids when
        /// known, plus one EPOS_TEXT row per non-empty extra text, then resets the item fields.
        /// While the ECO limit flag is set it only counts the item.
        /// </summary>
        private void EPOS_SPEICHERN()
        {
            if (bool_CountRecordsAfertECO)
            {
                lon_TooManyRecordsInEinzelposition++;
            }
            else
            {
                List<string> ls_Spalten = new List<string>();
                List<object> ls_Werte = new List<object>();
                List<object> ls_WerteDefault = new List<object>();
                ls_Spalten.Add("RECH_ID");
                // When no record id exists yet, get_ID_Rech("B") runs while the value is added; it
                // sets lon_ID_Rech, so the default added next already carries the new id.
                if (!lon_ID_Rech.Equals(0L))
                {
                    ls_Werte.Add(lon_ID_Rech);
                    ls_WerteDefault.Add(lon_ID_Rech);
                }
                else
                {
                    ls_Werte.Add(get_ID_Rech("B"));
                    ls_WerteDefault.Add(lon_ID_Rech);
                }
                ls_Spalten.Add("FKTO");
                ls_Werte.Add(m_fkto);
                ls_WerteDefault.Add("");
                ls_Spalten.Add("BKTO_ID");
                if (lon_ID_BKTO.HasValue)
                {
                    ls_Werte.Add(lon_ID_BKTO.Value);
                }
                else
                {
                    ls_Werte.Add(DBNull.Value);
                }
                ls_WerteDefault.Add(0L);
                ls_Spalten.Add("KUNDENNR");
                if (!m_bkto.Equals(string.Empty))
                {
                    ls_Werte.Add(m_bkto);
                }
                else
                {
                    ls_Werte.Add(DBNull.Value);
                }
                ls_WerteDefault.Add("");
                // When Comand fills the DataSet (bo_SchreibeZuDB false), optional columns are
                // added even when empty, so all EPOS rows have the same columns; with direct
                // database writes empty values are left out.
                if (!e_fg_nr.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    ls_Spalten.Add("ARTIKELNR");
                    ls_Werte.Add(e_fg_nr);
                    ls_WerteDefault.Add((e_fg_nr == null) ? string.Empty : e_fg_nr);
                }
                ls_Spalten.Add("VERBINDUNG");
                ls_Werte.Add(e_verbindung);
                ls_WerteDefault.Add(e_verbindung);
                ls_Spalten.Add("MENGE");
                ls_Werte.Add(e_menge);
                ls_WerteDefault.Add(e_menge);
                if (!e_text.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    ls_Spalten.Add("TEXT");
                    ls_Werte.Add(e_text);
                    ls_WerteDefault.Add((e_text == null) ? string.Empty : e_text);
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
                if (e_vondate.HasValue || !Comand.bo_SchreibeZuDB)
                {
                    ls_Spalten.Add("VONDATUM");
                    ls_Werte.Add(e_vondate.HasValue ? e_vondate.Value.ToShortDateString() : null);
                    ls_WerteDefault.Add(e_vondate.HasValue ? e_vondate.Value.ToShortDateString() : string.Empty);
                }
                if (e_bisdate.HasValue || !Comand.bo_SchreibeZuDB)
                {
                    ls_Spalten.Add("BISDATUM");
                    ls_Werte.Add(e_bisdate.HasValue ? e_bisdate.Value.ToShortDateString() : null);
                    ls_WerteDefault.Add(e_bisdate.HasValue ? e_bisdate.Value.ToShortDateString() : string.Empty);
                }
                // The product family row is keyed by e_pf and m_rfn; its id is written when
                // non-negative or in DataSet mode.
                if (!e_pf.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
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
                    if (lon_ID_Prod >= 0 || !Comand.bo_SchreibeZuDB)
                    {
                        ls_Spalten.Add("CH_PRODFAM_ID");
                        ls_Werte.Add(lon_ID_Prod);
                        ls_WerteDefault.Add(lon_ID_Prod);
                    }
                }
                // Fee group: a numeric group wins over a text group. A text longer than eight
                // characters is stored with its first eight as id and the full text in VC_NAME; a
                // shorter text is id and key itself, so "MP" gives CH_GEBGRUPPE_IDS "MP" keyed
                // together with CH_RFN.
                if (ie_ggruppe.HasValue || se_ggruppe != null)
                {
                    List<string> ls_SpaltenGG = new List<string>();
                    List<object> ls_WerteGG = new List<object>();
                    List<object> ls_WerteGGDefault = new List<object>();
                    List<string> ls_KeySpaltenGG = new List<string>();
                    if (ie_ggruppe.HasValue)
                    {
                        ls_SpaltenGG.Add("CH_GEBGRUPPE_IDS");
                        ls_WerteGG.Add(string.Format("{00}", ie_ggruppe));
                        ls_WerteGGDefault.Add((!ie_ggruppe.HasValue) ? 0 : ie_ggruppe);
                        ls_KeySpaltenGG.Add("CH_GEBGRUPPE_IDS");
                    }
                    else if (se_ggruppe != null)
                    {
                        if (se_ggruppe.Length > 8)
                        {
                            ls_SpaltenGG.Add("CH_GEBGRUPPE_IDS");
                            ls_WerteGG.Add(se_ggruppe.Substring(0, 8));
                            ls_WerteGGDefault.Add((se_ggruppe.Substring(0, 8) == null) ? string.Empty : se_ggruppe.Substring(0, 8));
                            ls_SpaltenGG.Add("VC_NAME");
                            ls_WerteGG.Add(se_ggruppe);
                            ls_WerteGGDefault.Add((!ie_ggruppe.HasValue) ? 0 : ie_ggruppe);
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
                    if (lon_ID_GG >= 0)
                    {
                        ls_Spalten.Add("CH_GEBGRUPPE_ID");
                        ls_Werte.Add(lon_ID_GG);
                        ls_WerteDefault.Add(lon_ID_GG);
                    }
                }
                // EXDATE is the invoice date of the message.
                if (m_datum.HasValue || !Comand.bo_SchreibeZuDB)
                {
                    ls_Spalten.Add("EXDATE");
                    ls_Werte.Add(m_datum.Value.ToShortDateString());
                    ls_WerteDefault.Add((m_datum.Value.ToShortDateString() == null) ? string.Empty : m_datum.Value.ToShortDateString());
                }
                if (!m_waehrung.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    ls_Spalten.Add("WAEHRUNG");
                    ls_Werte.Add(m_waehrung);
                    ls_WerteDefault.Add((m_waehrung == null) ? string.Empty : m_waehrung);
                }
                if (!e_meinheit.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    ls_Spalten.Add("MEINHEIT");
                    ls_Werte.Add(e_meinheit);
                    ls_WerteDefault.Add((e_meinheit == null) ? string.Empty : e_meinheit);
                }
                // RUFNUMMER takes the item number and falls back to the main number from RFF CN;
                // the column is left out when both are empty, except in DataSet mode.
                if (!(e_rufnummer.Equals(string.Empty) && m_hauptrfn.Equals(string.Empty)) || !Comand.bo_SchreibeZuDB)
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
                if (!e_referenz.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    ls_Spalten.Add("REFERENZ");
                    ls_Werte.Add(e_referenz);
                    ls_WerteDefault.Add((e_referenz == null) ? string.Empty : e_referenz);
                }
                // The new EPOS id is appended to lon_ID_EPOS, and the last entry links the text
                // rows.
                lon_ID_EPOS.Add(Comand.InsertDataGetNewId("EPOS", ls_Spalten, ls_WerteDefault, ls_Werte, "ID_EPOS", null));
                List<string> ls_SpaltenET = new List<string>();
                List<object> ls_WerteET = new List<object>();
                List<object> ls_WerteETDefault = new List<object>();
                List<string> ls_KeySpaltenET = new List<string>();
                long lon_Position = 0L;
                // Positions count only non-empty texts: texts "A", "" and "B" become positions 0
                // and 1.
                foreach (string str_ZusatzText in ls_ZusatzText)
                {
                    if (!str_ZusatzText.Equals(string.Empty))
                    {
                        ls_SpaltenET.Add("EPOS_ID");
                        ls_WerteET.Add(lon_ID_EPOS[lon_ID_EPOS.Count - 1]);
                        ls_WerteETDefault.Add(lon_ID_EPOS[lon_ID_EPOS.Count - 1]);
                        ls_SpaltenET.Add("VC_TEXT");
                        ls_WerteET.Add(str_ZusatzText);
                        ls_WerteETDefault.Add((str_ZusatzText == null) ? string.Empty : str_ZusatzText);
                        ls_SpaltenET.Add("IN_POSITION");
                        ls_WerteET.Add(lon_Position);
                        ls_WerteETDefault.Add(lon_Position);
                        Comand.InsertData("EPOS_TEXT", ls_SpaltenET, ls_WerteETDefault, ls_WerteET, ls_KeySpaltenET);
                        lon_Position++;
                        ls_SpaltenET.Clear();
                        ls_WerteET.Clear();
                        ls_WerteETDefault.Clear();
                        ls_KeySpaltenET.Clear();
                    }
                }
                // bEpSpeichern is cleared only after a real save; on the ECO path it stays set.
                bEpSpeichern = false;
            }
            // The item fields are reset on both paths, so the next item starts from empty values.
            e_vondate = null;
            e_bisdate = null;
            e_fg_nr = string.Empty;
            e_verbindung = 0L;
            e_menge = 0L;
            e_text = string.Empty;
            e_epreis = 0.00m;
            e_gpreis = 0.00m;
            e_pf = string.Empty;
            ls_ZusatzText.Clear();
            e_meinheit = string.Empty;
            e_referenz = string.Empty;
        }

        /// <summary>
        /// Footer amounts by qualifier into the message totals, each multiplied by vorzeichen.
        /// Qualifiers 124 and 125 keep the first non-zero value and 125 also copies the taxable
        /// base into NETTO; as 79 and 340 set NETTO too, the last of these segments decides NETTO.
        /// </summary>
        private void S_MOA(List<string> sEdiZeile)
        {
            List<string> ls_Elemente = explode(cES, sEdiZeile[1], cRI);
            decimal de_Betrag = StringToDecimal(ls_Elemente[1]);
            switch (ls_Elemente[0])
            {
                case "9":
                    M_Rech_GESAMT = de_Betrag * vorzeichen;
                    break;
                case "79":
                    M_Rech_NETTO = de_Betrag * vorzeichen;
                    break;
                case "124":
                    if (M_Rech_UST == 0.00m)
                    {
                        M_Rech_UST = de_Betrag * vorzeichen;
                    }
                    break;
                case "125":
                    if (M_Rech_USTPFL == 0.00m)
                    {
                        M_Rech_USTPFL = de_Betrag * vorzeichen;
                    }
                    M_Rech_NETTO = M_Rech_USTPFL;
                    break;
                case "263":
                    M_Rech_UEBERTRAG = de_Betrag * vorzeichen;
                    break;
                case "77":
                    M_Rech_BRUTTO = de_Betrag * vorzeichen;
                    break;
                case "340":
                    M_Rech_NETTO = de_Betrag * vorzeichen;
                    break;
            }
        }

        /// <summary>
        /// Range segment: unit, lower and upper limit come from components 0 to 2 of element 2.
        /// </summary>
        private void D_RNG(List<string> sEdiZeile)
        {
            List<string> ls_Elemente = explode(cES, sEdiZeile[2], cRI);
            r_einh = ls_Elemente[0];
            r_von = ls_Elemente[1];
            r_bis = ls_Elemente[2];
        }

        /// <summary>
        /// Percentage for the next discount text from component 1; D_MOA 25 uses it and sets it
        /// back to "0".
        /// </summary>
        private void D_PCD(List<string> sEdiZeile)
        {
            List<string> ls_Elemente = explode(cES, sEdiZeile[1], cRI);
            r_proz = ls_Elemente[1];
        }

        private void D_COM(List<string> sEdiZeile)
        {
        }

        /// <summary>
        /// Item party lines: DP gives the Kostenstelle text from element 2 and a user name from
        /// element 3, which is also added as extra text; SU adds elements 2 and 3 as extra texts.
        /// The count checks skip elements the segment does not have.
        /// </summary>
        private void D_NAD(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "DP":
                case "SU":
                    if (sEdiZeile[1].Equals("DP"))
                    {
                        if (sEdiZeile.Count >= 3)
                        {
                            m_KST = sEdiZeile[2];
                        }
                        if (sEdiZeile.Count >= 4)
                        {
                            m_feld5 = sEdiZeile[3];
                            ls_ZusatzText.Add(sEdiZeile[3]);
                        }
                    }
                    else
                    {
                        if (sEdiZeile.Count >= 3)
                        {
                            ls_ZusatzText.Add(sEdiZeile[2]);
                        }
                        if (sEdiZeile.Count >= 4)
                        {
                            ls_ZusatzText.Add(sEdiZeile[3]);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Takes the item rate from the last component of the last element, whatever the element
        /// count.
        /// </summary>
        private void D_TAX(List<string> sEdiZeile)
        {
            List<string> ls_Elemente = explode(cES, sEdiZeile[sEdiZeile.Count - 1], cRI);
            deUmsatzsteuersatzD = StringToDecimal(ls_Elemente[ls_Elemente.Count - 1]);
        }

        /// <summary>
        /// With bABBV or bTTDN, references build the account number: level 0 replaces m_fkto and
        /// level 1 appends. Otherwise each value is appended to e_referenz with a space, so "A"
        /// then "B" give "A B ".
        /// </summary>
        private void D_RFF(List<string> sEdiZeile)
        {
            List<string> ls_Elemente = explode(cES, sEdiZeile[1], cRI);
            if (bABBV || bTTDN)
            {
                if (iStufe == 0)
                {
                    m_fkto = ls_Elemente[1];
                }
                if (iStufe == 1)
                {
                    m_fkto += ls_Elemente[1];
                }
            }
            else
            {
                e_referenz = e_referenz + ls_Elemente[1] + " ";
            }
        }

        /// <summary>
        /// Unit price from component 1; marks the item for both save steps.
        /// </summary>
        private void D_PRI(List<string> sEdiZeile)
        {
            List<string> ls_Elemente = explode(cES, sEdiZeile[1], cRI);
            e_epreis = StringToDecimal(ls_Elemente[1]);
            bSpeichern = true;
            bEpSpeichern = true;
        }

        /// <summary>
        /// Item amounts by qualifier: 66 and 38 give the signed total and mark it for B_SPEICHERN;
        /// 25 adds a discount text with the PCD percentage and takes the amount unsigned; 203 and
        /// 204 set the text group "TD" or "MP", and only 204 marks B_SPEICHERN. Every MOA marks the
        /// item for EPOS_SPEICHERN.
        /// </summary>
        private void D_MOA(List<string> sEdiZeile)
        {
            List<string> ls_Elemente = explode(cES, sEdiZeile[1], cRI);
            decimal de_Betrag = StringToDecimal(ls_Elemente[1]);
            switch (ls_Elemente[0])
            {
                case "66":
                case "38":
                    e_gpreis = de_Betrag * vorzeichen;
                    bSpeichern = true;
                    break;
                case "25":
                    // Example: PCD with 10 followed by MOA 25 adds the text " Rabatt 10 % aus "
                    // and the amount, and the next discount starts again from "0".
                    ls_ZusatzText.Add(" Rabatt " + r_proz + " % aus " + de_Betrag);
                    r_proz = "0";
                    e_gpreis = de_Betrag;
                    break;
                case "203":
                    se_ggruppe = "TD";
                    e_gpreis = de_Betrag * vorzeichen;
                    break;
                case "204":
                    se_ggruppe = "MP";
                    e_gpreis = de_Betrag * vorzeichen;
                    bSpeichern = true;
                    break;
            }
            bEpSpeichern = true;
        }

        /// <summary>
        /// Each component of element 3 becomes one extra text line, empty ones included;
        /// EPOS_SPEICHERN skips the empty ones when storing.
        /// </summary>
        private void D_FTX(List<string> sEdiZeile)
        {
            List<string> ls_Elemente = explode(cES, sEdiZeile[3], bAllFelder: true, cRI);
            foreach (string str_Element in ls_Elemente)
            {
                ls_ZusatzText.Add(str_Element);
            }
        }

        /// <summary>
        /// Item dates, split at ":". Qualifier 48 carries a duration in component 1 (unit SEC when
        /// component 2 is 807) instead of a date. Other qualifiers read component 1 as year, month
        /// and day from positions 0-3, 4-5 and 6-7; an unreadable year becomes 1990, an unreadable
        /// month or day 1.
        /// </summary>
        private void D_DTM(List<string> sEdiZeile)
        {
            List<string> ls_Elemente = explode(":", sEdiZeile[1]);
            if (ls_Elemente[0].Equals("48"))
            {
                e_menge = long.Parse(ls_Elemente[1]);
                if (ls_Elemente[2].Equals("807"))
                {
                    e_meinheit = "SEC";
                }
                return;
            }
            int year = 2000;
            try
            {
                year = int.Parse(ls_Elemente[1].Substring(0, 4));
            }
            catch
            {
                year = 1990;
            }
            int month = 1;
            try
            {
                month = int.Parse(ls_Elemente[1].Substring(4, 2));
            }
            catch
            {
                month = 1;
            }
            int day = 1;
            try
            {
                day = int.Parse(ls_Elemente[1].Substring(6, 2));
            }
            catch
            {
                day = 1;
            }
            // Values that parse but lie outside the calendar, such as month 13, reach the DateTime
            // constructor unchanged and make it throw.
            DateTime dt_Datum = new DateTime(year, month, day);
            // 7 and 194 set the start, 126, 206 and 91 the end; 18 also marks a first invoice and
            // a change, 36 a final invoice and a change.
            switch (ls_Elemente[0])
            {
                case "7":
                    e_vondate = dt_Datum;
                    break;
                case "18":
                    e_vondate = dt_Datum;
                    be_erstre = true;
                    be_aenderung = true;
                    break;
                case "36":
                    e_bisdate = dt_Datum;
                    be_schlussre = true;
                    be_aenderung = true;
                    break;
                case "126":
                    e_bisdate = dt_Datum;
                    break;
                case "194":
                    e_vondate = dt_Datum;
                    break;
                case "206":
                case "91":
                    e_bisdate = dt_Datum;
                    break;
            }
        }

        /// <summary>
        /// For qualifiers 141 and 74 the last component maps to a unit: SEC to SEK, CO, PCE and NAR
        /// to STK, 4L to MB, and unknown units to an empty string. With at least three components,
        /// 74 stores component 1 as the call count and any other qualifier as the quantity; an
        /// unparsable number gives 0.
        /// </summary>
        private void D_QTY(List<string> sEdiZeile)
        {
            List<string> ls_Elemente = explode(cES, sEdiZeile[1], cRI);
            switch (ls_Elemente[0])
            {
                case "141":
                case "74":
                    switch (ls_Elemente[ls_Elemente.Count - 1])
                    {
                        case "SEC":
                            e_meinheit = "SEK";
                            break;
                        case "CO":
                        case "PCE":
                            e_meinheit = "STK";
                            break;
                        case "4L":
                            e_meinheit = "MB";
                            break;
                        case "2P":
                            e_meinheit = "KB";
                            break;
                        case "12":
                            e_meinheit = "CEL";
                            break;
                        case "SG":
                            e_meinheit = "SEG";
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
                            e_meinheit = string.Empty;
                            break;
                    }
                    break;
            }
            if (ls_Elemente.Count >= 3)
            {
                if (ls_Elemente[0].Equals("74"))
                {
                    try
                    {
                        e_verbindung = long.Parse(ls_Elemente[1]);
                    }
                    catch
                    {
                        e_verbindung = 0L;
                    }
                }
                else
                {
                    try
                    {
                        e_menge = long.Parse(ls_Elemente[1]);
                    }
                    catch
                    {
                        e_menge = 0L;
                    }
                }
            }
            bEpSpeichern = true;
        }

        private void D_PIA(List<string> sEdiZeile)
        {
        }

        /// <summary>
        /// Item description from element 3. Codes 161 and 91 in components 1 and 2 mark a numeric
        /// fee group in component 0; otherwise component 3 is the item text. Element 1 then
        /// decides: F at level 0 sets and prints the account, F at level 3 and B add component 2 as
        /// text, C at level 2 sets the fee group and C at level 3 product family and article
        /// number.
        /// </summary>
        private void D_IMD(List<string> sEdiZeile)
        {
            List<string> ls_Elemente = explode(cES, sEdiZeile[3], bAllFelder: true, cRI);
            // The & evaluates both comparisons, so element 3 needs at least three components; a
            // non-numeric group shows a message box and keeps the previous group.
            if (ls_Elemente[1].Equals("161") & ls_Elemente[2].Equals("91"))
            {
                try
                {
                    ie_ggruppe = int.Parse(ls_Elemente[0]);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Segment-Error D_IMD:" + ls_Elemente[0] + Environment.NewLine + ex.Message);
                }
            }
            else if (ls_Elemente.Count > 3)
            {
                e_text = ls_Elemente[3];
            }
            switch (sEdiZeile[1])
            {
                case "F":
                    if (iStufe.Equals(0))
                    {
                        if (m_fkto.Equals(string.Empty))
                        {
                            // An account equal to the customer account gets " B" appended, as RFF
                            // ADE does.
                            m_fkto = ls_Elemente[3];
                            if (m_fkto == m_bkto)
                            {
                                m_fkto += " B";
                            }
                        }
                        if (!m_fkto.Equals(string.Empty))
                        {
                            fEDIAllesDatei.WriteLine("-  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  - ");
                            fEDIAllesDatei.WriteLine("Fernmeldekonto-Nr.:  " + m_fkto);
                        }
                    }
                    if (iStufe.Equals(3))
                    {
                        ls_ZusatzText.Add(ls_Elemente[2]);
                    }
                    break;
                case "B":
                    ls_ZusatzText.Add(ls_Elemente[2]);
                    break;
                case "C":
                    if (iStufe.Equals(2) && ls_Elemente.Count > 0)
                    {
                        se_ggruppe = ls_Elemente[0];
                        // This int.Parse has no fallback, so a non-numeric group throws.
                        ie_ggruppe = int.Parse(ls_Elemente[0]);
                    }
                    if (iStufe.Equals(3))
                    {
                        if (ls_Elemente.Count >= 4)
                        {
                            // Example: component 3 "AB-1234" gives product family "AB" and article
                            // number "1234", skipping the character at index 2. Fewer than four
                            // components end the item with an exception.
                            e_pf = ls_Elemente[3].Substring(0, 2);
                            e_fg_nr = ls_Elemente[3].Substring(3);
                        }
                        else
                        {
                            throw new Exception("Keine ArtikelNr gefunden.");
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads the level from the last element, where a non-number throws, and resets per level:
        /// 0 starts a new account block and closes an open Beleg file, 1 clears the item number, 2
        /// clears the extra texts; all three clear bSpeichern.
        /// </summary>
        private void D_LIN(List<string> sEdiZeile)
        {
            iStufe = int.Parse(sEdiZeile[sEdiZeile.Count - 1]);
            switch (iStufe)
            {
                case 0:
                    m_fkto = string.Empty;
                    e_rufnummer = string.Empty;
                    bSpeichern = false;
                    // For version 95A the account number comes from LIN element 3 and is printed
                    // at once.
                    if (sVersion.Equals("95A"))
                    {
                        m_fkto = sEdiZeile[3];
                        fEDIAllesDatei.WriteLine("-  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  - ");
                        fEDIAllesDatei.WriteLine("Fernmeldekonto-Nr.:  " + m_fkto);
                    }
                    if (fEDIBelegDatei != null)
                    {
                        beEndeDasSchreibenAufDenBelegsatz();
                    }
                    break;
                case 2:
                    ls_ZusatzText.Clear();
                    bSpeichern = false;
                    break;
                case 1:
                    e_rufnummer = string.Empty;
                    bSpeichern = false;
                    break;
            }
        }

        /// <summary>
        /// Saves the pending item's amounts under a "B" record: it sorts the item total into a
        /// category by version and fee group, adds it to the message totals and to the running sums
        /// of its record, writes the sums as the fee row, writes the invoice data row and, if
        /// configured, links master data. get_ID_Rech must run first, because the fee and data rows
        /// are keyed by RECH_ID.
        /// </summary>
        private void B_SPEICHERN()
        {
            // Over the ECO limit the flag is set, which also makes R_SPEICHERN and EPOS_SPEICHERN
            // only count, and this item is only counted.
            if (!isRecordsInECOLimit(sm_RechJahr, sm_RechMonat))
            {
                bool_CountRecordsAfertECO = true;
                lon_TooManyRecordsInBeleg++;
                return;
            }
            if (bELSY && m_datum.HasValue)
            {
                DateTime dt_Rechnungsdatum = m_datum.Value;
                m_rechendate = dt_Rechnungsdatum.ToShortDateString().Substring(2, 4);
            }
            // A collective invoice set to Nicht_Einlesen saves nothing here; Nur_Einlesen keeps
            // the item but moves its total to the unit price.
            if (m_rfn.Equals("383") && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_VST, 0L) == enum_Konverter_Sammelrechnung.Nicht_Einlesen)
            {
                return;
            }
            if (m_rfn.Equals("383") && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_VST, 0L) == enum_Konverter_Sammelrechnung.Nur_Einlesen)
            {
                e_epreis = e_gpreis;
                e_gpreis = 0.00m;
            }
            // lon_ID_Rech holds the record of the current account from here on, for the type, fee
            // and data rows below.
            lon_ID_Rech = get_ID_Rech("B");
            enum_RECHSTATE enum_RECHSTATE = enum_RECHSTATE.NULL;
            string[] st_Spalten = new string[2];
            object[] ob_Werte = new object[2];
            object[] ob_WerteDefault = new object[2];
            st_Spalten[0] = "RECH_ID";
            ob_Werte[0] = lon_ID_Rech;
            ob_WerteDefault[0] = lon_ID_Rech;
            st_Spalten[1] = "IN_RECHTYP";
            // Beleg records get the Beleg bit plus the date and Sammel bits, as in R_SPEICHERN.
            enum_RECHSTATE |= enum_RECHSTATE.Beleg;
            if (be_erstre)
            {
                enum_RECHSTATE |= enum_RECHSTATE.Erstrechnung;
            }
            if (be_aenderung)
            {
                enum_RECHSTATE |= enum_RECHSTATE.Aenderung;
            }
            if (be_schlussre)
            {
                enum_RECHSTATE |= enum_RECHSTATE.Schlussrechnung;
            }
            if (m_rfn.Equals("383"))
            {
                enum_RECHSTATE |= enum_RECHSTATE.Sammel;
            }
            ob_Werte[1] = (long)enum_RECHSTATE;
            ob_WerteDefault[1] = (long)enum_RECHSTATE;
            Comand.UpdateData("RECH_JJJJ_TYP", st_Spalten, ob_WerteDefault, ob_Werte, "RECH_ID", lon_ID_Rech);
            // m_MPAY..m_GESAMT hold the values of this item in the order of the fee columns: MPAY, FIX,
            // VAR, EIN, FREMD, GUTSCHRIFT, RABATT, NETTO, USTPFL, then the tax parts, tax, gross,
            // carry-over and total.
            decimal m_MPAY = 0.00m;
            decimal m_FIX = 0.00m;
            decimal m_VAR = 0.00m;
            decimal m_EIN = 0.00m;
            decimal m_FREMD = 0.00m;
            decimal m_GUTSCHRIFT = 0.00m;
            decimal m_RABATT = 0.00m;
            decimal m_NETTO = 0.00m;
            decimal m_USTPFL = 0.00m;
            decimal m_USTFIX = 0.00m;
            decimal m_USTVAR = 0.00m;
            decimal m_USTEIN = 0.00m;
            decimal m_USTFREMD = 0.00m;
            decimal m_USTRABATT = 0.00m;
            decimal m_USTGUTSCHR = 0.00m;
            decimal m_UST = 0.00m;
            decimal m_BRUTTO = 0.00m;
            decimal m_UEBERTRAG = 0.00m;
            decimal m_GESAMT = 0.00m;
            m_MPAY = M_Rech_MPAY;
            // Version 99B maps fee groups 1, 6, 7 and 8 to VAR, 2 to FIX, 4 to GUTSCHRIFT, 9 to
            // RABATT when m_fkto starts with m_bkto, and every other group, including none, to
            // EIN; other versions map 1 to FIX, 2 to VAR and the rest to EIN.
            if (sVersion.Equals("99B"))
            {
                switch (ie_ggruppe)
                {
                    case 1:
                    case 6:
                    case 7:
                    case 8:
                        M_Rech_VAR += e_gpreis;
                        M_B_VAR = e_gpreis;
                        m_VAR = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
                        // The category tax is total times item rate divided by 100, booked only
                        // when the header rate is non-zero. Example: 10.00 at 19 gives 1.90,
                        // rounded to the configured decimal places for the row.
                        if (deUmsatzsteuersatzH != 0.00m)
                        {
                            M_Rech_USTVAR += e_gpreis * deUmsatzsteuersatzD / 100.00m;
                            M_B_USTVAR = e_gpreis * deUmsatzsteuersatzD / 100.00m;
                            m_USTVAR = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100.00m, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
                        }
                        break;
                    case 2:
                        M_Rech_FIX += e_gpreis;
                        M_B_FIX = e_gpreis;
                        m_FIX = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
                        if (deUmsatzsteuersatzH != 0.00m)
                        {
                            M_Rech_USTFIX += e_gpreis * deUmsatzsteuersatzD / 100.00m;
                            M_B_USTFIX = e_gpreis * deUmsatzsteuersatzD / 100.00m;
                            m_USTFIX = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100.00m, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
                        }
                        break;
                    case 4:
                        M_Rech_GUTSCHRIFT += e_gpreis;
                        M_B_GUTSCHRIFT = e_gpreis;
                        m_GUTSCHRIFT = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
                        if (deUmsatzsteuersatzH != 0.00m)
                        {
                            M_Rech_USTGUTSCHR += e_gpreis * deUmsatzsteuersatzD / 100.00m;
                            M_B_USTGUTSCHR = e_gpreis * deUmsatzsteuersatzD / 100.00m;
                            m_USTGUTSCHR = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100.00m, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
                        }
                        break;
                    // A group-9 item whose account does not start with m_bkto is booked into no
                    // category.
                    case 9:
                        if (m_fkto.StartsWith(m_bkto))
                        {
                            M_Rech_RABATT += e_gpreis;
                            M_B_RABATT = e_gpreis;
                            m_RABATT = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
                            if (deUmsatzsteuersatzH != 0.00m)
                            {
                                M_Rech_USTRABATT += e_gpreis * deUmsatzsteuersatzD / 100.00m;
                                M_B_USTRABATT = e_gpreis * deUmsatzsteuersatzD / 100.00m;
                                m_USTRABATT = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100.00m, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
                            }
                        }
                        break;
                    default:
                        M_Rech_EIN += e_gpreis;
                        M_B_EIN = e_gpreis;
                        m_EIN = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
                        if (deUmsatzsteuersatzH != 0.00m)
                        {
                            M_Rech_USTEIN += e_gpreis * deUmsatzsteuersatzD / 100.00m;
                            M_B_USTEIN = e_gpreis * deUmsatzsteuersatzD / 100.00m;
                            m_USTEIN = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100.00m, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
                        }
                        break;
                }
            }
            else
            {
                switch (ie_ggruppe)
                {
                    case 1:
                        M_Rech_FIX += e_gpreis;
                        M_B_FIX = e_gpreis;
                        m_FIX = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
                        if (deUmsatzsteuersatzH != 0.00m)
                        {
                            M_Rech_USTFIX += e_gpreis * deUmsatzsteuersatzD / 100.00m;
                            M_B_USTFIX = e_gpreis * deUmsatzsteuersatzD / 100.00m;
                            m_USTFIX = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100.00m, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
                        }
                        break;
                    case 2:
                        M_Rech_VAR += e_gpreis;
                        M_B_VAR = e_gpreis;
                        m_VAR = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
                        if (deUmsatzsteuersatzH != 0.00m)
                        {
                            M_Rech_USTVAR += e_gpreis * deUmsatzsteuersatzD / 100.00m;
                            M_B_USTVAR = e_gpreis * deUmsatzsteuersatzD / 100.00m;
                            m_USTVAR = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100.00m, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
                        }
                        break;
                    default:
                        M_Rech_EIN += e_gpreis;
                        M_B_EIN = e_gpreis;
                        m_EIN = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
                        if (deUmsatzsteuersatzH != 0.00m)
                        {
                            M_Rech_USTEIN += e_gpreis * deUmsatzsteuersatzD / 100.00m;
                            M_B_USTEIN = e_gpreis * deUmsatzsteuersatzD / 100.00m;
                            m_USTEIN = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100.00m, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
                        }
                        break;
                }
            }
            // The item's net is its total, whatever category it fell into.
            M_B_NETTO = e_gpreis;
            m_NETTO = e_gpreis;
            // Taxable base and tax for this line are set only when the line rate is non-zero.
            // Otherwise the line's tax is 0.
            M_B_UST = 0.00m;
            if (deUmsatzsteuersatzD != 0.00m)
            {
                M_B_USTPFL = e_gpreis;
                m_USTPFL = M_B_USTPFL;
                m_UST = (M_B_UST = e_gpreis * deUmsatzsteuersatzD / 100.00m);
            }
            // Gross is net plus tax and the total is gross plus MPAY: 10.00 + 1.90 with MPAY 0
            // gives 11.90 for both.
            m_BRUTTO = M_B_NETTO + M_B_UST;
            m_GESAMT = m_BRUTTO + m_MPAY;
            M_WAEHRUNG = m_waehrung;
            List<string> ls_SpaltenGEB = new List<string>();
            List<object> ls_WerteGEB = new List<object>();
            List<object> ls_WerteGEBDefault = new List<object>();
            List<string> ls_KeySpaltenGEB = new List<string>();
            ls_SpaltenGEB.Add("RECH_ID");
            ls_WerteGEB.Add(lon_ID_Rech);
            ls_WerteGEBDefault.Add(lon_ID_Rech);
            ls_KeySpaltenGEB.Add("RECH_ID");
            // No fee row for this record yet means a new record, so the running sums start from
            // zero. Example: two items of 10.00 and 5.00 on one record give NETTO 10.00 after the
            // first save and 15.00 after the second.
            if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", ls_SpaltenGEB.ToArray(), lon_ID_Rech, ls_WerteGEB.ToArray(), "RECH_ID", ls_KeySpaltenGEB.ToArray()) == -1)
            {
                leereBelegSummen();
            }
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
            M_BS_GESAMT_NETTO += m_NETTO;
            // From here the m_ locals hold the running sums that are written as the fee row.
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
            // Amounts, net and taxable base are rounded here; the tax parts, UST, BRUTTO and
            // GESAMT are written as summed.
            m_MPAY = Math.Round(m_MPAY, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
            m_FIX = Math.Round(m_FIX, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
            m_VAR = Math.Round(m_VAR, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
            m_EIN = Math.Round(m_EIN, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
            m_FREMD = Math.Round(m_FREMD, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
            m_RABATT = Math.Round(m_RABATT, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
            m_GUTSCHRIFT = Math.Round(m_GUTSCHRIFT, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
            m_NETTO = Math.Round(m_NETTO, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
            m_USTPFL = Math.Round(m_USTPFL, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
            m_UEBERTRAG = Math.Round(m_UEBERTRAG, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0L));
            ls_SpaltenGEB.Add("MKST");
            ls_WerteGEB.Add("0");
            ls_WerteGEBDefault.Add("0");
            ls_SpaltenGEB.Add("MPAY");
            ls_WerteGEB.Add(m_MPAY);
            ls_WerteGEBDefault.Add(m_MPAY);
            ls_SpaltenGEB.Add("FIX");
            ls_WerteGEB.Add(m_FIX);
            ls_WerteGEBDefault.Add(m_FIX);
            ls_SpaltenGEB.Add("UST_FIX");
            ls_WerteGEB.Add(m_USTFIX);
            ls_WerteGEBDefault.Add(m_USTFIX);
            ls_SpaltenGEB.Add("VAR");
            ls_WerteGEB.Add(m_VAR);
            ls_WerteGEBDefault.Add(m_VAR);
            ls_SpaltenGEB.Add("UST_VAR");
            ls_WerteGEB.Add(m_USTVAR);
            ls_WerteGEBDefault.Add(m_USTVAR);
            ls_SpaltenGEB.Add("FREMD");
            ls_WerteGEB.Add(m_FREMD);
            ls_WerteGEBDefault.Add(m_FREMD);
            ls_SpaltenGEB.Add("UST_FREMD");
            ls_WerteGEB.Add(m_USTFREMD);
            ls_WerteGEBDefault.Add(m_USTFREMD);
            ls_SpaltenGEB.Add("RABATT");
            ls_WerteGEB.Add(m_RABATT);
            ls_WerteGEBDefault.Add(m_RABATT);
            ls_SpaltenGEB.Add("UST_RABATT");
            ls_WerteGEB.Add(m_USTRABATT);
            ls_WerteGEBDefault.Add(m_USTRABATT);
            ls_SpaltenGEB.Add("GUTSCHRIFT");
            ls_WerteGEB.Add(m_GUTSCHRIFT);
            ls_WerteGEBDefault.Add(m_GUTSCHRIFT);
            ls_SpaltenGEB.Add("UST_GUTSCHRIFT");
            ls_WerteGEB.Add(m_USTGUTSCHR);
            ls_WerteGEBDefault.Add(m_USTGUTSCHR);
            ls_SpaltenGEB.Add("EIN");
            ls_WerteGEB.Add(m_EIN);
            ls_WerteGEBDefault.Add(m_EIN);
            ls_SpaltenGEB.Add("UST_EIN");
            ls_WerteGEB.Add(m_USTEIN);
            ls_WerteGEBDefault.Add(m_USTEIN);
            ls_SpaltenGEB.Add("NETTO");
            ls_WerteGEB.Add(m_NETTO);
            ls_WerteGEBDefault.Add(m_NETTO);
            ls_SpaltenGEB.Add("USTPFL");
            ls_WerteGEB.Add(m_USTPFL);
            ls_WerteGEBDefault.Add(m_USTPFL);
            ls_SpaltenGEB.Add("UST");
            ls_WerteGEB.Add(m_UST);
            ls_WerteGEBDefault.Add(m_UST);
            ls_SpaltenGEB.Add("BRUTTO");
            ls_WerteGEB.Add(m_BRUTTO);
            ls_WerteGEBDefault.Add(m_BRUTTO);
            // UEBERTRAG comes from the message carry-over, not from the running sums.
            ls_SpaltenGEB.Add("UEBERTRAG");
            ls_WerteGEB.Add(M_Rech_UEBERTRAG);
            ls_WerteGEBDefault.Add(M_Rech_UEBERTRAG);
            ls_SpaltenGEB.Add("GESAMT");
            ls_WerteGEB.Add(m_GESAMT);
            ls_WerteGEBDefault.Add(m_GESAMT);
            M_B_GESAMT = m_GESAMT;
            ls_SpaltenGEB.Add("WAEHRUNG");
            ls_WerteGEB.Add(m_waehrung);
            ls_WerteGEBDefault.Add((m_waehrung == null) ? string.Empty : m_waehrung);
            // Inserts when the record has no fee row, otherwise updates it with the new sums.
            if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", ls_KeySpaltenGEB.ToArray(), (long)ls_WerteGEB.ToArray()[0], ls_WerteGEB.ToArray(), "RECH_ID", ls_KeySpaltenGEB.ToArray()) < 0)
            {
                lon_ID_Rech_GEB = Comand.InsertDataGetNewId("RECH_JJJJ_GEBUEHREN", ls_SpaltenGEB, ls_WerteGEBDefault, ls_WerteGEB, "ID_RECH_JJJJ_GEB", ls_KeySpaltenGEB.ToArray());
            }
            else
            {
                Comand.UpdateData("RECH_JJJJ_GEBUEHREN", ls_SpaltenGEB.ToArray(), ls_WerteGEBDefault.ToArray(), ls_WerteGEB.ToArray(), "RECH_ID", lon_ID_Rech, "ID_RECH_JJJJ_GEB", ls_KeySpaltenGEB.ToArray());
            }
            List<string> ls_SpaltenDATEN = new List<string>();
            List<object> ls_WerteDATEN = new List<object>();
            List<object> ls_WerteDATENDefault = new List<object>();
            List<string> ls_KeySpaltenDATEN = new List<string>();
            ls_SpaltenDATEN.Add("RECH_ID");
            ls_WerteDATEN.Add(lon_ID_Rech);
            ls_WerteDATENDefault.Add((decimal)lon_ID_Rech);
            ls_KeySpaltenDATEN.Add("RECH_ID");
            ls_SpaltenDATEN.Add("KUNDENNR");
            ls_WerteDATEN.Add(m_kundennr);
            ls_WerteDATENDefault.Add((m_kundennr == null) ? string.Empty : m_kundennr);
            ls_SpaltenDATEN.Add("VONDATE");
            // For "B" records, absent period and due dates are filled with today's date.
            ls_WerteDATEN.Add((!m_vondate.HasValue) ? DateTime.Now.ToShortDateString() : m_vondate.Value.ToShortDateString());
            ls_WerteDATENDefault.Add((!m_vondate.HasValue) ? DateTime.Now.ToShortDateString() : m_vondate.Value.ToShortDateString());
            ls_SpaltenDATEN.Add("BISDAT");
            ls_WerteDATEN.Add((!m_bisdate.HasValue) ? DateTime.Now.ToShortDateString() : m_bisdate.Value.ToShortDateString());
            ls_WerteDATENDefault.Add((!m_bisdate.HasValue) ? DateTime.Now.ToShortDateString() : m_bisdate.Value.ToShortDateString());
            ls_SpaltenDATEN.Add("HAUPTRFN");
            ls_WerteDATEN.Add(m_hauptrfn);
            ls_WerteDATENDefault.Add((m_hauptrfn == null) ? string.Empty : m_hauptrfn);
            ls_SpaltenDATEN.Add("FAELLIG");
            ls_WerteDATEN.Add((!m_faellig.HasValue) ? DateTime.Now.ToShortDateString() : m_faellig.Value.ToShortDateString());
            ls_WerteDATENDefault.Add((!m_faellig.HasValue) ? DateTime.Now.ToShortDateString() : m_faellig.Value.ToShortDateString());
            ls_SpaltenDATEN.Add("ZAHLART");
            ls_WerteDATEN.Add(m_zahlart);
            ls_WerteDATENDefault.Add((m_zahlart == null) ? string.Empty : m_zahlart);
            ls_SpaltenDATEN.Add("ADRESSE_ID");
            ls_WerteDATEN.Add(lon_Adress_IV_ID);
            ls_WerteDATENDefault.Add(lon_Adress_IV_ID);
            ls_SpaltenDATEN.Add("VERTRAGSPARTNER_ID");
            ls_WerteDATEN.Add(lon_Adress_BY_ID);
            ls_WerteDATENDefault.Add(lon_Adress_BY_ID);
            if (Comand.getIDbyID("RECH_JJJJ_DATEN", ls_KeySpaltenDATEN.ToArray(), (long)ls_WerteDATEN.ToArray()[0], ls_WerteDATEN.ToArray(), "RECH_ID", ls_KeySpaltenDATEN.ToArray()) < 0)
            {
                lon_ID_Rech = Comand.InsertDataGetNewId("RECH_JJJJ_DATEN", ls_SpaltenDATEN, ls_WerteDATENDefault, ls_WerteDATEN, "RECH_ID", ls_KeySpaltenDATEN.ToArray());
            }
            else
            {
                Comand.UpdateData("RECH_JJJJ_DATEN", ls_SpaltenDATEN.ToArray(), ls_WerteDATENDefault.ToArray(), ls_WerteDATEN.ToArray(), "RECH_ID", lon_ID_Rech, "RECH_ID", ls_KeySpaltenDATEN.ToArray());
                lon_ID_Rech = (long)ls_WerteDATEN.ToArray()[0];
            }
            // Each configured master-data field adds its id; when at least one is set, the
            // STAM_JJJJ_DATEN row is inserted or updated and its id is placed into the saved
            // RECH_JJJJ_KENNUNG values.
            bool bo_StammfeldGesetzt = false;
            List<string> ls_SpaltenSTAM = new List<string>();
            List<object> ls_WerteSTAM = new List<object>();
            List<object> ls_WerteSTAMDefault = new List<object>();
            List<string> ls_KeySpaltenSTAM = new List<string>();
            if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeldKST_VST, 0L))
            {
                bo_StammfeldGesetzt = true;
                ls_SpaltenSTAM.Add("KST_ID");
                ls_WerteSTAM.Add(Stammdaten.setWerttoDB("STAM_KST", "VC_NAME", m_KST));
                ls_WerteSTAMDefault.Add(0L);
            }
            if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld2_VST, 0L))
            {
                bo_StammfeldGesetzt = true;
                ls_SpaltenSTAM.Add("STAM_FELD2_ID");
                ls_WerteSTAM.Add(Stammdaten.setWerttoDB("STAM_FELD2", "VC_NAME", m_feld2));
                ls_WerteSTAMDefault.Add(0L);
            }
            if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld5_VST, 0L))
            {
                bo_StammfeldGesetzt = true;
                ls_SpaltenSTAM.Add("STAM_FELD5_ID");
                ls_WerteSTAM.Add(Stammdaten.setWerttoDB("STAM_FELD5", "VC_NAME", m_feld5));
                ls_WerteSTAMDefault.Add(0L);
            }
            if (bo_StammfeldGesetzt)
            {
                List<string> ls_TempSpalten = strTempSpalten_letzteRechKennung;
                List<object> ls_TempWerte = objTempWerte_letzteRechKennung;
                List<object> ls_TempWerteDefault = objTempType_letzteRechKennung;
                ls_SpaltenSTAM.Add("STAM_JJJJ_ID");
                // The STAM_JJJJ key is built from the RFN id, account, BKTO id and billing year
                // and month.
                ls_WerteSTAM.Add(Stammdaten.setzeSTAM_JJJJ_KENNUNG(lon_ID_RFN, m_fkto, lon_ID_BKTO, null, sm_RechJahr, sm_RechMonat));
                ls_WerteSTAMDefault.Add(0L);
                ls_KeySpaltenSTAM.Add("STAM_JJJJ_ID");
                long lon_ID_STAM_JJJJ = -1L;
                lon_ID_STAM_JJJJ = Comand.getIDbyString("STAM_JJJJ_DATEN", ls_SpaltenSTAM.ToArray(), ls_WerteSTAM.ToArray(), "STAM_JJJJ_ID", ls_KeySpaltenSTAM.ToArray());
                if (lon_ID_STAM_JJJJ == -1)
                {
                    ls_TempWerte[ls_TempSpalten.IndexOf("STAM_JJJJ_ID")] = Comand.InsertDataGetNewId("STAM_JJJJ_DATEN", ls_SpaltenSTAM.ToArray(), ls_WerteSTAMDefault.ToArray(), ls_WerteSTAM.ToArray(), "STAM_JJJJ_ID", ls_KeySpaltenSTAM.ToArray());
                }
                else
                {
                    Comand.UpdateData("STAM_JJJJ_DATEN", ls_SpaltenSTAM.ToArray(), ls_WerteSTAMDefault.ToArray(), ls_WerteSTAM.ToArray(), "STAM_JJJJ_ID", lon_ID_STAM_JJJJ, "STAM_JJJJ_ID", ls_KeySpaltenSTAM.ToArray());
                    ls_TempWerte[ls_TempSpalten.IndexOf("STAM_JJJJ_ID")] = lon_ID_STAM_JJJJ;
                }
                // Writes the RECH_JJJJ_KENNUNG row again with the lists kept by get_ID_Rech, now
                // carrying the STAM_JJJJ id.
                Comand.UpdateData("RECH_JJJJ_KENNUNG", ls_TempSpalten.ToArray(), ls_TempWerteDefault.ToArray(), ls_TempWerte.ToArray(), "ID_RECH", lon_ID_Rech, "ID_RECH", strTempKeySpalten_letzteRechKennung.ToArray());
            }
            // Item date flags and the main number are cleared so that the next item starts without
            // them.
            be_erstre = false;
            be_schlussre = false;
            be_aenderung = false;
            m_hauptrfn = string.Empty;
        }

        /// <summary>
        /// Resets the running per-record sums; B_SPEICHERN calls it when a record gets its first
        /// fee row.
        /// </summary>
        private void leereBelegSummen()
        {
            M_BS_MPAY = 0.00m;
            M_BS_FIX = 0.00m;
            M_BS_VAR = 0.00m;
            M_BS_EIN = 0.00m;
            M_BS_FREMD = 0.00m;
            M_BS_RABATT = 0.00m;
            M_BS_GUTSCHRIFT = 0.00m;
            M_BS_NETTO = 0.00m;
            M_BS_USTPFL = 0.00m;
            M_BS_USTFIX = 0.00m;
            M_BS_USTVAR = 0.00m;
            M_BS_USTEIN = 0.00m;
            M_BS_USTFREMD = 0.00m;
            M_BS_USTRABATT = 0.00m;
            M_BS_USTGUTSCHR = 0.00m;
            M_BS_UST = 0.00m;
            M_BS_BRUTTO = 0.00m;
            M_BS_UEBERTRAG = 0.00m;
            M_BS_GESAMT = 0.00m;
            M_BS_GESAMT_NETTO = 0.00m;
        }

        /// <summary>
        /// Prints the pending item. For a new record (id differs from lon_ID_LetzteRech or is 0) it
        /// writes into the open Beleg file or, when the account changed, creates a Beleg file named
        /// from customer account, invoice number, invoice date and account, writes its header and
        /// the item. A pending item is printed into the ALLES file in every case.
        /// </summary>
        private void B_SCHREIBEN()
        {
            if (!bEpSpeichern)
            {
                return;
            }
            if (lon_ID_Rech != lon_ID_LetzteRech || lon_ID_Rech == 0)
            {
                if (fEDIBelegDatei != null)
                {
                    schreibeDenBelegsatz(ref fEDIBelegDatei);
                }
                else if (!m_fktoSchreiben.Equals(m_fkto))
                {
                    // The name parts pass through Dateinamensteil; m_datum must be set, as its
                    // Value is read.
                    lsEDIBelege.Add(strPfad_EDIS + "BELEG_" + Dateinamensteil(m_bkto) + "_" + Dateinamensteil(m_renu) + "_" + m_datum.Value.ToShortDateString() + "_" + Dateinamensteil(m_fkto) + ".txt");
                    fEDIBelegDatei = new StreamWriter(lsEDIBelege[lsEDIBelege.Count - 1], append: false);
                    m_fktoSchreiben = m_fkto;
                    bErstefktoSchreiben = true;
                    schreibeDenHeader(fEDIBelegDatei, istBelegOderAlles: true);
                    schreibeDenBelegsatz(ref fEDIBelegDatei);
                }
            }
            else if (fEDIBelegDatei != null)
            {
                schreibeDenBelegsatz(ref fEDIBelegDatei);
            }
            // Card number and group lines are printed once and then cleared.
            schreibeDenBelegsatz(ref fEDIAllesDatei);
            sKartennummer = string.Empty;
            sGruppe = string.Empty;
        }

        /// <summary>
        /// Writes the item sum into the Beleg file and closes it, so a later B_SCHREIBEN can open a
        /// new one.
        /// </summary>
        private void beEndeDasSchreibenAufDenBelegsatz()
        {
            schreibeDenSatz(fEDIBelegDatei, bEnde: false);
            fEDIBelegDatei.Flush();
            fEDIBelegDatei.Close();
            fEDIBelegDatei.Dispose();
            fEDIBelegDatei = null;
        }

        /// <summary>
        /// Prints one item: the account header once per Beleg file, number, Kostenstelle and user
        /// lines, then a row of article number (13), quantity (9), unit (4), text (60), amount and
        /// rate, followed by the text overflow, call count, extra texts, dates and reference.
        /// </summary>
        private void schreibeDenBelegsatz(ref StreamWriter sw_FileforBelgsatz)
        {
            string str_ArtikelNr = e_fg_nr;
            // The account header goes into the Beleg file once per file, tracked by
            // bErstefktoSchreiben.
            if (m_fkto != null && !m_fkto.Equals(string.Empty) && m_fktoSchreiben == m_fkto && bErstefktoSchreiben)
            {
                fEDIBelegDatei.WriteLine("-  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  - ");
                fEDIBelegDatei.WriteLine("Fernmeldekonto-Nr.:  " + m_fkto);
                bErstefktoSchreiben = false;
            }
            if (sKartennummer != null && !sKartennummer.Equals(string.Empty))
            {
                sw_FileforBelgsatz.WriteLine(sKartennummer);
            }
            if (e_rufnummer != null && !e_rufnummer.Equals(string.Empty))
            {
                sw_FileforBelgsatz.WriteLine("Rufnummer:    " + e_rufnummer);
            }
            if (m_KST != null && !m_KST.Equals(string.Empty))
            {
                sw_FileforBelgsatz.Write("Kostenstelle: " + m_KST + "  ");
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
            sw_FileforBelgsatz.Write(VariablerSubString(str_ArtikelNr + "             ", 0, 13) + " ");
            // A zero quantity prints blanks, keeping the following columns aligned.
            if (e_menge == 0)
            {
                sw_FileforBelgsatz.Write("         ");
            }
            else
            {
                sw_FileforBelgsatz.Write(leftSubString("          " + e_menge + " ", 9));
            }
            sw_FileforBelgsatz.Write(VariablerSubString(e_meinheit + "    ", 0, 4));
            string str_Resttext = e_text;
            // Texts longer than 60 characters are broken at the last space within the first 60.
            // The rest follows on indented lines. A part without any space is cut at 60 characters.
            if (e_text.Length > 60)
            {
                string str_Zeilenteil = str_Resttext.Substring(0, 60);
                int i_Trennstelle = str_Zeilenteil.LastIndexOf(" ");
                if (i_Trennstelle < 0) { str_Resttext = str_Resttext.Insert(60, " "); i_Trennstelle = 60; }
                sw_FileforBelgsatz.Write(str_Resttext.Substring(0, i_Trennstelle));
                str_Resttext = str_Resttext.Substring(i_Trennstelle + 1);
            }
            else
            {
                sw_FileforBelgsatz.Write(VariablerSubString(e_text + "                                                                    ", 0, 60));
            }
            sw_FileforBelgsatz.Write(VariablerSubString("      " + WaehrungsString(e_gpreis.ToString("C"), 10, " ") + "  ", 0, 18));
            // The rate column stays empty only for a rate of exactly 0.01; every other rate, zero
            // included, is printed with " %".
            if (deUmsatzsteuersatzD != 0.01m)
            {
                sw_FileforBelgsatz.WriteLine(VariablerSubString(deUmsatzsteuersatzD + " %", 0, 11));
            }
            else
            {
                sw_FileforBelgsatz.WriteLine(string.Empty);
            }
            // Example: a 75-character text whose last space within the first 60 is at index 52
            // prints 52 characters in the row and the remaining 22 on an indented line.
            if (e_text.Length > 60)
            {
                while (str_Resttext.Length > 60)
                {
                    string str_Zeilenteil = str_Resttext.Substring(0, 60);
                    int i_Trennstelle = str_Zeilenteil.LastIndexOf(" ");
                    if (i_Trennstelle < 0) { str_Resttext = str_Resttext.Insert(60, " "); i_Trennstelle = 60; }
                    sw_FileforBelgsatz.WriteLine("            " + str_Resttext.Substring(0, i_Trennstelle));
                    str_Resttext = str_Resttext.Substring(i_Trennstelle + 1);
                }
                sw_FileforBelgsatz.WriteLine("            " + str_Resttext);
            }
            // The call count line appears only for a non-zero count from QTY 74.
            if (e_verbindung != 0)
            {
                sw_FileforBelgsatz.WriteLine("            " + VariablerSubString(e_verbindung.ToString(), 0, 10) + " Gespräche");
            }
            foreach (string str_ZusatzText in ls_ZusatzText)
            {
                sw_FileforBelgsatz.WriteLine("                           " + str_ZusatzText);
            }
            // Start and end dates are written on one line, which the end-date branch closes.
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
            if (e_referenz != null && !e_referenz.Equals(string.Empty))
            {
                sw_FileforBelgsatz.WriteLine("                           Referenz: " + e_referenz);
            }
            sw_FileforBelgsatz.WriteLine(string.Empty);
        }

        /// <summary>
        /// At the first LIN of a message, opens the Deckblatt and ALLES files, replacing files of
        /// the same name, and writes the header into them and into an open Beleg file. The names
        /// use customer account, invoice number and invoice date, so m_datum must be set by then.
        /// </summary>
        private void H_LIN(List<string> sEdiZeile)
        {
            if (fEDIDeckblattDatei == null)
            {
                fEDIDeckblattDatei = new StreamWriter(strPfad_EDIS + "Deckblatt_" + Dateinamensteil(m_bkto) + "_" + Dateinamensteil(m_renu) + "_" + m_datum.Value.ToShortDateString() + ".txt");
            }
            if (fEDIAllesDatei == null)
            {
                fEDIAllesDatei = new StreamWriter(strPfad_EDIS + "ALLES_" + Dateinamensteil(m_bkto) + "_" + Dateinamensteil(m_renu) + "_" + m_datum.Value.ToShortDateString() + ".txt");
            }
            if (fEDIBelegDatei != null)
            {
                schreibeDenHeader(fEDIBelegDatei, istBelegOderAlles: true);
            }
            // The Deckblatt header omits the item column caption.
            schreibeDenHeader(fEDIDeckblattDatei, istBelegOderAlles: false);
            schreibeDenHeader(fEDIAllesDatei, istBelegOderAlles: true);
        }

        /// <summary>
        /// Replaces every character from Path.GetInvalidFileNameChars with '_' so the text fits
        /// into a file name; null gives an empty string. Example on Windows: "12/34" becomes
        /// "12_34".
        /// </summary>
        private static string Dateinamensteil(string str_Wert)
        {
            if (str_Wert == null)
            {
                return string.Empty;
            }
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                str_Wert = str_Wert.Replace(c, '_');
            }
            return str_Wert;
        }

        /// <summary>
        /// Writes the header of a text file: title block, account and invoice lines, sender Ad_SE
        /// with bank, registry, tax ids and contact, recipient Ad_IV with bank and mandate
        /// reference, currency and rate note, and for ALLES and Beleg files the column caption.
        /// Ad_SE and Ad_IV must be set by NAD SE or II and NAD IV before the first LIN.
        /// </summary>
        private void schreibeDenHeader(StreamWriter sw_FileforHeader, bool istBelegOderAlles)
        {
            sw_FileforHeader.WriteLine(sUNH);
            sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
            sw_FileforHeader.WriteLine("Kundenkonto:             " + m_bkto);
            sw_FileforHeader.WriteLine(sM_renu);
            sw_FileforHeader.WriteLine(sM_Datum);
            sw_FileforHeader.WriteLine(sM_VonDate);
            sw_FileforHeader.WriteLine(sM_BisDate);
            if (sM_zDatum != null && !sM_zDatum.Equals(string.Empty))
            {
                sw_FileforHeader.WriteLine("Zahlungsart:             " + sM_zDatum + sM_ZahlungsArt);
            }
            sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
            sw_FileforHeader.WriteLine("Absender:                                         Auskunftsstelle:");
            sw_FileforHeader.WriteLine(string.Empty);
            // Address lines are padded to and cut at 50 characters.
            sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.str_Name + "                                                  ", 0, 50));
            sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.str_Name2 + "                                                  ", 0, 50));
            sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.getStrassenzeile() + "                                                  ", 0, 50));
            sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.getOrtszeile() + "                                                  ", 0, 50));
            sw_FileforHeader.WriteLine(string.Empty);
            if (ls_Bank_SE != null && ls_Bank_SE.Count >= 4)
            {
                sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_SE[2] + "                                                     ", 0, 50) + VariablerSubString("BICC: " + ls_Bank_SE[3] + "                                                     ", 0, 50));
            }
            if (ls_Bank_SEBK != null && ls_Bank_SEBK.Count >= 4)
            {
                sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_SEBK[2] + "                                                     ", 0, 50) + VariablerSubString("BICC: " + ls_Bank_SEBK[3] + "                                                     ", 0, 50));
            }
            if (m_HrffAHO != null && !m_HrffAHO.Equals(string.Empty))
            {
                sw_FileforHeader.WriteLine("Gerichtsstand,Handelsregistereintrag: " + m_HrffAHO);
            }
            if (m_HrffALV != null && !m_HrffALV.Equals(string.Empty))
            {
                sw_FileforHeader.WriteLine("Sitz der Gesellschaft: " + m_HrffALV);
            }
            // WEEE and creditor ids share one line when both exist; otherwise the one that exists
            // gets its own line.
            if (m_HrffXA != null && !m_HrffXA.Equals(string.Empty) && m_HrffAHL != null && !m_HrffAHL.Equals(string.Empty))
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
            sw_FileforHeader.WriteLine("Tel.: " + sTelefon + "   Fax.: " + sFax);
            if (sInternet != null && !sInternet.Equals(string.Empty))
            {
                sw_FileforHeader.WriteLine("Internet: " + sInternet);
            }
            if (sMail != null && !sMail.Equals(string.Empty))
            {
                sw_FileforHeader.WriteLine("E-Mail: " + sMail);
            }
            sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
            sw_FileforHeader.WriteLine("Empfänger                                         Vertragspartner:");
            sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.str_Name + "                                                  ", 0, 50));
            sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.str_Name2 + "                                                  ", 0, 50));
            sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getStrassenzeile() + "                                                  ", 0, 50));
            sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getOrtszeile() + "                                                  ", 0, 50));
            sw_FileforHeader.WriteLine(string.Empty);
            if (ls_Bank_IV != null && ls_Bank_IV.Count >= 4)
            {
                sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_IV[2] + "                                                     ", 0, 50) + VariablerSubString("BICC: " + ls_Bank_IV[3] + "                                                     ", 0, 50));
            }
            if (ls_Bank_IVBK != null && ls_Bank_IVBK.Count >= 4)
            {
                sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_IVBK[2] + "                                                     ", 0, 50) + VariablerSubString("BICC: " + ls_Bank_IVBK[3] + "                                                     ", 0, 50));
            }
            if (m_HrffAHM != null && !m_HrffAHM.Equals(string.Empty))
            {
                sw_FileforHeader.WriteLine("Mandatsreferenz-ID: " + m_HrffAHM);
            }
            sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
            sw_FileforHeader.WriteLine("Soweit nicht anders ausgewiesen sind alle Beträge in " + m_waehrung + " ausgewiesen. Steuersatz " + deUmsatzsteuersatzH + " %");
            sw_FileforHeader.WriteLine("Beträge in Klammern sind nicht rechnungsrelevant sondern sind nur zur Information aufgeführt.");
            sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
            if (istBelegOderAlles)
            {
                sw_FileforHeader.WriteLine("Art.             Menge     Beschreibung                                                            Summe  Ust.");
            }
        }

        /// <summary>
        /// Currency from component 1 of element 1.
        /// </summary>
        private void H_CUX(List<string> sEdiZeile)
        {
            List<string> ls_Elemente = explode(cES, sEdiZeile[1], cRI);
            m_waehrung = ls_Elemente[1];
        }

        /// <summary>
        /// Header VAT with qualifier 9 sets both header and item rate from component 3 of element
        /// 5; other TAX segments are ignored in the header.
        /// </summary>
        private void H_TAX(List<string> sEdiZeile)
        {
            if (sEdiZeile[1].Equals("9") && sEdiZeile[2].Equals("VAT"))
            {
                List<string> ls_Elemente = explode(cES, sEdiZeile[5], bAllFelder: true, cRI);
                deUmsatzsteuersatzH = StringToDecimal(ls_Elemente[3]);
                deUmsatzsteuersatzD = StringToDecimal(ls_Elemente[3]);
            }
        }

        /// <summary>
        /// Contact value in component 0, channel in component 1: TE phone, FX fax, EM mail, AH
        /// internet.
        /// </summary>
        private void H_COM(List<string> sEdiZeile)
        {
            List<string> ls_Elemente = explode(cES, sEdiZeile[1], cRI);
            switch (ls_Elemente[1])
            {
                case "TE":
                    sTelefon = ls_Elemente[0];
                    break;
                case "FX":
                    sFax = ls_Elemente[0];
                    break;
                case "EM":
                    sMail = ls_Elemente[0];
                    break;
                case "AH":
                    sInternet = ls_Elemente[0];
                    break;
            }
        }

        /// <summary>
        /// Stores the whole segment for banks BI or RH; other qualifiers are ignored.
        /// </summary>
        private void H_FII(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "BI":
                    ls_Bank_BI = sEdiZeile;
                    break;
                case "RH":
                    ls_Bank_RH = sEdiZeile;
                    break;
            }
        }

        /// <summary>
        /// Builds an Adresse from elements 4 (name), 5 (street, or postbox when it starts with
        /// POSTFACH in any case), 6 (town), 8 (postcode) and 9 (country), writes the non-empty
        /// fields to DATEN_ADRESSE and keeps the id by party: SE and II as sender, BY, IV (also
        /// customer number from element 2) and PK.
        /// </summary>
        private void H_NAD(List<string> sEdiZeile)
        {
            List<string> fields = new List<string>();
            List<object> values = new List<object>();
            Adresse adresse = new Adresse();
            List<string> ls_AdressZeile = new List<string>();
            ls_AdressZeile.AddRange(sEdiZeile);
            if (sEdiZeile.Count > 4)
            {
                adresse.str_Name = sEdiZeile[4];
                fields.Add("VC_NAME");
                values.Add(adresse.str_Name);
            }
            if (sEdiZeile.Count > 5 && !sEdiZeile[5].Equals(string.Empty))
            {
                // The postbox keeps everything after the first eight characters: "Postfach 12"
                // gives " 12".
                if (sEdiZeile[5].ToUpper().StartsWith("POSTFACH"))
                {
                    adresse.str_Postfach = sEdiZeile[5].Substring(8);
                    fields.Add("VC_POSTFACH");
                    values.Add(adresse.str_Postfach);
                }
                else
                {
                    adresse.str_Strasse = sEdiZeile[5];
                    fields.Add("VC_STRASSE");
                    values.Add(adresse.str_Strasse);
                }
            }
            if (sEdiZeile.Count > 6 && !sEdiZeile[6].Equals(string.Empty))
            {
                adresse.str_Ort = sEdiZeile[6];
                fields.Add("VC_ORT");
                values.Add(adresse.str_Ort);
            }
            if (sEdiZeile.Count > 8 && !sEdiZeile[8].Equals(string.Empty))
            {
                adresse.str_Plz = sEdiZeile[8];
                fields.Add("VC_PLZ");
                values.Add(adresse.str_Plz);
            }
            if (sEdiZeile.Count > 9 && !sEdiZeile[9].Equals(string.Empty))
            {
                adresse.str_Land = sEdiZeile[9];
                fields.Add("CH_LAND");
                values.Add(adresse.str_Land);
            }
            switch (sEdiZeile[1])
            {
                case "SE":
                    ls_Adress_SE = ls_AdressZeile;
                    Ad_SE = adresse;
                    lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", fields, values, "ID_ADRESE");
                    break;
                case "II":
                    ls_Adress_SE = ls_AdressZeile;
                    Ad_SE = adresse;
                    lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", fields, values, "ID_ADRESE");
                    break;
                case "BY":
                    ls_Adress_BY = ls_AdressZeile;
                    Ad_BY = adresse;
                    lon_Adress_BY_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", fields, values, "ID_ADRESE");
                    break;
                case "IV":
                    ls_Adress_IV = ls_AdressZeile;
                    Ad_IV = adresse;
                    lon_Adress_IV_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", fields, values, "ID_ADRESE");
                    m_kundennr = sEdiZeile[2];
                    break;
                case "PK":
                    ls_Adress_PK = ls_AdressZeile;
                    Ad_PK = adresse;
                    lon_Adress_PK_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", fields, values, "ID_ADRESE");
                    break;
            }
            // With bABBV, or with bELSY and m_bkto equal to the literal "0000000000", the customer
            // account is replaced by the customer number.
            if (bABBV || (bELSY && m_bkto.Equals("0000000000")))
            {
                m_bkto = m_kundennr;
            }
        }

        /// <summary>
        /// Header references: qualifier in component 0, value in component 1, unknown qualifiers
        /// ignored. ADE sets the customer account and m_fkto as that account plus " B"; IT sets
        /// customer number and account; IV the invoice number; CN the main number; the others are
        /// printed or kept.
        /// </summary>
        private void H_RFF(List<string> sEdiZeile)
        {
            List<string> ls_Elemente = explode(cES, sEdiZeile[1], cRI);
            switch (ls_Elemente[0])
            {
                case "ADE":
                    m_bkto = ls_Elemente[1];
                    m_fkto = m_bkto + " B";
                    break;
                case "FC":
                    m_HrffFC = ls_Elemente[1];
                    break;
                case "VA":
                    m_HrffVA = ls_Elemente[1];
                    break;
                case "AHO":
                    m_HrffAHO = ls_Elemente[1];
                    break;
                case "ALV":
                    m_HrffALV = ls_Elemente[1];
                    break;
                case "XA":
                    m_HrffXA = ls_Elemente[1];
                    break;
                case "AHL":
                    m_HrffAHL = ls_Elemente[1];
                    break;
                case "ACF":
                    m_HrffACF = ls_Elemente[1];
                    break;
                case "AHM":
                    m_HrffAHM = ls_Elemente[1];
                    break;
                case "IT":
                    m_kundennr = ls_Elemente[1];
                    m_bkto = ls_Elemente[1];
                    break;
                case "IV":
                    m_renu = ls_Elemente[1];
                    rff_RENU = ls_Elemente[1];
                    break;
                case "CN":
                    m_hauptrfn = ls_Elemente[1];
                    break;
                case "RB":
                    m_HrffRB = ls_Elemente[1];
                    break;
                case "CR":
                    m_HrffCR = ls_Elemente[1];
                    break;
                case "PT":
                    m_HrffPT = ls_Elemente[1];
                    break;
            }
        }

        /// <summary>
        /// Free text of type INV is wrapped at the last space before 110 characters, or cut at 110
        /// characters where there is no space, and kept for the footer of every text file.
        /// </summary>
        private void H_FTX(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "INV":
                    {
                        List<string> ls_Elemente = explode(cES, sEdiZeile[3], cRI);
                        foreach (string str_Element in ls_Elemente)
                        {
                            // Example: a 250-character text with spaces at 100 and 205 becomes
                            // lines of 100, 104 and 44 characters.
                            string str_Resttext = str_Element.Replace(cRI, string.Empty);
                            while (str_Resttext.Length > 110)
                            {
                                string str_Zeilenteil = str_Resttext.Substring(0, 110);
                                int i_Trennstelle = str_Zeilenteil.LastIndexOf(" ");
                                if (i_Trennstelle < 0) { str_Resttext = str_Resttext.Insert(110, " "); i_Trennstelle = 110; }
                                sH_FTX += str_Resttext.Substring(0, i_Trennstelle);
                                sH_FTX += Environment.NewLine;
                                str_Resttext = str_Resttext.Substring(i_Trennstelle + 1);
                            }
                            sH_FTX += str_Resttext;
                            sH_FTX += Environment.NewLine;
                        }
                        sH_FTX += Environment.NewLine;
                        break;
                    }
                case "ACB":
                    break;
            }
        }

        /// <summary>
        /// The payment code from component 2 of element 1 is stored as it is and turned into the
        /// printed payment text; 3 and 31 both print the Lastschrift text, and 1 gets a text only
        /// for version 95A. Unknown codes leave the previous text in place.
        /// </summary>
        private void H_PAI(List<string> sEdiZeile)
        {
            List<string> ls_Elemente = explode(cES, sEdiZeile[1], bAllFelder: true, cRI);
            m_zahlart = ls_Elemente[2];
            switch (ls_Elemente[2])
            {
                case "1":
                    if (sVersion.Equals("95A"))
                    {
                        sM_ZahlungsArt = "  direkte Zahlung";
                    }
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

        /// <summary>
        /// Header dates: only format 102 is parsed, as eight digits of year, month and day with the
        /// same fallbacks as D_DTM; any other format gives a constant fallback date and an error
        /// text. The qualifier then sets invoice date, period start or end, first or final invoice
        /// date or payment date.
        /// </summary>
        private void H_DTM(List<string> sEdiZeile)
        {
            List<string> ls_Elemente = explode(cES, sEdiZeile[1], cRI);
            DateTime dt_Datum;
            if (ls_Elemente[2].Equals("102"))
            {
                int year = 2000;
                try
                {
                    year = int.Parse(ls_Elemente[1].Substring(0, 4));
                }
                catch
                {
                    year = 1990;
                }
                int month = 1;
                try
                {
                    month = int.Parse(ls_Elemente[1].Substring(4, 2));
                }
                catch
                {
                    month = 1;
                }
                int day = 1;
                try
                {
                    day = int.Parse(ls_Elemente[1].Substring(6, 2));
                }
                catch
                {
                    day = 1;
                }
                dt_Datum = new DateTime(year, month, day);
            }
            else
            {
                dt_Datum = new DateTime(1900, 1, 1);
                sError += "Unbekanntes DatumFormat.";
            }
            switch (ls_Elemente[0])
            {
                // Invoice date; with bRzD_VST set, the billing year and month come from it, as the
                // first four and the next two characters.
                case "3":
                    m_datum = dt_Datum;
                    sM_Datum = "Rechnungsdatum:          " + dt_Datum.ToShortDateString();
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bRzD_VST, 0L))
                    {
                        sm_RechJahr = ls_Elemente[1].Substring(0, 4);
                        sm_RechMonat = ls_Elemente[1].Substring(4, 2);
                    }
                    break;
                // Period start; without bRzD_VST the billing year and month come from it.
                case "167":
                case "51":
                    m_vondate = dt_Datum;
                    if (!(bool)GL_Config.getVCWert(enum_GLConfig.bRzD_VST, 0L))
                    {
                        sm_RechJahr = ls_Elemente[1].Substring(0, 4);
                        sm_RechMonat = ls_Elemente[1].Substring(4, 2);
                    }
                    sM_VonDate = "Abrechnungszeitraum vom: " + dt_Datum.ToShortDateString();
                    break;
                case "168":
                case "52":
                    m_bisdate = dt_Datum;
                    sM_BisDate = "                    bis: " + dt_Datum.ToShortDateString();
                    // The period end supplies billing year and month only when no earlier date set
                    // them.
                    if (sm_RechJahr == null)
                    {
                        sm_RechJahr = ls_Elemente[1].Substring(0, 4);
                        sm_RechMonat = ls_Elemente[1].Substring(4, 2);
                    }
                    break;
                case "194":
                    m_datum = dt_Datum;
                    bm_erstre = true;
                    sM_Datum = "Rechnungsdatum:          " + dt_Datum.ToShortDateString() + "      Erstrechnung!";
                    break;
                case "206":
                    m_datum = dt_Datum;
                    bm_schlussre = true;
                    sM_Datum = "Rechnungsdatum:          " + dt_Datum.ToShortDateString();
                    break;
                // The date text goes in front of the existing text and is printed with the payment
                // text.
                case "13":
                    m_zdatum = dt_Datum;
                    sM_zDatum = dt_Datum.ToShortDateString() + " " + sM_zDatum;
                    break;
                case "263":
                    m_vondate = dt_Datum;
                    if (!(bool)GL_Config.getVCWert(enum_GLConfig.bRzD_VST, 0L))
                    {
                        sm_RechJahr = ls_Elemente[1].Substring(0, 4);
                        sm_RechMonat = ls_Elemente[1].Substring(4, 2);
                    }
                    sM_VonDate = "Abrechnungszeitraum:     " + ls_Elemente[1].Substring(0, 6);
                    break;
            }
        }

        /// <summary>
        /// Reads the document code (element 1) and number (element 2): 190 makes a Beleg message,
        /// any other code clears the account fields. The code then sets account, item number, sign
        /// and printed markers, and 130 stops the file. Element 3 flags duplicates, which stop the
        /// file unless bDuplikat_VST_Einlesen is set.
        /// </summary>
        private void H_BGM(List<string> sEdiZeile)
        {
            sM_renu = "Rechnung Nummer:         ";
            m_renu = sEdiZeile[2];
            sM_renu += m_renu;
            if (sEdiZeile[1].Equals("190"))
            {
                bBeleg = true;
            }
            else
            {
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
                case "380":
                    m_rfn = h_rfn;
                    m_fkto = sEdiZeile[2];
                    e_rufnummer = sEdiZeile[2];
                    // A number with "/" after position 0 is split into area code and number and
                    // rebuilt to 12 characters: "0301/12345" gives area "0301", number "12345" and
                    // m_fkto "0301000" + "12345".
                    if (sEdiZeile[2].IndexOf("/") > 0)
                    {
                        e_vorwahl = sEdiZeile[2].Substring(0, sEdiZeile[2].IndexOf("/"));
                        e_nummer = sEdiZeile[2].Substring(sEdiZeile[2].IndexOf("/") + 1);
                        m_fkto = VariablerSubString(e_vorwahl + "00000", 0, 12 - e_nummer.Length) + e_nummer;
                    }
                    break;
                // 381 marks an immediate credit: later amounts are negated through vorzeichen, and
                // with h_rfn "EMM" the invoice number also becomes the customer account.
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
                // 130: the finished name becomes sDatei_Orginal with its extension replaced by
                // .EST, the file leaves the list and processing stops.
                case "130":
                    oLogDatei.Log("Datei ist eine EinzelVerindungsDatei(EVN) Sie wurde nach:" + sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".ESTUmbenannt.");
                    sDatei_Fertig_XYZFehler = sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".EST";
                    DeleteCurrentFileFromTheFileList();
                    bStoppen = true;
                    break;
                default:
                    sM_renu += "      ";
                    break;
            }
            // Outside version 99B the customer account is the invoice number, overriding any value
            // set above.
            if (!sVersion.Equals("99B"))
            {
                m_bkto = m_renu;
            }
            // Element 3: 9 passes, 7 is a duplicate and any other value adds an error text.
            if (sEdiZeile.Count > 3)
            {
                switch (sEdiZeile[3])
                {
                    case "9":
                        break;
                    case "7":
                        if ((bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_VST_Einlesen, 0L))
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
                        sM_renu += "      <<RECHNUNGSDUBLIKAT>>";
                        break;
                    default:
                        sError = sError + "  Ursache:  Unerwarteter MessageFunctionCode" + Environment.NewLine;
                        sError = sError + "  Vorgehen: Bitte setzen Sie sich mit der Firma Brivevik in Verbindung und senden Sie uns die genannte EDIFACT Datei zu." + Environment.NewLine;
                        break;
                }
            }
        }

        /// <summary>
        /// Starts a message: checks identifier, message type, directory and version, stores the
        /// transfer info and builds the title block sUNH. A type other than INVOIC, a directory
        /// other than D or a version other than 99B sets bStoppen and an error text; an unknown
        /// identifier only adds an error text.
        /// </summary>
        private void H_UNH(List<string> sEdiZeile)
        {
            // Each message is its own invoice: its items must not attach to the previous one.
            lon_ID_Rech = 0;
            // The first four characters of element 1 are the identifier; only "VELI" passes
            // without an error text.
            string str_Kennung = sEdiZeile[1].Substring(0, 4);
            switch (str_Kennung)
            {
                default:
                    sError = sError + " Fehler! Unbekannte Kennung " + str_Kennung + " im UNH-Segment (Message Header)." + Environment.NewLine;
                    break;
                case "VELI":
                    break;
            }
            List<string> ls_Elemente = explode(cES, sEdiZeile[2], bAllFelder: true, cRI);
            if (!ls_Elemente[0].Equals("INVOIC"))
            {
                bStoppen = true;
                sError = sError + " Fehler! Unbekanntes Invoic " + sEdiZeile[2] + " im UNH-Segment (Message Header)." + Environment.NewLine;
            }
            if (!ls_Elemente[1].Equals("D"))
            {
                bStoppen = true;
                sError = sError + " Fehler! Unbekanntes Invoic " + sEdiZeile[2] + " im UNH-Segment (Message Header)." + Environment.NewLine;
            }
            if (ls_Elemente[2].Equals("99B"))
            {
                sVersion = ls_Elemente[2];
            }
            else
            {
                bStoppen = true;
                sError = sError + " Fehler! Unbekanntes Invoic " + sEdiZeile[2] + " im UNH-Segment (Message Header)." + Environment.NewLine;
                sVersion = ls_Elemente[2];
            }
            if (sEdiZeile.Count > 4)
            {
                if (!sEdiZeile[4].Equals(string.Empty))
                {
                    List<string> ls_ElementeTransfer = explode(cES, sEdiZeile[4], bAllFelder: true, cRI);
                    SequenceOfTransfers = ls_ElementeTransfer[0];
                    if (ls_ElementeTransfer.Count >= 2)
                    {
                        FirstAndLastTransfer = ls_ElementeTransfer[1];
                    }
                }
                if (SequenceOfTransfers != null)
                {
                    // long.Parse throws when the sequence value is not numeric.
                    UpdateCurrentFileFromTheFileList(long.Parse(SequenceOfTransfers), FirstAndLastTransfer);
                }
                oLogDatei.Log("Status bei Transfer: " + FirstAndLastTransfer + "|" + SequenceOfTransfers, enum_State_LOG.Detail);
            }
            if (sVersion.Equals("99B"))
            {
                // The title block is built only for version 99B; file names of 60 or more
                // characters are printed on a separate line.
                sUNH = "TELIS                                                                                               " + DateTime.Now.ToShortDateString() + Environment.NewLine;
                if (sDatei_Orginal.Length < 60)
                {
                    sUNH = sUNH + str_Kennung + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + sDatei_Orginal + Environment.NewLine;
                }
                else
                {
                    sUNH = sUNH + str_Kennung + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + Environment.NewLine;
                    sUNH = sUNH + sDatei_Orginal + Environment.NewLine;
                }
                sUNH = sUNH + "--------------------------------------------------------------------------------------------------------------" + Environment.NewLine;
            }
        }

        /// <summary>
        /// Accepts syntax identifiers UNOB:2 and UNOC:4 and reports any other through doError; then
        /// sets h_rfn to "VST".
        /// </summary>
        private void H_UNB(List<string> sEdiZeile)
        {
            if (sEdiZeile[1] != "UNOB:2" && sEdiZeile[1] != "UNOC:4")
            {
                doError("Falscher SYNTAX IDENTIFIER");
            }
            h_rfn = "VST";
        }

        /// <summary>
        /// A file is complete when a UNZ closed its UNH messages.
        /// </summary>
        public bool isVollstaendig()
        {
            // Examples: 3 UNH and 1 UNZ give true; 0 and 0 give true; 1 UNH and 2 UNZ give false.
            if ((iUNZ > 0 && iUNH >= iUNZ) || iUNH == iUNZ)
            {
                return true;
            }
            return false;
        }
    }
}
