/*
 * Shares one static QbFilterType list across the process, swapped in by SetTypeList and read back
 * by GetTypeList.
 */
using System.Collections.Generic;

namespace RT_QbDesktopLink.Config
{
    public static class MapTaxCodeService
    {
        private static List<QbFilterType> _typeList;

        public static void SetTypeList(List<QbFilterType> typeList)
        {
            // The caller's list reference is kept as it is, so later changes to that list show
            // through GetTypeList.
            _typeList = typeList;
        }

        public static List<QbFilterType> GetTypeList()
        {
            if (_typeList == null)
            {
                _typeList = new List<QbFilterType>();
            }
            return _typeList;
        }

    }
}
