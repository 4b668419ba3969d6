using System;

namespace Solrotix
{
    /// <summary>
    /// Writes the library's trace lines, with their level, to the standard error stream.
    /// </summary>
    public static class Tracer
    {
        public static void WriteError(string message)
        {
            Write("ERROR", message);
        }

        public static void WriteWarn(string message)
        {
            Write("WARN", message);
        }

        public static void WriteInfo(string message)
        {
            Write("INFO", message);
        }

        public static void WriteVerbose(string message)
        {
            Write("VERBOSE", message);
        }

        private static void Write(string level, string message)
        {
            Console.Error.WriteLine("[{0}] {1}", level, message);
        }
    }
}
