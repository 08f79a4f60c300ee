using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SystemPerformanceMgr
{
    static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Appends each item in order, raising one change per item.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
