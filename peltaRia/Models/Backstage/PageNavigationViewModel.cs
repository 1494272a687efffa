/*
 * Computes the last page number and a page list made of page 1, a window of pages around the
 * current one, and the last page.
 */
using System.Collections.Generic;
using System.Web;

namespace peltaRia.Models.Backstage
{
    public class PageNavigationViewModel
    {
        public PageNavigationViewModel()
        { }

        public PageNavigationViewModel(int pageIndex, int pageItemCount, int maxItemCountInPage)
        {
            this.PageIndex = pageIndex;
            this.PageItemCount = pageItemCount;
            // Ceiling division: 200 items at 10 per page give 20. A page size of 0 throws
            // DivideByZeroException.
            this.LastPageIndex = (pageItemCount % maxItemCountInPage) == 0 ? (pageItemCount / maxItemCountInPage) : ((pageItemCount / maxItemCountInPage) + 1);

            Pages = new List<int> { 1 };
            // The window runs from pageIndex - 4 to pageIndex + 3, clipped to 2 through
            // LastPageIndex - 1. For page 6 of 20 it adds 2 through 9, giving [1, 2..9, 20].
            for (int i = pageIndex - 4; i < pageIndex + 4; i++)
            {
                if (i < 2 || i > (this.LastPageIndex - 1))
                    continue;
                Pages.Add(i);
            }
            if (this.LastPageIndex >1)
            {
                Pages.Add(this.LastPageIndex);
            }
        }

        public int PageIndex { get; set; }

        public int PageItemCount { get; set; }

        public int LastPageIndex { get; set; }

        public List<int> Pages{ get; set; }
    }
}
