// Stand-in for the absent DRARAVAN engine's TaskScheduler: runs work items on the thread pool.
using System;
using System.Threading;

namespace DRARAVAN.Threading
{
    /// <summary>
    /// Queues work to run off the game thread.
    /// </summary>
    public static class TaskScheduler
    {
        /// <summary>Runs callback(state) on a thread-pool thread.</summary>
        public static void QueueUserWorkItem(WaitCallback callback, object state)
        {
            ThreadPool.QueueUserWorkItem(callback, state);
        }

        /// <summary>Runs work on a thread-pool thread.</summary>
        public static void QueueUserWorkItem(Action work)
        {
            ThreadPool.QueueUserWorkItem(delegate(object state) { work(); });
        }
    }
}
