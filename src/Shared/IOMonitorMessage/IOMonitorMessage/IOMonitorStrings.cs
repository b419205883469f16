/*
 * Holds the user-facing texts as constants: a window title, a print failure notice, two
 * separators, and the labels for the process and thread IDs.
 */
namespace Agilent.TMFramework.InstrumentIO.Tracing
{
    /// <summary>
    /// Texts that the IO monitor shows to the user.
    /// </summary>
    internal static class IOMonitorStrings
    {
        internal const string IOMonitorTitle = "IO Monitor";
        internal const string PrintFailedMessage = "Printing failed. Check that a default printer is installed and available.";
        internal const string VisaSiclSeparatorDash = " - ";
        internal const string VisaSiclSeparatorSemiColon = "; ";
        internal const string VisaSiclApiTitleProcID = "Process ID:";
        internal const string VisaSiclApiTitleThreadID = "Thread ID:";
    }
}
