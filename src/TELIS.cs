/*
 * Console entry point that picks one converter by module code from the command-line arguments,
 * connects to the database and runs that converter interactively. Main reads the arguments and,
 * for "Setup", stores server settings before it builds a GL_Connection. It then asks
 * ErstelleKonverter for the converter and whether that converter reads CSV or EDI input. Two
 * yes/no dialogs decide whether the converter's settings are opened and whether processing runs.
 * The three static path strings are passed to every converter constructor.
 */
using System;
using TEL_Konverter.DB;
using Brivevik.TELIS.Konverter;
using Brivevik.TELIS.GL;
using System.Windows.Forms;

namespace Brivevik.TELIS
{
    class TELIS
    {
        /// <summary>
        /// Relative folder fragments with leading and trailing backslashes; ErstelleKonverter
        /// passes them unchanged to each constructor in the order ELFE, DETAIL, LOG.
        /// </summary>
        public static String strPfad_ELFE = @"\ELFE\";
        public static String strPfad_LOGS = @"\LOG\";
        public static String strPfad_EDIS = @"\DETAIL\";

        static void Main(string[] args)
        {
            // false: Firebird with the server settings (those that "Setup" stores); true would
            // select SQL Server.
            bool bo_Nutze_MS_DB = false;
            // This module is used when no argument names one. With several arguments other than
            // "Setup", the last one wins, so "DTM ETM" selects ETM.
            string strModul = "MDV";

            foreach (string parameter in args)
            {
                Console.WriteLine(parameter);

                switch (parameter)
                {
                    // Only the exact, case-sensitive argument "Setup" stores the server settings;
                    // every argument is echoed. The settings are saved before the connection is
                    // built below, so they take effect in the same run.
                    case "Setup":
                        SpeichereServerEinstellungen();
                        break;
                    // Any other argument that names a converter's module selects that converter.
                    default:
                        strModul = parameter;
                        break;
                }



            }

            // The same flag is later handed to ErstelleKonverter and to every converter, so the
            // connection and the converter work against one database kind.
            GL_Connection connect = new GL_Connection(bo_Nutze_MS_DB);
            bool bo_CSV;
            // The constructor takes the Deckblatt flag second, so this sets bo_DatenKonvertieren
            // and bo_DetailrechnungAlles true and bo_DetailrechnungDeckblatt and
            // bo_DetailrechnungBeleg false.
            Konverter.Konverter testKonv = ErstelleKonverter(strModul, connect.Connection, bo_Nutze_MS_DB, new KonvertierungsWeg(true, false, true, false), out bo_CSV);
            // An unknown module code ends the run here, before any dialog is shown.
            if (testKonv == null)
            {
                Console.WriteLine("Unbekannter Konverter: " + strModul);
                return;
            }
            // MDV gets a fixed title. Any other module shows its runtime class name, so "DTM"
            // gives "DTM_Konverter [TEST]".
            string strTitel = strModul == "MDV" ? "ELMI VodafoneMobilfunk(D2) [TEST]" : testKonv.GetType().Name + " [TEST]";
            // Answering Yes lets the converter's settings be edited under that title before
            // processing is offered.
            DialogResult dlg_Einstellungen = MessageBox.Show("Einstellungen öffnen?", "Konverter", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dlg_Einstellungen == DialogResult.Yes)
            {
                testKonv.KonfiguriereKonverter(strTitel);
            }
            dlg_Einstellungen = DialogResult.None;

            DialogResult dlg_Verarbeitung = MessageBox.Show("Verarbeitung Starten?", "Konverter", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dlg_Verarbeitung == DialogResult.Yes)
            {
                // bo_CSV comes from ErstelleKonverter and selects which reading method matches the
                // converter's input format.
                if (bo_CSV)
                    testKonv.VerarbeiteCSVDaten(strTitel, true);
                else
                    testKonv.VerarbeiteEDIDaten(strTitel, true);
                // Written only when processing was chosen, and only after the reading method has
                // returned.
                testKonv.oDB_LOG.SET_STATE_To_Current_Conversion("Fertig mit Daten einlesen! TEST!");
            }
            dlg_Verarbeitung = DialogResult.None;

            // Keeps the console window open until a key is pressed.
            Console.WriteLine("Press any key to exit.");
            System.Console.ReadKey();
        }

