/*
 * Records one sync event by sending a BOLSyncHistory's PkId, TxnID, SyncToken and Type to
 * SP_SyncHistory in Insert mode through a new DAL. The values are sent unchanged and nothing is
 * returned.
 */
using System;
using System.Data.SqlClient;

namespace RT_QbDesktopLink.QBDesktopClasses.BAL
{
    public class BALSyncHistory
    {
        public void Insert(BOL.BOLSyncHistory obj)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "SP_SyncHistory";
            cmd.Parameters.AddWithValue("@Mode", "Insert");
            cmd.Parameters.AddWithValue("@PkId", obj.PkId);
            cmd.Parameters.AddWithValue("@TxnID", obj.TxnID);
            cmd.Parameters.AddWithValue("@SyncToken", obj.SyncToken);
            cmd.Parameters.AddWithValue("@Type", obj.Type);

            DAL dal = new DAL();
            dal.Insert(cmd);
        }
    }
}
