/*
 * Runs the DTM and ETM converters of a Testumgebung over T-Mobile interchanges, built from UNA,
 * UNB, the Rechnung or Verbindungen builder and UNZ. It then checks the files in ELFE, the log,
 * the collected messages and the database. Invoice files are expected to stop at their header date
 * as .ootp, while connection files are imported into EVN with their links. Misrouted, malformed,
 * empty and repeated files are expected to be renamed without ending the run.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace TEL_Konverter.Tests
{
    /// <summary>
    /// T-Mobile-Rechnungen (DTM_Konverter, Modul DTM, *.DTM) und Einzelverbindungen
    /// (DTM_EVN_Konverter, Modul ETM, *.ETM), so gebaut und gestartet wie Main.
    /// Der Lizenz-Stand-in beendet jede DTM-Datei am ersten Kopf-DTM (.ootp): das ist das erwartete Ergebnis.
    /// </summary>
    public class DTM_KonverterTests
    {
        const string UNA = "UNA:+.? '";

        /// <summary>
        /// Sender 12345DTM and interchange reference ref_; each caller's closing UNZ repeats ref_.
        /// </summary>
        static string UNB(string ref_) { return "UNB+UNOA:4+12345DTM+RECEIVER+260301:1200+" + ref_ + "'"; }

        /// <summary>Eine ELMO-Rechnung (INVOIC D.99B), Kopf, eine Position, Fuß.</summary>
        static string Rechnung(string unhRef, string teil, string bgm, string renu, string betrag)
        {
            // teil fills UNH element 4 (for example "0" or "1:C"), and ETEB01 fills element 5.
            // renu follows "DTM/" and also carries the BGM function, so t + "1+9" gives
            // BGM+380+DTM/<t>1+9. One betrag fills the position, the price and all three totals.
            return "UNH+" + unhRef + "+INVOIC:D:99B:UN++" + teil + "+ETEB01'BGM+" + bgm + "+DTM/" + renu
                + "'DTM+3:20260301:102'DTM+167:20260201:102'DTM+168:20260228:102'DTM+13:20260315:102'PAI+::3'RFF+ADE:1234567890"
                + "'NAD+SE+4000000000000+Telekom Deutschland GmbH+Landgrabenweg+151+Bonn+53227+DE'NAD+PK+Telekom Kundenservice+Landgrabenweg+151+Bonn+53227+DE"
                + "'NAD+IV+K123456+Muster GmbH+Hauptstr+1+Berlin+10115+DE'NAD+BY+VP123+Muster Holding GmbH+Hauptstr+2+Berlin+10115+DE'CUX+2:EUR:4'TAX+9+VAT+++:::19"
                + "'LIN+1++++0'IMD+F++F88:ZZZ:ZZZ:01711234567'LIN+2++++1'IMD+F++ZZZ:ZZZ:ZZZ:01711234567'LIN+3++++2'IMD+C++ZZZ:ZZZ:ZZZ:1'LIN+4++++3'IMD+F++ZZZ:ZZZ:ZZZ:Grundgebuehr"
                + "'QTY+107:1:PCE'MOA+38:" + betrag + "'PRI+AAA:" + betrag + "'UNS+S'MOA+79:" + betrag + "'MOA+125:" + betrag + "'MOA+9:" + betrag + "'UNT+32+" + unhRef + "'";
        }

        /// <summary>EVN-Datei (BGM 130) mit zwei Verbindungen des Kontos fkto, Abrechnungsmonat 01/2026.</summary>
        static string Verbindungen(string bgm, string fkto)
        {
            // bgm 130 makes this a connection file, while 380 or 381 make it an invoice. Both
            // calls belong to 01711234567. The first has tariff time Hauptzeit, material
            // MATM59224, 150 seconds for 0.39 and an unknown XYZ segment. The second has 60
            // seconds for 0.09.
            return UNA + UNB("EVM/1") + "UNH+EVM00001+INVOIC:D:99B:UN'BGM+" + bgm + "+EVN/" + fkto + "+9'DTM+3:20260301:102'DTM+167:20260101:102'DTM+168:20260131:102"
                + "'RFF+ADE:1234567890'NAD+SE+4000000000000+Telekom Deutschland GmbH'NAD+PK+4000000000000+Telekom Kundenservice'CUX+2:EUR:4"
                + "'LIN+1++++0'IMD+F++F88:ZZZ:ZZZ:" + fkto + "'LIN+2++++1'IMD+F++ZZZ:ZZZ:ZZZ:01711234567"
                + "'LIN+3++++3'IMD+C++ZZZ:88:ZZZ:x:MATM59224'DTM+163:20260105143005:204'DTM+48:000230:402'DTM+326:Hauptzeit'LOC+8+01521234567:Mobilfunk'QTY+107:150:SEC'MOA+38:0.39'XYZ+unbekannt"
                + "'LIN+4++++3'DTM+163:20260106091500:204'DTM+48:000100:402'LOC+8+0228123456:Bonn'QTY+107:60:SEC'MOA+38:0.09'UNS+S'UNT+28+EVM00001'UNZ+1+EVM/1'";
        }

        static int Anzahl(string sql, params object[] werte)
        {
            // Reads the first cell of the first row, as a COUNT(*) query returns it; a query with
            // no rows throws.
            return System.Convert.ToInt32(Testumgebung.Abfrage(sql, werte).Rows[0][0]);
        }

        [Fact]
        public void DTM_Rechnungsdatei_EndetHinterDerMietzeitAlsOotp()
        {
            string t = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                u.Datei("RECH" + t + ".DTM", UNA + UNB("ELMO/1") + Rechnung("ELMO0001", "0", "380", t + "1+9", "10.00") + Rechnung("ELMO0002", "0", "380", t + "2+9", "20.00") + "UNZ+2+ELMO/1'");
                u.Verarbeite("DTM");

                Assert.Empty(u.Meldungen);
                // Comparing the whole file list means no detail, DbV or other file may remain in
                // ELFE.
                Assert.Equal(new[] { "RECH" + t + ".DTM.ootp" }, new DirectoryInfo(u.ELFE).GetFiles().Select(f => f.Name));
                string log = u.LogText();
                Assert.Contains("Ihre Mietzeit ist ausgelaufen!", log);
                Assert.Contains("EDI-Konvertierung beendet.", log);
                // Die gestoppte Datei wird aus der Dateiliste genommen, Rechnungen und Detaildateien entstehen nicht.
                Assert.Equal(0, Anzahl("SELECT COUNT(*) FROM RECH_JJJJ_EDI_DATEI WHERE VC_DATEI LIKE @p0", "%RECH" + t + "%"));
                // The invoice numbers are t + "1" and t + "2", so LIKE t% covers both.
                Assert.Equal(0, Anzahl("SELECT COUNT(*) FROM RECH_JJJJ_KENNUNG WHERE RENU LIKE @p0", t + "%"));
                Assert.Empty(Directory.GetFiles(u.DETAIL));
            }
        }

        [Fact]
        public void DTM_TeilNachrichten_UNHMerktTeilUndKennungInDerDateiliste()
        {
            string t = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // Eine Rechnung in zwei Dateien (Teil 1:C, Teil 2:F) in einem Lauf; Teil 2 als Duplikat (BGM-Funktion 7)
                // bleibt vor dem Kopf-DTM stehen und behält so seine Zeile in der Dateiliste.
                u.Datei("TEIL" + t + "1.DTM", UNA + UNB("ELMO/1") + Rechnung("ELMO0001", "1:C", "380", t + "+9", "10.00") + "UNZ+1+ELMO/1'");
                // Same UNH reference as part 1, but status 2:F and BGM function 7 instead of 9,
                // read in the same run.
                u.Datei("TEIL" + t + "2.DTM", UNA + UNB("ELMO/2") + Rechnung("ELMO0001", "2:F", "380", t + "+7", "5.00") + "UNZ+1+ELMO/2'");
                u.Verarbeite("DTM");

                Assert.Empty(u.Meldungen);
                Assert.True(File.Exists(Path.Combine(u.ELFE, "TEIL" + t + "1.DTM.ootp")));
                Assert.True(File.Exists(Path.Combine(u.ELFE, "TEIL" + t + "2.D_KTM")));
                string log = u.LogText();
                // The log shows each part as status|sequence taken from UNH element 4, so 1:C
                // becomes C|1.
                Assert.Contains("Status bei Transfer: C|1", log);
                Assert.Contains("Status bei Transfer: F|2", log);
                Assert.Contains("Duplikat", log);
                // Die Zusammenführung nach dem Stapel lässt den Lauf zu Ende gehen.
                Assert.Contains("EDI-Konvertierung beendet.", log);
                var dt = Testumgebung.Abfrage("SELECT IN_FOLGE, CH_TYP FROM RECH_JJJJ_EDI_DATEI WHERE VC_DATEI LIKE @p0", "%TEIL" + t + "2.DTM%");
                Assert.Equal(1, dt.Rows.Count);
                // Convert.ToInt64 accepts any integer column type, unlike the unboxing cast used
                // elsewhere.
                Assert.Equal(2L, System.Convert.ToInt64(dt.Rows[0]["IN_FOLGE"]));
                Assert.Equal("F", dt.Rows[0]["CH_TYP"]);
                Assert.Equal(0, Anzahl("SELECT COUNT(*) FROM RECH_JJJJ_EDI_DATEI WHERE VC_DATEI LIKE @p0", "%TEIL" + t + "1.DTM%"));
            }
        }

        [Fact]
        public void DTM_KopfLegtEVNUndELEGDateienBeiseite_KurzerUNHOhneAbsturz()
        {
            string t = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // Each file below ends right after this header date, with no UNT or UNZ.
                string kopf = "'DTM+3:20260301:102'";
                // BGM 130 in an ELMO interchange is set aside as .ETM.
                u.Datei("A" + t + ".DTM", UNA + UNB("ELMO/1") + "UNH+ELMO0001+INVOIC:D:99B:UN++0+ETEB01'BGM+130+DTM/" + t + "+9" + kopf);
                // Code 380 with subset ETEB03 is also set aside as .ETM.
                u.Datei("B" + t + ".DTM", UNA + UNB("ELMO/1") + "UNH+ELMO0001+INVOIC:D:99B:UN++0+ETEB03'BGM+380+DTM/" + t + "+9" + kopf);
                // ELEG in the UNB and UNH references sets the file aside as .ELEG.
                u.Datei("C" + t + ".DTM", UNA + UNB("ELEG/1") + "UNH+ELEG0001+INVOIC:D:99B:UN++0+ETEB01'BGM+380+DTM/" + t + "+9" + kopf);
                // UNH ohne Teil und Untermenge (Element 4 und 5 fehlen)
                u.Datei("D" + t + ".DTM", UNA + UNB("ELMO/1") + "UNH+ELMO0001+INVOIC:D:99B:UN'BGM+380+DTM/" + t + "+9" + kopf);
                u.Verarbeite("DTM");

                Assert.Empty(u.Meldungen);
                Assert.True(File.Exists(Path.Combine(u.ELFE, "A" + t + ".ETM")));
                Assert.True(File.Exists(Path.Combine(u.ELFE, "B" + t + ".ETM")));
                Assert.True(File.Exists(Path.Combine(u.ELFE, "C" + t + ".ELEG")));
                // The short UNH reaches the header date and stops there like a complete one.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "D" + t + ".DTM.ootp")));
                Assert.Contains("(ELEG)", u.LogText());
                // The pattern ends in t + ".DTM", so it matches all four original names; none of
                // them is registered.
                Assert.Equal(0, Anzahl("SELECT COUNT(*) FROM RECH_JJJJ_EDI_DATEI WHERE VC_DATEI LIKE @p0", "%" + t + ".DTM"));
            }
        }

        [Fact]
        public void ETM_Einzelverbindungen_InDieDatenbank_ZweitesMalDuplikat()
        {
            string t = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // Rechnungshinweis (FTX+INV) mit einem Textteil über 110 Zeichen ohne Leerzeichen: hart umbrochen.
                string inhalt = Verbindungen("130", t).Replace("'CUX+", "'FTX+INV++Hinweis:" + new string('x', 120) + "'CUX+");
                u.Datei("EVN" + t + ".ETM", inhalt);
                u.Verarbeite("ETM");

                Assert.Empty(u.Meldungen);
                // An imported ETM file is renamed to .ZTM.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "EVN" + t + ".ZTM")));
                Assert.Contains("EVN" + t + ".ZTM erfolgreich Eingelesen", u.LogText());
                // Ordered by CH_ZEIT, row 0 is the 09:15:00 call and row 1 the 14:30:05 call.
                var dt = Testumgebung.Abfrage("SELECT RUFNUMMER, CH_RECHJAHR, CH_RECHMONAT, DA_DATUM, CH_ZEIT, ZIELNUMMER, CH_ZIELORT, DAUER, ANZAHL, EINHEITEN, BETRAG, WAEHRUNG, ID_EVN FROM EVN WHERE FKTO = @p0 ORDER BY CH_ZEIT", t);
                Assert.Equal(2, dt.Rows.Count);
                var r = dt.Rows[1];
                Assert.Equal("01711234567", r["RUFNUMMER"]);
                // Abrechnungsmonat aus DTM+167, nicht aus dem Rechnungsdatum DTM+3
                Assert.Equal("2026", r["CH_RECHJAHR"]);
                Assert.Equal("01", r["CH_RECHMONAT"]);
                // Date and time both come from DTM+163 20260105143005.
                Assert.Equal(new System.DateTime(2026, 1, 5), r["DA_DATUM"]);
                Assert.Equal("14:30:05", r["CH_ZEIT"]);
                Assert.Equal("01521234567", r["ZIELNUMMER"]);
                Assert.Equal("Mobilfunk", r["CH_ZIELORT"]);
                // DTM+48 000230 reads as hours, minutes and seconds, so 2 minutes 30 seconds gives
                // 2.5; 000100 below gives 1.0.
                Assert.Equal(2.5, System.Convert.ToDouble(r["DAUER"]));
                Assert.Equal(150.0, System.Convert.ToDouble(r["ANZAHL"]));
                // The QTY unit SEC is stored as SEK.
                Assert.Equal("SEK", r["EINHEITEN"]);
                Assert.Equal(0.39m, (decimal)r["BETRAG"]);
                Assert.Equal("EUR", r["WAEHRUNG"]);
                Assert.Equal(0.09m, (decimal)dt.Rows[0]["BETRAG"]);
                Assert.Equal(1.0, System.Convert.ToDouble(dt.Rows[0]["DAUER"]));
                // Both calls link to the registration under the .ETM name, although the file now
                // ends in .ZTM.
                Assert.Equal(2, Anzahl("SELECT COUNT(*) FROM EVN_JJJJ_EDI_DATEI l JOIN EVN e ON e.ID_EVN = l.EVN_ID JOIN RECH_JJJJ_EDI_DATEI d ON d.ID_RECH_EDI = l.RECH_EDI_ID WHERE e.FKTO = @p0 AND d.VC_DATEI LIKE @p1", t, "%EVN" + t + ".ETM"));
                Assert.True(Anzahl("SELECT COUNT(*) FROM EVN_VIEW_INFO WHERE CH_RECHJAHR = '2026' AND CH_RECHMONAT = '01'") > 0);
                Assert.Equal(1, Anzahl("SELECT COUNT(*) FROM EVN e JOIN EVN_TARIFZEIT z ON z.ID_EVN_TARIFZEIT = e.EVN_TARIFZEIT_ID WHERE e.FKTO = @p0 AND e.CH_ZEIT = '14:30:05' AND z.CH_TARIFZEIT = 'Hauptzeit'", t));
                // Das Material der Verbindung (IMD+C Codeliste 88) ist mit ihr verknüpft.
                Assert.Equal(1, Anzahl("SELECT COUNT(*) FROM EVN e JOIN EVN_MATERIAL m ON m.ID_EVN_MATERIAL = e.EVN_MATERIAL_ID WHERE e.FKTO = @p0 AND e.CH_ZEIT = '14:30:05' AND m.CH_MATNUMMER = 'MATM59224'", t));

                // Dieselbe Datei ein zweites Mal: Duplikat (DbV), keine weiteren Verbindungen.
                u.Datei("EVN" + t + ".ETM", inhalt);
                u.Verarbeite("ETM");
                Assert.True(File.Exists(Path.Combine(u.ELFE, "EVN" + t + ".ZTMDbV")));
                Assert.Contains("Datei bereits Vorhanden!", u.LogText());
                // Still two rows, so the duplicate adds no connections.
                Assert.Equal(2, Anzahl("SELECT COUNT(*) FROM EVN WHERE FKTO = @p0", t));
            }
        }

        [Fact]
        public void ETM_FehlerpfadeUndRechnungsdateien()
        {
            string t = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // The connection builder with invoice and credit-note codes; the fkto values R + t
                // and G + t keep the two files apart.
                u.Datei("R" + t + ".ETM", Verbindungen("380", "R" + t));
                u.Datei("G" + t + ".ETM", Verbindungen("381", "G" + t));
                u.Datei("X" + t + ".ETM", "Keine EDIFACT-Datei " + t);
                // Every empty file has the same MD5, so an earlier run may already have registered
                // this hash.
                u.Datei("L" + t + ".ETM", "");
                // Only the last six characters of t; Substring throws if t is shorter than that.
                u.Datei("K" + t + ".ETM", t.Substring(t.Length - 6));
                u.Verarbeite("ETM");

                Assert.Empty(u.Meldungen);
                // Rechnungen und Gutschriften gehören zum DTM-Konverter: umbenannt, keine Verbindungen.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "R" + t + ".DTM")));
                Assert.True(File.Exists(Path.Combine(u.ELFE, "G" + t + ".DTM")));
                Assert.Equal(0, Anzahl("SELECT COUNT(*) FROM EVN WHERE FKTO IN (@p0, @p1)", "R" + t, "G" + t));
                Assert.True(File.Exists(Path.Combine(u.ELFE, "X" + t + ".ETM.crypt")));
                Assert.True(File.Exists(Path.Combine(u.ELFE, "K" + t + ".ETM.crypt")));
                // Die leere Datei bricht den Lauf nicht ab: keine EDIFACT-Datei (.crypt) oder, ist ihr Hash schon bekannt, Duplikat (DbV).
                Assert.Single(Directory.GetFiles(u.ELFE, "L" + t + ".*").Where(f => f.EndsWith(".ETM.crypt") || f.EndsWith(".ZTMDbV")));
                Assert.Contains("EDI-Konvertierung beendet.", u.LogText());
            }
        }
    }
}
