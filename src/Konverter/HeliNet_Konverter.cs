/*
 * Reads HeliNet invoice CSV lines and writes them into the TELIS invoice tables: a header row in
 * RECH_JJJJ_KENNUNG, an inserted or updated row in RECH_JJJJ_DATEN and normally one EPOS row per
 * line, plus lookup rows for charge group, product family and extra texts. Two constructors run a
 * whole file at once through doWork (open the connection, Start, doCSVDatei with its separators,
 * finish, close), while the five-parameter constructor only normalises paths and opens the
 * connection through Initaliesiere. EDIZeile takes one split line at a time; a line of 20 or more
 * fields goes to LeseEinRECH_TD, which parses the fields into instance fields and then calls
 * get_ID_Rech, Speichern_Rech_Daten and EPOS_SPEICHERN in that order, because the later two need
 * the header id stored in lon_ID_Rech. All steps share the Comand wrapper and the per-line fields,
 * which EPOS_SPEICHERN and leereSpeicher clear after each line, so one instance handles one line
 * at a time.
 */
using Brivevik.TELIS.DB.DP.pFB;
using Brivevik.TELIS.Dialogs;
using Brivevik.TELIS.GL;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;

namespace Brivevik.TELIS.Konverter
{

    /// <summary>
    /// Per-line values pass from parsing to saving through the instance fields below, not through
    /// parameters, so the order of the calls in LeseEinRECH_TD matters.
    /// </summary>
    public class HeliNet_Konverter : Konverter
    {

        public String str_Konverterversion = "8.0.5.1";
        public DateTime TS_Konverterstand = new DateTime(2020, 7, 8, 15, 00, 00);
        public String str_EdifactVersion = "Dokument-Version: Schnittstelle.xls)";


        /// <summary>
        /// Database command wrapper used by every database step in this class; Initaliesiere or
        /// doWork creates it on the given connection, so the saving methods need one of them to
        /// have run first.
        /// </summary>
        cmd_BASIS Comand;

        /// <summary>
        /// Collects the id of every EPOS row inserted by this instance; the list grows over the
        /// whole file, and its last element is the EPOS_ID that the extra text rows of the current
        /// position refer to.
        /// </summary>
        List<Int64> lon_ID_EPOS = new List<Int64>();

        /// <summary>
        /// Header id returned by get_ID_Rech for the current line; written as RECH_ID into
        /// RECH_JJJJ_DATEN and EPOS.
        /// </summary>
        long lon_ID_Rech;
        /// <summary>
        /// Id of the RECH_JJJJ_EDI_RFN row for h_rfn, looked up again for every line.
        /// </summary>
        long lon_ID_RFN;
        /// <summary>
        /// Stays null when field 0 of the line is empty, and BKTO_ID is then written as DBNull.
        /// </summary>
        long? lon_ID_BKTO;

        /// <summary>
        /// Invoice year built as "20" plus characters 2 and 3 of field 13, and month from
        /// characters 0 and 1; both go into the header row.
        /// </summary>
        protected String sm_RechJahr;
        protected String sm_RechMonat;

        protected String e_Startdatum;
        protected String e_Startzeit;
        protected String e_zielrufnummer;
        /// <summary>
        /// e_Dauer and e_Menge are only cleared by leereSpeicher; the quantity that is parsed and
        /// saved is the separate field e_menge, which differs only in letter case.
        /// </summary>
        protected Decimal e_Dauer;
        protected Int64 e_Menge;
        protected String m_waehrung;
        protected String m_carrier;
        protected String e_Zielort;
        protected String e_zielnetz;
        protected String e_Materialnummer;
        protected String e_Materialtext;
        protected String sAdresse;
        protected String sAdresse2;
        protected String Kundennummer;
        /// <summary>
        /// VAT rate from field 9, written unchanged into the UST column of EPOS.
        /// </summary>
        protected Decimal deUmsatzsteuersatzD;
        /// <summary>
        /// Numeric charge group derived from field 14; LeseEinRECH_TD sets it on every line, so
        /// EPOS_SPEICHERN takes its numeric branch for these lines.
        /// </summary>
        protected Int32? ie_ggruppe;
        /// <summary>
        /// Raw text of field 14; it is only used for the lookup when ie_ggruppe is null.
        /// </summary>
        protected String se_ggruppe;

        protected String sM_Datum;
        protected String sM_VonDate;
        protected String sM_BisDate;
        protected String sM_ZahlungsArt;
        protected String sM_Faellig;
        protected String h_rfn;
        public Boolean bo_Nutze_MS_DB { get; set; }

        /// <summary>
        /// The m_ fields start empty rather than null because the code compares them with
        /// Equals(string.Empty), which would throw on null.
        /// </summary>
        protected String m_renu = String.Empty;
        protected String m_fkto = String.Empty;
        protected String m_kundennr = String.Empty;
        protected String m_bkto = String.Empty;
        protected Boolean bSpeichern = false;
        protected Boolean bEpSpeichern = false;
        /// <summary>
        /// Source label written as CH_RFN into the product family and charge group lookups; set to
        /// h_rfn on every line.
        /// </summary>
        protected String m_rfn = String.Empty;

        protected Decimal M_Rech_MPAY = 0.00m;
        protected Decimal M_Rech_ALIB = 0.00m;
        protected Decimal m_last = 0.00m;
        protected Decimal M_Rech_FIX = 0.00m;
        protected Decimal M_Rech_VAR = 0.00m;
        protected Decimal M_Rech_EIN = 0.00m;
        protected Decimal M_Rech_FREMD = 0.00m;
        protected Decimal M_Rech_RABATT = 0.00m;
        protected Decimal M_Rech_GUTSCHRIFT = 0.00m;
        protected Decimal M_Rech_NETTO = 0.00m;
        protected Decimal M_Rech_USTPFL = 0.00m;
        protected Decimal M_Rech_USTFIX = 0.00m;
        protected Decimal M_Rech_USTVAR = 0.00m;
        protected Decimal M_Rech_USTEIN = 0.00m;
        protected Decimal M_Rech_USTFREMD = 0.00m;
        protected Decimal M_Rech_USTRABATT = 0.00m;
        protected Decimal M_Rech_USTGUTSCHR = 0.00m;
        protected Decimal M_Rech_UST = 0.00m;
        protected Decimal M_Rech_BRUTTO = 0.00m;
        protected Decimal M_Rech_UEBERTRAG = 0.00m;
        protected Decimal M_Rech_GESAMT = 0.00m;

