using System.Collections.Generic;
using Brivevik.TELIS.Konverter;
using Xunit;

namespace TEL_Konverter.Tests
{
    /// <summary>Regeln der Basisklasse Konverter, auf denen jeder Konverter aufsetzt.</summary>
    public class KonverterRegelnTests
    {
        private readonly Betraege k = new Betraege();

        /// <summary>Macht die Betragsumwandlung der Segment-Handler für den Test erreichbar.</summary>
        private class Betraege : COM_AA_EVN_Konverter
        {
            public decimal Dezimal(string s, string strDezimalzeichen) { cDN = strDezimalzeichen; return StringToDecimal(s); }
        }

        [Fact]
        public void Explode_TrenntMitFreigabezeichenUndLeerenFeldern()
        {
            Assert.Equal(new List<string> { "UNH", "1", "", "INVOIC:D:96A" }, k.explode("+", "UNH+1++INVOIC:D:96A", true, "?"));
            Assert.Equal(new List<string> { "UNH", "1", "INVOIC:D:96A" }, k.explode("+", "UNH+1++INVOIC:D:96A", "?"));
            // Ein Trennzeichen hinter dem Freigabezeichen bleibt im Feld.
            Assert.Equal(new List<string> { "FTX", "A+B", "C" }, k.explode("+", "FTX+A?+B+C", true, "?"));
        }

        [Fact]
        public void Betraege_UndTeilstrings()
        {
            // Das Dezimalzeichen der Datei (UNA) wird zum deutschen Komma; sonst gilt de-DE.
            Assert.Equal(12.5m, k.Dezimal("12.50", "."));
            Assert.Equal(-3.75m, k.Dezimal("-3,75", ","));
            Assert.Equal(1250m, k.Dezimal("12.50", ","));
            // Blöcke brechen am letzten Leerzeichen, Anführungszeichen und führende Zeilenumbrüche fallen weg.
            Assert.Equal(new List<string> { "Grundgebuehr", "Tarif S Monat" }, k.ZeichenkettenBlockbildung("Grundgebuehr Tarif S Monat", 13));
            Assert.Equal(new List<string> { "A", "B;C", "" }, k.ClearQuotesAfterExplode(new List<string> { "\n\"A\"", "\"B;C\"", "" }));
        }
    }
}
