using EntityServices.ViewModels;
using RT2_5.Models;
using System;

namespace RT_QbDesktopLink.QBDesktopClasses.HelperClass
{
    /// <summary>
    /// The store customer an AR record or a customer row stands for, in the form the customer
    /// lookup (FindCustomerLocal) and the QuickBooks customer add (CheckCustomer) read.
    /// </summary>
    public class QB_ApiCustomerInfo
    {
        public QB_ApiCustomerInfo(viewQuickBooksCustomerArViewModel dr)
        {
            RtCustomerCode = dr.CustomerCode;
            CustomerId = dr.CustomerId;
            CustomerFirstName = dr.CustomerFirstName;
            CustomerLastName = dr.CustomerLastName;
            CustomerCompany = dr.CustomerCompany;
            CustomerDisplayName = dr.CustomerFullName;
            CustomerPhone = dr.CustomerPhone;
            Mobile = dr.CustomerMobile;
            CustomerEmail = dr.CustomerEmail;
            CustomerAddress1 = dr.CustomerAddress1;
            CustomerAddress2 = dr.CustomerAddress2;
            CustomerCity = dr.CustomerCity;
            CustomerState = dr.CustomerState;
            CustomerZip = dr.CustomerZip;
            Balance = Convert.ToString(dr.CustomerBalance);
        }

        public QB_ApiCustomerInfo(viewCustomerPrimaryDetail customer)
        {
            RtCustomerCode = customer.CustomerCode;
            CustomerId = customer.CustomerId;
            CustomerFirstName = customer.CustomerFirstName;
            CustomerLastName = customer.CustomerLastName;
            CustomerCompany = customer.CustomerCompany;
            CustomerDisplayName = customer.CustomerFullName;
            CustomerPhone = customer.CustomerPhone;
            Mobile = customer.CustomerMobile;
            CustomerEmail = customer.CustomerEmail;
            CustomerAddress1 = customer.CustomerAddress1;
            CustomerAddress2 = customer.CustomerAddress2;
            CustomerCity = customer.CustomerCity;
            CustomerState = customer.CustomerState;
            CustomerZip = customer.CustomerZip;
            Balance = Convert.ToString(customer.CustomerBalance);
        }

        /// <summary>The store's customer code, written onto the matched QuickBooks customer as its link.</summary>
        public long? RtCustomerCode { get; }
        /// <summary>The web customer id, sent to QuickBooks as Other.</summary>
        public string CustomerId { get; }
        public string CustomerFirstName { get; }
        public string CustomerLastName { get; }
        public string CustomerCompany { get; }
        public string CustomerDisplayName { get; }
        public string CustomerPhone { get; }
        public string Mobile { get; }
        public string CustomerEmail { get; }
        public string CustomerAddress1 { get; }
        public string CustomerAddress2 { get; }
        public string CustomerCity { get; }
        public string CustomerState { get; }
        public string CustomerZip { get; }
        /// <summary>The customer's open balance as text, empty when the store has none.</summary>
        public string Balance { get; }
    }
}
