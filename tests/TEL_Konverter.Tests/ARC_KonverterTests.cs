/*
 * Runs the ARC and ERC converters of a Testumgebung over Vodafone fixed-network EDIFACT
 * interchanges and checks the files in ELFE, the log, the collected messages and the database.
 * Kopf and the message builders tag every interchange with the token t, and the later queries
 * filter on that token. A file meant for the other converter is renamed, then run through that
 * converter on the same environment. A readable invoice file is expected to end as .ootp with
 * nothing stored.
 */
using System.IO;
using Xunit;

namespace TEL_Konverter.Tests
{
    /// <summary>
    /// Vodafone Festnetz: ARC_Konverter (ARC, *.ARC, Rechnungen) und ARC_EVN_Konverter (ERC, *.ERC,
    /// Einzelverbindungen), so gebaut wie Main sie baut. Die Lizenz-Attrappe beendet jede Datei am
    /// ersten Kopf-DTM (.ootp); die Tests prüfen diesen Ausgang und was davor geschieht.
    /// </summary>
    public class ARC_KonverterTests
    {
        /// <summary>
        /// Interchange header: strAbsender is the sender identification, and t is the interchange
        /// reference that the closing UNZ repeats.
        /// </summary>
        static string Kopf(string t, string strAbsender) => "UNA:+.? 'UNB+UNOB:2+" + strAbsender + "+TELIS+260201:0800+" + t + "'";

        // Eine Rechnung (BGM 380) oder Gutschrift (381) mit Kopf, Adressen, einer Gebührengruppe, einer Position und Summen.
        static string Rechnung(string strUNH, string strBGM, string strRenu, string strBkto) =>
            "UNH+" + strUNH + "'BGM+" + strBGM + "+" + strRenu + "+9'DTM+3:20260131:102'DTM+51:20260101:102'DTM+52:20260131:102'PAI+::31'RFF+ADE:" + strBkto + "'"
            + "NAD+SE+VF+Vodafone GmbH+Ferdinand-Braun-Platz+1+Duesseldorf+40549+DE'NAD+IV+KD" + strRenu + "+Muster AG " + strRenu + "+Hauptstrasse+5+Hamburg+20095+DE'CUX+2:EUR:4'TAX+9+VAT+++:::19'"
            + "LIN+1++" + strBkto + "+0'IMD+F++ZZZ:128:92:" + strBkto + ":4930123456'LIN+2++M+2'IMD+C++GG:001:212:M'"
            + "LIN+3++4711+3'IMD+F++ZZZ:128:92:Grundgebuehr Anschluss'QTY+107:1:PCE'DTM+194:20260101:102'MOA+38:10.00'"
            + "UNS+S'MOA+79:10.00'MOA+124:1.90'MOA+125:10.00'MOA+77:11.90'MOA+9:11.90'UNT+22+" + strUNH.Split('+')[0] + "'";

        // Einzelverbindungen eines Anschlusses (BGM 130) mit drei Verbindungen.
        static string EVN(string t) =>
            Kopf(t, "VODAFONE-EDI") + "UNH+E" + t + "+INVOIC:D:95B:UN:ARC31'BGM+130+" + t + "+9'DTM+3:20260131:102'DTM+51:20260101:102'DTM+52:20260131:102'CUX+2:EUR:4'"
            + "LIN+1++1+3'LOC+5++:160::4930123456'LOC+1++X:160:X:4940987654+X:151:X:040'DTM+163:20260115103000:204'DTM+48:000230:402'DTM+326:HZ'IMD+E++126:Hauptzeit'QTY+109:3:MIN'MOA+38:0.12'"
            + "LIN+2++2+3'LOC+5++:160::4930123456'LOC+1++X:160:X:4989123456+X:151:X:089'DTM+163:20260116091500:204'DTM+48:001000:402'QTY+109:10:MIN'MOA+38:0.39'"
            + "LIN+3++3+3'LOC+5++:160::4930123456'LOC+1++X:160:X:4930555555+X:151:X:030'DTM+163:20260117180000:204'DTM+48:000045:402'QTY+109:1:MIN'MOA+38:0.05'"
            + "UNS+S'UNT+30+E" + t + "'UNZ+1+" + t + "'";

