/*
 * Converts EDIFACT INVOIC interchange files into invoice, receipt and line-item rows and into
 * plain-text reports. EDIZeile receives one parsed segment at a time and routes it through a
 * three-phase state machine (head until the first LIN, line items until UNS, summary until UNT) to
 * H_, D_ and S_ handlers. The handlers share their results only through instance fields.
 * EPOS_SPEICHERN and B_SPEICHERN store each finished item, R_SPEICHERN stores the message totals
 * at UNT, and S_UNT, leereSpeicher and EPOS_SPEICHERN reset the fields for the next item or
 * message. Initaliesiere must run first because it creates Comand, which every handler uses. In
 * DataSet mode DS_SPEICHERN later bulk-copies the collected tables and ErmittelRefRechID links
 * EPOS rows to their invoice IDs.
 */
namespace Brivevik.TELIS.Konverter
{
    using Brivevik.TELIS;
    using Brivevik.TELIS.Konverter;
	using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;

	using System.Windows.Forms;
    using Brivevik.TELIS.DB;
    using Brivevik.TELIS.DB.DP;
    using Brivevik.TELIS.DB.DP.pFB;
    using Brivevik.TELIS.Dialogs;


	using Brivevik.TELIS.GL;

	using FirebirdSql.Data.FirebirdClient;


	/// <summary>
	/// Supplies the Konverter hooks (initKonverter, vorVerarbeitung, EDIZeile, RefRechIDErmitteln,
	/// SpeichernDataSet and others) for this file format. It carries all per-message parsing state
	/// in the fields below, so a single instance must not handle two files at the same time.
	/// </summary>
	public class RUEB_VODAFONE_Konverter : Konverter

	{
        /// <summary>
        /// Master-data helper built on Comand. R_SPEICHERN and B_SPEICHERN use it to turn
        /// cost-centre and field-5 names into IDs and to obtain the STAM_JJJJ key. Initaliesiere
        /// creates it; the third constructor builds a new one after doWork has returned, so that
        /// instance serves only later calls.
        /// </summary>
        private Vorbelegung Stammdaten;

		/// <summary>
		/// sZeileUNH holds element 1 of the latest UNH segment. An ERROR segment overwrites sError
		/// with its element 1, while H_UNH and H_UNB append their messages to it, so an ERROR
		/// segment that arrives later discards the appended texts.
		/// </summary>
		public string sZeileUNH, sError;
        /// <summary>
        /// EDIZeile counts every UNH and UNZ segment, even while bIAR makes it skip segments;
        /// isVollstaendig compares the two counts.
        /// </summary>
        public int iUNH, iUNZ;

		/// <summary>
		/// While this is true, EDIZeile ignores every segment except UNT, which clears it again.
		/// doWork and initKonverter start with it false.
		/// </summary>
		protected bool bIAR;

        /// <summary>
        /// Sender code from UNB element 2 as normalised by H_UNB. H_BGM copies it into m_rfn for
        /// BGM 190 and 380, and get_ID_Rech uses it as the CH_RFN key of RECH_JJJJ_EDI_RFN.
        /// </summary>
        protected string h_rfn ;

        /// <summary>
        /// Phase flags of the EDIZeile state machine. Head segments are handled until the first
        /// LIN, item segments until UNS, and summary segments until UNT, which switches back to the
        /// head phase for the next message.
        /// </summary>
        protected bool
            bKopf,
            bDaten,
            bFuss;

        /// <summary>
        /// H_UNH sets this to the second part of UNH element 2 when that segment has at most four
        /// elements.
        /// </summary>
        protected string sKennung;

		/// <summary>
		/// For each NAD party qualifier (SU, II, BY, IV, PK), H_NAD keeps an empty list, the parsed
		/// Adresse and the DATEN_ADRESSE ID. The header writer prints SU, II, IV and, when present,
		/// BY.
		/// </summary>
		protected List<string>  ls_Adress_SU;
		protected Adresse       Ad_SU;
        protected long lon_Adress_SU_ID;

        protected List<string> ls_Adress_II;
		protected Adresse Ad_II;
        protected long lon_Adress_II_ID;

        protected List<string> ls_Adress_BY;
		protected Adresse Ad_BY;
        protected long lon_Adress_BY_ID ;

        protected List<string> ls_Adress_IV;
		protected Adresse Ad_IV;
        protected long lon_Adress_IV_ID;
        
        protected List<string> ls_Adress_PK;
		protected Adresse Ad_PK;
        protected long lon_Adress_PK_ID;

        protected List<string> ls_Bank_SE;
		protected List<string> ls_Bank_SEBK;
		protected List<string> ls_Bank_IV;
		protected List<string> ls_Bank_IVBK;

        /// <summary>
        /// Contact data from head COM segments, printed in the report header. sGruppe is printed
        /// above an item by schreibeDenBelegsatz. B_SCHREIBEN clears sGruppe and sKartennummer
        /// after each item it writes.
        /// </summary>
        protected string sTelefon, sFax, sMail, sInternet,sGruppe,sKartennummer;

        /// <summary>
        /// Rates in percent. deUmsatzsteuersatzH is the header rate from H_TAX or the summary
        /// S_TAX. deUmsatzsteuersatzD is the rate of the current item: EDIZeile resets it to H
        /// before every item MOA, and D_TAX overwrites it. Tax shares are computed as amount * rate
        /// / 100, so 10.00 at 19 gives 1.90.
        /// </summary>
        protected decimal deUmsatzsteuersatzH,deUmsatzsteuersatzD,deUmsatzsteuerDritte;

        /// <summary>
        /// sm_RechJahr and sm_RechMonat are the first four and the next two characters of a DTM
        /// value. get_ID_Rech writes them as CH_RECHJAHR and CH_RECHMONAT, and B_SPEICHERN passes
        /// them to the ECO limit check. The sM_ strings are finished header lines that
        /// schreibeDenHeader prints unchanged.
        /// </summary>
        protected string sm_RechJahr,sm_RechMonat,sM_Datum,sM_VonDate,sM_BisDate,sM_zDatum;
        protected string sMd_VetragVon, sMd_VetragBis, sMd_VetragKündigungsdatum, sMd_VetragKündigungsfrist;
        /// <summary>
        /// sM_ZahlungsArt is the payment text chosen by H_PAI and printed after the payment date in
        /// the header.
        /// </summary>
        protected string sM_ZahlungsArt, sM_Faellig;
        /// <summary>
        /// ie_ggruppe is the numeric charge group taken from an IMD segment whose parts 1 and 2 are
        /// "161" and "91"; EPOS_SPEICHERN and B_SPEICHERN choose the total bucket from it.
        /// se_ggruppe is a text group set by item MOA 203 or 204. EPOS_SPEICHERN resets neither, so
        /// both stay in force for later items until they are replaced.
        /// </summary>
        protected int? ie_ggruppe;
        protected string se_ggruppe;
        /// <summary>
        /// Output path stem: strPfad_EDIS followed by the input file name up to and including its
        /// last dot.
        /// </summary>
        protected string sEDIDatei;
        /// <summary>
        /// fEDIAllesDatei and fEDIDeckblattDatei are opened by H_LIN for each account, invoice
        /// number and date, and S_SCHREIBEN closes them at UNT.
        /// </summary>
        protected StreamWriter fEDIAllesDatei;
        protected StreamWriter fEDIDeckblattDatei;
        /// <summary>
        /// Opened by B_SCHREIBEN for each subscriber account and closed at UNS or in
        /// schreibedieEnden. Every write helper skips a writer that is null.
        /// </summary>
        protected StreamWriter fEDIBelegDatei;

        /// <summary>
        /// The DataSet Comand fills in DataSet mode; DS_SPEICHERN bulk-copies its tables and
        /// ErmittelRefRechID sets REF_RECH_ID in its EPOS rows.
        /// </summary>
        public System.Data.DataSet ds_Ziel { get { return Comand.ds; } }

        public DateTime dt_Startzeit { get; set; }

        public DateTime dt_Endzeit { get; set; }

        /// <summary>
        /// When true, Initaliesiere switches Comand to collect rows in its DataSet instead of
        /// writing them to the database.
        /// </summary>
        public bool bo_Nutze_MS_DB { get; set; }

        /// <summary>
        /// The one data-access object for the run, created in Initaliesiere; every table read and
        /// write in this class goes through it.
        /// </summary>
        private cmd_BASIS Comand;

        /// <summary>
        /// lon_ID_Rech is the current RECH_JJJJ_KENNUNG ID. A value of 0 means none yet, which
        /// makes EPOS_SPEICHERN call get_ID_Rech, and S_UNT sets it back to 0 for each message.
        /// lon_ID_RFN is the RECH_JJJJ_EDI_RFN ID from get_ID_Rech, reused when building the
        /// STAM_JJJJ key.
        /// </summary>
        private long
                lon_ID_Rech,
                lon_ID_LetzteRech,lon_ID_Rech_GEB,
                lon_ID_RFN;

        /// <summary>
        /// STAM_BKTO ID for m_bkto, or null when m_bkto is empty; it is written as BKTO_ID, or as
        /// DBNull when null.
        /// </summary>
        private long? lon_ID_BKTO;

        /// <summary>
        /// True when BGM element 1 is "190". It selects "B" instead of "R" in get_ID_Rech, the
        /// Beleg bit in IN_RECHTYP and the phone-number line in schreibeDenBelegsatz.
        /// </summary>
        private bool bBeleg;

        /// <summary>
        /// The parts of an RFF CR reference before and after its first hyphen. They are used as
        /// cost-centre and field-5 names when the Stammfeld2 options are on.
        /// </summary>
        private string m_feld3, m_feld4;

        /// <summary>
        /// Dialling prefix and number split at the first slash of BGM element 2, used to build a
        /// 12-character m_fkto.
        /// </summary>
        private string e_vorwahl, e_nummer;

        readonly public string
            str_Konverterversion = "8.1.5.0",
            str_EdifactVersion = "DE_INVOICE_D01_B_Vodafone_ELMI13_2020080.pdf Dokument-Version: 1.05   Stand: 07.08.2020";

        readonly public DateTime TS_Konverterstand = new DateTime(2025, 2, 20, 11, 45, 0);

        /// <summary>
        /// Format switches. With bABBV or bTTDN, item RFF values feed m_fkto instead of e_referenz,
        /// and bABBV also makes H_NAD copy m_kundennr into m_bkto. bELSY makes R_SPEICHERN and
        /// B_SPEICHERN derive m_rechendate from m_datum.
        /// </summary>
        protected bool
            bABBV = false,
            bELSY = false,
            bTTDN = false;

        /// <summary>
        /// sVersion holds the UNH release part. sUNH is the banner built by H_UNH, printed first in
        /// every report header.
        /// </summary>
        protected string
            sVersion = string.Empty,
            sUNH = string.Empty;

		/****************Belegfelder       ********************************/

        protected bool
            bsofortgut = false;

        /// <summary>
        /// Head free texts collected by H_FTX, one per qualifier (INV, AAI, AAB, AFU, AGM) and
        /// already wrapped at 110 characters. A later FTX with the same qualifier replaces the
        /// earlier text. sH_FTX is cleared for each message.
        /// </summary>
        protected string
            sH_FTX = string.Empty,
            sH_FTX_AAI = string.Empty,
		    sH_FTX_AAB = string.Empty,
		    sH_FTX_AFU = string.Empty,
            sH_FTX_AGM = string.Empty;

        /// <summary>
        /// Head RFF references, each printed in the report header when non-empty. rff_RENU and
        /// sM_renu carry the invoice number taken from RFF IV.
        /// </summary>
        protected string
            m_HrffFC = string.Empty,
		    m_HrffVA = string.Empty,
		    m_HrffAHO = string.Empty,
            m_HrffALV = string.Empty,
		    m_HrffXA = string.Empty,
            m_HrffAHP = string.Empty,
		    m_HrffAHM = string.Empty,
            rff_RENU = string.Empty,
            sM_renu = string.Empty;

        /// <summary>
        /// Controls whether an item RFF value replaces m_fkto (0) or is appended to it (1) in
        /// D_RFF; it starts at 0.
        /// </summary>
        protected int iStufe = 0;

        private string
            m_HrffRB = string.Empty,
            m_HrffCR = string.Empty,
            m_HrffPT = string.Empty,
            m_HrffADF = string.Empty,
            m_HrffACF = string.Empty;

        /// <summary>
        /// Gate for storing: pending receipts and items are saved in EDIZeile only while this is
        /// true.
        /// </summary>
        protected bool brechnung = true;
        /// <summary>
        /// Sign factor applied to MOA amounts; leereSpeicher sets it back to 1.
        /// </summary>
        protected int vorzeichen = 1;
        protected string datt = string.Empty;
        /// <summary>
        /// bSpeichern marks a receipt amount waiting for B_SPEICHERN and also makes schreibeDenSatz
        /// choose between the summary block and the tax line. bEpSpeichern marks an item that
        /// B_SCHREIBEN writes and EPOS_SPEICHERN stores; EPOS_SPEICHERN clears it.
        /// </summary>
        protected bool bSpeichern = false,bEpSpeichern = false;
        /// <summary>
        /// m_fkto is the subscriber account derived in H_BGM, H_RFF and D_RFF, used in file names
        /// and in keys. m_fktoSchreiben is the m_fkto for which a Beleg file was last started, so
        /// B_SCHREIBEN starts a new file only when the account changes.
        /// </summary>
        protected string
            m_fkto = string.Empty,
            m_fktoSchreiben = string.Empty;
        /// <summary>
        /// Customer number, billing account, cost centre and master-data fields from head segments.
        /// H_BGM clears most of them at the start of each message.
        /// </summary>
        protected string
		    m_kundennr = string.Empty,
		    m_bkto = string.Empty,
		    m_KST = string.Empty,
		    m_feld1 = string.Empty,
		    m_feld2 = string.Empty,
		    m_feld5 = string.Empty;
        /// <summary>
        /// Set by head DTM 194 and 206; leereSpeicher clears them.
        /// </summary>
        protected bool
            bm_erstre = false,
		    bm_schlussre = false,
		    bm_aenderung = false;

        /// <summary>
        /// m_rechendate is characters 2 to 5 of the short date string of m_datum when bELSY is set.
        /// m_rfn is the sender code copied from h_rfn by BGM 190 or 380, and it is also the CH_RFN
        /// key of the product-family and charge-group tables.
        /// </summary>
        protected string
            m_rechendate = string.Empty,
            m_rfn = string.Empty;

        /// <summary>
        /// Invoice totals for the current message. Item sums from EPOS_SPEICHERN and B_SPEICHERN
        /// and summary amounts from S_MOA all land here. R_SPEICHERN writes them and leereSpeicher
        /// resets them. m_sonst and m_last appear in the summary block only when they are non-zero.
        /// </summary>
        protected decimal
		    M_Rech_MPAY = 0.00M,m_sonst =0.00M, m_last= 0.00M,
		    M_Rech_FIX = 0.00M,
		    M_Rech_VAR = 0.00M,
		    M_Rech_EIN = 0.00M,
		    M_Rech_FREMD = 0.00M,
		    M_Rech_RABATT = 0.00M,
		    M_Rech_GUTSCHRIFT = 0.00M,
		    M_Rech_NETTO = 0.00M,
		    M_Rech_USTPFL = 0.00M,
		    M_Rech_USTFIX = 0.00M,
		    M_Rech_USTVAR = 0.00M,
		    M_Rech_USTEIN = 0.00M,
		    M_Rech_USTFREMD = 0.00M,
		    M_Rech_USTRABATT = 0.00M,
		    M_Rech_USTGUTSCHR = 0.00M,
		    M_Rech_UST = 0.00M,
		    M_Rech_BRUTTO = 0.00M,
		    M_Rech_UEBERTRAG = 0.00M,
            M_Rech_GESAMT = 0.00M;
        /// <summary>
        /// Per-receipt totals. EPOS_SPEICHERN adds item amounts to them, B_SPEICHERN overwrites
        /// several with the latest item, and R_SPEICHERN writes them when the message is a receipt.
        /// </summary>
        protected decimal
		    M_B_MPAY = 0.00M,
		    M_B_FIX = 0.00M,
		    M_B_VAR = 0.00M,
		    M_B_EIN = 0.00M,
		    M_B_FREMD = 0.00M,
		    M_B_RABATT = 0.00M,
		    M_B_GUTSCHRIFT = 0.00M,
		    M_B_NETTO = 0.00M,
		    M_B_USTPFL = 0.00M,
		    M_B_USTFIX = 0.00M,
		    M_B_USTVAR = 0.00M,
		    M_B_USTEIN = 0.00M,
		    M_B_USTFREMD = 0.00M,
		    M_B_USTRABATT = 0.00M,
		    M_B_USTGUTSCHR = 0.00M,
		    M_B_UST = 0.00M,
		    M_B_BRUTTO = 0.00M,
		    M_B_UEBERTRAG = 0.00M,
            M_B_GESAMT = 0.00M;
        protected string
            M_WAEHRUNG = string.Empty;
        /// <summary>
        /// Running sums over all items stored under one receipt ID. B_SPEICHERN clears them through
        /// leereBelegSummen when no GEBUEHREN row exists yet for that ID. M_BS_GESAMT_NETTO is
        /// printed as the receipt subtotal.
        /// </summary>
        protected decimal
		    M_BS_MPAY = 0.00M,
		    M_BS_FIX = 0.00M,
		    M_BS_VAR = 0.00M,
		    M_BS_EIN = 0.00M,
		    M_BS_FREMD = 0.00M,
		    M_BS_RABATT = 0.00M,
		    M_BS_GUTSCHRIFT = 0.00M,
		    M_BS_NETTO = 0.00M,
		    M_BS_USTPFL = 0.00M,
		    M_BS_USTFIX = 0.00M,
		    M_BS_USTVAR = 0.00M,
		    M_BS_USTEIN = 0.00M,
		    M_BS_USTFREMD = 0.00M,
		    M_BS_USTRABATT = 0.00M,
		    M_BS_USTGUTSCHR = 0.00M,
		    M_BS_UST = 0.00M,
		    M_BS_BRUTTO = 0.00M,
		    M_BS_UEBERTRAG = 0.00M,
            M_BS_GESAMT = 0.00M,
            M_BS_GESAMT_NETTO = 0.00M;
        /// <summary>
        /// m_datum must be set before get_ID_Rech runs, because get_ID_Rech throws without it.
        /// m_zdatum is the payment date from DTM 13.
        /// </summary>
        protected DateTime? m_datum, m_vondate, m_bisdate, m_zdatum;
        /// <summary>
        /// Contract dates from head DTM 92, 93 and 559, printed through their matching sMd_ lines.
        /// </summary>
        protected DateTime?
            Md_VetragVon, Md_VetragBis, Md_VetragKündigungsdatum, Md_VetragKündigungsfrist;
        protected string m_waehrung = string.Empty;
        protected string m_renu = string.Empty,
            m_hauptrfn = string.Empty;
        /// <summary>
        /// m_faellig is written as FAELLIG only when set. m_zahlart is the code from PAI part 2,
        /// written as ZAHLART.
        /// </summary>
        protected DateTime? m_faellig;
        protected string m_zahlart = string.Empty;
		/****************Einzelposition       ********************************/
        protected DateTime? e_vondate, e_bisdate;
        /// <summary>
        /// Item state flags set by item DTM 18, 36 and 91. They become IN_RECHTYP bits and choose
        /// the "Zugang am" and "Wegfall am" wording in the item text. B_SPEICHERN and R_SPEICHERN
        /// clear them after storing.
        /// </summary>
        protected bool be_erstre = false,
                           be_schlussre = false,
                           be_aenderung = false;
        protected string
		    e_fg_nr = string.Empty;
        /// <summary>
        /// e_verbindung and e_menge come from QTY. A zero quantity leaves the quantity column
        /// blank, and a zero call count suppresses the call-count line.
        /// </summary>
        protected long
		    e_verbindung =0 ,
            e_menge = 0 ;
        protected string
            e_text = string.Empty;
        /// <summary>
        /// e_epreis is the unit price from PRI and e_gpreis the total from MOA. When e_epreis is
        /// non-zero, the report shows it in parentheses instead of the total.
        /// </summary>
        protected decimal
		    e_epreis = 0.00M,
            e_gpreis = 0.00M;
		protected string
		    e_pf = string.Empty;
        /// <summary>
        /// Extra text lines for the current item, gathered from IMD, FTX, NAD and discount MOA.
        /// They are printed wrapped at 70 characters and stored in order as EPOS_TEXT rows.
        /// </summary>
        protected List<string>
            ls_ZusatzText = new List<string>();
        /// <summary>
        /// e_meinheit is the unit chosen by D_QTY. e_rufnummer is BGM element 2. e_referenz
        /// collects item references, each followed by a space.
        /// </summary>
        protected string
            e_meinheit = string.Empty,
		    e_rufnummer = string.Empty,
            e_referenz = string.Empty;

        /// <summary>
        /// Range and percent values from RNG and PCD. D_MOA uses r_proz in the discount text of MOA
        /// 25 and then sets it back to "0".
        /// </summary>
        protected string
            r_einh = string.Empty,
            r_von = string.Empty,
            r_bis = string.Empty,
            r_proz = "0";

        /// <summary>
        /// Paths of every Beleg file started in the current message. At UNT, schreibedieEnden
        /// reopens each one to append the closing block and then clears the list.
        /// </summary>
        protected List<string> lsEDIBelege = new List<string>();

