/*
 * Maps info-center search locations and RSS feeds between ConfigurationUnitCollection objects and
 * an XML-serializable tree. ICXmlSourceTree holds two ICXmlItemList fields that XmlSerializer
 * reads and writes, and its SearchLocations and RssFeeds properties convert to and from
 * configuration units on every access. Each ICXmlItem carries four ICXmlString children whose UID
 * attributes are derived from the item's ID. New items draw their IDs from a static counter shared
 * by all items in the process.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Autodesk.Internal.InfoCenter;

namespace Autodesk.Private.InfoCenter
{
    [Autodesk.Windows.PrivateUseOnly]
    public class ICXmlVersionInfo
    {
        /// <summary>
        /// Static, so one version pair is shared by every instance of every derived type; the
        /// defaults give 1.0.
        /// </summary>
        [XmlAttribute("MajorVer")] public static int MajorVersion = 1;
        [XmlAttribute("MinorVer")] public static int MinorVersion = 0;
    }
    [Autodesk.Windows.PrivateUseOnly]
    public class ICXmlSourceTree : ICXmlVersionInfo
    {
        [XmlElement("SearchLocations")]
        public ICXmlItemList mSearchLocations;

        [XmlElement("RssFeeds")]
        public ICXmlItemList mRssFeeds;

        public ICXmlSourceTree()
        {
            mSearchLocations = new ICXmlItemList();
            mRssFeeds = new ICXmlItemList();
        }

        /// <summary>
        /// Replaces the referenced list with a fresh one before looking at the input, so a null or
        /// empty collection leaves the target field holding an empty list rather than its old
        /// contents; each unit becomes one item in collection order.
        /// </summary>
        internal void ConvertToItemList(ConfigurationUnitCollection coll, ref ICXmlItemList itemList)
        {
            itemList = new ICXmlItemList();
            if (coll == null || coll.Count == 0)
            {
                return;
            }

            foreach (ConfigurationUnit u in coll)
            {
                itemList.AddItem(
                    new ICXmlItem(
                        u.Name,
                        u.Description,
                        u.Group,
                        u.Url,
                        u.DisplayNum,
                        u.Checked,
                        u.WWL_ID
                    )
                );
            }
        }

        /// <summary>
        /// Builds a new collection on each call, one unit per item in list order, passing an empty
        /// string as the fifth constructor argument; edits to the returned collection never reach
        /// the XML lists.
        /// </summary>
        internal ConfigurationUnitCollection ConvertToCfgUnitCollection(ICXmlItemList itemList)
        {
            ConfigurationUnitCollection unit = new ConfigurationUnitCollection();
            ConfigurationUnit temp;
            foreach (ICXmlItem item in itemList.Items)
            {
                temp = new ConfigurationUnit(item.Name.ToString(), item.Group.ToString(), item.Url.ToString(), item.Description.ToString(), String.Empty, item.DisplayNum, item.Enabled, item.Uid);
                unit.Add(temp);
            }

            return unit;
        }

        [XmlIgnore]
        public ConfigurationUnitCollection SearchLocations
        {
            get 
            {
                // Rebuilt from mSearchLocations on every read, so callers must assign the property
                // back for their edits to be kept.
                return ConvertToCfgUnitCollection(mSearchLocations);
            }
            set
            {
                // A null assignment is ignored and keeps the current list, while an empty
                // collection clears it.
                if (value == null)
                {
                    return;
                }
                ConvertToItemList(value, ref this.mSearchLocations);
            }
        }

        [XmlIgnore]
        public ConfigurationUnitCollection RssFeeds
        {
            get
            {
                return ConvertToCfgUnitCollection(mRssFeeds);
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                ConvertToItemList(value, ref this.mRssFeeds);
            }
        }
    }
    [Autodesk.Windows.PrivateUseOnly]
    public class ICXmlItemList : ICXmlVersionInfo
    {
        /// <summary>
        /// Backing store for Items; AddItem appends here, and deserialization replaces its contents
        /// through the Items setter.
        /// </summary>
        System.Collections.ArrayList mItems;
        public ICXmlItemList()
        {
            mItems = new System.Collections.ArrayList();
        }
        [XmlElement("Item")]
        public ICXmlItem[] Items
        {
            get 
            {
                // Returns a snapshot array, so replacing slots of the result does not change the
                // list, although the item objects themselves are shared.
                ICXmlItem[] items = new ICXmlItem[mItems.Count];
                mItems.CopyTo(items);
                return items; 
            }
            set
            {
                // Null leaves the current items in place; otherwise the list is cleared and
                // refilled in array order.
                if (value == null)
                {
                    return;
                }
                ICXmlItem[] items = (ICXmlItem[])value;
                mItems.Clear();
                foreach (ICXmlItem i in items)
                {
                    mItems.Add(i);
                }

            }
        }
        public void AddItem(ICXmlItem i)
        {
            mItems.Add(i);
        }
    }
    [Autodesk.Windows.PrivateUseOnly]
    public class ICXmlString
    {
        private String mString = String.Empty;
        [XmlText]
        public String Name
        {
            get
            {
                return mString;
            }
            set
            {
                mString = value;
            }
        }
        [XmlAttribute("UID")]
        public long mUid;
        [XmlAttribute("xlate")]
        public bool mXlate = true;

        public ICXmlString(String name, long uid)
        {
            mString = name;
            mUid = uid;
        }
        public ICXmlString()
        {
            mString = String.Empty;
            mUid = 0;
        }
        public override String ToString()
        {
            return mString;
        }

    }
    [Autodesk.Windows.PrivateUseOnly]
    public class ICXmlItem
    {
        [XmlElement("Name")]
        public ICXmlString Name;
        [XmlAttribute("DisplayNum")]
        public int DisplayNum;
        [XmlAttribute("Enabled")]
        public bool Enabled;
        [XmlElement("Url")]
        public ICXmlString Url;
        [XmlElement("Group")]
        public ICXmlString Group;
        [XmlElement("Description")]
        public ICXmlString Description;
        [XmlAttribute("ID")]
        public long Uid
        {
            get
            {
                return mUid;
            }
            set
            {
                mUid = value;
                // Keeps maxId above every ID set through this property: with maxId 1, setting 5
                // gives 6, then setting 3 leaves 6, and setting 6 gives 7.
                maxId = (maxId > mUid) ? maxId : mUid + 1;
            }
        }
        /// <summary>
        /// Next ID to hand out, shared by all items in the process and never reset by this code.
        /// </summary>
        private static long maxId = 1;

        long mUid = -1;

        public ICXmlItem()
        {
            Name = new ICXmlString();
            DisplayNum = 5;
            Enabled = true;
            Description = new ICXmlString();
            Group = new ICXmlString();
            Url = new ICXmlString();
            mUid = -1;
        }

        public ICXmlItem(string name, string desc, string group, string url, int dispNum, bool check, long uid)
        {
            // A positive uid is stored through the Uid setter, which raises maxId past it; otherwise IssueUID runs
            // while mUid still holds -1 from its initializer, so it returns maxId and then
            // increments it. Child UIDs are the ID times 100 plus 1 to 4, so ID 7 gives Name 701,
            // Description 702, Group 703 and Url 704.
            mUid = (uid > 0) ? (Uid = uid) : IssueUID();
            uid = mUid * 100;
            Name = new ICXmlString(name, uid + 1);
            DisplayNum = dispNum;
            Enabled = check;
            Description = new ICXmlString(desc, uid + 2);
            Group = new ICXmlString(group, uid + 3);
            Url = new ICXmlString(url, uid + 4);
        }

        long IssueUID()
        {
            if (mUid <= 0)
            {
                return maxId++;
            }
            maxId = (maxId > mUid) ? maxId : mUid + 1;
            return mUid;
        }
    }
}
