/*
 * Fetches daily summary rows by calling SP_QuickBooksStoreDailySummary with @Mode Select through a
 * new DAL and passing back the DataTable it returns.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace RT_QbDesktopLink.QBDesktopClasses.BAL
{
    public class BALQuickBooksStoreDailySummary
    {
        public DataTable Select()
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "SP_QuickBooksStoreDailySummary";
            cmd.Parameters.AddWithValue("@Mode", "Select");
            DAL dal = new DAL();
            DataTable dt = dal.Select(cmd);
            return dt;
        }

    }
}
