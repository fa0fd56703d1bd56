/*
 * Composition component that registers SystemDialogFactory as a singleton for
 * ISystemDialogFactory, so the container hands out one shared factory.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Presentation.Dialogs;

namespace Suite.Client.Presentation.Views.Dialogs;

/// <summary>
///     Registers the system dialog factory.
/// </summary>
public sealed class SystemDialogsComponent
    : ICompositionComponent
{
    /// <inheritdoc />
    public void Register (ICompositionRegistrar registrar)
    {
        Check.NotNull (registrar, nameof (registrar));

        registrar.RegisterSingleton<ISystemDialogFactory, SystemDialogFactory> ();
    }
}
