/*
 * Reads input files from a folder, registers each one in the database by name and MD5 hash, splits
 * its text into segments and elements, hands every element list to the subclass through EDIZeile,
 * and renames the file by outcome. Each Verarbeite… run opens a log and a status window, then
 * calls initKonverter, Start, vorVerarbeitung, the matching do…Datei method and
 * KonvertierenErfolgreichFertig for every matching file. These steps pass per-file state through
 * fields such as sDatei, fDatei, bDatei, isDuplikat, bStoppen and the separators, so their order
 * matters. oDB_LOG must be assigned before a run, since Start and the finishing step call it
 * directly.
 */
using Brivevik.TELIS.Dialogs;
using Brivevik.TELIS.DB;
using Brivevik.TELIS.DB.DP.pFB;
using Brivevik.TELIS.GL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using TEL_Konverter.DB;

namespace Brivevik.TELIS.Konverter
{
    /// <summary>
    /// Subclasses supply initKonverter, KonfiguriereKonverter, EDIZeile and the parameterless
    /// DeleteCurrentFileFromTheFileList. They may override the virtual hooks such as
    /// get_ID_EDI_DATEI, isDuplikatEinlesen, WennECODann, vorVerarbeitung and SpeichernDataSet to
    /// change how files are registered, checked and finished.
    /// </summary>
    public abstract class Konverter
    {
        #region declaration
        public string str_Konverterversion = "8.1.2.3";
        public DateTime TS_Konverterstand = new DateTime(2024, 8, 8, 15, 00, 00);

        /////////////////////////////////////////////////////////////////////////

        public Dictionary<string, string> dic_RechJahrMonat { get; set; }

        public KonvertierungsWeg konvertierungsWeg { get; set; }

        public string str_EdifactVersion = string.Empty;

        /// <summary>
        /// The daily log path is built from strPfad_LOGS at the start of each Verarbeite… run, and
        /// oLogDatei is created there too. Start, erstelleDateinamen and doError write to it, so
        /// they only work after a run has begun.
        /// </summary>
        protected string sLogDatei;
        protected LOG_BASIS oLogDatei;

        protected string str_DatumOrdner;
        protected string str_EDIS_Basis;
        ///////////////////////////////////////////////////////////////////////////////////////////////////
        public DB_LOG_BASIS oDB_LOG = null;

        /// <summary>
        /// A subclass sets this when it finds messages delivered in parts. VerarbeiteEDIDaten then
        /// calls EsSindTeilÜbermittelteNachrichtenVorhanden once, after every file of the run is
        /// done.
        /// </summary>
        protected bool brSindTeilÜbermittelteNachrichtenVorhanden = false;

        protected DataSet ds_TeilSegment = new DataSet("TeilSegment");

        protected DB.DT.dtb_TeilSegment dt_TeiNachrichtSegment;

        /// <summary>
        /// When true at the finishing step, the file gets the suffix "ECO" on its finished name and
        /// the status object records that the ECO limit was exceeded. This check is made before the
        /// stop and error handling.
        /// </summary>
        protected bool bool_CountRecordsAfertECO = false;
        protected Int64 lon_TooManyRecordsInBeleg = 0;
        protected Int64 lon_TooManyRecordsInRechnung = 0;
        protected Int64 lon_TooManyRecordsInEinzelposition = 0;

        protected string sDatei_Orginal;  // enthält den kompletten Namen der EDI-Datei
        protected string sDatei;          // enthält Namen der EDI-Datei, die untersucht wird = sDatei_Orginal +".ERR"
        /// <summary>
        /// Start opens this reader only for files that begin with a UTF-8 byte order mark. Other
        /// files are read in one piece by Get_ANSI_text, so code must not assume that the reader
        /// exists.
        /// </summary>
        protected StreamReader fDatei;

        /// <summary>
        /// Null means the file could not be registered or was found as a duplicate. In that case
        /// Start opens no reader; a duplicate is not read again (isDuplikat) and ends as DbV.
        /// </summary>
        protected Int64? lon_IDausEDI_DATEI = null;

        /// <summary>
        /// Set by the two-argument get_ID_EDI_DATEI: false when the file is registered as new, and
        /// true when its name or hash is already known and isDuplikatEinlesen declines a second
        /// read.
        /// </summary>
        public bool isDuplikat { get; private set; } = false;

        protected string sDatei_Fertig;         // enthält Name der EDI-Datei, die Fertig ist = sDatei_Orginal usw  -> wenn alles Fehlerfrei 

        protected string sDatei_Fertig_Duplikat; // enthält Name der EDI-Datei, die Fertig ist = sDatei_Orginal usw -> falls es ein Duplikat der Datei ist.

        /// <summary>
        /// Target name for a file whose reading was stopped with errors. vorVerarbeitung clears it
        /// for each file. If a subclass sets it and also sets bStoppen, the finishing step moves
        /// the file here; a stopped file without a target gets the duplicate name.
        /// </summary>
        protected string sDatei_Fertig_XYZFehler;

        /// <summary>
        /// Holds the entire text of the current file, filled by doEDIDatei or doCSVDatei before
        /// splitting.
        /// </summary>
        private string sDateiinhalt;

        /// <summary>
        /// Progress window, rebuilt by SetStatus at the start of every run and closed at its end.
        /// </summary>
        protected Status Status;

        /// <summary>
        /// These label texts are only copied into the window when SetStatus creates it, so the
        /// write-only properties below must be set before a Verarbeite… run starts.
        /// </summary>
        protected string _str_Status_lbl_Datei_von;
        protected string _str_Status_lbl_Von;

        public string str_Status_lbl_Datei_von
        {
            set
            {
                _str_Status_lbl_Datei_von = value;
            }
        }

        public string str_Status_lbl_Von
        {
            set
            {
                _str_Status_lbl_Von = value;
            }
        }

        /// <summary>
        /// Holds either the ToString text of Encoding.UTF8 or "ANSI", set by SetEncoding during
        /// Start. doEDIDatei and doCSVDatei compare it with the same Encoding.UTF8 text, so it must
        /// be set before they run.
        /// </summary>
        protected string strEncoding { get; private set; }

        protected List<string> LsEDIZeilen;

        /// <summary>
        /// Built from the constructor's connection. NachkommaStellenSchneiden reads the number of
        /// decimal places from it.
        /// </summary>
        protected GL_Config GL_Config;

        /// <summary>
        /// Module code used as the prefix of the RFN numbers that intNumberDataInMonth counts.
        /// Codes starting with "DTK" count every RFN that starts with '0' instead.
        /// </summary>
        protected string str_Modul;

        public string str_KonverterName;

        public GL_Code GLCode = new GL_Code();

        /// <summary>
        /// Declared volatile so that a value written by RequestStop from another thread is seen
        /// without caching.
        /// </summary>
        private volatile bool _shouldStop;

        /// <summary>
        /// If set, get_ID_EDI_DATEI commits it before looking up the file. Registration and
        /// UpdateCurrentFileFromTheFileList pass it on to their database calls.
        /// </summary>
        public DbTransaction transaction;

        /// <summary>
        /// The first field is the search pattern handed to Directory.GetFiles, and each Verarbeite…
        /// loop also uses it for its extension check. The second field is the marker that
        /// erstelleDateinamen puts into the finished file name.
        /// </summary>
        protected string str_DateiEndungVorKonvertieren = string.Empty;
        protected string str_DateiEndungKonvertiert = string.Empty;

        /// <summary>
        /// strPfad_ELFE is the input folder searched for files. strPfad_LOGS is joined to the log
        /// file name by plain concatenation, so it needs its own trailing separator.
        /// </summary>
        protected string strPfad_ELFE = string.Empty;
        protected string strPfad_EDIS = string.Empty;
        protected string strPfad_LOGS = string.Empty;

        /// <summary>
        /// Shared flags for running, error and ECO limit, set during a run so that callers can read
        /// the result.
        /// </summary>
        public KonverterStatus oKonvterStatus = new KonverterStatus();

        #region Spracherkennung in CSV

        /// <summary>
        /// EDIFACT default separators: component, data element, decimal notation, release
        /// indicator, repetition and segment terminator. setSonderzeichen overwrites all six from a
        /// UNA header, and doCSVDatei overwrites the segment, release and element ones. Splitting
        /// here uses only cST, cDES and cRI, and number parsing uses cDN.
        /// </summary>
        protected string cES = ";";     //defaulttrennzeichen
        protected string cDES = "+";
        protected string cDN = ",";
        protected string cRI = "?";
        protected string cRS = "*";
        protected string cST = "'";

        #endregion

        /// <summary>
        /// Chooses the SQL dialect for registration: true uses SQL Server's OUTPUT Inserted clause,
        /// and false uses the RETURNING clause.
        /// </summary>
        protected bool bo_Nutze_MS_DB = false;

        /// <summary>
        /// Once this is set during element processing, doEDIZeilen passes no further elements to
        /// EDIZeile and the finishing step takes the error or duplicate rename path.
        /// vorVerarbeitung resets it for every file.
        /// </summary>
        protected bool bStoppen = false;
        /// <summary>
        /// True once the current file is registered and its text can be read. It decides both
        /// whether the content is processed and which rename the finishing step uses.
        /// initKonverterBASE resets it.
        /// </summary>
        private bool bDatei = false;

        #endregion declaration

