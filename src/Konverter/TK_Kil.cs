/*
 * Converts a delimited input file of charge lines into database rows for one supplier tag, "KIL".
 * Each line with at least five fields becomes one EPOS position row and one EPOS_TEXT row, and the
 * line's period and price are read from fixed field positions. Consecutive lines with the same
 * account (field 1) share one invoice header in RECH_JJJJ_KENNUNG. That header is created lazily
 * through get_ID_Rech when lon_ID_Rech is 0. After the file is processed, build_Belege_aus_EPOS
 * sums the stored positions per invoice and writes or updates one RECH_JJJJ_GEBUEHREN row for each
 * invoice. The Comand object opened in Initaliesiere carries all database access, and doWork
 * closes its connection at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using Brivevik.TELIS.DB.DP.pFB;
using Brivevik.TELIS.GL;
using TEL_Konverter.DB;
using System.Linq;
using System.Windows.Forms;

namespace Brivevik.TELIS.Konverter
{
    public class TK_Kil : Konverter
    {
        /// <summary>
        /// Database command wrapper created in Initaliesiere; every query, insert and update in
        /// this class goes through it, so Initaliesiere must run before any other method.
        /// </summary>
        private cmd_BASIS Comand;

        public bool bo_Nutze_MS_DB { get; set; }
        protected string m_fkto = string.Empty;
        protected string m_fkto_temp = string.Empty;
        protected string m_fktoSchreiben = string.Empty;
        protected string m_kundennr = string.Empty;
        protected string m_Vertragspartnernummer = string.Empty;
        protected string m_bkto = string.Empty;
        protected string m_KST = string.Empty;
        protected string m_feld2 = string.Empty;
        protected string m_feld5 = string.Empty;
        /// <summary>
        /// Flags and values for the invoice level (m_) and the position level (e_); the e_ fields
        /// are reset after every stored position, the m_ fields only by leereSpeicher.
        /// </summary>
        protected bool bm_erstre = false;
        protected bool bm_schlussre = false;
        protected bool bm_aenderung = false;
        protected string m_rechendate = string.Empty;
        protected DateTime? e_vondate = null;
        protected DateTime? e_bisdate = null;
        protected bool be_erstre = false;
        protected bool be_schlussre = false;
        protected bool be_aenderung = false;
        protected string e_fg_nr = string.Empty;
        protected long e_verbindung = 0;
        protected long e_menge = 0;
        protected string e_text = string.Empty;
        protected decimal e_epreis = 0.00m;
        protected decimal e_gpreis = 0.00m;
        protected string m_waehrung = string.Empty;
        protected DateTime? m_datum = null;
        protected DateTime? m_vondate = null;
        protected DateTime? m_bisdate = null;
        protected DateTime? m_zdatum = null;
        protected string m_renu = string.Empty;
        /// <summary>
        /// Tag written as CH_RFN into the EPOS_CTPF and EPOS_CTGGRUPPE lookup rows.
        /// </summary>
        protected string m_rfn = "KIL";
        protected string m_hauptrfn = string.Empty;
        protected string e_pf = string.Empty;
        protected List<string> ls_ZusatzText = new List<string>();
        protected string e_meinheit = string.Empty;
        protected string e_rufnummer = string.Empty;
        protected string e_rufnummertext = string.Empty;
        protected string e_referenz = string.Empty;
        protected string r_einh = string.Empty;
        protected string r_von = string.Empty;
        protected string r_bis = string.Empty;
        protected string r_proz = "0";

        protected string h_rfn;
        protected string sm_RechJahr;
        protected string sm_RechMonat;
        protected string sM_Datum;
        protected string sM_VonDate;
        protected string sM_BisDate;
        protected string sM_zDatum;
        protected string sM_ZahlungsArt;
        /// <summary>
        /// Numeric charge group set per line in EDIZeile; se_ggruppe is the text alternative and is
        /// only used when this is null.
        /// </summary>
        protected int? ie_ggruppe = null;
        protected string se_ggruppe = null;
        protected decimal deUmsatzsteuersatzD = 0.00m;


        private long lon_ID_Rech;           // Primärschlüssel = Auto-Generator
        private long lon_ID_RFN;            // Primärschlüssel = Auto-Generator
        private long? lon_ID_BKTO = null;
        private long lon_ID_EPOS;           // Primärschlüssel = Auto-Generator
        protected string sEDIDatei;
        protected StreamWriter fEDIAllesDatei;
        protected StreamWriter fEDIDeckblattDatei;
        protected StreamWriter fEDIBelegDatei;
        protected List<string> lsEDIBelege = new List<string>();
        /// <summary>
        /// One entry per stored EPOS row, so the same invoice ID appears once for every position
        /// that belongs to it.
        /// </summary>
        private List<long> lslon_ID_Rech = new List<long>();
        private List<long> lslon_ID_EPOS = new List<long>();
        private bool _bSichtbar = false;

        /// <summary>
        /// Builds its own connection and runs the whole conversion of _sDatei inside the
        /// constructor, with log and EDI paths set to the current directory.
        /// </summary>
        public TK_Kil(
          string _sDatei,
          bool bo_Nutze_MS_DB
        ) : base(new GL_Connection(bo_Nutze_MS_DB).Connection, "KIL", bo_Nutze_MS_DB, new KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            str_DateiEndungKonvertiert = "K";
            Initaliesiere(".", ".", ".", new GL_Connection(bo_Nutze_MS_DB).Connection);
            doWork(_sDatei);
        }

        /// <summary>
        /// Only sets paths and opens the database; no file is processed until the caller starts a
        /// conversion.
        /// </summary>
        public TK_Kil(
          string strPfad_ELFE,
          string strPfad_EDIS,
          string strPfad_LOGS,
          DbConnection Con,
          bool bo_Nutze_MS_DB
        ) : base(Con, "KIL", bo_Nutze_MS_DB, new KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);
        }
        /// <summary>
        /// Like the first constructor but with caller-supplied EDI and log paths; bSichtbar selects
        /// a message box instead of console output at the end.
        /// </summary>
        public TK_Kil(
          string _sDatei,
          string strPfad_EDIS,
          string strPfad_LOGS,
          DbConnection Con, bool bSichtbar,
          bool bo_Nutze_MS_DB
        ) : base(Con, "KIL", bo_Nutze_MS_DB, new KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Initaliesiere(".", strPfad_EDIS, strPfad_LOGS, Con);
            _bSichtbar = bSichtbar;
            str_DateiEndungKonvertiert = "K";
            doWork(_sDatei);
        }


        protected void Initaliesiere(
                string strPfad_ELFE,
                string strPfad_EDIS,
                string strPfad_LOGS,
                DbConnection Con
              )
        {
            str_DateiEndungKonvertiert = "K";

            // Normalises each path to end in a backslash, so "." becomes ".\\" and file names can
            // be appended directly.
            if (!strPfad_ELFE.EndsWith("\\")) strPfad_ELFE = strPfad_ELFE + "\\";
            if (!strPfad_EDIS.EndsWith("\\")) strPfad_EDIS = strPfad_EDIS + "\\";
            if (!strPfad_LOGS.EndsWith("\\")) strPfad_LOGS = strPfad_LOGS + "\\";

            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            this.strPfad_ELFE = strPfad_ELFE;
            this.strPfad_EDIS = strPfad_EDIS;
            this.strPfad_LOGS = strPfad_LOGS;

            // Input file pattern: any extension starting with M followed by two characters.
            str_DateiEndungVorKonvertieren = "*.M??";

            try
            {
                Comand = new cmd_BASIS(Con, bo_Nutze_MS_DB);
    
                Comand.Connection.Open();

                // Guards the case where Open returns without throwing but the connection is still
                // not open; the exception is caught below and only written to the console.
                if (Comand.Connection.State != System.Data.ConnectionState.Open)
                {
                    throw new Exception("Kein Verbindung zur Datenbank.[DTM_Konverter]");
                }
    
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            // Created after the try block, so it is built even when opening the connection failed.
            oDB_LOG = new DB_LOG_BASIS(Comand, bo_Nutze_MS_DB);
        }

        /// <summary>
        /// Fixed order: Start and doCSVDatei first so the EPOS rows and ID lists exist, then the
        /// per-invoice totals, then the finishing step, and only then is the connection closed,
        /// because those later steps still query the database.
        /// </summary>
        private void doWork(string _sDatei)
        {
            oLogDatei.Log(string.Empty);
            oLogDatei.Log("Start CSV Aufbereitung für TK Kiel für die Datei: " + _sDatei);
            Start(_sDatei);
            doCSVDatei();
            build_Belege_aus_EPOS();
            oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für TK Kiel ");
            KonvertierenErfolgreichFertig();
            Comand.Connection.Close();
            if (_bSichtbar)
            {
                MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für TK Kiel am " + System.DateTime.Now.ToString() + " Uhr ");
            }
            else
            {
                Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für TK Kiel am " + System.DateTime.Now.ToString() + " Uhr ");
            }
        }

        /// <summary>
        /// Sums the EPOS rows of the current file per invoice and stores the totals; it reads
        /// lslon_ID_Rech, so it must run after the positions were saved and before leereSpeicher
        /// clears that list.
        /// </summary>
        public void build_Belege_aus_EPOS()
        {
            string strCommand = string.Empty;
            // Takes the part after the last backslash; with no backslash LastIndexOf is -1, so the
            // start is 0 and the length is the full length, e.g. "A.M01" stays "A.M01".
            string strDatei = sDatei_Orginal.Substring(sDatei_Orginal.LastIndexOf(@"\") + 1, sDatei_Orginal.Length - sDatei_Orginal.LastIndexOf(@"\") - 1);
            strCommand = strCommand + "SELECT RECH_ID, KUNDENNR, EXDATE, SUM( GPREIS ) as SummeGPreis, SUM(  MENGE * EPREIS ) as SummeEPreis, EDINAME as EDINAME";
            strCommand = strCommand + " FROM EPOS";
            // Single quotes in the file name are doubled so the name can sit inside the SQL
            // literal.
            strCommand = strCommand + " WHERE EDINAME = '" + strDatei.Replace("'", "''") + "'";
            // Grouping also by KUNDENNR and EXDATE can yield several rows for one RECH_ID; only
            // the first of them is used below.
            strCommand = strCommand + " GROUP BY RECH_ID, KUNDENNR, EXDATE, EDINAME";
            strCommand = strCommand + " ORDER BY RECH_ID";
            DataTable dt = Comand.LoadDataTable( strCommand );
            // Only SummeEPreis and SummeGPreis are filled from the query; every other amount here
            // stays 0.00 and is written as zero.
            decimal deEINSprg =   0.00m;
            decimal deAUFTRZeu = 0.00m;
            decimal deGEBUEhb = 0.00m;
            decimal deGEBUEpf = 0.00m;
            decimal deGEBUEob = 0.00m;
            decimal deVARpfv = 0.00m;
            decimal deVARueb = 0.00m;
            decimal deMPAYsub = 0.00m;
            decimal deMNETzbt = 0.00m;
            decimal deBRUTTobt = 0.00m;
            decimal deUSTzbt = 0.00m;
            decimal deUSTPFLzbt = 0.00m;
            decimal deUST1zbt = 0.00m;
            decimal deUST2zbt = 0.00m;
            decimal deUST3zbt = 0.00m;
            decimal deUST4zbt = 0.00m;
            decimal deUST5zbt = 0.00m;
            decimal deUST6zbt = 0.00m;
            decimal deUST7zbt = 0.00m;
            decimal deGESAMTzbt = 0.00m;

            // Runs once per stored position, so an invoice with three positions is written once
            // and then updated twice with the same totals.
            foreach (long lngID in lslon_ID_Rech)
            {
                DataRow[] foundRows;
                // Relies on at least one grouped row for every ID in the list; an empty result
                // would make foundRows[0] throw.
                foundRows = dt.Select("RECH_ID = " + lngID.ToString());
                // Example: positions 1 × 12.50 and 1 × 7.50 give SummeEPreis 20.00, stored as VAR,
                // and SummeGPreis 20.00, stored as NETTO.
                deMPAYsub = Convert.ToDecimal(foundRows[0]["SummeEPreis"]);
                deMNETzbt = Convert.ToDecimal(foundRows[0]["SummeGPreis"]);
                List<string> lsSpalten = new List<string>();
                List<object> lsWerte = new List<object>();
                lsSpalten.Add("RECH_ID");
                lsWerte.Add(lngID);
                lsSpalten.Add("MKST");
                lsWerte.Add("0");
                lsSpalten.Add("ALIB");
                lsWerte.Add(deAUFTRZeu);
                lsSpalten.Add("MPAY");
                lsWerte.Add(deEINSprg);
                lsSpalten.Add("FIX");
                lsWerte.Add(deGEBUEhb);
                lsSpalten.Add("UST_FIX");
                lsWerte.Add(deUST1zbt);
                lsSpalten.Add("VAR");
                lsWerte.Add(deMPAYsub);
                lsSpalten.Add("UST_VAR");
                lsWerte.Add(deUST2zbt);
                lsSpalten.Add("FREMD");
                lsWerte.Add(deGEBUEob);
                lsSpalten.Add("UST_FREMD");
                lsWerte.Add(deUST4zbt);
                lsSpalten.Add("RABATT");
                lsWerte.Add(deGEBUEpf);
                lsSpalten.Add("UST_RABATT");
                lsWerte.Add(deUST5zbt);
                lsSpalten.Add("GUTSCHRIFT");
                lsWerte.Add(deVARpfv);
                lsSpalten.Add("UST_GUTSCHRIFT");
                lsWerte.Add(deUST6zbt);
                lsSpalten.Add("EIN");
                lsWerte.Add(deVARueb);
                lsSpalten.Add("UST_EIN");
                lsWerte.Add(deUST3zbt);
                lsSpalten.Add("NETTO");
                lsWerte.Add(deMNETzbt);
                lsSpalten.Add("USTPFL");
                lsWerte.Add(deUSTPFLzbt);
                lsSpalten.Add("UST");
                lsWerte.Add(deUSTzbt);
                lsSpalten.Add("BRUTTO");
                lsWerte.Add(deBRUTTobt);
                lsSpalten.Add("UEBERTRAG");
                lsWerte.Add(deUST7zbt);
                lsSpalten.Add("GESAMT");
                lsWerte.Add(deGESAMTzbt);
                lsSpalten.Add("WAEHRUNG");
                lsWerte.Add(m_waehrung);
                // The first column value is the invoice ID; a negative result from the lookup
                // means no row exists yet, so it is inserted, otherwise the existing row is
                // overwritten.
                if (Comand.getIDbyID("RECH_JJJJ_GEBUEHREN", lsSpalten.ToArray()[0].ToString(), (long)lsWerte.ToArray()[0], "RECH_ID") < 0)
                {
                    Comand.InsertData("RECH_JJJJ_GEBUEHREN", lsSpalten, lsWerte);
                }
                else
                { 
                    Comand.UpdateData("RECH_JJJJ_GEBUEHREN", lsSpalten, lsWerte, "RECH_ID", lngID); 
                }

            }

        }

        /// <summary>
        /// Clears the invoice state after the base preparation so each file starts with a new
        /// invoice and empty ID lists.
        /// </summary>
        protected override void vorVerarbeitung()
        {
            base.vorVerarbeitung();
            leereSpeicher();
        }

        /// <summary>
        /// Calls build_Belege_aus_EPOS before the base finishing step; because doWork also calls it
        /// just before, the totals are written and then updated once more.
        /// </summary>
        public override void KonvertierenErfolgreichFertig()
        {
            build_Belege_aus_EPOS();
            base.KonvertierenErfolgreichFertig();
            oLogDatei.Log("Fertig mit Aufbereitung der " + sDatei_Orginal + " für TK Kiel ");
        }

        /// <summary>
        /// Resets invoice-level state; lon_ID_Rech = 0 forces the next stored position to create a
        /// new invoice header, while m_fkto_temp keeps its value.
        /// </summary>
        private void leereSpeicher()
        {
            m_fkto = string.Empty;
            m_kundennr = string.Empty;
            m_bkto = string.Empty;
            m_KST = string.Empty;
            m_feld2 = string.Empty;
            m_feld5 = string.Empty;
            bm_erstre = false;
            bm_schlussre = false;
            bm_aenderung = false;
            m_rechendate = string.Empty;
            m_datum = null;
            m_vondate = null;
            m_bisdate = null;
            m_waehrung = string.Empty;
            m_renu = string.Empty;
            m_hauptrfn = string.Empty;
            sM_zDatum = null;
            lon_ID_EPOS = 0;
            lslon_ID_EPOS.Clear();
            lon_ID_Rech = 0;
            lslon_ID_Rech.Clear();
        }

        protected override long? get_ID_EDI_DATEI(string str_Datei)
        {
            return get_ID_EDI_DATEI(str_Datei, Comand);
        }

        public override DialogResult KonfiguriereKonverter(string strTitel)
        {
            return MessageBox.Show("Konverter Kiel");
        }

        protected override void DeleteCurrentFileFromTheFileList()
        {
            DeleteCurrentFileFromTheFileList(Comand);
        }

        /// <summary>
        /// Handles one split input line: fields 0 to 4 are period, account, article number, text
        /// and price; lines with fewer than five fields are skipped.
        /// </summary>
        public override void EDIZeile(List<String> sEdiZeile, long lonEdiZeile)
        {
            if (sEdiZeile.Count < 5)
                return;

            try
            {
                // Same file-name extraction as in build_Belege_aus_EPOS; the bare name becomes the
                // invoice number.
                string strDatei = sDatei_Orginal.Substring(sDatei_Orginal.LastIndexOf(@"\") + 1, sDatei_Orginal.Length - sDatei_Orginal.LastIndexOf(@"\") - 1);
                m_renu = strDatei;
                // Field 0 starts with YYMM; e.g. "2403" gives year "2024" and month "03".
                sm_RechJahr = "20" + sEdiZeile[0].Substring(0, 2);
                sm_RechMonat = sEdiZeile[0].Substring(2, 2);
                m_fkto = sEdiZeile[1];
                e_fg_nr = sEdiZeile[2];
                m_bkto = null;
                e_menge = 1;
                e_text = sEdiZeile[3];
                // Quantity is fixed to 1, so unit price and total price are the same value;
                // Convert.ToDecimal parses with the current culture's decimal separator.
                e_epreis = Convert.ToDecimal(sEdiZeile[4]);
                e_gpreis = Convert.ToDecimal(sEdiZeile[4]);
                deUmsatzsteuersatzD = 0;
                // For month 03 of 2024 the invoice date and period start are 2024-03-01 and the
                // period end is 2024-03-31, using DaysInMonth so February in leap years ends on
                // the 29th.
                m_datum = new DateTime(Convert.ToInt32(sm_RechJahr), Convert.ToInt32(sm_RechMonat), 1);
                e_vondate = new DateTime(Convert.ToInt32(sm_RechJahr), Convert.ToInt32(sm_RechMonat), 1);
                e_bisdate = new DateTime(Convert.ToInt32(sm_RechJahr), Convert.ToInt32(sm_RechMonat), DateTime.DaysInMonth(Convert.ToInt32(sm_RechJahr), Convert.ToInt32(sm_RechMonat)));
                e_pf = string.Empty;

                // The text field selects the charge group: Deutschland 50, Mobilfunk 51, Weltweit
                // 52, and Unbekannt or any other text 53.
                if (sEdiZeile[3].Equals("Deutschland")) { ie_ggruppe = 50; }
                else if (sEdiZeile[3].Equals("Weltweit")) { ie_ggruppe = 52; }
                else if (sEdiZeile[3].Equals("Mobilfunk")) { ie_ggruppe = 51; }
                else if (sEdiZeile[3].Equals("Unbekannt")) { ie_ggruppe = 53; }
                else { ie_ggruppe = 53; }
                
                // The list is cleared in EPOS_SPEICHERN after each position, so each position gets
                // this one text row.
                ls_ZusatzText.Add(sEdiZeile[3]);
                m_waehrung = "EUR";
                e_meinheit = "1";
                e_rufnummer = sEdiZeile[1];
                h_rfn = "MVV";
            }
            catch (Exception ex)
            {
                // A parse error stops the run and returns before anything is stored for this line.
                bStoppen = true;
                doError(ex.Message);
                return;
            }
            // A change of account ends the current invoice: with lon_ID_Rech at 0 the next save
            // creates a new header, while equal consecutive accounts keep adding positions to the
            // same one.
            if (!m_fkto.Equals(m_fkto_temp))
               lon_ID_Rech = 0; 
            m_fkto_temp = m_fkto;
            EPOS_SPEICHERN();
        }

        /// <summary>
        /// Creates or finds the invoice header and returns its ID; str_RechnungBeleg "R" stores
        /// m_bkto as FKTO, any other value stores m_fkto.
        /// </summary>
        private long get_ID_Rech(string str_RechnungBeleg)
        {
            List<string> lsSpalten = new List<string>();
            List<object> lsWerte = new List<object>();
            lsSpalten.Add("CH_RFN");
            lsWerte.Add(h_rfn);
            lsSpalten.Add("SERVICEPROVIDER_ID");
            lsWerte.Add(0);
            lsSpalten.Add("AUSKUNFTSSTELLE_ID");
            lsWerte.Add(0);
            // Gets the ID of the RECH_JJJJ_EDI_RFN row for h_rfn with provider and source IDs 0,
            // used as RFN_ID of the header.
            lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", lsSpalten, lsWerte, "ID_RFN");
            lon_ID_BKTO = null;
            List<string> lsSpalten1 = new List<string>();
            List<object> lsWerte1 = new List<object>();
            lsSpalten1.Add("CH_TYP_RB");
            lsWerte1.Add(str_RechnungBeleg);
            lsSpalten1.Add("RFN_ID");
            lsWerte1.Add(lon_ID_RFN);
            lsSpalten1.Add("FKTO");
            if (str_RechnungBeleg.Equals("R")) { lsWerte1.Add(m_bkto); }
            else { lsWerte1.Add(m_fkto); }
            lsSpalten1.Add("BKTO_ID");
            lsWerte1.Add(DBNull.Value);
            lsSpalten1.Add("RENU");
            lsWerte1.Add(m_renu);

            // An invoice date is required; without it the error is logged and the exception ends
            // the save of this position.
            if (m_datum != null)
            {
                lsSpalten1.Add("DA_RECHDATUM");
                lsWerte1.Add(((DateTime)(m_datum)).ToShortDateString());
            }
            else
            {
                doError("Kein RechnungsDatum gesetzt!");
                System.Console.WriteLine("Kein RechnungsDatum gesetzt!");
                throw (new Exception("Kein RechnungsDatum gesetzt!"));
            }

            lsSpalten1.Add("CH_RECHJAHR");
            lsWerte1.Add(sm_RechJahr);
            lsSpalten1.Add("CH_RECHMONAT");
            lsWerte1.Add(sm_RechMonat);
            // Also sets lon_ID_Rech, so later positions with the same account reuse this header
            // without another lookup.
            lon_ID_Rech = Comand.UpdateDataGetId("RECH_JJJJ_KENNUNG", lsSpalten1, lsWerte1, "ID_RECH");
            SetzeINFOTabellen(sm_RechJahr, sm_RechMonat, Comand);
            // Links the header to the EDI file record once; the lookup on both IDs prevents a
            // second link row for the same pair.
            if (lon_IDausEDI_DATEI != null)
            {
                List<string> lsSpalten2 = new List<string>();
                List<object> lsWerte2 = new List<object>();
                lsSpalten2.Add("RECH_ID");
                lsWerte2.Add((long)lon_ID_Rech);
                lsSpalten2.Add("RECH_EDI_ID");
                lsWerte2.Add((long)lon_IDausEDI_DATEI);
                if (Comand.getIDbyString("RECH_JJJJ_EDI_DATEIEN", lsSpalten2.ToArray(), lsWerte2.ToArray(), "RECH_ID") < 0)
                {
                    Comand.InsertData("RECH_JJJJ_EDI_DATEIEN", lsSpalten2, lsWerte2);
                }
            }
            return lon_ID_Rech;
        }


        /// <summary>
        /// Stores the current position, then resets the position fields whether or not a row was
        /// written.
        /// </summary>
        private void EPOS_SPEICHERN()
        {
            // When this base flag is set, positions are only counted and no row is written.
            if (bool_CountRecordsAfertECO)
            {
                lon_TooManyRecordsInEinzelposition++;
            }
            else
            {
                List<string> lsSpalten = new List<string>();
                List<object> lsWerte = new List<object>();

                lsSpalten.Add("RECH_ID");
                // Reuses the open invoice, or creates one of type "B" when none exists for the
                // current account.
                if (lon_ID_Rech != 0)
                {
                    lsWerte.Add(lon_ID_Rech);
                }
                else
                    lsWerte.Add(get_ID_Rech("B"));

                lsSpalten.Add("KUNDENNR");
                // m_bkto is set to null in EDIZeile, so this converter stores KUNDENNR as DBNull.
                if (m_bkto != null && !(m_bkto.Equals(string.Empty)))
                {
                    lsWerte.Add(m_bkto);
                }
                else
                    lsWerte.Add(DBNull.Value);

                if (e_fg_nr != null && !e_fg_nr.Equals(string.Empty))
                {
                    lsSpalten.Add("ARTIKELNR");
                    lsWerte.Add(e_fg_nr);
                }
                lsSpalten.Add("MENGE");
                lsWerte.Add(e_menge);
                if (e_text != null && !e_text.Equals(string.Empty))
                {
                    lsSpalten.Add("TEXT");
                    lsWerte.Add(e_text);
                }
                lsSpalten.Add("EPREIS");
                lsWerte.Add(e_epreis);
                lsSpalten.Add("GPREIS");
                lsWerte.Add(e_gpreis);
                lsSpalten.Add("UST");
                lsWerte.Add(deUmsatzsteuersatzD);
                if (e_vondate != null)
                {
                    lsSpalten.Add("VONDATUM");
                    lsWerte.Add(e_vondate.Value.ToShortDateString());
                }
                if (e_bisdate != null)
                {
                    lsSpalten.Add("BISDATUM");
                    lsWerte.Add(e_bisdate.Value.ToShortDateString());
                }
                // A product family is only looked up when e_pf is set; it is always empty here, so
                // this branch is skipped for lines from EDIZeile.
                if (!e_pf.Equals(string.Empty))
                {
                    List<string> lsSpaltengc = new List<string>();
                    List<object> lsWertegc = new List<object>();
                    lsSpaltengc.Add("CH_PRODFAM_IDS");
                    lsWertegc.Add(e_pf);
                    lsSpaltengc.Add("CH_RFN");
                    lsWertegc.Add(m_rfn);
                    // A negative ID means no lookup row was found or created, and the column is
                    // then left out.
                    long ecid = Comand.UpdateDataGetId("EPOS_CTPF", lsSpaltengc, lsWertegc, "ID_EPOS_CTPF");

                    if (ecid >= 0)
                    {
                        lsSpalten.Add("CH_PRODFAM_ID");
                        lsWerte.Add(ecid);
                    }
                }

                if (ie_ggruppe != null || se_ggruppe != null)
                {
                    List<string> lsSpaltenEECC = new List<string>();
                    List<object> lsWerteEECC = new List<object>();

                    if (ie_ggruppe != null)
                    {
                        lsSpaltenEECC.Add("CH_GEBGRUPPE_IDS");
                        // Formats the number as plain text, e.g. 50 becomes "50".
                        lsWerteEECC.Add(string.Format("{00}", ie_ggruppe));
                    }
                    else if (se_ggruppe != null)
                    {
                        // Names longer than eight characters are cut to eight for the ID with the
                        // full text in VC_NAME; names shorter than eight are used as they are; a
                        // name of exactly eight adds no ID column.
                        if (se_ggruppe.Length > 8)
                        {
                            lsSpaltenEECC.Add("CH_GEBGRUPPE_IDS");
                            lsWerteEECC.Add(se_ggruppe.Substring(0, 8));
                            lsSpaltenEECC.Add("VC_NAME");
                            lsWerteEECC.Add(se_ggruppe);
                        }
                        else if (se_ggruppe.Length < 8)
                        {
                            lsSpaltenEECC.Add("CH_GEBGRUPPE_IDS");
                            lsWerteEECC.Add(se_ggruppe);
                        }
                    }
                    lsSpaltenEECC.Add("CH_RFN");
                    lsWerteEECC.Add(m_rfn);

                    long ecid = Comand.UpdateDataGetId("EPOS_CTGGRUPPE", lsSpaltenEECC, lsWerteEECC, "ID_EPOS_GEBGRUPPE");

                    if (ecid >= 0)
                    {
                        lsSpalten.Add("CH_GEBGRUPPE_ID");
                        lsWerte.Add(ecid);
                    }
                }

                if (m_datum != null)
                {
                    lsSpalten.Add("EXDATE");
                    lsWerte.Add(((DateTime)m_datum).ToShortDateString());
                }
                if (!m_waehrung.Equals(string.Empty))
                {
                    lsSpalten.Add("WAEHRUNG");
                    lsWerte.Add(m_waehrung);
                }
                if (!e_meinheit.Equals(string.Empty))
                {
                    lsSpalten.Add("MEINHEIT");
                    lsWerte.Add(e_meinheit);
                }
                // Uses the line's number and falls back to m_hauptrfn only when the line has none.
                if (!e_rufnummer.Equals(string.Empty) || !(m_hauptrfn.Equals(string.Empty)))
                {
                    lsSpalten.Add("RUFNUMMER");
                    if (!e_rufnummer.Equals(string.Empty))
                    {
                        lsWerte.Add(e_rufnummer);
                    }
                    else
                        lsWerte.Add(m_hauptrfn);
                }
                if (!e_referenz.Equals(string.Empty))
                {
                    lsSpalten.Add("REFERENZ");
                    lsWerte.Add(e_referenz);
                }

                lsSpalten.Add("EDINAME");
                string strDatei = sDatei_Orginal.Substring(sDatei_Orginal.LastIndexOf(@"\") + 1, sDatei_Orginal.Length - sDatei_Orginal.LastIndexOf(@"\") - 1);
                lsWerte.Add(strDatei);
                // The new position ID is needed below as the owner of the text rows.
                lon_ID_EPOS = Comand.InsertDataGetNewId("EPOS", lsSpalten, lsWerte, "ID_EPOS");

                //Hole alle Texte und schreibe sie in die Datenbank
                List<string> lsSpalten1 = new List<string>();
                List<object> lsWerte1 = new List<object>();
                long lon_Position = 0;
                foreach (string Text in ls_ZusatzText)
                {
                    // Empty texts are skipped and do not advance the position counter, so stored
                    // positions stay 0, 1, 2 without gaps.
                    if (Text.Equals(string.Empty))
                    {
                        continue;
                    }

                    lsSpalten1.Add("EPOS_ID");
                    lsWerte1.Add(lon_ID_EPOS);
                    lsSpalten1.Add("VC_TEXT");
                    lsWerte1.Add(Text);
                    lsSpalten1.Add("IN_POSITION");
                    lsWerte1.Add(lon_Position);
                    Comand.InsertData("EPOS_TEXT", lsSpalten1, lsWerte1);
                    lon_Position = lon_Position + 1;
                    // Clearing after each insert keeps each text row to exactly these three
                    // columns.
                    lsSpalten1.Clear();
                    lsWerte1.Clear();
                }
                // Both lists grow together, so index i of each refers to the same stored position;
                // only the invoice list is read later.
                lslon_ID_EPOS.Add(lon_ID_EPOS);
                lslon_ID_Rech.Add(lon_ID_Rech);
            }

            e_vondate = null;
            e_bisdate = null;
            e_fg_nr = string.Empty;
            e_verbindung = 0;
            e_menge = 0;
            e_text = string.Empty;
            e_epreis = 0.00m;
            e_gpreis = 0.00m;
            e_pf = string.Empty;
            ls_ZusatzText.Clear();
            e_meinheit = string.Empty;
            e_referenz = string.Empty;
        }

        protected override void initKonverter()
        {
        }
    }
}
