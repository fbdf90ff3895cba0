/*
 * Keeps a static, process-wide store of communication-center results and produces the list that a
 * palette displays. Callers clear mFullResults, feed each source's results in through AddResults,
 * and then call FilterResults. Each of these steps locks on the string literal
 * "CommCenterResultFilter"; identical literals are interned, so they share one lock object. With
 * filtering off, FilterResults returns a copy of the store. With filtering on, it keeps error
 * items, undated items and items younger than mOldDays days, then adds a "no new content"
 * placeholder for each group and category pair that ended up empty.
 */
using System;
using System.Text;
using Autodesk.Private.InfoCenter;

namespace Autodesk.Internal.InfoCenter
{
    class CommCenterResultFilter
    {
        // get/set using SetPrefs and retrieved at confgiviration retrieval.
        public static bool mFilt = false;
        /// <summary>
        /// Age limit in whole days; for example, with 7, an item 6 days 23 hours old (Days = 6) is
        /// kept and one exactly 7 days old is dropped.
        /// </summary>
        public static int mOldDays = 0;
        public static ResultItemCollection mFullResults = new ResultItemCollection("", "");

        /// <summary>
        /// Filters the results
        /// </summary>
        /// <returns>The filtered results</returns>
        public static ResultItemCollection FilterResults()
        {
            ResultItemCollection ResultsToReturn;
            lock ("CommCenterResultFilter")
            {
                if (mFilt == false)
                {
                    // Filtering off: a new collection is filled with the same items, so callers
                    // never receive mFullResults itself.
                    ResultsToReturn = (mFullResults == null) ? null : new ResultItemCollection("", "");
                    if (ResultsToReturn != null)
                    {
                        foreach (ResultItem result in mFullResults)
                        {
                            ResultsToReturn.Add(result);
                        }
                    }
                }
                else
                {
                    ResultItemCollection cleanResults = new ResultItemCollection("","");
                    if (mFullResults == null || mFullResults.Count == 0)
	                {
		                ResultsToReturn = cleanResults;
	                }
                    else
                    {
                        //Time Per Channel
                        foreach (ResultItem result in mFullResults)
                        {
                            // Error items and items with no timestamp (DateTime.MinValue) are kept
                            // whatever their age.
                            if ((result.Type == ResultType.Error) ||
                                (result.Timestamp == DateTime.MinValue))
							{
								cleanResults.Add(result);
								continue;
							}

							TimeSpan resultAge;
                            // If computing the age throws, the exception is logged and the item is
                            // kept rather than dropped.
                            try
                            {
                                resultAge = DateTime.Now - result.Timestamp;
                            }
                            catch (Exception e)
                            {
                                InfoLog.AppendMessage(e.ToString());
                                cleanResults.Add(result);
                                continue;
							}
                            if (resultAge.Days < mOldDays)
                            {
                                cleanResults.Add(result);
                            }
                        }
                        // Look for categories with no valid results
                        foreach (ResultItem item in mFullResults) 
                        {
                            // For each original item, the filtered list is searched for the same
                            // Category and Group; ending with i equal to Count means no match was
                            // found.
                            int i;
                            for (i = 0; i < cleanResults.Count; i++)
                            {
                                ResultItem cleanItem = cleanResults[i];
                                if (cleanItem.Category == item.Category &&
                                    cleanItem.Group == item.Group)
                                {
                                    break;
                                }
                            }
                            // The placeholder is added to cleanResults at once, so two stale items
                            // sharing a group and category produce only one placeholder: the
                            // second finds the first's placeholder.
                            if (i == cleanResults.Count) // then there's no matching entry -- very important never to call this "NoNewContent" as that can confuse people when there IS new content
                            {
                                ResultItem tmp= new ResultItem();
                                tmp.Category = item.Category;
                                tmp.Group = item.Group;
                                tmp.Title = Autodesk.InfoCenter.LocalResources.GetString("STR_NO_NEW_CONTENT");
                                // The placeholder has the emptied pair's group and category, a
                                // localized title and the Error type.
                                tmp.Type = ResultType.Error;
                                cleanResults.Add(tmp);
                            }
                        }
                        ResultsToReturn = cleanResults;
                    }
                }
            }
            return ResultsToReturn;
        }

        /// <summary>
        /// Adds results to the full dataset
        /// </summary>
        public static void AddResults(ResultItemCollection ric)
        {
            lock ("CommCenterResultFilter")
            {
                try
                {
                    if (ric == null || ric.Count == 0)
                    {
                        return;
                    }

                    // The count is read once; the check inside skips any index that has fallen
                    // past the end if the collection shrinks during the loop, and any exception is
                    // logged with only its message.
                    for (int length = ric.Count, indx = 0; indx < length; indx++)
                    {
                        if (indx >= ric.Count)
                        {
                            continue;
                        }
                        mFullResults.Add(ric[indx]);
                    }
                }
                catch (Exception e)
                {
                    InfoLog.AppendMessage(e.Message);
                }
            }
        }
    }
}
