namespace RT_QbDesktopLink.QBDesktopClasses.BAL
{
    /// <summary>Data access for QuickBooks customer records; it has no commands yet.</summary>
    public class BALQBCustomer
    {
    }
}
