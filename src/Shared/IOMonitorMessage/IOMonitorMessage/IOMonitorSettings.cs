namespace Agilent.TMFramework.InstrumentIO.Tracing
{
    /// <summary>
    /// The IO monitor's settings, handed to the message collection that keeps them.
    /// </summary>
    internal class IOMonitorSettings
    {
    }
}
