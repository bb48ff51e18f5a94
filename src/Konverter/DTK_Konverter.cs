/*
 * Turns one EDIFACT INVOIC interchange into invoice, fee, data and item rows and, depending on the
 * conversion path, into plain-text detail files. Segments arrive one at a time through EDIZeile,
 * which runs a header, a data and a footer phase. Header handlers fill the m_ fields, data
 * handlers fill the e_ item fields, and each LIN or UNS flushes the pending document and item
 * through B_SPEICHERN, B_SCHREIBEN and EPOS_SPEICHERN. At UNT the totals are written, R_SPEICHERN
 * saves the invoice and LeereSpeicher clears the shared fields. Because every handler works on
 * these shared fields, segment order matters: an invoice date from a header DTM must arrive before
 * the first save, or get_ID_Rech throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Brivevik.TELIS.GL;
using System.IO;
using Brivevik.TELIS.Dialogs;
using Brivevik.TELIS.DB.DP.pFB;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data.Common;
using System.Linq;

namespace Brivevik.TELIS.Konverter
{
    #region DTK_Konverter
    /// <summary>
    /// Converter registered under the module code "DTK". It overrides the hooks of Konverter and
    /// keeps all parsing state of the current message in instance fields, so one instance handles
    /// one message at a time. That state is cleared at UNT by LeereSpeicher.
    /// </summary>
    public class DTK_Konverter : Konverter
    {
        #region Properties
        /// <summary>
        /// Nutzung des Microsoft SQL Servers Aktivieren
        /// </summary>
        public bool bo_Nutze_MS_DB { get; set; }
        /// <summary>
        /// Konverterversion
        /// </summary>
        /// <remarks>
        /// 3.9.0.0 -> 2013-07-11
        /// </remarks>
        public string str_Konverterversion = "8.1.6.7";
        /// <summary>
        /// EDIIFACT Version
        /// </summary>
        public string str_EdifactVersion = "Dokument-Version: 1.19";
        /// <summary>
        /// Zeitstempel Konver
        /// </summary>
        /// <remarks>
        /// 20.10.2025 17:30 (Einführung GPM Datenkonzept 3.0)
        ///  - Englisch angepasst (UK, EN-GB), 
        /// 28.04.2023 11:30 (Einführung GPM Datenkonzept 02.09.2022)
        ///  - Speicherort Brivevik Zertifikat und Logoaktualisiert,
        ///  - Speicherort Brivevik Zertifikat für Simply Business aktualisiert,
        ///  - In C_Einspruch, Umlaut im Text reingenommen,
        ///  - Fehlermeldungen im Konverter aus dem EDVO Konverter TK in den DTK übernommen,
        /// </remarks>
        public DateTime TS_Konverterstand = new DateTime(2025, 10, 20, 17, 30, 0);
        /// <summary>
        /// The DataSet held by Comand. ErmittelRefRechID reads its RECH_JJJJ_KENNUNG and EPOS
        /// tables, and DS_SPEICHERN bulk-copies every table in it to the server.
        /// </summary>
        public DataSet ds_Ziel { get { return Comand.ds; } }
        /// <summary>
        /// Startzeit einen Einlesevorganges
        /// </summary>
        public DateTime dt_Startzeit { get; set; }
        /// <summary>
        /// Endzeit einen Einlesevorganges
        /// </summary>
        public DateTime dt_Endzeit { get; set; }
        /// <summary>
        /// Document name code from element 1 of the last BGM segment. B_SPEICHERN checks it for
        /// "383" and "385" when summary invoices are configured not to be read.
        /// </summary>
        protected string h_bgm = string.Empty;
        /// <summary>
        /// Master data helper built over Comand. B_SPEICHERN uses it to turn the cost centre and
        /// the configured master field values into ids and to get the STAM_JJJJ_ID of the current
        /// account. The second constructor replaces it after doWork has already run.
        /// </summary>
        private Vorbelegung Stammdaten;
        /// <summary>
        /// H_UNH sets these three flags from the four-character prefix of the UNH reference, and
        /// nothing in this class clears them. A flag therefore stays on for later messages
        /// processed by the same instance. bABBV and bTTDN change how D_RFF reads detail
        /// references, and bELSY changes account and period rules.
        /// </summary>
        protected bool bABBV = false;
        protected bool bELSY = false;
        protected bool bTTDN = false;
        /// <summary>
        /// "99B" or "95A" as read from UNH element 2, or empty for any other message type. D_LIN,
        /// D_IMD, H_NAD, H_PAI and H_BGM branch on it.
        /// </summary>
        protected string sVersion = string.Empty;
        /// <summary>
        /// Element 1 of the last UNH segment. EDIZeile stores it before the phase dispatch, so it
        /// is updated even while bIAR suppresses processing.
        /// </summary>
        public string sZeileUNH;
        /// <summary>
        /// Error text that H_UNB, H_UNH, H_BGM and H_DTM append to. An ERROR segment replaces the
        /// whole text with its element 1.
        /// </summary>
        public string sError;
        /// <summary>
        /// First component of UNH element 4, kept as text. vorVerarbeitung resets it to "0", which
        /// H_LIN treats as a transfer that is not split into parts.
        /// </summary>
        public string SequenceOfTransfers;
        /// <summary>
        /// Second component of UNH element 4. H_LIN uses the value "F" to keep the plain ALLES file
        /// name for a split transfer. Any other value adds "_Teil_" and the sequence number to the
        /// name.
        /// </summary>
        public string FirstAndLastTransfer;
        /// <summary>
        /// Title block built by H_UNH for the known versions. schreibeDenHeader writes it as the
        /// first line of every detail file header.
        /// </summary>
        protected string sUNH = string.Empty;
        protected bool bsofortgut = false;
        /// <summary>
        /// Header free texts by FTX qualifier: INV goes into sH_FTX, ACB into sH_FTX_ACB, TXD into
        /// sH_FTX_TXD and SUR into sH_FTX_SUR. INV and SUR are appended to and cleared in
        /// LeereSpeicher, while ACB and TXD are replaced by each new segment.
        /// schreibeInformationZurRechnung prints all four.
        /// </summary>
        protected string sH_FTX = string.Empty;
        protected string sH_FTX_ACB = string.Empty;
        protected string sH_FTX_TXD = string.Empty;
        protected string sH_FTX_SUR = string.Empty;
        /// <summary>
        /// Header RFF values for FC, VA, AHO, ALV, XA, AHL and AHM. They are stored by H_RFF and
        /// only printed in the sender block of schreibeDenHeader.
        /// </summary>
        protected string m_HrffFC = string.Empty;
        protected string m_HrffVA = string.Empty;
        protected string m_HrffAHO = string.Empty;
        protected string m_HrffALV = string.Empty;
        protected string m_HrffXA = string.Empty;
        protected string m_HrffAHL = string.Empty;
        protected string m_HrffAHM = string.Empty;
        /// <summary>
        /// UNH element 3 and the header RFF IV number. Both are kept but not read by the save
        /// logic, which uses m_renu.
        /// </summary>
        protected string unh_RENU = string.Empty;
        protected string rff_RENU = string.Empty;
        /// <summary>
        /// Level taken from the last element of the current LIN: 0 account, 1 number, 2 item group,
        /// 3 single document line. D_RFF, D_IMD_F and D_IMD_C use it to decide which field a value
        /// fills.
        /// </summary>
        protected int iStufe = 0;
        /// <summary>
        /// Set by H_BGM. It is false only for an unknown BGM code, and then every B_SPEICHERN,
        /// EPOS_SPEICHERN and R_SPEICHERN call of that message is skipped. The text files are still
        /// written.
        /// </summary>
        protected bool brechnung = true;
        /// <summary>
        /// Sign applied to footer and item amounts. H_BGM sets it to -1 for code 381 and
        /// SVtD_RECHNUNG puts it back to 1. Example: a MOA 66 of 12.50 in a 381 message becomes
        /// e_gpreis -12.50.
        /// </summary>
        protected int vorzeichen = 1;
        protected string datt = string.Empty;
        /// <summary>
        /// Marks a document whose fees are pending. D_PRI, LIN level 3 and 95A LIN level 2 set it,
        /// and the next LIN or UNS calls B_SPEICHERN while it is true. S_SCHREIBEN and
        /// schreibeDenSatz also reuse it to choose between the totals block and a single VAT line.
        /// </summary>
        protected bool bSpeichern = false;
        /// <summary>
        /// Marks an item that still has to be stored. D_PRI, every detail MOA and LIN level 3 set
        /// it, and EPOS_SPEICHERN clears it. B_SCHREIBEN also prints the item only while it is set.
        /// </summary>
        protected bool bEpSpeichern = false;
        /// <summary>
        /// Set when the footer carries a VAT TAX segment, and reset by H_UNB at the start of each
        /// interchange.
        /// </summary>
        protected bool bisSTAX = false;
        /// <summary>
        /// Counters of UNH and UNZ segments seen. They are reset in initKonverter and doWork and
        /// read by isVollstaendig.
        /// </summary>
        public int iUNH;
        public int iUNZ;
        /// <summary>
        /// While true, EDIZeile skips every segment up to the next UNT and then clears it. Nothing
        /// in this class sets it to true.
        /// </summary>
        protected bool bIAR;
        /// <summary>
        /// Phase flags of EDIZeile. Exactly one is meant to be on: header until the first LIN, data
        /// until UNS, footer until UNT.
        /// </summary>
        protected bool bKopf;
        protected bool bDaten;
        protected bool bFuss;
        /// <summary>
        /// Ruffnummer einer Festnetzsendung
        /// </summary>
        protected string h_rfn;
        /// <summary>
        /// Account of the current level-0 block. It comes from IMD F at level 0, from RFF at level
        /// 0 in ABBV and TTDN messages, from LIN element 3 in 95A, or from header RFF ADE. It is
        /// the FKTO key for document rows and part of every document file name.
        /// </summary>
        protected string m_fkto = string.Empty;
        /// <summary>
        /// Account for which the current document file was opened. B_SCHREIBEN compares it with
        /// m_fkto to decide between continuing that file and starting a new one.
        /// </summary>
        protected string m_fktoSchreiben = string.Empty;
        /// <summary>
        /// Part of UNB element 5 before the first slash. S_UNT uses its length to split UNT element
        /// 2 into a prefix and a message number.
        /// </summary>
        protected string sKennung;
        /// <summary>
        /// Customer number from NAD IV element 2, or from header RFF IT if that comes later.
        /// </summary>
        protected string m_kundennr = string.Empty;
        /// <summary>
        /// Booking account. It becomes the VC_NAME of the STAM_BKTO row in get_ID_Rech, the FKTO of
        /// the "R" key row and the first name part of every detail file. RFF ADE, H_BGM and the
        /// H_NAD rules can each overwrite it, so the last of these segments wins.
        /// </summary>
        protected string m_bkto = string.Empty;
        /// <summary>
        /// Raw value of the header RFF ADE. H_NAD either restores the account from it or names it
        /// in the note added when another number replaces it.
        /// </summary>
        protected string m_HrffADE_BKTO;
        /// <summary>
        /// Master field values that B_SPEICHERN writes through Stammdaten when the matching
        /// configuration flag is on. m_feld2 comes from UNB element 3 or NAD component 1, feld3 and
        /// feld4 from FII, feld5 from detail NAD DP, feld7 and feld8 from NAD BY, and feld9 and
        /// feld10 from NAD IV.
        /// </summary>
        protected string m_KST = string.Empty;
        protected string m_feld2 = string.Empty;
        protected string m_feld3 = string.Empty;
        protected string m_feld4 = string.Empty;
        protected string m_feld5 = string.Empty;
        protected string m_feld7 = string.Empty;
        protected string m_feld8 = string.Empty;
        protected string m_feld9 = string.Empty;
        protected string m_feld10 = string.Empty;
        //Allgemeine Informationen (DTM / FTX / PAI)
        protected bool bm_erstre = false;
        /// <summary>
        /// Set by header DTM 194 and 206. SVtD_RECHNUNG clears them again.
        /// </summary>
        protected bool bm_schlussre = false;
        protected bool bm_aenderung = false;
        /// <summary>
        /// For bELSY messages it holds four characters from offset 2 of the culture-dependent short
        /// invoice date, filled in R_SPEICHERN and B_SPEICHERN.
        /// </summary>
        protected string m_rechendate = string.Empty;
        /// <summary>
        /// RuffNummer des Rechnungsempfängers (Haupt Rufnummer)
        /// </summary>
        protected string m_rfn = string.Empty;

        /// <summary>
        /// VAT rates from the footer TAX segments. schreibedasENDE pairs rate i with entry i+1 of
        /// M_RTAX_USTPFL and M_RTAX_UST.
        /// </summary>
        protected List<decimal> deUmsatzsteuersatzS = new List<decimal>();
        protected List<string> str_STAX = new List<string>();
        //Rechnungskopf (ST - OCS)
        protected decimal M_Rech_MPAY = 0.00M;
        /// <summary>
        /// Amount of a detail MOA 132 whose third component is "9". B_SPEICHERN adds it to the ALIB
        /// column of each following document, and nothing in this class resets it.
        /// </summary>
        protected decimal M_ALIB = 0.00M;
        /// <summary>
        /// Footer amounts from MOA 264, 211, T91 and T92. They are only printed in the totals block
        /// of schreibeDenSatz, and the two instalment lines appear only when m_last is not zero.
        /// </summary>
        protected decimal m_sonst = 0.00M;
        protected decimal m_last = 0.00M;
        protected decimal m_RatenBestand = 0.00M;
        protected decimal m_RatenNeu = 0.00M;
        /// <summary>
        /// Invoice totals. B_SPEICHERN adds each item to one of the buckets FIX, VAR, EIN, FREMD,
        /// RABATT or GUTSCHRIFT and to the matching UST bucket. Footer MOA segments set NETTO,
        /// USTPFL, UST, BRUTTO, UEBERTRAG, GESAMT and MPAY. R_SPEICHERN writes them all to
        /// RECH_JJJJ_GEBUEHREN.
        /// </summary>
        protected decimal M_Rech_FIX = 0.00M;
        protected decimal M_Rech_VAR = 0.00M;
        protected decimal M_Rech_EIN = 0.00M;
        protected decimal M_Rech_FREMD = 0.00M;
        protected decimal M_Rech_RABATT = 0.00M;
        protected decimal M_Rech_GUTSCHRIFT = 0.00M;
        protected decimal M_Rech_NETTO = 0.00M;
        /// <summary>
        /// Only the first non-zero footer MOA 125 is kept here. Every MOA 125 is also appended to
        /// M_RTAX_USTPFL.
        /// </summary>
        protected decimal M_Rech_USTPFL = 0.00M;
        protected decimal M_Rech_USTFIX = 0.00M;
        protected decimal M_Rech_USTVAR = 0.00M;
        protected decimal M_Rech_USTEIN = 0.00M;
        protected decimal M_Rech_USTFREMD = 0.00M;
        protected decimal M_Rech_USTRABATT = 0.00M;
        protected decimal M_Rech_USTGUTSCHR = 0.00M;
        /// <summary>
        /// Only the first non-zero footer MOA 124 is kept here. Every MOA 124 is also appended to
        /// M_RTAX_UST.
        /// </summary>
        protected decimal M_Rech_UST = 0.00M;
        protected decimal M_Rech_BRUTTO = 0.00M;
        protected decimal M_Rech_UEBERTRAG = 0.00M;
        /// <summary>
        /// Set from footer MOA 9. For "EMM" messages MOA 77 sets it as well, so whichever of the
        /// two comes last wins.
        /// </summary>
        protected decimal M_Rech_GESAMT = 0.00M;
        //Rechnungsbasisdaten (DTM / NAD / RFF / CUX)
        protected DateTime? m_datum = null;
        /// <summary>
        /// Billing period start from header DTM 167 or 263, and end from DTM 168. Both are written
        /// to RECH_JJJJ_DATEN.
        /// </summary>
        protected DateTime? m_vondate = null;
        protected DateTime? m_bisdate = null;
        /// <summary>
        /// Currency code from CUX component 1. It is used in every amount line and in the WAEHRUNG
        /// columns.
        /// </summary>
        protected string m_waehrung = string.Empty;
        /// <summary>
        /// Invoice number. It comes from BGM (text after the last slash), header RFF IV or detail
        /// RFF IV. It is part of the RECH_JJJJ_KENNUNG key, so a detail RFF IV starts a new key
        /// row.
        /// </summary>
        protected string m_renu = string.Empty;
        protected string m_renu_bgm = string.Empty;
        /// <summary>
        /// Four-character year and two-character month from a header DTM. Configuration chooses the
        /// invoice date (DTM 3) or the period start (DTM 167 or 263) as the source. They are
        /// columns of the key row and select the monthly record count in the ECO checks.
        /// </summary>
        protected string sm_RechJahr;
        protected string sm_RechMonat;
        /// <summary>
        /// Prebuilt header lines for invoice number, date and period. schreibeDenHeader prints them
        /// unchanged.
        /// </summary>
        protected string sM_renu = string.Empty;
        /// <summary>
        /// Main number of the current block from IMD F. SVtD_BELEG clears it after each saved
        /// document, and EPOS_SPEICHERN uses it as RUFNUMMER when the item has no own number.
        /// </summary>
        protected string m_hauptrfn = string.Empty;
        protected string sM_Datum;
        protected string sM_VonDate;
        protected string sM_BisDate;
        /// <summary>
        /// Due date from header DTM 13. Payment code and payment text come from PAI.
        /// </summary>
        protected DateTime? m_faellig = null;
        protected string m_zahlart = string.Empty;
        protected string sM_ZahlungsArt;
        protected string sM_Faellig;
        //RechnungEinzelbelegdatensatz (LIN / NAD / DTM)
        /// <summary>
        /// Tarifgruppe der Sendung
        /// </summary>
        protected int? ie_ggruppe = null;
        /// <summary>
        /// Text group kept when the IMD C value at level 2 is not a whole number. EPOS_SPEICHERN
        /// stores it in EPOS_CTGGRUPPE.
        /// </summary>
        protected string se_ggruppe = null;
        /// <summary>
        /// Item period from detail DTM qualifiers 7, 18, 194 (start) and 36, 126, 206 (end).
        /// SVtD_EPOS clears both after each item.
        /// </summary>
        protected DateTime? e_vondate = null;
        protected DateTime? e_bisdate = null;
        /// <summary>
        /// Ereignisfehler; 
        /// Wird auf true gesetzt, wenn am Beelg etwas umgestellt wurde und es sich nicht um einen Erstbeleg handelt.
        /// </summary>
        protected bool be_erstre = false;
        /// <summary>
        /// Ereignisfehler; 
        /// Wird auf true gesetzt, wenn etwas gestrichen wird. Der Beleg selber aber keine Schlussrechnung darstellt.
        /// </summary>
        protected bool be_schlussre = false;
        /// <summary>
        /// Ereignisfehler; 
        /// Wird auf true gesetzt, wenn am Beelg etwas umgestellt wurde und es sich nicht um einen Erstbeleg handelt.
        /// </summary>
        protected bool be_aenderung = false;
        /// <summary>
        /// Article number of the item, printed in the six-character ArtNr column. D_IMD_C and
        /// D_IMD_B set it, and some IMD C codes clear it or replace it after using it as text.
        /// </summary>
        protected string e_fg_nr = string.Empty;
        /// <summary>
        /// QTY value when its unit component is "CO". It is printed as a call count and stored as
        /// VERBINDUNG, while every other QTY goes to e_menge.
        /// </summary>
        protected long e_verbindung = 0;
        protected long e_menge = 0;
        /// <summary>
        /// Unit price from PRI. A MOA 38, 66 or 132 whose third component is "9" moves its amount
        /// here, or into M_ALIB for 132, so it is not counted in the fee buckets.
        /// </summary>
        protected decimal e_epreis = 0.00M;
        /// <summary>
        /// Line total from detail MOA 38, 66 or 132, multiplied by vorzeichen. This is the amount
        /// B_SPEICHERN buckets and sums.
        /// </summary>
        protected decimal e_gpreis = 0.00M;
        /// <summary>
        /// Product family from IMD C code 001 with component 2 "212". EPOS_SPEICHERN resolves it to
        /// an EPOS_CTPF id.
        /// </summary>
        protected string e_pf = string.Empty;
        /// <summary>
        /// Item text lines. Entry 0 is the description, stored as EPOS.TEXT and printed in the
        /// first column, and the other non-empty entries become EPOS_TEXT rows. LIN level 2 adds an
        /// empty entry, and IMD handlers insert their text in front of it so the text becomes entry
        /// 0.
        /// </summary>
        protected ExtendedListString ls_ZusatzText = new ExtendedListString();
        /// <summary>
        /// Lines printed indented above each document line. It is cleared at every level-0 LIN and
        /// after each item.
        /// </summary>
        protected ExtendedListString ls_ALC = new ExtendedListString();
        /// <summary>
        /// Alternative Tarifverträge
        /// </summary>
        protected bool IsALC = false;
        /// <summary>
        /// Unit code chosen in D_QTY. Known EDIFACT codes are mapped to short local codes and
        /// unknown ones are kept as given.
        /// </summary>
        protected string e_meinheit = string.Empty;
        /// <summary>
        /// Number of the current level-1 block, taken from IMD F. LIN levels 0 and 1 clear it, but
        /// SVtD_EPOS does not.
        /// </summary>
        protected string e_rufnummer = string.Empty;
        protected string e_referenz = string.Empty;
        /// <summary>
        /// Range and percentage from RNG and PCD. r_proz is printed by the next MOA 25 text and
        /// then reset to "0".
        /// </summary>
        protected string r_einh = string.Empty;
        protected string r_von = string.Empty;
        protected string r_bis = string.Empty;
        protected string r_proz = "0";
        /// <summary>
        /// Command object over the connection. Every read and write of this class goes through it,
        /// and with bo_Nutze_MS_DB it collects rows in its DataSet.
        /// </summary>
        private cmd_BASIS Comand;
        /// <summary>
        /// Rechnungsnummer der lezten Einzelbeleg Position
        /// </summary>
        private long lon_ID_Rech;
        /// <summary>
        /// Invoice id for which the current document file was opened. B_SCHREIBEN compares it with
        /// lon_ID_Rech.
        /// </summary>
        private long lon_ID_LetzteRech = 0;
        private long lon_ID_Rech_GEB;
        /// <summary>
        /// Id of the RECH_JJJJ_EDI_RFN row found or created by get_ID_Rech. It is the RFN_ID of the
        /// key row and the first value handed as IN_RECHTYP before being replaced by the state
        /// flags.
        /// </summary>
        private long lon_ID_RFN = 0;
        /// <summary>
        /// Id of the STAM_BKTO row for m_bkto, or null when m_bkto is empty. A null is stored as
        /// DBNull in BKTO_ID.
        /// </summary>
        private long? lon_ID_BKTO = null;
        /// <summary>
        /// Raw NAD segment, parsed address and DATEN_ADRESSE id for each party. SE is printed as
        /// sender, PK as information office, IV as recipient and BY as contract partner.
        /// schreibeDenHeader dereferences Ad_SE, Ad_PK, Ad_IV and Ad_BY, so header NAD segments for
        /// all four must come before the LIN that opens a file.
        /// </summary>
        protected List<string> ls_Adress_SE;
        protected Adresse Ad_SE;
        protected long lon_Adress_SE_ID = 0;
        protected List<string> ls_Adress_BY;
        protected Adresse Ad_BY;
        protected long lon_Adress_BY_ID = 0;
        /// <summary>
        /// Id of the location address from the last NAD P1. It is not reset, so a document without
        /// P1 is stored with the previous location id.
        /// </summary>
        protected long lon_Adress_STANDORT_ID = 0;
        protected List<string> ls_Adress_IV;
        protected Adresse Ad_IV;
        protected long lon_Adress_IV_ID = 0;
        protected List<string> ls_Adress_PK;
        protected Adresse Ad_PK;
        protected long lon_Adress_PK_ID = 0;
        /// <summary>
        /// Standort des letzten Beleges
        /// </summary>
        protected Adresse Ad_Standort = null;
        /// <summary>
        /// Raw FII segments of the sender (SE, BK) and of the recipient (IV, BK). schreibeDenHeader
        /// prints elements 2 and 3 as IBAN and BIC when a list has at least four elements.
        /// </summary>
        protected List<string> ls_Bank_SE;
        protected List<string> ls_Bank_SEBK;
        /// <summary>
        /// Footer MOA 124 and 125 values in arrival order. SVtD_EPOS clears them after every item,
        /// so at UNT only the values that followed the last item remain for schreibedasENDE.
        /// </summary>
        protected List<decimal> M_RTAX_UST = new List<decimal>();
        protected List<decimal> M_RTAX_USTPFL = new List<decimal>();
        protected List<string> ls_Bank_IV;
        protected List<string> ls_Bank_IVBK;
        /// <summary>
        /// Sender contact data from header COM segments, printed in the sender block.
        /// </summary>
        protected string sTelefon;
        protected string sFax;
        protected string sMail;
        protected string sInternet;
        protected string sGruppe;
        /// <summary>
        /// Separator block and account line built by IMD F at level 0. schreibeDenBelegsatz prints
        /// it once, and B_SCHREIBEN then clears it.
        /// </summary>
        protected string sFKTO;
        /// <summary>
        /// Header VAT rate from TAX qualifier 9. SVtD_EPOS copies it to deUmsatzsteuersatzD after
        /// each item, so items without their own TAX use it. B_SPEICHERN computes bucket VAT only
        /// when this header rate is not zero.
        /// </summary>
        protected decimal deUmsatzsteuersatzH;
        /// <summary>
        /// VAT rate of the current item. D_TAX overrides it, and it is stored in EPOS.UST and used
        /// for all tax amounts in B_SPEICHERN.
        /// </summary>
        protected decimal deUmsatzsteuersatzD;
        /// <summary>
        /// Footer TAX VTP rate. It is stored but not read by the save or print logic.
        /// </summary>
        protected decimal deUmsatzsteuerDritte;
        /// <summary>
        /// Dateiname aus welcher die Daten gelesen wurden.
        /// </summary>
        protected string sEDIDatei;
        //Rechnungsergebnis (MOA)
        protected decimal M_B_MPAY = 0.00M;
        /// <summary>
        /// Single-item values set by B_SPEICHERN. Each is overwritten, not summed, and
        /// SVtD_RECHNUNG resets them.
        /// </summary>
        protected decimal M_B_FIX = 0.00M;
        protected decimal M_B_VAR = 0.00M;
        protected decimal M_B_EIN = 0.00M;
        protected decimal M_B_FREMD = 0.00M;
        protected decimal M_B_RABATT = 0.00M;
        protected decimal M_B_GUTSCHRIFT = 0.00M;
        protected decimal M_B_NETTO = 0.00M;
        protected decimal M_B_USTPFL = 0.00M;
        protected decimal M_B_USTFIX = 0.00M;
        protected decimal M_B_USTVAR = 0.00M;
        protected decimal M_B_USTEIN = 0.00M;
        protected decimal M_B_USTFREMD = 0.00M;
        protected decimal M_B_USTRABATT = 0.00M;
        protected decimal M_B_USTGUTSCHR = 0.00M;
        protected decimal M_B_UST = 0.00M;
        protected decimal M_B_BRUTTO = 0.00M;
        protected decimal M_B_UEBERTRAG = 0.00M;
        protected decimal M_B_GESAMT = 0.00M;

        protected string M_WAEHRUNG = string.Empty;

        /// <summary>
        /// Running sums of the current document, written in place to its RECH_JJJJ_GEBUEHREN row.
        /// B_SPEICHERN adds each item. SVtD_BELEG_Summen zeroes them when a new invoice id has no
        /// fee row yet, and again at UNS and in LeereSpeicher.
        /// </summary>
        protected decimal M_BS_MPAY = 0.00M;
        protected decimal M_BS_ALIB = 0.00M;
        protected decimal M_BS_FIX = 0.00M;
        protected decimal M_BS_VAR = 0.00M;
        protected decimal M_BS_EIN = 0.00M;
        protected decimal M_BS_FREMD = 0.00M;
        protected decimal M_BS_RABATT = 0.00M;
        protected decimal M_BS_GUTSCHRIFT = 0.00M;
        protected decimal M_BS_NETTO = 0.00M;
        protected decimal M_BS_USTPFL = 0.00M;
        protected decimal M_BS_USTFIX = 0.00M;
        protected decimal M_BS_USTVAR = 0.00M;
        protected decimal M_BS_USTEIN = 0.00M;
        protected decimal M_BS_USTFREMD = 0.00M;
        protected decimal M_BS_USTRABATT = 0.00M;
        protected decimal M_BS_USTGUTSCHR = 0.00M;
        protected decimal M_BS_UST = 0.00M;
        protected decimal M_BS_BRUTTO = 0.00M;
        protected decimal M_BS_UEBERTRAG = 0.00M;
        protected decimal M_BS_GESAMT = 0.00M;

        /// <summary>
        /// Liste von Listendateien, welche bei der Konvertierung von Telekom DTK geschrieben wurden.
        /// </summary>
        protected List<string> lsEDIBelege = new List<string>();
        /// <summary>
        /// Writer of the ALLES file, which gets every item of the message. H_LIN opens it only when
        /// bo_DetailrechnungAlles is set, and S_SCHREIBEN closes it at UNT.
        /// </summary>
        protected StreamWriter fEDIAllesDatei = null;
        /// <summary>
        /// Writer of the cover sheet file. It gets the header and the totals but no item lines.
        /// </summary>
        protected StreamWriter fEDIDeckblattDatei = null;
        /// <summary>
        /// Writer of the current per-account document file. B_SCHREIBEN opens and switches it, and
        /// schreibedieEnden closes it.
        /// </summary>
        protected StreamWriter fEDIBelegDatei = null;
        /// <summary>
        /// Ids of the EPOS rows inserted for the current invoice. The last one is the EPOS_ID of
        /// the extra text rows, and SVtD_RECHNUNG clears the list.
        /// </summary>
        private List<long> lon_ID_EPOS = new List<long>();
        /// <summary>
        /// Chooses a message box instead of console output at the end of doWork.
        /// </summary>
        private bool _bSichtbar = false;
        /// <summary>
        /// Column, value and key lists of the last RECH_JJJJ_KENNUNG upsert in get_ID_Rech, kept by
        /// reference. B_SPEICHERN writes the STAM_JJJJ_ID into these same lists and updates that
        /// row again.
        /// </summary>
        public List<string> strTempSpalten_letzteRechKennung = new List<string>();
        public List<object> objTempWerte_letzteRechKennung = new List<object>();
        public List<object> objTempType_letzteRechKennung = new List<object>();
        public List<string> strTempKeySpalten_letzteRechKennung = new List<string>();
        #endregion
        #region Konstruktoren
        /// <summary>
        /// Only prepares paths, the command object and the log. No file is read here.
        /// </summary>
        public DTK_Konverter(
            string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS,
            System.Data.Common.DbConnection Con, bool bo_Nutze_MS_DB,
            TEL_Konverter.DB.KonvertierungsWeg konvertierungsWeg)
            : base(Con, "DTK", bo_Nutze_MS_DB, konvertierungsWeg)
        {
            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con, bo_Nutze_MS_DB);
        }
        /// <summary>
        /// Converts the given file right inside the constructor: it initialises with "." as the
        /// ELFE path, runs doWork and then builds a fresh Vorbelegung. doWork therefore still uses
        /// the helper created in Initaliesiere.
        /// </summary>
        public DTK_Konverter(
            string _sDatei,
            string strPfad_EDIS, string strPfad_LOGS,
            System.Data.Common.DbConnection Con, bool bSichtbar, bool bo_Nutze_MS_DB,
            TEL_Konverter.DB.KonvertierungsWeg konvertierungsWeg)
            : base(Con, "DTK", bo_Nutze_MS_DB, konvertierungsWeg)
        {
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;
            this._bSichtbar = bSichtbar;
            this.str_DateiEndungKonvertiert = "K";
            Initaliesiere(".", strPfad_EDIS, strPfad_LOGS, Con, bo_Nutze_MS_DB);
            doWork(_sDatei);
            Stammdaten = new Vorbelegung(this.Comand, bo_Nutze_MS_DB);
        }
        /// <summary>
        /// Adds a trailing backslash to the three paths, sets the input mask "*.R??" and creates
        /// Comand. With bo_Nutze_MS_DB, Comand is told to collect rows in its DataSet instead of
        /// writing to the database, for a later bulk copy by DS_SPEICHERN.
        /// </summary>
        protected void Initaliesiere(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, System.Data.Common.DbConnection Con, bool bo_Nutze_MS_DB)
        {
            // Later code appends file names directly, so each path must end in a backslash.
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
            this.str_DateiEndungVorKonvertieren = "*.R??";
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;


            try
            {
                // A failure while creating or opening the connection is only written to the
                // console. Execution goes on, and oDB_LOG and Stammdaten are still created.
                Comand = new cmd_BASIS(Con, this.bo_Nutze_MS_DB);
                if (this.bo_Nutze_MS_DB)
                {
                    Comand.bo_SchreibeDS = true;
                    Comand.bo_SchreibeZuDB = false;
                }
                Comand.Connection.Open();
                // Open either succeeds or throws, so this check covers a provider that returns
                // without an open connection.
                if (Comand.Connection.State != System.Data.ConnectionState.Open)
                {
                    throw new Exception("Kein Verbindung zur Datenbank.[DTK_Konverter]");
                }

            }
            catch (Exception ex) { Console.WriteLine(ex); }
            oDB_LOG = new DB_LOG_BASIS(Comand, bo_Nutze_MS_DB);
            Stammdaten = new Vorbelegung(this.Comand, this.bo_Nutze_MS_DB);
        }//Initaliesiere

        /// <summary>
        /// Verarbeitung einer DTF Datei die vom Konverter DTK aufgerufen wird
        /// </summary>
        /// <param name="_sDatei"></param>
        private void doWork(string _sDatei)
        {

            iUNH = 0;
            iUNZ = 0;
            bIAR = false;
            bKopf = true;
            bDaten = false;
            bFuss = false;

            oLogDatei.LeereLogZeile();
            oLogDatei.Log("Verarbeitung ELFE Telekom-Festnetz | Datei: " + _sDatei);
            Start(_sDatei);
            // Keeps the part of the file name between the last backslash and the last dot,
            // including the dot. Example: sDatei "C:\in\ABC.R01" has its backslash at 5 and its
            // dot at 9, so Substring(6, 4) gives "ABC." behind strPfad_EDIS.
            sEDIDatei = strPfad_EDIS + sDatei.Substring(sDatei.LastIndexOf(@"\") + 1, sDatei.LastIndexOf(".") - sDatei.LastIndexOf(@"\"));
            oLogDatei.Log("Quell-Datei: " + sEDIDatei);
            doEDIDatei();

            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für ELFE-Telekom am " + System.DateTime.Now.ToString() + " Uhr " + Environment.NewLine);
            // Runs the override below first, which logs the ECO overflow counters, and then the
            // base completion.
            KonvertierenErfolgreichFertig();

            this.Comand.Connection.Close();

            // The constructor flag chooses a message box for interactive use and the console
            // otherwise.
            if (_bSichtbar)
            {
                System.Windows.Forms.MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für ELFE-Telekom am " + System.DateTime.Now.ToString() + " Uhr ");
            }
            else
            {

                Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für ELFE-Telekom am " + System.DateTime.Now.ToString() + " Uhr ");
            }

        }
        #endregion
        #region DefneirtProzesse
        /// <summary>
        /// Hook run before a conversion batch. It resets the counters and phase flags that EDIZeile
        /// relies on, so each run starts in the header phase.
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
            oLogDatei.Log("Verarbeitung ELFE Telekom-Festnetz.");
            initKonverterBASE();

        }
        /// <summary>
        /// Hook run for each file found. It derives sEDIDatei as doWork does, but from the global
        /// TELIS.strPfad_EDIS, and resets the transfer state so H_LIN names files for a single
        /// transfer unless UNH element 4 says otherwise.
        /// </summary>
        protected override void vorVerarbeitung()
        {
            //Wenn eine Datei gefunden wurde. 
            sEDIDatei = TELIS.strPfad_EDIS + sDatei.Substring(sDatei.LastIndexOf(@"\") + 1, sDatei.LastIndexOf(".") - sDatei.LastIndexOf(@"\"));
            oLogDatei.Log("Quell-Datei: " + sEDIDatei);
            FirstAndLastTransfer = string.Empty;
            SequenceOfTransfers = "0";
            base.vorVerarbeitung();
        }

        /// <summary>
        /// Opens the modal configuration dialog with this converter's paths and module code, and
        /// returns its result.
        /// </summary>
        public override DialogResult KonfiguriereKonverter(string _strTitel)
        {
            Konverter_DTF_Dialog f = new Konverter_DTF_Dialog(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, str_Modul, GL_Config);
            f.setTitelText(_strTitel);
            f.Refresh();
            return f.ShowDialog();
        }

        public override void KonvertierenErfolgreichFertig()
        {
            // The flag is set by B_SPEICHERN once the monthly limit is hit. The three counters say
            // how many documents, invoices and items were skipped afterwards.
            if (bool_CountRecordsAfertECO)
            {
                oLogDatei.Log("Grenze für die Eco " + GLCode.KON_DTM.getAnzahl().ToString() + " Version überschritten. (B:" + lon_TooManyRecordsInBeleg.ToString() + "|R:" + lon_TooManyRecordsInRechnung.ToString() + "|EP:" + lon_TooManyRecordsInEinzelposition.ToString() + ")");
            }
            base.KonvertierenErfolgreichFertig();
        }
        /// <summary>
        /// Returns true when the count from GLCode.KON_DTF is larger than the number of stored
        /// records for the given year and month.
        /// </summary>
        protected override bool WennECODann(string _sRechJahr, string _sRechMonat)
        {
            bool b = false;
            if (GLCode.KON_DTF.getAnzahl() > intNumberDataInMonth(_sRechJahr, _sRechMonat, Comand))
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
        /// Übergibt die ID_EDUI_DATEI
        /// </summary>
        /// <returns></returns>
        protected override long? get_ID_EDI_DATEI(string str_Datei)
        {
            return base.get_ID_EDI_DATEI(str_Datei, Comand);
        }

        protected override void DeleteCurrentFileFromTheFileList()
        {
            base.DeleteCurrentFileFromTheFileList(Comand);
        }
        protected void UpdateCurrentFileFromTheFileList(long lonIN_FOLGE, string strCH_TYP)
        {
            base.UpdateCurrentFileFromTheFileList(Comand, lonIN_FOLGE, strCH_TYP);
        }

        /// <summary>
        /// The configured flag decides whether a file already read may be read again.
        /// </summary>
        protected override bool isDuplikatEinlesen()
        {
            return (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_DTF_Einlesen, 0);
        }

        #endregion  
        #region ECO VERARBEITUNG
        #region Bereitstellung für das Datendepot;
        /// <summary>
        /// Dispatches one segment, given as a list of elements with the tag at index 0. UNH, ERROR
        /// and UNZ are counted or stored before any phase check. The header, data and footer blocks
        /// are separate ifs, not else-ifs, so a header LIN switches to the data phase and is then
        /// handled again as a data LIN in the same call. An empty list stops the run.
        /// </summary>
        public override void EDIZeile(List<string> sEdiZeile, long lonPosEdiZeile)
        {
            if (sEdiZeile.Count > 0)
            {
                // UNH is counted here and handled again as a header segment below.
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
                // While bIAR is on, only UNT is looked at, and it ends the skipping.
                if (bIAR == true)
                {
                    if (sEdiZeile[0] == "UNT")
                    {
                        bIAR = false;
                    }
                }
                else
                {
                    if (bKopf == true)
                    {
                        switch (sEdiZeile[0])
                        {
                            // Header segments only fill fields. Nothing is saved until the first
                            // LIN.
                            case "UNB":
                                H_UNB(sEdiZeile);
                                break;
                            case "UNH":
                                this.H_UNH(sEdiZeile);
                                break;
                            case "BGM":
                                this.H_BGM(sEdiZeile);
                                break;
                            case "DTM":
                                this.H_DTM(sEdiZeile);
                                break;
                            case "PAI":
                                this.H_PAI(sEdiZeile);
                                break;
                            case "FTX":
                                H_FTX(sEdiZeile);
                                break;
                            case "RFF":
                                H_RFF(sEdiZeile);
                                break;
                            case "NAD":
                                this.H_NAD(sEdiZeile);
                                break;
                            case "FII":
                                this.H_FII(sEdiZeile);
                                break;
                            case "COM":
                                this.H_COM(sEdiZeile);
                                break;
                            case "TAX":
                                this.H_TAX(sEdiZeile);
                                break;
                            case "CUX":
                                this.H_CUX(sEdiZeile);
                                break;
                            // The first LIN ends the header. H_LIN opens the files and writes
                            // their headers, and the data block below then handles the same LIN.
                            case "LIN":
                                bKopf = false;
                                bDaten = true;
                                this.H_LIN(sEdiZeile);
                                break;
                        }
                    }
                    if (bDaten == true)
                    {
                        switch (sEdiZeile[0])
                        {
                            // The order matters. The pending document is saved first so its
                            // invoice id and fee row exist, B_SCHREIBEN then prints the item while
                            // the e_ fields still hold it, EPOS_SPEICHERN stores the item and
                            // clears them, and only then does D_LIN start the new level.
                            case "LIN":
                                if (bSpeichern == true && brechnung)
                                {
                                    this.B_SPEICHERN();
                                    this.bSpeichern = false;
                                }
                                this.B_SCHREIBEN();
                                if (this.bEpSpeichern == true && brechnung)
                                {
                                    this.EPOS_SPEICHERN();
                                }
                                this.D_LIN(sEdiZeile);
                                break;
                            case "IMD":
                                this.D_IMD(sEdiZeile);
                                break;
                            case "QTY":
                                this.D_QTY(sEdiZeile);
                                break;
                            case "DTM":
                                this.D_DTM(sEdiZeile);
                                break;
                            case "FTX":
                                this.D_FTX(sEdiZeile);
                                break;
                            case "MOA":
                                this.D_MOA(sEdiZeile);
                                break;
                            case "PRI":
                                this.D_PRI(sEdiZeile);
                                break;
                            case "RFF":
                                this.D_RFF(sEdiZeile);
                                break;
                            case "TAX":
                                this.D_TAX(sEdiZeile);
                                break;
                            case "NAD":
                                this.D_NAD(sEdiZeile);
                                break;
                            case "COM":
                                this.D_COM(sEdiZeile);
                                break;
                            case "ALC":
                                this.D_ALC(sEdiZeile);
                                break;
                            case "PCD":
                                this.D_PCD(sEdiZeile);
                                break;
                            case "RNG":
                                this.D_RNG(sEdiZeile);
                                break;
                            // UNS closes the data part. The last document and item are flushed
                            // like at a LIN, the document sum goes to the current document file,
                            // and the footer phase begins.
                            case "UNS":
                                if (bSpeichern == true && brechnung)
                                {
                                    this.B_SPEICHERN();
                                    this.bSpeichern = false;
                                }
                                this.B_SCHREIBEN();
                                this.schreibeBelegSummen(true, null);
                                if (this.bEpSpeichern == true && brechnung)
                                {
                                    this.EPOS_SPEICHERN();
                                }
                                this.bDaten = false;
                                this.bFuss = true;
                                break;

                        }
                    }
                    if (bFuss == true)
                    {
                        switch (sEdiZeile[0])
                        {
                            case "MOA":
                                this.S_MOA(sEdiZeile);
                                break;
                            // Footer TAX first calls S_SCHREIBEN(false), which writes nothing.
                            // S_TAX then records the rate.
                            case "TAX":
                                this.S_SCHREIBEN(false);
                                this.S_TAX(sEdiZeile);
                                break;
                            // UNT writes the totals and closes the ALLES and cover sheet files,
                            // saves the invoice unless brechnung is false, returns to the header
                            // phase and clears all message state in S_UNT.
                            case "UNT":
                                this.S_SCHREIBEN(true);
                                if (brechnung)
                                    this.R_SPEICHERN();
                                bKopf = true;
                                bDaten = false;
                                bFuss = false;
                                this.S_UNT(sEdiZeile, lonPosEdiZeile);
                                break;
                        }
                    }
                }
            }
            else
            {
                // An empty segment list ends the reading of the file through the base stop flag.
                this.bStoppen = true;
            }
        }
        public override void RefRechIDErmitteln() => ErmittelRefRechID();
        /// <summary>
        /// Links each EPOS row to the "R" key row that has the same invoice number as the row its
        /// RECH_ID points to. It sets -1 when no "R" row has that number and -2 when the RECH_ID is
        /// not in RECH_JJJJ_KENNUNG. Example: rows {10, "A", R} and {11, "A", B} give an EPOS with
        /// RECH_ID 11 the REF_RECH_ID 10. Two "R" rows with the same RENU make Dictionary.Add
        /// throw.
        /// </summary>
        private void ErmittelRefRechID()
        {
            Dictionary<string, long> dic_rid = new Dictionary<string, long>();
            Dictionary<long, string> dic_RENU_ID_RECH = new Dictionary<long, string>();
            foreach (DataRow dr_Recj in ds_Ziel.Tables["RECH_JJJJ_KENNUNG"].Rows)
            {
                if (dr_Recj["CH_TYP_RB"].ToString() == "R")
                    dic_rid.Add(dr_Recj["RENU"].ToString(), (long)dr_Recj["ID_RECH"]);
                // The casts unbox, so ID_RECH and RECH_ID must be stored as long in the DataSet.
                dic_RENU_ID_RECH.Add((long)dr_Recj["ID_RECH"], dr_Recj["RENU"].ToString());
            }
            foreach (DataRow dr_EPOS in ds_Ziel.Tables["EPOS"].Rows)
            {
                long idrech = (long)dr_EPOS["RECH_ID"];
                if (dic_RENU_ID_RECH.ContainsKey(idrech))
                {
                    string renu = dic_RENU_ID_RECH[idrech];
                    if (dic_rid.ContainsKey(renu))
                    {
                        dr_EPOS["REF_RECH_ID"] = dic_rid[renu];
                    }
                    else
                    {
                        dr_EPOS["REF_RECH_ID"] = -1;
                    }
                }
                else
                {
                    dr_EPOS["REF_RECH_ID"] = -2;
                }
            }
        }//ErmittelRefRechID
        public override void SpeichernDataSet()
        {
            DS_SPEICHERN();
        }//SpeichernDataSet
        /// <summary>
        /// Bulk-copies every table of ds_Ziel to SQL Server, but only when Comand collects rows
        /// instead of writing them. For a table with an identity column and a tracked id in
        /// dic_IDs, identity insert is switched on so the ids given in memory, which other tables
        /// use as references, are kept. Afterwards the identity is reseeded to the tracked id.
        /// </summary>
        private void DS_SPEICHERN()
        {
            if (!Comand.bo_SchreibeZuDB)
            {
                foreach (DataTable dt in ds_Ziel.Tables)
                {
                    // Closing brackets are doubled so the name stays valid inside the bracketed
                    // identifier of the SET and DBCC statements.
                    string strTabelle = dt.TableName.Replace("]", "]]");
                    // Asks sys.identity_columns whether the table has an identity column, with
                    // single quotes doubled for the string literal. Only a result of 1 enables
                    // identity insert.
                    long isIdentiy = Comand.UpdateDataTableGetNewId("select cast(ic.is_identity as bigint) from sys.tables t left join sys.identity_columns ic on t.object_id = ic.object_id where t.name = '" + dt.TableName.Replace("'", "''") + "'");
                    oLogDatei.Log("Beginne Import von " + dt.TableName + " mit " + dt.Rows.Count.ToString() + " Zeilen " + (Comand.dic_IDs.ContainsKey(dt.TableName) ? "mit " : "ohne ") + "Primärschlüssel");
                    if (Comand.dic_IDs.ContainsKey(dt.TableName) && isIdentiy == 1)
                    {
                        Comand.UpdateDataTable("SET IDENTITY_INSERT [" + strTabelle + "] ON");
                    }
                    // KeepIdentity makes the server take the id values from the DataTable instead
                    // of generating new ones.
                    SqlBulkCopyOptions options = SqlBulkCopyOptions.KeepIdentity;
                    SqlBulkCopy bulkCopy = new SqlBulkCopy((SqlConnection)Comand.Connection, options, null);
                    bulkCopy.DestinationTableName = dt.TableName;
                    // SqlBulkCopy counts this timeout in seconds.
                    bulkCopy.BulkCopyTimeout = 50000;
                    foreach (DataColumn c in dt.Columns)
                    {
                        // Columns are mapped by name, so the DataTable column names must match the
                        // server table.
                        bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(c.ColumnName, c.ColumnName));
                    }
                    try
                    {
                        // The connection is opened and closed around each table, and the finally
                        // block closes it even when WriteToServer throws.
                        this.Comand.Connection.Open();
                        bulkCopy.WriteToServer(dt);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        this.Comand.Connection.Close();
                    }
                    if (Comand.dic_IDs.ContainsKey(dt.TableName) && isIdentiy == 1)
                    {
                        Comand.UpdateDataTable("SET IDENTITY_INSERT [" + strTabelle + "] OFF");
                        // Reseeding to the tracked id makes the next server-generated identity
                        // continue after the imported rows.
                        Comand.UpdateDataTable("DBCC CHECKIDENT ('[" + strTabelle.Replace("'", "''") + "]', reseed, " + Comand.dic_IDs[dt.TableName].ToString() + ")");

                    }
                    oLogDatei.Log("Import abgeschlossen!");
                }
            }
        }
        #endregion
        #region Trenner für Prozesse

        /// <summary>
        /// Ende der EDI- Datei
        /// </summary>
        /// <param name="sEdiZeile">Struktur der EDI- Zeile</param>
        private void S_UNT(List<string> sEdiZeile, long lonMaxAnzahlEdiZeile)
        {
            // Element 1 is the segment count. Element 2 is split after as many characters as
            // sKennung has into a prefix and a message number. Example: with sKennung "ABCD",
            // "ABCD0000012" gives the prefix "ABCD" and the number 12. A tail that is not a number
            // makes long.Parse throw.
            long Sum_EDI_Segments = long.Parse(sEdiZeile[1]);
            string SYNTAX_IDENTIFIER = sEdiZeile[2].Substring(0, sKennung.Length);
            long MSG_REF_NUMBER = long.Parse(sEdiZeile[2].Substring(sKennung.Length));
            //First and only or last in Sequence
            if (MSG_REF_NUMBER.Equals(SequenceOfTransfers))
            {
                //update die Datei in der Tabelle
                this.UpdateCurrentFileFromTheFileList(long.Parse(SequenceOfTransfers), FirstAndLastTransfer);
            }
            // After the message is complete, the per-message state is cleared so the next UNH
            // starts empty.
            LeereSpeicher();
        }//S_UNT
        /// <summary>
        /// Variablenspeicher leeren
        /// </summary>
        private void LeereSpeicher()
        {
            lon_Adress_SE_ID = 0L;
            lon_Adress_BY_ID = 0L;
            lon_Adress_IV_ID = 0L;
            lon_Adress_PK_ID = 0L;

            // Clear keeps ls_Bank_SE as an empty list instead of null. H_FII treats that
            // differently from null when it sorts later BK segments.
            if (ls_Bank_SE != null)
                ls_Bank_SE.Clear();
            if (ls_Bank_SEBK != null)
                ls_Bank_SEBK.Clear();
            if (ls_Bank_IV != null)
                ls_Bank_IV.Clear();
            if (ls_Bank_IVBK != null)
                ls_Bank_IVBK.Clear();
            sH_FTX = string.Empty;
            sH_FTX_SUR = string.Empty;
            // S_SCHREIBEN lässt bSpeichern ohne Deckblatt-Datei gesetzt; sonst speichert der erste LIN der nächsten Nachricht einen leeren Beleg.
            bSpeichern = false;
            //BELEGE Löschen
            SVtD_RECHNUNG();
            SVtD_BELEG();
            SVtD_BELEG_Summen();
            SVtD_EPOS();
            this.fEDIBelegDatei = null;
            this.fEDIDeckblattDatei = null;
            this.fEDIAllesDatei = null;

        }
        /// <summary>
        /// MessageSummary Schreiben
        /// Zusammenfassung der Rechnungsbeträge
        /// </summary>
        /// <param name="sEdiZeile"></param>
        private void S_TAX(List<string> sEdiZeile)
        {
            // Only tax qualifier "3" is read. The rate is component 3 of element 5, and VAT is
            // parsed with decimal.Parse under the current culture while VTP goes through
            // StringToDecimal.
            if (sEdiZeile[1].Equals("3"))
            {
                List<string> sTaxRef = explode(cES, sEdiZeile[5], true, cRI);
                if (sEdiZeile[2].Equals("VAT"))
                {
                    deUmsatzsteuersatzS.Add(decimal.Parse(sTaxRef[3]));
                    str_STAX.Add("Umsatzsteuersatz: " + sTaxRef[3]);
                    bisSTAX = true;
                }
                if (sEdiZeile[2].Equals("VTP"))
                {
                    deUmsatzsteuerDritte = StringToDecimal(sTaxRef[3]);
                }
                if (sEdiZeile[2].Equals("FRE"))
                {
                    str_STAX.Add("Umsatzsteuerfrei");
                }
            }
        }//S_TAX
        /// <summary>
        /// gibt die ID des Gespeicherten Datensatzes zurpück und speichert ihn gleich.
        /// </summary>
        /// <param name="str_RechnungBeleg"></param>
        /// <returns></returns>
        private long get_ID_Rech(string str_RechnungBeleg)
        {
            List<string> strColOutput = new List<string>();
            List<object> objWertJetzt = new List<object>();
            List<object> objWert2 = new List<object>();
            List<string> strKeyCols = new List<string>();

            strColOutput.Add("CH_RFN");
            objWertJetzt.Add(h_rfn);
            objWert2.Add(h_rfn ?? "");
            strKeyCols.Add("CH_RFN");

            strColOutput.Add("SERVICEPROVIDER_ID");
            objWertJetzt.Add(this.lon_Adress_SE_ID);
            objWert2.Add(this.lon_Adress_SE_ID);
            strKeyCols.Add("SERVICEPROVIDER_ID");

            strColOutput.Add("AUSKUNFTSSTELLE_ID");
            objWertJetzt.Add(this.lon_Adress_PK_ID);
            objWert2.Add(this.lon_Adress_PK_ID);
            strKeyCols.Add("AUSKUNFTSSTELLE_ID");

            lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", strColOutput, objWert2, objWertJetzt, "ID_RFN", strKeyCols.ToArray());

            // An empty booking account creates no STAM_BKTO row, and BKTO_ID is stored as DBNull.
            if (!m_bkto.Equals(string.Empty))
            {
                List<string> strColOutput2 = new List<string>();
                List<object> objWertJetzt2 = new List<object>();
                List<object> objWert22 = new List<object>();
                List<string> strKeyCols2 = new List<string>();

                strColOutput2.Add("VC_NAME");
                objWertJetzt2.Add(m_bkto);
                objWert22.Add(m_bkto ?? "");
                strKeyCols2.Add("VC_NAME");

                lon_ID_BKTO = Comand.UpdateDataGetId("STAM_BKTO", strColOutput2, objWert22, objWertJetzt2, "ID_BKTO", strKeyCols2.ToArray());
            }
            else
            {
                lon_ID_BKTO = null;
            }

            List<string> c = new List<string>();
            List<object> j = new List<object>();
            List<object> w = new List<object>();
            List<string> ic = new List<string>();

            c.Add("CH_TYP_RB");
            j.Add(str_RechnungBeleg);
            w.Add(str_RechnungBeleg ?? "");
            ic.Add("CH_TYP_RB");

            c.Add("RFN_ID");
            j.Add(lon_ID_RFN);
            w.Add(lon_ID_RFN);
            c.Add("FKTO");
            w.Add("");
            // An invoice row ("R") uses the booking account as FKTO, while a document row ("B")
            // uses the account of the current block. Both are cut to 35 characters.
            if (str_RechnungBeleg.Equals("R"))
                j.Add(VariablerSubString(m_bkto, 0, 35));
            else
                j.Add(VariablerSubString(m_fkto, 0, 35));
            ic.Add("FKTO");
            c.Add("BKTO_ID");
            if (lon_ID_BKTO.HasValue)
                j.Add((long)lon_ID_BKTO);
            else
                j.Add(DBNull.Value);
            w.Add(0L);
            ic.Add("BKTO_ID");
            c.Add("RENU");
            j.Add(m_renu);
            w.Add(m_renu ?? "");
            ic.Add("RENU");
            // The invoice date is required. Without it the error is logged and the exception
            // propagates out of EDIZeile.
            if (m_datum.HasValue)
            {
                c.Add("DA_RECHDATUM");
                j.Add(((DateTime)m_datum).ToShortDateString());
                w.Add(((DateTime)m_datum).ToShortDateString() ?? "");
            }
            else
            {
                doError("Kein RechnungsDatum gesetzt!");
                System.Console.WriteLine("Kein RechnungsDatum gesetzt!");
                throw new Exception("Kein RechnungsDatum gesetzt!");
            }
            c.Add("CH_RECHJAHR");
            j.Add(this.sm_RechJahr);
            w.Add(this.sm_RechJahr ?? "");
            c.Add("CH_RECHMONAT");
            j.Add(this.sm_RechMonat);
            w.Add(this.sm_RechMonat ?? "");
            c.Add("STAM_JJJJ_ID");
            j.Add(DBNull.Value);
            w.Add(0L);
            try
            {
                // On a database error the exception is logged and lon_ID_Rech becomes -1, so the
                // following rows do not attach to the earlier invoice id.
                lon_ID_Rech = Comand.UpdateDataGetId("RECH_JJJJ_KENNUNG", c, w, j, "ID_RECH", ic.ToArray());

                // The lists are kept by reference, so B_SPEICHERN can later change the
                // STAM_JJJJ_ID value and update exactly this key row.
                strTempSpalten_letzteRechKennung = c;
                objTempWerte_letzteRechKennung = j;
                objTempType_letzteRechKennung = w;
                strTempKeySpalten_letzteRechKennung = ic;
            }
            catch (Exception ex)
            {
                oLogDatei.Log("DB Fehler!" + ex.Message.ToString(), enum_State_LOG.Normal);
                lon_ID_Rech = -1;
            }
            this.SetzeINFOTabellen(sm_RechJahr, sm_RechMonat, Comand);
            // The link to the EDI file is inserted only when no row with this invoice id and file
            // id exists yet.
            if (this.lon_IDausEDI_DATEI != null)
            {
                List<string> c1 = new List<string>();
                List<object> x = new List<object>();
                List<object> j1 = new List<object>();
                List<string> ic1 = new List<string>();

                c1.Add("RECH_ID");
                x.Add(lon_ID_Rech);
                j1.Add(lon_ID_Rech);
                ic1.Add("RECH_ID");
                c1.Add("RECH_EDI_ID");
                x.Add(this.lon_IDausEDI_DATEI);
                j1.Add(this.lon_IDausEDI_DATEI ?? 0);
                ic1.Add("RECH_EDI_ID");
                if (Comand.getIDbyString("RECH_JJJJ_EDI_DATEIEN", c1.ToArray(), x.ToArray(), "RECH_ID", ic1.ToArray()) < 0)
                {
                    Comand.InsertData("RECH_JJJJ_EDI_DATEIEN", c1, j1, x, ic1);
                }
            }
            return lon_ID_Rech;
        }
        /// <summary>
        /// Rechnung Speichern
        /// </summary>
        private void R_SPEICHERN()
        {
            if (this.bool_CountRecordsAfertECO)
            {
                lon_TooManyRecordsInRechnung++;
            }
            else
            {
                if (bELSY)
                {
                    if (m_datum.HasValue)
                        m_rechendate = ((DateTime)m_datum).ToShortDateString().Substring(2, 4);
                }
                // A summary overview (m_rfn "383") configured as not to be read returns before
                // anything is saved. SVtD_RECHNUNG is also skipped, but LeereSpeicher clears the
                // same fields right after in S_UNT.
                if (m_rfn.Equals("383"))
                {
                    if ((enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA) == enum_Konverter_Sammelrechnung.Nicht_Einlesen)
                    {
                        return;
                    }
                }
                if (m_rfn.Equals("383"))
                {
                    // In read-only mode a summary overview is stored with all totals set to zero,
                    // so its amounts are not counted twice next to the invoices they summarise.
                    if ((enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA) == enum_Konverter_Sammelrechnung.Nur_Einlesen)
                    {
                        e_epreis = e_gpreis;
                        e_gpreis = 0.00M;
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
                }
                //Speichern
                this.lon_ID_Rech = this.get_ID_Rech("R");

                // Builds the flag value: Rechnung plus Erstrechnung, Aenderung and Schlussrechnung
                // from the be_ flags, plus Sammel for "383". Both value arrays get the flags
                // before RECH_JJJJ_TYP is updated by RECH_ID.
                DB.enum_RECHSTATE RT = DB.enum_RECHSTATE.NULL;
                string[] sa2 = { "RECH_ID", "IN_RECHTYP" };
                object[] objSa1 = { lon_ID_Rech, this.lon_ID_RFN };
                object[] objSa2 = { this.lon_ID_RFN, this.lon_ID_RFN };
                RT |= DB.enum_RECHSTATE.Rechnung;
                if (this.be_erstre) RT |= DB.enum_RECHSTATE.Erstrechnung;
                if (this.be_aenderung) RT |= DB.enum_RECHSTATE.Aenderung;
                if (this.be_schlussre) RT |= DB.enum_RECHSTATE.Schlussrechnung;
                if (m_rfn.Equals("383"))
                {
                    RT |= DB.enum_RECHSTATE.Sammel;
                }
                objSa1[1] = (long)RT;
                objSa2[1] = RT;
                Comand.UpdateData("RECH_JJJJ_TYP", sa2, objSa2, objSa1, "RECH_ID", this.lon_ID_Rech);

                List<string> c = new List<string>();
                List<object> j = new List<object>();
                List<object> w = new List<object>();
                List<string> ic = new List<string>();
                c.Add("RECH_ID");
                j.Add(this.lon_ID_Rech);
                w.Add(this.lon_ID_Rech);
                ic.Add("RECH_ID");
                c.Add("USTpfl");
                j.Add(this.M_Rech_USTPFL);
                w.Add(this.M_Rech_USTPFL);
                c.Add("FIX");
                j.Add(M_Rech_FIX);
                w.Add(M_Rech_FIX);
                c.Add("UST_FIX");
                // Only the bucket VAT values are rounded, to the configured decimal places.
                // Math.Round on decimal rounds a midpoint to even, so 0.125 becomes 0.12 with two
                // places.
                j.Add(System.Math.Round(this.M_Rech_USTFIX, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces)));
                w.Add(M_Rech_USTFIX);
                c.Add("VAR");
                j.Add(this.M_Rech_VAR);
                w.Add(M_Rech_VAR);
                c.Add("UST_VAR");
                j.Add(System.Math.Round(this.M_Rech_USTVAR, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces)));
                w.Add(M_Rech_USTVAR);
                c.Add("FREMD");
                j.Add(M_Rech_FREMD);
                w.Add(M_Rech_FREMD);
                c.Add("UST_FREMD");
                j.Add(System.Math.Round(this.M_Rech_USTFREMD, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces)));
                w.Add(M_Rech_USTFREMD);
                c.Add("GUTSCHRIFT");
                j.Add(this.M_Rech_GUTSCHRIFT);
                w.Add(M_Rech_GUTSCHRIFT);
                c.Add("UST_GUTSCHRIFT");
                j.Add(System.Math.Round(this.M_Rech_USTGUTSCHR, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces)));
                w.Add(M_Rech_USTGUTSCHR);
                c.Add("RABATT");
                j.Add(this.M_Rech_RABATT);
                w.Add(M_Rech_RABATT);
                c.Add("UST_RABATT");
                j.Add(System.Math.Round(this.M_Rech_USTRABATT, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces)));
                w.Add(M_Rech_USTRABATT);
                c.Add("EIN");
                j.Add(this.M_Rech_EIN);
                w.Add(M_Rech_EIN);
                c.Add("UST_EIN");
                j.Add(System.Math.Round(this.M_Rech_USTEIN, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces)));
                w.Add(M_Rech_USTEIN);
                c.Add("NETTO");
                j.Add(this.M_Rech_NETTO);
                w.Add(M_Rech_NETTO);
                c.Add("UST");
                j.Add(this.M_Rech_UST);
                w.Add(M_Rech_UST);
                c.Add("BRUTTO");
                j.Add(this.M_Rech_BRUTTO);
                w.Add(M_Rech_BRUTTO);
                c.Add("UEBERTRAG");
                j.Add(this.M_Rech_UEBERTRAG);
                w.Add(M_Rech_UEBERTRAG);
                c.Add("GESAMT");
                j.Add(this.M_Rech_GESAMT);
                w.Add(M_Rech_GESAMT);
                c.Add("WAEHRUNG");
                j.Add(m_waehrung);
                w.Add(m_waehrung ?? "");
                this.lon_ID_Rech_GEB = Comand.InsertDataGetNewId("RECH_JJJJ_GEBUEHREN", c, w, j, "ID_RECH_JJJJ_GEB");

                List<string> c1 = new List<string>();
                List<object> j1 = new List<object>();
                List<object> w1 = new List<object>();
                List<string> ic1 = new List<string>();
                c1.Add("RECH_ID");
                j1.Add(this.lon_ID_Rech);
                w1.Add(this.lon_ID_Rech);
                ic1.Add("RECH_ID");

                // Optional data columns are added only when the value is known, so an update
                // leaves missing values as they are.
                if (!m_kundennr.Equals(string.Empty))
                {
                    c1.Add("KUNDENNR");
                    j1.Add(m_kundennr);
                    w1.Add(m_kundennr ?? "");
                }
                if (m_vondate.HasValue)
                {
                    c1.Add("VONDATE");
                    j1.Add(((DateTime)m_vondate).ToShortDateString());
                    w1.Add(((DateTime)m_vondate).ToShortDateString() ?? "");
                }
                if (m_bisdate.HasValue)
                {
                    c1.Add("BISDAT");
                    j1.Add(((DateTime)m_bisdate).ToShortDateString());
                    w1.Add(((DateTime)m_bisdate).ToShortDateString() ?? "");
                }
                if (!m_hauptrfn.Equals(string.Empty))
                {
                    c1.Add("HAUPTRFN");
                    j1.Add(m_hauptrfn);
                    w1.Add(m_hauptrfn ?? "");
                }
                if (m_faellig.HasValue)
                {
                    c1.Add("FAELLIG");
                    j1.Add(((DateTime)m_faellig).ToShortDateString());
                    w1.Add(((DateTime)m_faellig).ToShortDateString() ?? "");
                }
                if (!m_zahlart.Equals(string.Empty))
                {
                    c1.Add("ZAHLART");
                    j1.Add(m_zahlart);
                    w1.Add(m_zahlart ?? "");
                }
                // The address and contract-partner ids are only added when NAD gave one.
                if (lon_Adress_IV_ID > 0)
                {
                    c1.Add("ADRESSE_ID");
                    j1.Add(lon_Adress_IV_ID);
                    w1.Add(lon_Adress_IV_ID);
                }
                if (lon_Adress_BY_ID > 0)
                {
                    c1.Add("VERTRAGSPARTNER_ID");
                    j1.Add(lon_Adress_BY_ID);
                    w1.Add(lon_Adress_BY_ID);
                }
                // Inserts RECH_JJJJ_DATEN when no row with this RECH_ID exists and updates it
                // otherwise. In both cases lon_ID_Rech ends as the row's RECH_ID.
                if (Comand.getIDbyID("RECH_JJJJ_DATEN", ic1.ToArray(), (long)j1.ToArray()[0], j1.ToArray(), "RECH_ID", ic1.ToArray()) < 0)
                {
                    this.lon_ID_Rech = Comand.InsertDataGetNewId("RECH_JJJJ_DATEN", c1, w1, j1, "RECH_ID", ic1.ToArray());
                }
                else
                {
                    Comand.UpdateData("RECH_JJJJ_DATEN", c1.ToArray(), w1.ToArray(), j1.ToArray(), "RECH_ID", this.lon_ID_Rech, "RECH_ID", ic1.ToArray());
                    this.lon_ID_Rech = (long)j1.ToArray()[0];
                }
            }
            this.SVtD_RECHNUNG();

        }//R_SPEICHERN
        /// <summary>
        /// MessageSummary Schreiben
        /// Zusammenfassung der Rechnungsbeträge
        /// </summary>
        /// <param name="bEnde"></param>
        private void S_SCHREIBEN(bool bEnde)
        {
            if (bEnde)
            {
                // schreibeDenSatz clears bSpeichern after writing the totals block, so it is set
                // again before the second call. schreibeDenSatz does not read its bEnde argument,
                // so the cover sheet gets the same block.
                this.bSpeichern = true;
                this.schreibeDenSatz(this.fEDIAllesDatei, bEnde);
                this.schreibedasENDE(this.fEDIAllesDatei);
                this.bSpeichern = true;
                this.schreibeDenSatz(this.fEDIDeckblattDatei, !bEnde);
                this.schreibedasENDE(this.fEDIDeckblattDatei);
                if (konvertierungsWeg.bo_DetailrechnungAlles)
                {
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
                this.schreibedieEnden();
            }
        }
        /// <summary>
        /// Schreibt das ende des Beleges in die FileWriter und schließt die FileWriter, sowie teilt FKTO und Gruppentrenner um. 
        /// </summary>
        private void schreibedieEnden()
        {
            if (fEDIBelegDatei != null && konvertierungsWeg.bo_DetailrechnungBeleg)
            {
                fEDIBelegDatei.Close();
                fEDIBelegDatei.Dispose();
                fEDIBelegDatei = null;
            }
            foreach (string s in lsEDIBelege)
            {
                if (konvertierungsWeg.bo_DetailrechnungBeleg)
                {
                    fEDIBelegDatei = new StreamWriter(s, true);
                    this.schreibeInformationZurRechnung(fEDIBelegDatei);
                    fEDIBelegDatei.Close();
                    fEDIBelegDatei.Dispose();
                    fEDIBelegDatei = null;
                }
            }
            lsEDIBelege.Clear();
        }
        /// <summary>
        /// Schreibt die Rechnungssummen bzw. die enthaltene Umsatzsteuer in die Datei.
        /// </summary>
        /// <param name="sw_FileforRechnungsatz"></param>
        private void schreibeDenSatz(System.IO.StreamWriter sw_FileforRechnungsatz, bool bEnde)
        {
            if ((konvertierungsWeg.bo_DetailrechnungBeleg || konvertierungsWeg.bo_DetailrechnungAlles) && sw_FileforRechnungsatz != null)
            {
                if (this.bSpeichern == true)
                {
                    bSpeichern = false;
                    sw_FileforRechnungsatz.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                    sw_FileforRechnungsatz.WriteLine("                                                         Summe der Positionsbeträge:               " + WaehrungsString(M_Rech_USTPFL.ToString("C"), 10, " ") + " " + m_waehrung);
                    sw_FileforRechnungsatz.WriteLine("                                                         Umsatzsteuer:                             " + WaehrungsString(M_Rech_UST.ToString("C"), 10, " ") + " " + m_waehrung);
                    sw_FileforRechnungsatz.WriteLine("                                                         Brutto:                                   " + WaehrungsString(M_Rech_BRUTTO.ToString("C"), 10, " ") + " " + m_waehrung);

                    // Optional lines appear only for amounts the footer set to non-zero.
                    if (m_sonst != 0.00M)
                    {
                        sw_FileforRechnungsatz.WriteLine("                                                         Andere T-Mobile Leistungen (brutto):      " + WaehrungsString(m_sonst.ToString("C"), 10, " ") + " " + m_waehrung);
                    }
                    if (M_Rech_MPAY != 0.00M)
                    {
                        sw_FileforRechnungsatz.WriteLine("                                                         3rd Party Anbieter (brutto):              " + WaehrungsString(M_Rech_MPAY.ToString("C"), 10, " ") + " " + m_waehrung);
                    }
                    if (M_Rech_UEBERTRAG != 0.00M)
                    {
                        sw_FileforRechnungsatz.WriteLine("                                                         Übertrag Vormonat:                        " + WaehrungsString(M_Rech_UEBERTRAG.ToString("C"), 10, " ") + " " + m_waehrung);
                    }
                    sw_FileforRechnungsatz.WriteLine("                                                                                                 ================");
                    if (m_last != 0.00M)
                    {
                        sw_FileforRechnungsatz.WriteLine("                                                         Lastschriftbetrag:                        " + WaehrungsString(m_last.ToString("C"), 10, " ") + " " + m_waehrung);
                    }
                    if (m_last != 0.00M)
                    {
                        sw_FileforRechnungsatz.WriteLine("                         Betrag für bestehende Ratenzahlungsvereinbarungen:                        " + WaehrungsString(m_RatenBestand.ToString("C"), 10, " ") + " " + m_waehrung);
                    }
                    if (m_last != 0.00M)
                    {
                        sw_FileforRechnungsatz.WriteLine("                               Betrag für neue Ratenzahlungsvereinbarungen:                        " + WaehrungsString(m_RatenNeu.ToString("C"), 10, " ") + " " + m_waehrung);
                    }
                    sw_FileforRechnungsatz.WriteLine("                                                         zu zahlender Betrag:                      " + WaehrungsString(M_Rech_GESAMT.ToString("C"), 10, " ") + " " + m_waehrung);
                    sw_FileforRechnungsatz.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                }
                else
                {
                    //enthaltene Umsatzteuer
                    sw_FileforRechnungsatz.WriteLine("   Enthaltene Umsatzsteuer  " + deUmsatzsteuersatzD.ToString("C") + " %  aus     " + M_Rech_USTPFL.ToString("C") + " " + m_waehrung + ":     " + M_Rech_UST.ToString("C") + " " + m_waehrung);
                }
            }
        }
        /// <summary>
        /// With bo_SWErzeugen true it writes the running document sum M_BS_NETTO to the current
        /// document file, if one is open and enabled. With false it writes to the given writer,
        /// which must not be null.
        /// </summary>
        private void schreibeBelegSummen(bool bo_SWErzeugen, System.IO.StreamWriter sw_FileforRechnungsatz)
        {
            if (bo_SWErzeugen)
            {
                if (this.fEDIBelegDatei != null && konvertierungsWeg.bo_DetailrechnungBeleg)
                {
                    fEDIBelegDatei.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                    fEDIBelegDatei.WriteLine("                                                         Summe der Positionsbeträge:               " + WaehrungsString(M_BS_NETTO.ToString("C"), 10, " ") + " " + m_waehrung);
                }
                else
                    return;
            }
            else 
            { 
                sw_FileforRechnungsatz.WriteLine("-------------------------------------------------------------------------------------------------------------------"); 
                sw_FileforRechnungsatz.WriteLine("                                                       Summe der Positionsbeträge:                 " + WaehrungsString(M_BS_NETTO.ToString("C"), 10, " ") + " " + m_waehrung); 
            }

        }
        /// <summary>
        /// Schreibt die enthaltenen Umsatzsteuern und die Informationen zur Rechnung.
        /// </summary>
        /// <param name="sw_FileforRechnungsatz"></param>
        private void schreibedasENDE(System.IO.StreamWriter sw_FileforRechnungsatz)
        {
            if ((konvertierungsWeg.bo_DetailrechnungAlles || konvertierungsWeg.bo_DetailrechnungBeleg || konvertierungsWeg.bo_DetailrechnungDeckblatt) && sw_FileforRechnungsatz != null)
            {
                if (this.deUmsatzsteuersatzS.Count > 0)
                {
                    for (int i = 0; i < this.deUmsatzsteuersatzS.Count; i++)
                    {
                        sw_FileforRechnungsatz.WriteLine("   Enthaltene Umsatzsteuer  " + WaehrungsString(deUmsatzsteuersatzS[i].ToString("C"), 7, " ") + " %  aus     " + WaehrungsString(M_RTAX_USTPFL[i + 1].ToString("C"), 10, " ") + " " + m_waehrung + ":     " + WaehrungsString(M_RTAX_UST[i + 1].ToString("C"), 10, " ") + " " + m_waehrung);
                    }
                    schreibeInformationZurRechnung(sw_FileforRechnungsatz);
                }
            }
        }
        /// <summary>
        /// Writes the header free texts in the order ACB, SUR, TXD, INV between two rulers. It
        /// checks only the document output flag, whichever writer is given.
        /// </summary>
        private void schreibeInformationZurRechnung(System.IO.StreamWriter sw_FileforRechnungsatz)
        {
            if (konvertierungsWeg.bo_DetailrechnungBeleg && sw_FileforRechnungsatz != null)
            {
                sw_FileforRechnungsatz.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                if (this.sH_FTX_ACB != null && !sH_FTX_ACB.Equals(string.Empty))
                {
                    sw_FileforRechnungsatz.WriteLine(sH_FTX_ACB);
                }
                if (this.sH_FTX_SUR != null && !sH_FTX_SUR.Equals(string.Empty))
                {
                    sw_FileforRechnungsatz.WriteLine(sH_FTX_SUR);
                }
                if (this.sH_FTX_TXD != null && !sH_FTX_TXD.Equals(string.Empty))
                {
                    sw_FileforRechnungsatz.WriteLine(sH_FTX_TXD);
                }
                if (this.sH_FTX != null && !sH_FTX.Equals(string.Empty))
                {
                    sw_FileforRechnungsatz.WriteLine(sH_FTX);
                }
                sw_FileforRechnungsatz.WriteLine("___________________________________________________________________________________________________________________");
            }
        }
        /// <summary>
        /// Eigenes DatenBlatt für die Rechnung Detail Datei
        /// </summary>
        private void SVtD_RECHNUNG()
        {
            //Haupt Rechnung.  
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

            m_sonst = 0.00M;
            m_last = 0.00M;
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
            m_renu = string.Empty;
            m_hauptrfn = string.Empty;
            m_faellig = null;
            m_zahlart = string.Empty;
            be_erstre = false;
            be_schlussre = false;
            be_aenderung = false;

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


        }//SVtD_RECHNUNG
        /// <summary>
        /// Einzel Epostion schreiben
        /// </summary>
        private void EPOS_SPEICHERN()
        {
            if (this.bool_CountRecordsAfertECO)
            {
                lon_TooManyRecordsInEinzelposition++;
            }
            else
            {
                //TXT-Mitteilungen
                List<string> c = new List<string>();
                List<object> j = new List<object>();
                List<object> w = new List<object>();
                c.Add("RECH_ID");
                // With no invoice id yet in this message, a "B" key row is created first.
                // lon_ID_Rech then holds its id for the second value list.
                if (!lon_ID_Rech.Equals(0))
                {
                    j.Add(this.lon_ID_Rech);
                    w.Add(this.lon_ID_Rech);
                }
                else
                {
                    j.Add(this.get_ID_Rech("B"));
                    w.Add(this.lon_ID_Rech);
                }

                c.Add("FKTO");
                j.Add(m_fkto);
                w.Add("");
                c.Add("BKTO_ID");
                if (lon_ID_BKTO.HasValue)
                    j.Add((long)lon_ID_BKTO);
                else
                    j.Add(DBNull.Value);
                w.Add(0L);
                c.Add("KUNDENNR");
                if (!m_bkto.Equals(string.Empty))
                    j.Add(m_bkto);
                else
                    j.Add(DBNull.Value);
                w.Add("");
                if (!e_fg_nr.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    c.Add("ARTIKELNR");
                    j.Add(e_fg_nr);
                    w.Add(e_fg_nr ?? string.Empty);
                }
                c.Add("VERBINDUNG");
                j.Add(e_verbindung);
                w.Add(e_verbindung);
                c.Add("MENGE");
                j.Add(e_menge);
                w.Add(e_menge);
                if (!(ls_ZusatzText.Count <= 0 || ls_ZusatzText[0].Equals(string.Empty)) || !Comand.bo_SchreibeZuDB)
                {
                    c.Add("TEXT");
                    j.Add(ls_ZusatzText.Count > 0 ? ls_ZusatzText[0] : string.Empty);
                    w.Add((ls_ZusatzText.Count > 0 ? ls_ZusatzText[0] : null) ?? string.Empty);
                }
                c.Add("EPREIS");
                j.Add(this.e_epreis);
                w.Add(e_epreis);
                c.Add("GPREIS");
                j.Add(this.e_gpreis);
                w.Add(e_gpreis);

                c.Add("UST");
                j.Add(this.deUmsatzsteuersatzD);
                w.Add(deUmsatzsteuersatzD);
                if (e_vondate.HasValue || !Comand.bo_SchreibeZuDB)
                {
                    c.Add("VONDATUM");
                    j.Add(e_vondate.HasValue ? ((DateTime)e_vondate).ToShortDateString() : null);
                    w.Add(e_vondate.HasValue ? ((DateTime)e_vondate).ToShortDateString() : string.Empty);
                }
                if (e_bisdate.HasValue || !Comand.bo_SchreibeZuDB)
                {
                    c.Add("BISDATUM");
                    j.Add(e_bisdate.HasValue ? ((DateTime)e_bisdate).ToShortDateString() : null);
                    w.Add(e_bisdate.HasValue ? ((DateTime)e_bisdate).ToShortDateString() : string.Empty);
                }
                if (!e_pf.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    List<string> c1 = new List<string>();
                    List<object> j1 = new List<object>();
                    List<object> w1 = new List<object>();
                    List<string> ic1 = new List<string>();
                    c1.Add("CH_PRODFAM_IDS");
                    j1.Add(e_pf);
                    w1.Add(e_pf ?? "");
                    ic1.Add("CH_PRODFAM_IDS");
                    c1.Add("CH_RFN");
                    j1.Add(m_rfn);
                    w1.Add(m_rfn ?? "");
                    ic1.Add("CH_RFN");
                    // The product family is upserted per family and invoice kind, and its id is
                    // only added when the upsert returned one, or always in DataSet mode.
                    long lon_PF = Comand.UpdateDataGetId("EPOS_CTPF", c1, w1, j1, "ID_EPOS_CTPF", ic1.ToArray());
                    if (lon_PF >= 0 || !Comand.bo_SchreibeZuDB)
                    {
                        c.Add("CH_PRODFAM_ID");
                        j.Add(lon_PF);
                        w.Add(lon_PF);
                    }
                }
                // A numeric group is stored with its number as key text. A text group longer than
                // eight characters is cut to eight and is not a key, one shorter than eight is the
                // key as it is, and one of exactly eight adds no CH_GEBGRUPPE_IDS column. CH_RFN
                // is cut to four characters.
                if (ie_ggruppe.HasValue || se_ggruppe != null)
                {
                    List<string> c1 = new List<string>();
                    List<object> j1 = new List<object>();
                    List<object> w1 = new List<object>();
                    List<string> ic1 = new List<string>();
                    if (ie_ggruppe.HasValue)
                    {
                        c1.Add("CH_GEBGRUPPE_IDS");
                        j1.Add(string.Format("{00}", ie_ggruppe.ToString()));
                        w1.Add(ie_ggruppe.HasValue ? ie_ggruppe.ToString() : string.Empty);
                        ic1.Add("CH_GEBGRUPPE_IDS");
                    }
                    else if (se_ggruppe != null)
                    {
                        if (se_ggruppe.Length > 8)
                        {
                            c1.Add("CH_GEBGRUPPE_IDS");
                            j1.Add(se_ggruppe.Substring(0, 8));
                            w1.Add(se_ggruppe.Substring(0, 8) ?? string.Empty);
                        }
                        else if (se_ggruppe.Length < 8)
                        {
                            c1.Add("CH_GEBGRUPPE_IDS");
                            j1.Add(se_ggruppe);
                            w1.Add(se_ggruppe ?? string.Empty);
                            ic1.Add("CH_GEBGRUPPE_IDS");
                        }
                    }
                    c1.Add("VC_NAME");
                    j1.Add(se_ggruppe);
                    w1.Add(se_ggruppe ?? string.Empty);
                    c1.Add("CH_RFN");
                    j1.Add(VariablerSubString(m_rfn, 0, 4));
                    w1.Add(m_rfn ?? string.Empty);
                    ic1.Add("CH_RFN");
                    long lon_GG = Comand.UpdateDataGetId("EPOS_CTGGRUPPE", c1, w1, j1, "ID_EPOS_GEBGRUPPE", ic1.ToArray());
                    if (!(lon_GG < 0))
                    {
                        c.Add("CH_GEBGRUPPE_ID");
                        j.Add(lon_GG);
                        w.Add(lon_GG);
                    }
                }
                if (m_datum.HasValue || !Comand.bo_SchreibeZuDB)
                {
                    c.Add("EXDATE");
                    j.Add(((DateTime)m_datum).ToShortDateString());
                    w.Add(((DateTime)m_datum).ToShortDateString() ?? string.Empty);
                }
                if (!m_waehrung.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    c.Add("WAEHRUNG");
                    j.Add(m_waehrung);
                    w.Add(m_waehrung ?? string.Empty);
                }
                if (!e_meinheit.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    c.Add("MEINHEIT");
                    j.Add(e_meinheit);
                    w.Add(e_meinheit ?? string.Empty);
                }
                // RUFNUMMER takes the item's own number and falls back to the block's main number.
                if (!(e_rufnummer.Equals(string.Empty) && m_hauptrfn.Equals(string.Empty)) || !Comand.bo_SchreibeZuDB)
                {
                    c.Add("RUFNUMMER");
                    if (!e_rufnummer.Equals(string.Empty))
                    {
                        j.Add(e_rufnummer);
                        w.Add(e_rufnummer ?? string.Empty);
                    }
                    else
                    {
                        j.Add(m_hauptrfn);
                        w.Add(m_hauptrfn ?? string.Empty);
                    }
                }
                if (!e_referenz.Equals(string.Empty) || !Comand.bo_SchreibeZuDB)
                {
                    c.Add("REFERENZ");
                    j.Add(e_referenz);
                    w.Add(e_referenz ?? string.Empty);
                }
                // The new id is kept so the extra text rows below can refer to this item.
                lon_ID_EPOS.Add(Comand.InsertDataGetNewId("EPOS", c, w, j, "ID_EPOS"));

                List<string> c2 = new List<string>();
                List<object> j2 = new List<object>();
                List<object> w2 = new List<object>();
                List<string> ic2 = new List<string>();
                long lonPos = 0L;
                // Extra texts are stored only when entry 1 is not empty. Entries equal to the
                // description and empty entries are skipped, and positions count from 0. Example:
                // ["Tarif", "A", "Tarif", "B"] stores A at 0 and B at 1.
                if (ls_ZusatzText.Count > 1 && !ls_ZusatzText[1].Equals(string.Empty))
                {
                    foreach (string s in ls_ZusatzText)
                    {
                        if (s.Equals(ls_ZusatzText[0]))
                        {
                            continue;
                        }
                        else
                        {
                            if (s.Equals(string.Empty))
                                continue;

                            c2.Add("EPOS_ID");
                            j2.Add(lon_ID_EPOS[lon_ID_EPOS.Count - 1]);
                            w2.Add(lon_ID_EPOS[lon_ID_EPOS.Count - 1]);
                            ic2.Add("EPOS_ID");
                            c2.Add("VC_TEXT");
                            j2.Add(s);
                            w2.Add(s ?? string.Empty);
                            ic2.Add("VC_TEXT");
                            c2.Add("IN_POSITION");
                            j2.Add(lonPos);
                            w2.Add(lonPos);
                            ic2.Add("IN_POSITION");
                            Comand.InsertData("EPOS_TEXT", c2, w2, j2, ic2);
                            lonPos++;
                            c2.Clear();
                            j2.Clear();
                            w2.Clear();
                        }
                    }
                }
                bEpSpeichern = false;
            }
            SVtD_EPOS();
        }//EPOS_SPEICHERN

        /// <summary>
        /// Eigenes Datenblatt für die Position
        /// </summary>
        private void SVtD_EPOS()
        {
            e_vondate = null;
            e_bisdate = null;
            e_fg_nr = string.Empty;
            e_verbindung = 0;
            e_menge = 0;
            e_epreis = 0.00M;
            e_gpreis = 0.00M;
            e_pf = string.Empty;
            ls_ZusatzText.Clear();
            ls_ALC.Clear();
            e_meinheit = string.Empty;
            e_referenz = string.Empty;
            str_STAX.Clear();
            deUmsatzsteuersatzS.Clear();
            M_RTAX_UST.Clear();
            M_RTAX_USTPFL.Clear();
            deUmsatzsteuersatzD = deUmsatzsteuersatzH;
        }//SVtD_EPOS
        private void EPOS_SCHREIBEN()
        {
            if (fEDIBelegDatei == null)
            {
                schreibeDenHeader(fEDIBelegDatei, true);
            }
        }
        //Rechnung Prüfressultat (MOA)
        private void S_MOA(List<string> sEdiZeile)
        {
            oLogDatei.Log("S:" + sEdiZeile[1], enum_State_LOG.Detail);
            List<string> ei = explode(cES, sEdiZeile[1], cRI);
            decimal de_Value = StringToDecimal(ei[1]);
            switch (ei[0])
            {
                case "9"://Rechnungsgesamtbetrag
                    this.M_Rech_GESAMT = de_Value * vorzeichen;
                    break;
                case "77"://Summe (ohne Aktionen Dritter) (ohne MwSt.)
                    this.M_Rech_BRUTTO = de_Value * vorzeichen;
                    if (m_rfn.Equals("EMM"))
                    {
                        this.M_Rech_GESAMT = de_Value * vorzeichen;
                    }
                    break;
                case "79"://Summe (ohne Aktionen Dritter) (ohne MwSt.)
                    this.M_Rech_NETTO = de_Value * vorzeichen;
                    break;
                case "125"://Summe (ohne Aktionen Dritter)  MwSt.
                    if (this.M_Rech_USTPFL.Equals(decimal.Zero)) { this.M_Rech_USTPFL = de_Value * vorzeichen; }
                    M_RTAX_USTPFL.Add(de_Value * vorzeichen);
                    break;
                case "124"://Aktionen Dritter (Umsatzsteuer)
                    if (this.M_Rech_UST.Equals(decimal.Zero)) { this.M_Rech_UST = de_Value * vorzeichen; }
                    M_RTAX_UST.Add(de_Value * vorzeichen);
                    break;
                case "136"://Rechnungsbetrag Vormonat
                    this.M_Rech_UEBERTRAG = de_Value * vorzeichen;
                    break;
                case "132"://Aktionen Dritter (einbehalten)
                    this.M_Rech_MPAY = de_Value * vorzeichen;
                    break;
                case "264"://Andere Dienstleister
                    this.m_sonst = de_Value * vorzeichen;
                    break;
                case "211"://Lastschriftbetrag
                    this.m_last = de_Value * vorzeichen;
                    break;
                case "T91"://Rechnungsgesamtbetrag
                    this.m_RatenBestand = de_Value * vorzeichen;
                    break;
                case "T92"://Rechnungsgesamtbetrag
                    this.m_RatenNeu = de_Value * vorzeichen;
                    break;
            }
        }//S_MOA
        private void D_RNG(List<string> sEdiZeile)
        {

            // Needs at least three components: unit, from and to.
            List<string> ei = explode(cES, sEdiZeile[2], cRI);
            r_einh = ei[0];
            r_von = ei[1];
            r_bis = ei[2];

        }
        private void D_PCD(List<string> sEdiZeile)
        {
            // The percentage is kept only until the next MOA 25 prints it.
            List<string> ei = explode(cES, sEdiZeile[1], cRI);
            r_proz = ei[1];
        }
        //Einzelbeleg (COM)
        private void D_COM(List<string> sEdiZeile)
        {
            List<string> ei = explode(cES, sEdiZeile[1], cRI);
            switch (ei[1])
            {
                case "FX":
                    string sFAX = ei[1];
                    break;
                case "TE":
                    string sTEL = ei[1];
                    break;
                case "EM":
                    string sEMAIL = ei[1];
                    break;
                case "AH":
                    string sHP = ei[1];
                    break;
            }
        }
        //Einzelbeleg (ALC)
        private void D_ALC(List<string> sEdiZeile)
        { //(ALC+H+++4'!++'IMD+++13467095229'!++11251_Tarif-M:MagentaMobil_132.asp 11251'!ALC+H+++5'!)
            if (sEdiZeile[1].Equals("H"))
            { //Zumindest wird z.B.eine Gutschrift darauf angezeigt
                IsALC = true;

                if (sEdiZeile[3].Equals("4"))
                {
                    ls_ZusatzText.AddWithCheck("Rabatt als Gutschrift");
                }
                if (sEdiZeile.Count > 5)
                {
                    List<string> ei_temp1 = explode(cES, sEdiZeile[5], true, cRI);
                    if (ei_temp1[ei_temp1.Count - 2].Length > 0)
                    {
                        ls_ZusatzText.AddWithCheck(ei_temp1[ei_temp1.Count - 2]);
                    }
                    if (ei_temp1[ei_temp1.Count - 1].Length > 0)
                    {
                        if (ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] += ei_temp1[ei_temp1.Count - 1];
                        }
                    }
                }
            }
            if (sEdiZeile[1].Equals("J"))
            {//indiziert einen Tarifwechsel
                ls_ZusatzText.AddWithCheck("Tarifmodell");
            }
        }
        /// <summary>
        /// Detail NAD by party code. DP gives the cost centre (element 2) and its user (element 4),
        /// SU adds elements 2 and 3 as text, and P1 with at least nine elements gives the location
        /// address from elements 4, 5, 6 and 8, plus the country from element 9.
        /// </summary>
        private void D_NAD(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "DP":
                    if (!(sEdiZeile.Count < 3))
                    {
                        m_KST = sEdiZeile[2];
                    }
                    if (!(sEdiZeile.Count < 5))
                    {
                        m_feld5 = sEdiZeile[4];
                    }
                    break;
                case "SU":
                    if (!(sEdiZeile.Count < 3))
                    {
                        ls_ZusatzText.AddWithCheck(sEdiZeile[2]);
                    }
                    if (!(sEdiZeile.Count < 4))
                    {
                        ls_ZusatzText.AddWithCheck(sEdiZeile[3]);
                    }
                    break;
                case "P1":
                    if (!(sEdiZeile.Count < 9))
                    {
                        Ad_Standort = new Adresse();
                        Ad_Standort.str_Name = sEdiZeile[4];
                        Ad_Standort.str_Strasse = sEdiZeile[5];
                        Ad_Standort.str_Ort = sEdiZeile[6];
                        Ad_Standort.str_Plz = sEdiZeile[8];
                        if (!(sEdiZeile.Count < 10))
                        {
                            Ad_Standort.str_Land = sEdiZeile[9];
                        }
                    }
                    break;
            }//Verwendungszwecke 
        }//D_NAD
        /// <summary>
        /// Steuer Position -> je Close wird abhängig von der Nummer und der Qualifikation, ein neuer Beleg angelegt.
        /// </summary>
        /// <param name="sEdiZeile"></param>
        private void D_TAX(List<string> sEdiZeile)
        {
            deUmsatzsteuersatzD = deUmsatzsteuersatzH;
            List<string> ei = explode(cES, sEdiZeile[sEdiZeile.Count - 1], true, cRI);
            deUmsatzsteuersatzD = StringToDecimal(ei[ei.Count - 1]);
        }//D_TAX
        /// <summary>
        /// 
        /// Positionsfeld Referenz
        /// </summary>
        /// <param name="sEdiZeile"></param>
        private void D_RFF(List<string> sEdiZeile)
        {
            List<string> ei = explode(cES, sEdiZeile[1], cRI);
            if (bABBV || bTTDN)
            {
                if (iStufe == 0)
                { m_fkto = ei[1]; }
                if (iStufe == 1)
                { e_referenz = ei[1]; }
            }
            else
            {
                switch (ei[0])
                {
                    case "ADE":/*Kommentare, die zur besseren Information des Empfänger mit kommuniziert werden. Je nach Art des Kommentars werden Kopf oder Rechnungspositionsverknüpfungen verwendet*/
                        // For a summary overview read with evaluation, ADE becomes the booking
                        // account and the reference. Otherwise it is only noted as text.
                        if (this.m_rfn.Equals("383") && ((enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA)).Equals(enum_Konverter_Sammelrechnung.Einlesen_und_Auswerten))
                        {
                            m_bkto = ei[1];
                            e_referenz = ei[1];
                        }
                        else
                        {
                            ls_ZusatzText.AddWithCheck("Buchungskonto (bei Sammelrechnungen): " + ei[1]);
                        }
                        break;
                    case "CT":/*Kommentare, die zur besseren Information des Empfänger mit kommuniziert werden. Je nach Art des Kommentars werden Kopf oder Rechnungspositionsverknüpfungen verwendet*/
                        e_referenz = ei[1];
                        break;
                    case "INN":/*Kommentare, die zur besseren Information des Empfänger mit kommuniziert werden. Je nach Art des Kommentars werden Kopf oder Rechnungspositionsverknüpfungen verwendet*/
                        ls_ZusatzText.AddWithCheck("Rufnummer nach der Umschaltung: " + ei[1]);
                        break;
                    case "INO":/*Kommentare, die zur besseren Information des Empfänger mit kommuniziert werden. Je nach Art des Kommentars werden Kopf oder Rechnungspositionsverknüpfungen verwendet*/
                        ls_ZusatzText.AddWithCheck("Rufnummer vor der Umschaltung: " + ei[1]);
                        break;
                    // An IV reference switches m_renu and immediately creates or finds the
                    // matching "B" key row. The following documents and items of the block are
                    // then saved under that invoice number.
                    case "IV":
                        if (this.m_rfn.Equals("383") && ((enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA)).Equals(enum_Konverter_Sammelrechnung.Einlesen_und_Auswerten))
                        {
                            ls_ZusatzText.AddWithCheck("SammelRechnungsÜbersicht: " + m_renu);
                            ls_ZusatzText.AddWithCheck("Rechnungsnummer: " + ei[1]);
                            m_renu = ei[1];
                            lon_ID_Rech = get_ID_Rech("B");
                        }
                        else
                        {
                            ls_ZusatzText.AddWithCheck("Rechnungsnummer: " + ei[1]);
                            m_renu = ei[1];
                            lon_ID_Rech = get_ID_Rech("B");
                        }
                        break;
                    case "AGY":/*Kommentare, die zur besseren Information des Empfänger mit kommuniziert werden. Je nach Art des Kommentars werden Kopf oder Rechnungspositionsverknüpfungen verwendet*/
                        ls_ZusatzText.Add("Rufnummer (aus dem Referenzbeleg: " + ei[1]);
                        break;
                    case "AWE":/*Kommentare, die zur besseren Information des Empfänger mit kommuniziert werden. Je nach Art des Kommentars werden Kopf oder Rechnungspositionsverknüpfungen verwendet*/
                        ls_ZusatzText.Add("Kundenindividuelle Referenznummer: " + ei[1]);
                        break;
                    case "LI":/*Kommentare, die zur besseren Information des Empfänger mit kommuniziert werden. Je nach Art des Kommentars werden Kopf oder Rechnungspositionsverknüpfungen verwendet*/
                        e_referenz = ei[1];
                        break;
                }
            }
        }//D_RFF
        /// <summary>
        /// 
        /// Position
        /// </summary>
        /// <param name="sEdiZeile"></param>
        private void D_PRI(List<string> sEdiZeile)
        {
            List<string> ei = explode(cES, sEdiZeile[1], cRI);
            e_epreis = StringToDecimal(ei[1]);
            this.bSpeichern = true;
            this.bEpSpeichern = true;
        }//D_PRI
         /// <summary>
         /// Position Mehrwertsteuer
         /// </summary>
         /// <param name="sEdiZeile"></param>
        private void D_MOA(List<string> sEdiZeile)
        {
            oLogDatei.Log("D:" + sEdiZeile[1], enum_State_LOG.Detail);
            List<string> ei = explode(cES, sEdiZeile[1], cRI);
            decimal dc3 = StringToDecimal(ei[1]);
            switch (ei[0])
            {
                case "25"://Rabatt [%] aus 80,00 
                    ls_ZusatzText.AddWithCheck(" Rabatt " + r_proz + " % aus " + dc3.ToString());
                    r_proz = "0";
                    break;
                case "38":
                case "66":
                    this.e_gpreis = dc3 * vorzeichen;
                    if (ei.Count > 2)
                    {
                        if (ei[2].Equals("9"))
                        {
                            this.e_epreis = this.e_gpreis;
                            this.e_gpreis = 0.00M;
                            this.bSpeichern = false;
                        }
                    }
                    break;
                case "132"://(zur Information / einbehalten)
                    this.e_gpreis = dc3 * vorzeichen;
                    if (ei.Count > 2)
                    {
                        if (ei[2].Equals("9"))
                        {
                            this.M_ALIB = this.e_gpreis;
                            this.e_gpreis = 0.00M;
                            this.bSpeichern = false;
                        }
                    }
                    break;
                default:
                    if (ei[0].Substring(0, 1).Equals("T"))
                    {
                        ls_ZusatzText.AddWithCheck(" Informationsbetrag " + ei[0] + "=" + ei[0]);
                        if (e_epreis == 0.0M && e_gpreis == 0.0M)
                            e_epreis = dc3;
                    }
                    break;
            }
            this.bEpSpeichern = true;
        }//D_MOA
         //Textmeldung
        private void D_FTX(List<string> sEdiZeile)
        {
            //"ACB+O+DIENSTLEISTUNG: GOLD GOLD_18 + GOLD_28 (DSL) - 16.02.10 - 15.03.10'
            //"ACB+1+++INFORMATION ZUR TARIFÄNDERUNG BIS 17.03.10: GOLD GOLD_18 + GOLD_28 (DSL) - 18.02.10 - 17.03.10 182768011/1'
            //"ACB+2+++IM FOLGEMONAT ÄNDERT SICH IHR TARIF GEMÄSS DER UNTEN STEHENDEN INFORMATION. BEACHTEN SIE HIERZU BITTE AUCH DIE ERLÄUTERUNGEN IN DER 'IHREN TELEKOM-RECHNUNG'. INFORMATION ZUR TARIFÄNDERUNG'
            //"ACB+3+++- TAGESGENAUE ABRECHNUNG'
            List<string> ei = explode(cES, sEdiZeile[4], true, cRI);
            foreach (string s in ei)
            {
                ls_ZusatzText.AddWithCheck(s);
            }
        }//D_FTX
        /// <summary>
        /// Datum Bereich
        /// </summary>
        /// <param name="sEdiZeile"></param>
        private void D_DTM(List<string> sEdiZeile)
        {
            List<string> ei = explode(":", sEdiZeile[1]);
            DateTime dtDT;
            int i_Jahr = 2000, i_Monat = 01, i_Tag = 01;
            int i_Stunde = 0, i_Minuten = 0, i_Sekunden = 0;
            decimal deWert = 0.0M; string strKat = string.Empty;
            TimeSpan ts = new TimeSpan();
            // Formats that are not parsed leave this default, which is then used by qualifiers
            // that take a date.
            dtDT = new DateTime(i_Jahr, i_Monat, i_Tag);
            if (ei.Count >= 3)
            {
                switch (ei[2])
                {
                    case "807 "://Rechnungszeitraum von 0,00 bis 0,00 (Tage; Format 616)
                        deWert = decimal.Parse(ei[1]);
                        break;
                    case "204"://Datum, Zeit (Anfang)
                        try { i_Jahr = int.Parse(ei[1].Substring(0, 4)); }
                        catch { i_Jahr = 1990; }
                        try { i_Monat = int.Parse(ei[1].Substring(4, 2)); }
                        catch { i_Monat = 1; }
                        try { i_Tag = int.Parse(ei[1].Substring(6, 2)); }
                        catch { i_Tag = 1; }
                        try { i_Stunde = int.Parse(ei[1].Substring(8, 2)); }
                        catch { i_Stunde = 0; }
                        try { i_Minuten = int.Parse(ei[1].Substring(10, 2)); }
                        catch { i_Minuten = 0; }
                        try { i_Sekunden = int.Parse(ei[1].Substring(12, 2)); }
                        catch { i_Sekunden = 0; }
                        dtDT = new DateTime(i_Jahr, i_Monat, i_Tag, i_Stunde, i_Minuten, i_Sekunden);
                        break;
                    case "102"://Datum, Zeit (Anfang)
                        try { i_Jahr = int.Parse(ei[1].Substring(0, 4)); }
                        catch { i_Jahr = 1990; }
                        try { i_Monat = int.Parse(ei[1].Substring(4, 2)); }
                        catch { i_Monat = 1; }
                        try { i_Tag = int.Parse(ei[1].Substring(6, 2)); }
                        catch { i_Tag = 1; }
                        dtDT = new DateTime(i_Jahr, i_Monat, i_Tag);
                        break;
                    case "402"://Zeitpunkt
                        try { i_Stunde = int.Parse(ei[1].Substring(0, 2)); }
                        catch { i_Stunde = 0; }
                        try { i_Minuten = int.Parse(ei[1].Substring(2, 2)); }
                        catch { i_Minuten = 0; }
                        try { i_Sekunden = int.Parse(ei[1].Substring(4, 2)); }
                        catch { i_Sekunden = 0; }
                        ts = new TimeSpan(i_Stunde, i_Minuten, i_Sekunden);
                        break;
                    case "405"://Uhrzeitbereich (Anfang)
                        try { i_Minuten = int.Parse(ei[1].Substring(0, 4)); }
                        catch { i_Minuten = 0; }
                        try { i_Sekunden = int.Parse(ei[1].Substring(4, 2)); }
                        catch { i_Sekunden = 0; }
                        ts = new TimeSpan(i_Stunde, i_Minuten, i_Sekunden);
                        break;
                    // These formats carry a number, not a date. Together with strKat it is only
                    // used by qualifier 667.
                    case "801"://Umstellungsfrist in Jahr(en) 0,00 (Wert; Format 616)
                        deWert = decimal.Parse(ei[1]);
                        strKat = "Jahr(e)";
                        break;
                    case "802"://Umstellungsfrist in Monat(en) 0,00 (Wert; Format 616)
                        deWert = decimal.Parse(ei[1]);
                        strKat = "Monat(e)";
                        break;
                    case "804"://Umstellungsfrist in Tag(en) 0,00 (Wert; Format 616)
                        deWert = decimal.Parse(ei[1]);
                        strKat = "Tag(e)";
                        break;
                }
                switch (ei[0])
                {
                    // Qualifiers 7, 18, 194 set the item start, and 36, 126, 206 set the item end.
                    // 18 and 36 also flag a first or final bill and a change, which B_SPEICHERN
                    // stores as state flags and the printout shows as Zugang or Wegfall.
                    case "7"://Anfang des Berechnungszeitraums
                        e_vondate = dtDT;
                        break;
                    case "18"://Beginn der Berechnung
                        e_vondate = dtDT;
                        be_erstre = true;
                        be_aenderung = true;
                        break;
                    case "36"://Ende der Berechnung
                        e_bisdate = dtDT;
                        be_schlussre = true;
                        be_aenderung = true;
                        break;
                    // Contract dates become text, appended to the last ls_ALC entry while an ALC
                    // block is open, or added as a separate item line otherwise.
                    case "92"://Vertragsbeginn
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] = ls_ALC[ls_ALC.Count - 1] + " Vertragsbeginn: " + dtDT.ToShortDateString();
                        }
                        else
                        {
                            ls_ZusatzText.Add("Vertragsbeginn: " + dtDT.ToShortDateString());
                        }
                        break;
                    case "93"://das aktuelle Ende der Mindestvertragslaufzeit
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] = ls_ALC[ls_ALC.Count - 1] + " Aktuelles Ende Mindestvertragslaufzeit: " + dtDT.ToShortDateString();
                        }
                        else
                        {
                            ls_ZusatzText.Add("Aktuelles Ende Mindestvertragslaufzeit: " + dtDT.ToShortDateString());
                        }
                        break;
                    case "126":
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] = ls_ALC[ls_ALC.Count - 1] + " Vertragsabschluss: " + dtDT.ToShortDateString();
                        }
                        else
                        {
                            ls_ZusatzText.Add("Vertragsabschluss: " + dtDT.ToShortDateString());
                        }
                        e_bisdate = dtDT;
                        break;
                    case "163"://Zeitraum von
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] = ls_ALC[ls_ALC.Count - 1] + " Startzeit: " + dtDT.ToShortDateString();
                        }
                        else
                        {
                            ls_ZusatzText.Add("Startzeit: " + dtDT.ToShortDateString());
                        }
                        break;
                    case "164"://Zeitraum bis
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] = ls_ALC[ls_ALC.Count - 1] + " Endzeit: " + dtDT.ToShortDateString();
                        }
                        else
                        {
                            ls_ZusatzText.Add("Endzeit: " + dtDT.ToShortDateString());
                        }
                        break;
                    case "173"://Reaktionszeit  bis
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] = ls_ALC[ls_ALC.Count - 1] + " Termine bis " + dtDT.ToShortDateString();
                        }
                        else
                        {
                            ls_ZusatzText.Add("Termine bis " + dtDT.ToShortDateString());
                        }
                        break;
                    // Qualifiers 194 and 206 also close the ALC block, so later dates become
                    // separate lines again.
                    case "194"://ab
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] = ls_ALC[ls_ALC.Count - 1] + " von: " + dtDT.ToShortDateString();
                            IsALC = false;
                        }
                        e_vondate = dtDT;
                        break;
                    case "206"://bis
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] = ls_ALC[ls_ALC.Count - 1] + " bis: " + dtDT.ToShortDateString();
                            IsALC = false;
                        }
                        e_bisdate = dtDT;
                        break;
                    case "326"://Tarifzeit:  
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] = ls_ALC[ls_ALC.Count - 1] + " Tarifzeit: " + ei[1];
                        }
                        else
                        {
                            ls_ZusatzText.Add("Tarifzeit: " + ei[1]);
                        }
                        break;
                    case "559"://  Kündigungsfrist (01.09.11)
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] = ls_ALC[ls_ALC.Count - 1] + " Kündigungsfrist: " + dtDT.ToShortDateString();
                        }
                        else
                        {
                            ls_ZusatzText.Add("Kündigungsfrist: " + dtDT.ToShortDateString());
                        }
                        break;
                    case "667":// Umstellungsfrist in Jahr(en) 0,00 (Wert; Format 616)
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] = ls_ALC[ls_ALC.Count - 1] + " Kündigungsfrist in " + strKat + ": " + deWert.ToString();
                        }
                        else
                        {
                            ls_ZusatzText.Add("Kündigungsfrist in " + strKat + ": " + deWert.ToString());
                        }
                        break;
                    case "699":
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] = ls_ALC[ls_ALC.Count - 1] + " Vertragsabnahme: " + dtDT.ToShortDateString();
                        }
                        else
                        {
                            ls_ZusatzText.Add("Vertragsabnahme: " + dtDT.ToShortDateString());
                        }
                        break;
                }
            }
        }//D_DTM
        /// <summary>
        /// Menge und Inhalt
        /// </summary>
        /// <param name="sEdiZeile"></param>
        private void D_QTY(List<string> sEdiZeile)
        {
            List<string> ei = explode(cES, sEdiZeile[1], cRI);
            switch (ei[0])
            {
                case "3"://Stornierung
                case "61":
                    be_aenderung = true;
                    break;
                case "107":
                    switch (ei[2])
                    {
                        case "SEC":
                            this.e_meinheit = "SEK";
                            break;
                        case "PCE":
                            this.e_meinheit = "STK";
                            break;
                        case "CO":
                            this.e_meinheit = "STK";
                            break;
                        case "2P":
                            this.e_meinheit = "KB";
                            break;
                        case "4L":
                            this.e_meinheit = "MB";
                            break;
                        case "12":
                            this.e_meinheit = "CEL";
                            break;
                        case "SG":
                            this.e_meinheit = "SEG";
                            break;
                        case "NAR":
                            this.e_meinheit = "STK";
                            break;
                        case "QA":
                            this.e_meinheit = "Page";
                            break;
                        case "GB":
                            this.e_meinheit = "GB";
                            break;
                        default:
                            this.e_meinheit = ei[2];
                            break;
                    }
                    break;
                case "47"://Aktionen Dritter (Taktung)
                    break;
            }
            if (ei.Count > 2 && ei[2].Equals("CO"))
            {
                try { this.e_verbindung = long.Parse(ei[1]); }
                catch { this.e_verbindung = 0; }
            }
            else
            {
                try { this.e_menge = long.Parse(ei[1]); }
                catch { this.e_menge = 0; }
            }
        }//D_QTY
         /// <summary>
         /// Text
         /// </summary>
         /// <param name="sEdiZeile"></param>
        private void D_IMD(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                //Beleg Information Detail
                case "F":
                    D_IMD_F(sEdiZeile);
                    break;
                case "C":
                    D_IMD_C(sEdiZeile);
                    break;
                case "B":
                    if (this.sVersion.Equals("95A"))
                    {
                        this.D_IMD_B(sEdiZeile);
                    }
                    break;
            }
        }//D_IMD
        /// <summary>
        /// Beleg Information Detail
        /// </summary>
        /// <param name="sEdiZeile">Inhalt</param>
        private void D_IMD_F(List<string> sEdiZeile)
        {
            List<string> ei = explode(cES, sEdiZeile[3], cRI);
            switch (ei[0])
            {
                case "z88":
                case "Z88":
                    if (ei.Count > 3)
                    {
                        if (ei[3] != null) { m_hauptrfn = ei[3]; }
                        else
                        {
                            oLogDatei.Log("Hinweis! auf leere Kennung, Haupt Rufnummer", enum_State_LOG.Detail);
                        }
                    }
                    break;
                case "F88":
                    m_hauptrfn = ei[3];
                    break;
                default:
                    break;
            }
            if (iStufe == 0)
            {
                m_fkto = ei[3];
                sFKTO = "-  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  - " + Environment.NewLine;
                sFKTO = sFKTO + "Verrechnungsnummer : " + m_fkto;
                if (ei.Count > 4)
                {
                    m_hauptrfn = ei[4];
                }
            }
            if (iStufe == 1)
            {
                if (!(ei.Count < 5))
                {
                    e_rufnummer = ei[4];
                }
                else if (ei.Count > 3)
                {
                    e_rufnummer = ei[3];
                }
                else
                {
                    oLogDatei.Log("Verdacht! auf fehlende Kennung, Rufnummer", enum_State_LOG.Detail);
                }
                // With the MSN option, a number of 10 to 12 characters at level 1 becomes the
                // account, so the items under it are saved and filed under that number. bELSY
                // messages are excluded.
                if ((bool)GL_Config.getVCWert(enum_GLConfig.bMSN) && ei.Count > 3 && ei[3].Length > 9 && ei[3].Length < 13 && !bELSY)
                {
                    m_fkto = ei[3];
                }
            }
            if (iStufe == 3)
            {
                string strTemp = string.Empty;
                if (ei.Count > 3)
                {
                    strTemp = ei[3];
                }
                // With exactly five components, the fourth is joined to the description with the
                // component separator.
                if (ei.Count == 5)
                {
                    strTemp = strTemp + cES + ei[4];
                }
                if (ls_ZusatzText.Count > 0 && (ls_ZusatzText[0].Equals(string.Empty)))
                {
                    ls_ZusatzText.Insert(0, strTemp);
                }
                else
                {
                    ls_ZusatzText.AddWithCheck(strTemp);
                }
            }
        }//D_IMD_F
        /// <summary>
        /// Einzelbeleg Detail
        /// </summary>
        /// <param name="sEdiZeile"></param>
        private void D_IMD_C(List<string> sEdiZeile)
        {
            List<string> ei = explode(cES, sEdiZeile[3], cRI);
            if (iStufe == 2)
            {
                if (!(ei.Count < 4))
                {
                    try
                    {
                        this.ie_ggruppe = int.Parse(ei[3]);
                    }
                    catch (Exception)
                    {
                        this.ie_ggruppe = null;
                        this.se_ggruppe = ei[3];
                    }
                }
            }
            if (iStufe == 3)
            {
                if (!(ei.Count < 4))
                {
                    e_fg_nr = ei[3];
                    switch (ei[1])
                    {
                        // Code 001 with component 2 "212" makes component 3 the product family,
                        // and any other code 001 takes the article number from component 4.
                        case "001"://Revenue_Code 212
                            if (ei[2].Equals("212"))
                            {
                                this.e_pf = ei[3];
                            }
                            else
                            {
                                this.e_fg_nr = ei[4];
                            }
                            break;
                        case "011"://Werbekostenzuschuss
                            if (ls_ZusatzText.Count > 0 && ls_ZusatzText[0].Equals(string.Empty))
                            {
                                this.ls_ZusatzText.Insert(0, this.e_fg_nr);
                            }
                            else
                            {
                                this.ls_ZusatzText.AddWithCheck(this.e_fg_nr);
                            }
                            this.e_fg_nr = string.Empty;
                            break;
                        case "NE1":
                            if (ls_ZusatzText.Count > 0 && (ls_ZusatzText[0].Equals(string.Empty)))
                            {
                                ls_ZusatzText.Insert(0, e_fg_nr);
                            }
                            else
                            {
                                ls_ZusatzText.AddWithCheck(e_fg_nr);
                            }
                            e_fg_nr = "NE1";
                            break;
                        case "88"://Tarifinformationen
                            ls_ZusatzText.AddWithCheck(ei[3]);
                            ls_ZusatzText.AddWithCheck(ei[4]);
                            break;
                        case "BC3":
                            if (ls_ZusatzText.Count > 0 && (ls_ZusatzText[0].Equals(string.Empty)))
                            {
                                ls_ZusatzText.Insert(0, e_fg_nr);
                            }
                            else
                            {
                                ls_ZusatzText.AddWithCheck(e_fg_nr);
                            }
                            e_fg_nr = string.Empty;
                            break;
                        default:
                            break;
                    }
                }
            }
        }//D_IMD_C
        /// <summary>
        /// 95A layout: element 2 is the article number and element 3 the description.
        /// </summary>
        private void D_IMD_B(List<string> sEdiZeile)
        {
            e_fg_nr = sEdiZeile[2];
            if (ls_ZusatzText.Count > 0 && (ls_ZusatzText[0].Equals(string.Empty)))
            {
                ls_ZusatzText.Insert(0, sEdiZeile[3]);
            }
            else
            {
                ls_ZusatzText.AddWithCheck(sEdiZeile[3]);
            }

        }//(IMD+++212')
        /// <summary>
        /// Leveldetail auf der Rechnung.
        /// </summary>
        /// <param name="sEdiZeile"></param>
        private void D_LIN(List<string> sEdiZeile)
        {

            string temp = sEdiZeile[1];
            iStufe = int.Parse(sEdiZeile[sEdiZeile.Count - 1]);
            switch (iStufe)
            {
                case 0://Fernmeldekonto
                    if (bSpeichern == true && brechnung)
                    {
                        this.B_SPEICHERN();
                        this.bSpeichern = false;
                    }
                    ls_ALC.Clear();//Wird für den Beleg benötigt. Für alle Positionen 
                    this.schreibeBelegSummen(true, null);
                    e_rufnummer = string.Empty;
                    bSpeichern = false;
                    // In 95A the account comes from LIN element 3 and is written at once to the
                    // ALLES file, which must then be open.
                    if (this.sVersion.Equals("95A"))
                    {
                        m_fkto = sEdiZeile[3];
                        fEDIAllesDatei.WriteLine("-  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  - ");
                        fEDIAllesDatei.WriteLine("Fernmeldekonto-Nr.:  " + m_fkto);
                    }
                    // For "EMM" the account is LIN element 3 plus " B", the same suffix RFF ADE
                    // uses.
                    if (m_rfn.Equals("EMM"))
                    {
                        m_fkto = sEdiZeile[3] + " B";
                    }
                    break;
                case 1://Nutzungs-Berechnung/Rufnummer
                    e_rufnummer = string.Empty;
                    bSpeichern = false;
                    // For "EMM" the group number comes from LIN element 3 instead of IMD C.
                    if (this.m_rfn.Equals("EMM"))
                    {
                        this.ie_ggruppe = int.Parse(sEdiZeile[3]);
                    }

                    break;
                case 2://Rechnungsposition
                    ls_ZusatzText.Add(string.Empty);
                    bSpeichern = false;
                    if (this.sVersion.Equals("95A"))
                    {
                        this.bSpeichern = true;
                    }
                    break;
                case 3://Einzelbeleg
                    this.bSpeichern = true;
                    this.bEpSpeichern = true;
                    break;

            }
        }//D_LIN
        /// <summary>
        /// Speichert den Beleg mit seinen Gebühren und Daten
        /// </summary>
        private void B_SPEICHERN()
        {
            if (isRecordsInECOLimit(this.sm_RechJahr, this.sm_RechMonat))
            {
                if (this.bELSY)
                {
                    if (this.m_datum.HasValue)
                    {
                        DateTime DT = (DateTime)m_datum;
                        m_rechendate = DT.ToShortDateString().Substring(2, 4);
                    }
                }
                // A summary overview configured as not to be read moves the total into the unit
                // price and clears both pending flags for BGM 383 and 385, and no row is written.
                if (this.m_rfn.Equals("383") && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA) == enum_Konverter_Sammelrechnung.Nicht_Einlesen)
                {
                    if (h_bgm.Equals("383") || h_bgm.Equals("385"))
                    {
                        e_epreis = e_gpreis;
                        e_gpreis = 0.00M;
                        bSpeichern = false;
                        bEpSpeichern = false;
                    }
                }
                else
                {
                    if (m_rfn.Equals("383"))
                    {
                        if ((enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA) == enum_Konverter_Sammelrechnung.Nur_Einlesen)
                        {
                            this.e_epreis = this.e_gpreis;
                            this.e_gpreis = 0.00M;
                        }
                    }
                    // All items with the same account, booking account and invoice number get the
                    // same key row, so their sums add up in one fee row.
                    this.lon_ID_Rech = this.get_ID_Rech("B");
                    DB.enum_RECHSTATE RT = DB.enum_RECHSTATE.NULL;
                    string[] sa2 = { "RECH_ID", "IN_RECHTYP" };
                    object[] objSa1 = { lon_ID_Rech, this.lon_ID_RFN };
                    object[] objSa2 = { this.lon_ID_Rech, this.lon_ID_RFN };
                    RT |= DB.enum_RECHSTATE.Beleg;
                    if (this.be_erstre) RT |= DB.enum_RECHSTATE.Erstrechnung;
                    if (this.be_aenderung) RT |= DB.enum_RECHSTATE.Aenderung;
                    if (this.be_schlussre) RT |= DB.enum_RECHSTATE.Schlussrechnung;
                    if (m_rfn.Equals("383"))
                    {
                        RT |= DB.enum_RECHSTATE.Sammel;
                    }
                    objSa1[1] = (long)RT;
                    objSa2[1] = (long)RT;
                    Comand.UpdateData("RECH_JJJJ_TYP", sa2, objSa2, objSa1, "RECH_ID", this.lon_ID_Rech);

                    decimal d_USTFIX, d_USTVAR, d_USTEIN, d_USTFREMD, d_USTRABATT, d_USTGUTSCHR;
                    d_USTFIX = 0.00M;
                    d_USTVAR = 0.00M;
                    d_USTEIN = 0.00M;
                    d_USTFREMD = 0.00M;
                    d_USTRABATT = 0.00M;
                    d_USTGUTSCHR = 0.00M;
                    decimal d_MPAY, d_ALIB, d_FIX, d_VAR, d_EIN, d_FREMD, d_RABATT, d_GUTSCHRIFT, d_NETTO, d_USTPFL, d_UST, d_BRUTTO, d_UEBERTR, d_GESAMT;
                    d_MPAY = M_Rech_MPAY;
                    d_ALIB = M_ALIB;
                    d_FIX = 0.00M;
                    d_VAR = 0.00M;
                    d_EIN = 0.00M;
                    d_FREMD = 0.00M;
                    d_RABATT = 0.00M;
                    d_GUTSCHRIFT = 0.00M;
                    d_NETTO = 0.00M;
                    d_USTPFL = 0.00M;
                    d_UST = 0.00M;
                    d_BRUTTO = 0.00M;
                    d_UEBERTR = 0.00M;
                    d_GESAMT = 0.00M;
                    // Lifted comparisons on the nullable group are false when it is null, so a
                    // null group falls through to EIN. Example: group 52, line total 10.00 and
                    // item rate 19 give VAR 10.00 and UST_VAR 1.90.
                    if (this.ie_ggruppe < 50)
                    {
                        M_Rech_FIX += e_gpreis;
                        M_B_FIX = e_gpreis;
                        d_FIX = e_gpreis;
                        if (deUmsatzsteuersatzH != decimal.Zero)
                        {
                            M_Rech_USTFIX += e_gpreis * deUmsatzsteuersatzD / 100;
                            M_B_USTFIX = e_gpreis * deUmsatzsteuersatzD / 100;
                            d_USTFIX = e_gpreis * deUmsatzsteuersatzD / 100;
                        }
                    }
                    else if (this.ie_ggruppe > 49 && this.ie_ggruppe < 60)
                    {
                        M_Rech_VAR += e_gpreis;
                        M_B_VAR = e_gpreis;
                        d_VAR = e_gpreis;
                        if (deUmsatzsteuersatzH != decimal.Zero)
                        {
                            M_Rech_USTVAR += e_gpreis * deUmsatzsteuersatzD / 100;
                            M_B_USTVAR = e_gpreis * deUmsatzsteuersatzD / 100;
                            d_USTVAR = e_gpreis * deUmsatzsteuersatzD / 100;
                        }
                    }
                    else if (this.ie_ggruppe.Equals(75))
                    {
                        M_Rech_FREMD += e_gpreis;
                        M_B_FREMD = e_gpreis;
                        d_FREMD = e_gpreis;
                        if (deUmsatzsteuersatzH != decimal.Zero)
                        {
                            M_Rech_USTFREMD += e_gpreis * deUmsatzsteuersatzD / 100;
                            M_B_USTFREMD = e_gpreis * deUmsatzsteuersatzD / 100;
                            d_USTFREMD = e_gpreis * deUmsatzsteuersatzD / 100;
                        }
                    }
                    else if (this.ie_ggruppe.Equals(80))
                    {
                        M_Rech_GUTSCHRIFT += e_gpreis;
                        M_B_GUTSCHRIFT = e_gpreis;
                        d_GUTSCHRIFT = e_gpreis;
                        if (deUmsatzsteuersatzH != decimal.Zero)
                        {
                            M_Rech_USTGUTSCHR += e_gpreis * deUmsatzsteuersatzD / 100;
                            M_B_USTGUTSCHR = e_gpreis * deUmsatzsteuersatzD / 100;
                            d_USTGUTSCHR = e_gpreis * deUmsatzsteuersatzD / 100;
                        }
                    }
                    else if (this.ie_ggruppe.Equals(85))
                    {
                        // Group 85 counts as a discount only when the block account starts with
                        // the booking account. StartsWith is true for an empty booking account,
                        // and otherwise the amount is in no bucket but still in NETTO.
                        if (m_fkto.StartsWith(this.m_bkto))
                        { //Nur auf Einzelbeleg Ebene
                            M_Rech_RABATT += e_gpreis;
                            M_B_RABATT = e_gpreis;
                            d_RABATT = e_gpreis;
                            if (deUmsatzsteuersatzH != decimal.Zero)
                            {
                                M_Rech_USTRABATT += e_gpreis * deUmsatzsteuersatzD / 100;
                                M_B_USTRABATT = e_gpreis * deUmsatzsteuersatzD / 100;
                                d_USTRABATT = e_gpreis * deUmsatzsteuersatzD / 100;
                            }
                        }
                    }
                    else
                    {
                        M_Rech_EIN += e_gpreis;
                        M_B_EIN = e_gpreis;
                        d_EIN = e_gpreis;
                        if (deUmsatzsteuersatzH != decimal.Zero)
                        {
                            M_Rech_USTEIN += e_gpreis * deUmsatzsteuersatzD / 100;
                            M_B_USTEIN = e_gpreis * deUmsatzsteuersatzD / 100;
                            d_USTEIN = e_gpreis * deUmsatzsteuersatzD / 100;
                        }
                    }
                    M_B_NETTO = e_gpreis;
                    d_NETTO = e_gpreis;
                    // Tax base and tax are set only when the item rate is not zero. M_B_UST is 0
                    // when the rate is zero.
                    M_B_UST = decimal.Zero;
                    if (deUmsatzsteuersatzD != decimal.Zero)
                    {
                        M_B_USTPFL = e_gpreis;
                        d_USTPFL = M_B_USTPFL;
                        M_B_UST = e_gpreis * deUmsatzsteuersatzD / 100;
                        d_UST = e_gpreis * deUmsatzsteuersatzD / 100;
                    }
                    // M_Rech_MPAY is only set by footer MOA 132, so within the items it holds
                    // whatever S_MOA has stored in this message so far.
                    d_BRUTTO = M_B_NETTO + M_B_UST;
                    d_GESAMT = d_BRUTTO + d_MPAY;

                    List<string> c = new List<string>();
                    List<object> jet = new List<object>();
                    List<object> ist = new List<object>();
                    List<string> ic = new List<string>();
                    c.Add("RECH_ID");
                    jet.Add(lon_ID_Rech);
                    ist.Add(this.lon_ID_Rech);
                    ic.Add("RECH_ID");
                    // With no fee row yet for this invoice id, the running sums start again from
                    // zero. Example: two items of 10.00 and 5.00 under one id first store NETTO
                    // 10.00 and then update it to 15.00.
                    if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", c.ToArray(), lon_ID_Rech, jet.ToArray(), "RECH_ID", ic.ToArray()) == -1)
                    {
                        SVtD_BELEG_Summen();
                    }

                    this.M_BS_MPAY += d_MPAY;
                    this.M_BS_ALIB += d_ALIB;
                    this.M_BS_FIX += d_FIX;
                    this.M_BS_VAR += d_VAR;
                    this.M_BS_EIN += d_EIN;
                    this.M_BS_FREMD += d_FREMD;
                    this.M_BS_RABATT += d_RABATT;
                    this.M_BS_GUTSCHRIFT += d_GUTSCHRIFT;
                    this.M_BS_NETTO += d_NETTO;
                    this.M_BS_USTPFL += d_USTPFL;
                    this.M_BS_USTFIX += d_USTFIX;
                    this.M_BS_USTVAR += d_USTVAR;
                    this.M_BS_USTEIN += d_USTEIN;
                    this.M_BS_USTFREMD += d_USTFREMD;
                    this.M_BS_USTRABATT += d_USTRABATT;
                    this.M_BS_USTGUTSCHR += d_USTGUTSCHR;
                    this.M_BS_UST += d_UST;
                    this.M_BS_BRUTTO += d_BRUTTO;
                    this.M_BS_UEBERTRAG += d_UEBERTR;
                    this.M_BS_GESAMT += d_GESAMT;

                    // The stored values are the running document sums, not the single item. The
                    // main amounts are rounded to the configured decimal places, while the bucket
                    // VAT sums are written unrounded.
                    d_MPAY = M_BS_MPAY;
                    d_ALIB = M_BS_ALIB;
                    d_FIX = M_BS_FIX;
                    d_VAR = M_BS_VAR;
                    d_EIN = M_BS_EIN;
                    d_FREMD = M_BS_FREMD;
                    d_RABATT = M_BS_RABATT;
                    d_GUTSCHRIFT = M_BS_GUTSCHRIFT;
                    d_NETTO = M_BS_NETTO;
                    d_USTPFL = M_BS_USTPFL;
                    d_USTFIX = M_BS_USTFIX;
                    d_USTVAR = M_BS_USTVAR;
                    d_USTEIN = M_BS_USTEIN;
                    d_USTFREMD = M_BS_USTFREMD;
                    d_USTRABATT = M_BS_USTRABATT;
                    d_USTGUTSCHR = M_BS_USTGUTSCHR;
                    d_UST = M_BS_UST;
                    d_BRUTTO = M_BS_BRUTTO;
                    d_UEBERTR = M_BS_UEBERTRAG;
                    d_GESAMT = M_BS_GESAMT;

                    d_MPAY = Math.Round(d_MPAY, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                    d_ALIB = Math.Round(d_ALIB, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                    d_FIX = Math.Round(d_FIX, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                    d_VAR = Math.Round(d_VAR, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                    d_EIN = Math.Round(d_EIN, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                    d_FREMD = Math.Round(d_FREMD, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                    d_RABATT = Math.Round(d_RABATT, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                    d_GUTSCHRIFT = Math.Round(d_GUTSCHRIFT, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                    d_NETTO = Math.Round(d_NETTO, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                    d_USTPFL = Math.Round(d_USTPFL, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                    d_UST = Math.Round(d_UST, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                    d_BRUTTO = Math.Round(d_BRUTTO, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                    d_UEBERTR = Math.Round(d_UEBERTR, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                    d_GESAMT = Math.Round(d_GESAMT, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));

                    c.Add("MKST");
                    jet.Add("0");
                    ist.Add("0");
                    c.Add("MPAY");
                    jet.Add(d_MPAY);
                    ist.Add(d_MPAY);
                    c.Add("ALIB");
                    jet.Add(d_ALIB);
                    ist.Add(d_ALIB);
                    c.Add("FIX");
                    jet.Add(d_FIX);
                    ist.Add(d_FIX);
                    c.Add("UST_FIX");
                    jet.Add(d_USTFIX);
                    ist.Add(d_USTFIX);
                    c.Add("VAR");
                    jet.Add(d_VAR);
                    ist.Add(d_VAR);
                    c.Add("UST_VAR");
                    jet.Add(d_USTVAR);
                    ist.Add(d_USTVAR);
                    c.Add("FREMD");
                    jet.Add(d_FREMD);
                    ist.Add(d_FREMD);
                    c.Add("UST_FREMD");
                    jet.Add(d_USTFREMD);
                    ist.Add(d_USTFREMD);
                    c.Add("RABATT");
                    jet.Add(d_RABATT);
                    ist.Add(d_RABATT);
                    c.Add("UST_RABATT");
                    jet.Add(d_USTRABATT);
                    ist.Add(d_USTRABATT);
                    c.Add("GUTSCHRIFT");
                    jet.Add(d_GUTSCHRIFT);
                    ist.Add(d_GUTSCHRIFT);
                    c.Add("UST_GUTSCHRIFT");
                    jet.Add(d_USTGUTSCHR);
                    ist.Add(d_USTGUTSCHR);
                    c.Add("EIN");
                    jet.Add(d_EIN);
                    ist.Add(d_EIN);
                    c.Add("UST_EIN");
                    jet.Add(d_USTEIN);
                    ist.Add(d_USTEIN);
                    c.Add("NETTO");
                    jet.Add(d_NETTO);
                    ist.Add(d_NETTO);
                    c.Add("USTPFL");
                    jet.Add(d_USTPFL);
                    ist.Add(d_USTPFL);
                    c.Add("UST");
                    jet.Add(d_UST);
                    ist.Add(d_UST);
                    c.Add("BRUTTO");
                    jet.Add(d_BRUTTO);
                    ist.Add(d_BRUTTO);
                    c.Add("UEBERTRAG");
                    jet.Add(M_Rech_UEBERTRAG);
                    ist.Add(M_Rech_UEBERTRAG);
                    c.Add("GESAMT");
                    jet.Add(d_GESAMT);
                    ist.Add(d_GESAMT);
                    c.Add("WAEHRUNG");
                    jet.Add(m_waehrung);
                    ist.Add(m_waehrung ?? string.Empty);
                    // Inserts the fee row on the first item of this id and updates it on later
                    // ones.
                    if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", ic.ToArray(), (long)jet.ToArray()[0], jet.ToArray(), "RECH_ID", ic.ToArray()) < 0)
                    {
                        this.lon_ID_Rech_GEB = Comand.InsertDataGetNewId("RECH_JJJJ_GEBUEHREN", c, ist, jet, "ID_RECH_JJJJ_GEB", ic.ToArray());
                    }
                    else
                    {
                        Comand.UpdateData("RECH_JJJJ_GEBUEHREN", c.ToArray(), ist.ToArray(), jet.ToArray(), "RECH_ID", lon_ID_Rech, "ID_RECH_JJJJ_GEB", ic.ToArray());
                    }

                    List<string> c2 = new List<string>();
                    List<object> jet2 = new List<object>();
                    List<object> ist2 = new List<object>();
                    List<string> ic2 = new List<string>();
                    c2.Add("RECH_ID");
                    jet2.Add(this.lon_ID_Rech);
                    ist2.Add((decimal)this.lon_ID_Rech);
                    ic2.Add("RECH_ID");
                    c2.Add("KUNDENNR");
                    jet2.Add(this.m_kundennr);
                    ist2.Add(this.m_kundennr ?? string.Empty);
                    c2.Add("VONDATE");
                    // A missing period or due date becomes today's short date in the values to
                    // store.
                    jet2.Add(m_vondate.HasValue ? ((DateTime)m_vondate).ToShortDateString() : DateTime.Now.ToShortDateString());
                    ist2.Add(m_vondate.HasValue ? ((DateTime)m_vondate).ToShortDateString() : string.Empty);
                    c2.Add("BISDAT");
                    jet2.Add(m_bisdate.HasValue ? ((DateTime)m_bisdate).ToShortDateString() : DateTime.Now.ToShortDateString());
                    ist2.Add(m_bisdate.HasValue ? ((DateTime)m_bisdate).ToShortDateString() : string.Empty);
                    c2.Add("HAUPTRFN");
                    jet2.Add(this.m_hauptrfn);
                    ist2.Add(this.m_hauptrfn ?? string.Empty);
                    c2.Add("FAELLIG");
                    jet2.Add(this.m_faellig.HasValue ? ((DateTime)m_faellig).ToShortDateString() : DateTime.Now.ToShortDateString());
                    ist2.Add(this.m_faellig.HasValue ? ((DateTime)m_faellig).ToShortDateString() : DateTime.Now.ToShortDateString());
                    c2.Add("ZAHLART");
                    jet2.Add(m_zahlart);
                    ist2.Add(m_zahlart ?? string.Empty);
                    c2.Add("ADRESSE_ID");
                    jet2.Add(this.lon_Adress_IV_ID);
                    ist2.Add(this.lon_Adress_IV_ID);
                    c2.Add("VERTRAGSPARTNER_ID");
                    jet2.Add(this.lon_Adress_BY_ID);
                    ist2.Add(this.lon_Adress_BY_ID);
                    // The location from NAD P1 is upserted as an address, and its id goes into
                    // STANDORT_ID.
                    if (this.Ad_Standort != null)
                    {
                        List<string> c1 = new List<string>();
                        List<object> jet1 = new List<object>();
                        List<object> ist1 = new List<object>();
                        List<string> ic1 = new List<string>();
                        c1.Add("VC_NAME");
                        jet1.Add(Ad_Standort.str_Name);
                        ist1.Add(Ad_Standort.str_Name ?? string.Empty);
                        ic1.Add("VC_NAME");
                        c1.Add("VC_STRASSE");
                        jet1.Add(Ad_Standort.str_Strasse);
                        ist1.Add(Ad_Standort.str_Strasse ?? string.Empty);
                        ic1.Add("VC_STRASSE");
                        c1.Add("VC_ORT");
                        jet1.Add(Ad_Standort.str_Ort);
                        ist1.Add(Ad_Standort.str_Ort ?? string.Empty);
                        ic1.Add("VC_ORT");
                        c1.Add("VC_NAME2");
                        jet1.Add(Ad_Standort.str_Name2);
                        ist1.Add(Ad_Standort.str_Name2 ?? string.Empty);
                        ic1.Add("VC_NAME2");
                        c1.Add("VC_PLZ");
                        jet1.Add(Ad_Standort.str_Plz);
                        ist1.Add(Ad_Standort.str_Plz ?? string.Empty);
                        ic1.Add("VC_PLZ");
                        c1.Add("CH_LAND");
                        jet1.Add(Ad_Standort.str_Land ?? string.Empty);
                        ist1.Add(Ad_Standort.str_Land ?? string.Empty);
                        ic1.Add("CH_LAND");
                        this.lon_Adress_STANDORT_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", c1, ist1, jet1, "ID_ADRESE", ic1.ToArray());
                    }
                    c2.Add("STANDORT_ID");
                    jet2.Add(this.lon_Adress_STANDORT_ID);
                    ist2.Add(this.lon_Adress_STANDORT_ID);
                    if (Comand.getIDbyID("RECH_JJJJ_DATEN", ic2.ToArray(), (long)jet2.ToArray()[0], jet2.ToArray(), "RECH_ID", ic2.ToArray()) < 0)
                    {
                        this.lon_ID_Rech = Comand.InsertDataGetNewId("RECH_JJJJ_DATEN", c2, ist2, jet2, "RECH_ID", ic2.ToArray());
                    }
                    else
                    {
                        Comand.UpdateData("RECH_JJJJ_DATEN", c2.ToArray(), ist2.ToArray(), jet2.ToArray(), "RECH_ID", lon_ID_Rech, "RECH_ID", ic2.ToArray());
                        this.lon_ID_Rech = (long)jet2.ToArray()[0];
                    }

                    bool bw = false;

                    List<string> cl = new List<string>();
                    List<object> jl = new List<object>();
                    List<object> wl = new List<object>();
                    List<string> ic3 = new List<string>();
                    // Each master field enabled in the configuration is turned into an id by
                    // Stammdaten and collected for STAM_JJJJ_DATEN.
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeldKST_DTF))
                    {
                        bw = true;
                        cl.Add("KST_ID");
                        jl.Add(Stammdaten.setWerttoDB("STAM_KST", "VC_NAME", this.m_KST));
                        wl.Add(0L);
                    }
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld2_DTF))
                    {
                        bw = true;
                        cl.Add("STAM_FELD2_ID");
                        jl.Add(Stammdaten.setWerttoDB("STAM_FELD2", "VC_NAME", this.m_feld2));
                        wl.Add(0L);
                    }
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld3_DTF))
                    {
                        bw = true;
                        cl.Add("STAM_FELD3_ID");
                        jl.Add(Stammdaten.setWerttoDB("STAM_FELD3", "VC_NAME", this.m_feld3));
                        wl.Add(0L);
                    }
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld4_DTF))
                    {
                        bw = true;
                        cl.Add("STAM_FELD4_ID");
                        jl.Add(Stammdaten.setWerttoDB("STAM_FELD4", "VC_NAME", this.m_feld4));
                        wl.Add(0L);
                    }
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld5_DTF))
                    {
                        bw = true;
                        cl.Add("STAM_FELD5_ID");
                        jl.Add(Stammdaten.setWerttoDB("STAM_FELD5", "VC_NAME", this.m_feld5));
                        wl.Add(0L);
                    }
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld7_DTF))
                    {
                        bw = true;
                        cl.Add("STAM_FELD7_ID");
                        jl.Add(Stammdaten.setWerttoDB("STAM_FELD7", "VC_NAME", this.m_feld7));
                        wl.Add(0L);
                    }
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld8_DTF))
                    {
                        bw = true;
                        cl.Add("STAM_FELD8_ID");
                        jl.Add(Stammdaten.setWerttoDB("STAM_FELD8", "VC_NAME", this.m_feld8));
                        wl.Add(0L);
                    }
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld9_DTF))
                    {
                        bw = true;
                        cl.Add("STAM_FELD9_ID");
                        jl.Add(Stammdaten.setWerttoDB("STAM_FELD9", "VC_NAME", this.m_feld9));
                        wl.Add(0L);
                    }
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld10_DTF))
                    {
                        bw = true;
                        cl.Add("STAM_FELD10_ID");
                        jl.Add(Stammdaten.setWerttoDB("STAM_FELD10", "VC_NAME", this.m_feld10));
                        wl.Add(0L);
                    }
                    // When any master field is enabled, the STAM_JJJJ_DATEN row for the account's
                    // STAM_JJJJ_ID is inserted or updated. That id is then written into the saved
                    // key row values and the key row is updated. This relies on get_ID_Rech having
                    // run earlier in this call, so the saved lists belong to this document.
                    if (bw)
                    {
                        List<string> c1 = strTempSpalten_letzteRechKennung;
                        List<object> jet1 = objTempWerte_letzteRechKennung;
                        List<object> ist1 = objTempType_letzteRechKennung;

                        cl.Add("STAM_JJJJ_ID");
                        jl.Add(Stammdaten.setzeSTAM_JJJJ_KENNUNG(lon_ID_RFN, m_fkto, lon_ID_BKTO, null, this.sm_RechJahr, this.sm_RechMonat));
                        wl.Add(0L);
                        ic3.Add("STAM_JJJJ_ID");
                        long lonSTAM_JJJJ_ID = -1;
                        lonSTAM_JJJJ_ID = Comand.getIDbyString("STAM_JJJJ_DATEN", cl.ToArray(), jl.ToArray(), "STAM_JJJJ_ID", ic3.ToArray());
                        if (lonSTAM_JJJJ_ID == -1)
                        {
                            jet1[c1.IndexOf("STAM_JJJJ_ID")] = Comand.InsertDataGetNewId("STAM_JJJJ_DATEN", cl.ToArray(), wl.ToArray(), jl.ToArray(), "STAM_JJJJ_ID", ic3.ToArray());
                        }
                        else
                        {
                            Comand.UpdateData("STAM_JJJJ_DATEN", cl.ToArray(), wl.ToArray(), jl.ToArray(), "STAM_JJJJ_ID", lonSTAM_JJJJ_ID, "STAM_JJJJ_ID", ic3.ToArray());
                            jet1[c1.IndexOf("STAM_JJJJ_ID")] = lonSTAM_JJJJ_ID;
                        }
                        Comand.UpdateData("RECH_JJJJ_KENNUNG",
                        c1.ToArray(),
                        ist1.ToArray(),
                        jet1.ToArray(),
                        "ID_RECH", lon_ID_Rech, "ID_RECH", strTempKeySpalten_letzteRechKennung.ToArray());
                    }



                    // Clears the per-document flags, the main number and the location after the
                    // save.
                    this.SVtD_BELEG();
                }
            }
            else
            {
                // From now on B_SPEICHERN, EPOS_SPEICHERN and R_SPEICHERN only count what they
                // skip. KonvertierenErfolgreichFertig logs the counts.
                bool_CountRecordsAfertECO = true;
                lon_TooManyRecordsInBeleg++;
            }
        }
        /// <summary>
        /// Eigenes DatenBlatt für den Beleg
        /// </summary>
        private void SVtD_BELEG()
        {
            be_erstre = false;
            be_schlussre = false;
            be_aenderung = false;
            m_hauptrfn = string.Empty;
            Ad_Standort = null;
        }//SVtD_BELEG

        private void SVtD_BELEG_Summen()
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
        }
        /// <summary>
        /// Schreibt die Belegposition in die Beleg- und die Gesamtdatei.
        /// </summary>
        private void B_SCHREIBEN()
        {
            if (this.bEpSpeichern == true && brechnung)
            {
                if (lon_ID_Rech != lon_ID_LetzteRech || lon_ID_Rech == 0)
                {
                    if (fEDIBelegDatei == null)
                    {
                        // With no open document file and an unchanged account, nothing goes to a
                        // document file. The item still goes to the ALLES file below.
                        if (m_fktoSchreiben.Equals(m_fkto))
                        {
                            //Nichts schreiben!
                        }
                        else
                        {
                            // Names follow BELEG_<booking account>_<invoice
                            // number>_<date>_<account>.txt, with invalid characters replaced.
                            // m_datum.Value throws when no invoice date was read. The name is
                            // listed even when document output is off, but schreibedieEnden only
                            // reopens it when output is on.
                            lsEDIBelege.Add("" + strPfad_EDIS + DateiName("BELEG_" + m_bkto + "_" + m_renu + "_" + m_datum.Value.ToShortDateString() + "_" + m_fkto + ".txt"));
                            if (konvertierungsWeg.bo_DetailrechnungBeleg)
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
                            //Eintrag schon vorhanden kein neuer Anlegen
                            schreibeDenBelegsatz(ref fEDIBelegDatei);
                        }
                        else //Nächste Rechnung soll Def werden.
                        {
                            // The old file gets its closing VAT line before it is flushed and
                            // replaced by the file of the new account.
                            schreibeDenSatz(this.fEDIBelegDatei, false);
                            lsEDIBelege.Add("" + strPfad_EDIS + DateiName("BELEG_" + m_bkto + "_" + m_renu + "_" + m_datum.Value.ToShortDateString() + "_" + m_fkto + ".txt"));
                            if (konvertierungsWeg.bo_DetailrechnungBeleg)
                            {
                                fEDIBelegDatei.Flush();
                                fEDIBelegDatei.Close();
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
                sFKTO = string.Empty;
                sGruppe = string.Empty;
            }
        }//B_SCHREIBEN
        /// <summary>
        /// Replaces every character that Path.GetInvalidFileNameChars reports with an underscore.
        /// Example: "BELEG_1/2" becomes "BELEG_1_2", since '/' is invalid on every platform.
        /// </summary>
        private static string DateiName(string str_Name)
        {
            char[] ungueltig = Path.GetInvalidFileNameChars();
            return new string(str_Name.Select(ch => ungueltig.Contains(ch) ? '_' : ch).ToArray());
        }
        /// <summary>
        /// Writes one document entry. It starts with the optional account, number, cost centre and
        /// ALC lines. Then comes the main line: description in 60 columns, article number in 6 plus
        /// 2 spaces, quantity in 6 (blank when 0), unit in 4, unit price in 18 (blank when 0, four
        /// decimals), total in 18 and the rate. After it come the location, call count, extra text
        /// lines, period and reference.
        /// </summary>
        private void schreibeDenBelegsatz(ref System.IO.StreamWriter sw_FileforBelgsatz)
        {
            if ((konvertierungsWeg.bo_DetailrechnungBeleg || konvertierungsWeg.bo_DetailrechnungAlles) && sw_FileforBelgsatz != null)
            {
                if (sFKTO != null && !this.sFKTO.Equals(string.Empty))
                {
                    sw_FileforBelgsatz.WriteLine(sFKTO);
                }
                if (m_hauptrfn != null && !this.m_hauptrfn.Equals(string.Empty))
                {
                    sw_FileforBelgsatz.WriteLine("Hauptrufnummer     : " + m_hauptrfn);
                }
                if (e_rufnummer != null && !this.e_rufnummer.Equals(string.Empty))
                {
                    sw_FileforBelgsatz.WriteLine("Rufnummer          : " + e_rufnummer);
                }
                if (this.m_KST != null && !this.m_KST.Equals(string.Empty))
                {
                    sw_FileforBelgsatz.Write("Kostenstelle       : " + m_KST + "  ");
                }
                if (m_feld5 != null && !this.m_feld5.Equals(string.Empty))
                {
                    sw_FileforBelgsatz.WriteLine("Kostenstellennutzer: " + m_feld5);
                }
                foreach (string s in ls_ALC)
                {
                    sw_FileforBelgsatz.WriteLine("   " + s);
                }
                sw_FileforBelgsatz.WriteLine("");

                string k = e_fg_nr;
                if (this.sGruppe != null && !this.sGruppe.Equals(string.Empty))
                {
                    sw_FileforBelgsatz.WriteLine("                           " + sGruppe);
                }
                // The description is split by ZeichenkettenBlockbildung with width 60. The first
                // part goes into the column and further parts follow after the line.
                List<string> cut_text = ZeichenkettenBlockbildung(this.ls_ZusatzText[0], 60);
                sw_FileforBelgsatz.Write(VariablerSubString(cut_text[0] + "                                                                    ", 0, 60));
                sw_FileforBelgsatz.Write(VariablerSubString(k + "      ", 0, 6) + "  ");
                k = string.Empty;
                if (this.e_menge == 0)
                {
                    sw_FileforBelgsatz.Write("      ");
                }
                else
                {
                    sw_FileforBelgsatz.Write(leftSubString("          " + e_menge.ToString() + " ", 6));
                }

                sw_FileforBelgsatz.Write(VariablerSubString(e_meinheit + "    ", 0, 4));
                if (this.e_epreis == decimal.Zero)
                {
                    sw_FileforBelgsatz.Write(VariablerSubString("                  ", 0, 18));
                }
                else
                {
                    sw_FileforBelgsatz.Write(VariablerSubString("      " + WaehrungsString(e_epreis.ToString("C4"), 10, " ") + "  ", 0, 18));
                }
                sw_FileforBelgsatz.Write(VariablerSubString("   " + WaehrungsString(e_gpreis.ToString("C2"), 10, " ") + "  ", 0, 18));
                if (deUmsatzsteuersatzD != 0.01M)
                {
                    sw_FileforBelgsatz.WriteLine(VariablerSubString(deUmsatzsteuersatzD.ToString() + " %", 0, 11));
                }
                else
                {
                    sw_FileforBelgsatz.WriteLine("");
                }
                if (cut_text.Count > 1)
                {
                    for (int i = 1; i < cut_text.Count; i++)
                    {
                        sw_FileforBelgsatz.Write(VariablerSubString(cut_text[i] + "                                                                    ", 0, 60));
                    }
                }
                if (this.Ad_Standort != null)
                {
                    sw_FileforBelgsatz.WriteLine("    Standort: " + Ad_Standort.str_Name);
                    sw_FileforBelgsatz.WriteLine("              " + Ad_Standort.str_Strasse);
                    sw_FileforBelgsatz.WriteLine("              " + Ad_Standort.str_Plz + " " + Ad_Standort.str_Ort);
                }
                if (e_verbindung != 0)
                {
                    sw_FileforBelgsatz.WriteLine("              " + VariablerSubString(e_verbindung.ToString(), 0, 10) + " Gespräche");
                }
                // Extra lines equal to the description are skipped. Longer lines are broken at the
                // last space within 60 characters, or hard at 60 when there is none. Example: a
                // 70-character line with its last space at 55 prints 55 characters and then the
                // remaining 14.
                foreach (string s1 in ls_ZusatzText)
                {
                    if (s1.Equals(ls_ZusatzText[0]))
                    {
                        continue;
                    }
                    else
                    {
                        if (s1.Length > 60)
                        {
                            string strs = s1;
                            while (strs.Length > 60)
                            {
                                string strk = strs.Substring(0, 60);
                                int iPosLSP = strk.LastIndexOf(" ");
                                if (iPosLSP < 0) { strs = strs.Insert(60, " "); iPosLSP = 60; }
                                sw_FileforBelgsatz.WriteLine("    " + strs.Substring(0, iPosLSP));
                                strs = strs.Substring(iPosLSP + 1);
                            }
                            sw_FileforBelgsatz.WriteLine("    " + strs);
                        }
                        else
                        {
                            sw_FileforBelgsatz.WriteLine("    " + s1);
                        }
                    }
                }
                // A first bill (be_erstre) labels the start as an addition date, and a final bill
                // (be_schlussre) labels the end as a removal date. Otherwise a plain from and to
                // is printed.
                if (e_vondate.HasValue)
                {
                    if (be_erstre)
                    {
                        sw_FileforBelgsatz.Write("    Zugang am: " + e_vondate.Value.ToShortDateString());
                    }
                    else
                    {
                        sw_FileforBelgsatz.Write("    vom: " + e_vondate.Value.ToShortDateString());
                    }
                }
                if (e_bisdate.HasValue)
                {
                    if (be_schlussre)
                    {
                        sw_FileforBelgsatz.Write("    Wegfall am: " + e_bisdate.Value.ToShortDateString());
                    }
                    else
                    {
                        sw_FileforBelgsatz.Write(" bis: " + e_bisdate.Value.ToShortDateString());
                    }
                }
                if (e_referenz != null && !this.e_referenz.Equals(string.Empty))
                {
                    sw_FileforBelgsatz.WriteLine("    Referenz: " + e_referenz);
                }
                sw_FileforBelgsatz.WriteLine("");
            }
        }//schreibeDenBelegsatz
        /// <summary>
        /// Dokumentenanfang
        /// Rechnung Kopf
        /// </summary>
        /// <param name="sEdiZeile"></param>
        private void H_LIN(List<string> sEdiZeile)
        {
            if (fEDIDeckblattDatei == null && konvertierungsWeg.bo_DetailrechnungDeckblatt)
                fEDIDeckblattDatei = new StreamWriter(strPfad_EDIS + DateiName("DECKBLATT_" + m_bkto + "_" + this.m_renu + "_" + m_datum.Value.ToShortDateString() + ".txt"), false);
            if (fEDIAllesDatei == null && konvertierungsWeg.bo_DetailrechnungAlles)
            {
                if (this.SequenceOfTransfers != null && !this.SequenceOfTransfers.Equals("0"))
                {
                    string k = string.Empty;
                    if (this.FirstAndLastTransfer != null && this.FirstAndLastTransfer.Equals("F"))
                    {
                        fEDIAllesDatei = new StreamWriter(strPfad_EDIS + DateiName("ALLES_" + m_bkto + "_" + this.m_renu + "_" + m_datum.Value.ToShortDateString() + ".txt"));
                    }
                    else
                    {
                        k = "_Teil_";
                        fEDIAllesDatei = new StreamWriter(strPfad_EDIS + DateiName("ALLES_" + m_bkto + "_" + this.m_renu + k + this.SequenceOfTransfers + "_" + m_datum.Value.ToShortDateString() + ".txt"));
                    }
                }
                else
                {
                    fEDIAllesDatei = new StreamWriter(strPfad_EDIS + DateiName("ALLES_" + m_bkto + "_" + this.m_renu + "_" + m_datum.Value.ToShortDateString() + ".txt"));
                }
            }

            //Belegdatei
            if (!(fEDIBelegDatei == null && konvertierungsWeg.bo_DetailrechnungBeleg))
            {
                schreibeDenHeader(fEDIBelegDatei, true);
            }
            // The cover sheet gets the header without the column title line, since it has no item
            // lines.
            schreibeDenHeader(fEDIDeckblattDatei, false);
            schreibeDenHeader(fEDIAllesDatei, true);
        }
        /// <summary>
        /// Writes the file header when any detail output is enabled and a writer is given. Sender
        /// and information office are printed side by side in two 50-character columns with 7
        /// spaces between them, followed by their bank lines and the sender's references. Recipient
        /// and contract partner are printed the same way, with name lines split to width 50 and
        /// padded until the longer list ends.
        /// </summary>
        private void schreibeDenHeader(System.IO.StreamWriter sw_FileforHeader, bool istTitelPositionen)
        {

            if ((konvertierungsWeg.bo_DetailrechnungAlles || konvertierungsWeg.bo_DetailrechnungBeleg || konvertierungsWeg.bo_DetailrechnungDeckblatt) && sw_FileforHeader != null)
            {
                sw_FileforHeader.WriteLine(this.sUNH);
                sw_FileforHeader.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                sw_FileforHeader.WriteLine("Kundennummer:            " + m_kundennr);
                sw_FileforHeader.WriteLine(sM_renu);
                sw_FileforHeader.WriteLine("Buchungskonto:           " + m_bkto);
                sw_FileforHeader.WriteLine(sM_Datum);
                sw_FileforHeader.WriteLine(sM_VonDate);
                sw_FileforHeader.WriteLine(sM_BisDate);
                if (this.sM_Faellig != null && !this.sM_Faellig.Equals(string.Empty))
                {
                    sw_FileforHeader.WriteLine("Zahlungsart:             " + sM_Faellig + sM_ZahlungsArt);
                }
                sw_FileforHeader.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                sw_FileforHeader.WriteLine("Absender:                                                Auskunftsstelle:");
                sw_FileforHeader.WriteLine("");
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.str_Name.Trim() + "                                                  ", 0, 50) + "       " + VariablerSubString(Ad_PK.str_Name.Trim() + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.str_Name2.Trim() + "                                                  ", 0, 50) + "       " + VariablerSubString(Ad_PK.str_Name2.Trim() + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.getStrassenzeile() + "                                                  ", 0, 50) + "       " + VariablerSubString(Ad_PK.getStrassenzeile() + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.getOrtszeile() + "                                                  ", 0, 50) + "       " + VariablerSubString(Ad_PK.getOrtszeile() + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine("");
                //Bankverbindung
                if (ls_Bank_SE != null && (!(ls_Bank_SE.Count < 4)))
                {
                    sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_SE[2].ToString() + "                                                     ", 0, 50) + "       " + VariablerSubString("BICC: " + ls_Bank_SE[3].ToString() + "                                                     ", 0, 50));
                }
                if (ls_Bank_SEBK != null && (!(ls_Bank_SEBK.Count < 4)))
                {
                    sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_SEBK[2].ToString() + "                                                     ", 0, 50) + "       " + VariablerSubString("BICC: " + ls_Bank_SEBK[3].ToString() + "                                                     ", 0, 50));
                }
                if (m_HrffAHO != null && !m_HrffAHO.Equals(string.Empty))
                {
                    sw_FileforHeader.WriteLine("Gerichtsstand,Handelsregistereintrag: " + m_HrffAHO);
                }
                if (m_HrffALV != null && !m_HrffALV.Equals(string.Empty))
                {
                    sw_FileforHeader.WriteLine("Sitz der Gesellschaft: " + m_HrffALV);
                }
                if (m_HrffXA != null && (!m_HrffXA.Equals(string.Empty)) && m_HrffAHL != null && (!m_HrffAHL.Equals(string.Empty)))
                {
                    sw_FileforHeader.WriteLine(VariablerSubString("WEEE-Reg.Nr.: " + m_HrffXA + "                                                     ", 0, 50) + "       " + VariablerSubString("Gläubiger-ID: " + m_HrffAHL + "                                                  ", 0, 50));

                }
                else if (m_HrffXA != null && !m_HrffXA.Equals(string.Empty))
                {
                    sw_FileforHeader.WriteLine("WEEE-Reg.Nr.: " + m_HrffXA);
                }
                else if (m_HrffAHL != null && !m_HrffAHL.Equals(string.Empty))
                {
                    sw_FileforHeader.WriteLine("Gläubiger-ID: " + m_HrffAHL);
                }
                sw_FileforHeader.WriteLine(VariablerSubString("Steuernummer: " + m_HrffFC + "                                                     ", 0, 50) + "       " + VariablerSubString("Umsatzsteuer ID: " + m_HrffVA + "                                                     ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString("Telefon: " + sTelefon + "                                                     ", 0, 50) + "       " + VariablerSubString("Fax.: " + sFax + "                                                     ", 0, 50));
                if (!string.IsNullOrEmpty(sInternet))
                {
                    sw_FileforHeader.WriteLine("Internet: " + sInternet);
                }
                if (sMail != null && !this.sMail.Equals(string.Empty))
                {
                    sw_FileforHeader.WriteLine("E-Mail: " + sMail);
                }
                sw_FileforHeader.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                sw_FileforHeader.WriteLine("Empfänger:                                               Vertragspartner:");
                List<string> ls_Adress_SE1 = ZeichenkettenBlockbildung(Ad_IV.str_Name, 50);
                List<string> ls_Adress_BY2 = ZeichenkettenBlockbildung(Ad_BY.str_Name, 50);
                int i = ls_Adress_SE1.Count;
                if (ls_Adress_SE1.Count < ls_Adress_BY2.Count)
                {
                    i = ls_Adress_BY2.Count;
                }
                for (int y = 0; y < i; y++)
                {
                    if (ls_Adress_SE1.Count > y)
                    {
                        if (ls_Adress_BY2.Count > y)
                        {
                            sw_FileforHeader.WriteLine(VariablerSubString(ls_Adress_SE1[y] + "                                                  ", 0, 50) + "       " + VariablerSubString(ls_Adress_BY2[y] + "                                                  ", 0, 50));
                        }
                        else
                        {
                            sw_FileforHeader.WriteLine(VariablerSubString(ls_Adress_SE1[y] + "                                                  ", 0, 50) + "       " + VariablerSubString("                                                  ", 0, 50));
                        }
                    }
                    else
                    {
                        if (ls_Adress_BY2.Count > y)
                        {
                            sw_FileforHeader.WriteLine(VariablerSubString("                                                  ", 0, 50) + "       " + VariablerSubString(ls_Adress_BY2[y] + "                                                  ", 0, 50));
                        }
                    }
                }
                List<string> ls_Adress_SE2 = ZeichenkettenBlockbildung(Ad_IV.str_Name2, 50);
                List<string> ls_Adress_BY3 = ZeichenkettenBlockbildung(Ad_BY.str_Name2, 50);
                int i2 = ls_Adress_SE2.Count;
                if (ls_Adress_SE2.Count < ls_Adress_BY3.Count)
                {
                    i2 = ls_Adress_BY3.Count;
                }
                for (int y = 0; y < i2; y++)
                {
                    if (ls_Adress_SE2.Count > y)
                    {
                        if (ls_Adress_BY3.Count > y)
                        {
                            sw_FileforHeader.WriteLine(VariablerSubString(ls_Adress_SE2[y] + "                                                  ", 0, 50) + "       " + VariablerSubString(ls_Adress_BY3[y] + "                                                  ", 0, 50));
                        }
                        else
                        {
                            sw_FileforHeader.WriteLine(VariablerSubString(ls_Adress_SE2[y] + "                                                  ", 0, 50) + "       " + VariablerSubString("                                                  ", 0, 50));
                        }
                    }
                    else
                    {
                        if (ls_Adress_BY3.Count > y)
                        {
                            sw_FileforHeader.WriteLine(VariablerSubString("                                                  ", 0, 50) + "       " + VariablerSubString(ls_Adress_BY3[y] + "                                                  ", 0, 50));
                        }
                    }
                }
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getStrassenzeile() + "                                                  ", 0, 50) + "       " + VariablerSubString(Ad_BY.getStrassenzeile() + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getOrtszeile() + "                                                  ", 0, 50) + "       " + VariablerSubString(Ad_BY.getOrtszeile() + "                                                  ", 0, 50));
                sw_FileforHeader.WriteLine("");
                //Bankverbindung
                if (ls_Bank_IV != null && (!(ls_Bank_IV.Count < 4)))
                {
                    sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_IV[2].ToString() + "                                                     ", 0, 50) + "       " + VariablerSubString("BICC: " + ls_Bank_IV[3].ToString() + "                                                     ", 0, 50));
                }
                if (ls_Bank_IVBK != null && (!(ls_Bank_IVBK.Count < 4)))
                {
                    sw_FileforHeader.WriteLine(VariablerSubString("IBAN: " + ls_Bank_IVBK[2].ToString() + "                                                     ", 0, 50) + "       " + VariablerSubString("BICC: " + ls_Bank_IVBK[3].ToString() + "                                                     ", 0, 50));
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
                    sw_FileforHeader.WriteLine("Beschreibung                                                ArtNr   Menge         E-Preis          Summe       Ust.");
                }
            }
        }//Header
        /// <summary>
        /// Currency is component 1 of element 1.
        /// </summary>
        private void H_CUX(List<string> sEdiZeile)
        {
            List<string> ei = explode(cES, sEdiZeile[1], cRI);
            m_waehrung = ei[1];
        }
        /// <summary>
        /// Only tax qualifier "9" with VAT sets the header rate, and it also becomes the rate of
        /// the next item.
        /// </summary>
        private void H_TAX(List<string> sEdiZeile)
        {
            if (sEdiZeile[1].Equals("9"))
            {
                if (sEdiZeile[2].Equals("VAT"))
                {
                    List<string> ei = explode(cES, sEdiZeile[5], true, cRI);
                    deUmsatzsteuersatzH = StringToDecimal(ei[3]);
                    deUmsatzsteuersatzD = StringToDecimal(ei[3]);
                }
            }
        }
        /// <summary>
        /// Component 1 is the channel qualifier and component 0 the address. Unknown qualifiers are
        /// ignored.
        /// </summary>
        private void H_COM(List<string> sEdiZeile)
        {
            List<string> ei = explode(cES, sEdiZeile[1], cRI);
            switch (ei[1])
            {
                case "TE":
                    sTelefon = ei[0];
                    break;
                case "FX":
                    sFax = ei[0];
                    break;
                case "EM":
                    sMail = ei[0];
                    break;
                case "AH":
                    sInternet = ei[0];
                    break;
            }
        }//H_COM
        /// <summary>
        /// Stores FII segments by party. IV also fills m_feld3 and m_feld4 from elements 2 and 3
        /// when there are at least four elements.
        /// </summary>
        private void H_FII(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case "SE":
                    ls_Bank_SE = sEdiZeile;
                    break;
                case "BK":
                    // A BK segment goes to the sender when the sender list holds data or when no
                    // SE and no earlier BK were seen. Otherwise it counts as the recipient's bank
                    // and also fills m_feld3 and m_feld4. After LeereSpeicher the sender list is
                    // empty but not null, so in later messages a BK without a preceding SE goes to
                    // the recipient.
                    if ((ls_Bank_SE != null) || ((ls_Bank_SEBK != null) && (ls_Bank_SEBK.Count != 0)))
                    {
                        if (ls_Bank_SE != null && ls_Bank_SE.Count != 0)
                        {
                            this.ls_Bank_SEBK = sEdiZeile;
                        }
                        else
                        {
                            ls_Bank_IVBK = sEdiZeile;
                            if (!(sEdiZeile.Count < 4))
                            {
                                m_feld3 = sEdiZeile[2].ToString();
                                m_feld4 = sEdiZeile[3].ToString();
                            }
                        }
                    }
                    else
                    {
                        this.ls_Bank_SEBK = sEdiZeile;
                    }
                    break;
                case "IV":
                    ls_Bank_IV = sEdiZeile;
                    if (!(sEdiZeile.Count < 4))
                    {
                        m_feld3 = sEdiZeile[2].ToString();
                        m_feld4 = sEdiZeile[3].ToString();
                    }
                    break;
            }
        }
        /// <summary>
        /// Name and Address
        /// </summary>
        /// <param name="sEdiZeile"></param>
        private void H_NAD(List<string> sEdiZeile)
        {
            List<string> ei = new List<string>();
            List<object> jetWert = new List<object>();
            List<object> wertIst = new List<object>();
            List<string> strKeys = new List<string>();
            List<string> sZe = new List<string>();
            Adresse d = new Adresse();
            if (!(sEdiZeile.Count < 3))
            {
                // For PK and BY the components start at element 2, and for other parties at
                // element 3. All components are put into one flat list, and sZe is then emptied
                // and reused as the key column list.
                int start = 3;
                if (sEdiZeile[1].Equals("PK") || sEdiZeile[1].Equals("BY"))
                {
                    start = 2;
                }
                for (int i = start; i < sEdiZeile.Count; i++)
                {
                    sZe = explode(cES, sEdiZeile[i], true, cRI);
                    ei.AddRange(sZe);
                    sZe.Clear();
                }
            }
            // The layout needs at least two parts; a segment with fewer stores no address.
            if (ei.Count < 2)
            {
                return;
            }
            bool bLand = false;
            if (ei[ei.Count - 1].Length.Equals(2))
            {
                d.str_Land = ei[ei.Count - 1];
                bLand = true;
            }
            else if (!(ei[ei.Count - 1].Length < 5))
            {
                d.str_Ort = ei[ei.Count - 1];
                d.str_Strasse = ei[ei.Count - 2];
            }
            long PLZstr = 0;
            bool bPLZ = long.TryParse(ei[ei.Count - 2], out PLZstr);
            if (bPLZ)
            {
                d.str_Plz = ei[ei.Count - 2];
                strKeys.Add("VC_PLZ");
                jetWert.Add(d.str_Plz);
                wertIst.Add(d.str_Plz ?? string.Empty);
                sZe.Add("VC_PLZ");
            }
            else
            {
                bool bRes = false;
                if (!(ei.Count == 2))
                {
                    try
                    {
                        bRes = long.TryParse(ei[ei.Count - 1].Substring(0, ei[ei.Count - 1].IndexOf(" ")), out PLZstr);
                    }
                    catch
                    {
                        bRes = false;
                    }
                }
                if (bRes)
                {
                    strKeys.Add("VC_PLZ");
                    jetWert.Add(d.str_Plz);
                    wertIst.Add(d.str_Plz ?? string.Empty);
                    sZe.Add("VC_PLZ");
                }
                else
                {
                    strKeys.Add("VC_PLZ");
                    jetWert.Add(d.str_Plz);
                    wertIst.Add(d.str_Plz ?? string.Empty);
                    sZe.Add("VC_PLZ");
                }
            }
            // With exactly two components the name is the second one.
            if (ei.Count == 2)
            {
                d.str_Name = ei[1];
                strKeys.Add("VC_NAME");
                jetWert.Add(d.str_Name);
                wertIst.Add(d.str_Name ?? string.Empty);
                sZe.Add("VC_NAME");
            }
            else
            {
                d.str_Name = ei[0];
                strKeys.Add("VC_NAME");
                jetWert.Add(d.str_Name);
                wertIst.Add(d.str_Name ?? string.Empty);
                sZe.Add("VC_NAME");
            }
            // With more than four components and a country, the town is the third-to-last
            // component. A fourth-to-last component starting with POSTFACH is stored as the street
            // line, and otherwise the fifth- and fourth-to-last components form the street. The
            // components between the name and those parts form name2.
            if (ei.Count > 4 & bLand)
            {
                d.str_Ort = ei[ei.Count - 3];
                strKeys.Add("VC_ORT");
                jetWert.Add(d.str_Ort);
                wertIst.Add(d.str_Ort ?? string.Empty);
                sZe.Add("VC_ORT");
                if (ei[ei.Count - 4].StartsWith("POSTFACH"))
                {
                    d.str_Postfach = ei[ei.Count - 4];
                    strKeys.Add("VC_STRASSE");
                    jetWert.Add(d.str_Postfach);
                    wertIst.Add(d.str_Postfach ?? string.Empty);
                    sZe.Add("VC_STRASSE");
                    for (int i = 1; i < (ei.Count - 4); i++)
                    {
                        d.str_Name2 = d.str_Name2 + ei[i] + " ";
                    }
                    strKeys.Add("VC_NAME2");
                    jetWert.Add(d.str_Name2);
                    wertIst.Add(d.str_Name2 ?? string.Empty);
                    sZe.Add("VC_NAME2");
                }
                else
                {
                    d.str_Strasse = ei[ei.Count - 5] + " " + ei[ei.Count - 4];
                    strKeys.Add("VC_STRASSE");
                    jetWert.Add(d.str_Strasse);
                    wertIst.Add(d.str_Strasse ?? string.Empty);
                    sZe.Add("VC_STRASSE");
                    for (int i = 1; i < (ei.Count - 5); i++)
                    {
                        d.str_Name2 = d.str_Name2 + " " + ei[i];
                    }
                    strKeys.Add("VC_NAME2");
                    jetWert.Add(d.str_Name2);
                    wertIst.Add(d.str_Name2 ?? string.Empty);
                    sZe.Add("VC_NAME2");
                }
            }
            else
            {
                // Without that layout, the components between the name and the last two form
                // name2. Component 1 becomes m_feld2, and a component 2 starting with KST or
                // KOSTENSTELLE gives the cost centre from its first space on, or the whole text
                // when it has no space.
                for (int i = 1; i < ei.Count - 2; i++)
                {
                    d.str_Name2 = d.str_Name2 + ei[i] + " ";
                }
                strKeys.Add("VC_NAME2");
                jetWert.Add(d.str_Name2);
                wertIst.Add(d.str_Name2 ?? string.Empty);
                sZe.Add("VC_NAME2");
                m_feld2 = ei[1];
                if (ei.Count >= 3)
                {
                    if (ei[2].StartsWith("KST") || ei[2].StartsWith("KOSTENSTELLE"))
                    {
                        try
                        {
                            m_KST = ei[2].Substring(ei[2].IndexOf(" "));
                        }
                        catch (Exception)
                        {
                            m_KST = ei[2];
                        }

                    }
                }
            }
            strKeys.Add("CH_LAND");
            jetWert.Add(d.str_Land);
            wertIst.Add(d.str_Land ?? string.Empty);
            sZe.Add("CH_LAND");
            switch (sEdiZeile[1])
            {
                case "SE":
                    ls_Adress_SE = sEdiZeile;
                    Ad_SE = d;
                    lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", strKeys, wertIst, jetWert, "ID_ADRESE", sZe.ToArray());
                    break;
                case "II":
                    if (sVersion.Equals("95A"))
                    {
                        ls_Adress_SE = sEdiZeile;
                        Ad_SE = d;
                        lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", strKeys, wertIst, jetWert, "ID_ADRESE", sZe.ToArray());
                    }
                    break;
                case "BY":
                    ls_Adress_BY = sEdiZeile;
                    Ad_BY = d;
                    lon_Adress_BY_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", strKeys, wertIst, jetWert, "ID_ADRESE", sZe.ToArray());
                    // With exactly four elements the contract partner number is the last
                    // component; with seven or more it is element 6.
                    if (sEdiZeile.Count.Equals(4))
                    {
                        m_feld7 = ei[ei.Count - 1];
                    }
                    else if (!(sEdiZeile.Count < 7))
                    {
                        m_feld7 = sEdiZeile[6];
                    }
                    m_feld8 = sEdiZeile[2];
                    break;
                case "IV":
                    ls_Adress_IV = sEdiZeile;
                    Ad_IV = d;
                    lon_Adress_IV_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", strKeys, wertIst, jetWert, "ID_ADRESE", sZe.ToArray());
                    // For the recipient, element 2 is both the customer number and m_feld10.
                    m_kundennr = sEdiZeile[2];
                    if (sEdiZeile.Count.Equals(4))
                    {
                        m_feld9 = ei[ei.Count - 1];
                    }
                    else if (!(sEdiZeile.Count < 7))
                    {
                        m_feld9 = sEdiZeile[6];
                    }
                    m_feld10 = sEdiZeile[2];
                    break;
                case "PK":
                    ls_Adress_PK = sEdiZeile;
                    Ad_PK = d;
                    lon_Adress_PK_ID = Comand.UpdateDataGetId("DATEN_ADRESSE", strKeys, wertIst, jetWert, "ID_ADRESE", sZe.ToArray());
                    break;
            }
            // ABBV messages, and bELSY messages whose booking account is all zeros, use the
            // customer number as booking account when one is known.
            if (bABBV | (bELSY & m_bkto.Equals("0000000000")))
            {
                if (!m_kundennr.Equals(string.Empty))
                    m_bkto = m_kundennr;
            }
            // For bELSY the configuration picks the booking account: the ADE reference, the
            // customer number (m_feld10) or the contract partner number (m_feld8). When a number
            // replaces the ADE value, a note naming both is added to the item texts.
            if (bELSY)
            {
                if (!m_bkto.Equals(string.Empty) && ((enum_Konverter_BKTO)GL_Config.getVCWert(enum_GLConfig.iBKTO_DTF)).Equals(enum_Konverter_BKTO.Kundenreferenznummer))
                {
                    m_bkto = m_HrffADE_BKTO;
                }
                else if (!m_feld10.Equals(string.Empty) && (((enum_Konverter_BKTO)GL_Config.getVCWert(enum_GLConfig.iBKTO_DTF)).Equals(enum_Konverter_BKTO.Kundennummer)))
                {
                    this.ls_ZusatzText.AddWithCheck("Kundennummer:" + m_feld10 + " ersetzt ADE:" + m_HrffADE_BKTO);
                    m_bkto = m_feld10;
                }
                else if (!m_feld8.Equals(string.Empty) && (((enum_Konverter_BKTO)GL_Config.getVCWert(enum_GLConfig.iBKTO_DTF)).Equals(enum_Konverter_BKTO.Vertragspartnernummer)))
                {
                    this.ls_ZusatzText.AddWithCheck("SAP-Vertragspartnernummer:" + m_feld8 + " ersetzt ADE:" + m_HrffADE_BKTO);
                    m_bkto = m_feld8;
                }

            }
        }//H_NAD
        /// <summary>
        /// Message Header
        /// </summary>
        /// <param name="sEdiZeile"></param>
        private void H_RFF(List<string> sEdiZeile)
        {
            if (!(sEdiZeile.Count < 2))
            {
                List<string> ei = explode(cES, sEdiZeile[1], cRI);
                if (!(ei.Count < 2))
                {
                    switch (ei[0])
                    {
                        case "ADE":/*GPM Telekom Festnetz: Verweis aus ADE ersetzen durch Kundennummer (OBK)*/
                            m_HrffADE_BKTO = ei[1];
                            m_bkto = ei[1];
                            m_fkto = m_bkto + " B";
                            break;
                        case "FC":
                            m_HrffFC = ei[1];
                            break;
                        case "VA":
                            m_HrffVA = ei[1];
                            break;
                        case "AHO":
                            m_HrffAHO = ei[1];
                            break;
                        case "ALV":
                            m_HrffALV = ei[1];
                            break;
                        case "XA":
                            m_HrffXA = ei[1];
                            break;
                        case "AHL":
                            m_HrffAHL = ei[1];
                            break;
                        case "AHM":
                            m_HrffAHM = ei[1];
                            break;
                        case "IT":/*werbePartnernummer (Entwicklung in Konkretisierungsphase)*/
                            m_kundennr = ei[1];
                            break;
                        case "IV":
                            m_renu = ei[1];
                            rff_RENU = ei[1];
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Prüft auf Nachricht die geschrieben werden soll.
        /// Falls eine vorhanden ist, wird die FTXText geschrieben.
        /// </summary>
        /// <param name="sEdiZeile"></param>
        private void H_FTX(List<string> sEdiZeile)
        {
            if (sEdiZeile[1].Equals("INV"))//GPM Telekom Festnetz: INV oder ACB hat FTX einen anderen Wert 
            {
                if (sEdiZeile.Count > 4)
                {
                    List<string> ei = explode(cES, sEdiZeile[4], true, cRI);
                    foreach (String s in ei)
                    {
                        string help = s.Replace(cRI, string.Empty);
                        while (help.Length > 110)
                        {
                            string strHelp = help.Substring(0, 110);
                            int strLeft = strHelp.LastIndexOf(" ");
                            if (strLeft < 0) { help = help.Insert(110, " "); strLeft = 110; }
                            sH_FTX = sH_FTX + help.Substring(0, strLeft);
                            sH_FTX = sH_FTX + Environment.NewLine;
                            help = help.Substring(strLeft + 1);
                        }
                        sH_FTX = sH_FTX + help;
                        sH_FTX = sH_FTX + Environment.NewLine;
                    }
                    sH_FTX = sH_FTX + Environment.NewLine;
                }
            }
            else if (sEdiZeile[1].Equals("ACB"))//GPM Telekom Festnetz: INV oder ACB hat FTX einen anderen Wert 
            {
                sH_FTX_ACB = ZeichenkettenBlockbildung(sEdiZeile[5], 100, true);
            }
            else if (sEdiZeile[1].Equals("SUR"))//GPM Telekom Festnetz: INF oder ACB hat FTX einen anderen Wert 
            {
                List<string> ei = explode(cES, sEdiZeile[4], true, cRI);
                foreach (String s in ei)
                {
                    string help = s.Replace(cRI, string.Empty);
                    while (help.Length > 110)
                    {
                        string strHelp = help.Substring(0, 110);
                        int strLeft = strHelp.LastIndexOf(" ");
                        if (strLeft < 0) { help = help.Insert(110, " "); strLeft = 110; }
                        sH_FTX_SUR = sH_FTX_SUR + help.Substring(0, strLeft);
                        sH_FTX_SUR = sH_FTX_SUR + Environment.NewLine;
                        help = help.Substring(strLeft + 1);
                    }
                    sH_FTX_SUR = sH_FTX_SUR + help;
                    sH_FTX_SUR = sH_FTX_SUR + Environment.NewLine;
                }
                sH_FTX_SUR = sH_FTX_SUR + Environment.NewLine;
            }
            else if (sEdiZeile[1].Equals("TXD"))//GPM Telekom Festnetz: INF oder ACB hat FTX einen anderen Wert 
            {
                sH_FTX_TXD = ZeichenkettenBlockbildung(sEdiZeile[4], 100, true);
            }
        }
        /// <summary>
        /// Payment instrucions
        /// </summary>
        /// <param name="sEdiZeile"></param>
        private void H_PAI(List<string> sEdiZeile)
        {
            List<string> ei = explode(cES, sEdiZeile[1], true, cRI);
            m_zahlart = ei[2];
            switch (ei[2])
            {
                case "1":
                    if (this.sVersion.Equals("95A"))
                    {
                        this.sM_ZahlungsArt = "  direkte Zahlung";
                    }
                    break;
                case "3":
                    this.sM_ZahlungsArt = "  Zahlung per Lastschrift";
                    break;
                case "20":
                    this.sM_ZahlungsArt = "  Zusendung eines Schecks";
                    break;
                case "30":
                    if (sVersion.Equals("95A"))
                    {
                        this.sM_ZahlungsArt = "  Zahlung per Überweisung";
                    }
                    else
                        if (this.sVersion.Equals("99B"))
                    {
                        this.sM_ZahlungsArt = "  Überweisung auf Ihr Konto";
                    }
                    if (this.m_rfn.Equals("EMM"))
                    {
                        this.m_zahlart = "31";
                    }
                    break;
                case "31":
                    if (sVersion.Equals("95A"))
                    {
                        this.sM_ZahlungsArt = "  Zahlung per Lastschrift";
                    }
                    else
                        if (this.sVersion.Equals("99B"))
                    {
                        this.sM_ZahlungsArt = "  Zahlung per Überweisung";
                    }
                    if (this.m_rfn.Equals("EMM"))
                    {
                        this.m_zahlart = "3";
                    }
                    break;
                case "77":
                    this.sM_ZahlungsArt = "  Zahlung per Kreditkarte";
                    break;
                case "97":
                    this.sM_ZahlungsArt = "  Verrechnung mit der nächsten Rechnung";
                    break;
            }
        }
        /// <summary>
        /// Datum und Zeit
        /// </summary>
        /// <param name="sEdiZeile"></param>
        private void H_DTM(List<string> sEdiZeile)
        {
            List<string> ei = explode(cES, sEdiZeile[1], cRI);
            DateTime jetDT;
            if (ei[2].Equals("102"))
            {
                int i_Jahr = 2000;
                try
                {
                    i_Jahr = int.Parse(ei[1].Substring(0, 4));
                }
                catch
                {
                    i_Jahr = 1990;
                }
                int i_Monat = 1;
                try
                {
                    i_Monat = int.Parse(ei[1].Substring(4, 2));
                }
                catch
                {
                    i_Monat = 1;
                }
                int i_Tag = 1;
                try
                {
                    i_Tag = int.Parse(ei[1].Substring(6, 2));
                }
                catch
                {
                    i_Tag = 1;
                }
                jetDT = new DateTime(i_Jahr, i_Monat, i_Tag);
            }
            else
            {
                jetDT = new DateTime(1900, 1, 1);
                sError = sError + "Unbekanntes DatumFormat.";
            }
            switch (ei[0])
            {
                case "3"://Rechnungsdatum
                    this.m_datum = jetDT;
                    sM_Datum = "Rechnungsdatum:          " + jetDT.ToShortDateString();
                    // With the configuration flag on (bRzD_SYS for bELSY, bRzD otherwise), the
                    // invoice date gives the billing year and month. With it off, the period start
                    // does. Example: "202403..." gives year "2024" and month "03".
                    if (bELSY)
                    {
                        if ((bool)GL_Config.getVCWert(enum_GLConfig.bRzD_SYS))
                        {
                            this.sm_RechJahr = ei[1].Substring(0, 4);
                            this.sm_RechMonat = ei[1].Substring(4, 2);
                        }
                    }
                    else
                    {
                        if ((bool)GL_Config.getVCWert(enum_GLConfig.bRzD))
                        {
                            this.sm_RechJahr = ei[1].Substring(0, 4);
                            this.sm_RechMonat = ei[1].Substring(4, 2);
                        }
                    }
                    break;
                case "167"://Abrechnungszeitraum
                    this.m_vondate = jetDT;
                    if (bELSY)
                    {
                        if (!(bool)GL_Config.getVCWert(enum_GLConfig.bRzD_SYS))
                        {
                            this.sm_RechJahr = ei[1].Substring(0, 4);
                            this.sm_RechMonat = ei[1].Substring(4, 2);
                        }
                    }
                    else
                    {
                        if (!(bool)GL_Config.getVCWert(enum_GLConfig.bRzD))
                        {
                            this.sm_RechJahr = ei[1].Substring(0, 4);
                            this.sm_RechMonat = ei[1].Substring(4, 2);
                        }
                    }
                    this.sM_VonDate = "Abrechnungszeitraum von: " + jetDT.ToShortDateString();
                    break;
                case "168": //Abrechnungszeitraum (bis)
                    this.m_bisdate = jetDT;
                    sM_BisDate = "Rechnungsdatum bis:      " + jetDT.ToShortDateString();
                    break;
                case "194":
                    this.m_datum = jetDT;
                    bm_erstre = true;
                    sM_Datum = "Rechnungsdatum:          " + jetDT.ToShortDateString() + "      Erstrechnung!";
                    break;
                case "206":
                    this.m_datum = jetDT;
                    bm_schlussre = true;
                    sM_Datum = "Rechnungsdatum:          " + jetDT.ToShortDateString();
                    break;
                case "13":
                    this.m_faellig = jetDT;
                    sM_Faellig = jetDT.ToShortDateString();
                    break;
                case "263"://Abrechnungszeitraum [Jahr/Monat (615)]
                    this.m_vondate = jetDT;
                    if (bELSY)
                    {
                        if (!(bool)GL_Config.getVCWert(enum_GLConfig.bRzD_SYS))
                        {
                            this.sm_RechJahr = ei[1].Substring(0, 4);
                            this.sm_RechMonat = ei[1].Substring(4, 2);
                        }
                    }
                    else
                    {
                        if (!(bool)GL_Config.getVCWert(enum_GLConfig.bRzD))
                        {
                            this.sm_RechJahr = ei[1].Substring(0, 4);
                            this.sm_RechMonat = ei[1].Substring(4, 2);
                        }
                    }
                    // For format 615 only the first six characters, year and month, are shown.
                    this.sM_VonDate = "Abrechnungszeitraum:     " + ei[1].Substring(0, 6);
                    break;
            }
        }
        /// <summary>
        /// Begin eines Beleges.
        /// Idealer Ort für ein INSERT
        /// </summary>
        /// <param name="sEdiZeile"></param>
        private void H_BGM(List<string> sEdiZeile)
        {
            sM_renu = "Rechnungsnummer:         ";
            m_renu_bgm = sEdiZeile[2].Substring(sEdiZeile[2].LastIndexOf("/") + 1);
            this.m_renu = m_renu_bgm;
            sM_renu = sM_renu + m_renu;
            h_bgm = sEdiZeile[1];
            brechnung = true;
            switch (sEdiZeile[1])
            {
                case "380":
                    m_rfn = h_rfn;
                    if (h_rfn.Equals("EMM"))
                    {
                        m_bkto = m_renu;
                    }
                    sM_renu = sM_renu + "      ";
                    break;
                case "381":
                    m_rfn = h_rfn;
                    if (h_rfn.Equals("EMM"))
                    {
                        m_bkto = m_renu;
                    }
                    sM_renu = sM_renu + "      <<SOFORTGUTSCHRIFT>>";
                    bsofortgut = true;
                    // A credit note negates all following amounts of this message.
                    this.vorzeichen = -1;
                    ls_ZusatzText.AddWithCheck("SOFORTGUTSCHRIFT");
                    break;
                case "326":
                    sM_renu = sM_renu + "      <<Sammelrechnung, Infobeleg>>";
                    ls_ZusatzText.AddWithCheck("Sammelrechnung, Infobeleg");
                    break;
                case "383":
                    m_rfn = "383";
                    sM_renu = sM_renu + "      <<Sammelrechnungsübersicht>>";
                    ls_ZusatzText.AddWithCheck("Sammelrechnungsübersicht");
                    break;
                case "385":
                    m_rfn = "386";
                    sM_renu = sM_renu + "      <<Sammelrechnung>>";
                    ls_ZusatzText.AddWithCheck("Sammelrechnung");
                    break;
                case "84":
                    m_rfn = h_rfn;
                    sM_renu = sM_renu + "      <<Separate Pre-Notification>>";
                    ls_ZusatzText.AddWithCheck("Separate Pre-Notification");
                    break;
                case "130":
                    // The file is marked for renaming to the original name with ".V" and the last
                    // two characters of its extension, for example "X.R01" to "X.V01". It is then
                    // removed from the file list and reading stops.
                    this.oLogDatei.Log("Datei ist eine EinzelVerindungsDatei(EVN) Sie wurde nach:" + sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".V" + sDatei_Orginal.Substring(sDatei_Orginal.Length - 2) + "Umbenannt.");
                    sDatei_Fertig_XYZFehler = sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".V" + sDatei_Orginal.Substring(sDatei_Orginal.Length - 2);
                    DeleteCurrentFileFromTheFileList();
                    bStoppen = true;
                    break;
                default:
                    sM_renu = sM_renu + "      ";
                    // Unknown codes still produce text files, but brechnung=false prevents every
                    // database save of this message.
                    brechnung = false;
                    break;
            }
            // In every version except 99B the booking account is set to the invoice number,
            // overriding an earlier RFF ADE.
            if (!this.sVersion.Equals("99B"))
            {
                m_bkto = m_renu;
            }
            switch (sEdiZeile[3])
            {
                case "9"://Original
                    break;
                // A duplicate is read only when the duplicate option for its kind (bELSY or not)
                // is on. Otherwise reading stops, but the duplicate note is still added to the
                // header line.
                case "7"://Duplikat
                    if ((bELSY && (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_SYS_Einlesen)) || (!bELSY && (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_DTF_Einlesen)))
                    {
                        oLogDatei.Log("Duplikat wird Eingelesen.");
                        Console.WriteLine("Duplikat wird Eingelesen.");
                    }
                    else
                    {
                        oLogDatei.Log("Duplikat");
                        Console.WriteLine("Duplikat");
                        this.bStoppen = true;
                    }
                    sM_renu = sM_renu + "      <<RECHNUNGSDUBLIKAT>>";
                    break;
                default://Extras
                    this.sError = this.sError + "  Ursache:  Unerwarteter MessageFunctionCode" + Environment.NewLine;
                    this.sError = this.sError + "  Vorgehen: Bitte setzen Sie sich mit der Firma Brivevik in Verbindung und senden Sie uns die genannte EDIFACT Datei zu." + Environment.NewLine;
                    break;
            }
        }
        /// <summary>
        /// Message Header
        /// </summary>
        /// <param name="sEdiZeile"></param>
        private void H_UNH(List<string> sEdiZeile)
        {
            // Each message starts without an invoice id, so its items get their own invoice row.
            lon_ID_Rech = 0;
            string syntaxIdex = sEdiZeile[1].Substring(0, 4);
            switch (syntaxIdex)
            {
                case "ELFE"://0000001         UNH:INVOIC:D:94B:UN:TIX401
                    break;
                case "ABBV"://Connect Rechnung ist ab 1.7.2020 im ABBV-Format
                    bABBV = true;
                    break;
                case "TTDN"://Individuelle Buchungen Mittelstand
                case "TNSY":
                case "TDN0":
                    bTTDN = true;
                    break;
                case "TVPN":
                case "ELSY":
                    bELSY = true;
                    break;
                case "MWDD":
                    break;
                case "TSBS"://System Business
                    h_rfn = "TSB";
                    break;
                case "ELEG"://Elektronische Endgeräterechnung für Mobilfunk
                    h_rfn = "ELEG";
                    this.bStoppen = true;
                    oLogDatei.Log("Datei ist eine Elektronische Endgeräterechnung für Mobilfunk (ELEG) Sie wurde nach:" + sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".ELEGUmbenannt.");
                    sDatei_Fertig_XYZFehler = sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".ELEG";
                    DeleteCurrentFileFromTheFileList();
                    break;
                default:
                    this.sError = sError + " Fehler! Unbekannte Kennung " + syntaxIdex + " im UNH-Segment (Message Header)." + Environment.NewLine;
                    break;
            }
            // Element 2 must have at least twelve characters, or Substring throws.
            if (sEdiZeile[2].Substring(0, 12).Equals("INVOIC:D:99B"))
            {
                this.sVersion = "99B";
            }
            else
            {
                if (sEdiZeile[2].Substring(0, 12).Equals("INVOIC:D:95A"))
                {
                    this.sVersion = "95A";
                }
                else
                {
                    this.sError = sError + " Fehler! Unbekanntes Invoic " + syntaxIdex + " im UNH-Segment (Message Header)." + Environment.NewLine;
                    this.sVersion = string.Empty;
                }
            }

            if (!(sEdiZeile.Count < 4))
            {
                unh_RENU = sEdiZeile[3];
            }
            if (!(sEdiZeile.Count < 5))
            {
                if (!sEdiZeile[4].Equals(string.Empty))
                {
                    List<string> ei_temp1 = explode(cES, sEdiZeile[4], true, cRI);
                    SequenceOfTransfers = ei_temp1[0];
                    if (!(ei_temp1.Count < 2))
                    {
                        FirstAndLastTransfer = ei_temp1[1];
                    }
                }
                // Without element 4, vorVerarbeitung's "0" stays and is reported as sequence 0.
                if (this.SequenceOfTransfers != null)
                {
                    this.UpdateCurrentFileFromTheFileList(long.Parse(this.SequenceOfTransfers), this.FirstAndLastTransfer);
                }
                oLogDatei.Log("Status bei Transfer: " + FirstAndLastTransfer + "|" + SequenceOfTransfers, enum_State_LOG.Detail);
            }
            if (!(sEdiZeile.Count < 6))
            {
                List<string> ei = explode(cES, sEdiZeile[5], true, cRI);
                switch (ei[0])
                {
                    case "ETEB01":					//Telefonrechnung nach den GPM Rechnungsversand 1.2 für Telefonrechnungen
                        break;
                    case "ETEB03":					//elektronischen Einzelverbindungsnachweis (EVN) im offenen Datenstandard der Telekom Deutschland GmbH mit PDF Anlage
                        this.bStoppen = true;
                        oLogDatei.Log("Datei ist eine EinzelVerindungsDatei(EVN) Sie wurde nach:" + sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".V" + sDatei_Orginal.Substring(sDatei_Orginal.Length - 2) + "Umbenannt.");
                        sDatei_Fertig_XYZFehler = sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".V" + sDatei_Orginal.Substring(sDatei_Orginal.Length - 2);
                        DeleteCurrentFileFromTheFileList();
                        break;
                    default:
                        this.bStoppen = true;
                        oLogDatei.Log(" Fehler! Unbekannte Message Subset Identification " + ei[0] + " im UNH-Segment (Message Header)." + this.sEDIDatei.ToString());
                        break;
                }
            }

            if (this.sVersion.Equals("99B") || this.sVersion.Equals("95A"))
            {
                this.sUNH = "TELIS                                                                                                    " + DateTime.Now.ToShortDateString() + Environment.NewLine;
                // Names of 60 characters or more are moved to their own line. The original name is
                // shown without its last four characters, for example its ".R01" extension.
                if (sDatei.Length < 60)
                {
                    this.sUNH = sUNH + syntaxIdex + " Edifact-Rechnung in Datei " + sDatei + Environment.NewLine;
                }
                else
                {
                    this.sUNH = sUNH + syntaxIdex + " Edifact-Rechnung in Datei " + Environment.NewLine;
                    this.sUNH = sUNH + sDatei + Environment.NewLine;
                }
                if (this.sDatei_Orginal.Length < 60)
                {
                    this.sUNH = sUNH + syntaxIdex + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + sDatei_Orginal.Substring(0, sDatei_Orginal.Length - 4) + Environment.NewLine;
                }
                else
                {
                    this.sUNH = sUNH + syntaxIdex + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + Environment.NewLine;
                    this.sUNH = sUNH + sDatei_Orginal.Substring(0, sDatei_Orginal.Length - 4) + Environment.NewLine;
                }
                this.sUNH = sUNH + "-------------------------------------------------------------------------------------------------------------------" + Environment.NewLine;
            }
        }
        /// <summary>
        /// Interchange Header
        /// </summary>
        /// <param name="sEdiZeile"></param>
        private void H_UNB(List<string> sEdiZeile)
        {
            if (!(sEdiZeile[1] == "UNOA:4") && !(sEdiZeile[1] == "UNOC:4"))
            {
                doError("Falscher SYNTAX IDENTIFIER");
            }
            h_rfn = sEdiZeile[2].Substring(5); //EDV-NR/ILN-NR
            if (h_rfn.Substring(0, 3).Equals("RFN"))
            {
                h_rfn = h_rfn.Substring(h_rfn.Length - 3, 3);
            }
            else if ((h_rfn.Substring(h_rfn.Length - 3, 3)).Equals("-BS"))
            {
                h_rfn = h_rfn.Substring(2, 5);
            }
            else if ((h_rfn.Substring(h_rfn.Length - 3, 3)).Equals("_ES"))
            {
                h_rfn = h_rfn.Substring(2, 3);
            }
            else if ((h_rfn.Substring(0, 3)).Equals("EMM"))
            {
                h_rfn = "EMM";
            }
            else
            {
                sError = sError + "Interchange Sender Code ist Unbekannt!" + h_rfn + Environment.NewLine;
                h_rfn = h_rfn.Substring(0, 2);
            }
            m_feld2 = sEdiZeile[3];
            // Element 5 must contain a slash, or Substring gets a negative length and throws.
            sKennung = sEdiZeile[5].Substring(0, sEdiZeile[5].IndexOf(@"/"));
            // die A1 Version 5.01c
            string versionA1 = sEdiZeile[5].Substring(sEdiZeile[5].IndexOf(@"/") + 1);
            if (!(sEdiZeile.Count < 11))
            {
                if (sEdiZeile[11].Equals("1"))
                {
                    this.oLogDatei.Log("Testnachricht");
                }
            }
            this.bisSTAX = false;
        }//H_UNB
        /// <summary>
        /// True when at least one UNZ arrived and there are at least as many UNH as UNZ, or when
        /// both counts are equal. Example: 3 UNH and 1 UNZ give true, 0 and 0 give true, and 2 UNH
        /// with no UNZ give false.
        /// </summary>
        public bool isVollstaendig() { if ((iUNZ > 0 && iUNH >= iUNZ) || iUNH == iUNZ) { return true; } else { return false; } }
        public int iAPPGL_SystemiSRA { get; set; }
        #endregion
        #endregion
    }
    #endregion    
}
