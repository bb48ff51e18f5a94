/*
 * Turns column-name and value arrays into SQL text for either SQL Server (SqlClient) or Firebird,
 * runs it on one shared DbConnection, and returns new or found primary keys, loaded DataTables or
 * success flags. The constructor ties the backend to a write mode. On the SQL Server path the
 * flag-checking write methods fill the in-memory DataSet ds; on the Firebird path they execute
 * against the database. Insert and update methods append audit columns and render values as
 * literals through addSpaltenSettings, addWerteSettings, updateWertSetting, doFilterString or
 * toSqlLiteral. They then pass the text to UpdateDataTable, UpdateDataTableGetNewId or
 * LoadDataTable, which open the connection when it is closed and usually close it again. In
 * DataSet mode dic_DbIDs caches a key-text-to-ID map per table and dic_IDs holds the next ID to
 * hand out per table; both live as long as the instance. Most database errors are shown in a
 * MessageBox and reported as -1, 0 or false rather than thrown.
 */
namespace Brivevik.TELIS.DB.DP.pFB
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using FirebirdSql.Data.FirebirdClient;

    /// <summary>
    /// Every query method reads the same flags, so changing bo_Nutze_MS_DB after construction also
    /// changes which command and parameter classes are created and which SQL dialect is written.
    /// </summary>
    public class cmd_BASIS
    {
        /// <summary>
        /// Cast to SqlConnection when bo_Nutze_MS_DB is true and to FbConnection otherwise. Its
        /// runtime type has to match that flag, or every query method throws InvalidCastException
        /// before executing anything.
        /// </summary>
        public DbConnection Connection { get; set; }
        public bool bo_Nutze_MS_DB { get; set; } = false;
        /// <summary>
        /// When true, insert and update methods run their SQL against the database. Several
        /// overloads return 0 or true without executing anything when it is false.
        /// </summary>
        public bool bo_SchreibeZuDB { get; set; }
        /// <summary>
        /// Checked only when bo_SchreibeZuDB is false; then the insert overloads that support it
        /// add rows to ds instead of the database.
        /// </summary>
        public bool bo_SchreibeDS { get; set; } = false;
        /// <summary>
        /// Tables in here carry the database table's name and are created on first insert, with
        /// columns typed from the sample values passed in.
        /// </summary>
        public DataSet ds { get; set; }
        /// <summary>
        /// Per table name, a map from key text to primary key. Key text is each key column's value
        /// as text followed by '|', so values "AB" and 42 give "AB|42|". Filled from the database
        /// on first use and extended as rows are inserted.
        /// </summary>
        public Dictionary<string, Dictionary<string, long>> dic_DbIDs { get; set; }
        /// <summary>
        /// Per table name, the next primary key InsertDataGetNewId assigns in DataSet mode; the
        /// entry is removed and re-added on every insert.
        /// </summary>
        public Dictionary<string, long> dic_IDs { get; set; }
        public Dictionary<string, List<int>> dic_KeyIndex { get; set; }

        /// <summary>
        /// Leaves Connection, ds and all three dictionaries null, so they must be assigned before
        /// any query or DataSet method runs or those methods throw NullReferenceException. Both
        /// write flags stay false here, so the flag-checking insert and update methods write
        /// nothing.
        /// </summary>
        public cmd_BASIS()
        {
        }

        /// <summary>
        /// SQL Server gives DataSet mode (bo_SchreibeDS true, bo_SchreibeZuDB false), while
        /// Firebird gives direct database writes (bo_SchreibeZuDB true). The caches start empty for
        /// each instance.
        /// </summary>
        public cmd_BASIS(DbConnection _Connection, bool bo_Nutze_MS_DB)
        {
            Connection = _Connection;
            this.bo_Nutze_MS_DB = bo_Nutze_MS_DB;
            ds = new DataSet();
            if (this.bo_Nutze_MS_DB)
            {
                bo_SchreibeZuDB = false;
                bo_SchreibeDS = true;
            }
            else
            {
                bo_SchreibeZuDB = true;
                bo_SchreibeDS = false;
            }
            dic_DbIDs = new Dictionary<string, Dictionary<string, long>>();
            dic_IDs = new Dictionary<string, long>();
            dic_KeyIndex = new Dictionary<string, List<int>>();
        }

        /// <summary>
        /// Runs one non-query in a transaction of its own, commits it and then closes the
        /// connection, even if it had been opened elsewhere. A null or empty query returns false
        /// without touching the connection. On failure the transaction, if one was begun, is rolled
        /// back and the exception is rethrown, so callers see an exception rather than false.
        /// </summary>
        public bool UpdateDataTable(string strQRY)
        {
            bool boErgebnis = false;
            DbTransaction transaction = null;
            if (!string.IsNullOrEmpty(strQRY))
            {
                using (DbCommand cmdTemp =
                    bo_Nutze_MS_DB
                    ? (DbCommand)new SqlCommand { Connection = (SqlConnection)Connection }
                    : new FbCommand { Connection = (FbConnection)Connection })
                {
                    try
                    {
                        // Opening only when the connection is closed lets one that is already open
                        // be reused; this must come first because BeginTransaction needs an open
                        // connection.
                        if (cmdTemp.Connection.State != ConnectionState.Open)
                        {
                            cmdTemp.Connection.Open();
                        }
                        transaction = cmdTemp.Connection.BeginTransaction();
                        // The command is given the transaction so that its statement is part of
                        // what Commit and Rollback act on.
                        if (bo_Nutze_MS_DB)
                        {
                            cmdTemp.Transaction = (SqlTransaction)transaction;
                        }
                        else
                        {
                            cmdTemp.Transaction = (FbTransaction)transaction;
                        }
                        cmdTemp.CommandText = strQRY;
                        cmdTemp.ExecuteNonQuery();
                        transaction.Commit();
                        cmdTemp.Connection.Close();
                        cmdTemp.Dispose();
                        boErgebnis = true;
                    }
                    catch (Exception e)
                    {
                        if (transaction != null)
                        {
                            transaction.Rollback();
                        }
                        throw e;
                    }
                }
            }
            return boErgebnis;
        }

        /// <summary>
        /// Executes inside the caller's transaction and never commits it, so the caller decides
        /// when to commit. The connection is closed only when no transaction was passed, which
        /// keeps it open for the caller's further statements. On failure it rolls back the caller's
        /// transaction, shows the error with the SQL text and returns false.
        /// </summary>
        public bool UpdateDataTable(string strQRY, DbTransaction transaction)
        {
            bool boErgebnis = false;
            if (!string.IsNullOrEmpty(strQRY))
            {
                using (DbCommand cmdTemp =
                    bo_Nutze_MS_DB
                    ? (DbCommand)new SqlCommand { Connection = (SqlConnection)Connection }
                    : new FbCommand { Connection = (FbConnection)Connection })
                {
                    try
                    {
                        if (cmdTemp.Connection.State != ConnectionState.Open)
                        {
                            cmdTemp.Connection.Open();
                        }
                        cmdTemp.Transaction = transaction;
                        cmdTemp.CommandText = strQRY;
                        cmdTemp.ExecuteNonQuery();
                        if (transaction == null)
                        {
                            cmdTemp.Connection.Close();
                        }
                        cmdTemp.Dispose();
                        boErgebnis = true;
                    }
                    catch (Exception e)
                    {
                        // After this rollback the caller's transaction is finished, so a caller
                        // that gets false must not commit or reuse it.
                        transaction.Rollback();
                        MessageBox.Show($"{e.Message}\r\n SQL:{strQRY}", "DA_BASE UpdateDataTable ", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return boErgebnis;
                    }
                }
            }
            return boErgebnis;
        }

        /// <summary>
        /// Binds each dbp_Parameter_BASIS as a SqlParameter or FbParameter and runs the statement
        /// in the given transaction, or in one begun here when none is given, then commits that
        /// transaction in both cases. A caller-supplied transaction is therefore finished here and
        /// cannot carry later statements. Errors roll back, are shown with the SQL text and return
        /// false; an empty query returns false with nothing opened.
        /// </summary>
        public bool UpdateDataTable(string strQRY, List<dbp_Parameter_BASIS> lsdbpParameter, DbTransaction _transaction)
        {
            var boResult = false;
            if (!string.IsNullOrEmpty(strQRY))
            {
                using (var cmdTemp = bo_Nutze_MS_DB
                    ? (DbCommand)new SqlCommand { Connection = (SqlConnection)Connection }
                    : new FbCommand { Connection = (FbConnection)Connection })
                {
                    if (cmdTemp.Connection.State != ConnectionState.Open)
                    {
                        cmdTemp.Connection.Open();
                    }
                    // Unspecified requests no particular isolation level for the transaction begun
                    // here.
                    var transaction = _transaction ?? cmdTemp.Connection.BeginTransaction(IsolationLevel.Unspecified);
                    cmdTemp.Transaction = transaction;

                    // The placeholders in strQRY must match the ParameterName values of the list,
                    // as UpdateSYSData builds them.
                    if (bo_Nutze_MS_DB)
                    {
                        foreach (var x in lsdbpParameter)
                        {
                            cmdTemp.Parameters.Add(x.toSqlParameter());
                        }
                    }
                    else
                    {
                        foreach (var x in lsdbpParameter)
                        {
                            cmdTemp.Parameters.Add(x.toFbParameter());
                        }
                    }

                    cmdTemp.CommandText = strQRY;
                    try
                    {
                        cmdTemp.ExecuteNonQuery();
                        transaction.Commit();
                        boResult = true;
                        cmdTemp.Connection.Close();
                        cmdTemp.Dispose();
                    }
                    catch (Exception e)
                    {
                        transaction?.Rollback();
                        MessageBox.Show($"{e.Message}\r\n SQL:{strQRY}", "DA_BASE UpdateDataTable(Parameters)", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            return boResult;
        }

        /// <summary>
        /// Runs a scalar query without a transaction and returns the first column of the first row
        /// as long. DBNull becomes 0, and a query returning no row also yields 0 because
        /// Convert.ToInt64(null) is 0. Errors are shown and give -1, and an empty query gives -1
        /// without opening the connection. The insert builders use it for INSERT ...
        /// OUTPUT/RETURNING, and DataSet mode uses it for the SELECT ISNULL(MAX(...), 0) + 1000
        /// query.
        /// </summary>
        public long UpdateDataTableGetNewId(string strQRY)
        {
            long lonErgebnis = -1;
            DbCommand cmdTemp = null;

            if (bo_Nutze_MS_DB)
            {
                cmdTemp = new SqlCommand();
                cmdTemp.Connection = (SqlConnection)Connection;
            }
            else
            {
                cmdTemp = new FbCommand();
                cmdTemp.Connection = (FbConnection)Connection;
            }

            if (!string.IsNullOrEmpty(strQRY))
            {
                if (cmdTemp.Connection.State != ConnectionState.Open)
                {
                    cmdTemp.Connection.Open();
                }
                try
                {
                    cmdTemp.CommandText = strQRY;
                    object objTemp = cmdTemp.ExecuteScalar();
                    lonErgebnis = objTemp != DBNull.Value ? Convert.ToInt64(objTemp) : 0;
                }
                catch (Exception x)
                {
                    MessageBox.Show(x.Message + "\n SQL:" + strQRY, "cmd_BASIS UpdateDataTableGetNewID", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // Closes the shared connection after every non-empty query, even when it had
                    // been open before the call.
                    Connection.Close();
                }
            }
            return lonErgebnis;
        }

        /// <summary>
        /// Works like the single-argument overload, but on SQL Server with i_IDimQuelltextErzeugt
        /// equal to 1 it wraps the statement in SET IDENTITY_INSERT dbo.&lt;table&gt; ON and OFF,
        /// so the insert may supply its own value for the identity column. All three statements run
        /// on the same open connection because IDENTITY_INSERT is a session setting. For any other
        /// flag value, and always on Firebird, the statement runs alone.
        /// </summary>
        public long UpdateDataTableGetNewId(string strQRY, int i_IDimQuelltextErzeugt, string str_Tabelle)
        {
            long lonErgebnis = -1;
            DbCommand cmdTemp = null;

            if (bo_Nutze_MS_DB)
            {
                cmdTemp = new SqlCommand { Connection = (SqlConnection)Connection };
            }
            else
            {
                cmdTemp = new FbCommand { Connection = (FbConnection)Connection };
            }

            if (!string.IsNullOrEmpty(strQRY))
            {
                if (cmdTemp.Connection.State != ConnectionState.Open)
                {
                    cmdTemp.Connection.Open();
                }
                try
                {
                    if (bo_Nutze_MS_DB && i_IDimQuelltextErzeugt == 1)
                    {
                        cmdTemp.CommandText = "SET IDENTITY_INSERT dbo." + str_Tabelle + " ON;";
                        cmdTemp.ExecuteNonQuery();
                        cmdTemp.CommandText = strQRY;
                        object obj = cmdTemp.ExecuteScalar();
                        // Unlike the single-argument overload, a DBNull result is not mapped to 0:
                        // Convert.ToInt64 throws InvalidCastException, which the catch turns into
                        // -1.
                        lonErgebnis = Convert.ToInt64(obj);
                        cmdTemp.CommandText = "SET IDENTITY_INSERT dbo." + str_Tabelle + " OFF";
                        cmdTemp.ExecuteNonQuery();
                    }
                    else
                    {
                        cmdTemp.CommandText = strQRY;
                        object obj = cmdTemp.ExecuteScalar();
                        lonErgebnis = Convert.ToInt64(obj);
                    }
                }
                catch (Exception x)
                {
                    MessageBox.Show($"{x.Message}\n SQL:{strQRY}", "cmd_BASIS UpdateDataTableGetNewID", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    Connection.Close();
                }
            }
            return lonErgebnis;
        }

        /// <summary>
        /// Begins a transaction on the connection, reads the scalar as long, commits, and closes
        /// the connection in every case. On failure it rolls back, shows the error and returns -1;
        /// an empty query returns -1 without opening or beginning anything. A DBNull result ends in
        /// the catch and -1, as in the identity overload.
        /// </summary>
        public long UpdateDataTableGetNewId(string strQRY, DbTransaction transaction)
        {
            long lonErgebnis = -1;
            DbCommand cmdTemp = null;
            if (bo_Nutze_MS_DB)
            {
                cmdTemp = new SqlCommand { Connection = (SqlConnection)Connection };
            }
            else
            {
                cmdTemp = new FbCommand { Connection = (FbConnection)Connection };
            }
            if (!string.IsNullOrEmpty(strQRY))
            {
                if (cmdTemp.Connection.State != ConnectionState.Open)
                {
                    cmdTemp.Connection.Open();
                }
                transaction = cmdTemp.Connection.BeginTransaction();
                cmdTemp.Transaction = transaction;
                try
                {
                    cmdTemp.CommandText = strQRY;
                    object obj = cmdTemp.ExecuteScalar();
                    lonErgebnis = Convert.ToInt64(obj);
                    transaction.Commit();
                }
                catch (Exception x)
                {
                    transaction.Rollback();
                    MessageBox.Show($"{x.Message}\n SQL:{strQRY}", "DA_BASE UpdateDataTableGetNewID", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    Connection.Close();
                }
            }
            return lonErgebnis;
        }

        /// <summary>
        /// Enlists the caller's transaction and adds the given provider parameters, which must be
        /// SqlParameter or FbParameter to match bo_Nutze_MS_DB. It never commits. On failure it
        /// rolls back the caller's transaction and returns -1. After any non-empty query the
        /// finally block closes the shared connection.
        /// </summary>
        public long UpdateDataTableGetNewId(string strQRY, DbParameter[] _DbP, DbTransaction transaction)
        {
            long lonErgebnis = -1;

            DbCommand cmdTemp = null;
            if (bo_Nutze_MS_DB)
            {
                cmdTemp = new SqlCommand();
                cmdTemp.Connection = (SqlConnection)Connection;
                cmdTemp.CommandType = CommandType.Text;
                cmdTemp.Transaction = transaction;
                cmdTemp.Parameters.AddRange(_DbP);
            }
            else
            {
                cmdTemp = new FbCommand();
                cmdTemp.Connection = (FbConnection)Connection;
                cmdTemp.CommandType = CommandType.Text;
                cmdTemp.Transaction = transaction;
                cmdTemp.Parameters.AddRange(_DbP);
            }
            if (!string.IsNullOrEmpty(strQRY))
            {
                if (cmdTemp.Connection.State != ConnectionState.Open)
                {
                    cmdTemp.Connection.Open();
                }
                try
                {
                    cmdTemp.CommandText = strQRY;
                    object obj = cmdTemp.ExecuteScalar();
                    lonErgebnis = Convert.ToInt64(obj);
                }
                catch (Exception x)
                {
                    transaction.Rollback();
                    MessageBox.Show($"{x.Message}\n SQL:{strQRY}", "DA_BASE UpdateDataTableGetNewID", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    Connection.Close();
                }
            }
            return lonErgebnis;
        }

        /// <summary>
        /// Converts the dbp_Parameter_BASIS list into provider parameters chosen by the instance's
        /// bo_Nutze_MS_DB. It then begins a transaction of its own, reads the scalar as long,
        /// commits and closes the connection. Errors roll back, are shown and give -1, and an empty
        /// query gives -1.
        /// </summary>
        public long UpdateDataTableGetNewId(string strQRY, List<dbp_Parameter_BASIS> _DbP, bool bo_Nutze_MS_DB, DbTransaction transaction)
        {
            long lonErgebnis = -1;

            DbCommand cmdTemp = null;
            if (this.bo_Nutze_MS_DB)
            {
                cmdTemp = new SqlCommand();
                cmdTemp.Connection = (SqlConnection)Connection;
                cmdTemp.CommandType = CommandType.Text;
                List<SqlParameter> lssqlParameter = new List<SqlParameter>();
                foreach (var item in _DbP)
                {
                    SqlParameter sqlPa = item.toSqlParameter();
                    lssqlParameter.Add(sqlPa);
                }
                cmdTemp.Parameters.AddRange(lssqlParameter.ToArray());
            }
            else
            {
                cmdTemp = new FbCommand();
                cmdTemp.Connection = (FbConnection)Connection;
                cmdTemp.CommandType = CommandType.Text;
                List<FbParameter> lssqlParameter = new List<FbParameter>();
                foreach (var item in _DbP)
                {
                    FbParameter sqlPa = item.toFbParameter();
                    lssqlParameter.Add(sqlPa);
                }
                cmdTemp.Parameters.AddRange(lssqlParameter.ToArray());
            }
            if (!string.IsNullOrEmpty(strQRY))
            {
                if (cmdTemp.Connection.State != ConnectionState.Open)
                {
                    cmdTemp.Connection.Open();
                }
                transaction = cmdTemp.Connection.BeginTransaction();
                cmdTemp.Transaction = transaction;
                try
                {
                    cmdTemp.CommandText = strQRY;
                    object obj = cmdTemp.ExecuteScalar();
                    lonErgebnis = Convert.ToInt64(obj);
                    transaction.Commit();
                }
                catch (Exception x)
                {
                    transaction.Rollback();
                    MessageBox.Show($"{x.Message}\n SQL:{strQRY}", "DA_BASE UpdateDataTableGetNewID", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    Connection.Close();
                }
            }
            return lonErgebnis;
        }

        /// <summary>
        /// Runs a query through a DbDataReader into a new DataTable and closes the connection
        /// afterwards. An empty query returns an empty table without opening the connection. On
        /// error the message is shown and the table is returned as far as it was filled, possibly
        /// without columns, so callers that index Rows[0] get an exception instead of data.
        /// </summary>
        public DataTable LoadDataTable(string strQRY)
        {
            var res = new DataTable();
            DbCommand cmdTemp = null;

            if (bo_Nutze_MS_DB)
            {
                cmdTemp = new SqlCommand { Connection = (SqlConnection)Connection };
            }
            else
            {
                cmdTemp = new FbCommand { Connection = (FbConnection)Connection };
            }

            if (!string.IsNullOrEmpty(strQRY))
            {
                if (cmdTemp.Connection.State != ConnectionState.Open)
                {
                    cmdTemp.Connection.Open();
                }
                DbDataReader dr = null;
                try
                {
                    // BeginLoadData suspends notifications, index maintenance and constraints
                    // while Load fills the table; EndLoadData in the finally turns them back on
                    // even after an error.
                    res.BeginLoadData();
                    cmdTemp.CommandText = strQRY;
                    dr = cmdTemp.ExecuteReader();
                    res.Load(dr);
                }
                catch (Exception x)
                {
                    MessageBox.Show($"{x.Message}/n SQL:{strQRY}", "cmd_BASiS LoadDataTable", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    if (dr != null) dr.Close();
                    res.EndLoadData();
                    cmdTemp.Connection.Close();
                }
            }
            return res;
        }

        /// <summary>
        /// Decides ownership by connection state. A closed connection is opened here, a transaction
        /// is begun, then committed or rolled back, and the connection is closed afterwards. An
        /// already open connection is taken to carry the caller's transaction, which is enlisted
        /// and left uncommitted, and the connection stays open. Errors are shown and the partly
        /// filled table is returned.
        /// </summary>
        public DataTable LoadDataTable(string strQRY, DbTransaction transaction)
        {
            var res = new DataTable();
            DbCommand cmdTemp = null;

            if (bo_Nutze_MS_DB)
            {
                cmdTemp = new SqlCommand { Connection = (SqlConnection)Connection };
            }
            else
            {
                cmdTemp = new FbCommand { Connection = (FbConnection)Connection };
            }

            // Records that this call opened the connection, so commit, rollback and close happen
            // only in that case.
            bool boEigeneTransaktion = false;
            if (cmdTemp.Connection.State != ConnectionState.Open)
            {
                cmdTemp.Connection.Open();
                transaction = cmdTemp.Connection.BeginTransaction();
                boEigeneTransaktion = true;
            }
            if (!string.IsNullOrEmpty(strQRY))
            {
                DbDataReader dr = null;
                try
                {
                    res.BeginLoadData();
                    cmdTemp.CommandText = strQRY;
                    cmdTemp.Transaction = transaction;
                    dr = cmdTemp.ExecuteReader();
                    res.Load(dr);
                    if (boEigeneTransaktion) transaction.Commit();
                }
                catch (Exception x)
                {
                    if (boEigeneTransaktion) transaction.Rollback();
                    MessageBox.Show($"{x.Message}/n SQL:{strQRY}", "cmd_BASiS LoadDataTable", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    if (dr != null) dr.Close();
                    res.EndLoadData();
                    if (boEigeneTransaktion) Connection.Close();
                }
            }
            return res;
        }

        /// <summary>
        /// Binds the parameter list. If the connection is closed, it opens it and begins a
        /// transaction that replaces the caller's. After loading, it commits whichever transaction
        /// the command carries and closes the connection, so a caller-supplied transaction on an
        /// open connection is committed here too. On error it rolls back, shows the message with
        /// _DbP and the transaction rendered by ToString() in the caption, and returns the partly
        /// filled table.
        /// </summary>
        public DataTable LoadDataTable(string strQRY, List<dbp_Parameter_BASIS> _DbP, DbTransaction transaction)
        {
            var res = new DataTable();
            DbCommand cmdTemp = null;

            if (bo_Nutze_MS_DB)
            {
                cmdTemp = new SqlCommand { Connection = (SqlConnection)Connection };
                cmdTemp.Transaction = transaction;
                List<SqlParameter> lssqlParameter = new List<SqlParameter>();
                foreach (var item in _DbP)
                {
                    SqlParameter sqlPa = item.toSqlParameter();
                    lssqlParameter.Add(sqlPa);
                }
                cmdTemp.Parameters.AddRange(lssqlParameter.ToArray());
            }
            else
            {
                cmdTemp = new FbCommand { Connection = (FbConnection)Connection };
                cmdTemp.Transaction = transaction;
                List<FbParameter> lssqlParameter = new List<FbParameter>();
                foreach (var item in _DbP)
                {
                    FbParameter sqlPa = item.toFbParameter();

                    lssqlParameter.Add(sqlPa);
                }
                cmdTemp.Parameters.AddRange(lssqlParameter.ToArray());
            }

            if (cmdTemp.Connection.State != ConnectionState.Open)
            {
                cmdTemp.Connection.Open();
                transaction = cmdTemp.Connection.BeginTransaction();
            }
            if (!string.IsNullOrEmpty(strQRY))
            {
                DbDataReader dr = null;
                try
                {
                    res.BeginLoadData();
                    cmdTemp.CommandText = strQRY;
                    cmdTemp.Transaction = transaction;
                    dr = cmdTemp.ExecuteReader();
                    res.Load(dr);
                    transaction.Commit();
                }
                catch (Exception x)
                {
                    transaction.Rollback();
                    MessageBox.Show($"{x.Message}/n SQL:{strQRY}", "cmd_BASiS LoadDataTable" + _DbP.ToString() + transaction.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    if (dr != null) dr.Close();
                    res.EndLoadData();
                    Connection.Close();
                }
            }
            return res;
        }
        /// <summary>
        /// Returns the ID of a row whose key columns match, inserting one when none is found. In
        /// DataSet mode both the lookup and the insert work on the caches and ds; on the database
        /// path they run SQL. Returns 0 when neither write flag is set, although the database
        /// lookup has still run.
        /// </summary>
        public long InsertDataIfNotExistsGetId(string strTabelle, string[] strTempSpalten, object[] objTempType, object[] objTempWerte, string strPKSpalte, string[] str_KeySpalten)
        {
            long lonErgebnis = -1;
            lonErgebnis = getIDbyString(strTabelle, strTempSpalten, objTempWerte, strPKSpalte, str_KeySpalten);
            if (lonErgebnis == -1)
            {
                lonErgebnis = InsertDataGetNewId(strTabelle, strTempSpalten, objTempType, objTempWerte, strPKSpalte, str_KeySpalten);
            }
            if (bo_SchreibeZuDB || bo_SchreibeDS)
            {
                return lonErgebnis;
            }
            return 0;
        }

        /// <summary>
        /// Appends IN_VIEW = 0, NEW_U_ID = 0 and NEW_DAT = current time as text to the caller's
        /// columns and values. With bo_SchreibeZuDB it runs a dialect-specific INSERT that returns
        /// the new primary key; with bo_SchreibeDS it adds the row to ds under an ID assigned here.
        /// With neither flag it returns -1 and writes nothing. objTempType holds one sample value
        /// per column, and only the sample's runtime type is used, to type new DataTable columns.
        /// </summary>
        public long InsertDataGetNewId(string strTabelle, string[] strTempSpalten, object[] objTempType, object[] objTempWerte, string strPKSpalte, string[] str_KeySpalten)
        {
            string[] strSpalten = new string[strTempSpalten.Length + 3];
            for (int i = 0; i < strTempSpalten.Length; i++)
            {
                strSpalten[i] = strTempSpalten[i];
            }
            object[] objWerte = new object[objTempWerte.Length + 3];
            for (int i = 0; i < objTempWerte.Length; i++)
            {
                objWerte[i] = objTempWerte[i];
            }
            object[] objType = new object[objTempType.Length + 3];
            for (int i = 0; i < objTempType.Length; i++)
            {
                objType[i] = objTempType[i];
            }
            // The audit columns fill the last three slots, so index i keeps pairing strSpalten,
            // objWerte and objType for the caller's columns.
            strSpalten[strSpalten.Length - 3] = "IN_VIEW";
            strSpalten[strSpalten.Length - 2] = "NEW_U_ID";
            strSpalten[strSpalten.Length - 1] = "NEW_DAT";
            objWerte[objWerte.Length - 3] = 0;
            objWerte[objWerte.Length - 2] = 0;
            // DateTime.Now.ToString() uses the current culture, so NEW_DAT reaches the SQL as
            // quoted text in that culture's date format.
            objWerte[objWerte.Length - 1] = DateTime.Now.ToString();
            objType[objType.Length - 3] = 0;
            objType[objType.Length - 2] = 0;
            objType[objType.Length - 1] = DateTime.Now.ToString();
            string strQRY = string.Empty;
            if (bo_SchreibeZuDB == true)
            {
                if (bo_Nutze_MS_DB)
                {
                    strQRY = "INSERT INTO " + strTabelle + "(" + addSpaltenSettings(strSpalten) + ") OUTPUT Inserted." + strPKSpalte + " VALUES(" + addWerteSettings(objWerte) + ");";
                }
                else
                {
                    strQRY = "INSERT INTO " + strTabelle + "(" + addSpaltenSettings(strSpalten) + ") VALUES(" + addWerteSettings(objWerte) + ") RETURNING " + strPKSpalte + ";";
                }
                var newID = UpdateDataTableGetNewId(strQRY);
                return newID;
            }
            else
            {
                if (bo_SchreibeDS == true)
                {
                    DataTable outTable = null;
                    long lonNewId = -1;
                    // On the first insert for a table the DataTable is created with the primary
                    // key as a long column and every other column typed from objType; later
                    // inserts only add columns not seen before.
                    if (!ds.Tables.Contains(strTabelle))
                    {
                        outTable = new DataTable(strTabelle);
                        DataColumn dataCPk = new DataColumn(strPKSpalte, typeof(long));
                        outTable.Columns.Add(dataCPk);
                        for (int i = 0; i < strSpalten.Length; i++)
                        {
                            if (strSpalten[i] != strPKSpalte)
                            {
                                // A null sample throws NullReferenceException here. The audit
                                // samples make IN_VIEW and NEW_U_ID Int32 columns and NEW_DAT a
                                // String column.
                                DataColumn dataCIsRowFirm = new DataColumn(strSpalten[i], objType[i].GetType());
                                outTable.Columns.Add(dataCIsRowFirm);
                            }
                        }
                        ds.Tables.Add(outTable);
                        // The first DataSet ID for a table is the database's highest key plus
                        // 1000: MAX 250 gives 1250, and an empty table gives 0 + 1000 = 1000. With
                        // the constructor's flag pairing this mode occurs only on SQL Server,
                        // where ISNULL exists.
                        lonNewId = UpdateDataTableGetNewId("SELECT ISNULL (MAX(" + strPKSpalte + "), 0) + 1000 FROM " + strTabelle);
                    }
                    else
                    {
                        outTable = ds.Tables[strTabelle];
                        for (int i = 0; i < strSpalten.Length; i++)
                        {
                            if (!outTable.Columns.Contains(strSpalten[i]))
                            {
                                DataColumn dataCIsRowFirm = new DataColumn(strSpalten[i], objType[i].GetType());
                                outTable.Columns.Add(dataCIsRowFirm);
                            }
                        }
                        // Later inserts take the next ID from dic_IDs. The entry is removed first
                        // because the Add below throws on an existing key. A ds table that has no
                        // dic_IDs entry, for example one created by InsertData, gets a fresh MAX +
                        // 1000 query.
                        if (dic_IDs.ContainsKey(strTabelle))
                        {
                            lonNewId = dic_IDs[strTabelle];
                            dic_IDs.Remove(strTabelle);
                        }
                        else
                        {
                            lonNewId = UpdateDataTableGetNewId("SELECT ISNULL (MAX(" + strPKSpalte + "), 0) + 1000 FROM " + strTabelle);
                        }
                    }
                    // Stores the next free ID: assigning 1000 leaves 1001 for the table's
                    // following insert.
                    dic_IDs.Add(strTabelle, lonNewId + 1);
                    DataRow dr = outTable.NewRow();
                    dr[strPKSpalte] = lonNewId;
                    for (int i = 0; i < strSpalten.Length; i++)
                    {
                        dr[strSpalten[i]] = objWerte[i];
                    }
                    outTable.Rows.Add(dr);
                    Dictionary<string, long> lookup = null;
                    // When key columns are given, the new row's key text is registered so later
                    // getIDbyString calls in DataSet mode find it. The map is loaded once per
                    // table from the database (primary key plus key columns) and is only extended
                    // after that; when two rows share a key text, the first one wins.
                    if (str_KeySpalten != null)
                    {
                        if (dic_DbIDs.ContainsKey(strTabelle))
                        {
                            lookup = dic_DbIDs[strTabelle];
                        }
                        else
                        {
                            lookup = new Dictionary<string, long>();
                            string strQRYLook = "SELECT " + strPKSpalte;
                            foreach (var item in str_KeySpalten)
                            {
                                strQRYLook += ", " + item;
                            }
                            strQRYLook += " FROM " + strTabelle;
                            var dtTemp = LoadDataTable(strQRYLook);

                            foreach (DataRow drTemp in dtTemp.Rows)
                            {
                                string strKeyTemp = "";
                                foreach (var item in str_KeySpalten)
                                {
                                    strKeyTemp += (drTemp[item] != DBNull.Value ? drTemp[item].ToString() : "") + "|";
                                }
                                if (!lookup.ContainsKey(strKeyTemp))
                                {
                                    // The unboxing cast requires the primary key column to come
                                    // back as Int64; an int column throws InvalidCastException.
                                    lookup.Add(strKeyTemp, (long)drTemp[strPKSpalte]);
                                }
                            }
                            dic_DbIDs.Add(strTabelle, lookup);
                        }
                        string strKey = "";
                        foreach (var item in str_KeySpalten)
                        {
                            // The key text is read back from the DataRow, so it uses the ToString
                            // of the stored column value, as the entries loaded from the database
                            // do.
                            strKey += (dr[item] != DBNull.Value ? dr[item].ToString() : "") + "|";
                        }
                        if (!lookup.ContainsKey(strKey))
                        {
                            lookup.Add(strKey, (long)dr[strPKSpalte]);
                        }
                    }
                    return lonNewId;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Pads the row with the same three audit columns and builds the dialect-specific INSERT
        /// that returns the key. It runs the statement through the IDENTITY_INSERT-aware overload
        /// only when bo_SchreibeZuDB is true; in every other mode it returns 0 without writing.
        /// </summary>
        public long InsertDataGetNewId(string strTabelle, string[] strTempSpalten, object[] objTempWerte, string strPKSpalte, int i_IDimQuelltextErzeugt)
        {
            string[] strSpalten = new string[strTempSpalten.Length + 3];
            for (int i = 0; i < strTempSpalten.Length; i++)
            {
                strSpalten[i] = strTempSpalten[i];
            }
            object[] objWerte = new object[objTempWerte.Length + 3];
            for (int i = 0; i < objTempWerte.Length; i++)
            {
                objWerte[i] = objTempWerte[i];
            }
            strSpalten[strSpalten.Length - 3] = "IN_VIEW";
            strSpalten[strSpalten.Length - 2] = "NEW_U_ID";
            strSpalten[strSpalten.Length - 1] = "NEW_DAT";
            objWerte[objWerte.Length - 3] = 0;
            objWerte[objWerte.Length - 2] = 0;
            objWerte[objWerte.Length - 1] = DateTime.Now.ToString();
            string strQRY = string.Empty;
            if (bo_Nutze_MS_DB)
            {
                strQRY = $"INSERT INTO {strTabelle}({addSpaltenSettings(strSpalten)}) OUTPUT Inserted.{strPKSpalte} VALUES({addWerteSettings(objWerte)});";
            }
            else
            {
                strQRY = $"INSERT INTO {strTabelle}({addSpaltenSettings(strSpalten)}) VALUES({addWerteSettings(objWerte)}) RETURNING {strPKSpalte};";
            }

            if (bo_SchreibeZuDB)
            {
                long neueId = UpdateDataTableGetNewId(strQRY, i_IDimQuelltextErzeugt, strTabelle);
                return neueId;
            }
            return 0;
        }

        /// <summary>
        /// With boolMitUser true the three audit columns are appended; with false the arrays are
        /// copied unchanged. The INSERT runs through UpdateDataTableGetNewId whatever the write
        /// flags are, so it writes to the database in DataSet mode as well.
        /// </summary>
        public long InsertDataGetNewId(string strTabelle, string[] strTempSpalten, object[] objTempWerte, string strPKSpalte, bool boolMitUser)
        {
            string[] strSpalten;
            object[] objWerte;
            if (boolMitUser)
            {
                strSpalten = new string[strTempSpalten.Length + 3];
                for (int i = 0; i < strTempSpalten.Length; i++)
                {
                    strSpalten[i] = strTempSpalten[i];
                }
                objWerte = new object[objTempWerte.Length + 3];
                for (int i = 0; i < objTempWerte.Length; i++)
                {
                    objWerte[i] = objTempWerte[i];
                }
                strSpalten[strSpalten.Length - 3] = "IN_VIEW";
                strSpalten[strSpalten.Length - 2] = "NEW_U_ID";
                strSpalten[strSpalten.Length - 1] = "NEW_DAT";
                objWerte[objWerte.Length - 3] = 0;
                objWerte[objWerte.Length - 2] = 0;
                objWerte[objWerte.Length - 1] = DateTime.Now.ToString();
            }
            else
            {
                // ToArray copies, so the caller's arrays are left unmodified.
                strSpalten = strTempSpalten.ToArray();
                objWerte = objTempWerte.ToArray();
            }
            string strQRY = string.Empty;
            if (bo_Nutze_MS_DB)
            {
                strQRY = "INSERT INTO " + strTabelle + "(" + addSpaltenSettings(strSpalten) + ") OUTPUT Inserted." + strPKSpalte + " VALUES(" + addWerteSettings(objWerte) + ");";
            }
            else
            {
                strQRY = "INSERT INTO " + strTabelle + "(" + addSpaltenSettings(strSpalten) + ") VALUES(" + addWerteSettings(objWerte) + ") RETURNING " + strPKSpalte + ";";
            }
            var neueId = UpdateDataTableGetNewId(strQRY);
            return neueId;
        }

        /// <summary>
        /// Builds the padded INSERT that returns the key. When bo_SchreibeZuDB is true it runs the
        /// statement through the transaction overload of UpdateDataTableGetNewId, which begins and
        /// commits a transaction of its own; otherwise it returns 0.
        /// </summary>
        public long InsertDataGetNewId(string strTabelle, string[] strTempSpalten, object[] objTempWerte, string strPKSpalte, DbTransaction transaction)
        {
            string[] strSpalten = new string[strTempSpalten.Length + 3];
            for (int i = 0; i < strTempSpalten.Length; i++)
            {
                strSpalten[i] = strTempSpalten[i];
            }
            object[] objWerte = new object[objTempWerte.Length + 3];
            for (int i = 0; i < objTempWerte.Length; i++)
            {
                objWerte[i] = objTempWerte[i];
            }
            strSpalten[strSpalten.Length - 3] = "IN_VIEW";
            strSpalten[strSpalten.Length - 2] = "NEW_U_ID";
            strSpalten[strSpalten.Length - 1] = "NEW_DAT";
            objWerte[objWerte.Length - 3] = 0;
            objWerte[objWerte.Length - 2] = 0;
            objWerte[objWerte.Length - 1] = DateTime.Now.ToString();
            string strQRY = string.Empty;
            if (bo_Nutze_MS_DB)
            {
                strQRY = "INSERT INTO " + strTabelle + "(" + addSpaltenSettings(strSpalten) + ") OUTPUT Inserted." + strPKSpalte + " VALUES(" + addWerteSettings(objWerte) + ");";
            }
            else
            {
                strQRY = "INSERT INTO " + strTabelle + "(" + addSpaltenSettings(strSpalten) + ") VALUES(" + addWerteSettings(objWerte) + ") RETURNING " + strPKSpalte + ";";
            }
            if (bo_SchreibeZuDB)
            {
                var neueId = UpdateDataTableGetNewId(strQRY, transaction);
                return neueId;

            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Takes each parameter's SourceColumn as the column and its Value as an inline literal,
        /// with no parameter binding and no audit columns. Writes only when bo_SchreibeZuDB is
        /// true; otherwise it returns 0.
        /// </summary>
        public long InsertDataGetNewId(string _strTabelle, List<dbp_Parameter_BASIS> ls_DbParameter, string _strPKSpalte)
        {
            List<string> _strSpalten = new List<string>();
            List<object> _objWerte = new List<object>();
            foreach (var item in ls_DbParameter)
            {
                _strSpalten.Add(item.SourceColumn);
                _objWerte.Add(item.Value);
            }
            if (bo_SchreibeZuDB)
            {
                // Resolves to the List/bool wrapper, which converts the lists to arrays and calls
                // the array overload with boolMitUser false.
                return InsertDataGetNewId(_strTabelle, _strSpalten, _objWerte, _strPKSpalte, false);
            }
            return 0;
        }

        /// <summary>
        /// Converts the lists to arrays for the DataSet-aware overload. str_KeySpalten defaults to
        /// null, which skips key registration.
        /// </summary>
        public long InsertDataGetNewId(string strTabelle, List<string> strTempSpalten, List<object> objTempType, List<object> objTempWerte, string strPKSpalte, string[] str_KeySpalten = null)
        {
            return InsertDataGetNewId(strTabelle, strTempSpalten.ToArray(), objTempType.ToArray(), objTempWerte.ToArray(), strPKSpalte, str_KeySpalten);
        }

        /// <summary>
        /// Converts the lists for the IDENTITY_INSERT-aware overload.
        /// </summary>
        public long InsertDataGetNewId(string strTabelle, List<string> strTempSpalten, List<object> objTempWerte, string strPKSpalte, int i_IDimQuellcodeErzeugt)
        {
            return InsertDataGetNewId(strTabelle, strTempSpalten.ToArray(), objTempWerte.ToArray(), strPKSpalte, i_IDimQuellcodeErzeugt);
        }

        /// <summary>
        /// Converts the lists for the overload that writes regardless of the mode flags.
        /// </summary>
        public long InsertDataGetNewId(string strTabelle, List<string> strTempSpalten, List<object> objTempWerte, string strPKSpalte, bool boolMitUser)
        {
            return InsertDataGetNewId(strTabelle, strTempSpalten.ToArray(), objTempWerte.ToArray(), strPKSpalte, boolMitUser);
        }

        /// <summary>
        /// Inserts without returning a key. With bo_SchreibeZuDB it runs the padded INSERT through
        /// UpdateDataTable, whose exceptions propagate to the caller. In DataSet mode it appends
        /// the row to ds, creating the table and columns as needed, and records the key text with
        /// the value 1 when key columns are given. With neither flag nothing is written and true is
        /// returned.
        /// </summary>
        public bool InsertData(string strTabelle, string[] strTempSpalten, object[] objTempType, object[] objTempWerte, string[] strTempKeySpalten)
        {
            string[] strSpalten = new string[strTempSpalten.Length + 3];
            for (int i = 0; i < strTempSpalten.Length; i++)
            {
                strSpalten[i] = strTempSpalten[i];
            }
            object[] objWerte = new object[objTempWerte.Length + 3];
            for (int i = 0; i < objTempWerte.Length; i++)
            {
                objWerte[i] = objTempWerte[i];
            }
            object[] objType = new object[objTempType.Length + 3];
            for (int i = 0; i < objTempType.Length; i++)
            {
                objType[i] = objTempType[i];
            }
            strSpalten[strSpalten.Length - 3] = "IN_VIEW";
            strSpalten[strSpalten.Length - 2] = "NEW_U_ID";
            strSpalten[strSpalten.Length - 1] = "NEW_DAT";
            objWerte[objWerte.Length - 3] = 0;
            objWerte[objWerte.Length - 2] = 0;
            objWerte[objWerte.Length - 1] = DateTime.Now.ToString();
            objType[objType.Length - 3] = 0;
            // 0L makes a NEW_U_ID column created here Int64, whereas InsertDataGetNewId creates it
            // as Int32; whichever method creates the table first decides the type.
            objType[objType.Length - 2] = 0L;
            objType[objType.Length - 1] = DateTime.Now.ToString();
            string strQRY = $"INSERT INTO {strTabelle}({addSpaltenSettings(strSpalten)}) VALUES({addWerteSettings(objWerte)}) ;";
            if (bo_SchreibeZuDB == true)
            {
                return UpdateDataTable(strQRY);
            }
            else
            {
                if (bo_SchreibeDS == true)
                {
                    DataTable outTable = null;
                    if (!ds.Tables.Contains(strTabelle))
                    {
                        outTable = new DataTable(strTabelle);
                        ds.Tables.Add(outTable);
                    }
                    else
                    {
                        outTable = ds.Tables[strTabelle];
                    }
                    for (int i = 0; i < strSpalten.Length; i++)
                    {
                        if (!outTable.Columns.Contains(strSpalten[i]))
                        {
                            DataColumn dataCIsRowFirm = new DataColumn(strSpalten[i], objType[i].GetType());
                            outTable.Columns.Add(dataCIsRowFirm);
                        }
                    }
                    DataRow dr = outTable.NewRow();
                    for (int i = 0; i < strSpalten.Length; i++)
                    {
                        dr[strSpalten[i]] = objWerte[i];
                    }
                    outTable.Rows.Add(dr);
                    if (strTempKeySpalten != null)
                    {
                        Dictionary<string, long> lookup = null;
                        if (dic_DbIDs.ContainsKey(strTabelle))
                        {
                            lookup = dic_DbIDs[strTabelle];
                        }
                        else
                        {
                            // A map created here is not preloaded from the database, unlike the
                            // one built by getIDbyString or InsertDataGetNewId. Once it exists,
                            // those methods reuse it and no longer query the database for that
                            // table.
                            lookup = new Dictionary<string, long>();
                            dic_DbIDs.Add(strTabelle, lookup);
                        }
                        string strKey = "";
                        foreach (var item in strTempKeySpalten)
                        {
                            strKey += (dr[item] != DBNull.Value ? dr[item].ToString() : "") + "|";
                        }
                        if (!lookup.ContainsKey(strKey))
                        {
                            // The stored 1 is a marker, not a primary key, so a later
                            // getIDbyString in DataSet mode returns 1 for this key text.
                            lookup.Add(strKey, 1);
                        }
                    }
                    return true;
                }
                else
                {
                    return true;
                }
            }
        }
        /// <summary>
        /// Null key columns pass through as null, which skips key registration.
        /// </summary>
        public bool InsertData(string strTabelle, List<string> strTempSpalten, List<object> objTempType, List<object> objTempWerte, List<string> strTempKeySpalten = null)
        {
            return InsertData(strTabelle, strTempSpalten.ToArray(), objTempType.ToArray(), objTempWerte.ToArray(), strTempKeySpalten?.ToArray());
        }

        /// <summary>
        /// Only with bo_SchreibeZuDB, appends EDIT_U_ID = 0 and EDIT_DAT = current time and runs
        /// UPDATE table SET ... WHERE strRefSpalte = literal through UpdateDataTable. Values that
        /// updateWertSetting drops (null, -1, empty text, DBNull) leave their columns unchanged. In
        /// any other mode it returns true without writing.
        /// </summary>
        public bool UpdateData(string strTabelle, string[] strTempSpalten, object[] objTempType, object[] objTempWerte, string strRefSpalte, object objRefWert)
        {
            if (bo_SchreibeZuDB)
            {
                string strQRY = string.Empty;
                string[] strSpalten = new string[strTempSpalten.Length + 2];
                for (int i = 0; i < strTempSpalten.Length; i++)
                {
                    strSpalten[i] = strTempSpalten[i];
                }
                object[] objWerte = new object[objTempWerte.Length + 2];
                for (int i = 0; i < objTempWerte.Length; i++)
                {
                    objWerte[i] = objTempWerte[i];
                }
                strSpalten[strSpalten.Length - 2] = "EDIT_U_ID";
                strSpalten[strSpalten.Length - 1] = "EDIT_DAT";
                objWerte[objWerte.Length - 2] = 0;
                objWerte[objWerte.Length - 1] = DateTime.Now.ToString();
                // toSqlLiteral prints numbers bare and quotes everything else, so 42 gives WHERE
                // ID=42 and "A1" gives WHERE CODE='A1'.
                strQRY = "UPDATE " + strTabelle + " SET " + updateWertSetting(strSpalten, objWerte) + " WHERE " + strRefSpalte + "=" + toSqlLiteral(objRefWert);
                return UpdateDataTable(strQRY);
            }
            return true;
        }

        /// <summary>
        /// On the database path this behaves like the other UpdateData overload. Otherwise it
        /// changes the row in ds. It forms the key text from the key columns' values and resolves
        /// it to an ID through dic_DbIDs, loading the ds table from the database when it is absent.
        /// It then writes the new values into the row whose str_IDSpalte equals that ID. dic_DbIDs
        /// must already hold the table and key text from earlier lookups or inserts, or the
        /// indexers throw KeyNotFoundException.
        /// </summary>
        public bool UpdateData(string strTabelle, string[] strTempSpalten, object[] objTempType, object[] objTempWerte, string strRefSpalte, object objRefWert, string str_IDSpalte, string[] str_KeySpalten)
        {
            if (bo_SchreibeZuDB)
            {
                string strQRY = string.Empty;
                string[] strSpalten = new string[strTempSpalten.Length + 2];
                for (int i = 0; i < strTempSpalten.Length; i++)
                {
                    strSpalten[i] = strTempSpalten[i];
                }
                object[] objWerte = new object[objTempWerte.Length + 2];
                for (int i = 0; i < objTempWerte.Length; i++)
                {
                    objWerte[i] = objTempWerte[i];
                }
                strSpalten[strSpalten.Length - 2] = "EDIT_U_ID";
                strSpalten[strSpalten.Length - 1] = "EDIT_DAT";
                objWerte[objWerte.Length - 2] = 0;
                objWerte[objWerte.Length - 1] = DateTime.Now.ToString();
                strQRY = "UPDATE " + strTabelle + " SET " + updateWertSetting(strSpalten, objWerte) + " WHERE " + strRefSpalte + "=" + toSqlLiteral(objRefWert);
                return UpdateDataTable(strQRY);
            }
            else
            {
                string strKey = "";
                // Key text follows the order of str_KeySpalten, not of strTempSpalten. A key
                // column missing from strTempSpalten adds nothing, not even its '|'.
                foreach (var item in str_KeySpalten)
                {
                    for (int i = 0; i < strTempSpalten.Length; i++)
                    {
                        if (strTempSpalten[i] == item)
                        {
                            strKey += (objTempWerte[i] != null ? objTempWerte[i].ToString() : "") + "|";
                            break;
                        }
                    }
                }
                Dictionary<string, long> lookup = dic_DbIDs[strTabelle];
                var lonID = lookup[strKey];
                // The DataTableCollection name indexer returns null for an unknown table name,
                // which is what this test relies on.
                if (ds.Tables[strTabelle] == null)
                {
                    LoadDataTabletoDataSet(strTabelle, strTempSpalten, objTempType, objTempWerte, strRefSpalte, objRefWert, str_IDSpalte, str_KeySpalten);
                }
                var actTable = ds.Tables[strTabelle];
                // The filter needs str_IDSpalte to be a column of the ds table; for a table just
                // loaded here, that means it must be strRefSpalte or one of strTempSpalten.
                var findRow = actTable.Select(str_IDSpalte + " = " + lonID.ToString());
                if (findRow.Length != 0)
                {
                    var row = findRow[0];
                    for (int i = 0; i < strTempSpalten.Length; i++)
                    {
                        // DBNull, empty text and any value that prints as "-1", whether int, long
                        // or string, count as "no change". Every entry must be non-null because
                        // Equals is called on it.
                        if (!objTempWerte[i].Equals(DBNull.Value) && !objTempWerte[i].Equals(string.Empty) && !objTempWerte[i].ToString().Equals("-1"))
                        {
                            row[strTempSpalten[i]] = objTempWerte[i];
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Loads only the rows whose strRefSpalte equals objRefWert, selecting the reference column
        /// and the given columns, and adds them to ds under the database table's name so that later
        /// UpdateData calls find them there.
        /// </summary>
        private void LoadDataTabletoDataSet(string strTabelle, string[] strTempSpalten, object[] objTempType, object[] objTempWerte, string strRefSpalte, object objRefWert, string str_IDSpalte, string[] str_KeySpalten)
        {
            string strQRY = "SELECT " + strRefSpalte;
            foreach (var item in strTempSpalten)
            {
                strQRY += ", " + item;
            }
            strQRY += " FROM ";
            strQRY += strTabelle;
            strQRY += " WHERE ";
            strQRY += strRefSpalte;
            strQRY += " = ";
            strQRY += toSqlLiteral(objRefWert);
            var dtTemp = LoadDataTable(strQRY);

            dtTemp.TableName = strTabelle;
            // DataTableCollection.Add throws when a table of that name already exists; the only
            // caller checks for absence first.
            ds.Tables.Add(dtTemp);
        }

        /// <summary>
        /// Updates without audit columns. The arrays grow by two slots as in UpdateData, but those
        /// slots stay null and updateWertSetting drops null values, so only the caller's columns
        /// reach the SET list. Runs only with bo_SchreibeZuDB; otherwise it returns true.
        /// </summary>
        public bool UpdateSYSData(string strTabelle, string[] strTempSpalten, object[] objTempWerte, string strRefSpalte, object objRefWert)
        {
            string strQRY = string.Empty;
            string[] strSpalten = new string[strTempSpalten.Length + 2];
            for (int i = 0; i < strTempSpalten.Length; i++)
            {
                strSpalten[i] = strTempSpalten[i];
            }
            object[] objWerte = new object[objTempWerte.Length + 2];
            for (int i = 0; i < objTempWerte.Length; i++)
            {
                objWerte[i] = objTempWerte[i];
            }
            strQRY = "UPDATE " + strTabelle + " SET " + updateWertSetting(strSpalten, objWerte) + " WHERE " + strRefSpalte + "=" + toSqlLiteral(objRefWert);
            if (bo_SchreibeZuDB)
            {
                return UpdateDataTable(strQRY);
            }
            return true;
        }

        public bool UpdateSYSData(string strTabelle, dbp_Parameter_BASIS dbp_Where, List<dbp_Parameter_BASIS> dbp_Werte, DbTransaction transaction)
        {
            var strQRY = string.Empty;
            strQRY += "UPDATE ";
            strQRY += strTabelle;
            strQRY += " SET ";
            strQRY += updateWertSetting(dbp_Werte);
            strQRY += " WHERE " + dbp_Where.SourceColumn + " = " + dbp_Where.ParameterName;
            // Copies the list so that adding the where parameter leaves the caller's dbp_Werte
            // unchanged.
            var lsParameter = new List<dbp_Parameter_BASIS>(dbp_Werte);
            if (!lsParameter.Any(x => x.ParameterName == dbp_Where.ParameterName))
            {
                lsParameter.Add(dbp_Where);
            }
            return UpdateDataTable(strQRY, lsParameter, transaction);
        }

        /// <summary>
        /// Builds the same statement as the non-transaction UpdateData and, only with
        /// bo_SchreibeZuDB, runs it inside the caller's transaction without committing; otherwise
        /// it returns true.
        /// </summary>
        public bool UpdateData(string strTabelle, string[] strTempSpalten, object[] objTempType, object[] objTempWerte, string strRefSpalte, object objRefWert, DbTransaction transaction)
        {
            string strQRY = string.Empty;
            string[] strSpalten = new string[strTempSpalten.Length + 2];
            for (int i = 0; i < strTempSpalten.Length; i++)
            {
                strSpalten[i] = strTempSpalten[i];
            }
            object[] objWerte = new object[objTempWerte.Length + 2];
            for (int i = 0; i < objTempWerte.Length; i++)
            {
                objWerte[i] = objTempWerte[i];
            }
            strSpalten[strSpalten.Length - 2] = "EDIT_U_ID";
            strSpalten[strSpalten.Length - 1] = "EDIT_DAT";
            objWerte[objWerte.Length - 2] = 0;
            objWerte[objWerte.Length - 1] = DateTime.Now.ToString();
            strQRY = "UPDATE " + strTabelle + " SET " + updateWertSetting(strSpalten, objWerte) + " WHERE " + strRefSpalte + "=" + toSqlLiteral(objRefWert);
            if (bo_SchreibeZuDB)
            {
                return UpdateDataTable(strQRY, transaction);
            }
            return true;
        }


        /// <summary>
        /// The bool result of the array overload is discarded.
        /// </summary>
        public void UpdateData(string strTabelle, List<string> strTempSpalten, List<object> objTempType, List<object> objTempWerte, string strRefSpalte, object objRefWert)
        {
            UpdateData(strTabelle, strTempSpalten.ToArray(), objTempType.ToArray(), objTempWerte.ToArray(), strRefSpalte, objRefWert);
        }

        /// <summary>
        /// Renders one value for a WHERE comparison. Null gives a null string, and numeric types
        /// print with the invariant culture, so 2.5 stays 2.5 and never becomes 2,5. Anything else
        /// is quoted with embedded quotes doubled, so it's becomes 'it''s'; dates and booleans
        /// therefore appear as their ToString() text in quotes.
        /// </summary>
        private static string toSqlLiteral(object objWert)
        {
            switch (objWert)
            {
                case null:
                    return null;
                case byte _: case sbyte _: case short _: case ushort _: case int _: case uint _: case long _: case ulong _: case decimal _: case double _: case float _:
                    return Convert.ToString(objWert, CultureInfo.InvariantCulture);
                default:
                    return "'" + objWert.ToString().Replace("'", "''") + "'";
            }
        }

        /// <summary>
        /// Builds the SET list "col=value,col=value" from parallel arrays. Values that are null, -1
        /// (int or long), an empty string or DBNull are skipped along with their column, so this
        /// path cannot set a column to any of those. The string "null" is emitted bare and so sets
        /// SQL NULL. If every value is skipped, the result is empty.
        /// </summary>
        private string updateWertSetting(string[] strSpalten, object[] objWerte)
        {
            string strQRY = string.Empty;
            for (int i = 0; i < strSpalten.Length; i++)
            {
                var objWert = objWerte[i];
                if ((objWert != null) && (!objWert.Equals(null)) && (!objWert.Equals(-1L)) && (!objWert.Equals(-1)) && (!objWert.Equals(string.Empty)) && (!objWert.Equals(DBNull.Value)))
                {
                    string strWert = string.Empty;
                    if (objWert.GetType() == typeof(string))
                    {
                        if (!objWert.Equals("null"))
                        {
                            // The quoted form is built first and rebuilt with doubled quotes only
                            // when the text contains a quote, so a'b becomes 'a''b'.
                            strWert = "'" + (objWert != null ? objWert.ToString() : null) + "'";
                            if (objWert.ToString().Contains("'"))
                            {
                                strWert = "'" + objWert.ToString().Replace("'", "''") + "'";
                            }
                        }
                        else
                        {
                            strWert = objWert.ToString();
                        }
                    }
                    else if (objWert.GetType() == typeof(decimal) || objWert.GetType() == typeof(double))
                    {
                        // ToString follows the current culture, so a comma decimal separator is
                        // turned into a point: 1234,5 under a comma culture becomes 1234.5.
                        strWert = objWert.ToString();
                        strWert = strWert.Replace(',', '.');
                    }
                    else
                    {
                        // Other types, dates and booleans included, are emitted with ToString()
                        // and no quotes.
                        strWert = objWert.ToString();
                    }
                    if (strQRY.Length < 1)
                    {
                        strQRY += strSpalten[i] + "=" + strWert;
                    }
                    else
                    {
                        strQRY += "," + strSpalten[i] + "=" + strWert;
                    }
                }
            }
            return strQRY;
        }

        private string updateWertSetting(List<dbp_Parameter_BASIS> dbp_Werte)
        {
            string strQRY = string.Empty;
            for (int i = 0; i < dbp_Werte.Count; i++)
            {
                if (strQRY.Length < 1)
                {
                    strQRY += dbp_Werte[i].SourceColumn + "=" + dbp_Werte[i].ParameterName;
                }
                else
                {
                    strQRY += "," + dbp_Werte[i].SourceColumn + "=" + dbp_Werte[i].ParameterName;
                }
            }
            return strQRY;
        }

        public void InsertOrUpdateData(string strTabelle, string[] strTempSpalten, object[] objTempWerte, string str_Vergleichsspalte, bool boolMitUser)
        {
            int iAnzaht = 0;
            if (boolMitUser == true)
            {
                iAnzaht = 2;
            }
            string[] strSpalten = new string[strTempSpalten.Length + iAnzaht];
            for (int i = 0; i < strTempSpalten.Length; i++)
            {
                strSpalten[i] = strTempSpalten[i];
            }
            object[] objWerte = new object[objTempWerte.Length + iAnzaht];
            for (int i = 0; i < objTempWerte.Length; i++)
            {
                objWerte[i] = objTempWerte[i];
            }
            if (boolMitUser == true)
            {
                strSpalten[strSpalten.Length - 2] = "NEW_U_ID";
                strSpalten[strSpalten.Length - 1] = "NEW_DAT";
                objWerte[objWerte.Length - 2] = 0;
                objWerte[objWerte.Length - 1] = DateTime.Now.ToString();
            }
            string strQRY = "";
            object objKriterium = null;
            if (bo_Nutze_MS_DB)
            {
                // The comparison value is taken from the value list; if several entries carry that
                // column name, the last one wins.
                for (int i = 0; i < strSpalten.Length; i++)
                {
                    if (strSpalten[i].Equals(str_Vergleichsspalte))
                    {
                        objKriterium = objWerte[i];
                    }
                }
                // If the comparison column is absent or its value is null, strQRY stays empty and
                // UpdateDataTable does nothing.
                if (objKriterium != null)
                {
                    if (objKriterium.GetType() == typeof(string))
                    {
                        // The UPDATE part uses updateWertSetting, which skips null, -1 and empty
                        // values. The INSERT part uses addWerteSettings, which writes null for
                        // null, empty and DBNull and writes -1 as given, so the two branches can
                        // store different values for the same input.
                        strQRY = "UPDATE " + strTabelle + " SET " + updateWertSetting(strSpalten, objWerte) + " WHERE " + str_Vergleichsspalte + "='" + objKriterium.ToString().Replace("'", "''") + "' IF @@ROWCOUNT=0 INSERT INTO " + strTabelle + "(" + addSpaltenSettings(strSpalten) + ") VALUES(" + addWerteSettings(objWerte) + ")";
                    }
                    else
                    {
                        strQRY = "UPDATE " + strTabelle + " SET " + updateWertSetting(strSpalten, objWerte) + " WHERE " + str_Vergleichsspalte + "=" + toSqlLiteral(objKriterium) + " IF @@ROWCOUNT=0 INSERT INTO " + strTabelle + "(" + addSpaltenSettings(strSpalten) + ") VALUES(" + addWerteSettings(objWerte) + ")";
                    }

                }
            }
            else
            {
                // MATCHING makes Firebird update the row whose comparison column equals the given
                // value, or insert the row when none matches.
                strQRY = "UPDATE OR INSERT INTO " + strTabelle + "(" + addSpaltenSettings(strSpalten) + ") VALUES(" + addWerteSettings(objWerte) + ") MATCHING (" + str_Vergleichsspalte + ");";
            }
            if (bo_SchreibeZuDB)
            {
                UpdateDataTable(strQRY);
            }
        }

        /// <summary>
        /// Runs the same upsert as InsertOrUpdateData, but with boolMitUser it also adds IN_VIEW,
        /// and the statement returns the primary key. Firebird's RETURNING yields the key on both
        /// update and insert. On SQL Server only the INSERT branch has OUTPUT: when the UPDATE
        /// matches, no row comes back, ExecuteScalar gives null and the method returns 0. Without
        /// bo_SchreibeZuDB, or with an empty statement, it returns -1.
        /// </summary>
        public long InsertOrUpdateDataGetID(string strTabelle, string[] strTempSpalten, object[] objTempWerte, string str_Vergleichsspalte, string strPKSpalte, bool boolMitUser)
        {
            int iAnzahl = 0;
            if (boolMitUser == true)
            {
                iAnzahl = 3;
            }
            string[] strSpalten = new string[strTempSpalten.Length + iAnzahl];
            for (int i = 0; i < strTempSpalten.Length; i++)
            {
                strSpalten[i] = strTempSpalten[i];
            }
            object[] objWerte = new object[objTempWerte.Length + iAnzahl];
            for (int i = 0; i < objTempWerte.Length; i++)
            {
                objWerte[i] = objTempWerte[i];
            }
            if (boolMitUser == true)
            {
                strSpalten[strSpalten.Length - 3] = "IN_VIEW";
                strSpalten[strSpalten.Length - 2] = "NEW_U_ID";
                strSpalten[strSpalten.Length - 1] = "NEW_DAT";
                objWerte[objWerte.Length - 3] = 0;
                objWerte[objWerte.Length - 2] = 0;
                objWerte[objWerte.Length - 1] = DateTime.Now.ToString();
            }
            string strQRY = "";
            object objKriterium = null;
            if (bo_Nutze_MS_DB)
            {
                for (int i = 0; i < strSpalten.Length; i++)
                {
                    if (strSpalten[i].Equals(str_Vergleichsspalte))
                    {
                        objKriterium = objWerte[i];
                    }
                }
                if (objKriterium != null)
                {
                    if (objKriterium.GetType() == typeof(string))
                    {
                        strQRY = "UPDATE " + strTabelle + " SET " + updateWertSetting(strSpalten, objWerte) + " WHERE " + str_Vergleichsspalte + "='" + objKriterium.ToString().Replace("'", "''") + "' IF @@ROWCOUNT=0 INSERT INTO " + strTabelle + "(" + addSpaltenSettings(strSpalten) + ") OUTPUT Inserted." + strPKSpalte + " VALUES(" + addWerteSettings(objWerte) + ")";
                    }
                    else
                    {
                        strQRY = "UPDATE " + strTabelle + " SET " + updateWertSetting(strSpalten, objWerte) + " WHERE " + str_Vergleichsspalte + "=" + toSqlLiteral(objKriterium) + " IF @@ROWCOUNT=0 INSERT INTO " + strTabelle + "(" + addSpaltenSettings(strSpalten) + ") OUTPUT Inserted." + strPKSpalte + " VALUES(" + addWerteSettings(objWerte) + ")";
                    }

                }
            }
            else
            {
                strQRY = "UPDATE OR INSERT INTO " + strTabelle + "(" + addSpaltenSettings(strSpalten) + ") VALUES(" + addWerteSettings(objWerte) + ") MATCHING (" + str_Vergleichsspalte + ") RETURNING " + strPKSpalte + ";";
            }
            if (bo_SchreibeZuDB)
            {
                var neueId = UpdateDataTableGetNewId(strQRY);
                return neueId;
            }
            return -1;
        }

        public long InsertOrUpdateDataGetID(string strTabelle, List<string> strTempSpalten, List<object> objTempWerte, string str_Vergleichsspalte, string strPKSpalte, bool boolMitUser)
        {
            return InsertOrUpdateDataGetID(strTabelle, strTempSpalten.ToArray(), objTempWerte.ToArray(), str_Vergleichsspalte, strPKSpalte, boolMitUser);
        }

        /// <summary>
        /// Returns the existing ID for the key columns, or inserts a row and returns the new ID,
        /// like InsertDataIfNotExistsGetId with the same arguments, but without mapping the result
        /// to 0 when neither write flag is set.
        /// </summary>
        public long UpdateDataGetId(string strTabelle, string[] strTempSpalten, object[] objTempType, object[] objTempWerte, string strPKSpalte, string[] str_KeySpalten)
        {
            long lonErgebnis = -1;
            lonErgebnis = getIDbyString(strTabelle, strTempSpalten, objTempWerte, strPKSpalte, str_KeySpalten);
            if (lonErgebnis == -1)
            {
                lonErgebnis = InsertDataGetNewId(strTabelle, strTempSpalten, objTempType, objTempWerte, strPKSpalte, str_KeySpalten);
            }
            return lonErgebnis;
        }

        /// <summary>
        /// Looks the row up by every given column through the four-argument getIDbyString, which
        /// always queries the database, and inserts through the transaction overload when nothing
        /// matches. Returns 0 unless bo_SchreibeZuDB is true.
        /// </summary>
        public long UpdateDataGetId(string strTabelle, string[] strTempSpalten, object[] objTempWerte, string strPKSpalte, DbTransaction transaction)
        {
            long lonErgebnis = -1;
            lonErgebnis = getIDbyString(strTabelle, strTempSpalten, objTempWerte, strPKSpalte);
            if (lonErgebnis == -1)
            {
                lonErgebnis = InsertDataGetNewId(strTabelle, strTempSpalten, objTempWerte, strPKSpalte, transaction);
            }
            if (bo_SchreibeZuDB)
            {
                return lonErgebnis;
            }
            return 0;
        }

        public long UpdateDataGetId(string strTabelle, List<string> strTempSpalten, List<object> lst_objTempType, List<object> objTempWerte, string strPKSpalte, string[] str_KeySpalten)
        {
            return UpdateDataGetId(strTabelle, strTempSpalten.ToArray(), lst_objTempType.ToArray(), objTempWerte.ToArray(), strPKSpalte, str_KeySpalten);
        }

        /// <summary>
        /// Adds the given amounts to the stored ones. The row is read by primary key, and each
        /// decimal or double value has the stored value added, so stored 10 and given 5 write 15.
        /// Other values are written unchanged. The row must exist and each summed column must hold
        /// a non-null decimal, or the index or the cast throws. The caller's objTempWerte entries
        /// are replaced with the sums. The read always runs, but the write happens only with
        /// bo_SchreibeZuDB.
        /// </summary>
        public void UpdateDataAdd(string str_Tablename, long lon_ID, string[] strTempSpalten, object[] objTempType, object[] objTempWerte, string strPKSpalte)
        {
            string strSQLKontrollieren = "SELECT ";
            foreach (var item in strTempSpalten)
            {
                strSQLKontrollieren += item + ",";
            }
            strSQLKontrollieren = strSQLKontrollieren + strPKSpalte;
            strSQLKontrollieren = strSQLKontrollieren + " FROM " + str_Tablename;
            strSQLKontrollieren = strSQLKontrollieren + " WHERE " + strPKSpalte + "=" + lon_ID.ToString();
            var dt = LoadDataTable(strSQLKontrollieren);
            for (int i = 0; i < strTempSpalten.Length; i++)
            {
                if (objTempWerte[i].GetType() == typeof(decimal))
                {
                    decimal deTM = (decimal)objTempWerte[i];
                    deTM = deTM + (decimal)dt.Rows[0][strTempSpalten[i]];
                    objTempWerte[i] = deTM;
                }
                else if (objTempWerte[i].GetType() == typeof(double))
                {
                    double doTM = (double)objTempWerte[i];
                    doTM = doTM + Convert.ToDouble((decimal)dt.Rows[0][strTempSpalten[i]]);
                    objTempWerte[i] = doTM;
                }
            }
            if (bo_SchreibeZuDB)
            {
                UpdateData(str_Tablename, strTempSpalten, objTempType, objTempWerte, strPKSpalte, lon_ID);
            }
        }

        /// <summary>
        /// Works like the other UpdateDataAdd, except that the write runs in the caller's
        /// transaction; the read goes through LoadDataTable(string) without the transaction and
        /// closes the connection afterwards.
        /// </summary>
        public void UpdateDataAdd(string str_Tablename, long lon_ID, string[] strTempSpalten, object[] objTempType, object[] objTempWerte, string strPKSpalte, DbTransaction transaction)
        {
            string strSQLKontrollieren = "SELECT ";
            foreach (var item in strTempSpalten)
            {
                strSQLKontrollieren += item + ",";
            }
            strSQLKontrollieren = strSQLKontrollieren + strPKSpalte;
            strSQLKontrollieren = strSQLKontrollieren + " FROM " + str_Tablename;
            strSQLKontrollieren = strSQLKontrollieren + " WHERE " + strPKSpalte + "=" + lon_ID.ToString();
            var dt = LoadDataTable(strSQLKontrollieren);
            for (int i = 0; i < strTempSpalten.Length; i++)
            {
                if (objTempWerte[i].GetType() == typeof(decimal))
                {
                    decimal deTM = (decimal)objTempWerte[i];
                    deTM = deTM + (decimal)dt.Rows[0][strTempSpalten[i]];
                    objTempWerte[i] = deTM;
                }
                else if (objTempWerte[i].GetType() == typeof(double))
                {
                    double doTM = (double)objTempWerte[i];
                    doTM = doTM + Convert.ToDouble((decimal)dt.Rows[0][strTempSpalten[i]]);
                    objTempWerte[i] = doTM;
                }
            }
            if (bo_SchreibeZuDB)
            {
                UpdateData(str_Tablename, strTempSpalten, objTempType, objTempWerte, strPKSpalte, lon_ID, transaction);
            }
        }

        /// <summary>
        /// Returns the first column of the first row whose _str_Spalte equals the quoted text, or
        /// -1 when no row matches. The value is always compared as text with single quotes doubled,
        /// and a null value throws NullReferenceException. The ID column must come back as Int64
        /// for the cast.
        /// </summary>
        public long getIDbyString(string _str_Tablename, string _str_Spalte, string _str_Wert, string _ID_Spalte)
        {
            string strQRY;
            strQRY = "SELECT " + _ID_Spalte + " FROM ";
            strQRY += _str_Tablename;
            strQRY += " WHERE ";
            strQRY += _str_Spalte;
            strQRY += " = ";
            if (_str_Wert.Contains("'"))
            {
                _str_Wert = _str_Wert.Replace("'", "''");
            }
            strQRY = strQRY + "'" + _str_Wert + "'";
            var dtKontrolle = LoadDataTable(strQRY);
            long lon_ID;
            if (dtKontrolle.Rows.Count == 0)
            {
                lon_ID = -1;
            }
            else
            {
                lon_ID = (long)dtKontrolle.Rows[0][0];
            }
            return lon_ID;
        }

        /// <summary>
        /// Finds a row's ID by its key columns. In DataSet mode it answers from dic_DbIDs, loading
        /// the table's ID and key columns from the database into the map the first time. Otherwise
        /// it queries the database with a filter on the key columns only. str_KeySpalten must not
        /// be null in either mode, and -1 means no match.
        /// </summary>
        public long getIDbyString(string _str_Tablename, string[] _str_Spalte, object[] _objTempWerte, string _ID_Spalte, string[] str_KeySpalten)
        {
            if (bo_SchreibeDS)
            {
                string strKey = "";
                foreach (var item in str_KeySpalten)
                {
                    for (int i = 0; i < _str_Spalte.Length; i++)
                    {
                        if (_str_Spalte[i] == item)
                        {
                            // Matching in DataSet mode compares text, so a caller's value must
                            // print the same way the database value does: a decimal read back with
                            // two places prints as 1.50 and does not match a caller's 1.5.
                            strKey += (_objTempWerte[i] != null ? _objTempWerte[i].ToString() : "") + "|";
                            break;
                        }
                    }
                }
                Dictionary<string, long> lookup = null;
                if (!dic_DbIDs.ContainsKey(_str_Tablename))
                {
                    lookup = new Dictionary<string, long>();
                    string strQRYLook = "SELECT " + _ID_Spalte;
                    foreach (var item in str_KeySpalten)
                    {
                        strQRYLook += ", " + item;
                    }
                    strQRYLook += " FROM " + _str_Tablename;
                    var dtTemp = LoadDataTable(strQRYLook);

                    foreach (DataRow drTemp in dtTemp.Rows)
                    {
                        string strKeyTemp = "";
                        foreach (var item in str_KeySpalten)
                        {
                            strKeyTemp += (drTemp[item] != DBNull.Value ? drTemp[item].ToString() : "") + "|";
                        }
                        if (!lookup.ContainsKey(strKeyTemp))
                        {
                            lookup.Add(strKeyTemp, (long)drTemp[_ID_Spalte]);
                        }
                    }
                    dic_DbIDs.Add(_str_Tablename, lookup);
                }
                else
                {
                    lookup = dic_DbIDs[_str_Tablename];
                }
                // Entries added by InsertData hold the marker 1, which is returned as if it were
                // an ID.
                if (lookup.ContainsKey(strKey))
                {
                    return lookup[strKey];
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                // Empty column or value arrays return -1 without a query.
                if ((_str_Spalte.Length != 0) && (_objTempWerte.Length != 0))
                {
                    string strQRY = "SELECT " + _ID_Spalte;
                    strQRY += " FROM " + _str_Tablename;
                    List<object> lsObjWerte = new List<object>();
                    foreach (var item in str_KeySpalten)
                    {
                        for (int i = 0; i < _str_Spalte.Length; i++)
                        {
                            if (_str_Spalte[i] == item)
                            {
                                // Key values become strings here, so doFilterString quotes all of
                                // them: key ZIP with 42 gives ZIP = '42'. Null values become empty
                                // strings and are then left out of the filter.
                                lsObjWerte.Add(_objTempWerte[i] != null ? _objTempWerte[i].ToString() : string.Empty);
                                break;
                            }
                        }
                    }
                    var strFilter = doFilterString(str_KeySpalten, lsObjWerte.ToArray());
                    if (!strFilter.Equals(string.Empty))
                    {
                        strQRY += " WHERE " + strFilter;
                    }
                    else
                    {
                        // An empty filter, for example when every key value is empty, returns -1
                        // instead of selecting from the whole table.
                        return -1;
                    }

                    DataTable dtKontrolle = LoadDataTable(strQRY);
                    long lon_ID;
                    if (dtKontrolle.Rows.Count == 0)
                    {
                        lon_ID = -1;
                    }
                    else
                    {
                        lon_ID = (long)dtKontrolle.Rows[0][0];
                    }
                    return lon_ID;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Returns the ID column of the first row whose _str_Spalte equals _lon_ID, or -1 when none
        /// matches; the ID column must come back as Int64.
        /// </summary>
        public long getIDbyID(string _str_Tablename, string _str_Spalte, long _lon_ID, string _ID_Spalte)
        {
            string strQRY;
            strQRY = "SELECT " + _ID_Spalte + " FROM ";
            strQRY += _str_Tablename;
            strQRY += " WHERE ";
            strQRY += _str_Spalte;
            strQRY += " = ";
            strQRY += _lon_ID.ToString();
            var dtKontrolle = LoadDataTable(strQRY);
            long lon_ID;
            if (dtKontrolle.Rows.Count == 0)
            {
                lon_ID = -1;
            }
            else
            {
                lon_ID = (long)dtKontrolle.Rows[0][0];
            }
            return lon_ID;
        }

        /// <summary>
        /// In DataSet mode it works like getIDbyString, answering from the key-text map built from
        /// the key columns' values. Otherwise it compares only the first entry of _str_Spalte with
        /// _lon_ID and returns the first row's ID, or -1 when none matches.
        /// </summary>
        public long getIDbyID(string _str_Tablename, string[] _str_Spalte, long _lon_ID, object[] _objTempWerte, string _ID_Spalte, string[] str_KeySpalten)
        {
            if (bo_SchreibeDS)
            {
                string strKey = "";
                foreach (var item in str_KeySpalten)
                {
                    for (int i = 0; i < _str_Spalte.Length; i++)
                    {
                        if (_str_Spalte[i] == item)
                        {
                            strKey += (_objTempWerte[i] != null ? _objTempWerte[i].ToString() : "") + "|";
                            break;
                        }
                    }
                }
                Dictionary<string, long> lookup = null;
                if (!dic_DbIDs.ContainsKey(_str_Tablename))
                {
                    lookup = new Dictionary<string, long>();
                    string strQRYLook = "SELECT " + _ID_Spalte;
                    foreach (var item in str_KeySpalten)
                    {
                        strQRYLook += ", " + item;
                    }
                    strQRYLook += " FROM " + _str_Tablename;
                    var dtTemp = LoadDataTable(strQRYLook);

                    foreach (DataRow drTemp in dtTemp.Rows)
                    {
                        string strKeyTemp = "";
                        foreach (var item in str_KeySpalten)
                        {
                            strKeyTemp += (drTemp[item] != DBNull.Value ? drTemp[item].ToString() : "") + "|";
                        }
                        if (!lookup.ContainsKey(strKeyTemp))
                        {
                            lookup.Add(strKeyTemp, (long)drTemp[_ID_Spalte]);
                        }
                    }
                    dic_DbIDs.Add(_str_Tablename, lookup);
                }
                else
                {
                    lookup = dic_DbIDs[_str_Tablename];
                }
                if (lookup.ContainsKey(strKey))
                {
                    return lookup[strKey];
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                string strQRY;
                strQRY = "SELECT " + _ID_Spalte + " FROM ";
                strQRY += _str_Tablename;
                strQRY += " WHERE ";
                strQRY += _str_Spalte[0];
                strQRY += " = ";
                strQRY += _lon_ID.ToString();
                var dtKontrolle = LoadDataTable(strQRY);
                long lon_ID;
                if (dtKontrolle.Rows.Count == 0)
                {
                    lon_ID = -1;
                }
                else
                {
                    lon_ID = (long)dtKontrolle.Rows[0][0];
                }
                return lon_ID;
            }
        }

        /// <summary>
        /// Joins column names with commas and skips null or empty names, so ["A", null, "B"] gives
        /// "A,B". addWerteSettings keeps every slot, so columns and values stay aligned only when
        /// every name is non-empty.
        /// </summary>
        private string addSpaltenSettings(string[] strSpalten)
        {
            string strQRY = string.Empty;
            foreach (var item in strSpalten)
            {
                if ((item != null) && (!item.Equals(null)) && (!item.Equals(-1L)) && (!item.Equals(-1)) && (!item.Equals(string.Empty)))
                {
                    if (strQRY.Length < 1)
                    {
                        strQRY += item;
                    }
                    else
                    {
                        strQRY += "," + item;
                    }
                }
            }
            return strQRY;
        }

        /// <summary>
        /// Renders the VALUES list with one entry per slot. Strings and chars are quoted with
        /// quotes doubled, decimal and double get a point as separator, other types use ToString(),
        /// and null, empty string or DBNull become null. For example ["x'y", 2.5m under a comma
        /// culture, null, 7] gives "'x''y',2.5, null,7".
        /// </summary>
        private string addWerteSettings(object[] objWerte)
        {
            string strQRY = string.Empty;
            foreach (var objWert in objWerte)
            {
                if ((objWert != null) && (!objWert.Equals(null)) && (!objWert.Equals(string.Empty)) && (!objWert.Equals(DBNull.Value)))
                {
                    string strWert = string.Empty;
                    if (objWert.GetType() == typeof(string) || objWert.GetType() == typeof(char))
                    {
                        string value = objWert.ToString();

                        strWert = "'" + value.Replace("'", "''") + "'";
                    }
                    else if (objWert.GetType() == typeof(decimal) || objWert.GetType() == typeof(double))
                    {
                        strWert = objWert.ToString();
                        // Replace turns the comma that a comma culture prints into the point used
                        // in SQL number literals.
                        strWert = strWert.Replace(',', '.');
                    }
                    else
                    {
                        strWert = objWert.ToString();
                    }
                    if (strQRY.Length < 1)
                    {
                        strQRY += strWert;
                    }
                    else
                    {
                        strQRY += "," + strWert;
                    }
                }
                else
                {
                    if (strQRY.Length < 1)
                    {
                        strQRY += "null";
                    }
                    else
                    {
                        strQRY += ", " + "null";
                    }
                }
            }
            return strQRY;
        }

        /// <summary>
        /// Builds "col = value AND col = value" from parallel arrays, pairing them index by index.
        /// Entries that are null, -1 (int or long) or an empty string are left out along with their
        /// column, and DBNull renders as NULL. Strings and chars are quoted with quotes doubled,
        /// decimals get a point separator, and others use ToString(). When every entry is left out,
        /// the result is an empty string.
        /// </summary>
        private string doFilterString(string[] strSpalten, object[] objWerte)
        {
            string strQRY = string.Empty;
            for (int i = 0; i < objWerte.Length; i++)
            {
                if ((objWerte[i] != null) && (!objWerte[i].Equals(null)) && (!objWerte[i].Equals(-1L)) && (!objWerte[i].Equals(-1)) && (!objWerte[i].Equals(string.Empty)))
                {
                    string strWert = string.Empty;
                    if (objWerte[i].GetType() == typeof(string) || objWerte[i].GetType() == typeof(char))
                    {
                        strWert = "'" + objWerte[i]?.ToString() + "'";
                        if (objWerte[i].ToString().Contains("'"))
                        {
                            strWert = "'" + objWerte[i].ToString().Replace("'", "''") + "'";
                        }
                    }
                    else if (objWerte[i].GetType() == typeof(decimal))
                    {
                        strWert = objWerte[i].ToString();
                        strWert = strWert.Replace(',', '.');
                    }
                    else if (objWerte[i].GetType() == typeof(DBNull))
                    {
                        strWert = "NULL";
                    }
                    else
                    {
                        strWert = objWerte[i].ToString();
                    }
                    if (strQRY.Length < 1)
                    {
                        strQRY += strSpalten[i] + " = " + strWert;
                    }
                    else
                    {
                        strQRY += " AND " + strSpalten[i] + " = " + strWert;
                    }
                }
            }
            return strQRY;
        }

        /// <summary>
        /// Always pads the row with the three audit columns and runs the INSERT that returns the
        /// new key, whatever the write flags say. Returns the key, 0 for a null result or -1 on
        /// error.
        /// </summary>
        public long InsertDataGetNewId(string strTabelle, string[] strTempSpalten, object[] objTempWerte, string strPKSpalte)
        {
            string[] strSpalten = new string[strTempSpalten.Length + 3];
            for (int i = 0; i < strTempSpalten.Length; i++)
            {
                strSpalten[i] = strTempSpalten[i];
            }
            object[] objWerte = new object[objTempWerte.Length + 3];
            for (int i = 0; i < objTempWerte.Length; i++)
            {
                objWerte[i] = objTempWerte[i];
            }
            strSpalten[strSpalten.Length - 3] = "IN_VIEW";
            strSpalten[strSpalten.Length - 2] = "NEW_U_ID";
            strSpalten[strSpalten.Length - 1] = "NEW_DAT";
            objWerte[objWerte.Length - 3] = 0;
            objWerte[objWerte.Length - 2] = 0;
            objWerte[objWerte.Length - 1] = DateTime.Now.ToString();
            string strQRY = string.Empty;
            if (bo_Nutze_MS_DB)
            {
                strQRY = "INSERT INTO " + strTabelle + "(" + addSpaltenSettings(strSpalten) + ") OUTPUT Inserted." + strPKSpalte + " VALUES(" + addWerteSettings(objWerte) + ");";
            }
            else
            {
                strQRY = "INSERT INTO " + strTabelle + "(" + addSpaltenSettings(strSpalten) + ") VALUES(" + addWerteSettings(objWerte) + ") RETURNING " + strPKSpalte + ";";
            }
            var neueId = UpdateDataTableGetNewId(strQRY);
            return neueId;
        }

        /// <summary>
        /// Looks the row up by all given columns through the four-argument getIDbyString and
        /// inserts through the four-argument InsertDataGetNewId when nothing matches. That insert
        /// reaches the database whatever the mode flags are; the flags only decide whether the ID
        /// or 0 is returned.
        /// </summary>
        public long InsertDataIfNotExistsGetId(string strTabelle, string[] strTempSpalten, object[] objTempWerte, string strPKSpalte)
        {
            long lonErgebnis = -1;
            lonErgebnis = getIDbyString(strTabelle, strTempSpalten, objTempWerte, strPKSpalte);
            if (lonErgebnis == -1)
            {
                lonErgebnis = InsertDataGetNewId(strTabelle, strTempSpalten, objTempWerte, strPKSpalte);
            }
            if (bo_SchreibeZuDB || bo_SchreibeDS)
            {
                return lonErgebnis;
            }
            return 0;
        }

        /// <summary>
        /// Converts the lists for the overload that always writes to the database.
        /// </summary>
        public long InsertDataGetNewId(string strTabelle, List<string> strTempSpalten, List<object> objTempWerte, string strPKSpalte)
        {
            return InsertDataGetNewId(strTabelle, strTempSpalten.ToArray(), objTempWerte.ToArray(), strPKSpalte);
        }

        /// <summary>
        /// With bo_SchreibeZuDB, inserts the padded row through UpdateDataTable. In DataSet mode it
        /// stores only the caller's columns, each as a string column holding the value's
        /// ToString(), so a null value throws and the audit columns are left out. In DataSet mode
        /// and with neither flag it returns true.
        /// </summary>
        public bool InsertData(string strTabelle, string[] strTempSpalten, object[] objTempWerte)
        {
            string[] strSpalten = new string[strTempSpalten.Length + 3];
            for (int i = 0; i < strTempSpalten.Length; i++)
            {
                strSpalten[i] = strTempSpalten[i];
            }
            object[] objWerte = new object[objTempWerte.Length + 3];
            for (int i = 0; i < objTempWerte.Length; i++)
            {
                objWerte[i] = objTempWerte[i];
            }
            strSpalten[strSpalten.Length - 3] = "IN_VIEW";
            strSpalten[strSpalten.Length - 2] = "NEW_U_ID";
            strSpalten[strSpalten.Length - 1] = "NEW_DAT";
            objWerte[objWerte.Length - 3] = 0;
            objWerte[objWerte.Length - 2] = 0;
            objWerte[objWerte.Length - 1] = DateTime.Now.ToString();
            string strQRY = "INSERT INTO " + strTabelle + "(" + addSpaltenSettings(strSpalten) + ") VALUES(" + addWerteSettings(objWerte) + ") ;";
            if (bo_SchreibeZuDB == true)
            {
                return UpdateDataTable(strQRY);
            }
            else
            {
                if (bo_SchreibeDS == true)
                {
                    DataTable outTable = null;
                    if (!ds.Tables.Contains(strTabelle))
                    {
                        outTable = new DataTable(strTabelle);
                        ds.Tables.Add(outTable);
                    }
                    else
                    {
                        outTable = ds.Tables[strTabelle];
                    }
                    foreach (var item in strTempSpalten)
                    {
                        if (!outTable.Columns.Contains(item))
                        {
                            DataColumn dataCIsRowFirm = new DataColumn(item, typeof(string));
                            outTable.Columns.Add(dataCIsRowFirm);
                        }
                    }
                    DataRow dr = outTable.NewRow();
                    for (int i = 0; i < strTempSpalten.Length; i++)
                    {
                        dr[strTempSpalten[i]] = objTempWerte[i].ToString();
                    }
                    outTable.Rows.Add(dr);
                    return true;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Converts the lists for the three-argument InsertData.
        /// </summary>
        public bool InsertData(string strTabelle, List<string> strTempSpalten, List<object> objTempWerte)
        {
            return InsertData(strTabelle, strTempSpalten.ToArray(), objTempWerte.ToArray());
        }

        /// <summary>
        /// Converts the lists for the four-argument InsertDataIfNotExistsGetId.
        /// </summary>
        public long InsertDataIfNotExistsGetId(string strTabelle, List<string> strTempSpalten, List<object> objTempWerte, string strPKSpalte)
        {
            return InsertDataIfNotExistsGetId(strTabelle, strTempSpalten.ToArray(), objTempWerte.ToArray(), strPKSpalte);
        }

        /// <summary>
        /// Builds the UPDATE with EDIT_U_ID and EDIT_DAT like the typed overload and runs it
        /// through UpdateDataTable only with bo_SchreibeZuDB; otherwise it returns true.
        /// </summary>
        public bool UpdateData(string strTabelle, string[] strTempSpalten, object[] objTempWerte, string strRefSpalte, object objRefWert)
        {
            string strQRY = string.Empty;
            string[] strSpalten = new string[strTempSpalten.Length + 2];
            for (int i = 0; i < strTempSpalten.Length; i++)
            {
                strSpalten[i] = strTempSpalten[i];
            }
            object[] objWerte = new object[objTempWerte.Length + 2];
            for (int i = 0; i < objTempWerte.Length; i++)
            {
                objWerte[i] = objTempWerte[i];
            }
            strSpalten[strSpalten.Length - 2] = "EDIT_U_ID";
            strSpalten[strSpalten.Length - 1] = "EDIT_DAT";
            objWerte[objWerte.Length - 2] = 0;
            objWerte[objWerte.Length - 1] = DateTime.Now.ToString();
            strQRY = "UPDATE " + strTabelle + " SET " + updateWertSetting(strSpalten, objWerte) + " WHERE " + strRefSpalte + "=" + toSqlLiteral(objRefWert);
            if (bo_SchreibeZuDB)
            {
                return UpdateDataTable(strQRY);
            }
            return true;
        }

        /// <summary>
        /// Builds the same statement and, with bo_SchreibeZuDB, runs it in the caller's transaction
        /// without committing.
        /// </summary>
        public bool UpdateData(string strTabelle, string[] strTempSpalten, object[] objTempWerte, string strRefSpalte, object objRefWert, DbTransaction transaction)
        {
            string strQRY = string.Empty;
            string[] strSpalten = new string[strTempSpalten.Length + 2];
            for (int i = 0; i < strTempSpalten.Length; i++)
            {
                strSpalten[i] = strTempSpalten[i];
            }
            object[] objWerte = new object[objTempWerte.Length + 2];
            for (int i = 0; i < objTempWerte.Length; i++)
            {
                objWerte[i] = objTempWerte[i];
            }
            strSpalten[strSpalten.Length - 2] = "EDIT_U_ID";
            strSpalten[strSpalten.Length - 1] = "EDIT_DAT";
            objWerte[objWerte.Length - 2] = 0;
            objWerte[objWerte.Length - 1] = DateTime.Now.ToString();
            strQRY = "UPDATE " + strTabelle + " SET " + updateWertSetting(strSpalten, objWerte) + " WHERE " + strRefSpalte + "=" + toSqlLiteral(objRefWert);
            if (bo_SchreibeZuDB)
            {

                return UpdateDataTable(strQRY, transaction);
            }
            return true;
        }

        /// <summary>
        /// Converts the lists and drops the result; UpdateOnlyEDITData writes through this
        /// overload.
        /// </summary>
        public void UpdateData(string strTabelle, List<string> strTempSpalten, List<object> objTempWerte, string strRefSpalte, object objRefWert)
        {
            UpdateData(strTabelle, strTempSpalten.ToArray(), objTempWerte.ToArray(), strRefSpalte, objRefWert);
        }

        /// <summary>
        /// Finds an ID by equality on every given column through doFilterString and returns the
        /// first row's first column. Returns -1 for empty arrays, an empty filter or no match.
        /// Values that doFilterString skips (null, -1, empty) add no condition, so several rows may
        /// match and only the first one returned counts.
        /// </summary>
        public long getIDbyString(string _str_Tablename, string[] _str_Spalte, object[] _objTempWerte, string _ID_Spalte)
        {
            if ((_str_Spalte.Length != 0) && (_objTempWerte.Length != 0))
            {
                string strQRY = "SELECT " + _ID_Spalte;
                strQRY += " FROM " + _str_Tablename;
                var strFilter = doFilterString(_str_Spalte, _objTempWerte);
                if (!strFilter.Equals(string.Empty))
                {
                    strQRY += " WHERE " + strFilter;
                }
                else
                {
                    return -1;
                }

                var dtKontrolle = LoadDataTable(strQRY);
                long lon_ID;
                if (dtKontrolle.Rows.Count == 0)
                {
                    lon_ID = -1;
                }
                else
                {
                    lon_ID = (long)dtKontrolle.Rows[0][0];
                }
                return lon_ID;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Converts the lists for the four-argument UpdateDataGetId.
        /// </summary>
        public long UpdateDataGetId(string strTabelle, List<string> strTempSpalten, List<object> objTempWerte, string strPKSpalte)
        {
            return UpdateDataGetId(strTabelle, strTempSpalten.ToArray(), objTempWerte.ToArray(), strPKSpalte);
        }

        /// <summary>
        /// Reads the row by primary key and writes only the columns whose stored value is DBNull or
        /// not Equal to the given one, with UpdateData adding EDIT_U_ID and EDIT_DAT. Equals on
        /// boxed values also compares types, so a stored Int32 5 and a given Int64 5 count as
        /// different and are rewritten. The row must exist, or Rows[0] throws. The write happens
        /// only with bo_SchreibeZuDB.
        /// </summary>
        public void UpdateOnlyEDITData(string str_Tablename, List<string> strTempSpalten_Daten, List<object> objTempWerte_Daten, string strPKSpalte, long lon_ID_derPKSpalte)
        {
            var spalten_ZumnBearbeiten = new List<string>();
            var werte_ZumBearbeiten = new List<object>();
            bool bo_SchreibeNeu = false;
            string strSQLKontrollieren = "SELECT ";
            foreach (var item in strTempSpalten_Daten)
            {
                strSQLKontrollieren += item + ",";
            }
            strSQLKontrollieren = strSQLKontrollieren + strPKSpalte;
            strSQLKontrollieren = strSQLKontrollieren + " FROM " + str_Tablename;
            strSQLKontrollieren = strSQLKontrollieren + " WHERE " + strPKSpalte + "=" + lon_ID_derPKSpalte.ToString();
            var dt = LoadDataTable(strSQLKontrollieren);
            for (int i = 0; i < strTempSpalten_Daten.Count; i++)
            {
                if (dt.Rows[0][strTempSpalten_Daten[i]] == DBNull.Value || !(dt.Rows[0][strTempSpalten_Daten[i]]).Equals(objTempWerte_Daten[i]))
                {
                    bo_SchreibeNeu = true;
                    spalten_ZumnBearbeiten.Add(strTempSpalten_Daten[i]);
                    werte_ZumBearbeiten.Add(objTempWerte_Daten[i]);
                }
            }
            if (bo_SchreibeNeu)
            {
                if (bo_SchreibeZuDB)
                {
                    UpdateData(str_Tablename, spalten_ZumnBearbeiten, werte_ZumBearbeiten, strPKSpalte, lon_ID_derPKSpalte);
                }
            }
        }

        /// <summary>
        /// Looks the row up by all given columns and inserts through the four-argument
        /// InsertDataGetNewId when nothing matches. Returns the found or new ID whatever the write
        /// flags say.
        /// </summary>
        public long UpdateDataGetId(string strTabelle, string[] strTempSpalten, object[] objTempWerte, string strPKSpalte)
        {
            long lonErgebnis = -1;
            lonErgebnis = getIDbyString(strTabelle, strTempSpalten, objTempWerte, strPKSpalte);
            if (lonErgebnis == -1)
            {
                lonErgebnis = InsertDataGetNewId(strTabelle, strTempSpalten, objTempWerte, strPKSpalte);
            }
            return lonErgebnis;
        }
    }
}
