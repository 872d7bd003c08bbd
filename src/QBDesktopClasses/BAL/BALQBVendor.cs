/*
 * Moves vendor data to and from the database through the single stored procedure Sp_QBVendor,
 * picking the operation with the @Mode parameter. Each method builds a new SqlCommand holding only
 * the procedure name and its parameters, then passes it to a new DAL. The select methods return
 * the DAL's DataTable; the insert methods return nothing. Insert and InsertD send the same Vendor
 * fields but differ in mode and in the parameter names used for the id and the active flag.
 */
using QBDCls.Models;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace RT_QbDesktopLink.QBDesktopClasses.BAL
{
    public class BALQBVendor
    {
        public DataTable Select()
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "Sp_QBVendor";
            cmd.Parameters.AddWithValue("@Mode", "Select");

            DAL dal = new DAL();
            DataTable dt = dal.Select(cmd);
            return dt;

        }
        public void Insert(Vendor obj)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "Sp_QBVendor";
            cmd.Parameters.AddWithValue("@Mode", "Insert");
            // The vendor's Id goes in @QuickBookId here, while InsertD sends the same value under
            // @QuickBookDId.
            cmd.Parameters.AddWithValue("@QuickBookId", obj.Id);
            cmd.Parameters.AddWithValue("@Title", obj.Title);
            cmd.Parameters.AddWithValue("@GivenName", obj.GivenName);
            cmd.Parameters.AddWithValue("@FamilyName", obj.FamilyName);
            cmd.Parameters.AddWithValue("@Suffix", obj.Suffix);
            cmd.Parameters.AddWithValue("@CompanyName", obj.CompanyName);
            cmd.Parameters.AddWithValue("@DisplayName", obj.DisplayName);
            // The null-conditional reads mean a vendor with no Mobile, PrimaryPhone,
            // PrimaryEmailAddr or BillAddr object does not throw. Those parameters get null
            // instead.
            cmd.Parameters.AddWithValue("@Mobile", obj.Mobile?.FreeFormNumber);
            cmd.Parameters.AddWithValue("@PrimaryPhone", obj.PrimaryPhone?.FreeFormNumber);
            cmd.Parameters.AddWithValue("@PrimaryEmailAddr", obj.PrimaryEmailAddr?.Address);
            cmd.Parameters.AddWithValue("@Line1", obj.BillAddr?.Line1);
            cmd.Parameters.AddWithValue("@Line2", obj.BillAddr?.Line2);
            cmd.Parameters.AddWithValue("@City", obj.BillAddr?.City);
            cmd.Parameters.AddWithValue("@Country", obj.BillAddr?.Country);
            cmd.Parameters.AddWithValue("@PostalCode", obj.BillAddr?.PostalCode);
            cmd.Parameters.AddWithValue("@Active", obj.Active);

            DAL dal = new DAL();
            dal.Insert(cmd);
        }

        public void InsertD(Vendor obj)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "Sp_QBVendor";
            cmd.Parameters.AddWithValue("@Mode", "InsertD");
            cmd.Parameters.AddWithValue("@QuickBookDId", obj.Id);
            cmd.Parameters.AddWithValue("@Title", obj.Title);
            cmd.Parameters.AddWithValue("@GivenName", obj.GivenName);
            cmd.Parameters.AddWithValue("@FamilyName", obj.FamilyName);
            cmd.Parameters.AddWithValue("@Suffix", obj.Suffix);
            cmd.Parameters.AddWithValue("@CompanyName", obj.CompanyName);
            cmd.Parameters.AddWithValue("@DisplayName", obj.DisplayName);
            cmd.Parameters.AddWithValue("@Mobile", obj.Mobile?.FreeFormNumber);
            cmd.Parameters.AddWithValue("@PrimaryPhone", obj.PrimaryPhone?.FreeFormNumber);
            cmd.Parameters.AddWithValue("@PrimaryEmailAddr", obj.PrimaryEmailAddr?.Address);
            cmd.Parameters.AddWithValue("@Line1", obj.BillAddr?.Line1);
            cmd.Parameters.AddWithValue("@Line2", obj.BillAddr?.Line2);
            cmd.Parameters.AddWithValue("@City", obj.BillAddr?.City);
            cmd.Parameters.AddWithValue("@Country", obj.BillAddr?.Country);
            cmd.Parameters.AddWithValue("@PostalCode", obj.BillAddr?.PostalCode);
            // In this mode the flag goes in @ActiveD, not the @Active that Insert uses.
            cmd.Parameters.AddWithValue("@ActiveD", obj.Active);

            DAL dal = new DAL();
            dal.Insert(cmd);
        }
        public DataTable SelectByVendor(string Vendor)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "Sp_QBVendor";
            cmd.Parameters.AddWithValue("@Mode", "SelectByVendor");
            cmd.Parameters.AddWithValue("@DisplayName", Vendor);

            DAL dal = new DAL();
            DataTable dt = dal.Select(cmd);
            return dt;

        }
    }
}
