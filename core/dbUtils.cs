/*
 * Static helpers run raw SQL or stored procedures against one fixed connection string, build
 * parameter arrays for those calls, read nullable columns, and hold one shared Database loaded
 * from a path. The methods that return a reader hand back an open reader whose connection closes
 * with it, so callers must close the reader. RunSp opens and closes its own connection. AddParam
 * is chained to build the array passed to RunSp or RunSpReturnReader.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace workingTitle
{
    public class dbUtils {
        /// <summary>
        /// Shared by all callers; stays null until Initialize runs.
        /// </summary>
        private static Database _database;

        private static string connString = @"server=localhost;Trusted_Connection=yes;database=zupe";
        /// <summary>
        /// Returns an open reader; because of CloseConnection, closing the reader also closes the
        /// connection. On a SqlException the error is written to the console, the connection is
        /// closed, and the exception is rethrown.
        /// </summary>
        public static SqlDataReader RunSqlReturnReader(string sql)
        {

            SqlConnection conn = new SqlConnection(connString);
            SqlCommand comm = new SqlCommand(sql, conn);
            string msg;
            SqlDataReader r = null;
            comm.CommandType = System.Data.CommandType.Text;
            try
            {
                conn.Open();
                r = comm.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (SqlException err)
            {
                msg = "error:" + err.ToString();
                Console.WriteLine(msg);
                conn.Close();
                throw;
            }
            return r;
        }
        public static SqlParameter[] AddParam(SqlParameter[] parms, string name, object val, ParameterDirection direction)
        {

            SqlParameter newParam = null;
            switch (direction)
            {
                case ParameterDirection.Input:
                    {
                        if (val != null)
                        {
                            parms = (SqlParameter[])Utils.ReDimension(parms, parms.Length + 1);
                            parms[parms.Length - 1] = new SqlParameter(name, val);
                        }
                        break;
                    }
                case ParameterDirection.ReturnValue:
                    {
                        parms = (SqlParameter[])Utils.ReDimension(parms, parms.Length + 1);
                        newParam = new SqlParameter();
                        newParam.ParameterName = name;
                        newParam.Direction = direction;
                        parms[parms.Length - 1] = newParam;
                        break;
                    }
            }
            return parms;
        }
        public static SqlDataReader RunSpReturnReader(string spName, SqlParameter[] parameters)
        {

            SqlConnection conn = new SqlConnection(connString);
            SqlCommand comm = new SqlCommand(spName, conn);
            string msg;
            SqlDataReader r = null;
            comm.CommandType = System.Data.CommandType.StoredProcedure;

            // A null array means the procedure runs with no parameters.
            if (parameters != null)
            {
                foreach (SqlParameter p in parameters)
                {
                    comm.Parameters.Add(p);
                }
            }
            try
            {
                conn.Open();
                r = comm.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (SqlException err)
            {
                msg = spName + " error:" + err.ToString();
                Console.WriteLine(msg);
                conn.Close();
                throw;
            }
            return r;
        }
        public static void RunSp(string spName, SqlParameter[] parameters)
        {

            SqlConnection conn = new SqlConnection(connString);
            SqlCommand comm = new SqlCommand(spName, conn);

            comm.CommandType = System.Data.CommandType.StoredProcedure;

            if (parameters != null)
            {
                foreach (SqlParameter p in parameters)
                {
                    comm.Parameters.Add(p);
                }
            }
            string m;
            // Any exception, not only a SqlException, is rethrown after the finally block closes
            // the connection.
            try
            {
                conn.Open();
                comm.ExecuteNonQuery();
                m = spName + " executed";
            }
            catch (Exception e)
            {
                m = spName + " error:" + e.ToString();
                throw;
            }
            finally
            {
                // Closes the connection whether the call succeeded or threw.
                conn.Close();
            }
        }
        /// <summary>
        /// Gives null for a database null, otherwise the column's SQL-typed value, such as
        /// SqlInt32, rather than the plain .NET value.
        /// </summary>
        public static object CheckNull(SqlDataReader reader, int ord)
        {
            if (reader.IsDBNull(ord))
                return null;
            return reader.GetSqlValue(ord);
        }
        /// <summary>
        /// Must run before Database is read, since the property only returns the stored field.
        /// </summary>
        public static void Initialize(string path)
        {
            _database = Database.Load(path);
        }
        public static Database Database
        {
            get
            {
                return _database;
            }
        }
    }
}
