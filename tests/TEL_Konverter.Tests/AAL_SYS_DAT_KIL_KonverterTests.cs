/*
 * Tests drive four CSV-style converters (AAL, SYS, DAT, KIL) end to end. Each test writes an input
 * file into a Testumgebung, runs the job by its code, then checks four things: the renamed file in
 * ELFE, the collected messages, the log text and the rows written to the database. A per-test
 * token from Testumgebung.Eindeutig is built into account numbers and file names, so every query
 * filters to the rows of that test alone. AAL, SYS and DAT store single connections in EVN, while
 * KIL produces invoices in RECH_JJJJ_KENNUNG, RECH_JJJJ_GEBUEHREN and EPOS.
 */
using System;
using System.IO;
using Xunit;

namespace TEL_Konverter.Tests
{
    /// <summary>
    /// CSV-Einzelverbindungen und -Rechnungen: COM_AA_EVN (AAL), TSYS_EVN (SYS),
    /// TeleData (DAT) und TK_Kil (KIL), gebaut und gestartet wie von Main.
    /// </summary>
    public class AAL_SYS_DAT_KIL_KonverterTests
    {
        private static int Anzahl(string strSQL, params object[] werte) => Convert.ToInt32(Testumgebung.Abfrage(strSQL, werte).Rows[0][0]);

        [Fact]
        public void AAL_Job_SchreibtEinzelverbindungen()
        {
            using (var u = new Testumgebung())
            {
                string t = Testumgebung.Eindeutig();
                // Three semicolon-separated lines for one account with decimal commas; the third
                // carries the negative amount -1,25, which must be stored as -1.25 and not
                // rejected.
                u.Datei("AAL_" + t + ".CSV",
                    "A" + t + ";04311234567;15.11.2026;10:15:00;01711234567;Mobilfunk;Verbindung Mobil;1001;0,12\r\n" +
                    "A" + t + ";04311234567;16.11.2026;11:20:30;0301234567;Deutschland;Verbindung Festnetz;1002;0,05\r\n" +
                    "A" + t + ";04311234567;17.11.2026;09:00:00;004412345678;Gutschrift;Gutschrift Ausland;1003;-1,25\r\n");
                u.Verarbeite("AAL");

                // After a successful read the input is renamed from .CSV to .ZSV in ELFE; the
                // failure text lists the directory so that a different suffix is visible.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "AAL_" + t + ".ZSV")), string.Join("|", Directory.GetFiles(u.ELFE)));
                Assert.Empty(u.Meldungen);
                Assert.Contains("erfolgreich Eingelesen", u.LogText());
                // ORDER BY DA_DATUM makes the row indexes match the input order, because the three
                // lines have ascending dates.
                var dt = Testumgebung.Abfrage("SELECT BETRAG, DA_DATUM, CH_RECHJAHR, CH_RECHMONAT, CH_ZIELORT, RUFNUMMER FROM EVN WHERE FKTO = @p0 ORDER BY DA_DATUM", "A" + t);
                Assert.Equal(3, dt.Rows.Count);
                Assert.Equal(-1.25m, (decimal)dt.Rows[2]["BETRAG"]);
                Assert.Equal(new DateTime(2026, 11, 15), (DateTime)dt.Rows[0]["DA_DATUM"]);
                // CH_RECHMONAT is a two-character string taken from the connection date, so month
                // 11 is compared as "11".
                Assert.Equal("11", dt.Rows[0]["CH_RECHMONAT"]);
                Assert.Equal("04311234567", dt.Rows[0]["RUFNUMMER"]);
                // Der Carrier wird einmal angelegt und danach gefunden.
                Assert.Equal(1, Anzahl("SELECT COUNT(DISTINCT EVN_CARRIER_ID) FROM EVN WHERE FKTO = @p0", "A" + t));
                // Each of the three EVN rows must be linked through EVN_JJJJ_EDI_DATEI to a file
                // record whose name contains AAL_ plus the token, so the count is one link per
                // connection.
                Assert.Equal(3, Anzahl("SELECT COUNT(*) FROM EVN_JJJJ_EDI_DATEI L JOIN EVN E ON E.ID_EVN = L.EVN_ID JOIN RECH_JJJJ_EDI_DATEI D ON D.ID_RECH_EDI = L.RECH_EDI_ID WHERE E.FKTO = @p0 AND D.VC_DATEI LIKE @p1", "A" + t, "%AAL_" + t + "%"));
            }
        }

