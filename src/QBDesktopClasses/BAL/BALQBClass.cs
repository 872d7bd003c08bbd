namespace RT_QbDesktopLink.QBDesktopClasses.BAL
{
    /// <summary>Data access for QuickBooks class records; it has no commands yet.</summary>
    public class BALQBClass
    {
    }
}
