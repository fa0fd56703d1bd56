/*
 * Prefixes each message with the operation name of the action registered in the container, then
 * writes it through ISession, which adds its own time prefix.
 */
using Calvotor.Sdk.Setup.Actions.Actions;
using Calvotor.Sdk.Setup.Actions.IoC;

namespace Calvotor.Sdk.Setup.Actions
{
    internal sealed class SessionLogger : ILogger
    {
        private readonly ISession _session;
        private readonly IServiceRegistry _serviceRegistry;

        public SessionLogger(ISession session, IServiceRegistry serviceRegistry)
        {
            _session = session;
            _serviceRegistry = serviceRegistry;
        }

        public void Log(string format, params object[] args)
        {
            _session.Log($"{GetOperationName()}: {format}", args);
        }

        public void Log(string message)
        {
            _session.Log($"{GetOperationName()}: {message}");
        }

        /// <summary>
        /// The action is looked up in the registry on every log call. If it resolves to null, the
        /// message becomes "ERROR (NO OPERATION NAME): text".
        /// </summary>
        private string GetOperationName() 
            => _serviceRegistry.GetInstance<ICustomAction>()?.OperationName ?? "ERROR (NO OPERATION NAME)";
    }
}
