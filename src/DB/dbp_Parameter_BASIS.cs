/*
 * A provider-neutral query parameter that keeps every DbParameter property in its own field and
 * can be turned into either a SQL Server SqlParameter or a Firebird FbParameter. Callers build it
 * with one of the constructors, which set the name and type and optionally the source column, size
 * or null mapping. They then fill Value and call toSqlParameter or toFbParameter for the
 * connection in use. Each conversion builds a new provider object and copies the fields into it,
 * so later property changes on this instance do not reach parameters already produced.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using FirebirdSql.Data.FirebirdClient;


namespace Brivevik.TELIS.DB
{
    public class dbp_Parameter_BASIS : System.Data.Common.DbParameter
    {

        #region Fiels

        private System.Data.DbType _DbType;
        private System.Data.ParameterDirection _Direction;
        private bool _isNullable;
        private string _ParameterName;
        private int _Size;
        private string _SourceColumn;
        private bool _SourceColumnNullMapping;
        private System.Data.DataRowVersion _SourceVersion;
        private object _Value;

        #endregion

        #region Properties

        public override System.Data.DbType DbType
        {
            get { return _DbType; }
            set { _DbType = value; }
        }

        public override System.Data.ParameterDirection Direction
        {
            get { return _Direction; }
            set { _Direction = value; }
        }

        public override bool IsNullable
        {
            get { return _isNullable; }
            set { _isNullable = value; }
        }

        public override string ParameterName
        {
            get { return _ParameterName; }
            set { _ParameterName = value; }
        }

        public override int Size
        {
            get { return _Size; }
            set { _Size = value; }
        }

        public override string SourceColumn
        {
            get { return _SourceColumn; }
            set { _SourceColumn = value; }
        }

        public override bool SourceColumnNullMapping
        {
            get { return _SourceColumnNullMapping; }
            set { _SourceColumnNullMapping = value; }
        }

        public override System.Data.DataRowVersion SourceVersion
        {
            get { return _SourceVersion; }
            set { _SourceVersion = value; }
        }

        public override object Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the type back to DbType.Object, which neither conversion switch maps, so a reset
        /// parameter converts with the type a new provider parameter starts with.
        /// </summary>
        public override void ResetDbType()
        {
            _DbType = System.Data.DbType.Object;
        }

        public System.Data.SqlClient.SqlParameter toSqlParameter()
        {
            System.Data.SqlClient.SqlParameter SQLParm = new System.Data.SqlClient.SqlParameter();

            // Only Int32, Int64, String (as VarChar) and DateTime get an explicit SqlDbType; any
            // other DbType, such as Decimal, keeps the type the new SqlParameter starts with.
            switch (DbType)
            {
                case (DbType.Int32):
                    { SQLParm.SqlDbType = SqlDbType.Int; break; }
                case (DbType.Int64):
                    { SQLParm.SqlDbType = SqlDbType.BigInt; break; }
                case (DbType.String):
                    { SQLParm.SqlDbType = SqlDbType.VarChar; break; }
                case (DbType.DateTime):
                    { SQLParm.SqlDbType = SqlDbType.DateTime; break; }


            }

            SQLParm.Direction = this.Direction;
            SQLParm.IsNullable = this.SourceColumnNullMapping;
            SQLParm.ParameterName = this.ParameterName;
            SQLParm.Size = this.Size;
            SQLParm.SourceColumn = this.SourceColumn;
            SQLParm.SourceColumnNullMapping = this.SourceColumnNullMapping;
            // Value is assigned after the type; for a DbType not mapped above, the SqlParameter
            // infers its type from this value instead.
            SQLParm.Value = this.Value;



            return SQLParm;

        }

        public FbParameter toFbParameter()
        {
            FbParameter FBParm = new FbParameter();

            // The Firebird mapping covers Int64 as BigInt, String as VarChar and DateTime as
            // TimeStamp; every other DbType, Int32 included, keeps the FbParameter's starting
            // type.
            switch (DbType)
            {
                case (DbType.Int64):
                    { FBParm.FbDbType = FbDbType.BigInt; break; }
                case (DbType.String):
                    { FBParm.FbDbType = FbDbType.VarChar; break; }
                case (DbType.DateTime):
                    { FBParm.FbDbType = FbDbType.TimeStamp; break; }


            }

            FBParm.Direction = this.Direction;
            FBParm.IsNullable = this.IsNullable;
            FBParm.ParameterName = this.ParameterName;
            FBParm.Size = this.Size;
            FBParm.SourceColumn = this.SourceColumn;
            FBParm.SourceColumnNullMapping = this.SourceColumnNullMapping;
            FBParm.SourceVersion = this.SourceVersion;
            FBParm.Value = this.Value;

            return FBParm;

        }

        /// <summary>
        /// Each constructor sets only the properties it takes; the rest keep their field defaults
        /// (Size 0, no source column, Value null) until they are set through the properties.
        /// </summary>
        public dbp_Parameter_BASIS(string str_ParameterName, System.Data.DbType Type) : base()
        {
            ParameterName = str_ParameterName;
            DbType = Type;
        }

        public dbp_Parameter_BASIS(string str_ParameterName, string str_SourceColumn, System.Data.DbType Type) : base()
        {
            ParameterName = str_ParameterName;
            SourceColumn = str_SourceColumn;
            DbType = Type;

        }

        /// <summary>
        /// The flag fills SourceColumnNullMapping, which both conversions copy into the provider
        /// parameter.
        /// </summary>
        public dbp_Parameter_BASIS(string str_ParameterName, string str_SourceColumn, System.Data.DbType Type, bool bSourceColumnNullMapping) : base()
        {
            ParameterName = str_ParameterName;
            SourceColumn = str_SourceColumn;
            DbType = Type;
            SourceColumnNullMapping = bSourceColumnNullMapping;

        }


        public dbp_Parameter_BASIS(string str_ParameterName, System.Data.DbType Type, int int_Size) : base()
        {
            ParameterName = str_ParameterName;
            DbType = Type;
            Size = int_Size;
        }

        public dbp_Parameter_BASIS(string str_ParameterName, string str_SourceColumn, System.Data.DbType Type, int int_Size) : base()
        {
            ParameterName = str_ParameterName;
            SourceColumn = str_SourceColumn;
            DbType = Type;
            Size = int_Size;

        }

        #endregion
    }

}
