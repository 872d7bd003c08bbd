/*
 * Reads customer AR data by running SP_QuickBooksCustomerAR in Select mode through a new DAL and
 * returning its DataTable unchanged.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace RT_QbDesktopLink.QBDesktopClasses.BAL
{
    public class BALQuickBooksCustomerAR
    {
        public DataTable Select()
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "SP_QuickBooksCustomerAR";
            cmd.Parameters.AddWithValue("@Mode", "Select");
            DAL dal = new DAL();
            DataTable dt = dal.Select(cmd);
            return dt;
        }
    }
}
