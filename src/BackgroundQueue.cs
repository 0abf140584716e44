/*
 * Runs queued jobs one at a time on a single dedicated thread. Results, errors, progress messages
 * and an end-of-queue notice are posted back through the SynchronizationContext given at
 * construction. QueueWork wraps each job and its callbacks into a queue item, and the polling loop
 * dequeues each item and has it run its job. The queue itself is the cancellation token every job
 * receives, so Dispose's stopped flag both ends the loop and suppresses the completion of a job
 * still running.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Renlezo.Util
{
    /// <summary>
    /// Process runs on the worker thread, so the job runs there while OnCompleted and OnError are
    /// posted to the ui context.
    /// </summary>
    internal class TypedQueueItem<TResult> : QueueItem
    {
        private readonly BackgroundQueue queue;

        public Func<TextProgress, SimpleCancellationToken, TResult> Task { get; set; }

        public Action<TResult> OnCompleted { get; set; }

        public Action<Exception> OnError { get; set; }

        public TypedQueueItem(BackgroundQueue q)
        {
            this.queue = q;
        }

        public void Process(TextProgress progress, SimpleCancellationToken cancelToken, SynchronizationContext ui)
        {
            try
            {
                if (this.Task != null)
                {
                    var result = this.Task(progress, cancelToken);

                    // If the queue was stopped while the job ran, the result is dropped and
                    // neither callback is posted.
                    if (!cancelToken.IsCancellationRequested)
                    {
                        ui.Post(_ =>
                        {
                            if (this.OnCompleted != null)
                            {
                                this.OnCompleted(result);
                            }

                        }, null);
                    }
                }
                else
                {
                    // A missing job is reported through OnError rather than thrown, so the loop
                    // keeps running.
                    ui.Post(m =>
                    {
                        if (this.OnError != null)
                        {
                            this.OnError(new InvalidOperationException("No worker method provided"));
                        }
                    }, null);
                }
            }
            catch (Exception x)
            {
                // Catching here keeps one failing job from ending the worker thread; the exception
                // is lost if no OnError was given.
                ui.Post(m =>
                {
                    if (this.OnError != null)
                    {
                        this.OnError(x);
                    }
                }, null);
            }
        }
    }

    public class ProgressEventArgs : EventArgs
    {
        public string Message { get; set; }

        public ProgressEventArgs(string message)
        {
            this.Message = message;
        }
    }

    public class BackgroundQueue : IDisposable, SimpleCancellationToken
    {
        private Thread backgroundThread;
        /// <summary>
        /// Set only by Dispose, and read by the loop, by QueueWork&lt;T&gt; and by every job
        /// through IsCancellationRequested.
        /// </summary>
        private bool stopped = false;
        private SynchronizationContext ui;

        private TextProgress progress;

        private ConcurrentQueue<QueueItem> queue = new ConcurrentQueue<QueueItem>();
        internal bool IsStopped
        {
            get { return this.stopped; }
        }

        bool SimpleCancellationToken.IsCancellationRequested
        {
            get { return this.IsStopped; }
        }

        public event EventHandler<ProgressEventArgs> ProgressUpdate;

        public event EventHandler<EventArgs> QueueEmpty;

        public BackgroundQueue(string name, SynchronizationContext ui)
        {
            this.ui = ui;
            this.progress = new SimpleProgress(this);

            // The thread starts immediately, so work queued right after construction is picked up
            // on the next poll.
            this.backgroundThread = new Thread(() => this.QueueProcessingLoop());
            this.backgroundThread.Name = string.Format("Background Queue {0}", name);
            // A background thread, so that an undisposed queue doesn't keep the process alive.
            this.backgroundThread.IsBackground = true;
            this.backgroundThread.Start();
        }

        /// <summary>
        /// Only sets the flag: the loop exits after its current job and sleep, items still queued
        /// never run, and the thread is not joined.
        /// </summary>
        public void Dispose()
        {
            this.stopped = true;
        }

        public void QueueWork(Action<TextProgress, SimpleCancellationToken> work, Action onCompleted = null, Action<Exception> onError = null)
        {
            // Fits the result-less job to the generic item by returning a dummy true that
            // OnCompleted ignores.
            var task = new TypedQueueItem<bool>(this)
            {
                Task = (progress, cancelToken) =>
                {
                    work(progress, cancelToken);
                    return true;
                },
                OnCompleted = value =>
                {
                    if (onCompleted != null)
                    {
                        onCompleted();
                    }
                },
                OnError = onError
            };

            this.queue.Enqueue(task);
        }

        public void QueueWork<T>(Func<TextProgress, SimpleCancellationToken, T> work, Action<T> onCompleted = null, Action<Exception> onError = null)
        {
           
            if (this.stopped)
            {
                throw new InvalidOperationException("Can't add work to a stopped queue");
            }

            var task = new TypedQueueItem<T>(this)
            {
                Task = work,
                OnCompleted = onCompleted,
                OnError = onError
            };

            this.queue.Enqueue(task);
        }

        private void QueueProcessingLoop()
        {
            // Takes items from the queue
            // and processes them

            bool queueEmptyPending = false;
            // queueEmptyPending makes QueueEmpty fire once per run of jobs: each dequeued item
            // sets it and the first empty poll clears it and raises the event, so nothing fires
            // before the first job or on later empty polls.
            while (!this.stopped)
            {
                QueueItem item;
                if (this.queue.TryDequeue(out item))
                {
                    // Got some data
                    queueEmptyPending = true;
                    item.Process(this.progress, this, this.ui);
                }
                else
                {
                    if (queueEmptyPending)
                    {
                        // We didn't get any data.
                        // Call the end of queue handler
                        queueEmptyPending = false;
                        this.ui.Post(_ =>
                        {
                            if (this.QueueEmpty != null)
                            {
                                this.QueueEmpty(this, EventArgs.Empty);
                            }
                        }, null);
                    }


                }
                // The sleep follows every pass, including ones that ran a job, so consecutive jobs
                // are at least 100 ms apart and new work waits up to 100 ms.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Called on the worker thread through SimpleProgress; the message is captured and the
        /// event raised on the ui context.
        /// </summary>
        private void OnProgressUpdated(string message)
        {
            this.ui.Post(_ =>
            {
                if (this.ProgressUpdate != null)
                {
                    this.ProgressUpdate(this, new ProgressEventArgs(message));
                }
            }, null);
        }

        private class SimpleProgress : TextProgress, IProgress<string>
        {
            private BackgroundQueue bg;
            public SimpleProgress(BackgroundQueue bg)
            {
                this.bg = bg;
            }

            public void Report(string message)
            {
                this.bg.OnProgressUpdated(message);
            }
        }
    }
}
