/*
 * Builds an unopened DbConnection. The bo_MS_DB flag selects SQL Server with integrated security
 * or Firebird, which takes its credentials and host from the application settings. The Connection
 * property retries the build up to ten times, clearing the client's pools between attempts. Verify
 * opens and closes a SQL Server connection to report whether the database can be reached.
 */
using System;
using System.Windows.Forms;
using System.Data;

using System.Data.SqlClient;

namespace Brivevik.TELIS.GL
{
    public class GL_Connection
    {
        public bool bo_MS_DB { get; set; }

        public GL_Connection(bool bo_MS_DB)
        {
            this.bo_MS_DB = bo_MS_DB;
        }

        /// <summary>
        /// Assigning the text to the builder parses it, so a malformed setting throws here. The
        /// caller's retry loop catches that.
        /// </summary>
        private System.Data.Common.DbConnection DataBaseConnection()
        {
            System.Data.Common.DbConnectionStringBuilder cons;
            System.Data.Common.DbConnection Con;

            if (bo_MS_DB == true)
            {
                cons = new SqlConnectionStringBuilder();
                Con = new SqlConnection();
                cons.ConnectionString = "Data Source=sqlhost.example;Initial Catalog=TELIS;Integrated Security=True";
            }
            else
            {
                cons = new FirebirdSql.Data.FirebirdClient.FbConnectionStringBuilder();
                Con = new FirebirdSql.Data.FirebirdClient.FbConnection();
                cons.ConnectionString = "User=" + TEL_Konverter.Properties.Settings.Default.DB_User +
                            ";Password=" + TEL_Konverter.Properties.Settings.Default.DB_PassWord +
                            ";Database=" + TEL_Konverter.Properties.Settings.Default.Database +
                            ";DataSource=" + TEL_Konverter.Properties.Settings.Default.Hostname_IP +
                            ";Port=" + TEL_Konverter.Properties.Settings.Default.Port.ToString() +
                            ";Pooling=true;Connection Lifetime = 0;Charset=WIN1252;";

            }
            Con.ConnectionString = cons.ToString();
           return Con;
        }
        public System.Data.Common.DbConnection Connection
        {
            get
            {
                // This bare connection, with no connection string, is returned only if every
                // attempt fails.
                System.Data.Common.DbConnection Con;
                
                if (bo_MS_DB == true)
                {
                    Con = new SqlConnection();
                }
                else
                {
                    Con = new FirebirdSql.Data.FirebirdClient.FbConnection();
                }

                bool bokansWeiter=false;
                int intWarte=0;

                // There is no delay between attempts, only a pool clear and a garbage collection,
                // with at most 10 attempts.
                do
                {
                    try
                    {
                        Con = DataBaseConnection();
                        intWarte = 0;
                        bokansWeiter = true;
                    }
                    catch
                    {
                        if(this.bo_MS_DB==true)
                        {
                            SqlConnection.ClearAllPools();
                        }
                        else
                        {
                            FirebirdSql.Data.FirebirdClient.FbConnection.ClearAllPools();
                        }
                        GC.Collect();
                        intWarte += 1;
                        bokansWeiter = false;
                    }
                } while (bokansWeiter == false && intWarte < 10);

                // A success resets intWarte to 0, so the message appears only after all ten
                // attempts failed.
                if (intWarte > 0)
                {
                    MessageBox.Show("Keine Datenbankverbindung !!!", "Datenbank", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return Con;
            }
        }
        /// <summary>
        /// Always tests SQL Server, whatever flag other instances use. Any exception is shown in a
        /// message box, and the method then returns false.
        /// </summary>
        public static bool Verify()
        {
            GL_Connection GLConnection=new GL_Connection(true);

            System.Data.Common.DbConnection Con;
            bool bo_liefereWert = false;

            try
            {
                // Datenbankverbindung prüfen
                Con = GLConnection.Connection;
                // Connection never opens the connection, so it is opened here before its
                // state is checked.
                Con.Open();
                if (Con.State == ConnectionState.Open) bo_liefereWert = true;
                Con.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Datenbankverbindung prüfen", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return bo_liefereWert;
        }
    }
}
