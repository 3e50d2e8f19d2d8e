/*
 * Keeps a nested key-value store in memory, which the download manager uses for its job counter
 * and its list of unfinished jobs. A collection holds plain items and child collections marked as
 * subkeys. Each plain item has a separate string field and a separate Int64 field. Lookups scan
 * the list in order and return the first match, searching plain items and subkeys apart, so a
 * value and a subkey may share a name.
 */
using System;
using System.Collections;

namespace Melrito
{
    //********************************************************
    public class MemoryRecordItem
    {
        public string KeyName;
        public string Value;
        public Int64 nValue;
        public bool bIsSubKey;
        public MemoryRecordItem()
        {
            KeyName = "";
            Value = "";
            nValue = 0;
            bIsSubKey = false;
        }
    };
    //********************************************************
    public class MemoryRecordCollect : MemoryRecordItem
    {
        /// <summary>
        /// Holds both MemoryRecordItem values and MemoryRecordCollect subkeys; bIsSubKey tells them
        /// apart.
        /// </summary>
        public ArrayList records;
        public MemoryRecordCollect()
        {
            records = new ArrayList();
        }
        ~MemoryRecordCollect()
        {
            Close();
        }
        /// <summary>
        /// Empties the list of a top-level collection. A subkey stays attached to the parent that
        /// holds it, so closing it keeps its values for the next CreateSubKey of that name.
        /// </summary>
        public void Close()
        {
            if (bIsSubKey)
                return;
            while (records.Count > 0)
            {
                records.RemoveAt(0);
            }
        }



        /// <summary>
        /// Removes only the first subkey with that name, and does nothing if there is none.
        /// </summary>
        public void DeleteSubKey(string kname)
        {
            MemoryRecordCollect subkey = findSubKey(kname);
            if (subkey!=null)
            {
                records.Remove(subkey);
            }
        }

        /// <summary>
        /// Appends without checking for an existing key, so an earlier item with the same name
        /// hides this one in every lookup.
        /// </summary>
        public void AddKey(string kname, string val)
        {
            MemoryRecordItem itm = new MemoryRecordItem();
            itm.KeyName = kname;
            itm.Value = val;
            records.Add(itm);
        }
        public void AddKey(string kname, Int64 val)
        {
            MemoryRecordItem itm = new MemoryRecordItem();
            itm.KeyName = kname;
            itm.nValue = val;
            records.Add(itm);
        }

        /// <summary>
        /// Updates the first plain item with that name, or appends a new one. The string and Int64
        /// overloads write different fields of the same item, so a key set only as Int64 reads back
        /// through GetValue(string) as "" rather than the given default.
        /// </summary>
        public void SetValue(string kname, string val)
        {
            MemoryRecordItem itm = this.findItem(kname);
            if(itm==null)
            {
                AddKey(kname, val);
            }
            else
            {
                itm.Value = val;
            }
        }
        public void SetValue(string kname, Int64 val)
        {
            MemoryRecordItem itm = this.findItem(kname);
            if(itm==null)
            {
                AddKey(kname,val);
            }
            else
            {
                itm.nValue=val;
            }
        }
        /// <summary>
        /// Returns the existing subkey of that name if there is one, so repeated calls share one
        /// child collection.
        /// </summary>
        public MemoryRecordCollect CreateSubKey(string kname)
        {
            MemoryRecordCollect childRecord = findSubKey(kname);
            if(childRecord==null)
            {
                childRecord = new MemoryRecordCollect();
                childRecord.KeyName = kname;
                childRecord.bIsSubKey = true;
                records.Add( childRecord);
                return childRecord;
            }
            return childRecord;
        }

        //********************************************************
        public Int64 GetValue(string kname,Int64 defV)
        {
            // The default is returned only when no plain item has the name; an item written only
            // as a string yields 0 here.
            MemoryRecordItem itm = this.findItem(kname);
            if (itm != null)
            {
                return itm.nValue;
            }
            else
            {
                return defV;
            }
        }
        //********************************************************
        public string GetValue(string kname, string defV)
        {
            MemoryRecordItem itm = findItem(kname);
            if (itm != null)
            {
                return itm.Value;
            }
            else
            {
                return defV;
            }
        }

        //********************************************************
        public MemoryRecordItem findItem(string kname)
        {
            MemoryRecordItem itm=null;
            foreach (MemoryRecordItem trcd in records)
            {
                if (!(trcd.bIsSubKey))
                {
                    if (trcd.KeyName == kname)
                    {
                        itm = trcd;
                        break;
                    }
                }
            }
            return itm;
        }
        //********************************************************
        public MemoryRecordCollect findSubKey(string kname)
        {
            MemoryRecordCollect itm = null;
            foreach (MemoryRecordItem trcd in records)
            {
                if (trcd.bIsSubKey)
                {
                    if (trcd.KeyName == kname)
                    {
                        // Items that CreateSubKey marks with bIsSubKey are MemoryRecordCollect
                        // instances, so the cast succeeds for them.
                        itm = trcd as MemoryRecordCollect;
                        break;
                    }
                }
            }
            return itm;
        }
    };
}
