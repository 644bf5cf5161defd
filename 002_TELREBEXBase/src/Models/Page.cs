/*
 * Holds one page of results: the requested page number and size, the returned counts and the items
 * of type T, with every setter notifying under its property name.
 */
using Common;
using System.Collections.Generic;

namespace TELREBEX.Base.Models
{
    /// <summary>
    /// 分页组件底层数据模型
    /// </summary>
    internal class Page<T> : Selectable
    {
        /// <summary>
        /// Nullable decimals rather than ints, so callers turning them into an index or count must
        /// cast.
        /// </summary>
        private decimal? _pageNum;
        /// <summary>
        /// 前端传的页码
        /// </summary>
        public decimal? PageNum { get => _pageNum; set { _pageNum = value; RaisePropertyChanged("PageNum"); } }

        private decimal? _pageSize;
        /// <summary>
        /// 前端传回来的页纪录数
        /// </summary>
        public decimal? PageSize { get => _pageSize; set { _pageSize = value; RaisePropertyChanged("PageSize"); } }

        private decimal? _size;
        /// <summary>
        /// 返回页記錄的總數
        /// </summary>
        public decimal? Size { get => _size; set { _size = value; RaisePropertyChanged("Size"); } }

        private decimal? _total;
        /// <summary>
        /// 總頁數
        /// </summary>
        public decimal? Total { get => _total; set { _total = value; RaisePropertyChanged("Total"); } }

        /// <summary>
        /// Replacing List raises a notification, but adding to or removing from the same list does
        /// not pass through this setter.
        /// </summary>
        private List<T> _list;
        /// <summary>
        /// 列表数据
        /// </summary>
        public List<T> List { get => _list; set { _list = value; RaisePropertyChanged("List"); } }
    }
}
