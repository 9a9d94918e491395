namespace Mivivik.Logging
{
    public static class Log
    {
        /// <summary>
        /// Writes the formatted message to the trace listeners.
        /// </summary>
        public static void Trace(string format, params object[] args)
        {
            System.Diagnostics.Trace.WriteLine(string.Format(format, args));
        }
    }
}
