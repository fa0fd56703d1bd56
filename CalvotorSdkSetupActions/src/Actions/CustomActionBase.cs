/*
 * Shared frame for the installer actions. Execute logs a start entry, runs the subclass's
 * ExecuteCore, logs the result, and turns any exception into ActionResult.Failure, so callers get
 * a result rather than an exception. Subclasses read installer properties through TryGetProperty,
 * which treats blank values as absent.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Deployment.WindowsInstaller;

namespace Calvotor.Sdk.Setup.Actions.Actions
{
    public abstract class CustomActionBase: ICustomAction
    {
        private readonly IPropertiesResolver _propertiesResolver;

        protected CustomActionBase(ILogger logger, IPropertiesResolver propertiesResolver)
        {
            // GetType() returns the runtime type even inside the base constructor, so a
            // CleanupExecutionFolderAction instance reports "CleanupExecutionFolderAction".
            OperationName = GetType().Name;
            Logger = logger;
            _propertiesResolver = propertiesResolver;
        }

        public virtual string OperationName { get; }
        protected ILogger Logger { get; }

        public ActionResult Execute()
        {
            Logger.Log("Start");
            try
            {
                var actionResult = ExecuteCore();
                Logger.Log("End: {0}", actionResult);
                return actionResult;
            }
            catch (System.Exception ex)
            {
                // Exceptions from ExecuteCore are logged with their full text and are not
                // rethrown.
                Logger.Log("Unhandled exception: {0}", ex);
                return ActionResult.Failure;
            }
        }
        
        protected abstract ActionResult ExecuteCore();
        
        protected bool TryGetProperty(string propertyName, [MaybeNullWhen(false)] out string value)
        {
            value = _propertiesResolver[propertyName];
            // Null, empty and whitespace-only values all count as missing. The out value still
            // holds whatever the resolver returned, which is why it may be null when the method
            // returns false.
            if (string.IsNullOrWhiteSpace(value))
            {
                Logger.Log("Failed to get property {0} is empty", propertyName);
                return false;
            }
            return true;
        }
    }
}
