namespace RT_QbDesktopLink.Enums
{
    /// <summary>
    /// Where a pumped message goes: bgwQbSync reports it as progress of the main window's sync
    /// worker, None drops it.
    /// </summary>
    public enum MessagePumpSwitchEnum
    {
        None,
        bgwQbSync
    }

    public delegate void MainMessagePumpEvent(MessagePumpSwitchEnum switchEnum, string message);
}
