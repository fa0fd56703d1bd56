/*
 * Typed request helpers on ICommandQueryChannel. Both send a Query, one synchronously and one
 * asynchronously, and return the result of ThrowIfErrorOrTypeConvert on the raw Response.
 */
using System;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Rpc.Client
{
    public static partial class CommandQueryChannelExtensions
    {
        public static TResponse Request<TResponse>(this ICommandQueryChannel channel, Query request)
            where TResponse : Response
        {
            // Only the channel is checked. request goes to SendQuery as given, even when it is
            // null.
            Check.NotNull(channel, nameof(channel));

            Response response = channel.SendQuery(request);
            TResponse tResponse = ThrowIfErrorOrTypeConvert<TResponse>(response);
            return tResponse;
        }

        public static async Task<TResponse> RequestAsync<TResponse>(this ICommandQueryChannel channel, Query request)
            where TResponse : Response
        {
            Check.NotNull(channel, nameof(channel));

            // The continuation is not marshalled back to the caller's context.
            Response response = await channel.SendQueryAsync(request).ConfigureAwait(continueOnCapturedContext: false);
            TResponse tResponse = ThrowIfErrorOrTypeConvert<TResponse>(response);
            return tResponse;
        }
    }
}
