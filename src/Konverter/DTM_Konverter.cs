/*
 * Converts EDIFACT INVOIC files into invoice, receipt and item rows and into optional plain-text
 * printouts. EDIZeile gets each segment as a list of elements and, by the bKopf, bDaten and bFuss
 * flags, hands it to the H_*, D_* or S_* handlers; LIN ends the header, UNS ends the lines, and
 * UNT returns to the header for the next message. The handlers fill shared fields, which
 * B_SPEICHERN, EPOS_SPEICHERN and R_SPEICHERN write through the shared cmd_BASIS before
 * leereSpeicher, leereBelegSummen and EPOS_SPEICHERN clear them, so call order decides which
 * values reach which row. In DataSet mode DS_SPEICHERN finally bulk-copies every table to SQL
 * Server.
 */
using System;

using Brivevik.TELIS.DB.DP.pFB;
using System.IO;
using System.Data.Common;
using Brivevik.TELIS.DB;
using Brivevik.TELIS.DB.DT;
using System.Windows.Forms;
using Brivevik.TELIS.GL;
using Brivevik.TELIS.Dialogs;

using System.Collections.Generic;

namespace Brivevik.TELIS.Konverter
{
    /// <summary>
    /// Working state lives in fields at four scopes. The interchange scope is set by UNB (sKennung,
    /// bisSTAX). The message scope runs from UNH to UNT and is cleared by leereSpeicher and S_UNT.
    /// The receipt block starts at a level-0 LIN and holds the M_BS_* sums, cleared by
    /// leereBelegSummen. The item scope holds the e_* fields, cleared at the end of EPOS_SPEICHERN.
    /// A new field has to be cleared at its matching scope, or its value carries into the next
    /// message, receipt or item.
    /// </summary>
    public class DTM_Konverter : Konverter
    {
        #region Felder

        /// <summary>
        /// Resolves master-data values to ids in B_SPEICHERN through setWerttoDB and
        /// setzeSTAM_JJJJ_KENNUNG. It is built on the same Comand as every other write, so it has
        /// to be recreated whenever Comand is replaced, as Initaliesiere does.
        /// </summary>
        Vorbelegung Stammdaten;
        /// <summary>
        /// Element 1 of the most recent UNH segment. EDIZeile takes it before any phase check, so
        /// it is updated even while bIAR skips segments.
        /// </summary>
        public string sZeileUNH;
        /// <summary>
        /// Collected error text. H_DTM, H_BGM, H_UNH and H_UNB append to it, while a segment tagged
        /// ERROR replaces it with that segment's element 1.
        /// </summary>
        public string sError;
        /// <summary>
        /// Number of UNH segments seen since the last doWork or initKonverter; isVollstaendig
        /// compares it with iUNZ.
        /// </summary>
        public int iUNH;
        /// <summary>
        /// Counts segments tagged S_UNZ, not UNZ. Each such segment also runs S_UNZ, which checks
        /// its references against the UNB values.
        /// </summary>
        public int iUNZ;

        /// <summary>
        /// While true, EDIZeile drops every segment until a UNT sets it back to false. UNH
        /// counting, ERROR and S_UNZ still run, because they are handled before this check.
        /// </summary>
        protected bool   bIAR;

        /// <summary>
        /// Sender code from UNB element 2: "DTM" when the code starts with those letters, otherwise
        /// its first two characters, or "ELEG" after such a UNH. BGM 380 and 381 copy it into
        /// m_rfn, which the handlers compare with "383" and "EMM" and which is stored as CH_RFN
        /// with product families and device groups. get_ID_Rech uses h_rfn itself as the CH_RFN
        /// key.
        /// </summary>
        protected string h_rfn;
        /// <summary>
        /// Phase flags for EDIZeile. bKopf holds from the start until the first LIN, bDaten from
        /// that LIN until UNS, and bFuss from UNS until UNT. Every transition sets one flag and
        /// clears the other two.
        /// </summary>
        protected bool bKopf;
        protected bool bDaten;
        protected bool bFuss;

        /// <summary>
        /// Interchange reference before the slash in UNB element 5. S_UNZ compares it, and S_UNT
        /// uses its length to cut the message number off UNT element 2.
        /// </summary>
        protected string    sKennung;
        /// <summary>
        /// Text after the slash in UNB element 5; S_UNZ requires the same text after the slash of
        /// its own element 2.
        /// </summary>
        protected string    sUebertragung;
        /// <summary>
        /// vorVerarbeitung resets it to "0". Any other value switches on part-message handling and
        /// makes R_SPEICHERN add a row to dt_TeiNachrichtSegment. It also puts "_Teil_" plus this
        /// number into the ALLES file name, unless d is "F".
        /// </summary>
        protected string    c;  // Teilnummer der Übertragung (UNH, Element 4)
        /// <summary>
        /// vorVerarbeitung resets it to empty. R_SPEICHERN maps "C" to ersteTeilsendung and "F" to
        /// letzteTeilsendung, and H_LIN leaves the part number out of the ALLES file name for "F".
        /// </summary>
        protected string    d;  // Kennzeichen der Übertragung (C/F)

        /// <summary>
        /// Sender, from NAD SE or, in version 95A, NAD II. ls_Adress_SE holds the flattened NAD
        /// components and Ad_SE the parsed address printed under Absender. lon_Adress_SE_ID is the
        /// DATEN_ADRESSE id that get_ID_Rech uses as the SERVICEPROVIDER_ID key.
        /// </summary>
        protected List<string> ls_Adress_SE;
        protected Adresse Ad_SE;
        protected Int64 lon_Adress_SE_ID = 0;
        /// <summary>
        /// Contract partner from NAD BY. It is printed in the right header column, and its id is
        /// written as VERTRAGSPARTNER_ID.
        /// </summary>
        protected List<string> ls_Adress_BY;
        protected Adresse Ad_BY;
        protected Int64 lon_Adress_BY_ID = 0;
        /// <summary>
        /// DATEN_ADRESSE id of the site address from a data-phase NAD P1. B_SPEICHERN writes it as
        /// STANDORT_ID on every receipt, and it changes only when a receipt carries a site address,
        /// because no reset code touches it.
        /// </summary>
        protected Int64 lon_Adress_STANDORT_ID = 0;
        /// <summary>
        /// Recipient from NAD IV. It is printed under Empfänger, and its id becomes ADRESSE_ID of
        /// the invoice and receipt rows.
        /// </summary>
        protected List<string> ls_Adress_IV;
        protected Adresse Ad_IV;
        protected Int64 lon_Adress_IV_ID = 0;
        /// <summary>
        /// Information office from NAD PK, printed in the right column beside the sender. Its id is
        /// part of the RFN key in get_ID_Rech.
        /// </summary>
        protected List<string> ls_Adress_PK;
        protected Adresse Ad_PK;
        protected Int64 lon_Adress_PK_ID = 0;
        /// <summary>
        /// Site address of the current receipt. D_NAD P1 creates it, schreibeDenBelegsatz prints
        /// it, and B_SPEICHERN sets it back to null at its end.
        /// </summary>
        protected Adresse Ad_Standort;

        /// <summary>
        /// Whole FII segments. schreibeDenHeader prints elements 2 and 3 as IBAN and BIC when a
        /// list has at least four elements. The first FII BK lands in ls_Bank_IVBK and every later
        /// one in ls_Bank_SEBK.
        /// </summary>
        protected List<string> ls_Bank_SE;
        protected List<string> ls_Bank_SEBK;
        protected List<string> ls_Bank_IV;
        protected List<string> ls_Bank_IVBK;

        /// <summary>
        /// Header contact values from COM, printed on the sender side of each text header.
        /// </summary>
        protected string    sTelefon;
        protected string    sFax;
        protected string sMail;
        protected string sInternet;
        /// <summary>
        /// Group text from IMD F on a level-2 LIN. schreibeDenBelegsatz prints it once, then
        /// B_SCHREIBEN clears it.
        /// </summary>
        protected string sGruppe;
        /// <summary>
        /// Card-number block built by IMD F on a level-0 LIN: a dashed line, a newline and
        /// "Kartennummer: " plus the account, with component 4 after a colon when present.
        /// B_SCHREIBEN clears it after printing, so it appears only above the first item of the
        /// block.
        /// </summary>
        protected string sKartennummer;

        /// <summary>
        /// Text header lines that H_UNH builds for version 99B only; otherwise the last built text
        /// stays. schreibeDenHeader prints it first in every file.
        /// </summary>
        protected string sUNH = string.Empty;
        /// <summary>
        /// Set by BGM 381, together with vorzeichen = -1.
        /// </summary>
        protected bool bsofortgut = false;

        /// <summary>
        /// Free texts that schreibedasENDE prints at the end of every output file, in the order
        /// ACB, SUR, TXD, then sH_FTX. sH_FTX collects all FTX INV segments of a message and is
        /// cleared per message; each matching segment replaces the other three.
        /// </summary>
        protected string sH_FTX = string.Empty;
        protected string sH_FTX_ACB = string.Empty;
        protected string sH_FTX_TXD = string.Empty;
        protected string sH_FTX_SUR = string.Empty;

        /// <summary>
        /// Header references from RFF (FC, VA, AHO, ALV, XA, AHL, AHM), used only in the text
        /// header. Empty ones are left out, except FC and VA, which always print.
        /// </summary>
        protected string    m_HrffFC = string.Empty;
        protected string    m_HrffVA = string.Empty;
        protected string    m_HrffAHO = string.Empty;
        protected string    m_HrffALV = string.Empty;
        protected string    m_HrffXA = string.Empty;
        protected string    m_HrffAHL = string.Empty;
        protected string    m_HrffAHM = string.Empty;

        /// <summary>
        /// Header VAT rate from TAX 9 VAT. B_SPEICHERN computes item tax only while it is non-zero,
        /// and the text files print it as the general rate.
        /// </summary>
        protected decimal   deUmsatzsteuersatzH = new decimal();
        /// <summary>
        /// Rate of the current item. Every data MOA first copies the header rate into it, and a
        /// following D_TAX may replace it. B_SPEICHERN multiplies by this rate: an amount of 10.00
        /// at 19 gives 10.00 * 19 / 100 = 1.90 tax.
        /// </summary>
        protected decimal   deUmsatzsteuersatzD = new decimal();
        /// <summary>
        /// Rate from a summary TAX with qualifier 3.
        /// </summary>
        protected decimal deUmsatzsteuerDritte = new decimal();

        /// <summary>
        /// Billing year and month as text, cut from a header DTM value in CCYYMMDD form (characters
        /// 0–3 and 4–5). Which DTM supplies them depends on bAbrechnungszeitraum. They are not
        /// cleared between messages, and they feed get_ID_Rech, SetzeINFOTabellen, the record-limit
        /// check and the master data.
        /// </summary>
        protected string sm_RechJahr = null;
        protected string    sm_RechMonat = null;

        /// <summary>
        /// Invoice numbers as given by UNH element 3 and by RFF IV.
        /// </summary>
        protected string unh_RENU = string.Empty;
        protected string rff_RENU = string.Empty;

        /// <summary>
        /// Ready-made header text lines, filled by H_DTM and H_PAI and printed by
        /// schreibeDenHeader.
        /// </summary>
        protected string sM_Lieferdatum = string.Empty;
        protected string sM_Datum = string.Empty;
        protected string sM_VonDate = string.Empty;
        protected string sM_BisDate = string.Empty;
        protected string sM_ZahlungsArt = string.Empty;
        protected string sM_Faellig = string.Empty;

        /// <summary>
        /// Level taken from the last element of the most recent LIN. It decides how IMD F, IMD C
        /// and RFF CT are read: 0 is account or card, 1 phone number, 2 group, 3 item description
        /// and article.
        /// </summary>
        protected int iStufe = 0;
        /// <summary>
        /// Gates every B_SPEICHERN and EPOS_SPEICHERN call in EDIZeile.
        /// </summary>
        protected bool brechnung = true;
        /// <summary>
        /// Sign applied to MOA amounts. BGM 381 sets it to -1, so every following amount of the
        /// message is negated; MOA 9 of 50 then becomes -50. leereSpeicher sets it back to 1.
        /// </summary>
        protected int vorzeichen = 1;

        protected string datt = string.Empty;

        /// <summary>
        /// A receipt total is waiting for B_SPEICHERN. schreibeDenSatz also reads it to choose the
        /// full totals block and clears it after writing that block.
        /// </summary>
        protected bool bSpeichern = false;
        /// <summary>
        /// Asks EDIZeile to write the receipt text right after the next data LIN has been parsed. A
        /// level-1 LIN sets it, and in 99B every data DTM does too.
        /// </summary>
        protected bool bSchreiben = false;
        /// <summary>
        /// An item is waiting. PRI, MOA and QTY set it, and EPOS_SPEICHERN clears it when it stores
        /// the item. B_SCHREIBEN writes item text only while it is set.
        /// </summary>
        protected bool bEpSpeichern = false;
        /// <summary>
        /// Set by the first summary TAX VAT of an interchange and cleared by H_UNB. While it is
        /// set, S_SCHREIBEN(false) writes no totals block.
        /// </summary>
        protected bool bisSTAX = false;

        // Felder f?r Auswertung
        protected long e_verbindung = 0;
        /// <summary>
        /// Quantity from QTY. A unit CO instead stores the number as a connection count in
        /// e_verbindung. Both are reset to 0 after each item.
        /// </summary>
        protected long e_menge = 0;
        /// <summary>
        /// Device group of the current item. ie_ggruppe picks the amount bucket in B_SPEICHERN: 1
        /// FIX, 2 VAR, 0 FREMD, 9 discount or credit, 8 with TD ALIB, 88 zeroed, anything else EIN.
        /// Neither value is cleared after an item is stored, so it stays in effect for later items
        /// until an IMD C or a MOA 264 or 132 replaces it.
        /// </summary>
        protected int? ie_ggruppe = null;
        protected string se_ggruppe = null; // weil ich in bestimmten F?llen einen Code mit nur 2stellig zur?ck bekomme.

        /// <summary>
        /// Account number of the current block. RFF ADE sets it (bkto plus "B"), as do RFF CT, IMD
        /// F at level 0 and a level-0 LIN. It is written as FKTO, names the receipt file and tells
        /// discounts from credits in B_SPEICHERN. B_SCHREIBEN keeps the account of the last opened
        /// receipt file in m_fktoSchreiben and opens a new file only when m_fkto differs from it.
        /// </summary>
        protected string    m_fkto = string.Empty;

        //Paar schreibeLogik Felder
        protected string    m_fktoSchreiben = string.Empty;
        /// <summary>
        /// Customer number from NAD IV element 2 or RFF IT. It is written as KUNDENNR and printed
        /// as Kd.Nr.
        /// </summary>
        protected string m_kundennr = string.Empty;
        /// <summary>
        /// Contract partner number from NAD BY element 2, printed as VP.Nr.
        /// </summary>
        protected string m_Vertragspartnernummer = string.Empty;
        /// <summary>
        /// Customer account. It comes from RFF ADE, or from the invoice number in BGM for EMM
        /// senders and for every version other than 99B. It names the STAM_BKTO row, is the FKTO of
        /// R rows and is part of every output file name.
        /// </summary>
        protected string m_bkto = string.Empty;


        /// <summary>
        /// Cost centre from D_NAD DP element 2, field 2 from UNB element 3, field 5 from D_NAD DP
        /// element 4. When the matching configuration switches are on, B_SPEICHERN turns them into
        /// master-data ids and then clears them.
        /// </summary>
        protected string    m_KST = string.Empty;
        protected string    m_feld2 = string.Empty;
        protected string    m_feld5 = string.Empty;

        // unbekannte Bereiche
        protected bool bm_erstre = false;
        protected bool bm_schlussre = false;
        protected bool bm_aenderung = false;
        /// <summary>
        /// Four characters from position 2 of the short invoice date, computed only when bELSY is
        /// set.
        /// </summary>
        protected string m_rechendate = string.Empty;


        // Felder in Datenbank
        protected string    m_rfn = string.Empty;

        /// <summary>
        /// Invoice-level amounts. S_MOA sets the summary values (GESAMT, BRUTTO, NETTO, USTPFL,
        /// UST, UEBERTRAG, MPAY, ALIB and m_last). B_SPEICHERN adds each item to FIX, VAR, EIN,
        /// FREMD, RABATT, GUTSCHRIFT and their tax fields. R_SPEICHERN writes them as one
        /// RECH_JJJJ_GEBUEHREN row, and leereSpeicher zeroes them.
        /// </summary>
        protected decimal   M_Rech_MPAY = new decimal(0.00);
        protected decimal   M_Rech_ALIB = new decimal(0.00);
        protected decimal   m_last = new decimal(0.00);
        protected decimal   M_Rech_FIX = new decimal(0.00);
        protected decimal   M_Rech_VAR = new decimal(0.00);
        protected decimal   M_Rech_EIN = new decimal(0.00);
        protected decimal   M_Rech_FREMD = new decimal(0.00);
        protected decimal   M_Rech_RABATT = new decimal(0.00);
        protected decimal   M_Rech_GUTSCHRIFT = new decimal(0.00);
        protected decimal   M_Rech_NETTO = new decimal(0.00);
        protected decimal   M_Rech_USTPFL = new decimal(0.00);
        protected decimal   M_Rech_USTFIX = new decimal(0.00);
        protected decimal   M_Rech_USTVAR = new decimal(0.00);
        protected decimal   M_Rech_USTEIN = new decimal(0.00);
        protected decimal   M_Rech_USTFREMD = new decimal(0.00);
        protected decimal   M_Rech_USTRABATT = new decimal(0.00);
        protected decimal   M_Rech_USTGUTSCHR = new decimal(0.00);
        protected decimal   M_Rech_UST = new decimal(0.00);
        protected decimal   M_Rech_BRUTTO = new decimal(0.00);
        protected decimal   M_Rech_UEBERTRAG = new decimal(0.00);
        protected decimal   M_Rech_GESAMT = new decimal(0.00);

        /// <summary>
        /// Values of the most recently stored item. B_SPEICHERN assigns them rather than summing
        /// them, and leereSpeicher zeroes them.
        /// </summary>
        protected decimal   M_B_ALIB = new decimal(0.00);
        protected decimal   M_B_MPAY = new decimal(0.00);
        protected decimal   M_B_FIX = new decimal(0.00);
        protected decimal   M_B_VAR = new decimal(0.00);
        protected decimal   M_B_EIN = new decimal(0.00);
        protected decimal   M_B_FREMD = new decimal(0.00);
        protected decimal   M_B_RABATT = new decimal(0.00);
        protected decimal   M_B_GUTSCHRIFT = new decimal(0.00);
        protected decimal   M_B_NETTO = new decimal(0.00);
        protected decimal   M_B_USTPFL = new decimal(0.00);
        protected decimal   M_B_USTFIX = new decimal(0.00);
        protected decimal   M_B_USTVAR = new decimal(0.00);
        protected decimal   M_B_USTEIN = new decimal(0.00);
        protected decimal   M_B_USTFREMD = new decimal(0.00);
        protected decimal   M_B_USTRABATT = new decimal(0.00);
        protected decimal   M_B_USTGUTSCHR = new decimal(0.00);
        protected decimal   M_B_UST = new decimal(0.00);
        protected decimal   M_B_BRUTTO = new decimal(0.00);
        protected decimal   M_B_UEBERTRAG = new decimal(0.00);
        protected decimal   M_B_GESAMT = new decimal(0.00);

        /// <summary>
        /// Currency that B_SPEICHERN copies from m_waehrung.
        /// </summary>
        protected string    M_WAEHRUNG = string.Empty;

        /// <summary>
        /// Running sums of the current receipt. B_SPEICHERN adds each item and writes the sums into
        /// the receipt's RECH_JJJJ_GEBUEHREN row, so that row always holds the totals so far.
        /// leereBelegSummen clears them at a level-0 LIN, and also before the first item of a
        /// receipt id that has no such row yet.
        /// </summary>
        protected decimal   M_BS_ALIB = new decimal(0.00);
        protected decimal   M_BS_MPAY = new decimal(0.00);
        protected decimal   M_BS_FIX = new decimal(0.00);
        protected decimal   M_BS_VAR = new decimal(0.00);
        protected decimal   M_BS_EIN = new decimal(0.00);
        protected decimal   M_BS_FREMD = new decimal(0.00);
        protected decimal   M_BS_RABATT = new decimal(0.00);
        protected decimal   M_BS_GUTSCHRIFT = new decimal(0.00);
        protected decimal   M_BS_NETTO = new decimal(0.00);
        protected decimal   M_BS_USTPFL = new decimal(0.00);
        protected decimal   M_BS_USTFIX = new decimal(0.00);
        protected decimal   M_BS_USTVAR = new decimal(0.00);
        protected decimal   M_BS_USTEIN = new decimal(0.00);
        protected decimal   M_BS_USTFREMD = new decimal(0.00);
        protected decimal   M_BS_USTRABATT = new decimal(0.00);
        protected decimal   M_BS_USTGUTSCHR = new decimal(0.00);
        protected decimal   M_BS_UST = new decimal(0.00);
        protected decimal   M_BS_BRUTTO = new decimal(0.00);
        protected decimal   M_BS_UEBERTRAG = new decimal(0.00);
        protected decimal   M_BS_GESAMT = new decimal(0.00);
        /// <summary>
        /// Net sum of the current receipt, printed as Summe der Positionsbeträge when a receipt
        /// file is closed.
        /// </summary>
        protected decimal   M_BS_GESAMT_NETTO = new decimal(0.00);

        /// <summary>
        /// Header dates from DTM. m_datum is the invoice date, which get_ID_Rech, the output file
        /// names and EPOS_SPEICHERN all require.
        /// </summary>
        protected DateTime? m_Lieferdatum = null;
        protected DateTime? m_datum = null;
        protected DateTime? m_vondate = null;
        protected DateTime? m_bisdate = null;
        /// <summary>
        /// m_waehrung comes from CUX. m_renu comes from BGM or RFF IV, whichever is read later.
        /// m_hauptrfn is the main phone number from IMD F z88 or F88, and m_zahlart the payment
        /// code from PAI.
        /// </summary>
        protected string m_waehrung = string.Empty;
        protected string m_renu = string.Empty;
        protected string sM_renu = string.Empty;
        protected string m_hauptrfn = string.Empty;
        protected DateTime? m_faellig = null;
        protected string m_zahlart = string.Empty;

        // Felder f?r Einzelpositionen
        protected DateTime? e_vondate = null;
        /// <summary>
        /// Item period from data DTM: 7, 18 and 194 set the start, 36, 126 and 206 the end. They
        /// are written as VONDATUM and BISDATUM and reset after each item.
        /// </summary>
        protected DateTime? e_bisdate = null;

        /// <summary>
        /// Item flags set by data DTM 18 and 36 and by QTY 3 or 61. R_SPEICHERN and B_SPEICHERN
        /// turn them into Erstrechnung, Schlussrechnung and Aenderung type bits and then reset
        /// them.
        /// </summary>
        protected bool be_erstre = false;
        protected bool be_schlussre = false;
        protected bool be_aenderung = false;

        // LIN
        protected string e_fg_nr = string.Empty;
        /// <summary>
        /// Article number and description of the item, mostly from IMD C and IMD F at level 3;
        /// schreibeDenBelegsatz wraps e_text at 61 characters. The unit price e_epreis comes from
        /// PRI or an informational MOA and only prints in parentheses. The amount e_gpreis from MOA
        /// goes into exactly one bucket. e_pf is the product family from IMD C 001 with 212. All of
        /// them are reset after each item.
        /// </summary>
        protected string e_text = string.Empty;

        // PRI
        protected decimal e_epreis = new decimal(0.00);

        // MOA
        protected decimal e_gpreis = new decimal(0.00);

        // TAX
        protected string e_pf = string.Empty;

        // ALC
        protected ExtendedListString ls_ZusatzText = new ExtendedListString();
        /// <summary>
        /// ls_ZusatzText (capital T) holds extra item lines that are printed and also stored as
        /// EPOS_TEXT rows. ls_Zusatztext holds FTX text that is only printed, and ls_ALC holds ALC
        /// descriptions. All three are cleared after each item and at a level-0 LIN.
        /// </summary>
        protected ExtendedListString ls_Zusatztext = new ExtendedListString();
        protected ExtendedListString ls_ALC = new ExtendedListString();
        /// <summary>
        /// While true, date details from data DTM are appended to the last ls_ALC entry instead of
        /// becoming lines of their own. DTM 194 or 206 ends that mode.
        /// </summary>
        protected bool IsALC = false;

        // QTY
        protected string    e_meinheit = string.Empty;

        // IMD
        protected string e_rufnummer = string.Empty;
        /// <summary>
        /// Item phone number and its text from IMD F at level 1. e_rufnummer2 is printed before the
        /// number when it is not empty.
        /// </summary>
        protected string    e_rufnummer2 = string.Empty;
        protected string e_rufnummertext = string.Empty;

        // RNG
        protected string    e_referenz = string.Empty;
        /// <summary>
        /// e_referenz collects component 1 of every data RFF, each followed by a space. The three
        /// RNG parts come from element 2 of RNG.
        /// </summary>
        protected string r_einh = string.Empty;
        protected string r_von = string.Empty;
        protected string r_bis = string.Empty;

        /// <summary>
        /// Percentage from PCD. The text of the next MOA 25 uses it, and it is then set back to
        /// "0".
        /// </summary>
        protected string    r_proz = "0";

        /// <summary>
        /// Paths of all receipt files named during the current message, recorded even when receipt
        /// files are switched off. schreibedieEnden appends the end block to each and then clears
        /// the list.
        /// </summary>
        protected List<string> lsEDIBelege = new List<string>();

        /// <summary>
        /// Target directory plus the input file name up to and including its last dot; see doWork.
        /// </summary>
        protected string sEDIDatei;
        /// <summary>
        /// Output files of the current message. ALLES gets the header and every item, Deckblatt the
        /// header and totals, and each receipt file one receipt block. A writer is created only
        /// when its konvertierungsWeg option is set, so every writer may be null.
        /// </summary>
        protected StreamWriter fEDIAllesDatei = null;
        protected StreamWriter fEDIDeckblattDatei = null;
        protected StreamWriter fEDIBelegDatei = null;

        /// <summary>
        /// Data-access object shared by all reads and writes. With bo_Nutze_MS_DB it fills
        /// Comand.ds instead of writing to the database, and DS_SPEICHERN copies that DataSet at
        /// the end.
        /// </summary>
        DB.DP.pFB.cmd_BASIS Comand = null;

