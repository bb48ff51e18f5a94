/*
 * Builds, in its constructor, the column layout of a table marked as a temporary table. The
 * columns are a primary-key ID, a foreign ID column ID_RECH, a sequence number, a one-character
 * type, a run of currency columns and a three-character currency code. No rows are added here; the
 * constructor only declares columns for code that fills the table later. Columns are added one
 * after another, so their positions follow the order of the Add calls, as the numbered trailing
 * comments record.
 */
using Brivevik.TELIS.DB;
using Brivevik.TELIS.DB.DC;
using System;



namespace Brivevik.TELIS.DB.DT
{
    public class dtb_TeilSegment : dtb_BASIS
    {
        /// <summary>
        /// All columns are declared at construction, so each new instance already carries the full
        /// column set and nothing has to be added afterwards.
        /// </summary>
        public dtb_TeilSegment()
        {
            enum_TabellenTyp = enum_TabellenTyp.TempTabelle;





            // The ID column is added before it becomes the key, so the key array below refers to a
            // column that already belongs to this table.
            DO_ID_PK_BASIS doID = new DO_ID_PK_BASIS(); //Id= 01
            doID.ColumnName = "ID";
            doID.Caption = "ID";
            Columns.Add(doID);

            // The key array has a single entry, so rows are identified by ID alone, and two rows
            // with the same ID value break the key.
            DO_ID_PK_BASIS[] colPK = new DO_ID_PK_BASIS[1];
            colPK[0] = doID;
            this.PrimaryKey = colPK;



            // ID_RECH is a plain foreign ID column; no relation or constraint to another table is
            // set up here.
            DO_ID_FREMD_BASIS ddoID_RECH = new DO_ID_FREMD_BASIS(); // ddoID_RECH = 02
            ddoID_RECH.ColumnName = "ID_RECH";
            ddoID_RECH.Caption = "ID der Rechnung";
            Columns.Add(ddoID_RECH);



            DO_BASIS dIN_FOLGE = new DO_BASIS(); // IN_FOLGE = 03
            dIN_FOLGE.Caption = "Folge";
            dIN_FOLGE.ColumnName = "IN_FOLGE";
            // Int64 gives the sequence number the full signed 64-bit range.
            dIN_FOLGE.DataType = typeof(Int64);
            Columns.Add(dIN_FOLGE);



            DO_BASIS dCH_TYP = new DO_BASIS(); // CH_TYP = 04
            dCH_TYP.Caption = "Typ";
            dCH_TYP.ColumnName = "CH_TYP";
            dCH_TYP.DataType = typeof(string);
            // MaxLength 1 limits CH_TYP to a single character, so a code such as "A" fits while
            // "AB" is too long.
            dCH_TYP.MaxLength = 1;
            Columns.Add(dCH_TYP);



            // The currency columns set only caption and name, so their data type is whatever
            // DO_CURRENCY_BASIS itself provides.
            DO_CURRENCY_BASIS dALIB = new DO_CURRENCY_BASIS();
            dALIB.Caption = "ALIB";
            dALIB.ColumnName = "ALIB";
            Columns.Add(dALIB);

            DO_CURRENCY_BASIS dMPAY = new DO_CURRENCY_BASIS();
            dMPAY.Caption = "MPAY";
            dMPAY.ColumnName = "MPAY";
            Columns.Add(dMPAY);

            // From FIX on, the amounts come in six pairs, each base column followed by its UST_
            // column: fixed, variable, one-time, foreign, discount and credit.
            DO_CURRENCY_BASIS dFIX = new DO_CURRENCY_BASIS();
            dFIX.Caption = "Fixbeträge";
            dFIX.ColumnName = "FIX";
            Columns.Add(dFIX);

            DO_CURRENCY_BASIS dUST_FIX = new DO_CURRENCY_BASIS();
            dUST_FIX.Caption = "UST-Fixbeträge";
            dUST_FIX.ColumnName = "UST_FIX";
            Columns.Add(dUST_FIX);

            DO_CURRENCY_BASIS dVAR = new DO_CURRENCY_BASIS();
            dVAR.Caption = "Variablebeträge";
            dVAR.ColumnName = "VAR";
            Columns.Add(dVAR);

            DO_CURRENCY_BASIS dUST_VAR = new DO_CURRENCY_BASIS();
            dUST_VAR.Caption = "UST-Variablebeträge";
            dUST_VAR.ColumnName = "UST_VAR";
            Columns.Add(dUST_VAR);

            DO_CURRENCY_BASIS dEIN = new DO_CURRENCY_BASIS();
            dEIN.Caption = "Einmaligebeträge";
            dEIN.ColumnName = "EIN";
            Columns.Add(dEIN);

            DO_CURRENCY_BASIS dUST_EIN = new DO_CURRENCY_BASIS();
            dUST_EIN.Caption = "UST-Einmaligebeträge";
            dUST_EIN.ColumnName = "UST_EIN";
            Columns.Add(dUST_EIN);

            DO_CURRENCY_BASIS dFREMD = new DO_CURRENCY_BASIS();
            dFREMD.Caption = "Fremdbeträge";
            dFREMD.ColumnName = "FREMD";
            Columns.Add(dFREMD);

            DO_CURRENCY_BASIS dUST_FREMD = new DO_CURRENCY_BASIS();
            dUST_FREMD.Caption = "UST-Fremdbeträge";
            dUST_FREMD.ColumnName = "UST_FREMD";
            Columns.Add(dUST_FREMD);

            DO_CURRENCY_BASIS dRABATT = new DO_CURRENCY_BASIS();
            dRABATT.Caption = "Rabatt";
            dRABATT.ColumnName = "RABATT";
            Columns.Add(dRABATT);

            DO_CURRENCY_BASIS dUST_RABATT = new DO_CURRENCY_BASIS();
            dUST_RABATT.Caption = "UST-Rabatt";
            dUST_RABATT.ColumnName = "UST_RABATT";
            Columns.Add(dUST_RABATT);

            DO_CURRENCY_BASIS dGUTSCHRIFT = new DO_CURRENCY_BASIS();
            dGUTSCHRIFT.Caption = "Gutschrift";
            dGUTSCHRIFT.ColumnName = "GUTSCHRIFT";
            Columns.Add(dGUTSCHRIFT);

            DO_CURRENCY_BASIS dUST_GUTSCHRIFT = new DO_CURRENCY_BASIS();
            dUST_GUTSCHRIFT.Caption = "UST-Gutschrift";
            dUST_GUTSCHRIFT.ColumnName = "UST_GUTSCHRIFT";
            Columns.Add(dUST_GUTSCHRIFT);

            // The total columns that follow are only declared; nothing in this class computes
            // NETTO, UST, BRUTTO or GESAMT from the amounts above.
            DO_CURRENCY_BASIS dNETTO = new DO_CURRENCY_BASIS();
            dNETTO.Caption = "Nettobetrag";
            dNETTO.ColumnName = "NETTO";
            Columns.Add(dNETTO);

            DO_CURRENCY_BASIS dUSTPFL = new DO_CURRENCY_BASIS();
            dUSTPFL.Caption = "Umsatzsteuerpflichtigeranteil";
            dUSTPFL.ColumnName = "USTPFL";
            Columns.Add(dUSTPFL);

            DO_CURRENCY_BASIS dUST = new DO_CURRENCY_BASIS();
            dUST.Caption = "Umsatzsteuer";
            dUST.ColumnName = "UST";
            Columns.Add(dUST);

            DO_CURRENCY_BASIS dBRUTTO = new DO_CURRENCY_BASIS();
            dBRUTTO.Caption = "Bruttobetrag";
            dBRUTTO.ColumnName = "BRUTTO";
            Columns.Add(dBRUTTO);

            DO_CURRENCY_BASIS dUEBERTRAG = new DO_CURRENCY_BASIS();
            dUEBERTRAG.Caption = "Übertrag";
            dUEBERTRAG.ColumnName = "UEBERTRAG";
            Columns.Add(dUEBERTRAG);

            DO_CURRENCY_BASIS dGESAMT = new DO_CURRENCY_BASIS();
            dGESAMT.Caption = "Gesamtbetrag";
            dGESAMT.ColumnName = "GESAMT";
            Columns.Add(dGESAMT);

            DO_VC_BASIS dWAEHRUNG = new DO_VC_BASIS();
            dWAEHRUNG.Caption = "Währung";
            dWAEHRUNG.ColumnName = "WAEHRUNG";
            // MaxLength 3 fits a three-letter code such as EUR and rejects anything longer.
            dWAEHRUNG.MaxLength = 3;
            // Unique is false, so any number of rows may hold the same currency code.
            dWAEHRUNG.Unique = false;
            // WAEHRUNG is the only column in this table given a SpaltenTyp, here
            // enum_SpaltenTyp.kommtVonDB.
            dWAEHRUNG.SpaltenTyp = enum_SpaltenTyp.kommtVonDB;
            Columns.Add(dWAEHRUNG);
        }



    }
}