        [Fact]
        public void SYS_Job_SchreibtEinzelverbindungen()
        {
            using (var u = new Testumgebung())
            {
                string t = Testumgebung.Eindeutig();
                // The header line is part of the file; it must not raise a message, and only the
                // two data lines may become EVN rows.
                u.Datei("SYS_" + t + ".CSV",
                    "Kontonummer;Rufnummer;Kundennummer;Durchwahl;Tarif;Zielrufnummer;Materialnummer;Materialtext;Datum;Uhrzeit;Sekunden;Preis_je_Minute;Betrag;Waehrung;Frei;Zielnetz;Zielort;Frei;Servicerufnummer;Frei\r\n" +
                    t + ";04311234567;K100;;T1;01711234567;M01;Mobilfunk;15.11.2026;10:15:00;125;0.06;0.13;EUR;;D1;Mobil;;;\r\n" +
                    t + ";04311234567;K100;;T1;0301234567;M02;Festnetz;16.11.2026;11:20:30;60;0.02;0.02;EUR;;Festnetz;Berlin;;08001234567;\r\n");
                u.Verarbeite("SYS");

                Assert.True(File.Exists(Path.Combine(u.ELFE, "SYS_" + t + ".ZSV")), string.Join("|", Directory.GetFiles(u.ELFE)));
                Assert.Empty(u.Meldungen);
                Assert.Contains("erfolgreich Eingelesen", u.LogText());
                // Here FKTO is the bare token, since the SYS account field holds t without a
                // prefix.
                var dt = Testumgebung.Abfrage("SELECT BETRAG, DAUER, DA_DATUM, KUNDENNUMMER FROM EVN WHERE FKTO = @p0 ORDER BY DA_DATUM", t);
                Assert.Equal(2, dt.Rows.Count);
                Assert.Equal(0.13m, (decimal)dt.Rows[0]["BETRAG"]);
                // DAUER is in minutes: 125 seconds divided by 60 gives 2.0833, and the exact
                // comparison with 2.08 requires rounding to two places.
                Assert.Equal(2.08, (double)dt.Rows[0]["DAUER"]);
                // Servicerufnummer (Feld 18) als Adresse der Verbindung.
                Assert.Equal("08001234567", Testumgebung.Abfrage("SELECT A.VC_NAME2 FROM EVN E JOIN DATEN_ADRESSE A ON A.ID_ADRESE = E.ADRESSE_ID WHERE E.FKTO = @p0 AND E.ZIELNUMMER = @p1", t, "0301234567").Rows[0][0]);
            }
        }

        [Fact]
        public void DAT_Job_SchreibtEinzelverbindungen()
        {
            using (var u = new Testumgebung())
            {
                string t = Testumgebung.Eindeutig();
                // The first line is a header that must not become a row; the third line uses the
                // short date form tt.mm.jj.
                u.Datei("DAT_" + t + ".DAT",
                    "Material;Rufnummer;Datum;Zeit;Frei;Dauer;Ziel;Zielort;Preis;Netz\r\n" +
                    "100;D" + t + ";15.11.2026;10:15:00;;2;01711234567;Mobil;0.12;D1\r\n" +
                    "200;D" + t + ";16.11.26;11:20:30;;1;0301234567;Berlin;0.05;Festnetz\r\n");
                u.Verarbeite("DAT");

                // DAT input is renamed from .DAT to .ZAT.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "DAT_" + t + ".ZAT")), string.Join("|", Directory.GetFiles(u.ELFE)));
                Assert.Empty(u.Meldungen);
                Assert.Contains("erfolgreich Eingelesen", u.LogText());
                // The DAT job must leave the DETAIL directory empty.
                Assert.Empty(Directory.GetFiles(u.DETAIL));
                var dt = Testumgebung.Abfrage("SELECT BETRAG, DAUER, DA_DATUM, CH_RECHJAHR FROM EVN WHERE FKTO = @p0 ORDER BY DA_DATUM", "D" + t);
                Assert.Equal(2, dt.Rows.Count);
                Assert.Equal(0.12m, (decimal)dt.Rows[0]["BETRAG"]);
                // Kurzes Datum tt.mm.jj: Jahr "20" + jj.
                Assert.Equal("2026", dt.Rows[1]["CH_RECHJAHR"]);
                Assert.Equal(new DateTime(2026, 11, 16), (DateTime)dt.Rows[1]["DA_DATUM"]);
            }
        }

