/*
 * Registers the installer's dialog services as singletons: the custom dialog presenter, a message
 * dialog service layered with a UI-thread decorator and a logging decorator, and the well-known
 * dialogs.
 */
using Foundation.Composition;
using Foundation.Sdk.Presentation.Composition;

namespace Foundation.Installer.Bootstrapper.Presentation.Dialogs
{
    internal sealed class InstallerDialogsComponent : ViewModelsComponent
    {
        protected override void OnRegister(ICompositionRegistrar registrar)
        {
            registrar.RegisterSingleton<ICustomDialogPresenter, CustomDialogPresenter>();

            registrar.RegisterSingleton<IMessageDialogService, MessageDialogService>();
            // Both decorators wrap IMessageDialogService, so consumers resolve the decorated chain
            // rather than MessageDialogService by itself.
            registrar.RegisterSingletonDecorator<IMessageDialogService, UIThreadedMessageDialogServiceDecorator>();
            registrar.RegisterSingletonDecorator<IMessageDialogService, LoggingDialogMessageDecorator>();

            registrar.RegisterSingleton<IWellKnownDialogs, DefaultWellKnownDialogs>();
        }
    }
}
