/*
 * Gives callers MySQL access: EstablishConnection opens a connection from the POSMySQL connection
 * string in the application's configuration. List and sqlExecute run SQL text on a connection the
 * caller supplies.
 */
using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;

namespace POSMySQL.POSControl
{
    public class CDBUtil
    {
        public MySqlConnection EstablishConnection()
        {
            MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["POSMySQL"].ConnectionString);
            // The connection comes back open, and the caller must close it.
            conn.Open();

            return conn;
        }

        public DataTable List(string sql, MySqlConnection conn)
        {
            DataTable dt = new DataTable();
            MySqlDataAdapter adapter = new MySqlDataAdapter(sql, conn);

            adapter.Fill(dt);

            return dt;
        }

        public void sqlExecute(string sql, MySqlConnection conn)
        {
            MySqlCommand command = new MySqlCommand(sql, conn);

            command.ExecuteNonQuery();
        }
    }
}
