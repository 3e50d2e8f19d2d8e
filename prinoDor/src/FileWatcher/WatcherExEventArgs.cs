/*
 * Carries one extended watcher notification: the raising FileSystemWatcherEx, an untyped payload,
 * an ArgumentType telling how to read that payload, and the NotifyFilters that applied.
 */
using System;
using System.IO;

namespace FileWatcher
{
    public class WatcherExEventArgs
    {
        public FileSystemWatcherEx Watcher
        {
            set;
            get;
        }
        public Object Arguments
        {
            set;
            get;
        }
        public ArgumentType ArgType
        {
            set;
            get;
        }
        public NotifyFilters Filter
        {
            set;
            get;
        }
        /// <summary>
        /// All four values are stored as given; none is checked for null.
        /// </summary>
        public WatcherExEventArgs(FileSystemWatcherEx watcher, Object arguments, ArgumentType argType, NotifyFilters filter)
        {
            this.Watcher = watcher;
            this.Arguments = arguments;
            this.ArgType = argType;
            this.Filter = filter;
        }
        public WatcherExEventArgs(FileSystemWatcherEx watcher, Object arguments, ArgumentType argType)
        {
            this.Watcher = watcher;
            this.Arguments = arguments;
            this.ArgType = argType;
            // Without an explicit filter, Attributes is assumed.
            this.Filter = NotifyFilters.Attributes;
        }
    }
}
