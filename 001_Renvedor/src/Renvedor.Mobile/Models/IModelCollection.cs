/*
 * Abstract base for paged collections. It stores a total count, a page size and a page number, and
 * derives the page count and the previous and next flags from them. PageNumber is treated as
 * 1-based.
 */
using System;

namespace Renvedor.Mobile.Models
{
    public abstract class IModelCollection
    {
        #region Properties

        public int TotalCount { get; set; }

        public int PageSize { get; set; }

        public int PageNumber { get; set; }

        public int TotalPages
        {
            // Rounds up: TotalCount 45 with PageSize 10 gives 4.5, which becomes 5 pages.
            get { return (int)Math.Ceiling((double)TotalCount / (double)PageSize); }
        }

        public bool HasPreviousPage
        {
            get { return (PageNumber > 1); }
        }

        public bool HasNextPage
        {
            // With 5 pages, page 4 has a next page (5 <= 5) and page 5 does not (6 > 5).
            get { return (PageNumber + 1 <= TotalPages); }
        }

        #endregion
    }
}
