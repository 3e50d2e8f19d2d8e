/*
 * Keeps a back-and-forward history of folder paths: a list capped at ten entries and a cursor into
 * it, -1 while empty. Goto is the only way entries are added; Back, Forward and History only move
 * the cursor, while Back_Folder and Forward_Folder first drop entries whose folders no longer
 * exist on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace prinoDor.prinoDorBLL
{
    public class HistoryManager
    {
        private List<string> history;
        private int position = -1;
        private int maxEntries = 10;
        public HistoryManager()
        {
           history = new List<string>();
           position = -1;
        }
        public bool CanGoBack { get { return position > 0; } }
        public bool CanGoForward { get { return position < history.Count - 1; } }
        public bool HistoryExists { get { return history.Count > 1; } }

        public string Current
        {
            // Reading Current while the history is empty indexes -1 and throws
            // ArgumentOutOfRangeException.
            get { return history[position]; }
            set { Goto(value); }
        }

        public string Back()
        {
            if (position < 1) return null;
            return history[--position];
        }

        public string Forward()
        {
            if (position >= history.Count - 1) return null;
            return history[++position];
        }

        private void ClearHashItem()
        {
            // First removes entries whose directories are gone and clamps the cursor to the new
            // last index, then drops one of each pair of adjacent equal paths; the cursor moves
            // down with each removal before it, so it stays on its entry.
            int i;
            if (history != null)
            {
                for (i = 0; i < history.Count; i++)
                {
                    if (!Directory.Exists(history[i]))
                    {
                        history.RemoveRange(i, 1);
                        if (i < position) position--;
                        i--;
                    }
                }

                if (position > history.Count - 1)
                    position = history.Count - 1;
            }

            int j = 0;
            while (j < history.Count - 1)
            {
                if (history[j] == history[++j])
                { history.RemoveRange(j, 1); if (j <= position) position--; j--; }
            }
        }

        public string History(int position)
        {
            // The parameter shadows the field, hence this.position below; an out-of-range index
            // returns null and leaves the cursor unchanged.
            if (position < 0 || position >= history.Count)
                return null;

            this.position = position;
            return history[position];
        }

        public string Back_Folder()
        {
            ClearHashItem();
            if (position < 1) return null;

            int i = --position;
            while (position > 0 && (!Directory.Exists(history[i])))
            {
                history.RemoveRange(i, 1);
                i = --position;
            }
            return history[i];
        }

        public string Forward_Folder()
        {
            ClearHashItem();
            if (position >= history.Count - 1) return null;


            int i = ++position;
            while (position < history.Count - 1 && (!Directory.Exists(history[i])))
            {
                history.RemoveRange(i, 1);
                i = ++position;
            }
            return history[i];
        }

        public bool Goto(string node)
        {
            // Null or the current path is ignored and returns false; == compares ordinally and
            // case-sensitively, so "C:\A" after "c:\a" is stored as a new entry.
            if (node == null ||
                position >= 0 && position < history.Count && node == history[position])
                return false;

            position++;

            // Going to a new path discards everything ahead of the cursor: at B in [A,B,C], Goto D
            // gives [A,B,D] with the cursor on D.
            if (position < history.Count)
                history.RemoveRange(position, history.Count - position);

            history.Add(node);

            // Past ten entries the oldest is dropped and the cursor shifts down with it, so it
            // still points at the entry just added.
            if (history.Count > maxEntries)
            {
                history.RemoveAt(0);
                position--;
            }

            return true;
        }

        public void ClearHistory()
        {
            if (history != null)
            {
                // Resetting to -1 makes the next Goto place its entry at index 0.
                position = -1;
                history.Clear();
            }
        }
    }
}
