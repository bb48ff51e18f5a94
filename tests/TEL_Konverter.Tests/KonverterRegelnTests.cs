using System.Collections.Generic;
using Brivevik.TELIS.Konverter;
using Xunit;

namespace TEL_Konverter.Tests
{
    /// <summary>Regeln der Basisklasse Konverter, auf denen jeder Konverter aufsetzt.</summary>
    public class KonverterRegelnTests
    {
        private readonly Konverter k = new COM_AA_EVN_Konverter();

        [Fact]
        public void Explode_TrenntMitFreigabezeichenUndLeerenFeldern()
        {
            Assert.Equal(new List<string> { "UNH", "1", "", "INVOIC:D:96A" }, k.explode("+", "UNH+1++INVOIC:D:96A", true, "?"));
            Assert.Equal(new List<string> { "UNH", "1", "INVOIC:D:96A" }, k.explode("+", "UNH+1++INVOIC:D:96A", "?"));
            // Ein Trennzeichen hinter dem Freigabezeichen bleibt im Feld.
            Assert.Equal(new List<string> { "FTX", "A+B", "C" }, k.explode("+", "FTX+A?+B+C", true, "?"));
        }
    }
}
