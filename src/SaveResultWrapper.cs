/*
 * Pairs a persistence SaveResult with a lost-connection-during-save flag.
 */
using IdeaBlade.Persistence;

namespace RT_QbDesktopLink
{
    public class SaveResultWrapper
    {
        public SaveResult SaveResult { get; set; }
        public bool ConnectionLostDurringSave { get; set; }
    }
}