        /// <summary>
        /// Id of the current RECH_JJJJ_KENNUNG row. H_UNH resets it to 0, and while it is 0
        /// EPOS_SPEICHERN creates a receipt row through get_ID_Rech("B").
        /// </summary>
        long lon_ID_Rech = 0;
        long lon_ID_LetzteRech = 0;
        /// <summary>
        /// Id of the last RECH_JJJJ_GEBUEHREN row written.
        /// </summary>
        long lon_ID_Rech_GEB;

        /// <summary>
        /// Id of the RECH_JJJJ_EDI_RFN row from the last get_ID_Rech call.
        /// </summary>
        private long lon_ID_RFN = 0;

        /// <summary>
        /// STAM_BKTO id, or null when no customer account is known. A null is written to BKTO_ID as
        /// DBNull.
        /// </summary>
        private long? lon_ID_BKTO = 0;

        /// <summary>
        /// Ids of the EPOS rows inserted for the current message. The EPOS_TEXT rows point to the
        /// last one, and leereSpeicher clears the list.
        /// </summary>
        private List<long> lon_ID_EPOS = new List<long>();

        /// <summary>
        /// Chooses a message box instead of console output for the completion notice in doWork.
        /// </summary>
        private bool _bSichtbar = false;

        /// <summary>
        /// Column, value, type and key lists of the last RECH_JJJJ_KENNUNG write. get_ID_Rech
        /// stores the list objects themselves, so B_SPEICHERN can patch the STAM_JJJJ_ID entry in
        /// place and rewrite the row.
        /// </summary>
        public List<string> strTempSpalten_letzteRechKennung = new List<string>();
        public List<object> objTempWerte_letzteRechKennung = new List<object>();
        public List<object> objTempType_letzteRechKennung = new List<object>();
        public List<string> strTempKeySpalten_letzteRechKennung = new List<string>();

        /// <summary>
        /// Throws a NullReferenceException while Comand is null.
        /// </summary>
        public System.Data.DataSet ds_Ziel { get { return Comand.ds; } }

        public DateTime dt_Startzeit { get; set; }
        public DateTime dt_Endzeit { get; set; }

        /// <summary>
        /// Selects the DataSet path, in which cmd_BASIS writes into Comand.ds and DS_SPEICHERN
        /// bulk-copies it later.
        /// </summary>
        public bool bo_Nutze_MS_DB { get; set; }


        #endregion Felder

        #region globale Versionsnummer

        /// <summary>
        /// Version des Konverters.
        /// </summary>
        public string str_Konverterversion = "8.1.1.13";
        /// <summary>
        /// Stand des Konverters
        /// </summary>
        public DateTime TS_Konverterstand = new DateTime(2024, 4, 18, 14, 15, 00);
        /// <summary>
        /// Version der aktuell bekannten EDIFACT-Standards
        /// </summary>
        public string str_EdifactVersion = "Dokument-Version: 1.18";

        #endregion


        #region Spezifische Statischen Felder in diesem Konvertmodul

        /// <summary>
        /// Both start false; R_SPEICHERN, B_SPEICHERN and H_NAD read them.
        /// </summary>
        protected bool bABBV = false;
        protected bool bELSY = false;

        /// <summary>
        /// Message version. H_UNH sets "99B" when UNH element 2 starts with INVOIC:D:99B, and empty
        /// text otherwise; many handlers branch on it.
        /// </summary>
        protected string sVersion = string.Empty;

        #endregion

        #region Konstruktoren

        /// <summary>
        /// Builds its own connections and converts _sDatei during construction. The paths are ".",
        /// and doWork runs before the constructor returns.
        /// </summary>
        public DTM_Konverter(string _sDatei, bool bo_Nutze_MS_DB, TEL_Konverter.DB.KonvertierungsWeg konvertierungsWeg)
            : 
            base(new Brivevik.TELIS.GL.GL_Connection(bo_Nutze_MS_DB).Connection, "DTM", bo_Nutze_MS_DB, konvertierungsWeg)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            str_DateiEndungKonvertiert = "K";

            // Sonderfall in der Inneren Abarbeitung kann nur durch Konfigurationsgespr?ch im Vorfeld gemacht werden
            this.Initaliesiere(@".", @".", @".", new GL_Connection(this.bo_Nutze_MS_DB).Connection);

            doWork(_sDatei);
        }

