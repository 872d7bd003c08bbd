using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace RT_QbDesktopLink.QBDesktopClasses
{
    /// <summary>
    /// Runs the BAL classes' stored-procedure commands. The BAL classes set only the procedure
    /// name and parameters; the connection (connection string "QBDesktopDb" of App.config) and
    /// the command type are set here.
    /// </summary>
    public class DAL
    {
        private static string ConnectionString => ConfigurationManager.ConnectionStrings["QBDesktopDb"]?.ConnectionString;

        public DataTable Select(SqlCommand cmd)
        {
            var dt = new DataTable();
            using (var con = new SqlConnection(ConnectionString))
            using (var da = new SqlDataAdapter(Prepare(cmd, con)))
            {
                da.Fill(dt);
            }
            return dt;
        }

        public int Insert(SqlCommand cmd) => Execute(cmd);

        public int Update(SqlCommand cmd) => Execute(cmd);

        private static int Execute(SqlCommand cmd)
        {
            using (var con = new SqlConnection(ConnectionString))
            {
                Prepare(cmd, con);
                con.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        private static SqlCommand Prepare(SqlCommand cmd, SqlConnection con)
        {
            cmd.Connection = con;
            cmd.CommandType = CommandType.StoredProcedure;
            return cmd;
        }
    }
}