        static int Zeilen(string strSQL, params object[] werte) => Testumgebung.Abfrage(strSQL, werte).Rows.Count;

        /// <summary>
        /// The wildcard on both sides finds the name inside a full path and with any suffix, so one
        /// count covers every stored name that contains strName.
        /// </summary>
        static int Registriert(string strName) => Zeilen("SELECT ID_RECH_EDI FROM RECH_JJJJ_EDI_DATEI WHERE VC_DATEI LIKE @p0", "%" + strName + "%");

        [Fact]
        public void ARC_ZweiRechnungen_LizenzStopptAmKopfDatum()
        {
            string t = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // An invoice (BGM 380) and a credit note (BGM 381) in one interchange, so UNZ
                // counts 2. Each UNT repeats the part of its strUNH before the first plus, for
                // example "A" + t.
                string strInhalt = Kopf(t, "VODAFONE") + Rechnung("A" + t + "+INVOIC:D:95B:UN:ARC30+VF", "380", "A" + t, "BK" + t)
                    + Rechnung("G" + t + "+INVOIC:D:95B:UN:ARC31", "381", "G" + t, "BK" + t) + "UNZ+2+" + t + "'";
                u.Datei("VF_" + t + ".ARC", strInhalt);
                u.Verarbeite("ARC");

                Assert.Empty(u.Meldungen);
                // A file stopped by the licence check keeps its name in ELFE with .ootp appended.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "VF_" + t + ".ARC.ootp")));
                Assert.Contains("Ihre Mietzeit ist ausgelaufen!", u.LogText());
                // Vor dem Kopf-DTM wird nichts geschrieben, die Registrierung wird wieder gelöscht.
                Assert.Equal(0, Registriert("VF_" + t));
                Assert.Equal(0, Zeilen("SELECT ID_RECH FROM RECH_JJJJ_KENNUNG WHERE RENU IN (@p0, @p1)", "A" + t, "G" + t));
                Assert.Equal(0, Zeilen("SELECT ID_ADRESE FROM DATEN_ADRESSE WHERE VC_NAME = @p0", "Muster AG A" + t));
                Assert.Empty(Directory.GetFiles(u.DETAIL));

                // Ein zweites Mal ist sie kein Duplikat (nicht mehr registriert): wieder .ootp.
                u.Datei("VF_" + t + ".ARC", strInhalt);
                // The registration was deleted, so the same content passes the hash duplicate
                // check and ends as .ootp again.
                u.Verarbeite("ARC");
                Assert.True(File.Exists(Path.Combine(u.ELFE, "VF_" + t + ".ARC.ootp")));
                // Splitting on the message gives one more part than there are occurrences, so
                // Length - 1 counts them: two runs give two lines.
                Assert.Equal(2, u.LogText().Split(new[] { "Ihre Mietzeit ist ausgelaufen!" }, System.StringSplitOptions.None).Length - 1);
                // A KRCDbV file would mean the second run treated the file as a duplicate.
                Assert.False(File.Exists(Path.Combine(u.ELFE, "VF_" + t + ".KRCDbV")));
            }
        }

