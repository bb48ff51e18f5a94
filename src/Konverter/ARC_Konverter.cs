using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using System.Windows.Forms;

using Brivevik.TELIS.DB;
using Brivevik.TELIS.DB.DP.pFB;
using Brivevik.TELIS.GL;
using TEL_Konverter.DB;



namespace Brivevik.TELIS.Konverter
{
    /// <summary>
    /// All parsing state lives in instance fields that the segment handlers fill and the save
    /// methods read and reset. Segments must therefore reach EDIZeile in file order, and one
    /// instance can follow only one segment stream at a time.
    /// </summary>
    public class ARC_Konverter : Konverter
    {
        /// <summary>
        /// When set, D_RFF builds m_fkto from every item RFF by LIN level instead of sorting
        /// references by qualifier. H_NAD also replaces m_bkto with a non-empty customer number.
        /// </summary>
        protected bool bABBV = false;

        /// <summary>
        /// Switches several special rules: the save methods derive m_rechendate from the invoice
        /// date, D_IMD_F stops taking the account from a level-1 IMD, and H_NAD may replace m_bkto
        /// with the customer number.
        /// </summary>
        protected bool bELSY = false;

        /// <summary>
        /// Like bABBV, makes D_RFF build m_fkto from the item references by LIN level.
        /// </summary>
        protected bool bTTDN = false;

        /// <summary>
        /// H_UNH sets it to "95B" for a D.95B message header and to empty otherwise. D_LIN, D_IMD
        /// and H_PAI have extra branches for the value "95A".
        /// </summary>
        protected String sVersion = String.Empty;
        /// <summary>
        /// Text block built by H_UNH for 95B messages. schreibeDenHeader writes it as the first
        /// line of every text file header.
        /// </summary>
        protected String sUNH = String.Empty;

        /// <summary>
        /// Master-data helper used by B_SPEICHERN to turn cost centre and extra field texts into
        /// IDs and to build the STAM_JJJJ_ID; Initaliesiere creates it.
        /// </summary>
        private Vorbelegung Stammdaten;

        /// <summary>
        /// Set by H_BGM for document type 381, together with the negative sign in vorzeichen.
        /// </summary>
        protected bool bsofortgut = false;

        /// <summary>
        /// DataSet that cmd_BASIS fills when bo_SchreibeDS is on. ErmittelRefRechID and
        /// DS_SPEICHERN work on its tables, and B_SPEICHERN reads earlier fee rows from the same
        /// object through Comand.ds.
        /// </summary>
        public DataSet ds_Ziel => Comand.ds;
        public DateTime dt_Startzeit { get; set; }
        public DateTime dt_Endzeit { get; set; }
        public bool bo_Nutze_MS_DB { get; set; }
        public string str_Konverterversion = "8.1.0.1";

        public System.DateTime TS_Konverterstand = new DateTime(2023, 2, 8, 17, 15, 0);//YYYY,MM,DD,HH,MM,SS

        public String str_EdifactVersion = "Dokument-Version: 1.16";

        /// <summary>
        /// Second element of the most recent UNH; EDIZeile overwrites it with every message header.
        /// </summary>
        public String sZeileUNH;
        /// <summary>
        /// Holds the element after an ERROR segment. H_UNH and H_DTM append their own error texts
        /// to it, and nothing here clears it, so texts from several messages add up.
        /// </summary>
        public String sError;
        /// <summary>
        /// Transfer sequence from the fifth UNH element. It keeps its old value when a later UNH
        /// leaves that element empty or has no fifth element.
        /// </summary>
        public String SequenceOfTransfers;
        /// <summary>
        /// Second component of the same UNH element, passed with the sequence number to
        /// UpdateCurrentFileFromTheFileList and logged.
        /// </summary>
        public String FirstAndLastTransfer;
        /// <summary>
        /// Counts of UNH and UNZ segments seen since the last reset in doWork or initKonverter;
        /// they are counted in every phase.
        /// </summary>
        public int iUNH;
        public int iUNZ;

        /// <summary>
        /// While true, EDIZeile skips every segment except the counting ones until the next UNT
        /// clears it.
        /// </summary>
        protected bool bIAR;

        /// <summary>
        /// Used only as the type sample for the CH_RFN column in get_ID_Rech; null gives an empty
        /// string.
        /// </summary>
        protected String h_rfn;

        /// <summary>
        /// Wrapped free text collected by H_FTX for qualifier INV. schreibedasENDE prints it below
        /// the tax line, and S_UNT clears it after each message.
        /// </summary>
        protected String sH_FTX = String.Empty;

        /// <summary>
        /// Same for qualifier SUR, but nothing here clears it, so its text accumulates over all
        /// messages of the file.
        /// </summary>
        protected String sH_FTX_SUR = String.Empty;

        /// <summary>
        /// Phase flags for EDIZeile: header until the first LIN, data until UNS, footer until UNT,
        /// which switches back to header.
        /// </summary>
        protected bool bKopf;
        protected bool bDaten;
        protected bool bFuss;

        protected string sKennung;

        /// <summary>
        /// For each address role these fields hold the raw NAD segment, the parsed Adresse and the
        /// DATEN_ADRESSE row ID. S_UNT zeroes the IDs after each message, while the parsed
        /// addresses stay until the next NAD of that role.
        /// </summary>
        protected List<String> ls_Adress_SE;
        protected Adresse Ad_SE;
        protected Int64 lon_Adress_SE_ID;
        protected List<String> ls_Adress_BY;
        protected Adresse Ad_BY;
        protected Int64 lon_Adress_BY_ID;
        protected List<String> ls_Adress_IV;
        protected Adresse Ad_IV;
        protected Int64 lon_Adress_IV_ID;
        protected List<String> ls_Adress_PK;
        protected Adresse Ad_PK;
        protected Int64 lon_Adress_PK_ID;
        /// <summary>
        /// Raw FII segments sorted by H_FII. The header prints elements 2 and 3 of each list when
        /// it has at least four elements, and they are not cleared between messages.
        /// </summary>
        protected List<String> ls_Bank_SE;
        protected List<String> ls_Bank_SEBK;
        protected List<String> ls_Bank_IV;
        protected List<String> ls_Bank_IVBK;
        /// <summary>
        /// Contact data from header COM segments, printed in the sender block of every text header.
        /// </summary>
        protected String sTelefon;
        protected String sFax;
        protected String sMail;
        protected String sInternet;
        /// <summary>
        /// Printed above the item line by schreibeDenBelegsatz when filled; B_SCHREIBEN empties it
        /// after each written item.
        /// </summary>
        protected String sGruppe;

        /// <summary>
        /// Header RFF values by qualifier, printed in the sender and recipient blocks; they are not
        /// cleared between messages.
        /// </summary>
        protected String m_HrffFC = String.Empty;
        protected String m_HrffVA = String.Empty;
        protected String m_HrffAHO = String.Empty;
        protected String m_HrffALV = String.Empty;
        protected String m_HrffXA = String.Empty;
        protected String m_HrffAHL = String.Empty;
        protected String m_HrffAHM = String.Empty;
        /// <summary>
        /// Copy of the invoice number from header RFF IV.
        /// </summary>
        protected String rff_RENU = String.Empty;

        protected String sKartennummer;
        /// <summary>
        /// Account banner text built by D_IMD_F at LIN level 0 and emptied by B_SCHREIBEN after
        /// each written item.
        /// </summary>
        protected String sFKTO;
        /// <summary>
        /// Header VAT rate and the rate of the current item; the item rate is used for item tax,
        /// the header rate decides whether category tax is computed at all.
        /// </summary>
        protected decimal deUmsatzsteuersatzH;
        protected decimal deUmsatzsteuersatzD;
        /// <summary>
        /// Rate from a footer TAX with qualifier 3 and type VTP.
        /// </summary>
        protected decimal deUmsatzsteuerDritte;
        /// <summary>
        /// Billing year and month as text. H_DTM takes them either from the invoice date or from
        /// the period start, depending on bRzD_ARC. They go into RECH_JJJJ_KENNUNG and into the
        /// record-limit checks.
        /// </summary>
        protected String sm_RechJahr;
        protected String sm_RechMonat;
        /// <summary>
        /// Ready-made header lines for the text files, built by H_BGM, H_DTM and H_PAI and printed
        /// by schreibeDenHeader.
        /// </summary>
        protected String sM_Datum;
        protected String sM_VonDate;
        protected String sM_BisDate;
        protected String sM_zDatum;
        protected String sM_ZahlungsArt;
        protected String sM_Faellig;


        /// <summary>
        /// Fee group of the current item. A numeric group from IMD C at level 2 goes to ie_ggruppe
        /// and any other text to se_ggruppe, and LIN level 1 also sets se_ggruppe from its item
        /// number. B_SPEICHERN sorts amounts by these values and EPOS_SPEICHERN stores the group.
        /// </summary>
        protected int? ie_ggruppe = null;
        protected String se_ggruppe;

        /// <summary>
        /// Hierarchy level from the last element of the current LIN. The item handlers read
        /// different components depending on it.
        /// </summary>
        protected int iStufe = 0;

        /// <summary>
        /// Belege, items and invoice totals are saved only while this is true.
        /// </summary>
        protected bool brechnung = true;

        /// <summary>
        /// Sign applied to most MOA amounts. H_BGM sets -1 for document type 381, and leereSpeicher
        /// restores 1 after the message.
        /// </summary>
        protected int vorzeichen = 1;

        protected string datt = String.Empty;

        /// <summary>
        /// Marks a pending Beleg save for EDIZeile. schreibeDenSatz also reads and clears it to
        /// choose between the full summary block and the single tax line.
        /// </summary>
        protected bool bSpeichern = false;

        /// <summary>
        /// Marks a pending item: set by item MOA and PRI, checked by EDIZeile and B_SCHREIBEN,
        /// cleared by EPOS_SPEICHERN.
        /// </summary>
        protected bool bEpSpeichern = false;

        /// <summary>
        /// Account of the current item or Beleg, filled from RFF ADE, LOC, IMD F, item RFF by
        /// level, or LIN. It is FKTO for Belege and part of every Beleg file name.
        /// </summary>
        protected String m_fkto = String.Empty;

        /// <summary>
        /// Account of the Beleg text file currently open; B_SCHREIBEN starts a new file when m_fkto
        /// differs from it.
        /// </summary>
        protected String m_fktoSchreiben = String.Empty;

        protected String m_kundennr = String.Empty;

        /// <summary>
        /// Booking account. H_BGM first sets it to the invoice number, and a later RFF ADE
        /// overrides it. It becomes FKTO for invoices, the STAM_BKTO entry and the EPOS KUNDENNR.
        /// </summary>
        protected String m_bkto = String.Empty;

        /// <summary>
        /// Cost centre and two extra master fields from NAD segments; B_SPEICHERN resolves them to
        /// IDs when the matching configuration switch is on.
        /// </summary>
        protected String m_KST = String.Empty;

        protected String m_feld2 = String.Empty;

        protected String m_feld5 = String.Empty;

        protected Boolean bm_erstre = false;

        protected Boolean bm_schlussre = false;

        protected Boolean bm_aenderung = false;

        /// <summary>
        /// Characters 3 to 6 of the invoice date as short date string, set only in bELSY mode; the
        /// result depends on the current culture.
        /// </summary>
        protected String m_rechendate = String.Empty;

        /// <summary>
        /// RFN code written as CH_RFN. The save methods treat the value 383 as a collective
        /// invoice, handled as iSRA_ARC configures, and several handlers check for EMM.
        /// </summary>
        protected String m_rfn = "ARC";
        protected decimal m_mpay = 0.00m;
        /// <summary>
        /// Footer amounts from MOA 264 and 211, printed in the summary block only when non-zero.
        /// </summary>
        protected decimal m_sonst = 0.00m;
        protected decimal m_last = 0.00m;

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

        /// <summary>
        /// Message totals. B_SPEICHERN adds every Beleg to the category and category-tax fields,
        /// while footer MOA segments set gross, net, total, carry-over and third-party values.
        /// R_SPEICHERN stores them and leereSpeicher clears them.
        /// </summary>
        protected decimal M_Rech_MPAY = 0.00m;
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
        /// Amounts of the Beleg just processed by B_SPEICHERN, one value per category.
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
        protected String M_WAEHRUNG = String.Empty;
        /// <summary>
        /// Running sums for the current fee row: B_SPEICHERN loads the stored row, adds the current
        /// Beleg and writes the result back.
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
        protected decimal M_BS_GESAMT_NETTO = 0.00m;
        /// <summary>
        /// Message dates from header DTM; a missing invoice date makes get_ID_Rech throw and also
        /// breaks the file names built from it.
        /// </summary>
        protected DateTime? m_datum = null;
        protected DateTime? m_vondate = null;
        protected DateTime? m_bisdate = null;
        protected DateTime? m_zdatum = null;
        protected String m_waehrung = String.Empty;
        protected String m_renu = String.Empty;
        protected String sM_renu = String.Empty;
        protected String m_hauptrfn = String.Empty;

        protected DateTime? m_faellig = null;
        /// <summary>
        /// Payment code from PAI; it is stored in RECH_JJJJ_DATEN when filled.
        /// </summary>
        protected String m_zahlart = String.Empty;
        /// <summary>
        /// Period of the current item from item DTM, printed in the item block and stored with the
        /// item.
        /// </summary>
        protected DateTime? e_vondate = null;
        protected DateTime? e_bisdate = null;

        /// <summary>
        /// Item flags from DTM 18, DTM 36 and QTY 3 or 61. They become type bits in RECH_JJJJ_TYP
        /// and choose the wording of the item date line.
        /// </summary>
        protected Boolean be_erstre = false;
        protected Boolean be_schlussre = false;
        protected Boolean be_aenderung = false;

        /// <summary>
        /// Fields of the current item; EPOS_SPEICHERN writes them and then clears most of them for
        /// the next item.
        /// </summary>
        protected String e_fg_nr = String.Empty;
        protected Int64 e_verbindung = 0;
        protected Int64 e_menge = 0;
        protected String e_text = String.Empty;
        protected decimal e_epreis = 0.00m;
        protected decimal e_gpreis = 0.00m;
        protected String e_pf = String.Empty;
        /// <summary>
        /// Extra texts of the current item. Index 0 fills the EPOS TEXT column, and all non-empty
        /// entries go to EPOS_TEXT when the second entry is filled.
        /// </summary>
        protected List<string> ls_ZusatzText = new List<string>();
        protected String e_meinheit = String.Empty;
        /// <summary>
        /// Display unit printed in the item line, mapped from the QTY 109 unit code.
        /// </summary>
        protected String se_meinheit = String.Empty;
        protected String e_rufnummer = String.Empty;
        protected String e_referenz = String.Empty;
        /// <summary>
        /// Range and percentage values. D_MOA with qualifier 25 prints r_proz in the discount text
        /// and resets it to "0".
        /// </summary>
        protected String r_einh = String.Empty;
        protected String r_von = String.Empty;
        protected String r_bis = String.Empty;
        protected String r_proz = "0";

        /// <summary>
        /// Writers for the whole invoice, the cover sheet and the current Beleg. Each is null when
        /// its output option is off or between messages.
        /// </summary>
        protected StreamWriter fEDIAllesDatei;
        protected StreamWriter fEDIDeckblattDatei;
        protected StreamWriter fEDIBelegDatei;
        /// <summary>
        /// Beleg file paths of the current message. schreibedieEnden appends the closing block to
        /// each of them at UNT and then empties the list.
        /// </summary>
        protected List<string> lsEDIBelege = new List<string>();
        protected String sEDIDatei;

        /// <summary>
        /// Database command object shared by every read and write in this class; created in
        /// Initaliesiere.
        /// </summary>
        private cmd_BASIS Comand;
        /// <summary>
        /// Current invoice ID. H_UNH resets it to 0, get_ID_Rech sets it, and B_SPEICHERN may
        /// replace it with the ID returned for RECH_JJJJ_DATEN.
        /// </summary>
        private Int64 lon_ID_Rech;
        /// <summary>
        /// Invoice ID for which B_SCHREIBEN last started a Beleg file.
        /// </summary>
        private Int64 lon_ID_LetzteRech;
        private Int64 lon_ID_Rech_GEB;
        private Int64 lon_ID_RFN;
        /// <summary>
        /// Booking account row ID, or null when m_bkto is empty; it is part of the invoice key when
        /// set.
        /// </summary>
        private Int64? lon_ID_BKTO;
        /// <summary>
        /// IDs of the EPOS rows of the current message. The last entry links the extra texts, and
        /// leereSpeicher clears the list.
        /// </summary>
        private List<Int64> lon_ID_EPOS = new List<Int64>();

        /// <summary>
        /// Column, value, type and key lists of the last RECH_JJJJ_KENNUNG write, kept by
        /// get_ID_Rech so that B_SPEICHERN can rewrite that row with a new STAM_JJJJ_ID.
        /// </summary>
        public List<string> strTempSpalten_letzteRechKennung = new List<string>();
        public List<object> objTempWerte_letzteRechKennung = new List<object>();
        public List<object> objTempType_letzteRechKennung = new List<object>();
        public List<string> strTempKeySpalten_letzteRechKennung = new List<string>();

        /// <summary>
        /// Runs a full conversion of one file inside the constructor, with "." as ELFE, EDI and log
        /// folder. Initaliesiere turns each of them into ".\" by appending the backslash.
        /// </summary>
        public ARC_Konverter(string _sDatei, Boolean bo_Nutze_MS_DB, KonvertierungsWeg konvertierungsWeg)
            : base((new GL_Connection(bo_Nutze_MS_DB)).Connection, "ARC", bo_Nutze_MS_DB, konvertierungsWeg)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            str_DateiEndungKonvertiert = "K";
            Initaliesiere(".", ".", ".", (new GL_Connection(this.bo_Nutze_MS_DB)).Connection);
            doWork(_sDatei);
        }

