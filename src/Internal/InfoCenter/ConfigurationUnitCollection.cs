/*
 * Holds an observable list of configuration units tied to one registry subkey. The list is stored
 * as an item count plus indexed units. It loads by appending and saves by rewriting the count and
 * then each unit at its index. It also offers name and URL lookups and removal. Grouping is built
 * on a sorted list of distinct group names, taken case-insensitively. A group index refers to a
 * position in that sorted list, and GetGroupAt gathers that group's units into a new collection
 * that shares the same subkey.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using Autodesk.Private.InfoCenter;
using Autodesk.Windows;

namespace Autodesk.Internal.InfoCenter
{
    /// <summary>
    /// This class represents a collection of APR-title data units.
    /// </summary>
    [InternalUseOnly()]
    public class ConfigurationUnitCollection:ObservableCollection<ConfigurationUnit>
    {
        #region Data
        /// <summary>
        /// Null when built with the parameterless constructor; a null subkey is still passed to
        /// every registry call and to each unit created on load.
        /// </summary>
        private string mSubKey;
        private static String ItemCountKey = "ItemCount";
        #endregion

        #region Properties
        /// <summary>
        /// Gets/Sets the SubKey
        /// </summary>
        internal string SubKey
        {
            get
            {
                return mSubKey;
            }
            set
            {
                mSubKey = value;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigurationUnitCollection()
        {
            mSubKey = null;
        }

         /// <summary>
        /// Constructor
        /// </summary>
        public ConfigurationUnitCollection(String strSubKey)
        {
            mSubKey = strSubKey;
        }
        #endregion

        #region Methods
        #region Write/Load to Registry
        // Load the configuration from registry
        internal void LoadFromRegistry(ConfigManager cmr)
        {
            if (cmr == null)
            {
                return;
            }
            int iCount = 0;
            try
            {
                iCount = System.Convert.ToInt32(cmr.ReadProperty(mSubKey, ItemCountKey, iCount));
            }
            catch {}
            for (int i = 0; i < iCount; i++)
            {
                ConfigurationUnit unit = new ConfigurationUnit(SubKey);
                unit.LoadFromRegistry(cmr,i);
                Add(unit);
            }
        }

        //Write the Set to the registry
        internal void SaveToRegistry(ConfigManager cmr)
        {
            if (cmr == null)
            {
                return;
            }
            cmr.WritePropertyInt32(mSubKey, ItemCountKey, Count);
            for (int i = 0; i < Count;i++)
            {
                if (this[i] != null)
                {
                    this[i].SaveToRegistry(cmr,i);
                }
            }
        }
        #endregion
        /// <summary>
        /// Used to add a set of units to a group.
        /// </summary>
        public void Add(ConfigurationUnitCollection coll)
        {
            if (coll == null || coll.Count == 0)
            {
                return;
            }
            foreach (ConfigurationUnit unit in coll)
            {
                if (!Contains(unit))
                {
                    Add(unit);
                } 
            }
        }

        /// <summary>
        /// Compares names case-sensitively and returns the first match, or -1 when the name is
        /// null, the list is empty or nothing matches.
        /// </summary>
        public int IndexOf(string strName)
        {
            int iPos = -1;
            if (strName == null || Count == 0)
            {
                return iPos;
            }

            for (int i = 0; i < Count; i ++ )
            {
                ConfigurationUnit unit = this[i] as ConfigurationUnit;
                if (unit != null && String.Compare(unit.Name, strName) == 0)
                {
                    iPos = i;
                    break;
                }
            }

            return iPos;
        }

        /// <summary>
        /// Try to remove the Unit by the it's name.
        /// </summary>
        public void Remove(string strName)
        {
            if (strName == null || Count == 0)
            {
                return;
            }
            foreach (ConfigurationUnit unit in this)
            {
                if (String.Compare(unit.Name, strName, true) == 0)
                {
                    Remove(unit);
                    break;
                }
            }
        }

          /// <summary>
        /// Try to remove the Unit by the it's name and group.
        /// </summary>
        public void Remove(string strName, string strGroup)
        {
            if (strName == null || strGroup == null || Count == 0)
            {
                return;
            }
            foreach (ConfigurationUnit unit in this)
            {
                if (String.Compare(unit.Name, strName, true) == 0 && String.Compare(unit.Group, strGroup, true) == 0)
                {
                    Remove(unit);
                    break;
                }
            }
        }

        /// <summary>
        /// Retrieve a APR Title Data Unit based on the Localized Name.
        /// </summary>
        public ConfigurationUnit this[string strName, string strUrl]
        {
            get
            {
                ConfigurationUnit unit =null;
                
                if (strName == null || strUrl == null || Count == 0)
                {
                    return unit;
                }

                foreach (ConfigurationUnit u in this)
                {
                    if (u != null && String.Compare(u.Name, strName) == 0 && String.Compare(u.Url, strUrl, true) == 0)
                    {
                        unit = u;
                        break;
                    }
                }

                return unit;
            }
        }

        /// <summary>
        /// Retrieve a APR Title Data Unit based on URL
        /// </summary>
        public ConfigurationUnit this[string strUrl]
        {
            get
            {
                ConfigurationUnit unit = null;

                if (strUrl == null || Count == 0)
                {
                    return unit;
                }

                foreach (ConfigurationUnit u in this)
                {
                    if (u != null && String.Compare(u.Url, strUrl, true) == 0)
                    {
                        unit = u;
                        break;
                    }
                }

                return unit;
            }
        }
        /// <summary>
        /// Overrides the base method to compare the collections.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            ConfigurationUnitCollection collection = obj as ConfigurationUnitCollection;

            if (collection == null)
            {
                return false;
            }

            if (Count != collection.Count)
            {
                return false;
            }

            bool blnRet = true;
            foreach (ConfigurationUnit unit in collection)
            {
                if (!Contains(unit))
                {
                    blnRet = false;
                    break;
                }
            }
            return blnRet;
        }

        /// <summary>
        /// Overrides the base method to return the hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Collections that Equals treats as equal have equal counts, so returning Count keeps
            // hash codes consistent with Equals.
            return Count;
        }
        /// <summary>
        /// Counts distinct group names as GetAllGroupString collects them, and returns 0 for an
        /// empty list.
        /// </summary>
        public int GetGroupCount()
        {
            ArrayList list = GetAllGroupString();
            if (list != null)
            {
                return list.Count;
            }
            return 0;
        }

        /// <summary>
        /// The index refers to the sorted group list, not to unit positions. An empty list gives
        /// "". An index past the end throws from the ArrayList.
        /// </summary>
        public string GetGroupStringAt(int idx)
        {
            ArrayList list = GetAllGroupString();
            if (list != null && list[idx] is string)
            {
                return list[idx] as string;
            }
            return "";
        }

         /// <summary>
         /// Checks only the collection passed in, not this one; true as soon as one unit is
         /// checked.
         /// </summary>
         public bool HasGroupCheckedUnit(ConfigurationUnitCollection group)
         {
             if (group == null || group.Count == 0)
             {
                 return false;
             }
            for (int i = 0; i < group.Count; i++)
            {
                if (group[i].Checked)
                {
                    return true;
                }
            }
            return false;
         }

         /// <summary>
         /// Takes the group name from the first unit of the given collection, which assumes all of
         /// its units share one group, as GetGroupAt builds them.
         /// </summary>
         public string GetGroupString(ConfigurationUnitCollection group)
         {
             if (group == null || group.Count == 0)
             {
                 return "";
             }
             return group[0].Group;
         }

        /// <summary>
        /// Returns the sorted list of distinct group names.
        /// </summary>
        /// <returns></returns>
        public ArrayList GetAllGroupString()
        {
            if (this.Count == 0) return null;
            ArrayList listGroup = new ArrayList();
            foreach (ConfigurationUnit unit in this)
            {
                if (listGroup.BinarySearch(unit.Group, CaseInsensitiveComparer.Default) < 0)
                {
                    listGroup.Add(unit.Group);
                    listGroup.Sort(CaseInsensitiveComparer.Default);
                }
            }
            return listGroup;
        }


        /// <summary>
        /// Returns null for an index whose group name is null or empty. Units are matched
        /// case-insensitively, so a group stored as "news" and one stored as "News" end up
        /// together. The returned collection is new, but it holds the same unit objects.
        /// </summary>
        public ConfigurationUnitCollection GetGroupAt(int idx)
        {
            string strGroup = GetGroupStringAt(idx);
            if (String.IsNullOrEmpty(strGroup))
            {
                return null;
            }
            ConfigurationUnitCollection ret = new ConfigurationUnitCollection(SubKey);

            foreach (ConfigurationUnit unit in this)
            {
                if (String.Compare(unit.Group, strGroup, true) == 0)
                {
                    ret.Add(unit);
                }
            }
            return ret;
        }
        #endregion
    }
}
