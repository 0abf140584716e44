/*
 * Runs two jobs on a BackgroundQueue, an update check and title-casing of the command-line words,
 * with the main thread acting as the UI thread through UiContext. The queue posts progress,
 * results and errors to that context, and Run executes them in order until the QueueEmpty handler
 * stops it. An UpdateServer answers the check from the versions file named as the first argument.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Stubs;

namespace Renlezo.Util.Example
{
    /// <summary>
    /// Runs the library's jobs the way its desktop program did: the main thread plays the UI
    /// thread that receives the queue's callbacks, checks for updates and title-cases words.
    /// </summary>
    internal class Program
    {
        private static int Main(string[] args)
        {
            // Without a versions path the program prints usage and exits with code 2, before any
            // server or queue is created.
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: dotnet run --project example -- <versions.json> [word ...]");
                return 2;
            }

            using (var server = new UpdateServer(args[0]))
            {
                var ui = new UiContext();
                var queue = new BackgroundQueue("Example", ui);
                queue.ProgressUpdate += (sender, e) => Console.WriteLine("Progress: " + e.Message);
                // Runs after the last job's outcome has been posted; Stop lets ui.Run return once
                // the callbacks already posted have run.
                queue.QueueEmpty += (sender, e) =>
                {
                    queue.Dispose();
                    ui.Stop();
                };

                queue.QueueWork((progress, cancelToken) =>
                {
                    progress.Report("Checking for updates at " + ProductVersionHelper.VersionJsonUrl);
                    var pairs = new Dictionary<string, string>
                    {
                        { "product", ProductVersionHelper.Name },
                        { "version", ProductVersionHelper.LongVersion }
                    };
                    // GetResult blocks this job until the check ends and rethrows its exception
                    // unwrapped, so the error handler below prints the underlying message rather
                    // than an AggregateException's.
                    return BackgroundVersionChecker.GetLatestVersionAsync(pairs).GetAwaiter().GetResult();
                }, latest =>
                {
                    Console.WriteLine("Running: " + ProductVersionHelper.NameWithLongVersion);
                    // An empty served list yields null.
                    if (latest == null)
                    {
                        Console.WriteLine("Latest: no version is listed");
                    }
                    else
                    {
                        Console.WriteLine("Latest: {0} {1}, released {2:u}, {3}", latest.Product, latest.VersionNumber, latest.ReleaseDateUtc, latest.Url);
                    }
                }, error => Console.WriteLine("Update check failed: " + error.Message));

                // With arguments "v.json ab cd" this prints "Progress: Ab" and "Progress: Cd",
                // then "Title-cased 2 word(s)", since the count leaves out the versions path.
                queue.QueueWork((progress, cancelToken) =>
                {
                    foreach (var word in args.Skip(1))
                    {
                        progress.Report(StringHelper.ToTitleCase(word));
                    }
                }, () => Console.WriteLine("Title-cased {0} word(s)", args.Length - 1));

                ui.Run();

                Console.WriteLine("Website: " + ProductVersionHelper.Website);
                Console.WriteLine("Email: " + ProductVersionHelper.Email);
                // Each served request's path and query, such as the versions query built from the
                // product and version pairs above.
                foreach (var request in server.Requests)
                {
                    Console.WriteLine("Served: " + request);
                }
            }

            return 0;
        }

        /// <summary>
        /// The UI thread's part: runs posted callbacks one after the other on the thread that calls Run.
        /// </summary>
        private class UiContext : SynchronizationContext
        {
            private readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                this.posted.Add(() => d(state));
            }

            public void Run()
            {
                // Blocks while nothing is posted and ends only after Stop, once every posted
                // callback has been taken.
                foreach (var callback in this.posted.GetConsumingEnumerable())
                {
                    callback();
                }
            }

            public void Stop()
            {
                this.posted.CompleteAdding();
            }
        }
    }
}
