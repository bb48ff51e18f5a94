using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;

using Brivevik.TELIS.DB.DP.pFB;

namespace Brivevik.TELIS.GL
{
    public class GL_Config
    {
        private cmd_BASIS Comand;
        private DataTable dt_Data;
        private string str_QRY;

        public GL_Config(System.Data.Common.DbConnection Con, bool bo_Nutze_MS_DB)
        {
            Initaliesiere(Con, bo_Nutze_MS_DB);
        }
        /// <summary>
        /// Any exception from creating or opening the connection is written to the console and not
        /// rethrown. The table load below runs either way.
        /// </summary>
        protected void Initaliesiere(System.Data.Common.DbConnection Con, bool bo_Nutze_MS_DB)
        {
            try
            {
                Comand = new cmd_BASIS(Con, bo_Nutze_MS_DB);
                Comand.Connection.Open();
                // Throwing here lands in the catch just below, so a closed connection is only
                // reported on the console.
                if (Comand.Connection.State != ConnectionState.Open)
                {
                    throw new Exception("Kein Verbindung zur Datenbank.[GL_Config]");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            str_QRY = "SELECT * FROM GL_CONFIG";
            dt_Data = Comand.LoadDataTable(str_QRY);
        }

        public cmd_BASIS GetComand()
        {
            return Comand;
        }
        public object getVCWert(enum_GLConfig _ENUM_Eintrag, long _lon_Mandant = 0)
        {
            object obj_Wert;
            object obj_New_Wert;
            DataRow[] drows_Data;

            // The filter is built from numbers only. Example: client 0 and an entry whose value is
            // 5 give "MANDANT_ID=0 AND BI_EINTRAG =5". If several rows match, only the first is
            // used.
            drows_Data = dt_Data.Select("MANDANT_ID=" + _lon_Mandant.ToString() + " AND BI_EINTRAG =" + ((long)_ENUM_Eintrag).ToString());
            char NeuerWertTyp = ' ';

            // An enum value with no name formats as digits, for example "99". Its first character
            // is then a digit, so it falls to the default case and is returned as text.
            NeuerWertTyp = _ENUM_Eintrag.ToString().ToUpper()[0];

            if (drows_Data.Length > 0)
            {
                // A DBNull value becomes an empty string. For I, L and B the conversion then
                // throws and the catch returns 0, 0L or false.
                obj_Wert = drows_Data[0]["VC_WERT"].ToString();
                switch (NeuerWertTyp)
                {
                    case 'I':
                        try
                        {
                            obj_New_Wert = Convert.ToInt32(obj_Wert);
                        }
                        catch (Exception)
                        {
                            obj_New_Wert = 0;
                        }
                        break;
                    case 'L':
                        try
                        {
                            obj_New_Wert = Convert.ToInt64(obj_Wert);
                        }
                        catch (Exception)
                        {
                            obj_New_Wert = (long)0;
                        }
                        break;
                    case 'B':
                        try
                        {
                            obj_New_Wert = Convert.ToBoolean(obj_Wert);
                        }
                        catch (Exception)
                        {
                            obj_New_Wert = false;
                        }
                        break;
                    case 'D':
                        // Unlike the other types, text that does not parse as a date is not
                        // caught, so the exception reaches the caller.
                        obj_New_Wert = Convert.ToDateTime(obj_Wert);
                        break;
                    default:
                        obj_New_Wert = obj_Wert;
                        break;
                }
            }
            else
            {
                // With no row, the defaults are 0, 0L, false, the current time, or null for text
                // entries.
                switch (NeuerWertTyp)
                {
                    case 'I':
                        obj_New_Wert = 0;
                        break;
                    case 'L':
                        obj_New_Wert = (long)0;
                        break;
                    case 'B':
                        obj_New_Wert = false;
                        break;
                    case 'D':
                        obj_New_Wert = DateTime.Now;
                        break;
                    default:
                        obj_New_Wert = null;
                        break;
                }
            }

            return obj_New_Wert;
        }
        /// <summary>
        /// Converts the value by the same first-letter rule. Bool and date values are stored as
        /// their ToString text. A value that cannot convert to int or long throws here, before
        /// anything is written.
        /// </summary>
        public void setVCWert(enum_GLConfig _Eintrag, long _lon_Mandant, object _obj_Wert)
        {
            object objWert;
            DataRow[] drows_Data;
            char NeuerWertTyp = ' ';

            NeuerWertTyp = _Eintrag.ToString().ToUpper()[0];

            switch (NeuerWertTyp)
            {
                case 'I':
                    objWert = Convert.ToInt32(_obj_Wert);
                    break;
                case 'L':
                    objWert = Convert.ToInt64(_obj_Wert);
                    break;
                case 'B':
                    objWert = _obj_Wert.ToString();
                    break;
                case 'D':
                    objWert = _obj_Wert.ToString();
                    break;
                default:
                    objWert = _obj_Wert;
                    break;
            }

            // Looks up the existing row only in the cached table; a row written below is also
            // applied to that cache, so later calls see it.
            drows_Data = dt_Data.Select("MANDANT_ID=" + _lon_Mandant.ToString() + " AND BI_EINTRAG =" + ((long)_Eintrag).ToString());

            List<string> strFeldNamen = new List<string>();
            List<object> objValue = new List<object>();

            strFeldNamen.Add(" MANDANT_ID");
            strFeldNamen.Add("BI_EINTRAG");
            strFeldNamen.Add("VC_WERT");

            objValue.Add(_lon_Mandant);
            objValue.Add((long)_Eintrag);
            objValue.Add(objWert);

            if (drows_Data.Length > 0)
            {
                // Forces bo_SchreibeZuDB to true for this single write, then restores the caller's
                // setting.
                bool bo_schreibeZuDB = Comand.bo_SchreibeZuDB;
                Comand.bo_SchreibeZuDB = true;
                Comand.UpdateData("GL_CONFIG", strFeldNamen, objValue, "ID_CONFIG", drows_Data[0]["ID_CONFIG"]);
                Comand.bo_SchreibeZuDB = bo_schreibeZuDB;
                // Keeps the cache in step with the database. A null value is stored as DBNull.
                drows_Data[0]["VC_WERT"] = objWert ?? DBNull.Value;
            }
            else
            {
                bool bo_schreibeZuDB = Comand.bo_SchreibeZuDB;
                Comand.bo_SchreibeZuDB = true;
                // The ID returned by the insert becomes ID_CONFIG of the new cached row, so a
                // later update finds that row by its key.
                long lonID = Comand.InsertDataGetNewId("GL_CONFIG", strFeldNamen, objValue, "ID_CONFIG");
                Comand.bo_SchreibeZuDB = bo_schreibeZuDB;
                DataRow drow_Neu = dt_Data.NewRow();
                drow_Neu["ID_CONFIG"] = lonID;
                drow_Neu["MANDANT_ID"] = _lon_Mandant;
                drow_Neu["BI_EINTRAG"] = (long)_Eintrag;
                drow_Neu["VC_WERT"] = objWert ?? DBNull.Value;
                dt_Data.Rows.Add(drow_Neu);
            }
        }
    }

}