        [Fact]
        public void KIL_Job_SchreibtRechnungen()
        {
            using (var u = new Testumgebung())
            {
                string t = Testumgebung.Eindeutig();
                // Field 1 is the year and month and field 2 the account; accounts K and L get two
                // lines each, and the last L line is a credit.
                u.Datei("KIL_" + t + ".M01",
                    "2611;K" + t + ";100;Deutschland;1,23\r\n" +
                    "2611;K" + t + ";200;Mobilfunk;2,50\r\n" +
                    "2611;L" + t + ";100;Weltweit;5,00\r\n" +
                    "2611;L" + t + ";300;Gutschrift;-2,00\r\n");
                u.Verarbeite("KIL");

                // .M01 becomes .K01, keeping the two digits of the suffix.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "KIL_" + t + ".K01")), string.Join("|", Directory.GetFiles(u.ELFE)));
                Assert.Empty(u.Meldungen);
                Assert.Contains("erfolgreich Eingelesen", u.LogText());
                // Eine Rechnung je Konto (Sammelrechnung wechselt mit Feld 1), Summen aus EPOS.
                var dt = Testumgebung.Abfrage("SELECT K.FKTO, K.DA_RECHDATUM, G.NETTO, G.VAR FROM RECH_JJJJ_KENNUNG K JOIN RECH_JJJJ_GEBUEHREN G ON G.RECH_ID = K.ID_RECH WHERE K.FKTO IN (@p0, @p1) ORDER BY K.FKTO", "K" + t, "L" + t);
                Assert.Equal(2, dt.Rows.Count);
                // K: 1.23 + 2.50 = 3.73. L: 5.00 + (-2.00) = 3.00, so the credit is netted inside
                // the same invoice rather than split off.
                Assert.Equal(3.73m, (decimal)dt.Rows[0]["NETTO"]);
                Assert.Equal(3.00m, (decimal)dt.Rows[1]["NETTO"]);
                Assert.Equal(3.00m, (decimal)dt.Rows[1]["VAR"]);
                // The invoice date is the first day of the month given in field 1, where 2611
                // yields year 2026 and month 11.
                Assert.Equal(new DateTime(2026, 11, 1), (DateTime)dt.Rows[0]["DA_RECHDATUM"]);
                // EPOS rows of account L in insertion order, each joined to its charge group.
                var ep = Testumgebung.Abfrage("SELECT E.GPREIS, E.BISDATUM, C.CH_GEBGRUPPE_IDS FROM EPOS E JOIN EPOS_CTGGRUPPE C ON C.ID_EPOS_GEBGRUPPE = E.CH_GEBGRUPPE_ID WHERE E.RUFNUMMER = @p0 ORDER BY E.ID_EPOS", "L" + t);
                Assert.Equal(2, ep.Rows.Count);
                Assert.Equal("52", ep.Rows[0]["CH_GEBGRUPPE_IDS"]);
                Assert.Equal(-2.00m, (decimal)ep.Rows[1]["GPREIS"]);
                // BISDATUM is the last day of that month, which is the 30th for month 11.
                Assert.Equal(new DateTime(2026, 11, 30), (DateTime)ep.Rows[1]["BISDATUM"]);
            }
        }
    
