namespace RT_QbDesktopLink.QBDesktopClasses.BAL
{
    /// <summary>Data access for QuickBooks account records; it has no commands yet.</summary>
    public class BALQBAccount
    {
    }
}
