using System.Collections.Generic;
using System.Linq;
using Foundation.Common.Collections;
using Xunit;

namespace Program.Tests.Common
{
    public class ObservableCollectionTests
    {
        [Fact]
        public void AFilteredSortedListFollowsItsSource()
        {
            var source = new ObservableList<int> { 5, 1, 8, 3 };
            // The result stays live and follows later changes of source rather than copying it.
            var list = source.Filter(n => n > 2).OrderByDescending(n => n);
            Assert.Equal(new[] { 8, 5, 3 }, list);

            source.Add(4);
            source.Add(0);
            source.Remove(8);
            // 4 falls between 5 and 3, 0 fails the filter, and removing 8 takes it out.
            Assert.Equal(new[] { 5, 4, 3 }, list);
        }

        [Fact]
        public void AGroupIsMadeAgainWhenItsItemsChangeAndTheOldOneIsLetGo()
        {
            var source = new ObservableList<string> { "apple", "avocado", "banana" };
            var removed = new List<string>();
            var groups = source.GroupBy(item => item[0], group => string.Join(",", group), removed.Add, false);
            Assert.Equal(new[] { "apple,avocado", "banana" }, groups);

            source.Add("blueberry");
            Assert.Equal(new[] { "apple,avocado", "banana,blueberry" }, groups);
            // Adding blueberry makes the 'b' group again and hands its old value to removed. The
            // 'a' group is left alone.
            Assert.Equal(new[] { "banana" }, removed);

            ((System.IDisposable)groups).Dispose();
            // Disposing lets go of every current group, in group order.
            Assert.Equal(new[] { "banana", "apple,avocado", "banana,blueberry" }, removed);
        }
    }
}
