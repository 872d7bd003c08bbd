/*
 * Wraps a QBD_Config record as editable properties for a property grid, with the grid's labels,
 * grouping and help text taken from the attributes. The constructor copies each setting from the
 * record and turns the stored year name into a QbYearItem from QbYearService's list. Each setter
 * stores the value and then calls NotifyPropertyChanged with the property's name. Version has no
 * setter and is worked out from QbYear on every read.
 */
using EntityServices.Models;
using RT2_5.Models;
using System;
using System.ComponentModel;
using System.Linq;

namespace RT_QbDesktopLink.Config
{
    public class QBCredConfigProperties : BaseFilterProperties
    {
        /// <summary>
        /// This stays null when no year entry matches the record's year name, and Version checks
        /// for that case.
        /// </summary>
        private QbYearItem _qbYear;
        private string _qbPath;
        private string _message;
        private bool _syncPayments;
        private bool _syncFinanceCharges;
        private bool _billSyncInvoiceNumAsRefNum;
        private DateTime? _lastSyncArTime;
        private DateTime? _lastSyncBillTime;
        private DateTime? _lastSyncInvoiceTime;
        private DateTime? _lastPaymentTime;
        private DateTime? _lastBillPaymentTime;

        /// <summary>
        /// Values are assigned through the public setters, so NotifyPropertyChanged runs once for
        /// each property while the object is being built.
        /// </summary>
        public QBCredConfigProperties(QBD_Config qbCredential)
        {
            // If GetTypeList returns null, or no entry's Name equals qbCredential.Year, QbYear is
            // left null. When names repeat, the first match wins.
            var qbYears = QbYearService.GetTypeList();
            this.QbYear = qbYears?.FirstOrDefault(e => e.Name == qbCredential.Year);
            this.QbPath = qbCredential.Path;
            this.SyncPayments = qbCredential.SyncPayments;
            this.SyncFinanceCharges = qbCredential.SyncFinanceCharges;
            this.BillSyncInvoiceNumAsRefNum = qbCredential.BillSyncInvoiceNumAsRefNum;
            // The nullable sync times are copied unchanged, so a record with no time keeps null
            // here and gets no default date.
            this.LastSyncArTime = qbCredential.LastSyncArTime;
            this.LastSyncBillTime = qbCredential.LastSyncBillTime;
            this.LastSyncInvoiceTime = qbCredential.LastSyncInvoiceTime;
            this.LastPaymentTime = qbCredential.LastPaymentTime;
            this.LastBillPaymentTime = qbCredential.LastBillPaymentTime;
        }

        /// <summary>
        /// The grid uses QbYearConverter to convert between QbYearItem values and the text it shows
        /// and edits for this property.
        /// </summary>
        [DisplayName("QB Year")]
        [Category("Configuration")]
        [Description("Select the year that best matches your version of QuickBooks.")]
        [TypeConverter(typeof(QbYearConverter))]
        public QbYearItem QbYear
        {
            get { return _qbYear; }
            set
            {
                _qbYear = value;
                // The string passed must match the property name exactly, or listeners that look
                // up changes by name will not see this one.
                NotifyPropertyChanged("QbYear");
            }
        }



        /// <summary>
        /// There is no backing field, and no change notice is raised for this property. Its value
        /// comes from the current QbYear whenever it is read.
        /// </summary>
        [DisplayName("QB Version")]
        [Category("Configuration")]
        [Description("This is based on the year of your QuickBooks.")]
        public string Version
        {
            get
            {
                if (QbYear != null)
                {
                    return QbYear.Version;
                }
                // This is returned when no year is selected, for example when the stored year name
                // was not in the list.
                return string.Empty;

            }
        }
        [DisplayName("QB Path")]
        [Category("Configuration")]
        [Description("This is the path to the configured QuickBooks Company File.\r\n\r\nUse the Get Access button to populate this field.")]
        public string QbPath
        {
            get { return _qbPath; }
            set
            {
                _qbPath = value;
                NotifyPropertyChanged("QbPath");
            }
        }