        /// <summary>
        /// Only prepares paths, Comand, logging and master data; the base class does the processing
        /// later.
        /// </summary>
        public DTM_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con, bool bo_Nutze_MS_DB, TEL_Konverter.DB.KonvertierungsWeg konvertierungsWeg)
            : base(Con, "DTM", bo_Nutze_MS_DB, konvertierungsWeg)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            this.Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);

        }

        /// <summary>
        /// Converts _sDatei during construction like the first constructor, but with the given EDIS
        /// and LOGS paths. Stammdaten is rebuilt after doWork on the same Comand.
        /// </summary>
        public DTM_Konverter(string _sDatei, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con, bool bSichtbar, bool bo_Nutze_MS_DB, TEL_Konverter.DB.KonvertierungsWeg konvertierungsWeg)
            : base(Con, "DTM", bo_Nutze_MS_DB, konvertierungsWeg)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            this.oDB_LOG = new DB_LOG_BASIS(this.Comand, bo_Nutze_MS_DB);
            this.Initaliesiere(@".", strPfad_EDIS, strPfad_LOGS, Con);

            _bSichtbar = bSichtbar;
            str_DateiEndungKonvertiert = "K";

            doWork(_sDatei);

            Stammdaten = new Vorbelegung(this.Comand, bo_Nutze_MS_DB);
        }

        /// <summary>
        /// Initialisierung f?r alle Konstruktoren
        /// </summary>
        /// <param name="strPfad_ELFE"></param>
        /// <param name="strPfad_EDIS"></param>
        /// <param name="strPfad_LOGS"></param>
        /// <param name="Con"></param>
        protected void Initaliesiere(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con)
        {
            // Adds a trailing backslash, so later concatenation yields a file path: "C:\EDIS" plus
            // "Deckblatt_x.txt" gives "C:\EDIS\Deckblatt_x.txt".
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

            // File pattern of the input files.
            str_DateiEndungVorKonvertieren = "*.DTM";

            try
            {
                // A failure creating Comand or opening its connection is only written to the
                // console. Construction continues, and oDB_LOG and Stammdaten are built on
                // whatever Comand then holds.
                Comand = new cmd_BASIS(Con, this.bo_Nutze_MS_DB);

                if (bo_Nutze_MS_DB)
                {
                    // DataSet mode collects rows in Comand.ds and sends nothing to the database.
                    // DS_SPEICHERN relies on this through bo_SchreibeZuDB.
                    Comand.bo_SchreibeDS = true;
                    Comand.bo_SchreibeZuDB = false;
                }

                Comand.Connection.Open();

                if (!(Comand.Connection.State == System.Data.ConnectionState.Open))
                {
                    throw new Exception("Kein Verbindung zur Datenbank.[DTM_Konverter]");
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
        /// Runs one whole conversion. It resets counters and phase flags, starts the base
        /// processing, derives sEDIDatei, processes the EDI file, finishes, closes the connection
        /// and reports completion.
        /// </summary>
        private void doWork(string _sDatei)
        {
            iUNH = 0;
            iUNZ = 0;

            bIAR = false;

            bKopf = true;
            bDaten = false;
            bFuss = false;

            oLogDatei.LeereLogZeile();
            oLogDatei.Log("Verarbeitung ELMO Telekom-Mobilfunk" + " | Datei: " + _sDatei);

            Start(_sDatei);

            // Takes the name between the last backslash and the last dot, dot included. For
            // "C:\in\abc.DTM" the backslash is at 5 and the dot at 9, so Substring(6, 4) gives
            // "abc." and sEDIDatei becomes strPfad_EDIS + "abc.".
            sEDIDatei = strPfad_EDIS + sDatei.Substring(sDatei.LastIndexOf(@"\") + 1, sDatei.LastIndexOf(@".") - sDatei.LastIndexOf(@"\"));
            oLogDatei.Log("Quell-Datei: " + sEDIDatei);

            this.doEDIDatei();

            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + @" für ELMO-T-Mobile ");
            KonvertierenErfolgreichFertig();
            // The connection is closed only after the finishing step has used it.
            this.Comand.Connection.Close();

            if (_bSichtbar)
            {
                MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + @" für ELMO-T-Mobile am " + DateTime.Now.ToString() + " Uhr ");
            }

            else
            {
                Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + @" für ELMO-T-Mobile am " + DateTime.Now.ToString() + " Uhr ");
            }


        }

        /// <summary>
        /// Ist die Abstrakte Klasse der initKonverter()
        /// </summary>
        protected override void initKonverter()
        {
            // Same resets as in doWork. The phase has to start at bKopf so that the first segments
            // reach the header handlers.
            iUNH = 0;
            iUNZ = 0;

            bIAR = false;

            bKopf = true;
            bDaten = false;
            bFuss = false;

            str_DateiEndungKonvertiert = "K";

            oLogDatei.LeereLogZeile();
            oLogDatei.Log("Verarbeitung ELMO Telekom-Mobilfunk" + @".");


            initKonverterBASE();

        }

        /// <summary>
        /// Ist die prozedur nach der initKonverter() und der ladeEDIDatei().
        /// Sollte im Konstruktor des Konverters initKonverter() und ladeEDIDatei() in dieser Reihenfolge aufgerufen werden dann liefert 
        /// sie das ermittelte DateiErgebnis
        /// </summary>
        protected override void vorVerarbeitung()
        {
            // Same name rule as in doWork, but with the directory taken from TELIS.strPfad_EDIS.
            sEDIDatei = TELIS.strPfad_EDIS + sDatei.Substring(sDatei.LastIndexOf(@"\") + 1, sDatei.LastIndexOf(@".") - sDatei.LastIndexOf(@"\"));
            oLogDatei.Log(sEDIDatei);

            // Message state is cleared before the first segment so nothing from an earlier file
            // carries over. c = "0" means no part number until a UNH element 4 gives one.
            lon_Adress_SE_ID = 0;
            lon_Adress_BY_ID = 0;
            lon_Adress_IV_ID = 0;
            lon_Adress_PK_ID = 0;

            sH_FTX = string.Empty;

            leereSpeicher();

            d = string.Empty;
            c = "0";

            base.vorVerarbeitung();
        }


        /// <summary>
        /// Setzt alle EinstellungsVaribalen des Konverters.
        /// und ?ffnet den Konfigdialog.
        /// Die Sollte m?glichst mit den Spezifischen Dialog klasse im in der neuen Klasse gekapselt werden
        /// </summary>
        /// <param name="_strTitel">Titel des Konfigdialogs</param>
        /// <returns></returns>
        override public DialogResult KonfiguriereKonverter(string _strTitel)
        {
            // The dialog gets the current paths, the module name and the configuration; the caller
            // receives its DialogResult.
            Konverter_DTM_Dialog dialog = new Konverter_DTM_Dialog(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, str_Modul, GL_Config);
            dialog.setTitelText(_strTitel);
            dialog.Refresh();

            return dialog.ShowDialog();
        }

        /// <summary>
        /// Is ausgef?hrt wenn die abstrakte Funktionalit?t des Konverters erfolgreich durchgef?hrt wurde.
        /// </summary>
        override public void KonvertierenErfolgreichFertig()
        {
            // B_SPEICHERN sets bool_CountRecordsAfertECO when the record limit is reached. The log
            // then lists how many receipts, invoices and items were skipped.
            if (this.bool_CountRecordsAfertECO)
            {
                this.oLogDatei.Log("Grenze für die Eco " + GLCode.KON_DTM.getAnzahl() + " Version überschritten. " +
                                   "(B:" + lon_TooManyRecordsInBeleg + "|R:" + lon_TooManyRecordsInRechnung + "|EP:" + lon_TooManyRecordsInEinzelposition + ")" + DateTime.Now.ToString() + " Uhr ");
            }

            base.KonvertierenErfolgreichFertig();
            this.oLogDatei.Log("Fertig mit Aufbereitung der " + sDatei_Orginal + @" für ELMO-T-Mobile ");
        }

        /// <summary>
        /// Returns true when the limit from GLCode.KON_DTM.getAnzahl() is above the count for that
        /// year and month. A limit of 500 with 120 records gives true; 500 records give false.
        /// </summary>
        protected override bool WennECODann(string _sRechJahr, string _sRechMonat)
        {
            bool bo_return = false;

            if (GLCode.KON_DTM.getAnzahl() > intNumberDataInMonth(_sRechJahr, _sRechMonat, this.Comand))
            {
                bo_return = true;
            }

            else
            {
                bo_return = false;
            }
            return bo_return;

        }

        /// <summary>
        /// These overrides pass this converter's Comand, so lookups and list updates use the same
        /// connection and DataSet as everything else.
        /// </summary>
        protected override long? get_ID_EDI_DATEI(string str_Datei)
        {
            return base.get_ID_EDI_DATEI(str_Datei, this.Comand);
        }

        protected override void DeleteCurrentFileFromTheFileList()
        {

            base.DeleteCurrentFileFromTheFileList(this.Comand);
        }

        protected void UpdateCurrentFileFromTheFileList(long lonIN_FOLGE, string str_CH_TYP)
        {
            base.UpdateCurrentFileFromTheFileList(this.Comand, lonIN_FOLGE, str_CH_TYP);
        }

        protected override bool isDuplikatEinlesen()
        {
            // The configuration value has to be a bool; otherwise the cast throws.
            return (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_DTM_Einlesen, 0);
        }

        #endregion

        #region EDIFACT Spezifische
        /// <summary>
        /// Die pro Zeile auszuf?hrenden Operationen k?nnen in dieser Unterroutine zusammengefasst.
        /// Sie ist kontextsensitiv zum Ablauf der jeweiligen EDIFAC-Datei.
        /// Konkrete MethodenAufrufe sollten, im einzelnen immer Private sein.
        /// </summary>
        /// <param name="sEdiZeile"></param>
        /// Ein EdiLine zu verarbeitung
        /// <param name="lonPosEdiZeile"></param>
        /// Die Position des EdiLine im aktuellen EDI-Datei
        override public void EDIZeile(List<string> sEdiZeile, long lonPosEdiZeile)        
        {
            if (sEdiZeile.Count > 0)
            {
                // UNH, ERROR and S_UNZ are handled before the bIAR check, so they run in every
                // state.
                if(sEdiZeile[0] .Equals("UNH"))
                {
                    iUNH++;
                    sZeileUNH = sEdiZeile[1];
                }

                if(sEdiZeile[0] .Equals("ERROR"))
                {
                    sError = sEdiZeile[1];
                }

                if(sEdiZeile[0] .Equals("S_UNZ"))
                {
                    iUNZ++;
                    S_UNZ(sEdiZeile);
                }

                if (bIAR)
                {
                    if (sEdiZeile[0] == "UNT")
                    {
                        bIAR = false;
                    }
                }
                else
                {
                    // Header segments not listed here are ignored.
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
                            // The first LIN ends the header: H_LIN opens the output files and
                            // writes their headers. Because bDaten is already true, the same LIN
                            // then also runs through the line switch below.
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
                            // Order matters here. The pending item text is written first. The
                            // receipt sums come next, because B_SPEICHERN reads e_gpreis and the
                            // group. The item row follows, because EPOS_SPEICHERN clears all e_*
                            // fields. Only then does D_LIN read the new level.
                            case "LIN":
                                this.B_SCHREIBEN();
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
                                // bSchreiben from a level-1 LIN, or from a 99B DTM, makes the
                                // receipt text go out now, after D_LIN.
                                if(bSchreiben)
                                {
                                    schreibeDenBelegsatz(ref fEDIBelegDatei);
                                    bSchreiben = false;
                                }
                                break;
                            case "ALC":
                                D_ALC(sEdiZeile);
                                break;
                            case "IMD":
                                D_IMD(sEdiZeile);
                                break;
                            case "QTY":
                                D_QTY(sEdiZeile);
                                break;
                            case "DTM":
                                D_DTM(sEdiZeile);
                                if (sVersion.Equals("99B"))
                                {
                                    bSchreiben = true;
                                }
                                break;
                            case "FTX":
                                D_FTX(sEdiZeile);
                                break;
                            // Each MOA first restores the header rate, so a line TAX changes the
                            // rate of its own item only.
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
                            // NAD, COM, PCD and RNG first write the pending item text, so the
                            // values they read print with the next item, not the current one.
                            case "NAD":
                                this.B_SCHREIBEN();
                                this.D_NAD(sEdiZeile);
                                break;
                            case "COM":
                                this.B_SCHREIBEN();
                                this.D_COM(sEdiZeile);
                                break;
                            case "PCD":
                                this.B_SCHREIBEN();
                                this.D_PCD(sEdiZeile);
                                break;
                            case "RNG":
                                this.B_SCHREIBEN();
                                this.D_RNG(sEdiZeile);
                                break;
                            // UNS closes the line part. It books the last receipt sums, closes the
                            // receipt file with its sum line, stores the last item and switches to
                            // the summary phase.
                            case "UNS":
                                this.B_SCHREIBEN();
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
                    if (bFuss)
                    {
                        switch (sEdiZeile[0])
                        {
                            case "MOA":
                                S_MOA(sEdiZeile);
                                break;
                            // S_SCHREIBEN(false) runs before S_TAX, so the first TAX VAT still
                            // writes the totals block. S_TAX then sets bisSTAX, and later TAX
                            // segments of the interchange write none.
                            case "TAX":
                                this.S_SCHREIBEN(false);
                                S_TAX(sEdiZeile);
                                break;
                            // UNT writes the end blocks and closes the files, saves the invoice,
                            // returns to the header phase and lets S_UNT clear the message state.
                            case "UNT":
                                this.S_SCHREIBEN(true);
                                R_SPEICHERN();
                                bKopf = true;
                                bDaten = false;
                                bFuss = false;
                                S_UNT(sEdiZeile, lonPosEdiZeile);
                                break;
                        }

                    }


                }
            }
            else
            {
                // An empty segment list sets bStoppen, the same flag the handlers set to abort a
                // file.
                bStoppen = true;
            }



        }
        #endregion

        #region RefIDDerRechID  in Tabelle Epos

        /// <summary>
        /// Entry point for the base class; it only delegates.
        /// </summary>
        public override void RefRechIDErmitteln()
        {
            ErmittelRefRechID();
        }


        /// <summary>
        /// Links each EPOS row to the R row with the same invoice number. REF_RECH_ID gets that
        /// row's id, -1 when the number has no R row, and -2 when the EPOS row's RECH_ID is not in
        /// RECH_JJJJ_KENNUNG at all. Example: a B row with RENU 4711 and an R row with RENU 4711
        /// and id 10 give the B row's items REF_RECH_ID 10.
        /// </summary>
        private void ErmittelRefRechID()
        {
            Dictionary<string, long> dic_RECH = new Dictionary<string, long>();
            Dictionary<long, string> dic_ID_RECH_ID = new Dictionary<long, string>();

            // Two R rows with the same RENU, or two rows with the same ID_RECH, make
            // Dictionary.Add throw.
            foreach (System.Data.DataRow r in ds_Ziel.Tables["RECH_JJJJ_KENNUNG"].Rows)
            {
                if (r["CH_TYP_RB"].ToString() == "R")
                {
                    dic_RECH.Add(r["RENU"].ToString(), (long)r["ID_RECH"]);
                }

                dic_ID_RECH_ID.Add((long)r["ID_RECH"], r["RENU"].ToString());
            }

            foreach (System.Data.DataRow r in ds_Ziel.Tables["EPOS"].Rows)
            {
                long lon_RECH_ID = (long)r["RECH_ID"];
                if (dic_ID_RECH_ID.ContainsKey(lon_RECH_ID))
                {
                    string sRENU = dic_ID_RECH_ID[lon_RECH_ID];
                    if (dic_RECH.ContainsKey(sRENU)) // Dictionary
                    {
                        r["REF_RECH_ID"] = dic_RECH[sRENU];
                    }
                    else // Beleg ohne Rechnungsbezug
                    {
                        r["REF_RECH_ID"] = -1;
                    }

                    
                }
                else
                {
                    r["REF_RECH_ID"] = -2;
                }
            }
        }

        #endregion RefIDDerRechID  in Tabelle Epos

        #region SpeicherDatabase

        /// <summary>
        /// Merges the parts of split messages. For every distinct ID_RECH in dt_TeiNachrichtSegment
        /// it adds up the amounts of all that invoice's part rows. It then deletes the invoice's
        /// RECH_JJJJ_GEBUEHREN rows in the DataSet and inserts one row with the sums. Parts with
        /// FIX 10.00 and 5.50 give one row with FIX 15.50.
        /// </summary>
        protected override void EsSindTeilÜbermittelteNachrichtenVorhanden()
        {
            decimal lon_ALIB = 0, lon_MPAY = 0, lon_FIX = 0, lon_UST_FIX = 0,
            lon_VAR = 0, lon_UST_VAR = 0, lon_FREMD = 0, lon_UST_FREMD = 0,
            lon_GUTSCHRIFT = 0, lon_UST_GUTSCHRIFT = 0, lon_RABATT = 0,
            lon_UST_RABATT = 0, lon_EIN = 0, lon_UST_EIN = 0, lon_NETTO = 0,
            lon_UST = 0, lon_BRUTTO = 0, lon_USTPFL = 0, lon_GESAMT = 0;

            string waehrung = string.Empty;

            // ToTable(true, ...) returns each ID_RECH once; rows with a DBNull id are skipped.
            System.Data.DataTable tbl = this.dt_TeiNachrichtSegment.DefaultView.ToTable(true, "ID_RECH");

            foreach (System.Data.DataRow row in tbl.Rows)
            {
                long lon_ID_RECH = -1;
                if (row["ID_RECH"] != System.DBNull.Value)
                {
                    lon_ID_RECH = (long)row["ID_RECH"];
                }

                else
                {
                    continue;
                }

                System.Data.DataRow[] rows = dt_TeiNachrichtSegment.Select("ID_RECH = " + lon_ID_RECH);

                foreach (System.Data.DataRow temp_row in rows)
                {

                    // DBNull counts as 0. The currency comes from the last part row.
                    lon_ALIB += temp_row["ALIB"] != System.DBNull.Value ? (decimal)temp_row["ALIB"] : 0;
                    lon_MPAY += temp_row["MPAY"] != System.DBNull.Value ? (decimal)temp_row["MPAY"] : 0;
                    lon_FIX += temp_row["FIX"] != System.DBNull.Value ? (decimal)temp_row["FIX"] : 0;
                    lon_UST_FIX += temp_row["UST_FIX"] != System.DBNull.Value ? (decimal)temp_row["UST_FIX"] : 0;

                    lon_VAR += temp_row["VAR"] != System.DBNull.Value ? (decimal)temp_row["VAR"] : 0;
                    lon_UST_VAR += temp_row["UST_VAR"] != System.DBNull.Value ? (decimal)temp_row["UST_VAR"] : 0;

                    lon_FREMD += temp_row["FREMD"] != System.DBNull.Value ? (decimal)temp_row["FREMD"] : 0;
                    lon_UST_FREMD += temp_row["UST_FREMD"] != System.DBNull.Value ? (decimal)temp_row["UST_FREMD"] : 0;

                    lon_GUTSCHRIFT += temp_row["GUTSCHRIFT"] != System.DBNull.Value ? (decimal)temp_row["GUTSCHRIFT"] : 0;
                    lon_UST_GUTSCHRIFT += temp_row["UST_GUTSCHRIFT"] != System.DBNull.Value ? (decimal)temp_row["UST_GUTSCHRIFT"] : 0;

                    lon_RABATT += temp_row["RABATT"] != System.DBNull.Value ? (decimal)temp_row["RABATT"] : 0;
                    lon_UST_RABATT += temp_row["UST_RABATT"] != System.DBNull.Value ? (decimal)temp_row["UST_RABATT"] : 0;

                    lon_EIN += temp_row["EIN"] != System.DBNull.Value ? (decimal)temp_row["EIN"] : 0;
                    lon_UST_EIN += temp_row["UST_EIN"] != System.DBNull.Value ? (decimal)temp_row["UST_EIN"] : 0;

                    lon_NETTO += temp_row["NETTO"] != System.DBNull.Value ? (decimal)temp_row["NETTO"] : 0;
                    lon_UST += temp_row["UST"] != System.DBNull.Value ? (decimal)temp_row["UST"] : 0;
                    lon_BRUTTO += temp_row["BRUTTO"] != System.DBNull.Value ? (decimal)temp_row["BRUTTO"] : 0;

                    lon_USTPFL += temp_row["USTPFL"] != System.DBNull.Value ? (decimal)temp_row["USTPFL"] : 0;

                    lon_GESAMT += temp_row["GESAMT"] != System.DBNull.Value ? (decimal)temp_row["GESAMT"] : 0;

                    waehrung = temp_row["WAEHRUNG"].ToString();
                }

                // Delete only marks the DataSet rows; the single summed row inserted below
                // replaces them.
                System.Data.DataRow[] rechGebuehren = ds_Ziel.Tables["RECH_JJJJ_GEBUEHREN"].Select("RECH_ID = " + lon_ID_RECH);

                for (int i = 0; i < rechGebuehren.Length; i++)
                {
                    rechGebuehren[i].Delete();
                }

                List<string> cols_GEB = new List<string>();
                List<object> inp_Wert_GEB = new List<object>();
                List<object> typ_Wert_GEB = new List<object>();
                List<string> key_GEB = new List<string>();

                cols_GEB.Add("RECH_ID");
                inp_Wert_GEB.Add(lon_ID_RECH);
                typ_Wert_GEB.Add(lon_ID_RECH);
                key_GEB.Add("RECH_ID");

                cols_GEB.Add("MKST");
                inp_Wert_GEB.Add("0");
                typ_Wert_GEB.Add("0");

                cols_GEB.Add("ALIB");
                inp_Wert_GEB.Add(lon_ALIB);
                typ_Wert_GEB.Add(lon_ALIB);

                cols_GEB.Add("MPAY");
                inp_Wert_GEB.Add(lon_MPAY);
                typ_Wert_GEB.Add(lon_MPAY);
                
                cols_GEB.Add("FIX");
                inp_Wert_GEB.Add(lon_FIX);
                typ_Wert_GEB.Add(lon_FIX);
                
                cols_GEB.Add("UST_FIX");
                inp_Wert_GEB.Add(lon_UST_FIX);
                typ_Wert_GEB.Add(lon_UST_FIX);
                
                cols_GEB.Add("VAR");
                inp_Wert_GEB.Add(lon_VAR);
                typ_Wert_GEB.Add(lon_VAR);
                
                cols_GEB.Add("UST_VAR");
                inp_Wert_GEB.Add(lon_UST_VAR);
                typ_Wert_GEB.Add(lon_UST_VAR);
                
                cols_GEB.Add("FREMD");
                inp_Wert_GEB.Add(lon_FREMD);
                typ_Wert_GEB.Add(lon_FREMD);

                cols_GEB.Add("UST_FREMD");
                inp_Wert_GEB.Add(lon_UST_FREMD);
                typ_Wert_GEB.Add(lon_UST_FREMD);

                cols_GEB.Add("GUTSCHRIFT");
                inp_Wert_GEB.Add(lon_GUTSCHRIFT);
                typ_Wert_GEB.Add(lon_GUTSCHRIFT);
                
                cols_GEB.Add("UST_GUTSCHRIFT");
                inp_Wert_GEB.Add(lon_UST_GUTSCHRIFT);
                typ_Wert_GEB.Add(lon_UST_GUTSCHRIFT);
                
                cols_GEB.Add("RABATT");
                inp_Wert_GEB.Add(lon_RABATT);
                typ_Wert_GEB.Add(lon_RABATT);
                
                cols_GEB.Add("UST_RABATT");
                inp_Wert_GEB.Add(lon_UST_RABATT);
                typ_Wert_GEB.Add(lon_UST_RABATT);
                
                cols_GEB.Add("EIN");
                inp_Wert_GEB.Add(lon_EIN);
                typ_Wert_GEB.Add(lon_EIN);
                
                cols_GEB.Add("UST_EIN");
                inp_Wert_GEB.Add(lon_UST_EIN);
                typ_Wert_GEB.Add(lon_UST_EIN);
                
                cols_GEB.Add("NETTO");
                inp_Wert_GEB.Add(lon_NETTO);
                typ_Wert_GEB.Add(lon_NETTO);
                
                cols_GEB.Add("UST");
                // Only UST and BRUTTO are rounded, to the configured number of decimal places.
                inp_Wert_GEB.Add(Math.Round(lon_UST, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0)));
                typ_Wert_GEB.Add(lon_UST);
                
                cols_GEB.Add("BRUTTO");
                inp_Wert_GEB.Add(Math.Round(lon_BRUTTO, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0)));
                typ_Wert_GEB.Add(lon_BRUTTO);
                
                cols_GEB.Add("UEBERTRAG");
                // UEBERTRAG is not summed; it takes the current M_Rech_UEBERTRAG.
                inp_Wert_GEB.Add(M_Rech_UEBERTRAG);
                typ_Wert_GEB.Add(M_Rech_UEBERTRAG );
                
                cols_GEB.Add("USTPFL");
                inp_Wert_GEB.Add(lon_USTPFL);
                typ_Wert_GEB.Add(lon_USTPFL);
                
                cols_GEB.Add("GESAMT");
                inp_Wert_GEB.Add(lon_GESAMT);
                typ_Wert_GEB.Add(lon_GESAMT);

                cols_GEB.Add("WAEHRUNG");
                inp_Wert_GEB.Add((waehrung ?? ""));
                typ_Wert_GEB.Add((waehrung ?? ""));

                lon_ID_Rech_GEB = Comand.InsertDataGetNewId("RECH_JJJJ_GEBUEHREN",
                            cols_GEB, typ_Wert_GEB, inp_Wert_GEB, "ID_RECH_JJJJ_GEB", null);


                // The sums are reset so the next ID_RECH starts from zero.
                lon_ALIB = 0; lon_MPAY = 0; lon_FIX = 0; lon_UST_FIX = 0;
                lon_VAR = 0; lon_UST_VAR = 0; lon_FREMD = 0; lon_UST_FREMD = 0;
                lon_GUTSCHRIFT = 0; lon_UST_GUTSCHRIFT = 0; lon_RABATT = 0;
                lon_UST_RABATT = 0; lon_EIN = 0; lon_UST_EIN = 0; lon_NETTO = 0;
                lon_UST = 0; lon_BRUTTO = 0; lon_USTPFL = 0; lon_GESAMT = 0;

                waehrung = string.Empty;

                oLogDatei.Log("Start Teil-Übermittelte Nachrichten", enum_State_LOG.Normal);

                // Logs the IN_FOLGE of every part row, once for each merged invoice.
                dt_TeiNachrichtSegment.DefaultView.Sort = "ID_RECH ASC,IN_FOLGE ASC";

                for (int i = 0; i < dt_TeiNachrichtSegment.Rows.Count; i++)
                {
                    oLogDatei.Log("RechID: " + dt_TeiNachrichtSegment.Rows[i]["IN_FOLGE"].ToString(), enum_State_LOG.Normal);
                }

                oLogDatei.Log("Ende Teil-Übermittelte Nachrichten", enum_State_LOG.Normal);
            }
        }

        /// <summary>
        /// Ist eine abstrakte Prozedur die Zwingend aufgerufen werden muss!
        /// Speichert das gef?llte DAtaSet in der DB.
        /// </summary>
        override public void SpeichernDataSet()
        {
            DS_SPEICHERN();
        }




        /// <summary>
        /// Copies every table of Comand.ds into the database table of the same name, only when
        /// Comand does not write directly. It first switches IDENTITY_INSERT on for tables that are
        /// in dic_IDs and have an identity column. It then copies with KeepIdentity, so ids
        /// assigned in the DataSet stay. Afterwards it switches IDENTITY_INSERT off and reseeds the
        /// identity to the dic_IDs value, so later inserts continue after it.
        /// </summary>
        private void DS_SPEICHERN()
        {
            if (!Comand.bo_SchreibeZuDB)
            {
                foreach (System.Data.DataTable dt in Comand.ds.Tables)
                {
                    // The query returns 1 when the table has an identity column.
                    long getValue = Comand.UpdateDataTableGetNewId("select cast(ic.is_identity as bigint) from sys.tables t " +
                        "left join sys.identity_columns ic on t.object_id = ic.object_id " +
                        "where t.name = '" + dt.TableName + "'");

                    oLogDatei.Log("Beginne Import von " + dt.TableName + " mit " + dt.Rows.Count + " Zeilen " + (Comand.dic_IDs.ContainsKey(dt.TableName) ? "mit " : "ohne ") + "Primärschlüssel");

                    if (Comand.dic_IDs.ContainsKey(dt.TableName))
                    {
                        if (getValue == 1)
                        { 
                            Comand.UpdateDataTable("SET IDENTITY_INSERT " + dt.TableName + " ON");
                        }
                    }

                    System.Data.SqlClient.SqlBulkCopyOptions options = new System.Data.SqlClient.SqlBulkCopyOptions();
                    options = System.Data.SqlClient.SqlBulkCopyOptions.KeepIdentity;

                    System.Data.SqlClient.SqlBulkCopy bulkCopy = new System.Data.SqlClient.SqlBulkCopy((System.Data.SqlClient.SqlConnection)Comand.Connection, options, null);
                    bulkCopy.DestinationTableName = dt.TableName;
                    // Timeout in seconds.
                    bulkCopy.BulkCopyTimeout = 50000;

                    // Columns are mapped by name, so DataSet column names have to match the
                    // database.
                    foreach (System.Data.DataColumn dc in dt.Columns)
                        bulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(dc.ColumnName, dc.ColumnName));

                    // The connection is open only for the copy. finally closes it, also after an
                    // error, which is rethrown.
                    try
                    {
                        Comand.Connection.Open();
                        bulkCopy.WriteToServer(dt);
                    }

                    catch (Exception) { throw; }

                    finally { Comand.Connection.Close(); }

                    if (Comand.dic_IDs.ContainsKey(dt.TableName))
                    {
                        if (getValue == 1)
                        {
                            Comand.UpdateDataTable("SET IDENTITY_INSERT " + dt.TableName + " OFF");
                            Comand.UpdateDataTable("DBCC CHECKIDENT (" + dt.TableName + ", reseed, " + Comand.dic_IDs[dt.TableName] + ")");
                        }
                    }

                    oLogDatei.Log("Import abgeschlossen!");
            }


        }
        }


        #endregion SpeicherDatabase

        #region ArchivDatenausWerten

        /// <summary>
        /// Only an ALC whose element 1 is "H" is used. Component 3 of element 5 becomes a new
        /// ls_ALC entry, and component 4, when present, is appended to it. IsALC then sends the
        /// following date details to that entry. Element 5 needs at least four components.
        /// </summary>
        private void D_ALC(List<string> sEdiZeile)
        {
            if (sEdiZeile[1].Equals("H"))
            {
                IsALC = true;
                List<string> les = explode(cES, sEdiZeile[5], true, cRI);
                ls_ALC.AddWithCheck(les[3]);

                    IsALC = true;
                    if (les.Count > 4)
                    {
                        if (ls_ALC.Count > 0 )
                        {
                            ls_ALC[ls_ALC.Count - 1] += les[4];
                        }
                        
                    }

            }
        }

        /// <summary>
        /// Checks the interchange trailer. Element 2 has to be
        /// "&lt;Kennung&gt;/&lt;Übertragung&gt;" with the same values as UNB element 5, such as
        /// "ABC/0007". A mismatch is reported through doError and processing continues. An element
        /// 2 without a slash makes Substring throw.
        /// </summary>
        private void S_UNZ(List<string> sEdiZeile)
        {
            Int64 lon_Anzahl = Int64.Parse(sEdiZeile[1]);
            string sData = sEdiZeile[2].Substring(0, sEdiZeile[2].IndexOf(@"/"));
            string sUebertragung = sEdiZeile[2].Substring(sEdiZeile[2].IndexOf(@"/") + 1);

            if (sKennung.Equals(sData))
            { }
            else
            {
                doError("Unbekannntes elemnet in UNZ!");
            }

            if (this.sUebertragung.Equals(sUebertragung))
            { }
            else
            {
                doError("Nicht Gleiche Nachrichten übermittlung.");
            }

            oLogDatei.Log("Übertragung:" + sData + sUebertragung + " besteht aus " + lon_Anzahl + " Nachrichten");
        }

        /// <summary>
        /// Element 2 has to start with sKennung, and the rest is parsed as the message number:
        /// Kennung "ABC" and "ABC17" give 17.
        /// </summary>
        private void S_UNT(List<string> sEdiZeile, long lonMaxAnzahlEdiZeile)
        {

            Int64 lon_Segmente = Int64.Parse(sEdiZeile[1]);
            string str_Nachricht = sEdiZeile[2].Substring(0, sKennung.Length);
            Int64 lon_NachrichtID = Int64.Parse(sEdiZeile[2].Substring(sKennung.Length));

            if (lon_NachrichtID.Equals(c))
            {
                UpdateCurrentFileFromTheFileList(Int64.Parse(c), d);
            }

            // Clears the message state. S_SCHREIBEN(true) has already closed the writers, so only
            // the references are dropped here.
            lon_Adress_SE_ID = 0;
            lon_Adress_BY_ID = 0;
            lon_Adress_IV_ID = 0;
            lon_Adress_PK_ID = 0;
            sH_FTX = string.Empty;
            leereSpeicher();
            fEDIBelegDatei = null;
            fEDIDeckblattDatei = null;
            fEDIAllesDatei = null;
        }

        /// <summary>
        /// Handles summary TAX with qualifier 3 only. VAT, VTP, 001 and 193 read the rate from
        /// component 3 of element 5, and VAT also sets bisSTAX. FRE is ignored. Code E in element 6
        /// adds a reverse-charge note to ls_ZusatzText.
        /// </summary>
        private void S_TAX(List<string> sEdiZeile)
        {
            if (sEdiZeile[1].Equals(@"3"))
            {
                List<string> les;
                switch (sEdiZeile[2])
                {
                    case "VAT":
                         les = explode(cES, sEdiZeile[5], true, cRI);
                        deUmsatzsteuerDritte = StringToDecimal(les[3]);
                        bisSTAX = true;
                        break;
                   case "VTP":
                    case "001":
                    case "193":
                         les = explode(cES, sEdiZeile[5], true, cRI);
                        deUmsatzsteuerDritte = StringToDecimal(les[3]);
                        break;

                    case "FRE":
                        break;
                }
                if ( sEdiZeile.Count > 6)
                {
                    if (sEdiZeile[6].Equals("E"))
                    {
                        ls_ZusatzText.Add("Positionen ReverseCharge Inland wird CODE E ausgewiesen. (Wiederverkäufer)");
                    }
                }


            }
        }

        /// <summary>
        /// Resolves the invoice key in three steps and returns the RECH_JJJJ_KENNUNG id, also kept
        /// in lon_ID_Rech. First the RFN row, keyed by sender code, sender id and office id. Then
        /// the STAM_BKTO row keyed by m_bkto, or null without one. Last the KENNUNG row, keyed by
        /// type, RFN, FKTO, BKTO and RENU. "R" rows use m_bkto as FKTO and "B" rows use m_fkto.
        /// </summary>
        private Int64 get_ID_Rech(string str_RechnungBeleg)
        {


            #region RFN
            // Each write uses four parallel lists: column names, type values, input values and key
            // columns. An entry at index i belongs to column i in every list, so entries have to
            // be added in the same order.
            List<string> cols_RFN = new List<string>();
            List<object> inp_Wert_RFN = new List<object>();
            List<object> typ_Wert_RFN = new List<object>();
            List<string> key_RFN = new List<string>();

            cols_RFN.Add("CH_RFN");
            inp_Wert_RFN.Add(h_rfn);
            typ_Wert_RFN.Add((h_rfn ?? ""));
            key_RFN.Add("CH_RFN");

            cols_RFN.Add("SERVICEPROVIDER_ID");
            inp_Wert_RFN.Add(lon_Adress_SE_ID);
            typ_Wert_RFN.Add(lon_Adress_SE_ID);
            key_RFN.Add("SERVICEPROVIDER_ID");

            cols_RFN.Add("AUSKUNFTSSTELLE_ID");
            inp_Wert_RFN.Add(lon_Adress_PK_ID);
            typ_Wert_RFN.Add(lon_Adress_PK_ID);
            key_RFN.Add("AUSKUNFTSSTELLE_ID");

            lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", cols_RFN, typ_Wert_RFN, inp_Wert_RFN, "ID_RFN", key_RFN.ToArray());
            #endregion
            #region BKTO
            // Without a customer account no STAM_BKTO row is touched, and BKTO_ID is written as
            // DBNull.
            if(!m_bkto.Equals(string.Empty))
            {
            List<string> cols_BKTO = new List<string>();
            List<object> inp_Wert_BKTO = new List<object>();
            List<object> typ_Wert_BKTO = new List<object>();
            List<string> key_BKTO = new List<string>();

            cols_BKTO.Add("VC_NAME");
            inp_Wert_BKTO.Add(m_bkto);
            typ_Wert_BKTO.Add((m_bkto ?? ""));
            key_BKTO.Add("VC_NAME");

            lon_ID_BKTO =  Comand.UpdateDataGetId("STAM_BKTO", cols_BKTO, typ_Wert_BKTO, inp_Wert_BKTO, "ID_BKTO", key_BKTO.ToArray());
            }

            else
            {
                lon_ID_BKTO = null;
            }
            #endregion
            #region RECH_JJJJ_KENNUNG
            List<string> cols_RK = new List<string>();
            List<object> inp_Wert_RK = new List<object>();
            List<object> typ_Wert_RK = new List<object>();
            List<string> key_RK = new List<string>();

            cols_RK.Add("CH_TYP_RB");
            inp_Wert_RK.Add(str_RechnungBeleg);
            typ_Wert_RK.Add((str_RechnungBeleg ?? ""));
            key_RK.Add("CH_TYP_RB");

            cols_RK.Add("RFN_ID");
            inp_Wert_RK.Add(lon_ID_RFN);
            typ_Wert_RK.Add(lon_ID_RFN);
            key_RK.Add("RFN_ID");

            cols_RK.Add("FKTO");
            typ_Wert_RK.Add(string.Empty);

            if(str_RechnungBeleg.Equals("R"))
            {
                inp_Wert_RK.Add(m_bkto);
            }

            else
            {
                inp_Wert_RK.Add(m_fkto);
            }

            key_RK.Add("FKTO");

            cols_RK.Add("BKTO_ID");
            if(lon_ID_BKTO != null)
            {
                inp_Wert_RK.Add(lon_ID_BKTO.Value);
            }

            else
            {
                inp_Wert_RK.Add(DBNull.Value);
            }
            // The type list gets 0L where the value is DBNull, so every position keeps a non-null
            // typed entry.
            typ_Wert_RK.Add(0L);
            key_RK.Add("BKTO_ID");

            cols_RK.Add("RENU");
            inp_Wert_RK.Add(m_renu);
            typ_Wert_RK.Add((m_renu ?? ""));
            key_RK.Add("RENU");

            // An invoice date is required; without one doError reports and an exception ends the
            // call.
            if (m_datum != null)
            {
                cols_RK.Add("DA_RECHDATUM");
                inp_Wert_RK.Add(((DateTime)m_datum).ToShortDateString());
                typ_Wert_RK.Add((((DateTime)m_datum).ToShortDateString() ?? ""));

            }

            else
            {

                doError("Kein RechnungsDatum gesetzt!");
                Console.WriteLine("Kein RechnungsDatum gesetzt!");
                throw new Exception("Kein RechnungsDatum gesetzt!");
            }

            cols_RK.Add("CH_RECHJAHR");
            inp_Wert_RK.Add(sm_RechJahr);
            typ_Wert_RK.Add((sm_RechJahr ?? ""));

            cols_RK.Add("CH_RECHMONAT");
            inp_Wert_RK.Add(sm_RechMonat);
            typ_Wert_RK.Add((sm_RechMonat ?? ""));

            // STAM_JJJJ_ID starts as DBNull. B_SPEICHERN replaces it through the lists saved below
            // when it writes master data.
            cols_RK.Add("STAM_JJJJ_ID");
            inp_Wert_RK.Add(DBNull.Value);
            typ_Wert_RK.Add(0L);

            lon_ID_Rech = Comand.UpdateDataGetId("RECH_JJJJ_KENNUNG", cols_RK, typ_Wert_RK, inp_Wert_RK, "ID_RECH", key_RK.ToArray());

            // für Stammdaten ermittlung
            strTempSpalten_letzteRechKennung = cols_RK;
            // The lists are stored by reference, not copied, so a later change to an entry changes
            // what the next rewrite of this row sends.
            objTempWerte_letzteRechKennung = inp_Wert_RK;
            objTempType_letzteRechKennung = typ_Wert_RK;
            strTempKeySpalten_letzteRechKennung = key_RK;


            // SetzeINFOTabellen receives the billing year and month of this invoice.
            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat, Comand);
            #endregion

            // When the input file has an EDI_DATEI id, the invoice is linked to it once: the link
            // row is inserted only when the lookup returns a negative id.
            if (lon_IDausEDI_DATEI != null)
            {

                List<string> cols_RED = new List<string>();
                List<object> inp_Wert_RED = new List<object>();
                List<object> typ_Wert_RED = new List<object>();
                List<string> key_RED = new List<string>();

                cols_RED.Add("RECH_ID");
                inp_Wert_RED.Add(lon_ID_Rech);
                typ_Wert_RED.Add(lon_ID_Rech);
                key_RED.Add("RECH_ID");

                cols_RED.Add("RECH_EDI_ID");
                inp_Wert_RED.Add(lon_IDausEDI_DATEI);
                typ_Wert_RED.Add(lon_IDausEDI_DATEI != null ? lon_IDausEDI_DATEI : 0);
                key_RED.Add("RECH_EDI_ID");

                if (Comand.getIDbyString("RECH_JJJJ_EDI_DATEIEN", cols_RED.ToArray(), inp_Wert_RED.ToArray(), "RECH_ID", key_RED.ToArray()) < 0)
                {
                    Comand.InsertData("RECH_JJJJ_EDI_DATEIEN", cols_RED, typ_Wert_RED, inp_Wert_RED, key_RED);
                }
            }


            return lon_ID_Rech;
        }

        /// <summary>
        /// Saves the invoice at UNT. It writes RECH_JJJJ_KENNUNG of type R, its type bits in
        /// RECH_JJJJ_TYP, one RECH_JJJJ_GEBUEHREN row with the M_Rech_* amounts, a part row for
        /// split messages and the RECH_JJJJ_DATEN row. Over the record limit it only counts the
        /// invoice. In every case it ends by resetting the item flags and calling leereSpeicher.
        /// </summary>
        private void R_SPEICHERN()
        {
            if (!bool_CountRecordsAfertECO)
            {
                if (bELSY)
                {
                    if (m_datum != null)
                    {
                        // Takes four characters from position 2 of the culture's short date
                        // string.
                        m_rechendate = ((DateTime)m_datum).ToShortDateString().Substring(2, 4);
                    }
                }


                // Collective overviews (383) are dropped entirely under Nicht_Einlesen. Under
                // Nur_Einlesen they are kept, but all invoice amounts are zeroed and the item
                // amount moves to the unit price, so they add nothing to any total.
                if (m_rfn.Equals(@"383") && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_DTM, 0) == enum_Konverter_Sammelrechnung.Nicht_Einlesen)
                {
                    be_erstre = false;
                    be_schlussre = false;
                    be_aenderung = false;
                    leereSpeicher();
                    return;
                }

                if (m_rfn.Equals("383") && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_DTM, 0) == enum_Konverter_Sammelrechnung.Nur_Einlesen)
                {
                    e_epreis = e_gpreis;
                    e_gpreis = 0;

                    M_Rech_MPAY = 0.0M;
                    M_Rech_FIX = 0.0M;
                    M_Rech_VAR = 0.0M;
                    M_Rech_EIN = 0.0M;
                    M_Rech_FREMD = 0.0M;
                    M_Rech_RABATT = 0.0M;
                    M_Rech_GUTSCHRIFT = 0.0M;
                    M_Rech_NETTO = 0.0M;
                    M_Rech_USTPFL = 0.0M;
                    M_Rech_USTFIX = 0.0M;
                    M_Rech_USTVAR = 0.0M;
                    M_Rech_USTEIN = 0.0M;
                    M_Rech_USTFREMD = 0.0M;
                    M_Rech_USTRABATT = 0.0M;
                    M_Rech_USTGUTSCHR = 0.0M;
                    M_Rech_UST = 0.0M;
                    M_Rech_BRUTTO = 0.0M;
                    M_Rech_UEBERTRAG = 0.0M;
                    M_Rech_GESAMT = 0.0M;
                }

                this.lon_ID_Rech = get_ID_Rech("R");

                enum_RECHSTATE state = enum_RECHSTATE.NULL;
                string[] cols_Rechtyp = new string[] { "RECH_ID", "IN_RECHTYP" };
                object[] valu_Rechtyp = new object[] { this.lon_ID_Rech, null };
                object[] typ_Rechtyp = new object[] { this.lon_ID_RFN, null };
                // The type bits add up. With be_erstre set and d equal to "F" the state is
                // Rechnung | Erstrechnung | TeilNachrichten | letzteTeilsendung.
                state |= enum_RECHSTATE.Rechnung;

                if (this.be_erstre) { state |= enum_RECHSTATE.Erstrechnung; }
                if (this.be_aenderung) { state |= enum_RECHSTATE.Aenderung; }
                if (this.be_schlussre) { state |= enum_RECHSTATE.Schlussrechnung; }

                if(m_rfn.Equals("383"))
                {
                    if((enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_DTM, 0) == enum_Konverter_Sammelrechnung.Nur_Einlesen)
                    {
                        state |= enum_RECHSTATE.Sammel;
                    }
                }



                if (c != null)
                {
                    state |= enum_RECHSTATE.TeilNachrichten;

                    if(d.Equals("C"))
                    {
                        state |= enum_RECHSTATE.ersteTeilsendung;
                    }

                    if (d.Equals("F"))
                    {
                        state |= enum_RECHSTATE.letzteTeilsendung;
                    }  
                }

                valu_Rechtyp[1] = (long)state;
                typ_Rechtyp[1] = state;
                Comand.UpdateData("RECH_JJJJ_TYP", cols_Rechtyp, typ_Rechtyp, valu_Rechtyp, "RECH_ID", this.lon_ID_Rech);          


                // The invoice amounts row is always inserted, never updated. UST and BRUTTO are
                // rounded to the configured decimals; the other amounts are written as they are.
                List<string> cols = new List<string>();
                List<object> inp_Wert = new List<object>();
                List<object> typ_Wert = new List<object>();
                List<string> key = new List<string>();

                cols.Add("RECH_ID");
                inp_Wert.Add(lon_ID_Rech);
                typ_Wert.Add(lon_ID_Rech);
                key.Add("RECH_ID");

                cols.Add("MKST");
                inp_Wert.Add("0");
                typ_Wert.Add("0");

                cols.Add("ALIB");
                inp_Wert.Add(M_Rech_ALIB);
                typ_Wert.Add(M_Rech_ALIB);

                cols.Add("MPAY");
                inp_Wert.Add(M_Rech_MPAY);
                typ_Wert.Add(M_Rech_MPAY);

                cols.Add("FIX");
                inp_Wert.Add(M_Rech_FIX);
                typ_Wert.Add(M_Rech_FIX);

                cols.Add("UST_FIX");
                inp_Wert.Add(M_Rech_USTFIX);
                typ_Wert.Add(M_Rech_USTFIX);

                cols.Add("VAR");
                inp_Wert.Add(M_Rech_VAR);
                typ_Wert.Add(M_Rech_VAR);

                cols.Add("UST_VAR");
                inp_Wert.Add(M_Rech_USTVAR);
                typ_Wert.Add(M_Rech_USTVAR);

                cols.Add("FREMD");
                inp_Wert.Add(M_Rech_FREMD);
                typ_Wert.Add(M_Rech_FREMD);

                cols.Add("UST_FREMD");
                inp_Wert.Add(M_Rech_USTFREMD);
                typ_Wert.Add(M_Rech_USTFREMD);

                cols.Add("GUTSCHRIFT");
                inp_Wert.Add(M_Rech_GUTSCHRIFT);
                typ_Wert.Add(M_Rech_GUTSCHRIFT);

                cols.Add("UST_GUTSCHRIFT");
                inp_Wert.Add(M_Rech_USTGUTSCHR);
                typ_Wert.Add(M_Rech_USTGUTSCHR);

                cols.Add("RABATT");
                inp_Wert.Add(M_Rech_RABATT);
                typ_Wert.Add(M_Rech_RABATT);

                cols.Add("UST_RABATT");
                inp_Wert.Add(M_Rech_USTRABATT);
                typ_Wert.Add(M_Rech_USTRABATT);

                cols.Add("EIN");
                inp_Wert.Add(M_Rech_EIN);
                typ_Wert.Add(M_Rech_EIN);

                cols.Add("UST_EIN");
                inp_Wert.Add(M_Rech_USTEIN);
                typ_Wert.Add(M_Rech_USTEIN);

                cols.Add("NETTO");
                inp_Wert.Add(M_Rech_NETTO);
                typ_Wert.Add(M_Rech_NETTO);

                cols.Add("UST");
                inp_Wert.Add(Math.Round(M_Rech_UST, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0)));
                typ_Wert.Add(M_Rech_UST);

                cols.Add("BRUTTO");
                inp_Wert.Add(Math.Round(M_Rech_BRUTTO, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0)));
                typ_Wert.Add(M_Rech_BRUTTO);

                cols.Add("UEBERTRAG");
                inp_Wert.Add(M_Rech_UEBERTRAG);
                typ_Wert.Add(M_Rech_UEBERTRAG);

                cols.Add("USTPFL");
                inp_Wert.Add(M_Rech_USTPFL);
                typ_Wert.Add(M_Rech_USTPFL);

                cols.Add("GESAMT");
                inp_Wert.Add(M_Rech_GESAMT);
                typ_Wert.Add(M_Rech_GESAMT);

                cols.Add("WAEHRUNG");
                inp_Wert.Add(m_waehrung);
                typ_Wert.Add((m_waehrung ?? ""));

                this.lon_ID_Rech_GEB =  Comand.InsertDataGetNewId("RECH_JJJJ_GEBUEHREN",
                            cols, typ_Wert, inp_Wert, "ID_RECH_JJJJ_GEB", null);


                // A split message (c other than "0") also records its amounts in
                // dt_TeiNachrichtSegment, and EsSindTeilÜbermittelteNachrichtenVorhanden later
                // merges those rows per ID_RECH. The row ID is the current row count plus 1.
                if ((this.dt_TeiNachrichtSegment != null) && (c != null) && !c.Equals(@"0"))
                {
                    System.Data.DataRow row = this.dt_TeiNachrichtSegment.NewRow();
                    row["ID"] = this.dt_TeiNachrichtSegment.Rows.Count + 1;
                    row["ID_RECH"] = lon_ID_Rech;
                    row["IN_FOLGE"] = long.Parse(c);
                    row["CH_TYP"] = d;
                    row["ALIB"] = M_Rech_ALIB;
                    row["MPAY"] = M_Rech_MPAY;
                    row["FIX"] = M_Rech_FIX;
                    row["UST_FIX"] = M_Rech_USTFIX;
                    row["VAR"] = M_Rech_VAR;
                    row["UST_VAR"] = M_Rech_USTVAR;
                    row["FREMD"] = M_Rech_FREMD;
                    row["UST_FREMD"] = M_Rech_USTFREMD;
                    row["GUTSCHRIFT"] = M_Rech_GUTSCHRIFT;
                    row["UST_GUTSCHRIFT"] = M_Rech_USTGUTSCHR;
                    row["RABATT"] = M_Rech_RABATT;
                    row["UST_RABATT"] = M_Rech_USTRABATT;
                    row["EIN"] = M_Rech_EIN;
                    row["UST_EIN"] = M_Rech_USTEIN;
                    row["NETTO"] = M_Rech_NETTO;
                    row["UST"] = M_Rech_UST;
                    row["BRUTTO"] = M_Rech_BRUTTO;
                    row["UEBERTRAG"] = M_Rech_UEBERTRAG;
                    row["USTPFL"] = M_Rech_USTPFL;                    
                    row["GESAMT"] = M_Rech_GESAMT;
                    row["WAEHRUNG"] = (m_waehrung ?? "");


                    dt_TeiNachrichtSegment.Rows.Add(row);
                }


                cols = new List<string>();
                inp_Wert = new List<object>();
                typ_Wert = new List<object>();
                key = new List<string>();

                cols.Add("RECH_ID");
                inp_Wert.Add(lon_ID_Rech);
                typ_Wert.Add(lon_ID_Rech);
                key.Add("RECH_ID");

                // Only columns with a value are added, so a missing value is never sent as an
                // empty one.
                if (!m_kundennr.Equals(string.Empty))
                {
                    cols.Add("KUNDENNR");
                    inp_Wert.Add(m_kundennr);
                    typ_Wert.Add((m_kundennr ?? ""));
                }

                if (m_vondate != null)
                {
                    cols.Add("VONDATE");
                    inp_Wert.Add(((DateTime)m_vondate).ToShortDateString());
                    typ_Wert.Add((((DateTime)m_vondate).ToShortDateString() ?? ""));
                }

                if (m_bisdate != null)
                {
                    cols.Add("BISDAT");
                    inp_Wert.Add(((DateTime)m_bisdate).ToShortDateString());
                    typ_Wert.Add((((DateTime)m_bisdate).ToShortDateString() ?? ""));
                }

                if (!(m_hauptrfn.Equals(string.Empty)))
                {
                    cols.Add("HAUPTRFN");
                    inp_Wert.Add(m_hauptrfn);
                    typ_Wert.Add((m_hauptrfn ?? ""));
                }

                if (m_faellig != null)
                {
                    cols.Add("FAELLIG");
                    inp_Wert.Add(((DateTime)m_faellig).ToShortDateString());
                    typ_Wert.Add((((DateTime)m_faellig).ToShortDateString() ?? ""));
                }

                if (!(m_zahlart.Equals(string.Empty)))
                {
                    cols.Add("ZAHLART");
                    inp_Wert.Add(m_zahlart);
                    typ_Wert.Add((m_zahlart ?? ""));
                }

                // The address IDs are written only when the lookups gave one.
                if (lon_Adress_IV_ID > 0)
                {
                    cols.Add("ADRESSE_ID");
                    inp_Wert.Add(lon_Adress_IV_ID);
                    typ_Wert.Add(lon_Adress_IV_ID);
                }

                if (lon_Adress_BY_ID > 0)
                {
                    cols.Add("VERTRAGSPARTNER_ID");
                    inp_Wert.Add(lon_Adress_BY_ID);
                    typ_Wert.Add(lon_Adress_BY_ID);
                }


                // Inserts RECH_JJJJ_DATEN when no row for this RECH_ID exists and updates it
                // otherwise. lon_ID_Rech is then set from the insert's return value or from the
                // RECH_ID sent.
                if (Comand.getIDbyID("RECH_JJJJ_DATEN", key.ToArray(), (Int64)inp_Wert.ToArray()[0], inp_Wert.ToArray(), "RECH_ID", key.ToArray()) < 0)
                {
                    this.lon_ID_Rech = Comand.InsertDataGetNewId("RECH_JJJJ_DATEN",
                                                    cols, typ_Wert, inp_Wert, "RECH_ID", key.ToArray());

                }

                else
                {
                    Comand.UpdateData("RECH_JJJJ_DATEN", cols.ToArray(), typ_Wert.ToArray(), inp_Wert.ToArray(), "RECH_ID", this.lon_ID_Rech, "RECH_ID", key.ToArray());
                    this.lon_ID_Rech = (Int64)inp_Wert.ToArray()[0];
                }
            }

            else
            {
                // Over the limit the invoice is only counted, for the log in
                // KonvertierenErfolgreichFertig.
                this.lon_TooManyRecordsInRechnung++;
            }

            #region ZusatzCheck

            be_erstre = false;
            be_schlussre = false;
            be_aenderung = false;


            #endregion ZusatzCheck

            leereSpeicher();

        }

        /// <summary>
        /// At UNT (bEnde true) it writes the end block to ALLES and Deckblatt, closes each writer
        /// whose option is set and appends end blocks to the receipt files. At a summary TAX
        /// (false) it writes the totals block to both files, unless bisSTAX is set.
        /// </summary>
        private void S_SCHREIBEN(bool bEnde)
        {
            if(bEnde)
            {
                // Schreibe das Ende f?r Deckblatt und AllenDateien
                schreibedasENDE(fEDIAllesDatei, true);
                schreibedasENDE(fEDIDeckblattDatei, true);

                // A writer is closed only when its option is on; without the option it was never
                // created.
                if (konvertierungsWeg.bo_DetailrechnungAlles)
                {
                    fEDIAllesDatei.Close();
                    fEDIAllesDatei.Dispose();
                }

                if(konvertierungsWeg.bo_DetailrechnungDeckblatt)
                {
                    fEDIDeckblattDatei.Close();
                    fEDIDeckblattDatei.Dispose();
                }

                //NULL Pointen auf die DateiObjekte
                fEDIAllesDatei = null;
                fEDIDeckblattDatei = null;

                // Schreibe die EDIDateien
                schreibedieEnden();
            }

            else
            {
                if (!bisSTAX)
                {
                // schreibeDenSatz clears bSpeichern after writing the full totals block, so the
                // flag is set again before each call to get that block into both files.
                bSpeichern = true;
                // Schreibe Belegsatz expressis verbis in Alles und DeckBlatt
                schreibeDenSatz(fEDIAllesDatei, !bEnde);
                //DeckBlatt
                bSpeichern = true;
                // schreibeDenSatz writes only when the receipt or ALLES option is on, so a
                // Deckblatt on its own gets no totals block here.
                schreibeDenSatz(fEDIDeckblattDatei, !bEnde);
                }
            }
        }

        /// <summary>
        /// Closes the open receipt writer. It then reopens every receipt file of the message in
        /// append mode to add the end block, using schreibedasENDE with false, which leaves out the
        /// tax line. Finally it empties the list.
        /// </summary>
        private void schreibedieEnden()
        {

            if(fEDIBelegDatei != null && konvertierungsWeg.bo_DetailrechnungBeleg)
            {

                fEDIBelegDatei.Close();
                fEDIBelegDatei.Dispose();
                fEDIBelegDatei = null;
            }

            foreach (string sFile in lsEDIBelege)
            {
                if (konvertierungsWeg.bo_DetailrechnungBeleg)
                {
                    fEDIBelegDatei = new StreamWriter(sFile, true);
                    schreibedasENDE(fEDIBelegDatei, false);
                    fEDIBelegDatei.Close();
                    fEDIBelegDatei.Dispose();
                    fEDIBelegDatei = null;
                }
            }

            lsEDIBelege.Clear();
        }



        /// <summary>
        /// Writes one of three blocks, provided the receipt or ALLES option is on and the writer
        /// exists. With bEnde and bSpeichern it writes the full invoice totals, where the ALIB,
        /// MPAY, UEBERTRAG and direct-debit lines appear only when non-zero. With bEnde alone it
        /// writes a single tax line. Without bEnde it writes the receipt's net sum
        /// M_BS_GESAMT_NETTO. The "C" formats use the current culture's currency format.
        /// </summary>
        private void schreibeDenSatz(StreamWriter sw_FileforRechnungsatz, bool bEnde)
        {
            if ((konvertierungsWeg.bo_DetailrechnungBeleg || konvertierungsWeg.bo_DetailrechnungAlles) && (sw_FileforRechnungsatz != null))
            {
                if (bEnde)
                {
                    if (bSpeichern)
                    {
                        bSpeichern = false;
                        sw_FileforRechnungsatz.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                        sw_FileforRechnungsatz.WriteLine(@"                                                         Summe der Positionsbeträge:               " + WaehrungsString(M_Rech_USTPFL.ToString(@"C"), 10, @" ") + @" " + m_waehrung);
                        sw_FileforRechnungsatz.WriteLine(@"                                                         Umsatzsteuer:                             " + WaehrungsString(M_Rech_UST.ToString(@"C"), 10, @" ") + @" " + m_waehrung);
                        sw_FileforRechnungsatz.WriteLine(@"                                                         Brutto:                                   " + WaehrungsString(M_Rech_BRUTTO.ToString(@"C"), 10, @" ") + @" " + m_waehrung);
                        if (M_Rech_ALIB != 0.00M)
                        {
                            sw_FileforRechnungsatz.WriteLine(@"                                                         Andere T-Mobile Leistungen (brutto):      " + WaehrungsString(M_Rech_ALIB.ToString(@"C"), 10, @" ") + @" " + m_waehrung);
                        }
                        if (M_Rech_MPAY != 0.00M)
                        {
                            sw_FileforRechnungsatz.WriteLine(@"                                                         3rd Party Anbieter (brutto):              " + WaehrungsString(M_Rech_MPAY.ToString(@"C"), 10, @" ") + @" " + m_waehrung);
                        }
                        if (M_Rech_UEBERTRAG != 0.00M)
                        {
                            sw_FileforRechnungsatz.WriteLine(@"                                                         Übertrag Vormonat:                        " + WaehrungsString(M_Rech_UEBERTRAG.ToString(@"C"), 10, @" ") + @" " + m_waehrung);
                        }
                        sw_FileforRechnungsatz.WriteLine(@"                                                                                                 ================");
                        if(m_last != 0.00M)
                        {
                            sw_FileforRechnungsatz.WriteLine(@"                                                         Lastschriftbetrag:                        " + WaehrungsString(m_last.ToString(@"C"), 10, @" ") + @" " + m_waehrung);
                        }
                        sw_FileforRechnungsatz.WriteLine(@"                                                         zu zahlender Betrag:                      " + WaehrungsString(M_Rech_GESAMT.ToString(@"C"), 10, @" ") + @" " + m_waehrung);
                        sw_FileforRechnungsatz.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                    }

                    else
                    {
                        sw_FileforRechnungsatz.WriteLine("   Enthaltene Umsatzsteuer  " + deUmsatzsteuersatzH.ToString(@"C") + @" %  aus     " + M_Rech_USTPFL.ToString(@"C") + @" " + m_waehrung + @":     " + M_Rech_UST.ToString(@"C") + @" " + m_waehrung);
                    }
                }
                else
                {
                    sw_FileforRechnungsatz.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                    sw_FileforRechnungsatz.WriteLine(@"                                                         Summe der Positionsbeträge:               " + WaehrungsString(M_BS_GESAMT_NETTO.ToString(@"C"), 10, @" ") + @" " + m_waehrung);
                }
            }
        }

        /// <summary>
        /// Writes the closing block. With bEnde it starts with a tax line (rate, taxable amount,
        /// tax). Then come a dashed line, the non-empty ACB, SUR, TXD and INV texts and an
        /// underscore line. Unlike schreibeDenSatz, this also writes for the Deckblatt option.
        /// </summary>
        private void schreibedasENDE(StreamWriter sw_FileforRechnungsatz, bool bEnde)
        {
            if ((konvertierungsWeg.bo_DetailrechnungAlles || konvertierungsWeg.bo_DetailrechnungBeleg || konvertierungsWeg.bo_DetailrechnungDeckblatt) && (sw_FileforRechnungsatz != null))
            {
                if (bEnde)
                {
                    sw_FileforRechnungsatz.WriteLine("   Enthaltene Umsatzsteuer  " + WaehrungsString(deUmsatzsteuersatzH.ToString(@"C"),7, " ")
                        + @" %  aus     " + WaehrungsString(M_Rech_USTPFL.ToString(@"C"), 10, @" ") + @" " + m_waehrung + @":     " + WaehrungsString(M_Rech_UST.ToString(@"C"), 10, @" ") + @" " + m_waehrung);

                    sw_FileforRechnungsatz.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                    if (!(sH_FTX_ACB == null) && !sH_FTX_ACB.Equals(string.Empty))
                    {
                        sw_FileforRechnungsatz.WriteLine(sH_FTX_ACB);
                    }
                    if (!(sH_FTX_SUR == null) && !sH_FTX_SUR.Equals(string.Empty))
                    {
                        sw_FileforRechnungsatz.WriteLine(sH_FTX_SUR);
                    }
                    if (!(sH_FTX_TXD == null) && !sH_FTX_TXD.Equals(string.Empty))
                    {
                        sw_FileforRechnungsatz.WriteLine(sH_FTX_TXD);
                    }
                    if (!(sH_FTX == null) && !sH_FTX.Equals(string.Empty))
                    {
                        sw_FileforRechnungsatz.WriteLine(sH_FTX);
                    }
                    sw_FileforRechnungsatz.WriteLine("___________________________________________________________________________________________________________________");
                }
                else
                {
                    sw_FileforRechnungsatz.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                    if (!(sH_FTX_ACB == null) && !sH_FTX_ACB.Equals(string.Empty))
                    {
                        sw_FileforRechnungsatz.WriteLine(sH_FTX_ACB);
                    }
                    if (!(sH_FTX_SUR == null) && !sH_FTX_SUR.Equals(string.Empty))
                    {
                        sw_FileforRechnungsatz.WriteLine(sH_FTX_SUR);
                    }
                    if (!(sH_FTX_TXD == null) && !sH_FTX_TXD.Equals(string.Empty))
                    {
                        sw_FileforRechnungsatz.WriteLine(sH_FTX_TXD);
                    }
                    if (!(sH_FTX == null) && !sH_FTX.Equals(string.Empty))
                    {
                        sw_FileforRechnungsatz.WriteLine(sH_FTX);
                    }
                    sw_FileforRechnungsatz.WriteLine("___________________________________________________________________________________________________________________");
                }
            }
        }

        /// <summary>
        /// Clears the per-message state: account and master fields, all M_Rech_* and M_B_* amounts,
        /// header dates, currency, invoice number, payment data, vorzeichen and the stored item
        /// ids. It leaves untouched the M_BS_* receipt sums (see leereBelegSummen), the e_* item
        /// fields (see EPOS_SPEICHERN), addresses, header texts and the billing period.
        /// </summary>
        private void leereSpeicher()
        {
            #region F?r NAD Logik

            

            m_fkto = string.Empty;
            m_kundennr = string.Empty;
            m_bkto = string.Empty;
            m_KST = string.Empty;
            m_feld2 = string.Empty;
            m_feld5 = string.Empty;

            // unbekannte Bereiche
            bm_erstre = false;
            bm_schlussre = false;
            bm_aenderung = false;
            m_rechendate = string.Empty;

            #endregion

            #region F?r R_SPEICHERN Rechnungswerte

            M_Rech_ALIB = 0.00M;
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

            #endregion

            #region F?r B_SPEICHERN Posit?onssummnen

            M_B_ALIB = 0.00M;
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

            #endregion


        }

        /// <summary>
        /// Stores the current item as an EPOS row plus one EPOS_TEXT row per non-empty
        /// ls_ZusatzText line. It then clears every e_* field and the three text lists, also when
        /// the record limit was reached and nothing was stored.
        /// </summary>
        private void EPOS_SPEICHERN()
        {
            if (!bool_CountRecordsAfertECO)
            {
                List<string> cols = new List<string>();
                List<object> inp_Wert = new List<object>();
                List<object> typ_Wert = new List<object>();

                cols.Add("RECH_ID");

                // Without an invoice id yet, get_ID_Rech("B") creates the receipt row. It sets
                // lon_ID_Rech before the next line reads it, so the type list gets the new id.
                if (!lon_ID_Rech.Equals(0L))
                {
                    inp_Wert.Add(lon_ID_Rech);
                    typ_Wert.Add(lon_ID_Rech);

                }

                else
                {
                    inp_Wert.Add(get_ID_Rech("B"));
                    typ_Wert.Add(lon_ID_Rech);
                }

                cols.Add("FKTO");
                inp_Wert.Add(m_fkto);
                typ_Wert.Add(string.Empty);


                cols.Add("BKTO_ID");
                if (lon_ID_BKTO != null)
                {
                    inp_Wert.Add(lon_ID_BKTO.Value);
                }

                else
                {
                    inp_Wert.Add(DBNull.Value);
                }
                typ_Wert.Add(0L);

                cols.Add("KUNDENNR");
                if (!m_bkto.Equals(string.Empty))
                {
                    inp_Wert.Add(m_bkto);
                    typ_Wert.Add(string.Empty);

                }

                else
                {
                    inp_Wert.Add(DBNull.Value);
                    typ_Wert.Add(string.Empty);
                }

                // When writing directly, empty values are left out; in DataSet mode
                // (bo_SchreibeZuDB false) these columns are always added.
                if (!(e_fg_nr.Equals(string.Empty)) || !this.Comand.bo_SchreibeZuDB)
                {
                    cols.Add("ARTIKELNR");
                    inp_Wert.Add(e_fg_nr);
                    typ_Wert.Add((e_fg_nr ?? string.Empty));
                }

                cols.Add("VERBINDUNG");
                inp_Wert.Add(e_verbindung);
                typ_Wert.Add(e_verbindung);

                cols.Add("MENGE");
                inp_Wert.Add(e_menge);
                typ_Wert.Add(e_menge);

                if (!(e_text.Equals(string.Empty)) || !this.Comand.bo_SchreibeZuDB)
                {
                    cols.Add("TEXT");
                    inp_Wert.Add(e_text);
                    typ_Wert.Add((e_text ?? string.Empty));
                }

                cols.Add("EPREIS");
                inp_Wert.Add((e_epreis));
                typ_Wert.Add((e_epreis));

                cols.Add("GPREIS");
                inp_Wert.Add(e_gpreis);
                typ_Wert.Add((e_gpreis));

                cols.Add("UST");
                inp_Wert.Add(deUmsatzsteuersatzD);
                typ_Wert.Add(deUmsatzsteuersatzD);


                if (e_vondate != null || !this.Comand.bo_SchreibeZuDB)
                {
                    cols.Add("VONDATUM");
                    inp_Wert.Add(e_vondate.HasValue ? e_vondate.Value.ToShortDateString() : null);
                    typ_Wert.Add((e_vondate.HasValue ? e_vondate.Value.ToShortDateString() : string.Empty));
                }

                if (e_bisdate != null || !this.Comand.bo_SchreibeZuDB)
                {
                    cols.Add("BISDATUM");
                    inp_Wert.Add(e_bisdate.HasValue ? e_bisdate.Value.ToShortDateString() : null);
                    typ_Wert.Add((e_bisdate.HasValue ? e_bisdate.Value.ToShortDateString() : string.Empty));
                }


                #region RufnummerIDs
                // Product-family rows are keyed by family code and sender code. The id is used
                // only when the lookup gives 0 or more, or always in DataSet mode.
                if ((!(e_pf.Equals(string.Empty))) || !this.Comand.bo_SchreibeZuDB)
                {
                    Int64 lonID_EPOS_PF;

                    #region produktFamilie

                    List<string> cols_PF = new List<string>();
                    List<object> inp_Wert_PF = new List<object>();
                    List<object> typ_Wert_PF = new List<object>();
                    List<string> key_PF = new List<string>();

                    cols_PF.Add("CH_PRODFAM_IDS");
                    inp_Wert_PF.Add(e_pf);
                    typ_Wert_PF.Add((e_pf ?? ""));
                    key_PF.Add("CH_PRODFAM_IDS");

                    cols_PF.Add("CH_RFN");
                    inp_Wert_PF.Add(m_rfn);
                    typ_Wert_PF.Add((m_rfn ?? ""));
                    key_PF.Add("CH_RFN");


                    lonID_EPOS_PF = Comand.UpdateDataGetId("EPOS_CTPF",
                                                               cols_PF, typ_Wert_PF, inp_Wert_PF, "ID_EPOS_CTPF", key_PF.ToArray());

                    #endregion produktFamilie

                    if (lonID_EPOS_PF >= 0 || !this.Comand.bo_SchreibeZuDB)
                    {
                        cols.Add("CH_PRODFAM_ID");
                        inp_Wert.Add(lonID_EPOS_PF);
                        typ_Wert.Add(lonID_EPOS_PF);
                    }
                }


                #endregion

                #region Ger?te

                // ie_ggruppe takes precedence, and its "{00}" format is placeholder 0, so 7 is
                // written as "7". A se_ggruppe longer than 8 characters keys on its first 8 and
                // stores the full text as VC_NAME. One shorter than 8, such as "TD", is the key
                // itself. Exactly 8 characters adds no group column, leaving CH_RFN as the only
                // key.
                if(ie_ggruppe != null || se_ggruppe != null)
                {
                Int64 lonID_EPOS_GEB;


                #region Ger?teGruppe

                List<string> cols_GEBGR = new List<string>();
                List<object> inp_Wert_GEBGR = new List<object>();
                List<object> typ_Wert_GEBGR = new List<object>();
                List<string> key_GEBGR = new List<string>();

                if (ie_ggruppe != null)
                {
                    cols_GEBGR.Add("CH_GEBGRUPPE_IDS");
                    inp_Wert_GEBGR.Add(string.Format("{00}", ie_ggruppe));
                    typ_Wert_GEBGR.Add(ie_ggruppe != null ? ie_ggruppe : 0);
                    key_GEBGR.Add("CH_GEBGRUPPE_IDS");
                }
                
                else if (se_ggruppe != null)
                {
                        if (se_ggruppe.Length > 8)
                        {
                            cols_GEBGR.Add("CH_GEBGRUPPE_IDS");
                            inp_Wert_GEBGR.Add(se_ggruppe.Substring(0, 8));
                            typ_Wert_GEBGR.Add((se_ggruppe.Substring(0, 8) ?? string.Empty));

                            cols_GEBGR.Add("VC_NAME");
                            inp_Wert_GEBGR.Add(se_ggruppe);
                            typ_Wert_GEBGR.Add((se_ggruppe ?? string.Empty));
                        }

                        else if (se_ggruppe.Length < 8)
                        {
                            cols_GEBGR.Add("CH_GEBGRUPPE_IDS");
                            inp_Wert_GEBGR.Add(se_ggruppe);
                            typ_Wert_GEBGR.Add((se_ggruppe ?? string.Empty));
                            key_GEBGR.Add("CH_GEBGRUPPE_IDS");
                        }
                }

                    cols_GEBGR.Add("CH_RFN");
                    inp_Wert_GEBGR.Add(m_rfn);
                    typ_Wert_GEBGR.Add((m_rfn ?? string.Empty));
                    key_GEBGR.Add("CH_RFN");

                lonID_EPOS_GEB = Comand.UpdateDataGetId("EPOS_CTGGRUPPE",
                                                           cols_GEBGR, typ_Wert_GEBGR, inp_Wert_GEBGR, "ID_EPOS_GEBGRUPPE", key_GEBGR.ToArray());


                // The group id is attached only when the lookup gives 0 or more.
                if (lonID_EPOS_GEB >= 0)
                {
                    cols.Add("CH_GEBGRUPPE_ID");
                        inp_Wert.Add(lonID_EPOS_GEB);
                        typ_Wert.Add(lonID_EPOS_GEB);
                    }

                    #endregion Ger?teGruppe
                }

                #endregion Ger?te

                #region Einzelposition
                // The cast needs m_datum. If m_datum is null in DataSet mode, the cast throws
                // InvalidOperationException.
                if (m_datum != null || !this.Comand.bo_SchreibeZuDB)
                {
                    cols.Add("EXDATE");
                    inp_Wert.Add(((DateTime)m_datum).ToShortDateString());
                    typ_Wert.Add((((DateTime)m_datum).ToShortDateString() ?? string.Empty));
                }

                // Currency, unit, phone number and reference are written only when set, or always
                // in DataSet mode.
                if ((!(m_waehrung.Equals(string.Empty))) || !this.Comand.bo_SchreibeZuDB)
                {
                    cols.Add("WAEHRUNG");
                    inp_Wert.Add(m_waehrung);
                    typ_Wert.Add((m_waehrung ?? string.Empty));
                }

                if ((!(e_meinheit.Equals(string.Empty))) || !this.Comand.bo_SchreibeZuDB)
                {
                    cols.Add("MEINHEIT");
                    inp_Wert.Add(e_meinheit);
                    typ_Wert.Add((e_meinheit ?? string.Empty));
                }

                // The item's own number takes precedence; without one, the main number m_hauptrfn
                // is stored.
                if (!(e_rufnummer.Equals(string.Empty) && m_hauptrfn.Equals(string.Empty)) || !this.Comand.bo_SchreibeZuDB)
                {
                    cols.Add("RUFNUMMER");
                    if (!e_rufnummer.Equals(string.Empty))
                    {
                        inp_Wert.Add(e_rufnummer);
                        typ_Wert.Add((e_rufnummer ?? string.Empty));
                    }

                    else
                    {
                        inp_Wert.Add(m_hauptrfn);
                        typ_Wert.Add((m_hauptrfn ?? string.Empty));
                    }
                }

                if ((!(e_referenz.Equals(string.Empty))) || ! this.Comand.bo_SchreibeZuDB)
                {
                    cols.Add("REFERENZ");
                    inp_Wert.Add(e_referenz);
                    typ_Wert.Add((e_referenz ?? string.Empty));
                }


                // The new EPOS id is kept in lon_ID_EPOS, and the EPOS_TEXT rows below reference
                // its last entry.
                this.lon_ID_EPOS.Add(Comand.InsertDataGetNewId("EPOS",
                    cols, typ_Wert, inp_Wert, "ID_EPOS", null));
                #endregion
                #region istBdrittenRufnummertext

                List<string> cols_EPOS_TEXT = new List<string>();
                List<object> inp_Wert_EPOS_TEXT = new List<object>();
                List<object> typ_Wert_EPOS_TEXT = new List<object>();
                List<string> key = new List<string>();

                // Positions count stored lines only: "a", "", "b" give positions 0 and 1.
                long lon_in_pos = 0;

                foreach (string sText in this.ls_ZusatzText)
                {
                    if (sText.Equals(string.Empty))
                    {
                        continue;
                    }


                    cols_EPOS_TEXT.Add("EPOS_ID");
                    inp_Wert_EPOS_TEXT.Add(lon_ID_EPOS[lon_ID_EPOS.Count - 1]);
                    typ_Wert_EPOS_TEXT.Add(lon_ID_EPOS[lon_ID_EPOS.Count - 1]);

                    cols_EPOS_TEXT.Add("VC_TEXT");
                    inp_Wert_EPOS_TEXT.Add(sText);
                    typ_Wert_EPOS_TEXT.Add((sText ?? string.Empty));

                    cols_EPOS_TEXT.Add("IN_POSITION");
                    inp_Wert_EPOS_TEXT.Add(lon_in_pos);
                    typ_Wert_EPOS_TEXT.Add(lon_in_pos);

                    Comand.InsertData("EPOS_TEXT", cols_EPOS_TEXT, typ_Wert_EPOS_TEXT,
                        inp_Wert_EPOS_TEXT, key);

                    lon_in_pos++;

                    cols_EPOS_TEXT.Clear();
                    inp_Wert_EPOS_TEXT.Clear();
                    typ_Wert_EPOS_TEXT.Clear();
                    key.Clear();
                }



                #endregion istBdrittenRufnummertext

                #region ZusatzCheck

                bEpSpeichern = false;

                #endregion

            }

            else
            {
                this.lon_TooManyRecordsInEinzelposition++;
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
            ls_Zusatztext.Clear();
            ls_ALC.Clear();

            e_meinheit = string.Empty;
            e_referenz = string.Empty;
        }

        /// <summary>
        /// Reads the summary amount from element 1 as qualifier:amount and stores it with the
        /// message sign; 9:50 gives M_Rech_GESAMT 50, or -50 after BGM 381. For EMM senders, 77
        /// also sets GESAMT. 125 and 124 keep only the first non-zero value, and 125 also sets
        /// NETTO equal to USTPFL. 211 is the direct-debit amount.
        /// </summary>
        private void S_MOA(List<string> sEdiZeile)
        {
            List<string> les = explode(cES, sEdiZeile[1], cRI);
            // StringToDecimal converts component 1, and the qualifier in component 0 chooses the
            // target field.
            decimal dec = StringToDecimal(les[1]);
            switch (les[0])
            {
                case "9":
                    M_Rech_GESAMT = dec * vorzeichen;
                    break;
                case "77":
                    M_Rech_BRUTTO = dec * vorzeichen;
                    //Gesamtbetrag f?r BILLDEE
                    if(m_rfn.Equals("EMM"))
                    {
                        M_Rech_GESAMT = dec * vorzeichen;
                    }
                    break;
                case "79":
                    M_Rech_NETTO = dec * vorzeichen;
                    break;
                case "125":
                    if (M_Rech_USTPFL == 0.00M)
                    {
                        M_Rech_USTPFL = dec * vorzeichen;
                    }
                    M_Rech_NETTO = M_Rech_USTPFL;
                    break;
                case "124":
                    if (M_Rech_UST == 0.00M)
                    {
                        M_Rech_UST = dec * vorzeichen;
                    }

                    break;
                case "136":
                    M_Rech_UEBERTRAG = dec * vorzeichen;
                    break;
                case "132":
                    M_Rech_MPAY = dec * vorzeichen;
                    break;
                case "264":
                    M_Rech_ALIB = dec * vorzeichen;
                    break;
                case "211":
                    m_last = dec * vorzeichen;
                    break;
            }
        }

        /// <summary>
        /// Keeps unit, lower and upper value from components 0 to 2 of element 2, so that element
        /// needs three components.
        /// </summary>
        private void D_RNG(List<string> sEdiZeile)
        {
            List<string> les = explode(cES, sEdiZeile[2], cRI);
            r_einh = les[0];
            r_von = les[1];
            r_bis = les[2];
        }

        /// <summary>
        /// Keeps the percentage in component 1 for the text of the next MOA 25.
        /// </summary>
        private void D_PCD(List<string> sEdiZeile)
        {
            List<string> les = explode(cES, sEdiZeile[1],cRI);
            r_proz = les[1];
        }

        private void D_COM(List<string> sEdiZeile)
        {
            List<string> les = explode(cES, sEdiZeile[1],cRI);
            switch (les[1])
            {
                case @"FX":
                    string fax = les[1];
                    break;
                case @"TE":
                    string tel = les[1];
                    break;
                case @"EM":
                    string mail = les[1];
                    break;
                case @"AH":
                    string homepage = les[1];
                    break;
            }
        }

        /// <summary>
        /// Line-phase NAD. DP gives the cost centre (element 2) and its user (element 4). SU adds
        /// elements 2 and 3 as item text lines, and P1 fills the site address. Other qualifiers are
        /// ignored.
        /// </summary>
        private void D_NAD(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case @"DP":
                    if (sEdiZeile.Count >= 3)
                    {
                        m_KST = sEdiZeile[2];
                    }
                        
                    if(sEdiZeile.Count >= 5)
                    { 
                        m_feld5 = sEdiZeile[4];
                    }
                    break;
                case @"SU":
                    if (sEdiZeile.Count >= 3)
                    {
                        ls_ZusatzText.Add(sEdiZeile[2]);
                    } 
                        
                    if(sEdiZeile.Count >= 4)
                    { 
                        ls_ZusatzText.Add(sEdiZeile[3]);
                    }
                    break;
                case @"P1":
                    // The country (index 9) may be left out. It creates Ad_Standort when it does not
                    // exist yet.
                    if (sEdiZeile.Count >= 9)
                    {
                        if (Ad_Standort == null)
                        {
                            Ad_Standort = new Adresse();
                        }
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

        /// <summary>
        /// The line rate is component 5 of element 5, so that element needs six components. Code E
        /// in element 6 adds a reverse-charge note.
        /// </summary>
        private void D_TAX(List<string> sEdiZeile)
        {
            List<string> les = explode(cES, sEdiZeile[5], cRI);
            deUmsatzsteuersatzD = StringToDecimal(les[5]);

            if (sEdiZeile.Count > 6)
            {
                if (sEdiZeile[6].Equals("E"))
                {
                    ls_ZusatzText.Add("Positionen ReverseCharge Inland wird CODE E ausgewiesen.");
                }
            }
        }

        /// <summary>
        /// Every data RFF adds component 1 and a space to e_referenz: CT:123 followed by AAA:9
        /// gives "123 9 ". For CT, a level-0 LIN replaces m_fkto and a level-1 LIN appends to it.
        /// </summary>
        private void D_RFF(List<string> sEdiZeile)
        {
            List<string> les = explode(cES, sEdiZeile[1], cRI);
            // The qualifier is the first component of element 1.
            if (les[0].Equals("CT"))
            {
                if (iStufe == 0)
                {
                    m_fkto = les[1];
                }

                if (iStufe == 1)
                {
                    m_fkto += les[1];
                }
            }
            e_referenz = e_referenz +  les[1] + " ";
        }

        /// <summary>
        /// Unit price from component 1 of element 1; it marks both a receipt sum and an item as
        /// pending.
        /// </summary>
        private void D_PRI(List<string> sEdiZeile)
        {
            List<string> les = explode(cES, sEdiZeile[1], cRI);
            e_epreis = StringToDecimal(les[1]);

            bSpeichern = true;
            bEpSpeichern = true;
        }

        /// <summary>
        /// Item amount by qualifier. 38 is the normal amount. 25 is a discount with text from
        /// r_proz and no sign applied. 264 and 132 are amounts in the groups TD and MP, which
        /// B_SPEICHERN keeps out of the net sums. Qualifiers starting with T are informational. A
        /// component 2 of "9" turns the amount into information only: 38:12:9 leaves e_epreis 12,
        /// e_gpreis 0 and no pending receipt sum.
        /// </summary>
        private void D_MOA(List<string> sEdiZeile)
        {
            List<string> les = explode(cES, sEdiZeile[1], cRI);
            decimal dec = StringToDecimal(les[1]);
            switch (les[0])
            {
                case "38":
                    e_gpreis = dec * vorzeichen;
                    bSpeichern = true;
                    break;
                case "25":
                    ls_ZusatzText.Add(" Rabatt " + r_proz + " % aus " + dec.ToString());
                    r_proz = "0";
                    e_gpreis = dec;
                    break;
                case "264":
                    se_ggruppe = "TD"; // neue Gruppe f?r den DatenVerbrauch
                    e_gpreis = dec * vorzeichen;
                    bSpeichern = true;
                    break;
                case "132":
                    se_ggruppe = "MP"; // neue Gruppe f?r 3rd Party Anbieter
                    e_gpreis = dec * vorzeichen;
                    bSpeichern = true;
                    break;
                default:
                    if (les[0].Substring(0, 1).Equals(@"T"))
                    {
                        ls_ZusatzText.Add(" Informationsbetrag " + les[0]  + "=" + les[0]);
                        e_epreis = dec;
                    }
                    break;
            }
            if (les.Count > 2)
            {
                if(les[2].Equals("9"))
                {
                    e_epreis = e_gpreis;
                    e_gpreis = 0;
                    bSpeichern = false;
                }
            }

            bEpSpeichern = true;
        }

        /// <summary>
        /// Adds every component of element 4 to ls_Zusatztext, which is printed but not stored.
        /// </summary>
        private void D_FTX(List<string> sEdiZeile)
        {
            List<string> les = explode(cES, sEdiZeile[4], true , cRI);
            foreach (string s in les)
            {
                ls_Zusatztext.Add(s);
            }
        }

        /// <summary>
        /// Splits element 1 at ":" into qualifier, value and format. Value and qualifier are
        /// evaluated only when there are at least three parts. Each date part falls back on its own
        /// when it does not parse (year 1990, month and day 1, time 0). A parsed value out of
        /// range, such as month 13, still makes the DateTime constructor throw. An unknown format
        /// keeps the default year 2000, month 1, day 1.
        /// </summary>
        private void D_DTM(List<string> sEdiZeile)
        {
            List<string> les = explode(@":", sEdiZeile[1]);

            DateTime dt = new DateTime();
            int iJJJJ = 2000;
            int iMM = 1;
            int iTT = 1;
            int ihh = 0;
            int imm = 0;
            int iss = 0;

            decimal dec = new decimal();
            string str = string.Empty;
            TimeSpan ts = new TimeSpan();

            
                dt = new DateTime(iJJJJ, iMM, iTT);

                if (les.Count >= 3)
                {
                    switch (les[2])
                    {
                        case @"807 ":
                            dec = decimal.Parse(les[1]);
                            break;
                        // 204 is CCYYMMDDHHMMSS and 102 is CCYYMMDD. 402 and 405 fill only the
                        // TimeSpan. 801, 802 and 804 give a count in years, months or days, which
                        // qualifier 667 prints.
                        case @"204":
                            try
                            {
                                iJJJJ = int.Parse(les[1].Substring(0, 4));
                            }
                            catch
                            {
                                iJJJJ = 1990;
                            }
                            try
                            {
                                iMM = int.Parse(les[1].Substring(4, 2));
                            }
                            catch
                            {
                                iMM = 1;
                            }
                            try
                            {
                                iTT = int.Parse(les[1].Substring(6, 2));
                            }
                            catch
                            {
                                iTT = 1;
                            }
                            try
                            {
                                ihh = int.Parse(les[1].Substring(8, 2));
                            }
                            catch
                            {
                                ihh = 0;
                            }
                            try
                            {
                                imm = int.Parse(les[1].Substring(10, 2));
                            }
                            catch
                            {
                                imm = 0;
                            }
                            try
                            {
                                iss = int.Parse(les[1].Substring(12, 2));
                            }
                            catch
                            {
                                iss = 0;
                            }
                            dt = new DateTime(iJJJJ, iMM, iTT, ihh, imm, iss);
                            break;
                        case @"102":
                            try
                            {
                                iJJJJ = int.Parse(les[1].Substring(0, 4));
                            }
                            catch
                            {
                                iJJJJ = 1990;
                            }
                            try
                            {
                                iMM = int.Parse(les[1].Substring(4, 2));
                            }
                            catch
                            {
                                iMM = 1;
                            }
                            try
                            {
                                iTT = int.Parse(les[1].Substring(6, 2));
                            }
                            catch
                            {
                                iTT = 1;
                            }
                            dt = new DateTime(iJJJJ, iMM, iTT);
                            break;
                        case @"402":
                            try
                            {
                                ihh = int.Parse(les[1].Substring(0, 2));
                            }
                            catch
                            {
                                ihh = 0;
                            }
                            try
                            {
                                imm = int.Parse(les[1].Substring(2, 2));
                            }
                            catch
                            {
                                imm = 0;
                            }
                            try
                            {
                                iss = int.Parse(les[1].Substring(4, 2));
                            }
                            catch
                            {
                                iss = 0;
                            }
                            ts = new TimeSpan(ihh, imm, iss);
                            break;
                        case @"405":
                            try
                            {
                                imm = int.Parse(les[1].Substring(0, 4));
                            }
                            catch
                            {
                                imm = 0;
                            }
                            try
                            {
                                iss = int.Parse(les[1].Substring(4, 2));
                            }
                            catch
                            {
                                iss = 0;
                            }
                            ts = new TimeSpan(ihh, imm, iss);
                            break;
                        case @"801":
                            dec = decimal.Parse(les[1]);
                            str = @"Jahr(e)";
                            break;
                        case @"802":
                            dec = decimal.Parse(les[1]);
                            str = @"Monat(e)";
                            break;
                        case @"804":
                            dec = decimal.Parse(les[1]);
                            str = @"Tag(e)";
                            break;
                    }

                // Qualifiers 7, 18 and 194 set the item start; 36, 126 and 206 set the end. 18 and
                // 36 also mark a first or last invoice and a change. While IsALC holds, the
                // information qualifiers append their text to the last ALC entry; otherwise each
                // adds a line to ls_ZusatzText. 194 and 206 end ALC mode.
                switch (les[0])
                {
                    case @"7":
                        e_vondate = dt;
                        break;
                    case @"18":
                        e_vondate = dt;
                        be_erstre = true;
                        be_aenderung = true;
                        break;
                    case @"36":
                        e_bisdate = dt;
                        be_schlussre = true;
                        be_aenderung = true;
                        break;
                    case @"92":
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] += " Vertragsbeginn: " + dt.ToShortDateString();
                            
                        }

                        else
                        {
                            ls_ZusatzText.Add(@"Vertragsbeginn: " + dt.ToShortDateString());
                        }

                        break;
                    case @"93":
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] += " Aktuelles Ende Mindestvertragslaufzeit: " + dt.ToShortDateString();
                            
                        }

                        else
                        {
                            ls_ZusatzText.Add(@"Aktuelles Ende Mindestvertragslaufzeit: " + dt.ToShortDateString());
                        }

                        break;
                    case @"126":
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] += " Vertragsabschluss: " + dt.ToShortDateString();
                                
                        }
                        else
                        {
                            ls_ZusatzText.Add(@"Vertragsabschluss: " + dt.ToShortDateString());
                        }
                        e_bisdate = dt;
                        break;
                    case @"163":
                        if(IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] += " Startzeit: " + dt.ToString(@"dd.MM.yyyy HH:mm:ss");
                            
                        }

                        else
                        {
                            ls_ZusatzText.Add("   Startzeit: " + dt.ToString("dd.MM.yyyy HH:mm:ss"));
                        }
                        break;
                    case @"164":
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] += " Endzeit: " + dt.ToString("dd.MM.yyyy HH:mm:ss");
                             
                        }

                        else
                        {
                            ls_ZusatzText.Add("   Endzeit: " + dt.ToString("dd.MM.yyyy HH:mm:ss"));
                        }

                        break;
                    case "173":
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] += " Termine bis " + dt.ToShortDateString();
                            
                        }

                        else
                        {
                            ls_ZusatzText.Add(@"Termine bis " + dt.ToShortDateString());
                        }

                        break;
                    case @"194":
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] += " Beginn: " + dt.ToShortDateString();
                            IsALC = false;
                        }
                        e_vondate = dt;
                        break;
                    case @"206":
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] += " Ende: " + dt.ToShortDateString();
                            IsALC = false;
                        }
                        e_bisdate = dt;
                        break;
                    case @"326":
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] += " Tarifzeit: " + les[1];
                            
                        }

                        else
                        {
                            ls_ZusatzText.Add("Tarifzeit: " + les[1]);
                        }

                        break;
                    case @"559":
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] += " Kündigungsfrist: " + dt.ToShortDateString();
                            
                        }

                        else
                        {
                            ls_ZusatzText.Add("Kündigungsfrist: " + dt.ToShortDateString());
                        }

                        break;
                    case @"667":
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] += " Kündigungsfrist in " + str + ": " + dec.ToString();
                           
                        }

                        else
                        {
                            ls_ZusatzText.Add("Kündigungsfrist in " + str + @": " + dec.ToString());
                        }

                        break;
                    case @"699":
                        if (IsALC && ls_ALC.Count > 0)
                        {
                            ls_ALC[ls_ALC.Count - 1] += " Vertragsabnahme: " + dt.ToShortDateString();
                            
                        }

                        else
                        {
                            ls_ZusatzText.Add(@"Vertragsabnahme: " + dt.ToShortDateString());
                        }

                        break;
                }
                }
        }

        /// <summary>
        /// Qualifier 3 or 61 marks a change. 107 translates the unit in component 2: 107:30:SEC
        /// gives unit SEK and e_menge 30. A unit CO stores the number as a connection count
        /// instead. Numbers that do not parse become 0. Qualifier 107 needs three components.
        /// </summary>
        private void D_QTY(List<string> sEdiZeile)
        {
            List<string> les = explode(cES, sEdiZeile[1], cRI);
            switch (les[0])
            {
                case @"3":
                    be_aenderung = true;
                    break;
                case "61":
                    be_aenderung = true;
                    break;
                case "107":
                    switch (les[2])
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
                            e_meinheit = les[2];
                            break;
                    }
                    break;
                case "47":
                    break;
                default:
                    break;
            }
            // A QTY without a unit component counts as a quantity.
            if (les.Count > 2 && les[2].Equals("CO"))
            {
                try
                {
                    e_verbindung = Int64.Parse(les[1]);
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
                    e_menge = Int64.Parse(les[1]);
                }
                catch
                {
                    e_menge = 0;
                }
                
            }

            bEpSpeichern = true;
        }

        /// <summary>
        /// Dispatches on element 1; B is used only for version 95A.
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
                    if (sVersion.Equals(@"95A"))
                    {
                        D_IMD_B(sEdiZeile); 
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads component 3 of element 3 according to the LIN level: 0 gives account and card
        /// text, 1 the item phone number and its text, 2 the group text, 3 the description. Levels
        /// 0, 2 and 3 need at least four components.
        /// </summary>
        private void D_IMD_F(List<string> sEdiZeile)
        {
            List<string> les = explode(cES ,sEdiZeile[3], cRI);
            // Accepts an optional +, an optional bracketed prefix of 4 to 7 digits, an optional
            // slash and then 6 to 9 digits, such as (0123)/456789.
            System.Text.RegularExpressions.Regex onlynumbers = new System.Text.RegularExpressions.Regex("^(\\+?\\(?\\d{4,7}\\)?\\/?\\d{6,9})$");

            switch (les[0])
            {
                // z88 and F88 set the main number only once per message, and only to a value the
                // pattern accepts.
                case @"z88":
                    if (m_hauptrfn.Trim().Equals(string.Empty) && les.Count >3 && !les[3].ToString().Trim().Equals(string.Empty) && onlynumbers.IsMatch(les[3].ToString()))
                    {
                        m_hauptrfn = les[3];
                    }
                    break;
                case @"F88":
                    if (m_hauptrfn.Trim().Equals(string.Empty) && les.Count > 3 && !les[3].ToString().Trim().Equals(string.Empty) && onlynumbers.IsMatch(les[3].ToString()))
                    {
                        m_hauptrfn = les[3];
                    }
                    break;  


                default: 
                    break;
            }

            if (iStufe == 0)
            {
                m_fkto = les[3];
                sKartennummer = "-  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  - " + Environment.NewLine;
                sKartennummer += "Kartennummer: " + m_fkto;

                if (les.Count > 4)
                {
                    sKartennummer = sKartennummer + ":" + les[4];
                }
            }
            else if (iStufe == 1)
            {
                if (les.Count > 3 && !les[3].ToString().Trim().Equals(string.Empty) && onlynumbers.IsMatch(les[3].ToString()))
                {
                    e_rufnummer = les[3];
                }

                    // The text is component 3 when component 4 is blank, otherwise component 4.
                    if (les.Count > 4 && les[4].ToString().Trim().Equals(string.Empty))
                    {
                        e_rufnummertext = les[3];
                    }

                else if(les.Count > 4)
                {
                    e_rufnummertext = les[4];
                }

            }
            else if (iStufe == 2)
            {
                sGruppe = les[3];
            }
            else if (iStufe == 3)
            {
                // Component 4 is appended after the separator only when there are exactly five
                // components. The first description becomes e_text, and later ones become extra
                // lines.
                string s = les[3];
                if (les.Count == 5)
                {
                    s = s + cES + les[4];
                }
                if (e_text.Equals(string.Empty))
                {
                    e_text = s;
                }
                else
                {
                    ls_ZusatzText.Add(s);
                }
                if (les[1].Equals("005"))
                {
                    if (les[2].StartsWith("193"))
                    {
                        if (les.Count > 4)
                        {
                            e_fg_nr = "VDA";
                            if (les[4].StartsWith("VDA"))
                            {
                                ls_ZusatzText.Add("VDA: " + les[3]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the device group: at level 2 from component 3, at level 3 from the last component.
        /// A value that is not a number falls back to its first two characters, which are also kept
        /// as se_ggruppe; "01ABC" gives 1 and "01". If those two characters are not digits,
        /// int.Parse throws. At level 3, component 3 becomes the article number, or a text line
        /// when it starts with SMS.
        /// </summary>
        private void D_IMD_C(List<string> sEdiZeile)
        {
            List<string> les = explode(cES, sEdiZeile[3], cRI);
            if (iStufe == 2)
            {
                if (les.Count >= 4)
                {
                    try
                    {
                        ie_ggruppe = int.Parse(les[3]);
                    }
                    catch (Exception)
                    {
                        ie_ggruppe = int.Parse(les[3].Substring(0, 2));
                        se_ggruppe = les[3].Substring( 0,2);
                    }

                }
            }
            if (iStufe == 3)
            {
                if (les.Count >= 3)
                {
                    try
                    {
                        ie_ggruppe = int.Parse(les[les.Count - 1]);
                    }
                    catch (Exception)
                    {
                        ie_ggruppe = int.Parse(les[les.Count - 1].Substring(0, 2));
                        se_ggruppe = les[les.Count - 1].Substring(0, 2);
                    }
                }
                if (les.Count >= 4)
                {
                    if (les[3].StartsWith("SMS"))
                    {
                        ls_ZusatzText.Add(les[3]);
                    }

                    else
                    {
                        e_fg_nr = les[3];
                    }

                    // 001 with 212 makes component 3 the product family; any other 001 makes
                    // component 4 the article number. 011 and BC3 move the article number into the
                    // text. NE1 does the same and sets article NE1. 88 adds components 3 and 4 as
                    // text.
                    switch (les[1])
                    {
                        case "001":
                            if (les[2].Equals("212"))
                            {
                                e_pf = les[3];
                            }
                            else
                            {
                                e_fg_nr = les[4];
                            }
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
                           ls_ZusatzText.Add(les[3]);
                           ls_ZusatzText.Add(les[4]);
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
        /// Version 95A: article number and description from elements 2 and 3.
        /// </summary>
        private void D_IMD_B(List<string> sEdiZeile)
        {
            e_fg_nr = sEdiZeile[2];
            e_text = sEdiZeile[3];
        }

        /// <summary>
        /// The level is the last element of LIN. Level 0 starts a new account block: texts and
        /// receipt sums are cleared, and an open receipt file gets its sum line and is closed.
        /// Level 1 asks for the receipt text. Levels 2 and 3 switch the pending receipt sum off and
        /// on.
        /// </summary>
        private void D_LIN(List<string> sEdiZeile)
        {
            string str = sEdiZeile[1];
            // int.Parse throws when the last element is not a number.
            iStufe = int.Parse(sEdiZeile[sEdiZeile.Count - 1]);

            switch (iStufe)
            {
                case 0:
                    e_rufnummer = string.Empty;
                    e_rufnummertext = string.Empty;
                    bSpeichern = false;

                    ls_ZusatzText.Clear();
                    ls_Zusatztext.Clear();
                    ls_ALC.Clear();
                    leereBelegSummen(); //reicht eigentlich nur bei bMehrBelegeInRechnung

                    if (sVersion.Equals(@"95A"))
                    {

                        m_fkto = sEdiZeile[3];
                        fEDIAllesDatei.WriteLine("-  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  - ");
                        fEDIAllesDatei.WriteLine(@"Fernmeldekonto-Nr.:  " + m_fkto);
                    }

                    // For EMM senders the account is element 3 plus " B".
                    if (m_rfn.Equals("EMM"))
                    {
                        m_fkto = sEdiZeile[3] + " B";
                    }

                    if (fEDIBelegDatei != null)
                    {
                        beEndeDasSchreibenAufDenBelegsatz();
                    }

                    break;
                case 1:
                    // Level 1 starts a phone-number block, so EDIZeile writes the receipt text
                    // once this LIN is parsed.
                    bSchreiben = true;

                    bSpeichern = false;

                    break;
                case 2:
                    bSpeichern = false;
                    break;
                case 3:
                    bSpeichern = true;
                    break;
            }
        }

        /// <summary>
        /// Books the current item into its receipt. It adds the item to one invoice bucket and to
        /// the receipt sums, and writes those sums into the receipt's RECH_JJJJ_GEBUEHREN row. It
        /// also writes RECH_JJJJ_DATEN and, when configured, the master-data link. Over the record
        /// limit it sets bool_CountRecordsAfertECO instead, which also stops R_SPEICHERN and
        /// EPOS_SPEICHERN from writing.
        /// </summary>
        private void B_SPEICHERN()
        {
            if (isRecordsInECOLimit(sm_RechJahr, sm_RechMonat))
            {
                if (bELSY)
                {
                    if (m_datum != null)
                    {
                        m_rechendate = ((DateTime)m_datum).ToShortDateString().Substring(2, 4);
                    }
                }

                if (m_rfn.Equals("383") && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_DTM, 0) == enum_Konverter_Sammelrechnung.Nicht_Einlesen)
                {
                    return;
                }

                if (m_rfn.Equals("383") && (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_DTM, 0) == enum_Konverter_Sammelrechnung.Nur_Einlesen)
                {
                    e_epreis = e_gpreis;
                    e_gpreis = 0;
                }


                // get_ID_Rech("B") puts m_fkto into the key, so the receipt key follows the
                // current account.
                this.lon_ID_Rech = get_ID_Rech("B");

                enum_RECHSTATE state = enum_RECHSTATE.NULL;
                string[] cols_Rechtyp = new string[] { "RECH_ID", "IN_RECHTYP" };
                object[] valu_Rechtyp = new object[] { this.lon_ID_Rech, this.lon_ID_Rech };
                state |= enum_RECHSTATE.Beleg;

                if (this.be_erstre) { state |= enum_RECHSTATE.Erstrechnung; }
                if (this.be_aenderung) { state |= enum_RECHSTATE.Aenderung; }
                if (this.be_schlussre) { state |= enum_RECHSTATE.Schlussrechnung; }
                if (m_rfn.Equals("383"))
                {
                    state |= enum_RECHSTATE.Sammel;
                }

                valu_Rechtyp[1] = (Int64)state;
                // Writes the receipt type: Beleg plus the first, change and final bits, plus
                // Sammel for 383.
                Comand.UpdateData("RECH_JJJJ_TYP", cols_Rechtyp, valu_Rechtyp, valu_Rechtyp, "RECH_ID", this.lon_ID_Rech);

                decimal lon_ALIB = 0, lon_MPAY = 0, lon_FIX = 0, lon_VAR = 0, lon_EIN = 0, lon_FREMD = 0;
                decimal lon_RABATT = 0, lon_GUTSCHRIFT = 0, lon_NETTO = 0, lon_USTPFL = 0, lon_USTFIX = 0;
                decimal lon_USTVAR = 0, lon_USTEIN = 0, lon_USTFREMD = 0, lon_USTRABATT = 0, lon_USTGUTSCHR = 0;
                decimal lon_UST = 0, lon_BRUTTO = 0, lon_UEBERTRAG = 0, lon_GESAMT = 0;

                lon_MPAY = M_Rech_MPAY;

                // Chooses the bucket by device group. Tax is computed only while the header rate
                // is non-zero, but with the item rate. A null group matches none of the Equals
                // checks and lands in EIN. Example: group 1, amount 10.00 and item rate 19 give
                // FIX 10.00 and UST_FIX 1.90.
                if (ie_ggruppe.Equals(1))
                {
                    M_Rech_FIX += e_gpreis;
                    this.M_B_FIX = e_gpreis;
                    lon_FIX = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                    if (this.deUmsatzsteuersatzH != 0)
                    {
                        this.M_Rech_USTFIX += e_gpreis * this.deUmsatzsteuersatzD / 100;
                        this.M_B_USTFIX = e_gpreis * this.deUmsatzsteuersatzD / 100;
                        lon_USTFIX = Math.Round(e_gpreis * this.deUmsatzsteuersatzD / 100, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                    }
                }

                else
                {
                    if (ie_ggruppe.Equals(2))
                    {
                        this.M_Rech_VAR += e_gpreis;
                        this.M_B_VAR = e_gpreis;
                        lon_VAR = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                        if (this.deUmsatzsteuersatzH != 0)
                        {
                            this.M_Rech_USTVAR += e_gpreis * this.deUmsatzsteuersatzD / 100;
                            this.M_B_USTVAR = e_gpreis * this.deUmsatzsteuersatzD / 100;
                            lon_USTVAR = Math.Round(e_gpreis * this.deUmsatzsteuersatzD / 100, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                        }
                    }

                    else
                    {
                        if (ie_ggruppe.Equals(0))
                        {
                            this.M_Rech_FREMD += e_gpreis;
                            this.M_B_FREMD = e_gpreis;
                            lon_FREMD = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                            if (this.deUmsatzsteuersatzH != 0)
                            {
                                this.M_Rech_USTFREMD += e_gpreis * this.deUmsatzsteuersatzD / 100;
                                this.M_B_USTFREMD = e_gpreis * this.deUmsatzsteuersatzD / 100;
                                lon_USTFREMD = Math.Round(e_gpreis * this.deUmsatzsteuersatzD / 100, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                            }
                        }

                        else
                        {
                            if (ie_ggruppe.Equals(9))
                            {
                                // Group 9 counts as a discount when the account starts with the
                                // customer account, otherwise as a credit.
                                if (m_fkto.StartsWith(m_bkto))
                                {
                                    this.M_Rech_RABATT += e_gpreis;
                                    this.M_B_RABATT = e_gpreis;
                                    lon_RABATT = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                                    if (this.deUmsatzsteuersatzH != 0)
                                    {
                                        this.M_Rech_USTRABATT += e_gpreis * this.deUmsatzsteuersatzD / 100;
                                        this.M_B_USTRABATT = e_gpreis * this.deUmsatzsteuersatzD / 100;
                                        lon_USTRABATT = Math.Round(e_gpreis * this.deUmsatzsteuersatzD / 100, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                                    }
                                }

                                else
                                {
                                    this.M_Rech_GUTSCHRIFT += e_gpreis;
                                    this.M_B_GUTSCHRIFT = e_gpreis;
                                    lon_GUTSCHRIFT = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                                    if (this.deUmsatzsteuersatzH != 0)
                                    {
                                        this.M_Rech_USTGUTSCHR += e_gpreis * this.deUmsatzsteuersatzD / 100;
                                        this.M_B_USTGUTSCHR = e_gpreis * this.deUmsatzsteuersatzD / 100;
                                        lon_USTGUTSCHR = Math.Round(e_gpreis * this.deUmsatzsteuersatzD / 100, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                                    }
                                }
                            }

                            else
                            {
                                // Group 8 counts as data usage only when the text group is TD.
                                if (ie_ggruppe.Equals(8) && ("TD".Equals(se_ggruppe)))
                                {
                                    lon_ALIB = e_gpreis;
                                }
                                
                                else
                                {
                                    // Group 88 contributes nothing; its amount is set to 0.
                                    if (ie_ggruppe.Equals(88))
                                    {
                                        this.e_gpreis = 0;
                                    }

                                    else
                                    {
                                            this.M_Rech_EIN += e_gpreis;
                                            lon_EIN = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                                            if (this.deUmsatzsteuersatzH != 0)
                                            {
                                                this.M_Rech_USTEIN += e_gpreis * deUmsatzsteuersatzD / 100;
                                                this.M_B_USTEIN = e_gpreis * deUmsatzsteuersatzD / 100;
                                                lon_USTEIN = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                                            }

                                   
                                    }
                                    }
                                }
                            }
                        }
                    }

                

                if(se_ggruppe != null && ( se_ggruppe.Equals(@"MP") || se_ggruppe.Equals("TD")))
                {
                //z?hlen nicht zur Rechnungssumme...
                }

                else
                {

                    // Net and tax of the item; tax is computed only when the item rate is
                    // non-zero.
                    this.M_B_NETTO = e_gpreis;
                    lon_NETTO = e_gpreis;
                    if (deUmsatzsteuersatzD != 0)
                    {
                        this.M_B_USTPFL = e_gpreis;
                        lon_USTPFL = this.M_B_USTPFL;
                        lon_UST = e_gpreis * deUmsatzsteuersatzD / 100;
                        this.M_B_UST = lon_UST;
                    }
                }
                // BRUTTO = NETTO + UST, and GESAMT = BRUTTO + MPAY + ALIB, where MPAY is the
                // invoice-level value. A net of 10.00 at 19 % gives a gross of 11.90.
                lon_BRUTTO = lon_NETTO + lon_UST;
                lon_GESAMT = lon_BRUTTO + lon_MPAY + lon_ALIB;
                this.M_WAEHRUNG = m_waehrung;

                List<string> cols_upd = new List<string>();
                List<object> inp_Wert_upd = new List<object>();
                List<object> typ_Wert_upd = new List<object>();
                List<string> key_upd = new List<string>();

                cols_upd.Add("RECH_ID");
                inp_Wert_upd.Add(lon_ID_Rech);
                typ_Wert_upd.Add(lon_ID_Rech);
                key_upd.Add("RECH_ID");

                // No amounts row for this receipt id yet means a new receipt, so the running sums
                // start from zero.
                if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", cols_upd.ToArray(), lon_ID_Rech, inp_Wert_upd.ToArray(), "RECH_ID", key_upd.ToArray()) == -1)
                {
                    leereBelegSummen();
                }

                // The running sums take the item values. The locals are then replaced by the sums,
                // so the row written below holds the receipt totals so far.
                this.M_BS_ALIB += lon_ALIB;
                this.M_BS_MPAY += lon_MPAY;
                this.M_BS_FIX += lon_FIX;
                this.M_BS_VAR += lon_VAR;
                this.M_BS_EIN += lon_EIN;
                this.M_BS_FREMD += lon_FREMD;
                this.M_BS_RABATT += lon_RABATT;
                this.M_BS_GUTSCHRIFT += lon_GUTSCHRIFT;
                this.M_BS_NETTO += lon_NETTO;
                this.M_BS_USTPFL += lon_USTPFL;
                this.M_BS_USTFIX += lon_USTFIX;
                this.M_BS_USTVAR += lon_USTVAR;
                this.M_BS_USTEIN += lon_USTEIN;
                this.M_BS_USTFREMD += lon_USTFREMD;
                this.M_BS_USTRABATT += lon_USTRABATT;
                this.M_BS_USTGUTSCHR += lon_USTGUTSCHR;
                this.M_BS_UST += lon_UST;
                this.M_BS_BRUTTO += lon_BRUTTO;
                this.M_BS_UEBERTRAG += lon_UEBERTRAG;
                this.M_BS_GESAMT += lon_GESAMT;
                this.M_BS_GESAMT_NETTO += lon_NETTO;

                lon_MPAY = M_BS_MPAY;
                lon_FIX = M_BS_FIX;
                lon_VAR = M_BS_VAR;
                lon_EIN = M_BS_EIN;
                lon_FREMD = M_BS_FREMD;
                lon_RABATT = M_BS_RABATT;
                lon_GUTSCHRIFT = M_BS_GUTSCHRIFT;
                lon_NETTO = M_BS_NETTO;
                lon_USTPFL = M_BS_USTPFL;
                lon_USTFIX = M_BS_USTFIX;
                lon_USTVAR = M_BS_USTVAR;
                lon_USTEIN = M_BS_USTEIN;
                lon_USTFREMD = M_BS_USTFREMD;
                lon_USTRABATT = M_BS_USTRABATT;
                lon_USTGUTSCHR = M_BS_USTGUTSCHR;
                lon_UST = M_BS_UST;
                lon_BRUTTO = M_BS_BRUTTO;
                lon_UEBERTRAG = M_BS_UEBERTRAG;
                lon_GESAMT = M_BS_GESAMT;

                // Speichern der Beleg summen
                lon_ALIB = Math.Round(lon_ALIB, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                // These amounts are rounded to the configured decimals; the tax sums, gross and
                // total are written as summed.
                lon_MPAY = Math.Round(lon_MPAY, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                lon_FIX = Math.Round(lon_FIX, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                lon_VAR = Math.Round(lon_VAR, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                lon_EIN = Math.Round(lon_EIN, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                lon_FREMD = Math.Round(lon_FREMD, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                lon_RABATT = Math.Round(lon_RABATT, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                lon_GUTSCHRIFT = Math.Round(lon_GUTSCHRIFT, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                lon_NETTO = Math.Round(lon_NETTO, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                lon_USTPFL = Math.Round(lon_USTPFL, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                lon_UEBERTRAG = Math.Round(lon_UEBERTRAG, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));

                cols_upd = new List<string>();
                inp_Wert_upd = new List<object>();
                typ_Wert_upd = new List<object>();
                key_upd = new List<string>();

                cols_upd.Add("RECH_ID");
                inp_Wert_upd.Add(lon_ID_Rech);
                typ_Wert_upd.Add(lon_ID_Rech);
                key_upd.Add("RECH_ID");

                cols_upd.Add("MKST");
                inp_Wert_upd.Add("0");
                typ_Wert_upd.Add("0");

                cols_upd.Add("ALIB");
                inp_Wert_upd.Add(lon_ALIB);
                typ_Wert_upd.Add(lon_ALIB);

                cols_upd.Add("MPAY");
                inp_Wert_upd.Add(lon_MPAY);
                typ_Wert_upd.Add(lon_MPAY);

                cols_upd.Add("FIX");
                inp_Wert_upd.Add(lon_FIX);
                typ_Wert_upd.Add(lon_FIX);

                cols_upd.Add("UST_FIX");
                inp_Wert_upd.Add(lon_USTFIX);
                typ_Wert_upd.Add(lon_USTFIX);

                cols_upd.Add("VAR");
                inp_Wert_upd.Add(lon_VAR);
                typ_Wert_upd.Add(lon_VAR);

                cols_upd.Add("UST_VAR");
                inp_Wert_upd.Add(lon_USTVAR);
                typ_Wert_upd.Add(lon_USTVAR);

                cols_upd.Add("FREMD");
                inp_Wert_upd.Add(lon_FREMD);
                typ_Wert_upd.Add(lon_FREMD);

                cols_upd.Add("UST_FREMD");
                inp_Wert_upd.Add(lon_USTFREMD);
                typ_Wert_upd.Add(lon_USTFREMD);

                cols_upd.Add("RABATT");
                inp_Wert_upd.Add(lon_RABATT);
                typ_Wert_upd.Add(lon_RABATT);

                cols_upd.Add("UST_RABATT");
                inp_Wert_upd.Add(lon_USTRABATT);
                typ_Wert_upd.Add(lon_USTRABATT);

                cols_upd.Add("GUTSCHRIFT");
                inp_Wert_upd.Add(lon_GUTSCHRIFT);
                typ_Wert_upd.Add(lon_GUTSCHRIFT);

                cols_upd.Add("UST_GUTSCHRIFT");
                inp_Wert_upd.Add(lon_USTGUTSCHR);
                typ_Wert_upd.Add(lon_USTGUTSCHR);

                cols_upd.Add("EIN");
                inp_Wert_upd.Add(lon_EIN);
                typ_Wert_upd.Add(lon_EIN);

                cols_upd.Add("UST_EIN");
                inp_Wert_upd.Add(lon_USTEIN);
                typ_Wert_upd.Add(lon_USTEIN);

                cols_upd.Add("NETTO");
                inp_Wert_upd.Add(lon_NETTO);
                typ_Wert_upd.Add(lon_NETTO);

                cols_upd.Add("USTPFL");
                inp_Wert_upd.Add(lon_USTPFL);
                typ_Wert_upd.Add(lon_USTPFL);

                cols_upd.Add("UST");
                inp_Wert_upd.Add(lon_UST);
                typ_Wert_upd.Add(lon_UST);

                cols_upd.Add("BRUTTO");
                inp_Wert_upd.Add(lon_BRUTTO);
                typ_Wert_upd.Add(lon_BRUTTO);

                cols_upd.Add("UEBERTRAG");
                // UEBERTRAG comes from the invoice value, not from the receipt sums.
                inp_Wert_upd.Add(M_Rech_UEBERTRAG);
                typ_Wert_upd.Add(M_Rech_UEBERTRAG);

                cols_upd.Add("GESAMT");
                inp_Wert_upd.Add(lon_GESAMT);
                typ_Wert_upd.Add(lon_GESAMT);
                this.M_B_GESAMT = lon_GESAMT;

                cols_upd.Add("WAEHRUNG");
                inp_Wert_upd.Add(m_waehrung);
                typ_Wert_upd.Add((m_waehrung ?? string.Empty));

                // Inserts on the first item of a receipt and updates afterwards.
                if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", key_upd.ToArray(), (Int64)inp_Wert_upd.ToArray()[0], inp_Wert_upd.ToArray(), "RECH_ID", key_upd.ToArray()) < 0)
                {
                    this.lon_ID_Rech_GEB = Comand.InsertDataGetNewId("RECH_JJJJ_GEBUEHREN",
                                                    cols_upd, typ_Wert_upd, inp_Wert_upd, "ID_RECH_JJJJ_GEB", key_upd.ToArray());
                }

                else
                {
                    Comand.UpdateData("RECH_JJJJ_GEBUEHREN", cols_upd.ToArray(), typ_Wert_upd.ToArray(), inp_Wert_upd.ToArray(), "RECH_ID", this.lon_ID_Rech,
                                                                                                            "ID_RECH_JJJJ_GEB" ,key_upd.ToArray());
                }


                List<string> cols = new List<string>();
                List<object> inp_Wert = new List<object>();
                List<object> typ_Wert = new List<object>();
                List<string> key = new List<string>();

                cols.Add("RECH_ID");
                inp_Wert.Add(lon_ID_Rech);
                typ_Wert.Add((decimal)lon_ID_Rech);
                key.Add("RECH_ID");

                cols.Add("KUNDENNR");
                inp_Wert.Add(m_kundennr);
                typ_Wert.Add((m_kundennr ?? string.Empty));


                // A missing date is replaced by today's date here, whereas R_SPEICHERN leaves the
                // column out.
                cols.Add("VONDATE");
                inp_Wert.Add(m_vondate != null ? ((DateTime)m_vondate).ToShortDateString() : System.DateTime.Now.ToShortDateString());
                typ_Wert.Add((m_vondate != null ? ((DateTime)m_vondate).ToShortDateString() : System.DateTime.Now.ToShortDateString()));

                cols.Add("BISDAT");
                inp_Wert.Add(m_bisdate != null ? ((DateTime)m_bisdate).ToShortDateString() : System.DateTime.Now.ToShortDateString());
                typ_Wert.Add((m_bisdate != null ? ((DateTime)m_bisdate).ToShortDateString() : System.DateTime.Now.ToShortDateString()));

                cols.Add("HAUPTRFN");
                inp_Wert.Add(m_hauptrfn);
                typ_Wert.Add((m_hauptrfn ?? string.Empty));

                cols.Add("FAELLIG");
                inp_Wert.Add(m_faellig != null ? ((DateTime)m_faellig).ToShortDateString() : System.DateTime.Now.ToShortDateString());
                typ_Wert.Add((m_faellig != null ? ((DateTime)m_faellig).ToShortDateString() : System.DateTime.Now.ToShortDateString()));

                cols.Add("ZAHLART");
                inp_Wert.Add(m_zahlart);
                typ_Wert.Add((m_zahlart ?? string.Empty));

                cols.Add("ADRESSE_ID");
                inp_Wert.Add(lon_Adress_IV_ID);
                typ_Wert.Add(lon_Adress_IV_ID);

                cols.Add("VERTRAGSPARTNER_ID");
                inp_Wert.Add(lon_Adress_BY_ID);
                typ_Wert.Add(lon_Adress_BY_ID);

                // The site address row is keyed by all five fields, and its id stays in
                // lon_Adress_STANDORT_ID for the STANDORT_ID column.
                if (Ad_Standort != null)
                {
                    List<string> cols_ADR = new List<string>();
                    List<object> inp_Wert_ADR = new List<object>();
                    List<object> typ_Wert_ADR = new List<object>();
                    List<string> key_ADR = new List<string>();

                    cols_ADR.Add("VC_NAME");
                    inp_Wert_ADR.Add(Ad_Standort.str_Name);
                    typ_Wert_ADR.Add((Ad_Standort.str_Name ?? string.Empty));
                    key_ADR.Add("VC_NAME");

                    cols_ADR.Add("VC_STRASSE");
                    inp_Wert_ADR.Add(Ad_Standort.str_Strasse);
                    typ_Wert_ADR.Add((Ad_Standort.str_Strasse ?? string.Empty));
                    key_ADR.Add("VC_STRASSE");

                    cols_ADR.Add("VC_ORT");
                    inp_Wert_ADR.Add(Ad_Standort.str_Ort);
                    typ_Wert_ADR.Add((Ad_Standort.str_Ort ?? string.Empty));
                    key_ADR.Add("VC_ORT");

                    cols_ADR.Add("VC_PLZ");
                    inp_Wert_ADR.Add(Ad_Standort.str_Plz);
                    typ_Wert_ADR.Add((Ad_Standort.str_Plz ?? string.Empty));
                    key_ADR.Add("VC_PLZ");

                    cols_ADR.Add("CH_LAND");
                    inp_Wert_ADR.Add(Ad_Standort.str_Land);
                    typ_Wert_ADR.Add((Ad_Standort.str_Land ?? string.Empty));
                    key_ADR.Add("CH_LAND");

                    this.lon_Adress_STANDORT_ID = Comand.UpdateDataGetId("DATEN_ADRESSE",
                                                                    cols_ADR, typ_Wert_ADR, inp_Wert_ADR, "ID_ADRESSE", key_ADR.ToArray());
                }

                cols.Add("STANDORT_ID");
                inp_Wert.Add(lon_Adress_STANDORT_ID);
                typ_Wert.Add(lon_Adress_STANDORT_ID);

                if (Comand.getIDbyID("RECH_JJJJ_DATEN", key.ToArray(), (Int64)inp_Wert.ToArray()[0], inp_Wert.ToArray(), "RECH_ID", key.ToArray()) < 0)
                {
                    this.lon_ID_Rech = Comand.InsertDataGetNewId("RECH_JJJJ_DATEN",
                                                    cols, typ_Wert, inp_Wert, "RECH_ID", key.ToArray());
                }

                else
                {
                    Comand.UpdateData("RECH_JJJJ_DATEN", cols.ToArray(), typ_Wert.ToArray(), inp_Wert.ToArray(), "RECH_ID", this.lon_ID_Rech, "RECH_ID", key.ToArray());
                    this.lon_ID_Rech = (Int64)inp_Wert.ToArray()[0];
                }

                bool bo_doInsert = false;
                List<string> colss = new List<string>();
                List<object> inp_Werts = new List<object>();
                List<object> typ_Werts = new List<object>();
                List<string> keys = new List<string>();


                #region K?NDEN

                // Each enabled master field adds a column whose resolved id sits in typ_Werts,
                // with 0 in inp_Werts. The writes below pass those two lists in the opposite
                // positions to the other writes, so the ids reach the value position.
                if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeldKST_DTM, 0) == true)
                {
                    bo_doInsert = true;

                    colss.Add("KST_ID");
                    inp_Werts.Add((Int64)0);
                    typ_Werts.Add(Stammdaten.setWerttoDB("STAM_KST", "VC_NAME", m_KST));

                }
                if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld2_DTM, 0) == true)
                {
                    bo_doInsert = true;

                    colss.Add("STAM_FELD2_ID");
                    typ_Werts.Add(Stammdaten.setWerttoDB("STAM_FELD2", "VC_NAME", m_feld2));
                    inp_Werts.Add((Int64)0);
                }

                if ((bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld5_DTM, 0) == true)
                {
                    bo_doInsert = true;

                    colss.Add("STAM_FELD5_ID");
                    typ_Werts.Add(Stammdaten.setWerttoDB("STAM_FELD5", "VC_NAME", m_feld5));
                    inp_Werts.Add((Int64)0);
                }

                // With any master field enabled, the STAM_JJJJ_DATEN row is found by its
                // STAM_JJJJ_ID or inserted. Its id goes into the saved KENNUNG value list, which
                // always contains STAM_JJJJ_ID because get_ID_Rech adds it, before the KENNUNG row
                // is rewritten.
                if (bo_doInsert)
                {
                    List<string> colsRechKennung = strTempSpalten_letzteRechKennung;
                    List<object> typRechKennung = objTempWerte_letzteRechKennung;
                    List<object> typRechTyp = objTempType_letzteRechKennung;
                    List<string> keyRechKennung = strTempKeySpalten_letzteRechKennung;

                    // Stammdatenermittlung
                    colss.Add("STAM_JJJJ_ID");
                    typ_Werts.Add(Stammdaten.setzeSTAM_JJJJ_KENNUNG(lon_ID_RFN, m_fkto, lon_ID_BKTO, null, sm_RechJahr, sm_RechMonat));
                    inp_Werts.Add((Int64)0);


                    List<string> lonsKeys = new List<string>();
                    lonsKeys.Add("STAM_JJJJ_ID");

                    Int64 lon_Jj = -1;


                    lon_Jj = Comand.getIDbyString("STAM_JJJJ_DATEN", colss.ToArray(), typ_Werts.ToArray(), "STAM_JJJJ_ID", lonsKeys.ToArray());

                    if (lon_Jj == -1) //immer einfuegen, wenn belegungen auftreten
                    {
                        // The new or found id replaces the STAM_JJJJ_ID entry of the saved value
                        // list.
                        typRechKennung[colsRechKennung.IndexOf("STAM_JJJJ_ID")] = Comand.InsertDataGetNewId("STAM_JJJJ_DATEN", colss.ToArray(), inp_Werts.ToArray(), typ_Werts.ToArray(), "STAM_JJJJ_ID", lonsKeys.ToArray());
                    }

                   else
                    {
                        Comand.UpdateData("STAM_JJJJ_DATEN", colss.ToArray(), inp_Werts.ToArray(), typ_Werts.ToArray(), "STAM_JJJJ_ID", lon_Jj ,"STAM_JJJJ_ID",  lonsKeys.ToArray());
                        typRechKennung[colsRechKennung.IndexOf("STAM_JJJJ_ID")] = lon_Jj;
                    }

                    // Rewrites this receipt's KENNUNG row with the saved columns, now including
                    // the master-data id.
                    Comand.UpdateData("RECH_JJJJ_KENNUNG", colsRechKennung.ToArray(), typRechTyp.ToArray(), typRechKennung.ToArray(),
                        "ID_RECH", lon_ID_Rech, "ID_RECH", keyRechKennung.ToArray());

                  
                }
                #endregion K?NDEN

                #region ZusatzCheck

                // Per-receipt values are cleared so they do not reach the next receipt.
                be_erstre = false;
                be_schlussre = false;
                be_aenderung = false;
                m_hauptrfn = string.Empty;
                Ad_Standort = null;
                m_KST = string.Empty;
                m_feld2 = string.Empty;
                m_feld5 = string.Empty;


                #endregion ZusatzCheck

            }

            else
            {
                // Reaching the limit switches the rest of the run into counting mode.
                this.bool_CountRecordsAfertECO = true;
                this.lon_TooManyRecordsInBeleg++;
            }
        }

        /// <summary>
        /// Zeroes the running receipt sums. Called at a level-0 LIN and before the first item of a
        /// new receipt id.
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
        /// Writes the pending item's text to the receipt file and always to ALLES. Without an open
        /// receipt file, a new file BELEG_&lt;bkto&gt;_&lt;renu&gt;_&lt;date&gt;_&lt;fkto&gt;.txt
        /// starts only when the account differs from m_fktoSchreiben. Its path is recorded even
        /// when receipt files are off; the writer then stays null and nothing goes into it. Card
        /// number and group are cleared afterwards, so they print once.
        /// </summary>
        private void B_SCHREIBEN()
        {
            if (bEpSpeichern)
            {
                if (this.lon_ID_Rech != lon_ID_LetzteRech || this.lon_ID_Rech == 0)
                {
                    if (fEDIBelegDatei == null)
                    {
                        // wegen der zus?tzlichen Rechnungspositionen im gleichen ds

                        if (m_fktoSchreiben.Equals(m_fkto))
                        { 
                            
                        }
                        else
                        {
                            // m_datum.Value throws when no invoice date was read.
                            this.lsEDIBelege.Add(string.Empty + strPfad_EDIS + Dateiname(@"BELEG_" + m_bkto + @"_" + m_renu + @"_" + m_datum.Value.ToShortDateString() + @"_" + m_fkto + @".txt"));

                            if (konvertierungsWeg.bo_DetailrechnungBeleg)
                            {
                                fEDIBelegDatei = new StreamWriter(lsEDIBelege[lsEDIBelege.Count - 1], false);
                            }

                            m_fktoSchreiben = m_fkto;
                            schreibeDenHeader(fEDIBelegDatei, true);
                            this.schreibeDenBelegsatz(ref fEDIBelegDatei);
                        }
                    }

                    else
                    {
                        this.schreibeDenBelegsatz(ref fEDIBelegDatei);
                    }
                }

                else
                {
                    if (fEDIBelegDatei != null)
                    {
                        this.schreibeDenBelegsatz(ref fEDIBelegDatei);
                    }
                }
                this.schreibeDenBelegsatz(ref fEDIAllesDatei);
                sKartennummer = string.Empty;
                sGruppe = string.Empty;

            }

        }

        /// <summary>
        /// Writes the receipt's net sum line, closes the writer when receipt files are on and drops
        /// the reference. Both callers check that the writer is not null.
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
        /// Writes one item block. It starts with reference, card number, phone-number line, cost
        /// centre, ALC and FTX texts, extra lines and group. Then comes one fixed-width row:
        /// description 61, article 12, quantity 9, unit 4, unit price in parentheses 18, amount 18,
        /// rate. After it come the site address, call count, indented extra lines and the period.
        /// </summary>
        private void schreibeDenBelegsatz(ref StreamWriter sw_FileforBelgsatz)
        {
            if ((konvertierungsWeg.bo_DetailrechnungBeleg || konvertierungsWeg.bo_DetailrechnungAlles) && sw_FileforBelgsatz != null)
            {
                Int64 h;
                string str = e_fg_nr;

                if (!(e_referenz == null) && !e_referenz.Equals(string.Empty))
                {
                    sw_FileforBelgsatz.WriteLine("-  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  - ");
                    sw_FileforBelgsatz.WriteLine("Referenz: " + e_referenz);
                }

                if (!(sKartennummer == null) && !sKartennummer.Equals(string.Empty))
                {
                    sw_FileforBelgsatz.WriteLine(sKartennummer);
                }

                if (!(e_rufnummer == null) && !e_rufnummer.Equals(string.Empty))
                {
                    if (!(e_rufnummertext == null) && !e_rufnummertext.Equals(string.Empty))
                    {
                        if(!(e_rufnummer2 == null) && !e_rufnummer2.Equals(string.Empty))
                        {
                            sw_FileforBelgsatz.WriteLine("");
                            sw_FileforBelgsatz.WriteLine(@"Rufnummer:    " + e_rufnummer2 + @"  " + e_rufnummer + @"   " + e_rufnummertext);
                        }

                        else
                        {
                            sw_FileforBelgsatz.WriteLine("");
                            sw_FileforBelgsatz.WriteLine(@"Rufnummer:    " + e_rufnummer + @"   " + e_rufnummertext);
                        }
                    }

                    else
                    {
                        sw_FileforBelgsatz.WriteLine("");
                        sw_FileforBelgsatz.WriteLine(@"Rufnummer:    " + e_rufnummer);
                    }
                }

                if (!(m_KST == null) && !m_KST.Equals(string.Empty))
                {
                    sw_FileforBelgsatz.Write(@"   Kostenstelle:        " + m_KST + @"  ");
                }

                if (!(m_feld5 == null) && !m_feld5.Equals(string.Empty))
                {
                    sw_FileforBelgsatz.WriteLine(@"   Kostenstellennutzer: " + m_feld5);
                }

                foreach (string s in ls_ALC)
                {
                    sw_FileforBelgsatz.WriteLine("   " +  s);
                }

                if (ls_Zusatztext.Count > 0)
                {
                    sw_FileforBelgsatz.WriteLine("");
                    foreach (string s in ls_Zusatztext)
                    {
                        sw_FileforBelgsatz.WriteLine(s);
                    }
                }

                foreach (string s in ls_ZusatzText)
                {
                    
                    sw_FileforBelgsatz.WriteLine(s);
                }

                sw_FileforBelgsatz.WriteLine(string.Empty);

            
                if (!(sGruppe == null) && !sGruppe.Equals(string.Empty))
                {
                    sw_FileforBelgsatz.WriteLine("   " + sGruppe + Environment.NewLine);
                }
                #region  BelegText
                // Gr??e 65 End
                string currLine = e_text;

                // A long description breaks at the last space within its first 61 characters. A
                // 70-character text whose last such space is at 55 prints 55 characters in the row
                // and the remaining 14 on the next line. If the first 61 characters hold no space,
                // h is -1 and Substring throws.
                if(e_text.Length > 61)
                {
                    string s = currLine.Substring(0, 61);
                    h = s.LastIndexOf(@" ");
                    sw_FileforBelgsatz.Write(VariablerSubString(currLine.Substring(0, (int)h) + @"                                                                    ", 0, 61));
                    currLine = currLine.Substring((int)(h + 1));
                }

                else
                {
                    sw_FileforBelgsatz.Write(VariablerSubString(e_text + @"                                                                    ", 0, 61));
                }

                string s2 = VariablerSubString(e_text, 0, 60);
                h = s2.LastIndexOf(@" ");

                sw_FileforBelgsatz.Write(VariablerSubString(str + @"      ", 0, 12) + @" ");
                str = string.Empty;

                if (e_menge == 0)
                {
                    sw_FileforBelgsatz.Write(@"         ");
                }

                else
                {
                    sw_FileforBelgsatz.Write(leftSubString(@"          " + e_menge + @" ", 9));
                }

                sw_FileforBelgsatz.Write(VariablerSubString(e_meinheit + @"    ", 0, 4));
                if (e_epreis == 0.00M)
                {
                    sw_FileforBelgsatz.Write(VariablerSubString(@"       " + WaehrungsString(@"", 10, @" ") + @"  ", 0, 18));
                }

                else
                {
                    sw_FileforBelgsatz.Write(VariablerSubString(@"      (" + WaehrungsString(this.e_epreis.ToString(@"C4"), 10, @" ") + @") ", 0, 18));
                }

                sw_FileforBelgsatz.Write(VariablerSubString(@"   " + WaehrungsString(this.e_gpreis.ToString(@"C2"), 10, @" ") + @"  ", 0, 18));

                // A rate of exactly 0.01 prints an empty rate column.
                if (deUmsatzsteuersatzD != (decimal).01)
                {
                    sw_FileforBelgsatz.WriteLine(VariablerSubString(deUmsatzsteuersatzD.ToString() + " ", 0, 11));
                }

                else
                {
                    sw_FileforBelgsatz.WriteLine(string.Empty);
                }

                // Continuation lines follow the row, each broken at the last space within 61
                // characters.
                if (e_text.Length > 61)
                {
                    while (currLine.Length > 61)
                    {
                        string s = currLine.Substring(0, 61);
                        h = s.LastIndexOf(@" ");
                        sw_FileforBelgsatz.WriteLine(currLine.Substring(0, (int)h));
                        currLine = currLine.Substring((int)(h + 1));
                    }
                    sw_FileforBelgsatz.WriteLine(currLine);
                }

                #endregion BelegText

                #region Standort

                if(Ad_Standort != null)
                {
                    sw_FileforBelgsatz.WriteLine("   Standort:       " + Ad_Standort.str_Name);
                    sw_FileforBelgsatz.WriteLine(@"                   " + Ad_Standort.str_Strasse);
                    sw_FileforBelgsatz.WriteLine(@"                   " + Ad_Standort.str_Plz + @" " + Ad_Standort.str_Ort);
                }


                #endregion

                #region Zusatzinformation

                if (e_verbindung != 0)
                {
                    sw_FileforBelgsatz.WriteLine("            " + VariablerSubString(e_verbindung.ToString(), 0, 10) + " Gespräche");
                }

                foreach (string s in ls_ZusatzText)
                {
                    
                    sw_FileforBelgsatz.WriteLine("   " + s);
                }

                // First and final invoices print Zugang am and Wegfall am instead of vom and bis.
                if (e_vondate != null)
                {
                    if (be_erstre)
                    {
                        sw_FileforBelgsatz.Write(@"   Zugang am: " + ((DateTime)e_vondate).ToShortDateString());
                    }

                    else
                    {
                        sw_FileforBelgsatz.Write(@"   vom: " + ((DateTime)e_vondate).ToShortDateString());
                    }
                }

                if (e_bisdate != null)
                {
                    if (be_schlussre)
                    {
                        sw_FileforBelgsatz.Write(@"   Wegfall am: " + ((DateTime)e_bisdate).ToShortDateString());
                    }

                    else
                    {
                        sw_FileforBelgsatz.Write(@" bis: " + ((DateTime)e_bisdate).ToShortDateString());
                    }
                }

                sw_FileforBelgsatz.WriteLine(string.Empty);

                #endregion Zusatzinformation

            }
        }

        

        /// <summary>
        /// Runs on the first LIN of a message. It creates the Deckblatt and ALLES writers when
        /// their options are on and then writes the headers; Deckblatt gets no column heading. For
        /// part c "2" with d not "F", the name is
        /// ALLES_&lt;bkto&gt;_&lt;renu&gt;_Teil_2_&lt;date&gt;.txt; d "F" or c "0" leave the part
        /// out. m_datum has to be set, since .Value throws otherwise.
        /// </summary>
        private void H_LIN(List<string> sEdiZeile)
        {
            if ((fEDIDeckblattDatei == null )&& konvertierungsWeg.bo_DetailrechnungDeckblatt )
            {
                fEDIDeckblattDatei = new StreamWriter(strPfad_EDIS + Dateiname("Deckblatt_" + m_bkto + "_" + m_renu + "_" + m_datum.Value.ToShortDateString() + ".txt"));
            }
            if (fEDIAllesDatei == null && konvertierungsWeg.bo_DetailrechnungAlles)
            {
                if ((c != null)&& !c.Equals(@"0"))
                {
                    string cu = string.Empty;
                    if ((d != null) && d.Equals(@"F"))
                    {
                        fEDIAllesDatei = new StreamWriter(strPfad_EDIS + Dateiname(@"ALLES_" + m_bkto + @"_" + m_renu + @"_" + m_datum.Value.ToShortDateString() + @".txt"));
                    }
                    else
                    {
                        cu = @"_Teil_";
                        fEDIAllesDatei = new StreamWriter(strPfad_EDIS + Dateiname(@"ALLES_" + m_bkto + @"_" + m_renu + cu + c + @"_" + m_datum.Value.ToShortDateString() + @".txt"));
                    }
                }
                else
                {
                    fEDIAllesDatei = new StreamWriter(strPfad_EDIS + Dateiname(@"ALLES_" + m_bkto + @"_" + m_renu + @"_" + m_datum.Value.ToShortDateString() + @".txt"));
                }
            }
            // B_SCHREIBEN opens the receipt file later. A header goes into it here only when a
            // receipt writer is still open, since schreibeDenHeader ignores a null writer.
            if (fEDIBelegDatei == null && konvertierungsWeg.bo_DetailrechnungBeleg )
            {
            }
            else
            {
                // Wenn schon ein Beleg geschrieben wurde noch einmal einen neuen Header schreiben
                schreibeDenHeader(fEDIBelegDatei, true);
            }
            schreibeDenHeader(fEDIDeckblattDatei, false);
            this.schreibeDenHeader(fEDIAllesDatei, true);
        }

        /// <summary>
        /// Replaces every character not allowed in a file name with '_', so the separators of a
        /// date in dd/MM/yyyy form become underscores. It must get the bare file name, because path
        /// separators would be replaced too; that is why callers add the directory afterwards.
        /// </summary>
        private static string Dateiname(string str_Name)
        {
            foreach (char ch in Path.GetInvalidFileNameChars())
            {
                str_Name = str_Name.Replace(ch, '_');
            }
            return str_Name;
        }

        /// <summary>
        /// Writes the text header. It prints sUNH and the invoice data, then sender and office side
        /// by side, bank and register data, and recipient and contract partner side by side, ending
        /// with the notes on currency and rate. Columns are padded to 50 characters with 7 spaces
        /// between them. Names go through ZeichenkettenBlockbildung with 50, and the shorter side
        /// is filled with blanks. Ad_SE, Ad_PK, Ad_IV and Ad_BY are read without null checks, so
        /// their NAD segments have to come before the first LIN.
        /// </summary>
        private void schreibeDenHeader(StreamWriter sw_FileforHeader, bool istBelegOderAlles)
        {
            if ((konvertierungsWeg.bo_DetailrechnungAlles || konvertierungsWeg.bo_DetailrechnungBeleg || konvertierungsWeg.bo_DetailrechnungDeckblatt) && sw_FileforHeader != null)
            {
                sw_FileforHeader.WriteLine(sUNH);

                sw_FileforHeader.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                sw_FileforHeader.WriteLine("Kundenkonto:             " + m_bkto);
                sw_FileforHeader.WriteLine(sM_renu);
                sw_FileforHeader.WriteLine(sM_Datum);
                sw_FileforHeader.WriteLine(sM_Lieferdatum);
                sw_FileforHeader.WriteLine(sM_VonDate);
                sw_FileforHeader.WriteLine(sM_BisDate);
                if (!(sM_Faellig == null) && !sM_Faellig.Equals(string.Empty))
                {
                    sw_FileforHeader.WriteLine("Zahlungsart:             " + sM_Faellig + sM_ZahlungsArt);
                }
                sw_FileforHeader.WriteLine("-------------------------------------------------------------------------------------------------------------------");

                sw_FileforHeader.WriteLine(@"Absender:                                                Auskunftsstelle:");
                sw_FileforHeader.WriteLine(string.Empty);
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.str_Name + @"                                                  ", 0, 50) + @"       " + VariablerSubString(Ad_PK.str_Name + @"                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.str_Name2 + @"                                                  ", 0, 50) + @"       " + VariablerSubString(Ad_PK.str_Name2 + @"                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.getStrassenzeile() + @"                                                  ", 0, 50) + @"       " + VariablerSubString(Ad_PK.getStrassenzeile() + @"                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_SE.getOrtszeile() + @"                                                  ", 0, 50) + @"       " + VariablerSubString(Ad_PK.getOrtszeile() + @"                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(string.Empty);
                // Bank lines need at least four elements, since IBAN and BIC are elements 2 and 3.
                if (!(ls_Bank_SE == null) && !(ls_Bank_SE.Count < 4))
                {
                    sw_FileforHeader.WriteLine(VariablerSubString(@"IBAN: " + ls_Bank_SE[2] + @"                                                     ", 0, 50) + @"       " + VariablerSubString(@"BICC: " + ls_Bank_SE[3] + @"                                                     ", 0, 50));
                }
                if (!(ls_Bank_SEBK == null) && !(ls_Bank_SEBK.Count < 4))
                {
                    sw_FileforHeader.WriteLine(VariablerSubString(@"IBAN: " + ls_Bank_SEBK[2] + @"                                                     ", 0, 50) + @"       " + VariablerSubString(@"BICC: " + ls_Bank_SEBK[3] + @"                                                     ", 0, 50));
                }
                if ((!(m_HrffAHO == null)) && !m_HrffAHO.Equals(string.Empty))
                {
                    sw_FileforHeader.WriteLine(@"Gerichtsstand,Handelsregistereintrag: " + m_HrffAHO);
                }
                if ((!(m_HrffALV == null)) && !m_HrffALV.Equals(string.Empty))
                {
                    sw_FileforHeader.WriteLine(@"Sitz der Gesellschaft: " + m_HrffALV);
                }
                // WEEE number and creditor id share a line only when both exist.
                if ((!(m_HrffXA == null)) && !m_HrffXA.Equals(string.Empty) && (!(m_HrffAHL == null)) && !m_HrffAHL.Equals(string.Empty))
                {
                    sw_FileforHeader.WriteLine(VariablerSubString(@"WEEE-Reg.Nr.: " + m_HrffXA + @"                                                     ", 0, 50) + @"       " + VariablerSubString(@"Gläubiger-ID: " + m_HrffAHL + @"                                                  ", 0, 50));
                }
                else if ((!(m_HrffXA == null)) && !m_HrffXA.Equals(string.Empty))
                {
                    sw_FileforHeader.WriteLine(@"WEEE-Reg.Nr.: " + m_HrffXA);
                }
                else if ((!(m_HrffAHL == null)) && !m_HrffAHL.Equals(string.Empty))
                {
                    sw_FileforHeader.WriteLine(@"Gläubiger-ID: " + m_HrffAHL);
                }
                sw_FileforHeader.WriteLine(VariablerSubString(@"Steuernummer: " + m_HrffFC + @"                                                     ", 0, 50) + @"       " + VariablerSubString(@"Umsatzsteuer ID: " + m_HrffVA + @"                                                     ", 0, 50));
                sw_FileforHeader.WriteLine(@"Tel.: " + sTelefon + @"   Fax.: " + sFax);
                if (!(sInternet == null) && !sInternet.Equals(string.Empty))
                {
                    sw_FileforHeader.WriteLine(@"Internet: " + sInternet);
                }
                if (!(sMail == null) && !sMail.Equals(string.Empty))
                {
                    sw_FileforHeader.WriteLine(@"E-Mail: " + sMail);
                }
                sw_FileforHeader.WriteLine(@"-------------------------------------------------------------------------------------------------------------------");

                sw_FileforHeader.WriteLine(@"Empfänger:                                               Vertragspartner:");
                sw_FileforHeader.WriteLine(VariablerSubString(@"Kd.Nr.: " + m_kundennr + @"                                                  ", 0, 50) + @"       " + VariablerSubString(@"VP.Nr.: " + m_Vertragspartnernummer + @"                                                  ", 0, 50));
                List<string> IVListeName = ZeichenkettenBlockbildung(Ad_IV.str_Name, 50);
                List<string> BYListeName = ZeichenkettenBlockbildung(Ad_BY.str_Name, 50);
                int iMaxListenlaenge = IVListeName.Count;
                if (IVListeName.Count < BYListeName.Count)
                {
                    iMaxListenlaenge = BYListeName.Count;
                }
                for (int i = 0; i < iMaxListenlaenge; i++)
                {
                    if (IVListeName.Count > i)
                    {
                        if (BYListeName.Count > i)
                        {
                            sw_FileforHeader.WriteLine(VariablerSubString(IVListeName[i] + @"                                                  ", 0, 50) + @"       " + VariablerSubString(BYListeName[i] + @"                                                  ", 0, 50));
                        }
                        else
                        {
                            sw_FileforHeader.WriteLine(VariablerSubString(IVListeName[i] + @"                                                  ", 0, 50) + @"       " + VariablerSubString(@"                                                  ", 0, 50));
                        }
                    }
                    else
                    {
                        if (BYListeName.Count > i)
                        {
                            sw_FileforHeader.WriteLine(VariablerSubString(@"                                                  ", 0, 50) + @"       " + VariablerSubString(BYListeName[i] + @"                                                  ", 0, 50));
                        }
                    }
                }
                List<string> IVListeName2 = ZeichenkettenBlockbildung(Ad_IV.str_Name2, 50);
                List<string> BYListeName2 = ZeichenkettenBlockbildung(Ad_BY.str_Name2, 50);
                int iMaxListenlaenge2 = IVListeName2.Count;
                if (IVListeName2.Count < BYListeName2.Count)
                {
                    iMaxListenlaenge2 = BYListeName2.Count;
                }
                for (int i = 0; i < iMaxListenlaenge2; i++)
                {
                    if (IVListeName2.Count > i)
                    {
                        if (BYListeName2.Count > i)
                        {
                            sw_FileforHeader.WriteLine(VariablerSubString(IVListeName2[i] + @"                                                  ", 0, 50) + @"       " + VariablerSubString(BYListeName2[i] + @"                                                  ", 0, 50));
                        }
                        else
                        {
                            sw_FileforHeader.WriteLine(VariablerSubString(IVListeName2[i] + @"                                                  ", 0, 50) + @"       " + VariablerSubString(@"                                                  ", 0, 50));
                        }
                    }
                    else
                    {
                        if (BYListeName2.Count > i)
                        {
                            sw_FileforHeader.WriteLine(VariablerSubString(@"                                                  ", 0, 50) + @"       " + VariablerSubString(BYListeName2[i] + @"                                                  ", 0, 50));
                        }
                    }
                }
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getStrassenzeile() + @"                                                  ", 0, 50) + @"       " + VariablerSubString(Ad_BY.getStrassenzeile() + @"                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(VariablerSubString(Ad_IV.getOrtszeile() + @"                                                  ", 0, 50) + @"       " + VariablerSubString(Ad_BY.getOrtszeile() + @"                                                  ", 0, 50));
                sw_FileforHeader.WriteLine(string.Empty);
                if (!(ls_Bank_IV == null) && !(ls_Bank_IV.Count < 4))
                {
                    sw_FileforHeader.WriteLine(VariablerSubString(@"IBAN: " + ls_Bank_IV[2] + @"                                                     ", 0, 50) + @"       " + VariablerSubString(@"BICC: " + ls_Bank_IV[3] + @"                                                     ", 0, 50));
                }
                if (!(ls_Bank_IVBK == null) && !(ls_Bank_IVBK.Count < 4))
                {
                    sw_FileforHeader.WriteLine(VariablerSubString(@"IBAN: " + ls_Bank_IVBK[2] + @"                                                     ", 0, 50) + @"       " + VariablerSubString(@"BICC: " + ls_Bank_IVBK[3] + @"                                                     ", 0, 50));
                }
                if ((!(m_HrffAHM == null)) && !m_HrffAHM.Equals(string.Empty))
                {
                    sw_FileforHeader.WriteLine(@"Mandatsreferenz-ID: " + m_HrffAHM);
                }
                sw_FileforHeader.WriteLine(@"-------------------------------------------------------------------------------------------------------------------");
                sw_FileforHeader.WriteLine(@"Soweit nicht anders ausgewiesen sind alle Beträge in " + m_waehrung + @" ausgewiesen. Steuersatz " + deUmsatzsteuersatzH + @" %");
                sw_FileforHeader.WriteLine(@"Beträge in Klammern sind nicht rechnungsrelevant sondern sind nur zur Information aufgeführt.");
                sw_FileforHeader.WriteLine(@"-------------------------------------------------------------------------------------------------------------------");
                // Only receipt and ALLES files get the column heading for item rows.
                if(istBelegOderAlles)
                {
                    sw_FileforHeader.WriteLine(@"Beschreibung                                                 Art.-Nr.        Menge     E-Preis          Summe  Ust.");
                }

            }
        }

        /// <summary>
        /// The currency is component 1 of element 1.
        /// </summary>
        private void H_CUX(List<string> sEdiZeile)
        {
            List<string> les = explode(cES, sEdiZeile[1],cRI);
            m_waehrung = les[1];
        }

        /// <summary>
        /// Header TAX 9 VAT sets both the header rate and the item rate from component 3 of element
        /// 5.
        /// </summary>
        private void H_TAX(List<string> sEdiZeile)
        {
            if (sEdiZeile[1].Equals(@"9"))
            {
                if (sEdiZeile[2].Equals("VAT"))
                {
                    List<string> les = explode(cES, sEdiZeile[5], true, cRI);
                    deUmsatzsteuersatzH = StringToDecimal(les[3]);
                    deUmsatzsteuersatzD = StringToDecimal(les[3]);
                }
            }
        }

        /// <summary>
        /// Component 0 is the value and component 1 its type: TE phone, FX fax, EM mail, AH
        /// internet.
        /// </summary>
        private void H_COM(List<string> sEdiZeile)
        {
            List<string> les = explode(cES, sEdiZeile[1],cRI);
            switch (les[1])
            {
                case @"TE":
                    sTelefon = les[0];
                    break;
                case @"FX":
                    sFax = les[0];
                    break;
                case @"EM":
                    sMail = les[0];
                    break;
                case @"AH":
                    sInternet = les[0];
                    break;
            }
        }

        /// <summary>
        /// Stores the whole segment list. The first BK goes to the recipient side and every later
        /// BK to the sender side.
        /// </summary>
        private void H_FII(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case @"SE":
                    ls_Bank_SE = sEdiZeile;
                    break;
                case @"BK":
                    if (ls_Bank_IVBK != null && ls_Bank_IVBK.Count != 0)
                    {
                        ls_Bank_SEBK = sEdiZeile;
                    }
                    else
                    {
                        ls_Bank_IVBK = sEdiZeile;
                    }
                    break;
                case @"IV":
                    ls_Bank_IV = sEdiZeile;
                    break;
            }
        }

        /// <summary>
        /// Builds an address from the components of all elements from index 3 on (index 2 for PK),
        /// flattened into one list. The last part is the country when it has two characters, the
        /// second-last is the postcode when it is a number, and the first is the name. Name,
        /// Zusatz, Weg, 7, Ort, 12345, DE give country DE, postcode 12345, place Ort, street "Weg
        /// 7" and Name2 " Zusatz". Name, place, street and Name2 are the key columns.
        /// </summary>
        private void H_NAD(List <string> sEdiZeile)
        {
            List<string> MElemID = new List<string>();
            List<object> MWert = new List<object>();
            List<object> Mtyp = new List<object>();
            List<string> keys = new List<string>();

            List<string> NNamen = new List<string>();
            List<object> NType = new List<object>();
            List<object> NWert = new List<object>();
            List<string> Nkeys = new List<string>();

            List <string> str = new List<string>();
            List<string> zw = new List<string>();


            Adresse Ad = new Adresse();

            if (!(sEdiZeile.Count < 3))
            {
                int i = 3;
                if (sEdiZeile[1].Equals("PK"))
                { 
                    i = 2; 
                }


                for (int iIndex = i; iIndex < sEdiZeile.Count; iIndex++)
                {

                    zw = explode(cES, sEdiZeile[iIndex], true, cRI);
                    str.AddRange(zw);
                    zw.Clear();
                }
            }

            // The layout needs at least two parts; a segment with fewer stores no address.
            if (str.Count < 2)
            {
                return;
            }
            bool boLandErkannt = false;
            if (str[str.Count - 1].Length.Equals(2)) // so der ist immer 2 gross
            {
                Ad.str_Land = str[str.Count - 1];
                boLandErkannt = true;
            }

            else
            {
                // Without a country, a last part of five or more characters is taken as the place
                // and the part before it as the street.
                if (!(str[str.Count - 1].Length < 5))
                {
                    Ad.str_Ort = str[str.Count - 1];
                    Ad.str_Strasse = str[str.Count - 2];
                }
            }

            // A numeric second-last part is stored as the postcode but is not a key.
            Int64 lon = 0;
            bool bo = Int64.TryParse(str[str.Count - 2], out lon);

            if (bo)
            {
                Ad.str_Plz = str[str.Count - 2];
                MElemID.Add("VC_PLZ");
                MWert.Add(Ad.str_Plz);
                Mtyp.Add((Ad.str_Plz ?? string.Empty));

            }
                Ad.str_Name = str[0];
                MElemID.Add("VC_NAME");
                MWert.Add(Ad.str_Name);
                Mtyp.Add((Ad.str_Name ?? string.Empty));
                Nkeys.Add("VC_NAME");


            if (str.Count > 4 & boLandErkannt)
            {
                Ad.str_Ort = str[str.Count - 3];
                MElemID.Add("VC_ORT");
                MWert.Add(Ad.str_Ort);
                Mtyp.Add((Ad.str_Ort ?? string.Empty));
                Nkeys.Add("VC_ORT");

                // A fourth-last part starting with POSTFACH is a postbox; all parts between name
                // and postbox then form Name2.
                if (str[str.Count - 4].StartsWith(@"POSTFACH"))
                {
                    Ad.str_Postfach = str[str.Count - 4];
                    MElemID.Add("VC_POSTFACH");
                    MWert.Add(Ad.str_Postfach);
                    Mtyp.Add((Ad.str_Postfach ?? string.Empty));

                    for (int iIndex = 1; iIndex < str.Count - 4; iIndex++)
                    {
                        Ad.str_Name2 = Ad.str_Name2 + str[iIndex] + @" ";
                    }
                    MElemID.Add("VC_NAME2");
                    MWert.Add(Ad.str_Name2);
                    Mtyp.Add((Ad.str_Name2 ?? string.Empty));
                    Nkeys.Add("VC_NAME2");
                }

                else
                {
                    Ad.str_Strasse = str[str.Count - 5] + @" " + str[str.Count - 4];
                    MElemID.Add("VC_STRASSE");
                    MWert.Add(Ad.str_Strasse);
                    Mtyp.Add((Ad.str_Strasse ?? string.Empty));
                    Nkeys.Add("VC_STRASSE");

                    for (int iIndex = 1; iIndex < str.Count - 5; iIndex++)
                    {
                        Ad.str_Name2 = Ad.str_Name2 + @" " + str[iIndex];
                    }
                    MElemID.Add("VC_NAME2");
                    MWert.Add(Ad.str_Name2);
                    Mtyp.Add((Ad.str_Name2 ?? string.Empty));
                    Nkeys.Add("VC_NAME2");
                }
            }

            else
            {
                if (str.Count > 2)
                {
                    // With a country the part before postcode and country is the place; without one
                    // the fourth part, or the last when there are fewer.
                    Ad.str_Ort = boLandErkannt ? str[Math.Max(str.Count - 3, 0)] : str[Math.Min(3, str.Count - 1)];
                    MElemID.Add("VC_ORT");
                    MWert.Add(Ad.str_Ort);
                    Mtyp.Add((Ad.str_Ort ?? string.Empty));
                    Nkeys.Add("VC_ORT");
                }
            }

            // SE, and II in version 95A, fill the sender. BY fills the contract partner and its
            // number from element 2, IV the recipient and the customer number from element 2, and
            // PK the information office. Other qualifiers build the address but store nothing.
            switch (sEdiZeile[1])
            {
                case @"SE":
                    ls_Adress_SE = str;
                    Ad_SE = Ad;
                    this.lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE",
                                                                            MElemID, Mtyp, MWert, "ID_ADRESE", Nkeys.ToArray());
                    break;
                case @"II":
                    if (sVersion.Equals("95A"))
                    { //3rd Party Provider
                        ls_Adress_SE = str;
                        Ad_SE = Ad;

                        this.lon_Adress_SE_ID = Comand.UpdateDataGetId("DATEN_ADRESSE",
                                                                                MElemID, Mtyp, MWert, "ID_ADRESE", Nkeys.ToArray());
                    }
                    break;
                case @"BY": //Beguenstigter
                    ls_Adress_BY = str;
                    Ad_BY = Ad;

                    this.lon_Adress_BY_ID = Comand.UpdateDataGetId("DATEN_ADRESSE",
                                                                            MElemID, Mtyp, MWert, "ID_ADRESE", Nkeys.ToArray());

                    m_Vertragspartnernummer = sEdiZeile[2];
                    break;
                case @"IV":
                    ls_Adress_IV = str;
                    Ad_IV = Ad;
                    this.lon_Adress_IV_ID = Comand.UpdateDataGetId("DATEN_ADRESSE",
                                                                            MElemID, Mtyp, MWert, "ID_ADRESE", Nkeys.ToArray());

                    m_kundennr = sEdiZeile[2];
                    break;
                case @"PK":
                    ls_Adress_PK = str;
                    Ad_PK = Ad;
                    this.lon_Adress_PK_ID = Comand.UpdateDataGetId("DATEN_ADRESSE",
                                                                            MElemID, Mtyp, MWert, "ID_ADRESE", Nkeys.ToArray());
                    break;
                default:
                    break;
            }
            if (bABBV | bELSY & m_bkto.Equals(@"0000000000"))
            {
                m_bkto = m_kundennr;
            }
        }

        /// <summary>
        /// Header references by qualifier. ADE sets the customer account and derives m_fkto by
        /// appending "B", so 123 gives 123B.
        /// </summary>
        private void H_RFF(List<string> sEdiZeile)
        {
            List<string> les = explode(cES, sEdiZeile[1], cRI);
            switch (les[0])
            {
                case @"ADE":
                    m_bkto = les[1];
                    m_fkto = m_bkto + @"B";
                    break;
                case @"FC": //Steuernummer
                    m_HrffFC = les[1];
                    break;
                case @"VA": //Umsatzsteuer
                    m_HrffVA = les[1];
                    break;
                case @"AHO": //Gerichtsstand
                    m_HrffAHO = les[1];
                    break;
                case @"ALV": //Sitz der Gesellschaft
                    m_HrffALV = les[1];
                    break;
                case @"XA": //WEEE-Registr.Nr.
                    m_HrffXA = les[1];
                    break;
                case @"AHL": //Glaeubiger-ID
                    m_HrffAHL = les[1];
                    break;
                case @"AHM": //Mandatsreferenz-ID
                    m_HrffAHM = les[1];
                    break;
                case @"IT": //Vertragspartnernummer Kundenummer
                    m_kundennr = les[1];
                    break;
                case @"IV": // Rechnung
                    m_renu = les[1];
                    rff_RENU = les[1];
                    break;
            }
        }

        /// <summary>
        /// INV appends every component of element 4 to sH_FTX, wrapped at the last space within 110
        /// characters, one line per piece, plus a blank line per segment. A first 110 characters
        /// without a space make Substring throw. ACB, SUR and TXD replace their text with elements
        /// 5, 4 and 3, blocked at 100 characters.
        /// </summary>
        private void H_FTX(List<string> sEdiZeile)
        {
            switch (sEdiZeile[1])
            {
                case @"INV":
                    List<string> les = explode(cES, sEdiZeile[4], cRI);
                    foreach (string s in les)
                    {
                        string ss = s.Replace(cRI, string.Empty);
                        while (ss.Length > 110)
                        {
                            string sss = ss.Substring(0, 110);
                            int h = sss.LastIndexOf(@" ");
                            sH_FTX = sH_FTX + ss.Substring(0, h);
                            sH_FTX += Environment.NewLine;
                            ss = ss.Substring(h + 1);
                        }
                        sH_FTX += ss;
                        sH_FTX += Environment.NewLine;
                    }
                    sH_FTX += Environment.NewLine;
                    break;
                case @"ACB":
                    sH_FTX_ACB = ZeichenkettenBlockbildung(sEdiZeile[5], 100, true);
                    break;
                case @"SUR":
                    sH_FTX_SUR = ZeichenkettenBlockbildung(sEdiZeile[4], 100, true);
                    break;
                case @"TXD":
                    sH_FTX_TXD = ZeichenkettenBlockbildung(sEdiZeile[3], 100, true);
                    break;
            }
        }

        /// <summary>
        /// The payment code is component 2 of element 1 and is stored as it is, except that EMM
        /// senders swap 30 and 31. The printed text depends on code and version.
        /// </summary>
        private void H_PAI(List<string> sEdiZeile)
        {
            List<string> les = explode(cES, sEdiZeile[1], true, cRI);
            m_zahlart = les[2];
            switch (les[2])
            {
                case @"1":
                    if (sVersion.Equals("95A"))
                    {
                        sM_ZahlungsArt = @"  direkte Zahlung";
                    }
                    break;
                case @"3":
                    sM_ZahlungsArt = @"  Zahlung per Lastschrift";
                    break;
                case @"20":
                    sM_ZahlungsArt = @"  Zusendung eines Schecks";
                    break;
                case @"30":
                    if (sVersion.Equals(@"95A"))
                    {
                        sM_ZahlungsArt = @"  Zahlung per Überweisung";
                    }
                    else if (sVersion.Equals(@"99B"))
                    {
                        sM_ZahlungsArt = @"  Überweisung auf Ihr Konto";
                    }
                    if (m_rfn.Equals("EMM"))
                    {
                        m_zahlart = "31";
                    }
                    break;
                case @"31":
                    if (sVersion.Equals(@"95A"))
                    {
                        sM_ZahlungsArt = @"  Zahlung per Lastschrift";
                    }
                    else if (sVersion.Equals(@"99B"))
                    {
                        sM_ZahlungsArt = @"  Zahlung per Überweisung";
                    }
                    if (m_rfn.Equals("EMM"))
                    {
                        m_zahlart = "3";
                    }
                    break;
                case @"77":
                    sM_ZahlungsArt = @"  Zahlung per Kreditkarte";
                    break;
                case @"97":
                    sM_ZahlungsArt = @"  Verrechnung mit der nächsten Rechnung";
                    break;
            }
        }

        /// <summary>
        /// Only format 102 (CCYYMMDD) is parsed; other formats give year 1900, month 1, day 1 and
        /// an error note. When bAbrechnungszeitraum is set, the billing year and month come from
        /// the invoice date (3); otherwise they come from the period start (167 or 263). 168
        /// supplies them only while they are still unset.
        /// </summary>
        private void H_DTM(List<string> sEdiZeile)
        {
            List<string> les = explode(cES, sEdiZeile[1], cRI);
            DateTime dt;
            if (les[2].Equals("102"))
            {
                int iJJJJ = 2000;
                try
                {
                    iJJJJ = int.Parse(les[1].Substring(0, 4));
                }
                catch
                {
                    iJJJJ = 1990;
                }
                int iMM = 1;
                try
                {
                    iMM = int.Parse(les[1].Substring(4, 2));
                }
                catch
                {
                    iMM = 1;
                }
                int iTT = 1;
                try
                {
                    iTT = int.Parse(les[1].Substring(6, 2));
                }
                catch
                {
                    iTT = 1;
                }
                dt = new DateTime(iJJJJ, iMM, iTT);
            }
            else
            {
                dt = new DateTime(1900, 1, 1);
                sError += @"Unbekanntes DatumFormat.";
            }
            switch (les[0])
            {
                case @"3":
                    m_datum = dt;
                    sM_Datum = @"Rechnungsdatum:          " + dt.ToShortDateString();
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bAbrechnungszeitraum, 0))
                    {
                        sm_RechJahr = les[1].Substring(0, 4);
                        sm_RechMonat = les[1].Substring(4, 2);
                    }
                    break;
                case @"167":
                    m_vondate = dt;
                    if (!(bool)GL_Config.getVCWert(enum_GLConfig.bAbrechnungszeitraum, 0))
                    {
                        sm_RechJahr = les[1].Substring(0, 4);
                        sm_RechMonat = les[1].Substring(4, 2);
                    }
                    sM_VonDate = @"Abrechnungszeitraum vom: " + dt.ToShortDateString();
                    break;
                case @"168":
                    m_bisdate = dt;
                    sM_BisDate = @"                    bis: " + dt.ToShortDateString();
                    if (sm_RechJahr == null)
                    {
                        sm_RechJahr = les[1].Substring(0, 4);
                        sm_RechMonat = les[1].Substring(4, 2);
                    }
                    break;
                case @"194":
                    m_datum = dt;
                    this.bm_erstre = true;
                    sM_Datum = @"Rechnungsdatum:          " + dt.ToShortDateString() + @"      Erstrechnung!";
                    break;
                case @"206":
                    m_datum = dt;
                    this.bm_schlussre = true;
                    sM_Datum = @"Rechnungsdatum:          " + dt.ToShortDateString();
                    break;
                case @"13":
                    m_faellig = dt;
                    sM_Faellig = dt.ToShortDateString();
                    break;
                case @"263":
                    m_vondate = dt;
                    if (!(bool)GL_Config.getVCWert(enum_GLConfig.bAbrechnungszeitraum, 0))
                    {
                        sm_RechJahr = les[1].Substring(0, 4);
                        sm_RechMonat = les[1].Substring(4, 2);
                    }
                    sM_VonDate = @"Abrechnungszeitraum:     " + sEdiZeile[2].Substring(0, 6);
                    break;
                case @"2":
                    m_Lieferdatum = dt;
                    sM_Lieferdatum = @"Lieferdatum:             " + dt.ToShortDateString();
                    break;
            }


            // A date later than GLCode.KON_DTM.getZeitraum() stops the file: it is logged, marked
            // for renaming with .ootp and removed from the file list.
            if (dt > GLCode.KON_DTM.getZeitraum())
            {
                oLogDatei.Log("Ihre Mietzeit ist ausgelaufen!" + Environment.NewLine + @" Datei Wird nicht weiter bearbeitet." + sEdiZeile[1] + @" Sie wurde nach:" + sDatei_Orginal + @".ootpUmbenannt.");
                sDatei_Fertig_XYZFehler = sDatei_Orginal + @".ootp";
                DeleteCurrentFileFromTheFileList();
                bStoppen = true;
            }
        }

        /// <summary>
        /// The invoice number is the part of element 2 after the last slash; X/4711 gives 4711, and
        /// text without a slash is taken whole. 381 sets vorzeichen to -1 for the rest of the
        /// message. 130 stops the file and marks it for renaming with .ETM. Element 3 is 9 for an
        /// original and 7 for a duplicate, which stops processing unless duplicates are configured.
        /// </summary>
        private void H_BGM(List<string> sEdiZeile)
        {
            sM_renu = @"Rechnung Nummer:         ";
            m_renu = sEdiZeile[2].Substring(sEdiZeile[2].LastIndexOf(@"/") + 1);
            sM_renu += m_renu;
            switch (sEdiZeile[1])
            {
                case @"380":
                    this.m_rfn = this.h_rfn;
                    if (h_rfn.Equals(@"EMM"))
                    {
                        m_bkto = m_renu;
                    }
                    sM_renu += @"      ";
                    break;
                case @"381":
                    this.m_rfn = this.h_rfn;
                    if (h_rfn.Equals(@"EMM"))
                    {
                        m_bkto = m_renu;
                    }
                    sM_renu += @"      <<SOFORTGUTSCHRIFT>>";
                    this.bsofortgut = true;
                    vorzeichen = -1;

                    break;
                case @"326":
                    sM_renu += @"      <<Sammelrechnung, Infobeleg>>";
                    break;
                case @"383":
                    sM_renu += @"      <<Sammelrechnungsübersicht>>";
                    break;
                case @"385":
                    sM_renu += @"      <<Sammelrechnung>>";
                    break;
                case @"84":
                    sM_renu += @"      <<Separate Pre-Notification>>";
                    break;
                case @"130":
                    oLogDatei.Log("Datei ist eine EinzelVerindungsDatei(EVN) Sie wurde nach:" + sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(@".")) + @".ETMUmbenannt.");
                    sDatei_Fertig_XYZFehler = sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(@".")) + @".ETM";
                    DeleteCurrentFileFromTheFileList(); 
                    bStoppen = true;
                    break;
                default:
                    sM_renu += @"      ";
                    break;
            }
            // Outside version 99B the customer account is the invoice number.
            if(!sVersion.Equals(@"99B"))
            { 
                m_bkto = m_renu;
            }
            switch (sEdiZeile[3])
            {
                case @"9":
                    break;
                case @"7":
                    if ((bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_DTM_Einlesen, 0))
                    {
                        oLogDatei.Log(@"Duplikat wird Eingelesen.");
                        Console.WriteLine(@"Duplikat wird Eingelesen.");
                    }

                    else
                    {
                        oLogDatei.Log(@"Duplikat");
                        Console.WriteLine(@"Duplikat");
                        bStoppen = true;
                    }
                    sM_renu += @"      <<RECHNUNGSDUBLIKAT>>";
                    break;
                default:
                    sError += @"  Ursache:  Unerwarteter MessageFunctionCode" + Environment.NewLine;
                    sError += @"  Vorgehen: Bitte setzen Sie sich mit der Firma Brivevik in Verbindung und senden Sie uns die genannte EDIFACT Datei zu." + Environment.NewLine;
                    break;
            }
        }

        /// <summary>
        /// Checks the message header. ELEG in element 1, or ETEB03 or any unknown subset in element
        /// 5, stops the file. Element 2 has to start with INVOIC:D:99B for version 99B. Element 4
        /// gives part number and status, and a part number other than "0" switches on part-message
        /// handling. For 99B it builds the sUNH text header.
        /// </summary>
        private void H_UNH(List<string> sEdiZeile)
        {
            // Each message starts without an invoice id, so its items get their own invoice row.
            lon_ID_Rech = 0;
            string str = sEdiZeile[1].Substring(0, 4);
            switch (str)
            {
                case @"ELMO":
                    break;
                case @"ELEG":
                    this.h_rfn = "ELEG";
                    bStoppen = true;
                    oLogDatei.Log("Datei ist eine Elektronische Endgeräterechnung für Mobilfunk (ELEG) Sie wurde nach:" + sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".ELEGUmbenannt.");
                    sDatei_Fertig_XYZFehler = sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".ELEG";
                    DeleteCurrentFileFromTheFileList();
                    break;
                default:
                    sError += @" Fehler! Unbekannte Kennung " + str + @" im UNH-Segment (Message Header)." + Environment.NewLine;
                    oLogDatei.Log(@" Fehler! Unbekannte Kennung " + str + @" im UNH-Segment (Message Header)." + Environment.NewLine);
                    break;
            }

            // Substring(0, 12) throws when element 2 is shorter than 12 characters.
            if (sEdiZeile[2].Substring(0, 12).Equals(@"INVOIC:D:99B"))
            {
                this.sVersion = "99B";
            }

            else
            {
                sError += @" Fehler! Unbekanntes Invoic " + str + @" im UNH-Segment (Message Header)." + Environment.NewLine;
                oLogDatei.Log(@" Fehler! Unbekanntes Invoic " + str + @" im UNH-Segment (Message Header)." + Environment.NewLine);
                this.sVersion = string.Empty;
            }

            if (!(sEdiZeile.Count < 4))
            {
                this.unh_RENU = sEdiZeile[3];
            }

            if (!(sEdiZeile.Count < 5))
            {
                // An empty element 4 leaves c and d as they were.
                if (!sEdiZeile[4].Equals(string.Empty))
                {
                    List<string> les = explode(cES, sEdiZeile[4], true, cRI);
                    this.c = les[0];
                    if (!(les.Count < 2))
                    {
                        this.d = les[1];
                    }
                }

                // The file-list entry gets part number and status. The part table is created once
                // and then reused.
                if (c != null)
                {
                    UpdateCurrentFileFromTheFileList(Int64.Parse(c), d);
                    if (!c.Equals(@"0"))
                    {
                        this.brSindTeilÜbermittelteNachrichtenVorhanden = true;
                        if (this.brSindTeilÜbermittelteNachrichtenVorhanden)
                        {
                            if (this.dt_TeiNachrichtSegment == null)
                            {
                                this.dt_TeiNachrichtSegment = new dtb_TeilSegment(); 
                            }
                        }
                    }
                }
                oLogDatei.Log(@"Status bei Transfer: " + d + @"|" + c, enum_State_LOG.Detail); 
            }

            // Element 5 is the message subset: ETEB01 continues, ETEB03 marks the file for
            // renaming with .ETM and stops, and anything else stops with a log entry.
            if (!(sEdiZeile.Count < 6))
            {
                List<string> les = explode(cES, sEdiZeile[5], true, cRI);
                switch (les[0])
                {
                    case @"ETEB01":
                        break;
                    case @"ETEB03":
                        this.bStoppen = true;
                        oLogDatei.Log(@"Datei ist eine EinzelVerindungsDatei(EVN) Sie wurde nach:" + sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(@".")) + @".ETMUmbenannt.");
                        sDatei_Fertig_XYZFehler = sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(@".")) + @".ETM";
                        DeleteCurrentFileFromTheFileList();
                        break;
                    default:
                        this.bStoppen = true;
                        oLogDatei.Log(@" Fehler! Unbekannte Message Subset Identification " + les[0] + @" im UNH-Segment (Message Header)." + sEDIDatei.ToString());
                        break;
                }
            }

            if (sVersion.Equals(@"99B"))
            {

                // A file name of 60 characters or more goes on its own line. The last four
                // characters, normally the extension, are cut off.
                this.sUNH = "TELIS                                                                                                    " + System.DateTime.Now.ToShortDateString() + Environment.NewLine;
                if (sDatei_Orginal.Length < 60)
                {
                    this.sUNH += str + @" Detailrechnung Format " + sEdiZeile[2] + @" in Datei " + sDatei_Orginal.Substring(0, sDatei_Orginal.Length - 4) + Environment.NewLine;
                }

                else
                {
                    this.sUNH += str + @" Detailrechnung Format " + sEdiZeile[2] + " in Datei " + Environment.NewLine;
                    this.sUNH += sDatei_Orginal.Substring(0, sDatei_Orginal.Length - 4) + Environment.NewLine;
                }

                this.sUNH += @"-------------------------------------------------------------------------------------------------------------------" + Environment.NewLine;
            }
        }

        /// <summary>
        /// Starts an interchange. A syntax identifier other than UNOA:4 is only reported. The
        /// sender code comes from element 2 after its first five characters, and element 3 becomes
        /// m_feld2. Element 5 splits at the slash into sKennung and sUebertragung, so ABC/0007
        /// gives ABC and 0007. bisSTAX is reset for the new interchange.
        /// </summary>
        private void H_UNB(List<string> sEdiZeile)
        {
            if (!(sEdiZeile[1] == @"UNOA:4"))
            {
                doError("Falscher SYNTAX IDENTIFIER");
                oLogDatei.Log("Falscher SYNTAX IDENTIFIER");
            }
            h_rfn = sEdiZeile[2].Substring(5);
            if (h_rfn.Substring(0, 3).Equals("DTM"))
            {
                h_rfn = "DTM";
            }

            else
            {
                sError += "Interchange Sender Code ist Unbekannt!" + h_rfn + Environment.NewLine;
                oLogDatei.Log(sError + "Interchange Sender Code ist Unbekannt!" + h_rfn + Environment.NewLine);
                h_rfn = h_rfn.Substring(0, 2);
            }

            m_feld2 = sEdiZeile[3];

            sKennung = sEdiZeile[5].Substring(0,sEdiZeile[5] .IndexOf(@"/"));
            sUebertragung = sEdiZeile[5].Substring(sEdiZeile[5] .IndexOf(@"/")+1);

            bisSTAX = false; 
        }

        #endregion ArchivDatenausWerten

        #region Eigenschaften

        /// <summary>
        /// The file counts as complete when an S_UNZ closed its UNH messages.
        /// </summary>
        public bool isVollstaendig()
        {
            // True when both counts are equal, including 0 and 0, or when at least one S_UNZ was
            // seen and the UNH count is not smaller: 3 and 1 give true, 2 and 0 give false.
            if ((iUNZ > 0 && iUNH >= iUNZ) || iUNH == iUNZ)
            {
                return true;
            }

            else
            {
                return false;
            }
        }
        #endregion

        public int iAPPGL_SystemiSRA { get; set; }
    }
}
