/*
 * Turns a '#'-separated invoice export into rows of the RECH_JJJJ_*, EPOS and EPOS_TEXT tables
 * through one shared cmd_BASIS command object. EDIZeile receives each split line and sends it on
 * by its first field. B_ER lines register a header record of type "R" and write its net, tax and
 * gross totals. D_UST lines set the tax rate. D_ER lines register a record of type "B", store one
 * item, and refresh that record's running sums and its RECH_JJJJ_DATEN row. Header fields such as
 * m_bkto, m_datum, m_renu and m_waehrung persist in fields for the D_ER lines that follow, so a
 * D_ER line before any B_ER line reaches get_ID_Rech without a date and throws. When the command
 * is not in direct-write mode, rows gather in its DataSet and SpeichernDataSet bulk-copies them
 * table by table.
 */
namespace Brivevik.TELIS.Konverter
{
    
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Brivevik.TELIS.GL;
    using Brivevik.TELIS.Dialogs;
    using Brivevik.TELIS.DB;
    using Brivevik.TELIS.DB.DP.pFB;
    using TEL_Konverter.DB;
    using System.IO;
    using System.Globalization;
    using System.Windows.Forms;
    using System.Data.SqlClient;
    using System.Linq;
    
    
    /// <summary>
    /// Converter for a #-separated invoice export. Lines starting with B_ER write an
    /// invoice header, D_UST sets the tax rate and D_ER writes one item plus running per-document
    /// sums. The fields below carry state from one line to the next, so the order of lines in the
    /// file matters.
    /// </summary>
    public class EE_RTXT_CSV_Konverter : Konverter
    {
        
        /// <summary>
        /// Shared command object for every read and write below. It is created in Initaliesiere or
        /// doWork, and ds_Ziel exposes its DataSet.
        /// </summary>
        private Brivevik.TELIS.DB.DP.pFB.cmd_BASIS Comand;
        
        /// <summary>
        /// Record ID from RECH_JJJJ_KENNUNG, as last returned by get_ID_Rech. Header and item lines
        /// both overwrite it, and EPOS_SPEICHERN calls get_ID_Rech("B") itself when it is still 0.
        /// </summary>
        private long lon_ID_Rech;
        
        /// <summary>
        /// ID of the RFN row stored by get_ID_Rech. It is written into RECH_JJJJ_KENNUNG as RFN_ID.
        /// </summary>
        private long lon_ID_RFN;
        
        /// <summary>
        /// STAM_BKTO ID for the current m_bkto. It is null when m_bkto is empty, and then BKTO_ID
        /// is written as DBNull.
        /// </summary>
        private long? lon_ID_BKTO;
        
        /// <summary>
        /// Year of the header date as digits. Together with sm_RechMonat it goes to
        /// RECH_JJJJ_KENNUNG and SetzeINFOTabellen.
        /// </summary>
        protected string sm_RechJahr;
        
        /// <summary>
        /// Month of the header date, zero-padded by the "00" format, so month 7 becomes "07".
        /// </summary>
        protected string sm_RechMonat;
        
        protected string e_Startdatum;
        
        protected string e_Startzeit;
        
        protected string e_zielrufnummer;
        
        protected decimal e_Dauer;
        
        protected long e_Menge;
        
        protected string m_waehrung;
        
        protected string m_carrier;
        
        protected string e_Zielort;
        
        protected string e_zielnetz;
        
        protected string e_Materialnummer;
        
        protected string e_Materialtext;
        
        protected string sAdresse;
        
        protected string sAdresse2;
        
        protected string Kundennummer;
        
        /// <summary>
        /// Tax rate in percent. D_UST sets it, but every D_ER line overwrites it from field 24
        /// before any tax is computed, so a D_UST value counts only until the next item line.
        /// </summary>
        protected decimal deUmsatzsteuersatzD;
        
        /// <summary>
        /// Charge group number picked by LeseEinRECH_TD from field 14. The sum branches read it,
        /// and EPOS_SPEICHERN uses it for the group lookup row.
        /// </summary>
        protected int? ie_ggruppe = null;
        
        /// <summary>
        /// Name of the last matched charge group. The fallback branch of LeseEinRECH_TD does not
        /// touch it, so an unknown name leaves the previous value in place.
        /// </summary>
        protected string se_ggruppe;
        
        protected string sM_Datum;
        
        protected string sM_VonDate;
        
        protected string sM_BisDate;
        
        protected string sM_ZahlungsArt;
        
        protected string sM_Faellig;
        
        /// <summary>
        /// Short provider code copied into m_rfn at the start of every header and item line.
        /// </summary>
        protected string h_rfn;
        
        /// <summary>
        /// The command object's DataSet. In DataSet mode DS_SPEICHERN bulk-copies each of its named
        /// tables.
        /// </summary>
        public DataSet ds_Ziel
        {
            get
            {
                return Comand.ds;
            }
        }
        
        /// <summary>
        /// Passed on to cmd_BASIS, GL_Connection and the base class to choose the database flavour.
        /// It is set before any command object is built.
        /// </summary>
        public bool bo_Nutze_MS_DB { get; set; }
        
        public string str_Konverterversion = "8.1.6.7";

        public DateTime TS_Konverterstand = new DateTime(2025, 9, 10, 14, 0, 0);

        public string str_EdifactVersion = "Dokument-Version: Beschreibung digitale Rechnung (encoBill+_eInvoices.pdf v.1.1.3)";

        /// <summary>
        /// IDs of all EPOS rows inserted so far, in order. The last entry is the item that the
        /// EPOS_TEXT rows written straight after it belong to.
        /// </summary>
        private List<long> lon_ID_EPOS = new List<long>();     
        
        #region Variablen für den Summenblock
        /// <summary>
        /// Invoice number from field 11 of the B_ER line. get_ID_Rech writes it as RENU.
        /// </summary>
        protected string m_renu = string.Empty;
        protected string m_fkto = string.Empty;
        /*Keine Kundennummer im aktuellenm Dokumenttyp bekannt */
        protected string m_kundennr = string.Empty;
        /// <summary>
        /// Account value from field 3 of the B_ER line. It becomes FKTO for "R" records, the
        /// STAM_BKTO name and the KUNDENNR of each item.
        /// </summary>
        protected string m_bkto = string.Empty;
        protected bool bSpeichern
            = false;
        protected bool bEpSpeichern
            = false;
        protected string m_rfn = string.Empty;
        protected string m_rfn_name = string.Empty;
        /// <summary>
        /// M_Rech_* are running totals over every item line this instance processes. Nothing in
        /// this class resets them.
        /// </summary>
        protected decimal M_Rech_MPAY = 0.00M;
        protected decimal M_Rech_ALIB = 0.00M;
        protected decimal m_last = 0.00M;
        protected decimal M_Rech_FIX = 0.00M;
        protected decimal M_Rech_VAR = 0.00M;
        protected decimal M_Rech_EIN = 0.00M;
        protected decimal M_Rech_FREMD = 0.00M;
        protected decimal M_Rech_RABATT = 0.00M;
        protected decimal M_Rech_GUTSCHRIFT = 0.00M;
        protected decimal M_Rech_NETTO = 0.00M;
        protected decimal M_Rech_USTPFL = 0.00M;
        protected decimal M_Rech_USTFIX = 0.00M;
        protected decimal M_Rech_USTVAR = 0.00M;
        protected decimal M_Rech_USTEIN = 0.00M;
        protected decimal M_Rech_USTFREMD = 0.00M;
        protected decimal M_Rech_USTRABATT = 0.00M;
        protected decimal M_Rech_USTGUTSCHR = 0.00M;
        protected decimal M_Rech_UST = 0.00M;
        protected decimal M_Rech_BRUTTO = 0.00M;
        protected decimal M_Rech_UEBERTRAG = 0.00M;
        protected decimal M_Rech_GESAMT = 0.00M;
        /// <summary>
        /// M_B_* hold values of the most recent item only. The local *_H copies in LeseEinRECH_TD
        /// are what gets written.
        /// </summary>
        protected decimal M_B_ALIB = 0.00M;
        protected decimal M_B_MPAY = 0.00M;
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
        /// M_BS_* are per-record sums. They restart at zero when RECH_JJJJ_GEBUEHREN has no row yet
        /// for the current record ID, and they grow with each further item of the same ID.
        /// </summary>
        protected decimal M_BS_ALIB = 0.00M;
        protected decimal M_BS_MPAY = 0.00M;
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
        protected decimal M_BS_GESAMT_NETTO = 0.00M;
        /// <summary>
        /// Header date, built from field 5 of B_ER. get_ID_Rech throws while it is null, and
        /// EPOS_SPEICHERN writes it as EXDATE.
        /// </summary>
        protected DateTime? m_datum = null;
        protected string m_zahlart = string.Empty;
        /// <summary>
        /// m_vondate and m_bisdate take the dates of the latest item line and go into
        /// RECH_JJJJ_DATEN.
        /// </summary>
        protected DateTime? m_vondate = null;
        protected DateTime? m_bisdate = null;
        #endregion
        #region Variablen für die Einzelposition
        /// <summary>
        /// Item fields. EPOS_SPEICHERN reads them and clears most of them at its end, so each D_ER
        /// line starts from empty values except e_gpreis, e_rufnummer and the fields LeseEinRECH_TD
        /// assigns again.
        /// </summary>
        protected Boolean be_erstre = false;
        protected Boolean be_schlussre = false;
        protected Boolean be_aenderung = false;
        protected string e_fg_nr = string.Empty;
        protected long e_verbindung = 0;
        protected long e_menge = 0;
        protected string e_text = string.Empty;
        protected decimal e_epreis = 0.00M;
        protected decimal e_gpreis = 0.00M;
        protected string e_pf = string.Empty;
        /// <summary>
        /// Extra texts of the current item. EPOS_SPEICHERN writes each non-empty entry as one
        /// EPOS_TEXT row and then clears the list.
        /// </summary>
        protected List<string> ls_ZusatzText = new List<string>();
        protected string e_meinheit = string.Empty;
        protected string e_rufnummer = string.Empty;
        protected string e_rufnummer2 = string.Empty;
        protected string e_rufnummertext = string.Empty;
        protected DateTime? e_vondate = null;
        protected DateTime? e_bisdate = null;
        protected string e_referenz = string.Empty;
        protected string r_einh = string.Empty;
        protected string r_von = string.Empty;
        protected string r_bis = string.Empty;
        protected string r_proz = "0";
        #endregion
        #region Variablen für den Rabattblock
        /// <summary>
        /// Fallback number for the RUFNUMMER column when e_rufnummer is empty. It is also written
        /// to RECH_JJJJ_DATEN when set.
        /// </summary>
        protected string m_hauptrfn = string.Empty;
        #endregion
        #region Variablen für den Steuerblock
        protected DateTime? m_faellig = null;
        protected string sM_renu = string.Empty;
        #endregion

