/*
 * Holds one history record's ID, Type, Operation and SyncDate, which BALHistory passes as stored
 * procedure parameters.
 */
using System;

namespace RT_QbDesktopLink.QBDesktopClasses
{
    public class BOLHistory
    {
        public string Mode { get; set; }
        public int? ID { get; set; }
        public string Type { get; set; }
        public string Operation { get; set; }
        public string SyncDate { get; set; }
    }
}
