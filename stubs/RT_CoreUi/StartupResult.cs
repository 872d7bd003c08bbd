// Stand-in for the maker's licence service client models (the startup result of RT_CoreUi's licence check):
// what the licence check answers and what MainForm's InitializePersistanceManager returns.
namespace RT2_5.Models.Unmapped
{
    /// <summary>The outcome of a startup step: whether to go on, a message to show, and what the licence gave.</summary>
    public class StartupResult
    {
        public string Log { get; set; }
        public bool Continue { get; set; }
        public bool ShowMessage { get; set; }
        public string MessageToShow { get; set; }
        /// <summary>A new licence key to store; blank leaves the stored key alone.</summary>
        public string Key { get; set; }
        public LicenseInfo License { get; set; }
        public CompanyResponse CompanyResponse { get; set; }
    }

    /// <summary>A validated licence: how to reach the store database, and which company and inventory group.</summary>
    public class LicenseInfo
    {
        public bool IsLAN { get; set; }
        public string ConnectionString { get; set; }
        public string RemoteBaseUrl { get; set; }
        public long CompanyId { get; set; }
        /// <summary>0 means the first company.</summary>
        public long CompanyCode { get; set; }
        /// <summary>0 means the group named InventoryGroupName.</summary>
        public long InvGroupId { get; set; }
        public string InventoryGroupName { get; set; }
    }

    /// <summary>The licence service's answer about the company (nothing of it is read).</summary>
    public class CompanyResponse
    {
    }
}