		/// <summary>
		/// IDs of stored items; the last entry links the EPOS_TEXT rows of that item. leereSpeicher
		/// clears lon_ID_EPOS.
		/// </summary>
		private List<long>
		    lon_ID_EPOS = new List<long>(),
		    lon_ID_EPOS_Text = new List<long>();

        /// <summary>
        /// The whole FII segment as received for qualifiers BI and RH. The header prints elements 2
        /// and 3 as IBAN and BIC when the segment has at least four elements.
        /// </summary>
        private List<string>
		    ls_Bank_BI,
		    ls_Bank_RH;

        /// <summary>
        /// Chooses between a MessageBox and a console line for the final notice in doWork.
        /// </summary>
        private bool _bSichtbar = false;

        /// <summary>
        /// The column, value, type and key lists of the last RECH_JJJJ_KENNUNG write in
        /// get_ID_Rech. They are the same list objects, not copies, so R_SPEICHERN and B_SPEICHERN
        /// can set the STAM_JJJJ_ID entry and rewrite the row with every other value unchanged.
        /// </summary>
        public List<string> strTempSpalten_letzteRechKennung = new List<string>();
        public List<object> objTempWerte_letzteRechKennung = new List<object>();
        public List<object> objTempType_letzteRechKennung = new List<object>();
        public List<string> strTempKeySpalten_letzteRechKennung = new List<string>();


        /// <summary>
        /// Converts a single file during construction. The base and Initaliesiere each get the
        /// connection of a new GL_Connection, all folders become ".\\", and doWork processes the
        /// whole file before the constructor returns.
        /// </summary>
        public RUEB_VODAFONE_Konverter(string _sDatei, bool bo_Nutze_MS_DB,TEL_Konverter.DB.KonvertierungsWeg konvertierungsWeg)

