/*
 * Wraps an initializing state runner and stops the chain on rejected platforms, in a fixed order:
 * an ARM or ARM64 processor, then a 32-bit operating system, then a Windows major version below
 * 10. On the first match it queues an error report through IErrorControls with a platform-specific
 * message and returns without calling the decoratee. The wrapped runner runs only when all three
 * checks pass. A failure to detect the processor is logged and treated as not ARM.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Processor;
using Foundation.Installer.Bootstrapper;
using Foundation.Installer.Bootstrapper.Automaton;
using Foundation.Installer.Bootstrapper.Automaton.Base;
using Foundation.Installer.Bootstrapper.Automaton.StateRunners;
using Foundation.Installer.Common.Logging;
using Suite.Installer.Bootstrapper.Properties.Aura;


namespace Suite.Installer.Bootstrapper.Automaton.StateRunners
{
    internal sealed class UnsupportedPlatformGuard : IInitializingInstallerStateRunner
    {
        private readonly IInitializingInstallerStateRunner _decoratee;
        private readonly IErrorControls _errorControls;
        private readonly ILogger _logger;
        private readonly IProcessorInfoProvider _processorInfoProvider;

        public UnsupportedPlatformGuard([NotNull] IInitializingInstallerStateRunner decoratee,
                                        [NotNull] IErrorControls errorControls,
                                        [NotNull] ILogger logger,
                                        [NotNull] IProcessorInfoProvider processorInfoProvider)
        {
            Check.NotNull(decoratee, nameof(decoratee));
            Check.NotNull(errorControls, nameof(errorControls));
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(processorInfoProvider, nameof(processorInfoProvider));

            _decoratee = decoratee;
            _errorControls = errorControls;
            _logger = logger;
            _processorInfoProvider = processorInfoProvider;
        }

        public async Task RunAsync(IStateBase<InstallerStage> state, object data, CancellationToken cancellationToken)
        {
            // Stays null when the enumeration yields nothing or throws, which leaves the decision
            // to the operating-system checks.
            ProcessorArchitecture? processorArchitecture = null;

            try
            {
                var processors = _processorInfoProvider.EnumerateProcessors(cancellationToken).ConfigureAwait(false);

                // Only the first processor reported is read; the break ends the enumeration after
                // it.
                await foreach (ProcessorUnit processorUnit in processors)
                {
                    processorArchitecture = processorUnit.Architecture;
                    _logger.Log("Detected processor architecture: {0}", processorArchitecture);
                    break;
                }
            }
            catch (Exception exception)
            {
                // Swallowing the exception keeps an unreadable processor list from blocking
                // installation.
                _logger.Log("Failed to detected processor architecture: {0}", exception);
            }

            // The pattern match is against the nullable value, so null falls through to the
            // operating-system checks.
            if (processorArchitecture is ProcessorArchitecture.Arm or ProcessorArchitecture.Arm64)
            {
#pragma warning disable CS4014 // fire and forget
                // The report is started without awaiting, so RunAsync returns at once and the
                // chain ends here. If the token is already cancelled, the report never runs.
                Task.Run(()
                        => _errorControls.ReportInstallerError(unchecked((int)0x80070661), // ERROR_INSTALL_PLATFORM_UNSUPPORTED
                                                               Resources.UnsupportedPlatform_ARM_Message,
                                                               Resources.UnsupportedPlatform_Group), cancellationToken);
#pragma warning restore CS4014

                return;
            }

            // Appends "(x64)" only on a 64-bit system; a 32-bit system logs its version with an
            // empty suffix before being rejected below.
            _logger.Log("Detected OS Version: {0} {1}", Environment.OSVersion,
                        Environment.Is64BitOperatingSystem ? "(x64)" : string.Empty);

            // A 32-bit process on 64-bit Windows still sees true here, so only a 32-bit operating
            // system is rejected.
            if (!Environment.Is64BitOperatingSystem)
            {
#pragma warning disable CS4014 // fire and forget
                Task.Run(()
                        => _errorControls.ReportInstallerError(unchecked((int)0x80070661), // ERROR_INSTALL_PLATFORM_UNSUPPORTED
                                                               Resources.UnsupportedPlatform_X32_Message,
                                                               Resources.UnsupportedPlatform_Group), cancellationToken);
#pragma warning restore CS4014

                return;
            }

            // Only the major number is compared: for example, 6.3 is rejected and 10.0 passes.
            if (Environment.OSVersion.Version.Major < 10)
            {
#pragma warning disable CS4014 // fire and forget
                Task.Run(()
                        => _errorControls.ReportInstallerError(unchecked((int)0x80070661), // ERROR_INSTALL_PLATFORM_UNSUPPORTED
                                                               Resources.UnsupportedPlatform_Win10_Message,
                                                               Resources.UnsupportedPlatform_Group), cancellationToken);
#pragma warning restore CS4014

                return;
            }

            // Reached only after all three platform checks pass.
            await _decoratee.RunAsync(state, data, cancellationToken).ConfigureAwait(false);
        }
    }
}
