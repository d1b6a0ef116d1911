/*
 * Fetches all rows of the property table through the given CDBUtil and connection, replacing its
 * private table.
 */
using System.Data;
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;

namespace ClsService
{
    public class PropertyService
    {
        private DataTable property = new DataTable();

        public void getProperty(CDBUtil db, MySqlConnection conn)
        {
            property = db.List("SELECT * FROM property", conn);
        }
    }
}
