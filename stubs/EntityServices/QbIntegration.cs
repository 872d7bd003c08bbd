// Stand-in for the maker's EntityServices integration container: the QuickBooks lists as model rows
// and as view models, as the older configuration screen (QBD_ConfigForm.OlderLookups.cs) reads them.
using System.Collections.Generic;
using RT2_5.Models;

namespace EntityServices.ViewModels
{
    public class QbIntegration
    {
        public QbModelBs ModelBs { get; } = new QbModelBs();

        public QbViewModelBs ViewModelBs { get; } = new QbViewModelBs();
    }

    public class QbModelBs
    {
        public ModelBs<QB_AccountMaster> QB_AccountMasterBs { get; } = new ModelBs<QB_AccountMaster>();
        public ModelBs<QB_CustomerMaster> QB_CustomerMasterBs { get; } = new ModelBs<QB_CustomerMaster>();
        public ModelBs<QB_VendorMaster> QB_VendorMasterBs { get; } = new ModelBs<QB_VendorMaster>();
        public ModelBs<QB_ClassMaster> QB_ClassMasterBs { get; } = new ModelBs<QB_ClassMaster>();
        public ModelBs<QB_ItemMaster> QB_ItemMasterBs { get; } = new ModelBs<QB_ItemMaster>();
        public ModelBs<QB_TaxCode> QB_TaxCodeBs { get; } = new ModelBs<QB_TaxCode>();
    }

    public class QbViewModelBs
    {
        public ViewModelBs<QB_AccountMasterViewModel> QB_AccountMasterViewModelBs { get; } = new ViewModelBs<QB_AccountMasterViewModel>();
        public ViewModelBs<QB_CustomerMasterViewModel> QB_CustomerMasterViewModelBs { get; } = new ViewModelBs<QB_CustomerMasterViewModel>();
        public ViewModelBs<QB_VendorMasterViewModel> QB_VendorMasterViewModelBs { get; } = new ViewModelBs<QB_VendorMasterViewModel>();
        public ViewModelBs<QB_ClassMasterViewModel> QB_ClassMasterViewModelBs { get; } = new ViewModelBs<QB_ClassMasterViewModel>();
        public ViewModelBs<QB_ItemMasterViewModel> QB_ItemMasterViewModelBs { get; } = new ViewModelBs<QB_ItemMasterViewModel>();
        public ViewModelBs<QB_TaxCodeViewModel> QB_TaxCodeViewModelBs { get; } = new ViewModelBs<QB_TaxCodeViewModel>();
    }

    public class ModelBs<T>
    {
        public ModelDataContainer<T> DataContainer { get; } = new ModelDataContainer<T>();
    }

    public class ModelDataContainer<T>
    {
        public List<T> DataRows { get; } = new List<T>();
    }

    public class ViewModelBs<T>
    {
        public List<T> Entitys { get; } = new List<T>();
    }

    public static class QbIntegrationExtensions
    {
        /// <summary>The list's view model of the row, made and added when the list has none yet.</summary>
        public static object CreateViewModel(this QB_CustomerMaster row, QbViewModelBs viewModels)
        {
            var vm = viewModels.QB_CustomerMasterViewModelBs.Entitys.Find(v => v.CustomerEntity == row);
            if (vm == null) viewModels.QB_CustomerMasterViewModelBs.Entitys.Add(vm = new QB_CustomerMasterViewModel(row));
            return vm;
        }
    }
}
