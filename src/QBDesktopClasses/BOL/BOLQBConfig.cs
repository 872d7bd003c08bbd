namespace RT_QbDesktopLink.QBDesktopClasses.BOL
{
    /// <summary>Business object of the older configuration screen; it holds nothing yet.</summary>
    public class BOLQBConfig
    {
    }
}