        [Fact]
        public void AAL_KommaZeilen_UndUnbekannteZeile()
        {
            using (var u = new Testumgebung())
            {
                string t = Testumgebung.Eindeutig();
                // Eine Zeile nur mit Kommas (1 Feld), eine mit 4 Feldern, deren letztes Kommas trennt:
                // der Preis "0,12" zerfällt dabei in zwei Felder. Dazu eine unbekannte Zeile.
                u.Datei("AAL_" + t + ".CSV",
                    "B" + t + ",04311234567,18.11.2026,12:00:00,01719999999,Mobilfunk,Verbindung Mobil,1004,0,12\r\n" +
                    "Kopf;Zeile\r\n" +
                    "B" + t + ";04311234567;19.11.2026;13:00:00,0301111111,Deutschland,Verbindung Festnetz,1005,1,50\r\n");
                // Both data lines must still be read. The first is split on commas only, and the
                // third on semicolons and then on commas in its last field. In each case the price
                // ends up as two fields whose parts give 0.12 and 1.50.
                u.Verarbeite("AAL");

                Assert.True(File.Exists(Path.Combine(u.ELFE, "AAL_" + t + ".ZSV")));
                // Die unbekannte Zeile steht ohne Meldung im Log.
                Assert.Empty(u.Meldungen);
                // The rejected line is logged verbatim after "nicht eingelesen: ".
                Assert.Contains("nicht eingelesen: Kopf;Zeile", u.LogText());
                var dt = Testumgebung.Abfrage("SELECT BETRAG, ZIELNUMMER FROM EVN WHERE FKTO = @p0 ORDER BY DA_DATUM", "B" + t);
                Assert.Equal(2, dt.Rows.Count);
                Assert.Equal(0.12m, (decimal)dt.Rows[0]["BETRAG"]);
                Assert.Equal(1.50m, (decimal)dt.Rows[1]["BETRAG"]);
                // ZIELNUMMER comes from the comma-separated tail of the mixed line, which shows
                // that the split continues into the right field positions.
                Assert.Equal("0301111111", dt.Rows[1]["ZIELNUMMER"]);
            }
        }

        [Fact]
        public void AAL_KIL_DieselbeDateiZweimal_IstDuplikat()
        {
            using (var u = new Testumgebung())
            {
                string t = Testumgebung.Eindeutig();
                // Each input is a single line; the same text is rewritten under the same name in
                // each pass.
                string aal = "H" + t + ";04311234567;15.11.2026;10:15:00;01711234567;Mobilfunk;Verbindung Mobil;1001;0,12\r\n";
                string kil = "2611;H" + t + ";100;Deutschland;1,23\r\n";
                // Two passes, each running AAL then KIL. The first pass reads both files, and the
                // second must recognise them as already loaded.
                for (int i = 0; i < 2; i++)
                {
                    u.Datei("AAL_" + t + ".CSV", aal);
                    u.Datei("KIL_" + t + ".M01", kil);
                    u.Verarbeite("AAL");
                    u.Verarbeite("KIL");
                }
                // A recognised duplicate ends with the normal target suffix plus DbV instead of
                // replacing the first result.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "AAL_" + t + ".ZSVDbV")), string.Join("|", Directory.GetFiles(u.ELFE)));
                Assert.True(File.Exists(Path.Combine(u.ELFE, "KIL_" + t + ".K01DbV")));
                Assert.Contains("Datei bereits Vorhanden!", u.LogText());
                // Die Fehlermarke "Keine Datei geladen." ist für COM_AA eine unbekannte Zeile: sie steht im Log.
                Assert.Empty(u.Meldungen);
                Assert.Contains("nicht eingelesen: ERROR;Keine Datei geladen.", u.LogText());
                // Exactly one EVN row and one EPOS row for the account show that the second pass
                // wrote nothing.
                Assert.Equal(1, Anzahl("SELECT COUNT(*) FROM EVN WHERE FKTO = @p0", "H" + t));
                Assert.Equal(1, Anzahl("SELECT COUNT(*) FROM EPOS WHERE RUFNUMMER = @p0", "H" + t));
            }
        }

