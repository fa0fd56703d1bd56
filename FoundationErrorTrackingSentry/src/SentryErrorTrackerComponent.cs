using Foundation.Composition;

namespace Foundation.ErrorTracking.Sentry;

/// <summary>
/// Registers a <see cref="SentryErrorTracker"/> as one of the
/// <see cref="IErrorTracker"/> singletons.
/// </summary>
public abstract class SentryErrorTrackerComponent : Composition.ICompositionComponent
{
    /// <inheritdoc />
    public virtual void Register( Composition.ICompositionRegistrar registrar )
    {
        // The meaning of the two boolean arguments is defined by the registrar, so check its
        // signature before changing them.
        registrar.AppendToSingletonCollection<IErrorTracker, SentryErrorTracker>( false, true );
    }
}
