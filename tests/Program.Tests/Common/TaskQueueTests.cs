using System.Collections.Concurrent;
using System.Threading.Tasks;
using Foundation.Common.Threading;
using Xunit;

namespace Program.Tests.Common
{
    public class TaskQueueTests
    {
        [Fact]
        public async Task TasksRunOneAfterAnotherInTheOrderEnqueued()
        {
            var queue = TaskQueueFactory.CreateWithLogging("Test", out var ownership);
            using (ownership)
            {
                var order = new ConcurrentQueue<string>();
                var firstMayEnd = new TaskCompletionSource<bool>();

                // The first task holds until firstMayEnd is set. A later task that ran alongside
                // it would show up in order before "first ended".
                var first = queue.Enqueue(async () =>
                {
                    order.Enqueue("first started");
                    await firstMayEnd.Task.ConfigureAwait(false);
                    order.Enqueue("first ended");
                });
                var second = queue.Enqueue(() => order.Enqueue("second"));
                var third = queue.Enqueue(() => order.Enqueue("third"));

                // The later tasks wait for the first, however long it takes.
                await Task.Delay(100);
                // After 100 ms only the first has started, and the others are still waiting behind
                // it.
                Assert.Equal(new[] { "first started" }, order);

                firstMayEnd.SetResult(true);
                await Task.WhenAll(first, second, third);

                Assert.Equal(new[] { "first started", "first ended", "second", "third" }, order);
            }
        }

        [Fact]
        public async Task AFailedTaskDoesNotStopTheNextOne()
        {
            var queue = TaskQueueFactory.CreateWithLogging("Test", out var ownership);
            using (ownership)
            {
                // The throw comes out through the returned task, not from Enqueue itself.
                var failed = queue.Enqueue(() => throw new System.InvalidOperationException("broken"));
                var next = queue.Enqueue(() => 42);

                await Assert.ThrowsAsync<System.InvalidOperationException>(() => failed);
                // The next task still runs after the failure and gives its value.
                Assert.Equal(42, await next);
            }
        }
    }
}
