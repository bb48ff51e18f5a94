/*
 * Looks up or creates master-data rows through a shared cmd_BASIS command and returns their IDs.
 * setWerttoDB handles a single text value in a lookup table and inserts it when it is absent.
 * setzeSTAM_JJJJ_KENNUNG finds the STAM_JJJJ_KENNUNG row for a period and account, then either
 * inserts or updates it. Both methods need the command from the second constructor; the
 * parameterless constructor leaves it null.
 */
using System;
using System.Collections.Generic;
using Brivevik.TELIS.DB.DP.pFB;

namespace Brivevik.TELIS.Konverter
{
    class Vorbelegung
    {
        private Brivevik.TELIS.DB.DP.pFB.cmd_BASIS Comand;

        public bool bo_Nutze_MS_DB
        {
            get; set;
        }

        public Vorbelegung()
        {
        }

        public Vorbelegung(cmd_BASIS cmd,bool bo_Nutze_MS_DB)
        {
            Initaliesiere(cmd,bo_Nutze_MS_DB);
        }
        protected void Initaliesiere(cmd_BASIS cmd, bool bo_Nutze_MS_DB)
        {
            Comand = cmd;
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
        }


        /// <summary>
        /// Returns the ID for strWert in strSpalte of strTabelle, inserting the value first when it
        /// is not found. It returns DBNull.Value when strWert is empty or whitespace. STAM_KST uses
        /// ID_KST as its key column, and every other table uses ID_STAM_FELD.
        /// </summary>
        public object setWerttoDB(string strTabelle, string strSpalte, string strWert)
        {
            object objRueckgabe = DBNull.Value;

            string[] strBedingung = null;
            object[] objWert = null;

            List<object> _Parameter = new List<object>();
            List<string> _SpaltenNamen = new List<string>();

            if (!strWert.Trim().Equals(string.Empty))
            {
                // Values are cut to 35 characters before both lookup and insert, so two values
                // sharing their first 35 characters get the same ID.
                if (strWert.Length > 35)
                    strWert = strWert.Substring(0, 35);
                // The insert writes M_ID as 0 together with the value column.
                strBedingung = new string[] { "M_ID", strSpalte };
                objWert = new object[] { 0, strWert };
                _Parameter.Add(0);
                _Parameter.Add(strWert ?? string.Empty);
                _SpaltenNamen.Add(strSpalte);
                if (strTabelle.Equals("STAM_KST"))
                    objRueckgabe = Comand.getIDbyString(strTabelle, new string[] { strSpalte }, new string[] { strWert }, "ID_KST", _SpaltenNamen.ToArray());
                else
                    objRueckgabe = Comand.getIDbyString(strTabelle, new string[] { strSpalte }, new string[] { strWert }, "ID_STAM_FELD", _SpaltenNamen.ToArray());
                // A lookup result of -1 means not found and is turned into DBNull, so the insert
                // branch below runs.
                if (objRueckgabe.ToString().Equals("-1"))
                {
                    objRueckgabe = DBNull.Value;
                }
                if (objRueckgabe == DBNull.Value)
                {
                    if (strTabelle.Equals("STAM_KST"))
                        objRueckgabe = Comand.InsertDataGetNewId(strTabelle, strBedingung, _Parameter.ToArray(), objWert, "ID_KST", _SpaltenNamen.ToArray());
                    else
                        objRueckgabe = Comand.InsertDataGetNewId(strTabelle, strBedingung, _Parameter.ToArray(), objWert, "ID_STAM_FELD", _SpaltenNamen.ToArray());
                }
            }
            return objRueckgabe;
        }


        /// <summary>
        /// Finds the row matching all six values and updates it, or inserts it when it is missing;
        /// in both cases its ID is returned.
        /// </summary>
        public Int64 setzeSTAM_JJJJ_KENNUNG(Int64 _lon_ID_RFN,
                                                     string _m_fkto,
                                                     Int64? _lon_ID_BKTO,
                                                     Int64? _Mandant_ID,
                                                     string _sm_RechJahr,
                                                     string _sm_RechMonat)
        {
            Int64 _ID_STAM_JJJJ = -1;

            // _SpaltenNamen, _Wert, _Parameter and _Weg are parallel lists with one entry per
            // column in the same order. A new column must be added to all four at the same
            // position.
            List<string> _SpaltenNamen = new List<string>();
            List<object> _Wert = new List<object>();
            List<object> _Parameter = new List<object>();
            List<string> _Weg = new List<string>();

            _SpaltenNamen.Add("RFN_ID");
            _Wert.Add(_lon_ID_RFN);
            _Parameter.Add(_lon_ID_RFN);
            _Weg.Add("RFN_ID");

            _SpaltenNamen.Add("FKTO");
            _Wert.Add(_m_fkto);
            _Parameter.Add(_m_fkto ?? string.Empty);
            _Weg.Add("FKTO");

            _SpaltenNamen.Add("BKTO_ID");
            // A missing BKTO is stored as DBNull in _Wert but passed as 0 in _Parameter, while a
            // missing Mandant is 0 in both lists.
            if (_lon_ID_BKTO != null)
            {
                _Wert.Add(_lon_ID_BKTO.Value);
            }
            else
            {
                _Wert.Add(DBNull.Value);
            }
            _Parameter.Add(_lon_ID_BKTO == null ? 0 : _lon_ID_BKTO);
            _Weg.Add("BKTO_ID");


            _SpaltenNamen.Add("MANDANT_ID");
            if (_Mandant_ID != null)
                _Wert.Add(_Mandant_ID);
            else
                _Wert.Add(0);
            _Parameter.Add(_Mandant_ID == null ? 0 : _Mandant_ID);
            _Weg.Add("MANDANT_ID");

            _SpaltenNamen.Add("CH_RECHJAHR");
            _Wert.Add(_sm_RechJahr);
            _Parameter.Add(_sm_RechJahr ?? string.Empty);
            _Weg.Add("CH_RECHJAHR");

            _SpaltenNamen.Add("CH_RECHMONAT");
            _Wert.Add(_sm_RechMonat);
            _Parameter.Add(_sm_RechMonat ?? string.Empty);
            _Weg.Add("CH_RECHMONAT");

            // The lookup returns -1 when no row matches all six columns.
            _ID_STAM_JJJJ = Comand.getIDbyString("STAM_JJJJ_KENNUNG", _SpaltenNamen.ToArray(), _Wert.ToArray(), "ID_STAM_JJJJ", _Weg.ToArray());

            if (_ID_STAM_JJJJ == -1)
            {
                //Datensatz fehlt
                _ID_STAM_JJJJ = Comand.InsertDataGetNewId("STAM_JJJJ_KENNUNG",
                                                          _SpaltenNamen,
                                                          _Wert,
                                                          _Parameter,
                                                          "ID_STAM_JJJJ",
                                                          _Weg.ToArray());
            }
            else
            {
                //Datensatz existiert verändern
                Comand.UpdateData("STAM_JJJJ_KENNUNG",
                                   _SpaltenNamen.ToArray(),
                                   _Parameter.ToArray(),
                                   _Wert.ToArray(),
                                   "ID_STAM_JJJJ",
                                   _ID_STAM_JJJJ,
                                   "ID_STAM_JJJJ",
                                   _Weg.ToArray());

            }
            // The returned ID is the one found by the lookup or the one created by the insert.
            return _ID_STAM_JJJJ;
        }
    }
}
