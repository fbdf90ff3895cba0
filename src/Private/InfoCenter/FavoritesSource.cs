using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

using Autodesk.Internal.InfoCenter;
using Autodesk.InfoCenter;

namespace Autodesk.Private.InfoCenter
{
    #region FavoritesSource --------------------------------------------------------------

    /// <summary>
    /// Favorites Source
    /// </summary>
    internal class FavoritesSource : SourceBase, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Constructor for FavoritesSource
        /// </summary>
        /// <param name="regRoot">The registry root</param>
        internal FavoritesSource(string regRoot)
        {
            mRegistryRoot = regRoot + "\\InfoCenter\\Favorites\\";
            InitSource();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Initializes the source
        /// </summary>
        private void InitSource()
        {
            LoadFavorites();
        }

        /// <summary>
        /// This method saves the favorites to the registry
        /// </summary>
        internal void StoreFavorites()
        {
            ConfigManager configManager = new ConfigManager(mRegistryRoot, false);

            // Remove the error and unknown types from the list before storing
            for (int index = mResults.Count - 1; index >= 0; index--)
            {
                ResultItem resultItem = mResults[index];

                if (resultItem.Type == ResultType.Error || resultItem.Type == ResultType.Unknown)
                {
                    mResults.Remove(resultItem);
                }
            }

            // Store the Public Properties for the ResultItemCollection
            PropertyInfo[] infos = mResults.GetType().GetProperties();

            foreach (PropertyInfo info in infos)
            {
                // We don't want to store the indexer, otherwise it confuses LoadFavorites later
                if (!(info.Name.Equals("Item")) == true)
                {
                    configManager.WriteProperty(null, info.Name, info.GetValue(mResults, null));
                }
            }

            ((IDisposable)configManager).Dispose();

            // Store the results in the collection
            for (int index = 0; index < mResults.Count; index++)
            {
                // New Config Manager
                 configManager = new ConfigManager(mRegistryRoot + index.ToString(), false);

                // Write All Properties In A ResultItem To Registry                    
                configManager.Store(mResults[index]);

                ((IDisposable)configManager).Dispose();
            }
        }


        /// <summary>
        /// Loads the favorites from the regsitry
        /// </summary>
        internal void LoadFavorites()
        {
            ConfigManager configManager = new ConfigManager(mRegistryRoot, false);

            int itemCount = 0;

            // Create new result collection.
            if (mResults == null)
            {
                mResults = new ResultItemCollection(LocalResources.GetString("STR_FAVORITES"), null);
            }

            // Get Collection Properties to read from the registry.
            PropertyInfo[] infos = mResults.GetType().GetProperties();

            // Load All The Public Properties For The ResultItemCollection
            foreach (PropertyInfo info in infos)
            {
                if (info.Name.Equals("Item") == false)
                {
                    // This is the case where the collection property contains the number
                    //  of items (mResults)
                    if (info.Name.Equals("Count"))
                    {
                        // No value, use reflection to read from registry.
                        itemCount = (int)configManager.ReadProperty(null, info.Name, itemCount);
                    }
                    else
                    {
                        object localPropertyValue;

                        // Empty string since LastQueryString is of type string; its null by default.
                        // Otherwise, create a dummy object to match the object type
                        if (info.PropertyType.Name.Equals("String"))
                        {
                            localPropertyValue = " ";
                        }
                        else
                        {
                            localPropertyValue = Activator.CreateInstance(info.PropertyType);
                        }

                        // Get the local value from the result
                        localPropertyValue = info.GetValue(mResults, null);

                        // No value, use reflection to read from registry.
                        localPropertyValue = configManager.ReadProperty(null, info.Name, localPropertyValue);

                        // Sets the value back into the result
                        info.SetValue(mResults, localPropertyValue, null);
                    }
                }
            }

            ((IDisposable)configManager).Dispose();

            // Iterate through the retrieved number of items in the collection
            //  and update the collection with its properties       
            for (int index = 0; index < itemCount; index++)
            {
                // New Config Manager
                configManager = new ConfigManager(mRegistryRoot + index.ToString(), false);

                // Retrieve a ResultItem
                ResultItem itemLoad = new ResultItem();

                // Read from the Registry    
                configManager.Load(itemLoad);

                ((IDisposable)configManager).Dispose();

                // Add the item to the result collection.
                mResults.Add(itemLoad);
            }

            if (mResults.Count <= 0)
            {
                AddZeroResultsMsg();
            }
        }


        /// <summary>
        /// Updates the result items in favorites for a given resultCollection
        /// </summary>
        /// <param name="resultCollection">The result items to be updated for the given
        /// resultCollection</param>
        private void UpdateFavorites(ref ResultItemCollection resultCollection)
        {
            foreach (ResultItem rItem in resultCollection)
            {
                if (!rItem.IsFavorite)
                {
                    mResults.Remove(rItem);
                }
                else if (!mResults.Contains(rItem))
                {
                    mResults.Add(rItem);
                }
            }
        }

        /// <summary>
        /// Determines if items in the given resultCollection are in the favorites list
        /// </summary>
        /// <param name="resultCollection">The collection of result items</param>
        public void CheckFavorites(ref ResultItemCollection resultCollection)
        {
            lock (this)
            {
                if (mResults == null)
                    LoadFavorites();
                
                if (mResults != null && resultCollection != null)
                {
                    // assume everything isn't a favorite
                    foreach (ResultItem rItem in resultCollection)
                    {
                        rItem.IsFavorite = false;
                    }

                    // lets determine which ones are favorites
                    foreach (ResultItem rifav in mResults)
                    {
                        for (int i = 0; i < resultCollection.Count; i++)
                        {
                            if (resultCollection[i] == rifav)
                            {
                                if ((rifav.Type != ResultType.Error) && 
                                    (resultCollection[i].Type != ResultType.Error))
                                    resultCollection[i].IsFavorite = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a result item to favorites
        /// </summary>
        /// <param name="ri">The result item to be added</param>
        public void AddFavoriteItem(ResultItem ri)
        {
            foreach (ResultItem r in mResults)
            {
                if (ri == r)
                    return;
            }
            if (ri.Type == ResultType.Error)
                return;
            else if ((mResults.Count == 1) && (mResults[0].Type == ResultType.Error))
                mResults.RemoveAt(0); //clear out the saved in zero children message
            
            mResults.Add(ri);

            ri.IsFavorite = true;
            ri.InFavoritesPanel = true;
        }

        /// <summary>
        /// Remove a result item from favorites
        /// </summary>
        /// <param name="ri">The result item to be removed</param>
        public void RemoveFavoriteItem(ResultItem ri)
        {
            if (ri == null)
                return;

            ri.IsFavorite = false;
            ri.InFavoritesPanel = false;
            
            foreach (ResultItem r in mResults)
            {
                if (ri == r)
                {
                    mResults.Remove(r);
                    r.IsFavorite = false;
                    r.InFavoritesPanel = false;
                    break;
                }
            }

            if (mResults.Count <= 0)
                AddZeroResultsMsg();
        }
        #endregion

        #region Dispose Methods

        /// <summary>
        /// Called when the Favorite Source is ready to be disposed
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            StoreFavorites();
        }
        #endregion
    }

    #endregion  // FavoritesSource

}
