/*
 * The module views' record of their background load threads. Each view stamps its current load
 * with a new GUID thread name, so a worker whose name is no longer current stops by itself;
 * ClearItems therefore only forgets the threads and never joins them (the UI thread that calls it
 * may be what a blocked worker is waiting for in Invoke).
 */
using System.Collections.Generic;
using System.Threading;

namespace prinoDor.prinoDorBLL
{
    /// <summary>States a view records for its load thread; they are only ever assigned.</summary>
    public enum SearchThreadState
    {
        SEARCH_THREAD_UNKNOWN,
        New,
        SEARCH_THREAD_READDATA,
        IN_PROGRESS,
        Containing,
        Open,
        READY,
        Running,
        _Executing
    }

    /// <summary>One load thread of a view: the folder it reads, its name, the thread and a state.</summary>
    public class SearchThread
    {
        public string searchdir;
        public string name;
        public Thread thrd;
        public SearchThreadState state;
    }

    public class ThreadList
    {
        private List<SearchThread> items = new List<SearchThread>();

        public void AddItem(SearchThread item)
        {
            lock (items)
            {
                items.Add(item);
            }
        }

        public void ClearItems()
        {
            lock (items)
            {
                items.Clear();
            }
        }

        /// <summary>True while a recorded thread is still running.</summary>
        public bool isInProgress()
        {
            lock (items)
            {
                foreach (SearchThread item in items)
                {
                    if (item.thrd != null && item.thrd.IsAlive)
                        return true;
                }
            }
            return false;
        }
    }
}
