/*
 * Writes a status message for EDI file IDs into RECH_JJJJ_EDI_DATEI_STATE through the cmd_BASIS
 * command object. During a conversion, IDs are collected with ADDlon_IDausEDI_DATEI, and
 * SET_STATE_To_Current_Conversion then writes the same message for each collected ID.
 * Initaliesiere must run first, because the parameterless constructor leaves both the list and the
 * command null.
 */
using FirebirdSql.Data.FirebirdClient;
using Brivevik.TELIS.DB.DP.pFB;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
 
namespace Brivevik.TELIS.Konverter
{
    public class DB_LOG_BASIS
    {
        public bool bo_Nutze_MS_DB { get; set; }
        private cmd_BASIS Comand;
        protected List<long> ls_IDausEDI_DATEI;

        public DB_LOG_BASIS()
        {

        }
        public DB_LOG_BASIS(cmd_BASIS cmd, bool bo_Nutze_MS_DB)
        {
            Initaliesiere(cmd, bo_Nutze_MS_DB);
        }

        protected void Initaliesiere(cmd_BASIS cmd, bool bo_Nutze_MS_DB)
        {
            ls_IDausEDI_DATEI = new List<long>();
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            Comand = cmd; 
        }

        /// <summary>
        /// A null ID is skipped without notice. Duplicates are not filtered, so an ID added twice
        /// gets its state written twice.
        /// </summary>
        public void ADDlon_IDausEDI_DATEI(long? _lon_IDausEDI_DATEI)
        {
            if (_lon_IDausEDI_DATEI != null)
            {
                long lon_IDausEDI_DATEI = Convert.ToInt64(_lon_IDausEDI_DATEI);
                ADDlon_IDausEDI_DATEI(lon_IDausEDI_DATEI);
            }
        }

        public void ADDlon_IDausEDI_DATEI(long _lon_IDausEDI_DATEI)
        {
            ls_IDausEDI_DATEI.Add(_lon_IDausEDI_DATEI);
        }

        public void SET_STATE(string _strMeldung, long? _lon_IDausEDI_DATEI)
        {
            if (_lon_IDausEDI_DATEI != null)
            {
                long lon_IDausEDI_DATEI = Convert.ToInt64(_lon_IDausEDI_DATEI);
                SET_STATE(_strMeldung, lon_IDausEDI_DATEI);
            }
        }

        /// <summary>
        /// The names and values are paired by index, so both lists must be built in the same order.
        /// NEW_DAT is the local time as a culture-formatted string.
        /// </summary>
        public void SET_STATE(string _strMeldung, long _lon_IDausEDI_DATEI)
        {
            List<string> colNAMES = new List<string>();
            List<Object> colVALUE = new List<object>();

            colNAMES.Add("RECH_EDI_ID");
            colVALUE.Add(_lon_IDausEDI_DATEI);

            colNAMES.Add("VC_STATE");
            colVALUE.Add(_strMeldung);

            colNAMES.Add("NEW_DAT");
            colVALUE.Add(DateTime.Now.ToString());

           Comand.InsertOrUpdateData("RECH_JJJJ_EDI_DATEI_STATE", colNAMES.ToArray(), colVALUE.ToArray(), "RECH_EDI_ID", false);
        }

        /// <summary>
        /// An empty list writes nothing.
        /// </summary>
        public void SET_STATE_To_Current_Conversion(string _strMeldung  )
        {
            foreach (long item in ls_IDausEDI_DATEI)
            {
                SET_STATE(_strMeldung, item);
            }
        }
    }
}
