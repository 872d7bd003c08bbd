/*
 * Keeps account entries that add an account type and subtype to the QbFilterType fields.
 * MapAccountService holds one static list of them for the whole process: SetTypeList replaces it
 * and GetTypeList reads it.
 */
using System.Collections.Generic;

namespace RT_QbDesktopLink.Config
{
    public class MapAccountItem : QbFilterType
    {
        public MapAccountItem() : base()
        {
            // Every string starts empty rather than null, so the inherited Id and Name and both
            // new fields can be compared or shown without null checks.
            this.Id = string.Empty;
            this.Name = string.Empty;
            this.AccountType = string.Empty;
            this.AccountSubType = string.Empty;
        }
        public string AccountType { get; set; }
        public string AccountSubType { get; set; }
    }
    public static class MapAccountService
    {
        private static List<MapAccountItem> _typeList;

        public static void SetTypeList(List<MapAccountItem> typeList)
        {
            _typeList = typeList;
        }

        public static List<MapAccountItem> GetTypeList()
        {
            // If no list has been set, or SetTypeList was given null, an empty list is created,
            // stored and returned.
            if (_typeList == null)
            {
                _typeList = new List<MapAccountItem>();
            }
            return _typeList;
        }

    }
}
