// Stand-in for Wintellect's AsyncEnumerator (Power Threading library), which no registry here
// serves. Written from its callers in this program (HosterDownloadJob, WebHostBase, DownloadTask)
// with only the members they call.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Wintellect.Threading.AsyncProgModel
{
    /// <summary>
    /// Drives an iterator of asynchronous steps: each Begin... call gets End() as its callback, and
    /// "yield return n" resumes the iterator once n of those operations have finished. Finished
    /// operations are handed back by DequeueAsyncResult in the order they finished. When the
    /// iterator ends, the callback given to BeginExecute runs.
    /// </summary>
    public class AsyncEnumerator
    {
        private readonly object sync = new object();
        private readonly Queue<IAsyncResult> finished = new Queue<IAsyncResult>();
        private IEnumerator<int> steps;
        private AsyncCallback onCompleted;
        private AsyncResult result;
        private bool waiting;

        /// <summary>
        /// Kept for the callers, which set it to null: the iterator then resumes on the thread
        /// where an operation finished, not on a UI thread.
        /// </summary>
        public SynchronizationContext SyncContext { get; set; }

        public IAsyncResult BeginExecute(IEnumerator<int> enumerator, AsyncCallback callback, object state)
        {
            steps = enumerator;
            onCompleted = callback;
            result = new AsyncResult(state);
            Resume();
            return result;
        }

        public AsyncCallback End()
        {
            return OnOperationFinished;
        }

        public IAsyncResult DequeueAsyncResult()
        {
            lock (sync)
            {
                return finished.Dequeue();
            }
        }

        private void OnOperationFinished(IAsyncResult operation)
        {
            bool resume = false;
            lock (sync)
            {
                finished.Enqueue(operation);
                if (waiting && finished.Count >= steps.Current)
                {
                    waiting = false;
                    resume = true;
                }
            }
            if (resume)
            {
                Resume();
            }
        }

        /// <summary>
        /// Runs the iterator until it waits for operations that have not all finished yet, or ends.
        /// </summary>
        private void Resume()
        {
            while (true)
            {
                bool more;
                try
                {
                    more = steps.MoveNext();
                }
                catch
                {
                    more = false;
                }
                if (!more)
                {
                    steps.Dispose();
                    if (onCompleted != null)
                    {
                        onCompleted(result);
                    }
                    return;
                }
                lock (sync)
                {
                    // An operation may finish before its yield return; then the iterator goes on
                    // at once.
                    if (finished.Count < steps.Current)
                    {
                        waiting = true;
                        return;
                    }
                }
            }
        }

        private sealed class AsyncResult : IAsyncResult
        {
            private readonly object state;

            public AsyncResult(object state)
            {
                this.state = state;
            }

            public object AsyncState { get { return state; } }

            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }

            public bool CompletedSynchronously { get { return false; } }

            public bool IsCompleted { get { return true; } }
        }
    }
}
