/*
 * Tests feed EDIFACT INVOIC interchanges to three jobs and check the renamed files, log, detail
 * texts and database rows. DTK reads invoices, EVA reads itemised connections, and BTC reads a
 * second invoice layout. DTK_Rechnung, EVA_Datei and BTC_Rechnung build messages as strings,
 * DTK_Datei and BTC_Datei wrap them in UNA, UNB and UNZ, and tests change them with Replace to
 * inject segments. Rechnungen, Positionen and Verbindungen read back invoice heads, items and
 * connections by a suffix or account built from the per-test token. Routing is covered as well:
 * DTK hands connection files to EVA by renaming them, and EVA renames invoices back.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace TEL_Konverter.Tests
{
    /// <summary>DTK_Konverter (DTK, *.R??), DTK_EVN_Konverter (EVA, *.V0?), BTC_Konverter (BTC, *.BTC).</summary>
    public class DTK_BTC_KonverterTests
    {
        /// <summary>
        /// Service string advice: ':' separates components, '+' separates elements, '.' is the
        /// decimal mark, '?' is the release character and the apostrophe ends a segment.
        /// </summary>
        private const string UNA = "UNA:+.? '";

        // Eine DTK-Rechnung (99B, ETEB01): Konto (LIN 0) mit RFF+IV, Rufnummer (LIN 1), Position (LIN 2);
        // str_Beleg hängt eine Einzelbeleg-Zeile (LIN 3) an.
        private static string DTK_Rechnung(int nr, string renu, string bgm, string betrag, string str_Beleg = "")
        {
            // nr makes the UNH reference differ between messages of one file, and renu serves as
            // invoice number, bank reference and FK account suffix. bgm is the document code,
            // which the tests use as 380 invoice, 381 credit and 130 connections. betrag fills the
            // item and the totals MOA 79 and 125, while tax 2.38 and gross 14.88 are fixed.
            return "UNH+ELFE000000" + nr + "+INVOIC:D:99B:UN+" + renu + "+1:F+ETEB01'BGM+" + bgm + "+" + renu + "+9'"
                + "DTM+3:20251130:102'DTM+167:20251101:102'DTM+168:20251130:102'DTM+13:20251215:102'PAI+::3'RFF+ADE:BK" + renu + "'"
                + "NAD+SE+DTAG+Telekom Deutschland GmbH+Landgrabenweg+151+Bonn+53227+DE'NAD+PK+Telekom Auskunft+Postweg+1+Bonn+53113+DE'"
                + "NAD+IV+4711000001+Muster AG+Hauptstr+5+Koeln+50667+DE'NAD+BY+Muster AG+Hauptstr+5+Koeln+50667+DE'"
                + "CUX+2:EUR:4'TAX+9+VAT+++:::19'"
                + "LIN+1++0'IMD+F++ZZZ:ZZZ:ZZZ:FK" + renu + "'RFF+IV:" + renu + "'"
                + "LIN+2++1'IMD+F++ZZZ:ZZZ:ZZZ:0228123456'FTX+AAI+++Anschluss 0228123456'"
                + "LIN+3++2'IMD+C++ZZZ:ZZZ:ZZZ:26'QTY+107:1:PCE'DTM+194:20251101:102'DTM+206:20251130:102'MOA+38:" + betrag + "'"
                + str_Beleg
                + "UNS+S'MOA+79:" + betrag + "'MOA+125:" + betrag + "'MOA+124:2.38'MOA+77:14.88'MOA+9:14.88'UNT+20+ELFE000000" + nr + "'";
        }

        private static string DTK_Datei(params string[] rechnungen)
        {
            // UNZ carries the number of messages, which is the count of rechnungen passed in.
            return UNA + "UNB+UNOC:4+DTAG0RFN001+4711000001+251201:1200+ELFE/0001'" + string.Concat(rechnungen) + "UNZ+" + rechnungen.Length + "+ELFE/0001'";
        }

        private static DataTable Rechnungen(string e)
        {
            // LIKE '%' + e matches every RENU ending in e, so A+e and B+e together. The LEFT JOINs
            // keep a head row even without charges or data. Ordering by RENU and then CH_TYP_RB
            // puts B before R for each invoice.
            return Testumgebung.Abfrage("SELECT k.RENU, k.CH_TYP_RB, k.CH_RECHJAHR, k.CH_RECHMONAT, k.DA_RECHDATUM, g.NETTO, g.BRUTTO, d.ADRESSE_ID, d.VERTRAGSPARTNER_ID "
                + "FROM RECH_JJJJ_KENNUNG k LEFT JOIN RECH_JJJJ_GEBUEHREN g ON g.RECH_ID = k.ID_RECH LEFT JOIN RECH_JJJJ_DATEN d ON d.RECH_ID = k.ID_RECH "
                + "WHERE k.RENU LIKE @p0 ORDER BY k.RENU, k.CH_TYP_RB", "%" + e);
        }

        private static DataTable Positionen(string e)
        {
            // Items are joined to their invoice head by RECH_ID and filtered the same way as in
            // Rechnungen.
            return Testumgebung.Abfrage("SELECT k.RENU, p.GPREIS, p.RUFNUMMER, p.UST FROM EPOS p JOIN RECH_JJJJ_KENNUNG k ON k.ID_RECH = p.RECH_ID WHERE k.RENU LIKE @p0 ORDER BY k.RENU", "%" + e);
        }

        [Fact]
        public void DTK_ZweiRechnungen_WerdenGeschrieben()
        {
            string e = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // Die zweite Position hat dazu eine Menge ohne Einheit (QTY+47), die zweite Rechnung kurze NAD+IV und NAD+BY,
                // die erste einen Freitext über 110 Zeichen ohne Leerzeichen.
                string ftx = "Hinweis" + new string('Y', 113);
                // Replace works on the generated text, so each pattern must match the builder
                // output exactly; otherwise the change silently falls away and the test no longer
                // covers its case.
                u.Datei("D" + e + ".R01", DTK_Datei(DTK_Rechnung(1, "A" + e, "380", "12.50").Replace("'CUX+", "'FTX+INV+++" + ftx + "'CUX+"), DTK_Rechnung(2, "B" + e, "380", "12.50").Replace("QTY+107:1:PCE'", "QTY+107:1:PCE'QTY+47:1'")
                    .Replace("NAD+IV+4711000001+Muster AG+Hauptstr+5+Koeln+50667+DE'NAD+BY+Muster AG+Hauptstr+5+Koeln+50667+DE'", "NAD+IV+4711000001+Muster AG+Hauptstr 5'NAD+BY+Muster AG+Hauptstr+5+Koeln'")));
                u.Verarbeite("DTK");

                Assert.Empty(u.Meldungen);
                // .R01 is renamed to .K01 after success.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "D" + e + ".K01")));
                Assert.Contains("D" + e + ".K01 erfolgreich Eingelesen", u.LogText());
                DataTable r = Rechnungen(e);
                // Every invoice yields one B row and one R row in RECH_JJJJ_KENNUNG.
                Assert.Equal(new[] { "B", "R", "B", "R" }, r.Rows.Cast<DataRow>().Select(z => (string)z["CH_TYP_RB"]));
                foreach (DataRow z in r.Select("CH_TYP_RB = 'R'"))
                {
                    Assert.Equal("2025", z["CH_RECHJAHR"]);
                    Assert.Equal("11", z["CH_RECHMONAT"]);
                    Assert.Equal(new DateTime(2025, 11, 30), z["DA_RECHDATUM"]);
                    // BRUTTO is 14.88, the builder's fixed MOA 77 and 9 total, not the 12.50 item.
                    Assert.Equal(14.88m, z["BRUTTO"]);
                    Assert.NotEqual(DBNull.Value, z["ADRESSE_ID"]);
                    Assert.NotEqual(DBNull.Value, z["VERTRAGSPARTNER_ID"]);
                }
                DataTable p = Positionen(e);
                // One level-2 item per invoice, hence two EPOS rows at 12.50 each.
                Assert.Equal(2, p.Rows.Count);
                Assert.All(p.Rows.Cast<DataRow>(), z => Assert.Equal(12.50m, z["GPREIS"]));
                // One ALLES_BK detail text per invoice, named by bank reference and invoice date.
                Assert.Equal(2, Directory.GetFiles(u.DETAIL, "ALLES_BK*" + e + "_30.11.2025.txt").Length);
            }
        }

        [Fact]
        public void DTK_Gutschrift_Negativ_Einzelbeleg_An_ECO_Grenze()
        {
            string e = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // Gutschrift (381) vor einer Rechnung: Vorzeichen -1 nur für die Gutschrift.
                u.Datei("G" + e + ".R01", DTK_Datei(DTK_Rechnung(1, "A" + e, "381", "12.50"), DTK_Rechnung(2, "B" + e, "380", "12.50")));
                u.Verarbeite("DTK");
                Assert.True(File.Exists(Path.Combine(u.ELFE, "G" + e + ".K01")));
                DataTable r = Rechnungen(e);
                // The 381 credit gives NETTO 12.50 × -1 = -12.50; the following 380 invoice stays
                // at +12.50.
                Assert.Equal(-12.50m, r.Select("CH_TYP_RB = 'R' AND RENU = 'A" + e + "'")[0]["NETTO"]);
                Assert.Equal(12.50m, r.Select("CH_TYP_RB = 'R' AND RENU = 'B" + e + "'")[0]["NETTO"]);
                DataTable p = Positionen(e);
                // The items follow the same signs as their invoices.
                Assert.Equal(new[] { -12.50m, 12.50m }, p.Rows.Cast<DataRow>().Select(z => (decimal)z["GPREIS"]));

                // Ein Einzelbeleg (LIN 3) wird als Beleg gespeichert: der Lizenz-Stand-in (ECO, 0 im Monat) weist ihn ab,
                // danach auch Rechnung und Position; geschrieben bleiben B-Zeile und die Position davor.
                u.Datei("E" + e + ".R01", DTK_Datei(DTK_Rechnung(1, "C" + e, "380", "12.50", "LIN+4++3'IMD+F++ZZZ:ZZZ:ZZZ:Einzelbeleg'MOA+38:1.00'")));
                u.Verarbeite("DTK");
                // The rejected receipt makes the file end as .K01ECO instead of .K01.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "E" + e + ".K01ECO")));
                Assert.Contains("die Eco 0 Version", u.LogText());
                Assert.Contains("(B:1|R:1|EP:1)", u.LogText());
                Assert.Equal(new[] { "B" }, Rechnungen("C" + e).Rows.Cast<DataRow>().Select(z => (string)z["CH_TYP_RB"]));
                Assert.Equal(1, Positionen("C" + e).Rows.Count);
            }
        }

        [Fact]
        public void DTK_Duplikat_KeinEdifact_und_EVN_Datei()
        {
            string e = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                string inhalt = DTK_Datei(DTK_Rechnung(1, "A" + e, "380", "12.50"));
                // Three files in one run: a valid invoice, a file that is not EDIFACT, and a BGM
                // 130 message under an invoice suffix.
                u.Datei("A" + e + ".R01", inhalt);
                u.Datei("N" + e + ".R01", "Kein EDIFACT " + e);
                u.Datei("V" + e + ".R02", DTK_Datei(DTK_Rechnung(1, "V" + e, "130", "1.00")));
                u.Verarbeite("DTK");
                Assert.True(File.Exists(Path.Combine(u.ELFE, "A" + e + ".K01")));
                // Non-EDIFACT input gets .crypt appended to its full name instead of a new suffix.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "N" + e + ".R01.crypt")));
                // The 130 file is passed on by renaming .R02 to .V02, keeping the digits, and it
                // writes no invoice.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "V" + e + ".V02")));
                Assert.Equal(0, Rechnungen("V" + e).Rows.Count);

                // Dieselbe Datei unter anderem Namen: Duplikat (MD5), nicht gelesen, endet als DbV.
                u.Datei("Z" + e + ".R01", inhalt);
                u.Verarbeite("DTK");
                Assert.True(File.Exists(Path.Combine(u.ELFE, "Z" + e + ".K01DbV")));
                Assert.Contains("Datei bereits Vorhanden", u.LogText());
                // Still only the B and R heads of invoice A; file Z added nothing.
                Assert.Equal(2, Rechnungen(e).Rows.Count);
            }
        }

        private static string EVA_Datei(string e, string bgm)
        {
            // One message with three level-3 connections on account FK + e. DTM+163 holds date and
            // time, DTM+48 the duration in seconds and DTM+326 the tariff time. LOC+8 gives target
            // number and place, and MOA+38 the amount.
            return UNA + "UNB+UNOA:4+DTAG0RFN001+4711000001+251201:1200+EVA/0001'UNH+EVA0000001+INVOIC:D:99B:UN'"
                + "BGM+" + bgm + "+EVN" + e + "+9'DTM+3:20251130:102'DTM+167:20251101:102'RFF+ADE:BK" + e + "'CUX+2:EUR:4'"
                + "LIN+1++0'IMD+F++ZZZ:ZZZ:ZZZ:FK" + e + "'LIN+2++1'IMD+F++ZZZ:ZZZ:ZZZ:0228123456'"
                + "LIN+3++3'IMD+C++CITY:003:ZZZ:Cityverbindung'DTM+163:2025111510203000'DTM+48:125'DTM+326:HT'LOC+8+0301234567:Berlin'QTY+107:1:SEC'MOA+38:0.12'"
                + "LIN+4++3'IMD+C++CITY:003:ZZZ:Cityverbindung'DTM+163:2025111611000500'DTM+48:60'DTM+326:HT'LOC+8+0891234567:Muenchen'QTY+107:1:SEC'MOA+38:0.06'"
                + "LIN+5++3'IMD+C++FERN:003:ZZZ:Deutschlandverbindung'DTM+163:2025112008150000'DTM+48:300'DTM+326:NT'LOC+8+0401234567:Hamburg'QTY+107:1:SEC'MOA+38:0.30'"
                + "UNS+S'MOA+9:0.48'UNT+38+EVA0000001'UNZ+1+EVA/0001'";
        }

        private static DataTable Verbindungen(string e)
        {
            // The subquery counts file links per connection, so a connection linked twice or not
            // at all shows up in DATEIEN; the LEFT JOIN keeps connections without a tariff time.
            return Testumgebung.Abfrage("SELECT v.RUFNUMMER, v.CH_RECHJAHR, v.CH_RECHMONAT, v.DA_DATUM, v.CH_ZEIT, v.ZIELNUMMER, v.CH_ZIELORT, v.DAUER, v.BETRAG, t.CH_TARIFZEIT, "
                + "(SELECT COUNT(*) FROM EVN_JJJJ_EDI_DATEI x WHERE x.EVN_ID = v.ID_EVN) AS DATEIEN FROM EVN v LEFT JOIN EVN_TARIFZEIT t ON t.ID_EVN_TARIFZEIT = v.EVN_TARIFZEIT_ID "
                + "WHERE v.FKTO = @p0 ORDER BY v.DA_DATUM", "FK" + e);
        }

        [Fact]
        public void EVA_DreiVerbindungen_WerdenGeschrieben()
        {
            string e = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                u.Datei("E" + e + ".V01", EVA_Datei(e, "130"));
                u.Verarbeite("EVA");

                Assert.Empty(u.Meldungen);
                Assert.True(File.Exists(Path.Combine(u.ELFE, "E" + e + ".Z01")));
                Assert.Contains("E" + e + ".Z01 erfolgreich Eingelesen", u.LogText());
                DataTable v = Verbindungen(e);
                Assert.Equal(3, v.Rows.Count);
                DataRow z = v.Rows[0];
                Assert.Equal("0228123456", z["RUFNUMMER"]);
                Assert.Equal("2025", z["CH_RECHJAHR"]);
                Assert.Equal("11", z["CH_RECHMONAT"]);
                Assert.Equal(new DateTime(2025, 11, 15), z["DA_DATUM"]);
                Assert.Equal("10:20:30", z["CH_ZEIT"]);
                Assert.Equal("0301234567", z["ZIELNUMMER"]);
                Assert.Equal("Berlin", z["CH_ZIELORT"]);
                // 125 s / 60 = 2.083, checked to two decimal places.
                Assert.Equal(2.08, (double)z["DAUER"], 2);
                Assert.Equal(0.12m, z["BETRAG"]);
                // Tariff times in date order are HT, HT, NT, as in the three DTM+326 segments.
                Assert.Equal(new[] { "HT", "HT", "NT" }, v.Rows.Cast<DataRow>().Select(y => (string)y["CH_TARIFZEIT"]));
                // Each connection must be linked to exactly one file.
                Assert.All(v.Rows.Cast<DataRow>(), y => Assert.Equal(1, Convert.ToInt32(y["DATEIEN"])));
            }
        }

        [Fact]
        public void EVA_VerbindungOhneDauerBetragZiel_und_KurzeNAD()
        {
            string e = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // NAD mit genau vier Adressteilen; NAD mit mehr als sieben Elementen und leerem Element 3.
                // Zuletzt eine Verbindung ohne Dauer, Betrag und Ziel.
                u.Datei("E" + e + ".V01", EVA_Datei(e, "130")
                    .Replace("'CUX+", "'NAD+SE+DTAG+Telekom:::Landgrabenweg 151'NAD+IV+4711000001++Teil2+Hauptstr 5+Koeln+Zusatz+50667'CUX+")
                    .Replace("'UNS+S'", "'LIN+6++3'IMD+C++CITY:003:ZZZ:Cityverbindung'DTM+163:2025112112000000'DTM+326:HT'QTY+107:1:SEC'UNS+S'"));
                // Two NAD segments go in before CUX and a fourth LIN before UNS; the file must
                // still convert without messages.
                u.Verarbeite("EVA");

                Assert.Empty(u.Meldungen);
                Assert.True(File.Exists(Path.Combine(u.ELFE, "E" + e + ".Z01")));
                DataTable v = Verbindungen(e);
                Assert.Equal(4, v.Rows.Count);
                // Nichts von der vorigen Verbindung (Hamburg, 300 s, 0.30) übernommen.
                DataRow z = v.Rows[3];
                // The fourth row must show 0 duration, 0 amount and a NULL target and place, so
                // the per-connection fields are reset at each LIN.
                Assert.Equal(new object[] { 0.0, 0m, DBNull.Value, DBNull.Value }, new[] { z["DAUER"], z["BETRAG"], z["ZIELNUMMER"], z["CH_ZIELORT"] });
            }
        }

        [Fact]
        public void EVA_Rechnungsdatei_und_Duplikat()
        {
            string e = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // Eine Rechnung (BGM 380) unter *.V0?: wird nach .R01 umbenannt, nichts geschrieben.
                u.Datei("R" + e + ".V01", EVA_Datei("R" + e, "380"));
                // Both files share one run, and only the 130 file may produce connections.
                u.Datei("E" + e + ".V01", EVA_Datei(e, "130"));
                u.Verarbeite("EVA");
                // A BGM 380 message under .V01 is handed back by renaming it to .R01, the reverse
                // of the DTK hand-off.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "R" + e + ".R01")));
                Assert.Equal(0, Verbindungen("R" + e).Rows.Count);
                Assert.Equal(3, Verbindungen(e).Rows.Count);

                // Same content as the E file, EVA_Datei(e, "130"), under another name, so it is a
                // duplicate by content.
                u.Datei("D" + e + ".V01", EVA_Datei(e, "130"));
                u.Verarbeite("EVA");
                Assert.True(File.Exists(Path.Combine(u.ELFE, "D" + e + ".Z01DbV")));
                // The connection count stays at 3.
                Assert.Equal(3, Verbindungen(e).Rows.Count);
            }
        }

        /// <summary>DTK gibt Verbindungsdateien an EVA weiter: kurzer UNH (nur bis Element 2) mit BGM 130, Untermenge ETEB03 im UNH.</summary>
        [Fact]
        public void DTK_KurzerUNH_und_ETEB03_GehenAnEVA()
        {
            string e = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                u.Datei("K" + e + ".R07", EVA_Datei("K" + e, "130"));
                // The first file keeps the builder's UNH with only two elements; the second gets a
                // longer UNH that ends in subset ETEB03.
                u.Datei("T" + e + ".R08", EVA_Datei("T" + e, "130").Replace("INVOIC:D:99B:UN'", "INVOIC:D:99B:UN+EVN" + e + "+1:F+ETEB03'"));
                u.Verarbeite("DTK");
                // DTK renames both files to .V plus their two digits and reads neither as an
                // invoice.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "K" + e + ".V07")));
                Assert.True(File.Exists(Path.Combine(u.ELFE, "T" + e + ".V08")));

                u.Verarbeite("EVA");
                Assert.Empty(u.Meldungen);
                Assert.True(File.Exists(Path.Combine(u.ELFE, "K" + e + ".Z07")));
                Assert.True(File.Exists(Path.Combine(u.ELFE, "T" + e + ".Z08")));
                // FKTO here is FK followed by "T" + e, the account of the second file.
                Assert.Equal(3, Verbindungen("T" + e).Rows.Count);
            }
        }

        private static string BTC_Rechnung(int nr, string renu, string bgm, string betrag)
        {
            // A D.95A message with two level-1 items, betrag and a fixed 5.00, and totals fixed at
            // 15.00 net and 17.85 gross whatever betrag is. The account sits in the LIN item
            // identifier FK + renu.
            return "UNH+BT00000" + nr + "+INVOIC:D:95A:UN'BGM+" + bgm + "+" + renu + "+9'DTM+3:20251130:102'DTM+155:20251101:102'DTM+156:20251130:102'DTM+13:20251215:102'"
                + "PAI+::31'RFF+ADE:BK" + renu + "'RFF+IT:4711000001'NAD+IV+4711000001+Muster GmbH+Hauptstr+5+Koeln+50667+DE'NAD+BY+Muster GmbH+Hauptstr+5+Koeln+50667+DE'"
                + "CUX+2:EUR:4'TAX+1+VAT+++:::19'"
                + "LIN+1++FK" + renu + ":ZZ+0'IMD+F++ZZZ:ZZZ:ZZZ:0228123456'"
                + "LIN+2++26:ZZ+1'RFF+IV:" + renu + "'IMD+F++ZZZ:ZZZ:ZZZ:0228123456'FTX+AAI+++Line rental'QTY+107:1:PCE'MOA+38:" + betrag + "'"
                + "LIN+3++26:ZZ+1'MOA+38:5.00'"
                + "UNS+S'MOA+79:15.00'MOA+125:15.00'MOA+124:2.85'MOA+77:17.85'MOA+9:17.85'UNT+22+BT00000" + nr + "'";
        }

        private static string BTC_Datei(params string[] rechnungen)
        {
            // Same envelope as DTK_Datei, with another sender and reference.
            return UNA + "UNB+UNOC:4+BTGLOBAL+4711000001+251201:1200+BT0001'" + string.Concat(rechnungen) + "UNZ+" + rechnungen.Length + "+BT0001'";
        }

        [Fact]
        public void BTC_ZweiRechnungen_WerdenGeschrieben()
        {
            string e = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // Die zweite Nachricht hat eine Common Access Reference (Element 3) und kein Element 4, die erste einen
                // Freitext über 110 Zeichen ohne Leerzeichen.
                string ftx = "Hinweis" + new string('Y', 113);
                // The second Replace turns the UNH end into "95A:UN+CAR123", adding element 3
                // only.
                u.Datei("B" + e + ".BTC", BTC_Datei(BTC_Rechnung(1, "A" + e, "380", "10.00").Replace("'CUX+", "'FTX+INV+++" + ftx + "'CUX+"), BTC_Rechnung(2, "B" + e, "380", "20.00").Replace("95A:UN'", "95A:UN+CAR123'")));
                u.Verarbeite("BTC");

                Assert.Empty(u.Meldungen);
                // BTC input .BTC ends as .KTC.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "B" + e + ".KTC")));
                Assert.Contains("B" + e + ".KTC erfolgreich Eingelesen", u.LogText());
                DataTable r = Rechnungen(e);
                Assert.Equal(new[] { "B", "R", "B", "R" }, r.Rows.Cast<DataRow>().Select(z => (string)z["CH_TYP_RB"]));
                foreach (DataRow z in r.Select("CH_TYP_RB = 'R'"))
                {
                    Assert.Equal("2025", z["CH_RECHJAHR"]);
                    Assert.Equal("11", z["CH_RECHMONAT"]);
                    // Both invoices show 17.85, even the one with a 20.00 item, because BRUTTO
                    // comes from the fixed MOA totals.
                    Assert.Equal(17.85m, z["BRUTTO"]);
                    Assert.NotEqual(DBNull.Value, z["ADRESSE_ID"]);
                }
                // Items in RENU order: A has 10.00 and 5.00, then B has 20.00 and 5.00.
                Assert.Equal(new[] { 10.00m, 5.00m, 20.00m, 5.00m }, Positionen(e).Rows.Cast<DataRow>().Select(z => (decimal)z["GPREIS"]));
                Assert.Equal(2, Directory.GetFiles(u.DETAIL, "ALLES_BK*" + e + "_30.11.2025.txt").Length);
                // Besides ALLES_BK, BTC writes one DECKBLATT_BK text per invoice.
                Assert.Equal(2, Directory.GetFiles(u.DETAIL, "DECKBLATT_BK*" + e + "_30.11.2025.txt").Length);
                // The 120-character free text (7 + 113) is broken after 110 characters by a
                // newline, and the remaining 10 follow on the next line.
                Assert.Contains(ftx.Substring(0, 110) + Environment.NewLine + ftx.Substring(110), string.Concat(Directory.GetFiles(u.DETAIL).Select(File.ReadAllText)));
            }
        }

        [Fact]
        public void BTC_NachNachrichtOhneRechnungsCode_WirdRechnungGeschrieben()
        {
            string e = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // Nach einer Nachricht mit BGM 325 (keine Rechnung) wird die folgende Rechnung (380) wieder gespeichert.
                u.Datei("P" + e + ".BTC", BTC_Datei(BTC_Rechnung(1, "A" + e, "325", "10.00"), BTC_Rechnung(2, "B" + e, "380", "10.00")));
                u.Verarbeite("BTC");
                Assert.True(File.Exists(Path.Combine(u.ELFE, "P" + e + ".KTC")));
                // Invoice B has both heads and, in the next line, its two items.
                Assert.Equal(new[] { "B", "R" }, Rechnungen("B" + e).Rows.Cast<DataRow>().Select(z => (string)z["CH_TYP_RB"]));
                Assert.Equal(new[] { 10.00m, 5.00m }, Positionen("B" + e).Rows.Cast<DataRow>().Select(z => (decimal)z["GPREIS"]));
            }
        }

        [Fact]
        public void BTC_Kostenstelle_NAD_DP_MitVierElementen()
        {
            string e = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // NAD+DP nur mit Kostenstelle (vier Elemente, ohne Nutzer in Element 4).
                u.Datei("K" + e + ".BTC", BTC_Datei(BTC_Rechnung(1, "A" + e, "380", "10.00").Replace("'LIN+3++", "'NAD+DP+KST" + e + "+X'LIN+3++")));
                u.Verarbeite("BTC");
                Assert.True(File.Exists(Path.Combine(u.ELFE, "K" + e + ".KTC")));
                // The items are still 10.00 and 5.00, so the inserted NAD does not disturb
                // reading.
                Assert.Equal(new[] { 10.00m, 5.00m }, Positionen(e).Rows.Cast<DataRow>().Select(z => (decimal)z["GPREIS"]));
            }
        }

        [Fact]
        public void BTC_Rabatt_MOA8_WirdEinmalAlsBelegGebucht()
        {
            string e = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // Rabatt (MOA 8) auf Stufe 3 wird sofort als Beleg gebucht, an UNS nicht noch einmal;
                // der Lizenz-Stand-in (ECO, 0 im Monat) weist ihn ab und zählt ihn im Log.
                u.Datei("R" + e + ".BTC", BTC_Datei(BTC_Rechnung(1, "A" + e, "380", "10.00").Replace("'UNS+S'", "'LIN+4++X:ZZ+3'MOA+8:1.00'UNS+S'")));
                u.Verarbeite("BTC");
                Assert.Contains("die Eco 0 Version", u.LogText());
                // The log shows one B head and one R head counted alongside the rejection.
                Assert.Contains("(B:1|R:1|", u.LogText());
            }
        }

        [Fact]
        public void BTC_Gutschrift_Negativ_und_Duplikat()
        {
            string e = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // Credit 381 first, invoice 380 second, in one file.
                string inhalt = BTC_Datei(BTC_Rechnung(1, "A" + e, "381", "10.00"), BTC_Rechnung(2, "B" + e, "380", "10.00"));
                u.Datei("G" + e + ".BTC", inhalt);
                u.Verarbeite("BTC");
                Assert.True(File.Exists(Path.Combine(u.ELFE, "G" + e + ".KTC")));
                DataTable r = Rechnungen(e);
                // NETTO comes from the 15.00 total; the credit's sign turns it into -15.00.
                Assert.Equal(-15.00m, r.Select("CH_TYP_RB = 'R' AND RENU = 'A" + e + "'")[0]["NETTO"]);
                Assert.Equal(15.00m, r.Select("CH_TYP_RB = 'R' AND RENU = 'B" + e + "'")[0]["NETTO"]);
                // Both items of the credit are negated to -10.00 and -5.00, while those of the
                // next invoice keep their signs.
                Assert.Equal(new[] { -10.00m, -5.00m, 10.00m, 5.00m }, Positionen(e).Rows.Cast<DataRow>().Select(z => (decimal)z["GPREIS"]));

                // The same content under a new name is a duplicate and ends as .KTCDbV.
                u.Datei("D" + e + ".BTC", inhalt);
                u.Verarbeite("BTC");
                Assert.True(File.Exists(Path.Combine(u.ELFE, "D" + e + ".KTCDbV")));
                // Still four heads: B and R for each of the two invoices.
                Assert.Equal(4, Rechnungen(e).Rows.Count);
            }
        }
    }
}
