/*
 * Runs Vodafone CSV bills through the VCSV and VCSV_EVN conversions. It checks the resulting
 * number master, fee, connection, material and file-link rows, plus the renamed output files.
 * Zeile builds one quoted line matching Kopf, and Inhalt combines three such lines for two numbers
 * sharing one billing account, keyed by the test's Eindeutig suffix. Output files, row counts and
 * single rows are checked through Fertig, Anzahl and Zeile from TMX_TXT_HELI_EE_KonverterTests.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

namespace TEL_Konverter.Tests
{
    /// <summary>Vodafone-CSV (VCSV, Nummernstamm) und Vodafone-CSV-EVN (VCSV_EVN, Verbindungen) über VerarbeiteCSVDaten wie Main.</summary>
    public class Vodafone_CSV_KonverterTests
    {
        /// <summary>
        /// A header of 22 quoted column names. F4, F5, F14, F17 and END stay empty in every line
        /// Zeile builds.
        /// </summary>
        const string Kopf = "\"USER_ID\",\"ACCOUNT\",\"BILLING_ACCOUNT\",\"INVOICE_DATE\",\"F4\",\"F5\",\"DESCRIPTION\",\"ARTICLE\",\"CALLER\",\"TARGET\",\"ZONE\",\"DESTINATION\",\"UNIT\",\"QUANTITY\",\"F14\",\"VAT\",\"UNIT_PRICE\",\"F17\",\"TOTAL\",\"PERIOD_FROM\",\"PERIOD_TO\",\"END\"\n";

        // Jedes Feld in Anführungszeichen, kein Komma im Wert; die Rechnungsnummer sind die ersten 35 Zeichen des Dateinamens.
        static string Zeile(string nr, string bkto, string text, string ziel, string zone, string ort, string menge, string gp, string von = "", string bis = "") =>
            "\"" + nr + "@vodafone.de\",\"" + nr + "\",\"" + bkto + "\",\"15.03.2025\",\"\",\"\",\"" + text + "\",\"ART-" + text + "\",\"" + nr + "\",\"" + ziel + "\",\"" + zone + "\",\""
            + ort + "\",\"Min\",\"" + menge + "\",\"\",\"19\",\"1\",\"\",\"" + gp + "\",\"" + von + "\",\"" + bis + "\",\"\"\n";

        /// <summary>
        /// Three lines, all under BK- plus the suffix and dated 15.03.2025. 0171 gets Inland
        /// (quantity 3, total 3) and Mobil (quantity 2, total 2, with a service period). 0172 gets
        /// Ausland (quantity 5, total 2.50).
        /// </summary>
        static string Inhalt(string z) => Kopf
            + Zeile("0171" + z, "BK-" + z, "Inland", "030123456", "Deutschland", "Berlin", "3", "3")
            + Zeile("0171" + z, "BK-" + z, "Mobil", "01727654321", "Mobilfunk", "D2", "2", "2", "01.02.2025", "28.02.2025")
            + Zeile("0172" + z, "BK-" + z, "Ausland", "0044201234567", "Weltweit", "London", "5", "2.50");

        [Fact]
        public void VCSV_Nummernstamm_Gebuehrenzeilen_und_Dateiverknuepfung()
        {
            using (var u = new Testumgebung())
            {
                string z = Testumgebung.Eindeutig();
                // This name is longer than 35 characters, unlike the VF_ names in the duplicate
                // tests.
                u.Datei("VODAFONE_CSV_Rechnung_2025_03_" + z + ".CSV", Inhalt(z));
                u.Verarbeite("VCSV");

                // The .CSV is expected to end as .KSV once processed.
                TMX_TXT_HELI_EE_KonverterTests.Fertig(u, "VODAFONE_CSV_Rechnung_2025_03_" + z + ".KSV");
                DataTable t = Testumgebung.Abfrage("SELECT N.ID_NSTA, N.CH_TYP_RB, N.STARTRUFNUMMER, N.DA_RECHDATUM, N.CH_RECHJAHR, N.CH_RECHMONAT, B.VC_NAME, R.CH_RFN FROM NSTA_JJJJ_KENNUNG N "
                    + "JOIN STAM_BKTO B ON B.ID_BKTO = N.BKTO_ID JOIN RECH_JJJJ_EDI_RFN R ON R.ID_RFN = N.RFN_ID WHERE N.FKTO IN (@p0, @p1) ORDER BY N.FKTO", "0171" + z, "0172" + z);
                Assert.Equal(2, t.Rows.Count);
                // Row 0 is the 0171 number under ORDER BY FKTO. It has type N, the invoice date
                // 15.03.2025 split into 2025 and 03, billing account name BK- plus the suffix, and
                // file type VCSV.
                Assert.Equal(new object[] { "N", "0171" + z, new DateTime(2025, 3, 15), "2025", "03", "BK-" + z, "VCSV" }, new[] { t.Rows[0][1], t.Rows[0][2], t.Rows[0][3], t.Rows[0][4], t.Rows[0][5], t.Rows[0][6], t.Rows[0][7] });
                long id = (long)t.Rows[0][0];
                // Eine Gebührenzeile je Datenzeile, eine Datenzeile je Nummer.
                Assert.Equal(2, TMX_TXT_HELI_EE_KonverterTests.Anzahl("SELECT COUNT(*) FROM NSTA_JJJJ_GEBUEHREN WHERE NSTA_ID = @p0", id));
                // Die Gebührenzeilen tragen Betrag (variabel) und Umsatzsteuer der Zeile, der Betrag mit Dezimalpunkt.
                Assert.Equal(new object[] { 5m, 0.95m, 5.95m, 0m }, TMX_TXT_HELI_EE_KonverterTests.Zeile("SELECT SUM(VAR), SUM(UST), SUM(BRUTTO), SUM(UEBERTRAG) FROM NSTA_JJJJ_GEBUEHREN WHERE NSTA_ID = @p0", id).ItemArray);
                // The 0171 sums above are 3 + 2 = 5 net, 19 % of 5 = 0.95 tax and 5.95 gross. 0172
                // has one line of 2.50, so its GESAMT is 2.50 × 1.19 = 2.975.
                Assert.Equal(2.975m, TMX_TXT_HELI_EE_KonverterTests.Zeile("SELECT G.GESAMT FROM NSTA_JJJJ_GEBUEHREN G JOIN NSTA_JJJJ_KENNUNG N ON N.ID_NSTA = G.NSTA_ID WHERE N.FKTO = @p0", "0172" + z)[0]);
                Assert.Equal(1, TMX_TXT_HELI_EE_KonverterTests.Anzahl("SELECT COUNT(*) FROM NSTA_JJJJ_DATEN WHERE NSTA_ID = @p0", id));
                // Expects exactly one info row for March 2025 in NST_AUSW_VIEW_INFO.
                Assert.Equal(1, TMX_TXT_HELI_EE_KonverterTests.Anzahl("SELECT COUNT(*) FROM NST_AUSW_VIEW_INFO WHERE CH_RECHJAHR = '2025' AND CH_RECHMONAT = '03'"));
                // Die Nummer ist mit der eingelesenen Datei verknüpft.
                Assert.Equal(1, TMX_TXT_HELI_EE_KonverterTests.Anzahl("SELECT COUNT(*) FROM NSTA_JJJJ_EDI_DATEIEN L JOIN RECH_JJJJ_EDI_DATEI D ON D.ID_RECH_EDI = L.RECH_EDI_ID WHERE L.NSTA_ID = @p0 AND D.VC_DATEI CONTAINING @p1", id, z));
            }
        }

        [Fact]
        public void VCSV_DieselbeDateiZweimal_istDuplikat()
        {
            using (var u = new Testumgebung())
            {
                // Kurzer Dateiname (unter 35 Zeichen).
                string z = Testumgebung.Eindeutig();
                u.Datei("VF_" + z + ".CSV", Inhalt(z));
                u.Verarbeite("VCSV");
                u.Datei("VF_" + z + ".CSV", Inhalt(z));
                u.Verarbeite("VCSV");

                // The second run of the identical file ends as .KSVDbV.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "VF_" + z + ".KSVDbV")));
                // Three fee rows remain, two for 0171 and one for 0172, the same as after the
                // first run, so nothing was inserted twice.
                Assert.Equal(3, TMX_TXT_HELI_EE_KonverterTests.Anzahl("SELECT COUNT(*) FROM NSTA_JJJJ_GEBUEHREN G JOIN NSTA_JJJJ_KENNUNG N ON N.ID_NSTA = G.NSTA_ID WHERE N.FKTO IN (@p0, @p1)", "0171" + z, "0172" + z));
            }
        }

        [Fact]
        public void VCSV_EVN_Verbindungen_Menge_Betrag_und_Material()
        {
            using (var u = new Testumgebung())
            {
                string z = Testumgebung.Eindeutig();
                // The .C01 extension is expected to become .K01 once processed.
                u.Datei("VODAFONE_CSV_Rechnung_2025_03_" + z + ".C01", Inhalt(z));
                u.Verarbeite("VCSV_EVN");

                TMX_TXT_HELI_EE_KonverterTests.Fertig(u, "VODAFONE_CSV_Rechnung_2025_03_" + z + ".K01");
                DataTable t = Testumgebung.Abfrage("SELECT E.RUFNUMMER, E.CH_RECHJAHR, E.CH_RECHMONAT, E.ZIELNUMMER, E.ANZAHL, E.BETRAG, E.CH_ZIELORT, M.CH_MATNUMMER, M.VC_MATTEXT, R.CH_RFN FROM EVN E "
                    + "JOIN EVN_MATERIAL M ON M.ID_EVN_MATERIAL = E.EVN_MATERIAL_ID JOIN RECH_JJJJ_EDI_RFN R ON R.ID_RFN = E.RFN_ID WHERE E.FKTO IN (@p0, @p1) ORDER BY E.FKTO, E.BETRAG", "0171" + z, "0172" + z);
                Assert.Equal(3, t.Rows.Count);
                // ORDER BY FKTO, BETRAG puts 0171's Mobil line (2) before its Inland line (3).
                // QUANTITY 2 becomes ANZAHL 2.0, DESTINATION becomes the place, and ARTICLE and
                // DESCRIPTION become material number and text.
                Assert.Equal(new object[] { "0171" + z, "2025", "03", "01727654321", 2.0, 2m, "D2", "ART-Mobil", "Mobil", "Vcsv" }, t.Rows[0].ItemArray);
                // Betrag mit Dezimalpunkt, wie die Datei ihn schreibt
                Assert.Equal(new object[] { 5.0, 2.50m, "London" }, new[] { t.Rows[2][4], t.Rows[2][5], t.Rows[2][6] });
                // One file link per connection, so three for the three data lines.
                Assert.Equal(3, TMX_TXT_HELI_EE_KonverterTests.Anzahl("SELECT COUNT(*) FROM EVN_JJJJ_EDI_DATEI L JOIN EVN E ON E.ID_EVN = L.EVN_ID WHERE E.FKTO IN (@p0, @p1)", "0171" + z, "0172" + z));
            }
        }

        [Fact]
        public void VCSV_EVN_UnlesbareWerte_und_Duplikat()
        {
            using (var u = new Testumgebung())
            {
                string z = Testumgebung.Eindeutig();
                // Kurzer Dateiname (unter 35 Zeichen).
                string inhalt = Kopf + Zeile("0173" + z, "BK-" + z, "Inland", "030123456", "Deutschland", "Berlin", "drei", "x");
                u.Datei("VF_" + z + ".CSV", inhalt);
                u.Verarbeite("VCSV_EVN");
                // Unlesbare Menge wird -1, unlesbarer Betrag 0, beides im Log.
                DataRow r = TMX_TXT_HELI_EE_KonverterTests.Zeile("SELECT ANZAHL, BETRAG FROM EVN WHERE FKTO = @p0", "0173" + z);
                // The unreadable quantity is stored as -1.0 and the unreadable total as 0.
                Assert.Equal(new object[] { -1.0, 0m }, r.ItemArray);
                Assert.Contains("Menge:[drei]-> -1", u.LogText());
                Assert.Contains("GPreis:[x]-> 0", u.LogText());

                u.Datei("VF_" + z + ".CSV", inhalt);
                u.Verarbeite("VCSV_EVN");
                // Repeating the same VF_ file marks it .KSVDbV, and the single connection row
                // stays alone.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "VF_" + z + ".KSVDbV")));
                Assert.Equal(1, TMX_TXT_HELI_EE_KonverterTests.Anzahl("SELECT COUNT(*) FROM EVN WHERE FKTO = @p0", "0173" + z));
            }
        }
    }
}
