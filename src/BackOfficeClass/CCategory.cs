/*
 * Reads one staff role's shops from the productlevel table joined to the role's shop links,
 * leaving out deleted shops. It returns them ordered by shop id, as a table filled through a
 * parameterized query.
 */
using System.Data;
using MySql.Data.MySqlClient;

namespace BackOfficeClass.Configuration
{
    public class CCategory
    {
        // The shops that the staff role may access; -999 asks for all of them.
        public DataTable GetProductLevelAccess(int productLevelId, int staffRoleId, MySqlConnection conn)
        {
            string sql = "SELECT pl.ProductLevelID, pl.ProductLevelName";
            sql += "\r\n FROM productlevel AS pl";
            sql += "\r\n JOIN staffroleproductlevel AS sr ON(pl.ProductLevelID=sr.ProductLevelID)";
            sql += "\r\n WHERE pl.Deleted = 0 AND sr.StaffRoleID = @staffRoleId";
            // A value of -999 makes the first test true for every row, so the id filter drops out;
            // any other value keeps only that one id.
            sql += "\r\n AND (@productLevelId = -999 OR pl.ProductLevelID = @productLevelId)";
            sql += "\r\n ORDER BY pl.ProductLevelID";
            DataTable dt = new DataTable();
            MySqlDataAdapter adapter = new MySqlDataAdapter(sql, conn);

            adapter.SelectCommand.Parameters.AddWithValue("@staffRoleId", staffRoleId);
            adapter.SelectCommand.Parameters.AddWithValue("@productLevelId", productLevelId);
            adapter.Fill(dt);

            return dt;
        }
    }
}
