using System.IO;
using Foundation.Common.IO.Caching;
using Xunit;

namespace Program.Tests.Common
{
    public class PathsCacheTests
    {
        [Fact]
        public void AFileComesBackAsTheSamePathFromItsSegments()
        {
            // The on-demand scan queues the segments and joins them back into the path it scans: a
            // path from the root (such as /tmp/... on Unix) must keep its root.
            var path = Path.Combine(Path.GetTempPath(), "scan", "file.txt");
            using (var cache = PathsCache.Create())
            {
                Assert.True(cache.TryCreateFileByPath(path, out var segments, out _));
                Assert.Equal(path, string.Join(Path.DirectorySeparatorChar.ToString(), segments));

                // The same file a second time is not added again.
                Assert.False(cache.TryCreateFileByPath(path, out _, out _));
            }
        }
    }
}
