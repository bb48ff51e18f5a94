/*
 * Carries four on/off flags that are handed to a converter to select which conversion steps it
 * performs; they can be set all at once or one by one.
 */
namespace TEL_Konverter.DB
{
    public class KonvertierungsWeg
    {
        public bool bo_DatenKonvertieren { get; set; }
        public bool bo_DetailrechnungDeckblatt { get; set; }
        public bool bo_DetailrechnungAlles { get; set; }
        public bool bo_DetailrechnungBeleg { get; set; }

        /// <summary>
        /// Without arguments, all four flags are on.
        /// </summary>
        public KonvertierungsWeg()
        {
            bo_DatenKonvertieren = true;
            bo_DetailrechnungAlles = true;
            bo_DetailrechnungBeleg = true;
            bo_DetailrechnungDeckblatt = true;
        }

        /// <summary>
        /// Callers must pass bo_DetailrechnungDeckblatt as the second argument, even though it is
        /// assigned last.
        /// </summary>
        public KonvertierungsWeg(bool _bo_DatenKonvertieren, bool _bo_DetailrechnungDeckblatt, bool _bo_DetailrechnungAlles, bool _bo_DetailrechnungBeleg)
        {
            bo_DatenKonvertieren = _bo_DatenKonvertieren;
            bo_DetailrechnungAlles = _bo_DetailrechnungAlles;
            bo_DetailrechnungBeleg = _bo_DetailrechnungBeleg;
            bo_DetailrechnungDeckblatt = _bo_DetailrechnungDeckblatt;
        }
    }
}
