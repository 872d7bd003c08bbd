namespace RT_QbDesktopLink.QBDesktopClasses
{
    /// <summary>
    /// How a configuration form shows its status message: Done in green, Error in red, Normal in
    /// the labels' own colour.
    /// </summary>
    public enum QBDMessageModeEnum
    {
        Normal,
        Done,
        Error
    }
}