        /// <summary>
        /// "Setup": speichert die fünf Servereinstellungen und meldet es.
        /// </summary>
        internal static void SpeichereServerEinstellungen()
        {
            // These assignments only change the in-memory user-scoped settings. The Save call
            // below persists them for later runs.
            TEL_Konverter.Properties.Settings.Default.Database = "TELIS";
            TEL_Konverter.Properties.Settings.Default.Hostname_IP = "192.168.1.60";
            TEL_Konverter.Properties.Settings.Default.Port = 3050;
            TEL_Konverter.Properties.Settings.Default.DB_User = "TELIS";
            TEL_Konverter.Properties.Settings.Default.DB_PassWord = "<DB_PASSWORD>";
            TEL_Konverter.Properties.Settings.Default.Save();
            MessageBox.Show("Server Einstellungen Sind gesetzt.");
        }

        /// <summary>
        /// Baut den Konverter des Moduls so, wie Main ihn startet; bo_CSV sagt, ob seine Dateien
        /// mit VerarbeiteCSVDaten (sonst VerarbeiteEDIDaten) gelesen werden. Unbekannt: null.
        /// </summary>
        public static Konverter.Konverter ErstelleKonverter(string strModul, System.Data.Common.DbConnection Con, bool bo_Nutze_MS_DB, KonvertierungsWeg konvertierungsWeg, out bool bo_CSV)
        {
            // Short aliases for the three folder paths, passed to each constructor in the same
            // order.
            string E = TELIS.strPfad_ELFE, D = TELIS.strPfad_EDIS, L = TELIS.strPfad_LOGS;
            // The out value must be set on every path. The first switch holds the EDI converters,
            // so it starts as false.
            bo_CSV = false;
            switch (strModul)
            {
                // The ETM, EVA, BTC, ERC, MMO_EVN and VST_EVN constructors take no
                // KonvertierungsWeg, so the caller's flags do not reach those converters.
                case "MDV": return new RUEB_VODAFONE_Konverter(E, D, L, Con, bo_Nutze_MS_DB, konvertierungsWeg);
                case "DTM": return new DTM_Konverter(E, D, L, Con, bo_Nutze_MS_DB, konvertierungsWeg);
                case "ETM": return new DTM_EVN_Konverter(E, D, L, Con, bo_Nutze_MS_DB);
                case "DTK": return new DTK_Konverter(E, D, L, Con, bo_Nutze_MS_DB, konvertierungsWeg);
                case "EVA": return new DTK_EVN_Konverter(E, D, L, Con, bo_Nutze_MS_DB);
                case "BTC": return new BTC_Konverter(E, D, L, Con, bo_Nutze_MS_DB);
                case "ARC": return new ARC_Konverter(E, D, L, Con, bo_Nutze_MS_DB, konvertierungsWeg);
                case "ERC": return new ARC_EVN_Konverter(E, D, L, Con, bo_Nutze_MS_DB);
                case "MMO": return new MMO_Konverter(E, D, L, Con, bo_Nutze_MS_DB, konvertierungsWeg);
                case "MMO_EVN": return new MMO_EVN_Konverter(E, D, L, Con, bo_Nutze_MS_DB);
                case "VST": return new VST_Konverter(E, D, L, Con, bo_Nutze_MS_DB, konvertierungsWeg);
                case "VST_EVN": return new VST_EVN_Konverter(E, D, L, Con, bo_Nutze_MS_DB);
                case "TWO": return new TWO_Konverter(E, D, L, Con, bo_Nutze_MS_DB, konvertierungsWeg);
            }
            // This line is reached only when no EDI code matched. An unknown code such as "XYZ"
            // therefore returns null with bo_CSV already true.
            bo_CSV = true;
            switch (strModul)
            {
                // In this group only DAT and EE receive konvertierungsWeg.
                case "AAL": return new COM_AA_EVN_Konverter(E, D, L, Con, bo_Nutze_MS_DB);
                case "SYS": return new TSYS_EVN_Konverter(E, D, L, Con, bo_Nutze_MS_DB);
                case "DAT": return new TeleData_Konverter(E, D, L, Con, bo_Nutze_MS_DB, konvertierungsWeg);
                case "KIL": return new TK_Kil(E, D, L, Con, bo_Nutze_MS_DB);
                case "TMX": return new TeleMaxX_Konverter(E, D, L, Con, bo_Nutze_MS_DB);
                case "TXT": return new TeleMaxX_EVN_Konverter(E, D, L, Con, bo_Nutze_MS_DB);
                case "HELI": return new HeliNet_Konverter(E, D, L, Con, bo_Nutze_MS_DB);
                case "EE": return new EE_RTXT_CSV_Konverter(E, D, L, Con, bo_Nutze_MS_DB, konvertierungsWeg);
                case "VCSV": return new vodafone_CVS_Konverter(E, D, L, Con, bo_Nutze_MS_DB);
                case "VCSV_EVN": return new vodafone_CSV_EVN_Konverter(E, D, L, Con, bo_Nutze_MS_DB);
            }
            return null;
        }
    }
}
