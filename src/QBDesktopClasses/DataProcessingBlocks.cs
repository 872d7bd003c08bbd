/*
 * Result objects for check steps: a match flag plus log and error text, non-null by default. The
 * customer variant adds terms and a check id.
 */
using System;

namespace RT_QbDesktopLink.QBDesktopClasses
{
    public class QbCheckResult
    {
        public bool IsMatch { get; set; } = false;
        public string LogString { get; set; } = String.Empty;
        public string ErrorMsg { get; set; } = String.Empty;
    }

    public class QbCustomerResult : QbCheckResult
    {
        public string QbTerms { get; set; } = String.Empty;
        public string CheckId { get; set; } = String.Empty;
    }

}
