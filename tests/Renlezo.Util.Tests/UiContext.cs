using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Renlezo.Util.Tests
{
    /// <summary>
    /// Stands in for the UI thread: posted callbacks wait here until the test thread runs them.
    /// </summary>
    internal class UiContext : SynchronizationContext
    {
        private readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();

        public int Pending
        {
            get { return this.posted.Count; }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            this.posted.Add(() => d(state));
        }

        /// <summary>
        /// Runs posted callbacks on the calling thread until one of them calls Stop.
        /// </summary>
        public void Run()
        {
            Action callback;
            while (!this.posted.IsAddingCompleted)
            {
                if (!this.posted.TryTake(out callback, TimeSpan.FromSeconds(10)))
                {
                    throw new TimeoutException("Nothing was posted to the UI context.");
                }

                callback();
            }
        }

        public void Stop()
        {
            this.posted.CompleteAdding();
        }
    }
}
