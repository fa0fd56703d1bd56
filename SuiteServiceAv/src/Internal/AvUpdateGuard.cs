/*
 * Decorates engine updater controls so that an error is logged when an update is requested while
 * the AV feature is disabled. The update itself is still forwarded.
 */
using Calvotor.Abstractions.Update;

using Foundation.Annotations;
using Foundation.Common;
using Foundation.Sdk.Features;

using NLog;

using Suite.Common.Av.Configuration;

using System.Threading.Tasks;

namespace Suite.Service.Av.Internal
{
	internal class AvUpdateGuard : IEngineUpdaterControls
	{
		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		private readonly IEngineUpdaterControls m_decoratee;
		private readonly IFeatureManager m_featureManager;

		public AvUpdateGuard( IEngineUpdaterControls decoratee, IFeatureManager featureManager )
		{
			Check.NotNull( decoratee, nameof( decoratee ) );
			Check.NotNull( featureManager, nameof( featureManager ) );

			m_decoratee = decoratee;
			m_featureManager = featureManager;
		}

		/// <summary>
		/// The feature check never blocks: whether or not AV is enabled, the returned task is the
		/// decoratee's.
		/// </summary>
		public Task UpdateAsync( Reason reason )
		{
			if( !m_featureManager.IsFeatureEnabled( AvFeatureKeys.Av ) )
			{
				Logger.Error( "Trying to update engine, but AV feature is not enabled!" );
			}

			return m_decoratee.UpdateAsync( reason );
		}
	}
}
