using System.IO;
using Brivevik.TELIS;
using Xunit;

namespace TEL_Konverter.Tests
{
    /// <summary>ELMI Vodafone (Modul MDV, *.mdv) so, wie Main ihn baut, gegen Firebird.</summary>
    public class RUEB_VODAFONE_KonverterTests
    {
        /// <summary>Zwei Rechnungen (3 Positionen) in einer Zeile, Kennungen mit t eindeutig.</summary>
        static string Probe(string t)
        {
            string s = "UNA:+.? 'UNB+UNOC:1+MDVEDI+TELIS+261201:1200+1'";
            for (int i = 1; i <= 2; i++)
                s += Kopf(t, i) + "LIN+1'IMD+B++140:161:91'IMD+B++GG01:::Grundgebuehr'QTY+107:1:CO'MOA+66:10.00'TAX+7+VAT+++:::19'"
                   + (i == 1 ? "LIN+2'IMD+B++150:161:91'IMD+B++VB01:::Verbindungen'QTY+107:1:CO'MOA+66:5.00'TAX+7+VAT+++:::19'" : "")
                   + "UNS+S'MOA+79:15.00'MOA+125:15.00'MOA+124:2.85'MOA+304:17.85'MOA+77:17.85'TAX+7+VAT+++:::19'UNT+30+ELMOD200000" + i + "'";
            return s + "UNZ+2+1'";
        }

        /// <summary>Kopf der Nachricht i bis vor die erste Position.</summary>
        static string Kopf(string t, int i) =>
            "UNH+ELMOD200000" + i + "+INVOIC:D:01B:UN:ELMI13'BGM+380+0172/111111" + i + "+9'DTM+3:20261130:102'DTM+167:20261101:102'DTM+168:20261130:102'"
            + "RFF+IV:R" + t + i + "'RFF+IT:" + t + i + "'NAD+SU+VF::9++Vodafone GmbH+Ferdinand-Braun-Platz 1+Duesseldorf++40549+DE'"
            + "NAD+II+VF::9++Vodafone GmbH+Rechnungsservice 40549 Duesseldorf'NAD+IV+" + t + i + "++Kunde " + t + i + "+Musterstrasse 1+Musterstadt++12345+DE'"
            + "CUX+2:EUR:4'PAI+::31'TAX+9+VAT+:::19'";

        /// <summary>Das Log ist UTF-8 (StreamWriter), u.LogText() liest es mit Encoding.Default (Umlaute gehen verloren).</summary>
        static string Log(Testumgebung u) => string.Concat(System.Linq.Enumerable.Select(Directory.GetFiles(u.LOG), f => File.ReadAllText(f)));

        static int Anzahl(string sql, params object[] p) => Testumgebung.Abfrage(sql, p).Rows.Count;

        /// <summary>Registrierung der Datei: Zeile, Hash und Status (Mono liefert den Namen mit führendem "/").</summary>
        static System.Data.DataTable Registrierung(string strName) => Testumgebung.Abfrage(
            "SELECT d.ID_RECH_EDI, h.VC_HASH, s.VC_STATE FROM RECH_JJJJ_EDI_DATEI d LEFT JOIN RECH_JJJJ_EDI_DATEI_HASH h ON h.RECH_EDI_ID = d.ID_RECH_EDI"
            + " LEFT JOIN RECH_JJJJ_EDI_DATEI_STATE s ON s.RECH_EDI_ID = d.ID_RECH_EDI WHERE d.VC_DATEI LIKE @p0", "%" + strName);

        [Fact]
        public void Verarbeite_ZweiRechnungen_RegistriertDatei_EcoGrenzeVerweigertBelege()
        {
            string t = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                u.Datei("V" + t + ".mdv", Probe(t));
                u.Verarbeite("MDV");

                Assert.Empty(u.Meldungen);
                Assert.True(File.Exists(Path.Combine(u.ELFE, "V" + t + ".KdvECO")));
                var dt = Registrierung("V" + t + ".mdv");
                Assert.Single(dt.Rows);
                Assert.StartsWith("MD5", dt.Rows[0]["VC_HASH"].ToString());
                Assert.Equal("Datei eingelesen dabei die ECO-Grenze überschritten", dt.Rows[0]["VC_STATE"]);
                string log = Log(u);
                Assert.Contains("Die aus 64 Elementen besteht.", log);
                Assert.Contains("Grenze für die Eco 0 Version überschritten. (B:", log);
                Assert.Contains("|R:2|", log);
                for (int i = 1; i <= 2; i++)
                {
                    // Kopfadressen werden vor der Grenze geschrieben, Rechnungen und Positionen nicht.
                    Assert.Equal(1, Anzahl("SELECT ID_ADRESE FROM DATEN_ADRESSE WHERE VC_NAME = @p0", "Kunde " + t + i));
                    Assert.Equal(0, Anzahl("SELECT ID_RECH FROM RECH_JJJJ_KENNUNG WHERE RENU = @p0", "R" + t + i));
                    Assert.True(File.Exists(Path.Combine(u.DETAIL, "ALLES_" + t + i + "_R" + t + i + "_30.11.2026.txt")));
                }
            }
        }

