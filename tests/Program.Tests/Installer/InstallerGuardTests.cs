using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Common.Processor;
using Foundation.Installer.Bootstrapper;
using Foundation.Installer.Common.Logging;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Suite.Installer.Bootstrapper.Automaton.StateRunners;
using Xunit;
using Aura = Suite.Installer.Bootstrapper.Properties.Aura;

namespace Program.Tests.Installer
{
    public class InstallerGuardTests
    {
        [Fact]
        public async Task ArmProcessorIsRefusedBeforeDetection()
        {
            // The guard wraps the initializing runner and sees only an ARM64 processor.
            var machine = new InstallerMachine(LaunchAction.Install, installed: false,
                decorateInitializing: (runner, errors) => new UnsupportedPlatformGuard(runner, errors, new LazyLogger(), new ArmProcessors()));

            Assert.Equal(InstallerStage.Error, await machine.RunAsync());
            // Detect never ran, so the refusal comes before detection.
            Assert.False(machine.Detected);
            // The error carries the guard's code and the ARM message from its resources.
            Assert.Equal(unchecked((int)0x80070661), machine.Errors.ErrorData!.ErrorCode);
            Assert.Equal(Aura.Resources.UnsupportedPlatform_ARM_Message, machine.Errors.ErrorData.ErrorDescription);
        }

        [Theory]
        [InlineData("3.1.9", InstallerStage.Error)]
        [InlineData("3.2.0", InstallerStage.Finished)]
        public async Task UpgradeFromVersionOlderThan320IsRefused(string installedVersion, InstallerStage expected)
        {
            // 3.1.9 is refused and 3.2.0 accepted, so 3.2.0 itself is the lowest version let
            // through; only an accepted run reaches Apply.
            var machine = new InstallerMachine(LaunchAction.Install, installed: true, relatedBundleVersion: Version.Parse(installedVersion),
                decorateProcessing: (runner, detectResult, errors) => new UpgradeGuard(runner, detectResult, errors));

            Assert.Equal(expected, await machine.RunAsync());
            Assert.Equal(expected == InstallerStage.Finished, machine.Applied);
            if (expected == InstallerStage.Error)
            {
                Assert.Equal(-2, machine.Errors.ErrorData!.ErrorCode);
            }
        }

        private sealed class ArmProcessors : IProcessorInfoProvider
        {
            public async IAsyncEnumerable<ProcessorUnit> EnumerateProcessors([EnumeratorCancellation] CancellationToken cancellationToken)
            {
                // Yields once so the processors arrive after an asynchronous step rather than
                // synchronously on the first MoveNextAsync.
                await Task.Yield();
                yield return new ProcessorUnit("ARM64 processor", ProcessorArchitecture.Arm64);
            }
        }
    }
}
