using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

using Foundation.Common;
using Foundation.Common.Threading;

using NLog;

namespace Foundation.Networking.Web
{
    /// <summary>
    /// Base for services that look up public IP details; concurrent callers of
    /// GetIPInformationAsync share one in-flight lookup through TaskJoint.
    /// </summary>
    internal abstract class IPInformationServiceBase : IIPInformationService, IDisposable, IAsyncDisposable
    {
        #region Protected Constants

        /// <summary>
        ///   Represents the hostname used to determine the IP information.
        /// </summary>
        protected const string HostName = "addresslookup.example";

        #endregion

        #region Private Static Readonly Fields

        /// <summary>
        ///   Represents the NLog logger for <see cref="IPInformationServiceBase"/>.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Represents the default <see cref="IPInformation"/> instance.
        /// </summary>
        protected static readonly IPInformation DefaultIPInformation = new IPInformation();

        #endregion

        #region Private Readonly Fields

        /// <summary>
        /// Represents a <see cref="System.Random"/> instance for <see cref="CreateRelativeRequestUri"/>.
        /// </summary>
        private readonly Random RandomNumberGenerator = new Random();

        /// <summary>
        /// Represents the base IP information endpoint: the PlatformBackendUrl setting when it is set.
        /// </summary>
        private readonly Uri BaseIpInfoUri = Foundation.ServiceDiscovery.PlatformBackendSetting.TryGetUrl(out var backendUrl) ? backendUrl : new Uri(Uri.UriSchemeHttps + Uri.SchemeDelimiter + HostName + "/");

        /// <summary>
        ///   Represents the managed <see cref="TaskJointExt{T}"/> instance for <see cref="GetIPInformationAsync"/>.
        /// </summary>
        private readonly TaskJointExt<IPInformation> TaskJoint;

        /// <summary>
        ///   Represents the <see cref="Type"/> instance for this type instance.
        /// </summary>
        private readonly Type ThisType;

        #endregion

        #region Protected Constructors

        public IPInformationServiceBase()
        {
            ThisType = GetType();
            // ExecuteAsync is the single lookup body that TaskJoint runs for all callers that join
            // the same request.
            TaskJoint = new TaskJointExt<IPInformation>(ExecuteAsync, false);
        }

        #endregion

        #region Protected Properties

        protected Uri BaseIpInfoEndpoint
        {
            get { return BaseIpInfoUri; }
        }

        #endregion

        #region Protected Abstract Methods

        /// <summary>
        /// Implementations must not return DefaultIPInformation on success; ExecuteAsync compares
        /// by reference and treats that instance as a failed lookup.
        /// </summary>
        protected abstract Task<IPInformation> RequestIPInformationAsync(CancellationToken cancellationToken);

        #endregion

        #region Public Methods

        public virtual void Dispose()
        {
            TaskJoint.Dispose();
        }

        public virtual async ValueTask DisposeAsync()
        {
            await TaskJoint.DisposeAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Callers arriving while a lookup is running get that lookup's result or exception instead
        /// of starting another request.
        /// </summary>
        public async Task<IIPInformation> GetIPInformationAsync(CancellationToken cancellationToken)
        {
            var result = await TaskJoint.ExecuteAsync(cancellationToken).ConfigureAwait(false);

            return result;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Creates the next relative request <see cref="Uri"/> instance.
        /// </summary>
        /// <returns>
        /// The combined and fully-qualified relative request <see cref="Uri"/> to be used.
        /// </returns>
        protected Uri CreateRelativeRequestUri()
        {
            // The random query value makes each request URI differ, e.g. "?_=12345", so cached
            // responses are not reused.
            var requestUri = string.Format(CultureInfo.InvariantCulture, @"{0}?_={1}", HostName, RandomNumberGenerator.Next());
            var uri = new Uri(requestUri, UriKind.Relative);
            return uri;
        }

        #endregion

        #region Private Methods

        private async Task<IPInformation> ExecuteAsync(CancellationToken cancellationToken)
        {
            Logger.Trace(CultureInfo.InvariantCulture, "Getting IP information (using '{0}') ...",
                ThisType.Name);

            try
            {
                var result = await RequestIPInformationAsync(cancellationToken).ConfigureAwait(false);

                // Reference comparison: only the shared DefaultIPInformation instance is rejected,
                // not an equal but separate instance.
                if (result == DefaultIPInformation)
                {
                    throw new InvalidOperationException(@"No valid IP information could be retrieved.");
                }

                Logger.Info(CultureInfo.InvariantCulture, "Got IP information using '{0}'.",
                    ThisType.Name, result);

                return result;
            }
            catch (OperationCanceledException)
            {
                Logger.Trace(CultureInfo.InvariantCulture, "Getting IP information (using '{0}') was cancelled.",
                    ThisType.Name);

                throw;
            }
            catch (Exception ex)
            {
                Logger.Trace(CultureInfo.InvariantCulture, "Getting IP information (using '{0}') has failed: {1}",
                    ThisType.Name, ex.Message);

                // Failures are only traced here and rethrown; the caller decides whether to try
                // another service.
                throw;
            }
        }

        #endregion
    }
}
