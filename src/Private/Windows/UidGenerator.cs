using Autodesk.Windows;
using System;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Generic;


namespace Autodesk.Private.Windows
{
    [PrivateUseOnly()]
    public static class UidGenerator
    {
        public static void GenerateUids(Collection<object> objects, string prefixIn)
        {
            GenerateOrDeleteUids(objects, prefixIn, false, false);
        }

        public static void DeleteUid(Collection<object> objects)
        {
            GenerateOrDeleteUids(objects, null, false, true);
        }

        private static void GenerateOrDeleteUids(Collection<object> objects, string sPrefixIn, bool bRecursive, bool bDelete)
        {
            string sPrefix = (sPrefixIn != null) ? sPrefixIn : "";

            Collection<object> objectsI;

            //If recursive, get the child objects 
            if (bRecursive)
            {
                objectsI = RibbonUtil.EnumerateChildren(objects);
            }
            else
            {
                objectsI = objects;
            }

            Collection<IRibbonContentUid> uidsToChange = new Collection<IRibbonContentUid>();
            Dictionary<string, object> collectionUids = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            //1st pass, find all items without a uid or duplicate uids
            foreach (object content in objectsI)
            {
                IRibbonContentUid uid = content as IRibbonContentUid;
                if (uid != null)
                {
                    if (bDelete)
                    {
                        //just clear it
                        uid.UID = null;
                    }
                    else
                    {
                        string uidString = uid.UID;
                        if (string.IsNullOrEmpty(uidString) || collectionUids.ContainsKey(uidString))
                        {
                            //add it to the list of items that need to change uid
                            uidsToChange.Add(uid);
                        }
                        else if (!string.IsNullOrEmpty(uidString))
                        {
                            //keep track of them
                            collectionUids[uidString] = null;
                        }
                    }
                }
            }

            //return now if deleting
            if (bDelete)
            {
                return;
            }

            //2nd pass, change uids if required
            foreach (IRibbonContentUid uid in uidsToChange)
            {
                //find a uid that does not exist in the map
                for (uint i = 1; i < uint.MaxValue; i++)
                {
                    //make the uid we're going to try
                    string newUid = string.Format(null, "{0}{1:D4}", sPrefix, i);
                    if (!collectionUids.ContainsKey(newUid))
                    {
                        //add it to the map so we don't repeat values
                        collectionUids[newUid] = null;
                        uid.UID = newUid;
                        break;
                    }
                }
            }
        }
    }
}
