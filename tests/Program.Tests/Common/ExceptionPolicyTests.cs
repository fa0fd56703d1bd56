using System;
using System.Threading.Tasks;
using Foundation.Common.Diagnostics;
using Foundation.Common.Threading;
using Xunit;

namespace Program.Tests.Common
{
    public class ExceptionPolicyTests
    {
        [Fact]
        public async Task AnExceptionOfAQueuedTaskReachesThePolicysHandler()
        {
            var exception = new InvalidOperationException("broken");
            var reported = new TaskCompletionSource<ExceptionInfo>();
            // The handler is global, so it matches on this exact exception instance and ignores
            // reports from anything else. TrySetResult is used because a second report must not
            // throw.
            Action<ExceptionInfo> handler = info =>
            {
                if (ReferenceEquals(info.ExceptionObject, exception))
                {
                    reported.TrySetResult(info);
                }
            };

            // The handler and the queue are global or shared, so the finally takes both down even
            // when an assert fails.
            ExceptionManager.AddExceptionHandler(handler);
            var queue = TaskQueueFactory.CreateWithLogging("Test", out var ownership);
            try
            {
                // EnqueueSafe never faults: what the task throws goes to ExceptionPolicy instead.
                await queue.EnqueueSafe(() => Task.FromException(exception));

                // There is no timeout here: if the report never reaches the handler, the test
                // hangs rather than fails.
                var info = await reported.Task;
                Assert.Equal(ExceptionPath.Reported, info.Path);
                Assert.Equal("broken", info.Message);
            }
            finally
            {
                ownership.Dispose();
                ExceptionManager.RemoveExceptionHandler(handler);
            }
        }

        [Fact]
        public void APreviewerThatCancelsKeepsTheExceptionFromTheHandlers()
        {
            var exception = new InvalidOperationException("expected");
            var handled = false;
            Action<ExceptionInfo> handler = info => handled |= ReferenceEquals(info.ExceptionObject, exception);
            // |= keeps a cancel already set for another exception and cancels only this test's
            // one.
            EventHandler<PreviewExceptionEventArgs> previewer = (_, e) => e.Cancel |= ReferenceEquals(e.Info.ExceptionObject, exception);

            ExceptionManager.AddExceptionHandler(handler);
            ExceptionManager.PreviewException += previewer;
            try
            {
                ExceptionPolicy.ReportException(exception);
                Assert.False(handled);
            }
            finally
            {
                ExceptionManager.PreviewException -= previewer;
                ExceptionManager.RemoveExceptionHandler(handler);
            }
        }
    }
}
