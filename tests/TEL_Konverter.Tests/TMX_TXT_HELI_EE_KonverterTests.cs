/*
 * Tests the TMX, TXT, HELI and EE converters end to end. Each test writes an input file into a
 * fresh Testumgebung, runs Verarbeite with the module key, and then checks three things: the
 * renamed file in ELFE, the log text, and the rows found by parameterised Firebird queries. The
 * input helpers splice a suffix from Testumgebung.Eindeutig into customer, account and invoice
 * numbers, so the queries only match rows from the current test. In the duplicate tests the first
 * file must be fully processed before the same content is written again, because duplicates are
 * detected against that earlier run.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace TEL_Konverter.Tests
{
    /// <summary>TeleMaxX (TMX), TeleMaxX-EVN (TXT), HeliNet (HELI) und EinsEnergie (EE) über VerarbeiteCSVDaten wie Main.</summary>
    public class TMX_TXT_HELI_EE_KonverterTests
    {
        /// <summary>
        /// Returns the first row of the result, so it throws when the query finds nothing; the
        /// asserts that use it therefore also check that the row exists.
        /// </summary>
        internal static DataRow Zeile(string sql, params object[] p) => Testumgebung.Abfrage(sql, p).Rows[0];
        /// <summary>
        /// Reads the first column of the first row and is meant for SELECT COUNT(*);
        /// Convert.ToInt32 accepts whatever integer type the provider returns for the count.
        /// </summary>
        internal static int Anzahl(string sql, params object[] p) => Convert.ToInt32(Zeile(sql, p)[0]);

        /// <summary>Datei liegt unter ihrem Endnamen in ELFE, das Log erzählt den Lauf, keine Meldung, nichts in DETAIL.</summary>
        internal static void Fertig(Testumgebung u, string strEndname)
        {
            // The failure message lists every file in ELFE, so a wrong end name shows what the
            // converter produced instead.
            Assert.True(File.Exists(Path.Combine(u.ELFE, strEndname)), string.Join(",", Directory.GetFiles(u.ELFE)));
            Assert.Contains("Beginne mit dem CSV-Konvertieren", u.LogText());
            // The success line names the end name, which ties the log entry to this particular
            // file.
            Assert.Contains(strEndname + " erfolgreich Eingelesen", u.LogText());
            Assert.Empty(u.Meldungen);
            // None of these formats writes detail files, so anything in DETAIL means a wrong
            // branch was taken.
            Assert.Empty(Directory.GetFiles(u.DETAIL));
        }

        /// <summary>
        /// The header has 15 semicolon-separated columns ending in \r; TMX_Zeile must produce its
        /// fields in exactly this order.
        /// </summary>
        const string TMX_Kopf = "Kundennummer;Rechnungsnummer;Vertragsnummer;Rechnungsdatum;Belegart;Menge;Einzelpreis;Gesamtpreis;USt-Satz;F9;F10;Artikel;Bezeichnung;Kundenkonto;Zeitraum\r";
        /// <summary>
        /// With z = "1230", k = "A", re = "-1" the line starts "A1230;RE-1230-1;V-1;31.10.2025;".
        /// The artikel value is also used to build the Bezeichnung "Position " + artikel, which the
        /// long-text test replaces.
        /// </summary>
        static string TMX_Zeile(string z, string k, string re, string art, string menge, string ep, string gp, string artikel) =>
            k + z + ";RE-" + z + re + ";V-1;31.10.2025;" + art + ";" + menge + ";" + ep + ";" + gp + ";19;;;" + artikel + ";Position " + artikel + ";;01.10.2025 - 31.10.2025\r";

        [Fact]
        public void TMX_Rechnungen_Gebuehrengruppen_und_Gutschrift()
        {
            using (var u = new Testumgebung())
            {
                // Das Konto endet nicht auf "B" (das der Konverter als "R" speichert).
                string z = Testumgebung.Eindeutig() + "0";
                // Three lines belong to invoice RE-z-1 under customer A (two charges and a
                // credit); one line is invoice RE-z-2 under customer B.
                u.Datei("TMX_" + z + ".TSV", TMX_Kopf
                    + TMX_Zeile(z, "A", "-1", "Rechnung", "1", "25.00", "25.00", "4711-1")
                    + TMX_Zeile(z, "A", "-1", "Rechnung", "2", "5.50", "11.00", "4712-2")
                    + TMX_Zeile(z, "A", "-1", "Gutschrift", "1", "-5.00", "-5.00", "4713-6")
                    + TMX_Zeile(z, "B", "-2", "Rechnung", "1", "40.00", "40.00", "4714"));
                u.Verarbeite("TMX");

                // The input ends in .TSV and the processed file is renamed to .KSV.
                Fertig(u, "TMX_" + z + ".KSV");
                // The invoice header is stored with type B and the account "TMX" plus the customer
                // number; year and month come from the Rechnungsdatum 31.10.2025.
                DataRow k = Zeile("SELECT CH_TYP_RB, FKTO, DA_RECHDATUM, CH_RECHJAHR, CH_RECHMONAT FROM RECH_JJJJ_KENNUNG WHERE RENU = @p0", "RE-" + z + "-1");
                Assert.Equal("B", k[0]);
                Assert.Equal("TMXA" + z, k[1]);
                Assert.Equal(new DateTime(2025, 10, 31), k[2]);
                Assert.Equal("2025", k[3]);
                Assert.Equal("10", k[4]);
                // The Gutschrift line is also stored as a position, so all four input lines appear
                // in EPOS.
                Assert.Equal(4, Anzahl("SELECT COUNT(*) FROM EPOS WHERE KUNDENNR IN (@p0, @p1)", "A" + z, "B" + z));
                // Die Gutschrift-Zeile zählt zur vorigen Rechnung; Gruppe = Zahl hinter dem "-", ohne "-" Gruppe 3.
                DataRow g = Zeile("SELECT G.FIX, G.VAR, G.GUTSCHRIFT, G.NETTO, G.UST, G.EIN FROM RECH_JJJJ_GEBUEHREN G JOIN RECH_JJJJ_KENNUNG K ON K.ID_RECH = G.RECH_ID WHERE K.RENU = @p0", "RE-" + z + "-1");
                // Traced through invoice -1: 4711-1 gives FIX 25, 4712-2 gives VAR 11 (2 × 5.50),
                // 4713-6 gives GUTSCHRIFT -5. NETTO is 25 + 11 - 5 = 31 and UST is 31 × 0.19 =
                // 5.89. EIN stays 0 because every article of this invoice carries a group.
                Assert.Equal(new[] { 25m, 11m, -5m, 31m, 5.89m, 0m }, new[] { (decimal)g[0], (decimal)g[1], (decimal)g[2], (decimal)g[3], (decimal)g[4], (decimal)g[5] });
                // Article 4714 has no "-", so its 40.00 lands in EIN for invoice -2.
                Assert.Equal(40m, (decimal)Zeile("SELECT G.EIN FROM RECH_JJJJ_GEBUEHREN G JOIN RECH_JJJJ_KENNUNG K ON K.ID_RECH = G.RECH_ID WHERE K.RENU = @p0", "RE-" + z + "-2")[0]);
                // VONDATE is the start of the Zeitraum "01.10.2025 - 31.10.2025".
                Assert.Equal(new DateTime(2025, 10, 1), Zeile("SELECT D.VONDATE FROM RECH_JJJJ_DATEN D JOIN RECH_JJJJ_KENNUNG K ON K.ID_RECH = D.RECH_ID WHERE K.RENU = @p0", "RE-" + z + "-2")[0]);
            }
        }

        [Fact]
        public void TMX_LeereMengeUndEinzelpreis_LangerText()
        {
            using (var u = new Testumgebung())
            {
                string z = Testumgebung.Eindeutig();
                string text = "Anschluss Premium mit Flatrate und Zusatzoptionen fuer das Buero in der Zentrale";
                // Menge and Einzelpreis are empty and the Bezeichnung is replaced by an
                // 83-character text, exercising both the empty-number path and the text wrap.
                u.Datei("TMX_" + z + ".TSV", TMX_Kopf + TMX_Zeile(z, "A", "-1", "Rechnung", "", "", "12.00", "4711-1").Replace("Position 4711-1", text));
                u.Verarbeite("TMX");

                Fertig(u, "TMX_" + z + ".KSV");
                DataRow p = Zeile("SELECT ID_EPOS, MENGE, EPREIS, GPREIS, TEXT FROM EPOS WHERE KUNDENNR = @p0", "A" + z);
                // Empty Menge and Einzelpreis are stored as 0, while the Gesamtpreis 12.00 is
                // kept; MENGE goes through Convert.ToDecimal because its column type may not be
                // decimal.
                Assert.Equal(new[] { 0m, 0m, 12m }, new[] { Convert.ToDecimal(p[1]), (decimal)p[2], (decimal)p[3] });
                // Die ersten 35 Zeichen im TEXT, der Rest an Leerzeichen umbrochen als Zusatztexte.
                Assert.Equal(text.Substring(0, 35), p[4]);
                // The extra texts are read in IN_POSITION order, so the join below rebuilds the
                // remainder in sequence.
                var zusatz = Testumgebung.Abfrage("SELECT VC_TEXT FROM EPOS_TEXT WHERE EPOS_ID = @p0 ORDER BY IN_POSITION", p[0]).Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray();
                // Joining with single spaces reproduces the remainder only if every break sits at
                // a space and drops exactly that one space.
                Assert.Equal(text.Substring(35), string.Join(" ", zusatz));
                // The remainder needs more than one extra line, and no line may exceed the
                // 35-character limit of TEXT.
                Assert.True(zusatz.Length > 1 && zusatz.All(t => t.Length <= 35));
            }
        }

        [Fact]
        public void TMX_DieselbeDateiZweimal_istDuplikat()
        {
            using (var u = new Testumgebung())
            {
                string z = Testumgebung.Eindeutig();
                string inhalt = TMX_Kopf + TMX_Zeile(z, "A", "-1", "Rechnung", "1", "25.00", "25.00", "4711-1");
                u.Datei("TMX_" + z + ".TSV", inhalt);
                u.Verarbeite("TMX");
                // Identical name and content as the first run; the converter must recognise it
                // from the earlier registration.
                u.Datei("TMX_" + z + ".TSV", inhalt);
                u.Verarbeite("TMX");

                // The duplicate ends as .KSVDbV instead of .KSV.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "TMX_" + z + ".KSVDbV")));
                // No second position is written for the duplicate.
                Assert.Equal(1, Anzahl("SELECT COUNT(*) FROM EPOS WHERE KUNDENNR = @p0", "A" + z));
            }
        }

        [Fact]
        public void TXT_Verbindungen_Dauer_Betrag_und_Abrechnungsmonat()
        {
            using (var u = new Testumgebung())
            {
                string z = Testumgebung.Eindeutig();
                // Three key/value lines carry customer, invoice and period, followed by a column
                // header and three calls. The second call has a two-digit year and the third an
                // empty Betrag.
                u.Datei("TXT_" + z + ".TXT", "Kundennr;K" + z + "\nRechnungsnr;RE-" + z + "\nAbrechnungszeitraum;01.10.2025 - 31.10.2025\n"
                    + "Rufnummer;Datum;Uhrzeit;Zielrufnummer;Zielort;Zielnetz;Dauer;Betrag\n"
                    + "030111222;01.10.2025;10:15:00;0301234567;Berlin;Festnetz;00:02:30;0.05\n"
                    + "030111222;02.11.25;11:00:00;01711234567;Mobilfunk;D2;01:02:30;0.90\n"
                    + "030111333;03.10.2025;09:30:15;069987654;Frankfurt;Festnetz;00:01:00;\n");
                u.Verarbeite("TXT");

                // The input .TXT ends as .ZXT.
                Fertig(u, "TXT_" + z + ".ZXT");
                // Ordering by DA_DATUM makes row 0 the 01.10 call, row 1 the 03.10 call and row 2
                // the 02.11.25 call.
                DataTable t = Testumgebung.Abfrage("SELECT FKTO, CH_RECHJAHR, CH_RECHMONAT, DA_DATUM, DAUER, BETRAG, CH_ZIELORT, CH_ORTSNETZ FROM EVN WHERE KUNDENNUMMER = @p0 ORDER BY DA_DATUM", "K" + z);
                Assert.Equal(3, t.Rows.Count);
                // FKTO holds the Rufnummer; Dauer 00:02:30 becomes 2.5 minutes.
                Assert.Equal(new object[] { "030111222", "2025", "10", new DateTime(2025, 10, 1), 2.5, 0.05m, "Berlin", "Festnetz" }, t.Rows[0].ItemArray);
                // Zweistelliges Jahr: 20 davor; Dauer hh:mm:ss in Minuten; leerer Betrag = 0.
                Assert.Equal(new object[] { "2025", "11", 62.5, 0.90m }, new[] { t.Rows[2][1], t.Rows[2][2], t.Rows[2][4], t.Rows[2][5] });
                // The 03.10 call has an empty Betrag, stored as 0.
                Assert.Equal(0m, t.Rows[1][5]);
                // Every EVN row is linked to the imported file, so all three calls count.
                Assert.Equal(3, Anzahl("SELECT COUNT(*) FROM EVN_JJJJ_EDI_DATEI D JOIN EVN E ON E.ID_EVN = D.EVN_ID WHERE E.KUNDENNUMMER = @p0", "K" + z));
            }
        }

        /// <summary>
        /// Builds 23 quoted, comma-separated fields: the customer, the account "FK" + customer, the
        /// invoice, and the article in field 4. The price follows in fields 8 and 9, the period in
        /// 14, the group in 15 and the phone number in 23. A non-empty faellig appends a 24th
        /// field, which must start with a comma.
        /// </summary>
        static string HELI_Zeile(string z, string k, string re, string art, string gp, string periode, string gruppe, string faellig = "") =>
            "\"" + k + z + "\",\"FK" + k + z + "\",\"RE-" + z + re + "\",\"" + art + "\",\"1\",\"2\",\"Text " + art + "\",\"" + gp + "\",\"" + gp + "\",\"19\",\"\",\"01.07.2025\",\"31.07.2025\",\""
            + periode + "\",\"" + gruppe + "\",\"Zusatz\",\"\",\"\",\"\",\"\",\"EUR\",\"Stk\",\"030" + z + "\"" + faellig + "\r\n";

        [Fact]
        public void HELI_Positionen_Rechnungsdaten_und_Faelligkeit()
        {
            using (var u = new Testumgebung())
            {
                // Endet nicht auf B: ein B am Ende des Kontos speichert der Konverter als R.
                string z = Testumgebung.Eindeutig() + "0";
                // Prices use a decimal comma; the second line adds a due date; the third is a
                // negative amount on invoice -2.
                u.Datei("HELI_" + z + ".TXT", HELI_Zeile(z, "A", "-1", "A100", "10,00", "0725", "GEB")
                    + HELI_Zeile(z, "A", "-1", "A200", "1,20", "0725", "VER", ",\"15.08.2025\"")
                    + HELI_Zeile(z, "B", "-2", "A100", "-3,50", "0725", "RAB"));
                u.Verarbeite("HELI");

                // The input .TXT ends as .KXT.
                Fertig(u, "HELI_" + z + ".KXT");
                // The join to EPOS_CTGGRUPPE exposes the group key stored for each position's
                // group text.
                DataTable t = Testumgebung.Abfrage("SELECT E.ARTIKELNR, E.GPREIS, G.CH_GEBGRUPPE_IDS, K.FKTO, K.CH_RECHJAHR, K.CH_RECHMONAT, K.DA_RECHDATUM, E.RUFNUMMER FROM EPOS E JOIN RECH_JJJJ_KENNUNG K ON K.ID_RECH = E.RECH_ID "
                    + "JOIN EPOS_CTGGRUPPE G ON G.ID_EPOS_GEBGRUPPE = E.CH_GEBGRUPPE_ID WHERE K.RENU STARTING WITH @p0 ORDER BY K.RENU, E.ARTIKELNR", "RE-" + z);
                Assert.Equal(3, t.Rows.Count);
                // GEB maps to group "1", and year and month match the period "0725". The invoice
                // date is the end date 31.07.2025, and RUFNUMMER comes from field 23.
                Assert.Equal(new object[] { "A100", 10m, "1", "FKA" + z, "2025", "07", new DateTime(2025, 7, 31), "030" + z }, t.Rows[0].ItemArray);
                // VER maps to group "2" and "1,20" becomes 1.2.
                Assert.Equal(new object[] { 1.2m, "2" }, new[] { t.Rows[1][1], t.Rows[1][2] });
                // RAB maps to group "5" and the negative price keeps its sign.
                Assert.Equal(new object[] { -3.5m, "5" }, new[] { t.Rows[2][1], t.Rows[2][2] });
                // Rechnungsdaten je Rechnung; das 24. Feld ist die Fälligkeit.
                DataRow d = Zeile("SELECT D.KUNDENNR, D.VONDATE, D.BISDAT, D.FAELLIG FROM RECH_JJJJ_DATEN D JOIN RECH_JJJJ_KENNUNG K ON K.ID_RECH = D.RECH_ID WHERE K.RENU = @p0", "RE-" + z + "-1");
                // The invoice data take the customer from the "FK" account and the range from
                // fields 12 and 13.
                Assert.Equal(new object[] { "FKA" + z, new DateTime(2025, 7, 1), new DateTime(2025, 7, 31), new DateTime(2025, 8, 15) }, d.ItemArray);
            }
        }

        [Fact]
        public void HELI_Preise_MitDezimalpunkt_und_Tausenderpunkt()
        {
            using (var u = new Testumgebung())
            {
                string z = Testumgebung.Eindeutig() + "0";
                // Ein einzelner Punkt ist der Dezimalpunkt; neben einem Komma ist er Tausendertrenner.
                u.Datei("HELI_" + z + ".TXT", HELI_Zeile(z, "A", "-1", "A100", "12.50", "0725", "GEB") + HELI_Zeile(z, "A", "-1", "A200", "1.234,50", "0725", "VER"));
                u.Verarbeite("HELI");
                Fertig(u, "HELI_" + z + ".KXT");
                DataTable t = Testumgebung.Abfrage("SELECT E.GPREIS FROM EPOS E JOIN RECH_JJJJ_KENNUNG K ON K.ID_RECH = E.RECH_ID WHERE K.RENU = @p0 ORDER BY E.ARTIKELNR", "RE-" + z + "-1");
                // Ordered by article number, so A100 (12.5) comes before A200 (1234.5).
                Assert.Equal(new object[] { 12.5m, 1234.5m }, new[] { t.Rows[0][0], t.Rows[1][0] });
            }
        }

        [Fact]
        public void HELI_FehlerhafteRechnungsperiode_und_Duplikat()
        {
            using (var u = new Testumgebung())
            {
                string z = Testumgebung.Eindeutig();
                // The second line has the period "JULI", which contains no digit.
                u.Datei("HELI_" + z + ".TXT", HELI_Zeile(z, "A", "-1", "A100", "10,00", "0725", "GEB") + HELI_Zeile(z, "A", "-1", "A200", "1,20", "JULI", "VER"));
                u.Verarbeite("HELI");
                // Periode ohne Ziffer: Datei .FRP, ihre Registrierung gelöscht, Rest übersprungen.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "HELI_" + z + ".TXT.FRP")));
                Assert.Contains("Fehlerhafte Rechnungsperiode", u.LogText());
                // CONTAINING matches any registered file name that contains z.
                Assert.Equal(0, Anzahl("SELECT COUNT(*) FROM RECH_JJJJ_EDI_DATEI WHERE VC_DATEI CONTAINING @p0", z));
                // The first line was stored before the bad period was reached, so one position
                // remains.
                Assert.Equal(1, Anzahl("SELECT COUNT(*) FROM EPOS WHERE KUNDENNR = @p0", "A" + z));

                // A separate name with suffix D keeps this duplicate check apart from the .FRP
                // file above.
                u.Datei("HELI_" + z + "D.TXT", HELI_Zeile(z, "C", "-3", "A100", "10,00", "0725", "GEB"));
                u.Verarbeite("HELI");
                u.Datei("HELI_" + z + "D.TXT", HELI_Zeile(z, "C", "-3", "A100", "10,00", "0725", "GEB"));
                u.Verarbeite("HELI");
                // The repeated file ends as .KXTDbV.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "HELI_" + z + "D.KXTDbV")));
                // A run that loads no file reports "Keine Datei geladen." as a message.
                Assert.Contains(u.Meldungen, m => m.Contains("Keine Datei geladen."));
                Assert.Equal(1, Anzahl("SELECT COUNT(*) FROM EPOS WHERE KUNDENNR = @p0", "C" + z));
            }
        }

        /// <summary>
        /// Builds a '#'-separated B_ER header: the customer "KTO" + k + z + "-V", the period
        /// 03.2025 and the invoice number. The netto, ust and brutto sums follow the currency field
        /// EUR.
        /// </summary>
        static string EE_Kopf(string z, string k, string re, string netto, string ust, string brutto) =>
            "B_ER#1#KTO" + k + z + "-V#KTO" + k + z + "##03.2025######RE-" + z + re + "#####EinsEnergie Vertrieb und Service GmbH Chemnitz#EUR#" + netto + "#" + ust + "#" + brutto + "\n";
        /// <summary>
        /// Builds a D_ER position line: the contract account "VK-" + k + z, the text, the type
        /// (also used as "ART-" + type), the service range in March 2025, the quantity and the
        /// prices.
        /// </summary>
        static string EE_Pos(string z, string k, string text, string typ, string menge, string ep, string gp) =>
            "D_ER#VK-" + k + z + "##" + text + "#ART-" + typ + "##########" + typ + "#01.03.2025#31.03.2025#" + menge + "#####" + ep + "#" + gp + "#19#\n";

        [Fact]
        public void EE_Kopfsummen_Positionen_und_Rechnungsdaten()
        {
            using (var u = new Testumgebung())
            {
                string z = Testumgebung.Eindeutig();
                // The D_UST line after the first header sits between header and positions; invoice
                // -1 has two positions and invoice -2 a single discount.
                u.Datei("EE_" + z + ".REE", EE_Kopf(z, "A", "-1", "110.00", "20.90", "130.90") + "D_UST#1#19\n"
                    + EE_Pos(z, "A", "Grundpreis", "UmAccess", "1", "10.00", "10.00")
                    + EE_Pos(z, "A", "Arbeitspreis", "UmUsage", "400", "0.25", "100.00")
                    + EE_Kopf(z, "B", "-2", "-8.00", "-1.52", "-9.52")
                    + EE_Pos(z, "B", "Rabatt", "UmDiscount", "1", "-8.00", "-8.00"));
                u.Verarbeite("EE");

                // The input .REE ends as .KEE.
                Fertig(u, "EE_" + z + ".KEE");
                // Kopf: Rechnung Typ R mit den Summen hinter "EUR"; Gutschrift mit negativem Vorzeichen.
                DataRow r = Zeile("SELECT G.NETTO, G.UST, G.BRUTTO, K.CH_RECHJAHR, K.CH_RECHMONAT FROM RECH_JJJJ_GEBUEHREN G JOIN RECH_JJJJ_KENNUNG K ON K.ID_RECH = G.RECH_ID WHERE K.CH_TYP_RB = 'R' AND K.RENU = @p0", "RE-" + z + "-1");
                // The header sums are stored as given, with year and month from "03.2025".
                Assert.Equal(new object[] { 110m, 20.9m, 130.9m, "2025", "03" }, r.ItemArray);
                // A negative header brutto is stored with its sign.
                Assert.Equal(-9.52m, Zeile("SELECT G.BRUTTO FROM RECH_JJJJ_GEBUEHREN G JOIN RECH_JJJJ_KENNUNG K ON K.ID_RECH = G.RECH_ID WHERE K.CH_TYP_RB = 'R' AND K.RENU = @p0", "RE-" + z + "-2")[0]);
                // Positionen je Vertragskonto (Typ B), laufende Summen je Gebührengruppe.
                Assert.Equal(3, Anzahl("SELECT COUNT(*) FROM EPOS WHERE KUNDENNR IN (@p0, @p1)", "KTOA" + z, "KTOB" + z));
                // UmAccess feeds FIX (10) and UmUsage feeds VAR (400 × 0.25 = 100), giving NETTO
                // 110. BISDAT is the end of the service range. Since the next assert allows only
                // one row, MAX just reads that row.
                DataRow b = Zeile("SELECT MAX(G.FIX), MAX(G.VAR), MAX(G.NETTO), MAX(D.BISDAT) FROM RECH_JJJJ_GEBUEHREN G JOIN RECH_JJJJ_KENNUNG K ON K.ID_RECH = G.RECH_ID JOIN RECH_JJJJ_DATEN D ON D.RECH_ID = K.ID_RECH WHERE K.CH_TYP_RB = 'B' AND K.FKTO = @p0", "VK-A" + z);
                Assert.Equal(new object[] { 10m, 100m, 110m, new DateTime(2025, 3, 31) }, b.ItemArray);
                // Zwei Positionen desselben Belegs: eine Summenzeile, nicht eine je Position.
                Assert.Equal(1, Anzahl("SELECT COUNT(*) FROM RECH_JJJJ_GEBUEHREN G JOIN RECH_JJJJ_KENNUNG K ON K.ID_RECH = G.RECH_ID WHERE K.CH_TYP_RB = 'B' AND K.FKTO = @p0", "VK-A" + z));
                // UmDiscount feeds RABATT with its negative sign.
                Assert.Equal(-8m, Zeile("SELECT G.RABATT FROM RECH_JJJJ_GEBUEHREN G JOIN RECH_JJJJ_KENNUNG K ON K.ID_RECH = G.RECH_ID WHERE K.CH_TYP_RB = 'B' AND K.FKTO = @p0", "VK-B" + z)[0]);
            }
        }

        [Fact]
        public void EE_DerselbeKopfZweimal_addiertDieSummen()
        {
            using (var u = new Testumgebung())
            {
                string z = Testumgebung.Eindeutig();
                // Sammelrechnung: derselbe Kopf in zwei Blöcken; die zweite Summe kommt zur ersten hinzu.
                u.Datei("EE_" + z + ".REE", EE_Kopf(z, "A", "-1", "10.00", "1.90", "11.90") + EE_Pos(z, "A", "Grundpreis", "UmAccess", "1", "10.00", "10.00")
                    + EE_Kopf(z, "A", "-1", "5.00", "0.95", "5.95") + EE_Pos(z, "A", "Gebuehr", "UmFee", "1", "5.00", "5.00"));
                u.Verarbeite("EE");

                Fertig(u, "EE_" + z + ".KEE");
                DataTable t = Testumgebung.Abfrage("SELECT G.NETTO, G.UST, G.BRUTTO, G.GESAMT FROM RECH_JJJJ_GEBUEHREN G JOIN RECH_JJJJ_KENNUNG K ON K.ID_RECH = G.RECH_ID WHERE K.CH_TYP_RB = 'R' AND K.RENU = @p0", "RE-" + z + "-1");
                Assert.Single(t.Rows);
                // A single row holds the added sums: 10 + 5 = 15, 1.90 + 0.95 = 2.85 and 11.90 +
                // 5.95 = 17.85; GESAMT equals the brutto.
                Assert.Equal(new object[] { 15m, 2.85m, 17.85m, 17.85m }, t.Rows[0].ItemArray);
            }
        }
    }
}
