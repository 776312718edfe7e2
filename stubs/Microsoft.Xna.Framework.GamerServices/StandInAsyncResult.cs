// Stand-in support for XNA 4.0's Begin/End calls (Guide, profiles, avatars, network sessions): runs the work on a background thread.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The IAsyncResult of the stand-in services. The work runs on a background thread; once it is done the
    /// callback is called on that thread. End waits for the work and returns its result or rethrows its error.
    /// </summary>
    internal sealed class StandInAsyncResult : IAsyncResult
    {
        private readonly ManualResetEvent _done = new ManualResetEvent(false);
        private readonly AsyncCallback _callback;
        private readonly object _asyncState;
        private object _result;
        private Exception _error;
        private volatile bool _isCompleted;

        private StandInAsyncResult(AsyncCallback callback, object asyncState)
        {
            _callback = callback;
            _asyncState = asyncState;
        }

        public object AsyncState
        {
            get { return _asyncState; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return _done; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            get { return _isCompleted; }
        }

        /// <summary>
        /// Starts the work on a background thread and returns its IAsyncResult.
        /// </summary>
        public static IAsyncResult Start(Func<object> work, AsyncCallback callback, object asyncState)
        {
            StandInAsyncResult result = new StandInAsyncResult(callback, asyncState);
            Thread thread = new Thread(() => result.Run(work));
            thread.IsBackground = true;
            thread.Name = "Console services stand-in";
            thread.Start();
            return result;
        }

        /// <summary>
        /// Waits for the work started by Start and returns its result, or rethrows the exception it threw.
        /// </summary>
        public static T End<T>(IAsyncResult asyncResult)
        {
            StandInAsyncResult result = asyncResult as StandInAsyncResult;
            if (result == null)
            {
                throw new ArgumentException("The IAsyncResult was not returned by the matching Begin call.", "asyncResult");
            }
            result._done.WaitOne();
            if (result._error != null)
            {
                ExceptionDispatchInfo.Capture(result._error).Throw();
            }
            return (T)result._result;
        }

        private void Run(Func<object> work)
        {
            try
            {
                _result = work();
            }
            catch (Exception e)
            {
                _error = e;
            }
            _isCompleted = true;
            _done.Set();
            if (_callback != null)
            {
                _callback(this);
            }
        }
    }
}
