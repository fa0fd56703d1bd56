using Foundation.Annotations;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Foundation.Rpc.Server.Internal
{
	internal static class CommunicationObjectExtensions
	{
		public static Task OpenAsync(this ICommunicationObject communicationObject)
		{
			Check.NotNull(communicationObject, nameof(communicationObject));

			// Wraps the BeginOpen/EndOpen pair as a task.
			return Task.Factory.FromAsync(communicationObject.BeginOpen, communicationObject.EndOpen, null);
		}

		public static Task CloseAsync(this ICommunicationObject communicationObject, System.TimeSpan timeout)
		{
			Check.NotNull(communicationObject, nameof(communicationObject));

			// The timeout is passed through to BeginClose.
			return Task.Factory.FromAsync(communicationObject.BeginClose, communicationObject.EndClose, timeout, null);
		}
	}
}
