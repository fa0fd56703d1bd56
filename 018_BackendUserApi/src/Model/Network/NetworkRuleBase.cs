/*
 * Common shape of network rules. The internal constructor limits subclasses to this assembly.
 */
namespace Backend.UserApi.Model.Network
{
	public abstract class NetworkRuleBase
	{
		public abstract NetworkType NetworkType { get; }

		public abstract bool Enabled { get; }

		internal NetworkRuleBase()
		{
		}
	}
}
