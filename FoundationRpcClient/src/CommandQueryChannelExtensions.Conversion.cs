using Foundation.Annotations;

namespace Foundation.Rpc.Client
{
    public static partial class CommandQueryChannelExtensions
    {
        /// <summary>
        /// A missing reply, or a reply of another type than the query asks for, is a fault of the
        /// service.
        /// </summary>
        private static TResponse ThrowIfErrorOrTypeConvert<TResponse>([CanBeNull] Response response)
            where TResponse : Response
        {
            if (response is TResponse typedResponse)
            {
                return typedResponse;
            }

            throw new ServiceFaultException(response == null
                ? $"The service returned no response where {typeof(TResponse).Name} was expected."
                : $"The service returned {response.GetType().Name} where {typeof(TResponse).Name} was expected.");
        }
    }
}
