/*
 * Wraps one page of an in-memory list. The constructor counts the whole source, works out the page
 * count and copies only the items of the requested 1-based page into itself. The computed
 * properties then describe a window of page links, at most PageLimitDefault wide, for a pager.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renvedor.MobileApplicationV3.Models
{
    public class PaginatedList<T> : List<T>
    {
        public int PageIndex { get; private set; }
        public int PageLimitDefault { get; private set; }
        public int PageSize { get; private set; }
        public int TotalCount { get; set; }
        public int TotalPages { get; private set; }

        public PaginatedList(IList<T> source, int pageIndex, int pageSize, int pageLimitDefault)
        {
            PageIndex = pageIndex;
            PageSize = pageSize;
            TotalCount = source.Count();
            // Example: 23 items with PageSize 10 give 23 / 10.0 = 2.3, rounded up to 3 pages.
            TotalPages = (int)Math.Ceiling(TotalCount / (double)PageSize);
            PageLimitDefault = pageLimitDefault;
            // Page 2 of size 10 skips 10 items; the last page may hold fewer than PageSize.
            AddRange(source.Skip((PageIndex - 1) * PageSize).Take(PageSize));
        }

        public bool HasPreviousPage => (PageIndex - 1) > 0;

        public bool HasNextPage => PageIndex < TotalPages;

        public int PageLimit
        {
            get
            {
                // Window end: with PageLimitDefault 5 on page 3, limit is 7; with only 6 pages it
                // is clamped to 6.
                var limit = PageLimitDefault + (PageIndex - 1);

                if (TotalPages < PageLimitDefault
                    || limit > TotalPages)
                {
                    limit = TotalPages;
                }

                return limit;
            }
        }

        public int PageLimitIndex
        {
            get
            {
                int limitIndex = 1;
                limitIndex = PageIndex;

                // Moves the window start back so the window ends on the last page: page 5 of 6
                // with PageLimitDefault 3 gives 5 + 3 > 6, so the start becomes 4.
                if ((limitIndex + PageLimitDefault) > TotalPages)
                {
                    limitIndex = (TotalPages - PageLimitDefault) + 1;
                }

                // With fewer pages than the window width, the window starts at page 1.
                if (PageLimitDefault > TotalPages)
                {
                    limitIndex = 1;
                }

                return limitIndex;
            }
        }

     }
}