        [Fact]
        public void SYS_Formate2015_06Und2006_08()
        {
            using (var u = new Testumgebung())
            {
                string t = Testumgebung.Eindeutig();
                // Dauer als HHH:MM:SS (Einheit MIN), Preis mit Punkt; Durchwahl 67 am Ende der Rufnummer.
                u.Datei("SYS_" + t + ".CSV",
                    t + ";04311234567;K200;67;T2;01711234567;X;M03;Mobil;18.11.2026;12:00:00;000:02:30;;MIN;0.12;EUR;;D1;Mobil;\r\n" +
                    t + ";04311234567;K200;;T2;01712222222;X;M04;SMS;19.11.2026;13:00:00;000:00:01;5;SMS;0.95;EUR;;D1;Mobil;\r\n" +
                    // Format 2006-08 (17 Felder): Konto in Feld 1, Sekunden, Preis, Währung.
                    "1;" + t + ";;;;0301234567;;Berlin;20.11.2026;14:00:00;90;0.09;EUR;;;Festnetz;\r\n");
                u.Verarbeite("SYS");

                Assert.True(File.Exists(Path.Combine(u.ELFE, "SYS_" + t + ".ZSV")));
                Assert.Empty(u.Meldungen);
                // ORDER BY ID_EVN keeps insertion order, matching the three input lines.
                var dt = Testumgebung.Abfrage("SELECT BETRAG, DAUER, ANZAHL, EINHEITEN, RUFNUMMER, DA_DATUM FROM EVN WHERE FKTO = @p0 ORDER BY ID_EVN", t);
                Assert.Equal(3, dt.Rows.Count);
                Assert.Equal(0.12m, (decimal)dt.Rows[0]["BETRAG"]);
                // 000:02:30 is 2 minutes 30 seconds, that is 2.5 minutes.
                Assert.Equal(2.5, (double)dt.Rows[0]["DAUER"]);
                // The expected number is 04311234567 without its last two digits, followed by -67,
                // the extension from field 4.
                Assert.Equal("043112345-67", dt.Rows[0]["RUFNUMMER"]);
                Assert.Equal(0.95m, (decimal)dt.Rows[1]["BETRAG"]);
                // For the SMS line the count 5 becomes ANZAHL.
                Assert.Equal(5.0, (double)dt.Rows[1]["ANZAHL"]);
                // DAUER is 0.0 although the field reads 000:00:01, so for the SMS unit the
                // duration is not kept as time.
                Assert.Equal(0.0, (double)dt.Rows[1]["DAUER"]);
                Assert.Equal(0.09m, (decimal)dt.Rows[2]["BETRAG"]);
                // In the 17-field layout, 90 seconds give 1.5 minutes.
                Assert.Equal(1.5, (double)dt.Rows[2]["DAUER"]);
                Assert.Equal(new DateTime(2026, 11, 20), (DateTime)dt.Rows[2]["DA_DATUM"]);
                Assert.Equal("SMS", dt.Rows[1]["EINHEITEN"]);
            }
        }

        [Fact]
        public void SYS_OhneBetrag_PreisAusTaktUndSekunden()
        {
            using (var u = new Testumgebung())
            {
                string t = Testumgebung.Eindeutig();
                // The amount field is empty, leaving 61 seconds and a price per minute of 0.05.
                u.Datei("SYS_" + t + ".CSV",
                    t + ";04311234567;K100;;T1;01711234567;M01;Mobilfunk;15.11.2026;10:15:00;61;0.05;;EUR;;D1;Mobil;;;\r\n");
                u.Verarbeite("SYS");

                Assert.Empty(u.Meldungen);
                var dt = Testumgebung.Abfrage("SELECT BETRAG FROM EVN WHERE FKTO = @p0", t);
                Assert.Equal(1, dt.Rows.Count);
                // 61 / 60 × 0.05 = 0.050833…, stored with four decimal places as 0.0508.
                Assert.Equal(0.0508m, (decimal)dt.Rows[0]["BETRAG"]);
            }
        }

