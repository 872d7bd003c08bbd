namespace RT_QbDesktopLink.QBDesktopClasses.BAL
{
    /// <summary>Data access for QuickBooks config records; it has no commands yet.</summary>
    public class BALQBConfig
    {
    }
}