        [Fact]
        public void ERC_Einzelverbindungen_AusARCWeitergegeben_LizenzStopptAmKopfDatum()
        {
            string t = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // BGM 130 in einer .ARC: ARC gibt die Datei als .ERC an ARC_EVN_Konverter weiter.
                u.Datei("EVN_" + t + ".ARC", EVN(t));
                // BGM 130 in the first message makes ARC hand the file on without registering it.
                u.Verarbeite("ARC");
                // Only the extension changes, so the ERC run finds the file in the same folder.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "EVN_" + t + ".ERC")));
                Assert.Contains("EinzelVerindungsDatei(EVN)", u.LogText());
                Assert.Equal(0, Registriert("EVN_" + t));

                u.Verarbeite("ERC");
                Assert.Empty(u.Meldungen);
                Assert.True(File.Exists(Path.Combine(u.ELFE, "EVN_" + t + ".ERC.ootp")));
                Assert.Contains("EVN_" + t + ".ERC.ootpUmbenannt", u.LogText());
                Assert.Equal(0, Registriert("EVN_" + t));
                Assert.Equal(0, Zeilen("SELECT ID_EVN FROM EVN WHERE FKTO = @p0", t));
            }
        }

        [Fact]
        public void ERC_Rechnung_GehtZurueckAnARC()
        {
            string t = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                u.Datei("R_" + t + ".ERC", Kopf(t, "VODAFONE-EDI") + Rechnung("R" + t + "+INVOIC:D:95B:UN:ARC30", "380", "R" + t, "BK" + t) + "UNZ+1+" + t + "'");
                u.Verarbeite("ERC");
                // ERC sends invoices back by renaming them to .ARC, and the log line ends with the
                // BGM code.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "R_" + t + ".ARC")));
                Assert.Contains("Datei ist eine EDI-Rechnung380", u.LogText());
                Assert.Equal(0, Registriert("R_" + t));

                u.Verarbeite("ARC");
                Assert.Empty(u.Meldungen);
                Assert.True(File.Exists(Path.Combine(u.ELFE, "R_" + t + ".ARC.ootp")));
            }
        }

        [Fact]
        public void ARC_Fehlerpfade_UnbekannterCode_KeinEDIFACT_KurzeDatei_Duplikat()
        {
            string t = Testumgebung.Eindeutig();
            using (var u = new Testumgebung())
            {
                // The UNH carries the unknown application code ARC99 and the transfer status 1:F
                // as its fourth element. ARC99 leads to the ER5 suffix, and 1:F leads to IN_FOLGE
                // 1 and CH_TYP F below.
                string strER5 = Kopf(t, "VODAFONE") + Rechnung("U" + t + "+INVOIC:D:95B:UN:ARC99++1:F", "380", "U" + t, "BK" + t) + "UNZ+1+" + t + "'";
                u.Datei("U_" + t + ".ARC", strER5);
                u.Datei("X_" + t + ".ARC", "Rechnung als Text " + t);
                // Substring throws if t has fewer than six characters, so Eindeutig must return at
                // least that many.
                u.Datei("K_" + t + ".ARC", t.Substring(6));
                // One run reads all three files, so one bad file must not stop the others.
                u.Verarbeite("ARC");

                Assert.Empty(u.Meldungen);
                // Unbekannter Anwendungscode im UNH: ER5, die Datei bleibt registriert (Übertragung 1:F aus dem UNH).
                Assert.True(File.Exists(Path.Combine(u.ELFE, "U_" + t + ".KRCER5")));
                Assert.Contains("unbekannter Anwendungscode: ARC99", u.LogText());
                var dt = Testumgebung.Abfrage("SELECT d.IN_FOLGE, d.CH_TYP, s.VC_STATE FROM RECH_JJJJ_EDI_DATEI d JOIN RECH_JJJJ_EDI_DATEI_STATE s ON s.RECH_EDI_ID = d.ID_RECH_EDI WHERE d.VC_DATEI LIKE @p0", "%U_" + t + "%");
                Assert.Equal(1, dt.Rows.Count);
                // The cast unboxes, so IN_FOLGE must arrive as a 64-bit integer; any other type
                // throws instead of comparing unequal.
                Assert.Equal(1L, (long)dt.Rows[0]["IN_FOLGE"]);
                Assert.Equal("F", dt.Rows[0]["CH_TYP"]);
                Assert.Equal("Datei mit Fehlern eingelesen", dt.Rows[0]["VC_STATE"]);
                // Kein EDIFACT (auch eine kürzere Datei als der UNA): .crypt und nicht mehr registriert.
                Assert.True(File.Exists(Path.Combine(u.ELFE, "X_" + t + ".ARC.crypt")));
                Assert.True(File.Exists(Path.Combine(u.ELFE, "K_" + t + ".ARC.crypt")));
                Assert.Equal(0, Registriert("X_" + t) + Registriert("K_" + t));

                // Dieselbe Datei ein zweites Mal: Duplikat, nicht gelesen (DbV), nicht neu registriert.
                u.Datei("U_" + t + ".ARC", strER5);
                // Same bytes, same stored hash: the file becomes DbV and is neither read nor
                // registered again.
                u.Verarbeite("ARC");
                Assert.Empty(u.Meldungen);
                Assert.True(File.Exists(Path.Combine(u.ELFE, "U_" + t + ".KRCDbV")));
                Assert.Contains("Datei bereits Vorhanden!", u.LogText());
                Assert.Equal(1, Registriert("U_" + t));
            }
        }
    }
}
