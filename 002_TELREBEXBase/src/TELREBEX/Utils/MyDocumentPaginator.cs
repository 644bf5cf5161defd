/*
 * Presents a list of WPF visuals as a printable document with exactly one page per visual, each
 * drawn at the current PageSize, which is 500 by 500 unless set. The page count is taken from the
 * list at construction and always reported as valid, and no source document is exposed.
 */
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media;


#pragma warning disable 1591
namespace TELREBEX.Utils
{
    class MyDocumentPaginator : DocumentPaginator
    {
        int _pageCount;
        System.Windows.Size _pageSize = new System.Windows.Size(500, 500);
        List<Visual> _visuals;
        public MyDocumentPaginator(List<Visual> visuals)
        {
            // The count is fixed here while the list is kept by reference, so adding visuals later
            // does not change PageCount.
            _pageCount = visuals.Count;
            _visuals = visuals;
        }

        public override bool IsPageCountValid
        {
            get
            {
                return true;
            }
        }

        public override int PageCount
        {
            get
            {
                return _pageCount;
            }
        }

        public override System.Windows.Size PageSize
        {
            get
            {
                return _pageSize;
            }
            set
            {
                _pageSize = value;
            }
        }

        public override IDocumentPaginatorSource Source
        {
            get
            {
                return null;
            }
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            return new DocumentPage(_visuals[pageNumber], _pageSize,
            new System.Windows.Rect(_pageSize), new System.Windows.Rect(_pageSize));
        }
    }
}
#pragma warning restore 1591
