using System;

namespace Calvotor.Sdk.Setup.Actions.IoC
{
    /// <summary>
    /// Base for modules that add registrations to a registrar in one call.
    /// </summary>
    public abstract class ServiceModule : IServiceModule
    {
        public abstract void Register(IServiceRegistrar registrar);

        /// <summary>
        /// Wraps a lambda as a module so callers need no subclass.
        /// </summary>
        public static IServiceModule Create(Action<IServiceRegistrar> action)
        {
            return new ActionModule(action);
        }

        private sealed class ActionModule : IServiceModule
        {
            public ActionModule(Action<IServiceRegistrar> action)
            {
                Action = action;
            }

            private Action<IServiceRegistrar> Action { get; }

            public void Register(IServiceRegistrar registrar)
            {
                Action(registrar);
            }
        }
    }
}
