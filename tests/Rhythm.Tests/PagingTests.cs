/*
 * Checks how page-based and offset-based pagination turn their inputs into skip and take counts,
 * how a maximum caps the take, and which inputs are rejected.
 */
using System;
using Rhythm.Data;
using Xunit;

namespace Rhythm.Tests
{
    public class PagingTests
    {
        [Fact]
        public void PagingPaginationTurnsPagesIntoOffsetsCappedAtTheMaximum()
        {
            // Page 3 of 20 skips the two earlier pages: (3 - 1) * 20 = 40 rows.
            var page = new PagingPagination(3, 20);
            Assert.Equal(40, page.SkipCount);
            Assert.Equal(20, page.TakeCount);

            // The third argument sets the maximum, so a requested size of 5000 is cut to 1000.
            var capped = new PagingPagination(1, 5000, 1000);
            Assert.Equal(1000, capped.TakeCount);
            Assert.Equal(1000, capped.MaxTakeCount);

            // A copy of an offset keeps the 1-based page, and its page size can be set.
            var copy = new PagingPagination(new Pagination(40, 20));
            Assert.Equal(3, copy.PageNumber);
            copy.PageSize = 50;
            Assert.Equal(50, copy.TakeCount);

            // A page size of zero throws, and so does an offset pagination that takes zero rows.
            Assert.Throws<ArgumentException>(() => new PagingPagination(1, 0));
            Assert.Throws<ArgumentException>(() => new Pagination(0, 0));
        }
    }
}
