/*
 * Keeps an ordered list of StatisticFileItem objects on top of CollectionBase. Each typed method
 * passes straight to the inherited List, so it inherits that list's rules on index ranges,
 * duplicates and equality-based search.
 */
using System;
using System.Collections;

namespace EvbeDex.ZallaLio.Utilities {

    public class StatisticFileItemCollection : CollectionBase {
        /// <summary>
        /// Returns the zero-based position where the item was appended.
        /// </summary>
        public int Add(StatisticFileItem statisticItem) {
            return List.Add(statisticItem);
        }
        public void Insert(int index, StatisticFileItem statisticItem) {
            List.Insert(index, statisticItem);
        }
        public void Remove(StatisticFileItem statisticItem) {
            List.Remove(statisticItem);
        }
        public bool Contains(StatisticFileItem statisticItem) {
            return List.Contains(statisticItem);
        }
        /// <summary>
        /// Gives -1 when the item is absent.
        /// </summary>
        public int IndexOf(StatisticFileItem statisticItem) {
            return List.IndexOf(statisticItem);
        }
        public void CopyTo(StatisticFileItem[] array, int index) {
            List.CopyTo(array, index);
        }
        public StatisticFileItem this[int index] {
            // The cast yields StatisticFileItem for callers without their own cast.
            get { return (StatisticFileItem)List[index]; }
            set { List[index] = value; }
        }
    }

}
