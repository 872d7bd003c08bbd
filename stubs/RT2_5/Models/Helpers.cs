// Stand-ins for the maker's small RT2_5 helpers the program calls: BoolCompare (RT2_5.Models.Utilities),
// the AR invoice XML of the AR views (RT2_5.Models.Unmapped.QbXml), DateUtility (RT2_5.Models.Adjustments)
// and PmUtilities (RT2_5.CoreUi).
using System;
using EntityServices.Models;
using EntityServices.Services;
using IdeaBlade.Persistence;

namespace RT2_5.Models.Utilities
{
    public static class BoolCompare
    {
        /// <summary>Field match for customer lookups: trimmed, case-insensitive, null counts as empty.</summary>
        public static bool IsEqual(string a, string b) => string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
    }
}

namespace RT2_5.Models.Unmapped.QbXml
{
    /// <summary>The invoice lines kept as XML in viewQuickBooksCustomerAr.ArInvoiceBlob:
    /// &lt;QbArInvoice&gt;&lt;ArInvoiceInfo&gt;&lt;QbArInvoiceInfo&gt;&lt;Id&gt;item&lt;/Id&gt;&lt;Amount&gt;12.50&lt;/Amount&gt;&lt;/QbArInvoiceInfo&gt;...</summary>
    public class QbArInvoice
    {
        public QbArInvoiceInfo[] ArInvoiceInfo { get; set; }
    }

    public class QbArInvoiceInfo
    {
        public string Id { get; set; }
        public decimal Amount { get; set; }
    }
}

namespace RT2_5.Models.Adjustments
{
    public static class DateUtility
    {
        /// <summary>Dates on or before this one stand for "no date".</summary>
        public static readonly DateTime MinCompareDate = new DateTime(1900, 1, 1);
    }
}

namespace RT2_5.CoreUi
{
    public static class PmUtilities
    {
        /// <summary>Marks the entity deleted in its manager (a later save removes it); false, logged, when that fails.</summary>
        public static bool DeleteEntity(Entity entity, string reason, LoggingService logger, ExCoreInfo exInfo)
        {
            try
            {
                entity.Delete();
                logger?.LogTrace(nameof(DeleteEntity), $"{entity.GetType().Name} marked deleted: {reason}", exInfo?.LoggingLevel);
                return true;
            }
            catch (Exception ex)
            {
                logger?.LogException(ex, exInfo);
                return false;
            }
        }
    }
}