        protected Decimal M_B_ALIB = 0.00m;
        protected Decimal M_B_MPAY = 0.00m;
        protected Decimal M_B_FIX = 0.00m;
        protected Decimal M_B_VAR = 0.00m;
        protected Decimal M_B_EIN = 0.00m;
        protected Decimal M_B_FREMD = 0.00m;
        protected Decimal M_B_RABATT = 0.00m;
        protected Decimal M_B_GUTSCHRIFT = 0.00m;
        protected Decimal M_B_NETTO = 0.00m;
        protected Decimal M_B_USTPFL = 0.00m;
        protected Decimal M_B_USTFIX = 0.00m;
        protected Decimal M_B_USTVAR = 0.00m;
        protected Decimal M_B_USTEIN = 0.00m;
        protected Decimal M_B_USTFREMD = 0.00m;
        protected Decimal M_B_USTRABATT = 0.00m;
        protected Decimal M_B_USTGUTSCHR = 0.00m;
        protected Decimal M_B_UST = 0.00m;
        protected Decimal M_B_BRUTTO = 0.00m;
        protected Decimal M_B_UEBERTRAG = 0.00m;
        protected Decimal M_B_GESAMT = 0.00m;
        protected String M_WAEHRUNG = String.Empty;

        protected Decimal M_BS_ALIB = 0.00m;
        protected Decimal M_BS_MPAY = 0.00m;
        protected Decimal M_BS_FIX = 0.00m;
        protected Decimal M_BS_VAR = 0.00m;
        protected Decimal M_BS_EIN = 0.00m;
        protected Decimal M_BS_FREMD = 0.00m;
        protected Decimal M_BS_RABATT = 0.00m;
        protected Decimal M_BS_GUTSCHRIFT = 0.00m;
        protected Decimal M_BS_NETTO = 0.00m;
        protected Decimal M_BS_USTPFL = 0.00m;
        protected Decimal M_BS_USTFIX = 0.00m;
        protected Decimal M_BS_USTVAR = 0.00m;
        protected Decimal M_BS_USTEIN = 0.00m;
        protected Decimal M_BS_USTFREMD = 0.00m;
        protected Decimal M_BS_USTRABATT = 0.00m;
        protected Decimal M_BS_USTGUTSCHR = 0.00m;
        protected Decimal M_BS_UST = 0.00m;
        protected Decimal M_BS_BRUTTO = 0.00m;
        protected Decimal M_BS_UEBERTRAG = 0.00m;
        protected Decimal M_BS_GESAMT = 0.00m;
        protected Decimal M_BS_GESAMT_NETTO = 0.00m;

        /// <summary>
        /// Invoice date taken from field 12; get_ID_Rech refuses to write a header without it, and
        /// EPOS_SPEICHERN writes it as EXDATE.
        /// </summary>
        protected DateTime? m_datum = null;
        protected String m_zahlart = String.Empty;
        protected DateTime? e_vondate = null;
        protected DateTime? e_bisdate = null;
        protected Boolean be_erstre = false;
        protected Boolean be_schlussre = false;
        protected Boolean be_aenderung = false;
        protected String e_fg_nr = String.Empty;
        protected Int64 e_verbindung = 0;
        /// <summary>
        /// Quantity from field 5, or -1 when that field is not a whole number.
        /// </summary>
        protected Int64 e_menge = 0;
        protected String e_text = String.Empty;
        protected String e_text1 = String.Empty;
        protected String e_text2 = String.Empty;
        protected String e_text3 = String.Empty;
        protected String e_text4 = String.Empty;
        protected String e_text5 = String.Empty;
        protected Decimal e_epreis = 0.00m;
        protected Decimal e_gpreis = 0.00m;
        protected String e_pf = String.Empty;
        /// <summary>
        /// Extra text lines of the current position, written to EPOS_TEXT after its EPOS row and
        /// cleared at the end of EPOS_SPEICHERN.
        /// </summary>
        protected List<String> ls_ZusatzText = new List<String>();
        protected String e_meinheit = String.Empty;
        protected String e_rufnummer = String.Empty;
        protected String e_rufnummer2 = String.Empty;
        protected String e_rufnummertext = String.Empty;
        protected String e_referenz = String.Empty;
        protected String r_einh = String.Empty;
        protected String r_von = String.Empty;
        protected String r_bis = String.Empty;
        protected String r_proz = "0";
        protected DateTime? m_vondate = null;
        protected DateTime? m_bisdate = null;
        protected String sM_renu = String.Empty;
        /// <summary>
        /// Fallback phone number, written as RUFNUMMER when the line's own number in e_rufnummer is
        /// empty.
        /// </summary>
        protected String m_hauptrfn = String.Empty;
        protected DateTime? m_faellig = null;
        /// <summary>
        /// Chooses between a message box and a console line at the end of doWork; only the
        /// six-parameter constructor sets it, otherwise it stays false.
        /// </summary>
        private Boolean _bSichtbar = false;

        /// <summary>
        /// Sets nothing and opens no connection; paths, Comand and log must be set before any
        /// conversion method runs.
        /// </summary>
        public HeliNet_Konverter()
        {

        }
        /// <summary>
        /// Runs the whole conversion inside the constructor: it fixes the converted-file extension
        /// to "K", prepares the CSV handling for "HeliNet" and then calls doWork with a connection
        /// built by GL_Connection from the same flag.
        /// </summary>
        public HeliNet_Konverter(String _sDatei, Boolean bo_Nutze_MS_DB)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;

            str_DateiEndungKonvertiert = "K";
            VerarbeiteCSVDaten("HeliNet", false);

            doWork(_sDatei, new GL_Connection(this.bo_Nutze_MS_DB).Connection);
        }

