namespace RT_QbDesktopLink.QBDesktopClasses.BOL
{
    /// <summary>One sync event as BALSyncHistory passes it to "SP_SyncHistory".</summary>
    public class BOLSyncHistory
    {
        public string PkId { get; set; }
        public string TxnID { get; set; }
        public string SyncToken { get; set; }
        public string Type { get; set; }
    }
}
