/*
 * Checks BackgroundQueue against a test UiContext. Jobs run in order on a thread named after the
 * queue. Their progress, results and errors, and the final QueueEmpty event, are posted to the UI
 * context, which the test thread drains with Run. The last test shows that Dispose cancels the
 * running job, drops its result and refuses new work.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace Renlezo.Util.Tests
{
    public class BackgroundQueueTests
    {
        [Fact]
        public void RunsJobsInOrderOnItsThreadAndPostsOutcomesToTheUi()
        {
            var ui = new UiContext();
            var uiThread = Thread.CurrentThread;
            var log = new List<string>();
            using (var queue = new BackgroundQueue("Test", ui))
            {
                queue.ProgressUpdate += (sender, e) => log.Add("progress " + e.Message);
                queue.QueueEmpty += (sender, e) =>
                {
                    log.Add("empty");
                    ui.Stop();
                };
                queue.QueueWork((progress, cancelToken) =>
                {
                    progress.Report(Thread.CurrentThread.Name);
                    return 42;
                }, result =>
                {
                    Assert.Same(uiThread, Thread.CurrentThread);
                    log.Add("result " + result);
                });
                queue.QueueWork((progress, cancelToken) => progress.Report("second"), () => log.Add("completed"));

                ui.Run();
            }

            // Each job's progress arrives before its outcome, the second job's output follows the
            // first job's outcome, and QueueEmpty comes last. The worker thread's name is
            // "Background Queue " followed by the queue's name.
            Assert.Equal(new[] { "progress Background Queue Test", "result 42", "progress second", "completed", "empty" }, log);
        }

        [Fact]
        public void ErrorsReachOnError()
        {
            var ui = new UiContext();
            var failure = new InvalidOperationException("job failed");
            var errors = new List<Exception>();
            using (var queue = new BackgroundQueue("Errors", ui))
            {
                queue.QueueEmpty += (sender, e) => ui.Stop();
                queue.QueueWork<int>((progress, cancelToken) => { throw failure; }, result => Assert.Fail("no result expected"), errors.Add);
                // A null worker does not throw at QueueWork; it reaches onError as an
                // InvalidOperationException, in queue order after the first job's failure.
                queue.QueueWork<int>(null, result => Assert.Fail("no result expected"), errors.Add);

                ui.Run();
            }

            Assert.Equal(2, errors.Count);
            Assert.Same(failure, errors[0]);
            Assert.IsType<InvalidOperationException>(errors[1]);
            Assert.Equal("No worker method provided", errors[1].Message);
        }

        [Fact]
        public void DisposeCancelsTheRunningJobDropsItsResultAndRefusesWork()
        {
            var ui = new UiContext();
            var started = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            Thread worker = null;
            var cancelled = false;
            var queue = new BackgroundQueue("Stop", ui);
            queue.QueueWork((progress, cancelToken) =>
            {
                worker = Thread.CurrentThread;
                started.Set();
                release.Wait();
                cancelled = cancelToken.IsCancellationRequested;
                return 1;
            }, result => Assert.Fail("no result expected after Dispose"));
            // Waiting for the job to start makes sure Dispose meets a running job rather than one
            // still queued.
            Assert.True(started.Wait(TimeSpan.FromSeconds(10)));

            queue.Dispose();
            Assert.Throws<InvalidOperationException>(() => queue.QueueWork((progress, cancelToken) => 2));
            // The job is released only after Dispose, so the token it reads shows the
            // cancellation.
            release.Set();

            Assert.True(worker.Join(TimeSpan.FromSeconds(10)));
            Assert.True(cancelled);
            // Nothing is left posted, so the job's result of 1 was never sent to the UI context.
            Assert.Equal(0, ui.Pending);
        }
    }
}
