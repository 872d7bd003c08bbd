// Stand-in for the maker's EntityServices tier: the timing helper of its root namespace.
using System.Diagnostics;

namespace EntityServices
{
    public static class LogLineUtil
    {
        /// <summary>A log line with the step's elapsed time; restart starts the stopwatch again for the next step.</summary>
        public static string Timing(string name, ref Stopwatch stopwatch, bool restart)
        {
            var line = $"{name}: {stopwatch.Elapsed.TotalMilliseconds:0} ms";
            if (restart) stopwatch.Restart();
            return line;
        }
    }
}