        /// <summary>
        /// Index of the last "EUR" field in a B_ER line. The amounts are read at the three
        /// positions after it.
        /// </summary>
        private int iPosEUR = 0;

        /// <summary>
        /// Picks how doWork reports completion: a MessageBox when true, the console otherwise.
        /// </summary>
        private bool _bSichtbar = false;

        /// <summary>
        /// Cleared once the first B_ER line has been handled.
        /// </summary>
        private bool _bo_ErsterSatz = true;

        /// <summary>
        /// Does no setup. Comand stays null until Initaliesiere or doWork builds it.
        /// </summary>
        public EE_RTXT_CSV_Konverter()
        {
        }
        #region Scriptaufruf
        /// <summary>
        /// Runs a whole conversion at once. It sets the "K" suffix, calls VerarbeiteCSVDaten and
        /// then opens a connection from GL_Connection and processes _sDatei. The paths are used as
        /// they are, without the trailing-backslash step in Initaliesiere.
        /// </summary>
        public EE_RTXT_CSV_Konverter(string _sDatei, bool bo_Nutze_MS_DB)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            base.str_DateiEndungKonvertiert = "K";
            this.VerarbeiteCSVDaten("EinsEnergie", false);
            doWork(_sDatei, new GL_Connection(bo_Nutze_MS_DB).Connection);
        }
        #region Konstruktoren

