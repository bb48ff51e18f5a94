/*
 * Reads a semicolon-separated TeleMaXx invoice file and writes it into the database, one data line
 * at a time. Each 15-field line that EDIZeile accepts goes to LeseEinRECH_TD. That method parses
 * the fields into the shared e_/m_ fields and gets the invoice id through get_ID_Rech. It then
 * calls EPOS_SPEICHERN, which inserts the single item and clears the item fields. After that it
 * adds the line to the running per-invoice sums (M_BS_*) and inserts or updates the invoice's
 * RECH_JJJJ_GEBUEHREN and RECH_JJJJ_DATEN rows. Comand is shared by every database step, so it
 * must be created and opened, by Initaliesiere or doWork, before any line is processed. The
 * invoice id, the sums and the list of item ids carry over from line to line for the whole run.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Brivevik.TELIS.DB.DP.pFB;
using Brivevik.TELIS.Dialogs;
using Brivevik.TELIS.GL;
using Brivevik.TELIS.Konverter;
using System.Windows.Forms;



namespace Brivevik.TELIS.Konverter
{
    public class TeleMaxX_Konverter : Konverter
    {
        public string str_Konverterversion = "8.0.4.02";

        public DateTime TS_Konverterstand = new DateTime(2018,10,10,15,00,00);

        public string str_EdifactVersion = "Dokument-Version: Beschreibung digitale Rechnung (D123456RG12345.txt)";

        /// <summary>
        /// Invoice number, taken from field 1 of each data line and written as RENU by get_ID_Rech.
        /// </summary>
        protected string m_renu = string.Empty;

        

        /// <summary>
        /// Account written as FKTO. It is field 13 when that field is non-empty, otherwise "TMX"
        /// plus field 0; get_ID_Rech swaps a trailing "B" for "R" before using it.
        /// </summary>
        protected string m_fkto = string.Empty;

        protected string m_kundennr = string.Empty;

        /// <summary>
        /// Field 0 of the line. It is used as the STAM_BKTO name, as KUNDENNR of each item and as
        /// FKTO for invoices of type "R".
        /// </summary>
        protected string m_bkto = string.Empty;

        protected bool bSpeichern = false;

        /// <summary>
        /// Set back to false after every saved item in EPOS_SPEICHERN.
        /// </summary>
        protected bool bEpSpeichern = false;

        

        /// <summary>
        /// Set to "TMX" at the start of every data line together with h_rfn. It is the CH_RFN key
        /// for the product-family and fee-group lookups.
        /// </summary>
        protected string m_rfn = string.Empty;

        protected string h_rfn;
        #region "VariablenBTRTeil"

         /// <summary>
         /// Totals over every line of the run; nothing in this class resets them.
         /// Convert.ToDecimal("0,00") gives zero whether the current culture reads the comma as a
         /// decimal or a group separator. M_Rech_MPAY is read into MPAY for each line but is not
         /// added to here.
         /// </summary>
         protected decimal M_Rech_MPAY = Convert.ToDecimal("0,00");

        protected decimal M_Rech_ALIB = Convert.ToDecimal("0,00");

        protected decimal m_last = Convert.ToDecimal("0,00");

        protected decimal M_Rech_FIX = Convert.ToDecimal("0,00");

        protected decimal M_Rech_VAR = Convert.ToDecimal("0,00");

        protected decimal M_Rech_EIN = Convert.ToDecimal("0,00");

        protected decimal M_Rech_FREMD = Convert.ToDecimal("0,00");

        protected decimal M_Rech_RABATT = Convert.ToDecimal("0,00");

        protected decimal M_Rech_GUTSCHRIFT = Convert.ToDecimal("0,00");

        protected decimal M_Rech_NETTO = Convert.ToDecimal("0,00");

        protected decimal M_Rech_USTPFL = Convert.ToDecimal("0,00");

        protected decimal M_Rech_USTFIX = Convert.ToDecimal("0,00");

        protected decimal M_Rech_USTVAR = Convert.ToDecimal("0,00");

        protected decimal M_Rech_USTEIN = Convert.ToDecimal("0,00");

        protected decimal M_Rech_USTFREMD = Convert.ToDecimal("0,00");

        protected decimal M_Rech_USTRABATT = Convert.ToDecimal("0,00");

        protected decimal M_Rech_USTGUTSCHR = Convert.ToDecimal("0,00");

        protected decimal M_Rech_UST = Convert.ToDecimal("0,00");

        protected decimal M_Rech_BRUTTO = Convert.ToDecimal("0,00");


        protected decimal M_Rech_UEBERTRAG = Convert.ToDecimal("0,00");

        protected decimal M_Rech_GESAMT = Convert.ToDecimal("0,00");

        #endregion
        #region "VariablenBTR"

        /// <summary>
        /// Values of the most recent line only: they are assigned, not summed, in LeseEinRECH_TD,
        /// except M_B_GESAMT, which receives the invoice total.
        /// </summary>
        protected decimal M_B_ALIB = Convert.ToDecimal("0,00");

        protected decimal M_B_MPAY = Convert.ToDecimal("0,00");

        protected decimal M_B_FIX = Convert.ToDecimal("0,00");

        protected decimal M_B_VAR = Convert.ToDecimal("0,00");

        protected decimal M_B_EIN = Convert.ToDecimal("0,00");

        protected decimal M_B_FREMD = Convert.ToDecimal("0,00");

        protected decimal M_B_RABATT = Convert.ToDecimal("0,00");

        protected decimal M_B_GUTSCHRIFT = Convert.ToDecimal("0,00");

        protected decimal M_B_NETTO = Convert.ToDecimal("0,00");

        protected decimal M_B_USTPFL = Convert.ToDecimal("0,00");

        protected decimal M_B_USTFIX = Convert.ToDecimal("0,00");

        protected decimal M_B_USTVAR = Convert.ToDecimal("0,00");

        protected decimal M_B_USTEIN = Convert.ToDecimal("0,00");

        protected decimal M_B_USTFREMD = Convert.ToDecimal("0,00");

        protected decimal M_B_USTRABATT = Convert.ToDecimal("0,00");

        protected decimal M_B_USTGUTSCHR = Convert.ToDecimal("0,00");

        protected decimal M_B_UST = Convert.ToDecimal("0,00");

        protected decimal M_B_BRUTTO = Convert.ToDecimal("0,00");


        protected decimal M_B_UEBERTRAG = Convert.ToDecimal("0,00");

        protected decimal M_B_GESAMT = Convert.ToDecimal("0,00");

        protected string M_WAEHRUNG = string.Empty;
        #endregion
        #region "vatiablenBS"

        /// <summary>
        /// Running sums for the current invoice. leereBelegSummen resets them when the invoice has
        /// no RECH_JJJJ_GEBUEHREN row yet, and each data line adds its amounts.
        /// </summary>
        protected decimal M_BS_ALIB = Convert.ToDecimal("0,00");

        protected decimal M_BS_MPAY = Convert.ToDecimal("0,00");

        protected decimal M_BS_FIX = Convert.ToDecimal("0,00");

        protected decimal M_BS_VAR = Convert.ToDecimal("0,00");

        protected decimal M_BS_EIN = Convert.ToDecimal("0,00");

        protected decimal M_BS_FREMD = Convert.ToDecimal("0,00");

        protected decimal M_BS_RABATT = Convert.ToDecimal("0,00");

        protected decimal M_BS_GUTSCHRIFT = Convert.ToDecimal("0,00");

        protected decimal M_BS_NETTO = Convert.ToDecimal("0,00");

        protected decimal M_BS_USTPFL = Convert.ToDecimal("0,00");

        protected decimal M_BS_USTFIX = Convert.ToDecimal("0,00");

        protected decimal M_BS_USTVAR = Convert.ToDecimal("0,00");

        protected decimal M_BS_USTEIN = Convert.ToDecimal("0,00");

        protected decimal M_BS_USTFREMD = Convert.ToDecimal("0,00");

        protected decimal M_BS_USTRABATT = Convert.ToDecimal("0,00");

        protected decimal M_BS_USTGUTSCHR = Convert.ToDecimal("0,00");

        protected decimal M_BS_UST = Convert.ToDecimal("0,00");

        protected decimal M_BS_BRUTTO = Convert.ToDecimal("0,00");


        protected decimal M_BS_UEBERTRAG = Convert.ToDecimal("0,00");

        protected decimal M_BS_GESAMT = Convert.ToDecimal("0,00");

        /// <summary>
        /// Net sum of the invoice, summed like the other M_BS_ fields but not written to the fee
        /// row.
        /// </summary>
        protected decimal M_BS_GESAMT_NETTO = Convert.ToDecimal("0,00");
        #endregion

        /// <summary>
        /// Year of the invoice date from field 3, e.g. a date in year 2021 gives "2021". The month
        /// beside it is always two digits, so month 3 gives "03".
        /// </summary>
        protected string sm_RechJahr;

        protected string sm_RechMonat;
        #region "Kopfdatensatz"

        

        /// <summary>
        /// Invoice date from field 3. get_ID_Rech throws when it is null, and EPOS_SPEICHERN writes
        /// it as EXDATE.
        /// </summary>
        protected DateTime? m_datum = null;

        protected string m_zahlart = string.Empty;
        #endregion



        #region "Endposition"

        protected string e_Startdatum;

        protected string e_Startzeit;

        protected string e_zielrufnummer;

        protected decimal e_Dauer;

        protected Int64 e_Menge;

        /// <summary>
        /// Set to "EUR" for every line. It goes to both the item and the fee row.
        /// </summary>
        protected string m_waehrung;

        /// <summary>
        /// Field 13 of the line, the same field that feeds m_fkto.
        /// </summary>
        protected string m_carrier;

        protected string e_Zielort;

        protected string e_zielnetz;

        protected string e_Materialnummer;

        protected string e_Materialtext;

        protected DateTime? e_vondate = null;

        protected DateTime? e_bisdate = null;

        protected string sAdresse;

        protected string sAdresse2;

        protected string Kundennummer;

        /// <summary>
        /// VAT rate from field 8, stored as a percentage, e.g. 19 means 19 %. A rate of 0 adds no
        /// VAT to any sum.
        /// </summary>
        protected decimal deUmsatzsteuersatzD = 00.00M;


        protected bool be_erstre = false;

        protected bool be_schlussre = false;

        protected bool be_aenderung = false;



        /// <summary>
        /// Article number from field 11. The fee group is parsed from its part after the first "-".
        /// </summary>
        protected string e_fg_nr = string.Empty;

        protected Int64 e_verbindung = 0;

        protected Int64 e_menge = 0;

        protected string e_text = string.Empty;

        protected decimal e_epreis = Convert.ToDecimal("0,00");

        protected decimal e_gpreis = Convert.ToDecimal("0,00");

        protected string e_pf = string.Empty;

        /// <summary>
        /// Extra text lines for the current item, filled when field 12 is too long. EPOS_SPEICHERN
        /// writes them to EPOS_TEXT and clears the list.
        /// </summary>
        protected List<string> ls_ZusatzText = new List<string>();

        protected string e_meinheit = string.Empty;

        protected string e_rufnummer = string.Empty;

        protected string e_rufnummer2 = string.Empty;

        protected string e_rufnummertext = string.Empty;

        protected string e_referenz = string.Empty;



        /// <summary>
        /// Fee group that selects which FIX/VAR/EIN/FREMD/RABATT/GUTSCHRIFT sum a line feeds. After
        /// each line it has a value, either parsed or the default 3.
        /// </summary>
        protected int? ie_ggruppe = null;

        protected string se_ggruppe;

        #endregion

        #region 'MESSDATEN'

        protected string r_einh = string.Empty;

        protected string r_von = string.Empty;

        protected string r_bis = string.Empty;

        protected string r_proz = "0";



        /// <summary>
        /// Copies of the item period. They stay set after EPOS_SPEICHERN clears e_vondate and
        /// e_bisdate, so the invoice data row can still be written with the dates.
        /// </summary>
        protected DateTime? m_vondate = null;

        protected DateTime? m_bisdate = null;

        #endregion

        #region "BelegzeileTM"

        protected string sM_Datum;

        protected string sM_VonDate;

        protected string sM_BisDate;

        protected string sM_renu = string.Empty;

        protected string sM_ZahlungsArt;

        protected string sM_Faellig;

        protected string m_hauptrfn = string.Empty;

        protected DateTime? m_faellig = null;

        #endregion



        /// <summary>
        /// Id of each EPOS row inserted in this run. The last entry is the item that owns the extra
        /// text lines inserted right after it.
        /// </summary>
        private List<Int64> lon_ID_EPOS = new List<Int64>();

        /// <summary>
        /// Command wrapper for all reads and writes. It is built and opened in Initaliesiere or
        /// doWork, and every later method depends on it.
        /// </summary>
        private cmd_BASIS Comand;

        /// <summary>
        /// Id of the current invoice. It is replaced only when a line of type "Rechnung" arrives;
        /// other lines reuse it, and while it is 0 EPOS_SPEICHERN fetches one itself.
        /// </summary>
        private Int64 lon_ID_Rech;

        private Int64 lon_ID_RFN;

        /// <summary>
        /// Null when field 0 is empty, and then BKTO_ID is written as DBNull.
        /// </summary>
        private Int64? lon_ID_BKTO;

        /// <summary>
        /// Chooses how doWork reports completion: a message box when true, a console line when
        /// false.
        /// </summary>
        private bool _bSichtbar = false;

        public bool bo_Nutze_MS_DB { get; set; }

        public TeleMaxX_Konverter()
        {
        }

        /// <summary>
        /// Builds a connection from GL_Connection and converts the given file at once, so the whole
        /// run happens inside the constructor.
        /// </summary>
        public TeleMaxX_Konverter(string _sDatei, bool bo_Nutze_MS_DB)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            str_DateiEndungKonvertiert = "K";
            VerarbeiteCSVDaten("TeleMaXx",false);
            doWork(_sDatei, new GL_Connection(this.bo_Nutze_MS_DB).Connection);
        }

       
        /// <summary>
        /// Only sets up paths, connection and log for module "TMX"; it processes no file.
        /// KonfiguriereKonverter uses the paths set here.
        /// </summary>
        public TeleMaxX_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, System.Data.Common.DbConnection Con, bool bo_Nutze_MS_DB)
            : base(Con, "TMX", bo_Nutze_MS_DB, new TEL_Konverter.DB.KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);
        }



        /// <summary>
        /// Converts the given file immediately for module "TSYSEVN" on the passed connection. It
        /// stores the paths as given, without the trailing backslash that Initaliesiere adds.
        /// </summary>
        public TeleMaxX_Konverter(string _sDatei, string strPfad_EDIS, string strPfad_LOGS, System.Data.Common.DbConnection Con, bool bSichtbar, bool bo_Nutze_MS_DB)
            : base(Con, "TSYSEVN", bo_Nutze_MS_DB, new TEL_Konverter.DB.KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;
            _bSichtbar = bSichtbar;
            doWork(_sDatei, Con);
        }



        /// <summary>
        /// Normalises the three folder paths so file names can be appended directly, e.g. a path
        /// ending in "logs" becomes "logs\". It then opens the connection and creates the database
        /// log.
        /// </summary>
        protected void Initaliesiere(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, System.Data.Common.DbConnection Con)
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

            

            str_DateiEndungKonvertiert = "K";
            str_DateiEndungVorKonvertieren = "*.TSV";

            // Any failure while opening, including the state check below, is only written to the
            // console. Initialisation goes on either way.
            try
            {
                Comand = new cmd_BASIS(Con, bo_Nutze_MS_DB);
                Comand.Connection.Open();
                if (Comand.Connection.State != ConnectionState.Open)
                {
                    throw new Exception("Kein Verbindung zur Datenbank.[VST_Konverter]");
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
            }
            // Created after the try block, so this runs whether or not the connection opened.
            oDB_LOG = new DB_LOG_BASIS(Comand, bo_Nutze_MS_DB);
        }

        /// <summary>
        /// Runs one conversion in a fixed order: open the connection, Start the file, process its
        /// lines, mark success, close the connection, report. If the open fails it returns before
        /// touching the file.
        /// </summary>
        private void doWork(string _sDatei, System.Data.Common.DbConnection Con)
        {
            oLogDatei.Log(string.Empty);
            oLogDatei.Log("Start CSV Aufbereitung für TeleMaXx für die Datei: " + _sDatei);
            try
            {
                Comand = new cmd_BASIS(Con, bo_Nutze_MS_DB);
                Comand.Connection.Open();
                if (Comand.Connection.State != ConnectionState.Open)
                {
                    throw new Exception("Kein Verbindung zur Datenbank.");
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                return;
            }
            // Start must come before doCSVDatei, because line processing uses the state it
            // prepares for this file.
            Start(_sDatei);

            doCSVDatei();

            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für TeleMaxX ");
            // Reached only when no exception escaped line processing. An exception thrown inside
            // doCSVDatei leaves the connection open and skips the report.
            KonvertierenErfolgreichFertig();
            Comand.Connection.Close();
            if (_bSichtbar)
            {
                MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für TeleMaxX am " + DateTime.Now + " Uhr ");
            }
            else
            {
                System.Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für TeleMaxX am " + DateTime.Now + " Uhr ");
            }
        }

        protected override void initKonverter()
        {
        }


        /// <summary>
        /// Sets the carriage return, the text "/r" and the semicolon as the three separators and
        /// hands them to the inherited overload that does the reading.
        /// </summary>
        public override void doCSVDatei()
        {
            cST = "\r";
            cRI = "/r";
            cDES = ";";
            doCSVDatei(cST, cRI, cDES);
        }

         /// <summary>
         /// Opens the configuration dialog with the current paths, module and configuration, and
         /// returns the user's choice.
         /// </summary>
         public override DialogResult KonfiguriereKonverter(String _strTitel)
        {
            Konverter_TMX_Dialog _oKonverterTDxDialog_LS = new Konverter_TMX_Dialog(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, str_Modul, GL_Config);
            _oKonverterTDxDialog_LS.setTitelText(_strTitel);
            _oKonverterTDxDialog_LS.Refresh();
            return _oKonverterTDxDialog_LS.ShowDialog();
        }

        /// <summary>
        /// Delegates to the inherited overload with the shared command wrapper.
        /// </summary>
        protected override void DeleteCurrentFileFromTheFileList()
        {
            DeleteCurrentFileFromTheFileList(Comand);
        }

       

        /// <summary>
        /// Only lines with 15 fields are processed; all other lengths (also the 2-field marker
        /// ["ERROR", text] of a duplicate) and empty lines are ignored. A 15-field line whose first
        /// field is "Kundennummer" is the column header and is skipped.
        /// </summary>
        public override void EDIZeile(List<string> sEdiZeile, long lonEdiZeile)
        {
            if (sEdiZeile.Count > 0)
            {
                if (sEdiZeile.Count.Equals(2))
                {


                }
                else
                {
                }
                if (sEdiZeile.Count.Equals(15))
                {
                    // Exact, case-sensitive comparison against the header's first column name.
                    if (sEdiZeile[0].Equals("Kundennummer"))
                    {
                    }
                    else
                    {
                        LeseEinRECH_TD(sEdiZeile);
                    }
                   
                }
            }
            else
            {
                
            }
           
        }

        

        /// <summary>
        /// Turns one data line into an item, invoice ids and updated invoice totals. Field use: 0
        /// customer, 1 invoice number, 3 date, 4 document type, 5 quantity, 6 unit price, 7 total
        /// price, 8 VAT rate, 11 article number, 12 text, 13 account/carrier, 14 period "from -
        /// to". The order matters: ids first, then EPOS_SPEICHERN, then the totals, which read
        /// e_gpreis and the VAT rate that EPOS_SPEICHERN leaves untouched.
        /// </summary>
        private void LeseEinRECH_TD(List<string> sEdiZeile)
        {
            h_rfn = "TMX";
            m_rfn = h_rfn;

            
            // Example: field 13 empty and field 0 "12345" gives m_fkto "TMX12345".
            if (!sEdiZeile[13].Equals(string.Empty))
            {
                m_fkto = sEdiZeile[13];
            }
            else
            {
                m_fkto = h_rfn + sEdiZeile[0];
            }

            m_bkto = sEdiZeile[0];

            
            // Parsed by StoDT as dd.mm.yyyy, so unreadable parts fall back to day 1, month 1, year
            // 1990 instead of failing.
            DateTime testdatum = StoDT(sEdiZeile[3]);
            sm_RechJahr = testdatum.Year.ToString();
            sm_RechMonat = testdatum.Month.ToString("00");
            m_datum = testdatum;
            m_renu = sEdiZeile[1];
            // Only lines of type "Rechnung" look up or create the invoice. Lines with other types
            // are booked on the invoice id left by an earlier line.
            if (sEdiZeile[4].Equals("Rechnung"))
            {
                lon_ID_Rech = get_ID_Rech("B");
                
            }
            

            // An empty quantity gives 0. Other text is parsed with the current culture, and a
            // non-integer value throws out of this method.
            e_menge = sEdiZeile[5].Equals(string.Empty) ? 0 : Int64.Parse(sEdiZeile[5]);
            cDN = ".";
            // An empty price goes through StringToDecimal. A non-empty one has its dots turned
            // into commas and is parsed as German, e.g. "12.50" becomes "12,50" and then 12.50.
            if (sEdiZeile[6].Equals(string.Empty))
            {
                e_epreis = StringToDecimal(sEdiZeile[6]);
            }
            else
            {
                e_epreis = Decimal.Parse(sEdiZeile[6].Replace('.', ','), System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
            }
            if (sEdiZeile[7].Equals(string.Empty))
            {
                 e_gpreis = StringToDecimal(sEdiZeile[7]);
            }
            else
            {
                 e_gpreis = Decimal.Parse(sEdiZeile[7].Replace('.', ','), System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
            }
           
            // Parsed with the current culture, with no dot-to-comma step as used for the prices.
            deUmsatzsteuersatzD = Decimal.Parse(sEdiZeile[8]);
            e_fg_nr = sEdiZeile[11];
            
            try
            {
                // Die Gebuehrengruppe ist die Zahl hinter dem "-" (ohne das "-"), z.B. "4711-2" gibt 2.
                ie_ggruppe = int.Parse(e_fg_nr.Substring(e_fg_nr.IndexOf("-")).Substring(1));
            }
            catch (Exception exc)
            {
                // Any parse failure logs the raw field and books the line in group 3. Examples:
                // "4711" (no "-", so Substring(-1) throws) gives 3, "4711-" (empty number) gives
                // 3, and "4711-2-1" (reads "2-1") gives 3.
                oLogDatei.Log("ie_ggruppe:[" + sEdiZeile[11] + "]-> null |" + 3 + "=Einmalige| " + exc.Message, enum_State_LOG.Normal);
                ie_ggruppe = 3;
            }

            // Texts under 35 characters are stored whole; longer texts keep their first 35
            // characters in TEXT and the rest, wrapped at a space, as extra text lines.
            if (sEdiZeile[12].Length<35)
            {
                e_text = sEdiZeile[12];
            }


            else
            {
                // Example: a 100-character text keeps 35 characters in TEXT, and a 65-character
                // rest stays. With no spaces the loop takes 34 characters and leaves 31, which is
                // added last. A text of exactly 35 characters adds one empty entry, which
                // EPOS_SPEICHERN skips.
                string NochZuvielDesText = sEdiZeile[12].Substring(35);
                e_text= sEdiZeile[12].Substring(0, 35);                
                string ZuvielDesText = sEdiZeile[12].Substring(35);
                while (NochZuvielDesText.Length > 35)
                {
                    // Each chunk is cut to 34 characters and then shortened to its last space, so
                    // words stay whole. The space is dropped by the TrimStart below; a chunk with
                    // no space is cut hard at 34.
                    ZuvielDesText = NochZuvielDesText.Substring(0, 34);
                    int lastIndexOf = ZuvielDesText.LastIndexOf(" ");
                    if (lastIndexOf < 0) lastIndexOf = 34;
                    ls_ZusatzText.Add(NochZuvielDesText.Substring(0, lastIndexOf));
                    NochZuvielDesText = NochZuvielDesText.Substring(lastIndexOf).TrimStart(' ');
                }
                ls_ZusatzText.Add(NochZuvielDesText);
            }
            // The first 10 characters are the start date. The end date is read after " - "; if
            // that separator is missing, IndexOf gives -1 and reading starts at position 2.
            e_vondate = StoDT(sEdiZeile[14].Substring(0,10));
            m_vondate = e_vondate;
            e_bisdate = StoDT(sEdiZeile[14].Substring((sEdiZeile[14].IndexOf(" - ")+3)));
            m_bisdate = e_bisdate;
            m_waehrung = "EUR";
            m_carrier = sEdiZeile[13];



            // Writes the item before the totals. It clears the item fields afterwards but keeps
            // e_gpreis, deUmsatzsteuersatzD and ie_ggruppe, which the calculation below still
            // needs.
            EPOS_SPEICHERN();

            
            #region "AlteLetzteBerchnungen"

            // Locals hold this line's share, rounded to the configured decimal places. Further
            // down they are overwritten with the invoice sums that are written out.
            decimal M_last = 0.00M;

            decimal ALIB = Convert.ToDecimal("0.00");
            decimal MPAY = Convert.ToDecimal("0.00");
            decimal FIX = Convert.ToDecimal("0.00");
            decimal VAR = Convert.ToDecimal("0.00");
            decimal EIN = Convert.ToDecimal("0.00");
            decimal FREMD = Convert.ToDecimal("0.00");
            decimal RABATT = Convert.ToDecimal("0.00");
            decimal GUTSCHRIFT = Convert.ToDecimal("0.00");
            decimal NETTO = Convert.ToDecimal("0.00");
            decimal USTPFL = Convert.ToDecimal("0.00");
            decimal USTFIX = Convert.ToDecimal("0.00");
            decimal USTVAR = Convert.ToDecimal("0.00");
            decimal USTEIN = Convert.ToDecimal("0.00");
            decimal USTFREMD = Convert.ToDecimal("0.00");
            decimal USTRABATT = Convert.ToDecimal("0.00");
            decimal USTGUTSCHR = Convert.ToDecimal("0.00");
            decimal UST = Convert.ToDecimal("0.00");
            decimal BRUTTO = Convert.ToDecimal("0.00");
            decimal UEBERTRAG = Convert.ToDecimal("0.00");
            decimal GESAMT = Convert.ToDecimal("0.00");

            MPAY = M_Rech_MPAY;
            #endregion
            // Each group 1 to 6 adds the line's total price to its own run total and invoice sum,
            // and adds its VAT only when the rate is non-zero. Example: 10.00 at 19 gives 1.90
            // VAT. Lines with any other group reach only NETTO and UST.
            if (ie_ggruppe.Equals(1))
            {
                M_Rech_FIX = M_Rech_FIX + e_gpreis;
                M_B_FIX = e_gpreis;
                FIX = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                if (!deUmsatzsteuersatzD.Equals(0.00M))
                {
                    M_Rech_USTFIX = M_Rech_USTFIX + (e_gpreis * (deUmsatzsteuersatzD) / 100);
                    M_B_USTFIX = e_gpreis * (deUmsatzsteuersatzD) / 100;
                    USTFIX = Math.Round((e_gpreis * (deUmsatzsteuersatzD) / 100), (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                }
            }
            if (ie_ggruppe.Equals(2))
            {
                M_Rech_VAR = M_Rech_VAR + e_gpreis;
                M_B_VAR = e_gpreis;
                VAR = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                if (!deUmsatzsteuersatzD.Equals(0.00M))
                {
                    M_Rech_USTVAR = M_Rech_USTVAR + (e_gpreis * (deUmsatzsteuersatzD) / 100);
                    M_B_USTVAR = e_gpreis * (deUmsatzsteuersatzD) / 100;
                    USTVAR = Math.Round((e_gpreis * (deUmsatzsteuersatzD) / 100), (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                }
            }
            if (ie_ggruppe.Equals(3))
            {
                M_Rech_EIN = M_Rech_EIN + e_gpreis;
                EIN = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                if (!deUmsatzsteuersatzD.Equals(0.00M))
                {
                    M_Rech_USTEIN = M_Rech_USTEIN + (e_gpreis * (deUmsatzsteuersatzD) / 100);
                    M_B_USTEIN = e_gpreis * (deUmsatzsteuersatzD) / 100;
                    USTEIN = Math.Round((e_gpreis * (deUmsatzsteuersatzD) / 100), (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                }
            }
            if (ie_ggruppe.Equals(4))
            {
                M_Rech_FREMD = M_Rech_FREMD + e_gpreis;
                M_B_FREMD = e_gpreis;
                FREMD = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                if (!deUmsatzsteuersatzD.Equals(0.00M))
                {
                    M_Rech_USTFREMD = M_Rech_USTFREMD + (e_gpreis * (deUmsatzsteuersatzD) / 100);
                    M_B_USTFREMD = e_gpreis * (deUmsatzsteuersatzD) / 100;
                    USTFREMD = Math.Round((e_gpreis * (deUmsatzsteuersatzD) / 100), (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                }
            }
            if (ie_ggruppe.Equals(5))
            {
                M_Rech_RABATT = M_Rech_RABATT + e_gpreis;
                M_B_RABATT = e_gpreis;
                RABATT = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                if (!deUmsatzsteuersatzD.Equals(0.00M))
                {
                    M_Rech_USTRABATT = M_Rech_USTRABATT + (e_gpreis * (deUmsatzsteuersatzD) / 100);
                    M_B_USTRABATT = e_gpreis * (deUmsatzsteuersatzD) / 100;
                    USTRABATT = Math.Round((e_gpreis * (deUmsatzsteuersatzD) / 100), (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                }
            }
            if (ie_ggruppe.Equals(6))
            {
                M_Rech_GUTSCHRIFT = M_Rech_GUTSCHRIFT + e_gpreis;
                M_B_GUTSCHRIFT = e_gpreis;
                GUTSCHRIFT = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                if (!deUmsatzsteuersatzD.Equals(0.00M))
                {
                    M_Rech_USTGUTSCHR = M_Rech_USTGUTSCHR + (e_gpreis * (deUmsatzsteuersatzD) / 100);
                    M_B_USTGUTSCHR = e_gpreis * (deUmsatzsteuersatzD) / 100;
                    USTGUTSCHR = Math.Round((e_gpreis * (deUmsatzsteuersatzD) / 100), (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
                }
            }

            if (ie_ggruppe.Equals(9) && se_ggruppe.Equals("TD"))
            {

                ALIB = e_gpreis;
            }
            

            // Net is the whole total price whatever the group. VAT-liable net and VAT are set only
            // for a non-zero rate, so a 0 % line adds to NETTO but not to USTPFL.
            M_B_NETTO = e_gpreis;
            NETTO = e_gpreis;
            if (!deUmsatzsteuersatzD.Equals(0.00M))
            {

                M_B_USTPFL = e_gpreis;
                USTPFL = M_B_USTPFL;
                M_last = e_gpreis * (deUmsatzsteuersatzD) / 100;
                M_B_UST = M_last;
                UST = M_last;
            }

            #region "Rest der Berechung"
            // Example: net 10.00 with VAT 1.90 gives BRUTTO 11.90, and GESAMT is 11.90 plus MPAY
            // and ALIB.
            BRUTTO = NETTO + UST;
            GESAMT = BRUTTO + MPAY + ALIB;

            M_WAEHRUNG = m_waehrung;


           


            // The invoice sums start from zero only when the invoice has no fee row yet. Example:
            // two lines of 10.00 and 5.00 on one invoice insert NETTO 10.00 first, then update it
            // to 15.00.
            if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", "RECH_ID", lon_ID_Rech, "RECH_ID") == -1)
            {
                leereBelegSummen();
            }
            
            M_BS_ALIB = M_BS_ALIB + ALIB;
            M_BS_MPAY = M_BS_MPAY + MPAY;
            M_BS_FIX = M_BS_FIX + FIX;
            M_BS_VAR = M_BS_VAR + VAR;
            M_BS_EIN = M_BS_EIN + EIN;
            M_BS_FREMD = M_BS_FREMD + FREMD;
            M_BS_RABATT = M_BS_RABATT + RABATT;
            M_BS_GUTSCHRIFT = M_BS_GUTSCHRIFT + GUTSCHRIFT;
            M_BS_NETTO = M_BS_NETTO + NETTO;
            M_BS_USTPFL = M_BS_USTPFL + USTPFL;
            M_BS_USTFIX = M_BS_USTFIX + USTFIX;
            M_BS_USTVAR = M_BS_USTVAR + USTVAR;
            M_BS_USTEIN = M_BS_USTEIN + USTEIN;
            M_BS_USTFREMD = M_BS_USTFREMD + USTFREMD;
            M_BS_USTRABATT = M_BS_USTRABATT + USTRABATT;
            M_BS_USTGUTSCHR = M_BS_USTGUTSCHR + USTGUTSCHR;
            M_BS_UST = M_BS_UST + UST;
            M_BS_BRUTTO = M_BS_BRUTTO + BRUTTO;
            M_BS_UEBERTRAG = M_BS_UEBERTRAG + UEBERTRAG;
            M_BS_GESAMT = M_BS_GESAMT + GESAMT;
            M_BS_GESAMT_NETTO = M_BS_GESAMT_NETTO + NETTO;
           
            // From here on the locals carry the invoice sums instead of this line's values, so the
            // fee row always holds totals. ALIB is not replaced and keeps the line's value.
            MPAY = M_BS_MPAY;
            FIX = M_BS_FIX;
            VAR = M_BS_VAR;
            EIN = M_BS_EIN;
            FREMD = M_BS_FREMD;
            RABATT = M_BS_RABATT;
            GUTSCHRIFT = M_BS_GUTSCHRIFT;
            NETTO = M_BS_NETTO;
            USTPFL = M_BS_USTPFL;
            USTFIX = M_BS_USTFIX;
            USTVAR = M_BS_USTVAR;
            USTEIN = M_BS_USTEIN;
            USTFREMD = M_BS_USTFREMD;
            USTRABATT = M_BS_USTRABATT;
            USTGUTSCHR = M_BS_USTGUTSCHR;
            UST = M_BS_UST;
            BRUTTO = M_BS_BRUTTO;
            UEBERTRAG = M_BS_UEBERTRAG;
            GESAMT = M_BS_GESAMT;

            //Rundungen

            ALIB = Math.Round(ALIB, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
            MPAY = Math.Round(MPAY, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
            FIX = Math.Round(FIX, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
            VAR = Math.Round(VAR, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
            EIN = Math.Round(EIN, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
            FREMD = Math.Round(FREMD, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
            RABATT = Math.Round(RABATT, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
            GUTSCHRIFT = Math.Round(GUTSCHRIFT, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
            NETTO = Math.Round(NETTO, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
            USTPFL = Math.Round(USTPFL, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));
            UEBERTRAG = Math.Round(UEBERTRAG, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces));


            List<string> listParameter;
            List<object> listValues;
            listParameter = new List<string>();
            listValues = new List<object>();

            // RECH_ID must stay the first entry: the insert-or-update check below reads index 0 of
            // both lists as its key column and value.
            listParameter.Add("RECH_ID");
            listValues.Add(lon_ID_Rech);
            listParameter.Add("MKST");
            listValues.Add("0");
            listParameter.Add("ALIB");
            listValues.Add(ALIB);
            listParameter.Add("MPAY");
            listValues.Add(MPAY);
            listParameter.Add("FIX");
            listValues.Add(FIX);
            listParameter.Add("UST_FIX");
            listValues.Add(USTFIX);

            listParameter.Add("VAR");
            listValues.Add(VAR);
            listParameter.Add("UST_VAR");
            listValues.Add(USTVAR);
            listParameter.Add("FREMD");
            listValues.Add(FREMD);
            listParameter.Add("UST_FREMD");
            listValues.Add(USTFREMD);

            listParameter.Add("RABATT");
            listValues.Add(RABATT);
            listParameter.Add("UST_RABATT");
            listValues.Add(USTRABATT);

            listParameter.Add("GUTSCHRIFT");
            listValues.Add(GUTSCHRIFT);
            listParameter.Add("UST_GUTSCHRIFT");
            listValues.Add(USTGUTSCHR);

            listParameter.Add("EIN");
            listValues.Add(EIN);
            listParameter.Add("UST_EIN");
            listValues.Add(USTEIN);
            listParameter.Add("NETTO");
            listValues.Add(NETTO);
            listParameter.Add("USTPFL");
            listValues.Add(USTPFL);
            listParameter.Add("UST");
            listValues.Add(UST);
            listParameter.Add("BRUTTO");
            listValues.Add(BRUTTO);
            listParameter.Add("UEBERTRAG");
            listValues.Add(M_Rech_UEBERTRAG);

            listParameter.Add("GESAMT");
            listValues.Add(GESAMT);

            // Keeps the invoice total in the per-line field for later readers.
            M_B_GESAMT = GESAMT;



            listParameter.Add("WAEHRUNG");
            listValues.Add(m_waehrung);
            
             // A negative lookup result means no row, so the first line of an invoice inserts and
             // later ones update the same RECH_ID.
             if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", listParameter.ToArray()[0].ToString(), (long)listValues.ToArray()[0], "RECH_ID") < 0)
             {
                 Comand.InsertData("RECH_JJJJ_GEBUEHREN", listParameter, listValues);
             }
             else
             {
                 Comand.UpdateData("RECH_JJJJ_GEBUEHREN", listParameter, listValues, "RECH_ID", lon_ID_Rech);
             }


             //Endposition Allgemeineinfos



            List<string> listParaE;
            List<object> listValueE;

            listParaE = new List<string>();
            listValueE = new List<object>();

            

            // RECH_ID is again first, because the lookup below reads element 0. The other columns
            // are added only when they hold a value.
            listParaE.Add("RECH_ID");
            listValueE.Add(lon_ID_Rech);
            if (!m_kundennr.Equals(string.Empty))
            {
                listParaE.Add("KUNDENNR");

                listValueE.Add(m_kundennr);
            }
            
                    if (m_vondate != null)
                    {
                        listParaE.Add("VONDATE");
                        // Dates are written as text in the current culture's short date pattern.
                        listValueE.Add(m_vondate.Value.ToShortDateString());
                    }
                    if (m_bisdate != null)
                    {
                        listParaE.Add("BISDAT");
                        listValueE.Add(m_bisdate.Value.ToShortDateString());
                    }
                    if (!m_hauptrfn.Equals(string.Empty))
                    {
                        listParaE.Add("HAUPTRFN");
                        listValueE.Add(m_hauptrfn);
                    }
                    if (m_faellig != null)
                    {
                        listParaE.Add("FAELLIG");
                        listValueE.Add(m_faellig.Value.ToShortDateString());
                    }
                    if (!m_zahlart.Equals(string.Empty))
                    {
                        listParaE.Add("ZAHLART");
                        listValueE.Add(m_zahlart);
                    }
            // The id found here is the key value for the update branch.
            long test = Comand.getIDbyID("RECH_JJJJ_DATEN", listParaE.ToArray()[0].ToString(), (long)listValueE.ToArray()[0], "RECH_ID");
                    if (Comand.getIDbyID("RECH_JJJJ_DATEN", listParaE.ToArray()[0].ToString(), (long)listValueE.ToArray()[0], "RECH_ID") < 0)
                    {
                        Comand.InsertData("RECH_JJJJ_DATEN", listParaE, listValueE);
                    }
                    else 
                    {
                        Comand.UpdateOnlyEDITData("RECH_JJJJ_DATEN", listParaE, listValueE, "RECH_ID", test);
                    }
             
        }
        #endregion

        /// <summary>
        /// Reads a dd.mm.yyyy text by fixed position: day from 0-1, month from 3-4, year from 6-9.
        /// A part that is short or not numeric falls back to day 1, month 1 or year 1990. The parts
        /// are not checked against each other, so e.g. day 31 with month 2 throws from the DateTime
        /// constructor.
        /// </summary>
        public static DateTime StoDT(string strDatum)
        {
            DateTime dtDatum;
            int iTag = 1;
            try
            {
                iTag = int.Parse(strDatum.Substring(0, 2)); 
            }
            catch
            {
                iTag = 1;
            }
            int iMonat = 1;
            try
            {
                iMonat = int.Parse(strDatum.Substring(3, 2));
            }
            catch
            {
                iMonat = 1;
            }
            int iJahr = 2000;
            try
            {
                iJahr = int.Parse(strDatum.Substring(6, 4));
            }
            catch
            {
                iJahr = 1990;
            }
            dtDatum = new DateTime(iJahr, iMonat, iTag);
            return dtDatum;
        }

        private void SPEICHERN()
        {
        }

        /// <summary>
        /// Resets duration, quantity, unit and total price, among them e_gpreis, which
        /// EPOS_SPEICHERN leaves set.
        /// </summary>
        private void leereSpeicher()
        {
            e_Dauer = Convert.ToDecimal("0,00");
            e_Menge = 0;
            e_meinheit = string.Empty;
            e_gpreis = Convert.ToDecimal("0,00");
        }

        /// <summary>
        /// Zeroes the per-invoice sums before the first line of an invoice without a fee row is
        /// added.
        /// </summary>
        private void leereBelegSummen()
        {
            M_BS_MPAY = Convert.ToDecimal("0,00");
            M_BS_FIX = Convert.ToDecimal("0,00");
            M_BS_VAR = Convert.ToDecimal("0,00");
            M_BS_EIN = Convert.ToDecimal("0,00");
            M_BS_FREMD = Convert.ToDecimal("0,00");
            M_BS_RABATT = Convert.ToDecimal("0,00");
            M_BS_GUTSCHRIFT = Convert.ToDecimal("0,00");
            M_BS_NETTO = Convert.ToDecimal("0,00");
            M_BS_USTPFL = Convert.ToDecimal("0,00");
            M_BS_USTFIX = Convert.ToDecimal("0,00");
            M_BS_USTVAR = Convert.ToDecimal("0,00");
            M_BS_USTEIN = Convert.ToDecimal("0,00");
            M_BS_USTFREMD = Convert.ToDecimal("0,00");
            M_BS_USTRABATT = Convert.ToDecimal("0,00");
            M_BS_USTGUTSCHR = Convert.ToDecimal("0,00");
            M_BS_UST = Convert.ToDecimal("0,00");
            M_BS_BRUTTO = Convert.ToDecimal("0,00");
            M_BS_UEBERTRAG = Convert.ToDecimal("0,00");
            M_BS_GESAMT = Convert.ToDecimal("0,00");
            M_BS_GESAMT_NETTO = Convert.ToDecimal("0,00");
        }

       

        /// <summary>
        /// Resolves or creates the ids an invoice needs, in order: call-number entry for h_rfn,
        /// optional STAM_BKTO account, then the RECH_JJJJ_KENNUNG invoice keyed by type, account,
        /// number and date. It stores the result in lon_ID_Rech and also returns it. It finishes by
        /// registering the month's info row and linking the invoice to the current EDI file.
        /// </summary>
        private long get_ID_Rech(string str_RechnungBeleg)
        {
            List<string> arrParameter = new List<string>();
            List<object> arrValue = new List<object>();
            arrParameter.Add("CH_RFN");
            arrValue.Add(h_rfn);
            lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", arrParameter, arrValue, "ID_RFN");
            //Bkto_ID
            if (!m_bkto.Equals(string.Empty))
            {
                List<string> arrParameterB = new List<string>();
                List<object> arrValueB = new List<object>();
                arrParameterB.Add("VC_NAME");
                arrValueB.Add(m_bkto);
                lon_ID_BKTO = Comand.UpdateDataGetId("STAM_BKTO", arrParameterB, arrValueB, "ID_BKTO");
            }
            else
	        {
		        lon_ID_BKTO = null;
	        }
            List<string> arrParameterR = new List<string>();
            List<object> arrValueR = new List<object>();
            arrParameterR.Add("CH_TYP_RB");
            arrValueR.Add(str_RechnungBeleg);
            arrParameterR.Add("RFN_ID");
            arrValueR.Add(lon_ID_RFN);
            arrParameterR.Add("FKTO");
            // Example: "TMX123B" becomes "TMX123R". The changed value is also kept in m_fkto for
            // later calls.
            if (m_fkto.Substring(m_fkto.Length - 1).Equals("B"))
            {
                m_fkto = m_fkto.Substring(0, m_fkto.Length - 1) + "R";
            }
            // For type "R" the FKTO column gets the customer field instead. The calls in this
            // class always pass "B".
            if (str_RechnungBeleg.Equals("R"))
            {
                arrValueR.Add(m_bkto);
            }
            else
            {
                arrValueR.Add(m_fkto);
            }
            arrParameterR.Add("BKTO_ID");
            if (lon_ID_BKTO != null)
            {
                arrValueR.Add((long)lon_ID_BKTO);
            }
            else
            {
                arrValueR.Add(DBNull.Value);
            }
            arrParameterR.Add("RENU");
            arrValueR.Add(m_renu);
            // A missing invoice date stops the conversion of the line: it is reported, printed and
            // then thrown.
            if (m_datum != null)
            {
                arrParameterR.Add("DA_RECHDATUM");
                arrValueR.Add(m_datum.Value.ToShortDateString());
            }
            else
            {
                doError("Kein RechnungsDatum gesetzt!");
                Console.WriteLine("Kein RechnungsDatum gesetzt!");
                throw new Exception("Kein RechnungsDatum gesetzt!");
            }
            
            arrParameterR.Add("CH_RECHJAHR");
            arrValueR.Add(sm_RechJahr);
            arrParameterR.Add("CH_RECHMONAT");
            arrValueR.Add(sm_RechMonat);
            lon_ID_Rech = Comand.UpdateDataGetId("RECH_JJJJ_KENNUNG", arrParameterR, arrValueR, "ID_RECH");
            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat, Comand);
            // The link row is inserted only when this invoice and EDI-file pair is not stored yet,
            // so repeated lines of one invoice add no duplicates.
            if (lon_IDausEDI_DATEI != null)
            {
                List<string> listParameter = new List<string>();
                List<object> listValues = new List<object>();
                listParameter.Add("RECH_ID");
                listValues.Add(lon_ID_Rech);
                listParameter.Add("RECH_EDI_ID");
                listValues.Add((long)lon_IDausEDI_DATEI);
                if (Comand.getIDbyString("RECH_JJJJ_EDI_DATEIEN", listParameter.ToArray(), listValues.ToArray(), "RECH_ID") < 0)
                {
                    Comand.InsertData("RECH_JJJJ_EDI_DATEIEN", listParameter, listValues);
                }
                else
                {
                }
            }
            return lon_ID_Rech;
        }

        

        /// <summary>
        /// Inserts the current item into EPOS, with its extra text lines in EPOS_TEXT, and then
        /// clears the item fields. When bool_CountRecordsAfertECO is set, nothing is written and
        /// only the overflow counter goes up, but the fields are still cleared.
        /// </summary>
        private void EPOS_SPEICHERN()
        {
                if (bool_CountRecordsAfertECO)
                {
                    lon_TooManyRecordsInEinzelposition++;
                }
                else
                {

                    List<string> arrParameter = new List<string>();
                    List<object> arrValue = new List<object>();
                    arrParameter.Add("RECH_ID");
                    // An invoice id of 0 means no "Rechnung" line came first, so the item fetches
                    // one with type "B".
                    if (!lon_ID_Rech.Equals(0))
                    {
                        arrValue.Add(lon_ID_Rech);
                    }
                    else
                    {
                        arrValue.Add(get_ID_Rech("B"));
                    }
                    arrParameter.Add("KUNDENNR");
                    if (!m_bkto.Equals(string.Empty))
                    {
                        arrValue.Add(m_bkto);
                    }
                    else
                    {
                        arrValue.Add(DBNull.Value);
                    }
                    if (!e_fg_nr.Equals(string.Empty))
                    {

                        arrParameter.Add("ARTIKELNR");
                        arrValue.Add(e_fg_nr);
                    }
                    arrParameter.Add("VERBINDUNG");
                    arrValue.Add(e_verbindung);
                    arrParameter.Add("MENGE");
                    arrValue.Add(e_menge);
                    if (!e_text.Equals(string.Empty))
                    {

                        arrParameter.Add("TEXT");
                        arrValue.Add(e_text);
                    }
                    arrParameter.Add("EPREIS");
                    arrValue.Add(e_epreis);
                    arrParameter.Add("GPREIS");
                    arrValue.Add(e_gpreis);
                    arrParameter.Add("UST");
                    arrValue.Add(deUmsatzsteuersatzD);
                    if (e_vondate != null)
                    {
                        arrParameter.Add("VONDATUM");
                        arrValue.Add(((DateTime)e_vondate).ToShortDateString());
                    }
                    if (e_bisdate != null)
                    {
                        arrParameter.Add("BISDATUM");
                        arrValue.Add(((DateTime)e_bisdate).ToShortDateString());
                    }
                    if (!e_pf.Equals(string.Empty))
                    {
                        List<string> arrParameterPF = new List<string>();
                        List<object> arrValuePF = new List<object>();

                        arrParameterPF.Add("CH_PRODFAM_IDS");
                        arrValuePF.Add(e_pf);
                        arrParameterPF.Add("CH_RFN");
                        arrValuePF.Add(m_rfn);
                        Int64 lon_ID_EPOS_CTPF = Comand.UpdateDataGetId("EPOS_CTPF", arrParameterPF, arrValuePF, "ID_EPOS_CTPF");
                        if (lon_ID_EPOS_CTPF >= 0)
                        {
                            arrParameter.Add("CH_PRODFAM_ID");
                            arrValue.Add(lon_ID_EPOS_CTPF);
                        }
                    }
                    // After LeseEinRECH_TD, ie_ggruppe always has a value, so the numeric branch
                    // is taken. "{00}" is placeholder 0 with no format, so group 2 is written as
                    // "2", not "02". A text group of exactly 8 characters adds no group column,
                    // only CH_RFN.
                    if (this.ie_ggruppe.HasValue || this.se_ggruppe != null)
                    {
                        List<string> _arrParameter = new List<string>();
                        List<object> _arrValue = new List<object>();
                        if (ie_ggruppe.HasValue)
                        {
                            _arrParameter.Add("CH_GEBGRUPPE_IDS");
                            _arrValue.Add(String.Format("{00}", ie_ggruppe));
                        }
                        else if (se_ggruppe != null)
                        {
                            if (se_ggruppe.Length > 8)
                            {
                                _arrParameter.Add("CH_GEBGRUPPE_IDS");
                                _arrValue.Add(se_ggruppe.Substring(0, 8));
                                _arrParameter.Add("VC_NAME");
                                _arrValue.Add(se_ggruppe);
                            }
                            else if (se_ggruppe.Length < 8)
                            {
                                _arrParameter.Add("CH_GEBGRUPPE_IDS");
                                _arrValue.Add(se_ggruppe);
                            }
                        }
                        _arrParameter.Add("CH_RFN");
                        _arrValue.Add(m_rfn);
                        Int64 lon_ID_EPOS_GEBGRUPPE = Comand.UpdateDataGetId("EPOS_CTGGRUPPE", _arrParameter, _arrValue, "ID_EPOS_GEBGRUPPE");
                        if (lon_ID_EPOS_GEBGRUPPE >= 0)
                        {
                            arrParameter.Add("CH_GEBGRUPPE_ID");
                            arrValue.Add(lon_ID_EPOS_GEBGRUPPE);
                        }
                    }
                    if (m_datum!=null)
                    {
                        arrParameter.Add("EXDATE");
                        arrValue.Add(m_datum.Value.ToShortDateString());
                    }
                    if (!m_waehrung.Equals(string.Empty))
                    {
                        arrParameter.Add("WAEHRUNG");
                        arrValue.Add(m_waehrung);
                    }
                    if (!e_meinheit.Equals(string.Empty))
                    {
                        arrParameter.Add("MEINHEIT");
                        arrValue.Add(e_meinheit);
                    }
                    // The item's own number wins, and the main number is used only when the item
                    // has none.
                    if (!e_rufnummer.Equals(string.Empty) || !m_hauptrfn.Equals(string.Empty))
                    {
                        arrParameter.Add("RUFNUMMER");
                        
                        if (!e_rufnummer.Equals(string.Empty))
                        {
                            arrValue.Add(e_rufnummer);
                        }
                        else
                        {
                            arrValue.Add(m_hauptrfn);
                        }
                    }
                    if (!e_referenz.Equals(string.Empty))
                    {
                        arrParameter.Add("REFERENZ");
                        arrValue.Add(e_referenz);
                    }

                    // The new id is appended, so the last list entry is the item just written and
                    // owns the text lines below.
                    lon_ID_EPOS.Add(Comand.InsertDataGetNewId("EPOS", arrParameter, arrValue, "ID_EPOS"));


                    List<string> listParameter = new List<string>();
                    List<object> listValues = new List<object>();

                    Int64 iPos = 0;

                    // Empty entries are skipped and do not use up a position, so IN_POSITION runs
                    // 0, 1, 2 without gaps. The lists are cleared after each insert so that every
                    // row gets exactly three columns.
                    foreach (string sz in ls_ZusatzText)
                    {
                        if (sz.Equals(string.Empty))
                        {
                            //das auslassen
                        }
                        else
                        {
                        listParameter.Add("EPOS_ID");
                        listValues.Add(lon_ID_EPOS[(lon_ID_EPOS.Count - 1)]);
                        listParameter.Add("VC_TEXT");
                        listValues.Add(sz);
                        listParameter.Add("IN_POSITION");
                        listValues.Add(iPos);
                        Comand.InsertData("EPOS_TEXT", listParameter, listValues);
                        iPos++;
                        listParameter.Clear();
                        listValues.Clear();
                        }
                    }
                    bEpSpeichern = false;
                }
            // Runs in both branches so the next line starts from empty item fields. e_gpreis is
            // left alone because the caller still reads it for the totals.
            e_vondate = null;
            e_bisdate = null;
            e_fg_nr = string.Empty;
            e_verbindung = 0;
            e_menge = 0;
            e_text = string.Empty;
            e_epreis = Convert.ToDecimal("0,00");
            e_pf = string.Empty;
            ls_ZusatzText.Clear();
            e_meinheit = string.Empty;
            e_referenz = string.Empty;
        }

        /// <summary>
        /// Delegates to the inherited overload with the shared command wrapper.
        /// </summary>
        protected override Int64? get_ID_EDI_DATEI(string str_Datei)
        {
            return get_ID_EDI_DATEI(str_Datei, Comand);
        }

        /// <summary>
        /// Makes sure a row exists in EVN_VIEW_INFO for the given year and month. A year that isn't
        /// an integer returns without action. The month is padded, e.g. "3" becomes "03", and
        /// single quotes are doubled because the value is concatenated into the SQL text.
        /// </summary>
        private void SetzeINFOTabellen(string str_Jahr, string str_Monat)
        {
            int iJahr;
            if (!int.TryParse(str_Jahr, out iJahr))
            {
                return;
            }
            if (str_Monat.Length == 1)
            {
                str_Monat = "0" + str_Monat;
            }
            str_Monat = str_Monat.Replace("'", "''");
            if (Comand.LoadDataTable("Select ID_EVN_VIEW_INFO FROM EVN_VIEW_INFO WHERE CH_RECHJAHR =" + iJahr + " AND CH_RECHMONAT = '" + str_Monat + "'").Rows.Count == 0)
            {
                Comand.UpdateDataTable("INSERT INTO EVN_VIEW_INFO (CH_RECHJAHR, CH_RECHMONAT) VALUES(" + iJahr + ", '" + str_Monat + "')");
            }
        }

        /// <summary>
        /// 
        /// Methode um den notwendigen Teil einer Zeichenkette aus einer anderem Text heraus zu suchen
        /// 
        /// </summary>
        /// 
        /// <param name="str_Zeichenkette">Text der benutzt wird um  den gewünschten Teil herauzusuchen</param>
        /// <param name="startIndex">Startindex für die Suche</param>
        /// <param name="length">Maximale Länge des Ergebnisses</param>
        /// 
        /// <returns>
        /// Teilzeichenkette ab [startIndex] mit höchstens [length] Zeichen
        /// </returns>
        public string VariablerSubString(string str_Zeichenkette, int startIndex, int length)
        {
            // Returns at most length characters from startIndex. Example: ("ABCDEFG", 2, 3) gives
            // "CDE", and ("ABC", 1, 5) gives "BC". A startIndex beyond the text's end throws from
            // Substring.
            if (str_Zeichenkette.Substring(startIndex).Length > length)
            {
                return str_Zeichenkette.Substring(startIndex, length);
            }
            else return str_Zeichenkette.Substring(startIndex);
        }
    }
}
