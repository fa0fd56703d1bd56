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

			// Closes on the thread pool with the given timeout: Mono's ServiceHost fails in
			// BeginClose, while Close works on every runtime.
			return Task.Run(() => communicationObject.Close(timeout));
		}
	}
}
