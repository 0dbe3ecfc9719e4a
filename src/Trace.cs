using System;

namespace Calvirel.BrabeLor.Utils
{
    /// <summary>
    /// Writes errors to the program's trace listeners.
    /// </summary>
    public static class Trace
    {
        public static void Error(string message)
        {
            System.Diagnostics.Trace.TraceError(message);
        }

        public static void Error(string message, Exception exception)
        {
            System.Diagnostics.Trace.TraceError("{0} {1}", message, exception);
        }
    }
}