        /// <summary>
        /// Sets up folders, the command object, the log and master data without processing a file.
        /// </summary>
        public ARC_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, System.Data.Common.DbConnection Con, Boolean bo_Nutze_MS_DB, KonvertierungsWeg konvertierungsWeg)
            : base(Con, "ARC", bo_Nutze_MS_DB, konvertierungsWeg)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);
        }

        private bool _bSichtbar = false;

        /// <summary>
        /// Converts the given file inside the constructor; bSichtbar chooses a message box over
        /// console output at the end. Stammdaten is created again only after doWork, so the
        /// conversion itself uses the instance from Initaliesiere.
        /// </summary>
        public ARC_Konverter(string _sDatei, string strPfad_EDIS, string strPfad_LOGS, System.Data.Common.DbConnection Con, bool bSichtbar, Boolean bo_Nutze_MS_DB, KonvertierungsWeg konvertierungsWeg)
            : base(Con, "ARC", bo_Nutze_MS_DB, konvertierungsWeg)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(".", strPfad_EDIS, strPfad_LOGS, Con);
            _bSichtbar = bSichtbar;
            str_DateiEndungKonvertiert = "K";
            doWork(_sDatei);
            Stammdaten = new Vorbelegung(Comand, this.bo_Nutze_MS_DB);           

        }

        /// <summary>
        /// Normalises the three folders to end with a backslash, sets the input mask to *.ARC, and
        /// creates and opens the command object. If opening fails, the exception is only printed,
        /// and the log and master-data objects are still created on the same command.
        /// </summary>
        protected void Initaliesiere(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, System.Data.Common.DbConnection Con)
        {

            if (!strPfad_ELFE.EndsWith(@"\")) { strPfad_ELFE += @"\"; }
            if (!strPfad_EDIS.EndsWith(@"\")) { strPfad_EDIS += @"\"; }
            if (!strPfad_LOGS.EndsWith(@"\")) { strPfad_LOGS += @"\"; }
            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            str_DateiEndungVorKonvertieren = "*.ARC";

            try
            {
                Comand = new cmd_BASIS(Con, this.bo_Nutze_MS_DB);

                // With the database flag, the command collects rows in its DataSet instead of
                // writing them straight to the database; DS_SPEICHERN copies them to the server
                // later.
                if(bo_Nutze_MS_DB == true)
                {
                    Comand.bo_SchreibeDS = true;
                    Comand.bo_SchreibeZuDB = false;
                }

                Comand.Connection.Open();
                // This throw lands in the catch below, so a connection that is not open also ends
                // up only as console output.
                if (Comand.Connection.State != System.Data.ConnectionState.Open) throw new Exception("Kein Verbindung zur Datenbank.[DTM_Konverter]");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            oDB_LOG = new DB_LOG_BASIS(Comand, this.bo_Nutze_MS_DB);
            //Stammdaten
            Stammdaten = new Vorbelegung(Comand, this.bo_Nutze_MS_DB);

        }
        /// <summary>
        /// Resets the message state and calls Start with the file name. It then derives sEDIDatei
        /// from sDatei, feeds the segments through doEDIDatei, runs the finishing steps, closes the
        /// connection and reports completion.
        /// </summary>
        private void doWork(String _sDatei)
        {
            iUNH = 0;
            iUNZ = 0;
            bIAR = false;
            bKopf = true;
            bDaten = false;
            bFuss = false;

            oLogDatei.Log("Beginne mit EDI Aufbereitung für Vodafone Festnetz ");
            Start(_sDatei);
            // Keeps the file name from after the last backslash up to and including the last dot.
            // For "C:\in\abc.ARC" the start is 6 and the length 9 - 5 = 4, giving "abc." after the
            // EDIS folder. A name without a dot gives a negative length and Substring throws.
            sEDIDatei = strPfad_EDIS + sDatei.Substring(sDatei.LastIndexOf(@"\") + 1, sDatei.LastIndexOf(".") - sDatei.LastIndexOf(@"\"));
            oLogDatei.Log("Quell-Datei: " + sEDIDatei);
            doEDIDatei();

            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für Vodafone Festnetz ");

            KonvertierenErfolgreichFertig();

            // Closes the shared connection; DS_SPEICHERN opens it again for each table it copies.
            Comand.Connection.Close();
            if (_bSichtbar) { MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für Vodafone Festnetz am " + DateTime.Now.ToString() + " Uhr "); }
            else { Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für Vodafone Festnetz am " + DateTime.Now.ToString() + " Uhr "); }
        }

        

        /// <summary>
        /// Same state reset as doWork for runs started by the base class, plus the output suffix
        /// "K" and a log header.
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

            oLogDatei.LeereLogZeile();
            oLogDatei.Log("Start EDI Aufbereitung für Vodafone Festnetz ");
        }

        /// <summary>
        /// Builds sEDIDatei like doWork, but from the shared TELIS.strPfad_EDIS instead of this
        /// instance's folder, before the base preprocessing runs.
        /// </summary>
        protected override void vorVerarbeitung()
        {
            sEDIDatei = TELIS.strPfad_EDIS + sDatei.Substring(sDatei.LastIndexOf(@"\") + 1, sDatei.LastIndexOf(".") - sDatei.LastIndexOf(@"\"));
            oLogDatei.Log(sEDIDatei);

            base.vorVerarbeitung();
        }
        /// <summary>
        /// Opens the ARC settings dialog with the current folders and configuration and returns its
        /// dialog result.
        /// </summary>
        public override DialogResult KonfiguriereKonverter(string _strTitel)
        {
            Dialogs.Konverter_ARC_Dialog f = new Dialogs.Konverter_ARC_Dialog(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, str_Modul, GL_Config);
            f.setTitelText(_strTitel);
            f.Refresh();
            return f.ShowDialog();
        }

  

        /// <summary>
        /// When the record limit was hit, logs the limit and how many Belege, invoices and items
        /// were skipped, before the base finishing steps.
        /// </summary>
        public override void KonvertierenErfolgreichFertig()
        {
            if (bool_CountRecordsAfertECO)
            {
                oLogDatei.Log("Grenze für die Eco " + GLCode.KON_ARC.getAnzahl().ToString() + " Version überschritten. (B:" + lon_TooManyRecordsInBeleg + "|R:" + lon_TooManyRecordsInRechnung + "|EP:" + lon_TooManyRecordsInEinzelposition + ")");
            }

            base.KonvertierenErfolgreichFertig();
        }

        /// <summary>
        /// Returns true when the limit from GLCode.KON_ARC.getAnzahl() is strictly greater than the
        /// number of records already stored for that year and month. With a limit of 100 and 100
        /// stored records it returns false.
        /// </summary>
        protected override bool WennECODann(string _sRechJahr, string _sRechMonat)
        {
            bool  bo_WennECODann = false;
            if (GLCode.KON_ARC.getAnzahl() > intNumberDataInMonth(_sRechJahr, _sRechMonat, Comand))
            {
                bo_WennECODann = true;
            }
            else
            {
                bo_WennECODann = false;
            }
            return bo_WennECODann;
        }

        /// <summary>
        /// Passes the shared command to the base lookup of the EDI file ID.
        /// </summary>
        protected override long? get_ID_EDI_DATEI(String str_Datei)
        {
            return get_ID_EDI_DATEI(str_Datei, Comand);
        }



        /// <summary>
        /// Same delegation for removing the current file from the file list.
        /// </summary>
        protected override void DeleteCurrentFileFromTheFileList()
        {
            DeleteCurrentFileFromTheFileList(Comand);
        }

        /// <summary>
        /// Records the transfer sequence number and transfer type for the current file through the
        /// shared command.
        /// </summary>
        protected void UpdateCurrentFileFromTheFileList(long lonIN_FOLGE, string strCH_TYP)
        {
            UpdateCurrentFileFromTheFileList(Comand, lonIN_FOLGE, strCH_TYP);
        }

        /// <summary>
        /// Reads from the configuration whether a file that was already read may be read again.
        /// </summary>
        protected override bool isDuplikatEinlesen()
        {
            return (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_ARC_Einlesen);
        }

        /// <summary>
        /// Dispatches one segment, with element 0 as the tag. UNH, ERROR and UNZ are counted or
        /// kept in every phase. The phase switches below run in sequence, so a segment that changes
        /// the phase is handled again by the next phase.
        /// </summary>
        public override void EDIZeile(List<String> sEdiZeile, long lonEdiZeile)
        {
            if (sEdiZeile.Count > 0)
            {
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

                // While bIAR is set, only UNT is looked at, and it ends the skipping.
                if (bIAR)
                {
                    if (sEdiZeile[0] == "UNT")
                    {
                        bIAR = false;
                    }
                }
                else
                {
                    // Header phase: each segment fills header fields. The first LIN opens the text
                    // files through H_LIN and switches to the data phase.
                    if (bKopf == true) // Kopf
                    {
                        switch (sEdiZeile[0])
                        {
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

                            case "LIN":
                                // Because bDaten is true after this case, the same LIN also passes
                                // through the data switch below. There the pending-item checks run
                                // before D_LIN starts the first item.
                                bKopf = false;
                                bDaten = true;
                                H_LIN(sEdiZeile);
                                break;
                        }
                    }
                    if (bDaten == true)
                    {
                        switch (sEdiZeile[0])
                        {
                            // A new LIN closes the previous item in a fixed order: first its text
                            // is written, then the Beleg totals and the item row are saved. Only
                            // then are the new LIN values read, since the save methods clear the
                            // item fields.
                            case "LIN":
                                B_SCHREIBEN();
                                if (bSpeichern == true && brechnung == true)
                                {
                                    B_SPEICHERN();
                                    bSpeichern = false;
                                }
                                if (bEpSpeichern == true && brechnung == true)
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

                            case "DTM":
                                D_DTM(sEdiZeile);
                                break;

                            case "QTY":
                                D_QTY(sEdiZeile);
                                break;

                            case "MOA":
                                // The header rate is copied into the item rate before each item
                                // amount, so an item TAX placed before its MOA is overwritten here
                                // and only a TAX after the MOA counts.
                                deUmsatzsteuersatzD = deUmsatzsteuersatzH;
                                D_MOA(sEdiZeile);
                                break;

                            case "LOC":
                                D_LOC(sEdiZeile);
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

                            // UNS flushes the last item the same way as LIN and moves to the
                            // footer phase.
                            case "UNS":
                                B_SCHREIBEN();
                                if (bSpeichern == true && brechnung == true)
                                {
                                    B_SPEICHERN();
                                    bSpeichern = false;
                                }
                                if (bEpSpeichern == true && brechnung == true)
                                {
                                    EPOS_SPEICHERN();
                                }
                                bDaten = false;
                                bFuss = true;
                                break;
                        }
                    }
                    // Footer phase: MOA sets message totals, and a TAX first writes the summary
                    // block to the text files. UNT closes the files, stores the invoice, switches
                    // back to the header phase and clears the message state.
                    if (bFuss == true)
                    {
                        switch (sEdiZeile[0])
                        {
                            case "MOA":
                                S_MOA(sEdiZeile);
                                break;

                            case "TAX":
                                S_SCHREIBEN(false);
                                S_TAX(sEdiZeile);
                                break;

                            case "UNT":
                                // The order matters: the text summary and R_SPEICHERN still need
                                // the address IDs and totals that S_UNT clears afterwards.
                                S_SCHREIBEN(true);
                                if (brechnung == true) { R_SPEICHERN(); }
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
                // An empty segment list sets bStoppen and nothing else.
                bStoppen = true;
            }
        }

        public override void RefRechIDErmitteln()
        {
            ErmittelRefRechID();
        }

        /// <summary>
        /// Links every EPOS row in ds_Ziel to the invoice row of its invoice number: RECH_ID gives
        /// the number, and the number gives the ID of the row with type R. Example: an item of
        /// Beleg 12 with number N gets the ID of invoice row N. A number without an R row gives -1,
        /// and a RECH_ID missing from RECH_JJJJ_KENNUNG gives -2.
        /// </summary>
        private void ErmittelRefRechID()
        {
            Dictionary<string, long> dic_RechnungIDs = new Dictionary<string, long>();
            Dictionary<long, string> dic_Rechnungsnummern = new Dictionary<long, string>();

            foreach (DataRow dr_Kennung in ds_Ziel.Tables["RECH_JJJJ_KENNUNG"].Rows)
            {
                if (dr_Kennung["CH_TYP_RB"].ToString() == "R")
                {
                    // Dictionary.Add throws on a second R row with the same number, and the
                    // following Add throws on a repeated ID_RECH.
                    dic_RechnungIDs.Add(dr_Kennung["RENU"].ToString(), (long)dr_Kennung["ID_RECH"]);
                }
                dic_Rechnungsnummern.Add((long)dr_Kennung["ID_RECH"], dr_Kennung["RENU"].ToString());
            }

            foreach (DataRow dr_Epos in ds_Ziel.Tables["EPOS"].Rows)
            {
                long lon_RechID = (long)dr_Epos["RECH_ID"];
                if (dic_Rechnungsnummern.ContainsKey(lon_RechID))
                {
                    string str_Renu = dic_Rechnungsnummern[lon_RechID];
                    if (dic_RechnungIDs.ContainsKey(str_Renu))
                    {
                        dr_Epos["REF_RECH_ID"] = dic_RechnungIDs[str_Renu];
                    }
                    else
                    {
                        dr_Epos["REF_RECH_ID"] = -1;
                    }
                }
                else
                {
                    dr_Epos["REF_RECH_ID"] = -2;
                }
            }
        }

        public override void SpeichernDataSet()
        {
            DS_SPEICHERN();
        }

        /// <summary>
        /// Only acts when rows were collected in the DataSet. It copies each table of ds_Ziel to
        /// the server with SqlBulkCopy and keeps the IDs assigned while collecting.
        /// </summary>
        private void DS_SPEICHERN()
        {
            if (Comand.bo_SchreibeZuDB == false)
            {
                    foreach (DataTable dt_Tabelle in ds_Ziel.Tables)
                    {

                        
                        // Asks sys.tables whether the table has an identity column; 1 means it has
                        // one.
                        long lon_TablesIdentityState = Comand.UpdateDataTableGetNewId("select cast(ic.is_identity as bigint) from sys.tables t left join sys.identity_columns ic on t.object_id = ic.object_id where t.name = '"+ dt_Tabelle.TableName + "'");


                        oLogDatei.Log("Beginne Import von " + dt_Tabelle.TableName + " mit " + dt_Tabelle.Rows.Count.ToString() + " Zeilen " + (Comand.dic_IDs.ContainsKey(dt_Tabelle.TableName) ? "mit " : "ohne ") + "Primärschlüssel");
                        // Identity insert is switched on only for tables that have an identity
                        // column and whose IDs cmd_BASIS tracked in dic_IDs, so the collected IDs
                        // can be written as they are.
                        if (Comand.dic_IDs.ContainsKey(dt_Tabelle.TableName) && lon_TablesIdentityState == 1)
                        {
                            Comand.UpdateDataTable("SET IDENTITY_INSERT " + dt_Tabelle.TableName + " ON");
                        }


                        // KeepIdentity writes the source ID values instead of letting the server
                        // generate new ones.
                        System.Data.SqlClient.SqlBulkCopyOptions connectionOptions = System.Data.SqlClient.SqlBulkCopyOptions.KeepIdentity;

                        System.Data.SqlClient.SqlBulkCopy bulkCopy = new System.Data.SqlClient.SqlBulkCopy((System.Data.SqlClient.SqlConnection)(Comand.Connection), connectionOptions, null);

                        // Set the destination table name
                        bulkCopy.DestinationTableName = dt_Tabelle.TableName;

                        // BulkCopyTimeout is given in seconds.
                        bulkCopy.BulkCopyTimeout = 50000;

                        // Columns are mapped by identical name, so every DataTable column must
                        // exist under the same name in the server table.
                        foreach (DataColumn dc_Column in dt_Tabelle.Columns)
                        {
                            bulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(dc_Column.ColumnName, dc_Column.ColumnName));
                        }

                        // Write to the destination table
                        try
                        {
                                // The connection is opened and closed around each table copy; a
                                // failure is passed on after the connection is closed.
                                Comand.Connection.Open();
                                bulkCopy.WriteToServer(dt_Tabelle);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        finally
                        {
                            Comand.Connection.Close();
                        }

                        // Afterwards identity insert is switched off again, and the identity seed
                        // is set to the last ID in dic_IDs, so later server inserts continue after
                        // the copied IDs.
                        if (Comand.dic_IDs.ContainsKey(dt_Tabelle.TableName) && lon_TablesIdentityState == 1)
                        {
                            Comand.UpdateDataTable("SET IDENTITY_INSERT " + dt_Tabelle.TableName + " OFF");
                            Comand.UpdateDataTable("DBCC CHECKIDENT (" + dt_Tabelle.TableName + ", reseed, " + Comand.dic_IDs[dt_Tabelle.TableName].ToString() + ")");
                        }

                        oLogDatei.Log("Import abgeschlossen!");
                    }
            }
        }



        /// <summary>
        /// Takes the fourth component of the fourth element as the item account.
        /// </summary>
        private void D_LOC(List<String> sEdiZeile)
        {
            List<String> sLOC_Daten = explode(cES, sEdiZeile[3], true, cRI);
            m_fkto = sLOC_Daten[3];
        }

        /// <summary>
        /// Clears the message state after UNT: address IDs, INV text and all per-message values.
        /// The writers were already closed by S_SCHREIBEN(true), so only the references are
        /// dropped.
        /// </summary>
        private void S_UNT(List<String> sEdiZeile)
        {
            lon_Adress_SE_ID = 0;
            lon_Adress_BY_ID = 0;
            lon_Adress_IV_ID = 0;
            lon_Adress_PK_ID = 0;
            sH_FTX = String.Empty;
            leereSpeicher();

            fEDIBelegDatei = null;
            fEDIDeckblattDatei = null;
            fEDIAllesDatei = null;
        }

        /// <summary>
        /// Only a TAX with qualifier 3 and type VTP counts; its rate is the fourth component of the
        /// fourth element.
        /// </summary>
        private void S_TAX(List<String> sEdiZeile)
        {
            if (sEdiZeile[1].Equals("3"))
            {
                List<String> sTAX = explode(cES, sEdiZeile[3], true, cRI);
                if (sEdiZeile[2].Equals("VTP"))
                {
                    deUmsatzsteuerDritte = StringToDecimal(sTAX[3]);
                }
            }
        }

        /// <summary>
        /// Finds or creates the invoice identity rows and returns the invoice ID. It upserts
        /// RECH_JJJJ_EDI_RFN by RFN code and the sender and information-office address IDs,
        /// STAM_BKTO by booking account, and RECH_JJJJ_KENNUNG by type, FKTO, booking account ID
        /// and invoice number. It then links the invoice to the EDI file once. Each column gets a
        /// value and a same-typed sample in the type list.
        /// </summary>
        private Int64 get_ID_Rech(String str_RechnungBeleg)
        {

            // Rech_Kopf
            List<String> strTempSpalten = new List<string>();
            List<object> objTempWerte = new List<object>();
            List<object> objTempType = new List<object>();
            List<string> strTempKeySpalten = new List<string>();

            strTempSpalten = new List<string>();
            objTempWerte = new List<object>();
            objTempType = new List<object>();
            strTempKeySpalten = new List<string>();


            strTempSpalten.Add("CH_RFN");
            objTempWerte.Add(m_rfn);
            objTempType.Add((h_rfn == null) ? "" : h_rfn);
            strTempKeySpalten.Add("CH_RFN");

            strTempSpalten.Add("SERVICEPROVIDER_ID");
            objTempWerte.Add(lon_Adress_SE_ID);
            objTempType.Add(lon_Adress_SE_ID);
            strTempKeySpalten.Add("SERVICEPROVIDER_ID");

            strTempSpalten.Add("AUSKUNFTSSTELLE_ID");
            objTempWerte.Add(lon_Adress_PK_ID);
            objTempType.Add(lon_Adress_PK_ID);
            strTempKeySpalten.Add("AUSKUNFTSSTELLE_ID");


            lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", strTempSpalten, objTempType, objTempWerte, "ID_RFN", strTempKeySpalten.ToArray());


            // Buchungskonto


            if (!m_bkto.Equals(String.Empty))
            {
                // A booking account row is only looked up when m_bkto is filled; otherwise the
                // invoice key has no BKTO_ID column.
                strTempSpalten = new List<string>();
                objTempWerte = new List<object>();
                objTempType = new List<object>();
                strTempKeySpalten = new List<string>();


                strTempSpalten.Add("VC_NAME");
                objTempWerte.Add(m_bkto);
                objTempType.Add((m_bkto == null) ? "" : m_bkto);
                strTempKeySpalten.Add("VC_NAME");



                lon_ID_BKTO = Comand.UpdateDataGetId("STAM_BKTO", strTempSpalten, objTempType, objTempWerte, "ID_BKTO", strTempKeySpalten.ToArray());
            }
            else
            {
                lon_ID_BKTO = null;
            }


            // Rech_Kopf

            strTempSpalten = new List<string>();
            objTempWerte = new List<object>();
            objTempType = new List<object>();
            strTempKeySpalten = new List<string>();



            strTempSpalten.Add("CH_TYP_RB");
            objTempWerte.Add(str_RechnungBeleg);
            objTempType.Add((str_RechnungBeleg == null) ? "" : str_RechnungBeleg);
            strTempKeySpalten.Add("CH_TYP_RB");

            strTempSpalten.Add("RFN_ID");
            objTempWerte.Add(lon_ID_RFN);
            objTempType.Add(lon_ID_RFN);

            strTempSpalten.Add("FKTO");
            objTempType.Add("");
            // Invoices ("R") use the booking account as FKTO and Belege ("B") the item account,
            // both cut to 35 characters. One invoice number therefore gives one R row and one B
            // row per distinct item account.
            if (str_RechnungBeleg.Equals("R"))
            {
                objTempWerte.Add(VariablerSubString(m_bkto, 0, 35));
            }
            else
            {
                objTempWerte.Add(VariablerSubString(m_fkto, 0, 35));
            }
            strTempKeySpalten.Add("FKTO");



            if (lon_ID_BKTO != null)
            {
                strTempSpalten.Add("BKTO_ID");
                objTempWerte.Add((Int64)lon_ID_BKTO);
                objTempType.Add(0L);
                strTempKeySpalten.Add("BKTO_ID");
            }
            else
            {
            }

            strTempSpalten.Add("RENU");
            objTempWerte.Add(m_renu);
            objTempType.Add((m_renu == null) ? "" : m_renu);
            strTempKeySpalten.Add("RENU");

            // The invoice date is mandatory: without DTM 3 the method logs and throws, which
            // aborts the save in progress.
            if (m_datum != null)
            {
                strTempSpalten.Add("DA_RECHDATUM");
                objTempWerte.Add(m_datum.Value.ToShortDateString());
                objTempType.Add((m_datum.Value.ToShortDateString() == null) ? "" : m_datum.Value.ToShortDateString());
            }
            else
            {
                doError("Kein RechnungsDatum gesetzt!");
                Console.WriteLine("Kein RechnungsDatum gesetzt!");
                throw new Exception("Kein RechnungsDatum gesetzt!");
            }

            strTempSpalten.Add("CH_RECHJAHR");
            objTempWerte.Add(sm_RechJahr);
            objTempType.Add((sm_RechJahr == null) ? "" : sm_RechJahr);

            strTempSpalten.Add("CH_RECHMONAT");
            objTempWerte.Add(sm_RechMonat);
            objTempType.Add((sm_RechMonat == null) ? "" : sm_RechMonat);

            // STAM_JJJJ_ID starts as DBNull; B_SPEICHERN fills it later through the saved column
            // lists.
            strTempSpalten.Add("STAM_JJJJ_ID");
            objTempWerte.Add(DBNull.Value);
            objTempType.Add(0L);


            // The lists are kept by reference, so when B_SPEICHERN changes the STAM_JJJJ_ID value
            // it changes this saved list too.
            lon_ID_Rech = Comand.UpdateDataGetId("RECH_JJJJ_KENNUNG", strTempSpalten, objTempType, objTempWerte, "ID_RECH", strTempKeySpalten.ToArray());
            strTempSpalten_letzteRechKennung = strTempSpalten;
            objTempWerte_letzteRechKennung = objTempWerte;
            objTempType_letzteRechKennung = objTempType;
            strTempKeySpalten_letzteRechKennung = strTempKeySpalten;

            // SetzeINFOTabellen gets the billing year and month of this invoice.
            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat, Comand);

            // RECH_JJJJ_EDI_DATEIEN

            if (lon_IDausEDI_DATEI != null)
            {
                // The link between invoice and EDI file is only inserted when getIDbyString finds
                // none, so repeated calls for the same invoice add one link.
                strTempSpalten = new List<string>();
                objTempWerte = new List<object>();
                objTempType = new List<object>();
                strTempKeySpalten = new List<string>();

                strTempSpalten.Add("RECH_ID");
                objTempWerte.Add(lon_ID_Rech);
                objTempType.Add(lon_ID_Rech);
                strTempKeySpalten.Add("RECH_ID");

                strTempSpalten.Add("RECH_EDI_ID");
                objTempWerte.Add(lon_IDausEDI_DATEI);
                objTempType.Add((lon_IDausEDI_DATEI != null) ? lon_IDausEDI_DATEI : 0);
                strTempKeySpalten.Add("RECH_EDI_ID");

                if (Comand.getIDbyString("RECH_JJJJ_EDI_DATEIEN", strTempSpalten.ToArray(), objTempWerte.ToArray(), "RECH_ID", strTempKeySpalten.ToArray()) < 0)
                {
                    Comand.InsertData("RECH_JJJJ_EDI_DATEIEN", strTempSpalten, objTempType, objTempWerte, strTempKeySpalten);
                }
                else
                {
                }
            }

            return lon_ID_Rech;
        }

        /// <summary>
        /// Stores the message totals at UNT, and past the record limit only counts the invoice.
        /// Otherwise it writes the invoice identity with type R, its type bits, one
        /// RECH_JJJJ_GEBUEHREN row with the totals and one RECH_JJJJ_DATEN row. Both paths end by
        /// clearing the item flags and the message state.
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
                        // Characters 3 to 6 of the culture-dependent short date string.
                        m_rechendate = m_datum.Value.ToShortDateString().Substring(2, 4);
                    }
                }

                // Collective invoices (RFN 383) are skipped completely when configured with
                // Nicht_Einlesen. The early return does the resets at the end of this method first.
                if (m_rfn.Equals("383")) { if ((enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_ARC) == enum_Konverter_Sammelrechnung.Nicht_Einlesen) { be_erstre = false; be_schlussre = false; be_aenderung = false; leereSpeicher(); return; } }

                // Collective invoices that are only read keep their identity rows but store zero
                // totals, and the item gross moves to the unit price.
                if (m_rfn.Equals("383")) { if ((enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_ARC) == enum_Konverter_Sammelrechnung.Nur_Einlesen) {e_epreis = e_gpreis; e_gpreis = 0.00m; M_Rech_MPAY = 0.00m; M_Rech_FIX = 0.00m; M_Rech_VAR = 0.00m; M_Rech_EIN = 0.00m; M_Rech_FREMD = 0.00m; M_Rech_RABATT = 0.00m; M_Rech_GUTSCHRIFT = 0.00m; M_Rech_NETTO = 0.00m; M_Rech_USTPFL = 0.00m; M_Rech_USTFIX = 0.00m; M_Rech_USTVAR = 0.00m; M_Rech_USTEIN = 0.00m; M_Rech_USTFREMD = 0.00m; M_Rech_USTRABATT = 0.00m; M_Rech_USTGUTSCHR = 0.00m; M_Rech_UST = 0.00m; M_Rech_BRUTTO = 0.00m; M_Rech_UEBERTRAG = 0.00m; M_Rech_GESAMT = 0.00m;} }

                if (m_rfn.Equals("383")) { if ((enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_ARC) == enum_Konverter_Sammelrechnung.Einlesen_und_Auswerten) {} }

                lon_ID_Rech = get_ID_Rech("R");
                enum_RECHSTATE bs_RECHSTATE = enum_RECHSTATE.NULL;

                String[] sDBFeldern = new String[2];
                Object[] oRowWert = new Object[2];
                Object[] oType = new Object[2];
                sDBFeldern[0] = "RECH_ID";
                oRowWert[0] = lon_ID_Rech;
                oType[0] = lon_ID_RFN;
                sDBFeldern[1] = "IN_RECHTYP";

                // Type bits combine: every invoice gets the Rechnung bit, plus the first, change,
                // final and collective bits collected during the message.
                bs_RECHSTATE |= enum_RECHSTATE.Rechnung;
                if (be_erstre) bs_RECHSTATE |= enum_RECHSTATE.Erstrechnung;
                if (be_aenderung) bs_RECHSTATE |= enum_RECHSTATE.Aenderung;
                if (be_schlussre) bs_RECHSTATE |= enum_RECHSTATE.Schlussrechnung;
                if (m_rfn.Equals("383")) bs_RECHSTATE |= enum_RECHSTATE.Sammel;

                oRowWert[1] = (Int64)bs_RECHSTATE;
                oType[1] = bs_RECHSTATE;

                // RECH_JJJJ_TYP is updated by RECH_ID with the combined bits.
                Comand.UpdateData("RECH_JJJJ_TYP", sDBFeldern, oType, oRowWert, "RECH_ID", lon_ID_Rech);

                List<String> sOwner = new List<string>();
                List<object> oRowWerte = new List<object>();
                List<object> oWerte = new List<object>();
                List<String> sKey = new List<string>();


                sOwner.Add("RECH_ID");
                oRowWerte.Add(lon_ID_Rech);
                oWerte.Add(lon_ID_Rech);
                sKey.Add("RECH_ID");

                sOwner.Add("USTpfl");
                oRowWerte.Add(M_Rech_USTPFL);
                oWerte.Add(M_Rech_USTPFL);

                sOwner.Add("FIX");
                oRowWerte.Add(M_Rech_FIX);
                oWerte.Add(M_Rech_FIX);

                sOwner.Add("VAR");
                oRowWerte.Add(M_Rech_VAR);
                oWerte.Add(M_Rech_VAR);

                sOwner.Add("UST_VAR");
                // Only the four tax columns are rounded to the configured decimal places in the
                // row values; the type samples keep the unrounded amounts.
                oRowWerte.Add(Math.Round(M_Rech_USTVAR, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces)));
                oWerte.Add(M_Rech_USTVAR);

                sOwner.Add("FREMD");
                oRowWerte.Add(M_Rech_FREMD);
                oWerte.Add(M_Rech_FREMD);

                sOwner.Add("UST_FREMD");
                oRowWerte.Add(Math.Round(M_Rech_USTFREMD, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces)));
                oWerte.Add(M_Rech_USTFREMD);

                sOwner.Add("GUTSCHRIFT");
                oRowWerte.Add(M_Rech_GUTSCHRIFT);
                oWerte.Add(M_Rech_GUTSCHRIFT);

                sOwner.Add("UST_GUTSCHRIFT");
                oRowWerte.Add(Math.Round(M_Rech_USTGUTSCHR, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces)));
                oWerte.Add(M_Rech_USTGUTSCHR);

                sOwner.Add("RABATT");
                oRowWerte.Add(M_Rech_RABATT);
                oWerte.Add(M_Rech_RABATT);

                sOwner.Add("UST_RABATT");
                oRowWerte.Add(Math.Round(M_Rech_USTRABATT, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces)));
                oWerte.Add(M_Rech_USTRABATT);

                sOwner.Add("EIN");
                oRowWerte.Add(M_Rech_EIN);
                oWerte.Add(M_Rech_EIN);

                sOwner.Add("UST_EIN");
                oRowWerte.Add(Math.Round(M_Rech_USTEIN, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces)));
                oWerte.Add(M_Rech_USTEIN);

                sOwner.Add("NETTO");
                oRowWerte.Add(M_Rech_NETTO);
                oWerte.Add(M_Rech_NETTO);

                sOwner.Add("UST");
                oRowWerte.Add(M_Rech_UST);
                oWerte.Add(M_Rech_UST);

                sOwner.Add("BRUTTO");
                oRowWerte.Add(M_Rech_BRUTTO);
                oWerte.Add(M_Rech_BRUTTO);

                sOwner.Add("UEBERTRAG");
                oRowWerte.Add(M_Rech_UEBERTRAG);
                oWerte.Add(M_Rech_UEBERTRAG);

                sOwner.Add("GESAMT");
                oRowWerte.Add(M_Rech_GESAMT);
                oWerte.Add(M_Rech_GESAMT);

                sOwner.Add("WAEHRUNG");
                oRowWerte.Add(m_waehrung);
                oWerte.Add((m_waehrung == null) ? "" : m_waehrung);

                // Inserts a new fee row and keeps its ID for the clean-up below.
                lon_ID_Rech_GEB = Comand.InsertDataGetNewId("RECH_JJJJ_GEBUEHREN", sOwner, oWerte, oRowWerte, "ID_RECH_JJJJ_GEB");

                List<string> strDatDaten = new List<string>();
                List<object> oRowWertenDat = new List<object>();
                List<object> objWerteDat = new List<object>();
                List<string> strKeyDaten = new List<string>();

                strDatDaten.Add("RECH_ID");
                oRowWertenDat.Add(lon_ID_Rech);
                objWerteDat.Add(lon_ID_Rech);
                strKeyDaten.Add("RECH_ID");

                // Optional data columns are only added when their value is filled.
                if (!m_kundennr.Equals(String.Empty))
                {
                    strDatDaten.Add("KUNDENNR");
                    oRowWertenDat.Add(m_kundennr);
                    objWerteDat.Add((m_kundennr == null) ? "" : m_kundennr);
                }

                if (m_vondate != null)
                {
                    strDatDaten.Add("VONDATE");
                    oRowWertenDat.Add(m_vondate.Value.ToShortDateString());
                    objWerteDat.Add((m_vondate.Value.ToShortDateString() == null) ? "" : m_vondate.Value.ToShortDateString());
                }
                if (m_bisdate != null)
                {
                    strDatDaten.Add("BISDAT");
                    oRowWertenDat.Add(m_bisdate.Value.ToShortDateString());
                    objWerteDat.Add((m_bisdate.Value.ToShortDateString() == null) ? "" : m_bisdate.Value.ToShortDateString());
                }

                if (!m_hauptrfn.Equals(String.Empty))
                {
                    strDatDaten.Add("HAUPTRFN");
                    oRowWertenDat.Add(m_hauptrfn);
                    objWerteDat.Add((m_hauptrfn == null) ? "" : m_hauptrfn);
                }

                if (m_faellig != null)
                {
                    strDatDaten.Add("FAELLIG");
                    oRowWertenDat.Add((m_faellig == null) ? "" : m_faellig.Value.ToShortDateString());
                    objWerteDat.Add((m_faellig.Value.ToShortDateString() == null) ? "" : m_faellig.Value.ToShortDateString());
                }

                if (!m_zahlart.Equals(String.Empty))
                {
                    strDatDaten.Add("ZAHLART");
                    oRowWertenDat.Add(m_zahlart);
                    objWerteDat.Add((m_zahlart == null) ? "" : m_zahlart);
                }
                // Address IDs are only written when NAD gave one. With a zero ID the column is
                // left out.
                if (lon_Adress_IV_ID > 0)
                {
                    strDatDaten.Add("ADRESSE_ID");
                    oRowWertenDat.Add(lon_Adress_IV_ID);
                    objWerteDat.Add(lon_Adress_IV_ID);
                }
                if (lon_Adress_BY_ID > 0)
                {
                    strDatDaten.Add("VERTRAGSPARTNER_ID");
                    oRowWertenDat.Add(lon_Adress_BY_ID);
                    objWerteDat.Add(lon_Adress_BY_ID);
                }

                try
                {
                    // If the data row cannot be inserted, the fee row inserted above is deleted
                    // again; exceptions from either step are ignored.
                    if (Comand.InsertData("RECH_JJJJ_DATEN", strDatDaten, objWerteDat, oRowWertenDat, strKeyDaten))
                    {
                    }
                    else
                    {
                        Comand.UpdateDataTable("DELETE FROM RECH_JJJJ_GEBUEHREN WHERE ID_RECH_JJJJ_GEB = " + lon_ID_Rech_GEB.ToString());
                    }
                }
                catch (Exception)
                {
                }

            }
            // These resets also run in the record-limit branch.
            be_erstre = false;
            be_schlussre = false;
            be_aenderung = false;

            leereSpeicher();
        }

        /// <summary>
        /// Writes the closing blocks of the text files. With bEnde (at UNT), the final tax line and
        /// free text go to the whole-invoice and cover files, which are closed when their option is
        /// on, and every Beleg file gets its end block. Without it (at a footer TAX), the full
        /// summary block goes to both files.
        /// </summary>
        private void S_SCHREIBEN(bool bEnde)
        {
            if (bEnde)
            {
                schreibedasENDE(fEDIAllesDatei);
                schreibedasENDE(fEDIDeckblattDatei);

                if (konvertierungsWeg.bo_DetailrechnungAlles)
                {
                    // Expects the writer opened by H_LIN of this message; with the option on and
                    // no LIN in the message, the writer is null here.
                    fEDIAllesDatei.Close();
                    fEDIAllesDatei.Dispose();
                }

                if (konvertierungsWeg.bo_DetailrechnungDeckblatt)
                {
                    fEDIDeckblattDatei.Close();
                    fEDIDeckblattDatei.Dispose();
                }
                fEDIAllesDatei = null;
                fEDIDeckblattDatei = null;
                schreibedieEnden();
            }
            else
            {
                // schreibeDenSatz clears bSpeichern, so it is set again before each call to get
                // the full summary block in both files.
                bSpeichern = true;

                schreibeDenSatz(fEDIAllesDatei, !bEnde);

                bSpeichern = true;

                schreibeDenSatz(fEDIDeckblattDatei, !bEnde);
            }
        }

        /// <summary>
        /// Closes the open Beleg writer. It then reopens each Beleg file of the message in append
        /// mode to add the same closing block with the invoice's tax summary and free text, and
        /// empties the list.
        /// </summary>
        private void schreibedieEnden()
        {
            if (fEDIBelegDatei != null && konvertierungsWeg.bo_DetailrechnungBeleg)
            {
                fEDIBelegDatei.Close();
                fEDIBelegDatei.Dispose();
                fEDIBelegDatei = null;
            }

            foreach (string strDatei in lsEDIBelege)
            {
                if (konvertierungsWeg.bo_DetailrechnungBeleg)
                {
                    fEDIBelegDatei = new StreamWriter(strDatei, true);
                    schreibedasENDE(fEDIBelegDatei);
                    fEDIBelegDatei.Close();
                    fEDIBelegDatei.Dispose();
                    fEDIBelegDatei = null;
                }
            }
            lsEDIBelege.Clear();
        }

        /// <summary>
        /// Writes a summary into one text file, but only when the Beleg or whole-invoice option is
        /// on, so the cover sheet gets no summary with only its own option. With bEnde and
        /// bSpeichern set it writes the full block of totals, and with bEnde and bSpeichern clear
        /// just the tax line. Without bEnde it writes the Beleg net sum before B_SCHREIBEN switches
        /// to a new Beleg file.
        /// </summary>
        private void schreibeDenSatz(StreamWriter sw_FileforRechnungsatz, bool bEnde)
        {
            if ((konvertierungsWeg.bo_DetailrechnungBeleg || konvertierungsWeg.bo_DetailrechnungAlles) && sw_FileforRechnungsatz != null)
            {
                if (bEnde)
                {
                    if (bSpeichern == true)
                    {
                        bSpeichern = false;

                        sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");

                        sw_FileforRechnungsatz.WriteLine("                                                  Summe der Positionsbeträge:                   " +
                            WaehrungsString(M_Rech_USTPFL.ToString("C"), 10, " ") + " " + m_waehrung);
                        sw_FileforRechnungsatz.WriteLine("                                                  Umsatzsteuer:                                 " +
                            WaehrungsString(M_Rech_UST.ToString("C"), 10, " ") + " " + m_waehrung);
                        sw_FileforRechnungsatz.WriteLine("                                                  Brutto:                                       " +
                            WaehrungsString(M_Rech_BRUTTO.ToString("C"), 10, " ") + " " + m_waehrung);

                        // Optional lines appear only for non-zero amounts.
                        if (m_sonst != 0.00m)
                        {
                            sw_FileforRechnungsatz.WriteLine("                                                  Andere T-Mobile Leistungen (brutto):          " +
                                WaehrungsString(m_sonst.ToString("C"), 10, " ") + " " + m_waehrung);
                        }
                        if (M_Rech_MPAY != 0.00m)
                        {
                            sw_FileforRechnungsatz.WriteLine("                                                  3rd Party Anbieter (brutto):                  " +
                                WaehrungsString(M_Rech_MPAY.ToString("C"), 10, " ") + " " + m_waehrung);
                        }
                        if (M_Rech_UEBERTRAG != 0.00m)
                        {
                            sw_FileforRechnungsatz.WriteLine("                                                  Übertrag Vormonat:                            " +
                                WaehrungsString(M_Rech_UEBERTRAG.ToString("C"), 10, " ") + " " + m_waehrung);
                        }
                        sw_FileforRechnungsatz.WriteLine("                                                                                              ================");
                        if (m_last != 0.00m)
                        {
                            sw_FileforRechnungsatz.WriteLine("                                                  Lastschriftbetrag:                            " +
                                WaehrungsString(m_last.ToString("C"), 10, " ") + " " + m_waehrung);
                        }
                        sw_FileforRechnungsatz.WriteLine("                                                  zu zahlender Betrag:                          " +
                            WaehrungsString(M_Rech_GESAMT.ToString("C"), 10, " ") + " " + m_waehrung);
                        sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");
                    }
                    else
                    {
                        sw_FileforRechnungsatz.WriteLine("   Enthaltene Umsatzsteuer  " + deUmsatzsteuersatzH.ToString("C") + " %  aus     " +
                            M_Rech_USTPFL.ToString("C") + " " + m_waehrung + ":     " + M_Rech_UST.ToString("C") + " " + m_waehrung);
                    }
                }
                else
                {
                    sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");
                    sw_FileforRechnungsatz.WriteLine("                                                  Summe der Positionsbeträge:                   " +
                        WaehrungsString(M_BS_NETTO.ToString("C"), 10, " ") + " " + m_waehrung);
                }
            }
        }
        /// <summary>
        /// Ends one text file with the tax line, the INV and SUR free texts and an underline; any
        /// of the three output options lets it write.
        /// </summary>
        private void schreibedasENDE(StreamWriter sw_FileforRechnungsatz)
        {
            if ((konvertierungsWeg.bo_DetailrechnungAlles || konvertierungsWeg.bo_DetailrechnungBeleg || konvertierungsWeg.bo_DetailrechnungDeckblatt) && sw_FileforRechnungsatz != null)
            {
                sw_FileforRechnungsatz.WriteLine("   Enthaltene Umsatzsteuer  " + WaehrungsString(deUmsatzsteuersatzH.ToString("C"), 7, " ") + " %  aus     " +
                    WaehrungsString(M_Rech_USTPFL.ToString("C"), 10, " ") + " " + m_waehrung + ":     " + WaehrungsString(M_Rech_UST.ToString("C"), 10, " ") + " " + m_waehrung);
                sw_FileforRechnungsatz.WriteLine("--------------------------------------------------------------------------------------------------------------");
                sw_FileforRechnungsatz.WriteLine(sH_FTX);
                sw_FileforRechnungsatz.WriteLine(sH_FTX_SUR);
                sw_FileforRechnungsatz.WriteLine("______________________________________________________________________________________________________________");
            }
        }
        /// <summary>
        /// Clears the per-message values after an invoice. The bank lists, header RFF values,
        /// contact data, tax rates, fee group, running Beleg sums and most ready-made header lines
        /// stay as they are, so a later message without such a segment reuses the earlier value.
        /// </summary>
        private void leereSpeicher()
        {
            m_fkto = String.Empty;
            m_kundennr = String.Empty;
            m_bkto = String.Empty;
            m_KST = String.Empty;
            m_feld2 = String.Empty;
            m_feld5 = String.Empty;
            bm_erstre = false;
            bm_schlussre = false;
            bm_aenderung = false;
            m_rechendate = String.Empty;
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
            m_datum = null;
            m_vondate = null;
            m_bisdate = null;
            m_waehrung = String.Empty;
            m_renu = String.Empty;
            m_hauptrfn = String.Empty;
            m_faellig = null;
            m_zahlart = String.Empty;
            sM_zDatum = null;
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
            M_WAEHRUNG = String.Empty;
            vorzeichen = 1;
            lon_ID_EPOS.Clear();
        }

        /// <summary>
        /// Writes the pending item to EPOS and its extra texts to EPOS_TEXT, and past the record
        /// limit only counts it. The item fields are cleared in both cases. Columns with empty
        /// values are left out when writing to the database, while in DataSet mode most of them are
        /// added anyway.
        /// </summary>
        private void EPOS_SPEICHERN()
        {
            if (bool_CountRecordsAfertECO)
            {
                lon_TooManyRecordsInEinzelposition++;
            }
            else
            {
                List<string> strTempSpalten = new List<string>();
                List<object> objTempType = new List<object>();
                List<object> objTempWerte = new List<object>();

                strTempSpalten.Add("RECH_ID");
                // Without an invoice ID yet, the item creates its Beleg identity here;
                // get_ID_Rech("B") sets lon_ID_Rech before the type sample reads it.
                if (!lon_ID_Rech.Equals(0))
                {
                    objTempWerte.Add(lon_ID_Rech);
                    objTempType.Add(lon_ID_Rech);
                }
                else
                {
                    objTempWerte.Add(get_ID_Rech("B"));
                    objTempType.Add(lon_ID_Rech);
                }

                strTempSpalten.Add("KUNDENNR");
                // KUNDENNR takes the booking account, not m_kundennr; an empty account is stored
                // as DBNull.
                if (!m_bkto.Equals(String.Empty))
                {
                    objTempWerte.Add(m_bkto);
                }
                else
                {
                    objTempWerte.Add(DBNull.Value);
                }
                objTempType.Add("");

                if (!e_fg_nr.Equals(String.Empty) || Comand.bo_SchreibeZuDB == false)
                {
                    strTempSpalten.Add("ARTIKELNR");
                    objTempWerte.Add(e_fg_nr);
                    objTempType.Add((e_fg_nr == null) ? String.Empty : e_fg_nr);
                }

                strTempSpalten.Add("VERBINDUNG");
                objTempWerte.Add(e_verbindung);
                objTempType.Add(e_verbindung);

                strTempSpalten.Add("MENGE");
                objTempWerte.Add(e_menge);
                objTempType.Add(e_menge);

                // The first extra text becomes the EPOS TEXT column. In DataSet mode the column
                // is always there, empty when the item has no extra text.
                if (ls_ZusatzText.Count > 0 && !ls_ZusatzText[0].Equals(String.Empty) || Comand.bo_SchreibeZuDB == false)
                {
                    strTempSpalten.Add("TEXT");
                    objTempWerte.Add(ls_ZusatzText.Count > 0 ? ls_ZusatzText[0] : String.Empty);
                    objTempType.Add((ls_ZusatzText.Count == 0 || ls_ZusatzText[0] == null) ? String.Empty : ls_ZusatzText[0]);
                }

                strTempSpalten.Add("EPREIS");
                objTempWerte.Add(e_epreis);
                objTempType.Add(e_epreis);

                strTempSpalten.Add("GPREIS");
                objTempWerte.Add(e_gpreis);
                objTempType.Add(e_gpreis);

                strTempSpalten.Add("UST");
                objTempWerte.Add(deUmsatzsteuersatzD);
                objTempType.Add(deUmsatzsteuersatzD);

                if (e_vondate != null || Comand.bo_SchreibeZuDB == false)
                {
                    strTempSpalten.Add("VONDATUM");
                    objTempWerte.Add((e_vondate != null) ? e_vondate.Value.ToShortDateString() : null);
                    objTempType.Add((e_vondate != null) ? e_vondate.Value.ToShortDateString() : String.Empty);
                }
                if (e_bisdate != null || Comand.bo_SchreibeZuDB == false)
                {
                    strTempSpalten.Add("BISDATUM");
                    objTempWerte.Add((e_bisdate != null) ? e_bisdate.Value.ToShortDateString() : null);
                    objTempType.Add((e_bisdate != null) ? e_bisdate.Value.ToShortDateString() : String.Empty);
                }

                // The product family is looked up or created in EPOS_CTPF by family and RFN code.
                // A negative ID is only kept in DataSet mode.
                if (!e_pf.Equals(String.Empty) || Comand.bo_SchreibeZuDB == false)
                {
                    List<string> strTempSpaltenLokal = new List<string>();
                    List<object> objTempTypeLokal = new List<object>();
                    List<object> objTempWerteLokal = new List<object>();
                    List<string> strTempKeySpalten = new List<string>();

                    strTempSpaltenLokal.Add("CH_PRODFAM_IDS");
                    objTempWerteLokal.Add(e_pf);
                    objTempTypeLokal.Add((e_pf == null) ? "" : e_pf);
                    strTempKeySpalten.Add("CH_PRODFAM_IDS");

                    strTempSpaltenLokal.Add("CH_RFN");
                    objTempWerteLokal.Add(m_rfn);
                    objTempTypeLokal.Add((m_rfn == null) ? "" : m_rfn);
                    strTempKeySpalten.Add("CH_RFN");

                    Int64 lon_CH_PRODFAM_ID = Comand.UpdateDataGetId("EPOS_CTPF", strTempSpaltenLokal, objTempTypeLokal, objTempWerteLokal, "ID_EPOS_CTPF", strTempKeySpalten.ToArray());

                    if (lon_CH_PRODFAM_ID >= 0 || Comand.bo_SchreibeZuDB == false)
                    {
                        strTempSpalten.Add("CH_PRODFAM_ID");
                        objTempWerte.Add(lon_CH_PRODFAM_ID);
                        objTempType.Add(lon_CH_PRODFAM_ID);
                    }
                }

                // The fee group row in EPOS_CTGGRUPPE is looked up or created with the group and
                // the RFN code, the latter cut to 4 characters.
                if (ie_ggruppe != null || se_ggruppe != null)
                {
                    List<string> strTempSpaltenLokal = new List<string>();
                    List<object> objTempWerteLokal = new List<object>();
                    List<object> objTempTypeLokal = new List<object>();
                    List<string> strTempKeySpalten = new List<string>();

                    if (ie_ggruppe != null)
                    {
                        strTempSpaltenLokal.Add("CH_GEBGRUPPE_IDS");
                        // "{00}" formats like "{0}", so group 75 becomes "75".
                        objTempWerteLokal.Add(String.Format("{00}", ie_ggruppe));
                        objTempTypeLokal.Add(ie_ggruppe != null ? ie_ggruppe : 0);
                        strTempKeySpalten.Add("CH_GEBGRUPPE_IDS");
                    }
                    else if (se_ggruppe != null)
                    {
                        // Text groups longer than 8 characters store the first 8 as code and the
                        // full text as VC_NAME, with only the RFN code as key. A text of exactly 8
                        // characters adds no group column.
                        if (se_ggruppe.Length > 8)
                        {
                            strTempSpaltenLokal.Add("CH_GEBGRUPPE_IDS");
                            objTempWerteLokal.Add(se_ggruppe.Substring(0, 8));
                            objTempTypeLokal.Add((se_ggruppe.Substring(0, 8) == null) ? String.Empty : se_ggruppe.Substring(0, 8));

                            strTempSpaltenLokal.Add("VC_NAME");
                            objTempWerteLokal.Add(se_ggruppe);
                            objTempTypeLokal.Add(ie_ggruppe != null ? ie_ggruppe : 0);
                        }
                        else if (se_ggruppe.Length < 8)
                        {
                            strTempSpaltenLokal.Add("CH_GEBGRUPPE_IDS");
                            objTempWerteLokal.Add(se_ggruppe);
                            objTempTypeLokal.Add((se_ggruppe == null) ? String.Empty : se_ggruppe);
                            strTempKeySpalten.Add("CH_GEBGRUPPE_IDS");
                        }
                    }

                    strTempSpaltenLokal.Add("CH_RFN");
                    objTempWerteLokal.Add(VariablerSubString(m_rfn, 0, 4));
                    objTempTypeLokal.Add((m_rfn == null) ? String.Empty : m_rfn);
                    strTempKeySpalten.Add("CH_RFN");

                    Int64 lon_CH_GEBGRUPPE_ID = Comand.UpdateDataGetId("EPOS_CTGGRUPPE", strTempSpaltenLokal, objTempTypeLokal, objTempWerteLokal, "ID_EPOS_GEBGRUPPE", strTempKeySpalten.ToArray());

                    if (lon_CH_GEBGRUPPE_ID >= 0)
                    {
                        strTempSpalten.Add("CH_GEBGRUPPE_ID");
                        objTempWerte.Add(lon_CH_GEBGRUPPE_ID);
                        objTempType.Add(lon_CH_GEBGRUPPE_ID);
                    }
                }

                // m_datum.Value needs an invoice date. In DataSet mode this branch runs even when
                // the date is null, and .Value then throws.
                if (m_datum != null || Comand.bo_SchreibeZuDB == false)
                {
                    strTempSpalten.Add("EXDATE");
                    objTempWerte.Add(m_datum.Value.ToShortDateString());
                    objTempType.Add((m_datum.Value.ToShortDateString() == null) ? "" : m_datum.Value.ToShortDateString());
                }

                if (!m_waehrung.Equals(String.Empty) || Comand.bo_SchreibeZuDB == false)
                {
                    strTempSpalten.Add("WAEHRUNG");
                    objTempWerte.Add(m_waehrung);
                    objTempType.Add((m_waehrung == null) ? "" : m_waehrung);
                }

                if (!e_meinheit.Equals(String.Empty) || Comand.bo_SchreibeZuDB == false)
                {
                    strTempSpalten.Add("MEINHEIT");
                    objTempWerte.Add(e_meinheit);
                    objTempType.Add((e_meinheit == null) ? "" : e_meinheit);
                }

                // The item phone number falls back to the main number from IMD F.
                if (!e_rufnummer.Equals(String.Empty) || !m_hauptrfn.Equals(String.Empty) || Comand.bo_SchreibeZuDB == false)
                {
                    strTempSpalten.Add("RUFNUMMER");
                    if (!e_rufnummer.Equals(String.Empty))
                    {
                        objTempWerte.Add(e_rufnummer);
                        objTempType.Add((e_rufnummer == null) ? "" : e_rufnummer);
                    }
                    else
                    {
                        objTempWerte.Add(m_hauptrfn);
                        objTempType.Add((m_hauptrfn == null) ? "" : m_hauptrfn);
                    }
                }

                if (!e_referenz.Equals(String.Empty) || Comand.bo_SchreibeZuDB == false)
                {
                    strTempSpalten.Add("REFERENZ");
                    objTempWerte.Add(e_referenz);
                    objTempType.Add((e_referenz == null) ? "" : e_referenz);
                }


                // The new EPOS ID is remembered; the extra text rows below use the last entry.
                lon_ID_EPOS.Add(Comand.InsertDataGetNewId("EPOS", strTempSpalten, objTempType, objTempWerte, "ID_EPOS"));

                List<String> sOwner = new List<string>();
                List<object> oRowWerte = new List<object>();
                List<object> oTypes = new List<object>();
                List<String> sKeys = new List<string>();


                Int64 i_PositionInEpos = 0;
                // Extra text rows are only written when a second entry is filled. Then every
                // non-empty entry, including the first, gets a row whose position counts the
                // non-empty entries from 0.
                if (ls_ZusatzText.Count > 1 && !ls_ZusatzText[1].Equals(String.Empty))
                {
                    foreach (string str_Text in ls_ZusatzText)
                    {
                        if (str_Text.Equals(String.Empty)) continue;

                        sOwner.Add("EPOS_ID");
                        oRowWerte.Add(lon_ID_EPOS[lon_ID_EPOS.Count - 1]);
                        oTypes.Add(lon_ID_EPOS[lon_ID_EPOS.Count - 1]);
                        sKeys.Add("EPOS_ID");


                        sOwner.Add("VC_TEXT");
                        oRowWerte.Add(str_Text);
                        oTypes.Add((str_Text == null) ? String.Empty : str_Text);
                        sKeys.Add("VC_TEXT");

                        sOwner.Add("IN_POSITION");
                        oRowWerte.Add(i_PositionInEpos);
                        oTypes.Add(i_PositionInEpos);
                        sKeys.Add("IN_POSITION");


                        Comand.InsertData("EPOS_TEXT", sOwner, oTypes, oRowWerte, sKeys);

                        i_PositionInEpos++;
                        sOwner.Clear();
                        oRowWerte.Clear();
                    }
                }

                bEpSpeichern = false;
            }

            // leere
            e_vondate = null;
            // Item fields are cleared after the save or the count. e_rufnummer, se_meinheit and
            // the fee group stay until D_LIN or the IMD handlers overwrite them.
            e_bisdate = null;
            e_fg_nr = String.Empty;
            e_verbindung = 0;
            e_menge = 0;
            e_text = String.Empty;
            e_epreis = 0.00m;
            e_gpreis = 0.00m;
            e_pf = String.Empty;
            ls_ZusatzText.Clear();
            e_meinheit = String.Empty;
            e_referenz = String.Empty;
        }

        private void EPOS_SCHREIBEN()
        {
            if (fEDIBelegDatei == null)
            {
                schreibeDenHeader(fEDIBelegDatei, true);
            }
        }

        /// <summary>
        /// Sets message totals from footer MOA segments: the qualifier picks the field and the
        /// amount gets the document sign. For a credit note (sign -1), MOA 9 with 100.00 sets
        /// M_Rech_GESAMT to -100.00.
        /// </summary>
        private void S_MOA(List<String> sEdiZeile)
        {
            List<String> sMOA = explode(cES, sEdiZeile[1], cRI);
            decimal deMOA = StringToDecimal(sMOA[1]);

            switch (sMOA[0])
            {
                case "9":  // Rechnungsbetrag MonatUST ENDBETRAG
                    M_Rech_GESAMT = deMOA * vorzeichen;

                    break;

                case "77":  // Gesamtumsatz DatenUST ENDBETRAG
                    M_Rech_BRUTTO = deMOA * vorzeichen;

                    // For EMM the gross amount is also the amount due.
                    if (m_rfn.Equals("EMM"))
                    {
                        M_Rech_GESAMT = deMOA * vorzeichen;
                    }
                    break;

                case "79":  // Gesamtumsatz ohne Mehrwertsteuer DatenNETTO NETTO
                    M_Rech_NETTO = deMOA * vorzeichen;
                    break;

                case "125":  // Zu zahlender Betrag jjj/n DatenUST
                    // The taxable amount is only taken while still zero, so the first MOA 125 of
                    // the message wins.
                    if (M_Rech_USTPFL == 0M) { M_Rech_USTPFL = deMOA * vorzeichen; }
                    break;

                case "124":  // Mehrwertsteuer NETTO
                    // Nur übernehmen, falls noch nicht aus den Einzelpositionen gesetzt
                    if (M_Rech_UST == 0M) { M_Rech_UST = deMOA * vorzeichen; }
                    break;

                case "136":
                    M_Rech_UEBERTRAG = deMOA * vorzeichen;
                    break;

                case "132":
                    M_Rech_MPAY = deMOA * vorzeichen;
                    break;

                case "264":
                    m_sonst = deMOA * vorzeichen;
                    break;
                case "211":
                    m_last = deMOA * vorzeichen;
                    break;
            }
        }

        /// <summary>
        /// Reads unit, start and end of a range from the second element.
        /// </summary>
        private void D_RNG(List<String> sEdiZeile)
        {
            List<String> sRNG = explode(cES, sEdiZeile[2], cRI);
            r_einh = sRNG[0];
            r_von = sRNG[1];
            r_bis = sRNG[2];
        }

        /// <summary>
        /// Keeps the percentage that the next discount text prints.
        /// </summary>
        private void D_PCD(List<String> sEdiZeile)
        {
            List<String> sPCD = explode(cES, sEdiZeile[1], cRI);
            r_proz = sPCD[1];
        }

        private void D_COM(List<String> sEdiZeile)
        {
            List<String> sCOM = explode(cES, sEdiZeile[1], cRI);
            switch (sCOM[1])
            {
                case "FX":
                    String sFax = sCOM[1];
                    break;

                case "TE":
                    String sTel = sCOM[1];
                    break;

                case "EM":
                    String sEM = sCOM[1];
                    break;

                case "AH":
                    String sINT = sCOM[1];
                    break;
            }
        }

        /// <summary>
        /// Item NAD: DP gives the cost centre from element 2 and a cost centre user from element 4,
        /// which is also added as extra text. SU adds elements 2 and 3 as extra texts. The count
        /// checks skip elements that are missing.
        /// </summary>
        private void D_NAD(List<String> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "DP":
                    if (sEdiZeile.Count >= 3) { m_KST = sEdiZeile[2]; }
                    if (sEdiZeile.Count >= 5) { m_feld5 = sEdiZeile[4]; ls_ZusatzText.Add(sEdiZeile[4]); }
                    break;

                case "SU":
                    if (sEdiZeile.Count >= 3) { ls_ZusatzText.Add(sEdiZeile[2]); }
                    if (sEdiZeile.Count >= 4) { ls_ZusatzText.Add(sEdiZeile[3]); }
                    break;
            }
        }

        /// <summary>
        /// Takes the last component of the last element as item rate; EDIZeile overwrites it with
        /// the header rate at the next item MOA.
        /// </summary>
        private void D_TAX(List<String> sEdiZeile)
        {
            List<String> sTAX = explode(cES, sEdiZeile[sEdiZeile.Count - 1], true, cRI);
            deUmsatzsteuersatzD = StringToDecimal(sTAX[sTAX.Count - 1]);
        }

        /// <summary>
        /// Item references. With bABBV or bTTDN the value builds the item account, set at level 0
        /// and appended at level 1. Otherwise the qualifier decides whether it becomes the item
        /// reference or a labelled extra text.
        /// </summary>
        private void D_RFF(List<String> sEdiZeile)
        {
            List<String> sRFF = explode(cES, sEdiZeile[1], cRI);
            if (bABBV || bTTDN)
            {
                if (iStufe == 0)
                {
                    m_fkto = sRFF[1];
                }
                if (iStufe == 1)
                {
                    m_fkto += sRFF[1];
                }
            }
            else
            {
                switch (sRFF[0])
                {
                    case "ADE":
                        // For collective invoices that are read and evaluated, ADE is the item
                        // reference; otherwise it is shown as extra text.
                        if (m_rfn.Equals("383") && ((enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_ARC)).Equals(enum_Konverter_Sammelrechnung.Einlesen_und_Auswerten))
                        {
                            e_referenz = sRFF[1];
                        }
                        else
                        {
                            ls_ZusatzText.Add("Buchungskonto (bei Sammelrechnungen): " + sRFF[1]);
                        }
                        break;

                    case "CT":
                        e_referenz = sRFF[1];
                        break;

                    case "INN":
                        ls_ZusatzText.Add("Rufnummer nach der Umschaltung: " + sRFF[1]);
                        break;

                    case "INO":
                        ls_ZusatzText.Add("Rufnummer vor der Umschaltung: " + sRFF[1]);
                        break;

                    case "IV":
                        ls_ZusatzText.Add("Rechnungsnummer: " + sRFF[1]);
                        break;

                    case "AGY":
                        ls_ZusatzText.Add("Rufnummer (aus dem Referenzbeleg: " + sRFF[1]);
                        break;

                    case "LI":
                        ls_ZusatzText.Add("Globale Referenznummer (Verbindung zum Auskunftssystem): " + sRFF[1]);
                        break;
                }
            }
        }

        /// <summary>
        /// Takes the unit price from the second component and marks both the Beleg and the item as
        /// pending.
        /// </summary>
        private void D_PRI(List<String> sEdiZeile)
        {
            List<String> sPRI = explode(cES, sEdiZeile[1], cRI);
            e_epreis = StringToDecimal(sPRI[1]);
            bSpeichern = true;
            bEpSpeichern = true;
        }

        /// <summary>
        /// Item amounts. MOA 38 and 66 set the signed gross price and mark a Beleg save, but a
        /// third component 9 turns the amount into an informational unit price with gross 0 and no
        /// Beleg save. Every MOA marks the item as pending.
        /// </summary>
        private void D_MOA(List<String> sEdiZeile)
        {
            List<String> sMOA = explode(cES, sEdiZeile[1], cRI);
            decimal deMOA = StringToDecimal(sMOA[1]);
            switch (sMOA[0])
            {
                case "38":  // Monatsbetrag ohne Steuer
                    e_gpreis = deMOA * vorzeichen;
                    bSpeichern = true;

                    // Example: "38:12.50:9" with sign 1 gives e_epreis 12.50, e_gpreis 0 and no
                    // Beleg totals.
                    if (sMOA.Count > 2)
                    {
                        if (sMOA[2].Equals("9"))
                        {
                            e_epreis = e_gpreis;
                            e_gpreis = 0;
                            bSpeichern = false;
                        }
                    }

                    break;

                case "25":  // Rabatt auf eine Rechnungsposition
                    ls_ZusatzText.Add(" Rabatt " + r_proz + " % aus " + deMOA.ToString());
                    r_proz = "0";
                    // The discount amount replaces the gross price without the document sign.
                    e_gpreis = deMOA;
                    break;

                case "66":  // Transfer
                    e_gpreis = deMOA * vorzeichen;
                    bSpeichern = true;

                    if (sMOA.Count > 2)
                    {
                        if (sMOA[2].Equals("9"))
                        {
                            e_epreis = e_gpreis;
                            e_gpreis = 0;
                            bSpeichern = false;
                        }
                    }

                    break;

                default:
                    // Qualifiers starting with T add an information note, and the amount becomes
                    // the unit price only if no price is set yet. An empty qualifier makes
                    // Substring throw.
                    if (sMOA[0].Substring(0, 1).Equals("T"))
                    {
                        ls_ZusatzText.Add(" Informationsbetrag");
                        if (e_epreis == 0.0m && e_gpreis == 0.0m) { e_epreis = deMOA; }
                    }
                    break;
            }

            bEpSpeichern = true;
        }

        /// <summary>
        /// Adds each component of the fifth element as extra text.
        /// </summary>
        private void D_FTX(List<String> sEdiZeile)
        {
            List<String> sFTX = explode(cES, sEdiZeile[4], true, cRI);

            foreach (String strSub in sFTX)
            {
                ls_ZusatzText.Add(strSub);
            }
        }

        /// <summary>
        /// Item dates: the first element is split at ":", and qualifier 48 is ignored. The value is
        /// read as yyyyMMdd. An unreadable year becomes 1990 and an unreadable month or day becomes
        /// 1, while a readable but impossible date makes the DateTime constructor throw.
        /// </summary>
        private void D_DTM(List<String> sEdiZeile)
        {
            List<String> sDTM = explode(":", sEdiZeile[1]);

            if (sDTM[0].Equals("48"))
            {
            }
            else
            {
                int izj = 2000;
                try { izj = int.Parse(sDTM[1].Substring(0, 4)); } catch { izj = 1990; }

                int izm = 1;
                try { izm = int.Parse(sDTM[1].Substring(4, 2)); } catch { izm = 1; }

                int izt = 1;
                try { izt = int.Parse(sDTM[1].Substring(6, 2)); } catch { izt = 1; }

                DateTime dDatum = new DateTime(izj, izm, izt);

                switch (sDTM[0])
                {
                    // Qualifiers 7 and 194 set the item start and 126 and 206 the end; 18 and 36
                    // also mark first or final billing and a change.
                    case "7":  // Transferdatum         Von Position
                        e_vondate = dDatum;
                        break;

                    case "18": // Erstrechnung
                        e_vondate = dDatum;

                        be_erstre = true;
                        be_aenderung = true;
                        break;

                    case "36": // Schlußrechnung
                        e_bisdate = dDatum;

                        be_schlussre = true;
                        be_aenderung = true;
                        break;
                    case "126":
                        e_bisdate = dDatum;
                        break;

                    case "194":
                        e_vondate = dDatum;
                        break;

                    case "206":
                        e_bisdate = dDatum;
                        break;
                }
            }
        }

        /// <summary>
        /// QTY 107 and QTY 109 set the unit of measure. CO quantities count connections
        /// (e_verbindung), while all other quantities set e_menge. A value that cannot be read
        /// becomes -1.
        /// </summary>
        private void D_QTY(List<String> sEdiZeile)
        {
            // The first component picks the meaning; QTY 107 and 109 read the unit from the third
            // component, which must exist for them.
            List<String> sQTY = explode(cES, sEdiZeile[1], cRI);
            switch (sQTY[0])
            {
                // Quantities 3 and 61 only mark the item as a change before the count below.
                case "3":
                case "61":
                    be_aenderung = true;
                    break;

                case "47":
                    break;       // Posten

                case "107":  // Gesamtmenge
                    // Unknown units are stored as they come. QTY 107 expects a third component.
                    switch (sQTY[2])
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
                            e_meinheit = sQTY[2];
                            break;
                    }
                    break;

                case "109":  // Frei
                    switch (sQTY[2])
                    {
                        case "SEC":
                            se_meinheit = "Sek.";
                            break;

                        case "BYT":
                            se_meinheit = "Byte";
                            break;

                        case "SEI":
                            se_meinheit = "Seiten";
                            break;

                        case "SMS":
                            se_meinheit = "SMS";
                            break;

                        case "TAK":
                            se_meinheit = "Takte";
                            break;

                        case "MBS":
                            se_meinheit = "Mbps";
                            break;

                        // This case only matches the exact text "MIN Minuten".
                        case "MIN Minuten":
                            se_meinheit = "Min.";
                            break;

                        case "MMS":
                            se_meinheit = "MMS";
                            break;

                        case "MTR":
                            se_meinheit = "m";
                            break;

                        case "KM":
                            se_meinheit = "Km";
                            break;

                        case "BPS":
                            se_meinheit = "bps";
                            break;

                        case "KBS":
                            se_meinheit = "Kbps";
                            break;

                        case "SEG":
                            se_meinheit = "Seg.";
                            break;

                        case "KB":
                            se_meinheit = "KByte";
                            break;

                        case "MB":
                            se_meinheit = "MByte";
                            break;

                        case "ZSK":
                            se_meinheit = "s";
                            break;

                        case "XXX":
                            se_meinheit = "euro";
                            break;

                        case "GB":
                            se_meinheit = "GByte";
                            break;

                        case "NDF":
                            se_meinheit = "noMU";
                            break;

                        case "EVT":
                            se_meinheit = "Events";
                            break;

                        case "SER":
                            se_meinheit = "Dienst€";
                            break;

                        case "STK":
                            se_meinheit = "Stück";
                            break;

                        case "EML":
                            se_meinheit = "email(s)";
                            break;
                        case "KNL":
                            se_meinheit = "Kanäle ";
                            break;

                        default:
                            break;
                    }
                    // QTY 109 also stores the raw unit code as e_meinheit, replacing any value
                    // from an earlier QTY 107.
                    e_meinheit = sQTY[2];
                    try { e_menge = long.Parse(sQTY[1]); }
                    catch { e_menge = -1; }

                    break;
            }

            // Every QTY ends here, including 3, 47 and 61, and sets a count from the second
            // component, which therefore must exist.
            if (sQTY.Count > 2 && sQTY[2].Equals("CO"))
            {
                try { e_verbindung = long.Parse(sQTY[1]); }
                catch { e_verbindung = -1; }
            }
            else
            {
                try { e_menge = long.Parse(sQTY[1]); }
                catch { e_menge = -1; }
            }
        }

        /// <summary>
        /// Item PIA: at level 1 the first component is the phone number, and at level 2 an SA code
        /// with qualifier 128 gives the article number.
        /// </summary>
        private void D_PIA(List<String> sEdiZeile)
        {
            List<String> sPIA = explode(cES, sEdiZeile[2], true, cRI);

            if (iStufe == 1)
            {
                e_rufnummer = sPIA[0];
            }

            if (iStufe == 2)
            {
                if (sPIA[1].Equals("SA"))
                {
                    switch (sPIA[2])
                    {
                        case "128":  //Übr
                            e_fg_nr = sPIA[0];
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Routes IMD by its type: F and C by LIN level, E by description code, and B only in 95A
        /// messages.
        /// </summary>
        private void D_IMD(List<String> sEdiZeile)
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
                    if (sVersion.Equals("95A"))
                        D_IMD_B(sEdiZeile);
                    break;

                case "E":
                    D_IMD_E(sEdiZeile);
                    break;
            }
        }

        /// <summary>
        /// Qualifier 128 sets the main item text; the other listed qualifiers add the fourth
        /// component as extra text.
        /// </summary>
        private void D_IMD_E(List<String> sEdiZeile)
        {
            List<String> sIMD = explode(cES, sEdiZeile[3], true, cRI);

            switch (sIMD[1])
            {
                case "161":
                    ls_ZusatzText.Add(sIMD[3]);
                    break;

                case "135":  //Info Aufkommen
                    ls_ZusatzText.Add(sIMD[3]);
                    break;

                case "132":  //Info Rechnung
                    ls_ZusatzText.Add(sIMD[3]);
                    break;

                case "128":
                    e_text = sIMD[3];
                    break;

                case "108":  //Info Entgelt
                    ls_ZusatzText.Add(sIMD[3]);
                    break;

                case "126":  //Info Rechnung
                    ls_ZusatzText.Add(sIMD[3]);
                    break;

                case "151":
                    ls_ZusatzText.Add(sIMD[3]);
                    break;
            }
        }

        /// <summary>
        /// IMD F: z88 and F88 set the main number. The LIN level then decides whether the fourth
        /// component is the account (level 0), the phone number (level 1) or item text (level 3).
        /// </summary>
        private void D_IMD_F(List<String> sEdiZeile)
        {
            List<String> sIMD = explode(cES, sEdiZeile[3], cRI);

            switch (sIMD[0])
            {
                case "z88":  // FD Beginn Rechnungsrahmen
                    m_hauptrfn = sIMD[3];
                    break;

                case "F88":  // FD Beginn Hauptfernmelderechnungskonto
                    m_hauptrfn = sIMD[3];
                    break;
            }

            if (iStufe == 0)
            {
                m_fkto = sIMD[3];
                sFKTO = "-  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  - " + Environment.NewLine;
                sFKTO = sFKTO + "Verrechnungsnummer : " + m_fkto;

                // A fifth component at level 0 overrides the main number set above.
                if (sIMD.Count > 4)
                {
                    m_hauptrfn = sIMD[4];
                }
            }

            if (iStufe == 1)
            {
                if (sIMD.Count >= 5)
                {
                    e_rufnummer = sIMD[4];
                }
                else
                {
                    e_rufnummer = sIMD[3];
                }

                // With the MSN switch and without bELSY, a fourth component of 10 to 12 characters
                // also becomes the account, so each such number gets its own Beleg identity.
                if ((bool)GL_Config.getVCWert(enum_GLConfig.bMSN) == true && (sIMD[3].Length > 9) && (sIMD[3].Length < 13) && !bELSY)
                {
                    m_fkto = sIMD[3];
                }
            }

            if (iStufe == 3)
            {
                String str_sIMD = sIMD[3];
                // With exactly five components the fifth is joined back with the separator. The
                // first text becomes e_text, and later ones become extra texts.
                if (sIMD.Count == 5)
                {
                    str_sIMD = str_sIMD + cES + sIMD[4];
                }

                if (e_text.Equals(String.Empty))
                {
                    e_text = str_sIMD;
                }
                else
                {
                    ls_ZusatzText.Add(str_sIMD);
                }
            }
        }

        /// <summary>
        /// IMD C: at level 2 the fourth component is the fee group, and at level 3 it is the
        /// article number, refined by the second and third components.
        /// </summary>
        private void D_IMD_C(List<String> sEdiZeile)
        {
            List<String> sIMD = explode(cES, sEdiZeile[3], cRI);
            if (iStufe == 2)
            {
                if (sIMD.Count >= 4)
                {
                    // A numeric group goes to ie_ggruppe, and any other text clears ie_ggruppe and
                    // goes to se_ggruppe. A numeric group leaves se_ggruppe as LIN level 1 set it.
                    try { ie_ggruppe = int.Parse(sIMD[3]); }
                    catch (Exception)
                    {
                        ie_ggruppe = null;
                        se_ggruppe = sIMD[3];

                    }
                }
            }

            if (iStufe == 3)
            {
                if (sIMD.Count >= 4)
                {
                    e_fg_nr = sIMD[3];
                    switch (sIMD[1])
                    {
                        // Code 001 with 212 makes the value the product family while it stays the
                        // article number; otherwise the fifth component replaces the article
                        // number.
                        case "001":
                            if (sIMD[2].Equals("212"))
                            {
                                e_pf = sIMD[3];
                            }
                            else
                            {
                                e_fg_nr = sIMD[4];
                            }
                            break;

                        // 011 and BC3 make the value the item text with no article number; NE1
                        // makes it the text and "NE1" the article number.
                        case "011":
                            e_text = e_fg_nr;
                            e_fg_nr = String.Empty;
                            break;

                        case "NE1":
                            e_text = e_fg_nr;
                            e_fg_nr = "NE1";
                            break;

                        // Code 88 needs a fifth component and adds both as extra texts.
                        case "88":
                            ls_ZusatzText.Add(sIMD[3]);
                            ls_ZusatzText.Add(sIMD[4]);
                            break;

                        case "BC3":
                            e_text = e_fg_nr;
                            e_fg_nr = String.Empty;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 95A layout: element 2 is the article number and element 3 the item text.
        /// </summary>
        private void D_IMD_B(List<String> sEdiZeile)
        {
            e_fg_nr = sEdiZeile[2];
            e_text = sEdiZeile[3];
        }

        /// <summary>
        /// Starts a new item level. The level comes from the last element, and int.Parse throws if
        /// it is not a number; the fourth element must exist for the item split.
        /// </summary>
        private void D_LIN(List<String> sEdiZeile)
        {
            String sLIN = sEdiZeile[1];
            List<String> sITEM = explode(cES, sEdiZeile[3], true, cRI);

            iStufe = int.Parse(sEdiZeile[sEdiZeile.Count - 1]);

            if (sVersion.Equals("95A")) {
            }

            switch (iStufe)
            {
                case 0:

                    e_rufnummer = String.Empty;

                    // In 95A level 0 writes the account banner straight into the whole-invoice
                    // file, which must then be open.
                    if (sVersion.Equals("95A"))
                    {
                        m_fkto = sEdiZeile[3];
                        fEDIAllesDatei.WriteLine("-  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  - ");
                        fEDIAllesDatei.WriteLine("Fernmeldekonto-Nr.:  " + m_fkto);
                    }

                    // EMM messages use the LIN item plus " B" as account.
                    if (m_rfn.Equals("EMM"))
                    {
                        m_fkto = sEdiZeile[3] + " B";
                    }

                    break;

                case 1:
                    e_rufnummer = String.Empty;
                    // Level 1 sets the fee group letter that B_SPEICHERN sorts by.
                    se_ggruppe = sITEM[0];

                    break;

                case 2:
                    // Level 2 reserves index 0 of the extra texts with an empty entry, so later
                    // texts start at index 1. The EPOS TEXT column then stays out in database
                    // mode, and the texts go to EPOS_TEXT instead.
                    ls_ZusatzText.Add(String.Empty);

                    if (sVersion.Equals("95A"))
                    {
                        bSpeichern = true;
                    }
                    break;

                case 3:
                    break;
            }
        }

        /// <summary>
        /// Stores the current Beleg. It writes its identity with type B and its type bits, sorts
        /// the item gross into one category by fee group and adds it to the message totals and to
        /// the running sums of the fee row for this ID. It then upserts RECH_JJJJ_DATEN and, if
        /// configured, the master-data link. Past the record limit it sets the limit flag and only
        /// counts.
        /// </summary>
        private void B_SPEICHERN()
        {
            if (isRecordsInECOLimit(sm_RechJahr, sm_RechMonat) == true)
            {
                if (bELSY)
                {
                    if (m_datum != null)
                    {
                        m_rechendate = m_datum.Value.ToShortDateString().Substring(2, 4);
                    }
                }

                // Collective invoices that are not to be read stop here before any write, while
                // EDIZeile still calls EPOS_SPEICHERN for the item.
                if (m_rfn.Equals("383")) { if ((enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_ARC) == enum_Konverter_Sammelrechnung.Nicht_Einlesen) { return; } }

                if (m_rfn.Equals("383")) { if ((enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_ARC) == enum_Konverter_Sammelrechnung.Nur_Einlesen) { e_epreis = e_gpreis; e_gpreis = 0.00m; } }

                if (m_rfn.Equals("383")) { if ((enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_ARC) == enum_Konverter_Sammelrechnung.Einlesen_und_Auswerten) { } }

                lon_ID_Rech = get_ID_Rech("B");
                enum_RECHSTATE bs_RECHSTATE = enum_RECHSTATE.NULL;

                String[] sDBFeldern = new String[2];
                Object[] oRowWert = new Object[2];
                Object[] oType = new Object[2];
                sDBFeldern[0] = "RECH_ID";
                oRowWert[0] = lon_ID_Rech;
                oType[0] = lon_ID_Rech;
                sDBFeldern[1] = "IN_RECHTYP";

                bs_RECHSTATE |= enum_RECHSTATE.Beleg;
                if (be_erstre) bs_RECHSTATE |= enum_RECHSTATE.Erstrechnung;
                if (be_aenderung) bs_RECHSTATE |= enum_RECHSTATE.Aenderung;
                if (be_schlussre) bs_RECHSTATE |= enum_RECHSTATE.Schlussrechnung;
                if (m_rfn.Equals("383")) bs_RECHSTATE |= enum_RECHSTATE.Sammel;

                oRowWert[1] = (Int64)bs_RECHSTATE;
                oType[1] = (Int64)bs_RECHSTATE;

                Comand.UpdateData("RECH_JJJJ_TYP", sDBFeldern, oType, oRowWert, "RECH_ID", lon_ID_Rech);


                decimal de_BG_MPAY = 0.00m, de_BG_FIX = 0.00m, de_BG_VAR = 0.00m, de_BG_EIN = 0.00m, de_BG_FREMD = 0.00m, de_BG_RABATT = 0.00m, de_BG_GUTSCHRIFT = 0.00m, de_BG_NETTO = 0.00m, de_BG_UST_FIX = 0.00m, de_BG_UST_VAR = 0.00m, de_BG_UST_EIN = 0.00m, de_BG_UST_FREMD = 0.00m, de_BG_UST_RABATT = 0.00m, de_BG_UST_GUTSCHRIFT = 0.00m, de_BG_UST = 0.00m, de_BG_USTPFL = 0.00m, de_BG_BRUTTO = 0.00m, de_BG_UEBERTRAG = 0.00m, de_BG_GESAMT = 0.00m;


                de_BG_MPAY = M_Rech_MPAY;
                // Category by fee group: M adds to FIX, V to VAR, numeric group 75 to FREMD, G to
                // GUTSCHRIFT, R to RABATT, and anything else to EIN. se_ggruppe must not be null
                // here, so a level-1 LIN has to come before the item.
                if (se_ggruppe.Equals("M"))
                {
                    M_Rech_FIX = M_Rech_FIX + e_gpreis;
                    M_B_FIX = e_gpreis;
                    de_BG_FIX = e_gpreis;
                    // Category tax is computed only when the header rate is non-zero, but with the
                    // item rate: 10.00 at 19 gives 1.90.
                    if (deUmsatzsteuersatzH != 0)
                    {
                        M_Rech_USTFIX = M_Rech_USTFIX + (e_gpreis * deUmsatzsteuersatzD / 100);
                        M_B_USTFIX = e_gpreis * deUmsatzsteuersatzD / 100;
                        de_BG_UST_FIX = (e_gpreis * deUmsatzsteuersatzD / 100);
                    }
                }
                else
                {
                    if (se_ggruppe.Equals("V"))
                    {
                        M_Rech_VAR = M_Rech_VAR + e_gpreis;
                        M_B_VAR = e_gpreis;
                        de_BG_VAR = e_gpreis;

                        if (deUmsatzsteuersatzH != 0)
                        {
                            M_Rech_USTVAR = M_Rech_USTVAR + (e_gpreis * deUmsatzsteuersatzD / 100);
                            M_B_USTVAR = e_gpreis * deUmsatzsteuersatzD / 100;
                            de_BG_UST_VAR = (e_gpreis * deUmsatzsteuersatzD / 100);
                        }
                    }
                    else
                    {
                        if (ie_ggruppe.Equals(75))
                        {
                            M_Rech_FREMD = M_Rech_FREMD + e_gpreis;
                            M_B_FREMD = e_gpreis;
                            de_BG_FREMD = e_gpreis;
                            if (deUmsatzsteuersatzH != 0)
                            {
                                M_Rech_USTFREMD = M_Rech_USTFREMD + (e_gpreis * deUmsatzsteuersatzD / 100);
                                M_B_USTFREMD = e_gpreis * deUmsatzsteuersatzD / 100;
                                de_BG_UST_FREMD = (e_gpreis * deUmsatzsteuersatzD / 100);
                            }
                        }
                        else
                        {
                            if (se_ggruppe.Equals("G"))
                            {
                                M_Rech_GUTSCHRIFT = M_Rech_GUTSCHRIFT + e_gpreis;
                                M_B_GUTSCHRIFT = e_gpreis;
                                de_BG_GUTSCHRIFT = e_gpreis;
                                if (deUmsatzsteuersatzH != 0)
                                {
                                    M_Rech_USTGUTSCHR = M_Rech_USTGUTSCHR + (e_gpreis * deUmsatzsteuersatzD / 100);
                                    M_B_USTGUTSCHR = e_gpreis * deUmsatzsteuersatzD / 100;
                                    de_BG_UST_GUTSCHRIFT = (e_gpreis * deUmsatzsteuersatzD / 100);
                                }
                            }
                            else
                            {
                                if (se_ggruppe.Equals("R"))
                                {
                                    M_Rech_RABATT = M_Rech_RABATT + e_gpreis;
                                    M_B_RABATT = e_gpreis;
                                    de_BG_RABATT = e_gpreis;

                                    if (deUmsatzsteuersatzH != 0)
                                    {
                                        M_Rech_USTRABATT = M_Rech_USTRABATT + (e_gpreis * deUmsatzsteuersatzD / 100);
                                        M_B_USTRABATT = e_gpreis * deUmsatzsteuersatzD / 100;
                                        de_BG_UST_RABATT = (e_gpreis * deUmsatzsteuersatzD / 100);
                                    }
                                }
                                else
                                {
                                    M_Rech_EIN = M_Rech_EIN + e_gpreis;
                                    M_B_EIN = e_gpreis;
                                    de_BG_EIN = e_gpreis;
                                    if (deUmsatzsteuersatzH != 0)
                                    {
                                        M_Rech_USTEIN = M_Rech_USTEIN + (e_gpreis * deUmsatzsteuersatzD / 100);
                                        M_B_USTEIN = e_gpreis * deUmsatzsteuersatzD / 100;
                                        de_BG_UST_EIN = (e_gpreis * deUmsatzsteuersatzD / 100);
                                    }
                                }

                            }
                        }
                    }
                }

                M_B_NETTO = e_gpreis;
                de_BG_NETTO = e_gpreis;

                // Tax and taxable amount for the Beleg are counted only when the line has a
                // non-zero rate. M_B_UST is 0 when the rate is zero.
                M_B_UST = 0;
                // The Beleg tax and taxable amount follow the item rate alone, unlike the category
                // tax above.
                if (deUmsatzsteuersatzD != 0)
                {
                    M_B_USTPFL = e_gpreis;
                    de_BG_USTPFL = M_B_USTPFL;
                    de_BG_UST = e_gpreis * deUmsatzsteuersatzD / 100;
                    M_B_UST = de_BG_UST;
                }

                de_BG_BRUTTO = M_B_NETTO + M_B_UST;
                // M_Rech_MPAY is set only by footer MOA 132 and cleared at UNT, so during the data
                // phase it adds 0.
                de_BG_GESAMT = de_BG_BRUTTO + de_BG_MPAY;

                M_WAEHRUNG = m_waehrung;

                List<String> sOwner = new List<string>();
                List<object> oRowWerte = new List<object>();
                List<object> oWerte = new List<object>();
                List<String> sKey = new List<string>();


                sOwner.Add("RECH_ID");
                oRowWerte.Add(lon_ID_Rech);
                oWerte.Add(lon_ID_Rech);
                sKey.Add("RECH_ID");

                // Without a stored fee row for this invoice ID the running sums restart at 0;
                // otherwise they are loaded from the DataSet row. If the DataSet holds no such
                // row, the sums keep their previous values.
                if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", sOwner.ToArray(), lon_ID_Rech, oRowWerte.ToArray(), "RECH_ID", sKey.ToArray()) == -1)
                {
                    leereBelegSummen();
                }
                else
                {
                    DataTable dt_Ret = new DataTable();

                    DataRow[] dataRow = Comand.ds.Tables["RECH_JJJJ_GEBUEHREN"].Select("RECH_ID = " + lon_ID_Rech.ToString());
                    if(dataRow.Length != 0)
                        dt_Ret = dataRow.CopyToDataTable<DataRow>();

                    if (dt_Ret.Rows.Count > 0)
                    {
                        M_BS_MPAY = Convert.ToDecimal(dt_Ret.Rows[0]["MPAY"]);
                        M_BS_FIX = Convert.ToDecimal(dt_Ret.Rows[0]["FIX"]);
                        M_BS_VAR = Convert.ToDecimal(dt_Ret.Rows[0]["VAR"]);
                        M_BS_EIN = Convert.ToDecimal(dt_Ret.Rows[0]["EIN"]);
                        M_BS_FREMD = Convert.ToDecimal(dt_Ret.Rows[0]["FREMD"]);
                        M_BS_RABATT = Convert.ToDecimal(dt_Ret.Rows[0]["RABATT"]);
                        M_BS_GUTSCHRIFT = Convert.ToDecimal(dt_Ret.Rows[0]["GUTSCHRIFT"]);
                        M_BS_NETTO = Convert.ToDecimal(dt_Ret.Rows[0]["NETTO"]);
                        M_BS_USTPFL = Convert.ToDecimal(dt_Ret.Rows[0]["USTPFL"]);
                        M_BS_USTFIX = Convert.ToDecimal(dt_Ret.Rows[0]["UST_FIX"]);
                        M_BS_USTVAR = Convert.ToDecimal(dt_Ret.Rows[0]["UST_VAR"]);
                        M_BS_USTEIN = Convert.ToDecimal(dt_Ret.Rows[0]["UST_EIN"]);
                        M_BS_USTFREMD = Convert.ToDecimal(dt_Ret.Rows[0]["UST_FREMD"]);
                        M_BS_USTRABATT = Convert.ToDecimal(dt_Ret.Rows[0]["UST_RABATT"]);
                        M_BS_USTGUTSCHR = Convert.ToDecimal(dt_Ret.Rows[0]["UST_GUTSCHRIFT"]);
                        M_BS_UST = Convert.ToDecimal(dt_Ret.Rows[0]["UST"]);
                        M_BS_BRUTTO = Convert.ToDecimal(dt_Ret.Rows[0]["BRUTTO"]);
                        M_BS_UEBERTRAG = Convert.ToDecimal(dt_Ret.Rows[0]["UEBERTRAG"]);
                        M_BS_GESAMT = Convert.ToDecimal(dt_Ret.Rows[0]["GESAMT"]);
                    }
                }


                // Running sums are the stored values plus this Beleg: two Belege of 10.00 and 5.00
                // on the same ID give NETTO 15.00.
                M_BS_MPAY = M_BS_MPAY + de_BG_MPAY;
                M_BS_FIX = M_BS_FIX + de_BG_FIX;
                M_BS_VAR = M_BS_VAR + de_BG_VAR;
                M_BS_EIN = M_BS_EIN + de_BG_EIN;
                M_BS_FREMD = M_BS_FREMD + de_BG_FREMD;
                M_BS_RABATT = M_BS_RABATT + de_BG_RABATT;
                M_BS_GUTSCHRIFT = M_BS_GUTSCHRIFT + de_BG_GUTSCHRIFT;
                M_BS_NETTO = M_BS_NETTO + de_BG_NETTO;
                M_BS_USTPFL = M_BS_USTPFL + de_BG_USTPFL;
                M_BS_USTFIX = M_BS_USTFIX + de_BG_UST_FIX;
                M_BS_USTVAR = M_BS_USTVAR + de_BG_UST_VAR;
                M_BS_USTEIN = M_BS_USTEIN + de_BG_UST_EIN;
                M_BS_USTFREMD = M_BS_USTFREMD + de_BG_UST_FREMD;
                M_BS_USTRABATT = M_BS_USTRABATT + de_BG_UST_RABATT;
                M_BS_USTGUTSCHR = M_BS_USTGUTSCHR + de_BG_UST_GUTSCHRIFT;
                M_BS_UST = M_BS_UST + de_BG_UST;
                M_BS_BRUTTO = M_BS_BRUTTO + de_BG_BRUTTO;
                M_BS_UEBERTRAG = M_BS_UEBERTRAG + de_BG_UEBERTRAG;
                M_BS_GESAMT = M_BS_GESAMT + de_BG_GESAMT;

                de_BG_MPAY = M_BS_MPAY;
                de_BG_FIX = M_BS_FIX;
                de_BG_VAR = M_BS_VAR;
                de_BG_EIN = M_BS_EIN;
                de_BG_FREMD = M_BS_FREMD;
                de_BG_RABATT = M_BS_RABATT;
                de_BG_GUTSCHRIFT = M_BS_GUTSCHRIFT;
                de_BG_NETTO = M_BS_NETTO;
                de_BG_USTPFL = M_BS_USTPFL;
                de_BG_UST_FIX = M_BS_USTFIX;
                de_BG_UST_VAR = M_BS_USTVAR;
                de_BG_UST_EIN = M_BS_USTEIN;
                de_BG_UST_FREMD = M_BS_USTFREMD;
                de_BG_UST_RABATT = M_BS_USTRABATT;
                de_BG_UST_GUTSCHRIFT = M_BS_USTGUTSCHR;
                de_BG_UST = M_BS_UST;
                de_BG_BRUTTO = M_BS_BRUTTO;
                de_BG_UEBERTRAG = M_BS_UEBERTRAG;
                de_BG_GESAMT = M_BS_GESAMT;

                sOwner.Add("MKST");
                oRowWerte.Add("0");
                oWerte.Add("0");

                sOwner.Add("MPAY");
                oRowWerte.Add(de_BG_MPAY);
                oWerte.Add(de_BG_MPAY);

                sOwner.Add("FIX");
                oRowWerte.Add(de_BG_FIX);
                oWerte.Add(de_BG_FIX);
                sOwner.Add("UST_FIX");
                oRowWerte.Add(de_BG_UST_FIX);
                oWerte.Add(de_BG_UST_FIX);
                sOwner.Add("VAR");
                oRowWerte.Add(de_BG_VAR);
                oWerte.Add(de_BG_VAR);
                sOwner.Add("UST_VAR");
                oRowWerte.Add(de_BG_UST_VAR);
                oWerte.Add(de_BG_UST_VAR);
                sOwner.Add("FREMD");
                oRowWerte.Add(de_BG_FREMD);
                oWerte.Add(de_BG_FREMD);
                sOwner.Add("UST_FREMD");
                oRowWerte.Add(de_BG_UST_FREMD);
                oWerte.Add(de_BG_UST_FREMD);
                sOwner.Add("RABATT");
                oRowWerte.Add(de_BG_RABATT);
                oWerte.Add(de_BG_RABATT);
                sOwner.Add("UST_RABATT");
                oRowWerte.Add(de_BG_UST_RABATT);
                oWerte.Add(de_BG_UST_RABATT);
                sOwner.Add("GUTSCHRIFT");
                oRowWerte.Add(de_BG_GUTSCHRIFT);
                oWerte.Add(de_BG_GUTSCHRIFT);
                sOwner.Add("UST_GUTSCHRIFT");
                oRowWerte.Add(de_BG_UST_GUTSCHRIFT);
                oWerte.Add(de_BG_UST_GUTSCHRIFT);
                sOwner.Add("EIN");
                oRowWerte.Add(de_BG_EIN);
                oWerte.Add(de_BG_EIN);
                sOwner.Add("UST_EIN");
                oRowWerte.Add(de_BG_UST_EIN);
                oWerte.Add(de_BG_UST_EIN);
                sOwner.Add("NETTO");
                oRowWerte.Add(de_BG_NETTO);
                oWerte.Add(de_BG_NETTO);
                sOwner.Add("USTPFL");
                oRowWerte.Add(de_BG_USTPFL);
                oWerte.Add(de_BG_USTPFL);
                sOwner.Add("UST");
                oRowWerte.Add(de_BG_UST);
                oWerte.Add(de_BG_UST);
                sOwner.Add("BRUTTO");
                oRowWerte.Add(de_BG_BRUTTO);
                oWerte.Add(de_BG_BRUTTO);
                sOwner.Add("UEBERTRAG");
                // UEBERTRAG takes the message carry-over, not a running sum.
                oRowWerte.Add(M_Rech_UEBERTRAG);
                oWerte.Add(M_Rech_UEBERTRAG);
                sOwner.Add("GESAMT");
                oRowWerte.Add(de_BG_GESAMT);
                oWerte.Add(de_BG_GESAMT);

                sOwner.Add("WAEHRUNG");
                oRowWerte.Add(m_waehrung);
                oWerte.Add((m_waehrung == null) ? String.Empty : m_waehrung);


                // The fee row is inserted on the first Beleg of this ID and updated with the
                // running sums afterwards.
                if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", sKey.ToArray(), (long)oRowWerte[0], oRowWerte.ToArray(), "RECH_ID", sKey.ToArray()) < 0)
                {
                    lon_ID_Rech_GEB = Comand.InsertDataGetNewId("RECH_JJJJ_GEBUEHREN", sOwner, oWerte, oRowWerte, "ID_RECH_JJJJ_GEB", sKey.ToArray());
                }
                else
                {
                    Comand.UpdateData("RECH_JJJJ_GEBUEHREN", sOwner.ToArray(), oWerte.ToArray(), oRowWerte.ToArray(),
                        "RECH_ID", lon_ID_Rech,
                        "ID_RECH_JJJJ_GEB", sKey.ToArray());
                }


                List<string> strDatDaten = new List<string>();
                List<object> oRowWertenDat = new List<object>();
                List<object> objWerteDat = new List<object>();
                List<string> strKeyDaten = new List<string>();

                strDatDaten.Add("RECH_ID");
                oRowWertenDat.Add(lon_ID_Rech);
                objWerteDat.Add((decimal)lon_ID_Rech);
                strKeyDaten.Add("RECH_ID");

                if (!m_kundennr.Equals(String.Empty))
                {
                    strDatDaten.Add("KUNDENNR");
                    oRowWertenDat.Add(m_kundennr);
                    objWerteDat.Add((m_kundennr == null) ? String.Empty : m_kundennr);
                }

                if (m_vondate != null)
                {
                    strDatDaten.Add("VONDATE");
                    oRowWertenDat.Add(m_vondate.Value.ToShortDateString());
                    objWerteDat.Add((m_vondate.Value.ToShortDateString() == null) ? String.Empty : m_vondate.Value.ToShortDateString());
                }

                if (m_bisdate != null)
                {
                    strDatDaten.Add("BISDAT");
                    oRowWertenDat.Add(m_bisdate.Value.ToShortDateString());
                    objWerteDat.Add((m_bisdate.Value.ToShortDateString() == null) ? String.Empty : m_bisdate.Value.ToShortDateString());
                }

                if (!m_hauptrfn.Equals(String.Empty))
                {
                    strDatDaten.Add("HAUPTRFN");
                    oRowWertenDat.Add(m_hauptrfn);
                    objWerteDat.Add((m_hauptrfn == null) ? String.Empty : m_hauptrfn);
                }

                if (m_faellig != null)
                {
                    strDatDaten.Add("FAELLIG");
                    oRowWertenDat.Add(m_faellig.Value.ToShortDateString());
                    objWerteDat.Add((m_faellig.Value.ToShortDateString() == null) ? String.Empty : m_faellig.Value.ToShortDateString());
                }

                if (!m_zahlart.Equals(String.Empty))
                {
                    strDatDaten.Add("ZAHLART");
                    oRowWertenDat.Add(m_zahlart);
                    objWerteDat.Add((m_zahlart == null) ? String.Empty : m_zahlart);
                }

                if (lon_Adress_IV_ID > 0)
                {
                    strDatDaten.Add("ADRESSE_ID");
                    oRowWertenDat.Add(lon_Adress_IV_ID);
                    objWerteDat.Add(lon_Adress_IV_ID);
                }
                if (lon_Adress_BY_ID > 0)
                {
                    strDatDaten.Add("VERTRAGSPARTNER_ID");
                    oRowWertenDat.Add(lon_Adress_BY_ID);
                    objWerteDat.Add(lon_Adress_BY_ID);
                }

                // On insert, lon_ID_Rech becomes the returned RECH_ID; on update it is set back to
                // the key value.
                if (Comand.getIDbyID("RECH_JJJJ_DATEN", strKeyDaten.ToArray(), (long)oRowWertenDat[0], oRowWertenDat.ToArray(), "RECH_ID", strKeyDaten.ToArray()) < 0)
                {
                    lon_ID_Rech = Comand.InsertDataGetNewId("RECH_JJJJ_DATEN", strDatDaten, objWerteDat, oRowWertenDat, "RECH_ID", strKeyDaten.ToArray());
                }
                else
                {
                    Comand.UpdateData("RECH_JJJJ_DATEN", strDatDaten.ToArray(), objWerteDat.ToArray(), oRowWertenDat.ToArray(),
                        "RECH_ID", lon_ID_Rech,
                        "RECH_ID", strKeyDaten.ToArray());

                    lon_ID_Rech = ((long)oRowWertenDat.ToArray()[0]);
                }

                // Nach dem insert in  RECH_JJJJ_DATEN die Feldinfo
                bool bo_Anhaengen = false;
                List<string> strTempSpalten = new List<string>();
                List<object> objTempWerte = new List<object>();
                List<object> objTempTypen = new List<object>();
                List<string> strTempKeys = new List<string>();
                // Each enabled master field adds its ID column, resolved from the cost centre,
                // field 2 or field 5 text.
                if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeldKST_ARC))
                {
                    bo_Anhaengen = true;
                    strTempSpalten.Add("KST_ID");
                    objTempWerte.Add(Stammdaten.setWerttoDB("STAM_KST", "VC_NAME", m_KST));
                    objTempTypen.Add(0L);
                }

                if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld2_ARC))
                {
                    bo_Anhaengen = true;
                    strTempSpalten.Add("STAM_FELD2_ID");
                    objTempWerte.Add(Stammdaten.setWerttoDB("STAM_FELD2", "VC_NAME", m_feld2));
                    objTempTypen.Add(0L);
                }

                if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld5_ARC))
                {
                    bo_Anhaengen = true;
                    strTempSpalten.Add("STAM_FELD5_ID");
                    objTempWerte.Add(Stammdaten.setWerttoDB("STAM_FELD5", "VC_NAME", m_feld5));
                    objTempTypen.Add(0L);
                }

                // STAM_JJJJ_DATEN is keyed by the STAM_JJJJ_ID from setzeSTAM_JJJJ_KENNUNG. Its ID
                // is written into the saved RECH_JJJJ_KENNUNG value list, and that row is then
                // updated. The saved list always contains STAM_JJJJ_ID because get_ID_Rech adds
                // it.
                if (bo_Anhaengen == true)
                {
                    List<string> strTempSpaltenLast = strTempSpalten_letzteRechKennung;
                    List<object> objTempWerteLast = objTempWerte_letzteRechKennung;
                    List<object> objtempTypen = objTempType_letzteRechKennung;

                    strTempSpalten.Add("STAM_JJJJ_ID");
                    objTempWerte.Add(Stammdaten.setzeSTAM_JJJJ_KENNUNG(lon_ID_RFN, m_fkto, lon_ID_BKTO, null, sm_RechJahr, sm_RechMonat));
                    objTempTypen.Add(0L);
                    strTempKeys.Add("STAM_JJJJ_ID");

                    Int64 lon_STAM_JJJJ_ID_Temp = -1;

                    lon_STAM_JJJJ_ID_Temp = Comand.getIDbyString("STAM_JJJJ_DATEN", strTempSpalten.ToArray(), objTempWerte.ToArray(), "STAM_JJJJ_ID", strTempKeys.ToArray());

                    if (lon_STAM_JJJJ_ID_Temp == -1)
                    {
                        objTempWerteLast[strTempSpaltenLast.IndexOf("STAM_JJJJ_ID")] = Comand.InsertDataGetNewId("STAM_JJJJ_DATEN", strTempSpalten.ToArray(), objTempTypen.ToArray(), objTempWerte.ToArray(), "STAM_JJJJ_ID", strTempKeys.ToArray());
                    }
                    else
                    {
                        Comand.UpdateData("STAM_JJJJ_DATEN", strTempSpalten.ToArray(), objTempTypen.ToArray(), objTempWerte.ToArray(), "STAM_JJJJ_ID", lon_STAM_JJJJ_ID_Temp, "STAM_JJJJ_ID", strTempKeys.ToArray());
                        objTempWerteLast[strTempSpaltenLast.IndexOf("STAM_JJJJ_ID")] = lon_STAM_JJJJ_ID_Temp;
                    }
                    Comand.UpdateData("RECH_JJJJ_KENNUNG", strTempSpaltenLast.ToArray(), objtempTypen.ToArray(), objTempWerteLast.ToArray(), "ID_RECH", lon_ID_Rech, "ID_RECH", strTempKeySpalten_letzteRechKennung.ToArray());
                }


                if (!m_fkto.Equals(m_bkto) && ((long)GL_Config.getVCWert(enum_GLConfig.iTeilrabatt_ARC)) > 0)
                {
                }

                // Clears the item type flags and the main number, so the next Beleg does not
                // inherit them.
                be_erstre = false;
                be_schlussre = false;
                be_aenderung = false;

                m_hauptrfn = String.Empty;
            }
            else
            {
                // Once the limit is reached the flag stays set, and EPOS_SPEICHERN and R_SPEICHERN
                // only count from then on.
                bool_CountRecordsAfertECO = true;
                lon_TooManyRecordsInBeleg++;
            }
        }

        /// <summary>
        /// Restarts the running Beleg sums for a fee row that does not exist yet.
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
        }

        /// <summary>
        /// Writes the pending item to the text files. It runs before B_SPEICHERN, so lon_ID_Rech
        /// still holds the previous Beleg ID, or 0 after UNH. When that ID differs from the last
        /// Beleg file's ID or is 0, a changed account opens a new Beleg file with header. With no
        /// open file and an unchanged account, the item goes only to the whole-invoice file. Every
        /// item goes to the whole-invoice file.
        /// </summary>
        private void B_SCHREIBEN()
        {
            if (bEpSpeichern == true && brechnung == true)
            {
                if (lon_ID_Rech != lon_ID_LetzteRech || lon_ID_Rech == 0)
                {
                    if (fEDIBelegDatei == null)
                    {
                        if (m_fktoSchreiben.Equals(m_fkto))
                        {
                        }
                        else
                        {
                            // The name joins booking account, invoice number, short date and
                            // account, and BereinigeDateiname turns characters such as "/" in a
                            // short date into underscores. The path is recorded even when the
                            // Beleg option is off, but no file is opened then.
                            lsEDIBelege.Add(String.Empty + strPfad_EDIS + BereinigeDateiname("BELEG_" + m_bkto + "_" + m_renu + "_" + m_datum.Value.ToShortDateString() + "_" + m_fkto + ".txt"));
                            if (konvertierungsWeg.bo_DetailrechnungBeleg)
                            {
                                fEDIBelegDatei = new StreamWriter(lsEDIBelege[lsEDIBelege.Count - 1], false);
                            }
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
                            // Before switching, the old file gets the net sum line of its Beleg.
                            schreibeDenSatz(fEDIBelegDatei, false);
                            if (konvertierungsWeg.bo_DetailrechnungBeleg)
                            {
                                fEDIBelegDatei.Flush();
                                fEDIBelegDatei.Close();

                                string strfile = "BELEG_" + m_bkto + "_" + m_renu + "_" + m_datum.Value.ToShortDateString() + "_" + m_fkto + ".txt";
                                strfile = AdjustFile(strfile);
                                strfile = BereinigeDateiname(strfile);

                                lsEDIBelege.Add(String.Empty + strPfad_EDIS + strfile);
                                // A StreamWriter opened with append false replaces any existing
                                // file of that name.
                                fEDIBelegDatei = new StreamWriter(lsEDIBelege[lsEDIBelege.Count - 1], false);
                            }
                            lon_ID_LetzteRech = lon_ID_Rech;
                            m_fktoSchreiben = m_fkto;
                            schreibeDenHeader(fEDIBelegDatei, true);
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
                schreibeDenBelegsatz(ref fEDIAllesDatei);
                sFKTO = String.Empty;
                sGruppe = String.Empty;
            }
        }

        /// <summary>
        /// Writes one item block. It starts with identification lines, then an item line with
        /// article (13), quantity, unit (4), text (60), amount and rate. The rest of the text, the
        /// call count, extra texts, dates and reference follow. Longer texts are cut at the last
        /// blank in the first 60 characters: a 75-character text whose last such blank is at index
        /// 52 prints 52 characters, then the remaining 22 on a continuation line.
        /// </summary>
        private void schreibeDenBelegsatz(ref StreamWriter sw_FileforBelgsatz)
        {
            if ((konvertierungsWeg.bo_DetailrechnungBeleg || konvertierungsWeg.bo_DetailrechnungAlles) && sw_FileforBelgsatz != null)
            {
                String sMain, str_sEB_FG;
                int iBlank;
                String Sepsi_strKopie = e_fg_nr;

                if (m_fkto != null && !m_fkto.Equals(String.Empty))
                {
                    sw_FileforBelgsatz.WriteLine("Anschlusskennung   : " + m_fkto);
                }

                if (m_hauptrfn != null && !m_hauptrfn.Equals(String.Empty))
                {
                    sw_FileforBelgsatz.WriteLine("Hauptrufnummer     : " + m_hauptrfn);
                }
                if (e_rufnummer != null && !e_rufnummer.Equals(String.Empty))
                {
                    sw_FileforBelgsatz.WriteLine("Rufnummer          : " + e_rufnummer);
                }

                if (m_KST != null && !m_KST.Equals(String.Empty))
                {
                    // Write has no line end, so the cost centre user continues on the same line;
                    // without one, the empty WriteLine below ends the line.
                    sw_FileforBelgsatz.Write("Kostenstelle       : " + m_KST + "  ");
                }
                if (m_feld5 != null && !m_feld5.Equals(String.Empty))
                {
                    sw_FileforBelgsatz.WriteLine("Kostenstellennutzer: " + m_feld5);
                }
                sw_FileforBelgsatz.WriteLine(String.Empty);
                if (sGruppe != null && !sGruppe.Equals(String.Empty))
                {
                    sw_FileforBelgsatz.WriteLine("                           " + sGruppe);
                }

                sw_FileforBelgsatz.Write(VariablerSubString(Sepsi_strKopie + "             ", 0, 13) + " ");
                Sepsi_strKopie = String.Empty;

                if (e_menge == 0)
                {
                    sw_FileforBelgsatz.Write("         ");
                }
                else
                {
                    sw_FileforBelgsatz.Write(leftSubString("          " + e_menge.ToString() + " ", 10));
                }

                sw_FileforBelgsatz.Write(VariablerSubString(se_meinheit + "    ", 0, 4));

                str_sEB_FG = e_text;
                if (e_text.Length > 60)
                {
                    sMain = str_sEB_FG.Substring(0, 60);
                    iBlank = sMain.LastIndexOf(" ");
                    // A long text without a blank in its first 60 characters is cut there.
                    if (iBlank < 0) { str_sEB_FG = str_sEB_FG.Insert(60, " "); iBlank = 60; }
                    sw_FileforBelgsatz.Write((str_sEB_FG.Substring(0, iBlank)));
                    str_sEB_FG = str_sEB_FG.Substring(iBlank + 1);
                }
                else
                {
                    sw_FileforBelgsatz.Write(VariablerSubString(e_text + "                                                                    ", 0, 60));
                }

                sMain = VariablerSubString(e_text, 0, 60);
                iBlank = sMain.LastIndexOf(" ");

                // The gross price is shown unless a unit price is set.
                if (e_epreis == 0)
                {
                    sw_FileforBelgsatz.Write(VariablerSubString("      " + WaehrungsString(e_gpreis.ToString("C"), 10, " ") + "  ", 0, 18));
                }
                else
                {
                    sw_FileforBelgsatz.Write(VariablerSubString("      " + WaehrungsString(e_epreis.ToString("C"), 10, " ") + "  ", 0, 18));
                }

                // The rate is left out only when it is exactly 0.01.
                if ((decimal)deUmsatzsteuersatzD != 0.01m)
                {
                    sw_FileforBelgsatz.WriteLine(VariablerSubString(deUmsatzsteuersatzD.ToString() + " %", 0, 11));
                }
                else
                {
                    sw_FileforBelgsatz.WriteLine(String.Empty);
                }

                if (e_text.Length > 60)
                {
                    while ((str_sEB_FG.Length > 60))
                    {
                        sMain = str_sEB_FG.Substring(0, 60);
                        iBlank = sMain.LastIndexOf(" ");
                        if (iBlank < 0) { str_sEB_FG = str_sEB_FG.Insert(60, " "); iBlank = 60; }
                        sw_FileforBelgsatz.WriteLine("            " + (str_sEB_FG.Substring(0, iBlank)));
                        str_sEB_FG = str_sEB_FG.Substring(iBlank + 1);
                    }

                    sw_FileforBelgsatz.WriteLine("            " + (str_sEB_FG));
                }

                if (e_verbindung != 0)
                {
                    sw_FileforBelgsatz.WriteLine("            " + VariablerSubString(e_verbindung.ToString(), 0, 10) + " Gespräche");
                }

                foreach (String sizText in ls_ZusatzText)
                {
                    if (sizText.Length > 60)
                    {
                        str_sEB_FG = sizText;
                        while ((str_sEB_FG.Length > 60))
                        {
                            sMain = str_sEB_FG.Substring(0, 60);
                            iBlank = sMain.LastIndexOf(" ");
                            if (iBlank < 0) { str_sEB_FG = str_sEB_FG.Insert(60, " "); iBlank = 60; }
                            sw_FileforBelgsatz.WriteLine("            " + (str_sEB_FG.Substring(0, iBlank)));
                            str_sEB_FG = str_sEB_FG.Substring(iBlank + 1);
                        }
                        sw_FileforBelgsatz.WriteLine("            " + (str_sEB_FG));
                    }
                    else
                    {
                        sw_FileforBelgsatz.WriteLine("                           " + (sizText));
                    }
                }
                // Dates use "Zugang am" or "Wegfall am" for first or final billing and "vom" or
                // "bis" otherwise. A start date without an end date gets no line end here.
                if (e_vondate != null)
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
                if (e_bisdate != null)
                {
                    if (be_schlussre)
                    {
                        sw_FileforBelgsatz.Write("                           Wegfall am: " + e_bisdate.Value.ToShortDateString());
                    }
                    else
                    {
                        sw_FileforBelgsatz.Write(" bis: " + e_bisdate.Value.ToShortDateString());
                    }
                    sw_FileforBelgsatz.WriteLine(String.Empty);
                }
                if (e_referenz != null && !e_referenz.Equals(String.Empty))
                {
                    sw_FileforBelgsatz.WriteLine("                           Referenz: " + e_referenz);
                }
                sw_FileforBelgsatz.WriteLine(String.Empty);

            }
        }

        /// <summary>
        /// Runs for the first LIN of a message. It opens the cover and whole-invoice files if
        /// enabled, named like the Beleg files but without account, and writes the headers; the
        /// cover header has no column titles. The invoice date must already be set, since the file
        /// names use it.
        /// </summary>
        private void H_LIN(List<String> sEdiZeile)
        {
            if (fEDIDeckblattDatei == null && konvertierungsWeg.bo_DetailrechnungDeckblatt)
            {
                fEDIDeckblattDatei = new StreamWriter(strPfad_EDIS + BereinigeDateiname("DECKBLATT_" + m_bkto + "_" + m_renu + "_" + m_datum.Value.ToShortDateString() + ".txt"), false);
            }

            if (fEDIAllesDatei == null && konvertierungsWeg.bo_DetailrechnungAlles)
            {
                fEDIAllesDatei = new StreamWriter(strPfad_EDIS + BereinigeDateiname("ALLES_" + m_bkto + "_" + m_renu + "_" + m_datum.Value.ToShortDateString() + ".txt"), false);
            }

            // An existing Beleg writer gets a header too; with the Beleg option off the writer is
            // null and schreibeDenHeader writes nothing.
            if (fEDIBelegDatei == null && konvertierungsWeg.bo_DetailrechnungBeleg)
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
        /// Writes the common header: message block, invoice data, sender with bank and registration
        /// details, recipient, currency and rate notes, and with istTitelPositionen the column
        /// titles. Ad_SE and Ad_IV must have been set by NAD segments of the message before.
        /// </summary>
        private void schreibeDenHeader(StreamWriter sw_FileforHeader, bool istTitelPositionen)
        {
            if ((konvertierungsWeg.bo_DetailrechnungAlles || konvertierungsWeg.bo_DetailrechnungBeleg || konvertierungsWeg.bo_DetailrechnungDeckblatt) && sw_FileforHeader != null)
            {
                sw_FileforHeader.WriteLine(sUNH);
                sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
                sw_FileforHeader.WriteLine("Kundennummer:            " + m_kundennr);
                sw_FileforHeader.WriteLine(sM_renu);
                sw_FileforHeader.WriteLine("Buchungskonto:           " + m_bkto);
                sw_FileforHeader.WriteLine(sM_Datum);
                sw_FileforHeader.WriteLine(sM_VonDate);
                sw_FileforHeader.WriteLine(sM_BisDate);
                if (sM_zDatum != null && !sM_zDatum.Equals(String.Empty)) sw_FileforHeader.WriteLine("Zahlungsart:             " + sM_zDatum + sM_ZahlungsArt);
                sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
                sw_FileforHeader.WriteLine("Absender:");
                sw_FileforHeader.WriteLine(String.Empty);
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.str_Name + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.str_Name2 + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.getStrassenzeile() + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.getOrtszeile() + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(String.Empty);

                // Bank lines print elements 2 and 3 of the raw FII segment.
                if (ls_Bank_SE != null && ls_Bank_SE.Count >= 4)
                {
                    sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_SE[2].ToString() + "                                                     ", 0, 50) + VariablerSubString("BICC: " + ls_Bank_SE[3].ToString() + "                                                     ", 0, 50));
                }
                if (ls_Bank_SEBK != null && ls_Bank_SEBK.Count >= 4)
                {
                    sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_SEBK[2].ToString() + "                                                     ", 0, 50) + VariablerSubString("BICC: " + ls_Bank_SEBK[3].ToString() + "                                                     ", 0, 50));
                }
                if (m_HrffAHO != null && !m_HrffAHO.Equals(String.Empty))
                {
                    sw_FileforHeader.WriteLine("Gerichtsstand,Handelsregistereintrag: " + m_HrffAHO);
                }
                if (m_HrffALV != null && !m_HrffALV.Equals(String.Empty))
                {
                    sw_FileforHeader.WriteLine("Sitz der Gesellschaft: " + m_HrffALV);
                }
                // Two registration values share one line when both are present.
                if (m_HrffXA != null && !m_HrffXA.Equals(String.Empty) && m_HrffAHL != null && !m_HrffAHL.Equals(String.Empty))
                {
                    sw_FileforHeader.WriteLine(VariablerSubString("WEEE-Reg.Nr.: " + m_HrffXA + "                                                     ", 0, 50) + VariablerSubString("Gläubiger-ID: " + m_HrffAHL + "                                                  ", 0, 50));
                }
                else if (m_HrffXA != null && !m_HrffXA.Equals(String.Empty))
                {
                    sw_FileforHeader.WriteLine("WEEE-Reg.Nr.: " + m_HrffXA);
                }
                else if (m_HrffAHL != null && !m_HrffAHL.Equals(String.Empty))
                {
                    sw_FileforHeader.WriteLine("Gläubiger-ID: " + m_HrffAHL);
                }

                sw_FileforHeader.WriteLine(VariablerSubString("Steuernummer: " + m_HrffFC + "                                                     ", 0, 50) + VariablerSubString("Umsatzsteuer ID: " + m_HrffVA + "                                                     ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString("Telefon: " + sTelefon + "                                                     ", 0, 50) + VariablerSubString("Fax.: " + sFax + "                                                     ", 0, 50));
                if (sInternet != null && !sInternet.Equals(String.Empty))
                {
                    sw_FileforHeader.WriteLine("Internet: " + sInternet);
                }
                if (sMail != null && !sMail.Equals(String.Empty))
                {
                    sw_FileforHeader.WriteLine("E-Mail: " + sMail);
                }
                sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
                sw_FileforHeader.WriteLine("Empfänger");
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.str_Name + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.str_Name2 + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getStrassenzeile() + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getOrtszeile() + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(String.Empty);

                if (ls_Bank_IV != null && ls_Bank_IV.Count >= 4)
                {
                    sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_IV[2].ToString() + "                                                     ", 0, 50) + VariablerSubString("BICC: " + ls_Bank_IV[3].ToString() + "                                                     ", 0, 50));
                }
                if (ls_Bank_IVBK != null && ls_Bank_IVBK.Count >= 4)
                {
                    sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_IVBK[2].ToString() + "                                                     ", 0, 50) + VariablerSubString("BICC: " + ls_Bank_IVBK[3].ToString() + "                                                     ", 0, 50));
                }
                if (m_HrffAHM != null && !m_HrffAHM.Equals(String.Empty))
                {
                    sw_FileforHeader.WriteLine("Mandatsreferenz-ID: " + m_HrffAHM);
                }
                sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
                sw_FileforHeader.WriteLine("Soweit nicht anders ausgewiesen sind alle Beträge in " + m_waehrung + " ausgewiesen. Steuersatz " + deUmsatzsteuersatzH.ToString() + " %");
                sw_FileforHeader.WriteLine("Beträge in Klammern sind nicht rechnungsrelevant sondern sind nur zur Information aufgeführt.");
                sw_FileforHeader.WriteLine("--------------------------------------------------------------------------------------------------------------");
                if (istTitelPositionen == true)
                {
                    sw_FileforHeader.WriteLine("Art.             Menge     Beschreibung                                                           Summe  Ust.");
                }
            }
        }

        /// <summary>
        /// Replaces every character that Path.GetInvalidFileNameChars lists with an underscore, so
        /// "a/b" becomes "a_b".
        /// </summary>
        private static string BereinigeDateiname(string str_Name)
        {
            char[] ch_Ungueltig = Path.GetInvalidFileNameChars();
            return new string(str_Name.Select(c => ch_Ungueltig.Contains(c) ? '_' : c).ToArray());
        }

        /// <summary>
        /// The currency is the second component of the first element.
        /// </summary>
        private void H_CUX(List<String> sEdiZeile)
        {
            List<String> sCUX = explode(cES, sEdiZeile[1], cRI);
            m_waehrung = sCUX[1];
        }

        /// <summary>
        /// Only TAX+9+VAT sets the header rate, from the fourth component of the sixth element, and
        /// it also resets the item rate.
        /// </summary>
        private void H_TAX(List<String> sEdiZeile)
        {
            if (sEdiZeile[1].Equals("9"))
            {
                if (sEdiZeile[2].Equals("VAT"))
                {
                    List<String> sTAX = explode(cES, sEdiZeile[5], true, cRI);
                    deUmsatzsteuersatzH = StringToDecimal(sTAX[3]);
                    deUmsatzsteuersatzD = StringToDecimal(sTAX[3]);
                }
            }
        }

        /// <summary>
        /// The first component is the contact value and the second its type.
        /// </summary>
        private void H_COM(List<String> sEdiZeile)
        {
            List<String> sCOM = explode(cES, sEdiZeile[1], cRI);
            switch (sCOM[1])
            {
                case "TE":
                    sTelefon = sCOM[0];
                    break;

                case "FX":
                    sFax = sCOM[0];
                    break;

                case "EM":
                    sMail = sCOM[0];
                    break;

                case "AH":
                    sInternet = sCOM[0];
                    break;
            }
        }

        /// <summary>
        /// Sorts bank segments by party. A BK after a non-empty SE segment is the sender's second
        /// account. Without SE, the first BK becomes the sender's and any later BK the recipient's:
        /// two BK segments fill ls_Bank_SEBK, then ls_Bank_IVBK.
        /// </summary>
        private void H_FII(List<String> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "SE":
                    ls_Bank_SE = sEdiZeile;
                    break;

                case "BK":
                    if (ls_Bank_SE != null || (ls_Bank_SEBK != null && ls_Bank_SEBK.Count != 0))
                    {
                        if (ls_Bank_SE != null && ls_Bank_SE.Count != 0) { ls_Bank_SEBK = sEdiZeile; }
                        else { ls_Bank_IVBK = sEdiZeile; }
                    }
                    else { ls_Bank_SEBK = sEdiZeile; }
                    break;

                case "IV":
                    ls_Bank_IV = sEdiZeile;
                    break;
            }
        }

        /// <summary>
        /// Parses a header NAD into an Adresse, upserts it in DATEN_ADRESSE and stores the ID by
        /// role. The components from element 3 on, or from element 2 for PK and BY, form one list
        /// whose positions from the end decide the fields. Example: [N, N2, S, H, O, P, C] with a
        /// numeric P and a two-letter C gives country C, postcode P, town O, street "S H" and
        /// second name " N2".
        /// </summary>
        private void H_NAD(List<String> sEdiZeile)
        {
            List<string> strTempSpalten = new List<string>();
            List<object> objTempWerte = new List<object>();
            List<object> objTempType = new List<object>();
            List<string> strTempKeySpalten = new List<string>();

            List<string> sizAdresse = new List<string>();
            List<String> strTemp = new List<String>();

            Adresse o_Adress_Temp = new Adresse();

            if (sEdiZeile.Count >= 3)
            {
                int ii_incr = 3;
                if (sEdiZeile[1].Equals("PK") || sEdiZeile[1].Equals("BY")) { ii_incr = 2; }

                for (int ii = ii_incr; ii < sEdiZeile.Count; ii++)
                {
                    strTemp = explode(cES, sEdiZeile[ii], true, cRI);
                    sizAdresse.AddRange(strTemp);
                    strTemp.Clear();
                }
            }

            // The layout needs at least two parts; a segment with fewer stores no address.
            if (sizAdresse.Count < 2) { return; }

            bool booo_Land = false;
            // A last part of two characters is the country; a last part of five or more characters
            // is taken as town, with the part before it as street.
            if ((sizAdresse[sizAdresse.Count - 1].Length) == 2)
            {
                o_Adress_Temp.str_Land = sizAdresse[sizAdresse.Count - 1];
                booo_Land = true;
            }
            else
            {
                if (sizAdresse[sizAdresse.Count - 1].Length >= 5)
                {
                    o_Adress_Temp.str_Ort = sizAdresse[sizAdresse.Count - 1];
                    o_Adress_Temp.str_Strasse = sizAdresse[sizAdresse.Count - 2];
                }
            }

            long iii = 0;
            // A numeric second-last part is the postcode; it is stored but not part of the lookup
            // key.
            bool booo_Plz = Int64.TryParse(sizAdresse[sizAdresse.Count - 2], out iii);
            if (booo_Plz == true)
            {
                o_Adress_Temp.str_Plz = sizAdresse[sizAdresse.Count - 2];
                strTempSpalten.Add("VC_PLZ");
                objTempWerte.Add(o_Adress_Temp.str_Plz);
                objTempType.Add((o_Adress_Temp.str_Plz == null) ? String.Empty : o_Adress_Temp.str_Plz);
            }

            o_Adress_Temp.str_Name = sizAdresse[0];
            strTempSpalten.Add("VC_NAME");
            objTempWerte.Add(o_Adress_Temp.str_Name);
            objTempType.Add((o_Adress_Temp.str_Name == null) ? String.Empty : o_Adress_Temp.str_Name);
            strTempKeySpalten.Add("VC_NAME");

            if (sizAdresse.Count > 4 & booo_Land == true)
            {
                o_Adress_Temp.str_Ort = sizAdresse[sizAdresse.Count - 3];
                strTempSpalten.Add("VC_ORT");
                objTempWerte.Add(o_Adress_Temp.str_Ort);
                objTempType.Add((o_Adress_Temp.str_Ort == null) ? String.Empty : o_Adress_Temp.str_Ort);
                strTempKeySpalten.Add("VC_ORT");

                // A fourth-last part starting with POSTFACH is a post box, and the parts between
                // name and box form the second name.
                if (sizAdresse[sizAdresse.Count - 4].StartsWith("POSTFACH"))
                {
                    o_Adress_Temp.str_Postfach = sizAdresse[sizAdresse.Count - 4];
                    strTempSpalten.Add("VC_POSTFACH");
                    objTempWerte.Add(o_Adress_Temp.str_Postfach);
                    objTempType.Add((o_Adress_Temp.str_Postfach == null) ? String.Empty : o_Adress_Temp.str_Postfach);

                    for (iii = 1; iii < sizAdresse.Count - 4; iii++)
                    {
                        o_Adress_Temp.str_Name2 = o_Adress_Temp.str_Name2 + sizAdresse[(int)iii] + " ";
                    }
                    strTempSpalten.Add("VC_NAME2");
                    objTempWerte.Add(o_Adress_Temp.str_Name2);
                    objTempType.Add((o_Adress_Temp.str_Name2 == null) ? String.Empty : o_Adress_Temp.str_Name2);
                    strTempKeySpalten.Add("VC_NAME2");
                }
                else
                {
                    o_Adress_Temp.str_Strasse = sizAdresse[sizAdresse.Count - 5] + " " + sizAdresse[sizAdresse.Count - 4];
                    strTempSpalten.Add("VC_STRASSE");
                    objTempWerte.Add(o_Adress_Temp.str_Strasse);
                    objTempType.Add((o_Adress_Temp.str_Strasse == null) ? String.Empty : o_Adress_Temp.str_Strasse);
                    strTempKeySpalten.Add("VC_STRASSE");

                    for (iii = 1; iii < sizAdresse.Count - 5; iii++)
                    {
                        o_Adress_Temp.str_Name2 = o_Adress_Temp.str_Name2 + " " + sizAdresse[(int)iii];
                    }
                    strTempSpalten.Add("VC_NAME2");
                    objTempWerte.Add(o_Adress_Temp.str_Name2);
                    objTempType.Add((o_Adress_Temp.str_Name2 == null) ? String.Empty : o_Adress_Temp.str_Name2);
                    strTempKeySpalten.Add("VC_NAME2");
                }
            }
            else
            {
                // Short layouts: the parts between name and the last two form the second name, and
                // part 1 also becomes field 2. A part 2 starting with KST or KOSTENSTELLE gives
                // the cost centre from its first blank on, or the whole part without a blank. This
                // branch reads part 2, so a two-part address throws here.
                for (iii = 1; iii < sizAdresse.Count - 2; iii++)
                {
                    o_Adress_Temp.str_Name2 = o_Adress_Temp.str_Name2 + sizAdresse[(int)iii] + " ";
                }
                strTempSpalten.Add("VC_NAME2");
                objTempWerte.Add(o_Adress_Temp.str_Name2);
                objTempType.Add((o_Adress_Temp.str_Name2 == null) ? String.Empty : o_Adress_Temp.str_Name2);
                strTempKeySpalten.Add("VC_NAME2");

                m_feld2 = sizAdresse[1];
                if (sizAdresse[2].StartsWith("KST") || sizAdresse[2].StartsWith("KOSTENSTELLE"))
                {
                    try
                    {
                        m_KST = sizAdresse[2].Substring(sizAdresse[2].IndexOf(" "));
                    }
                    catch (Exception)
                    {
                        m_KST = sizAdresse[2];
                    }
                }
            }

            // SE and II both fill the sender; IV also sets the customer number from element 2.
            switch (sEdiZeile[1])
            {
                case "SE":  // Absender
                    ls_Adress_SE = sEdiZeile;
                    Ad_SE = o_Adress_Temp;
                    lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", strTempSpalten, objTempType, objTempWerte, "ID_ADRESE", strTempKeySpalten.ToArray());

                    break;

                case "II":
                    ls_Adress_SE = sEdiZeile;
                    Ad_SE = o_Adress_Temp;
                    lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", strTempSpalten, objTempType, objTempWerte, "ID_ADRESE", strTempKeySpalten.ToArray());
                    break;

                case "BY":
                    ls_Adress_BY = sEdiZeile;
                    Ad_BY = o_Adress_Temp;
                    lon_Adress_BY_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", strTempSpalten, objTempType, objTempWerte, "ID_ADRESE", strTempKeySpalten.ToArray());
                    break;

                case "IV":   // Empfänger
                    ls_Adress_IV = sEdiZeile;
                    Ad_IV = o_Adress_Temp;
                    lon_Adress_IV_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", strTempSpalten, objTempType, objTempWerte, "ID_ADRESE", strTempKeySpalten.ToArray());

                    m_kundennr = sEdiZeile[2];
                    break;

                case "PK":  //Auskunftsstelle
                    ls_Adress_PK = sEdiZeile;
                    Ad_PK = o_Adress_Temp;
                    lon_Adress_PK_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", strTempSpalten, objTempType, objTempWerte, "ID_ADRESE", strTempKeySpalten.ToArray());
                    
                    break;
            }

            // With bABBV, or with bELSY when m_bkto equals the literal compared here, a non-empty
            // customer number replaces the booking account.
            if (bABBV | (bELSY & m_bkto.Equals("0000000000")))
            {
                if (!m_kundennr.Equals(String.Empty))
                {
                    m_bkto = m_kundennr;
                }
            }
        }

        /// <summary>
        /// Header references by qualifier. ADE replaces the booking account set by BGM and derives
        /// the account with " B", and IV replaces the invoice number.
        /// </summary>
        private void H_RFF(List<String> sEdiZeile)
        {
            List<String> sRFF = explode(cES, sEdiZeile[1], cRI);
            switch (sRFF[0])
            {
                case "ADE":   // Buchungskonto
                    m_bkto = sRFF[1];
                    m_fkto = m_bkto + " B";
                    break;

                case "FC":  // Steuernummer
                    m_HrffFC = sRFF[1];
                    break;

                case "VA":  // USt-ID Nr.
                    m_HrffVA = sRFF[1];
                    break;

                case "AHO":
                    m_HrffAHO = sRFF[1];
                    break;

                case "ALV":
                    m_HrffALV = sRFF[1];
                    break;

                case "XA":
                    m_HrffXA = sRFF[1];
                    break;

                case "AHL":
                    m_HrffAHL = sRFF[1];
                    break;

                case "AHM":
                    m_HrffAHM = sRFF[1];
                    break;

                case "IT":   // Kundennr.
                    m_kundennr = sRFF[1];
                    break;

                case "IV":   // RENU
                    m_renu = sRFF[1];
                    rff_RENU = sRFF[1];
                    break;
            }
        }

        /// <summary>
        /// Collects INV and SUR free text with every cRI removed, wrapped at the last blank within
        /// 110 characters. Each component ends with a line break and each segment with an empty
        /// line.
        /// </summary>
        private void H_FTX(List<String> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "INV":
                    List<String> allgText;
                    allgText = explode(cES, sEdiZeile[4], cRI);
                    foreach (string strSub in allgText)
                    {
                        String elem = strSub.Replace(cRI, String.Empty);
                        while ((elem.Length) > 110)
                        {
                            String sMain = elem.Substring(0, 110);
                            int iBlank = sMain.LastIndexOf(" ");
                            if (iBlank < 0) { elem = elem.Insert(110, " "); iBlank = 110; }
                            sH_FTX = sH_FTX + (elem.Substring(0, iBlank));
                            sH_FTX = sH_FTX + Environment.NewLine;
                            elem = elem.Substring((iBlank + 1));
                        }
                        sH_FTX = sH_FTX + (elem);
                        sH_FTX = sH_FTX + Environment.NewLine;
                    }
                    sH_FTX = sH_FTX + Environment.NewLine;
                    break;

                case "ACB":  // Zahlungsmodalität, oder FTX+SUR
                    break;

                case "SUR":
                    List<String> allgText_SUR;
                    allgText_SUR = explode(cES, sEdiZeile[4], cRI);
                    foreach (string strSub in allgText_SUR)
                    {
                        String elem = strSub.Replace(cRI, String.Empty);
                        while ((elem.Length) > 110)
                        {
                            String sMain = elem.Substring(0, 110);
                            int iBlank = sMain.LastIndexOf(" ");
                            if (iBlank < 0) { elem = elem.Insert(110, " "); iBlank = 110; }
                            sH_FTX_SUR = sH_FTX_SUR + (elem.Substring(0, iBlank));
                            sH_FTX_SUR = sH_FTX_SUR + Environment.NewLine;
                            elem = elem.Substring((iBlank + 1));
                        }
                        sH_FTX_SUR = sH_FTX_SUR + (elem);
                        sH_FTX_SUR = sH_FTX_SUR + Environment.NewLine;
                    }
                    sH_FTX_SUR = sH_FTX_SUR + Environment.NewLine;
                    break;
            }
        }

        /// <summary>
        /// The third component is the payment code and picks the payment text for the header.
        /// </summary>
        private void H_PAI(List<String> sEdiZeile)
        {
            List<String> sPAI = explode(cES, sEdiZeile[1], true, cRI);
            m_zahlart = sPAI[2];
            switch (sPAI[2])
            {
                case "1":   // keine Zahlungsmodalität

                    if (sVersion.Equals("95A"))
                    {
                        sM_ZahlungsArt = "  direkte Zahlung";
                    }
                    break;

                case "30":
                    sM_ZahlungsArt = "  Zahlung per Überweisung"; // überweisung
                    break;

                case "31":  // Lastschrift
                    sM_ZahlungsArt = "  Zahlung per Lastschrift";
                    break;
            }
        }

        /// <summary>
        /// Header dates: format 102 reads yyyyMMdd, format 610 reads yyyyMM with day 1, and any
        /// other format gives a fixed fallback date and an error text. The qualifier decides which
        /// field gets the date. bRzD_ARC decides whether billing year and month come from the
        /// invoice date (3) or from the period start (51, 263).
        /// </summary>
        private void H_DTM(List<String> sEdiZeile)
        {
            List<String> sDTM = explode(cES, sEdiZeile[1], cRI);

            DateTime dDatum;
            if (sDTM[2].Equals("102"))
            {
                int izj = 2000;
                // Unreadable parts fall back to year 1990, month 1 and day 1; a readable but
                // impossible value makes the constructor throw.
                try { izj = int.Parse(sDTM[1].Substring(0, 4)); } catch { izj = 1990; }

                int izm = 1;
                try { izm = int.Parse(sDTM[1].Substring(4, 2)); } catch { izm = 1; }

                int izt = 1;
                try { izt = int.Parse(sDTM[1].Substring(6, 2)); } catch { izt = 1; }

                dDatum = new DateTime(izj, izm, izt);
            }
            else if (sDTM[2].Equals("610"))
            {
                int izj = 2000;
                try { izj = int.Parse(sDTM[1].Substring(0, 4)); } catch { izj = 1990; }

                int izm = 1;
                try { izm = int.Parse(sDTM[1].Substring(4, 2)); } catch { izm = 1; }

                int izt = 1;

                dDatum = new DateTime(izj, izm, izt);
            }
            else
            {
                dDatum = new DateTime(1900, 1, 1);
                sError += "Unbekanntes DatumFormat.";
            }

            switch (sDTM[0])
            {
                case "51": // Anfangsdatum
                    m_vondate = dDatum;
                    sM_VonDate = "Abrechnungszeitraum vom: " + dDatum.ToShortDateString();
                    if (!(bool)GL_Config.getVCWert(enum_GLConfig.bRzD_ARC))
                    {
                        sm_RechJahr = sDTM[1].Substring(0, 4);
                        sm_RechMonat = sDTM[1].Substring(4, 2);
                    }
                    break;

                case "52": // Enddatum
                    m_bisdate = dDatum;
                    sM_BisDate = "Rechnungsdatum Bis:      " + dDatum.ToShortDateString();
                    break;

                case "13": // Zahlungsdatum
                    m_zdatum = dDatum;
                    sM_zDatum = dDatum.ToShortDateString();
                    break;

                case "263": // Abrechnungszeitraum
                    m_vondate = dDatum;
                    sM_VonDate = "Abrechnungszeitraum:     " + sDTM[1];

                    if (!(bool)GL_Config.getVCWert(enum_GLConfig.bRzD_ARC))
                    {
                        sm_RechJahr = sDTM[1].Substring(0, 4);
                        sm_RechMonat = sDTM[1].Substring(4, 2);
                    }

                    break;

                case "3": // Rechnungsdatum
                    m_datum = dDatum;
                    sM_Datum = "Rechnungsdatum:          " + dDatum.ToShortDateString();


                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bRzD_ARC))
                    {
                        sm_RechJahr = sDTM[1].Substring(0, 4);
                        sm_RechMonat = sDTM[1].Substring(4, 2);
                    }

                    break;
            }
            // Any header date after the limit from GLCode.KON_ARC.getZeitraum() stops the file: it
            // is marked for the .ootp name, removed from the file list, and bStoppen is set.
            if (dDatum > GLCode.KON_ARC.getZeitraum())
            {
                oLogDatei.Log("Ihre Mietzeit ist ausgelaufen!" + Environment.NewLine + " Datei Wird nicht weiter bearbeitet." + sEdiZeile[1] + " Sie wurde nach:" + sDatei_Orginal + ".ootpUmbenannt.");
                sDatei_Fertig_XYZFehler = sDatei_Orginal + ".ootp";
                DeleteCurrentFileFromTheFileList();
                bStoppen = true;
            }
        }

        /// <summary>
        /// Document header: element 2 is the invoice number and also the first booking account.
        /// Element 1 sets the label or the sign for type 381. Type 130 stops the file and marks it
        /// for an .ERC name, so "x.ARC" becomes "x.ERC".
        /// </summary>
        private void H_BGM(List<String> sEdiZeile)
        {
            sM_renu = "Rechnungsnummer:         ";
            m_renu = sEdiZeile[2];
            m_bkto = m_renu;

            switch (sEdiZeile[1])
            {
                case "380": // Rechnung
                    sM_renu += "Rechnung Nummer:         ";
                    break;

                case "381": // Sofortgutschrift
                    sM_renu += "Sofortgutschrift Nummer: ";
                    bsofortgut = true;
                    // The negative sign stays until leereSpeicher at the end of the message, so
                    // every later MOA amount of the message that uses it is negated.
                    vorzeichen = -1;
                    break;

                case "130":   // Einzelnverbindungsdatei
                    oLogDatei.Log("Datei ist eine EinzelVerindungsDatei(EVN) Sie wurde nach:" + sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".ERC Umbenannt.");
                    sDatei_Fertig_XYZFehler = sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".ERC";
                    DeleteCurrentFileFromTheFileList();
                    bStoppen = true;
                    break;

                default:
                    sM_renu += "      ";
                    break;
            }
            sM_renu += m_renu;
        }

        /// <summary>
        /// Message header: checks that the message is INVOIC D.95B with one of three accepted
        /// association codes, records transfer sequence data for the file list, and builds the text
        /// header block sUNH.
        /// </summary>
        private void H_UNH(List<String> sEdiZeile)
        {
            // Each message starts without an invoice id, so its items get their own invoice row.
            lon_ID_Rech = 0;
            // The first four characters of the message reference label the text header, so the
            // reference needs at least four characters.
            String sUNH_Akt = sEdiZeile[1].Substring(0, 4);

            // Element 2 must have at least 12 characters for Substring. Other versions leave
            // sVersion empty and add an error text without stopping the file.
            if (sEdiZeile[2].Substring(0, 12).StartsWith("INVOIC:D:95B"))
            {
                sVersion = "95B";

                // This sUNH is a local list that hides the field of the same name; the field is
                // built further down.
                List<String> sUNH = explode(cES, sEdiZeile[2], cRI);
                switch (sUNH[4])
                {
                    case "ARC30":  //TAG Rechnung und andere
                        break;

                    case "ARC31":  //TAG Gutschriften
                        break;

                    case "ARC33":  //MCI(LOTUS) Rechnung/Gutschrift
                        break;

                    // An unknown association code stops the file and marks it with the ER5 suffix.
                    default:
                        bStoppen = true;
                        oLogDatei.Log("Im UNH-Segment (Message Header) ein unbekannter Anwendungscode: " + sUNH[4]);
                        sDatei_Fertig_XYZFehler = sDatei_Fertig + "ER5";
                        break;
                }
            }
            else
            {
                sError = sError + " Fehler! Unbekanntes Invoic " + sUNH_Akt + " im UNH-Segment (Message Header)." + Environment.NewLine;
                sVersion = String.Empty;
            }

            if (sEdiZeile.Count >= 3)
            {
            }

            // A non-numeric sequence number throws in long.Parse.
            if (sEdiZeile.Count > 4)
            {

                if (!sEdiZeile[4].Equals(String.Empty))
                {
                    List<String> sTransfer = explode(cES, sEdiZeile[4], true, cRI);
                    SequenceOfTransfers = sTransfer[0];
                    if (sTransfer.Count >= 2)
                    {
                        FirstAndLastTransfer = sTransfer[1];
                    }
                }

                if (SequenceOfTransfers != null)
                {
                    UpdateCurrentFileFromTheFileList(long.Parse(SequenceOfTransfers), FirstAndLastTransfer);
                }

                oLogDatei.Log("Status bei Transfer: " + FirstAndLastTransfer + "|" + SequenceOfTransfers, enum_State_LOG.Detail);
            }

            // Only 95B messages get a new header block. File names shorter than 60 characters
            // share a line with the label, while longer ones get their own line.
            if (sVersion.Equals("95B"))
            {
                sUNH = "TELIS                                                                                               " + DateTime.Now.ToShortDateString() + Environment.NewLine;
                if (sDatei.Length < 60)
                {
                    sUNH = sUNH + sUNH_Akt + " Edifact-Rechnung in Datei " + sDatei + Environment.NewLine;
                }
                else
                {
                    sUNH = sUNH + sUNH_Akt + " Edifact-Rechnung in Datei " + Environment.NewLine;
                    sUNH = sUNH + sDatei + Environment.NewLine;
                }

                if (sDatei.Length < 60)
                {
                    sUNH = sUNH + sUNH_Akt + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + sDatei + Environment.NewLine;
                }
                else
                {
                    sUNH = sUNH + sUNH_Akt + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + Environment.NewLine;
                    sUNH = sUNH + sDatei + Environment.NewLine;
                }

                sUNH = sUNH + "--------------------------------------------------------------------------------------------------------------" + Environment.NewLine;
            }
        }
    }
}
