/*
 * A List holding one 1-based page of a source list, plus paging counts. The constructor fixes
 * PageIndex, PageSize and TotalPages and copies only that page's items. PageLimitIndex and
 * PageLimit give the first and last page numbers of a window of up to PageLimitDefault page links
 * around the current page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Renvedor.Mobile.Helpers
{
    public class PaginatedList<T> : List<T>
    {
      public int PageIndex { get; private set; }
      public int PageLimitDefault { get; private set; }
      public int PageSize { get; private set; }
      public int TotalCount { get; set; }
      public int TotalPages { get; private set; }

      public PaginatedList(IList<T> source, int pageIndex, int pageSize, int pageLimitDefault) {
        PageIndex = pageIndex;
        PageSize = pageSize;
        TotalCount = source.Count();
        // TotalPages is computed once here and is not recalculated if TotalCount is set later. For
        // example, 45 items with a page size of 10 gives ceil(4.5) = 5.
        TotalPages = (int)Math.Ceiling(TotalCount / (double)PageSize);
        PageLimitDefault = pageLimitDefault;

        // PageIndex is 1-based, so page 2 of size 10 skips 10 items and takes items 11–20.
        this.AddRange(source.Skip((PageIndex - 1) * PageSize).Take(PageSize));
      }

      public bool HasPreviousPage {
        get {
          return (PageIndex - 1) > 0;
        }
      }

      public bool HasNextPage {
        get {
          return (PageIndex < TotalPages);
        }
      }

      /// <summary>
      /// With a default of 5 and 10 total pages, page 3 gives 3+5−1 = 7, and page 8 gives 12,
      /// capped to 10.
      /// </summary>
      public int PageLimit {
            get {
                int iPageLimit = (PageLimitDefault + PageIndex) - 1;

                if (TotalPages < PageLimitDefault || iPageLimit > TotalPages)
                {
                    iPageLimit = TotalPages;
                }
                return iPageLimit;
            }
        }

        /// <summary>
        /// With a default of 5 and 10 total pages, page 8 gives 8+5 &gt; 10, so the window starts
        /// at 10−5+1 = 6. Together with PageLimit, that is the window 6–10. If the default exceeds
        /// the total pages, the window starts at 1.
        /// </summary>
        public int PageLimitIndex
        {
            get
            {
                int iPageLimit = 1;

                iPageLimit = PageIndex;
                if (iPageLimit + PageLimitDefault > TotalPages)
                {
                    iPageLimit = (TotalPages - PageLimitDefault) + 1;
                }

                if (PageLimitDefault > TotalPages)
                {
                    iPageLimit = 1;
                }
                return iPageLimit;
            }
        }
    }

   
}