            : base(new GL_Connection(bo_Nutze_MS_DB).Connection, "MDV", bo_Nutze_MS_DB,konvertierungsWeg)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;

            
			Initaliesiere("." , "." , "." , new GL_Connection(bo_Nutze_MS_DB).Connection);
            // Suffix applied to converted files; initKonverter sets the same value again.
            str_DateiEndungKonvertiert = "K";
            doWork(_sDatei);
        }
        /// <summary>
        /// Only prepares folders and Comand. No file is read here, so conversion happens only
        /// through the overridden members.
        /// </summary>
        public RUEB_VODAFONE_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, System.Data.Common.DbConnection Con,bool bo_Nutze_MS_DB,TEL_Konverter.DB.KonvertierungsWeg konvertierungsWeg)
            : base(Con, "MDV",bo_Nutze_MS_DB,konvertierungsWeg)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);
        }

        /// <summary>
        /// Converts _sDatei during construction with the given EDIS and LOGS folders and "." as
        /// ELFE folder.
        /// </summary>
        public RUEB_VODAFONE_Konverter(string _sDatei, string strPfad_EDIS, string strPfad_LOGS, System.Data.Common.DbConnection Con,bool bSichtbar, bool bo_Nutze_MS_DB,TEL_Konverter.DB.KonvertierungsWeg konvertierungsWeg)
            : base(Con, "MDV",bo_Nutze_MS_DB,konvertierungsWeg)
        {

            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
			Initaliesiere("." , strPfad_EDIS , strPfad_LOGS , Con);
            // Must be set before doWork, which reads it for the final notice.
            _bSichtbar = bSichtbar;

            str_DateiEndungKonvertiert = "K";
            doWork(_sDatei);
            
            
            // Replaces the Vorbelegung that Initaliesiere created; doWork has already finished
            // with the earlier one.
            Stammdaten =new Vorbelegung(Comand,bo_Nutze_MS_DB);
		}
        /// <summary>
        /// Sets folders and the input pattern and builds Comand, oDB_LOG and Stammdaten. It must
        /// run before any segment is handled, because every handler works through Comand.
        /// </summary>
        protected void Initaliesiere(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS,System.Data.Common.DbConnection Con)
        {
            

			// A trailing backslash makes later concatenations such as strPfad_EDIS + "BELEG_..."
			// land inside the folder: "C:\\out" becomes "C:\\out\\" and "." becomes ".\\".
			if (!strPfad_ELFE.EndsWith ("\\"))
				strPfad_ELFE += "\\";
            if (!strPfad_EDIS.EndsWith("\\"))
                strPfad_EDIS += "\\";
			if (!strPfad_LOGS.EndsWith ("\\"))
				strPfad_LOGS += "\\";
            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;
            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;
            // File pattern of inputs that have not yet been converted.
            str_DateiEndungVorKonvertieren = "*.mdv";
            try
            {
                Comand = new cmd_BASIS(Con,bo_Nutze_MS_DB);

				// In DataSet mode rows are collected in Comand's DataSet and not written at once;
				// DS_SPEICHERN pushes them with SqlBulkCopy later.
				if (bo_Nutze_MS_DB)
				{
					Comand.bo_SchreibeDS = true;
					Comand.bo_SchreibeZuDB = false;
				}
                
                Comand.Connection.Open();

                if (Comand.Connection.State != ConnectionState.Open)
                    throw new Exception("Kein Verbindung zur Datenbank.[MDV_ELMI_Konverter]");                

            }
            catch (Exception ex)
            {
                // Any failure, including the closed-state check above, is only printed to the
                // console. Construction continues and oDB_LOG and Stammdaten are built with
                // whatever Comand holds.
                System.Console.WriteLine(ex);
            }
            oDB_LOG = new DB_LOG_BASIS(Comand,bo_Nutze_MS_DB);
	        Stammdaten = new Vorbelegung(Comand,bo_Nutze_MS_DB);
        }

        /// <summary>
        /// Runs one full conversion. It resets counters and phase flags so the first segment is
        /// handled in the head phase, hands the file to Start, derives sEDIDatei, runs doEDIDatei,
        /// lets KonvertierenErfolgreichFertig log and finish, and closes the connection.
        /// </summary>
        private void doWork(String _sDatei)
        {
            iUNH = 0;
            iUNZ = 0;

            bIAR = false;
            bKopf = true;
            bDaten = false;
            bFuss = false;

            
            oLogDatei.Log(string.Empty);
            oLogDatei.Log("Start EDI Aufbereitung für ELMI-Vodafone für die Datei: " + _sDatei);

            Start(_sDatei);

            // Takes the name after the last backslash up to and including the last dot. For
            // "C:\\in\\abc.mdv" the last backslash is at 5 and the dot at 9, so Substring(6, 4)
            // gives "abc." and sEDIDatei becomes strPfad_EDIS + "abc.".
            sEDIDatei = strPfad_EDIS + sDatei.Substring(sDatei.LastIndexOf("\\") + 1, sDatei.LastIndexOf(".") - sDatei.LastIndexOf("\\"));
            oLogDatei.Log("Quell-Datei: " + sEDIDatei);

            doEDIDatei();

            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für ELMI-Vodafone Mobil ");
            KonvertierenErfolgreichFertig();

            Comand.Connection.Close();

            // _bSichtbar decides whether the completion notice blocks in a message box or goes to
            // the console.
            if(_bSichtbar)
                MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für ELMI-Vodafone Mobil am " + System.DateTime.Now.ToString() + " Uhr ");
            else
                Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für ELMI-Vodafone Mobil am " + System.DateTime.Now.ToString() + " Uhr ");
        }

        /// <summary>
        /// Forwards to the base overload with this instance's Comand.
        /// </summary>
        protected void UpdateCurrentFileFromTheFileList(long lonIN_FOLGE, string strCH_TYP)
        {

            UpdateCurrentFileFromTheFileList(Comand,lonIN_FOLGE, strCH_TYP);
        }


        /// <summary>
        /// Performs the same resets as doWork for runs that the base class drives, sets the
        /// converted-file suffix and then runs the base initialisation.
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
            oLogDatei.Log("Start EDI Aufbereitung für ELMI-Vodafone für die Datei: ");

            initKonverterBASE();
        }
        /// <summary>
        /// Before a file is processed, derives sEDIDatei from TELIS.strPfad_EDIS, not from this
        /// instance's folder. It then clears the address IDs that invoices link to, the INV text
        /// and the invoice totals, and lets the base continue.
        /// </summary>
        protected override void vorVerarbeitung()
        {
            sEDIDatei = TELIS.strPfad_EDIS + sDatei.Substring(sDatei.LastIndexOf("\\") + 1, sDatei.LastIndexOf(".") - sDatei.LastIndexOf("\\"));
            oLogDatei.Log(sEDIDatei);

            lon_Adress_SU_ID = 0;
            lon_Adress_BY_ID = 0;
            lon_Adress_IV_ID = 0;
            lon_Adress_PK_ID = 0;

            sH_FTX = string.Empty;
         
		    leereSpeicher();
			base.vorVerarbeitung ();
        }
        /// <summary>
        /// Shows the configuration dialog modally with the current folders and module, and returns
        /// the dialog result.
        /// </summary>
        public override DialogResult KonfiguriereKonverter(string _strTitel)
        {
            Konverter_RUEB_VODAFONE_Dialog obj_Comp = new Konverter_RUEB_VODAFONE_Dialog(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, str_Modul, GL_Config);
			obj_Comp.setTitelText(_strTitel);
            obj_Comp.Refresh();
            return obj_Comp.ShowDialog();
        }


        /// <summary>
        /// Logs the three overflow counters only when the ECO limit was exceeded during the run,
        /// then lets the base finish and logs completion for the original file name.
        /// </summary>
        public override void KonvertierenErfolgreichFertig()
        {

            if (bool_CountRecordsAfertECO)
            {
                oLogDatei.Log("Grenze für die Eco " + GLCode.KON_MMO.getAnzahl().ToString() + " Version überschritten. (B:" + lon_TooManyRecordsInBeleg.ToString() + "|R:" + lon_TooManyRecordsInRechnung.ToString() + "|EP:" + lon_TooManyRecordsInEinzelposition.ToString() + ")");
            }
            base.KonvertierenErfolgreichFertig();
            oLogDatei.Log("Fertig mit Aufbereitung der " + sDatei_Orginal + " für ELMI-Vodafone Mobil ");
            
        }
        /// <summary>
        /// Returns true when the configured count from GLCode.KON_MMO.getAnzahl() is greater than
        /// the value intNumberDataInMonth reports for that year and month. With 500 and 120 the
        /// result is true; with 120 and 120 it is false.
        /// </summary>
        protected override bool WennECODann(string _sRechJahr, string _sRechMonat)
        {
            bool bIstGrenzeErreicht = false;
            if (GLCode.KON_MMO.getAnzahl() > this.intNumberDataInMonth(_sRechJahr, _sRechMonat, Comand))
            {
                bIstGrenzeErreicht = true;
            }
            else
            {
                bIstGrenzeErreicht = false;
            }
            return bIstGrenzeErreicht;
        }

        /// <summary>
        /// Forwards to the base lookup with this instance's Comand.
        /// </summary>
        protected override long? get_ID_EDI_DATEI(string str_Datei)
        {

            return get_ID_EDI_DATEI(str_Datei,Comand);
            
        }
        /// <summary>
        /// Forwards to the base removal with this instance's Comand.
        /// </summary>
        protected override void DeleteCurrentFileFromTheFileList()
        {
            DeleteCurrentFileFromTheFileList(Comand);
            
            
        }

        /// <summary>
        /// Reads the bDuplikat_MDV_Einlesen setting; the cast throws if the stored value is not a
        /// bool.
        /// </summary>
        protected override bool isDuplikatEinlesen()
        {
            return (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_MDV_Einlesen, 0);
        }
        /// <summary>
        /// Receives one segment as a list whose element 0 is the tag and routes it by phase. Head
        /// handlers fill header fields. Item handlers fill e_ fields and set the pending flags, and
        /// the next LIN, NAD, COM, PCD, RNG or UNS flushes them. Summary handlers fill totals, and
        /// UNT stores the message and resets the state.
        /// </summary>
        public override void EDIZeile( List<string> sEdiZeile, long lonEdiZeile)
        {

                // An empty segment list is not processed; it sets bStoppen instead.
                if (sEdiZeile.Count > 0)
                {

                    // UNH, ERROR and UNZ are evaluated before the bIAR test, so they are counted
                    // or recorded even while other segments are skipped.
                    if (sEdiZeile[0].Equals("UNH"))
                    {
                        iUNH++;
                        sZeileUNH = sEdiZeile[1];

                    }
                    if (sEdiZeile[0].Equals("ERROR"))
                    {
                        sError = sEdiZeile[1];
                    }
                    if (sEdiZeile[0].Equals("UNZ"))
                    {
                        iUNZ++;
                    }
                    if (bIAR)
                    {
                        if (sEdiZeile[0].Equals("UNT"))
                            bIAR = false;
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
                                case "PAT":
                                    H_PAT(sEdiZeile);
                                    break;
                                // The flags switch before H_LIN. Because the bDaten block is
                                // tested next in the same call, this same LIN also runs the
                                // item-phase LIN case, which first flushes any pending item and
                                // then calls D_LIN.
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
                                // Each LIN closes the previous line item: its report text is
                                // written first, then the pending receipt and item are stored,
                                // and only then does D_LIN start the next one.
                                case "LIN":
                                    B_SCHREIBEN();
                                    if (bSpeichern && brechnung) { B_SPEICHERN(); bSpeichern = false; }
                                    if (bEpSpeichern && brechnung)
                                        EPOS_SPEICHERN();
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
                                // The item rate starts from the header rate for every amount, so a
                                // rate from an earlier item's TAX does not carry over.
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
                                // B_SCHREIBEN runs before these four handlers, so while
                                // bEpSpeichern is set the item is written with its current values
                                // before m_KST, m_feld5, r_proz or the range fields change.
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
                                // UNS ends the items: the last item is written and stored, an open
                                // Beleg file gets its subtotal and is closed, and the summary
                                // phase begins. UNS itself has no case in the summary switch.
                                case "UNS":
                                    B_SCHREIBEN();
                                    if (bSpeichern && brechnung) { B_SPEICHERN(); bSpeichern = false; }
                                    if (bEpSpeichern && brechnung)
                                        EPOS_SPEICHERN();
                                    if (fEDIBelegDatei != null)
                                        beEndeDasSchreibenAufDenBelegsatz();
                                    bDaten = false;
                                    bFuss = true;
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
                                // bSpeichern is cleared before S_SCHREIBEN, so the first write to
                                // the ALLES file prints the tax line. S_SCHREIBEN then sets the
                                // flag, so the Deckblatt file receives the summary block, which
                                // clears it again.
                                case "TAX":
                                    S_TAX(sEdiZeile);
                                    bSpeichern = false;
                                    S_SCHREIBEN(false);
                                    break;
                                // UNT finishes the message in this order: final report blocks and
                                // file closing, storing the totals, switching back to the head
                                // phase, then S_UNT clearing the per-message IDs and writers.
                                case "UNT":
                                    S_SCHREIBEN(true);
                                    R_SPEICHERN();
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
                     bStoppen=true;

        }
        /// <summary>
        /// Entry point called by the base class; all work is done in ErmittelRefRechID.
        /// </summary>
        public override void RefRechIDErmitteln()
        {
	        ErmittelRefRechID();
        }
        /// <summary>
        /// Sets REF_RECH_ID in every EPOS row of the DataSet to the ID_RECH of the "R" row with the
        /// same RENU. For example, if receipt row 7 and invoice row 3 both have RENU "X1", an EPOS
        /// row with RECH_ID 7 gets 3.
        /// </summary>
        private void ErmittelRefRechID()
        {
	global::System.Collections.Generic.Dictionary<string,long> dic_RENU = new global::System.Collections.Generic.Dictionary<string, long>();
	global::System.Collections.Generic.Dictionary<long, string> dic_ReqIDCheck = new global::System.Collections.Generic.Dictionary<long, string>();

	foreach (System.Data.DataRow dr in this.ds_Ziel.Tables["RECH_JJJJ_KENNUNG"].Rows)
	{
		// Dictionary.Add throws ArgumentException on a duplicate key, so RENU must be unique among
		// "R" rows and ID_RECH unique across the whole table.
		if (dr["CH_TYP_RB"].ToString() == "R")
			dic_RENU.Add(dr["RENU"].ToString(), (long)dr["ID_RECH"]);
		dic_ReqIDCheck.Add((long)dr["ID_RECH"], dr["RENU"].ToString());
	
	}
	foreach (System.Data.DataRow dr in this.ds_Ziel.Tables["EPOS"].Rows)
	{
		// The cast requires RECH_ID to hold a boxed long; a DBNull value throws
		// InvalidCastException.
		long lngRechID_EPOS = (long)dr["RECH_ID"];
		if (dic_ReqIDCheck.ContainsKey(lngRechID_EPOS))
		{
			string strRENU = dic_ReqIDCheck[lngRechID_EPOS];
			if (dic_RENU.ContainsKey(strRENU))
			{
				dr["REF_RECH_ID"] =dic_RENU[strRENU] ;
			}else
			{
				// -1 marks an item whose invoice number has no "R" row; -2 below marks an item
				// whose RECH_ID is not in RECH_JJJJ_KENNUNG at all.
				dr["REF_RECH_ID"] = -1;
			}

		}else
		{
			dr["REF_RECH_ID"] = -2;
		}
	
	}

        }



        /// <summary>
        /// Entry point called by the base class; the work is done in DS_SPEICHERN.
        /// </summary>
        public override void SpeichernDataSet()
        {

 DS_SPEICHERN();

        }
		/// <summary>
		/// In DataSet mode, copies each DataTable to the SQL Server table of the same name with
		/// SqlBulkCopy, keeping the IDs assigned in memory. Afterwards it reseeds the identity so
		/// the next server-generated ID follows them. Nothing happens when Comand writes to the
		/// database directly.
		/// </summary>
		private void DS_SPEICHERN()
        {
		
		if (!Comand.bo_SchreibeZuDB)
		{
				

		foreach (System.Data.DataTable tbl in ds_Ziel.Tables)
		{
				// Bracket quoting with doubled closing brackets, so a table named "a]b" becomes
				// "[a]]b]" in the SET IDENTITY_INSERT and DBCC statements.
				string strTabelle = "[" + tbl.TableName.Replace("]", "]]") + "]";

				// Asks sys.tables and sys.identity_columns about the table; the name is embedded
				// with doubled single quotes. Explicit IDs are enabled below only when this result
				// equals 1.
				long lngReseedID = Comand.UpdateDataTableGetNewId(@"select cast(ic.is_identity as bigint)
from sys.tables t 
left join sys.identity_columns ic on t.object_id = ic.object_id 
where t.name = '" + tbl.TableName.Replace("'", "''") + @"'");

				
				oLogDatei.Log("Beginne Import von " + tbl.TableName + " mit " + tbl.Rows.Count.ToString() + " Zeilen " +(Comand.dic_IDs.ContainsKey(tbl.TableName)?	"mit ":"ohne ") + "Primärschlüssel");

				// Turns IDENTITY_INSERT on only when Comand tracked an ID for this table and the
				// query result was 1, so the in-memory IDs can be inserted as they are.
				if (Comand.dic_IDs.ContainsKey(tbl.TableName) && lngReseedID==1)
				{
					Comand.UpdateDataTable("SET IDENTITY_INSERT " + strTabelle + " ON");
				}

				// KeepIdentity makes the bulk copy use the source ID values instead of letting the
				// server generate new ones.
				SqlBulkCopyOptions copyOptions = SqlBulkCopyOptions.KeepIdentity;

				SqlBulkCopy bulkCopy = new SqlBulkCopy(
				   (SqlConnection)Comand.Connection,
				   copyOptions,
				   null);




				bulkCopy.DestinationTableName = tbl.TableName;
				bulkCopy.BulkCopyTimeout = 50000;
				// Each column maps to the destination column of the same name, so every DataTable
				// column must exist in the target table.
				foreach(System.Data.DataColumn dc in tbl.Columns)
				{
					bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(dc.ColumnName,dc.ColumnName));
				}




				// The connection is opened for each table and closed in finally. A failure is
				// rethrown, so the tables after the failing one are not copied.
				try
				{
					Comand.Connection.Open();
					bulkCopy.WriteToServer(tbl);

				}
				catch (System.Exception )
				{
					throw;
				}
				finally
				{
					Comand.Connection.Close();

				}




			
			
				// After the copy, identity insert is switched off and CHECKIDENT reseeds the
				// identity to the last ID tracked in Comand.dic_IDs for this table.
				if (Comand.dic_IDs.ContainsKey(tbl.TableName) && lngReseedID==1)
				{
					Comand.UpdateDataTable("SET IDENTITY_INSERT " + strTabelle + " OFF");

					Comand.UpdateDataTable("DBCC CHECKIDENT (" + strTabelle + ", reseed, " + Comand.dic_IDs[tbl.TableName] + ")");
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
		/// Clears the per-message IDs, the INV text and the writer references after UNT, so the
		/// next message starts without links to the previous one.
		/// </summary>
		private void S_UNT(List<string> sEdiZeile)
		{
		// Es gab Probleme beim auslesen der Adresse der nächsten Datien
		// also setze ich sie auf 0
		lon_Adress_SU_ID = 0;
        lon_Adress_BY_ID = 0;
        lon_Adress_IV_ID = 0;
        lon_Adress_PK_ID = 0;

        sH_FTX = string.Empty;
	
	    // The writers are dropped here without being closed. In the UNT case S_SCHREIBEN(true) has
	    // already closed the ALLES and Deckblatt writers and schreibedieEnden the Beleg writer.
	    fEDIBelegDatei =null;
	    fEDIDeckblattDatei = null;
	    // With 0, the first item of the next message makes EPOS_SPEICHERN obtain a new
	    // RECH_JJJJ_KENNUNG ID.
	    lon_ID_Rech = 0;
	    fEDIAllesDatei = null;
        }

        /// <summary>
        /// Handles a summary TAX segment with qualifier "3" and stores the rate from part 3 of
        /// element 3.
        /// </summary>
        private void S_TAX(List<string> sEdiZeile)
        {
            if (sEdiZeile[1].Equals("3"))
            {
	            List<string> ls = explode(cES, sEdiZeile[3], true, cRI);
	
                if (sEdiZeile[2].Equals("VAT"))
                {
                    // decimal.Parse uses the current culture and throws on text it cannot read;
                    // the H_TAX path uses StringToDecimal instead.
                    deUmsatzsteuersatzH = decimal.Parse(ls[3]);
                }
                if (sEDIDatei[2].Equals("VTP"))
                {
		            deUmsatzsteuerDritte = StringToDecimal(ls[3]);
                }
            }
        }

        /// <summary>
        /// Obtains the RECH_JJJJ_KENNUNG ID of the current message in three steps. First the RFN
        /// row is keyed by sender code and the SU and II address IDs. Then the STAM_BKTO row is
        /// keyed by m_bkto. Finally the KENNUNG row is keyed by type, RFN, FKTO, BKTO and RENU. It
        /// also records the EDI file link and keeps the KENNUNG lists for a later rewrite.
        /// </summary>
        private long get_ID_Rech(string str_RechnungBeleg)
        {
            // der Basis ist eine RFN...
            // dann das Konto...
             
	    List<string> strSpalten = new List<string>();
	    List<object> objWerte = new List<object>();
	    List<object> objType = new List<object>();
	    List<string> strKeySpalten = new List<string>();

	    // The column, value and type lists grow in step, one entry per column. The type list
	    // carries a sample value of the column's type rather than the value itself, so the three
	    // lists must stay the same length.
	    strSpalten.Add("CH_RFN");
	    objWerte.Add(h_rfn);
	    objType.Add(h_rfn != null? h_rfn : "");
	    strKeySpalten.Add("CH_RFN");

	    strSpalten.Add("SERVICEPROVIDER_ID");
	    objWerte.Add(lon_Adress_SU_ID);
	    objType.Add(lon_Adress_SU_ID);
	    strKeySpalten.Add("SERVICEPROVIDER_ID");

	    strSpalten.Add("AUSKUNFTSSTELLE_ID");
	    objWerte.Add(lon_Adress_II_ID);
	    objType.Add(lon_Adress_II_ID);
	    strKeySpalten.Add("AUSKUNFTSSTELLE_ID");


	    // The RFN row depends on the SU and II address IDs, so H_NAD must have handled those
	    // parties before the first store.
	    this.lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN",strSpalten,objType,objWerte,"ID_RFN",strKeySpalten.ToArray());


	    // An empty m_bkto gives a null BKTO ID, which is written as DBNull below.
	    if (this.m_bkto != string.Empty)
	    {
		    List<string> strSpalten2 = new List<string>();
		    List<object> objWerte2 = new List<object>();
		    List<object> objType2 = new List<object>();
		    List<string> strKeySpalten2 = new List<string>();

		    strSpalten2.Add("VC_NAME");
		    objWerte2.Add(m_bkto);
		    objType2.Add(m_bkto != null? m_bkto : "");
		    strKeySpalten2.Add("VC_NAME");
		
		    this.lon_ID_BKTO = Comand.UpdateDataGetId("STAM_BKTO",strSpalten2,objType2,objWerte2,"ID_BKTO",strKeySpalten2.ToArray());
	    }else
	    {
		    this.lon_ID_BKTO = null;
	    }


	    strSpalten = new List<string>();
	    objWerte = new List<object>();
	    objType = new List<object>();
	    strKeySpalten = new List<string>();

	    strSpalten.Add("CH_TYP_RB");
	    objWerte.Add(str_RechnungBeleg);
	    objType.Add(str_RechnungBeleg != null? str_RechnungBeleg : "");
	    strKeySpalten.Add("CH_TYP_RB");
	
	    strSpalten.Add("RFN_ID");
	    objWerte.Add(lon_ID_RFN);
	    objType.Add(lon_ID_RFN);
	    strKeySpalten.Add("RFN_ID");



            // Invoices ("R") use the billing account as FKTO and receipts ("B") the subscriber
            // account.
            strSpalten.Add("FKTO");
	    objType.Add("");
	    if (str_RechnungBeleg.Equals("R") ){
	        objWerte.Add(m_bkto);
	    }else{
            objWerte.Add(m_fkto);
    }
	    strKeySpalten.Add("FKTO");

	    strSpalten.Add("BKTO_ID");
	    if (lon_ID_BKTO!=null)
		    objWerte.Add((long)lon_ID_BKTO);
	    else
		    objWerte.Add(DBNull.Value);
	    objType.Add((long)0);
	    strKeySpalten.Add("BKTO_ID");

	    strSpalten.Add("RENU");
	    objWerte.Add(m_renu);
	    objType.Add(m_renu != null? m_renu : "");
	    strKeySpalten.Add("RENU");
	
	    // The invoice date is stored as the culture-dependent short date string of m_datum.
	    // Without a date, the error is logged and an exception ends the store.
	    if (m_datum != null)
	    {
		    strSpalten.Add("DA_RECHDATUM");
		    objWerte.Add(m_datum.Value.ToShortDateString());
            objType.Add((m_datum.Value.ToShortDateString() != null? m_datum.Value.ToShortDateString() : ""));
	    }else
	    {
		    this.doError("Kein RechnungsDatum gesetzt!");
		    Console.WriteLine("Kein RechnungsDatum gesetzt!");
		    throw new Exception("Kein RechnungsDatum gesetzt!");
	    }

        strSpalten.Add("CH_RECHJAHR");
        objWerte.Add(sm_RechJahr);
        objType.Add((sm_RechJahr != null?sm_RechJahr:""));
        strSpalten.Add("CH_RECHMONAT");
        objWerte.Add(sm_RechMonat);
        objType.Add((sm_RechMonat != null ? sm_RechMonat : ""));


        // STAM_JJJJ_ID starts as DBNull so the column is present; R_SPEICHERN and B_SPEICHERN
        // later fill it through the kept lists.
        strSpalten.Add("STAM_JJJJ_ID");
        objWerte.Add(DBNull.Value);
        objType.Add((long)0);

	    
	    // Only CH_TYP_RB, RFN_ID, FKTO, BKTO_ID and RENU are key columns. The date, year, month
	    // and STAM_JJJJ_ID are plain values of the row.
	    this.lon_ID_Rech = Comand.UpdateDataGetId("RECH_JJJJ_KENNUNG",strSpalten,objType,objWerte,"ID_RECH",strKeySpalten.ToArray());

	    // The lists are kept by reference; R_SPEICHERN and B_SPEICHERN change the STAM_JJJJ_ID
	    // entry in them and write the same row again.
	    this.strTempSpalten_letzteRechKennung = strSpalten;
	    this.objTempWerte_letzteRechKennung = objWerte;
	    this.objTempType_letzteRechKennung = objType;
	    this.strTempKeySpalten_letzteRechKennung = strKeySpalten;


        SetzeINFOTabellen(sm_RechJahr, sm_RechMonat,Comand);

        // When the current EDI file has an ID, the invoice is linked to it in
        // RECH_JJJJ_EDI_DATEIEN unless that pair already exists.
        if (lon_IDausEDI_DATEI != null)
        {
            List<string> strSpalten3 = new List<string>();
            List<object> objWerte3 = new List<object>();
            List<object> objType3 = new List<object>();
            List<string> strKeySpalten3 = new List<string>();

            strSpalten3.Add("RECH_ID");
            objWerte3.Add(lon_ID_Rech);
            objType3.Add(lon_ID_Rech);
            strKeySpalten3.Add("RECH_ID");

            strSpalten3.Add("RECH_EDI_ID");
            objWerte3.Add(this.lon_IDausEDI_DATEI);
            objType3.Add(this.lon_IDausEDI_DATEI != null ? this.lon_IDausEDI_DATEI : 0);
            strKeySpalten3.Add("RECH_EDI_ID");

            if(Comand.getIDbyString("RECH_JJJJ_EDI_DATEIEN", strSpalten3.ToArray(), objWerte3.ToArray(), "RECH_ID", strKeySpalten3.ToArray()) < 0)
            {
                Comand.InsertData("RECH_JJJJ_EDI_DATEIEN", strSpalten3, objType3, objWerte3, strKeySpalten3);
            }

        }
        return lon_ID_Rech;
	
        }



        /// <summary>
        /// Stores the message at UNT: invoice type bits, totals in RECH_JJJJ_GEBUEHREN, header data
        /// in RECH_JJJJ_DATEN and, if configured, master-data links. Once the ECO limit has been
        /// exceeded, it only counts. In every case it clears the item state flags and the invoice
        /// memory at the end.
        /// </summary>
        private void R_SPEICHERN()
        {
            // speichert nach der Rechnung
            // damit das nächste Belegteil
            // in Rechnung(uns) reinpasst

            if (bool_CountRecordsAfertECO)
            {
                this.lon_TooManyRecordsInRechnung++;
            }
            else
            {
                if (bELSY)
                {
                    if (m_datum != null)
                    {
                        DateTime dt = (DateTime)m_datum;
                        m_rechendate = dt.ToShortDateString().Substring(2, 4);
                    }
                }

                // With the Sammelrechnung option "Nicht_Einlesen", a message whose m_rfn is "383"
                // is dropped after the memory is cleared. With "Nur_Einlesen", the invoice totals
                // are zeroed and the pending item total moves into the unit price.
                if (this.m_rfn.Equals("383") && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_MDV, 0) == enum_Konverter_Sammelrechnung.Nicht_Einlesen)
                {
                    be_erstre = false;
                    be_schlussre = false;
                    be_aenderung = false;
                    leereSpeicher();
                    return;

                }
                else if (this.m_rfn.Equals("383") && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_MDV, 0) == enum_Konverter_Sammelrechnung.Nur_Einlesen)
                {
                    // die Sammelrechnnung einlesen aber nichts weiter tun = somit als Einzelrechnung einlesen!

                    e_epreis = e_gpreis;
                    e_gpreis = 0;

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
                }

                if(this.bBeleg)
                {
                    lon_ID_Rech = get_ID_Rech("B");




                    // Receipt totals are derived from the parts. With NETTO 100, USTFIX 19, the
                    // other tax parts 0 and MPAY 5, the result is UST 19, BRUTTO 119, USTPFL 100
                    // and GESAMT 124, and these are copied into the M_B_ fields.
                    M_Rech_UST = M_Rech_USTFIX + M_Rech_USTVAR + M_Rech_USTEIN + M_Rech_USTFREMD + M_Rech_USTRABATT + M_Rech_USTGUTSCHR;


	                M_Rech_BRUTTO= M_Rech_NETTO + M_Rech_UST;
	                M_Rech_USTPFL= M_Rech_NETTO;
	                M_Rech_GESAMT= M_Rech_BRUTTO + M_Rech_MPAY;

                    M_B_UST = M_Rech_UST;
	                M_B_BRUTTO =M_Rech_BRUTTO;
	                M_B_USTPFL=M_Rech_USTPFL;
	                M_B_GESAMT =M_Rech_GESAMT;
	                M_B_NETTO = M_Rech_NETTO;
                }
                else
                {
                    lon_ID_Rech = get_ID_Rech("R");
                }

                if (!bStoppen){

                    // IN_RECHTYP is a bit combination: Beleg or Rechnung, plus Erstrechnung,
                    // Aenderung, Schlussrechnung and Sammel as flagged.
                    enum_RECHSTATE e_Rechstaate = enum_RECHSTATE.NULL;
                    string[] Spalten=new string[2];
                    object[] Werte=new object[2];
                    object[] Type =new object[2];

                    Spalten[0]="RECH_ID";
                    Werte[0]=lon_ID_Rech;
                    Type[0]=lon_ID_RFN;

                        Spalten[1]="IN_RECHTYP";
                        if (bBeleg)
                            e_Rechstaate = e_Rechstaate | enum_RECHSTATE.Beleg;
                        else
                            e_Rechstaate = e_Rechstaate | enum_RECHSTATE.Rechnung;

                        if (be_erstre)
                            e_Rechstaate = e_Rechstaate | enum_RECHSTATE.Erstrechnung;

                        if (be_aenderung)
                            e_Rechstaate = e_Rechstaate | enum_RECHSTATE.Aenderung;

                        if (be_schlussre)
                            e_Rechstaate = e_Rechstaate | enum_RECHSTATE.Schlussrechnung;

                        if (this.m_rfn.Equals("383"))
                            e_Rechstaate = e_Rechstaate | enum_RECHSTATE.Sammel;


                        Werte[1]=(long)e_Rechstaate;
                        Type[1]=e_Rechstaate;

                    Comand.UpdateData("RECH_JJJJ_TYP", Spalten, Type, Werte, "RECH_ID", lon_ID_Rech);


                    // A receipt updates its existing GEBUEHREN row when B_SPEICHERN already
                    // created one for the ID; otherwise a row is inserted.
                    if (bBeleg)
                    {

                        decimal mPAYTMP = M_B_MPAY;
                        decimal FIXTMP = M_B_FIX;
                        decimal VARTMP = M_B_VAR;
                        decimal EINTMP = M_B_EIN;
                        decimal FREMDTMP = M_B_FREMD;
                        decimal RABATTTMP = M_B_RABATT;
                        decimal GUTSCHRIFTTMP = M_B_GUTSCHRIFT;
                        decimal NETTOTMP = M_B_NETTO;
                        decimal USTPFLTMP = M_B_USTPFL;
                        decimal USTFIXTMP = M_B_USTFIX;
                        decimal USTVARTMP = M_B_USTVAR;
                        decimal USTEINTMP = M_B_USTEIN;
                        decimal USTFREMDTMP = M_B_USTFREMD;
                        decimal USTRABATTTMP = M_B_USTRABATT;
                        decimal USTGUTSCHRTMP = M_B_USTGUTSCHR;
                        decimal USTTMP = M_B_UST;
                        decimal BRUTTOTMP = M_B_BRUTTO;
                        decimal UEBERTRAGTMP = M_B_UEBERTRAG;
                        decimal GESAMTMTMP = M_B_GESAMT;


                        List<string> Spalten1 = new List<string>();
                        List<object> Werte1 = new List<object>();
                        List<object> Type1 = new List<object>();
                        List<string> keys = new List<string>();
                        Spalten1.Add("RECH_ID");
                        Werte1.Add(lon_ID_Rech);
                        Type1.Add(lon_ID_Rech);
                        keys.Add("RECH_ID");
                        Spalten1.Add("MKST");
                        Werte1.Add("0");
                        Type1.Add("0");
                        Spalten1.Add("MPAY");
                        Werte1.Add(mPAYTMP);
                        Type1.Add(mPAYTMP);
                        Spalten1.Add("FIX");
                        Werte1.Add(FIXTMP);
                        Type1.Add(FIXTMP);
                        Spalten1.Add("UST_FIX");
                        Werte1.Add(USTFIXTMP);
                        Type1.Add(USTFIXTMP);
                        Spalten1.Add("VAR");
                        Werte1.Add(VARTMP);
                        Type1.Add(VARTMP);
                        Spalten1.Add("UST_VAR");
                        Werte1.Add(USTVARTMP);
                        Type1.Add(USTVARTMP);
                        Spalten1.Add("FREMD");
                        Werte1.Add(FREMDTMP);
                        Type1.Add(FREMDTMP);
                        Spalten1.Add("UST_FREMD");
                        Werte1.Add(USTFREMDTMP);
                        Type1.Add(USTFREMDTMP);
                        Spalten1.Add("RABATT");
                        Werte1.Add(RABATTTMP);
                        Type1.Add(RABATTTMP);
                        Spalten1.Add("UST_RABATT");
                        Werte1.Add(USTRABATTTMP);
                        Type1.Add(USTRABATTTMP);
                        Spalten1.Add("GUTSCHRIFT");
                        Werte1.Add(GUTSCHRIFTTMP);
                        Type1.Add(GUTSCHRIFTTMP);
                        Spalten1.Add("UST_GUTSCHRIFT");
                        Werte1.Add(USTGUTSCHRTMP);
                        Type1.Add(USTGUTSCHRTMP);
                        Spalten1.Add("EIN");
                        Werte1.Add(EINTMP);
                        Type1.Add(EINTMP);
                        Spalten1.Add("UST_EIN");
                        Werte1.Add(USTEINTMP);
                        Type1.Add(USTEINTMP);
                        Spalten1.Add("NETTO");
                        Werte1.Add(NETTOTMP);
                        Type1.Add(NETTOTMP);
                        Spalten1.Add("USTPFL");
                        Werte1.Add(USTPFLTMP);
                        Type1.Add(USTPFLTMP);
                        Spalten1.Add("UST");
                        Werte1.Add(USTTMP);
                        Type1.Add(USTTMP);
                        Spalten1.Add("BRUTTO");
                        Werte1.Add(BRUTTOTMP);
                        Type1.Add(BRUTTOTMP);
                        Spalten1.Add("UEBERTRAG");
                        // The receipt row takes UEBERTRAG from the invoice total M_Rech_UEBERTRAG,
                        // not from M_B_UEBERTRAG.
                        Werte1.Add(M_Rech_UEBERTRAG);
                        Type1.Add(M_Rech_UEBERTRAG);
                        Spalten1.Add("GESAMT");
                        Werte1.Add(GESAMTMTMP);
                        Type1.Add(GESAMTMTMP);
                        M_B_GESAMT = GESAMTMTMP;
                        Spalten1.Add("WAEHRUNG");
                        Werte1.Add(m_waehrung);
                        Type1.Add(m_waehrung != null ? m_waehrung : "");




                        if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", Spalten1[0], (long)Werte1[0], "RECH_ID") < 0)
                        {
                            lon_ID_Rech_GEB = Comand.InsertDataGetNewId("RECH_JJJJ_GEBUEHREN", Spalten1, Type1, Werte1, "ID_RECH_JJJJ_GEB");
                        }
                        else
                        {
                	
                            Comand.UpdateData("RECH_JJJJ_GEBUEHREN", Spalten1, Type1, Werte1, "RECH_ID", lon_ID_Rech);
                        }
                    }
                    else
                    {

                        List<string> Spalten2 = new List<string>();
                        List<object> Werte2 = new List<object>();
                        List<object> Type2 = new List<object>();
                        List<string> keys = new List<string>();

                        Spalten2.Add("RECH_ID");
                        Werte2.Add(lon_ID_Rech);
                        Type2.Add(lon_ID_Rech);
                        keys.Add("RECH_ID");
                        Spalten2.Add("MKST");
                        Werte2.Add("0");
                        Type2.Add("0");
                        Spalten2.Add("MPAY");
                        Werte2.Add(M_Rech_MPAY);
                        Type2.Add(M_Rech_MPAY);
                        Spalten2.Add("FIX");
                        Werte2.Add(M_Rech_FIX);
                        Type2.Add(M_Rech_FIX);
                        Spalten2.Add("UST_FIX");
                        Werte2.Add(M_Rech_USTFIX);  Type2.Add(M_Rech_USTFIX);
                        Spalten2.Add("VAR");
                        Werte2.Add(M_Rech_VAR);
                        Type2.Add(M_Rech_VAR);
                        Spalten2.Add("UST_VAR");
                        Werte2.Add(M_Rech_USTVAR);
                        Type2.Add(M_Rech_USTVAR);
                        Spalten2.Add("FREMD");
                        Werte2.Add(M_Rech_FREMD);
                        Type2.Add(M_Rech_FREMD);
                        Spalten2.Add("UST_FREMD");
                        Werte2.Add(M_Rech_USTFREMD);
                        Type2.Add(M_Rech_USTFREMD);
                        Spalten2.Add("GUTSCHRIFT");
                        Werte2.Add(M_Rech_GUTSCHRIFT);
                        Type2.Add(M_Rech_GUTSCHRIFT);
                        Spalten2.Add("UST_GUTSCHRIFT");
                        Werte2.Add(M_Rech_USTGUTSCHR);
                        Type2.Add(M_Rech_USTGUTSCHR);
                        Spalten2.Add("RABATT");
                        Werte2.Add(M_Rech_RABATT);
                        Type2.Add(M_Rech_RABATT);
                        Spalten2.Add("UST_RABATT");
                        Werte2.Add(M_Rech_USTRABATT);
                        Type2.Add(M_Rech_USTRABATT);
                        Spalten2.Add("EIN");
                        Werte2.Add(M_Rech_EIN);
                        Type2.Add(M_Rech_EIN);
                        Spalten2.Add("UST_EIN");
                        Werte2.Add(M_Rech_USTEIN);
                        Type2.Add(M_Rech_USTEIN);
                        Spalten2.Add("NETTO");
                        Werte2.Add(M_Rech_NETTO);
                        Type2.Add(M_Rech_NETTO);
                        Spalten2.Add("UST");
                        // UST and BRUTTO are rounded to the configured decimal places with
                        // Math.Round's default midpoint-to-even rule, so 12.345 at two places
                        // becomes 12.34.
                        Werte2.Add(Math.Round(M_Rech_UST,(int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces,0)));
                        Type2.Add(M_Rech_UST);
                        Spalten2.Add("BRUTTO");
                        Werte2.Add(Math.Round(M_Rech_BRUTTO,(int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces,0)));
                        Type2.Add(M_Rech_BRUTTO);
                        Spalten2.Add("UEBERTRAG");
                        Werte2.Add(M_Rech_UEBERTRAG);
                        Type2.Add(M_Rech_UEBERTRAG);
                        Spalten2.Add("USTPFL");
                        Werte2.Add(M_Rech_USTPFL);
                        Type2.Add(M_Rech_USTPFL);
                        Spalten2.Add("GESAMT");
                        Werte2.Add(M_Rech_GESAMT);
                        Type2.Add(M_Rech_GESAMT);
                        Spalten2.Add("WAEHRUNG");
                        Werte2.Add(m_waehrung);
                        Type2.Add(m_waehrung != null ? m_waehrung : "");

                        // For an invoice a new GEBUEHREN row is inserted without a lookup.
                        lon_ID_Rech_GEB = Comand.InsertDataGetNewId("RECH_JJJJ_GEBUEHREN", Spalten2, Type2, Werte2, "ID_RECH_JJJJ_GEB");
                    }
                    List<string> Spalten3 = new List<string>();
                    List<object> Werte3 = new List<object>();
                    List<object> Type3 = new List<object>();
                    List<string> keys3 = new List<string>();

                    Spalten3.Add("RECH_ID");
                    Werte3.Add(lon_ID_Rech);
                    Type3.Add(lon_ID_Rech);
                    keys3.Add("RECH_ID");


                    // Optional header values become columns only when present, so an update leaves
                    // columns that have no value untouched.
                    if (!(m_kundennr.Equals(string.Empty)))
                    {
                        Spalten3.Add("KUNDENNR");
                        Werte3.Add(m_kundennr);
                        Type3.Add(m_kundennr != null ? m_kundennr : "");
                    }
                    if (m_vondate != null)
                    {
                        Spalten3.Add("VONDATE");
                        Werte3.Add(m_vondate.Value.ToShortDateString());
                        Type3.Add(m_vondate.Value.ToShortDateString() != null ? m_vondate.Value.ToShortDateString() : "");
                    }
                    if (m_bisdate != null)
                    {
                        Spalten3.Add("BISDAT");
                        Werte3.Add(m_bisdate.Value.ToShortDateString());
                        Type3.Add(m_bisdate.Value.ToShortDateString() != null ? m_bisdate.Value.ToShortDateString() : "");
                    }
                    if (!(m_hauptrfn.Equals(string.Empty)))
                    {
                        Spalten3.Add("HAUPTRFN");
                        Werte3.Add(m_hauptrfn);
                        Type3.Add((m_hauptrfn != null ? m_hauptrfn : ""));
                    }
                    if (m_faellig != null)
                    {
                        Spalten3.Add("FAELLIG");
                        Werte3.Add(m_faellig.Value.ToShortDateString());
                        Type3.Add(m_faellig.Value.ToShortDateString() != null ? m_faellig.Value.ToShortDateString() : "");
                    }

                    Spalten3.Add("ZAHLART");
                    Werte3.Add(m_zahlart);
                    Type3.Add(m_zahlart != null ? m_zahlart : "");


                    // Address IDs are linked only when positive, so a zero ID (reset by S_UNT) is
                    // never written.
                    if (lon_Adress_IV_ID > 0)
                    {
                        Spalten3.Add("ADRESSE_ID"); Werte3.Add(lon_Adress_IV_ID);
                        Type3.Add(lon_Adress_IV_ID);
                    }
                    if (lon_Adress_BY_ID > 0)
                    {
                        Spalten3.Add("VERTRAGSPARTNER_ID"); Werte3.Add(lon_Adress_BY_ID);
                        Type3.Add(lon_Adress_BY_ID);
                    }

                    // Inserts RECH_JJJJ_DATEN when no row exists for the ID and updates it
                    // otherwise. In both paths lon_ID_Rech ends as the stored RECH_ID.
                    if (Comand.getIDbyID("RECH_JJJJ_DATEN", keys3.ToArray(), (long)Werte3.ToArray()[0], Werte3.ToArray(), "RECH_ID", keys3.ToArray()) < 0)
                    {
                        lon_ID_Rech = Comand.InsertDataGetNewId("RECH_JJJJ_DATEN", Spalten3, Type3, Werte3, "RECH_ID", keys3.ToArray());
                    }
                    else
                    {
                        Comand.UpdateData("RECH_JJJJ_DATEN", Spalten3.ToArray(), Type3.ToArray(), Werte3.ToArray(), "RECH_ID", lon_ID_Rech, "RECH_ID", keys3.ToArray());
                        lon_ID_Rech = (long)Werte3.ToArray()[0];
                    }
                

                    bool bKST=false;

                    List<string> strSpalten4 = new List<string>();
                    List<object> objWerte4 = new List<object>();
                    List<object> objType4 = new List<object>();
                    List<string> strKeySpalten4 = new List<string>();


                    // Configuration flags decide which master fields are linked: the cost centre
                    // from m_KST, or from m_feld3 under the Stammfeld2 option when KST_ID is not
                    // already set, and field 5 from m_feld5, or from m_feld4 in the same way.
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeldKST_MDV, 0))
                    {
                        bKST = true;
                        strSpalten4.Add("KST_ID");
                        objWerte4.Add(Stammdaten.setWerttoDB("STAM_KST", "VC_NAME", m_KST));
                        objType4.Add(0L);
                    }
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld2_MDV, 0) && !strSpalten4.Contains("KST_ID"))
                    {
                        bKST = true;
                        strSpalten4.Add("KST_ID");
                        objWerte4.Add(Stammdaten.setWerttoDB("STAM_KST", "VC_NAME", m_feld3));
                        objType4.Add(0L);
                    }
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld5_MDV, 0))
                    {
                        bKST = true;
                        strSpalten4.Add("STAM_FELD5_ID");
                        objWerte4.Add(Stammdaten.setWerttoDB("STAM_FELD5", "VC_NAME", m_feld5));
                        objType4.Add(0L);
                    }
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld2_MDV, 0) && !strSpalten4.Contains("STAM_FELD5_ID"))
                    {
                        bKST = true;
                        strSpalten4.Add("STAM_FELD5_ID");
                        objWerte4.Add(Stammdaten.setWerttoDB("STAM_FELD5", "VC_NAME", m_feld4));
                        objType4.Add(0L);
                    }
                    if (bKST)
                    {

                        // These are the lists kept by get_ID_Rech, which ran above in this call,
                        // so the STAM_JJJJ_ID placeholder is present for IndexOf.
                        List<string> rechSpaltenTMPL = strTempSpalten_letzteRechKennung;
                        List<object> rechWerteTMPL = objTempWerte_letzteRechKennung;
                        List<object> rechTypeTMPL = objTempType_letzteRechKennung;

                        long lonSTAM_JJJJ_ID;
                        strSpalten4.Add("STAM_JJJJ_ID");
                        objWerte4.Add(Stammdaten.setzeSTAM_JJJJ_KENNUNG(lon_ID_RFN, m_fkto, lon_ID_BKTO, null, sm_RechJahr, sm_RechMonat));
                        objType4.Add(0L);
                        strKeySpalten4.Add("STAM_JJJJ_ID");

                        lonSTAM_JJJJ_ID = -1;

                        lonSTAM_JJJJ_ID = Comand.getIDbyString("STAM_JJJJ_DATEN", strSpalten4.ToArray(), objWerte4.ToArray(), "STAM_JJJJ_ID", strKeySpalten4.ToArray());
                        if (lonSTAM_JJJJ_ID == -1)
                        {
                            // A new STAM_JJJJ_DATEN row stores its ID in the kept KENNUNG values;
                            // an existing row is updated and its ID is stored instead.
                            rechWerteTMPL[rechSpaltenTMPL.IndexOf("STAM_JJJJ_ID")] =
                                    Comand.InsertDataGetNewId("STAM_JJJJ_DATEN",
                                                        strSpalten4.ToArray(),
                                                        objType4.ToArray(),
                                                        objWerte4.ToArray(),
                                                        "STAM_JJJJ_ID",
                                                        strKeySpalten4.ToArray());
                            //Grund ist dass diese PK umbedingt angelegt wird da es keine Verknüpfung im Vendafondokument zwischen den Vertragsobjekten gibt!

                        }
                        else
                        {
                            Comand.UpdateData("STAM_JJJJ_DATEN",
                                                    strSpalten4.ToArray(),
                                                    objType4.ToArray(),
                                                    objWerte4.ToArray(),
                                                    "STAM_JJJJ_ID",
                                                    lonSTAM_JJJJ_ID,
                                                    "STAM_JJJJ_ID",
                                                    strKeySpalten4.ToArray());

                            rechWerteTMPL[rechSpaltenTMPL.IndexOf("STAM_JJJJ_ID")] = lonSTAM_JJJJ_ID;
                        }

                        // Writes the KENNUNG row again with the STAM_JJJJ_ID now filled and every
                        // other column as get_ID_Rech wrote it.
                        Comand.UpdateData("RECH_JJJJ_KENNUNG",
                                            rechSpaltenTMPL.ToArray(),
                                            rechTypeTMPL.ToArray(),
                                            rechWerteTMPL.ToArray(),
                                            "ID_RECH",
                                            lon_ID_Rech,
                                            "ID_RECH",
                                            strTempKeySpalten_letzteRechKennung.ToArray());

                    }
                }
            }

            be_erstre = false;
            be_schlussre = false;
            be_aenderung = false;
            leereSpeicher();

        }

        /// <summary>
        /// With bEnde false (summary TAX), writes the tax line or summary block into the ALLES and
        /// Deckblatt reports. With bEnde true (UNT), appends the closing blocks, closes both
        /// writers and finishes the Beleg files through schreibedieEnden.
        /// </summary>
        private void S_SCHREIBEN(bool bEnde)
        {
            if (bEnde)
            {
                if (konvertierungsWeg.bo_DetailrechnungAlles)
                    schreibedasENDE(fEDIAllesDatei, true);
                if (konvertierungsWeg.bo_DetailrechnungDeckblatt)
                    schreibedasENDE(fEDIDeckblattDatei, true);

                if (konvertierungsWeg.bo_DetailrechnungAlles && fEDIAllesDatei != null)
                {
                    fEDIAllesDatei.Flush();
                    fEDIAllesDatei.Close();
                    fEDIAllesDatei.Dispose();
                }
                if (konvertierungsWeg.bo_DetailrechnungDeckblatt && fEDIDeckblattDatei != null)
                {
                    fEDIDeckblattDatei.Flush();
                    fEDIDeckblattDatei.Close();
                    fEDIDeckblattDatei.Dispose();
                }
                fEDIAllesDatei = null;
                fEDIDeckblattDatei = null;
                // Beleg files are finished after the two main reports; each one listed for this
                // message gets its closing block.
                schreibedieEnden();
            }
            else
            {
                // The two writes rely on bSpeichern: while it is false the ALLES report gets the
                // tax line, and once it is set the Deckblatt report gets the summary block, which
                // clears the flag.
                schreibeDenSatz(fEDIAllesDatei, !bEnde);
                bSpeichern = true;
                schreibeDenSatz(fEDIDeckblattDatei, !bEnde);
            }
        }

        /// <summary>
        /// Closes the Beleg writer if one is open, then reopens every Beleg file of the message in
        /// append mode to add the closing block. It empties lsEDIBelege in every case.
        /// </summary>
        private void schreibedieEnden()
        {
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
                    // true opens the file for appending, so the item text already written stays
                    // and the closing block follows it.
                    fEDIBelegDatei = new StreamWriter(strBelegDatei, true);
                    schreibedasENDE(fEDIBelegDatei, false);
                    fEDIBelegDatei.Close();
                    fEDIBelegDatei.Dispose();
                    fEDIBelegDatei = null;
                }
            }
            lsEDIBelege.Clear();
        }

        /// <summary>
        /// Writes only when Beleg or ALLES output is enabled and the writer exists. With bEnde true
        /// it writes the summary block if bSpeichern is set, clearing it, and the tax line
        /// otherwise. With bEnde false it writes the receipt subtotal from M_BS_GESAMT_NETTO.
        /// </summary>
        private void schreibeDenSatz(StreamWriter sw_FileforRechnungsatz, bool bEnde)
        {
            if ((konvertierungsWeg.bo_DetailrechnungBeleg || konvertierungsWeg.bo_DetailrechnungAlles) && sw_FileforRechnungsatz != null)
            {
                if (bEnde)
                {
                    if (bSpeichern)
                    {
                        bSpeichern = false;
                        sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");
                        // "C" formats with the currency pattern of the current culture before
                        // WaehrungsString lays the amount out.
                        sw_FileforRechnungsatz.WriteLine("                                                  Summe der Positionsbeträge:                   " + WaehrungsString(M_Rech_USTPFL.ToString("C"), 10, " ") + " " + m_waehrung);
                        sw_FileforRechnungsatz.WriteLine("                                                  Umsatzsteuer:                                 " + WaehrungsString(M_Rech_UST.ToString("C"), 10, " ") + " " + m_waehrung);
                        sw_FileforRechnungsatz.WriteLine("                                                  Brutto:                                       " + WaehrungsString(M_Rech_BRUTTO.ToString("C"), 10, " ") + " " + m_waehrung);
                        if (m_sonst != 0.00M)
                            sw_FileforRechnungsatz.WriteLine("                                                  Andere T-Mobile Leistungen (brutto):          " + WaehrungsString(m_sonst.ToString("C"), 10, " ") + " " + m_waehrung);
                        if (M_Rech_MPAY != 0.00M)
                            sw_FileforRechnungsatz.WriteLine("                                                  3rd Party Anbieter (brutto):                  " + WaehrungsString(M_Rech_MPAY.ToString("C"), 10, " ") + " " + m_waehrung);
                        if (M_Rech_UEBERTRAG != 0.00M)
                            sw_FileforRechnungsatz.WriteLine("                                                  Übertrag Vormonat:                            " + WaehrungsString(M_Rech_UEBERTRAG.ToString("C"), 10, " ") + " " + m_waehrung);
                        sw_FileforRechnungsatz.WriteLine("                                                                                              ================");
                        if (m_last != 0.00M)
                            sw_FileforRechnungsatz.WriteLine("                                                  Lastschriftbetrag:                            " + WaehrungsString(m_last.ToString("C"), 10, " ") + " " + m_waehrung);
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
                    sw_FileforRechnungsatz.WriteLine("                                                  Summe der Positionsbeträge:                   " + WaehrungsString(M_BS_GESAMT_NETTO.ToString("C"), 10, " ") + " " + m_waehrung);
                }
            }
        }

        /// <summary>
        /// Closing block of a report. With bEnde true the tax line comes first and the INV text
        /// follows the free texts. With bEnde false, used for Beleg files, the INV text precedes
        /// the free texts.
        /// </summary>
        private void schreibedasENDE(StreamWriter sw_FileforRechnungsatz, bool bEnde)
        {
            if ((konvertierungsWeg.bo_DetailrechnungAlles || konvertierungsWeg.bo_DetailrechnungBeleg || konvertierungsWeg.bo_DetailrechnungDeckblatt) && sw_FileforRechnungsatz != null)
            {
                if (bEnde)
                {
                    sw_FileforRechnungsatz.WriteLine("   Enthaltene Umsatzsteuer  " + WaehrungsString(deUmsatzsteuersatzD.ToString("C"), 7, " ") + " %  aus     " + WaehrungsString(M_Rech_USTPFL.ToString("C"), 10, " ") + " " + m_waehrung + ":     " + WaehrungsString(M_Rech_UST.ToString("C"), 10, " ") + " " + m_waehrung);
                    sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");
                    schreibeDieFreitexte(sw_FileforRechnungsatz);
                    sw_FileforRechnungsatz.WriteLine(sH_FTX);
                    sw_FileforRechnungsatz.WriteLine("______________________________________________________________________________________________________________");
                }
                else
                {
                    sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");
                    sw_FileforRechnungsatz.WriteLine(sH_FTX);
                    schreibeDieFreitexte(sw_FileforRechnungsatz);
                    sw_FileforRechnungsatz.WriteLine("______________________________________________________________________________________________________________");
                }
            }
        }

        /// <summary>
        /// Prints each collected head free text that is not empty, each under its own heading.
        /// </summary>
        private void schreibeDieFreitexte(StreamWriter sw_FileforRechnungsatz)
        {
            if (!sH_FTX_AAI.Equals(string.Empty))
            {
                sw_FileforRechnungsatz.WriteLine("Allgemeine Informationen zur Rechnung");
                sw_FileforRechnungsatz.WriteLine(sH_FTX_AAI);
            }
            if (!sH_FTX_AAB.Equals(string.Empty))
            {
                sw_FileforRechnungsatz.WriteLine("Informationen zur Preisgestaltung");
                sw_FileforRechnungsatz.WriteLine(sH_FTX_AAB);
            }
            if (!sH_FTX_AFU.Equals(string.Empty))
            {
                sw_FileforRechnungsatz.WriteLine("Informationen zum Vodafone Kreditinstitut (allg.)");
                sw_FileforRechnungsatz.WriteLine(sH_FTX_AFU);
            }
            if (!sH_FTX_AGM.Equals(string.Empty))
            {
                sw_FileforRechnungsatz.WriteLine("Informationen zum Grund des MwSt-Freibetrags ");
                sw_FileforRechnungsatz.WriteLine(sH_FTX_AGM);
            }
        }

        /// <summary>
        /// Resets the invoice and receipt memory for the next message or receipt. It leaves the
        /// accounts, addresses, FTX texts and the M_BS_ running sums untouched; leereBelegSummen
        /// and S_UNT handle those.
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

        /// <summary>
        /// Stores the finished item as an EPOS row plus its EPOS_TEXT lines and adds its total to
        /// the invoice and receipt buckets chosen by ie_ggruppe. In every case it then clears the
        /// item fields for the next LIN.
        /// </summary>
        private void EPOS_SPEICHERN()
        {
            if (bool_CountRecordsAfertECO)
            {
                this.lon_TooManyRecordsInEinzelposition++;
            }
            else
            {
                List<string> strSpalten = new List<string>();
                List<object> objWerte = new List<object>();
                List<object> objType = new List<object>();

                strSpalten.Add("RECH_ID");
                // The first item of a message has no invoice ID yet, so one is obtained here with
                // the type from bBeleg.
                if (lon_ID_Rech == 0)
                {
                    if (bBeleg)
                        lon_ID_Rech = get_ID_Rech("B");
                    else
                        lon_ID_Rech = get_ID_Rech("R");
                }
                objWerte.Add(lon_ID_Rech);
                objType.Add(lon_ID_Rech);

                strSpalten.Add("FKTO");
                objWerte.Add(m_fkto);
                objType.Add("");

                strSpalten.Add("BKTO_ID");
                if (lon_ID_BKTO != null)
                    objWerte.Add(lon_ID_BKTO.Value);
                else
                    objWerte.Add(DBNull.Value);
                objType.Add(0L);

                strSpalten.Add("KUNDENNR");
                if (!m_bkto.Equals(string.Empty))
                    objWerte.Add(m_bkto);
                else
                    objWerte.Add(DBNull.Value);
                objType.Add("");

                // Optional columns are added when they have a value. In DataSet mode they are
                // always added, so every collected row carries the same columns.
                if (!e_fg_nr.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    strSpalten.Add("ARTIKELNR");
                    objWerte.Add(e_fg_nr);
                    objType.Add(e_fg_nr != null ? e_fg_nr : string.Empty);
                }

                strSpalten.Add("VERBINDUNG");
                objWerte.Add(e_verbindung);
                objType.Add(e_verbindung);

                strSpalten.Add("MENGE");
                objWerte.Add(e_menge);
                objType.Add(e_menge);

                if (!e_text.Equals(string.Empty))
                {
                    strSpalten.Add("TEXT");
                    objWerte.Add(e_text);
                    objType.Add(e_text != null ? e_text : string.Empty);
                }

                strSpalten.Add("EPREIS");
                objWerte.Add(e_epreis);
                objType.Add(e_epreis);

                strSpalten.Add("GPREIS");
                objWerte.Add(e_gpreis);
                objType.Add(e_gpreis);

                strSpalten.Add("UST");
                objWerte.Add(deUmsatzsteuersatzD);
                objType.Add(deUmsatzsteuersatzD);

                // The tax share uses the item rate: a total of 10.00 at 19 percent gives 1.90. A
                // zero rate adds no tax to any bucket.
                decimal deUstAnteil = e_gpreis * deUmsatzsteuersatzD / 100;

                // Groups 140 and 240 go to FIX; 131, 150, 231 and 250 to VAR; 0 to FREMD; 195 and
                // 295 to RABATT; 180 and 280 to GUTSCHRIFT; 192, 292, 193 and 293 to MPAY. Every
                // other value, including null, goes to EIN.
                if (ie_ggruppe == 140 || ie_ggruppe == 240)
                {
                    M_Rech_FIX += e_gpreis;
                    M_B_FIX += e_gpreis;
                    if (deUmsatzsteuersatzD != 0)
                    {
                        M_Rech_USTFIX += deUstAnteil;
                        M_B_USTFIX += deUstAnteil;
                    }
                }
                else if (ie_ggruppe == 131 || ie_ggruppe == 150 || ie_ggruppe == 231 || ie_ggruppe == 250)
                {
                    M_Rech_VAR += e_gpreis;
                    M_B_VAR += e_gpreis;
                    if (deUmsatzsteuersatzD != 0)
                    {
                        M_Rech_USTVAR += deUstAnteil;
                        M_B_USTVAR += deUstAnteil;
                    }
                }
                else if (ie_ggruppe == 0)
                {
                    M_Rech_FREMD += e_gpreis;
                    M_B_FREMD += e_gpreis;
                    if (deUmsatzsteuersatzD != 0)
                    {
                        M_Rech_USTFREMD += deUstAnteil;
                        M_B_USTFREMD += deUstAnteil;
                    }
                }
                else if (ie_ggruppe == 195 || ie_ggruppe == 295)
                {
                    M_Rech_RABATT += e_gpreis;
                    M_B_RABATT += e_gpreis;
                    if (deUmsatzsteuersatzD != 0)
                    {
                        M_Rech_USTRABATT += deUstAnteil;
                        M_B_USTRABATT += deUstAnteil;
                    }
                }
                else if (ie_ggruppe == 180 || ie_ggruppe == 280)
                {
                    M_Rech_GUTSCHRIFT += e_gpreis;
                    M_B_GUTSCHRIFT += e_gpreis;
                    if (deUmsatzsteuersatzD != 0)
                    {
                        M_Rech_USTGUTSCHR += deUstAnteil;
                        M_B_USTGUTSCHR += deUstAnteil;
                    }
                }
                else if (ie_ggruppe == 192 || ie_ggruppe == 292 || ie_ggruppe == 193 || ie_ggruppe == 293)
                {
                    // MPAY amounts are added without a tax share.
                    M_Rech_MPAY += e_gpreis;
                    M_B_MPAY += e_gpreis;
                }
                else
                {
                    M_Rech_EIN += e_gpreis;
                    M_B_EIN += e_gpreis;
                    if (deUmsatzsteuersatzD != 0)
                    {
                        M_Rech_USTEIN += deUstAnteil;
                        M_B_USTEIN += deUstAnteil;
                    }
                }
                M_B_UST = 0.00M;

                if (e_vondate != null || !Comand.bo_SchreibeZuDB)
                {
                    strSpalten.Add("VONDATUM");
                    objWerte.Add(e_vondate != null ? e_vondate.Value.ToShortDateString() : null);
                    objType.Add(e_vondate != null ? e_vondate.Value.ToShortDateString() : string.Empty);
                }
                if (e_bisdate != null || !Comand.bo_SchreibeZuDB)
                {
                    strSpalten.Add("BISDATUM");
                    objWerte.Add(e_bisdate != null ? e_bisdate.Value.ToShortDateString() : null);
                    objType.Add(e_bisdate != null ? e_bisdate.Value.ToShortDateString() : string.Empty);
                }

                // The product family ID comes from EPOS_CTPF, keyed by the family text and the
                // sender code.
                if (!e_pf.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    List<string> strSpaltenPF = new List<string>();
                    List<object> objWertePF = new List<object>();
                    List<object> objTypePF = new List<object>();
                    List<string> strKeySpaltenPF = new List<string>();

                    strSpaltenPF.Add("CH_PRODFAM_IDS");
                    objWertePF.Add(e_pf);
                    objTypePF.Add(e_pf != null ? e_pf : "");
                    strKeySpaltenPF.Add("CH_PRODFAM_IDS");

                    strSpaltenPF.Add("CH_RFN");
                    objWertePF.Add(m_rfn);
                    objTypePF.Add(m_rfn != null ? m_rfn : "");
                    strKeySpaltenPF.Add("CH_RFN");

                    long lonID_PF = Comand.UpdateDataGetId("EPOS_CTPF", strSpaltenPF, objTypePF, objWertePF, "ID_EPOS_CTPF", strKeySpaltenPF.ToArray());
                    if (lonID_PF >= 0 || !Comand.bo_SchreibeZuDB)
                    {
                        strSpalten.Add("CH_PRODFAM_ID");
                        objWerte.Add(lonID_PF);
                        objType.Add(lonID_PF);
                    }
                }

                // The charge-group ID comes from EPOS_CTGGRUPPE, keyed by the group and the sender
                // code; the numeric group takes precedence over the text group.
                if (ie_ggruppe != null || se_ggruppe != null)
                {
                    List<string> strSpaltenGG = new List<string>();
                    List<object> objWerteGG = new List<object>();
                    List<object> objTypeGG = new List<object>();
                    List<string> strKeySpaltenGG = new List<string>();

                    if (ie_ggruppe != null)
                    {
                        strSpaltenGG.Add("CH_GEBGRUPPE_IDS");
                        // "{00}" is format item 0 without padding, so group 5 becomes "5", not
                        // "05".
                        objWerteGG.Add(string.Format("{00}", ie_ggruppe));
                        objTypeGG.Add(ie_ggruppe ?? 0);
                        strKeySpaltenGG.Add("CH_GEBGRUPPE_IDS");
                    }
                    else if (se_ggruppe != null)
                    {
                        // A text group longer than 8 characters is stored truncated to 8 with the
                        // full text in VC_NAME, and only CH_RFN is used as key. A shorter one is
                        // itself a key. Exactly 8 characters adds neither column.
                        if (se_ggruppe.Length > 8)
                        {
                            strSpaltenGG.Add("CH_GEBGRUPPE_IDS");
                            objWerteGG.Add(se_ggruppe.Substring(0, 8));
                            objTypeGG.Add(se_ggruppe.Substring(0, 8));
                            strSpaltenGG.Add("VC_NAME");
                            objWerteGG.Add(se_ggruppe);
                            objTypeGG.Add(ie_ggruppe ?? 0);
                        }
                        else if (se_ggruppe.Length < 8)
                        {
                            strSpaltenGG.Add("CH_GEBGRUPPE_IDS");
                            objWerteGG.Add(se_ggruppe);
                            objTypeGG.Add(se_ggruppe);
                            strKeySpaltenGG.Add("CH_GEBGRUPPE_IDS");
                        }
                    }

                    strSpaltenGG.Add("CH_RFN");
                    objWerteGG.Add(m_rfn);
                    objTypeGG.Add(m_rfn != null ? m_rfn : string.Empty);
                    strKeySpaltenGG.Add("CH_RFN");

                    long lonID_GG = Comand.UpdateDataGetId("EPOS_CTGGRUPPE", strSpaltenGG, objTypeGG, objWerteGG, "ID_EPOS_GEBGRUPPE", strKeySpaltenGG.ToArray());
                    if (lonID_GG >= 0)
                    {
                        strSpalten.Add("CH_GEBGRUPPE_ID");
                        objWerte.Add(lonID_GG);
                        objType.Add(lonID_GG);
                    }
                }

                if (m_datum != null || !Comand.bo_SchreibeZuDB)
                {
                    strSpalten.Add("EXDATE");
                    objWerte.Add(m_datum.Value.ToShortDateString());
                    objType.Add(m_datum.Value.ToShortDateString() != null ? m_datum.Value.ToShortDateString() : string.Empty);
                }
                if (!m_waehrung.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    strSpalten.Add("WAEHRUNG");
                    objWerte.Add(m_waehrung);
                    objType.Add(m_waehrung != null ? m_waehrung : string.Empty);
                }
                if (!e_meinheit.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    strSpalten.Add("MEINHEIT");
                    objWerte.Add(e_meinheit);
                    objType.Add(e_meinheit != null ? e_meinheit : string.Empty);
                }
                // The item's phone number is used, or m_hauptrfn when the item has none; the
                // column is omitted when both are empty, except in DataSet mode.
                if (!(e_rufnummer.Equals(string.Empty) && m_hauptrfn.Equals(string.Empty)) || !Comand.bo_SchreibeZuDB)
                {
                    strSpalten.Add("RUFNUMMER");
                    if (!e_rufnummer.Equals(string.Empty))
                    {
                        objWerte.Add(e_rufnummer);
                        objType.Add(e_rufnummer != null ? e_rufnummer : string.Empty);
                    }
                    else
                    {
                        objWerte.Add(m_hauptrfn);
                        objType.Add(m_hauptrfn != null ? m_hauptrfn : string.Empty);
                    }
                }
                // The reference column is added only in DataSet mode and only when references were
                // collected.
                if (!e_referenz.Equals(string.Empty) && !Comand.bo_SchreibeZuDB)
                {
                    strSpalten.Add("REFERENZ");
                    objWerte.Add(e_referenz);
                    objType.Add(e_referenz != null ? e_referenz : string.Empty);
                }

                lon_ID_EPOS.Add(Comand.InsertDataGetNewId("EPOS", strSpalten, objType, objWerte, "ID_EPOS"));

                List<string> strSpaltenText = new List<string>();
                List<object> objWerteText = new List<object>();
                // Positions count only the non-empty texts: for the texts "a", "" and "b", "a"
                // gets position 0 and "b" position 1.
                long lonPosition = 0;
                foreach (string str in ls_ZusatzText)
                {
                    if (!str.Equals(string.Empty))
                    {
                        strSpaltenText.Add("EPOS_ID");
                        objWerteText.Add(lon_ID_EPOS[lon_ID_EPOS.Count - 1]);
                        strSpaltenText.Add("VC_TEXT");
                        objWerteText.Add(str);
                        strSpaltenText.Add("IN_POSITION");
                        objWerteText.Add(lonPosition);

                        lon_ID_EPOS_Text.Add(Comand.InsertDataGetNewId("EPOS_TEXT", strSpaltenText, objWerteText, "ID_EPOS_TEXT"));
                        lonPosition++;
                        strSpaltenText.Clear();
                        objWerteText.Clear();
                    }
                }
                bEpSpeichern = false;
            }

            // The item fields are cleared even when the ECO limit blocked storing. e_rufnummer,
            // ie_ggruppe and se_ggruppe are not cleared and carry into the next item.
            e_vondate = null;
            e_bisdate = null;
            e_fg_nr = string.Empty;
            e_verbindung = 0;
            e_menge = 0;
            e_text = string.Empty;
            e_epreis = 0.00M;
            e_gpreis = 0.00M;
            e_pf = string.Empty;
            ls_ZusatzText.Clear();
            e_meinheit = string.Empty;
            e_referenz = string.Empty;
        }

        /// <summary>
        /// Takes the summary amounts by MOA qualifier, times vorzeichen: 77 total, 79 and 340 net,
        /// 124 tax, 125 taxable base, 263 carry-over, 304 gross.
        /// </summary>
        private void S_MOA(List<string> sEdiZeile)
        {
            List<string> ls = explode(cES, sEdiZeile[1], cRI);
            decimal deBetrag = StringToDecimal(ls[1]);
            switch (ls[0])
            {
                case "77":
                    M_Rech_GESAMT = deBetrag * vorzeichen;
                    break;
                case "79":
                    M_Rech_NETTO = deBetrag * vorzeichen;
                    break;
                case "124":
                    // Tax and taxable base are taken only while still zero, so the first matching
                    // MOA of a message wins until leereSpeicher resets them.
                    if (M_Rech_UST == 0)
                        M_Rech_UST = deBetrag * vorzeichen;
                    break;
                case "125":
                    if (M_Rech_USTPFL == 0)
                        M_Rech_USTPFL = deBetrag * vorzeichen;
                    // Every 125 also sets NETTO to the taxable base, overriding a 79 or 340 that
                    // came before it.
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

        /// <summary>
        /// Takes unit, lower and upper bound from the first three parts of element 2; fewer parts
        /// throw.
        /// </summary>
        private void D_RNG(List<string> sEdiZeile)
        {
            List<string> ls = explode(cES, sEdiZeile[2], cRI);
            r_einh = ls[0];
            r_von = ls[1];
            r_bis = ls[2];
        }

        /// <summary>
        /// Keeps the percentage, which the next MOA 25 puts into the discount text.
        /// </summary>
        private void D_PCD(List<string> sEdiZeile)
        {
            List<string> ls = explode(cES, sEdiZeile[1], cRI);
            r_proz = ls[1];
        }

        private void D_COM(List<string> sEdiZeile)
        {
        }

        /// <summary>
        /// For party DP, element 2 becomes the cost centre and element 3 the field-5 value, which
        /// is also added as item text. For SU, elements 2 and 3 become item text lines. Other
        /// parties are ignored.
        /// </summary>
        private void D_NAD(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "DP":
                    if (sEdiZeile.Count >= 3)
                        m_KST = sEdiZeile[2];
                    if (sEdiZeile.Count >= 4)
                    {
                        m_feld5 = sEdiZeile[3];
                        ls_ZusatzText.Add(sEdiZeile[3]);
                    }
                    break;
                case "SU":
                    if (sEdiZeile.Count >= 3)
                        ls_ZusatzText.Add(sEdiZeile[2]);
                    if (sEdiZeile.Count >= 4)
                        ls_ZusatzText.Add(sEdiZeile[3]);
                    break;
            }
        }

        /// <summary>
        /// The rate is the last part of the last element, which keeps the handler independent of
        /// how many elements precede it.
        /// </summary>
        private void D_TAX(List<string> sEdiZeile)
        {
            List<string> ls = explode(cES, sEdiZeile[sEdiZeile.Count - 1], cRI);
            deUmsatzsteuersatzD = StringToDecimal(ls[ls.Count - 1]);
        }

        /// <summary>
        /// With bABBV or bTTDN the reference value builds m_fkto, replaced or appended according to
        /// iStufe. Otherwise it is appended to e_referenz with a trailing space, so "A1" and "B2"
        /// give "A1 B2 ".
        /// </summary>
        private void D_RFF(List<string> sEdiZeile)
        {
            List<string> ls = explode(cES, sEdiZeile[1], cRI);
            if (bABBV || bTTDN)
            {
                if (iStufe == 0)
                    m_fkto = ls[1];
                if (iStufe == 1)
                    m_fkto += ls[1];
            }
            else
            {
                e_referenz = e_referenz + ls[1] + " ";
            }
        }

        /// <summary>
        /// A price alone is enough to make both the receipt and the item pending.
        /// </summary>
        private void D_PRI(List<string> sEdiZeile)
        {
            List<string> ls = explode(cES, sEdiZeile[1], cRI);
            e_epreis = StringToDecimal(ls[1]);
            bSpeichern = true;
            bEpSpeichern = true;
        }

        /// <summary>
        /// Sets the item total by MOA qualifier: 66 plain, 203 and 204 also set the text charge
        /// group. Any MOA, including unknown qualifiers, marks the item pending.
        /// </summary>
        private void D_MOA(List<string> sEdiZeile)
        {
            List<string> ls = explode(cES, sEdiZeile[1], cRI);
            decimal deBetrag = StringToDecimal(ls[1]);
            switch (ls[0])
            {
                case "66":
                    e_gpreis = deBetrag * vorzeichen;
                    bSpeichern = true;
                    break;
                // Qualifier 25 adds a discount text line with the last PCD percent and sets the
                // total without applying vorzeichen.
                case "25":
                    ls_ZusatzText.Add(" Rabatt " + r_proz + " % aus " + deBetrag.ToString());
                    r_proz = "0";
                    e_gpreis = deBetrag;
                    break;
                case "203":
                    se_ggruppe = "TD";
                    e_gpreis = deBetrag * vorzeichen;
                    break;
                case "204":
                    se_ggruppe = "MP";
                    e_gpreis = deBetrag * vorzeichen;
                    bSpeichern = true;
                    break;
            }
            bEpSpeichern = true;
        }

        /// <summary>
        /// Each part of element 3 becomes a separate item text line.
        /// </summary>
        private void D_FTX(List<string> sEdiZeile)
        {
            List<string> ls = explode(cES, sEdiZeile[3], true, cRI);
            foreach (string str in ls)
            {
                ls_ZusatzText.Add(str);
            }
        }

        /// <summary>
        /// Reads an item date of the form yyyyMMdd from element 1 split at ":", ignores qualifier
        /// 48, and sets the item period and state flags by qualifier.
        /// </summary>
        private void D_DTM(List<string> sEdiZeile)
        {
            List<string> ls = explode(":", sEdiZeile[1]);
            if (ls[0].Equals("48"))
                return;

            // Each part falls back when it is missing or not numeric: year 1990, month 1 and day
            // 1, so a six-character value yields day 1.
            int Jahr = 2000;
            try
            {
                Jahr = int.Parse(ls[1].Substring(0, 4));
            }
            catch
            {
                Jahr = 1990;
            }
            int Monat = 1;
            try
            {
                Monat = int.Parse(ls[1].Substring(4, 2));
            }
            catch
            {
                Monat = 1;
            }
            int Tag = 1;
            try
            {
                Tag = int.Parse(ls[1].Substring(6, 2));
            }
            catch
            {
                Tag = 1;
            }
            // Numbers that parse but are out of range, such as month 13, are not caught here; the
            // DateTime constructor throws.
            DateTime dt = new DateTime(Jahr, Monat, Tag);

            // 7 and 194 set the start and 126 and 206 the end. 18 sets the start and marks first
            // invoice and change. 36 sets the end and marks final invoice and change. 91 sets the
            // end and marks final invoice only.
            switch (ls[0])
            {
                case "7":
                    e_vondate = dt;
                    break;
                case "18":
                    e_vondate = dt;
                    be_erstre = true;
                    be_aenderung = true;
                    break;
                case "36":
                    e_bisdate = dt;
                    be_schlussre = true;
                    be_aenderung = true;
                    break;
                case "91":
                    e_bisdate = dt;
                    be_schlussre = true;
                    break;
                case "126":
                    e_bisdate = dt;
                    break;
                case "194":
                    e_vondate = dt;
                    break;
                case "206":
                    e_bisdate = dt;
                    break;
            }
        }

        /// <summary>
        /// Qualifiers 141, 74 and 107 take a unit code from the last part. For example "107:12:2P"
        /// gives quantity 12 in KB, "74:3:CO" gives 3 calls in STK, and "141:5" gives 5 calls with
        /// an empty unit.
        /// </summary>
        private void D_QTY(List<string> sEdiZeile)
        {
            List<string> ls = explode(cES, sEdiZeile[1], cRI);
            switch (ls[0])
            {
                case "141":
                case "74":
                case "107":
                    switch (ls[ls.Count - 1])
                    {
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

            // With three or more parts, 74 sets the call count and every other qualifier the
            // quantity. With two parts, only 141 and 107 set the call count. Unparsable numbers
            // become 0.
            if (ls.Count >= 3)
            {
                if (ls[0].Equals("74"))
                {
                    try
                    {
                        e_verbindung = long.Parse(ls[1]);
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
                        e_menge = long.Parse(ls[1]);
                    }
                    catch
                    {
                        e_menge = 0;
                    }
                }
            }
            else if (ls[0].Equals("141") || ls[0].Equals("107"))
            {
                try
                {
                    e_verbindung = long.Parse(ls[1]);
                }
                catch
                {
                    e_verbindung = 0;
                }
            }
            bEpSpeichern = true;
        }

        /// <summary>
        /// Handles only IMD with element 1 "B". The parts of element 3 are either a charge group,
        /// when parts 1 and 2 are "161" and "91", or article number, description and extra text.
        /// </summary>
        private void D_IMD(List<string> sEdiZeile)
        {
            if (sEdiZeile[1].Equals("B"))
            {
                List<string> ls = explode(cES, sEdiZeile[3], true, cRI);
                // A single & evaluates both comparisons, so element 3 needs at least three parts
                // or indexing throws.
                if (ls[1].Equals("161") & ls[2].Equals("91"))
                {
                    try
                    {
                        ie_ggruppe = int.Parse(ls[0]);
                    }
                    catch (Exception ex)
                    {
                        // A group that is not an integer opens a blocking message box and keeps
                        // the previous group.
                        MessageBox.Show("Segment-Error D_IMD:" + ls[0] + Environment.NewLine + ex.Message);
                    }
                }
                else
                {
                    // A new description pushes an earlier non-empty description into the extra
                    // text, so two IMD segments on one item keep both texts.
                    e_fg_nr = ls[0];
                    if (ls.Count > 3)
                    {
                        if (!e_text.Equals(string.Empty))
                            ls_ZusatzText.Add(e_text);
                        e_text = ls[3];
                    }
                    if (ls.Count > 4)
                        ls_ZusatzText.Add(ls[4]);
                }
            }
        }

        private void D_LIN(List<string> sEdiZeile)
        {
        }

        /// <summary>
        /// Stores the pending receipt amount under the "B" KENNUNG ID. It adds the item to the
        /// invoice and receipt totals, updates the running M_BS_ sums, upserts GEBUEHREN and DATEN
        /// and, if configured, links master data.
        /// </summary>
        private void B_SPEICHERN()
        {
            // Once a month is over the ECO limit, the flag is set and the receipt is only counted,
            // which also makes later EPOS_SPEICHERN and R_SPEICHERN calls only count.
            if (!isRecordsInECOLimit(sm_RechJahr, sm_RechMonat))
            {
                bool_CountRecordsAfertECO = true;
                this.lon_TooManyRecordsInBeleg++;
                return;
            }

            if (bELSY && m_datum != null)
                m_rechendate = m_datum.Value.ToShortDateString().Substring(2, 4);

            // The Sammelrechnung setting is applied as in R_SPEICHERN: skip the receipt, or move
            // the total into the unit price and store a zero total.
            if (this.m_rfn.Equals("383") && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_MDV, 0) == enum_Konverter_Sammelrechnung.Nicht_Einlesen)
            {
                return;
            }
            else if (this.m_rfn.Equals("383") && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_MDV, 0) == enum_Konverter_Sammelrechnung.Nur_Einlesen)
            {
                e_epreis = e_gpreis;
                e_gpreis = 0.00M;
            }

            lon_ID_Rech = get_ID_Rech("B");

            enum_RECHSTATE e_Rechstaate = enum_RECHSTATE.NULL | enum_RECHSTATE.Beleg;
            if (be_erstre)
                e_Rechstaate = e_Rechstaate | enum_RECHSTATE.Erstrechnung;
            if (be_aenderung)
                e_Rechstaate = e_Rechstaate | enum_RECHSTATE.Aenderung;
            if (be_schlussre)
                e_Rechstaate = e_Rechstaate | enum_RECHSTATE.Schlussrechnung;
            if (this.m_rfn.Equals("383"))
                e_Rechstaate = e_Rechstaate | enum_RECHSTATE.Sammel;

            string[] Spalten = new string[] { "RECH_ID", "IN_RECHTYP" };
            object[] Werte = new object[] { lon_ID_Rech, (long)e_Rechstaate };
            object[] Type = new object[] { lon_ID_Rech, (long)e_Rechstaate };
            Comand.UpdateData("RECH_JJJJ_TYP", Spalten, Type, Werte, "RECH_ID", lon_ID_Rech);

            int iStellen = (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0);
            // The share is computed with the item rate D, while the tests below check the header
            // rate H before adding it.
            decimal deUstAnteil = e_gpreis * deUmsatzsteuersatzD / 100;

            decimal
                dMPAY = M_Rech_MPAY,
                dFIX = 0.00M, dVAR = 0.00M, dEIN = 0.00M, dFREMD = 0.00M, dRABATT = 0.00M, dGUTSCHRIFT = 0.00M,
                dUSTFIX = 0.00M, dUSTVAR = 0.00M, dUSTEIN = 0.00M, dUSTFREMD = 0.00M, dUSTRABATT = 0.00M, dUSTGUTSCHR = 0.00M;

            // This method uses its own group codes: 1 FIX, 2 VAR, 0 FREMD, 9 RABATT or GUTSCHRIFT,
            // 88 zeroes the total, and every other value goes to EIN.
            if (ie_ggruppe == 1)
            {
                M_Rech_FIX += e_gpreis;
                M_B_FIX = e_gpreis;
                dFIX = Math.Round(e_gpreis, iStellen);
                if (deUmsatzsteuersatzH != 0)
                {
                    M_Rech_USTFIX += deUstAnteil;
                    M_B_USTFIX = deUstAnteil;
                    dUSTFIX = Math.Round(deUstAnteil, iStellen);
                }
            }
            else if (ie_ggruppe == 2)
            {
                M_Rech_VAR += e_gpreis;
                M_B_VAR = e_gpreis;
                dVAR = Math.Round(e_gpreis, iStellen);
                if (deUmsatzsteuersatzH != 0)
                {
                    M_Rech_USTVAR += deUstAnteil;
                    M_B_USTVAR = deUstAnteil;
                    dUSTVAR = Math.Round(deUstAnteil, iStellen);
                }
            }
            else if (ie_ggruppe == 0)
            {
                M_Rech_FREMD += e_gpreis;
                M_B_FREMD = e_gpreis;
                dFREMD = Math.Round(e_gpreis, iStellen);
                if (deUmsatzsteuersatzH != 0)
                {
                    M_Rech_USTFREMD += deUstAnteil;
                    M_B_USTFREMD = deUstAnteil;
                    dUSTFREMD = Math.Round(deUstAnteil, iStellen);
                }
            }
            else if (ie_ggruppe == 9)
            {
                // Group 9 counts as a discount when the subscriber account starts with the billing
                // account and as a credit otherwise. An empty m_bkto always matches, because every
                // string starts with the empty string.
                if (m_fkto.StartsWith(m_bkto))
                {
                    M_Rech_RABATT += e_gpreis;
                    M_B_RABATT = e_gpreis;
                    dRABATT = Math.Round(e_gpreis, iStellen);
                    if (deUmsatzsteuersatzH != 0)
                    {
                        M_Rech_USTRABATT += deUstAnteil;
                        M_B_USTRABATT = deUstAnteil;
                        dUSTRABATT = Math.Round(deUstAnteil, iStellen);
                    }
                }
                else
                {
                    M_Rech_GUTSCHRIFT += e_gpreis;
                    M_B_GUTSCHRIFT = e_gpreis;
                    dGUTSCHRIFT = Math.Round(e_gpreis, iStellen);
                    if (deUmsatzsteuersatzH != 0)
                    {
                        M_Rech_USTGUTSCHR += deUstAnteil;
                        M_B_USTGUTSCHR = deUstAnteil;
                        dUSTGUTSCHR = Math.Round(deUstAnteil, iStellen);
                    }
                }
            }
            else if (ie_ggruppe == 88)
            {
                e_gpreis = 0.00M;
            }
            else
            {
                M_Rech_EIN += e_gpreis;
                dEIN = Math.Round(e_gpreis, iStellen);
                if (deUmsatzsteuersatzH != 0)
                {
                    M_Rech_USTEIN += deUstAnteil;
                    M_B_USTEIN = deUstAnteil;
                    dUSTEIN = Math.Round(deUstAnteil, iStellen);
                }
            }

            // Receipt net is the item total. Tax is added only for a non-zero item rate, so 10.00
            // at 19 gives UST 1.90, BRUTTO 11.90 and GESAMT 11.90 plus the invoice MPAY.
            M_B_NETTO = e_gpreis;
            decimal dNETTO = e_gpreis, dUSTPFL = 0.00M, dUST = 0.00M;
            M_B_UST = 0.00M;
            if (deUmsatzsteuersatzD != 0)
            {
                M_B_USTPFL = e_gpreis;
                dUSTPFL = M_B_USTPFL;
                dUST = e_gpreis * deUmsatzsteuersatzD / 100;
                M_B_UST = dUST;
            }
            decimal dBRUTTO = M_B_NETTO + M_B_UST;
            decimal dGESAMT = dBRUTTO + dMPAY;
            M_WAEHRUNG = m_waehrung;

            List<string> Spalten1 = new List<string>();
            List<object> Werte1 = new List<object>();
            List<object> Type1 = new List<object>();
            List<string> keys1 = new List<string>();
            Spalten1.Add("RECH_ID");
            Werte1.Add(lon_ID_Rech);
            Type1.Add(lon_ID_Rech);
            keys1.Add("RECH_ID");

            // With no GEBUEHREN row yet for this ID, this is the first item of the receipt, so the
            // running sums start from zero.
            if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", Spalten1.ToArray(), lon_ID_Rech, Werte1.ToArray(), "RECH_ID", keys1.ToArray()) == -1)
                leereBelegSummen();

            // The sums accumulate across items of the same receipt ID: items of 10 and 5 lead to a
            // stored NETTO of 15 after the second item.
            M_BS_MPAY += dMPAY;
            M_BS_FIX += dFIX;
            M_BS_VAR += dVAR;
            M_BS_EIN += dEIN;
            M_BS_FREMD += dFREMD;
            M_BS_RABATT += dRABATT;
            M_BS_GUTSCHRIFT += dGUTSCHRIFT;
            M_BS_NETTO += dNETTO;
            M_BS_USTPFL += dUSTPFL;
            M_BS_USTFIX += dUSTFIX;
            M_BS_USTVAR += dUSTVAR;
            M_BS_USTEIN += dUSTEIN;
            M_BS_USTFREMD += dUSTFREMD;
            M_BS_USTRABATT += dUSTRABATT;
            M_BS_USTGUTSCHR += dUSTGUTSCHR;
            M_BS_UST += dUST;
            M_BS_BRUTTO += dBRUTTO;
            M_BS_GESAMT += dGESAMT;
            M_BS_GESAMT_NETTO += dNETTO;

            // Amounts are rounded to the configured places before writing, while the tax parts and
            // the totals are written unrounded.
            dMPAY = Math.Round(M_BS_MPAY, iStellen);
            dFIX = Math.Round(M_BS_FIX, iStellen);
            dVAR = Math.Round(M_BS_VAR, iStellen);
            dEIN = Math.Round(M_BS_EIN, iStellen);
            dFREMD = Math.Round(M_BS_FREMD, iStellen);
            dRABATT = Math.Round(M_BS_RABATT, iStellen);
            dGUTSCHRIFT = Math.Round(M_BS_GUTSCHRIFT, iStellen);
            dNETTO = Math.Round(M_BS_NETTO, iStellen);
            dUSTPFL = Math.Round(M_BS_USTPFL, iStellen);
            dUSTFIX = M_BS_USTFIX;
            dUSTVAR = M_BS_USTVAR;
            dUSTEIN = M_BS_USTEIN;
            dUSTFREMD = M_BS_USTFREMD;
            dUSTRABATT = M_BS_USTRABATT;
            dUSTGUTSCHR = M_BS_USTGUTSCHR;
            dUST = M_BS_UST;
            dBRUTTO = M_BS_BRUTTO;
            dGESAMT = M_BS_GESAMT;

            Spalten1.Add("MKST");
            Werte1.Add("0");
            Type1.Add("0");
            Spalten1.Add("MPAY");
            Werte1.Add(dMPAY);
            Type1.Add(dMPAY);
            Spalten1.Add("FIX");
            Werte1.Add(dFIX);
            Type1.Add(dFIX);
            Spalten1.Add("UST_FIX");
            Werte1.Add(dUSTFIX);
            Type1.Add(dUSTFIX);
            Spalten1.Add("VAR");
            Werte1.Add(dVAR);
            Type1.Add(dVAR);
            Spalten1.Add("UST_VAR");
            Werte1.Add(dUSTVAR);
            Type1.Add(dUSTVAR);
            Spalten1.Add("FREMD");
            Werte1.Add(dFREMD);
            Type1.Add(dFREMD);
            Spalten1.Add("UST_FREMD");
            Werte1.Add(dUSTFREMD);
            Type1.Add(dUSTFREMD);
            Spalten1.Add("RABATT");
            Werte1.Add(dRABATT);
            Type1.Add(dRABATT);
            Spalten1.Add("UST_RABATT");
            Werte1.Add(dUSTRABATT);
            Type1.Add(dUSTRABATT);
            Spalten1.Add("GUTSCHRIFT");
            Werte1.Add(dGUTSCHRIFT);
            Type1.Add(dGUTSCHRIFT);
            Spalten1.Add("UST_GUTSCHRIFT");
            Werte1.Add(dUSTGUTSCHR);
            Type1.Add(dUSTGUTSCHR);
            Spalten1.Add("EIN");
            Werte1.Add(dEIN);
            Type1.Add(dEIN);
            Spalten1.Add("UST_EIN");
            Werte1.Add(dUSTEIN);
            Type1.Add(dUSTEIN);
            Spalten1.Add("NETTO");
            Werte1.Add(dNETTO);
            Type1.Add(dNETTO);
            Spalten1.Add("USTPFL");
            Werte1.Add(dUSTPFL);
            Type1.Add(dUSTPFL);
            Spalten1.Add("UST");
            Werte1.Add(dUST);
            Type1.Add(dUST);
            Spalten1.Add("BRUTTO");
            Werte1.Add(dBRUTTO);
            Type1.Add(dBRUTTO);
            Spalten1.Add("UEBERTRAG");
            Werte1.Add(M_Rech_UEBERTRAG);
            Type1.Add(M_Rech_UEBERTRAG);
            Spalten1.Add("GESAMT");
            Werte1.Add(dGESAMT);
            Type1.Add(dGESAMT);
            M_B_GESAMT = dGESAMT;
            Spalten1.Add("WAEHRUNG");
            Werte1.Add(m_waehrung);
            Type1.Add(m_waehrung != null ? m_waehrung : string.Empty);

            // GEBUEHREN is inserted for the first item and updated for each later one.
            if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", keys1.ToArray(), (long)Werte1[0], Werte1.ToArray(), "RECH_ID", keys1.ToArray()) < 0)
            {
                lon_ID_Rech_GEB = Comand.InsertDataGetNewId("RECH_JJJJ_GEBUEHREN", Spalten1, Type1, Werte1, "ID_RECH_JJJJ_GEB", keys1.ToArray());
            }
            else
            {
                Comand.UpdateData("RECH_JJJJ_GEBUEHREN", Spalten1.ToArray(), Type1.ToArray(), Werte1.ToArray(), "RECH_ID", lon_ID_Rech, "ID_RECH_JJJJ_GEB", keys1.ToArray());
            }

            List<string> Spalten3 = new List<string>();
            List<object> Werte3 = new List<object>();
            List<object> Type3 = new List<object>();
            List<string> keys3 = new List<string>();

            Spalten3.Add("RECH_ID");
            Werte3.Add(lon_ID_Rech);
            Type3.Add((decimal)lon_ID_Rech);
            keys3.Add("RECH_ID");

            if (!m_kundennr.Equals(string.Empty))
            {
                Spalten3.Add("KUNDENNR");
                Werte3.Add(m_kundennr);
                Type3.Add(m_kundennr != null ? m_kundennr : string.Empty);
            }
            if (m_vondate != null)
            {
                Spalten3.Add("VONDATE");
                Werte3.Add(m_vondate.Value.ToShortDateString());
                Type3.Add(m_vondate.Value.ToShortDateString() != null ? m_vondate.Value.ToShortDateString() : string.Empty);
            }
            if (m_bisdate != null)
            {
                Spalten3.Add("BISDAT");
                Werte3.Add(m_bisdate.Value.ToShortDateString());
                Type3.Add(m_bisdate.Value.ToShortDateString() != null ? m_bisdate.Value.ToShortDateString() : string.Empty);
            }
            if (!m_hauptrfn.Equals(string.Empty))
            {
                Spalten3.Add("HAUPTRFN");
                Werte3.Add(m_hauptrfn);
                Type3.Add(m_hauptrfn != null ? m_hauptrfn : string.Empty);
            }
            if (m_faellig != null)
            {
                Spalten3.Add("FAELLIG");
                Werte3.Add(m_faellig.Value.ToShortDateString());
                Type3.Add(m_faellig.Value.ToShortDateString() != null ? m_faellig.Value.ToShortDateString() : string.Empty);
            }
            if (!m_zahlart.Equals(string.Empty))
            {
                Spalten3.Add("ZAHLART");
                Werte3.Add(m_zahlart);
                Type3.Add(m_zahlart != null ? m_zahlart : string.Empty);
            }
            if (lon_Adress_IV_ID > 0)
            {
                Spalten3.Add("ADRESSE_ID"); Werte3.Add(lon_Adress_IV_ID);
                Type3.Add(lon_Adress_IV_ID);
            }
            if (lon_Adress_BY_ID > 0)
            {
                Spalten3.Add("VERTRAGSPARTNER_ID"); Werte3.Add(lon_Adress_BY_ID);
                Type3.Add(lon_Adress_BY_ID);
            }

            if (Comand.getIDbyID("RECH_JJJJ_DATEN", keys3.ToArray(), (long)Werte3.ToArray()[0], Werte3.ToArray(), "RECH_ID", keys3.ToArray()) < 0)
            {
                lon_ID_Rech = Comand.InsertDataGetNewId("RECH_JJJJ_DATEN", Spalten3, Type3, Werte3, "RECH_ID", keys3.ToArray());
            }
            else
            {
                Comand.UpdateData("RECH_JJJJ_DATEN", Spalten3.ToArray(), Type3.ToArray(), Werte3.ToArray(), "RECH_ID", lon_ID_Rech, "RECH_ID", keys3.ToArray());
                lon_ID_Rech = (long)Werte3.ToArray()[0];
            }

            bool bKST = false;

            List<string> strSpalten4 = new List<string>();
            List<object> objWerte4 = new List<object>();
            List<object> objType4 = new List<object>();
            List<string> strKeySpalten4 = new List<string>();

            if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeldKST_MDV, 0))
            {
                bKST = true;
                strSpalten4.Add("KST_ID");
                objWerte4.Add(Stammdaten.setWerttoDB("STAM_KST", "VC_NAME", m_KST));
                objType4.Add(0L);
            }
            if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld3_MDV, 0))
            {
                bKST = true;
                strSpalten4.Add("KST_ID");
                objWerte4.Add(Stammdaten.setWerttoDB("STAM_KST", "VC_NAME", m_feld3));
                objType4.Add(0L);
            }
            if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld5_MDV, 0))
            {
                bKST = true;
                strSpalten4.Add("STAM_FELD5_ID");
                objWerte4.Add(Stammdaten.setWerttoDB("STAM_FELD5", "VC_NAME", m_feld5));
                objType4.Add(0L);
            }
            if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld5_MDV, 0))
            {
                bKST = true;
                strSpalten4.Add("STAM_FELD5_ID");
                objWerte4.Add(Stammdaten.setWerttoDB("STAM_FELD5", "VC_NAME", m_feld4));
                objType4.Add(0L);
            }
            // The kept KENNUNG lists come from get_ID_Rech called above, so the STAM_JJJJ_ID
            // placeholder exists; the row is rewritten with the master-data key.
            if (bKST)
            {
                List<string> rechSpaltenTMPL = strTempSpalten_letzteRechKennung;
                List<object> rechWerteTMPL = objTempWerte_letzteRechKennung;
                List<object> rechTypeTMPL = objTempType_letzteRechKennung;

                strSpalten4.Add("STAM_JJJJ_ID");
                objWerte4.Add(Stammdaten.setzeSTAM_JJJJ_KENNUNG(lon_ID_RFN, m_fkto, lon_ID_BKTO, null, sm_RechJahr, sm_RechMonat));
                objType4.Add(0L);
                strKeySpalten4.Add("STAM_JJJJ_ID");

                long lonSTAM_JJJJ_ID = Comand.getIDbyString("STAM_JJJJ_DATEN", strSpalten4.ToArray(), objWerte4.ToArray(), "STAM_JJJJ_ID", strKeySpalten4.ToArray());
                if (lonSTAM_JJJJ_ID == -1)
                {
                    rechWerteTMPL[rechSpaltenTMPL.IndexOf("STAM_JJJJ_ID")] =
                            Comand.InsertDataGetNewId("STAM_JJJJ_DATEN",
                                                strSpalten4.ToArray(),
                                                objType4.ToArray(),
                                                objWerte4.ToArray(),
                                                "STAM_JJJJ_ID",
                                                strKeySpalten4.ToArray());
                }
                else
                {
                    Comand.UpdateData("STAM_JJJJ_DATEN",
                                            strSpalten4.ToArray(),
                                            objType4.ToArray(),
                                            objWerte4.ToArray(),
                                            "STAM_JJJJ_ID",
                                            lonSTAM_JJJJ_ID,
                                            "STAM_JJJJ_ID",
                                            strKeySpalten4.ToArray());

                    rechWerteTMPL[rechSpaltenTMPL.IndexOf("STAM_JJJJ_ID")] = lonSTAM_JJJJ_ID;
                }

                Comand.UpdateData("RECH_JJJJ_KENNUNG",
                                    rechSpaltenTMPL.ToArray(),
                                    rechTypeTMPL.ToArray(),
                                    rechWerteTMPL.ToArray(),
                                    "ID_RECH",
                                    lon_ID_Rech,
                                    "ID_RECH",
                                    strTempKeySpalten_letzteRechKennung.ToArray());
            }

            be_erstre = false;
            be_schlussre = false;
            be_aenderung = false;
            // m_hauptrfn is cleared, so later items use their own phone number and no longer fall
            // back to the head one.
            m_hauptrfn = string.Empty;
        }

        /// <summary>
        /// Resets the running receipt sums; called by B_SPEICHERN when it finds no GEBUEHREN row
        /// for the receipt ID.
        /// </summary>
        private void leereBelegSummen()
        {

	    M_BS_MPAY = 0.00M;
	    M_BS_FIX = 0.00M;
	    M_BS_VAR = 0.00M;	    
	    M_BS_EIN = 0.00M;
	    M_BS_FREMD = 0.00M;
	    M_BS_RABATT = 0.00M;
	    M_BS_GUTSCHRIFT = 0.00M;
	    M_BS_NETTO = 0.00M;
	    M_BS_USTPFL = 0.00M;
	    M_BS_USTFIX = 0.00M;
	    M_BS_USTVAR = 0.00M;
	    M_BS_USTEIN = 0.00M;
	    M_BS_USTFREMD = 0.00M;
	    M_BS_USTRABATT = 0.00M;
	    M_BS_USTGUTSCHR = 0.00M;
	    M_BS_UST = 0.00M;
	    M_BS_BRUTTO = 0.00M;
	    M_BS_UEBERTRAG = 0.00M;
	    M_BS_GESAMT = 0.00M;
        M_BS_GESAMT_NETTO = 0.00M;
        }
        /// <summary>
        /// Writes the pending item into the Beleg report and always into the ALLES report. If no
        /// Beleg writer is open and the subscriber account has changed, it first starts a new Beleg
        /// file with a header. It does nothing while no item is pending.
        /// </summary>
        private void B_SCHREIBEN()
        {
            if (bEpSpeichern)
            {
                if ((lon_ID_Rech != lon_ID_LetzteRech) || lon_ID_Rech == 0)
                {
                    bool bOffenerBeleg = false;

     
                    if (fEDIBelegDatei == null)
                    {
                        // With the same account as the last Beleg file and no open writer, nothing
                        // is started, and the item goes to the ALLES report only.
                        if (m_fktoSchreiben.Equals(m_fkto))
                        {

                        }
                        else
                        {
                            // The path is recorded even when Beleg output is off; the writer then
                            // stays null, so the header and item writes skip it and
                            // schreibedieEnden only clears the list.
                            lsEDIBelege.Add(string.Empty + strPfad_EDIS + "BELEG_" + Dateinamenteil(m_bkto) + "_" + Dateinamenteil(m_renu) + "_" + m_datum.Value.ToShortDateString() + "_" + Dateinamenteil(m_fkto) + ".txt");
                            
                            if (konvertierungsWeg.bo_DetailrechnungBeleg)
                            {
                                fEDIBelegDatei = new StreamWriter(lsEDIBelege[lsEDIBelege.Count - 1], false);
                            }
                            m_fktoSchreiben = m_fkto;
                            schreibeDenHeader(fEDIBelegDatei,true);
                            schreibeDenBelegsatz(ref fEDIBelegDatei);
                        }
                    }
                    else
                    {
                        schreibeDenBelegsatz(ref fEDIBelegDatei);
                        bOffenerBeleg = true;
                    }
                }
                else
                {
                    if (fEDIBelegDatei != null)
                    {
                        schreibeDenBelegsatz(ref fEDIBelegDatei);
                    }
                }
                schreibeDenBelegsatz(ref fEDIAllesDatei);
                sKartennummer = string.Empty;
                sGruppe = string.Empty;

            }


        }
        /// <summary>
        /// Writes the receipt subtotal and closes the Beleg writer. The path stays in lsEDIBelege,
        /// so the closing block is appended at UNT.
        /// </summary>
        private void beEndeDasSchreibenAufDenBelegsatz()
        {
            schreibeDenSatz(fEDIBelegDatei, false);
            if (konvertierungsWeg.bo_DetailrechnungBeleg)
            {
                fEDIBelegDatei.Flush();
                fEDIBelegDatei.Close();
                fEDIBelegDatei.Dispose();
            }
            fEDIBelegDatei = null;


        }
        /// <summary>
        /// Lays out one item: optional phone, cost-centre and group lines, then one row of article
        /// (13 characters), quantity, unit (4), description (60), price and rate. Continuation
        /// lines follow for the description, extra texts, call count, period and references.
        /// </summary>
        private void schreibeDenBelegsatz(ref StreamWriter sw_FileforBelgsatz)
        {
            if ((konvertierungsWeg.bo_DetailrechnungAlles || konvertierungsWeg.bo_DetailrechnungBeleg) && sw_FileforBelgsatz != null) { 
 
                if (bBeleg)
                {
                    if (e_rufnummer != null && !e_rufnummer.Equals(string.Empty))
                    {
                        sw_FileforBelgsatz.WriteLine("Rufnummer:    " + e_rufnummer);
                    }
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

                sw_FileforBelgsatz.Write(VariablerSubString(e_fg_nr + "             ",0,13) + " ");
                if (e_menge == 0)
                    sw_FileforBelgsatz.Write("         ");
                else
                {
                    sw_FileforBelgsatz.Write(leftSubString("          " + e_menge.ToString() + " ", 9));
                }

                sw_FileforBelgsatz.Write(VariablerSubString(e_meinheit + "    ",0,4));

                string strRest;
                string strTMP = e_text;
                int iLeerzeiching;

                // A description longer than 60 characters is broken at the last space within the
                // first 60. Without a space, one is inserted at 60, so a 75-character word prints
                // as 60 characters and then 15 on the next line, indented 12.
                if (e_text.Length > 60)
                {
                    strRest = strTMP.Substring(0, 60);
                    iLeerzeiching = strRest.LastIndexOf(" ");
                    if (iLeerzeiching < 0) { strTMP = strTMP.Insert(60, " "); iLeerzeiching = 60; }
                    sw_FileforBelgsatz.Write(strTMP.Substring(0, iLeerzeiching));
                    strTMP = strTMP.Substring(iLeerzeiching + 1);
                }
                else
                    sw_FileforBelgsatz.Write(VariablerSubString(e_text + "                                                                    ",0,60 ));



                strRest = VariablerSubString(e_text,0,60);
                iLeerzeiching = strRest.LastIndexOf(" ");


                // A non-zero unit price is shown in parentheses instead of the total, matching the
                // header note that bracketed amounts are informational only.
                if (e_epreis == 0)
                        sw_FileforBelgsatz.Write(VariablerSubString("      " + WaehrungsString(e_gpreis.ToString("C"), 10, " ") + "  ",0,18));
                else
				    sw_FileforBelgsatz.Write(VariablerSubString("     (" + WaehrungsString(e_epreis.ToString("C"), 10, " ") + ") ",0,18));

                // The rate column is left empty when the rate equals 0.01.
                if (deUmsatzsteuersatzD != (decimal)0.01)
                    sw_FileforBelgsatz.WriteLine(VariablerSubString(deUmsatzsteuersatzD.ToString() + " %" ,0,11));
                else
                    sw_FileforBelgsatz.WriteLine(string.Empty);


                if (e_text.Length > 60)
                {
                    while (strTMP.Length > 60)
                    {
                        strRest = strTMP.Substring(0, 60);

                        iLeerzeiching = strRest.LastIndexOf(" ");
                        if (iLeerzeiching < 0) { strTMP = strTMP.Insert(60, " "); iLeerzeiching = 60; }
                        sw_FileforBelgsatz.WriteLine("            " + strTMP.Substring(0, iLeerzeiching));
                        strTMP = strTMP.Substring(iLeerzeiching + 1);
                    }
                    sw_FileforBelgsatz.WriteLine("            " + strTMP);
                }

                // Extra texts are wrapped at 70 characters in the same way and indented 27
                // characters.
                foreach (string str in ls_ZusatzText)
                {
                    strTMP = str;
                    if (strTMP.Length > 70)
                    {
                        while (strTMP.Length > 70)
                        {
                            strRest = strTMP.Substring(0, 70);

                            iLeerzeiching = strRest.LastIndexOf(" ");
                            if (iLeerzeiching < 0) { strTMP = strTMP.Insert(70, " "); iLeerzeiching = 70; }
                            sw_FileforBelgsatz.WriteLine("                           " + strTMP.Substring(0, iLeerzeiching));
                            strTMP = strTMP.Substring(iLeerzeiching + 1);
                        }
                        sw_FileforBelgsatz.WriteLine("                           " + strTMP);
                    }else
                    {
                        sw_FileforBelgsatz.WriteLine("                           " + str);	
                    }
                }

                if (e_verbindung != 0)
                {
                    sw_FileforBelgsatz.WriteLine("            " + VariablerSubString(e_verbindung.ToString(),0,10) + " Gespr\u00e4che");
                }
                // First-invoice and final-invoice flags switch the period wording to access and
                // removal dates.
                if (e_vondate != null)
                {
                    if (be_erstre)
                        sw_FileforBelgsatz.Write("                           Zugang am: " + e_vondate.Value.ToShortDateString());
                    else
                        sw_FileforBelgsatz.Write("                           vom: " + e_vondate.Value.ToShortDateString());
                }

                if (e_bisdate != null)
                {
                    if (be_schlussre)
                        sw_FileforBelgsatz.Write("                           Wegfall am: " + e_bisdate.Value.ToShortDateString());
                    else
                        sw_FileforBelgsatz.Write(" bis: " + e_bisdate.Value.ToShortDateString());

                     sw_FileforBelgsatz.WriteLine(string.Empty);
                }
                    if (e_referenz != null && !e_referenz.Equals(string.Empty))
                {
                    sw_FileforBelgsatz.WriteLine("                           Referenz: " + e_referenz);
                }


                sw_FileforBelgsatz.WriteLine(string.Empty);
			    }
}

		/// <summary>
		/// At the first LIN of a message, opens the Deckblatt and ALLES reports for the billing
		/// account, invoice number and date if they are enabled and not yet open, then writes their
		/// headers.
		/// </summary>
		private void H_LIN(List<string> sEdiZeile)
        {
            if (!(fEDIDeckblattDatei != null) && konvertierungsWeg.bo_DetailrechnungDeckblatt)
            {
                string strDeckblatt = strPfad_EDIS + "Deckblatt_" + Dateinamenteil(m_bkto) + "_" + Dateinamenteil(m_renu) + "_" + m_datum.Value.ToShortDateString() + ".txt";
                // An existing Deckblatt file is appended to, so a second message for the same
                // account, number and date adds to it instead of replacing it.
                if (File.Exists(strDeckblatt))
                    fEDIDeckblattDatei = File.AppendText(strDeckblatt);
                else
                    fEDIDeckblattDatei = new StreamWriter(strDeckblatt);
            }
            if (fEDIAllesDatei == null && konvertierungsWeg.bo_DetailrechnungAlles)
                fEDIAllesDatei = new StreamWriter(strPfad_EDIS + "ALLES_"+ Dateinamenteil(m_bkto) +"_"+Dateinamenteil(m_renu)+"_"+m_datum.Value.ToShortDateString()+".txt",true);


            // The ALLES header ends with the item column titles; the Deckblatt header leaves them
            // out.
            schreibeDenHeader(fEDIAllesDatei, true);
            schreibeDenHeader(fEDIDeckblattDatei, false);



        }
        /// <summary>
        /// Makes a value usable inside a file name: null gives "", and every character that
        /// Path.GetInvalidFileNameChars reports becomes "_", so "12/34" becomes "12_34".
        /// </summary>
        private static string Dateinamenteil(string str)
        {
            if (str == null)
                return string.Empty;
            foreach (char c in Path.GetInvalidFileNameChars())
                str = str.Replace(c, '_');
            return str;
        }

        /// <summary>
        /// Writes the report header from the fields the head segments filled. It dereferences
        /// Ad_SU, Ad_II and Ad_IV, so NAD segments for those parties must precede the first LIN.
        /// </summary>
        private void schreibeDenHeader(StreamWriter sw_FileforHeader, bool istBelegOderAlles)
        {
            if ((konvertierungsWeg.bo_DetailrechnungAlles || konvertierungsWeg.bo_DetailrechnungBeleg || konvertierungsWeg.bo_DetailrechnungDeckblatt)&& sw_FileforHeader != null)
            {

                sw_FileforHeader.WriteLine(sUNH);
                sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");

                sw_FileforHeader.WriteLine("Kundenkonto:             " + m_bkto);
                sw_FileforHeader.WriteLine(sM_renu);
                sw_FileforHeader.WriteLine(sM_Datum);
                sw_FileforHeader.WriteLine(sM_VonDate);
                sw_FileforHeader.WriteLine(sM_BisDate);


                sw_FileforHeader.WriteLine(sMd_VetragVon);
                sw_FileforHeader.WriteLine(sMd_VetragBis);
                sw_FileforHeader.WriteLine(sMd_VetragKündigungsdatum);
                sw_FileforHeader.WriteLine(sMd_VetragKündigungsfrist);


                if (sM_zDatum != null && !(sM_zDatum.Equals(string.Empty)))
                    sw_FileforHeader.WriteLine("Zahlungsart:             " + sM_zDatum + sM_ZahlungsArt);
                sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");

                sw_FileforHeader.WriteLine("Lieferant:                                       Rechnungsversender:");
                
                sw_FileforHeader.WriteLine(string.Empty);
       
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SU.str_Name + "                                                  ", 0, 50) + VariablerSubString(Ad_II.str_Name + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SU.str_Name2 + "                                                  ", 0, 50) + VariablerSubString(Ad_II.str_Name2 + "                                                  ",0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SU.getStrassenzeile() + "                                                  ", 0, 50) + VariablerSubString(Ad_II.getStrassenzeile() + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SU.getOrtszeile() + "                                                  ", 0, 50) + VariablerSubString(Ad_II.getOrtszeile() + "                                                  ", 0, 50));

                sw_FileforHeader.WriteLine(string.Empty);
                
                // The FII segment is printed only when it has at least four elements, taking IBAN
                // and BIC from elements 2 and 3.
                if(ls_Bank_RH != null && ls_Bank_RH.Count>=	4)
                sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_RH[2].ToString() + "                                                     ", 0, 50) + VariablerSubString("BICC: " + ls_Bank_RH[3].ToString() + "                                                     ", 0, 50));
                
                if (!m_HrffVA.Equals(string.Empty))
                    sw_FileforHeader.WriteLine("Umsatzsteuer Identifikationsnummer des Lieferanten: " + m_HrffVA);

                if (!m_HrffALV.Equals(string.Empty))
                    sw_FileforHeader.WriteLine("Sitz der Gesellschaft: " + m_HrffALV);

                if (!m_HrffAHO.Equals(string.Empty))
                    sw_FileforHeader.WriteLine("Gerichtsstand,Handelsregistereintrag: " + m_HrffAHO);

                if (!m_HrffXA.Equals(string.Empty))
                    sw_FileforHeader.WriteLine("WEEE-Reg.Nr.: " + m_HrffXA);

                if (!m_HrffAHP.Equals(string.Empty))
                    sw_FileforHeader.WriteLine("Umsatz-Steuernummer des Lieferanten (Rechnungsversender): " + m_HrffAHP);
                
                sw_FileforHeader.WriteLine(VariablerSubString("Steuernummer: " + m_HrffFC + "                                                     ", 0, 50) + VariablerSubString("Umsatzsteuer ID: " + m_HrffVA + "                                                     ", 0, 50));

                sw_FileforHeader.WriteLine("Tel.: " + sTelefon + "   Fax.: " + sFax);

                if (sInternet != null && !sInternet.Equals(string.Empty))
                    sw_FileforHeader.WriteLine("Internet: " + sInternet);
                if (sMail != null && !sMail.Equals(string.Empty))
                    sw_FileforHeader.WriteLine("E-Mail: " + sMail);
                sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");

                // With a buyer address the recipient and buyer are printed side by side in
                // 50-character columns; otherwise only the recipient is printed.
                if (Ad_BY != null)
                {
                    sw_FileforHeader.WriteLine("Rechnungsempfänger:                               Käufers:");
                    sw_FileforHeader.WriteLine(string.Empty);
                    sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.str_Name + "                                                  ",0, 50) + VariablerSubString(Ad_BY.str_Name +"                                                  " ,0, 50));
                    sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.str_Name2 + "                                                  ",0, 50) + VariablerSubString(Ad_BY.str_Name2+ "                                                  " ,0,50));
                    sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getStrassenzeile() + "                                                  ",0,50) + VariablerSubString(Ad_BY.getStrassenzeile() + "                                                  ",0, 50));
                    sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getOrtszeile() + "                                                  ",0, 50) + VariablerSubString(Ad_BY.getOrtszeile() + "                                                  " ,0, 50));
                }
                else
                {
                    sw_FileforHeader.WriteLine("Rechnungsempfänger:");
                    sw_FileforHeader.WriteLine(string.Empty);
                    sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.str_Name + "                                                  ",0, 50));
                    sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.str_Name2 + "                                                  ",0, 50));
                    sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getStrassenzeile() + "                                                  ",0, 50));
                    sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getOrtszeile() + "                                                  " , 0, 50));
                }

                sw_FileforHeader.WriteLine(string.Empty);
                if(ls_Bank_BI != null && ls_Bank_BI.Count>=	4)
                 sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_BI[2].ToString() + "                                                     " ,0, 50) + VariablerSubString("BICC: " + ls_Bank_BI[3].ToString() + "                                                     " , 0, 50));

                if (!m_HrffACF.Equals(string.Empty))
                    sw_FileforHeader.WriteLine(" Referenz des Adressaten: " + m_HrffACF);

                if (!m_HrffAHM.Equals(string.Empty))
                    sw_FileforHeader.WriteLine("Mandatsreferenz-ID: " + m_HrffAHM);

                if (!m_HrffADF.Equals(string.Empty))
                    sw_FileforHeader.WriteLine("Rahmenvertragsnummer: " + m_HrffADF);
                sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
                sw_FileforHeader.WriteLine("Soweit nicht anders ausgewiesen sind alle Beträge in " + m_waehrung + " ausgewiesen. Steuersatz " + deUmsatzsteuersatzH.ToString() + " %");
                sw_FileforHeader.WriteLine("Beträge in Klammern sind nicht rechnungsrelevant sondern sind nur zur Information aufgeführt.");
                sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
                // Column titles are printed only for reports that list items.
                if (istBelegOderAlles)
                {
                    sw_FileforHeader.WriteLine("Art.             Menge     Beschreibung                                                            Summe  Ust.");

                }
            }
        }

        /// <summary>
        /// Takes the currency from the second part of element 1.
        /// </summary>
        private void H_CUX(List<string> sEdiZeile)
        {
            List<string> ls = explode(cES,sEdiZeile[1],cRI);
	        m_waehrung = ls[1];

        }

        /// <summary>
        /// For qualifier "9" with "VAT", sets both the header and the item rate from part 3 of
        /// element 3.
        /// </summary>
        private void H_TAX(List<string> sEdiZeile)
        {
            if (sEdiZeile[1].Equals("9"))
            {
                if (sEdiZeile[2].Equals("VAT"))
                {


                    List<string> ls = explode(cES, sEdiZeile[3], true, cRI);
                    deUmsatzsteuersatzH = StringToDecimal(ls[3]);
                    deUmsatzsteuersatzD = StringToDecimal(ls[3]);
                }
            }
        }

        /// <summary>
        /// Stores the contact value (part 0) under the channel code in part 1.
        /// </summary>
        private void H_COM(List<string> sEdiZeile)
        {
            List<string> ls = explode(cES, sEdiZeile[1],cRI);
            switch (ls[1])
            {
                case "TE":
                    this.sTelefon = ls[0];
                    break;
                case "FX":
                    this.sFax = ls[0];
                    break;
                case "EM":
                    this.sMail = ls[0];
                    break;
                case "AH":
                    this.sInternet = ls[0];
                    break;
            }

        }
        /// <summary>
        /// Keeps the whole segment for qualifiers BI and RH.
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
        /// Parses a head NAD into an Adresse, obtains its DATEN_ADRESSE ID with all six address
        /// columns as keys, and stores both for the party qualifier. Identical addresses therefore
        /// map to the same key.
        /// </summary>
        private void H_NAD(List<string> sEdiZeile)
        {
            List<string> ls = new List<string>();

            List<string> strSpalten = new List<string>();
            List<object> objWerte = new List<object>();
            List<object> objType = new List<object>();
            List<string> strKeySpalten = new List<string>();

            List<string> ks= new List<string>();

	        Adresse ad = new Adresse();

	    // The six columns are filled in a fixed order, so each branch below must add exactly six
	    // values.
	    strSpalten.Add("VC_NAME"); objType.Add(string.Empty); strKeySpalten.Add("VC_NAME");
	    strSpalten.Add("VC_NAME2"); objType.Add(string.Empty); strKeySpalten.Add("VC_NAME2");
	    strSpalten.Add("VC_STRASSE"); objType.Add(string.Empty); strKeySpalten.Add("VC_STRASSE");
	    strSpalten.Add("VC_PLZ"); objType.Add(string.Empty); strKeySpalten.Add("VC_PLZ");
	    strSpalten.Add("VC_ORT"); objType.Add(string.Empty); strKeySpalten.Add("VC_ORT");
	    strSpalten.Add("CH_LAND"); objType.Add(string.Empty); strKeySpalten.Add("CH_LAND");

	        // For II, element 5 holds name2, postcode and town together. For "Foo 12345 Bar" the
	        // first digit is at 4, so name2 is "Foo", the postcode "12345" and the town "Bar".
	        // Element 5 must contain a digit after its first character, or Substring throws.
	        if (sEdiZeile[1].Equals("II"))
            {
                ad.str_Name = sEdiZeile[4];
                objWerte.Add(ad.str_Name);
                char[] Zahlen = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

                int Index = sEdiZeile[5].IndexOfAny(Zahlen);

                ad.str_Name2 = sEdiZeile[5].Substring(0, Index - 1);
                objWerte.Add(ad.str_Name2);
                objWerte.Add(string.Empty);
                int Index2 = sEdiZeile[5].LastIndexOfAny(Zahlen)+1;
                ad.str_Plz = sEdiZeile[5].Substring(Index,Index2 - Index);
                objWerte.Add(ad.str_Plz);
                

                ad.str_Ort = sEdiZeile[5].Substring(Index2+1);
                objWerte.Add(ad.str_Ort);

                objWerte.Add(string.Empty);
            }
            else
            {
                
	        // For other parties the street is element 5, or the second part of it when it contains
	        // cES. The postcode, town and country come from the second-last, fourth-last and last
	        // elements: in a ten-element segment, elements 8, 6 and 9.
	        ad.str_Name = sEdiZeile[4];
            objWerte.Add(ad.str_Name);
            objWerte.Add(string.Empty); 
            if (sEdiZeile[5].Contains(cES))
            {
                ls.Clear();
                ls = explode(cES, sEdiZeile[5],true,cRI);
                ad.str_Strasse = ls[1];
            }
            else
            {
            ad.str_Strasse = sEdiZeile[5];
            }
            objWerte.Add(ad.getStrassenzeile());

            ad.str_Plz = sEdiZeile[sEdiZeile.Count-2];
            objWerte.Add(ad.str_Plz);
            ad.str_Ort = sEdiZeile[sEdiZeile.Count-4];
            objWerte.Add(ad.str_Ort);
            ad.str_Land = sEdiZeile[sEdiZeile.Count-1];
            objWerte.Add(ad.str_Land);

	    }

	        switch (sEdiZeile[1])
	        {
		    case "SU":
			    ls_Adress_SU = ks;
			    Ad_SU = ad;
			    lon_Adress_SU_ID = Comand.UpdateDataGetId("DATEN_ADRESSE",strSpalten,objType,objWerte,"ID_ADRESE",strKeySpalten.ToArray());
			    
			    break;
		    case "II":
			    ls_Adress_II = ks;
			    Ad_II = ad;
			    lon_Adress_II_ID = Comand.UpdateDataGetId("DATEN_ADRESSE",strSpalten,objType,objWerte,"ID_ADRESE",strKeySpalten.ToArray());
                
                break;
		    case "BY":
			    ls_Adress_BY = ks;
			    Ad_BY = ad;
			    lon_Adress_BY_ID = Comand.UpdateDataGetId("DATEN_ADRESSE",strSpalten,objType,objWerte,"ID_ADRESE",strKeySpalten.ToArray());
			    
			    break;
		    case "IV":
			    ls_Adress_IV = ks;
			    Ad_IV = ad;
			    lon_Adress_IV_ID = Comand.UpdateDataGetId("DATEN_ADRESSE",strSpalten,objType,objWerte,"ID_ADRESE",strKeySpalten.ToArray());
		        // The recipient's element 2 becomes the customer number.
		        this.m_kundennr = sEdiZeile[2];
                break;
            case "PK":
			    ls_Adress_PK = ks;
			    Ad_PK = ad;
			    lon_Adress_PK_ID = Comand.UpdateDataGetId("DATEN_ADRESSE",strSpalten,objType,objWerte,"ID_ADRESE",strKeySpalten.ToArray());
			    break;
	        }
	        // With bABBV, or with bELSY and the placeholder account value shown, the billing
	        // account is replaced by the customer number.
	        if (bABBV||(bELSY && m_bkto.Equals("0000000000")))
	        {
		        m_bkto = m_kundennr;
	        }
        }

        /// <summary>
        /// Maps head RFF qualifiers to fields: the accounts, invoice number, main phone number,
        /// cost-centre parts and the references printed in the header.
        /// </summary>
        private void H_RFF(List<string> sEdiZeile)
        {

	        List<string> Ret = explode(cES,sEdiZeile[1],cRI);
	        switch (Ret[0])
	        {
		        case "ADE":
			        m_bkto = Ret[1];
			        break;
		        case "FC":
			        m_HrffFC = Ret[1];
			        break;
		        case "VA":
			        m_HrffVA = Ret[1];
			        break;
		        case "AHO":
			        m_HrffAHO = Ret[1];
			        break;
		        case "ALV":
			        m_HrffALV = Ret[1];
			        break;
		        case "XA":
			        m_HrffXA = Ret[1];
			        break;
		        case "AHL":
			        m_HrffAHP = Ret[1];
			        break;
		        case "ACF":
			        m_HrffACF = Ret[1];
			        break;
		        case "AHM":
			        m_HrffAHM = Ret[1];
			        break;
		        // IT sets the customer number and the billing account to the same value.
		        case "IT":
			        m_kundennr = Ret[1];
                    m_bkto = Ret[1];
			        break;
	            // IV sets the invoice number and builds its header line.
	            case "IV":
			        sM_renu = "Rechnung Nummer:         ";
			        m_renu = Ret[1];
			        sM_renu += m_renu;
			        rff_RENU = Ret[1];
	                break;
	            // CN keeps the main phone number. When it has a slash after the first character,
	            // the first slash is removed to form m_fkto: "0123/456" gives "0123456".
	            case "CN":
			        m_hauptrfn = Ret[1];
			        if (Ret[1].IndexOf("/")>0)
			        {
				        m_fkto = Ret[1].Substring(0, Ret[1].IndexOf("/")) + Ret[1].Substring(Ret[1].IndexOf("/") + 1);
			        }
			        break;
		        case "RB":
			        m_HrffRB = Ret[1];
			        break;
		        // CR splits at the first hyphen: "AB-CD" gives "AB" and "CD". Without a hyphen,
		        // m_feld3 takes the whole value and m_feld4 keeps its old value.
		        case "CR":
			        m_HrffCR = Ret[1];
			        if (Ret[1].IndexOf("-")>0)
			        {
				        m_feld3 = Ret[1].Substring(0, Ret[1].IndexOf("-"));
				        m_feld4 = Ret[1].Substring(Ret[1].IndexOf("-") + 1);
			        }else
			        {
				        m_feld3 = Ret[1];
			        }
			        break;
		        case "PT":
			        m_HrffPT = Ret[1];
			        break;
		        case "ADF":
			        m_HrffADF = Ret[1];
			        break;
	        }
	
	
        }

        /// <summary>
        /// Joins the parts of element 3 into one text, removing cRI, wrapping at 110 characters and
        /// ending each part with a line break. One empty line is added at the end, and the text is
        /// stored by the qualifier in element 1.
        /// </summary>
        private void H_FTX(List<string> sEdiZeile)
        {
        
        string strTemp = string.Empty;
        List<string> ls = explode(cES, sEdiZeile[3],cRI);
        foreach (string str in ls)
        {
            string strRest;
            string strTMP = str.Replace(cRI,string.Empty);
            // A break is made at the last space within 110 characters, or a space is inserted at
            // 110 when there is none, so a 130-character word prints as 110 characters and then
            // 20.
            while (strTMP.Length > 110)
            {
	        strRest = strTMP.Substring(0, 110);
	        int iLeerzeichen = strRest.LastIndexOf(" ");
	        if (iLeerzeichen < 0) { strTMP = strTMP.Insert(110, " "); iLeerzeichen = 110; }
	        strTemp += strTMP.Substring(0, iLeerzeichen);
	        strTemp += Environment.NewLine;
	        strTMP = strTMP.Substring(iLeerzeichen + 1);
            }
            strTemp += strTMP;
            strTemp += Environment.NewLine;
        }
        strTemp += Environment.NewLine;
        // Unknown qualifiers are dropped, and a repeated qualifier replaces the earlier text.
        switch (sEdiZeile[1])
        {
            case "INV":
                sH_FTX = strTemp;
                break;
            case "AAI":
                sH_FTX_AAI = strTemp;
                break;
            case "AAB":
                sH_FTX_AAB = strTemp;
                break;
            case "AFU":
                sH_FTX_AFU = strTemp;
                break;
            case "AGM":
                sH_FTX_AGM = strTemp;
                break;
        }
        }

        /// <summary>
        /// Stores the payment code from part 2 of element 1, so that element needs at least three
        /// parts. Codes 1, 30 and 31 choose the printed payment text; other codes leave the
        /// previous text in place.
        /// </summary>
        private void H_PAI(List<string> sEdiZeile)
        {
            List<string> ls = explode(cES, sEdiZeile[1],true,cRI);
	        m_zahlart = ls[2];

	        switch (ls[2])
	        {
	            case "1":
			        sM_ZahlungsArt = "  direkte Zahlung";
			        break;
		        case "30":
			        sM_ZahlungsArt = "  Zahlung per Überweisung";
			        break;
		        case "31":
			        sM_ZahlungsArt = "  Zahlung per Lastschrift";
			        break;
	        }

        }


        /// <summary>
        /// Reads a head DTM as qualifier, value and format. The format decides how the value is
        /// parsed, and the qualifier decides where the date goes. Segments with fewer than three
        /// parts are ignored.
        /// </summary>
        private void H_DTM(List<string> sEdiZeile)
        {
            List<string> ls = explode(cES, sEdiZeile[1],cRI);
            DateTime dt;
            int Jahr = 2000;
            int Monat = 1;
            int Tag = 1;
            int hh = 0;
            int mm = 0;
            int ss = 0;
            decimal d = 0;
            string strEinheit = string.Empty;
            TimeSpan ts = new TimeSpan();
            // Unless a date format overwrites it, dt keeps this placeholder built from the initial
            // year, month and day.
            dt = new DateTime(Jahr, Monat, Tag);

            if (ls.Count >= 3)
            {
                switch (ls[2])
                {
                    case "807 ":
                        d = decimal.Parse(ls[1]);
                        break;
                    // Format 204 reads year, month, day, hour, minute and second from fixed
                    // positions, falling back part by part when a part is missing.
                    case "204":

                        //204 	Erstellungsdatum und -zeit der Rechnung
                        try
                        {
                            Jahr = int.Parse(ls[1].Substring(0, 4));
                        }
                        catch
                        {
                            Jahr = 1990;
                        }
                        try
                        {
                            Monat = int.Parse(ls[1].Substring(4, 2));
                        }
                        catch
                        {
                            Monat = 1;
                        }
                        try
                        {
                            Tag = int.Parse(ls[1].Substring(6, 2));
                        }
                        catch
                        {
                            Tag = 1;
                        }

                        try
                        {
                            hh = int.Parse(ls[1].Substring(8, 2));
                        }
                        catch
                        {
                            hh = 0;
                        }
                        try
                        {
                            mm = int.Parse(ls[1].Substring(10, 2));
                        }
                        catch
                        {
                            mm = 0;
                        }
                        try
                        {
                            ss = int.Parse(ls[1].Substring(12, 2));
                        }
                        catch
                        {
                            ss = 0;
                        }
                        dt = new DateTime(Jahr, Monat, Tag, hh, mm, ss);
                        break;
                    case "102":
                        try
                        {
                            Jahr = int.Parse(ls[1].Substring(0, 4));
                        }
                        catch
                        {
                            Jahr = 1990;
                        }
                        try
                        {
                            Monat = int.Parse(ls[1].Substring(4, 2));
                        }
                        catch
                        {
                            Monat = 1;
                        }
                        try
                        {
                            Tag = int.Parse(ls[1].Substring(6, 2));
                        }
                        catch
                        {
                            Tag = 1;
                        }
                        dt = new DateTime(Jahr, Monat, Tag);
                        break;
                    // Formats 402 and 405 fill only the time span, not dt.
                    case "402":
                        try
                        {
                            hh = int.Parse(ls[1].Substring(0, 2));
                        }
                        catch
                        {
                            hh = 0;
                        }
                        try
                        {
                            mm = int.Parse(ls[1].Substring(2, 2));
                        }
                        catch
                        {
                            mm = 0;
                        }
                        try
                        {
                            ss = int.Parse(ls[1].Substring(4, 2));
                        }
                        catch
                        {
                            ss = 0;
                        }

                        ts = new TimeSpan(hh,mm,ss);
                        break;
                    case "405":

                        try
                        {
                            mm = int.Parse(ls[1].Substring(0, 4));
                        }
                        catch
                        {
                            mm = 0;
                        }
                        try
                        {
                            ss = int.Parse(ls[1].Substring(4, 2));
                        }
                        catch
                        {
                            ss = 0;
                        }

                        ts = new TimeSpan(hh,mm,ss);
                        break;
                    // Formats 801, 802 and 804 keep a number and its unit, which qualifier 667
                    // prints as the notice period.
                    case "801":
                        d = decimal.Parse(ls[1]);
                        strEinheit = "Jahr(e)";
                        break;
                    case "802":
                        d = decimal.Parse(ls[1]);
                        strEinheit = "Monat(e)";
                        break;
                    case "804":
                        d = decimal.Parse(ls[1]);
                        strEinheit = "Tag(e)";
                        break;
                }

                switch (ls[0]) 
                {
                case "3":
                        m_datum = dt;
                        sM_Datum = "Rechnungsdatum:          " + dt.ToShortDateString();
                        // With bRzD_MDV on, the invoice date sets the billing year and month; with
                        // it off, the period start (167, 51, 263) sets them instead.
                        if ((bool)GL_Config.getVCWert(enum_GLConfig.bRzD_MDV, 0))
                        {
                            sm_RechJahr = ls[1].Substring(0, 4);
                            sm_RechMonat = ls[1].Substring(4, 2);
			            }
			            break;
		        case "167":
		        case "51":
			            m_vondate = dt;
			            if (!(bool)GL_Config.getVCWert(enum_GLConfig.bRzD_MDV, 0))
                        {
				            sm_RechJahr = ls[1].Substring(0, 4);
				            sm_RechMonat = ls[1].Substring(4, 2);
			            }
			            sM_VonDate = "Abrechnungszeitraum vom: " + dt.ToShortDateString();
			            break;
		        case "168":
		        case "52":
			            m_bisdate = dt;
	                    sM_BisDate = "                    bis: " + dt.ToShortDateString();
			            // The period end sets the billing year and month only while none are set.
			            // leereSpeicher does not reset them, so a value from an earlier message
			            // stays.
			            if (sm_RechJahr==null)
                        {
				            sm_RechJahr = ls[1].Substring(0, 4);
				            sm_RechMonat = ls[1].Substring(4, 2);
				        }
	                    break;

                    case "194":
			            m_datum = dt;
			            bm_erstre = true;
			            sM_Datum = "Rechnungsdatum:          " + dt.ToShortDateString() + "      Erstrechnung!";
	                    break;
		        case "206":
			            m_datum = dt;
			            bm_schlussre = true;
			            sM_Datum = "Rechnungsdatum:          " + dt.ToShortDateString();
			            break;
		        case "13":
			            m_zdatum = dt;
	                    sM_zDatum = dt.ToShortDateString() + " " + sM_zDatum;
			            break;
		        case "263":
			            m_vondate = dt;
			            if (!(bool)GL_Config.getVCWert(enum_GLConfig.bRzD_MDV, 0))
                        {
	                        sm_RechJahr = ls[1].Substring(0, 4);
	                        sm_RechMonat = ls[1].Substring(4, 2);
			            }
                        // For 263 the header shows the first six characters of the value rather
                        // than a formatted date.
                        sM_VonDate = "Abrechnungszeitraum:     " + ls[1].Substring(0, 6);
			            break;
                    case "92":
                        Md_VetragVon = dt;
                        sMd_VetragVon = "Vetragsbeginn:           " + dt.ToShortDateString();
                        break;
                    case "93":
                        Md_VetragBis = dt;
                        sMd_VetragBis = "Vetragsende:             " + dt.ToShortDateString();
                        break;
                    case "559":
                        Md_VetragKündigungsdatum = dt;
                        sMd_VetragKündigungsdatum = "Letztes Kündigungsdatum: " + dt.ToShortDateString();
                        break;
                    case "667":
                        sMd_VetragKündigungsfrist = "Kündigungsfrist:         " + d.ToString() + strEinheit;
                        break;
	        }
	
            }
        
        }

		
		/// <summary>
		/// Starts a message. It sets the receipt flag and clears the account fields, then derives
		/// m_rfn, m_fkto and e_rufnummer for BGM 190 and 380. For 130 it stops the file.
		/// </summary>
		private void H_BGM(List<string> sEdiZeile)
        {
            m_bkto = sEdiZeile[2].Substring(sEdiZeile[2].LastIndexOf("/") + 1);

	            if (sEdiZeile[1].Equals("190"))
            {
                bBeleg = true;
                m_fkto = string.Empty;
                m_kundennr = string.Empty;
                m_bkto = string.Empty;
                m_feld2 = string.Empty;
                m_feld3 = string.Empty;
                m_feld4 = string.Empty;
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
            switch (sEdiZeile[1] )
            {
                case "190":
                    sM_renu += "   Information zur Vodafone-Nummer";
                    m_rfn = h_rfn;
                    m_fkto = sEdiZeile[2];
                    e_rufnummer = sEdiZeile[2];

                    if (sEdiZeile[2].IndexOf("/") > 0)
                    {
                        e_vorwahl = sEdiZeile[2].Substring(0, sEdiZeile[2].IndexOf("/"));
                        e_nummer = sEdiZeile[2].Substring(sEdiZeile[2].IndexOf("/") + 1);
                        // A prefix and number are joined to 12 characters by padding the prefix
                        // with zeros: "0123/4567890" gives "01230" plus "4567890", that is
                        // "012304567890".
                        m_fkto = VariablerSubString( e_vorwahl + "00000",0,12-e_nummer.Length) + e_nummer;
                    }
                    break;
                case "380":
                    m_rfn = h_rfn;                    
                    m_fkto = sEdiZeile[2];

                    e_rufnummer = sEdiZeile[2];

                    if (sEdiZeile[2].IndexOf("/") > 0)
                    {
                        e_vorwahl = sEdiZeile[2].Substring(0, sEdiZeile[2].IndexOf("/"));
                        e_nummer = sEdiZeile[2].Substring(sEdiZeile[2].IndexOf("/") + 1);
                        m_fkto = VariablerSubString(e_vorwahl + "00000",0,12-e_nummer.Length) + e_nummer;
                    }
                    break;
                // Code 130 files are renamed to the original name with ".evn" ("x.mdv" becomes
                // "x.evn"), removed from the file list, and the run is stopped.
                case "130":
                    oLogDatei.Log("Datei ist eine EinzelVerindungsDatei(EVN) Sie wurde nach:" + sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".evn" + "Umbenannt.");
                    sDatei_Fertig_XYZFehler = sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".evn";
                    DeleteCurrentFileFromTheFileList();
                    bStoppen = true;
                    return;
                // Other document codes only pad the invoice-number header line.
                default:
                    sM_renu += "      ";
                break;
            }


        }

        /// <summary>
        /// Checks the UNH header and, for release 01B, builds the report banner. A message type
        /// other than INVOIC, D or 01B stops the run and adds to sError; an unknown reference
        /// prefix is only reported.
        /// </summary>
        private void H_UNH(List<string> sEdiZeile)
        {

            // The reference in element 1 must be at least six characters long, or Substring
            // throws.
            string str = sEdiZeile[1].Substring(0,6);

	        switch (str)
	        {
		        case "ELMOD2":
			        break;
		        default:
			        sError += " Fehler! Unbekannte Kennung " + str + " im UNH-Segment (Message Header)." + Environment.NewLine;
			        break;
	        }


	        List<string> ls = explode(cES, sEdiZeile[2],true,cRI);
	        if (ls[0].Equals("INVOIC")){	}else { 	bStoppen = true; sError += " Fehler! Unbekanntes Invoic " + sEdiZeile[2] + " im UNH-Segment (Message Header)." + Environment.NewLine; }
	        if (ls[1].Equals("D")){}else { 	bStoppen = true; sError += " Fehler! Unbekanntes Invoic " + sEdiZeile[2] + " im UNH-Segment (Message Header)." + Environment.NewLine; }
            if (ls[2].Equals("01B"))
            {
                sVersion= ls[2];
            }
            else
            {
                bStoppen = true;
                sError += " Fehler! Unbekanntes Invoic " + sEdiZeile[2] + " im UNH-Segment (Message Header)." + Environment.NewLine;
                sVersion = ls[2];
            }
	        
            if (ls[3].Equals("UN")){}	
            if (!(ls[4].Equals("ELMI11"))){}
            if (!(ls[4].Equals("ELMI13"))){}
	        // Only a UNH with at most four elements sets sKennung.
	        if (sEdiZeile.Count>4){}else
	        {
                List<string> Kennung = explode(cES, sEdiZeile[2], true, cRI);
                string ver = Kennung[0];
                sKennung = Kennung[1];
	        }
	        // File names shorter than 60 characters share the banner line; longer ones get a line
	        // of their own.
	        if (sVersion.Equals("01B"))
	        {
		        sUNH="TELIS                                                                                               " + DateTime.Now.ToShortDateString() + Environment.NewLine;
		        if (sDatei_Orginal.Length<60)
		        {
				        sUNH += str + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + sDatei_Orginal + Environment.NewLine;
		        }else
		        {
				        sUNH += str + " Detailrechnung Format " + sEdiZeile[2] + " in Datei "+Environment.NewLine;
			        sUNH += sDatei_Orginal + Environment.NewLine;
		        }
		        sUNH += @"--------------------------------------------------------------------------------------------------------------"+ Environment.NewLine ;
            }
        }
        /// <summary>
        /// Checks the syntax identifier in element 1, logging an error when it differs, and
        /// normalises the sender code in element 2 into h_rfn.
        /// </summary>
        private void H_UNB(List<string> sEdiZeile)
        {
	        // *************Pruefen auf Syntax
	        if (!(sEdiZeile[1].Equals("UNOC:1")))
	        {
		        doError("Falscher SYNTAX IDENTIFIER");
	        }

	        h_rfn = sEdiZeile[2];
	        if (h_rfn.Equals("MDVEDI"))
	        {
		        h_rfn = "MDV";
	        }else
	        {
		        sError += "Interchange Sender Code ist Unbekannt!" + h_rfn + Environment.NewLine;
		        // Unknown senders are recorded in sError and cut to two characters; a sender
		        // shorter than two characters makes Substring throw.
		        h_rfn = h_rfn.Substring(0, 2) ;
	        }

	        string strTemp = sEdiZeile[sEdiZeile.Count-1];
        }


        /// <summary>
        /// Complete when a UNZ trailer closed the UNH headers.
        /// </summary>
        public bool isVollstaendig()
        {
            // For example, 3 UNH with 1 UNZ gives true, 2 UNH with 0 UNZ gives false, and an empty
            // file with 0 and 0 gives true.
            if ((this.iUNZ > 0 && this.iUNH >= this.iUNZ) || this.iUNH == this.iUNZ)
                return true;
            else
                return false;
        }
    }
}