        [Fact]
        public void ZweiNachrichten_OhneBelegSumme_PositionJeRechnung()
        {
            // Ohne MOA+66 und Fuß-TAX wird kein Beleg gespeichert (ECO-Grenze nicht erreicht), die Positionen schon.
            string t = Testumgebung.Eindeutig(), s = "UNA:+.? 'UNB+UNOC:1+MDVEDI+TELIS+261201:1200+1'";
            for (int i = 1; i <= 2; i++)
                s += Kopf(t, i) + "LIN+1'IMD+B++140:161:91'IMD+B++DV01:::Daten'QTY+107:1:CO'MOA+203:1.00'UNS+S'MOA+79:1.00'MOA+77:1.00'UNT+20+ELMOD200000" + i + "'";
            using (var u = new Testumgebung())
            {
                u.Datei("Z" + t + ".mdv", s + "UNZ+2+1'");
                u.Verarbeite("MDV");

                // Jede Rechnung hat genau ihre eine Position (vorher landete die zweite unter der ersten).
                for (int i = 1; i <= 2; i++)
                {
                    Assert.Equal(1, Anzahl("SELECT p.ID_EPOS FROM EPOS p JOIN RECH_JJJJ_KENNUNG k ON k.ID_RECH = p.RECH_ID WHERE k.RENU = @p0", "R" + t + i));
                    // Die Rechnungsdaten verweisen auf die Adresse aus NAD+IV.
                    Assert.Equal(1, Anzahl("SELECT d.RECH_ID FROM RECH_JJJJ_DATEN d JOIN RECH_JJJJ_KENNUNG k ON k.ID_RECH = d.RECH_ID JOIN DATEN_ADRESSE a ON a.ID_ADRESE = d.ADRESSE_ID WHERE k.RENU = @p0 AND a.VC_NAME = @p1", "R" + t + i, "Kunde " + t + i));
                }
            }
        }

        [Fact]
        public void Duplikat_NachNameUndHash_LeereDatei()
        {
            string t = Testumgebung.Eindeutig(), x = Probe(t);
            using (var u = new Testumgebung())
            {
                u.Datei("A" + t + ".mdv", x);
                u.Verarbeite("MDV");
                // Dieselbe Datei noch einmal, ihr Inhalt auch unter anderem Namen: nicht wieder gelesen, Endung DbV.
                u.Datei("A" + t + ".mdv", x);
                u.Datei("B" + t + ".mdv", x);
                u.Verarbeite("MDV");

                Assert.Equal(2, Log(u).Split(new[] { "Datei bereits Vorhanden!" }, System.StringSplitOptions.None).Length - 1);
                Assert.Equal(1, System.Text.RegularExpressions.Regex.Matches(Log(u), "Die aus 64 Elementen besteht").Count);
                Assert.Single(Registrierung("A" + t + ".mdv").Rows);
                Assert.Empty(Registrierung("B" + t + ".mdv").Rows);
                Assert.Equal("Datei eingelesen dabei die ECO-Grenze überschritten", Registrierung("A" + t + ".mdv").Rows[0]["VC_STATE"]);
                Assert.True(File.Exists(Path.Combine(u.ELFE, "A" + t + ".KdvECO")));
                Assert.True(File.Exists(Path.Combine(u.ELFE, "A" + t + ".KdvDbV")));
                Assert.True(File.Exists(Path.Combine(u.ELFE, "B" + t + ".KdvDbV")));

                // Leere Datei: kein UNA, also der Fehlerweg "keine EDIFACT-Datei" mit dem Namen .crypt und ohne
                // Registrierung; ist schon eine leere Datei registriert (gleicher Hash), ist sie ein Duplikat.
                bool bo_Dup = Anzahl("SELECT RECH_EDI_ID FROM RECH_JJJJ_EDI_DATEI_HASH WHERE VC_HASH = 'MD5D41D8CD98F00B204E9800998ECF8427E'") > 0;
                u.Datei("L" + t + ".mdv", "");
                u.Verarbeite("MDV");
                Assert.True(File.Exists(Path.Combine(u.ELFE, "L" + t + (bo_Dup ? ".KdvDbV" : ".mdv.crypt"))));
                if (!bo_Dup) Assert.Contains("Keine EdifactDatei", Log(u));
                Assert.Empty(Registrierung("L" + t + ".mdv").Rows);
                Assert.Empty(u.Meldungen);
            }
        }

        [Fact]
        public void Setup_SpeichertDieFuenfEinstellungenUndMeldetEs()
        {
            var s = Properties.Settings.Default;
            using (var u = new Testumgebung())
            {
                try
                {
                    // Nur speichern und melden, keine Verbindung zu der gespeicherten Adresse.
                    u.MitMeldungen(() => { TELIS.SpeichereServerEinstellungen(); return 0; });
                    Assert.Equal(new object[] { "TELIS", "192.168.1.60", 3050, "TELIS", "<DB_PASSWORD>" }, new object[] { s.Database, s.Hostname_IP, s.Port, s.DB_User, s.DB_PassWord });
                    Assert.Equal(new[] { ": Server Einstellungen Sind gesetzt." }, u.Meldungen);
                }
                finally
                {
                    s.Database = "TELIS"; s.Hostname_IP = "127.0.0.1"; s.Port = 3050; s.DB_User = "TELIS"; s.DB_PassWord = Testumgebung.Passwort;
                    s.Save();
                }
            }
        }
    }
}
