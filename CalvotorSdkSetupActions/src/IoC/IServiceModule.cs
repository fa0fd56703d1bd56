namespace Calvotor.Sdk.Setup.Actions.IoC
{
    /// <summary>
    /// A set of registrations added to a registrar in one call.
    /// </summary>
    public interface IServiceModule
    {
        void Register(IServiceRegistrar registrar);
    }
}
