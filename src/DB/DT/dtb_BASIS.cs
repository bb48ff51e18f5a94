/*
 * A DataTable that carries one extra value, an enum_TabellenTyp, through a plain get/set property,
 * and adds no other behaviour to DataTable.
 */
using System.Data;
using Brivevik.TELIS.DB;



namespace Brivevik.TELIS.DB.DT
{
    public class dtb_BASIS : DataTable
    {
        #region Fields

        private enum_TabellenTyp _enum_TabellenTyp;

        #endregion

        #region Properties

        public enum_TabellenTyp enum_TabellenTyp
        {

            get { return _enum_TabellenTyp; }
            set { _enum_TabellenTyp = value; }
        }

        #endregion

        #region Methods

        #endregion


    }
}
