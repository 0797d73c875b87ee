using System.Threading;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// The background computation of the convex hulls of blocks, shared by all workspaces:
    /// work started on it observes <see cref="Token"/>, which <see cref="Stop"/> cancels.
    /// </summary>
    internal sealed class ParallelConveHull
    {
        private CancellationTokenSource cancellation = new CancellationTokenSource();

        internal static ParallelConveHull Instance { get; } = new ParallelConveHull();

        /// <summary>
        /// Gets the token the hull computations running now observe.
        /// </summary>
        internal CancellationToken Token
        {
            get { lock (this) return cancellation.Token; }
        }

        /// <summary>
        /// Cancels the hull computations running now; later ones get a fresh token.
        /// </summary>
        internal void Stop()
        {
            lock (this)
            {
                cancellation.Cancel();
                cancellation.Dispose();
                cancellation = new CancellationTokenSource();
            }
        }

        /// <summary>
        /// Stops the computations when <paramref name="workspace"/> goes away, since they may be
        /// reading its blocks.
        /// </summary>
        internal void Dispose(Workspace workspace)
        {
            Stop();
        }
    }
}
