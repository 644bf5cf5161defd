/*
 * Sorts an ObservableCollection in place with a comparer, reordering it through Move calls so that
 * bound views receive move notifications for each step.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TELREBEX.Base.Utils
{
    public static class ListSortUtil
    {
        public static void Sort<T>(this ObservableCollection<T> collection, IComparer<T> comparer)
        {
            if (collection == null || collection.Count <= 1)
                return;

            // 得到grid中传递到后台的ObservableCollection对象的// 一个快照对象
            var sortableList = new List<T>(collection);
            // 调用的List的Sort方法

            sortableList.Sort(comparer);

            // 得到coll的大小
            var count = collection.Count;

            // 调用ObservableCollection的Move方法进行排序
            for (var i = 0; i < count; i++)
            {
                // Items before i are already in place, so each step moves the next sorted item
                // into slot i. For example, [3,1,2] becomes [1,3,2] after Move(1,0), then [1,2,3]
                // after Move(2,1).
                var index = collection.IndexOf(sortableList[i]);
                if (index != i)
                {
                    collection.Move(index, i);
                }
            }
        }
    }
}
