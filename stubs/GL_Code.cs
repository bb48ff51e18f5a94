// Lizenz-Stand-in: Für diesen Build gibt es keine Lizenz, und keine darf erzeugt werden.
// GL_Code verweigert immer: ECO-Ausgabe, 0 Datensätze im Monat, Mietzeit abgelaufen.
// Kein Argument, keine Einstellung, kein Datum und kein Test schaltet ihn frei.
using System;

namespace Brivevik.TELIS.GL
{
    /// <summary>
    /// Lizenz des Programms (Stand-in, verweigert immer).
    /// </summary>
    public class GL_Code
    {
        public GL_Code_Konverter KON_ARC { get; } = new GL_Code_Konverter();
        public GL_Code_Konverter KON_DTM { get; } = new GL_Code_Konverter();
        public GL_Code_Konverter KON_DTF { get; } = new GL_Code_Konverter();
        public GL_Code_Konverter KON_MMO { get; } = new GL_Code_Konverter();
        public GL_Code_Konverter KON_TWO { get; } = new GL_Code_Konverter();
        public GL_Code_Konverter KON_VST { get; } = new GL_Code_Konverter();

        public bool isEco()
        {
            return true;
        }
    }

    /// <summary>
    /// Lizenz eines Konverters: Ende der Mietzeit und erlaubte Datensätze im Monat (ECO).
    /// </summary>
    public class GL_Code_Konverter
    {
        public DateTime getZeitraum()
        {
            return DateTime.MinValue;
        }

        public int getAnzahl()
        {
            return 0;
        }
    }
}
