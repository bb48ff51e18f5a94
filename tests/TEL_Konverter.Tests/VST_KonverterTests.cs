/*
 * Feeds Versatel EDIFACT INVOIC text through the VST and VST_EVN conversion runs. It then checks
 * the renamed files in u.ELFE, the log, u.Meldungen, the detail files and the database rows. Each
 * test writes an input file with u.Datei, starts a run with u.Verarbeite and a type key, and
 * queries by an account string built from Testumgebung.Eindeutig. Rechnungen and Verbindungen
 * build the inputs with that account spliced into party, reference and line fields. Tests alter
 * those inputs with string Replace before writing them.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace TEL_Konverter.Tests
{
    /// <summary>1&amp;1 Versatel: Rechnungen (VST_Konverter, *.VST) und Einzelverbindungen (VST_EVN_Konverter, *.EST).</summary>
    public class VST_KonverterTests
    {
        /// <summary>
        /// Builds one interchange with two INVOIC messages. The BGM 380 message totals 9.99 net,
        /// 1.90 tax and 11.89 gross, and the BGM 381 message totals 5.00, 0.95 and 5.95. The first
        /// line of the second message carries FK2 plus the account, so its position can be told
        /// apart from the first invoice's FK line.
        /// </summary>
        public static string Rechnungen(string kto) =>
            "UNA:+.? 'UNB+UNOC:4+VERSATEL+KUNDE+251215:1200+1'" +
            "UNH+VELI0001+INVOIC:D:99B:UN'BGM+380+R-" + kto + "-1+9'DTM+3:20251215:102'DTM+167:20251101:102'DTM+168:20251130:102'PAI+::30'RFF+IT:" + kto + "'RFF+CN:0301234567'" +
            "NAD+SE+VST01++1und1 Versatel GmbH+Musterstr 1+Duesseldorf++40000+DE'NAD+IV+" + kto + "++Muster GmbH+Hauptstr 1+Berlin++10115+DE'CUX+2:EUR:4'TAX+9+VAT+++:::19'" +
            "LIN+1++1:SRV++0'IMD+F++:::FK" + kto + "'LIN+2++2:SRV++1'LIN+3++3:SRV++2'IMD+C++1:161:91'LIN+4++4:SRV++3'IMD+C++:::PF-12345'IMD+F++:::Grundgebuehr'QTY+107:1:PCE'RFF+ZZZ:REF1'FTX+ZZZ++Zusatztext'MOA+203:9.99'UNS+S'" +
            "MOA+79:9.99'MOA+125:9.99'MOA+124:1.90'MOA+77:11.89'MOA+9:11.89'UNT+32+VELI0001'" +
            "UNH+VELI0002+INVOIC:D:99B:UN'BGM+381+R-" + kto + "-2+9'DTM+3:20251215:102'DTM+167:20251101:102'DTM+168:20251130:102'RFF+IT:" + kto + "'" +
            "NAD+SE+VST01++1und1 Versatel GmbH+Musterstr 1+Duesseldorf++40000+DE'NAD+IV+" + kto + "++Beispiel AG+Nebenweg 2+Hamburg++20095+DE'CUX+2:EUR:4'TAX+9+VAT+++:::19'" +
            "LIN+1++1:SRV++0'IMD+F++:::FK2" + kto + "'LIN+2++2:SRV++1'LIN+3++3:SRV++2'IMD+C++2:161:91'LIN+4++4:SRV++3'IMD+F++:::Verbindungen'QTY+107:3:PCE'MOA+203:5.00'UNS+S'" +
            "MOA+79:5.00'MOA+125:5.00'MOA+124:0.95'MOA+77:5.95'MOA+9:5.95'UNT+27+VELI0002'UNZ+2+1'";

        /// <summary>
        /// Builds one BGM 130 message with two calls from 0301234567: 120 seconds for 0.12 on 10
        /// Nov to Hamburg, and 60 seconds for 0.19 on 11 Nov to a mobile number. The footer carries
        /// 0.31.
        /// </summary>
        public static string Verbindungen(string kto) =>
            "UNA:+.? 'UNB+UNOC:4+VERSATEL+KUNDE+251215:1200+1'UNH+VELE0001+INVOIC:D:99B:UN'BGM+130+" + kto + "'DTM+3:20251130:102'DTM+168:20251130:102'CUX+2:EUR:4'" +
            "LIN+1++1:SRV++0'IMD+F++:::FK" + kto + "'LIN+2++2:SRV++1'IMD+F++:::0301234567'LIN+3++3:SRV++2'IMD+F++:::VERSATEL'" +
            "LIN+4++4:SRV++3'IMD+F++:::Inland Festnetz'PIA+1+ZONE1'DTM+163:20251110123000:204'DTM+48:120:807'QTY+107:120:SEC'MOA+203:0.12'LOC+1+0301234567::0401234567:040'LOC+8+0401234567:::Hamburg'" +
            "LIN+5++5:SRV++3'IMD+F++:::Inland Mobil'PIA+1+ZONE2'DTM+163:20251111090000:204'DTM+48:60:807'QTY+107:60:SEC'MOA+203:0.19'LOC+1+0301234567::01701234567:0170'LOC+8+01701234567:::Mobilfunk'" +
            "UNS+S'MOA+77:0.31'UNT+31+VELE0001'UNZ+1+1'";

        [Fact]
        public void Rechnungen_GutschriftUndDetailrechnungen()
        {
            using (var u = new Testumgebung())
            {
                string kto = "V" + Testumgebung.Eindeutig();
                // Ein Positionstext über 60 Zeichen ohne Leerzeichen; Steuersatz im Fuß mit Dezimalpunkt.
                string lang = "Grundgebuehr" + new string('X', 58);
                // The first Replace swaps the 12-character item text for a 70-character one. The
                // second adds a footer TAX segment only after the first message's tax amount,
                // since MOA+124:1.90 occurs once in Rechnungen.
                u.Datei(kto + ".VST", Rechnungen(kto).Replace("IMD+F++:::Grundgebuehr'", "IMD+F++:::" + lang + "'").Replace("MOA+124:1.90'", "MOA+124:1.90'TAX+3+VAT+++:::19.00'"));
                u.Verarbeite("VST");

                Assert.True(File.Exists(Path.Combine(u.ELFE, kto + ".KST")));
                Assert.Contains("erfolgreich Eingelesen", u.LogText());
                Assert.Empty(u.Meldungen);
                // Rechnung und Gutschrift (BGM 381: negatives Vorzeichen), Monat aus DTM+167.
                var dt = Testumgebung.Abfrage("SELECT k.RENU, k.CH_RECHJAHR, k.CH_RECHMONAT, g.BRUTTO FROM RECH_JJJJ_KENNUNG k JOIN RECH_JJJJ_GEBUEHREN g ON g.RECH_ID = k.ID_RECH WHERE k.RENU STARTING WITH @p0 AND k.CH_TYP_RB = 'R' ORDER BY k.RENU", "R-" + kto);
                Assert.Equal(2, dt.Rows.Count);
                // The first row is the 380 invoice: year 2025 and month 11 come from DTM+167
                // 20251101, and gross 11.89 comes from MOA+77.
                Assert.Equal(new object[] { "R-" + kto + "-1", "2025", "11", 11.89m }, dt.Rows[0].ItemArray);
                // ORDER BY RENU puts suffix -2 second; the 381 message's gross of 5.95 is stored
                // as -5.95.
                Assert.Equal(-5.95m, dt.Rows[1]["BRUTTO"]);
                // Die Rechnungsdaten verweisen auf die Adressen aus NAD+IV und NAD+BY.
                Assert.Equal(2, Testumgebung.Abfrage("SELECT d.ADRESSE_ID FROM RECH_JJJJ_DATEN d JOIN RECH_JJJJ_KENNUNG k ON k.ID_RECH = d.RECH_ID WHERE k.RENU STARTING WITH @p0 AND k.CH_TYP_RB = 'R' AND d.ADRESSE_ID > 0", "R-" + kto).Rows.Count);
                // Names come back in RENU order, so Muster GmbH belongs to the first message's
                // NAD+IV and Beispiel AG to the second.
                Assert.Equal(new object[] { "Muster GmbH", "Beispiel AG" }, Testumgebung.Abfrage("SELECT a.VC_NAME FROM RECH_JJJJ_DATEN d JOIN RECH_JJJJ_KENNUNG k ON k.ID_RECH = d.RECH_ID JOIN DATEN_ADRESSE a ON a.ID_ADRESE = d.ADRESSE_ID WHERE k.RENU STARTING WITH @p0 AND k.CH_TYP_RB = 'R' ORDER BY k.RENU", "R-" + kto).Rows.Cast<System.Data.DataRow>().Select(z => z[0]));
                // Die Position der zweiten Nachricht gehört zur zweiten Rechnung.
                var epos = Testumgebung.Abfrage("SELECT k.RENU FROM EPOS e JOIN RECH_JJJJ_KENNUNG k ON k.ID_RECH = e.RECH_ID WHERE e.FKTO = @p0", "FK2" + kto);
                // Assert.Single fails if FK2 matched no position or several, for example one
                // attached to each invoice.
                Assert.Equal("R-" + kto + "-2", Assert.Single(epos.Rows.Cast<System.Data.DataRow>())[0]);
                // One file of each kind per invoice, so two of each for the two messages.
                foreach (string s in new[] { "Deckblatt_", "ALLES_", "BELEG_" })
                    Assert.Equal(2, Directory.GetFiles(u.DETAIL, s + kto + "_*").Length);
                string text = string.Concat(Directory.GetFiles(u.DETAIL).Select(File.ReadAllText));
                // The 70-character text is wrapped at 60: the first 60 characters appear
                // unchanged.
                Assert.Contains(lang.Substring(0, 60), text);
                // The remaining 10 X characters appear on a continuation line indented by twelve
                // spaces.
                Assert.Contains("            " + lang.Substring(60), text);
                // The footer rate 19.00 must be read with a decimal point; read as a thousands
                // separator it would become 1900, printed as 1.900,00.
                Assert.DoesNotContain("1.900,00", text);
            }
        }

        [Fact]
        public void Verbindungen_UndAbgabeVonEinzelverbindungsdateien()
        {
            using (var u = new Testumgebung())
            {
                string kto = "W" + Testumgebung.Eindeutig();
                // Eine Einzelverbindungsdatei (BGM 130) unter *.VST gibt der Rechnungskonverter als .EST ab.
                u.Datei(kto + ".VST", Verbindungen(kto));
                u.Verarbeite("VST");
                // The BGM 130 content sent as .VST is handed over under .EST instead of being
                // converted as an invoice.
                Assert.True(File.Exists(Path.Combine(u.ELFE, kto + ".EST")));

                // No input is written between the two runs, so this run works on the .EST handed
                // over above and finishes it as .ZST.
                u.Verarbeite("VST_EVN");
                Assert.True(File.Exists(Path.Combine(u.ELFE, kto + ".ZST")));
                Assert.Empty(u.Meldungen);
                var evn = Testumgebung.Abfrage("SELECT ZIELNUMMER, BETRAG, DAUER, CH_RECHJAHR, CH_RECHMONAT, CH_ZIELORT FROM EVN WHERE KUNDENNUMMER = @p0 ORDER BY DA_DATUM", kto);
                Assert.Equal(2, evn.Rows.Count);
                // Rows are ordered by DA_DATUM, so the 10 Nov call comes first. Its 120 seconds
                // are stored as DAUER 2.0, year and month come from the 20251130 dates, and the
                // place comes from LOC+8.
                Assert.Equal(new object[] { "0401234567", 0.12m, 2.0, "2025", "11", "Hamburg" }, evn.Rows[0].ItemArray);

                // Dieselbe Datei noch einmal: Duplikat, keine neuen Verbindungen.
                u.Datei(kto + ".EST", Verbindungen(kto));
                u.Verarbeite("VST_EVN");
                // The repeated file ends as .ZSTDbV and the count stays at 2, so the second
                // delivery adds no connections.
                Assert.True(File.Exists(Path.Combine(u.ELFE, kto + ".ZSTDbV")));
                Assert.Equal(2, Testumgebung.Abfrage("SELECT ID_EVN FROM EVN WHERE KUNDENNUMMER = @p0", kto).Rows.Count);
            }
        }

        [Fact]
        public void Verbindungen_MitKurzenKopfadressen()
        {
            using (var u = new Testumgebung())
            {
                string kto = "X" + Testumgebung.Eindeutig();
                // NAD nur mit Partei-Id; Anschrift aus vier Teilen mit Land: Ort ist der Teil vor PLZ und Land.
                u.Datei(kto + ".EST", Verbindungen(kto).Replace("CUX+2:EUR:4'", "NAD+IV+" + kto + "'NAD+SE+VST01+Versatel " + kto + ":Duesseldorf:40000:DE'CUX+2:EUR:4'"));
                // The file is written directly as .EST, so only the EVN run is needed.
                u.Verarbeite("VST_EVN");
                Assert.True(File.Exists(Path.Combine(u.ELFE, kto + ".ZST")));
                // The city is the second of the four colon-separated parts of NAD+SE, the part
                // just before 40000 and DE.
                Assert.Equal("Duesseldorf", Testumgebung.Abfrage("SELECT VC_ORT FROM DATEN_ADRESSE WHERE VC_NAME = @p0", "Versatel " + kto).Rows[0][0]);
            }
        }
    }
}
