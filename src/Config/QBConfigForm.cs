/*
 * Edits the QuickBooks Desktop credential held by GlobalQB through a property grid bound to a
 * QBCredConfigProperties wrapper. The constructor registers the year list with QbYearService
 * before it builds and binds the wrapper. Save copies the wrapper's values onto the shared
 * credential and persists them through GlobalPM. The dialog closes with OK only when the save
 * result reports Ok. Get Access checks that a year is picked, resets the QuickBooks connection,
 * starts a session, reads the company file path from company info and then saves.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using EntityServices.Services;
using RT_QbDesktopLink.QBDesktopClasses;
using static QBDCls.HelpClass;

namespace RT_QbDesktopLink.Config
{
    public partial class QBConfigForm : XtraForm
    {
        /// <summary>
        /// The wrapper the grid edits. SaveConfig copies its values back onto the credential, one
        /// field at a time.
        /// </summary>
        private QBCredConfigProperties _qBCredConfigProperties;


        public QBConfigForm()
        {
            InitializeComponent();

            // Each item pairs a year name with a version string, so 2022 and 2023 both give "15.0"
            // and 2024 gives "16.0".
            var qbYears = new List<QbYearItem>
            {
                new QbYearItem("0", "2019", "13.0"),
                new QbYearItem("1", "2020", "13.0"),
                new QbYearItem("1", "2021", "13.0"),
                new QbYearItem("1", "2022", "15.0"),
                new QbYearItem("1", "2023", "15.0"),
                new QbYearItem("1", "2024", "16.0")
            };

            QbYearService.SetTypeList(qbYears);

            _qBCredConfigProperties = new QBCredConfigProperties(GlobalQB.Instance.QbCredential);
            this.propQbCredConfig.SelectedObject = _qBCredConfigProperties;
            // Rebuilds the grid rows from the newly selected object.
            this.propQbCredConfig.RetrieveFields();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the modal form, and Cancel tells the caller nothing was
            // saved.
            DialogResult = DialogResult.Cancel;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                var saveRes = this.SaveConfig();
                // saveRes is null when SaveConfig caught an exception, so the null-conditional
                // check sends that case to the error box as well.
                if(saveRes?.Ok == true)
                {
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    XtraMessageBox.Show("Error during save.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                

            }
            catch(Exception ex)
            {
                // Here the exception is only logged, so the form stays open and shows no message.
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        private IdeaBlade.Persistence.SaveResult SaveConfig()
        {
            // Stays null if any assignment or the save throws, and callers treat null as failure.
            IdeaBlade.Persistence.SaveResult saveResult = null;

            try
            {
                var cred = GlobalQB.Instance.QbCredential;
                // With no year selected, Year is stored as null rather than failing.
                cred.Year = _qBCredConfigProperties.QbYear?.Name;
                cred.Version = _qBCredConfigProperties.Version;
                cred.Path = _qBCredConfigProperties.QbPath;
                cred.SyncPayments = _qBCredConfigProperties.SyncPayments;
                cred.SyncFinanceCharges = _qBCredConfigProperties.SyncFinanceCharges;
                cred.BillSyncInvoiceNumAsRefNum = _qBCredConfigProperties.BillSyncInvoiceNumAsRefNum;
                cred.LastSyncArTime = _qBCredConfigProperties.LastSyncArTime;
                cred.LastSyncBillTime = _qBCredConfigProperties.LastSyncBillTime;
                cred.LastSyncInvoiceTime = _qBCredConfigProperties.LastSyncInvoiceTime;
                cred.LastPaymentTime = _qBCredConfigProperties.LastPaymentTime;
                cred.LastBillPaymentTime = _qBCredConfigProperties.LastBillPaymentTime;
                saveResult = GlobalPM.Instance.SaveChanges();
            }
            catch(Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
            return saveResult;
        }

        private void btnGetAccess_Click(object sender, EventArgs e)
        {
            try
            {
                if(CheckValidation())
                {
                    this.SetMessage("Params Entered", QBDMessageModeEnum.Done);

                    // retMessage and QBCompanyFile are static members of HelpClass, so they are
                    // reset to keep an earlier session's data from being reused.
                    retMessage.Clear();
                    QBDCls.QBDConnection.Close_QBConnection();
                    QBCompanyFile = "";

                    var qbPath = _qBCredConfigProperties.QbPath;
                    // The path is blanked before the session starts and put back when the session
                    // cannot start.
                    _qBCredConfigProperties.QbPath = string.Empty;

                    if(GlobalQB.Instance.StartQbSession("GetAccess"))
                    {
                        // If the result has no "Path" entry, the indexer throws, and the catch
                        // below closes the connection and shows the exception text.
                        retMessage = QBDCls.QBDConnection.GetCompanyInfo(_qBCredConfigProperties.Version);
                        LoggingService.Instance.LogWarning(string.Format("QB Get Access Message: {0}", retMessage), GlobalPM.Instance.ExCoreInfo.LoggingLevel);
                        _qBCredConfigProperties.QbPath = retMessage["Path"].ToString();
                        WriteErrorLogs("Function :ConfigureGetPath. Message:QuickBooks Company File Permission set Successfully");

                        var saveRes = this.SaveConfig();
                        // If this save fails, control falls through to the "Could Not Connect"
                        // message even though the session did start.
                        if (saveRes?.Ok == true)
                        {
                            QBDCls.QBDConnection.Close_QBConnection();
                            this.SetMessage("Done", QBDMessageModeEnum.Done);
                            return;
                        }

                    }
                    else
                    {
                        // Restores the earlier path so the grid keeps the value the user had.
                        _qBCredConfigProperties.QbPath = qbPath;
                    }
                    
                    // Reached both when the session fails to start and when the save after a
                    // successful session fails.
                    this.SetMessage("Could Not Connect To QuickBooks", QBDMessageModeEnum.Done);
                    QBDCls.QBDConnection.Close_QBConnection();
                }
                else
                {
                    QBDCls.QBDConnection.Close_QBConnection();
                    this.SetMessage("Validation Failed", QBDMessageModeEnum.Error);
                }

            }
            catch (Exception ex)
            {
                QBDCls.QBDConnection.Close_QBConnection();
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                this.SetMessage(ex.Message, QBDMessageModeEnum.Error);
            }
        }

        /// <summary>
        /// Only the year selection is checked. A null year sets the status text and returns false
        /// at once.
        /// </summary>
        private bool CheckValidation()
        {
            bool result = true;
            try
            {
                if(_qBCredConfigProperties.QbYear == null)
                {
                    result = false;
                    this.SetMessage("Please Select Year", QBDMessageModeEnum.Error);
                    return result;
                }
            }
            catch (Exception ex)
            {
                result = false;
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
            return result;
        }

        private void SetMessage(string message, QBDMessageModeEnum mode)
        {
            // The status text is written to the wrapper's Message property, so it reaches the user
            // through the bound object rather than through a dialog.
            _qBCredConfigProperties.Message = message;
        }

    }
}
