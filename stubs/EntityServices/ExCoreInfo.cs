// Stand-in for the maker's EntityServices core-info object that GlobalPM hands to the logger,
// the licence check and the audit helpers: only the logging level is read.
namespace EntityServices.Models
{
    public class ExCoreInfo
    {
        public string LoggingLevel { get; set; }
    }
}