        /// <summary>
        /// Called first for every matching file, before Start.
        /// </summary>
        protected abstract void initKonverter();

        public abstract DialogResult KonfiguriereKonverter(string strTitel);

        /// <summary>
        /// Receives the elements of one segment together with the segment's position. When a file
        /// cannot be read, it receives the two-element list from doError with position -1.
        /// </summary>
        public abstract void EDIZeile(List<string> sEdiZeile, Int64 lonEdiZeile);

        #region constructor

        /// <summary>
        /// Dieser Konstruktor darf aufgrund der Objekt-Erstellung in Program nicht entfernt werden
        /// </summary>
        public Konverter()
        {
        }

        /// <summary>
        /// Creates the configuration reader from the connection and an empty year-month dictionary.
        /// The parameterless constructor above leaves all of this unset.
        /// </summary>
        public Konverter(DbConnection _Con, string _str_Modul, bool bo_Nutze_MS_DB, KonvertierungsWeg _konvertierungsWeg)
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;

            GL_Config = new GL_Config(_Con, bo_Nutze_MS_DB);
            str_Modul = _str_Modul;
            dic_RechJahrMonat = new Dictionary<string, string>();
            this.konvertierungsWeg = _konvertierungsWeg;
        }

        /// <summary>
        /// Works like the constructor above with a new KonvertierungsWeg, and also stores the input
        /// folder.
        /// </summary>
        public Konverter(DbConnection _Con, string _str_Modul, string _strPfad_ELFE, bool bo_Nutze_MS_DB) : this(_Con, _str_Modul, bo_Nutze_MS_DB, new KonvertierungsWeg())
        {
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;

            strPfad_ELFE = _strPfad_ELFE;
        }

        #endregion constructor

        #region entry Points

        /// <summary>
        /// Renames the file to its .ERR working name, registers it and detects its encoding. Only a
        /// registered UTF-8 file gets a reader and bDatei = true here; an ANSI file is read later
        /// by the do…Datei method. For a path that no longer exists, bDatei is cleared and the
        /// other fields keep their previous values.
        /// </summary>
        public void Start(string sDatei)
        {
            if (File.Exists(sDatei))
            {
                oLogDatei.Log("File.Exists:" + sDatei, enum_State_LOG.Debug);

                this.sDatei = erstelleDateinamen(sDatei);

                // The original path is passed although the file now carries the .ERR name. The
                // two-argument get_ID_EDI_DATEI handles this by hashing path + ".ERR" when the
                // path does not already end with it.
                lon_IDausEDI_DATEI = get_ID_EDI_DATEI(sDatei);
                if (lon_IDausEDI_DATEI != null)
                {
                    // StreamReader detects the byte order mark itself, so the UTF-8 reader skips
                    // it. ANSI files get no reader here.
                    SetEncoding(this.sDatei);

                    if (strEncoding.Equals(Encoding.UTF8.ToString()))
                    {
                        fDatei = new StreamReader(this.sDatei);
                        bDatei = true;
                    }

                    Int64 lon = Convert.ToInt64(lon_IDausEDI_DATEI);
                    oDB_LOG.SET_STATE("Einlesen der Datei", lon_IDausEDI_DATEI);
                }
                else
                {
                    // The encoding is still needed for an unregistered or duplicate file, because
                    // doEDIDatei and doCSVDatei compare strEncoding in every case.
                    SetEncoding(this.sDatei);
                }
            }
            else
            {
                bDatei = false;
            }
        }

        #endregion entry Points

        public void setKonverterName(string _KonverterName)
        {
            str_KonverterName = _KonverterName;
        }

        /// <summary>
        /// A hidden run still creates the window, only minimized instead of shown, because the
        /// processing methods update it in any case.
        /// </summary>
        public void SetStatus(string strTitel, bool bSichtbar)
        {
            Status = new Status();
            Status.setTitelText(strTitel);
            Status.lbl_Datei_von.Text = _str_Status_lbl_Datei_von;
            Status.lbl_Von.Text = _str_Status_lbl_Von;

            if (bSichtbar)
            {
                Status.Show();
            }
            else
            {
                Status.WindowState = FormWindowState.Minimized;
            }
        }

        /// <summary>
        /// Runs a full EDIFACT pass over the input folder. It creates one log and one status window
        /// per run, runs the per-file sequence for each match, and then calls the partial-message
        /// hook and SpeichernDataSet once at the end.
        /// </summary>
        public void VerarbeiteEDIDaten(string strTitel, bool bSichtbar)
        {
            oKonvterStatus.SetKonverterRunning(true);

            sLogDatei = strPfad_LOGS + "Konvertieren_" + DateTime.Now.ToShortDateString() + ".log";
            oLogDatei = new LOG_BASIS(sLogDatei);
            oLogDatei.LeereLogZeile();
            oLogDatei.Log("EDI-Konvertierung gestartet.");

            SetStatus(strTitel, bSichtbar);

            string[] fileEntries1 = Directory.GetFiles(strPfad_ELFE, this.str_DateiEndungVorKonvertieren);
            Status.setDateien_Maximum(fileEntries1.Length);

            DateTime dtStart = DateTime.Now;

            oLogDatei.Log("Anzahl gefundene EDI-Dateien:" + fileEntries1.Length.ToString());
            foreach (var strDateiNameInLaufwerk in fileEntries1)
            {
                // Compares the first character after the last dot of the found path with the first
                // character after the last dot of the pattern, ignoring case. With the pattern
                // "*.EDI", a file named "a.edi" passes because both give "E".
                if (strDateiNameInLaufwerk.Substring(strDateiNameInLaufwerk.LastIndexOf('.') + 1, 1).ToUpper().Equals(this.str_DateiEndungVorKonvertieren.Substring(this.str_DateiEndungVorKonvertieren.LastIndexOf('.') + 1, 1).ToUpper())) //Path.GetExtension Kann eine Inkonsistenz ergeben wen im Pfad ein Punkt vorkommt im Ordner
                {
                    this.initKonverter();
                    this.Start(strDateiNameInLaufwerk);

                    this.vorVerarbeitung();

                    this.doEDIDatei();

                    // The finishing step runs for every matched file, including files whose
                    // reading failed, and it is what moves the working file to its final name.
                    this.KonvertierenErfolgreichFertig();
                }
            }
            if (this.brSindTeilÜbermittelteNachrichtenVorhanden)
            {
                this.EsSindTeilÜbermittelteNachrichtenVorhanden();
            }
            // Saving happens once per run, after every file, not once per file.
            SpeichernDataSet();

            DateTime dtStop = DateTime.Now;
            oLogDatei.Log("EDI-Konvertierung beendet.");
            Status.Close();
            oLogDatei.Close();

            oKonvterStatus.SetKonverterRunning(false);
        }

        /// <summary>
        /// Empty here. It is called only when brSindTeilÜbermittelteNachrichtenVorhanden was set
        /// during the run.
        /// </summary>
        protected virtual void EsSindTeilÜbermittelteNachrichtenVorhanden()
        {
            //hier von den Konvertierern wird es überschrieben
        }

        public virtual void SpeichernDataSet()
        {
        }

        public virtual void RefRechIDErmitteln()
        {
        }

        ///////////////////////////////////////////////////////////////////////////////////////

        ///////CSV-Datei///////////////////////////////////////////////////////////////////////
        public void VerarbeiteCSVDaten(string strTitel, bool bSichtbar)
        {
            // Uses the same per-file sequence as the EDIFACT run, but with doCSVDatei, without the
            // partial-message hook, and with SpeichernDataSet once at the end.
            oKonvterStatus.SetKonverterRunning(true);

            sLogDatei = strPfad_LOGS + "Konvertieren_" + DateTime.Now.ToShortDateString() + ".log";
            oLogDatei = new LOG_BASIS(sLogDatei);
            oLogDatei.LeereLogZeile();
            oLogDatei.Log("Beginne mit dem CSV-Konvertieren");

            SetStatus(strTitel, bSichtbar);

            string[] fileEntries1 = Directory.GetFiles(strPfad_ELFE, this.str_DateiEndungVorKonvertieren);
            Status.setDateien_Maximum(fileEntries1.Length);

            DateTime dt = DateTime.Now;

            oLogDatei.Log("MaxFileListItems:" + fileEntries1.Length.ToString() + "|" + dt.ToString());
            foreach (var strDateiNameInLaufwerk in fileEntries1)
            {
                // Compares the third character from the end of the upper-cased path with the
                // character at index 2 of the pattern. With the pattern "*.CSV" and the file
                // "x.csv", both are "C". The pattern itself is not upper-cased, so it must be
                // written in capitals, and the check assumes three-character extensions.
                if (strDateiNameInLaufwerk.ToUpper().Substring(strDateiNameInLaufwerk.Length - 3, 1).Equals(this.str_DateiEndungVorKonvertieren.Substring(2, 1))) //Path.GetExtension Kann eine Inkonsistenz ergeben wen im Pfad ein Punkt vorkommt im Ordner
                {
                    initKonverter();
                    Start(strDateiNameInLaufwerk);

                    vorVerarbeitung();

                    doCSVDatei();

                    KonvertierenErfolgreichFertig();
                }
            }

            SpeichernDataSet();
            DateTime dtStop = DateTime.Now;
            oLogDatei.Log("Fertig mit dem Konverter ");
            Status.Close();
            oLogDatei.Close();

            oKonvterStatus.SetKonverterRunning(false);
        }

