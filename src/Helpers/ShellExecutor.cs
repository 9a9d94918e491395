/*
 * Starts a process for the given file name and returns without waiting for it to exit.
 */
using System.Diagnostics;

namespace Mivivik.Helpers
{
    public static class ShellExecutor
    {
        public static void Execute(string application)
        {
            var p = new Process
            {
                StartInfo = { FileName = application }
            };
            p.Start();
        }
    }
}
