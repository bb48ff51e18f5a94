using System;
using TEL_Konverter.DB;
using Brivevik.TELIS.Konverter;
using Brivevik.TELIS.GL;
using System.Windows.Forms;

namespace Brivevik.TELIS
{
    class TELIS
    {
        public static String strPfad_ELFE = @"\ELFE\";
        public static String strPfad_LOGS = @"\LOG\";
        public static String strPfad_EDIS = @"\DETAIL\";

        static void Main(string[] args)
        {
            // Always true here, so both the connection and the converter run in test mode.
            bool isTEST = true;

            foreach (string parameter in args)
            {
                Console.WriteLine(parameter);

                switch (parameter)
                {
                    // Only the exact, case-sensitive argument "Setup" stores the server settings;
                    // other arguments are just echoed. The settings are saved before the
                    // connection is built below, so they take effect in the same run.
                    case "Setup":
                        TEL_Konverter.Properties.Settings.Default.Database = "TELIS";
                        TEL_Konverter.Properties.Settings.Default.Hostname_IP = "192.168.1.60";
                        TEL_Konverter.Properties.Settings.Default.Port = 3050;
                        TEL_Konverter.Properties.Settings.Default.DB_User = "TELIS";
                        TEL_Konverter.Properties.Settings.Default.DB_PassWord = "<DB_PASSWORD>";
                        TEL_Konverter.Properties.Settings.Default.Save();
                        MessageBox.Show("Server Einstellungen Sind gesetzt.");
                        break;
                }



            }

            GL_Connection connect = new GL_Connection(isTEST);
            // Path values are relative fragments with leading and trailing backslashes. The route
            // converts data and the full detail bill but skips the cover sheet and receipt.
            RUEB_VODAFONE_Konverter testKonv = new RUEB_VODAFONE_Konverter(TELIS.strPfad_ELFE, TELIS.strPfad_EDIS, TELIS.strPfad_LOGS, connect.Connection, isTEST, new KonvertierungsWeg(true, false, true, false));
            DialogResult dlg_Einstellungen = MessageBox.Show("Einstellungen öffnen?", "Konverter", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dlg_Einstellungen == DialogResult.Yes)
            {
                // The same name string is passed to configuration and processing, so both calls
                // refer to one converter entry.
                testKonv.KonfiguriereKonverter("ELMI VodafoneMobilfunk(D2) [TEST]");
            }
            dlg_Einstellungen = DialogResult.None;

            DialogResult dlg_Verarbeitung = MessageBox.Show("Verarbeitung Starten?", "Konverter", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dlg_Verarbeitung == DialogResult.Yes)
            {
                testKonv.VerarbeiteEDIDaten("ELMI VodafoneMobilfunk(D2) [TEST]", true);
                testKonv.oDB_LOG.SET_STATE_To_Current_Conversion("Fertig mit Daten einlesen! TEST!");
            }
            dlg_Verarbeitung = DialogResult.None;

            Console.WriteLine("Press any key to exit.");
            // Keeps the console open until a key is pressed.
            System.Console.ReadKey();
        }
    }
}
