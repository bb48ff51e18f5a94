/*
 * Reads an EDIFACT itemized-call file segment by segment and turns its line items into rows for
 * the EVN tables. A constructor given a file name runs doWork at once, which calls the base Start
 * and then lets EDIZeile handle the segments. EDIZeile moves through header, data and footer
 * states held in bKopf, bDaten and bFuss and hands each segment to an H_, D_ or S_ method, which
 * write into shared fields. SPEICHERN persists the collected line whenever the next LIN or the UNS
 * arrives after an MOA or DTM marked it pending. In MS SQL mode rows gather in the DataSet behind
 * Comand and SpeichernDataSet later bulk-copies them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using FirebirdSql.Data.FirebirdClient;
using Brivevik.TELIS.GL;
using Brivevik.TELIS.DB;
using Brivevik.TELIS.DB.DP.pFB;
using Brivevik.TELIS.DB.DP;
using System.Linq;
using System.Data.Common;
using TEL_Konverter.DB;

namespace Brivevik.TELIS.Konverter
{
	/// <summary>
	/// Comand must be created by Initaliesiere before any member touches the database, and every
	/// constructor calls it first.
	/// </summary>
	public class ARC_EVN_Konverter : Konverter
	{
		#region EVN Arcor Variable

		/// <summary>
		/// Shared command object. All reads, inserts and DataSet buffering go through it, and
		/// doWork closes its connection at the end of a file.
		/// </summary>
		private Brivevik.TELIS.DB.DP.pFB.cmd_BASIS Comand = null;
		public string str_Konverterversion = "8.1.0.1";
		public DateTime TS_Konverterstand = new DateTime(2023, 2, 8, 17, 15, 0);
		public string str_EdifactVersion = "Dokument-Version: 1.16";

		protected bool bABBV = false;
		protected bool bELSY = false;
		protected bool bTTDN = false;

		/// <summary>
		/// The getter dereferences Comand, so it can only be read after Initaliesiere has run.
		/// </summary>
		public System.Data.DataSet ds_Ziel { get { return Comand.ds; } }

		public DateTime dt_Startzeit { get; set; }

		public DateTime dt_Endzeit { get; set; }

		public bool bo_Nutze_MS_DB { get; set; }

		protected string sVersion = string.Empty;
		public string sZeileUNH = null;
		protected string sUNH = string.Empty;
		/// <summary>
		/// While true, EDIZeile ignores segments until a UNT. doWork and initKonverter set it to
		/// false.
		/// </summary>
		protected bool bIAR;

		protected bool bsofortgut = false;
		protected string sH_FTX = string.Empty;

		/// <summary>
		/// H_UNH and H_DTM append messages here, while an ERROR segment replaces the whole text in
		/// EDIZeile.
		/// </summary>
		public string sError;

		/// <summary>
		/// First component of UNH element 4. It is kept across messages, so a later UNH without
		/// element 4 leaves the earlier value in place.
		/// </summary>
		public string SequenceOfTransfers;

		public string FirstAndLastTransfer;

		/// <summary>
		/// EDIZeile counts every UNH and UNZ, whatever the parser state, and isVollstaendig
		/// compares the two counts.
		/// </summary>
		public int iUNH;

		public int iUNZ;

		protected string h_rfn = null;

		/// <summary>
		/// Parser state for EDIZeile: header until the first LIN, data until UNS, footer until UNT,
		/// then header again.
		/// </summary>
		protected bool bKopf;
		protected bool bDaten;
		protected bool bFuss;
		protected string sKennung;

		protected List<string> ls_Adress_SE;
		/// <summary>
		/// H_NAD sets all four address IDs to 0 on every NAD. SPEICHERN passes the SE and PK IDs
		/// into the RECH_JJJJ_EDI_RFN row.
		/// </summary>
		protected long lon_Adress_SE_ID;
		protected List<string> ls_Adress_BY;
		protected long lon_Adress_BY_ID;
		protected List<string> ls_Adress_IV;
		protected long lon_Adress_IV_ID;
		protected List<string> ls_Adress_PK;
		protected long lon_Adress_PK_ID;
		protected List<string> ls_Bank_SE;
		protected List<string> ls_Bank_SEBK;
		protected List<string> ls_Bank_IV;
		protected List<string> ls_Bank_IVBK;

		protected string sTelefon;
		protected string sFax;
		protected string sMail;
		protected string sInternet;

		/// <summary>
		/// Header VAT rate from H_TAX. EDIZeile copies it into deUmsatzsteuersatzD before each data
		/// MOA, so a rate read by D_TAX lasts only until the next MOA.
		/// </summary>
		protected decimal deUmsatzsteuersatzH;
		protected decimal deUmsatzsteuersatzD;
		protected decimal deUmsatzsteuerDritte;

		/// <summary>
		/// Billing year and month as text, taken by H_DTM from the first four and the next two
		/// characters of a yyyyMMdd value. They key the EVN rows and the EVN_VIEW_INFO check.
		/// </summary>
		protected string sm_RechJahr;
		protected string sm_RechMonat;
		protected string sM_Datum;
		protected string sM_VonDate;
		protected string sM_BisDate;
		protected string sM_zDatum;
		protected string sM_Faellig;

		protected string sEDIDatei;

		private long lon_ID_EVN;
		private long lon_ID_EVN_TARIFZEIT;
		private long lon_ID_EVN_TBEREICH;
		private long lon_ID_EVN_CARRIER;
		private long lon_ID_RFN;
		private long lon_ID_Material;

		protected string m_HrffFC = string.Empty;
		protected string m_HrffVA = string.Empty;
		protected string m_HrffAHO = string.Empty;
		protected string m_HrffALV = string.Empty;
		protected string m_HrffXA = string.Empty;
		protected string m_HrffAHL = string.Empty;
		protected string m_HrffACF = string.Empty;
		protected string m_HrffAHM = string.Empty;
		protected string rff_RENU = string.Empty;
		protected string m_HrffZZZ = string.Empty;
		protected string m_HrffCN = string.Empty;
		protected string m_HrffAGB = string.Empty;
		protected string m_HrffAKI = string.Empty;
		protected string m_HrffABO = string.Empty;
		protected string m_HrffAGT = string.Empty;
		protected string m_HrffSZ = string.Empty;
		protected string m_HrffABU = string.Empty;

		/// <summary>
		/// Line level that D_LIN reads from the last component of a LIN. D_RFF uses level 0 to
		/// replace m_fkto and level 1 to append to it.
		/// </summary>
		protected int iStufe = 0;

		protected bool brechnung = true;

		/// <summary>
		/// S_MOA and D_MOA multiply every amount by this sign factor, except amounts with qualifier
		/// 25.
		/// </summary>
		protected int vorzeichen = 1;

		protected string datt = string.Empty;

		/// <summary>
		/// D_MOA and D_DTM set this flag. While it is true, EDIZeile calls SPEICHERN when the next
		/// LIN or the UNS arrives, and SPEICHERN clears it again.
		/// </summary>
		protected bool bSpeichern = false;
		protected bool bEpSpeichern = false;

		protected string m_fkto = string.Empty;
		protected string m_kundennr = string.Empty;
		protected string m_bkto = string.Empty;
		protected string m_KST = string.Empty;
		protected string m_feld2 = string.Empty;
		protected string m_feld3 = string.Empty;
		protected string m_feld4 = string.Empty;
		protected string m_feld5 = string.Empty;
		protected bool bm_erstre = false;
		protected bool bm_schlussre = false;
		protected bool bm_aenderung = false;
		protected string m_rechendate = string.Empty;
		/// <summary>
		/// A BGM with code 130 sets this from h_rfn. SPEICHERN compares it with "383", and S_MOA
		/// and D_LIN compare it with "EMM".
		/// </summary>
		protected string m_rfn = string.Empty;
		protected decimal m_mpay = 0.00M;
		protected decimal m_fix = 0.00M;
		protected decimal m_var = 0.00M;
		protected decimal m_ein = 0.00M;
		protected decimal m_fremd = 0.00M;
		protected decimal m_rabatt = 0.00M;
		protected decimal m_gutschrift = 0.00M;
		protected decimal m_netto = 0.00M;
		protected decimal m_ustpfl = 0.00M;
		protected decimal m_ustfix = 0.00M;
		protected decimal m_ustvar = 0.00M;
		protected decimal m_ustein = 0.00M;
		protected decimal m_ustfremd = 0.00M;
		protected decimal m_ustrabatt = 0.00M;
		protected decimal m_ustgutschr = 0.00M;
		protected decimal m_ust = 0.00M;
		protected decimal m_brutto = 0.00M;
		protected decimal m_uebertrag = 0.00M;
		protected decimal m_gesamt = 0.00M;

		protected DateTime? m_datum = null;
		protected DateTime? m_vondate = null;
		protected DateTime? m_bisdate = null;
		protected DateTime? m_zdatum = null;
		protected string sM_Tarifzeit = string.Empty;
		protected string sM_TarifzeitText = string.Empty;
		protected string sM_TarifBereich = string.Empty;
		protected string sM_TarifBereichText = string.Empty;
		protected string m_waehrung = string.Empty;
		protected string m_renu = string.Empty;
		protected string sM_renu = string.Empty;
		protected string m_hauptrfn = string.Empty;
		protected DateTime? m_faellig = null;
		protected string m_zahlart = string.Empty;

		protected DateTime? e_vondate = null;
		protected DateTime? e_bisdate = null;
		protected bool be_erstre = false;
		protected bool be_schlussre = false;
		protected bool be_aenderung = false;
		/// <summary>
		/// Duration in minutes, computed by D_DTM for qualifier 48. leereSpeicher resets it after
		/// each saved line.
		/// </summary>
		protected decimal e_Dauer = 0.00M;
		protected string e_fg_nr = string.Empty;
		protected long e_verbindung = 0;
		/// <summary>
		/// Quantity from D_QTY, scaled to minutes for the HOU and SEC units.
		/// </summary>
		protected long e_menge = 0;
		protected string e_text = string.Empty;
		protected decimal e_epreis = 0.00M;
		protected decimal e_gpreis = 0.00M;
		protected string e_pf = string.Empty;
		protected int ie_ggruppe = 0;
		/// <summary>
		/// Free-text lines added by D_NAD, D_FTX, D_MOA and D_LIN.
		/// </summary>
		protected List<string> ls_ZusatzText = new List<string>();
		protected string e_meinheit = string.Empty;
		protected string e_rufnummer = string.Empty;
		protected string e_startrufnummer = string.Empty;
		protected string e_zielrufnummer = string.Empty;
		protected string e_Materialnummer = null;
		protected string e_Materialtext = null;
		protected string e_Ortsnetz = string.Empty;
		protected string e_zielort = string.Empty;
		protected string e_Startzeit = string.Empty;
		protected string e_Startdatum = string.Empty;
		protected string e_referenz = string.Empty;

		protected string r_einh = string.Empty;
		protected string r_von = string.Empty;
		protected string r_bis = string.Empty;
		/// <summary>
		/// Percentage from the last PCD, kept as text. D_MOA qualifier 25 prints it in a discount
		/// note and then resets it to "0".
		/// </summary>
		protected string r_proz = "0";

		#endregion EVN Arcor Variable

		#region Waage
		/// <summary>
		/// When true, doWork reports completion in a message box instead of on the console. Only
		/// the third constructor sets it.
		/// </summary>
		private bool _bSichtbar = false;
		#endregion


		#region EVN Arcor Konstruktor

		///<aufwand>61-86 (86)</aufwand>
		public ARC_EVN_Konverter(string _sDatei, bool bo_Nutze_MS_DB)
			: base(new GL_Connection(bo_Nutze_MS_DB).Connection, "ERC", bo_Nutze_MS_DB, new KonvertierungsWeg())
		{
			// This must be stored before Initaliesiere, because Initaliesiere reads bo_Nutze_MS_DB
			// when it builds Comand.
			this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
			// All three paths default to the current directory. Comand gets a new GL_Connection of
			// its own, not the one handed to the base.
			Initaliesiere(".", ".", ".", new GL_Connection(this.bo_Nutze_MS_DB).Connection);
			str_DateiEndungKonvertiert = "Z";
			// The file is processed inside the constructor, so it is finished when construction
			// returns.
			doWork(_sDatei);
		}

		///<aufwand>111-120 (120)</aufwand>
		public ARC_EVN_Konverter(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con, bool bo_Nutze_MS_DB)
			: base(Con, "ERC", bo_Nutze_MS_DB, new KonvertierungsWeg())
		{
			this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
			Initaliesiere(strPfad_ELFE, strPfad_EDIS, strPfad_LOGS, Con);
			// doWork is not called here, so no file is processed during construction.
			str_DateiEndungKonvertiert = "Z";
		}

		///<aufwand>94-119 (119)</aufwand>
		public ARC_EVN_Konverter(string _sDatei, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con, bool bSichtbar, bool bo_Nutze_MS_DB)
			: base(Con, "ERC", bo_Nutze_MS_DB, new KonvertierungsWeg())
		{
			this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
			Initaliesiere(".", strPfad_EDIS, strPfad_LOGS, Con);
			// Stored before doWork runs, so the completion notice uses it.
			this._bSichtbar = bSichtbar;
			str_DateiEndungKonvertiert = "Z";
			doWork(_sDatei);
		}

		#endregion EVN Arcor Konstruktor

		#region EVN Arcor Initialisierer

		///<aufwand>136-161 (161)</aufwand>
		protected void Initaliesiere(string strPfad_ELFE, string strPfad_EDIS, string strPfad_LOGS, DbConnection Con)
		{
			this.strPfad_ELFE = strPfad_ELFE;
			this.strPfad_EDIS = strPfad_EDIS;
			this.strPfad_LOGS = strPfad_LOGS;

			this.strPfad_ELFE = strPfad_ELFE;
			this.strPfad_EDIS = strPfad_EDIS;
			this.strPfad_LOGS = strPfad_LOGS;

			// Pattern of the input files. Converted files get the "Z" ending that the constructors
			// set.
			str_DateiEndungVorKonvertieren = "*.ERC";

			try
			{
				Comand = new Brivevik.TELIS.DB.DP.pFB.cmd_BASIS(Con, bo_Nutze_MS_DB);
				// In MS SQL mode writes are buffered in Comand's DataSet instead of being sent to
				// the database. DS_SPEICHERN later bulk-copies them.
				if (bo_Nutze_MS_DB)
				{
					Comand.bo_SchreibeDS = true;
					Comand.bo_SchreibeZuDB = false;
				}
				Comand.Connection.Open();
				if (!(Comand.Connection.State == ConnectionState.Open))
				{
					throw new System.Exception("Kein Verbindung zur Datenbank.[ARC_EVN_Konverter]");
				}
			}
				
			catch (System.Exception i)
			{
				// A failed open is only printed. Construction goes on, and oDB_LOG is still
				// created over the same Comand.
				System.Console.WriteLine(i);
			}

			oDB_LOG = new DB_LOG_BASIS(Comand, bo_Nutze_MS_DB);
		}
		#endregion EVN Arcor Initialisierer

		#region EVN Arcor Funktion

		///<aufwand>171-239 (239)</aufwand>
		void doWork(string _sDatei)
		{
			// Resets the message counters and the parser flags so that EDIZeile starts in the
			// header state.
			iUNH = 0;
			iUNZ = 0;
			bIAR = false;
			bKopf = true;
			bDaten = false;
			bFuss = false;

			oLogDatei.Log(string.Empty);
			oLogDatei.Log("Start EDI Aufbereitung für EVN-T-Mobile für die Datei: " + _sDatei);
			// Start must run before the next line, which reads sDatei.
			Start(_sDatei);
			// Keeps the file name from after the last backslash up to and including the last dot.
			// For C:\in\abc.ERC the indexes are 5 and 9, so Substring(6, 4) gives "abc.", which is
			// then prefixed with strPfad_EDIS.
			sEDIDatei = strPfad_EDIS + sDatei.Substring(sDatei.LastIndexOf("\\") + 1, sDatei.LastIndexOf(".") - sDatei.LastIndexOf("\\"));
			oLogDatei.Log("Quell-Datei: " + sEDIDatei);
			doEDIDatei();
			oLogDatei.Log("Fertig mit Aufbereitung der " + _sDatei + " für EVN-T-Mobile ");
			KonvertierenErfolgreichFertig();
			// Closes the connection that Initaliesiere opened, once the file is finished.
			Comand.Connection.Close();

			if (_bSichtbar)
			{
				System.Windows.Forms.MessageBox.Show("Fertig mit Aufbereitung der " + _sDatei + " für EVN-Vodafone am " + DateTime.Now.ToString() + " Uhr ");
			}
			else
			{
				Console.WriteLine("Fertig mit Aufbereitung der " + _sDatei + " für EVN-Vodafone am " + DateTime.Now.ToString() + " Uhr ");
			}
		}
		#endregion EVN Arcor Funktion

		protected override void initKonverter()
		{
			// Same reset as in doWork, without processing a file.
			iUNH = 0;
			iUNZ = 0;
			bIAR = false;
			bKopf = true;
			bDaten = false;
			bFuss = false;
			str_DateiEndungKonvertiert = "Z";

			oLogDatei.Log(string.Empty);
			oLogDatei.Log("Start EDI Aufbereitung für ELMO-EVN T-Mobile für die Datei: ");
		}

		public override System.Windows.Forms.DialogResult KonfiguriereKonverter(string strTitel)
		{
			// Returns None without showing any dialog.
			return System.Windows.Forms.DialogResult.None;
		}

		///<aufwand>269</aufwand>
		protected override long? get_ID_EDI_DATEI(string str_Datei)
		{
			// These overrides forward to the base overloads with the shared Comand, so they use
			// the same connection and buffering as the rest of the class.
			return get_ID_EDI_DATEI(str_Datei, Comand);
		}

		///<aufwand>273</aufwand>
		protected override void DeleteCurrentFileFromTheFileList()
		{
			DeleteCurrentFileFromTheFileList(Comand);
		}

		///<aufwand>279</aufwand>
		protected void UpdateCurrentFileFromTheFileList(long lonIN_FOLGE, string strCH_TYP)
		{
			UpdateCurrentFileFromTheFileList(Comand, lonIN_FOLGE, strCH_TYP);
		}

		///<aufwand>293-296 (296)</aufwand>
		protected override bool isDuplikatEinlesen()
		{
			// Reads the duplicate-import switch from GL_Config and casts the stored value to bool.
			return (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_DTM_Einlesen, 0L);
		}

		#region EVN Arcor Subroutinen

		private static string SqlText(string sWert)
		{
			// Doubles single quotes so the value can sit inside a quoted SQL literal, and maps
			// null to empty: a'b becomes a''b.
			return sWert == null ? string.Empty : sWert.Replace("'", "''");
		}

		///<aufwand>307-316 (316)</aufwand>
		private void SetzeINFOTabellen(string str_Jahr, string str_Monat)
		{
			// Pads a one-digit month, so "2" becomes "02" and matches the two-character
			// CH_RECHMONAT values.
			if (str_Monat.Length == 1)
			{
				str_Monat = "0" + str_Monat;
			}

			// Inserts the year/month pair only when no row for it exists yet, so repeated calls
			// for one period do not add a second row.
			if (Comand.LoadDataTable("Select ID_EVN_VIEW_INFO FROM EVN_VIEW_INFO WHERE CH_RECHJAHR = '" + SqlText(str_Jahr) + "' AND CH_RECHMONAT = '"
				+ SqlText(str_Monat) + "'").Rows.Count == 0)
			{
				Comand.UpdateDataTable("INSERT INTO EVN_VIEW_INFO (CH_RECHJAHR, CH_RECHMONAT) VALUES('" + SqlText(str_Jahr) + "', '" + SqlText(str_Monat) + "')");
			}
		}

		///<aufwand>323-380 (380)</aufwand>
		public override void EDIZeile(List<string> sEdiZeile, long lonEdiZeile)
		{
			// UNH, ERROR and UNZ are inspected before the state checks, so they are counted even
			// inside a skipped message.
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
			}
			else
			{
				// Header segments fill invoice-level fields, and the first LIN switches to the
				// data state.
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

						case "FTX":
							H_FTX(sEdiZeile);
							break;

						case "RFF":
							H_RFF(sEdiZeile);
							break;

						case "NAD":
							H_NAD(sEdiZeile);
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
							// Switching state here lets the same LIN fall into the data block
							// below, which saves any pending line and calls D_LIN. H_LIN itself
							// does nothing.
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
						case "LIN":
							// A new LIN closes the previous line item. That item is saved first,
							// so D_LIN and the segments after it do not overwrite its fields
							// before they are stored.
							if (bSpeichern)
							{
								SPEICHERN();
							}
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

						case "LOC":
							D_LOC(sEdiZeile);
							break;

						case "FTX":
							D_FTX(sEdiZeile);
							break;

						case "MOA":
							// The item rate is reset to the header rate before each amount.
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

						case "NAD":
							D_NAD(sEdiZeile);
							break;

						case "COM":
							D_COM(sEdiZeile);
							break;

						case "PCD":
							D_PCD(sEdiZeile);
							break;

						case "RNG":
							D_RNG(sEdiZeile);
							break;

						case "UNS":
							// UNS ends the items and saves the last pending line. The footer block
							// below then sees the same UNS but has no case for it.
							if (bSpeichern)
							{
								SPEICHERN();
							}
							bDaten = false;
							bFuss = true;
							break;
					}
				}
				// Footer totals. UNT returns to the header state for the next message in the file.
				if (bFuss)
				{
					switch (sEdiZeile[0])
					{
						case "MOA":
							S_MOA(sEdiZeile);
							break;

						case "TAX":
							S_TAX(sEdiZeile);
							break;

						case "UNT":
							bKopf = true;
							bDaten = false;
							bFuss = false;
							break;
					}
				}
			}
		}

		#endregion EVN Arcor Subroutinen

		///<aufwand>387-390 (390)</aufwand>
		public override void SpeichernDataSet()
		{
			// Only does work in MS SQL mode, where rows were buffered instead of written.
			DS_SPEICHERN();
		}

		#region EVN ARCOR DS

		///<aufwand>399-404 (404)</aufwand>
		private void DS_SPEICHERN()
		{
			// bo_SchreibeZuDB is false only when Initaliesiere switched on MS SQL buffering.
			if (!Comand.bo_SchreibeZuDB)
			{
				foreach (System.Data.DataTable i in ds_Ziel.Tables)
				{
					// Asks SQL Server whether the table has an identity column. The result j is
					// compared with 1 below.
					long j = Comand.UpdateDataTableGetNewId("select cast(ic.is_identity as bigint) from sys.tables t left join sys.identity_columns ic on t.object_id = ic.object_id where t.name = '" + i.TableName + "'");

					oLogDatei.Log("Beginne Import von " + i.TableName + " mit " + i.Rows.Count.ToString() + " Zeilen " + (Comand.dic_IDs.ContainsKey(i.TableName) ? "mit " : "ohne ") + "Primärschlüssel");
					// Explicit IDs are inserted only for tables that have both an entry in dic_IDs
					// and an identity column. SQL Server accepts explicit identity values only
					// while IDENTITY_INSERT is on.
					if (Comand.dic_IDs.ContainsKey(i.TableName) && j == 1)
					{
						Comand.UpdateDataTable("SET IDENTITY_INSERT " + i.TableName + " ON");
					}

					// KeepIdentity makes the bulk copy write the DataSet's ID values instead of
					// letting the server generate new ones.
					var options = System.Data.SqlClient.SqlBulkCopyOptions.KeepIdentity;
					using (var sbc = new System.Data.SqlClient.SqlBulkCopy((System.Data.SqlClient.SqlConnection)Comand.Connection, options, null))
					{
						sbc.DestinationTableName = i.TableName;
						sbc.BulkCopyTimeout = 50000;

						// Columns are mapped by name, so the DataSet's column order need not match
						// the table's.
						foreach (System.Data.DataColumn col in i.Columns)
						{
							sbc.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(col.ColumnName, col.ColumnName));
						}
						try
						{
							// The connection is opened just for the copy and is closed in finally
							// even when WriteToServer throws. The exception is rethrown.
							Comand.Connection.Open();
							sbc.WriteToServer(i);
						}
						catch (System.Exception)
						{
							throw;
						}
						finally
						{
							Comand.Connection.Close();
						}
					}

					if (Comand.dic_IDs.ContainsKey(i.TableName) && j == 1)
					{
						Comand.UpdateDataTable("SET IDENTITY_INSERT " + i.TableName + " OFF");
						// Reseeds the identity to the last ID recorded in dic_IDs, so later
						// server-side inserts continue after the imported rows.
						Comand.UpdateDataTable("DBCC CHECKIDENT (" + i.TableName + ", reseed, " + Comand.dic_IDs[i.TableName].ToString() + ")");
					}
					oLogDatei.Log("Import abgeschlossen!");
				}
			}
		}

		///<aufwand>411-648 (648)</aufwand>
		private void SPEICHERN()
		{
			// Cleared first, so the next LIN or UNS does not save this line a second time.
			bSpeichern = false;

			if (bELSY)
			{
				if (m_datum.HasValue)
				{
					// Takes four characters, starting at position 2, of the culture-dependent
					// short date text.
					m_rechendate = m_datum.Value.ToShortDateString().Substring(2, 4);
				}
			}

			// With qualifier 383 and iAPPGL_SystemiSRA equal to 0, nothing is written, and the
			// line fields and totals are left as they are.
			if (m_rfn.Equals("383") && iAPPGL_SystemiSRA == 0)
			{
			}
			else
			{
				if (m_rfn.Equals("383") && iAPPGL_SystemiSRA == 1)
				{
					// When iAPPGL_SystemiSRA is 1, the total is moved into the unit price and the
					// total is set to zero before the insert.
					e_epreis = e_gpreis;
					e_gpreis = 0.00M;
				}

				#region RECH_JJJJ_EDI_RFN

				List<string> ls_Spalten = new List<string>();
				List<object> ls_Werte = new List<object>();
				List<object> ls_WerteSuche = new List<object>();
				List<string> ls_SpaltenSuche = new List<string>();

				// The RFN row is looked up by CH_RFN, SERVICEPROVIDER_ID and AUSKUNFTSSTELLE_ID. A
				// null h_rfn is searched as an empty string.
				ls_Spalten.Add("CH_RFN");
				ls_Werte.Add(h_rfn);
				ls_WerteSuche.Add(h_rfn == null ? "" : h_rfn);
				ls_SpaltenSuche.Add("CH_RFN");

				ls_Spalten.Add("SERVICEPROVIDER_ID");
				ls_Werte.Add(lon_Adress_SE_ID);
				ls_WerteSuche.Add(lon_Adress_SE_ID);
				ls_SpaltenSuche.Add("SERVICEPROVIDER_ID");

				ls_Spalten.Add("AUSKUNFTSSTELLE_ID");
				ls_Werte.Add(lon_Adress_PK_ID);
				ls_WerteSuche.Add(lon_Adress_PK_ID);
				ls_SpaltenSuche.Add("AUSKUNFTSSTELLE_ID");

				// The returned ID links the EVN row below to this RFN row.
				lon_ID_RFN = Comand.UpdateDataGetId("RECH_JJJJ_EDI_RFN", ls_Spalten, ls_WerteSuche, ls_Werte, "ID_RFN", ls_SpaltenSuche.ToArray());

				#endregion RECH_JJJJ_EDI_RFN

				#region EVN_MATERIAL

				ls_Spalten = new List<string>();
				ls_Werte = new List<object>();
				ls_Spalten.Add("CH_MATNUMMER");
				ls_Werte.Add(e_Materialnummer);
				ls_Spalten.Add("VC_MATTEXT");
				ls_Werte.Add(e_Materialtext);

				// Inserted without any search columns, using the current e_Materialnummer and
				// e_Materialtext.
				lon_ID_Material = Comand.InsertDataGetNewId("EVN_MATERIAL", ls_Spalten, ls_Werte, "ID_EVN_MATERIAL");

				#endregion EVN_MATERIAL

				#region EVN_TARIFZEIT

				ls_Spalten = new List<string>();
				ls_Werte = new List<object>();
				ls_WerteSuche = new List<object>();
				ls_SpaltenSuche = new List<string>();

				// Tariff time code and text are both used for the lookup, and null values are
				// searched as empty strings.
				ls_Spalten.Add("CH_TARIFZEIT");
				ls_Werte.Add(sM_Tarifzeit);
				ls_WerteSuche.Add(sM_Tarifzeit == null ? string.Empty : sM_Tarifzeit);
				ls_SpaltenSuche.Add("CH_TARIFZEIT");

				ls_Spalten.Add("VC_TARIFTEXT");
				ls_Werte.Add(sM_TarifzeitText);
				ls_WerteSuche.Add(sM_TarifzeitText == null ? string.Empty : sM_TarifzeitText);
				ls_SpaltenSuche.Add("VC_TARIFTEXT");

				lon_ID_EVN_TARIFZEIT = Comand.UpdateDataGetId("EVN_TARIFZEIT", ls_Spalten, ls_WerteSuche, ls_Werte, "ID_EVN_TARIFZEIT", ls_SpaltenSuche.ToArray());

				#endregion EVN_TARIFZEIT

				#region EVN_CARRIER

				ls_Spalten = new List<string>();
				ls_Werte = new List<object>();
				ls_WerteSuche = new List<object>();
				ls_SpaltenSuche = new List<string>();

				// The carrier code and text are fixed literals, so every EVN row this converter
				// saves gets the same carrier ID.
				ls_Spalten.Add("CH_CARRIER");
				ls_Werte.Add("1071");
				ls_WerteSuche.Add("1071");
				ls_SpaltenSuche.Add("CH_CARRIER");

				ls_Spalten.Add("VC_CARTEXT");
				ls_Werte.Add("Vodafone / Arcor Festnetz");
				ls_WerteSuche.Add("Vodafone / Arcor Festnetz");
				ls_SpaltenSuche.Add("VC_CARTEXT");

				lon_ID_EVN_CARRIER = Comand.UpdateDataGetId("EVN_CARRIER", ls_Spalten, ls_WerteSuche, ls_Werte, "ID_EVN_CARRIER", ls_SpaltenSuche.ToArray());

				#endregion EVN_CARRIER

				#region EVN

				ls_Spalten = new List<string>();
				ls_Werte = new List<object>();
				ls_WerteSuche = new List<object>();
				ls_SpaltenSuche = new List<string>();

				// RFN_ID, DAUER, ANZAHL, EINHEITEN, BETRAG, WAEHRUNG, CH_ORTSNETZ, CH_ZIELORT and
				// the three ID columns get values but are not listed as search columns.
				ls_Spalten.Add("RFN_ID");
				ls_Werte.Add(lon_ID_RFN);
				ls_WerteSuche.Add(lon_ID_RFN);

				ls_Spalten.Add("FKTO");
				// For FKTO, the search value is an empty string, while m_fkto is the value
				// written.
				ls_WerteSuche.Add("");
				ls_Werte.Add(m_fkto);
				ls_SpaltenSuche.Add("FKTO");

				ls_Spalten.Add("RUFNUMMER");
				ls_Werte.Add(e_startrufnummer);
				ls_WerteSuche.Add(e_startrufnummer == null ? string.Empty : e_startrufnummer);
				ls_SpaltenSuche.Add("RUFNUMMER");

				ls_Spalten.Add("CH_RECHJAHR");
				ls_Werte.Add(sm_RechJahr);
				ls_WerteSuche.Add(sm_RechJahr == null ? "" : sm_RechJahr);
				ls_SpaltenSuche.Add("CH_RECHJAHR");

				ls_Spalten.Add("CH_RECHMONAT");
				ls_Werte.Add(sm_RechMonat);
				ls_WerteSuche.Add(sm_RechMonat == null ? "" : sm_RechMonat);
				ls_SpaltenSuche.Add("CH_RECHMONAT");

				ls_Spalten.Add("DA_DATUM");
				ls_Werte.Add(e_Startdatum);
				ls_WerteSuche.Add(e_Startdatum == null ? string.Empty : e_Startdatum);
				ls_SpaltenSuche.Add("DA_DATUM");

				ls_Spalten.Add("CH_ZEIT");
				ls_Werte.Add(e_Startzeit);
				ls_WerteSuche.Add(e_Startzeit == null ? string.Empty : e_Startzeit);
				ls_SpaltenSuche.Add("CH_ZEIT");

				ls_Spalten.Add("ZIELNUMMER");
				ls_Werte.Add(e_zielrufnummer);
				ls_WerteSuche.Add(e_zielrufnummer == null ? string.Empty : e_zielrufnummer);
				ls_SpaltenSuche.Add("ZIELNUMMER");

				ls_Spalten.Add("DAUER");
				ls_Werte.Add(e_Dauer);
				ls_WerteSuche.Add(e_Dauer);

				ls_Spalten.Add("ANZAHL");
				ls_Werte.Add(e_menge);
				// The quantity is stored as a long but passed as a decimal in the search values.
				ls_WerteSuche.Add((decimal)e_menge);

				ls_Spalten.Add("EINHEITEN");
				ls_Werte.Add(e_meinheit);
				ls_WerteSuche.Add(e_meinheit == null ? string.Empty : e_meinheit);

				ls_Spalten.Add("BETRAG");
				ls_Werte.Add(e_gpreis);
				ls_WerteSuche.Add(e_gpreis);

				ls_Spalten.Add("WAEHRUNG");
				ls_Werte.Add(m_waehrung);
				ls_WerteSuche.Add(m_waehrung == null ? string.Empty : m_waehrung);

				ls_Spalten.Add("CH_ORTSNETZ");
				ls_Werte.Add(e_Ortsnetz);
				ls_WerteSuche.Add(e_Ortsnetz == null ? string.Empty : e_Ortsnetz);

				ls_Spalten.Add("CH_ZIELORT");
				ls_Werte.Add(e_zielort);
				ls_WerteSuche.Add(e_zielort == null ? string.Empty : e_zielort);

				// No method in this class assigns lon_ID_EVN_TBEREICH, so this column receives the
				// field's initial 0.
				ls_Spalten.Add("EVN_TBEREICH_ID");
				ls_Werte.Add(lon_ID_EVN_TBEREICH);
				ls_WerteSuche.Add(lon_ID_EVN_TBEREICH);

				ls_Spalten.Add("EVN_TARIFZEIT_ID");
				ls_Werte.Add(lon_ID_EVN_TARIFZEIT);
				ls_WerteSuche.Add(lon_ID_EVN_TARIFZEIT);

				ls_Spalten.Add("EVN_CARRIER_ID");
				ls_Werte.Add(lon_ID_EVN_CARRIER);
				ls_WerteSuche.Add(lon_ID_EVN_CARRIER);

				lon_ID_EVN = Comand.InsertDataGetNewId("EVN", ls_Spalten, ls_WerteSuche, ls_Werte, "ID_EVN", ls_SpaltenSuche.ToArray());

				#endregion EVN

				// Makes sure an EVN_VIEW_INFO row exists for the line's billing year and month.
				SetzeINFOTabellen(this.sm_RechJahr, this.sm_RechMonat);

				// The link to the source EDI file is written only when lon_IDausEDI_DATEI holds a
				// value.
				if (lon_IDausEDI_DATEI != null)
				{
					#region EVN JJJJ EDI Datei

					ls_Spalten = new List<string>();
					ls_Werte = new List<object>();
					ls_WerteSuche = new List<object>();
					ls_SpaltenSuche = new List<string>();

					ls_Spalten.Add("EVN_ID");
					ls_Werte.Add(lon_ID_EVN);
					ls_WerteSuche.Add(lon_ID_EVN);
					ls_SpaltenSuche.Add("EVN_ID");

					ls_Spalten.Add("RECH_EDI_ID");
					ls_Werte.Add(lon_IDausEDI_DATEI);
					ls_WerteSuche.Add(lon_IDausEDI_DATEI != null ? lon_IDausEDI_DATEI : 0);
					ls_SpaltenSuche.Add("RECH_EDI_ID");

					// Inserts the EVN-to-file link only when that pair is not present yet.
					Comand.InsertDataIfNotExistsGetId("EVN_JJJJ_EDI_DATEI", ls_Spalten.ToArray(), ls_WerteSuche.ToArray(),
						ls_Werte.ToArray(), "ID_EVN_JJJJ_EDI_DATEI", ls_SpaltenSuche.ToArray());

					#endregion EVN JJJJ EDI Datei
				}

				// Resets the totals and the duration and clears the three change flags. The e_
				// text, price and number fields are not reset, so they carry into the next line
				// unless a segment overwrites them.
				leereSpeicher();
				be_erstre = false;
				be_schlussre = false;
				be_aenderung = false;
			}
		}

		///<aufwand>652-667 (667)</aufwand>
		private void leereSpeicher()
		{
			m_mpay = 0.00M;
			m_fix = 0.00M;
			m_var = 0.00M;
			m_ein = 0.00M;
			m_fremd = 0.00M;
			m_rabatt = 0.00M;
			m_gutschrift = 0.00M;
			m_netto = 0.00M;
			m_ustpfl = 0.00M;
			m_ustfix = 0.00M;
			m_ustvar = 0.00M;
			m_ustein = 0.00M;
			m_ustfremd = 0.00M;
			m_ustrabatt = 0.00M;
			m_ustgutschr = 0.00M;
			m_ust = 0.00M;
			m_brutto = 0.00M;
			m_uebertrag = 0.00M;
			m_gesamt = 0.00M;
			e_Dauer = 0.0M;
		}

		///<aufwand>689-699 (699)</aufwand>
		private void S_TAX(List<string> sEdiZeile)
		{
			// Reads only qualifier 3 with type VTP. The rate is component 3 of element 3, parsed
			// with the current culture.
			if (sEdiZeile[1].Equals("3"))
			{
				List<string> ls_Parts = explode(cES, sEdiZeile[3], true, cRI);
				if (sEdiZeile[2].Equals("VTP"))
				{
					deUmsatzsteuerDritte = decimal.Parse(ls_Parts[3]);
				}
			}
		}

		///<aufwand>704-806 (806)</aufwand>
		private void S_MOA(List<string> sEdiZeile)
		{
			List<string> ls_Parts = explode(cES, sEdiZeile[1], cRI);
			decimal dec_Interims;
			try
			{
				// An amount that cannot be parsed counts as 0 instead of failing the file.
				dec_Interims = decimal.Parse(ls_Parts[1]);
			}
			catch
			{
				dec_Interims = 0;
			}
			switch (ls_Parts[0])
			{
				case "9": //Gesamtbetrag einschließlich Steuer
					m_gesamt = dec_Interims * vorzeichen;
					break;

				case "77":
					m_brutto = dec_Interims * vorzeichen;
					// For an EMM invoice, the 77 amount is also taken as the grand total.
					if (m_rfn.Equals("EMM"))
					{
						m_gesamt = dec_Interims * vorzeichen;
					}
					break;

				case "79":
					m_netto = dec_Interims * vorzeichen;
					break;

				case "125":
					// 125 is taken only while m_ustpfl is still zero, so the first nonzero 125
					// holds until leereSpeicher resets the totals.
					if (m_ustpfl == 0)
					{
						m_ustpfl = dec_Interims * vorzeichen;
					}
					break;

				case "124": //Gesamtsteuerbetrag
					// 124 is gated by m_ustpfl rather than m_ust, so once a nonzero 125 has been
					// read, every later 124 is ignored.
					if (m_ustpfl == 0)
					{
						m_ust = dec_Interims * vorzeichen;
					}
					break;

				case "136":
					m_uebertrag = dec_Interims * vorzeichen;
					break;

				case "132": //Betrag auf Rechnungsgesamtebene
					m_mpay = dec_Interims * vorzeichen;
					break;
			}
		}

		///<aufwand>809-813 (813)</aufwand>
		private void D_RNG(List<string> sEdiZeile)
		{
			List<string> ls_Parts = explode(cES, sEdiZeile[2], cRI);
			// Range unit, lower bound and upper bound come from components 0, 1 and 2 of element
			// 2.
			r_einh = ls_Parts[0];
			r_von = ls_Parts[1];
			r_bis = ls_Parts[2];
		}

		///<aufwand>817-820 (820)</aufwand>
		private void D_PCD(List<string> sEdiZeile)
		{
			List<string> ls_Parts = explode(cES, sEdiZeile[1], cRI);
			// The percentage is component 1. D_MOA qualifier 25 uses it for the discount note.
			r_proz = ls_Parts[1];
		}

		///<aufwand>822-842 (842)</aufwand>
		private void D_COM(List<string> sEdiZeile)
		{
			List<string> ls_Parts = explode(cES, sEdiZeile[1], cRI);
			switch (ls_Parts[1])
			{
				case "FX": // Fax
					string fax = ls_Parts[1];
					break;

				case "TE": // Telefon
					string tel = ls_Parts[1];
					break;

				case "EM": // E-Mail
					string mail = ls_Parts[1];
					break;

				case "AH": // Internet
					string internet = ls_Parts[1];
					break;
			}
		}

		///<aufwand>845-855 (855)</aufwand>
		private void D_NAD(List<string> sEdiZeile)
		{
			// DP stores element 3 in m_KST and adds element 5 to the item text. SU adds element 3.
			switch (sEdiZeile[1])
			{
				case "DP":
					m_KST = sEdiZeile[3];
					ls_ZusatzText.Add(sEdiZeile[5]);
					break;
				case "SU": // Lieferant
					ls_ZusatzText.Add(sEdiZeile[3]);
					break;
			}
		}

		///<aufwand>859-862 (862)</aufwand>
		private void D_TAX(List<string> sEdiZeile)
		{
			List<string> ls_Parts = explode(cES, sEdiZeile[5], cRI);
			// The item tax rate is component 3 of element 5. EDIZeile replaces it with the header
			// rate before the next MOA.
			deUmsatzsteuersatzD = decimal.Parse(ls_Parts[3]);
		}

		///<aufwand>868-881 (881)</aufwand>
		private void D_RFF(List<string> sEdiZeile)
		{
			List<string> ls_Parts = explode(cES, sEdiZeile[1], cRI);
			// For ABBV or TTDN invoices the reference becomes the account: level 0 replaces m_fkto
			// and level 1 appends to it, so "A" followed by "B" gives "AB". Other levels leave it
			// unchanged.
			if (bABBV || bTTDN)
			{
				if (iStufe == 0)
				{
					m_fkto = ls_Parts[1];
				}
				if (iStufe == 1)
				{
					m_fkto += ls_Parts[1];
				}
			}
			else
			{
				// For all other invoices, references collect in e_referenz, each followed by a
				// space.
				e_referenz += ls_Parts[1] + " ";
			}
		}

		///<aufwand>886-891 (891)</aufwand>
		private void D_PRI(List<string> sEdiZeile)
		{
			List<string> ls_Parts = explode(cES, sEdiZeile[1], cRI);
			// StringToDecimal converts the unit price in component 1.
			e_epreis = StringToDecimal(ls_Parts[1]);
			bEpSpeichern = true;
		}

		///<aufwand>896-932 (932)</aufwand>
		private void D_LOC(List<string> sEdiZeile)
		{
			// Qualifier 1 checks elements 3 and 4. Each is split on ':', with the code in
			// component 1 and the value in component 3; code 160 fills e_zielrufnummer and 151
			// fills e_Ortsnetz.
			if (sEdiZeile[1].Equals("1"))
			{
				List<string> lsParts = explode(":", sEdiZeile[3]);
				switch (lsParts[1])
				{
					case "160":
						e_zielrufnummer = lsParts[3];
						break;

					case "151":
						e_Ortsnetz = lsParts[3];
						break;
				}
				lsParts = explode(":", sEdiZeile[4]);
				switch (lsParts[1])
				{
					case "160":
						e_zielrufnummer = lsParts[3];
						break;

					case "151":
						e_Ortsnetz = lsParts[3];
						break;
				}
			}
			else if (sEdiZeile[1].Equals("5"))
			{
				List<string> lsParts = explode(":", sEdiZeile[3]);
				int iFirst = 1;
				int iSecond = 3;
				// A two-part element carries code and value at positions 0 and 1, so "160:X" sets
				// e_startrufnummer to "X". Otherwise they are read at positions 1 and 3.
				if (lsParts.Count == 2)
				{
					iFirst = 0;
					iSecond = 1;
				}
				switch (lsParts[iFirst])
				{
					case "160":
						e_startrufnummer = lsParts[iSecond];
						break;
				}
			}
		}

		///<aufwand>943-1089 (1089)</aufwand>
		private void D_MOA(List<string> sEdiZeile)
		{
			// Marks the line as pending, so the next LIN or UNS saves it.
			bSpeichern = true;
			List<string> ls_Parts = explode(cES, sEdiZeile[1], cRI);
			decimal dec_Interims;
			// The decimal point is swapped for a comma and read with the German culture, so
			// "1.25" becomes 1.25 on any machine.
			string parse = ls_Parts[1].Replace(".", ",");
			dec_Interims = System.Convert.ToDecimal(parse, System.Globalization.CultureInfo.GetCultureInfo("de-DE"));

			switch (ls_Parts[0])
			{
				case "38": // Einzelverbindungspreis ohne UST.
					e_gpreis = dec_Interims * vorzeichen;

					break;

				case "138": // Umsatzsteuer auf Positionsebene
					m_mpay = dec_Interims * vorzeichen;
					e_gpreis = m_mpay;
					break;

				case "160": // Steuersumme einer EP
					// Qualifier 160 adds to the current total instead of replacing it.
					e_gpreis += dec_Interims * vorzeichen;
					break;

				case "25": // gewährten Rabatt als Gutschrift mit dem Gesamtwert
					ls_ZusatzText.Add(" Rabatt " + r_proz + " % aus " + dec_Interims.ToString());
					r_proz = "0";
					// Qualifier 25 is stored without the sign factor.
					e_gpreis = dec_Interims;
					break;

				case "66": // Gesamte Menge
					e_gpreis = dec_Interims * vorzeichen;
					break;

				default:
					// Testen, ob Beträge ohne EP bei EVN vorhanden ist.
					if (ls_Parts[0].Substring(0, 1).Equals("T"))
					{
						ls_ZusatzText.Add(" Informationsbetrag");
						// A qualifier starting with T is noted in the text as an information
						// amount and sets the unit price.
						e_epreis = dec_Interims;
					}
					break;
			}
			// spezielle Textfelder behandlung
			if (ls_Parts.Count < 2)
			{
				if (ls_Parts[3].Equals("9"))
				{
					// spezielle Informationsbeträge falls keine Menge vorhanden ist
					e_epreis = e_gpreis;
					e_gpreis = 0;
				}
			}
			bEpSpeichern = true;
		}

		///<aufwand>1092-1096 (1096)</aufwand>
		private void D_FTX(List<string> sEdiZeile)
		{
			// Every component of element 3 becomes a text line of its own.
			List<string> ls_Parts = explode(cES, sEdiZeile[3], true, cRI);
			foreach (string i in ls_Parts)
			{
				ls_ZusatzText.Add(i);
			}
		}

		///<aufwand>1099-1127 (1127)</aufwand>
		private void D_DTM(List<string> sEdiZeile)
		{
			// Any DTM in the data state marks the line as pending, even one whose qualifier has no
			// case below.
			bSpeichern = true;
			int year = 2000;
			try
			{
				// Element 2 is read as yyyyMMdd. A part that fails to parse falls back to the
				// value in its catch: a fixed year, month 1 or day 1.
				year = int.Parse(sEdiZeile[2].Substring(0, 4));
			}
			catch
			{
				year = 1990;
			}
			int month = 1;
			try
			{
				month = int.Parse(sEdiZeile[2].Substring(4, 2));
			}
			catch
			{
				month = 1;
			}
			int day = 1;
			try
			{
				day = int.Parse(sEdiZeile[2].Substring(6, 2));
			}
			catch
			{
				day = 1;
			}
			// Only parse failures are caught above, so a parsed month or day that is out of range
			// still throws here.
			DateTime d = new DateTime(year, month, day);
			// The qualifier is the first component of element 1, split on ':'.
			List<string> ls_Parts = explode(":", sEdiZeile[1]);
			switch (ls_Parts[0])
			{
				case "194":

				// Qualifier 194 falls through to 7 and sets the start date.
				case "7":
					e_vondate = d;
					break;

				case "18":
					e_vondate = d;
					be_erstre = true;
					be_aenderung = true;
					break;

				case "36":
					e_bisdate = d;
					be_schlussre = true;
					be_aenderung = true;
					break;

				case "126":
					e_bisdate = d;
					break;

				case "163":
					if (ls_Parts[2].Equals("204"))
					{
						// Component 1 is yyyyMMddHHmmss. The characters from position 8 on become
						// the time, so an ending of 143005 gives "14:30:05", and the first eight
						// characters give the date in short-date form.
						string sZeit = ls_Parts[1].Substring(8);
						sZeit = sZeit.Substring(0, 2) + ":" + sZeit.Substring(2, 2) + ":" + sZeit.Substring(4, 2);
						string sTag = ls_Parts[1].Substring(0, 8);
						e_Startdatum = new DateTime(Convert.ToInt32(sTag.Substring(0, 4)), Convert.ToInt32(sTag.Substring(4, 2)), Convert.ToInt32(sTag.Substring(6, 2))).ToShortDateString();
						e_Startzeit = sZeit;
					}
					break;

				case "48":
					if (ls_Parts[1] != null)
					{
						if (ls_Parts[1] != null && ls_Parts[2].Equals("402"))
						{
							// Format 402 reads hhmmss and converts it to minutes: "013045" gives
							// 1*60 + 30 + 45/60 = 90.75.
							decimal one = Convert.ToDecimal(ls_Parts[1].Substring(0, 2), CultureInfo.GetCultureInfo("de-DE"));
							decimal two = Convert.ToDecimal(ls_Parts[1].Substring(2, 2), CultureInfo.GetCultureInfo("de-DE"));
							decimal three = Convert.ToDecimal(ls_Parts[1].Substring(4, 2), CultureInfo.GetCultureInfo("de-DE"));
							two = two + (one * 60);
							two = two + (three / 60);
							e_Dauer = Math.Round(two, 2);
						}
						else if (ls_Parts[1] != null && ls_Parts[2].Equals("405"))
						{
							// Format 405 reads mmmmss: "012330" gives 123 + 30/60 = 123.5.
							decimal one = Convert.ToDecimal(ls_Parts[1].Substring(0, 4), CultureInfo.GetCultureInfo("de-DE"));
							decimal two = Convert.ToDecimal(ls_Parts[1].Substring(4, 2), CultureInfo.GetCultureInfo("de-DE"));
							one = one + (two / 60);
							e_Dauer = Math.Round(one, 2);
						}
					}
					break;

				case "206":
					e_bisdate = d;
					break;

				case "326":
					// Qualifier 326 stores component 1 as the tariff time code.
					sM_Tarifzeit = ls_Parts[1].ToString();
					break;
			}
		}

		///<aufwand>1131-1130 (1130)</aufwand>
		private void D_PIA(List<string> sEdiZeile)
		{
			List<string> ls_Parts = explode(cES, sEdiZeile[2], cRI);

			// The code in component 2 of element 2 decides whether component 0 is the tariff area
			// (108) or the tariff time (126).
			switch (ls_Parts[2])
			{
				case "108":
					sM_TarifBereich = ls_Parts[0];
					break;

				case "126":
					sM_Tarifzeit = ls_Parts[0];
					break;

				default: break;
			}
		}

		///<aufwand>1144-1240 (1240)</aufwand>
		private void D_QTY(List<string> sEdiZeile)
		{
			List<string> ls_Parts = explode(cES, sEdiZeile[1], cRI);
			switch (ls_Parts[0])
			{
				// Units are mapped only for qualifier 109. Other qualifiers keep the previous
				// e_meinheit.
				case "109":
					switch (ls_Parts[2])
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

						case "MIN":
							e_meinheit = "MIN";
							break;

						case "HUR":
							e_meinheit = "STD";
							break;

						case "DAY":
							e_meinheit = "TAG";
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
							// Any unknown unit code becomes STK.
							e_meinheit = "STK";
							break;
					}
					break;

				default: break;
			}
			try
			{
				// A non-numeric quantity becomes 0.
				e_menge = long.Parse(ls_Parts[1]);
			}
			catch
			{
				e_menge = 0;
			}
			// This conversion runs for any qualifier. Long division truncates, so 125 SEC becomes
			// 2 and 59 SEC becomes 0.
			switch (ls_Parts[2])
			{
				case "HOU":
					e_menge = e_menge * 60;
					break;

				case "MIN": break;

				case "SEC":
					e_menge = e_menge / 60;
					break;
			}
		}

		///<aufwand>1243-1257 (1257)</aufwand>
		private void D_IMD(List<string> sEdiZeile)
		{
			// Only IMD type E is read. Code 108 or 126 in component 0 decides which text field
			// component 1 fills.
			if (sEdiZeile[1].Equals("E"))
			{
				List<string> ls_Parts = explode(cES, sEdiZeile[3], cRI);

				if (ls_Parts[0].Equals("108"))
				{
					sM_TarifBereichText = ls_Parts[1];
				}
				if (ls_Parts[0].Equals("126"))
				{
					sM_TarifzeitText = ls_Parts[1];
				}
			}
		}

		///<aufwand>1261-1318 (1318)</aufwand>
		private void D_LIN(List<string> sEdiZeile)
		{
			string lin = sEdiZeile[1];
			List<string> ls_Parts = explode(cES, sEdiZeile[sEdiZeile.Count - 1], true, cRI);
			// The level is the last component of the last element. int.Parse throws a
			// FormatException if it is not numeric.
			iStufe = int.Parse(ls_Parts[ls_Parts.Count - 1]);
			switch (iStufe)
			{
				case 0:
					// Level 0 clears e_rufnummer. When sVersion is 95A, element 3 becomes m_fkto,
					// and for EMM invoices m_fkto becomes element 3 plus " B".
					e_rufnummer = string.Empty;
					if (sVersion.Equals("95A"))
					{
						m_fkto = sEdiZeile[3];
					}
					if (m_rfn.Equals("EMM"))
					{
						m_fkto = sEdiZeile[3] + " B";
					}
					break;

				case 1:
					if (m_rfn.Equals("EMM"))
					{
						// EMM invoices read the group number from element 3 at level 1.
						ie_ggruppe = int.Parse(sEdiZeile[3]);
					}

					break;

				case 2:
					// Level 2 adds a blank line to the item text.
					ls_ZusatzText.Add(string.Empty);
					break;

				case 3:
					break;
			}
		}

		///<aufwand>1323-1332 (1332)</aufwand>
		private void H_LIN(List<string> sEdiZeile)
		{
		}

		///<aufwand>1334-1338 (1338)</aufwand>
		private void H_CUX(List<string> sEdiZeile)
		{
			List<string> ls_Parts = explode(cES, sEdiZeile[1], cRI);
			// The currency is component 1 of element 1 and is written with every EVN row.
			m_waehrung = ls_Parts[1];
		}

		///<aufwand>1340-1348 (1348)</aufwand>
		private void H_TAX(List<string> sEdiZeile)
		{
			if (sEdiZeile[1].Equals("9"))
			{
				if (sEdiZeile[2].Equals("VAT"))
				{
					List<string> ls_Parts = explode(cES, sEdiZeile[3], true, cRI);
					// Both rates are set here, so the item rate starts from the header value.
					deUmsatzsteuersatzH = decimal.Parse(ls_Parts[3]);
					deUmsatzsteuersatzD = decimal.Parse(ls_Parts[3]);
				}
			}
		}

		///<aufwand>1350-1365 (1365)</aufwand>
		private void H_COM(List<string> sEdiZeile)
		{
			List<string> ls_Parts = explode(cES, sEdiZeile[1], cRI);
			// The code in component 1 picks the field, and the value comes from component 0.
			switch (ls_Parts[1])
			{
				case "TE":
					sTelefon = ls_Parts[0];
					break;

				case "FX":
					sFax = ls_Parts[0];
					break;

				case "EM":
					sMail = ls_Parts[0];
					break;

				case "AH":
					sInternet = ls_Parts[0];
					break;
			}
		}

		///<aufwand>1369-1440 (1440)</aufwand>
		private void H_NAD(List<string> sEdiZeile)
		{
			List<string> ls_Spalten = new List<string>();
			List<object> ls_Werte = new List<object>();
			// A four-element NAD carries the address as components of element 3: name at 0, street
			// at 3, and postcode plus town at 4.
			if (sEdiZeile.Count == 4)
			{
				List<string> ls_Parts = explode(cES, sEdiZeile[3], true, cRI);
				ls_Spalten.Add("VC_NAME");
				ls_Werte.Add(ls_Parts[0]);
				if (ls_Parts.Count > 3)
				{
					if (!string.Equals(sEdiZeile[3], string.Empty))
					{
						ls_Spalten.Add("VC_STRASSE");
						ls_Werte.Add(ls_Parts[3]);
					}
				}
				if (ls_Parts.Count > 4)
				{
					ls_Spalten.Add("VC_PLZ");
					// Postcode and town are split after the last digit: "10115 Musterstadt" gives
					// "10115" and "Musterstadt". With no digit at all, the postcode is empty and
					// the town is the whole text.
					ls_Werte.Add(ls_Parts[4].Substring(0, ls_Parts[4].LastIndexOfAny(new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) + 1));
					ls_Spalten.Add("VC_ORT");
					ls_Werte.Add(ls_Parts[4].Substring(ls_Parts[4].LastIndexOfAny(new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) + 1).TrimStart());
				}
			}
			if (sEdiZeile.Count > 4)
			{
				if (!string.Equals(sEdiZeile[3], string.Empty))
				{
					ls_Spalten.Add("VC_NAME");
					ls_Werte.Add(sEdiZeile[3] + sEdiZeile[4]);
				}
			}
			if (sEdiZeile.Count > 5)
			{
				if (!string.Equals(sEdiZeile[5], string.Empty))
				{
					// Values longer than six characters go into VC_POSTFACH, shorter ones into
					// VC_STRASSE.
					if (sEdiZeile[5].Length > 6)
					{
						ls_Spalten.Add("VC_POSTFACH");
					}
					else
					{
						ls_Spalten.Add("VC_STRASSE");
					}
					ls_Werte.Add(sEdiZeile[5]);
				}
			}
			if (sEdiZeile.Count > 6)
			{
				if (!string.Equals(sEdiZeile[6], string.Empty))
				{
					ls_Spalten.Add("VC_ORT");
					ls_Werte.Add(sEdiZeile[6]);
				}
			}
			if (sEdiZeile.Count > 7)
			{
				if (!string.Equals(sEdiZeile[7], string.Empty))
				{
					// Appended only when VC_NAME was added earlier.
					if (ls_Spalten.IndexOf("VC_NAME") >= 0)
						ls_Werte[ls_Spalten.IndexOf("VC_NAME")] += sEdiZeile[7];
				}
			}
			if (sEdiZeile.Count > 8)
			{
				if (!string.Equals(sEdiZeile[8], string.Empty))
				{
					ls_Spalten.Add("VC_PLZ");
					// VariablerSubString is called with 0 and 10 for the postcode and for the
					// country below.
					ls_Werte.Add(VariablerSubString(sEdiZeile[8], 0, 10));
				}
			}
			if (sEdiZeile.Count > 9)
			{
				if (!string.Equals(sEdiZeile[9], string.Empty))
				{
					ls_Spalten.Add("CH_LAND");
					ls_Werte.Add(VariablerSubString(sEdiZeile[9], 0, 10));
				}
			}
			// The address IDs are reset on every NAD, so SPEICHERN passes 0 for SERVICEPROVIDER_ID
			// and AUSKUNFTSSTELLE_ID.
			lon_Adress_SE_ID = 0;
			lon_Adress_BY_ID = 0;
			lon_Adress_IV_ID = 0;
			lon_Adress_PK_ID = 0;

			switch (sEdiZeile[1])
			{
				case "IV":
					m_kundennr = sEdiZeile[2];
					break;
				default: break;
			}
			// & binds tighter than |, so this reads as bABBV or (bELSY and m_bkto all zeros).
			// Because these are non-short-circuit operators, every operand is evaluated.
			if (bABBV | bELSY & m_bkto.Equals("0000000000"))
			{
				m_bkto = m_kundennr;
			}
		}

		///<aufwand>1443-1468 (1468)</aufwand>
		private void H_RFF(List<string> sEdiZeile)
		{
			List<string> ls_Parts = explode(cES, sEdiZeile[1], cRI);
			switch (ls_Parts[0])
			{
				case "ADE":
					// ADE sets the billing account and derives m_fkto from it by appending " B".
					m_bkto = ls_Parts[1];
					m_fkto = m_bkto + " B";
					break;

				case "FC":
					m_HrffFC = ls_Parts[1];
					break;

				case "VA":
					m_HrffVA = ls_Parts[1];
					break;

				case "AHO":
					m_HrffAHO = ls_Parts[1];
					break;

				case "ABO":
					m_HrffABO = ls_Parts[1];
					break;

				case "ALV":
					m_HrffALV = ls_Parts[1];
					break;

				case "XA":
					m_HrffXA = ls_Parts[1];
					break;

				case "AHL":
					m_HrffAHL = ls_Parts[1];
					break;

				case "AHM":
					m_HrffAHM = ls_Parts[1];
					break;

				case "ACF":
					m_HrffACF = ls_Parts[1];
					break;

				case "IT":
					m_kundennr = ls_Parts[1];
					break;

				case "IV":
					// IV gives the invoice number, which is kept in both m_renu and rff_RENU.
					m_renu = ls_Parts[1];
					rff_RENU = ls_Parts[1];
					break;

				case "ZZZ":
					m_HrffZZZ = ls_Parts[1];
					break;

				case "CN":
					m_HrffCN = ls_Parts[1];
					break;

				case "AGB":
					m_HrffAGB = ls_Parts[1];
					break;

				case "AKI":
					m_HrffAKI = ls_Parts[1];
					break;

				case "AGT":
					m_HrffAGT = ls_Parts[1];
					break;

				case "SZ":
					m_HrffSZ = ls_Parts[1];
					break;

				case "ABU":
					m_HrffABU = ls_Parts[1];
					break;
			}
		}

		///<aufwand>1470-1490 (1490)</aufwand>
		private void H_FTX(List<string> sEdiZeile)
		{
			switch (sEdiZeile[1])
			{
				case "INV":
					List<string> ls_Parts = explode(cES, sEdiZeile[3], cRI);
					foreach (string i in ls_Parts)
					{
						string str = i.Replace(cRI, string.Empty);
						// Lines over 110 characters are broken at the last space within the first
						// 110. With no space, or one only at position 0, the break comes at 110. A
						// 150-character text whose last space in the first 110 is at 100 yields
						// 100 characters, then the remaining 50, which start with that space.
						while (str.Length > 110)
						{
							string wort = str.Substring(0, 110);
							int g = wort.LastIndexOf(" ");
							if (g <= 0)
							{
								g = 110;
							}
							sH_FTX += str.Substring(0, g);
							sH_FTX += System.Environment.NewLine;
							str = str.Substring(g);
						}

						sH_FTX += str;
						sH_FTX += System.Environment.NewLine;
					}
					// An empty line closes each INV text block.
					sH_FTX += System.Environment.NewLine;
					break;
				case "ACB": //Kosten out von ABBV
					break;
			}
		}

		///<aufwand>1492-1601 (1601)</aufwand>
		private void H_DTM(List<string> sEdiZeile)
		{
			List<string> lsParts = explode(cES, sEdiZeile[1], cRI);
			DateTime dat;
			// Only format 102 (yyyyMMdd) is parsed. Any other format uses a fixed fallback date
			// and appends a message to sError.
			if (lsParts[2].Equals("102"))
			{
				int year = 2000;
				try
				{
					year = int.Parse(lsParts[1].Substring(0, 4));
				}
				catch
				{
					year = 1990;
				}
				int month = 1;
				try
				{
					month = int.Parse(lsParts[1].Substring(4, 2));
				}
				catch
				{
					month = 1;
				}
				int day = 1;
				try
				{
					day = int.Parse(lsParts[1].Substring(6, 2));
				}
				catch
				{
					day = 1;
				}
				dat = new DateTime(year, month, day);
			}
			else
			{
				dat = new DateTime(1900, 1, 1);
				sError += "Unbekanntes DatumFormat.";
			}

			switch (lsParts[0])
			{
				case "3":
					m_datum = dat;
					sM_Datum = "Rechnungsdatum:          " + dat.ToShortDateString();
					// bAbrechnungszeitraum decides where the billing period comes from: when true,
					// qualifier 3 sets it; when false, 51 and 167 do. 52 and 168 fill it only if
					// it is still unset.
					if ((bool)GL_Config.getVCWert(enum_GLConfig.bAbrechnungszeitraum, 0L))
					{
						sm_RechJahr = lsParts[1].Substring(0, 4);
						sm_RechMonat = lsParts[1].Substring(4, 2);
					}
					break;

				case "167":

				case "51":
					m_vondate = dat;
					if (!(bool)GL_Config.getVCWert(enum_GLConfig.bAbrechnungszeitraum, 0L))
					{
						sm_RechJahr = lsParts[1].Substring(0, 4);
						sm_RechMonat = lsParts[1].Substring(4, 2);
					}
					sM_VonDate = "Abrechnungszeitraum vom: " + dat.ToShortDateString();
					break;

				case "168":

				case "52":
					m_bisdate = dat;
					sM_BisDate = "Rechnungsdatum:          " + dat.ToShortDateString();
					if (sm_RechJahr == null)
					{
						sm_RechJahr = lsParts[1].Substring(0, 4);
						sm_RechMonat = lsParts[1].Substring(4, 2);
					}
					break;

				case "194":
					m_datum = dat;
					bm_erstre = true;
					sM_Datum = "Rechnungsdatum:          " + dat.ToShortDateString() + "      Erstrechnung!";
					break;

				case "206":
					m_datum = dat;
					bm_schlussre = true;
					sM_Datum = "Rechnungsdatum:          " + dat.ToShortDateString();
					break;

				case "13":
					m_zdatum = dat;
					// Each 13 date is prepended, so the last one read comes first.
					sM_zDatum = dat.ToShortDateString() + " " + sM_zDatum;
					break;

				case "263":
					m_vondate = dat;
					// Qualifier 263 uses its own switch, bAbrechnungszeitraum_ARC, and shows only
					// the yyyyMM part in sM_VonDate.
					if (!(bool)GL_Config.getVCWert(enum_GLConfig.bAbrechnungszeitraum_ARC, 0L))
					{
						sm_RechJahr = lsParts[1].Substring(0, 4);
						sm_RechMonat = lsParts[1].Substring(4, 2);
					}
					sM_VonDate = "Abrechnungszeitraum:     " + lsParts[1].Substring(0, 6);
					break;
			}

			// Every header date, whatever its qualifier, is compared with
			// GLCode.KON_ARC.getZeitraum(). A later date gives the file the ".ootp" name, removes
			// it from the file list and sets bStoppen.
			if (dat > GLCode.KON_ARC.getZeitraum())
			{
				oLogDatei.Log("Ihre Mietzeit ist ausgelaufen!" +
							  System.Environment.NewLine + " Datei Wird nicht weiter bearbeitet." + sEdiZeile[1] +
							  " Sie wurde nach:" + sDatei_Orginal + ".ootpUmbenannt.");
				sDatei_Fertig_XYZFehler = sDatei_Orginal + ".ootp";
				DeleteCurrentFileFromTheFileList();
				bStoppen = true;
			}
		}

		///<aufwand>1604-1639 (1639)</aufwand>
		private void H_BGM(List<string> sEdiZeile)
		{
			sM_renu = "Rechnung Nummer:         ";
			// The invoice number is the text after the last "/": "A/B/123" gives "123", and
			// without a slash the whole element is used.
			m_renu = sEdiZeile[2].Substring(sEdiZeile[2].LastIndexOf("/") + 1);
			switch (sEdiZeile[1])
			{
				// These document codes mark a plain invoice rather than itemized calls. Such a
				// file is set to be renamed to ".ARC" (read by ARC_Konverter) and processing stops.
				case "380":
				case "381":
				case "326":
				case "383":
				case "385":
				case "84":
					oLogDatei.Log("Datei ist eine EDI-Rechnung" + sEdiZeile[1] +
					" Sie wurde nach:" + sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".ARCUmbenannt.");
					sDatei_Fertig_XYZFehler = sDatei_Orginal.Substring(0, sDatei_Orginal.LastIndexOf(".")) + ".ARC";
					DeleteCurrentFileFromTheFileList();
					bStoppen = true;
					break;
				case "130":
					// Code 130 takes the RFN from UNB and uses element 2 as both account and
					// number.
					m_rfn = h_rfn;
					m_fkto = sEdiZeile[2];
					e_rufnummer = sEdiZeile[2];
					break;
				default: break;
			}
		}

		///<aufwand>1641-1712 (1712)</aufwand>
		private void H_UNH(List<string> sEdiZeile)
		{
			string lin = sEdiZeile[1];
			List<string> ls_Parts = explode(cES, sEdiZeile[2], true, cRI);
			// Only INVOIC, directory D, release 95B is accepted. Other values add a message to
			// sError and clear sVersion, except when only the directory is wrong.
			if (ls_Parts[1].Equals("INVOIC"))
			{
				if (ls_Parts[2].Equals("D"))
				{
					if (ls_Parts[3].Equals("95B"))
					{
						this.sVersion = "95B";
						if (ls_Parts[4].Equals("UN"))
						{
							if (ls_Parts[5].Equals("ARC31"))
							{
							}
						}
					}
					else
					{
						this.sError += " Fehler! Unbekanntes Freibabenummer des Nachrichtentyps " + sEdiZeile[2] + " im UNH-Segment (Message Header)." + System.Environment.NewLine;
						this.sVersion = string.Empty;
					}
				}
				else
				{
					this.sError += " Fehler! Unbekannter Versionsnummer des Nachrichtentyps " + sEdiZeile[2] + " im UNH-Segment (Message Header)." + System.Environment.NewLine;
				}
			}
			else
			{
				this.sError += " Fehler! Unbekannter Nachrichtentyp Kennung " + sEdiZeile[2] + " im UNH-Segment (Message Header)." + System.Environment.NewLine;
				sVersion = string.Empty;
			}
			// The transfer status (element 4) is only read when it is present.
			if (!(sEdiZeile.Count < 5))
			{
				if (!string.Equals(sEdiZeile[4], string.Empty))
				{
					List<string> ls_Part = explode(cES, sEdiZeile[4], true, cRI);
					SequenceOfTransfers = ls_Part[0];
					if (!(ls_Part.Count < 2))
					{
						FirstAndLastTransfer = ls_Part[1];
					}
				}
				if (SequenceOfTransfers != null)
				{
					// long.Parse throws if the sequence number is not numeric.
					UpdateCurrentFileFromTheFileList(long.Parse(SequenceOfTransfers), FirstAndLastTransfer);
				}

				oLogDatei.Log("Status bei Transfer: " + FirstAndLastTransfer + "|" + SequenceOfTransfers, enum_State_LOG.Detail);
			}
			if (sVersion.Equals("95B"))
			{
				// The report header is built only for 95B. A file name of 60 or more characters
				// goes on a line of its own.
				sUNH = "TELIS                                                                                               " + System.DateTime.Now.ToShortDateString() + System.Environment.NewLine;
				if (sDatei.Length < 60)
				{
					sUNH += lin + " Edifact-Einzelverbindung in Datei " + sDatei + System.Environment.NewLine;
				}
				else
				{
					sUNH += lin + " Edifact-Einzelverbindung in Datei " + System.Environment.NewLine;
					sUNH += sDatei + System.Environment.NewLine;
				}
				if (sDatei.Length < 60)
				{
					sUNH += lin + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + sDatei + System.Environment.NewLine;
				}
				else
				{
					sUNH += lin + " Detailrechnung Format " + sEdiZeile[2] + " in Datei " + System.Environment.NewLine;
					sUNH += sDatei + System.Environment.NewLine;
				}
				sUNH += "--------------------------------------------------------------------------------------------------------------" + System.Environment.NewLine;
			}
		}

		///<aufwand>1714-1731 (1731)</aufwand>
		private void H_UNB(List<string> sEdiZeile)
		{
			// Any syntax identifier other than UNOB:2 is reported through doError.
			if (sEdiZeile[1] != "UNOB:2")
			{
				doError("Falscher SYNTAX IDENTIFIER");
			}
			if (sEdiZeile[2].Equals("VODAFONE-EDI"))
			{
				// For the expected sender, h_rfn takes the last three characters of element 2. For
				// any other sender it keeps its previous value.
				h_rfn = sEdiZeile[2].Substring(9);
			}
			m_feld2 = sEdiZeile[3];
			// Element 3 is kept in m_feld2 and element 5 in sKennung.
			sKennung = sEdiZeile[5];
		}

		///<aufwand>1734</aufwand>
		public bool isVollstaendig()
		{
			// The file counts as complete when a UNZ closed its UNH messages, or when it has neither.
			if ((iUNZ > 0 && iUNH >= iUNZ) || iUNH == iUNZ)
			{
				// With 3 UNH and 1 UNZ this returns true. With 1 UNH and 2 UNZ neither test holds,
				// so the result is false.
				return true;
			}
			else
			{
				return false;
			}
		}

		///<aufwand>1739</aufwand>
		public int iAPPGL_SystemiSRA { get; set; }

		#endregion EVN ARCOR DS
	}
}