        /// <summary>
        /// Prepares a converter for the module code "EE" with a new KonvertierungsWeg. It only
        /// initialises paths and the connection, and processes no file.
        /// </summary>
        public EE_RTXT_CSV_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, System.Data.Common.DbConnection Con, bool bo_Nutze_MS_DB)
            : base(Con, "EE", bo_Nutze_MS_DB, new KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);
        }
        /// <summary>
        /// Same as the previous constructor, but the caller supplies the KonvertierungsWeg given to
        /// the base class.
        /// </summary>
        public EE_RTXT_CSV_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, System.Data.Common.DbConnection Con, bool bo_Nutze_MS_DB, KonvertierungsWeg konvertierungsWeg)
            : base(Con, "EE", bo_Nutze_MS_DB, konvertierungsWeg)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);
        }
        /// <summary>
        /// Processes _sDatei right away. The EDIS and LOGS paths are stored without the
        /// trailing-backslash step, and bSichtbar decides whether completion is shown in a
        /// MessageBox.
        /// </summary>
        public EE_RTXT_CSV_Konverter(string _sDatei, string strPfad_EDIS, string strPfad_LOGS, System.Data.Common.DbConnection Con, bool bSichtbar, bool bo_Nutze_MS_DB)
            : base(Con, "EE", bo_Nutze_MS_DB, new KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;
            _bSichtbar = bSichtbar;
            doWork(_sDatei, Con);
        }
        #endregion

        /// <summary>
        /// Each path gets a trailing backslash if it lacks one, so "C:\in" becomes "C:\in\" and
        /// file names can be appended directly. It then builds and opens the command object and
        /// creates oDB_LOG on it.
        /// </summary>
        protected void Initaliesiere(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, System.Data.Common.DbConnection Con)
        {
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
            // "K" is the suffix for converted files and "*.REE" the pattern for files still
            // waiting. Both go to the base class.
            base.str_DateiEndungKonvertiert = "K";
            base.str_DateiEndungVorKonvertieren = "*.REE";
            try
            {
                // A connection error is written to the console and not rethrown, so construction
                // carries on and oDB_LOG is still created with whatever Comand holds.
                Comand = new cmd_BASIS(Con, bo_Nutze_MS_DB);
                Comand.Connection.Open();
                if ((Comand.Connection.State != System.Data.ConnectionState.Open))
                {
                    throw new Exception("Kein Verbindung zur Datenbank.[EE_RTXT_Konverter]");
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
            oDB_LOG = new DB_LOG_BASIS(Comand, bo_Nutze_MS_DB);
        }

        /// <summary>
        /// Order matters here: open the connection, Start the file, parse it with doCSVDatei, mark
        /// success, then close. If opening fails the method returns before Start, so no file is
        /// touched.
        /// </summary>
        private void doWork(string _sDatei, System.Data.Common.DbConnection Con)
        {
            oLogDatei.Log(string.Empty);
            oLogDatei.Log("Start CSV Aufbereitung für EinsEnergie für die Datei: " + _sDatei);
            try
            {
                System.Console.WriteLine("doWork" + bo_Nutze_MS_DB.ToString());
                Comand = new cmd_BASIS(Con,bo_Nutze_MS_DB);
                Comand.Connection.Open();
                if ((Comand.Connection.State != System.Data.ConnectionState.Open))
                {
                    throw new Exception("Kein Verbindung zur Datenbank.");
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
                return;
            }
            // Start runs before doCSVDatei, which parses the file.
            Start(_sDatei);
            doCSVDatei();
            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für EinsEnergie ");
            KonvertierenErfolgreichFertig();
            // The connection is closed only after KonvertierenErfolgreichFertig, because that step
            // may still use it.
            Comand.Connection.Close();
            if (_bSichtbar)
            {
                MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für EinsEnergie am " + DateTime.Now.ToString() + " Uhr ");
            }
            else
            {
                System.Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für EinsEnergie am " + DateTime.Now.ToString() + " Uhr ");
            }
        }
        #endregion

        #region Überschriebene Methoden
        protected override void initKonverter()
        {
        }

        /// <summary>
        /// Passes the line break, the literal "/n" and '#' as the field delimiter to the base
        /// overload that splits the file into lines and fields.
        /// </summary>
        public override void doCSVDatei()
        {
            cST = "\n";
            cRI = "/n";
            cDES = "#";
            doCSVDatei(cST, cRI, cDES);
        }

        /// <summary>
        /// Opens a modal settings dialog with the current paths, module and config, and returns the
        /// dialog's result to the caller.
        /// </summary>
        public override DialogResult KonfiguriereKonverter(string _strTitel)
        {
            Konverter_EE_RTXT_CSV_Dialog dlg = new Konverter_EE_RTXT_CSV_Dialog(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, str_Modul, GL_Config);
            dlg.setTitelText(_strTitel);
            dlg.Refresh();
            return dlg.ShowDialog();
        }

        /// <summary>
        /// Hands the shared command object to the base implementation so it works on the same
        /// connection.
        /// </summary>
        protected override void DeleteCurrentFileFromTheFileList()
        {
            DeleteCurrentFileFromTheFileList(Comand);
        }

        /// <summary>
        /// Sends each split line on by the prefix of its first field. Because StartsWith is used,
        /// any first field beginning with "D_ER" counts as an item line. Empty lists and other
        /// prefixes are ignored.
        /// </summary>
        public override void EDIZeile(List<string> sEdiZeile, long lonEdiZeile)
        {
            if ((sEdiZeile.Count > 0)
                        && sEdiZeile[0].StartsWith("B_ER"))
            {
                // Header values must be set before the D_ER lines that follow, since they read
                // m_bkto, m_datum, m_renu and m_waehrung.
                this.LeseEinRECH_Header(sEdiZeile);
                _bo_ErsterSatz = false;
            }
            else if ((sEdiZeile.Count > 0)
                        && sEdiZeile[0].StartsWith("D_UST"))
            {
                this.LeseEinRech_UST(sEdiZeile);
            }
            else if ((sEdiZeile.Count > 0)
                        && sEdiZeile[0].StartsWith("D_ER"))
            {
                this.LeseEinRECH_TD(sEdiZeile);
            }
        }

        #region RECH_HEADER

        /// <summary>
        /// Field 5 holds month and year as "MM.YYYY". The "01." prefix makes it a full date, so
        /// StoDT returns the first day of that month. For month 7 the record month becomes "07".
        /// </summary>
        private void LeseEinRECH_Header(List<string> sEdiZeile)
        {
            m_bkto = sEdiZeile[3];
            var datum = StoDT("01." + sEdiZeile[5]);
            sm_RechJahr = datum.Year.ToString();
            sm_RechMonat = datum.Month.ToString("00");
            m_datum = datum;
            m_renu = sEdiZeile[11];

            iPosEUR = 0;
            // LastIndexOf gives -1 when no field is exactly "EUR", and indexing with -1 then
            // throws ArgumentOutOfRangeException. When a match is found, m_waehrung is that field.
            iPosEUR = sEdiZeile.LastIndexOf("EUR");
            m_waehrung = sEdiZeile[iPosEUR];
            // Runs after m_bkto, m_datum and m_renu are set, because get_ID_Rech inside reads
            // them.
            Schreibe_RECH(sEdiZeile);
        }

        /// <summary>
        /// Registers an "R" record for the header, using m_bkto as FKTO. It then reads the three
        /// amounts after the last "EUR" and inserts or updates that record's RECH_JJJJ_GEBUEHREN
        /// row.
        /// </summary>
        private void Schreibe_RECH(List<string> sEdiZeile)
        {
           
            h_rfn = "EE";
            m_rfn = h_rfn;
            // Shorter names are kept whole. Longer names are cut to 35.
            m_rfn_name = VariablerSubString(sEdiZeile[16], 0, 35);
            // get_ID_Rech also stores the RFN row and the account row before it returns the record
            // ID.
            lon_ID_Rech = get_ID_Rech("R");

            decimal M_B_NETTO_H = 0, M_B_UST_H = 0, M_B_BRUTTO_H = 0, M_B_GESAMT_NETTO_H = 0;

            iPosEUR = 0;
            iPosEUR = sEdiZeile.LastIndexOf("EUR");
            // Amounts use InvariantCulture, so '.' is the decimal point. For
            // "...#EUR#100.00#19.00#119.00", NETTO and USTPFL are 100.00, UST is 19.00, and BRUTTO
            // and GESAMT are 119.00. A missing field after "EUR" throws.
            M_B_GESAMT_NETTO_H = Convert.ToDecimal(sEdiZeile[iPosEUR + 1], CultureInfo.InvariantCulture);
            M_B_NETTO_H = Convert.ToDecimal(sEdiZeile[iPosEUR + 1], CultureInfo.InvariantCulture);
            M_B_UST_H = Convert.ToDecimal(sEdiZeile[iPosEUR + 2], CultureInfo.InvariantCulture);
            M_B_BRUTTO_H = Convert.ToDecimal(sEdiZeile[iPosEUR + 3], CultureInfo.InvariantCulture);

            // sbez, svalue and svalueDefault are parallel: entry i of each describes one column.
            // sColums lists only RECH_ID.
            List<string> sbez = new List<string>();
            List<object> svalue = new List<object>();
            List<object> svalueDefault = new List<object>();
            List<string> sColums = new List<string>();

            sbez.Add("RECH_ID");
            svalue.Add(lon_ID_Rech);
            svalueDefault.Add(lon_ID_Rech);
            sColums.Add("RECH_ID");

            sbez.Add("NETTO");
            svalue.Add((M_B_GESAMT_NETTO_H));
            svalueDefault.Add(M_B_GESAMT_NETTO_H);
            sbez.Add("USTPFL");
            svalue.Add((M_B_NETTO_H));
            svalueDefault.Add(M_B_NETTO_H);
            sbez.Add("UST");
            svalue.Add((M_B_UST_H));
            svalueDefault.Add(M_B_UST_H);
            sbez.Add("BRUTTO");
            svalue.Add((M_B_BRUTTO_H));
            svalueDefault.Add(M_B_BRUTTO_H);
            sbez.Add("GESAMT");
            svalue.Add((M_B_BRUTTO_H));
            svalueDefault.Add(M_B_BRUTTO_H);

            sbez.Add("WAEHRUNG");
            svalue.Add(m_waehrung);
            svalueDefault.Add(m_waehrung != null ? m_waehrung : "");

            // A negative result means no row exists yet for this RECH_ID. Then a new row is
            // inserted; otherwise the found row is updated through UpdateDataAdd.
            long lon_Id_RDV = Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", sbez[0].ToString(), (long)svalue[0], "ID_RECH_JJJJ_GEB");
            if (lon_Id_RDV < 0)
            {
                Comand.InsertData("RECH_JJJJ_GEBUEHREN", sbez, svalue, svalue, sColums);
            }
            else
            {
                Comand.UpdateDataAdd("RECH_JJJJ_GEBUEHREN", lon_Id_RDV, sbez.ToArray(), svalueDefault.ToArray(), svalue.ToArray(), "ID_RECH_JJJJ_GEB");
            }

        }
        #endregion

        #region RECH_UST
        /// <summary>
        /// Field 2 becomes the tax rate through the base StringToDecimal. The next D_ER line
        /// replaces it from its own field 24.
        /// </summary>
        private void LeseEinRech_UST(List<string> sEdiZeile)
        {
            deUmsatzsteuersatzD = StringToDecimal(sEdiZeile[2]);
        }
        #endregion

        #region RECH_TD

        /// <summary>
        /// Fields used: 1 account (FKTO), 3 text, 4 article number, 14 charge group, 15 and 16
        /// period dates, 17 quantity, 22 unit price, 23 total price, 24 tax rate. Any missing index
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private void LeseEinRECH_TD(List<string> sEdiZeile)
        {
            h_rfn = "EE";
            m_rfn = h_rfn;
            m_fkto = sEdiZeile[1];
            m_rfn_name = "ELFE EinsEnergie";
            // Registers or finds the "B" record for this item. It uses m_fkto as FKTO, and the
            // header's date, number and account are still in their fields.
            lon_ID_Rech = get_ID_Rech("B");

            // long.Parse throws FormatException for empty or decimal quantities such as "1.5".
            e_menge = long.Parse(sEdiZeile[17]);
            // cDN is set to "." before the two price conversions below, which run through the base
            // StringToDecimal.
            cDN = ".";
            e_epreis = (StringToDecimal(sEdiZeile[22]));
            e_gpreis = (StringToDecimal(sEdiZeile[23]));
            e_fg_nr = sEdiZeile[4];
            //Zuweisung der Gebührengruppen

            if (sEdiZeile[14].ToString().Equals("UmAccess"))
            {
                // Mapping: UmAccess gives 1, UmUsage 2, UmActivation and UmDeActivation 3,
                // UmDiscount 5, UmFee 6. Each decides which sum branch below gets e_gpreis.
                ie_ggruppe = 1;
                se_ggruppe = sEdiZeile[14].ToString();
            }
            else if (sEdiZeile[14].ToString().Equals("UmUsage"))
            {
                ie_ggruppe = 2;
                se_ggruppe = sEdiZeile[14].ToString();
            }
            else if (sEdiZeile[14].ToString().Equals("UmActivation") || sEdiZeile[14].ToString().Equals("UmDeActivation"))
            {
                ie_ggruppe = 3;
                se_ggruppe = sEdiZeile[14].ToString();
            }
            else if (sEdiZeile[14].ToString().Equals("UmDiscount"))
            {
                ie_ggruppe = 5;
                se_ggruppe = sEdiZeile[14].ToString();
            }
            else if (sEdiZeile[14].ToString().Equals("UmFee"))
            {
                ie_ggruppe = 6;
                se_ggruppe = sEdiZeile[14].ToString();
            }
            else
            {
                // Unknown names fall back to group 3 without updating se_ggruppe.
                ie_ggruppe = 3;
            }
            // Der Bezeichnungstext liegt im EDI-File auf der 3. Iteration
            if (sEdiZeile[3] != null && !sEdiZeile[3].Equals("")
                    && sEdiZeile[3].Length < 35)
            {
                // Only texts shorter than 35 characters are taken. A longer text leaves e_text
                // empty, because EPOS_SPEICHERN cleared it after the previous item, so the TEXT
                // column is left out.
                e_text = sEdiZeile[3];
            }
            // Only the first 10 characters go to StoDT, which reads them as dd.MM.yyyy. A field
            // shorter than 10 characters makes Substring throw.
            e_vondate = StoDT(sEdiZeile[15].Substring(0, 10));
            m_vondate = e_vondate;
            e_bisdate = StoDT(sEdiZeile[16].Substring(0, 10));
            m_bisdate = e_bisdate;

            // This line's own rate replaces any D_UST value before both EPOS_SPEICHERN and the tax
            // lines below use it.
            deUmsatzsteuersatzD = StringToDecimal(sEdiZeile[24]);

            m_carrier = "Eins Energie";
            // The item is stored before the sums. EPOS_SPEICHERN clears most item fields but keeps
            // e_gpreis, the rate and the group, which are what the lines below read.
            EPOS_SPEICHERN();

            decimal M_B_MPAY_H = 0, M_B_ALIB_H = 0, M_B_FIX_H = 0, M_B_VAR_H = 0, M_B_EIN_H = 0, M_B_FREMD_H = 0, M_B_RABATT_H = 0, M_B_GUTSCHRIFT_H = 0, M_B_NETTO_H = 0, M_B_USTPFL_H = 0, M_B_USTFIX_H = 0, M_B_USTVAR_H = 0, M_B_USTEIN_H = 0, M_B_USTFREMD_H = 0, M_B_USTRABATT_H = 0, M_B_USTGUTSCHR_H = 0, M_B_UST_H = 0, M_B_BRUTTO_H = 0, M_B_UEBERTRAG_H = 0, M_B_GESAMT_H = 0;

            M_B_MPAY_H = M_Rech_MPAY;

            // Each group adds e_gpreis to its M_Rech_ total, and tax only when the rate is not
            // zero. With e_gpreis 10.00 and rate 19, group 1 adds 10.00 to M_Rech_FIX and 1.90 to
            // M_Rech_USTFIX. The *_H copies are rounded to the decimal places read from GL_Config.
            if (ie_ggruppe.Equals(1))
            {
                M_Rech_FIX = M_Rech_FIX + e_gpreis;
                M_B_FIX = e_gpreis;
                M_B_FIX_H = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                if (deUmsatzsteuersatzD != (decimal)0)
                {
                    M_Rech_USTFIX = M_Rech_USTFIX + e_gpreis * deUmsatzsteuersatzD / 100;
                    M_B_USTFIX = e_gpreis * deUmsatzsteuersatzD / 100;
                    M_B_USTFIX_H = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                }
            }
            if (ie_ggruppe.Equals(2))
            {
                M_Rech_VAR = M_Rech_VAR + e_gpreis;
                M_B_VAR = e_gpreis;
                M_B_VAR_H = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                if (deUmsatzsteuersatzD != (decimal)0)
                {
                    M_Rech_USTVAR = M_Rech_USTVAR + (e_gpreis) * deUmsatzsteuersatzD / 100;
                    M_B_USTVAR = e_gpreis * deUmsatzsteuersatzD / 100;
                    M_B_USTVAR_H = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                }
            }
            // Group 3 feeds the EIN totals. Besides the group 4 branch, whose value this method's
            // mapping never sets, it is the only branch that leaves its M_B_ field unchanged.
            if (ie_ggruppe.Equals(3))
            {
                M_Rech_EIN = M_Rech_EIN + e_gpreis;
                M_B_EIN_H = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                if (deUmsatzsteuersatzD != (decimal)0)
                {
                    M_Rech_USTEIN = M_Rech_USTEIN + (e_gpreis) * deUmsatzsteuersatzD / 100;
                    M_B_USTEIN = e_gpreis * deUmsatzsteuersatzD / 100;
                    M_B_USTEIN_H = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                }
            }
            if (ie_ggruppe.Equals(4))
            {
                M_Rech_FREMD = M_Rech_FREMD + e_gpreis;
                M_B_FREMD = e_gpreis;
                M_B_FREMD_H = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                if (deUmsatzsteuersatzD != (decimal)0)
                {
                    M_Rech_USTFREMD = M_Rech_USTFREMD + e_gpreis * deUmsatzsteuersatzD / 100;
                    M_B_USTFREMD = e_gpreis * deUmsatzsteuersatzD / 100;
                    M_B_USTFREMD_H = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                }
            }
            if (ie_ggruppe.Equals(5))
            {
                M_Rech_RABATT = M_Rech_RABATT + e_gpreis;
                M_B_RABATT = e_gpreis;
                M_B_RABATT_H = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                if (deUmsatzsteuersatzD != (decimal)0)
                {
                    M_Rech_USTRABATT = M_Rech_USTRABATT + e_gpreis * deUmsatzsteuersatzD / 100;
                    M_B_USTRABATT = e_gpreis * deUmsatzsteuersatzD / 100;
                    M_B_USTRABATT_H = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                }
            }
            if (ie_ggruppe.Equals(6))
            {
                M_Rech_GUTSCHRIFT = M_Rech_GUTSCHRIFT + e_gpreis;
                M_B_GUTSCHRIFT = e_gpreis;
                M_B_GUTSCHRIFT_H = Math.Round(e_gpreis, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                if (deUmsatzsteuersatzD != (decimal)0)
                {
                    M_Rech_USTGUTSCHR = M_Rech_USTGUTSCHR + e_gpreis * deUmsatzsteuersatzD / 100;
                    M_B_USTGUTSCHR = e_gpreis * deUmsatzsteuersatzD / 100;
                    M_B_USTGUTSCHR_H = Math.Round(e_gpreis * deUmsatzsteuersatzD / 100, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
                }
            }
            // ALIB gets a value only for group 9 with the name "TD". Because && short-circuits,
            // se_ggruppe is never read for other groups.
            if (ie_ggruppe.Equals(9) && se_ggruppe.Equals("TD"))
            {
                M_B_ALIB_H = e_gpreis;
            }
            // Net is always the item's total price. Taxable base and tax are added only for a
            // non-zero rate.
            M_B_NETTO = e_gpreis;
            M_B_NETTO_H = e_gpreis;

            if (deUmsatzsteuersatzD != (decimal)0)
            {
                M_B_USTPFL = e_gpreis;
                M_B_USTPFL_H = M_B_USTPFL;
                M_B_UST = e_gpreis * deUmsatzsteuersatzD / 100;
                M_B_UST_H = M_B_UST;
            }
            // With net 10.00 and rate 19, UST is 1.90 and BRUTTO is 11.90. GESAMT adds MPAY and
            // ALIB on top, so it is 11.90 when both are 0.
            M_B_BRUTTO_H = M_B_NETTO_H + M_B_UST_H;
            M_B_GESAMT_H = M_B_BRUTTO_H + M_B_MPAY_H + M_B_ALIB_H;

            // Copies the header currency into the sum block's currency field.
            M_WAEHRUNG = m_waehrung;

            #region EPOS_GEBUEHREN
            // No sum row yet for this record ID means its first item is being processed, so the
            // per-record sums restart from zero. Items that map to an ID that already has a row
            // keep adding to the same sums.
            if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", "RECH_ID", lon_ID_Rech, "RECH_ID") == -1)
                leereBelegSummen();
            M_BS_ALIB = M_BS_ALIB + M_B_ALIB_H;
            M_BS_MPAY = M_BS_MPAY + M_B_MPAY_H;
            M_BS_FIX = M_BS_FIX + M_B_FIX_H;
            M_BS_VAR = M_BS_VAR + M_B_VAR_H;
            M_BS_EIN = M_BS_EIN + M_B_EIN_H;
            M_BS_FREMD = M_BS_FREMD + M_B_FREMD_H;
            M_BS_RABATT = M_BS_RABATT + M_B_RABATT_H;
            M_BS_GUTSCHRIFT = M_BS_GUTSCHRIFT + M_B_GUTSCHRIFT_H;
            // Two items of 10.00 and 5.00 under the same ID give M_BS_NETTO 10.00 and then 15.00.
            // The row is rewritten with 15.00 on the second item.
            M_BS_NETTO = M_BS_NETTO + M_B_NETTO_H;
            M_BS_USTPFL = M_BS_USTPFL + M_B_USTPFL_H;
            M_BS_USTFIX = M_BS_USTFIX + M_B_USTFIX_H;
            M_BS_USTVAR = M_BS_USTVAR + M_B_USTVAR_H;
            M_BS_USTEIN = M_BS_USTEIN + M_B_USTEIN_H;
            M_BS_USTFREMD = M_BS_USTFREMD + M_B_USTFREMD_H;
            M_BS_USTRABATT = M_BS_USTRABATT + M_B_USTRABATT_H;
            M_BS_USTGUTSCHR = M_BS_USTGUTSCHR + M_B_USTGUTSCHR_H;
            M_BS_UST = M_BS_UST + M_B_UST_H;
            M_BS_BRUTTO = M_BS_BRUTTO + M_B_BRUTTO_H;
            M_BS_UEBERTRAG = M_BS_UEBERTRAG + M_B_UEBERTRAG_H;
            M_BS_GESAMT = M_BS_GESAMT + M_B_GESAMT_H;
            M_BS_GESAMT_NETTO = M_BS_GESAMT_NETTO + M_B_NETTO_H;

            //Preise runden
            M_B_MPAY_H = M_BS_MPAY;
            // The *_H values are replaced by the running per-record sums, so the row written below
            // holds totals for the record and not just this item. ALIB is the only amount that
            // keeps this item's value.
            M_B_FIX_H = M_BS_FIX;
            M_B_VAR_H = M_BS_VAR;
            M_B_EIN_H = M_BS_EIN;
            M_B_FREMD_H = M_BS_FREMD;
            M_B_RABATT_H = M_BS_RABATT;
            M_B_GUTSCHRIFT_H = M_BS_GUTSCHRIFT;
            M_B_NETTO_H = M_BS_NETTO;
            M_B_USTPFL_H = M_BS_USTPFL;
            M_B_USTFIX_H = M_BS_USTFIX;
            M_B_USTVAR_H = M_BS_USTVAR;
            M_B_USTEIN_H = M_BS_USTEIN;
            M_B_USTFREMD_H = M_BS_USTFREMD;
            M_B_USTRABATT_H = M_BS_USTRABATT;
            M_B_USTGUTSCHR_H = M_BS_USTGUTSCHR;
            M_B_UST_H = M_BS_UST;
            M_B_BRUTTO_H = M_BS_BRUTTO;
            M_B_UEBERTRAG_H = M_BS_UEBERTRAG;
            M_B_GESAMT_H = M_BS_GESAMT;
            // This second rounding covers ALIB, MPAY, FIX, VAR, EIN, FREMD, RABATT, GUTSCHRIFT,
            // NETTO, USTPFL and UEBERTRAG. The tax sums, BRUTTO and GESAMT are written as
            // accumulated.
            M_B_ALIB_H = Math.Round(M_B_ALIB_H, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
            M_B_MPAY_H = Math.Round(M_B_MPAY_H, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
            M_B_FIX_H = Math.Round(M_B_FIX_H, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
            M_B_VAR_H = Math.Round(M_B_VAR_H, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
            M_B_EIN_H = Math.Round(M_B_EIN_H, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
            M_B_FREMD_H = Math.Round(M_B_FREMD_H, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
            M_B_RABATT_H = Math.Round(M_B_RABATT_H, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
            M_B_GUTSCHRIFT_H = Math.Round(M_B_GUTSCHRIFT_H, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
            M_B_NETTO_H = Math.Round(M_B_NETTO_H, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
            M_B_USTPFL_H = Math.Round(M_B_USTPFL_H, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));
            M_B_UEBERTRAG_H = Math.Round(M_B_UEBERTRAG_H, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0));

            List<string> sbez = new List<string>();
            List<object> svalue = new List<object>();
            List<object> svalueDefault = new List<object>();
            List<string> sColums = new List<string>();

            sbez.Add("RECH_ID");
            svalue.Add(lon_ID_Rech);
            svalueDefault.Add(lon_ID_Rech);
            sColums.Add("RECH_ID");

            // MKST is written as the string "0".
            sbez.Add("MKST");
            svalue.Add("0");
            svalueDefault.Add((M_B_ALIB_H));
            sbez.Add("ALIB");
            svalue.Add((M_B_ALIB_H));
            svalueDefault.Add((M_B_ALIB_H));
            sbez.Add("MPAY");
            svalue.Add((M_B_MPAY_H));
            svalueDefault.Add((M_B_MPAY_H));
            sbez.Add("FIX");
            svalue.Add((M_B_FIX_H));
            svalueDefault.Add((M_B_FIX_H));
            sbez.Add("UST_FIX");
            svalue.Add((M_B_USTFIX_H));
            svalueDefault.Add((M_B_USTFIX_H));
            sbez.Add("VAR");
            svalue.Add((M_B_VAR_H));
            svalueDefault.Add((M_B_VAR_H));
            sbez.Add("UST_VAR");
            svalue.Add((M_B_USTVAR_H));
            svalueDefault.Add((M_B_USTVAR_H));
            sbez.Add("FREMD");
            svalue.Add((M_B_FREMD_H));
            svalueDefault.Add((M_B_FREMD_H));
            sbez.Add("UST_FREMD");
            svalue.Add((M_B_USTFREMD_H));
            svalueDefault.Add((M_B_USTFREMD_H));
            sbez.Add("RABATT");
            svalue.Add((M_B_RABATT_H));
            svalueDefault.Add((M_B_RABATT_H));
            sbez.Add("UST_RABATT");
            svalue.Add((M_B_USTRABATT_H));
            svalueDefault.Add((M_B_USTRABATT_H));
            sbez.Add("GUTSCHRIFT");
            svalue.Add((M_B_GUTSCHRIFT_H));
            svalueDefault.Add((M_B_GUTSCHRIFT_H));
            sbez.Add("UST_GUTSCHRIFT");
            svalue.Add((M_B_USTGUTSCHR_H));
            svalueDefault.Add((M_B_USTGUTSCHR_H));
            sbez.Add("EIN");
            svalue.Add((M_B_EIN_H));
            svalueDefault.Add((M_B_EIN_H));
            sbez.Add("UST_EIN");
            svalue.Add((M_B_USTEIN_H));
            svalueDefault.Add((M_B_USTEIN_H));
            sbez.Add("NETTO");
            svalue.Add((M_B_NETTO_H));
            svalueDefault.Add((M_B_NETTO_H));
            sbez.Add("USTPFL");
            svalue.Add((M_B_USTPFL_H));
            svalueDefault.Add((M_B_USTPFL_H));
            sbez.Add("UST");
            svalue.Add((M_B_UST_H));
            svalueDefault.Add((M_B_UST_H));
            sbez.Add("BRUTTO");
            svalue.Add((M_B_BRUTTO_H));
            svalueDefault.Add((M_B_BRUTTO_H));
            // UEBERTRAG takes the instance-wide M_Rech_UEBERTRAG, not a per-record sum.
            sbez.Add("UEBERTRAG");
            svalue.Add((M_Rech_UEBERTRAG));
            svalueDefault.Add(M_Rech_UEBERTRAG);
            sbez.Add("GESAMT");
            svalue.Add((M_B_GESAMT_H));
            svalueDefault.Add((M_B_GESAMT_H));
            // Keeps the last written GESAMT in the field.
            M_B_GESAMT = M_B_GESAMT_H;
            sbez.Add("WAEHRUNG");
            svalue.Add(m_waehrung);
            svalueDefault.Add(m_waehrung != null ? m_waehrung : "");

            // One sum row per ID: inserted when none exists, otherwise overwritten with the
            // running totals.
            if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", "RECH_ID", lon_ID_Rech, "RECH_ID") < 0)
            {
                Comand.InsertData("RECH_JJJJ_GEBUEHREN", sbez, svalueDefault, svalue, sColums);
            }
            else
            {
                Comand.UpdateOnlyEDITData("RECH_JJJJ_GEBUEHREN", sbez, svalue, "RECH_ID", lon_ID_Rech);
            }
            #endregion

            #region Einfuegen in die Datenbank #HTR_EDIKAM004

            // RECH_ID is the lookup key and is always first. Every other column is added only when
            // it has a value, so an update never blanks a column with an empty value.
            List<string> sbez_daten = new List<string>();
            List<object> svalue_daten = new List<object>();

            sbez_daten.Add("RECH_ID");
            svalue_daten.Add(lon_ID_Rech);

            if (!m_kundennr.Equals(string.Empty))
            {
                sbez_daten.Add("KUNDENNR");
                svalue_daten.Add(m_kundennr);
            }
            // The period comes from the item just read, so after several items the row holds the
            // dates of the last one. ToShortDateString follows the current thread culture.
            if (m_vondate.HasValue)
            { 
                sbez_daten.Add("VONDATE");
                svalue_daten.Add(m_vondate.Value.ToShortDateString());
            }
            if (m_bisdate.HasValue)
            {
                sbez_daten.Add("BISDAT");
                svalue_daten.Add(m_bisdate.Value.ToShortDateString());
            }
            if (!m_hauptrfn.Equals(string.Empty))
            {
                sbez_daten.Add("HAUPTRFN");
                svalue_daten.Add(m_hauptrfn);
            }
            if (m_faellig.HasValue)
            {
                sbez_daten.Add("FAELLIG");
                svalue_daten.Add(m_faellig.Value.ToShortDateString());
            }
            if (!m_zahlart.Equals(string.Empty))
            {
                sbez_daten.Add("ZAHLART");
                svalue_daten.Add(m_zahlart);
            }

            // The row is inserted when no entry exists for this RECH_ID; otherwise the found ID is
            // used for the update.
            long lon_RechD_ID = Comand.getIDbyID("RECH_JJJJ_DATEN", sbez_daten.ToArray()[0].ToString(), (long)svalue_daten.ToArray()[0], "RECH_ID");
            if (Comand.getIDbyID("RECH_JJJJ_DATEN", sbez_daten.ToArray()[0].ToString(), (long)svalue_daten.ToArray()[0], "RECH_ID") < 0)
            {
                Comand.InsertData("RECH_JJJJ_DATEN", sbez_daten, svalue_daten);
            }
            else
            {
                Comand.UpdateOnlyEDITData("RECH_JJJJ_DATEN", sbez_daten, svalue_daten, "RECH_ID", lon_RechD_ID);
            }
            #endregion

        }
        #endregion

        /// <summary>
        /// Reads fixed positions: day at 0–1, month at 3–4, year at 6–9. Each part falls back on
        /// its own when parsing or Substring fails: day 1, month 1, year 1990. For "05.03" the
        /// result is day 5, month 3, year 1990, and a null input gives all three fallbacks.
        /// </summary>
        public static DateTime StoDT(string strDatum)
        {
            DateTime datum;
            int tag = 1;
            try
            {
                tag = int.Parse(strDatum.Substring(0, 2));
            }
            catch
            {
                tag = 1;
            }
            int monat = 1;
            try
            {
                monat = int.Parse(strDatum.Substring(3, 2));
            }
            catch
            {
                monat = 1;
            }
            int jahr = 2000;
            try
            {
                jahr = int.Parse(strDatum.Substring(6, 4));
            }
            catch
            {
                jahr = 1990;
            }
            // The DateTime constructor is outside the try blocks, so parts that parse but don't
            // form a real date, such as day 31 of month 2, throw ArgumentOutOfRangeException.
            datum = new DateTime(jahr, monat, tag);
            return datum;
        }
        private void SPEICHERN()
        {
        }

        /// <summary>
        /// Resets the item's duration, quantity, unit and total price. e_Menge here is a different
        /// field from e_menge.
        /// </summary>
        private void leereSpeicher()
        {
            //EINZELPOSITION
            e_Dauer = 0.00M;
            e_Menge = 0;
            e_meinheit = string.Empty;
            e_gpreis = 0.00M;
        }

        /// <summary>
        /// Sets the per-record M_BS_ sums back to zero. LeseEinRECH_TD calls it before the first
        /// item of a record ID that has no sum row yet.
        /// </summary>
        private void leereBelegSummen()
        {
            //B_S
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
        /// Works in three stages: store the RFN row, store the account row when m_bkto is set, then
        /// store the RECH_JJJJ_KENNUNG row and keep its ID in lon_ID_Rech. It also registers the
        /// year and month and links the record to the current EDI file. It runs for every header
        /// line and every item line.
        /// </summary>
        private long get_ID_Rech(string str_RechnungBeleg)
        {
            #region Speichere Träger
            List<string> sbez_RFN = new List<string>();
            List<object> svalue_RFN = new List<object>();
            List<object> svalue_RFN_Default = new List<object>();
            List<string> sColumns_RFN = new List<string>();

            // Entry i of sbez_RFN, svalue_RFN and svalue_RFN_Default describes the same column.
            // Adding to one list without the others would shift every later column.
            sbez_RFN.Add("CH_RFN");
            svalue_RFN.Add(m_rfn);
            svalue_RFN_Default.Add(m_rfn != null ? m_rfn : "");
            sColumns_RFN.Add("CH_RFN");
            sbez_RFN.Add("VC_NAME");
            svalue_RFN.Add(m_rfn_name);
            svalue_RFN_Default.Add(m_rfn_name != null ? m_rfn : "");
            sColumns_RFN.Add("VC_NAME");


            /* Verbraucht viel Zeit */
            this.lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", sbez_RFN, svalue_RFN_Default, svalue_RFN, "ID_RFN", sColumns_RFN.ToArray());
            #endregion

            #region Speichere Kopfzeile

            // An empty m_bkto skips the STAM_BKTO lookup and leaves BKTO_ID null, written as
            // DBNull further down.
            if (!m_bkto.Equals(string.Empty))
            {

                List<string> sbez_BKTO = new List<string>();
                List<object> svalue_BKTO = new List<object>();
                List<object> svalue_BKTO_Default = new List<object>();
                List<string> sColumns_BKTO = new List<string>();
                sbez_BKTO.Add("VC_NAME");
                svalue_BKTO.Add(m_bkto);
                svalue_BKTO_Default.Add(m_bkto != null ? m_bkto : "");
                sColumns_BKTO.Add("VC_NAME");
                this.lon_ID_BKTO = Comand.UpdateDataGetId("STAM_BKTO", sbez_BKTO, svalue_BKTO_Default, svalue_BKTO, "ID_BKTO", sColumns_BKTO.ToArray());
            }
            else
            {
                this.lon_ID_BKTO = null;
            }

            List<string> sbez = new List<string>();
            List<object> svalue = new List<object>();
            List<object> svalue_Default = new List<object>();
            List<string> sColumns = new List<string>();

            // CH_TYP_RB separates header records ("R") from item records ("B"), and it also picks
            // which account goes into FKTO.
            sbez.Add("CH_TYP_RB");
            svalue.Add(str_RechnungBeleg);
            svalue_Default.Add(str_RechnungBeleg != null ? str_RechnungBeleg : "");
            sColumns.Add("CH_TYP_RB");
            sbez.Add("RFN_ID");
            svalue.Add(lon_ID_RFN);
            svalue_Default.Add(lon_ID_RFN);
            sColumns.Add("RFN_ID");
            sbez.Add("FKTO");
            svalue_Default.Add("");
            // "R" records take the header account from field 3. All other types take m_fkto from
            // field 1 of the item line.
            if (str_RechnungBeleg.Equals("R"))
            {
                svalue.Add(m_bkto);
            }
            else
            {
                svalue.Add(m_fkto);
            }
            sColumns.Add("FKTO");
            sbez.Add("BKTO_ID");
            if (lon_ID_BKTO.HasValue)
            {
                svalue.Add(lon_ID_BKTO.Value);
            }
            else
            {
                svalue.Add(DBNull.Value);
            }
            svalue_Default.Add(0L);
            sColumns.Add("BKTO_ID");
            sbez.Add("RENU");
            svalue.Add(m_renu);
            svalue_Default.Add(m_renu != null ? m_renu : "");
            sColumns.Add("RENU");
            // Without a header date no record can be stored: the error is logged, printed and
            // thrown. This is what a D_ER line hits when no B_ER line came before it.
            if (m_datum.HasValue)
            {
                sbez.Add("DA_RECHDATUM");
                svalue.Add(m_datum.Value.ToShortDateString());
                svalue_Default.Add(m_datum.Value.ToShortDateString() != null ? m_datum.Value.ToShortDateString() : "");
            }
            else
            {
                doError("Kein RechnungsDatum gesetzt!");
                System.Console.WriteLine("Kein RechnungsDatum gesetzt!");
                throw new Exception("Kein RechnungsDatum gesetzt!");
            }

            sbez.Add("CH_RECHJAHR");
            svalue.Add(sm_RechJahr);
            svalue_Default.Add(sm_RechJahr != null ? sm_RechJahr : "");
            sbez.Add("CH_RECHMONAT");
            svalue.Add(sm_RechMonat);
            svalue_Default.Add(sm_RechMonat != null ? sm_RechMonat : "");
            sbez.Add("STAM_JJJJ_ID");
            svalue.Add(DBNull.Value);
            svalue_Default.Add(0L);

            // UpdateDataGetId returns the ID of the row, and the field is updated so that
            // EPOS_SPEICHERN and the sum code use the same record.
            this.lon_ID_Rech = Comand.UpdateDataGetId("RECH_JJJJ_KENNUNG", sbez, svalue_Default, svalue, "ID_RECH", sColumns.ToArray());

            // Makes sure an EVN_VIEW_INFO row exists for the record's year and month.
            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat, Comand);
            #endregion
            #region Speichere Rechnungen in RECH_JJJJ_EDI_DATEIEN
            // Linking needs the ID of the EDI file being converted. When it is null, no link row
            // is written.
            if (this.lon_IDausEDI_DATEI != null)
            {
                List<string> sbezED = new List<string>();
                List<object> svalueED = new List<object>();
                List<object> svalueED_Default = new List<object>();
                List<string> sColumnsED = new List<string>();

                sbezED.Add("RECH_ID");
                svalueED.Add(lon_ID_Rech);
                svalueED_Default.Add(lon_ID_Rech);
                sColumnsED.Add("RECH_ID");
                sbezED.Add("RECH_EDI_ID");
                svalueED.Add(lon_IDausEDI_DATEI);
                svalueED_Default.Add(lon_IDausEDI_DATEI ?? 0);
                sColumnsED.Add("RECH_EDI_ID");


                // The pair of record ID and file ID is inserted only when it is not found yet, so
                // repeated calls for the same record and file leave one link row.
                if (Comand.getIDbyString("RECH_JJJJ_EDI_DATEIEN", sbezED.ToArray(), svalueED.ToArray(), "RECH_ID", sColumnsED.ToArray()) < 0)

                {
                    Comand.InsertData("RECH_JJJJ_EDI_DATEIEN", sbezED, svalueED_Default, svalueED, sColumnsED);

                }
            }
            #endregion
            return lon_ID_Rech;
        }

        /// <summary>
        /// Writes one EPOS row for the current item, plus its lookup rows for product family and
        /// charge group and its extra texts, and then clears the item fields. When
        /// bool_CountRecordsAfertECO is set, the method only counts the item and writes nothing,
        /// but the clearing at its end still runs.
        /// </summary>
        private void EPOS_SPEICHERN()
        {

            if (bool_CountRecordsAfertECO)
            {
                lon_TooManyRecordsInEinzelposition++;
            }
            else
            {
                List<string> sbez = new List<string>();
                List<object> svalue = new List<object>();
                List<object> svalue_Default = new List<object>();

                sbez.Add("RECH_ID");

                // A zero ID means no record was registered yet, so one of type "B" is created
                // here. get_ID_Rech runs before the default list is filled, so both lists get the
                // new ID.
                if (!this.lon_ID_Rech.Equals(0))
                {
                    svalue.Add(this.lon_ID_Rech);
                    svalue_Default.Add(this.lon_ID_Rech);
                }
                else
                {         // im Falle eines fehlens von ID_RECH
                    svalue.Add(this.get_ID_Rech("B"));
                    svalue_Default.Add(this.lon_ID_Rech);
                }
                sbez.Add("KUNDENNR");
                // The customer number is the header account. It is DBNull when that account is
                // empty.
                if (!m_bkto.Equals(String.Empty))
                {
                    svalue.Add(m_bkto);
                }
                else
                {
                    svalue.Add(DBNull.Value);
                }
                svalue_Default.Add("");

                if (!e_fg_nr.Equals(string.Empty))
                {
                    sbez.Add("ARTIKELNR");
                    svalue.Add(e_fg_nr);
                    svalue_Default.Add(e_fg_nr != null ? e_fg_nr : string.Empty);
                }
                sbez.Add("VERBINDUNG");
                svalue.Add(e_verbindung);
                svalue_Default.Add(e_verbindung);
                sbez.Add("MENGE");
                svalue.Add(e_menge);
                svalue_Default.Add(e_menge);
                if (!e_text.Equals(string.Empty))
                {
                    sbez.Add("TEXT");
                    svalue.Add(e_text);
                    svalue_Default.Add(e_text != null ? e_text : string.Empty);

                }
                sbez.Add("EPREIS");
                svalue.Add(e_epreis);
                svalue_Default.Add(e_epreis);
                sbez.Add("GPREIS");
                svalue.Add(e_gpreis);
                svalue_Default.Add(e_gpreis);
                sbez.Add("UST");
                svalue.Add(deUmsatzsteuersatzD);
                svalue_Default.Add(deUmsatzsteuersatzD);
                if (e_vondate.HasValue)
                {
                    sbez.Add("VONDATUM");
                    svalue.Add(e_vondate.Value.ToShortDateString());
                    svalue_Default.Add(e_vondate.HasValue ? e_vondate.Value.ToShortDateString() : string.Empty);
                }
                if (e_bisdate.HasValue)
                {
                    sbez.Add("BISDATUM");
                    svalue.Add(e_bisdate.Value.ToShortDateString());
                    svalue_Default.Add(e_bisdate.HasValue ? e_bisdate.Value.ToShortDateString() : string.Empty);
                }

                //Produktfamilie
                if (!e_pf.Equals(string.Empty) || Comand.bo_SchreibeZuDB==false)
                {
                    
                    List<string> sbez2 = new List<string>();
                    List<object> svalue2 = new List<object>();
                    List<object> svalue2_Default = new List<object>();
                    List<string> sColumns2 = new List<string>();

                    sbez2.Add("CH_PRODFAM_IDS");
                    svalue2.Add(e_pf);
                    svalue2_Default.Add(e_pf!=null? e_pf:"");
                    sColumns2.Add("CH_PRODFAM_IDS");
                    sbez2.Add("CH_RFN");
                    svalue2.Add(m_rfn);
                    svalue2_Default.Add(m_rfn != null ? m_rfn : "");
                    sColumns2.Add("CH_RFN");

                    long lon_ID = Comand.UpdateDataGetId("EPOS_CTPF", sbez2, svalue2_Default, svalue2, "ID_EPOS_CTPF", sColumns2.ToArray());

                    // A negative ID means the lookup produced no row, and then the item gets no
                    // CH_PRODFAM_ID column.
                    if (!(lon_ID < 0))
                    {
                        sbez.Add("CH_PRODFAM_ID");
                        svalue.Add(lon_ID);
                        svalue_Default.Add(lon_ID);

                    }
                }
                //Gebührengruppe
                if (ie_ggruppe!=null || se_ggruppe!=null )
                {
                    List<string> sbez3 = new List<string>();
                    List<object> svalue3 = new List<object>();
                    List<object> svalue3_Default = new List<object>();
                    List<string> sColumns3 = new List<string>();
                    if (ie_ggruppe != null )
                    {
                        sbez3.Add("CH_GEBGRUPPE_IDS");
                        // "{00}" is just format index 0, so group 3 gives "3" with no zero
                        // padding. The default list receives the number itself.
                        svalue3.Add(string.Format("{00}", ie_ggruppe));
                        svalue3_Default.Add(ie_ggruppe != null ? ie_ggruppe: 0);
                        sColumns3.Add("CH_GEBGRUPPE_IDS");
                    }
                    else if (se_ggruppe != null)
                    {
                        // A name longer than 8 characters is cut to 8 for the ID column and stored
                        // in full as VC_NAME, so "UmActivation" gives "UmActiva". A shorter name
                        // is used as it is. A name of exactly 8 characters, such as "UmAccess",
                        // adds neither column.
                        if (se_ggruppe.Length > 8)
                        {
                            sbez3.Add("CH_GEBGRUPPE_IDS");
                            svalue3.Add(se_ggruppe.Substring(0,8));
                            sColumns3.Add("CH_GEBGRUPPE_IDS");

                            sbez3.Add("VC_NAME");
                            svalue3.Add(se_ggruppe);
                            svalue3_Default.Add(se_ggruppe != null ? se_ggruppe : string.Empty);
                        }
                        else if (se_ggruppe.Length < 8 )
                        {
                            sbez3.Add("CH_GEBGRUPPE_IDS");
                            svalue3.Add(se_ggruppe);
                            svalue3_Default.Add(se_ggruppe != null ? se_ggruppe : string.Empty);
                            sColumns3.Add("CH_GEBGRUPPE_IDS");
                        }
                    }
                    sbez3.Add("CH_RFN");
                    svalue3.Add(m_rfn);
                    svalue3_Default.Add(m_rfn != null ? m_rfn : string.Empty);
                    long lon_ID = Comand.UpdateDataGetId("EPOS_CTGGRUPPE", sbez3, svalue3_Default, svalue3, "ID_EPOS_GEBGRUPPE", sColumns3.ToArray());

                    if (!(lon_ID < 0))
                    {
                        sbez.Add("CH_GEBGRUPPE_ID");
                        svalue.Add(lon_ID);
                        svalue_Default.Add(lon_ID);
                    }
                }
                
                // EXDATE is the header date, so every item carries the date of its header line.
                if (m_datum.HasValue)
                {
                    sbez.Add("EXDATE");
                    svalue.Add(m_datum.Value.ToShortDateString());
                    svalue_Default.Add(m_datum.Value.ToShortDateString() != null ? m_datum.Value.ToShortDateString() : string.Empty);
                }
                if (!m_waehrung.Equals(string.Empty))
                {
                    sbez.Add("WAEHRUNG");
                    svalue.Add(m_waehrung);
                    svalue_Default.Add(m_waehrung != null ? m_waehrung : string.Empty);
                }
                if (!e_meinheit.Equals(string.Empty))
                {
                    sbez.Add("MEINHEIT");
                    svalue.Add(e_meinheit);
                    svalue_Default.Add(e_meinheit != null ? e_meinheit : string.Empty);
                }
                // The item's own number wins. The record-level m_hauptrfn fills in only when the
                // item has none.
                if (!e_rufnummer.Equals(string.Empty) || !m_hauptrfn.Equals(string.Empty))
                {
                    sbez.Add("RUFNUMMER");
                    if (!e_rufnummer.Equals(string.Empty))
                    {
                        svalue.Add(e_rufnummer);
                        svalue_Default.Add(e_rufnummer != null ? e_rufnummer : string.Empty);
                    }
                    else
                    {
                        svalue.Add(m_hauptrfn);
                        svalue_Default.Add(m_hauptrfn != null ? m_hauptrfn : string.Empty);
                    }
                }
                if (!e_referenz.Equals(string.Empty))
                {
                    sbez.Add("REFERENZ");
                    svalue.Add(e_referenz);
                    svalue_Default.Add(e_referenz != null ? e_referenz : string.Empty);
                }

                // The new ID is kept so that the text rows below can point at this item.
                lon_ID_EPOS.Add(Comand.InsertDataGetNewId("EPOS", sbez, svalue_Default, svalue, "ID_EPOS", null));

                // Schreiben der Texte
                List<string> sbez_TEXT = new List<string>();
                List<object> svalue_TEXT = new List<object>();
                List<object> svalue_TEXT_Default = new List<object>();
                List<string> Spalten_TEXT = new List<string>();

                // Positions count only non-empty texts and start at 0. For ["a", "", "b"], "a"
                // gets position 0 and "b" position 1.
                long lonPos = 0;
                foreach (var item in ls_ZusatzText)
                {
                    if (item.Equals(String.Empty))
                    {
                        continue;
                    }
                    sbez_TEXT.Add("EPOS_ID");
                    svalue_TEXT.Add(lon_ID_EPOS[lon_ID_EPOS.Count - 1]);
                    svalue_TEXT_Default.Add(lon_ID_EPOS[lon_ID_EPOS.Count - 1]);

                    sbez_TEXT.Add("VC_TEXT");
                    svalue_TEXT.Add(item);
                    svalue_TEXT_Default.Add(item != null ? item : string.Empty);

                    sbez_TEXT.Add("IN_POSITION");
                    svalue_TEXT.Add(lonPos);
                    svalue_TEXT_Default.Add(lonPos);

                    Comand.InsertData("EPOS_TEXT", sbez_TEXT, svalue_TEXT_Default, svalue_TEXT, Spalten_TEXT);
                    lonPos++;
                    // The lists are cleared after each insert, so every EPOS_TEXT row gets exactly
                    // its three columns.
                    sbez_TEXT.Clear();
                    svalue_TEXT.Clear();
                    svalue_TEXT_Default.Clear();
                    Spalten_TEXT.Clear();
                }

                bEpSpeichern = false;
            }
            #endregion
            #region Leere Einzelposition
            // e_gpreis, e_rufnummer, the tax rate and the group are not cleared here.
            // LeseEinRECH_TD still needs the price, rate and group for its sums after this method
            // returns.
            e_vondate = null;
            e_bisdate = null;
            e_fg_nr = string.Empty;
            e_verbindung = 0;
            e_menge = 0;
            e_text = string.Empty;
            e_epreis = 0.00M;
            e_pf = string.Empty;
            ls_ZusatzText.Clear();
            e_meinheit = string.Empty;
            e_referenz = string.Empty;
            #endregion
        }

        /// <summary>
        /// Uses the shared command object for the lookup of the EDI file ID.
        /// </summary>
        protected override long? get_ID_EDI_DATEI(string str_Datei)
        {
            return get_ID_EDI_DATEI(str_Datei, Comand);
        }

        /// <summary>
        /// A one-digit month is padded, so "7" becomes "07". Single quotes are doubled before the
        /// values go into the SQL text. A null year is treated as empty, but a null month throws at
        /// Length.
        /// </summary>
        private void SetzeINFOTabellen(string str_Jahr, string str_Monat)
        {
            if (str_Monat.Length == 1)
            {
                str_Monat = "0" + str_Monat;
            }

            string str_JahrSql = (str_Jahr ?? string.Empty).Replace("'", "''");
            string str_MonatSql = str_Monat.Replace("'", "''");

            // An EVN_VIEW_INFO row is inserted only when none exists for that year and month, so
            // repeated calls add nothing.
            if (Comand.LoadDataTable("Select ID_EVN_VIEW_INFO FROM EVN_VIEW_INFO WHERE CH_RECHJAHR = '" + str_JahrSql + "' AND CH_RECHMONAT = '" + str_MonatSql + "'").Rows.Count == 0)
            {
                Comand.UpdateDataTable("INSERT INTO EVN_VIEW_INFO (CH_RECHJAHR, CH_RECHMONAT) VALUES('" + str_JahrSql + "', '" + str_MonatSql + "')");
            }
        }

        #region Methoden in den Tabellen

        public override void SpeichernDataSet()
        {
            DS_SPEICHERN();
        }
        #region SpeichernDatei
        /// <summary>
        /// In direct-write mode the rows are already in the database, so there is nothing to copy.
        /// Otherwise each DataTable whose name doesn't start with "Table", the default prefix for
        /// unnamed DataSet tables, is bulk-copied to the server table of the same name.
        /// </summary>
        private void DS_SPEICHERN()
        {
            if (Comand.bo_SchreibeZuDB)
            {
                return;
            }

            foreach (var i in from DataTable i in ds_Ziel.Tables
                              where !i.TableName.StartsWith("Table")
                              select i)
            {
                // The sys.tables query returns 1 when the table has an identity column.
                // IDENTITY_INSERT is switched on only for such tables that also have an entry in
                // dic_IDs.
                long lonIdentity = Comand.UpdateDataTableGetNewId($"select cast(ic.is_identity as bigint) from sys.tables t left join sys.identity_columns ic on t.object_id = ic.object_id where t.name = '{i.TableName.Replace("'", "''")}'");

                oLogDatei.Log("Beginne Import von " + i.TableName + " mit " + i.Rows.Count.ToString() + " Zeilen " + ((Comand.dic_IDs.ContainsKey(i.TableName)) ? "mit " : "ohne ") + "Primärschlüssel");

                if (Comand.dic_IDs.ContainsKey(i.TableName) && lonIdentity == 1)
                {
                    Comand.UpdateDataTable("SET IDENTITY_INSERT " + i.TableName + " ON");
                }
                SqlBulkCopyOptions sqlBulk = new SqlBulkCopyOptions();
                // KeepIdentity writes the IDs from the DataSet as they are instead of letting the
                // server assign new ones.
                sqlBulk = SqlBulkCopyOptions.KeepIdentity;

                // The cast needs a SqlConnection, so this path works only when the command
                // object's connection is one. The timeout is in seconds.
                SqlBulkCopy bulkCopy = new SqlBulkCopy((SqlConnection)Comand.Connection, sqlBulk, null)
                {
                    DestinationTableName = i.TableName,
                    BulkCopyTimeout = 50000
                };

                foreach (DataColumn column in i.Columns)
                {
                    // Columns are mapped by name, so a DataTable column must have the same name in
                    // the target table.
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(column.ColumnName, column.ColumnName));
                }

                try
                {
                    Comand.Connection.Open();
                    bulkCopy.WriteToServer(i);
                }
                catch (Exception ex)
                {
                    // An error is shown and rethrown, so the tables after the failing one are not
                    // copied. The finally block still closes the connection.
                    MessageBox.Show(ex.Message.ToString());
                    throw;
                }
                finally
                {
                    Comand.Connection.Close();
                }

                if (Comand.dic_IDs.ContainsKey(i.TableName) && lonIdentity == 1)
                {
                    // After the copy, IDENTITY_INSERT is switched off again and the identity
                    // counter is reseeded to the value kept in dic_IDs for that table.
                    Comand.UpdateDataTable("SET IDENTITY_INSERT " + i.TableName + " OFF");
                    Comand.UpdateDataTable("DBCC CHECKIDENT (" + i.TableName + ", reseed, " + Comand.dic_IDs[i.TableName] + ")");
                }
                oLogDatei.Log("Import abgeschlossen!");
            }
        }
        #endregion

        #endregion
        #region Funktionen

        /// <summary>
        /// Returns at most length characters from startIndex on. "ABCDEFGH" with 0 and 5 gives
        /// "ABCDE", while "ABC" comes back whole. A startIndex beyond the end, or a null string,
        /// throws.
        /// </summary>
        public string VariablerSubString(string str_Zeichenkette, int startIndex, int length)
        {
            if (str_Zeichenkette.Substring(startIndex).Length > length)
                return str_Zeichenkette.Substring(startIndex, length);
            else
                return str_Zeichenkette.Substring(startIndex);
        }
        #endregion
    }
}
