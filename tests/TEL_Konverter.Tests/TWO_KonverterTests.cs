/*
 * Tests the TWO converter with an EDIFACT INVOIC interchange of two messages: an invoice (BGM 380)
 * and a credit note (BGM 381), each with a group line and one detail position. After
 * Verarbeite("TWO") the tests check the renamed file in ELFE, the header and position rows, the
 * linked addresses and the detail text files in DETAIL. Other cases cover a duplicate file,
 * non-EDIFACT content and a position on LIN level 3.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace TEL_Konverter.Tests
{
    /// <summary>O2-Rechnungen (TWO_Konverter, *.TWO) mit Detailrechnungen.</summary>
    public class TWO_KonverterTests
    {
        /// <summary>
        /// The kto value appears in both invoice numbers (R-kto-1, R-kto-2) and in RFF+ADE, which
        /// the queries read back as FKTO. In each message VI4 carries the phone number, VI2 the
        /// position text and MOA+66 the amount.
        /// </summary>
        public static string Rechnungen(string kto) =>
            "UNA:+.? 'UNB+UNOC:4+O2DEX:14+KUNDE+251212:1650+REF0001'" +
            "UNH+1+INVOIC:D:99B:UN'BGM+380+R-" + kto + "-1+9'DTM+3:20251212:102'DTM+155:20251101:102'DTM+156:20251130:102'DTM+13:20260101:102'PAI+::30'RFF+ADE:" + kto + "'RFF+IT:K" + kto + "'" +
            "NAD+SE+O2ID+Telefonica Germany++Georg-Brauchle-Ring 50+Muenchen++80992+DE'NAD+IV+K4711+Muster GmbH++Hauptstr 1+Berlin++10115+DE'CUX+2:EUR:4'TAX+1+VAT+++:::19'" +
            "LIN+1++1:SRV++1'IMD+F++:GRP::Monatliche Entgelte'LIN+2++2:SRV++2'IMD+F++:VI4::01761234567'IMD+F++:VI2::Grundgebuehr Tarif S'MOA+66:12.50'UNS+S'" +
            "MOA+125:12.50'MOA+124:2.38'MOA+77:14.88'MOA+9:14.88'UNT+25+1'" +
            "UNH+2+INVOIC:D:99B:UN'BGM+381+R-" + kto + "-2+9'DTM+3:20251212:102'DTM+155:20251101:102'DTM+156:20251130:102'RFF+ADE:" + kto + "'RFF+IT:K" + kto + "'" +
            "NAD+SE+O2ID+Telefonica Germany++Georg-Brauchle-Ring 50+Muenchen++80992+DE'NAD+IV+K4712+Beispiel AG++Nebenweg 2+Hamburg++20095+DE'CUX+2:EUR:4'TAX+1+VAT+++:::19'" +
            "LIN+1++1:SRV++1'IMD+F++:GRP::Gutschriften'LIN+2++2:SRV++2'IMD+F++:VI4::01769876543'IMD+F++:VI2::Gutschrift Tarif'MOA+66:5.00'UNS+S'" +
            "MOA+125:5.00'MOA+124:0.95'MOA+77:5.95'MOA+9:5.95'UNT+24+2'UNZ+2+REF0001'";

        [Fact]
        public void Rechnungen_GutschriftUndDetailrechnungen()
        {
            using (var u = new Testumgebung())
            {
                string kto = "T" + Testumgebung.Eindeutig();
                // Freitext über 110 und Positionstext über 60 Zeichen ohne Leerzeichen.
                string ftx = "Hinweis" + new string('Y', 113), lang = "Grundgebuehr" + new string('X', 58);
                // Replace acts on every match, so the FTX goes into both messages, while the
                // position text only appears in the first one.
                u.Datei(kto + ".TWO", Rechnungen(kto).Replace("'CUX+", "'FTX+INV+++" + ftx + "'CUX+").Replace("Grundgebuehr Tarif S", lang));
                u.Verarbeite("TWO");

                // The input .TWO ends as .KWO.
                Assert.True(File.Exists(Path.Combine(u.ELFE, kto + ".KWO")));
                Assert.Contains("erfolgreich Eingelesen", u.LogText());
                Assert.Empty(u.Meldungen);
                // Rechnung und Gutschrift (BGM 381: negatives Vorzeichen) mit Jahr und Monat aus DTM+155.
                var dt = Testumgebung.Abfrage("SELECT k.RENU, k.CH_RECHJAHR, k.CH_RECHMONAT, g.BRUTTO FROM RECH_JJJJ_KENNUNG k JOIN RECH_JJJJ_GEBUEHREN g ON g.RECH_ID = k.ID_RECH WHERE k.FKTO = @p0 AND k.CH_TYP_RB = 'R' ORDER BY k.RENU", kto);
                Assert.Equal(2, dt.Rows.Count);
                // DTM+155 is 20251101, giving year 2025 and month 11.
                Assert.Equal(new object[] { "R-" + kto + "-1", "2025", "11", 14.88m }, dt.Rows[0].ItemArray);
                Assert.Equal(-5.95m, dt.Rows[1]["BRUTTO"]);
                // Die Rechnungsdaten verweisen auf die Adressen aus NAD+IV und NAD+BY.
                Assert.Equal(2, Testumgebung.Abfrage("SELECT d.ADRESSE_ID FROM RECH_JJJJ_DATEN d JOIN RECH_JJJJ_KENNUNG k ON k.ID_RECH = d.RECH_ID WHERE k.RENU STARTING WITH @p0 AND k.CH_TYP_RB = 'R' AND d.ADRESSE_ID > 0", "R-" + kto).Rows.Count);
                Assert.Equal(new object[] { "Muster GmbH", "Beispiel AG" }, Testumgebung.Abfrage("SELECT a.VC_NAME FROM RECH_JJJJ_DATEN d JOIN RECH_JJJJ_KENNUNG k ON k.ID_RECH = d.RECH_ID JOIN DATEN_ADRESSE a ON a.ID_ADRESE = d.ADRESSE_ID WHERE k.RENU STARTING WITH @p0 AND k.CH_TYP_RB = 'R' ORDER BY k.RENU", "R-" + kto).Rows.Cast<System.Data.DataRow>().Select(z => z[0]));
                // Die Position der zweiten Nachricht gehört nicht zur ersten Rechnung.
                var epos = Testumgebung.Abfrage("SELECT k.RENU FROM EPOS e JOIN RECH_JJJJ_KENNUNG k ON k.ID_RECH = e.RECH_ID WHERE e.FKTO = '01769876543' AND k.BKTO_ID = (SELECT ID_BKTO FROM STAM_BKTO WHERE VC_NAME = @p0)", kto);
                Assert.Equal("R-" + kto + "-2", Assert.Single(epos.Rows.Cast<System.Data.DataRow>())[0]);
                // Each message yields one file of each kind, two per prefix.
                foreach (string s in new[] { "DECKBLATT_", "ALLES_", "BELEG_" })
                    Assert.Equal(2, Directory.GetFiles(u.DETAIL, s + kto + "_*").Length);
                string text = string.Concat(Directory.GetFiles(u.DETAIL).Select(File.ReadAllText));
                // The 120-character free text is split after 110 characters with a line break.
                Assert.Contains(ftx.Substring(0, 110) + System.Environment.NewLine + ftx.Substring(110), text);
                Assert.Contains(lang.Substring(0, 60), text);
                // The 70-character position text continues on a line indented by 12 spaces, with
                // its last 10 characters.
                Assert.Contains("            " + lang.Substring(60), text);
            }
        }

        [Fact]
        public void Duplikat_KeinEdifact_EcoGrenze()
        {
            using (var u = new Testumgebung())
            {
                string kto = "T" + Testumgebung.Eindeutig();
                u.Datei(kto + ".TWO", Rechnungen(kto));
                u.Verarbeite("TWO");
                // Dieselbe Datei ein zweites Mal: Duplikat, keine neuen Zeilen.
                u.Datei(kto + ".TWO", Rechnungen(kto));
                // This content has no UNA, so it takes the non-EDIFACT path.
                u.Datei("K" + kto + ".TWO", "Das ist kein EDIFACT");
                u.Verarbeite("TWO");

                // The repeated file ends as .KWODbV and adds no rows, so the count stays 2.
                Assert.True(File.Exists(Path.Combine(u.ELFE, kto + ".KWODbV")));
                Assert.Equal(2, Testumgebung.Abfrage("SELECT ID_RECH FROM RECH_JJJJ_KENNUNG WHERE FKTO = @p0 AND CH_TYP_RB = 'R'", kto).Rows.Count);
                // The non-EDIFACT file keeps its name plus .crypt.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "K" + kto + ".TWO.crypt")));
                // Ein Beleg (LIN-Ebene 3) überschreitet die ECO-Grenze der Lizenz (Stand-in: 0).
                u.Datei("E" + kto + ".TWO", Rechnungen("E" + kto).Replace("LIN+2++2:SRV++2", "LIN+3++2:SRV++3"));
                u.Verarbeite("TWO");
                // A file stopped at the ECO limit ends as .KWOECO.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "E" + kto + ".KWOECO")));
                Assert.Contains("Grenze für die Eco 0 Version überschritten", u.LogText());
            }
        }
    }
}
