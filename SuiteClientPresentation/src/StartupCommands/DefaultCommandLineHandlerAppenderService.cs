/*
 * Registers the default command line handler with the handler plugin register when its scope
 * initializes. It removes the handler again on Dispose by disposing the handle that Register
 * returned. The handler instance comes in through the constructor and is the one registered, so it
 * is shared with any other user of that composed instance.
 */
using System.Diagnostics.CodeAnalysis;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Suite.Client.StartupCommands;

namespace Suite.Client.Presentation.StartupCommands
{
    [SuppressMessage("Microsoft.Usage", "CA1812:InternalClassNeverInstantiated.Global")]
    internal sealed class DefaultCommandLineHandlerAppenderService :
        IContainerScopeService
    {
        private readonly IPluginRegister<ICommandLineHandler> _commandLineHandlerPluginRegister;
        /// <summary>
        /// This argument is stored without a null check, unlike the register. Whatever was passed
        /// in is what Initialize registers.
        /// </summary>
        private readonly DefaultCommandLineHandler _defaultCommandLineHandler;
        private readonly DisposableBag _disposable;

        public DefaultCommandLineHandlerAppenderService(
            IPluginRegister<ICommandLineHandler> commandLineHandlerPluginRegister,
            DefaultCommandLineHandler defaultCommandLineHandler)
        {
            Check.NotNull(commandLineHandlerPluginRegister, nameof(commandLineHandlerPluginRegister));

            _commandLineHandlerPluginRegister = commandLineHandlerPluginRegister;
            _defaultCommandLineHandler = defaultCommandLineHandler;
            _disposable = new DisposableBag(1);
        }

        public void Initialize()
        {
            // The registration handle is kept in the bag so that Dispose can undo this exact
            // registration.
            _disposable.Add(_commandLineHandlerPluginRegister.Register(_defaultCommandLineHandler));
        }

        public void Dispose()
        {
            _disposable.Dispose();
        }
    }
}
