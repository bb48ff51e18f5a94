using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brivevik.TELIS;
using Brivevik.TELIS.GL;
using FirebirdSql.Data.FirebirdClient;
using TEL_Konverter.DB;

namespace TEL_Konverter.Tests
{
    /// <summary>
    /// Test-Hilfe: die Servereinstellungen dieses Rechners (nur im Speicher), eigene Ordner
    /// ELFE/LOG/DETAIL je Test, der Konverter so gebaut und gestartet wie Main ihn baut, Meldungen
    /// (MessageBox), die während eines Laufs aufgehen, werden geschlossen und gesammelt.
    /// </summary>
    public class Testumgebung : IDisposable
    {
        public static readonly string Passwort = Environment.GetEnvironmentVariable("TELIS_DB_PASSWORT") ?? "telis";
        public readonly string Ordner;
        public readonly List<string> Meldungen = new List<string>();

        static Testumgebung()
        {
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            Properties.Settings.Default.Database = "TELIS";
            Properties.Settings.Default.Hostname_IP = "127.0.0.1";
            Properties.Settings.Default.Port = 3050;
            Properties.Settings.Default.DB_User = "TELIS";
            Properties.Settings.Default.DB_PassWord = Passwort;
        }

        public Testumgebung()
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            Ordner = Path.Combine(Path.GetTempPath(), "telis_test_" + Guid.NewGuid().ToString("N"));
            foreach (string s in new[] { "ELFE", "LOG", "DETAIL" })
                Directory.CreateDirectory(Path.Combine(Ordner, s));
            // Backslash-Pfade wie in Main; MONO_IOMAP=all bildet sie ab.
            string b = Ordner.Replace('/', '\\');
            TELIS.strPfad_ELFE = b + "\\ELFE\\";
            TELIS.strPfad_LOGS = b + "\\LOG\\";
            TELIS.strPfad_EDIS = b + "\\DETAIL\\";
        }

        public string ELFE => Path.Combine(Ordner, "ELFE");
        public string LOG => Path.Combine(Ordner, "LOG");
        public string DETAIL => Path.Combine(Ordner, "DETAIL");

        /// <summary>Eindeutiger Text für Dateinamen und Inhalte (Duplikatprüfung über Name und MD5).</summary>
        public static string Eindeutig() => DateTime.Now.ToString("HHmmss") + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();

        public string Datei(string strName, string strInhalt)
        {
            string p = Path.Combine(ELFE, strName);
            File.WriteAllText(p, strInhalt, System.Text.Encoding.GetEncoding(1252));
            return p;
        }

        /// <summary>Baut den Konverter des Moduls wie Main (GL_Connection auf Firebird, KonvertierungsWeg von Main).</summary>
        public Brivevik.TELIS.Konverter.Konverter Baue(string strModul, out bool bo_CSV)
        {
            bool csv = false;
            var k = MitMeldungen(() => TELIS.ErstelleKonverter(strModul, new GL_Connection(false).Connection, false, new KonvertierungsWeg(true, false, true, false), out csv));
            bo_CSV = csv;
            return k;
        }

        /// <summary>Startet den Konverter des Moduls wie Main nach "Verarbeitung Starten?" = Ja.</summary>
        public Brivevik.TELIS.Konverter.Konverter Verarbeite(string strModul)
        {
            var k = Baue(strModul, out bool csv);
            MitMeldungen(() =>
            {
                if (csv) k.VerarbeiteCSVDaten(strModul + " [TEST]", true);
                else k.VerarbeiteEDIDaten(strModul + " [TEST]", true);
                return 0;
            });
            return k;
        }

        /// <summary>
        /// Führt f aus; ein Timer auf diesem Thread schließt jede Meldung, die dabei modal aufgeht,
        /// und merkt sich ihren Titel und Text.
        /// </summary>
        public T MitMeldungen<T>(Func<T> f)
        {
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (form.GetType().Name == "MessageBoxForm")
                        {
                            var feld = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                            Meldungen.Add(form.Text + ": " + feld?.GetValue(form));
                            form.Close();
                        }
                    }
                };
                timer.Start();
                return f();
            }
        }

        public static DataTable Abfrage(string strSQL, params object[] werte)
        {
            using (FbConnection con = new FbConnection("User=TELIS;Password=" + Passwort + ";Database=TELIS;DataSource=127.0.0.1;Port=3050;Charset=WIN1252"))
            using (FbCommand cmd = new FbCommand(strSQL, con))
            {
                for (int i = 0; i < werte.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, werte[i]);
                DataTable dt = new DataTable();
                con.Open();
                new FbDataAdapter(cmd).Fill(dt);
                return dt;
            }
        }

        public string LogText()
        {
            string s = "";
            foreach (string f in Directory.GetFiles(LOG)) s += File.ReadAllText(f, System.Text.Encoding.UTF8);
            return s;
        }

        public void Dispose()
        {
            try { Directory.Delete(Ordner, true); } catch (IOException) { }
        }
    }
}