        ///////////////////////////////////////////////////////////////////////////////////////

        ///////XML-Datei///////////////////////////////////////////////////////////////////////
        public void VerarbeiteXMLDaten(string strTitel, bool bSichtbar)
        {
            // Uses the same sequence for XML files. doXMLDatei only counts the file in the window,
            // and this run does not call SpeichernDataSet.
            oKonvterStatus.SetKonverterRunning(true);

            sLogDatei = strPfad_LOGS + "Konvertieren_" + DateTime.Now.ToShortDateString() + ".log";
            oLogDatei = new LOG_BASIS(sLogDatei);
            oLogDatei.LeereLogZeile();
            oLogDatei.Log("Beginne mit dem XML-Konvertieren");

            SetStatus(strTitel, bSichtbar);

            string[] fileEntries1 = Directory.GetFiles(strPfad_ELFE, this.str_DateiEndungVorKonvertieren);
            Status.setDateien_Maximum(fileEntries1.Length);

            DateTime dtStart = DateTime.Now;
            foreach (var strDateiNameInLaufwerk in fileEntries1)
            {
                if (strDateiNameInLaufwerk.ToUpper().Substring(strDateiNameInLaufwerk.Length - 3, 1).Equals(this.str_DateiEndungVorKonvertieren.Substring(2, 1))) //Path.GetExtension Kann eine Inkonsistenz ergeben wen im Pfad ein Punkt vorkommt im Ordner
                {
                    initKonverter();
                    Start(strDateiNameInLaufwerk);

                    vorVerarbeitung();

                    doXMLDatei();

                    KonvertierenErfolgreichFertig();
                }
            }

            DateTime dtStop = DateTime.Now;
            oLogDatei.Log("Fertig mit dem XML einlesen ");
            Status.Close();
            oLogDatei.Close();

            oKonvterStatus.SetKonverterRunning(false);
        }

        ///////////////////////////////////////////////////////////////////////////////////////

        public override string ToString()
        {
            // Falls back to the type name when no converter name was set.
            return str_KonverterName ?? base.ToString();
        }

        #region protected methods

        /// <summary>
        /// Called by setSonderzeichen when a file is not EDIFACT. Subclasses pass their command
        /// object to the overload below.
        /// </summary>
        protected abstract void DeleteCurrentFileFromTheFileList();

        /// <summary>
        /// Removes the current file's registration. The hash and state rows that point to it by
        /// RECH_EDI_ID go first, then the file row itself.
        /// </summary>
        protected void DeleteCurrentFileFromTheFileList(cmd_BASIS _Comand)
        {
            _Comand.UpdateDataTable("DELETE FROM RECH_JJJJ_EDI_DATEI_HASH WHERE RECH_EDI_ID = " + lon_IDausEDI_DATEI);
            _Comand.UpdateDataTable("DELETE FROM RECH_JJJJ_EDI_DATEI_State WHERE RECH_EDI_ID = " + lon_IDausEDI_DATEI);
            _Comand.UpdateDataTable("DELETE FROM RECH_JJJJ_EDI_DATEI WHERE ID_RECH_EDI = " + lon_IDausEDI_DATEI);
        }

        /// <summary>
        /// Writes IN_FOLGE and CH_TYP into the RECH_JJJJ_EDI_DATEI row whose ID_RECH_EDI is the
        /// current file's id, inside the current transaction.
        /// </summary>
        protected void UpdateCurrentFileFromTheFileList(cmd_BASIS _Comand, long lonIN_FOLGE, string str_CH_TYP)
        {
            dbp_Parameter_BASIS sqlParameter_ID_RECH_EDI = new dbp_Parameter_BASIS("@IDausEDI_DATEI", "ID_RECH_EDI", DbType.Int64)
            {
                Value = lon_IDausEDI_DATEI,
            };

            List<dbp_Parameter_BASIS> lsSqlParameter = new List<dbp_Parameter_BASIS>();

            dbp_Parameter_BASIS dbp_Parameter_BASIS_IN_FOLGE = new dbp_Parameter_BASIS("@IN_FOLGE", "IN_FOLGE", DbType.Int64)
            {
                Value = lonIN_FOLGE,
            };
            lsSqlParameter.Add(dbp_Parameter_BASIS_IN_FOLGE);

            dbp_Parameter_BASIS sqlParameter_CH_TYP = new dbp_Parameter_BASIS("@CH_TYP", "CH_TYP", DbType.String, true)
            {
                Value = str_CH_TYP,
            };
            lsSqlParameter.Add(sqlParameter_CH_TYP);

            _Comand.UpdateSYSData("RECH_JJJJ_EDI_DATEI", sqlParameter_ID_RECH_EDI, lsSqlParameter, transaction);
        }

        #endregion protected methods

        #region private methods

        /// <summary>
        /// Doubles every single quote so that the value can sit inside a '…' SQL literal; for
        /// example, a'b becomes a''b. Null stays null.
        /// </summary>
        private static string SqlText(string str_Wert)
        {
            return str_Wert == null ? null : str_Wert.Replace("'", "''");
        }

        /// <summary>
        /// Resets bDatei so that no file counts as loaded until Start and the reading step set it
        /// again.
        /// </summary>
        protected void initKonverterBASE()
        {
            bDatei = false;
        }

        /// <summary>
        /// Runs after Start and before reading. It clears the error target name and the stop flag
        /// so that nothing carries over from the previous file.
        /// </summary>
        protected virtual void vorVerarbeitung()
        {
            sDatei_Fertig_XYZFehler = null;
            bStoppen = false;
        }

        /// <summary>
        /// in allen Konvertern enthalten
        /// </summary>
        protected virtual bool WennECODann(string _sRechJahr, string _sRechMonat)
        {
            // The base answer is false, so with an ECO code isRecordsInECOLimit reports every
            // period as outside the limit unless a subclass overrides this.
            return false;
        }

        /// <summary>
        /// The base returns null, so unless a subclass overrides this, Start registers nothing and
        /// opens no reader.
        /// </summary>
        protected virtual long? get_ID_EDI_DATEI(string str_Datei)
        {
            return null;
        }

        /// <summary>
        /// Counts billing records of one year and month for the module's RFN prefix, excluding rows
        /// whose fkto equals the account name. "DTK…" modules match every RFN that starts with '0'.
        /// The count is converted to int, whichever integer type the provider returns.
        /// </summary>
        protected int intNumberDataInMonth(string _strJahr, string _strMonat, cmd_BASIS _Comand)
        {
            string strselect = string.Empty;
            int int_Anzahl = 0;

            strselect += "SELECT COUNT(rech_jjjj_kennung.id_rech) AS Anzahl";
            strselect += " FROM RECH_JJJJ_KENNUNG";
            strselect += " LEFT JOIN RECH_JJJJ_EDI_RFN ON RECH_JJJJ_KENNUNG.rfn_id = rech_JJJJ_edi_rfn.id_rfn";
            strselect += " LEFT JOIN STAM_BKTO ON RECH_JJJJ_KENNUNG.BKTO_ID = STAM_BKTO.ID_BKTO";
            if (str_Modul.StartsWith("DTK"))
            {
                // In SQL LIKE, each % matches any run of characters, so '0%%%' matches the same
                // rows as '0%'.
                strselect += " WHERE RECH_JJJJ_EDI_RFN.CH_RFN LIKE '0%%%'";
            }
            else
            {
                strselect += " WHERE RECH_JJJJ_EDI_RFN.CH_RFN LIKE '" + SqlText(str_Modul) + "%'";
            }
            strselect += " AND RECH_JJJJ_KENNUNG.ch_rechjahr = '" + SqlText(_strJahr) + "'";
            strselect += " AND RECH_JJJJ_KENNUNG.ch_rechmonat = '" + SqlText(_strMonat) + "'";

            strselect += " AND RECH_JJJJ_KENNUNG.ch_typ_rb = 'B'";

            // Because STAM_BKTO is left-joined, a row without an account match compares fkto with
            // NULL. NOT of that comparison is unknown, so such rows are also left out of the
            // count. The WHERE test on CH_RFN likewise drops rows without an RFN match.
            strselect += " AND NOT RECH_JJJJ_KENNUNG.fkto = stam_bkto.vc_name";

            DataTable dt = _Comand.LoadDataTable(strselect);
            // COUNT without GROUP BY returns exactly one row, so case 1 is the normal path.
            switch (dt.Rows.Count)
            {
                case 0:
                    int_Anzahl = 0;
                    break;

                case 1:
                    int_Anzahl = Convert.ToInt32(dt.Rows[0][0]);
                    break;

                default:
                    throw new Exception("Datenbank-Fehler: zu viele Datenzeilen bei der Abfrage 'lonNumberDataInMonth'.");
            }

            return int_Anzahl;
        }

