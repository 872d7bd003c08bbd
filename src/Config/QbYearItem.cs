using System.Collections.Generic;

namespace RT_QbDesktopLink.Config
{
    /// <summary>
    /// A QuickBooks year of the configuration grid: Name is the year stored in QBD_Config.Year,
    /// Version the qbXML version that year speaks.
    /// </summary>
    public class QbYearItem : QbFilterType
    {
        public QbYearItem(string id, string name, string version)
        {
            this.Id = id;
            this.Name = name;
            this.Version = version;
        }

        public string Version { get; set; }
    }

    /// <summary>
    /// Process-wide year list; the list passed to SetTypeList is stored as is.
    /// </summary>
    public static class QbYearService
    {
        private static List<QbYearItem> _typeList;

        public static void SetTypeList(List<QbYearItem> typeList)
        {
            _typeList = typeList;
        }

        public static List<QbYearItem> GetTypeList()
        {
            if (_typeList == null)
            {
                _typeList = new List<QbYearItem>();
            }
            return _typeList;
        }
    }

    /// <summary>The year drop-down of the configuration grid (QbYearService's list).</summary>
    public class QbYearConverter : QbFilterTypeConverter
    {
        protected override IEnumerable<QbFilterType> GetChoices() => QbYearService.GetTypeList();
    }
}
