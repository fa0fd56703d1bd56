using System;
using System.Collections.Immutable;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Calvotor.Abstractions;
using Calvotor.Abstractions.OnDemandScan;
using Calvotor.Abstractions.Quarantine;
using Calvotor.Abstractions.Update;
using Calvotor.Abstractions.Whitelist;
using Calvotor.Aura;
using Calvotor.Aura.Communicator.Communication.Models;
using Foundation.Common;
using Foundation.Composition;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Program.Tests.Engine
{
    /// <summary>
    /// Classes in this collection share one EngineFixture, and xUnit runs tests within a collection
    /// one at a time, so they never act on the engine at once.
    /// </summary>
    [CollectionDefinition(Name)]
    public sealed class EngineCollection : ICollectionFixture<EngineFixture>
    {
        public const string Name = "Engine";
    }

    /// <summary>
    /// The engine's jobs on a folder holding the antivirus test file and a clean file: the
    /// on-demand scan, the quarantine and its restore, and the on-access verdict.
    /// </summary>
    [Collection(EngineCollection.Name)]
    public sealed class EngineTests : IDisposable
    {
        /// <summary>
        /// The standard antivirus test file's content.
        /// </summary>
        private const string Eicar = @"X5O!P%@AP[4\PZX54(P^)7CC)7}$EICAR-STANDARD-ANTIVIRUS-TEST-FILE!$H+H*";

        // The driver's file access kinds (TypeOfCall) and the callback's answers (ScanResult).
        private const uint Create = 0x0015;
        /// <summary>
        /// The callback's answer that lets the access go ahead.
        /// </summary>
        private const int AccessGranted = 0;
        /// <summary>
        /// The callback's answer that refuses the access.
        /// </summary>
        private const int AccessDenied = 1;

        /// <summary>
        /// Upper bound on waiting for an engine event before the test fails instead of hanging.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(1);

        private readonly EngineFixture _engine;
        private readonly string _folder;
        private readonly string _testFile;
        private readonly string _cleanFile;

        /// <summary>
        /// Each test gets its own randomly named folder under the fixture's folder, so leftovers
        /// from one test never meet another.
        /// </summary>
        public EngineTests(EngineFixture engine)
        {
            _engine = engine;
            _folder = Path.Combine(engine.Folder, Path.GetRandomFileName());
            Directory.CreateDirectory(_folder);
            _testFile = Path.Combine(_folder, "eicar.com");
            _cleanFile = Path.Combine(_folder, "clean.txt");
            File.WriteAllText(_testFile, Eicar);
            File.WriteAllText(_cleanFile, "nothing to see here");
        }

        public void Dispose()
        {
            // Deleted recursively, taking with it any file the test restored or added.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task ScanReportsTheTestFileQuarantinesItAndItsRestoreWhitelistsIt()
        {
            var events = _engine.Container.GetInstance<IOnDemandScanEvents>();
            // The source is completed with TrySetResult, so a second completion event is ignored
            // rather than throwing.
            var completed = new TaskCompletionSource<OnDemandScanDetailsEventArgs>();
            EventHandler<OnDemandScanDetailsEventArgs> onCompleted = (_, e) => completed.TrySetResult(e);
            // The handler is attached before the scan starts so a fast completion is not missed,
            // and removed in the finally block because the container outlives the test.
            events.Completed += onCompleted;
            try
            {
                await _engine.Container.GetInstance<IOnDemandScanControls>().StartAsync(ImmutableList.Create(_folder));
                Assert.Same(completed.Task, await Task.WhenAny(completed.Task, Task.Delay(Timeout)));
                var scan = await completed.Task;

                // Both files are scanned and only the test file counts as a threat.
                Assert.Equal(2, scan.Scanned);
                Assert.Equal(1, scan.Threats);
            }
            finally
            {
                events.Completed -= onCompleted;
            }

            var quarantine = _engine.Container.GetInstance<IQuarantineContents>();
            // The quarantine may fill after the scan reports completion, so its list is polled
            // rather than read at once.
            EngineFixture.WaitFor(() => quarantine.Items.Any(x => x.File.Name == _testFile));
            var item = quarantine.Items.Single(x => x.File.Name == _testFile);
            // The quarantined test file is gone from its folder while the clean file stays.
            Assert.False(File.Exists(_testFile));
            Assert.True(File.Exists(_cleanFile));

            _engine.Container.GetInstance<IQuarantineControls>().Revert(new[] { item.Id });
            // The restore is done when the file is back and its item has left the quarantine; both
            // are awaited.
            EngineFixture.WaitFor(() => File.Exists(_testFile) && quarantine.Items.All(x => x.Id != item.Id));

            Assert.Equal(Eicar, File.ReadAllText(_testFile));
            // Restoring adds a file whitelist entry whose pattern is the restored path, which
            // keeps the file from being quarantined again.
            Assert.Contains(_engine.Container.GetInstance<IWhitelistContents>().Contents, x => x.Pattern == _testFile && x.Type == WhitelistItemType.File);
        }

        [Fact]
        public void OnAccessOpeningOfTheTestFileIsDeniedAndOfACleanFileGranted()
        {
            // The same process and access kind are used for both files, so only the file's content
            // decides the answer.
            Assert.Equal(AccessDenied, DriverRaiseNotification(_testFile, "/usr/bin/cat", 4242, Create));
            Assert.Equal(AccessGranted, DriverRaiseNotification(_cleanFile, "/usr/bin/cat", 4242, Create));

            // The denied file goes on to the quarantine.
            EngineFixture.WaitFor(() => !File.Exists(_testFile));
            // Only the denied file is moved; the granted one stays.
            Assert.True(File.Exists(_cleanFile));
        }

        [Fact]
        public async Task AnUpdateThatFindsNothingNewerCompletesWithNothingUpdated()
        {
            // The engine stand-in's live update always finds its signatures up to date.
            var updater = _engine.Container.GetInstance<IEngineUpdater>();
            var completed = new TaskCompletionSource<EngineUpdateCompletedEventArgs>();
            EventHandler<EngineUpdateCompletedEventArgs> onCompleted = (_, e) => completed.TrySetResult(e);
            updater.UpdateCompleted += onCompleted;
            try
            {
                // The update is started with an internal trigger, and completion is read from the
                // updater's event, attached beforehand and removed afterwards.
                await _engine.Container.GetInstance<IEngineUpdaterControls>().UpdateAsync(new Reason("Engine test update", Reason.ReasonTrigger.Internal));
                Assert.Same(completed.Task, await Task.WhenAny(completed.Task, Task.Delay(Timeout)));

                Assert.False((await completed.Task).Updated);
            }
            finally
            {
                updater.UpdateCompleted -= onCompleted;
            }
        }

        [Fact]
        public void AQuarantineMoveWhoseFolderCannotBeMadeFails()
        {
            // A file stands where the quarantine folder would be made.
            var blocker = Path.Combine(_folder, "quarantine");
            // The blocker is a file, so no folder can be made at that path.
            File.WriteAllText(blocker, string.Empty);
            // The internal type is built with a typed null logger and the real file system, so the
            // move touches the disk.
            var operations = Engine("Calvotor.Scanner.Quarantine.QuarantineFileOperations", Logger("Calvotor.Scanner.Quarantine.QuarantineFileOperations"), new FileSystem());

            // The target lies inside the blocker, so making its parent folder fails before any
            // move.
            var result = Call(operations, "AddFile", _cleanFile, Path.Combine(blocker, Guid.NewGuid().ToString("D")));

            // The result is an internal enum and is compared by its name.
            Assert.Equal("FailureMoveFailed", result.ToString());
            // The failed move leaves the source file in place.
            Assert.True(File.Exists(_cleanFile));
        }

        [Fact]
        public void AWaiterGoingOnFromAFinishedDeferredScanStartsItsResultHandling()
        {
            var moderator = Engine("Calvotor.Aura.Scanner.OnAccessScan.OnAccessScanModerator", Logger("Calvotor.Aura.Scanner.OnAccessScan.OnAccessScanModerator"));
            var item = Engine("Calvotor.Aura.Scanner.FileScanItem", _cleanFile, ScannerCallType.DeferScanOnClose);
            var result = Engine("Calvotor.Aura.Scanner.FileScanResult", ScanFileResult.Success, new AvFileInfo(_cleanFile, AvFileType.RealTime), new AvMalwareInfo[0]);
            // The second slot receives the out argument, the task handed out for the deferred
            // scan.
            var arguments = new[] { item, null };
            // The item must be added and then started as deferred before ending it can complete
            // the task.
            Assert.True((bool)Call(moderator, "TryAddDeferred", arguments));
            Assert.True((bool)Call(moderator, "TryStartDeferred", item));

            // The scan's waiter goes on inline when the result is set, as an awaiting caller does.
            bool? handling = null;
            ((Task)arguments[1]).ContinueWith(_ => handling = (bool)Call(moderator, "TryStartScanResultHandling", result), TaskContinuationOptions.ExecuteSynchronously);
            // Ending the deferred scan sets the result, which runs the continuation on this thread
            // before the call returns.
            Call(moderator, "EndDeferred", item, result);

            // handling stays null if the continuation never ran, and Assert.True fails on null as
            // well as on false.
            Assert.True(handling);
        }

        /// <summary>
        /// The on-access driver stand-in's entry for a file access it sees.
        /// </summary>
        [DllImport("Calvotor.Sdk.OnAccess.DriverCommunication.dll", CharSet = CharSet.Unicode)]
        private static extern int DriverRaiseNotification(string fileName, string processName, uint processId, uint callType);

        /// <summary>
        /// An instance of one of the engine's internal types.
        /// </summary>
        private static object Engine(string type, params object[] arguments) =>
            Activator.CreateInstance(typeof(AvAuraComponent).Assembly.GetType(type, true), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, arguments, null);

        /// <summary>
        /// A NullLogger of the internal type's own generic form, since the engine's internal
        /// constructors ask for that exact logger type.
        /// </summary>
        private static object Logger(string type) =>
            Activator.CreateInstance(typeof(NullLogger<>).MakeGenericType(typeof(AvAuraComponent).Assembly.GetType(type, true)));

        /// <summary>
        /// Calls a public method of an internal type; the out arguments come back in the array.
        /// </summary>
        private static object Call(object target, string method, params object[] arguments)
        {
            // A match needs the name and parameter count, and each argument must be null, fit the
            // parameter's type, or meet a parameter with an element type as by-ref out parameters
            // have; Single throws on no match or on several.
            var found = target.GetType().GetMethods().Single(x => x.Name == method && x.GetParameters().Length == arguments.Length
                && x.GetParameters().Zip(arguments, (p, a) => a == null || p.ParameterType.GetElementType() != null || p.ParameterType.IsInstanceOfType(a)).All(y => y));
            try
            {
                // Invoke writes out arguments back into the array, which is how callers read them.
                return found.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                // The reflection wrapper is dropped so the test sees the engine's own exception.
                throw e.InnerException!;
            }
        }
    }
}