        /// <summary>
        /// Makes sure the four INFO tables have a row for the billing period. The month is padded
        /// to two digits, so "7" becomes "07", and the key is the year text followed by "07".
        /// </summary>
        protected void SetzeINFOTabellen(string str_Jahr, string str_Monat, cmd_BASIS _Comand)
        {
            if (str_Monat.Length == 1)
            {
                str_Monat = "0" + str_Monat;
            }
            // The dictionary skips the database lookup for periods this instance has already
            // handled. The database check below prevents duplicate rows across runs.
            if (!this.dic_RechJahrMonat.ContainsKey(str_Jahr + str_Monat))
            {
                this.dic_RechJahrMonat.Add(str_Jahr + str_Monat, str_Jahr + str_Monat);

                // Only RECH_VIEW_INFO is checked. The other three tables get their row in the same
                // step without a check of their own.
                if (_Comand.LoadDataTable("Select ID_RECH_VIEW_INFO FROM RECH_VIEW_INFO WHERE CH_RECHJAHR ='" + SqlText(str_Jahr) + "' AND CH_RECHMONAT ='" + SqlText(str_Monat) + "'").Rows.Count == 0)
                {
                    _Comand.UpdateDataTable("INSERT INTO RECH_VIEW_INFO (CH_RECHJAHR,CH_RECHMONAT) VALUES('" + SqlText(str_Jahr) + "','" + SqlText(str_Monat) + "')");
                    _Comand.UpdateDataTable("INSERT INTO EPOS_VIEW_INFO (CH_RECHJAHR,CH_RECHMONAT) VALUES('" + SqlText(str_Jahr) + "','" + SqlText(str_Monat) + "')");
                    _Comand.UpdateDataTable("INSERT INTO EXPORT_BUCHHALTUNG_VIEW_INFO (CH_RECHJAHR,CH_RECHMONAT) VALUES('" + SqlText(str_Jahr) + "','" + SqlText(str_Monat) + "')");
                    _Comand.UpdateDataTable("INSERT INTO RECHPRUEFUNG_VIEW_INFO (CH_RECHJAHR,CH_RECHMONAT) VALUES('" + SqlText(str_Jahr) + "','" + SqlText(str_Monat) + "')");
                }
            }
        }

        /// <summary>
        /// Looks the file up first by name in RECH_JJJJ_EDI_DATEI, then by MD5 hash. It either
        /// registers the file and returns the new id, or marks it as a duplicate and returns null.
        /// A subclass that allows duplicates through isDuplikatEinlesen gets a new registration
        /// every time.
        /// </summary>
        protected Int64? get_ID_EDI_DATEI(string str_Datei, cmd_BASIS _Comand)
        {
            Int64? ID_RECH_EDI = null;

            // Takes the part after the last backslash, so "C:\in\a.EDI" gives "a.EDI". A path
            // ending in ".ERR" keeps that suffix.
            string str_Dateiname_OHNE_ERR = str_Datei.Substring(str_Datei.LastIndexOf("\\") + 1, str_Datei.Length - str_Datei.LastIndexOf("\\") - 1);
            string strMD5Hashk;
            // The hash is computed over the .ERR working file, because erstelleDateinamen has
            // already moved the original there. "MD5" is put in front of the hash, matching the
            // form stored in VC_HASH.
            if (str_Datei.EndsWith(".ERR"))
            {
                strMD5Hashk = "MD5" + (FileHash.Generate(str_Datei));
            }
            else
            {
                strMD5Hashk = "MD5" + (FileHash.Generate(str_Datei + ".ERR"));
            }

            DataTable dt;
            {
                if (this.transaction != null)
                {
                    // A pending transaction is committed before the lookups run.
                    this.transaction.Commit();
                }
                else
                {
                }

                dt = _Comand.LoadDataTable("Select ID_RECH_EDI FROM RECH_JJJJ_EDI_DATEI WHERE VC_DATEI ='" + SqlText(str_Dateiname_OHNE_ERR) + "'");

                // Outcomes: if both the name and the hash are unknown, the file is registered. If
                // the name is unknown and the hash is found once, or the name is found once, the
                // file is marked as a duplicate unless isDuplikatEinlesen allows it. More than one
                // matching name or hash row throws unless isDuplikatEinlesen allows it.
                switch (dt.Rows.Count)
                {
                    case 0:
                        dt = _Comand.LoadDataTable("Select RECH_EDI_ID FROM RECH_JJJJ_EDI_DATEI_HASH WHERE VC_HASH ='" + strMD5Hashk + "'");
                        switch (dt.Rows.Count)
                        {
                            case 0:
                                ID_RECH_EDI = this.RegistriereDateiInDerDatenbank(_Comand, str_Dateiname_OHNE_ERR, strMD5Hashk);
                                this.isDuplikat = false;
                                break;

                            case 1:
                                this.oLogDatei.Log(" Datei bereits Vorhanden! ");
                                dt = _Comand.LoadDataTable("Select RECH_EDI_ID FROM RECH_JJJJ_EDI_DATEI_HASH WHERE VC_HASH ='" + strMD5Hashk + "'");

                                //wenn bereit Eingelesene datei hochgeladen wird
                                if (this.isDuplikatEinlesen())
                                {
                                    ID_RECH_EDI = this.RegistriereDateiInDerDatenbank(_Comand, str_Dateiname_OHNE_ERR, strMD5Hashk);
                                }
                                else
                                {
                                    // No id is returned, so Start opens no reader. The EDIFACT and
                                    // CSV readers then clear bDatei, and the file ends with the
                                    // DbV suffix.
                                    this.isDuplikat = true;
                                }
                                break;

                            default:
                                //wenn bereit Eingelesene datei hochgeladen wird
                                if (this.isDuplikatEinlesen())
                                {
                                    ID_RECH_EDI = this.RegistriereDateiInDerDatenbank(_Comand, str_Dateiname_OHNE_ERR, strMD5Hashk);
                                }
                                else
                                {
                                    ID_RECH_EDI = null;
                                    throw new Exception("Datenbank-Fehler: zu viele Datenzeilen in der Tabelle 'RECH_JJJJ_EDI_DATEI'.");
                                }
                                break;
                        }
                        break;

                    case 1:
                        dt = _Comand.LoadDataTable("Select RECH_EDI_ID FROM RECH_JJJJ_EDI_DATEI_HASH WHERE VC_HASH ='" + strMD5Hashk + "'");
                        //wenn bereit Eingelesene datei hochgeladen wird
                        if (this.isDuplikatEinlesen())
                        {
                            ID_RECH_EDI = this.RegistriereDateiInDerDatenbank(_Comand, str_Dateiname_OHNE_ERR, strMD5Hashk);
                            this.oLogDatei.Log(" Datei bereits Vorhanden! ");
                        }
                        else
                        {
                            this.isDuplikat = true;
                            this.oLogDatei.Log(" Datei bereits Vorhanden! ");
                        }
                        break;

                    default:

                        //wenn bereit Eingelesene datei hochgeladen wird
                        if (this.isDuplikatEinlesen())
                        {
                            ID_RECH_EDI = this.RegistriereDateiInDerDatenbank(_Comand, str_Dateiname_OHNE_ERR, strMD5Hashk);
                            this.oLogDatei.Log(" Datei bereits Vorhanden! ");
                        }
                        else
                        {
                            ID_RECH_EDI = null;
                            throw new Exception("Datenbank-Fehler: zu viele Datenzeilen in der Tabelle 'RECH_JJJJ_EDI_DATEI'.");
                        }
                        break;
                }
            }
            return ID_RECH_EDI;
        }

        /// <summary>
        /// Inserts the file row with IN_FOLGE 0 and the current time, reads back its new id, then
        /// inserts the hash row pointing to it. Both dialects do the same work and differ only in
        /// how the new id is returned.
        /// </summary>
        private long? RegistriereDateiInDerDatenbank(cmd_BASIS _Comand, string str_OmlyDateinamen, string str_MD5Hash)
        {
            long? ID_RECH_EDI;
            long lonID_RECH_EDI_DATEI_HASH;

            if (this.bo_Nutze_MS_DB)
            {
                ID_RECH_EDI = (_Comand.UpdateDataTableGetNewId("INSERT INTO RECH_JJJJ_EDI_DATEI(VC_DATEI,IN_FOLGE,KONVERTIER_DAT) OUTPUT Inserted.ID_RECH_EDI VALUES('" + SqlText(str_OmlyDateinamen.Trim()) + "',0,'" + DateTime.Now.ToString() + "');"));

                List<dbp_Parameter_BASIS> lsSqlParameter = new List<dbp_Parameter_BASIS>();

                dbp_Parameter_BASIS sqlParameter_ID_RECH_EDI = new dbp_Parameter_BASIS("@RECH_EDI_ID", DbType.Int64)
                {
                    Value = ID_RECH_EDI,
                };
                lsSqlParameter.Add(sqlParameter_ID_RECH_EDI);

                dbp_Parameter_BASIS sqlParameter_VC_HASH = new dbp_Parameter_BASIS("@VC_HASH", DbType.String)
                {
                    Value = str_MD5Hash,
                };
                lsSqlParameter.Add(sqlParameter_VC_HASH);

                dbp_Parameter_BASIS sqlParameter_NEW_DAT = new dbp_Parameter_BASIS("@NEW_DAT", DbType.DateTime)
                {
                    Value = DateTime.Now.ToString(),
                };
                lsSqlParameter.Add(sqlParameter_NEW_DAT);

                lonID_RECH_EDI_DATEI_HASH = _Comand.UpdateDataTableGetNewId("INSERT INTO RECH_JJJJ_EDI_DATEI_HASH(RECH_EDI_ID,VC_HASH,NEW_DAT) OUTPUT Inserted.ID_RECH_EDI_DATEI_HASH VALUES(@RECH_EDI_ID,@VC_HASH,@NEW_DAT);", lsSqlParameter, this.bo_Nutze_MS_DB, this.transaction);
                oDB_LOG.SET_STATE("Registriere die Datei in der Datenbank ", ID_RECH_EDI);
            }
            else
            {
                ID_RECH_EDI = (_Comand.UpdateDataTableGetNewId("INSERT INTO RECH_JJJJ_EDI_DATEI(VC_DATEI,IN_FOLGE,KONVERTIER_DAT) VALUES('" + SqlText(str_OmlyDateinamen.Trim()) + "',0,'" + DateTime.Now.ToString() + "') RETURNING ID_RECH_EDI;", this.transaction));

                List<dbp_Parameter_BASIS> lsSqlParameter = new List<dbp_Parameter_BASIS>();

                dbp_Parameter_BASIS sqlParameter_ID_RECH_EDI = new dbp_Parameter_BASIS("@RECH_EDI_ID", DbType.Int64)
                {
                    Value = ID_RECH_EDI,
                };
                lsSqlParameter.Add(sqlParameter_ID_RECH_EDI);

                dbp_Parameter_BASIS sqlParameter_VC_HASH = new dbp_Parameter_BASIS("@VC_HASH", DbType.String)
                {
                    Value = str_MD5Hash,
                };
                lsSqlParameter.Add(sqlParameter_VC_HASH);

                dbp_Parameter_BASIS sqlParameter_NEW_DAT = new dbp_Parameter_BASIS("@NEW_DAT", DbType.DateTime)
                {
                    Value = DateTime.Now.ToString(),
                };
                lsSqlParameter.Add(sqlParameter_NEW_DAT);

                lonID_RECH_EDI_DATEI_HASH = _Comand.UpdateDataTableGetNewId("INSERT INTO RECH_JJJJ_EDI_DATEI_HASH(RECH_EDI_ID,VC_HASH,NEW_DAT) VALUES(@RECH_EDI_ID,@VC_HASH,@NEW_DAT) RETURNING ID_RECH_EDI_DATEI_HASH;", lsSqlParameter, this.bo_Nutze_MS_DB, this.transaction);
                oDB_LOG.SET_STATE("Registriere die Datei", ID_RECH_EDI);
            }

            return ID_RECH_EDI;
        }

