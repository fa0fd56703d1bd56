/*
 * Holds the channel name a feature is tied to; construction requires the name to pass
 * Check.NotEmpty.
 */
using Foundation.Annotations;

namespace Foundation.Sdk.Features.Toggling.Conditions
{
	public sealed class ChannelFeatureCondition : IFeatureCondition
	{
		private readonly string _channel;

		public ChannelFeatureCondition(string channel)
		{
			Check.NotEmpty(channel, nameof(channel));

			_channel = channel;
		}

		public string Channel => _channel;
	}
}
