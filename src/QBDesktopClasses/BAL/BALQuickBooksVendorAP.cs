/*
 * Reads vendor AP data by running SP_QuickBooksVendorAP in Select mode through a new DAL and
 * returning the resulting DataTable as is.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace RT_QbDesktopLink.QBDesktopClasses.BAL
{
    public class BALQuickBooksVendorAP
    {
        public DataTable Select()
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "SP_QuickBooksVendorAP";
            cmd.Parameters.AddWithValue("@Mode", "Select");
            DAL dal = new DAL();
            DataTable dt = dal.Select(cmd);
            return dt;
        }
    }
}