        /// <summary>
        /// Moves the file to "&lt;path&gt;.ERR" and derives the finished names. With the path
        /// "C:\in\a.EDI" and str_DateiEndungKonvertiert "X", the finished name drops the last three
        /// characters and appends "X" plus the last two: "C:\in\a.XDI". The duplicate name is
        /// "C:\in\a.D_XDI".
        /// </summary>
        private string erstelleDateinamen(string sDatei)
        {
            string strDateiNeu = sDatei + ".ERR";

            sDatei_Orginal = sDatei;

            sDatei_Fertig = (sDatei.Substring(0, sDatei.Length - 3)) + str_DateiEndungKonvertiert + (sDatei.Substring(sDatei.Length - 2));
            sDatei_Fertig_Duplikat = (sDatei.Substring(0, sDatei.Length - 3)) + "D_" + str_DateiEndungKonvertiert + (sDatei.Substring(sDatei.Length - 2));
            try
            {
                // File.Move fails when the target exists, so an old .ERR file from an earlier run
                // is first moved aside with the current file time as a suffix.
                if (File.Exists(strDateiNeu))
                {
                    File.Move(strDateiNeu, sDatei + (DateTime.Now.ToFileTimeUtc()) + ".ERR");
                    oLogDatei.Log("Warnung: File.Move(" + strDateiNeu + "->" + sDatei + (DateTime.Now.ToFileTimeUtc()) + ".ERR)" + Environment.NewLine);
                }
                // From here on, the returned name is the .ERR path, which all later reads and
                // renames use.
                File.Move(sDatei_Orginal, strDateiNeu);
            }
            catch (IOException ex)
            {
                oLogDatei.Log("FEHLER! " + ex.Message);
                // Without the .ERR copy the later steps read the original.
                strDateiNeu = sDatei;
            }

            return strDateiNeu;
        }

        /// <summary>
        /// Closes the reader and renames the working file by outcome. If the ECO limit was
        /// exceeded, the file gets the finished name plus "ECO". A stop with an error target goes
        /// to that target, and a stop without one gets the duplicate name. A normal read gets the
        /// finished name, and a file that was never loaded gets the finished name plus "DbV". Every
        /// rename except the last also records the state for the file's id in oDB_LOG.
        /// </summary>
        public virtual void KonvertierenErfolgreichFertig()
        {
            if (bDatei)
            {
                if (fDatei != null)
                {
                    fDatei.Close();
                }

                if (bool_CountRecordsAfertECO)
                {
                    File.Move(sDatei, (sDatei_Fertig + "ECO"));

                    oDB_LOG.SET_STATE("Datei eingelesen dabei die ECO-Grenze überschritten", lon_IDausEDI_DATEI);
                    oDB_LOG.ADDlon_IDausEDI_DATEI(lon_IDausEDI_DATEI);

                    oKonvterStatus.SetKonverterECOLimitOver(true);
                }
                else
                {
                    if(bStoppen & bDatei)
                    {
                        if (sDatei_Fertig_XYZFehler != null)
                        {
                            // An existing file at the error target is moved aside with the current
                            // file time as a suffix so that the following move can succeed.
                            if (File.Exists(sDatei_Fertig_XYZFehler))
                            {
                                File.Move(sDatei_Fertig_XYZFehler, (sDatei + DateTime.Now.ToFileTimeUtc()));
                                oLogDatei.Log("File.Move(" + sDatei_Fertig_XYZFehler + "->" + sDatei + (DateTime.Now.ToFileTimeUtc()) + ")");
                            }
                            File.Move(sDatei, sDatei_Fertig_XYZFehler);
                            oDB_LOG.SET_STATE("Datei mit Fehlern eingelesen", lon_IDausEDI_DATEI);
                            oDB_LOG.ADDlon_IDausEDI_DATEI(lon_IDausEDI_DATEI);
                        }
                        else
                        {
                            File.Move(sDatei, sDatei_Fertig_Duplikat);
                            oDB_LOG.SET_STATE("Datei als Duplikat eingelesen", lon_IDausEDI_DATEI);
                            oDB_LOG.ADDlon_IDausEDI_DATEI(lon_IDausEDI_DATEI);
                        }
                    }
                    else
                    {
                        File.Move(sDatei, sDatei_Fertig);
                        oLogDatei.Log(sDatei_Fertig + " erfolgreich Eingelesen und den Inhalt in die Datenbank geschrieben", enum_State_LOG.Detail);
                        oDB_LOG.SET_STATE("Datei erfolgreich Eingelesen und den Inhalt in die Datenbank geschrieben", lon_IDausEDI_DATEI);
                        oDB_LOG.ADDlon_IDausEDI_DATEI(lon_IDausEDI_DATEI);
                    }
                }
            }
            else
            {
                if (bDatei)
                {
                    File.Move(sDatei, sDatei_Fertig);
                    oLogDatei.Log(sDatei_Fertig + " erfolgreich Eingelesen und den Inhalt in die Datenbank geschrieben.", enum_State_LOG.Detail);

                    oDB_LOG.SET_STATE("Datei erfolgreich Eingelesen und den Inhalt in die Datenbank geschrieben.", lon_IDausEDI_DATEI);
                    oDB_LOG.ADDlon_IDausEDI_DATEI(lon_IDausEDI_DATEI);
                }
                else
                {
                    // Reached when bDatei is false, for example for a duplicate that doEDIDatei
                    // declined.
                    File.Move(sDatei, (sDatei_Fertig + "DbV"));
                    oLogDatei.Log("umbenannt in " + sDatei_Fertig + "DbV" + "");
                }
            }
        }

        //vorsicht kommt auch in der MsgVersion der Datenbank-Klasse vor
        protected bool setSonderzeichen(string _sZeile)
        {
            // Reads the UNA service string from the first nine characters. For "UNA:+.? '", the
            // component separator becomes ':', the element separator '+', the decimal notation
            // '.', the release indicator '?', the repetition symbol ' ' and the segment terminator
            // "'". For any other start it returns false, redirects the finished name and removes
            // the database registration.
            bool bool_Return = false;
            if (_sZeile.Substring(0, 3).Equals("UNA"))
            {
                cES = _sZeile.Substring(3, 1);//: 58 - 3Ah	colon	Component data element separator is defined as a character other than colon, apostrophe or space.
                cDES = _sZeile.Substring(4, 1);//+ (plus) 43 - 2Bh	plus sign	Data element separator is defined as a character other than colon, plus,  apostrophe or space.
                cDN = _sZeile.Substring(5, 1);//, 	44 - 2Ch	comma	Decimal notation, i.e separator of decimals, is comma. Ex:  + 2125,5 for 2125,5(not applicable in our case)
                cRI = _sZeile.Substring(6, 1);//? 63 - 3Fh	question mark	Release indicating that next character is used with normal meaning, i.e. not as syntax separator.  Ex: 12 ? : 23::25012? :20135  equal   1223: 25012: 20135
                cRS = _sZeile.Substring(7, 1);//* 42 - 2A 	asterisk	Repetition symbol. Asterisk is not used normally (*)
                cST = _sZeile.Substring(8, 1);//' (apostrophe) : 39 - 27h 	apostrophe	Terminating character of the segment,  i.e. Apostrophe (') does not terminate segment and therefore cannot be used inside a segment.

                bool_Return = true;
            }
            else if (_sZeile.Equals(" !OMS-CDI"))
            {
                // The compared text " !OMS-CDI" is nine characters long, matching the
                // nine-character prefix that doEDIDatei passes. Since bDatei stays true, the
                // normal finishing rename moves the file to this ".oms" name.
                oLogDatei.Log("Datei ist eine OMS-CDIF-Information. Sie wurde nach:" + this.sDatei_Orginal.Substring(0, this.sDatei_Orginal.LastIndexOf(".")) + ".oms Umbenannt.");
                this.sDatei_Fertig = this.sDatei_Orginal.Substring(0, this.sDatei_Orginal.LastIndexOf(".")) + ".oms";

                DeleteCurrentFileFromTheFileList();
            }
            else
            {
                oLogDatei.Log("Datei ist möglicherweise verschlüsselt. Sie wurde nach:" + this.sDatei_Orginal + ".crypt Umbenannt.");
                oLogDatei.Log("Bitte setzen Sie sich mit der Firma Brivevik in verbindung!", enum_State_LOG.Detail);
                // As in the ".oms" case, the normal finishing rename then moves the file to this
                // ".crypt" name.
                this.sDatei_Fertig = this.sDatei_Orginal + ".crypt";

                DeleteCurrentFileFromTheFileList();
            }
            return bool_Return;
        }

