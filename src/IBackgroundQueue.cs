using System.Collections.Concurrent;
using System.Threading;

namespace Renlezo.Util
{
    /// <summary>
    /// One unit of work; Process must report its own failures because the loop does not catch them.
    /// </summary>
    internal interface QueueItem
    {
        void Process(TextProgress progress, SimpleCancellationToken cancelToken, SynchronizationContext ui);
    }

    /// <summary>
    /// Polled by jobs; it turns true once the owning queue is disposed.
    /// </summary>
    public interface SimpleCancellationToken
    {
        bool IsCancellationRequested { get; }
    }

    /// <summary>
    /// Handed to every job to report progress; each message reaches the UI as a ProgressUpdate event.
    /// </summary>
    public interface TextProgress
    {
        void Report(string message);
    }
}