        /// <summary>
        /// Only prepares the converter: the base receives the connection and the module code
        /// "HELI", and Initaliesiere stores the paths and opens the connection; no file is
        /// processed here.
        /// </summary>
        public HeliNet_Konverter(String strPfad_ELFE, String strPfad_EDIS, String strPfad_LOGS, DbConnection Con, bool bo_Nutze_MS_DB)
            : base(Con, "HELI", bo_Nutze_MS_DB, new TEL_Konverter.DB.KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);
        }

        /// <summary>
        /// Stores the paths as given, without the trailing backslash that Initaliesiere adds, and
        /// then converts _sDatei at once through doWork on the given connection.
        /// </summary>
        public HeliNet_Konverter(String _sDatei, String strPfad_EDIS, String strPfad_LOGS, DbConnection Con, Boolean bSichtbar, Boolean bo_Nutze_MS_DB)
            : base(Con, "HeliNet", bo_Nutze_MS_DB, new TEL_Konverter.DB.KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;
            _bSichtbar = bSichtbar;
            doWork(_sDatei, Con);
        }

        /// <summary>
        /// Normalises and stores the three folders, sets the file extensions, opens Comand and
        /// creates the database log on it.
        /// </summary>
        protected void Initaliesiere(String strPfad_ELFE, String strPfad_EDIS, String strPfad_LOGS, DbConnection Con)
        {
            // Adds a trailing backslash so file names can be appended directly, e.g. "Logs"
            // becomes "Logs\".
            if (!strPfad_ELFE.EndsWith("\\")) strPfad_ELFE += "\\";
            if (!strPfad_EDIS.EndsWith("\\")) strPfad_EDIS += "\\";
            if (!strPfad_LOGS.EndsWith("\\")) strPfad_LOGS += "\\";

            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;
            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;
            str_DateiEndungKonvertiert = "K";
            // Files matching "*.TXT" are picked up for conversion, and converted files get the
            // extension "K".
            str_DateiEndungVorKonvertieren = "*.TXT";

            try
            {
                // Opening or checking the connection only writes the exception to the console; the
                // method goes on and creates oDB_LOG either way.
                Comand = new cmd_BASIS(Con, bo_Nutze_MS_DB);
                Comand.Connection.Open();

                if (Comand.Connection.State != System.Data.ConnectionState.Open)
                    throw new Exception("Kein Verbindung zur Datenbank.[Heli_Konverter]");
            }
            catch (Exception Exp)
            {
                Console.WriteLine(Exp);
            }
            oDB_LOG = new DB_LOG_BASIS(Comand, bo_Nutze_MS_DB);
        }

        /// <summary>
        /// Converts one file from start to end: logs the start, opens a fresh Comand on Con, lets
        /// the base read and split the file, logs the end, closes the connection and reports
        /// completion.
        /// </summary>
        private void doWork(String _sDatei, DbConnection Con)
        {
            oLogDatei.Log("");
            oLogDatei.Log("Start CSV Aufbereitung für HeliNet für die Datei: " + _sDatei);

            try
            {
                // If opening fails or the state is not Open, the exception is written to the
                // console and the method returns before Start, so the file is left unprocessed.
                Comand = new cmd_BASIS(Con, bo_Nutze_MS_DB);
                Comand.Connection.Open();

                if (Comand.Connection.State != System.Data.ConnectionState.Open)
                    throw new Exception("Kein Verbindung zur Datenbank.");
            }
            catch (Exception Exp)
            {
                Console.WriteLine(Exp);
                return;
            }

            // Start receives the file name first, and doCSVDatei then processes it with this
            // class's separators.
            Start(_sDatei);
            doCSVDatei();

            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für HeliNet ");

            // Called while the connection is still open; the connection is closed right after.
            KonvertierenErfolgreichFertig();

            Comand.Connection.Close();

            // The completion message includes the file name and the current time, shown in a
            // dialog only when _bSichtbar is true.
            if (_bSichtbar)
            {
                MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für HeliNet am " + DateTime.Now.ToString() + " Uhr ");
            }
            else
            {
                Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für HeliNet am " + DateTime.Now.ToString() + " Uhr ");
            }
        }
        protected override void initKonverter()
        {

        }

        /// <summary>
        /// Sets the three separator strings for HeliNet files in the base fields and passes the
        /// same values to the base overload that does the reading.
        /// </summary>
        public override void doCSVDatei()
        {
            cST = "\r";
            cRI = "/r";
            cDES = ",\"";
            doCSVDatei(cST, cRI, cDES);
        }

        /// <summary>
        /// Opens the HeliNet settings dialog modally with the current folders, module and
        /// configuration, and returns how the user closed it.
        /// </summary>
        public override DialogResult KonfiguriereKonverter(String _strTitel)
        {
            Konverter_HeliNet_Dialog dlg = new Konverter_HeliNet_Dialog(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS,str_Modul, GL_Config);
            dlg.setTitelText(_strTitel);
            dlg.Refresh();
            return dlg.ShowDialog();
        }

        /// <summary>
        /// Passes this class's Comand to the base overload that does the work.
        /// </summary>
        protected override void DeleteCurrentFileFromTheFileList()
        {
            DeleteCurrentFileFromTheFileList(Comand);
        }

        /// <summary>
        /// Called with one split line; the line number is not used here.
        /// </summary>
        public override void EDIZeile(List<String> sEdiZeile, Int64 lonEdiZeile)
        {
            if (sEdiZeile.Count > 0)
            {
                // A line with at least 20 fields counts as an invoice position; a shorter line
                // with "ERROR" as its first field shows its second field in a message box,
                // whatever _bSichtbar is, and any other line is ignored.
                if (sEdiZeile.Count >= 20)
                {
                    LeseEinRECH_TD(sEdiZeile);
                }
                else if (sEdiZeile.Count >= 2)
                {
                    if (sEdiZeile[0].Equals("ERROR"))
                    {
                        MessageBox.Show(sEdiZeile[1]);
                    }
                }
            }
            // Runs after every line, including ignored ones, so per-line fields are cleared before
            // the next line.
            leereSpeicher();
        }

        /// <summary>
        /// Parses one position line into the instance fields, stops the file on a broken invoice
        /// period, and then saves header, invoice data and position in that order.
        /// </summary>
        void LeseEinRECH_TD(List<String> sEdiZeile)
        {
            // Quotes are removed first, so every index below refers to the unquoted field values.
            sEdiZeile = this.ClearQuotesAfterExplode(sEdiZeile);

            // Every line of this converter uses the source label "HEL".
            h_rfn = "HEL";
            m_rfn = h_rfn;
            // The customer number is taken from field 1 even though the check is on field 0; with
            // an empty field 0, m_kundennr keeps its previous value.
            if (!sEdiZeile[0].Equals(string.Empty))
            {
                m_kundennr = sEdiZeile[1];
            }
            // The invoice account is field 1, or "HEL" plus field 0 when field 1 is empty, so
            // m_fkto is never empty when get_ID_Rech reads its last character.
            if (!sEdiZeile[1].Equals(string.Empty))
            {
                m_fkto = sEdiZeile[1];
            }
            else
            {
                m_fkto = h_rfn + sEdiZeile[0];
            }
            m_bkto = sEdiZeile[0];
            m_renu = sEdiZeile[2];
            e_fg_nr = sEdiZeile[3];

            // Unlike the quantity below, a non-numeric connection count in field 4 is not caught
            // here and throws.
            e_verbindung = Int64.Parse(sEdiZeile[4]);

            try
            {
                e_menge = Int64.Parse(sEdiZeile[5]);
            }
            catch (Exception)
            { e_menge = -1; }

            e_text = sEdiZeile[6];

            cDN = ".";

            // An empty price goes to the base StringToDecimal, because Decimal.Parse throws on an
            // empty string.
            if (sEdiZeile[7].Equals(String.Empty))
            {
                e_epreis = StringToDecimal(sEdiZeile[7]);
            }
            else
            {
                // A value without a dot is parsed as it stands, with the German culture.
                if (sEdiZeile[7].IndexOf('.') < 0)
                {
                    // Here the value has no dot, so the Replace changes nothing; "12,50" becomes
                    // 12.50 and "1250" becomes 1250.
                    e_epreis = Decimal.Parse(sEdiZeile[7].Replace('.', ','), System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
                }
                else
                {
                    // With a decimal comma or more than one dot the first dot is dropped as a
                    // thousands separator, e.g. "1.234,50" and "1.234.50" become "1234,50"; a
                    // single dot alone is the decimal point.
                    String str = sEdiZeile[7].IndexOf(',') >= 0 || sEdiZeile[7].IndexOf('.') != sEdiZeile[7].LastIndexOf('.') ? sEdiZeile[7].Remove(sEdiZeile[7].IndexOf('.'), 1) : sEdiZeile[7];
                    e_epreis = Decimal.Parse(str.Replace('.', ','), System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
                }
            }



            // The total price in field 8 follows the same parsing rules as the unit price in field
            // 7.
            if (sEdiZeile[8].Equals(String.Empty))
            {
                e_gpreis = StringToDecimal(sEdiZeile[8]);
            }
            else
            {


                if (sEdiZeile[8].IndexOf('.') < 0)
                {
                    // Example: "7,90" is read as 7.90, and "790" as 790.
                    e_gpreis = Decimal.Parse(sEdiZeile[8].Replace('.', ','), System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
                }
                else
                {
                    // Same rule as the unit price: with a decimal comma or more than one dot the
                    // first dot is removed, and a remaining dot becomes a decimal comma.
                    String str = sEdiZeile[8].IndexOf(',') >= 0 || sEdiZeile[8].IndexOf('.') != sEdiZeile[8].LastIndexOf('.') ? sEdiZeile[8].Remove(sEdiZeile[8].IndexOf('.'), 1) : sEdiZeile[8];
                    e_gpreis = Decimal.Parse(str.Replace('.', ','), System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
                }
            }

            // Parsed without a culture, so the decimal separator follows the current thread
            // culture; an empty or non-numeric field throws.
            deUmsatzsteuersatzD = Decimal.Parse(sEdiZeile[9]);

            // StoDT always returns a value, so both period dates are set for every parsed line;
            // field 10 is not read.
            e_vondate = StoDT(sEdiZeile[11]);
            m_vondate = e_vondate;
            e_bisdate = StoDT(sEdiZeile[12]);
            m_bisdate = e_bisdate;
            // The invoice date is the same value as the period end date from field 12.
            m_datum = StoDT(sEdiZeile[12]);
            


            // Check of the invoice period only: when field 13 has no digit, LastIndexOfAny returns
            // -1, Substring(0, -1) throws, and the file is stopped.
            try
            {
                String sRP = sEdiZeile[13].Substring(0, sEdiZeile[13].LastIndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }));
            }
            catch (Exception)
            {
                oLogDatei.Log("Fehlerhafte Rechnungsperiode");
                System.Console.WriteLine("Fehlerhafte Rechnungsperiode");

                // The file is marked with the ".FRP" error extension, taken off the file list, and
                // bStoppen is set before the method returns without saving anything.
                sDatei_Fertig_XYZFehler = sDatei_Orginal + ".FRP";

                DeleteCurrentFileFromTheFileList();
                bStoppen = true;
                return;
            }

            // Field 13 is read as month then two-digit year, e.g. "1124" gives month "11" and year
            // "2024"; a value with a digit but fewer than four characters throws here.
            sm_RechJahr = "20" + sEdiZeile[13].Substring(2, 2);
            sm_RechMonat = sEdiZeile[13].Substring(0, 2);

            
            // Charge group codes map as VER to 2, GEB and IVO to 1, RAB to 5, and any other value
            // to 3.
            se_ggruppe = sEdiZeile[14];
            if (sEdiZeile[14].Equals("VER"))
            {
                ie_ggruppe = 2;
            }
            else if (sEdiZeile[14].Equals("GEB"))
            {
                ie_ggruppe = 1;
            }
            else if (sEdiZeile[14].Equals("IVO"))
            {
                ie_ggruppe = 1;
            }
            else if (sEdiZeile[14].Equals("RAB"))
            {
                ie_ggruppe = 5;
            }
            else
            {
                ie_ggruppe = 3;
            }


            // Text fields 15 to 19 are taken whole when shorter than 35 characters; longer ones
            // keep their first 35 characters in e_text1 to e_text5.
            if (sEdiZeile[15].Length < 35)
            {
                e_text1 = sEdiZeile[15];
            }
            else
            {
                String a = sEdiZeile[15].Substring(0, 35);
                e_text1 = sEdiZeile[15].Substring(0, 35);
                String b = sEdiZeile[15].Substring(35);
                while (a.Length < 35)
                {
                    b = a.Substring(0, 34);
                    int LastSpace = b.LastIndexOf(" ");
                    ls_ZusatzText.Add(a.Substring(0, LastSpace));
                    a = a.Substring(LastSpace + 1);
                }
            }

            if (sEdiZeile[16].Length < 35)
            {
                e_text2 = sEdiZeile[16];
            }
            else
            {
                String a = sEdiZeile[16].Substring(0, 35);
                e_text2 = sEdiZeile[16].Substring(0, 35);
                String b = sEdiZeile[16].Substring(35);
                while (a.Length < 35)
                {
                    b = a.Substring(0, 34);
                    int LastSpace = b.LastIndexOf(" ");
                    ls_ZusatzText.Add(a.Substring(0, LastSpace));
                    a = a.Substring(LastSpace + 1);
                }
            }

            if (sEdiZeile[17].Length < 35)
            {
                e_text3 = sEdiZeile[17];
            }
            else
            {
                String a = sEdiZeile[17].Substring(0, 35);
                e_text3 = sEdiZeile[17].Substring(0, 35);
                String b = sEdiZeile[17].Substring(35);
                while (a.Length < 35)
                {
                    b = a.Substring(0, 34);
                    int LastSpace = b.LastIndexOf(" ");
                    ls_ZusatzText.Add(a.Substring(0, LastSpace));
                    a = a.Substring(LastSpace + 1);
                }
            }

            if (sEdiZeile[18].Length < 35)
            {
                e_text4 = sEdiZeile[18];
            }
            else
            {
                String a = sEdiZeile[18].Substring(0, 35);
                e_text4 = sEdiZeile[18].Substring(0, 35);
                String b = sEdiZeile[18].Substring(35);
                while (a.Length < 35)
                {
                    b = a.Substring(0, 34);
                    int LastSpace = b.LastIndexOf(" ");
                    ls_ZusatzText.Add(a.Substring(0, LastSpace));
                    a = a.Substring(LastSpace + 1);
                }
            }

            if (sEdiZeile[19].Length < 35)
            {
                e_text5 = sEdiZeile[19];
            }
            else
            {
                String a = sEdiZeile[19].Substring(0, 35);
                e_text5 = sEdiZeile[19].Substring(0, 35);
                String b = sEdiZeile[19].Substring(35);
                while (a.Length < 35)
                {
                    b = a.Substring(0, 34);
                    int LastSpace = b.LastIndexOf(" ");
                    ls_ZusatzText.Add(a.Substring(0, LastSpace));
                    a = a.Substring(LastSpace + 1);
                }
            }


            // Fields 20 to 22 give currency, unit and phone number; field 23, the due date, is
            // only read when the line has more than 23 fields.
            m_waehrung = sEdiZeile[20];

            e_meinheit = sEdiZeile[21];

            e_rufnummer = sEdiZeile[22];

            if(sEdiZeile.Count > 23)
                m_faellig = StoDT(sEdiZeile[23]);



            // The header must be saved first, because Speichern_Rech_Daten and EPOS_SPEICHERN both
            // use the id stored in lon_ID_Rech.
            lon_ID_Rech = get_ID_Rech("B");
            Speichern_Rech_Daten();

            EPOS_SPEICHERN();
        }

        /// <summary>
        /// Writes the invoice data row for lon_ID_Rech, with only those optional columns whose
        /// values are set, inserting it or updating the existing row.
        /// </summary>
        void Speichern_Rech_Daten()
        {
            List<String> lstrSpalte = new List<string>();
            List<Object> lobjWert = new List<object>();

            // RECH_ID must stay the first entry, because the lookup below takes element 0 of both
            // lists and casts the value to Int64.
            lstrSpalte.Add("RECH_ID"); lobjWert.Add(lon_ID_Rech);
            if (!m_kundennr.Equals(string.Empty))
            {
                lstrSpalte.Add("KUNDENNR"); lobjWert.Add(m_kundennr);
            }
            if (m_vondate != null)
            {
                // Dates are stored as short date strings, so their format follows the current
                // culture.
                lstrSpalte.Add("VONDATE"); lobjWert.Add(m_vondate.Value.ToShortDateString());
            }
            if (m_bisdate != null)
            {
                lstrSpalte.Add("BISDAT"); lobjWert.Add(m_bisdate.Value.ToShortDateString());
            }
            if (!m_hauptrfn.Equals(string.Empty))
            {
                lstrSpalte.Add("HAUPTRFN"); lobjWert.Add(m_hauptrfn);
            }
            if (m_faellig != null)
            {
                lstrSpalte.Add("FAELLIG"); lobjWert.Add(m_faellig.Value.ToShortDateString());
            }
            if (!m_zahlart.Equals(string.Empty))
            {
                lstrSpalte.Add("ZAHLART"); lobjWert.Add(m_zahlart);
            }

            //Eintrag vorhanden?
            Int64 lon_ID = Comand.getIDbyID("RECH_JJJJ_DATEN", lstrSpalte.ToArray()[0].ToString(), (Int64)lobjWert.ToArray()[0], "RECH_ID");
            // A negative lookup result leads to an insert; otherwise the row with the id from the
            // lookup above is updated with the collected columns.
            if (Comand.getIDbyID("RECH_JJJJ_DATEN", lstrSpalte.ToArray()[0].ToString(), (Int64)lobjWert.ToArray()[0], "RECH_ID") < 0)
            {
                Comand.InsertData("RECH_JJJJ_DATEN", lstrSpalte, lobjWert);
            }
            else
            {
                Comand.UpdateOnlyEDITData("RECH_JJJJ_DATEN", lstrSpalte, lobjWert, "RECH_ID", lon_ID);
            }
        }

        /// <summary>
        /// Reads a date from fixed positions: day from characters 0 and 1, month from 3 and 4, and
        /// year from 6 and 7 as "20"+YY when the text is 8 long, else from 6 to 9, e.g. "15.03.24"
        /// and "15.03.2024" both give 15 March 2024.
        /// </summary>
        public static DateTime StoDT(String strDatum)
        {
            DateTime dat;

            Int32 i_Tag = 1;
            try
            {
                // Each part falls back on its own when it can't be read: day 1, month 1, year
                // 1990, so an empty or null string gives 1 January 1990.
                i_Tag = Int32.Parse(strDatum.Substring(0, 2));
            }
            catch
            {
                i_Tag = 1;
            }

            Int32 i_Monat = 1;
            try
            {
                i_Monat = Int32.Parse(strDatum.Substring(3, 2));
            }
            catch
            {
                i_Monat = 1;
            }

            Int32 i_Jahr = 2000;
            try
            {
                if (strDatum.Length.Equals(8))
                {
                    i_Jahr = Int32.Parse("20" + strDatum.Substring(6, 2));
                }
                else
                {
                    i_Jahr = Int32.Parse(strDatum.Substring(6, 4));
                }
            }
            catch
            {
                // The year starts as 2000, but every path sets it again: the parsed value on
                // success and 1990 on failure.
                i_Jahr = 1990;
            }

            // The fallbacks cover only unreadable parts; readable but impossible values such as
            // month 13 or day 31 in February make this constructor throw.
            dat = new DateTime(i_Jahr, i_Monat, i_Tag);

            return dat;
        }

        void SPEICHERN()
        {
        }

        /// <summary>
        /// Clears per-line fields after every line; together with the reset at the end of
        /// EPOS_SPEICHERN it keeps values from one line out of the next.
        /// </summary>
        void leereSpeicher()
        {
            e_Dauer = 0;
            e_Menge = 0;
            e_meinheit = string.Empty;
            e_gpreis = 0;
            e_text = string.Empty;
            e_text1 = string.Empty;
            e_text2 = string.Empty;
            e_text3 = string.Empty;
            e_text4 = string.Empty;
            e_text5 = string.Empty;
            // m_fkto is cleared here and set again by LeseEinRECH_TD, so get_ID_Rech only runs on
            // a value from the current line.
            m_fkto = string.Empty;
        }

        /// <summary>
        /// Creates or finds the invoice header for the current line and returns its id: it first
        /// resolves the source and customer-account ids, then writes the header with type, account,
        /// invoice number, date and period.
        /// </summary>
        Int64 get_ID_Rech(String str_RechnungBeleg)
        {
            // Looks up or creates the row for "HEL" in RECH_JJJJ_EDI_RFN; the returned id becomes
            // RFN_ID of the header.
            lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", new List<string>() { "CH_RFN" },
                                                                  new List<object>() { h_rfn }, "ID_RFN");

            if (!m_bkto.Equals(string.Empty))
            {
                lon_ID_BKTO = (Comand.UpdateDataGetId("STAM_BKTO", new List<string>() { "VC_NAME" },
                                                                    new List<object>() { m_bkto }, "ID_BKTO"));
            }
            else
            {
                lon_ID_BKTO = null;
            }


            // An account ending in "B" is saved with "R" instead, e.g. "4711B" becomes "4711R";
            // the change stays in m_fkto for the rest of the line.
            if (m_fkto.Substring(m_fkto.Length - 1).Equals("B"))
                m_fkto = m_fkto.Substring(0, m_fkto.Length - 1) + "R";

            List<String> strSatz = new List<string>();
            List<Object> objWert = new List<object>();

            strSatz.Add("CH_TYP_RB");
            objWert.Add(str_RechnungBeleg);

            // RFN_ID ermitteln und speichern
            strSatz.Add("RFN_ID");
            objWert.Add(lon_ID_RFN);

            // FRMKTO speichern
            strSatz.Add("FKTO");
            // For type "R" the account column takes m_bkto; both calls in this class pass "B", so
            // FKTO gets m_fkto.
            if (str_RechnungBeleg.Equals("R"))
            {
                objWert.Add(m_bkto);
            }
            else
            {
                objWert.Add(m_fkto);
            }

            strSatz.Add("BKTO_ID");
            if (lon_ID_BKTO != null)
            {
                objWert.Add(lon_ID_BKTO.Value);
            }
            else
            {
                objWert.Add(DBNull.Value);
            }

            // RENU speichern
            strSatz.Add("RENU");
            objWert.Add(m_renu);

            // The invoice date is required: without it the error is logged, printed and thrown,
            // and no header is written.
            if (m_datum != null)
            {
                strSatz.Add("DA_RECHDATUM");
                objWert.Add(m_datum.Value.ToShortDateString());
            }
            else
            {
                doError("Kein RechnungsDatum gesetzt!");
                Console.WriteLine("Kein RechnungsDatum gesetzt!");
                throw (new Exception("Kein RechnungsDatum gesetzt!"));
            }

            strSatz.Add("CH_RECHJAHR");
            objWert.Add(sm_RechJahr);

            strSatz.Add("CH_RECHMONAT");
            objWert.Add(sm_RechMonat);


            // The id returned here is the method's result and becomes RECH_ID for the data row and
            // the positions.
            Int64 idRech = Comand.UpdateDataGetId("RECH_JJJJ_KENNUNG", strSatz, objWert, "ID_RECH");


            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat, Comand);

            // When the current file has an id in the file table, the header is linked to it once;
            // the link row is only inserted if the same pair is not found.
            if (lon_IDausEDI_DATEI != null)
            {

                // ELFE gefunden Daten noch einmal in die RECHE_JJJJ_EDI_DATEIEN eintragen

                List<String> strSpalte = new List<string>();
                List<Object> lobjWert = new List<object>();

                strSpalte.Add("RECH_ID");
                lobjWert.Add(idRech);

                strSpalte.Add("RECH_EDI_ID");
                lobjWert.Add(lon_IDausEDI_DATEI);

                if (Comand.getIDbyString("RECH_JJJJ_EDI_DATEIEN", strSpalte.ToArray(), lobjWert.ToArray(), "RECH_ID") < 0)
                {
                    Comand.InsertData("RECH_JJJJ_EDI_DATEIEN", strSpalte, lobjWert);
                }
            }

            return idRech;
        }

        /// <summary>
        /// Saves the current line as one EPOS row, resolves its product family and charge group
        /// ids, writes its extra texts, and then clears the per-position fields.
        /// </summary>
        void EPOS_SPEICHERN()
        {
            // Past the record limit the position is only counted and nothing is written, but the
            // reset at the end still runs.
            if (bool_CountRecordsAfertECO)
            {
                lon_TooManyRecordsInEinzelposition++;
            }
            else
            {
                // Three parallel lists: column names, values for the database, and a second value
                // list; each column added below gets exactly one entry in both value lists, so
                // their indexes stay aligned.
                List<String> lstrSpalte = new List<string>();
                List<Object> lobjWert = new List<object>();
                List<object> ovalue = new List<object>();



                // RechnungsId wird ermittelt
                lstrSpalte.Add("RECH_ID");

                // A header id of 0 means none is known yet, and get_ID_Rech is called to get one.
                if (!lon_ID_Rech.Equals(0))
                {
                    lobjWert.Add(lon_ID_Rech);
                }
                else
                {
                    lobjWert.Add(get_ID_Rech("B"));
                }
                ovalue.Add(lon_ID_Rech);

                lstrSpalte.Add("KUNDENNR");
                if (!m_bkto.Equals(String.Empty))
                {
                    lobjWert.Add(m_bkto);
                }
                else
                {
                    lobjWert.Add(DBNull.Value);
                }

                ovalue.Add(0L);




                if (!e_fg_nr.Equals(string.Empty))
                {
                    lstrSpalte.Add("ARTIKELNR");

                    lobjWert.Add(e_fg_nr);
                    ovalue.Add("");
                }

                // Verbindung ermitteln und Speichern
                lstrSpalte.Add("VERBINDUNG");
                lobjWert.Add(e_verbindung);
                ovalue.Add(e_verbindung);

                // Menge speichern
                lstrSpalte.Add("MENGE");
                lobjWert.Add(e_menge);

                ovalue.Add(e_menge);

                // Text speichern
                if (!e_text.Equals(string.Empty))
                {
                    lstrSpalte.Add("TEXT");
                    lobjWert.Add(e_text);
                    ovalue.Add(e_text == null ? string.Empty : e_text);
                }

                // Epreis speichern
                lstrSpalte.Add("EPREIS");
                lobjWert.Add(e_epreis);
                ovalue.Add(e_epreis);

                // Gpreis speichern
                lstrSpalte.Add("GPREIS");
                lobjWert.Add(e_gpreis);
                ovalue.Add(e_gpreis);

                // Umsatzsteuer
                lstrSpalte.Add("UST");
                lobjWert.Add(deUmsatzsteuersatzD);
                ovalue.Add(deUmsatzsteuersatzD);

                // Vondatum speichern
                if (e_vondate != null)
                {
                    lstrSpalte.Add("VONDATUM");
                    lobjWert.Add(e_vondate.Value.ToShortDateString());
                    ovalue.Add(e_vondate == null ? string.Empty : e_vondate.Value.ToShortDateString());
                }

                // Bisdatum speichern
                if (e_bisdate != null)
                {
                    lstrSpalte.Add("BISDATUM");
                    lobjWert.Add(e_bisdate.Value.ToShortDateString());
                    ovalue.Add(e_bisdate == null ? string.Empty : e_bisdate.Value.ToShortDateString());
                }


                // With Comand.bo_SchreibeZuDB false, this and the optional columns below are added
                // even when their value is empty.
                if (!e_pf.Equals(string.Empty) || (Comand.bo_SchreibeZuDB == false))
                {
                    Int64 lid_EPOS_PF;

                    List<String> lstrPfSpalte = new List<string> { "CH_PRODFAM_IDS", "CH_RFN" };
                    List<Object> lobjPfWert = new List<object> { e_pf, m_rfn };
                    List<object> pfValue = new List<object> { e_pf == null ? "" : e_pf, m_rfn == null ? "" : m_rfn };

                    // Looks up or creates the product family row keyed by code and source label;
                    // only an id of 0 or more is written as CH_PRODFAM_ID when writing to the
                    // database.
                    lid_EPOS_PF = Comand.UpdateDataGetId("EPOS_CTPF", lstrPfSpalte, pfValue, lobjPfWert,
                                                        "ID_EPOS_CTPF", new string[] { "CH_PRODFAM_IDS", "CH_RFN" });

                    if (lid_EPOS_PF >= 0 || (Comand.bo_SchreibeZuDB == false))
                    {

                        lstrSpalte.Add("CH_PRODFAM_ID");
                        lobjWert.Add(lid_EPOS_PF);
                        ovalue.Add(lid_EPOS_PF);
                    }
                }
                // Builds the charge group lookup: a numeric group is keyed by its code and source
                // label; a text group longer than 8 characters stores its first 8 characters as
                // code and the full text as name, and a shorter one is used as code.
                if (ie_ggruppe != null || se_ggruppe != null)
                {
                    Int64 lid_EPOS_GG;

                    List<String> strSpalte = new List<string>();
                    List<Object> objWert = new List<object>();
                    List<object> value = new List<object>();
                    List<String> strSchluessel = new List<string>();


                    if (ie_ggruppe != null)
                    {
                        strSpalte.Add("CH_GEBGRUPPE_IDS");
                        // "{00}" is format item 0, so the group is written without padding: 5
                        // becomes "5", not "05".
                        objWert.Add(string.Format("{00}", ie_ggruppe));
                        value.Add(ie_ggruppe == null ? 0 : ie_ggruppe);
                        strSchluessel.Add("CH_GEBGRUPPE_IDS");
                    }
                    else if (se_ggruppe != null)
                    {
                        // A longer text group is keyed by the source label alone, and a text of
                        // exactly 8 characters adds no code column.
                        if (se_ggruppe.Length > 8)
                        {
                            strSpalte.Add("CH_GEBGRUPPE_IDS");
                            objWert.Add(se_ggruppe.Substring(0, 8));
                            value.Add(se_ggruppe.Substring(0, 8) == null ? string.Empty : se_ggruppe.Substring(0, 8));
                            strSpalte.Add("VC_NAME");
                            objWert.Add(se_ggruppe);
                            value.Add(se_ggruppe == null ? string.Empty : se_ggruppe);
                        }
                        else if (se_ggruppe.Length < 8)
                        {
                            strSpalte.Add("CH_GEBGRUPPE_IDS");
                            objWert.Add(se_ggruppe);
                            value.Add(se_ggruppe == null ? string.Empty : se_ggruppe);
                            strSchluessel.Add("CH_GEBGRUPPE_IDS");
                        }
                    }

                    strSpalte.Add("CH_RFN");
                    objWert.Add(m_rfn);
                    value.Add(m_rfn == null ? string.Empty : m_rfn);
                    strSchluessel.Add("CH_RFN");

                    // A negative id is not written, and the position is then saved without
                    // CH_GEBGRUPPE_ID.
                    lid_EPOS_GG = Comand.UpdateDataGetId("EPOS_CTGGRUPPE", strSpalte, value, objWert,
                                                           "ID_EPOS_GEBGRUPPE", strSchluessel.ToArray());

                    if (lid_EPOS_GG >= 0)
                    {
                        lstrSpalte.Add("CH_GEBGRUPPE_ID");
                        lobjWert.Add(lid_EPOS_GG);
                        ovalue.Add(lid_EPOS_GG);
                    }
                }


                // The invoice date is written as EXDATE on every position of the invoice.
                if ((m_datum != null) || (Comand.bo_SchreibeZuDB == false))
                {
                    lstrSpalte.Add("EXDATE");
                    lobjWert.Add(m_datum.Value.ToShortDateString());
                    ovalue.Add(m_datum == null ? string.Empty : m_datum.Value.ToShortDateString());
                }

                if (!m_waehrung.Equals(string.Empty) || (Comand.bo_SchreibeZuDB == false))
                {
                    lstrSpalte.Add("WAEHRUNG");
                    lobjWert.Add(m_waehrung);
                    ovalue.Add(m_waehrung == null ? string.Empty : m_waehrung);
                }

                if (!e_meinheit.Equals(string.Empty) || (Comand.bo_SchreibeZuDB == false))
                {
                    lstrSpalte.Add("MEINHEIT");
                    lobjWert.Add(e_meinheit);
                    ovalue.Add(e_meinheit == null ? string.Empty : e_meinheit);
                }



                // The position's own phone number wins; m_hauptrfn is used only when e_rufnummer
                // is empty.
                if (!e_rufnummer.Equals(string.Empty) || !m_hauptrfn.Equals(string.Empty) || (Comand.bo_SchreibeZuDB == false))
                {
                    lstrSpalte.Add("RUFNUMMER");
                    if (!e_rufnummer.Equals(string.Empty))
                    {
                        lobjWert.Add(e_rufnummer);
                        ovalue.Add(e_rufnummer == null ? string.Empty : e_rufnummer);
                    }
                    else
                    {
                        lobjWert.Add(m_hauptrfn);
                        ovalue.Add(m_hauptrfn == null ? string.Empty : m_hauptrfn);
                    }
                }

                if (!e_referenz.Equals(string.Empty) || (Comand.bo_SchreibeZuDB == false))
                {
                    lstrSpalte.Add("REFERENZ");
                    lobjWert.Add(e_referenz);
                    ovalue.Add(e_referenz == null ? string.Empty : e_referenz);
                }

                // The new EPOS id is added to lon_ID_EPOS, and the text rows below take the last
                // element of that list.
                lon_ID_EPOS.Add(Comand.InsertDataGetNewId("EPOS", lstrSpalte, ovalue, lobjWert, "ID_EPOS", (string[])null));


                if (ls_ZusatzText.Count > 0)
                {
                    List<String> lstrSpalte2 = new List<string>();
                    List<Object> lobjWert2 = new List<object>();
                    List<object> value2 = new List<object>();
                    List<String> lNotIs = new List<string>();

                    Int64 in_pos = 0;
                    foreach (String sText in ls_ZusatzText)
                    {
                        // Empty texts are skipped before the counter moves, so texts "A", "", "B"
                        // get positions 0 and 1.
                        if (sText.Equals(String.Empty)) { continue; }
                        lstrSpalte2.Add("EPOS_ID");
                        lobjWert2.Add(lon_ID_EPOS[(lon_ID_EPOS.Count - 1)]);
                        value2.Add(lon_ID_EPOS[(lon_ID_EPOS.Count - 1)]);

                        lstrSpalte2.Add("VC_TEXT");
                        lobjWert2.Add(sText);
                        value2.Add(sText == null ? string.Empty : sText);

                        lstrSpalte2.Add("IN_POSITION");
                        lobjWert2.Add(in_pos);
                        value2.Add(in_pos);

                        Comand.InsertData("EPOS_TEXT", lstrSpalte2, value2, lobjWert2, lNotIs);



                        in_pos++;
                        // The lists are cleared after each insert, so each EPOS_TEXT row has
                        // exactly its three columns.
                        lstrSpalte2.Clear();
                        lobjWert2.Clear();
                        value2.Clear();
                        lNotIs.Clear();
                    }
                }

                bEpSpeichern = false;
            }

            // This reset runs after both branches, so a counted-only position also leaves no
            // values for the next line.
            e_vondate = null;
            e_bisdate = null;
            e_fg_nr = String.Empty;
            e_verbindung = 0;
            e_menge = 0;
            e_text = String.Empty;
            e_epreis = 0;
            e_pf = String.Empty;
            ls_ZusatzText.Clear();
            e_meinheit = string.Empty;
            e_referenz = string.Empty;
        }

        /// <summary>
        /// Uses this class's Comand for the base lookup of the file id.
        /// </summary>
        protected override long? get_ID_EDI_DATEI(string str_Datei)
        {
            return get_ID_EDI_DATEI(str_Datei, Comand);
        }
        /// <summary>
        /// Adds an EVN_VIEW_INFO row for the given year and month if none exists yet.
        /// </summary>
        void SetzeINFOTabellen(String str_Jahr, String str_Monat)
        {
            // A one-digit month is padded, e.g. "7" becomes "07", to match two-character month
            // values.
            if (str_Monat.Length == 1)
            {
                str_Monat = "0" + str_Monat;
            }

            // The method does nothing when the year is empty or not all digits, or when the month
            // has a non-digit, so only digits reach the SQL text built below; the year is compared
            // unquoted and the month as a quoted string.
            if (String.IsNullOrEmpty(str_Jahr) || !str_Jahr.All(Char.IsDigit) || !str_Monat.All(Char.IsDigit))
                return;

            //Info Tabelle einpflegen wenn nicht vorhanden
            if (Comand.LoadDataTable("Select ID_EVN_VIEW_INFO FROM EVN_VIEW_INFO WHERE CH_RECHJAHR =" + str_Jahr + " AND CH_RECHMONAT = '" + str_Monat + "'").Rows.Count == 0)
                Comand.UpdateDataTable("INSERT INTO EVN_VIEW_INFO (CH_RECHJAHR, CH_RECHMONAT) VALUES(" + str_Jahr + ", '" + str_Monat + "')");
        }

		/// <summary>
		/// Returns up to length characters from startIndex, or the rest of the string when fewer
		/// remain, e.g. ("ABCDEF", 2, 3) gives "CDE" and ("ABCDEF", 4, 3) gives "EF"; a startIndex
		/// beyond the string's length throws.
		/// </summary>
		public string VariablerSubString(string str_Zeichenkette, int startIndex, int length)
		{
			if (str_Zeichenkette.Substring(startIndex).Length > length)
				return str_Zeichenkette.Substring(startIndex, length);
			else
				return str_Zeichenkette.Substring(startIndex);
		}
	}
}
