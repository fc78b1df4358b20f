// Replacement of the outside library SpaceClaimPlugInBase: only the members the add-in calls.
namespace SpaceClaimPlugInBase
{
    using System;
    using System.Threading;

    /// <summary>
    /// Busy is true while any gatekeeper lives. Gatekeepers are counted, since a command and a
    /// background export may each hold one at the same time.
    /// </summary>
    public sealed class AddInGateKeeper : IDisposable
    {
        private static int count;

        private int disposed;

        public AddInGateKeeper()
        {
            Interlocked.Increment(ref count);
        }

        public static bool Busy
        {
            get { return Volatile.Read(ref count) > 0; }
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref this.disposed, 1) == 0)
            {
                Interlocked.Decrement(ref count);
            }
        }
    }
}
