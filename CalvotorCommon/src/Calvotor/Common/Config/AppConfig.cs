using System;
using Foundation.Annotations;

namespace Calvotor.Common.Config
{
    /// <summary>
    ///     Holds the common configuration values for the application.
    /// </summary>
    public sealed class AppConfig
    {
        /// <summary>
        ///     Initializes an instance of the <see cref="AppConfig"/> class.
        /// </summary>
        /// <param name="brandName">Name of the brand.</param>
        /// <param name="stageName">Name of the stage.</param>
        public AppConfig([NotNull] string brandName, [NotNull] string stageName)
        {
            BrandName = Check.NotEmpty(brandName, nameof(brandName));
            StageName = Check.NotEmpty(stageName, nameof(stageName));

            // Case-insensitive, so "production" also counts. A stage name other than the three
            // leaves all flags false.
            IsDevelopmentStage = string.Equals(StageName, "Development", StringComparison.OrdinalIgnoreCase);
            IsProductionStage = string.Equals(StageName, "Production", StringComparison.OrdinalIgnoreCase);
            IsTestStage = string.Equals(StageName, "Test", StringComparison.OrdinalIgnoreCase);
            // Must run after StageName and IsProductionStage are set, because GetRemoteConfigUri
            // reads both.
            RemoteConfigUri = GetRemoteConfigUri();
            Platform = "Win";
        }

        /// <summary>
        ///     The brand name.
        /// </summary>
        [NotNull]
        public string BrandName { get; }

        /// <summary>
        ///     The stage name.
        /// </summary>
        /// <remarks>Either Development, Test or Production.</remarks>
        [NotNull]
        public string StageName { get; }

        /// <summary>
        ///     Gets a value indicating whether this is the development stage.
        /// </summary>
        public bool IsDevelopmentStage { get; }

        /// <summary>
        ///     Gets a value indicating whether this is the production stage.
        /// </summary>
        public bool IsProductionStage { get; }

        /// <summary>
        ///     Gets a value indicating whether this is the test stage.
        /// </summary>
        public bool IsTestStage { get; }

        /// <summary>
        ///     The URI that provides the remote configuration.
        /// </summary>
        [NotNull]
        public Uri RemoteConfigUri { get; }

        /// <summary>
        ///     The platform name.
        /// </summary>
        [NotNull]
        public string Platform { get; }

        [NotNull]
        private Uri GetRemoteConfigUri()
        {
            // Production leaves the stage out of the host, for example "remote-config.example".
            // Stage "Test" gives "remote-config.Test.example".
            var host = IsProductionStage ? string.Join(".", "remote-config", "example") : string.Join(".", "remote-config", StageName, "example");

            return new UriBuilder("https", host)
                   {
                       Path = "config"
                   }
                  .Uri;
        }
    }
}
