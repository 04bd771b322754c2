/*
 * Shares one pass over a source sequence among several threads. The thread that claims
 * ListeningThread pulls the items. After each item it signals the AutoResetEvent of every waiting
 * thread, and those threads yield the shared lastItem. When the listener's enumeration ends or is
 * disposed, it clears lastItem and the listener slot and then signals every waiter once more,
 * which lets them leave their loops. A later enumerator can then claim the listener role again.
 */
using  System.Collections.Generic;
using  System.Threading;

namespace Ignition
{
    public class MessageDispatcher<T>
    {
        public MessageDispatcher(IEnumerable<T> source)
        {
            this.source = source;
        }

        public Thread ListeningThread { get; private set; }

        public IEnumerable<T> GetListener()
        {
            // The first thread to enumerate becomes the listener and drives the source; every
            // later caller waits on a handle and only sees the item the listener last moved to.
            // The check and the claim share a lock so two first callers can't both become listeners.
            bool listener;
            lock (asyncHandles)
                if (listener = ListeningThread == null || Thread.CurrentThread == ListeningThread)
                    ListeningThread = Thread.CurrentThread;

            if (listener)
            {
                try
                {
                    foreach (T item in source)
                    {
                        lastItem = item;

                        lock (asyncHandles)
                        {
                            foreach (AutoResetEvent asyncHandle in asyncHandles)
                                asyncHandle.Set();
                        }

                        yield return item;
                    }
                }
                finally
                {
                    // ListeningThread is cleared before the final signal. Each waiter woken by
                    // that signal then sees null and stops without yielding.
                    lastItem = default(T);
                    ListeningThread = null;

                    lock (asyncHandles)
                    {
                        foreach (AutoResetEvent asyncHandle in asyncHandles)
                            asyncHandle.Set();
                    }
                }
            }
            else
            {
                // Each waiter owns its handle. The finally below removes it from the set under the
                // lock before the using block disposes it, so the listener only signals handles
                // that are still live.
                using (var thisHandle = new AutoResetEvent(false))
                {
                    try
                    {
                        lock (asyncHandles)
                            asyncHandles.Add(thisHandle);

                        // If no listener exists when this check runs, the loop body never executes
                        // and the waiter yields nothing.
                        while (ListeningThread != null)
                        {
                            thisHandle.WaitOne();

                            // Rechecked after waking because a wake-up may come from the
                            // listener's finally block. That signal means the source ended, not
                            // that a new item is ready.
                            if (ListeningThread != null)
                                yield return lastItem;
                        }
                    }
                    finally
                    {
                        lock (asyncHandles)
                            asyncHandles.Remove(thisHandle);
                    }
                }
            }
        }

        private readonly IEnumerable<T> source;
        private T lastItem;
        /// <summary>
        /// Guarded by locking the set itself. The same lock also makes checking and claiming
        /// ListeningThread atomic.
        /// </summary>
        private readonly HashSet<AutoResetEvent> asyncHandles = new HashSet<AutoResetEvent>();
    }

}
