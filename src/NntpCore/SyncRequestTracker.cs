using System;
using System.Collections.Generic;
using NntpApp.nntp;

namespace NntpCore
{
    internal class SyncRequestTracker
    {
        // Time span is 1 minute so that sync request will not be sent
        // more than once per minute
        private const int FirstIndexIntervalSeconds = 60;
        // Time span is 2 minutes so that sync request will not be sent
        // more than once per 2 minutes.
        private const int LastIndexIntervalSeconds = 120;
        // Singleton instance
        public static readonly SyncRequestTracker Instance = new SyncRequestTracker();

        // The memory cache that stores the sync request had been sent and 
        // the time when the request was sent.
        // key is the ServerIndexKey data structure that save the serverId and article index
        // value is the time when the sync request was sent
        private Dictionary<SyncRequestTracker.ServerIndexKey, DateTime> firstIndexRequests;

        private Dictionary<SyncRequestTracker.ServerIndexKey, DateTime> lastIndexRequests;

        // Singleton can be instantiated by itself only
        private SyncRequestTracker()
        {
            firstIndexRequests = new Dictionary<SyncRequestTracker.ServerIndexKey, DateTime>();
            lastIndexRequests = new Dictionary<SyncRequestTracker.ServerIndexKey, DateTime>();
        }

        /// <summary>
        /// Records an unanswered request (completed false) or forgets an answered one (completed
        /// true); an index of zero or below skips that side.
        /// </summary>
        public void UpdateSyncRequest(NewsServer server, long firstIndex, long lastIndex, bool completed)
        {
            // Both dictionaries are shared through the singleton, so every access runs under this
            // one lock.
            lock (this)
            {
                // Non-positive server ids are never tracked, so IsSyncRequestRecent also answers
                // false for them.
                if (server == null || server.ID <= 0L) { return; }

                // Handling first oldest message index
                if (firstIndex > 0)
                {
                    SyncRequestTracker.ServerIndexKey key = new SyncRequestTracker.ServerIndexKey(server.ID, firstIndex);
                    // Completion removes the key whether or not it was ever recorded; removing an
                    // absent key is a no-op.
                    if (completed)
                    {
                        if (firstIndexRequests.ContainsKey(key))
                        {
                            firstIndexRequests.Remove(key);
                        }
                    }
                    else
                    {
                        // An existing entry keeps its original time, so repeating an unanswered
                        // request does not extend its one-minute window.
                        if (!firstIndexRequests.ContainsKey(key))
                        {
                            // Once 10000 pending requests accumulate, the whole map is dropped
                            // rather than trimmed, so every unanswered request is forgotten at
                            // once and may be resent.
                            if (firstIndexRequests.Count >= 10000)
                            {
                                firstIndexRequests.Clear();
                            }

                            firstIndexRequests[key] = DateTime.Now;
                        }
                    }
                }

                // Handling the last message index
                if (lastIndex > 0)
                {
                    SyncRequestTracker.ServerIndexKey key = new SyncRequestTracker.ServerIndexKey(server.ID, lastIndex);
                    if (completed)
                    {
                        if (lastIndexRequests.ContainsKey(key))
                        {
                            lastIndexRequests.Remove(key);
                        }
                    }
                    else
                    {
                        if (!lastIndexRequests.ContainsKey(key))
                        {
                            if (lastIndexRequests.Count >= 10000)
                            {
                                lastIndexRequests.Clear();
                            }

                            lastIndexRequests[key] = DateTime.Now;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True if either side matches within its window; the oldest index is checked first and
        /// short-circuits.
        /// </summary>
        public bool IsSyncRequestRecent(NewsServer server, long firstIndex, long lastIndex)
        {
            lock (this)
            {
                if (server == null || server.ID <= 0) { return false; }

                // handling the first oldest article index
                if (firstIndex > 0)
                {
                    SyncRequestTracker.ServerIndexKey key = new SyncRequestTracker.ServerIndexKey(server.ID, firstIndex);
                    // An entry older than the window stays in the map and is only removed when the
                    // request completes or the map is cleared.
                    if (firstIndexRequests.ContainsKey(key))
                    {
                        TimeSpan elapsed = DateTime.Now - firstIndexRequests[key];
                        // Abs treats a timestamp in the future (clock moved back) as recent while
                        // it stays within the window.
                        if (Math.Abs(elapsed.TotalSeconds) <= FirstIndexIntervalSeconds)
                        {
                            return true;
                        }
                    }
                }
                // handling the last article index
                if (lastIndex > 0)
                {
                    SyncRequestTracker.ServerIndexKey key = new SyncRequestTracker.ServerIndexKey(server.ID, lastIndex);
                    if (lastIndexRequests.ContainsKey(key))
                    {
                        // Same check as the oldest index, but with the two-minute window.
                        if (Math.Abs((DateTime.Now - lastIndexRequests[key]).TotalSeconds) <= LastIndexIntervalSeconds)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        // data structure to store the serverId and article index 
        // as memory cache key.
        private class ServerIndexKey
        {
            private long serverId;  // server id
            private long articleIndex; // article index

            public ServerIndexKey(long serverId, long articleIndex)
            {
                this.serverId = serverId;
                this.articleIndex = articleIndex;
            }

            // override the object hash code method so that it can be used
            // as a key for a dictionary
            public override int GetHashCode()
            {
                // XOR of the two ids, truncated to int; equal keys always hash equal, and distinct
                // keys may collide (e.g. server 1 index 3 and server 3 index 1 both give 2), which
                // Equals resolves.
                return (int)(serverId ^ articleIndex);
            }

            // override object equals method so that it can be used
            // as a key for a dictionary
            public override bool Equals(object obj)
            {
                // Assumes the dictionary only compares against other ServerIndexKey instances.
                SyncRequestTracker.ServerIndexKey other = (SyncRequestTracker.ServerIndexKey)obj;

                return serverId == other.serverId && articleIndex == other.articleIndex;
            }
        }
    }
}