        [Fact]
        public void DAT_Preisfehler_LeererPreis_Gutschrift()
        {
            using (var u = new Testumgebung())
            {
                string t = Testumgebung.Eindeutig();
                // Three lines for one account: an unreadable price, an empty price, and a negative
                // credit with duration 0.
                u.Datei("DAT_" + t + ".DAT",
                    "100;E" + t + ";15.11.2026;10:15:00;;2;01711234567;Mobil;?,??;D1\r\n" +
                    "100;E" + t + ";16.11.2026;10:15:00;;3;01711234567;Mobil;;D1\r\n" +
                    "100;E" + t + ";17.11.2026;10:15:00;;0;01711234567;Gutschrift;-0.50;D1\r\n");
                u.Verarbeite("DAT");

                Assert.True(File.Exists(Path.Combine(u.ELFE, "DAT_" + t + ".ZAT")));
                Assert.Empty(u.Meldungen);
                // The unreadable price is written to the log rather than to Meldungen, and the
                // file still converts to .ZAT.
                Assert.Contains("Fehlerhafter DatenZeile in Position: 0", u.LogText());
                var dt = Testumgebung.Abfrage("SELECT BETRAG FROM EVN WHERE FKTO = @p0 ORDER BY DA_DATUM", "E" + t);
                Assert.Equal(3, dt.Rows.Count);
                // An unreadable price stores NULL, while an empty price stores 0; the two cases
                // are kept apart.
                Assert.Equal(DBNull.Value, dt.Rows[0]["BETRAG"]);
                Assert.Equal(0m, (decimal)dt.Rows[1]["BETRAG"]);
                Assert.Equal(-0.50m, (decimal)dt.Rows[2]["BETRAG"]);
            }
        }

        [Fact]
        public void KIL_FehlerhafteZeile_StopptNurIhreDatei()
        {
            using (var u = new Testumgebung())
            {
                string t = Testumgebung.Eindeutig();
                // The converter is built once and run twice by hand, so any state held in k
                // between files is exercised. Each run goes through MitMeldungen, after which
                // u.Meldungen is checked.
                var k = u.Baue("KIL", out bool csv);
                u.Datei("KIL_" + t + ".M01",
                    "2611;F" + t + ";100;Deutschland;1,00\r\n" +
                    "26X1;F" + t + ";100;Deutschland;2,00\r\n" +
                    "2611;F" + t + ";100;Deutschland;4,00\r\n");
                u.MitMeldungen(() => { k.VerarbeiteCSVDaten("KIL [TEST]", true); return 0; });
                // Die fehlerhafte Zeile stoppt den Rest der Datei; die Zeile davor ist geschrieben.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "KIL_" + t + ".D_K01")), string.Join("|", Directory.GetFiles(u.ELFE)));
                // Only the first line (1,00) counts; the 4,00 after the bad line is never read, so
                // the sum is 1 rather than 5.
                Assert.Equal(1m, Convert.ToDecimal(Testumgebung.Abfrage("SELECT SUM(G.NETTO) FROM RECH_JJJJ_KENNUNG K JOIN RECH_JJJJ_GEBUEHREN G ON G.RECH_ID = K.ID_RECH WHERE K.FKTO = @p0", "F" + t).Rows[0][0]));

                // Die nächste Datei desselben Laufs wird wieder gelesen.
                u.Datei("KIL_" + t + ".M02", "2612;G" + t + ";100;Deutschland;3,00\r\n");
                u.MitMeldungen(() => { k.VerarbeiteCSVDaten("KIL [TEST]", true); return 0; });
                // The second file converts normally to .K02, so the earlier error did not leave k
                // in a failed state.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "KIL_" + t + ".K02")), string.Join("|", Directory.GetFiles(u.ELFE)));
                Assert.Empty(u.Meldungen);
                // Field 1 2612 sets CH_RECHMONAT to "12".
                Assert.Equal(1, Anzahl("SELECT COUNT(*) FROM RECH_JJJJ_KENNUNG WHERE FKTO = @p0 AND CH_RECHMONAT = '12'", "G" + t));
            }
        }
    }
}
