/*
 * Runs the MMO and MMO_EVN converters through Testumgebung against Firebird by writing EDIFACT
 * text into a fresh ELFE folder, then checks renamed files, log text, collected dialog messages
 * and database rows. Every test draws a value from Testumgebung.Eindeutig for file names and
 * invoice numbers, so the name and MD5 duplicate checks never match files from earlier runs. The
 * duplicate test depends on call order: a first Testumgebung registers the file, and a second one
 * over the same database must find that registration.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace TEL_Konverter.Tests
{
    /// <summary>
    /// MMO_Konverter (Modul MMO, *.MMO) und MMO_EVN_Konverter (Modul MMO_EVN, *.EMO), so gebaut wie Main.
    /// Die Lizenz-Attrappe stoppt jede Datei am ersten Kopf-DTM (.ootp); geprüft wird, was davor und daneben geschieht.
    /// </summary>
    public class MMO_KonverterTests
    {
        /// <summary>
        /// Standard UNA header: ':' component separator, '+' element separator, '.' decimal mark,
        /// '?' release character, apostrophe as segment terminator; the two constants differ only
        /// in syntax level and sender.
        /// </summary>
        private const string str_UNB_MMO = "UNA:+.? 'UNB+UNOC:1+VODAFONE+TELIS+260201:1200+1'";
        private const string str_UNB_EMO = "UNA:+.? 'UNB+UNOB:2+VODAFONE-EDI+TELIS+260201:1200+1'";

        /// <summary>
        /// Only bare names are returned, so assertions compare against names like "M….MMO.ootp"
        /// regardless of the temporary path.
        /// </summary>
        private static string[] Dateien(Testumgebung u) => Directory.GetFiles(u.ELFE).Select(Path.GetFileName).ToArray();

        /// <summary>
        /// The leading % lets the name match whatever path prefix is stored in VC_DATEI before it.
        /// </summary>
        private static int AnzahlDateiZeilen(string str_Name) =>
            Testumgebung.Abfrage("SELECT ID_RECH_EDI FROM RECH_JJJJ_EDI_DATEI WHERE VC_DATEI LIKE @p0", "%" + str_Name).Rows.Count;

        /// <summary>
        /// Builds one complete INVOIC message; t and i make the invoice number R+t+i and the
        /// customer number KD+t+i unique. The fourth UNH element is "i:F", so for i = 3 the header
        /// contains "ELMO20++3:F'", the exact text the K-file test replaces.
        /// </summary>
        private static string Rechnung(string t, int i) =>
            "UNH+ELMOD200" + i + "+INVOIC:D:95B:UN:ELMO20++" + i + ":F'BGM+380+R" + t + i + "+9'DTM+3:20260131:102'DTM+167:20260101:102'DTM+168:20260131:102'PAI+::31'" +
            "RFF+IT:KD" + t + i + "'RFF+IV:R" + t + i + "'NAD+II+++Vodafone GmbH+Vodafone 40549 Duesseldorf++++DE'NAD+IV+KD" + t + i + "+Muster AG:Max:Mustermann:Hauptstrasse 1:DE 10115 Berlin'" +
            "TAX+9+VAT+:::19'CUX+2:EUR'LIN+1'IMD+F++A100:::Grundgebuehr'IMD+++140:161:91'QTY+141:1:PCE'PRI+AAA:10.00'MOA+66:10.00'" +
            "LIN+2'IMD+F++A200:::Verbindungen Inland'IMD+++150:161:91'QTY+74:12:PCE'MOA+66:5.00'UNS+S'MOA+79:15.00'MOA+124:2.85'MOA+304:17.85'MOA+77:17.85'UNT+25+ELMOD200" + i + "'";

        [Fact]
        public void MMO_Rechnungen_LizenzStopptDateiAlsOotp()
        {
            string t = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // Two messages in one file, so the UNZ count is 2.
                u.Datei("M" + t + ".MMO", str_UNB_MMO + Rechnung(t, 1) + Rechnung(t, 2) + "UNZ+2+1'");
                // UNH ohne das freie Element 4 (Übertragungsstatus)
                u.Datei("K" + t + ".MMO", str_UNB_MMO + Rechnung(t, 3).Replace("ELMO20++3:F'", "ELMO20'") + "UNZ+1+1'");
                u.Verarbeite("MMO");

                Assert.Empty(u.Meldungen);
                // Sorting is needed because Directory.GetFiles gives no fixed order.
                Assert.Equal(new[] { "K" + t + ".MMO.ootp", "M" + t + ".MMO.ootp" }, Dateien(u).OrderBy(s => s).ToArray());
                string log = u.LogText();
                Assert.Contains("Anzahl gefundene EDI-Dateien:2", log);
                Assert.Contains("Ihre Mietzeit ist ausgelaufen!", log);
                Assert.Contains("EDI-Konvertierung beendet.", log);
                // Die Anmeldung der Datei wird zurückgenommen, vor dem DTM ist nichts geschrieben.
                Assert.Equal(0, AnzahlDateiZeilen("M" + t + ".MMO"));
                // Checks that no invoice with a number starting R+t was written.
                Assert.Equal(0, Testumgebung.Abfrage("SELECT ID_RECH FROM RECH_JJJJ_KENNUNG WHERE RENU LIKE @p0", "R" + t + "%").Rows.Count);
                Assert.Empty(Directory.GetFiles(u.DETAIL));
            }
        }

        [Fact]
        public void MMO_EVN_Verbindungen_LizenzStopptDateiAlsOotp()
        {
            string t = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // A call-detail file: BGM function 130 and three LIN records with timestamps,
                // locations and quantities.
                u.Datei("E" + t + ".EMO", str_UNB_EMO + "UNH+EMO0001+INVOIC:D:95B:UN:EMO01++1:F'BGM+130+0172/" + t + "+9'DTM+3:20260131:102'DTM+51:20260101:102'RFF+IV:R" + t + "'CUX+2:EUR'" +
                    "LIN+1'PIA+5+HT::126'DTM+163:20260115103000:203'LOC+1+030123456:160:Berlin'QTY+107:125:SEC'MOA+38:0.49'" +
                    "LIN+2'PIA+5+NT::126'DTM+163:20260116201500:203'LOC+1+0891234567:160:Muenchen'QTY+107:60:SEC'MOA+38:0.19'" +
                    "LIN+3'DTM+163:20260117090000:203'LOC+1+01609876543:140'QTY+107:1:SMS'MOA+38:0.09'UNS+S'UNT+25+EMO0001'UNZ+1+1'");
                u.Verarbeite("MMO_EVN");

                Assert.Empty(u.Meldungen);
                Assert.Equal(new[] { "E" + t + ".EMO.ootp" }, Dateien(u));
                string log = u.LogText();
                // "F|1" reflects the UNH status element "1:F" written in the header above.
                Assert.Contains("Status bei Transfer: F|1", log);
                Assert.Contains("Ihre Mietzeit ist ausgelaufen!", log);
                Assert.Equal(0, AnzahlDateiZeilen("E" + t + ".EMO"));
                Assert.Equal(0, Testumgebung.Abfrage("SELECT ID_EVN FROM EVN WHERE RUFNUMMER = @p0", "0172/" + t).Rows.Count);
                Assert.Empty(Directory.GetFiles(u.DETAIL));
            }
        }

        /// <summary>Zu kurze Datei, Verbindungsdatei (BGM 130) unter *.MMO, Rechnung (BGM 380) unter *.EMO: jeweils ihr Fehlerweg, der Lauf geht weiter.</summary>
        [Fact]
        public void FalscheDateien_NehmenIhrenFehlerweg()
        {
            string t = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // Eine leere Datei hat den MD5 jeder leeren Datei (Duplikat); eine kürzere als der UNA-Kopf ist eindeutig.
                u.Datei("L" + t + ".MMO", t.Substring(t.Length - 8));
                // V carries a BGM 130 call-detail message but the .MMO extension.
                u.Datei("V" + t + ".MMO", str_UNB_MMO + "UNH+ELMOD2001+INVOIC:D:95B:UN:ELMO20++1:F'BGM+130+0172/1234567+9'DTM+3:20260131:102'UNT+4+ELMOD2001'UNZ+1+1'");
                // R carries a BGM 380 invoice but the .EMO extension.
                u.Datei("R" + t + ".EMO", str_UNB_EMO + "UNH+EMO0001+INVOIC:D:95B:UN:EMO01++1:F'BGM+380+R" + t + "+9'DTM+3:20260131:102'UNT+4+EMO0001'UNZ+1+1'");
                u.Verarbeite("MMO");
                u.Verarbeite("MMO_EVN");

                // Die als .EMO abgegebene Einzelverbindungsdatei liest MMO_EVN im zweiten Lauf (Lizenz: .ootp).
                Assert.Empty(u.Meldungen);
                // Each misplaced file is renamed to the other module's extension: V becomes .EMO
                // and the following MMO_EVN run stops it as .ootp, while R becomes .MMO and stays
                // there because the MMO run already happened. L, shorter than the UNA header,
                // becomes .crypt.
                Assert.Equal(new[] { "L" + t + ".MMO.crypt", "R" + t + ".MMO", "V" + t + ".EMO.ootp" }, Dateien(u).OrderBy(s => s).ToArray());
                string log = u.LogText();
                Assert.Contains("Keine EdifactDatei", log);
                Assert.Contains("Datei ist eine EinzelVerindungsDatei(EVN)", log);
                Assert.Contains("Datei ist eine EDI-Rechnung380", log);
                foreach (string s in new[] { "L" + t + ".MMO", "V" + t + ".MMO", "R" + t + ".EMO" })
                    Assert.Equal(0, AnzahlDateiZeilen(s));
            }
        }

        /// <summary>BGM-Funktion 7 (Duplikat) stoppt ohne Rückname der Anmeldung; dieselbe Datei ein zweites Mal ist ein Duplikat der Dateiliste.</summary>
        [Fact]
        public void MMO_Duplikat_BGM7UndZweiterLauf()
        {
            string t = Testumgebung.Eindeutig();
            string str_Name = "D" + t + ".MMO";
            // BGM function 7 marks the document as a duplicate; the UNH status element is "3:F".
            string str_Inhalt = str_UNB_MMO + "UNH+ELMOD2001+INVOIC:D:95B:UN:ELMO20++3:F'BGM+380+R" + t + "+7'DTM+3:20260131:102'UNT+4+ELMOD2001'UNZ+1+1'";
            using (var u = new Testumgebung())
            {
                u.Datei(str_Name, str_Inhalt);
                u.Verarbeite("MMO");
                Assert.Empty(u.Meldungen);
                Assert.Equal(new[] { "D" + t + ".D_KMO" }, Dateien(u));
                Assert.Contains("Duplikat", u.LogText());
                var dt = Testumgebung.Abfrage("SELECT d.IN_FOLGE, d.CH_TYP, s.VC_STATE FROM RECH_JJJJ_EDI_DATEI d JOIN RECH_JJJJ_EDI_DATEI_STATE s ON s.RECH_EDI_ID = d.ID_RECH_EDI WHERE d.VC_DATEI LIKE @p0", "%" + str_Name);
                Assert.Equal(1, dt.Rows.Count);
                // IN_FOLGE 3 and CH_TYP "F" come from the two components of the UNH element "3:F".
                Assert.Equal(3L, System.Convert.ToInt64(dt.Rows[0]["IN_FOLGE"]));
                Assert.Equal("F", dt.Rows[0]["CH_TYP"].ToString().Trim());
                Assert.Equal("Datei als Duplikat eingelesen", dt.Rows[0]["VC_STATE"]);
            }
            // New folders but the same database, so the registration from the first block is still
            // present.
            using (var u = new Testumgebung())
            {
                u.Datei(str_Name, str_Inhalt);
                u.Verarbeite("MMO");
                Assert.Empty(u.Meldungen);
                Assert.Equal(new[] { "D" + t + ".KMODbV" }, Dateien(u));
                string log = u.LogText();
                Assert.Contains("Datei bereits Vorhanden!", log);
                // The file is rejected before its header is read, so no transfer status is logged.
                Assert.DoesNotContain("Status bei Transfer", log);
                // The second run adds no row; the single registration from the first run remains.
                Assert.Equal(1, AnzahlDateiZeilen(str_Name));
            }
        }
    }
}