        /// <summary>
        /// Loads the text, rejects duplicates, checks the UNA header and then splits the file into
        /// segments for doEDIZeilen. Anything that cannot be read is reported to EDIZeile as an
        /// error with position -1.
        /// </summary>
        public void doEDIDatei()
        {
            if (bDatei && fDatei != null)
            {
                sDateiinhalt = fDatei.ReadToEnd();
                bDatei = true;
            }

            // Files without a UTF-8 mark are read here in one piece from the working path. This
            // alone sets bDatei, whether or not Start registered the file.
            if (!strEncoding.Equals(Encoding.UTF8.ToString()))
            {
                sDateiinhalt = Get_ANSI_text(sDatei);
                bDatei = true;
            }

            // Ein Duplikat wird wie in doCSVDatei nicht eingelesen (Endung DbV), außer isDuplikatEinlesen erlaubt es.
            if (isDuplikat && !isDuplikatEinlesen())
            {
                bDatei = false;
            }

            if (bDatei)
            {
                Status.doDateien();

                //einmal anschauen, ob überhaupt EDIFACT ist (eine leere oder zu kurze Datei ist keine)
                if (setSonderzeichen(sDateiinhalt.PadRight(9).Substring(0, 9)))
                {
                    oDB_LOG.SET_STATE("Aufteilen der Datei", lon_IDausEDI_DATEI);
                    // Splitting on the segment terminator with the release indicator keeps an
                    // escaped terminator inside its segment. For example, "A?'B'" gives "A'B"
                    // followed by an empty last entry, because bAllFelder keeps the empty field
                    // after the final terminator.
                    List<string> strListEDIElements = explode(cST, sDateiinhalt, true, cRI);
                    Status.SetDateifortschritt_Maximum(strListEDIElements.Count, sDatei_Orginal);
                    oLogDatei.Log("Die aus " + strListEDIElements.Count + " Elementen besteht.");
                    Status.Refresh();

                    oDB_LOG.SET_STATE("Beginne EDIFACT einzulesen", lon_IDausEDI_DATEI);
                    doEDIZeilen(strListEDIElements);
                    oDB_LOG.SET_STATE("Fertig mit EDIFACT einlesen", lon_IDausEDI_DATEI);
                }
                else
                {
                    oLogDatei.Log("die Datei " + sDatei_Orginal + "ist Keine EdifactDatei ");
                    EDIZeile(doError("Keine EdifactDatei"), -1);
                    oKonvterStatus.SetKonverterError(true);
                }
            }
            else
            {
                oLogDatei.Log("Keine Datei geladen.");
                EDIZeile(doError("Keine Datei geladen."), -1);
                oKonvterStatus.SetKonverterError(true);
            }
        }

