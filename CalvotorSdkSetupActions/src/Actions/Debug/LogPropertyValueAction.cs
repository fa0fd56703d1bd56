/*
 * Logs the current value of one or more properties. PropertyName holds the property names,
 * separated by semicolons, and it is the only required input.
 */
using System;
using System.ComponentModel.Composition;
using Calvotor.Sdk.Setup.Actions;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions.Debug { 
    [Export(typeof(ICustomAction))]
    [ExportMetadata("Name", "LogPropertyValue")]
    internal class LogPropertyValueAction : CustomActionBase
    {
        private readonly ILogger _logger;
        private readonly IPropertiesResolver _propertiesResolver;

        public LogPropertyValueAction(
            ILogger logger, 
            IPropertiesResolver propertiesResolver) : base(logger, propertiesResolver)
        {
            _logger = logger;
            _propertiesResolver = propertiesResolver;
        }

        protected override ActionResult ExecuteCore()
        {
            if (!TryGetProperty("PropertyName", out string propertyName))
            {
                return ActionResult.Failure;
            }
            // For example, "A;B" logs two lines, one per name. A trailing or doubled semicolon
            // yields an empty name, which is still looked up and logged.
            foreach (string propertyNameValue in propertyName.Split(';'))
            {
                _logger.Log("Property {0} has value '{1}'", propertyNameValue, _propertiesResolver[propertyNameValue]);
            }

            return ActionResult.Success;
        }
    }
}
