/*
 * Supplies release details to the Sentry error tracker by reading them from the injected product
 * instance: the project name, the version and an environment label.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Foundation.Annotations;
using Foundation.ErrorTracking.Sentry;
using Foundation.Sdk;

namespace Suite.Diagnostics.Sentry
{
    [SuppressMessage(RuleCategories.AsynchronousUsageRules, "VSTHRD200:Async method name must end with 'Async'", Justification = "Required interface implementation")]
    [Export(typeof(ISentryRelease))]
    internal class SentryRelease : ISentryRelease
    {
        private readonly IProductInstance _productInstance;

        [ImportingConstructor]
        public SentryRelease(IProductInstance productInstance)
        {
            Check.NotNull(productInstance, nameof(productInstance));

            _productInstance = productInstance;
        }

        public string ProjectName => _productInstance.PrimaryCanonicalName;

        public Version Version => _productInstance.Version;

        /// <summary>
        /// Only two labels are possible: a test build reports "test" and every other build reports
        /// "production"; for example, IsTestBuild false gives "production".
        /// </summary>
        public string Environment => _productInstance.IsTestBuild ? "test" : "production";
    }
}