        /// <summary>
        /// Reads up to four bytes, and only EF BB BF at the start counts as UTF-8. A file shorter
        /// than three bytes leaves zeros in the buffer and is treated as ANSI, as is UTF-8 text
        /// without the mark.
        /// </summary>
        private void SetEncoding(string sDatei)
        {
            byte[] buffer = new byte[4];

            using (System.IO.FileStream file = new System.IO.FileStream(sDatei, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                file.Read(buffer, 0, buffer.Length);
            }

            if (buffer[0] == 0xef && buffer[1] == 0xbb && buffer[2] == 0xbf)
            {
                strEncoding = Encoding.UTF8.ToString();
            }
            else
            {
                strEncoding = "ANSI";
            }
        }

        /// <summary>
        /// Encoding.Default is the system ANSI code page on .NET Framework but UTF-8 on newer .NET,
        /// so the decoded text depends on the runtime.
        /// </summary>
        private string Get_ANSI_text(string sDatei)
        {
            byte[] bytes = File.ReadAllBytes(sDatei);
            string text = Encoding.Default.GetString(bytes);
            return text;
        }

        /// <summary>
        /// Only counts the file in the status window. XML content is not read here.
        /// </summary>
        public void doXMLDatei()
        {
            if (bDatei)
            {
                Status.doDateien();
            }
            else
            {
                EDIZeile(doError("Keine Datei geladen."), -1);
                oKonvterStatus.SetKonverterError(true);
            }
        }

        /// <summary>
        /// Lines are separated by newline and fields by semicolon, and the two-character text "/r"
        /// is passed as the release indicator.
        /// </summary>
        public virtual void doCSVDatei()
        {
            cST = "\n";
            cRI = "/r";
            cDES = ";";

            doCSVDatei(cST, cRI, cDES);
        }

        /// <summary>
        /// Follows the same flow as doEDIDatei, but without the UNA check and with the separators
        /// taken from the arguments.
        /// </summary>
        public void doCSVDatei(string _strSegmenttrennzeichen, string _strReleaseIndicator, string _strDatenelemttrennezeichen)
        {
            if (bDatei && fDatei != null)
            {
                // Reading a reader that is already closed throws. The file is then skipped after a
                // log line, and the finishing step still runs.
                try
                {
                    sDateiinhalt = fDatei.ReadToEnd();
                    bDatei = true;
                }
                catch (Exception)
                {
                    oLogDatei.Log("StreamReader bereits geschlossen, Datei wird übersprungen!");
                    return;
                }
            }
            else
            {
                if (!strEncoding.Equals(Encoding.UTF8.ToString()))
                {
                    sDateiinhalt = Get_ANSI_text(sDatei);
                    bDatei = true;
                }
            }

            // Content is split below only for files not flagged as duplicate. A flagged file takes
            // the error branch, and the bDatei value set here then decides its rename in
            // KonvertierenErfolgreichFertig.
            if (isDuplikat)
            {
                if (isDuplikatEinlesen())
                {
                    bDatei = true;
                }
                else
                {
                    bDatei = false;
                }
            }

            if (bDatei && !isDuplikat)
            {
                Status.doDateien();

                cST = _strSegmenttrennzeichen;
                cRI = _strReleaseIndicator;
                cDES = _strDatenelemttrennezeichen;

                List<string> strListCSVElements = explode(cST, sDateiinhalt, true, cRI);
                Status.SetDateifortschritt_Maximum(strListCSVElements.Count, sDatei_Orginal);

                oLogDatei.Log("Anzahl Elemente: " + strListCSVElements.Count);

                oDB_LOG.SET_STATE("Daten aufteilen", lon_IDausEDI_DATEI);

                Status.Refresh();

                oDB_LOG.SET_STATE("Start CSV-Struktur-Einlesen", lon_IDausEDI_DATEI);
                doEDIZeilen(strListCSVElements);

                oDB_LOG.SET_STATE("Ende  CSV-Struktur-Einlesen", lon_IDausEDI_DATEI);
            }
            else
            {
                EDIZeile(doError("Keine Datei geladen."), -1);
                oKonvterStatus.SetKonverterError(true);
            }
        }

        /// <summary>
        /// Each entry is split on cDES with cRI as the release indicator and passed on. The
        /// position is found with IndexOf, which returns the first equal entry, so identical
        /// segments share a number.
        /// </summary>
        protected void doEDIZeilen(List<string> LsEDIZeilen)
        {
            foreach (var item in LsEDIZeilen)
            {
                // After bStoppen is set, the loop keeps iterating but does nothing more.
                if (bStoppen == false)
                {
                    EDIZeile(explode(cDES, item, true, cRI), LsEDIZeilen.IndexOf(item));

                    // The window is repainted only for entries whose length leaves a remainder of
                    // 1 when divided by 500, such as 1 or 501 characters. The progress counter
                    // advances for every entry.
                    if ((item.Length % 500) == 1)
                    {
                        Status.Refresh();
                    }

                    Status.doDateifortschritt();
                }
            }
        }

        /// <summary>
        /// Logs the text, marks the run as failed and returns ["ERROR", text], the shape EDIZeile
        /// receives for problems.
        /// </summary>
        public List<string> doError(string sErrortext)
        {
            Console.WriteLine(sErrortext);

            oLogDatei.Log(sErrortext);

            List<string> strTmp = new List<string>();
            strTmp.Add("ERROR");
            strTmp.Add(sErrortext);

            oKonvterStatus.SetKonverterError(true);

            return strTmp;
        }

        /// <summary>
        /// Without an ECO code, every period passes. With one, the subclass's WennECODann decides.
        /// </summary>
        protected bool isRecordsInECOLimit(string _sRechJahr, string _sRechMonat)
        {
            if (this.GLCode.isEco())
            {
                return WennECODann(_sRechJahr, _sRechMonat);
            }

            return true;
        }

        /// <summary>
        /// The base answer is false, so a file already known by name or hash is not read again
        /// unless a subclass overrides this.
        /// </summary>
        protected virtual bool isDuplikatEinlesen()
        {
            bool bo_return = false;
            return bo_return;
        }

        /// <summary>
        /// Returns at most length characters from startIndex. "ABCDEF" from 2 with 3 gives "CDE",
        /// and from 4 with 3 gives "EF". A startIndex beyond the string's length throws.
        /// </summary>
        public string VariablerSubString(string str_Zeichenkette, int startIndex, int length)
        {
            if (str_Zeichenkette.Substring(startIndex).Length > length)
            {
                return str_Zeichenkette.Substring(startIndex, length);
            }
            else
            {
                return str_Zeichenkette.Substring(startIndex);
            }
        }

        /// <summary>
        /// Returns the last length characters: "ABCDEF" with 2 gives "EF". A shorter string comes
        /// back whole.
        /// </summary>
        public string leftSubString(string str_Zeichenkette, int length)
        {
            if (str_Zeichenkette.Length > length)
            {
                return str_Zeichenkette.Substring(str_Zeichenkette.Length - length, length);
            }
            else
            {
                return str_Zeichenkette;
            }
        }

        /// <summary>
        /// For texts longer than three characters, drops the last two and left-pads with
        /// str_Zeichen up to length: "12345", 6, "0" gives "000123". Texts of three characters or
        /// fewer come back unchanged.
        /// </summary>
        public string WaehrungsString(string str_Zeichenkette, int length, string str_Zeichen)
        {
            //EURxxx
            if (str_Zeichenkette.Length > 3)
            {
                str_Zeichenkette = str_Zeichenkette.Substring(0, (str_Zeichenkette.Length - 2));
                for (int i = str_Zeichenkette.Length; i < length; i++)
                {
                    str_Zeichenkette = str_Zeichen + str_Zeichenkette;
                }
            }

            return str_Zeichenkette;
        }

        /// <summary>
        /// Bits 16 to 23 of a decimal's flag word hold its scale, the number of digits after the
        /// point. For example, 1.50m gives 2 and 7m gives 0.
        /// </summary>
        protected int GetDecimalPlaceCount(decimal value)
        {
            return (decimal.GetBits(value)[3] & 0x00FF0000) >> 16;
        }

        public List<string> explode(string sTrenner, string sText, string sEscZeichen)
        {
            return explode(sTrenner, sText, false, sEscZeichen);
        }

        /// <summary>
        /// Splits with the raw explode, then re-joins pieces that were broken at an escaped
        /// separator. A piece ending in the release text loses that text, gets the separator back
        /// and is glued to the next piece. With "+" and "?", "A?+B+C" gives "A+B" and "C".
        /// </summary>
        public List<string> explode(string sTrenner, string sText, bool bAllFelder, string sEscZeichen)
        {
            List<string> strList = new List<string>();
            string strTmp = string.Empty;

            //gibt die Anzahl gesplitteter Array-Einträge zurück
            List<string> strList2 = explode(sTrenner, sText, bAllFelder);
            foreach (string strItem in strList2)
            {
                if (strItem.EndsWith(sEscZeichen))
                {
                    strTmp += strItem.Substring(0, (strItem.Length - sEscZeichen.Length)) + sTrenner;
                }
                else
                {
                    if (strTmp != string.Empty)
                    {
                        strList.Add(strTmp += strItem);
                        strTmp = string.Empty;
                    }
                    else
                    {
                        strList.Add(strItem);
                    }
                }
            }
            return strList;
        }

        protected List<string> explode(string sTrenner, string sText)
        {
            return explode(sTrenner, sText, false);
        }

        /// <summary>
        /// Splits on every occurrence of sTrenner. Without bAllFelder, empty fields are dropped and
        /// a text without any separator gives an empty list. With bAllFelder, empty fields are kept
        /// and such a text comes back whole. For example, "A++B" gives "A","B", or "A","","B" with
        /// bAllFelder.
        /// </summary>
        protected List<string> explode(string sTrenner, string sText, bool bAllFelder)
        {
            //gibt die Anzahl gesplitteter Array-Einträge zurück
            List<string> strList = new List<string>();
            int iStartpos = 0;
            int iNextpos = 0;
            int iLength = 0;
            iStartpos = sText.IndexOf(sTrenner, iStartpos);
            string str_Zeichenkette;
            if (iStartpos > 0)
            {
                str_Zeichenkette = sText.Substring(0, iStartpos);
                strList.Add(str_Zeichenkette);
            }
            else
            {
                if (bAllFelder)
                {
                    if (iStartpos == -1)
                    {
                        str_Zeichenkette = sText;
                    }
                    else
                    {
                        str_Zeichenkette = sText.Substring(iStartpos, iLength);
                    }

                    strList.Add(str_Zeichenkette);
                }
            }

            if (iStartpos >= 0)
            {
                do
                {
                    iStartpos = sText.IndexOf(sTrenner, iStartpos);
                    if (iStartpos >= 0)
                    {
                        iNextpos = sText.IndexOf(sTrenner, iStartpos + 1);
                        if (iNextpos < 0)
                        {
                            iLength = sText.Length - (iStartpos + sTrenner.Length);
                        }
                        else
                        {
                            iLength = iNextpos - (iStartpos + sTrenner.Length);
                        }

                        // The field start moves one character past the match, which is right after
                        // the separator when the separator is one character long.
                        iStartpos++;

                        if (iStartpos >= 0 & iLength > 0)
                        {
                            str_Zeichenkette = sText.Substring(iStartpos, iLength);
                            strList.Add(str_Zeichenkette);
                        }
                        else
                        {
                            if (bAllFelder)
                            {
                                str_Zeichenkette = sText.Substring(iStartpos, iLength);
                                strList.Add(str_Zeichenkette);
                            }
                        }
                    }
                } while (iStartpos >= 0);
            }
            return strList;
        }

        /// <summary>
        /// Changes the list in place and returns the same list. For each non-null entry, one
        /// leading newline is removed, then one leading quote and one trailing quote, so
        /// "\n\"abc\"" becomes abc.
        /// </summary>
        public List<string> ClearQuotesAfterExplode(List<string> LS_Liste)
        {
            for (int i = 0; i < LS_Liste.Count; i++)
            {
                if (LS_Liste[i] != default(string))
                {
                    if (!LS_Liste[i].Equals(string.Empty))
                    {
                        if (LS_Liste[i].StartsWith("\n"))
                        {
                            LS_Liste[i] = LS_Liste[i].Remove(0, 1);
                        }
                    }

                    if (!LS_Liste[i].Equals(string.Empty))
                    {
                        if (LS_Liste[i].StartsWith("\""))
                        {
                            LS_Liste[i] = LS_Liste[i].Remove(0, 1);
                        }
                    }

                    if (!LS_Liste[i].Equals(string.Empty))
                    {
                        if (LS_Liste[i].EndsWith("\""))
                        {
                            LS_Liste[i] = LS_Liste[i].Remove(LS_Liste[i].Length - 1, 1);
                        }
                    }
                }
            }

            return LS_Liste;
        }

        /// <summary>
        /// Removes every character the platform reports as invalid in paths, by building a regex
        /// character class from them.
        /// </summary>
        public string AdjustPath(string Input)
        {
            string strNichtErlaubteZeichenInPfad = string.Empty;

            for (int i = 0; i < Path.GetInvalidPathChars().Length; i++)
            {
                strNichtErlaubteZeichenInPfad += Path.GetInvalidPathChars()[i].ToString();
            }

            return System.Text.RegularExpressions.Regex.Replace(Input, "[" + System.Text.RegularExpressions.Regex.Escape(strNichtErlaubteZeichenInPfad) + "]", string.Empty);
        }

        /// <summary>
        /// Replaces each character that is invalid in file names with '_', so "a:b" becomes "a_b".
        /// </summary>
        public string AdjustFile(string Input)
        {
            string strNichtErlaubteZeichenInPfad = string.Empty;

            for (int i = 0; i < Path.GetInvalidFileNameChars().Length; i++)
            {
                Input = Input.Replace(Path.GetInvalidFileNameChars()[i], '_');
            }

            return Input;
        }

        /// <summary>
        /// Text containing the EDIFACT decimal mark has that mark swapped for a comma and is parsed
        /// in German number format. With cDN ".", the text "12.5" becomes "12,5" and parses as
        /// 12.5. Other text is parsed with the current culture. A format error is logged and
        /// returns 0; other exceptions are not caught.
        /// </summary>
        protected double StringToDouble(string _sWert)
        {
            double dou_Wert;

            try
            {
                if (_sWert.Contains(cDN))
                {
                    _sWert = _sWert.Replace(cDN.ToCharArray()[0], ',');
                    dou_Wert = Convert.ToDouble(_sWert, System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
                }
                else
                {
                    dou_Wert = double.Parse(_sWert);
                }
            }
            catch (FormatException ex)
            {
                Console.WriteLine(ex);
                oLogDatei.Log("StringToDouble" + ex.ToString(), enum_State_LOG.Detail);
                dou_Wert = 0;
            }

            return dou_Wert;
        }

        /// <summary>
        /// Follows the same rules as StringToDouble, for decimal values.
        /// </summary>
        protected decimal StringToDecimal(string _sWert)
        {
            decimal con_Wert;

            try
            {
                if (_sWert.Contains(cDN))
                {
                    _sWert = _sWert.Replace(cDN.ToCharArray()[0], ',');
                    con_Wert = Convert.ToDecimal(_sWert, System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
                }
                else
                {
                    con_Wert = decimal.Parse(_sWert);
                }
            }
            catch (FormatException ex)
            {
                oLogDatei.Log("StringToDecimal" + ex.ToString(), enum_State_LOG.Detail);
                con_Wert = 0;
            }

            return con_Wert;
        }

        /// <summary>
        /// Rounds to the configured number of decimal places, with halves away from zero. At 2
        /// places, 2.345 becomes 2.35 and -2.345 becomes -2.35.
        /// </summary>
        public decimal NachkommaStellenSchneiden(decimal dec_Betrag)
        {
            return dec_Betrag = Math.Round(dec_Betrag, Convert.ToInt32(GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces)), MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Breaks the text at the last space inside each block of int_Blockgroesse characters, and
        /// that space is dropped. A block without a space is cut at int_Blockgroesse characters.
        /// </summary>
        public List<string> ZeichenkettenBlockbildung(string str_Zeichenkette, int int_Blockgroesse)
        {
            List<string> strList = new List<string>();

            string strNeu = str_Zeichenkette;

            while (strNeu.Length > int_Blockgroesse)
            {
                string strABLZ = strNeu.Substring(0, int_Blockgroesse);

                int int_LastIndexOf = strABLZ.LastIndexOf(" ");
                // A block without a space gets one inserted at the block size, so the cut below
                // takes exactly that many characters. For example, "ABCDEFG" with 3 gives "ABC",
                // "DEF", "G".
                if (int_LastIndexOf < 0) { strNeu = strNeu.Insert(int_Blockgroesse, " "); int_LastIndexOf = int_Blockgroesse; }
                strList.Add(strNeu.Substring(0, int_LastIndexOf));
                strNeu = strNeu.Substring(int_LastIndexOf + 1);
            }
            strList.Add(strNeu);

            return strList;
        }

        /// <summary>
        /// Joins the blocks into one text with a line break after every block, the last one
        /// included.
        /// </summary>
        public string ZeichenkettenBlockbildung(string _str_Zeichenkette, int _int_Blockgroesse, bool SingelString)
        {
            List<string> ls_Zeilen = new List<string>();
            string strTmp = string.Empty;

            ls_Zeilen = ZeichenkettenBlockbildung(_str_Zeichenkette, _int_Blockgroesse);
            foreach (string strItem in ls_Zeilen)
            {
                strTmp += strItem + Environment.NewLine;
            }

            return strTmp;
        }

        /// <summary>
        /// Masks a number for demo data. From 7 characters on, positions 4 and 5 become "88"; from
        /// 12 characters on, positions 8 to 10 also become "888". Then every digit is substituted,
        /// so "1234567" becomes "1234887" and then "2953884". Empty text is returned as it is.
        /// </summary>
        public string MakeDEMO(string strZahl)
        {
            string strNeueZahl = string.Empty;
            if (strZahl.Length > 0)
            {
                if (strZahl.Length > 11)
                {
                    strZahl = strZahl.Substring(0, 4) + "88" + strZahl.Substring(6);
                    strZahl = strZahl.Substring(0, 8) + "888" + strZahl.Substring(11);
                }
                else
                {
                    if (strZahl.Length > 6)
                    {
                        strZahl = strZahl.Substring(0, 4) + "88" + strZahl.Substring(6);
                    }
                    else
                    {
                    }
                }

                strNeueZahl = WürfelZahlen(strZahl);
            }
            else
            {
                strNeueZahl = strZahl;
            }

            oLogDatei.Log("MakeDEMO(" + strZahl + ") -> " + strNeueZahl, enum_State_LOG.Test);
            return strNeueZahl;
        }

        /// <summary>
        /// Replaces a fixed set of name, street and town fragments with fixed demo texts. A later
        /// fragment is replaced in strNeu when it is there, otherwise in the original text, in
        /// which case earlier replacements are not kept. For texts longer than five characters,
        /// "11111" becomes "22222" in the original text; otherwise the digits are substituted. A
        /// text of five characters or fewer with none of the fragments comes back empty.
        /// </summary>
        public string MakeDEMOtext(string strZeichen)
        {
            string strNeu = string.Empty;

            if (strZeichen.Contains("EVTENEX GROUP"))
            {
                strNeu = strZeichen.Replace("EVTENEX GROUP", "BRIVEVIK");
            }
            else
            {
                if (strZeichen.Contains("EVTENEX"))
                {
                    strNeu = strZeichen.Replace("EVTENEX", "BRIVEVIK");
                }
            }

            if (strZeichen.Contains("NORDLICHT LUEFTUNGSTECHNIK AG"))
            {
                strNeu = strZeichen.Replace("NORDLICHT LUEFTUNGSTECHNIK AG", "Mayer MUSTERRING GMBH");
            }

            if (strNeu.Contains("BIRKENPFAD"))
            {
                strNeu = strNeu.Replace("BIRKENPFAD", "AM TESTHANG");
            }
            else
            {
                if (strZeichen.Contains("BIRKENPFAD"))
                {
                    strNeu = strZeichen.Replace("BIRKENPFAD", "AM TESTHANG");
                }
            }

            if (strNeu.Contains("KASTANIENSTR"))
            {
                strNeu = strNeu.Replace("KASTANIENSTR", "MUSTER-STRASSE");
            }
            else
            {
                if (strZeichen.Contains("KASTANIENSTR"))
                {
                    strNeu = strZeichen.Replace("KASTANIENSTR", "MUSTER-STRASSE");
                }
            }

            if (strNeu.Contains("QUELLSTADT"))
            {
                strNeu = strNeu.Replace("QUELLSTADT", "BEISPIELDORF");
            }
            else
            {
                if (strZeichen.Contains("QUELLSTADT"))
                {
                    strNeu = strZeichen.Replace("QUELLSTADT", "BEISPIELDORF");
                }
            }

            if (strZeichen.Length > 5)
            {
                if (strZeichen.Contains("11111"))
                {
                    strNeu = strZeichen.Replace("11111", "22222");
                }
                else
                {
                    if (strNeu == string.Empty)
                    {
                        strNeu = WürfelZahlen(strZeichen);
                    }
                    else
                    {
                        strNeu = WürfelZahlen(strNeu);
                    }
                }
            }

            oLogDatei.Log("MakeDEMOtext(" + strZeichen + ") -> " + strNeu, enum_State_LOG.Test);
            return strNeu;
        }

        /// <summary>
        /// Every run of digits is replaced throughout the text by its substituted form. Matches
        /// come from the original text, so "A12 B3" becomes "A29 B5".
        /// </summary>
        public string MakeDEMOMemotexte(string strZeichen)
        {
            string strNeuerText = strZeichen;

            string strRegEx = @"\d+";

            System.Text.RegularExpressions.Regex oRegex = new System.Text.RegularExpressions.Regex(strRegEx);

            System.Text.RegularExpressions.Match oMatch;
            oMatch = oRegex.Match(strZeichen);

            if (oMatch.Success)
            {
                while (oMatch.Success)
                {
                    string g = oMatch.Value;
                    oMatch = oMatch.NextMatch();
                    strNeuerText = strNeuerText.Replace(g, WürfelZahlen(g));
                }
            }
            else
            {
                strNeuerText = strZeichen;
            }
            oLogDatei.Log("MakeDEMOMemotexte(" + strZeichen + ") -> " + strNeuerText, enum_State_LOG.Test);
            return strNeuerText;
        }

        /// <summary>
        /// Substitutes each digit through a fixed table and keeps other characters unchanged. 4 and
        /// 6 both become 3, so the result cannot be mapped back.
        /// </summary>
        public string WürfelZahlen(string Zahl)
        {
            string strZahl = string.Empty;
            char chrZahl;

            for (int i = 0; i < Zahl.Length; i++)
            {
                {
                    chrZahl = Zahl[i];
                    switch (Zahl[i])
                    {
                        case '0':
                            chrZahl = '1';
                            break;

                        case '1':
                            chrZahl = '2';
                            break;

                        case '2':
                            chrZahl = '9';
                            break;

                        case '3':
                            chrZahl = '5';
                            break;

                        case '4':
                            chrZahl = '3';
                            break;

                        case '5':
                            chrZahl = '7';
                            break;

                        case '6':
                            chrZahl = '3';
                            break;

                        case '7':
                            chrZahl = '4';
                            break;

                        case '8':
                            chrZahl = '8';
                            break;

                        case '9':
                            chrZahl = '0';
                            break;

                        default:
                            break;
                    }

                    strZahl = strZahl + chrZahl;
                }
            }

            return strZahl;
        }

        public void RequestStop()
        {
            this._shouldStop = true;
        }

        #endregion private methods
    }
}
