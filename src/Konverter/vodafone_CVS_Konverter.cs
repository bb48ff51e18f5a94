/*
 * Converts a Vodafone CSV invoice file into database rows: each data row becomes a number record
 * in NSTA_JJJJ_KENNUNG, an entry in NSTA_JJJJ_Daten and a fee row in NSTA_JJJJ_GEBUEHREN, while
 * header and short rows are skipped. Initaliesiere normalises the paths and opens the connection
 * of the shared Comand, and the first and third constructors then run doWork at once: it starts
 * the base processing, sets the CSV separators in doCSVDatei, finishes the file and closes the
 * connection. EDIZeile takes one row already split into fields, strips the quotes, reads the
 * fields by position into the protected fields and then calls NSTA_SPEICHERN, which reads those
 * same fields back through get_ID_NSTA. These fields are shared state between the two calls, so
 * NSTA_SPEICHERN is only correct after EDIZeile has filled them for the current row.
 * SetzeINFOTabellen makes sure an info row exists for every invoice year and month that appears.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;
using FirebirdSql.Data.FirebirdClient;
using Brivevik.TELIS.DB;
using Brivevik.TELIS.DB.DP.pFB;
using TEL_Konverter.DB;
using Brivevik.TELIS.GL;

namespace Brivevik.TELIS.Konverter
{
    public class vodafone_CVS_Konverter : Konverter
    {
        /// <summary>
        /// Passed on to GL_Connection, the base class, cmd_BASIS and DB_LOG_BASIS; every
        /// constructor assigns it before Initaliesiere builds Comand from it.
        /// </summary>
        public bool bo_Nutze_MS_DB { get; set; }

        #region Variablen_Globel
        /// <summary>
        /// Value written to CH_RFN of RECH_JJJJ_EDI_RFN in get_ID_NSTA; EDIZeile sets it to VCSV
        /// before each save.
        /// </summary>
        protected string h_rfn;

        protected string m_fkto = String.Empty;
        protected string m_fktoSchreiben = String.Empty;
        protected string m_kundennr = String.Empty;
        protected string m_Vertragspartnernummer = String.Empty;
        protected string m_bkto = String.Empty;
        protected string m_KST = String.Empty;
        protected string m_feld2 = String.Empty;
        protected string m_feld5 = String.Empty;

        protected bool bm_erstre = false;
        protected bool bm_schlussre = false;
        protected bool bm_aenderung = false;

        protected string m_rechendate = String.Empty;
        protected DateTime? e_vondate;
        protected DateTime? e_bisdate;

        protected bool be_erstre = false;
        protected bool be_schlussre = false;
        protected bool be_aenderung = false;

        protected string e_fg_nr = string.Empty;
        protected long e_verbindung = 0;
        protected long e_menge = 0;
        protected string e_text = string.Empty;
        protected decimal e_epreis = 0.00M;
        protected decimal e_gpreis = 0.00M;
        protected string m_waehrung = String.Empty;

        protected DateTime? m_datum = null;
        protected DateTime? m_vondate = null;
        protected DateTime? m_bisdate = null;
        protected DateTime? m_zdatum = null;

        protected string m_renu = string.Empty;
        protected string m_rfn = "VCSV";
        protected string m_hauptrfn = String.Empty;

        protected string e_pf = String.Empty;
        /// <summary>
        /// Gains the invoice-date field of every processed row; leereSpeicher does not clear it, so
        /// it grows across all rows of a file.
        /// </summary>
        protected List<String> ls_ZusatzText = new List<string>();
        protected string e_meinheit = string.Empty;

        protected string e_rufnummer = string.Empty;
        protected string e_rufnummertext = string.Empty;

        protected string e_zielrufnummer = string.Empty;

        protected string e_referenz = string.Empty;

        protected string r_einh = String.Empty;
        protected string r_von = String.Empty;
        protected string r_bis = String.Empty;
        protected string r_proz = "0";


        protected string sm_RechJahr;
        protected string sm_RechMonat;

        protected string sM_Datum;
        protected string sM_VonDate;
        protected string sM_BisDate;
        protected string sM_zDatum;

        protected string sM_ZahlungsArt;

        protected int? ie_ggruppe;
        protected string se_ggruppe;

        protected long lon_ID_NSTA;

        /// <summary>
        /// VAT rate in percent from field 15; a zero rate makes NSTA_SPEICHERN treat the line as
        /// not taxable.
        /// </summary>
        protected decimal deUmsatzsteuersatzD;

        /// <summary>
        /// Receives the id returned for each row's NSTA_JJJJ_Daten entry, one entry per processed
        /// row even when ids repeat.
        /// </summary>
        protected List<long> lslon_ID_NSTA = new List<long>();

        //CSV Ausgabe
        protected string sEDIDatei;
        protected StreamWriter fEDIAllesDatei;
        protected StreamWriter fEDIDeckblattDatei;
        protected StreamWriter fEDIBelegDatei;

        protected List<String> lsEDIBelege = new List<string>();
        /// <summary>
        /// Command object used by every database call in this class; created in Initaliesiere, and
        /// its connection is closed at the end of doWork.
        /// </summary>
        private Brivevik.TELIS.DB.DP.pFB.cmd_BASIS Comand;
        private long lon_ID_Rech;
        private List<long> lslon_ID_Rech = new List<long>();
        private long lon_ID_RFN;
        private List<long> lsLon_ID_NSTA = new List<long>();
        private long? lon_ID_BKTO;
        /// <summary>
        /// Ids of the fee rows inserted by NSTA_SPEICHERN, one per processed row.
        /// </summary>
        private List<long> lslon_ID_NSTA_JJJJ_GEB = new List<long>();
        /// <summary>
        /// Chooses between a message box and console output when doWork ends; only the third
        /// constructor sets it.
        /// </summary>
        private bool _bSichtbar = false;

        #endregion   

        /// <summary>
        /// This constructor converts the given file in doWork, after Initaliesiere has created
        /// Comand.
        /// </summary>
        public vodafone_CVS_Konverter(string _sDatei, bool bo_Nutze_MS_DB)
           : base(new GL_Connection(bo_Nutze_MS_DB).Connection, "VCSV", bo_Nutze_MS_DB, new KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            str_DateiEndungKonvertiert = "K";
            // Comand gets a second GL_Connection, separate from the one handed to the base; the
            // "." paths become ".\" and so are relative to the working directory.
            Initaliesiere(".", ".", ".", new GL_Connection(this.bo_Nutze_MS_DB).Connection);
            // The whole file is converted before the constructor returns.
            doWork(_sDatei);
        }

        /// <summary>
        /// Only sets up paths and the connection; unlike the other two constructors it does not
        /// call doWork.
        /// </summary>
        public vodafone_CVS_Konverter(string strPfad_ELFE, string strPfad_EDIS,
            string strPfad_LOGS, DbConnection Con, bool bo_Nutze_MS_DB)
           : base(Con, "VCSV", bo_Nutze_MS_DB, new KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);
        }

        public vodafone_CVS_Konverter(string _sDatei,
            string strPfad_EDIS, string strPfad_LOGS, DbConnection Con,bool bSichtbar, bool bo_Nutze_MS_DB)
           : base(Con, "VCSV", bo_Nutze_MS_DB, new KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(".", strPfad_EDIS, strPfad_LOGS, Con);
            // Has to be set before doWork, which reads it at the very end.
            _bSichtbar = bSichtbar;
            str_DateiEndungKonvertiert = "K";
            doWork(_sDatei);

        }

        /// <summary>
        /// Appends a backslash to any path that lacks one, so "in" becomes "in\", stores the paths
        /// in the base fields, sets the input mask *.C?? and opens the connection of a new Comand.
        /// </summary>
        protected void Initaliesiere(string strPfad_ELFE, string strPfad_EDIS,
            string strPfad_LOGS, DbConnection Con)
        {
            str_DateiEndungKonvertiert = "K";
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
            this.str_DateiEndungVorKonvertieren = "*.C??";

            // An exception while opening is only written to the console and not rethrown, so
            // construction carries on and oDB_LOG is still built from Comand.
            try
            {

                Comand = new cmd_BASIS(Con, bo_Nutze_MS_DB);
                Comand.Connection.Open();
                if (Comand.Connection.State != ConnectionState.Open)
                {
                    throw new System.Exception("Kein Verbindung zur Datenbank.[VCSV_Konverter]");
                }

            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e);

            }

            oDB_LOG = new DB_LOG_BASIS(Comand, bo_Nutze_MS_DB);
        }


        /// <summary>
        /// Runs one file in a fixed order: log, Start, row processing through doCSVDatei, the
        /// finishing step, then closing the connection of Comand, after which no database call of
        /// this class can run.
        /// </summary>
        private void doWork(string _sDatei)
        {
            oLogDatei.Log(String.Empty);
            oLogDatei.Log("Start CSV Aufbereitung für Vodafone-CSV für die Datei: " + _sDatei);
            Start(_sDatei);
            doCSVDatei();
            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für Vodafone CSV ");

            KonvertierenErfolgreichFertig();

            Comand.Connection.Close();
            if (_bSichtbar)
            {
                MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für Vodafone CSV am "
                                + System.DateTime.Now.ToString() + " Uhr ");
            }
            else
            {
                System.Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für Vodafone CSV am "
                                + System.DateTime.Now.ToString() + " Uhr ");
            }
        }

        /// <summary>
        /// Resets the header fields and sets the column separator to quote-comma-quote; doCSVDatei
        /// assigns a plain comma to the same cDES.
        /// </summary>
        protected override void vorVerarbeitung()
        {
            leereSpeicher();
            cDES = "\",\"";
        }

        public override void KonvertierenErfolgreichFertig()
        {
            base.KonvertierenErfolgreichFertig();
            oLogDatei.Log("Fertig mit Aufbereitung der " + sDatei_Orginal + " für Vodafone-CSV ");
        }

        /// <summary>
        /// Clears header fields and invoice ids but leaves the e_ line fields, ls_ZusatzText and
        /// the id lists as they are; EDIZeile overwrites m_fkto, m_bkto, m_renu, m_datum and
        /// m_waehrung on every row anyway.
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
            m_datum = null;
            m_vondate = null;
            m_bisdate = null;

            m_waehrung = string.Empty;

            m_renu = string.Empty;
            m_hauptrfn = String.Empty;

            sM_zDatum = null;

            lon_ID_Rech = 0;
            lslon_ID_Rech.Clear();
        }

        /// <summary>
        /// Delegates to the base overload, supplying this class's Comand;
        /// DeleteCurrentFileFromTheFileList below does the same.
        /// </summary>
        protected override long? get_ID_EDI_DATEI(string str_Datei)
        {
            return get_ID_EDI_DATEI(str_Datei, Comand);
        }

        /// <summary>
        /// There are no settings to show: it only displays a message box and returns the button
        /// that was pressed.
        /// </summary>
        public override DialogResult KonfiguriereKonverter(string strTitel)
        {
            return MessageBox.Show("Konverter Vodafone-CSV");

        }

        protected override void DeleteCurrentFileFromTheFileList()
        {
            DeleteCurrentFileFromTheFileList(Comand);
        }

        /// <summary>
        /// Keeps only fields wrapped in double quotes and strips them, so "ABC" gives ABC; an
        /// unquoted field is dropped, which moves every later field down one index. A field that is
        /// a single quote character passes both checks and makes Substring throw, because the
        /// length becomes -1.
        /// </summary>
        public List<string> lsTrimListe(List<string> sEdiZeile)
        {
            List<string> lsDaten = new List<string>();
            foreach (string s in sEdiZeile)
            {
                if (s.StartsWith("\"") && s.EndsWith("\""))
                {
                    lsDaten.Add(s.Substring(1, s.Length - 2));
                }
            }
            return lsDaten;
        }

        /// <summary>
        /// Fields are read by fixed position after trimming, so the trimmed row needs at least 20
        /// entries, or 21 when field 19 is filled; a shorter row throws on indexing.
        /// </summary>
        public override void EDIZeile(List<string> sEdiZeile, long lonEdiZeile)
        {
            // The count is checked before trimming, so a row of five or more unquoted fields
            // passes here and shrinks afterwards.
            if (sEdiZeile.Count < 5)
            {
                return;
            }

            sEdiZeile = lsTrimListe(sEdiZeile);

            // Skips the header row, recognised by its first field.
            if (sEdiZeile[0].StartsWith("USER_ID"))
            {
                return;
            }
            // Takes the text after the last backslash, so a path ending in \abc.C01 gives abc.C01;
            // without any backslash LastIndexOf returns -1 and the whole name is kept.
            string strDa = sDatei_Orginal.Substring(sDatei_Orginal.LastIndexOf("\\") + 1, sDatei_Orginal.Length - sDatei_Orginal.LastIndexOf("\\") - 1);
            // The invoice number is the file name, cut to 35 characters.
            m_renu = strDa.Substring(0, Math.Min(35, strDa.Length));
            // Year and two-digit month come from field 3, parsed with the current culture; a date
            // that cannot be parsed throws.
            sm_RechJahr = Convert.ToDateTime(sEdiZeile[3]).Year.ToString();
            sm_RechMonat = Convert.ToDateTime(sEdiZeile[3]).ToString("MM");
            // The part of field 0 before '@'; if field 0 has no '@', IndexOf returns -1 and
            // Substring throws.
            m_fkto = sEdiZeile[0].Substring(0, sEdiZeile[0].IndexOf('@'));
            e_fg_nr = sEdiZeile[7];
            e_text = sEdiZeile[6];
            m_bkto = sEdiZeile[2];
            e_zielrufnummer = sEdiZeile[9];
            // long.Parse throws on an empty quantity or one with decimals.
            e_menge = long.Parse(sEdiZeile[13]);
            // Rate and prices are written with a decimal point, as the EVN converter reads them.
            deUmsatzsteuersatzD = Convert.ToDecimal(sEdiZeile[15], System.Globalization.CultureInfo.InvariantCulture);
            e_epreis = Convert.ToDecimal(sEdiZeile[16], System.Globalization.CultureInfo.InvariantCulture);
            e_gpreis = Convert.ToDecimal(sEdiZeile[18], System.Globalization.CultureInfo.InvariantCulture);
            m_datum = Convert.ToDateTime(sEdiZeile[3]);

            // With field 19 empty the period covers the whole invoice month; the same check on
            // field 19 also decides whether field 20 is read for the end date.
            if (sEdiZeile[19].Equals(string.Empty))
                e_vondate = new DateTime(Convert.ToInt32(sm_RechJahr), Convert.ToInt32(sm_RechMonat), 1);
            else
                e_vondate = Convert.ToDateTime(sEdiZeile[19]);

            // The last day comes from DaysInMonth, so month 04 gives day 30 and month 02 gives 28
            // or 29.
            if (sEdiZeile[19].Equals(string.Empty))
                e_bisdate = new DateTime(Convert.ToInt32(sm_RechJahr), Convert.ToInt32(sm_RechMonat), DateTime.DaysInMonth(Convert.ToInt32(sm_RechJahr), Convert.ToInt32(sm_RechMonat)));
            else
                e_bisdate = Convert.ToDateTime(sEdiZeile[20]); 
            e_pf = String.Empty;
            // Maps field 10 to a group number: Deutschland 50, Mobilfunk 51, Weltweit 52, and
            // Unbekannt or any other text 53.
            if (sEdiZeile[10].Equals("Deutschland"))
            { ie_ggruppe = 50; }
            else if (sEdiZeile[10].Equals("Weltweit"))
            { ie_ggruppe = 52; }
            else if (sEdiZeile[10].Equals("Mobilfunk"))
            { ie_ggruppe = 51; }
            else if (sEdiZeile[10].Equals("Unbekannt"))
            { ie_ggruppe = 53; }
            else
            { ie_ggruppe = 53; }
            ls_ZusatzText.Add(sEdiZeile[3]);
            m_waehrung = "EUR";
            e_meinheit = sEdiZeile[12];
            // Same value as m_fkto; it is stored as STARTRUFNUMMER.
            e_rufnummer = sEdiZeile[0].Substring(0, sEdiZeile[0].IndexOf('@'));
            this.h_rfn = "VCSV";

            // Has to come last, because NSTA_SPEICHERN reads every field set above.
            NSTA_SPEICHERN();
        }

        /// <summary>
        /// Obtains the ID_RFN for h_rfn and the ID_BKTO for the account, then passes type, number,
        /// both ids, account, invoice number, date, year and month to UpdateDataGetId and returns
        /// the ID_NSTA it yields, also kept in lon_ID_NSTA.
        /// </summary>
        private long get_ID_NSTA(string str_RechnungBeleg)
        {
            List<string> lsWhere = new List<string>();
            List<object> lobDaten = new List<object>();
            lsWhere.Add("CH_RFN");
            lobDaten.Add(h_rfn);

            lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", lsWhere, lobDaten, "ID_RFN");

            List<string> lsWhere1 = new List<string>();
            List<object> lobDaten1 = new List<object>();
            
            // An empty account name skips STAM_BKTO and writes DBNull into BKTO_ID.
            if (!m_bkto.Equals(String.Empty))
            {
                lsWhere1.Add("VC_NAME");
                lobDaten1.Add(m_bkto);
                lon_ID_BKTO = Comand.UpdateDataGetId("STAM_BKTO", lsWhere1, lobDaten1, "ID_BKTO");
            }
            else
            {
                lon_ID_BKTO = null;
            }

            #region NSTA Speichern

            List<string> lsDaten = new List<string>();
            List<object> lobDatenB = new List<object>();
            lsDaten.Add("CH_TYP_RB");
            lobDatenB.Add(str_RechnungBeleg);

            lsDaten.Add("STARTRUFNUMMER");
            lobDatenB.Add(e_rufnummer);
            lsDaten.Add("RFN_ID");
            lobDatenB.Add(lon_ID_RFN);
            lsDaten.Add("FKTO");
            lobDatenB.Add(m_fkto);
            lsDaten.Add("BKTO_ID");
            if (lon_ID_BKTO.HasValue)
                lobDatenB.Add(lon_ID_BKTO.Value);
            else
                lobDatenB.Add(DBNull.Value);
            lsDaten.Add("RENU");
            lobDatenB.Add(m_renu);
            if (m_datum.HasValue)
            {

                lsDaten.Add("DA_RECHDATUM");

                // The date is stored as a short date string in the current culture.
                lobDatenB.Add(m_datum.Value.ToShortDateString());
            }
            else
            {
                doError("Kein RechnungsDatum gesetzt!");
                System.Console.WriteLine("Kein RechnungsDatum gesetzt!");
                throw new Exception("Kein RechnungsDatum gesetzt!");
            }
            lsDaten.Add("CH_RECHJAHR");
            lobDatenB.Add(sm_RechJahr);
            lsDaten.Add("CH_RECHMONAT");
            lobDatenB.Add(sm_RechMonat);

            lon_ID_NSTA = Comand.UpdateDataGetId("NSTA_JJJJ_KENNUNG", lsDaten, lobDatenB, "ID_NSTA");
            // Runs for every row, so each invoice year and month has its info row checked.
            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat, Comand);

            // The link to the EDI file is only written when the base class holds that file's id,
            // and the insert happens only when getIDbyString returns a negative value for this
            // NSTA and file pair.
            if (lon_IDausEDI_DATEI.HasValue == true)
            {
                List<string> LSDaten = new List<string>();
                List<object> lobDatenE = new List<object>();
                LSDaten.Add("NSTA_ID");
                lobDatenE.Add(lon_ID_NSTA);
                LSDaten.Add("RECH_EDI_ID");
                lobDatenE.Add(lon_IDausEDI_DATEI);
                if (Comand.getIDbyString("NSTA_JJJJ_EDI_DATEIEN", LSDaten.ToArray(), lobDatenE.ToArray(), "NSTA_ID") < 0)
                {
                    Comand.InsertData("NSTA_JJJJ_EDI_DATEIEN", LSDaten, lobDatenE);
                }
            }
            return lon_ID_NSTA;
            #endregion
        }

        /// <summary>
        /// Stores one number record, registers it in NSTA_JJJJ_Daten and adds a fee row with the
        /// line's total as variable amount, its VAT at the line rate, in the line's currency.
        /// </summary>
        private void NSTA_SPEICHERN()
        {
            lon_ID_NSTA =
                get_ID_NSTA("N");

            #region NSTA in Liste einfügen


            List<string> lsWhere = new List<string> { "NSTA_ID" };
            List<object> lobDatenB = new List<object> { lon_ID_NSTA };
            // Registers the record through InsertOrUpdateDataGetID keyed on NSTA_ID and keeps the
            // returned id.
            lslon_ID_NSTA.Add(Comand.InsertOrUpdateDataGetID("NSTA_JJJJ_Daten", lsWhere, lobDatenB, "NSTA_ID", "NSTA_ID", true));
            #endregion
            #region NSTA Gebühren

            // The line's total counts as variable amount. Example: 2.50 at 19 gives VAT 0.475 and
            // gross 2.975.
            decimal vD_MPay = 0.00M;

            // The taxable base is the whole total only when the rate is non-zero; at rate 0 a
            // total of 4.00 gives USTPFL 0, UST 0 and BRUTTO 4.00.
            decimal vD_USTPFL = deUmsatzsteuersatzD != 0 ? e_gpreis : 0.00M;
            decimal vD_FIX = 0.00M;
            decimal vD_VAR = e_gpreis;
            decimal vD_EIN = 0.00M;
            decimal vD_FREMD = 0.00M;
            decimal vD_RABATT = 0.00M;
            decimal vD_GUTSCHRIFT = 0.00M;

            decimal vD_USTFIX = 0.00M;
            // No rounding happens here: 10.00 at 7 gives 0.70, and other amounts keep every
            // decimal place the division produces.
            decimal vD_USTVAR = e_gpreis * deUmsatzsteuersatzD / 100;
            decimal vD_USTEIN = 0.00M;
            decimal vD_USTFREMD = 0.00M;
            decimal vD_USTRABATT = 0.00M;
            decimal vD_USTGUTSCHRIFT = 0.00M;

            // Only the variable part carries money, so VAR, NETTO and the line total are the same
            // value, and GESAMT equals BRUTTO.
            decimal vD_NETTO = e_gpreis;
            decimal vD_UST = vD_USTVAR;
            decimal vD_BRUTTO = vD_NETTO + vD_UST;
            decimal vD_GESAMT = vD_BRUTTO;

            List<string> lsWhere1 = new List<string>();
            List<object> lobDatenB1 = new List<object>();
            lsWhere1.Add("NSTA_ID");
            lobDatenB1.Add(lon_ID_NSTA);

            lsWhere1.Add("MKST");
            // MKST is written as a single space, not as an empty string.
            lobDatenB1.Add(" ");


            lsWhere1.Add("FIX");
            lobDatenB1.Add(vD_FIX);
            lsWhere1.Add("VAR");
            lobDatenB1.Add(vD_VAR);
            lsWhere1.Add("EIN");
            lobDatenB1.Add(vD_EIN);
            lsWhere1.Add("FREMD");
            lobDatenB1.Add(vD_FREMD);
            lsWhere1.Add("RABATT");
            lobDatenB1.Add(vD_RABATT);
            lsWhere1.Add("GUTSCHRIFT");
            lobDatenB1.Add(vD_GUTSCHRIFT);
            lsWhere1.Add("NETTO");
            lobDatenB1.Add(vD_NETTO);

            lsWhere1.Add("USTPFL");
            lobDatenB1.Add(vD_USTPFL);

            lsWhere1.Add("UST_FIX");
            lobDatenB1.Add(vD_USTFIX);
            lsWhere1.Add("UST_VAR");
            lobDatenB1.Add(vD_USTVAR);
            lsWhere1.Add("UST_EIN");
            lobDatenB1.Add(vD_USTEIN);
            lsWhere1.Add("UST_FREMD");
            lobDatenB1.Add(vD_USTFREMD);
            lsWhere1.Add("UST_RABATT");
            lobDatenB1.Add(vD_USTRABATT);
            lsWhere1.Add("UST_GUTSCHRIFT");
            lobDatenB1.Add(vD_USTGUTSCHRIFT);
            lsWhere1.Add("UST");
            lobDatenB1.Add(vD_UST);
            lsWhere1.Add("BRUTTO");
            lobDatenB1.Add(vD_BRUTTO);

            lsWhere1.Add("MPAY");
            lobDatenB1.Add(vD_MPay);
            lsWhere1.Add("UEBERTRAG");
            lobDatenB1.Add(0.00M);
            lsWhere1.Add("GESAMT");
            lobDatenB1.Add(vD_GESAMT);

            lsWhere1.Add("WAEHRUNG");
            lobDatenB1.Add(m_waehrung);

            // Inserts a fee row on every call with no check for an earlier one, so rows that share
            // one NSTA id each add their own fee row.
            lslon_ID_NSTA_JJJJ_GEB.Add(Comand.InsertDataGetNewId("NSTA_JJJJ_GEBUEHREN", lsWhere1, lobDatenB1, "ID_NSTA_JJJJ_GEB"));
            #endregion
        }

        protected override void initKonverter()
        {
            // Wird nicht initialisiert.
        }

        public override void doCSVDatei()
        {
            // Definiere die Trennzeichen zwischen Spalten und Zeilen.
            cST = "\n";
            cRI = "/r";
            cDES = ",";

            // Gebe diese Trennzeichen weiter.
            // Mit obigen Trennzeichen beginnt die CSV-Bearbeitung.
            doCSVDatei(cST, cRI, cDES);
        }

        /// <summary>
        /// Makes sure NST_AUSW_VIEW_INFO has a row for the year and month: it selects by both
        /// within the base transaction and inserts one only when none is found.
        /// </summary>
        protected void SetzeINFOTabellen(string str_Jahr, string str_Monat, cmd_BASIS _Comand)
        {

            // Pads a one-digit month, so 4 becomes 04; EDIZeile already passes two digits, so this
            // only matters for other callers.
            if (str_Monat.Length == 1)
            {
                str_Monat = "0" + str_Monat;
            }

            List<dbp_Parameter_BASIS> lsDaten = new List<dbp_Parameter_BASIS>();

            dbp_Parameter_BASIS pJahr = new dbp_Parameter_BASIS("@str_Jahr", "CH_RECHJAHR", DbType.String) { Value = str_Jahr };
            lsDaten.Add(pJahr);


            dbp_Parameter_BASIS pMonat = new dbp_Parameter_BASIS("@str_Monat", "CH_RECHMONAT", DbType.String) { Value = str_Monat };
            lsDaten.Add(pMonat);

            DataTable dt = _Comand.LoadDataTable("Select ID_AUSW_VIEW_INFO FROM NST_AUSW_VIEW_INFO WHERE CH_RECHJAHR = @str_Jahr AND CH_RECHMONAT = @str_Monat", lsDaten, transaction);

            if (dt.Rows.Count == 0)
            {
                // The same parameter list supplies the inserted values, since each parameter names
                // its column.
                long lon_ID_INFO = _Comand.InsertDataGetNewId("NST_AUSW_VIEW_INFO", lsDaten, "ID_AUSW_VIEW_INFO");

            }
        }
    }
}
