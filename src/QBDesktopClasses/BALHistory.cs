/*
 * Builds SqlCommand objects for the SP_QBD_History stored procedure, choosing the action with an
 * @Mode parameter, and passes them to DAL to run. Each method creates its own command and DAL
 * instance, so calls share no state.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace RT_QbDesktopLink.QBDesktopClasses
{
    public class BALHistory
    {


        /// <summary>
        /// Returns the rows DAL.Select yields for the given Type and Operation; ID and SyncDate on
        /// obj are not sent.
        /// </summary>
        public DataTable SelectByType(BOLHistory obj)
        {
            SqlCommand com = new SqlCommand();
            com.CommandText = "SP_QBD_History";
            com.Parameters.AddWithValue("@Mode", "SelectByType");
            com.Parameters.AddWithValue("@Type", obj.Type);
            com.Parameters.AddWithValue("@Operation", obj.Operation);

            DAL dal = new DAL();
            DataTable dt = dal.Select(com);

            return dt;
        }

        /// <summary>
        /// Sends Type, Operation and SyncDate; obj.ID is not passed.
        /// </summary>
        public void Insert(BOLHistory obj)
        {
            SqlCommand com = new SqlCommand();
            com.CommandText = "SP_QBD_History";

            com.Parameters.AddWithValue("@Mode", "Insert");
            com.Parameters.AddWithValue("@Type", obj.Type);
            com.Parameters.AddWithValue("@Operation", obj.Operation);
            com.Parameters.AddWithValue("@SyncDate", obj.SyncDate);

            DAL dal = new DAL();
            dal.Insert(com);
        }


        /// <summary>
        /// Changes only SyncDate for the row keyed by obj.ID; Type and Operation are not sent.
        /// </summary>
        public void Update(BOLHistory obj)
        {
            SqlCommand com = new SqlCommand();
            com.CommandText = "SP_QBD_History";
            com.Parameters.AddWithValue("@Mode", "Update");
            com.Parameters.AddWithValue("@ID", obj.ID);
            com.Parameters.AddWithValue("@SyncDate", obj.SyncDate);

            DAL dal = new DAL();
            dal.Update(com);
        }


        public DataTable Select()
        {
            SqlCommand com = new SqlCommand();
            com.CommandText = "SP_QBD_History";
            com.Parameters.AddWithValue("@Mode", "Select");

            DAL dal = new DAL();
            DataTable dt = dal.Select(com);

            return dt;
        }


    }
}