        /// <summary>
        /// ReadOnly(true) blocks editing only in the grid. Code still sets result text through the
        /// setter, which raises a notification.
        /// </summary>
        [DisplayName("QB Message")]
        [Category("Configuration")]
        [ReadOnly(true)]
        [Description("This is simply a result message of communication. It will display the results of communication with QuickBooks. Such as attempting a Get Access")]
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                NotifyPropertyChanged("Message");
            }
        }

        [DisplayName("Pull AR Payments from QuickBooks")]
        [Category("Configuration")]
        [Description("Enables pulling AR Payments from QuickBooks in order to keep the AR balance of customers up to date.\r\n\r\nIf you do not process AR Payments directly in QuickBooks you can leave this false.")]
        public bool SyncPayments
        {
            get { return _syncPayments; }
            set
            {
                _syncPayments = value;
                NotifyPropertyChanged("SyncPayments");
            }
        }

        [DisplayName("Pull Finance Charges From QuickBooks")]
        [Category("Configuration")]
        [Description("")]
        public bool SyncFinanceCharges
        {
            get { return _syncFinanceCharges; }
            set
            {
                _syncFinanceCharges = value;
                NotifyPropertyChanged("SyncFinanceCharges");
            }
        }

        [DisplayName("Sync Invoice Num as Reference Number")]
        [Category("Configuration")]
        [Description("")]
        public bool BillSyncInvoiceNumAsRefNum
        {
            get { return _billSyncInvoiceNumAsRefNum; }
            set
            {
                _billSyncInvoiceNumAsRefNum = value;
                NotifyPropertyChanged("BillSyncInvoiceNumAsRefNum");
            }
        }


        [DisplayName("Last Sync AR Time")]
        [Category("Configuration")]
        [Description("Time of the last successful sync for AR. If you need to try and resync AR activity set this to an earlier date.")]
        public DateTime? LastSyncArTime
        {
            get { return _lastSyncArTime; }
            set
            {
                _lastSyncArTime = value;
                NotifyPropertyChanged("LastSyncArTime");
            }
        }


        [DisplayName("Last Sync Bill Time")]
        [Category("Configuration")]
        [Description("Time of the last successful sync for Receiving/Bills. If you need to try and resync Receiving/Bill activity set this to an earlier date.")]
        public DateTime? LastSyncBillTime
        {
            get { return _lastSyncBillTime; }
            set
            {
                _lastSyncBillTime = value;
                NotifyPropertyChanged("LastSyncBillTime");
            }
        }


        [DisplayName("Last Sync Daily Summary Time")]
        [Category("Configuration")]
        [Description("Time of the last successful sync for Daily Summaries. If you need to try and resync Daily Summaries set this to an earlier date.")]
        public DateTime? LastSyncInvoiceTime
        {
            get { return _lastSyncInvoiceTime; }
            set
            {
                _lastSyncInvoiceTime = value;
                NotifyPropertyChanged("LastSyncInvoiceTime");
            }
        }


        [DisplayName("Last Sync Pull AR Payments Time")]
        [Category("Configuration")]
        [Description("Time of the last AR Payment pulled from QuickBooks. If you need to try and repull AR Payments from QuickBooks set this to an earlier date.")]
        public DateTime? LastPaymentTime
        {
            get { return _lastPaymentTime; }
            set
            {
                _lastPaymentTime = value;
                NotifyPropertyChanged("LastPaymentTime");
            }
        }

        /// <summary>
        /// Browsable(false) hides this from the grid, but it is still copied from the record and
        /// notifies on change like the other times.
        /// </summary>
        [DisplayName("Last Sync Pull Bill Payments Time")]
        [Category("Configuration")]
        [Description("")]
        [Browsable(false)]
        public DateTime? LastBillPaymentTime
        {
            get { return _lastBillPaymentTime; }
            set
            {
                _lastBillPaymentTime = value;
                NotifyPropertyChanged("LastBillPaymentTime");
            }
        }
    }
}
