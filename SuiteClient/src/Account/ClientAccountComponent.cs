/*
 * Registers the account services with the composition container, most of them as singletons under
 * their interface. DependentUsersService and AuthStateSynchronizer are also appended to the
 * IContainerScopeService collection, so they are resolved as members of that collection as well.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Suite.Common;

namespace Suite.Client.Account
{
    internal sealed class ClientAccountComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // One implementation type registered under both IAuthControlService and
            // IAuthStateService; the latter is the interface that AuthStateSynchronizer and
            // CohortDependantFetures consume.
            registrar.RegisterSingleton<IAuthControlService, IAuthStateService, AuthControlService>();
            registrar.RegisterSingleton<IProfileInfoService, ProfileInfoService>();
            registrar.RegisterSingleton<IUserInfo, UserInfo>();
            registrar.RegisterSingleton<IEliteStatusService, EliteStatusService>();
            registrar.RegisterSingleton<IActivationService, ActivationService>();
            registrar.RegisterSingleton<IEmailValidationService, EmailValidationService>();
            registrar.RegisterSingleton<IEliteDeviceHashService, EliteDeviceHashService>();
            registrar.RegisterSingleton<IIdentityService, IdentityService>();
            registrar.RegisterSingleton<ITotalCleanerService, TotalCleanerService>();

            registrar.RegisterSingleton<IDependentUsersService, DependentUsersService>();
            registrar.AppendToSingletonCollection<IContainerScopeService, DependentUsersService>();

            // AuthStateSynchronizer has no interface registration of its own; this collection
            // entry is its only registration here.
            registrar.AppendToSingletonCollection<IContainerScopeService, AuthStateSynchronizer>();

            registrar.RegisterSingleton<ISuiteEnvironmentProvider, SuiteEnvironmentService>();
        }
    }
}
