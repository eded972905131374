using System.Diagnostics;

namespace Selnevel.Dpp.Dsf
{
    /// <summary>
    /// Trace output of the library.
    /// </summary>
    public static class DSFTrace
    {
        /// <summary>
        /// Writes an application-level message to the Trace listeners.
        /// </summary>
        public static void App(string message)
        {
            Trace.WriteLine(message);
        }
    }
}
