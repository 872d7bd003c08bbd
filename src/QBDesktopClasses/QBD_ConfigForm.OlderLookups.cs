/*
 * Each lookup's change handler turns the selected value into a string key and finds the first
 * matching entry in _qbint's view-model list. It then finds the matching row among _qbint's model
 * data rows and stores both results in the fields below. If no value is selected, the handler
 * returns and the fields keep their earlier values. The customer handler works differently: it
 * builds its stored record from the model row through CreateViewModel instead of keeping the row
 * itself.
 */
using System;
using System.Linq;
using EntityServices.ViewModels;
using RT2_5.Models;

namespace RT_QbDesktopLink.QBDesktopClasses
{
    public partial class QBD_ConfigForm : DevExpress.XtraEditors.XtraForm
    {
        // The integration object's lists and the records last picked in the lookups below.
        private QbIntegration _qbint;
        private QB_AccountMasterViewModel accMasterVM;
        private QB_AccountMaster accountmaster;
        private QB_CustomerMaster CustomerMasterVM;
        private QB_VendorMasterViewModel vendorMasterVM;
        private QB_VendorMaster vendormaster;
        private QB_ClassMasterViewModel classMasterVM;
        private QB_ClassMaster classmaster;
        private QB_ItemMasterViewModel itemMasterVM;
        private QB_ItemMaster itemmaster;
        private QB_TaxCodeViewModel taxCodeVM;
        private QB_TaxCode taxcodemaster;

        private void sboChartofAcc_EditValueChanged(object sender, EventArgs e)
        {
            // Clearing the lookup leaves the records picked earlier in place.
            if (sboChartofAcc.SelectedValue == null)
                return;
            else
            {
                string id = sboChartofAcc.SelectedValue.ToString();

                // FirstOrDefault yields null when no account view model has this QuickBookDId.
                accMasterVM = _qbint.ViewModelBs.QB_AccountMasterViewModelBs.Entitys.ToList().Where(x => x.QuickBookDId == id).FirstOrDefault(); 

                // ForEach assigns each match in turn, so the field ends with the last matching
                // row. For example, if two rows carry id "A", the second one is kept. If no row
                // matches, the field keeps its previous value.
                _qbint.ModelBs.QB_AccountMasterBs.DataContainer.DataRows.ToList().Where(x => x.QuickBookDId == id).ToList().ForEach(t => accountmaster = t);
            }
        }

        private void sboCustomer_EditValueChanged(object sender, EventArgs e)
        {
            if (sboCustomer.SelectedValue == null)
                return;
            else
            {
                string Id = sboCustomer.SelectedValue.ToString();
                // Customer view models are matched on CustomerDId, and the result feeds the
                // model-row filter on the next line.
                QB_CustomerMasterViewModel customerVM = _qbint.ViewModelBs.QB_CustomerMasterViewModelBs.Entitys.ToList().Where(x => x.CustomerDId == Id).FirstOrDefault();
                // Each matching model row is turned into a view model, cast to QB_CustomerMaster
                // and stored, so the last match is the one that remains.
                _qbint.ModelBs.QB_CustomerMasterBs.DataContainer.DataRows.ToList().Where(f => f.CustomerDId.Equals(customerVM.CustomerDId)).ToList().ForEach(f => CustomerMasterVM = (QB_CustomerMaster)f.CreateViewModel(_qbint.ViewModelBs));
            }
        }

        private void sboVendor_EditValueChanged(object sender, EventArgs e)
        {
            if (sboVendor.SelectedValue == null)
                return;
            else {
                string id = sboVendor.SelectedValue.ToString();
                // Vendor entries are matched on their CustomerDId field, in both the view-model
                // list and the model rows.
                vendorMasterVM = _qbint.ViewModelBs.QB_VendorMasterViewModelBs.Entitys.ToList().Where(x => x.CustomerDId == id).FirstOrDefault();
          
                _qbint.ModelBs.QB_VendorMasterBs.DataContainer.DataRows.ToList().Where(x => x.CustomerDId == id).ToList().ForEach(t => vendormaster = t);
            }
        }

        private void sboClass_EditValueChanged(object sender, EventArgs e)
        {
            if (sboClass.SelectedValue == null)
                return;
            else {
                string id = sboClass.SelectedValue.ToString();
                // Class entries are keyed on QuickBookId, not the QuickBookDId used for accounts.
                classMasterVM = _qbint.ViewModelBs.QB_ClassMasterViewModelBs.Entitys.ToList().Where(x => x.QuickBookId == id).FirstOrDefault();

                _qbint.ModelBs.QB_ClassMasterBs.DataContainer.DataRows.ToList().Where(x=>x.QuickBookId == id).ToList().ForEach(t => classmaster = t);
            }
        }

        private void sboIcsItem_EditValueChanged(object sender, EventArgs e)
        {
            if (sboIcsItem.SelectedValue == null)
                return;
            else
            {

                string id = sboIcsItem.SelectedValue.ToString();
                // Item entries are matched on CustomerDId, the same key the vendor lookup uses.
                itemMasterVM = _qbint.ViewModelBs.QB_ItemMasterViewModelBs.Entitys.ToList().Where(x => x.CustomerDId == id).FirstOrDefault();

                _qbint.ModelBs.QB_ItemMasterBs.DataContainer.DataRows.ToList().Where(x => x.CustomerDId == id).ToList().ForEach(t => itemmaster = t);
            }
        }

        private void sboTaxCode_EditValueChanged(object sender, EventArgs e)
        {
            if (sboTaxCode.SelectedValue == null)
                return;
            else {
                string id = sboTaxCode.SelectedValue.ToString();
                // Tax codes are keyed on QuickBookId, following the same first-view-model,
                // last-row pattern as classes.
                taxCodeVM = _qbint.ViewModelBs.QB_TaxCodeViewModelBs.Entitys.ToList().Where(x => x.QuickBookId == id).FirstOrDefault();

                _qbint.ModelBs.QB_TaxCodeBs.DataContainer.DataRows.ToList().Where(x => x.QuickBookId == id).ToList().ForEach(t => taxcodemaster = t);
            }
        }
    }
}
