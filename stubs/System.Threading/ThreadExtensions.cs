// Stand-in for the Xbox 360 Compact Framework's Thread.SetProcessorAffinity, which neither .NET nor MonoGame has.
namespace System.Threading
{
    /// <summary>
    /// Console-only members of Thread.
    /// </summary>
    public static class ThreadExtensions
    {
        /// <summary>
        /// Picks the console hardware threads a thread runs on: does nothing here (the OS schedules threads).
        /// </summary>
        public static void SetProcessorAffinity(this Thread thread, params int[] hardwareThreads)
        {
        }
    }
}
