/*
 * Answers a query asynchronously. The request is serialized to JSON, sent as text through an
 * ICallCloudService, and the reply text is deserialized into the response type. Unlike the delta
 * variant, the reply is read on its own, with no base value to merge against.
 */
using System;
using VelteVio.Foundation;
using VelteVio.Foundation.Async;

namespace VelteVio.CloudOps
{
    /// <summary>
    /// Transport that takes serialized request text and yields raw reply text. The type parameters
    /// tie an implementation to one query/response pair, though Call itself uses neither.
    /// </summary>
    public interface ICallCloudService<TRequest, TResponse>
		where TRequest : IQuery<TResponse>
    {
        Promise<string> Call(string serializedRequest);
    }

    public class ServiceCallSerializer<TRequest, TResponse> : IQueryAsyncHandler<TRequest, TResponse>
	    where TRequest : IQuery<TResponse>
    {
        public ServiceCallSerializer(
            IJsonSerializer<TRequest> serializeRequest,
            IJsonDeserializer<TResponse> deserializeResponse,
            ICallCloudService<TRequest, TResponse> callService)
        {
            // A null argument is rejected by parameter name here, before any field is set.
            if (serializeRequest == null) throw new ArgumentNullException("serializeRequest");
            if (deserializeResponse == null) throw new ArgumentNullException("deserializeResponse");
            if (callService == null) throw new ArgumentNullException("callService");

            this.SerializeRequest = serializeRequest;
            this.DeserializeResponse = deserializeResponse;
            this.CallService = callService;
        }

        private readonly IJsonSerializer<TRequest> SerializeRequest;
        private readonly IJsonDeserializer<TResponse> DeserializeResponse;
        private readonly ICallCloudService<TRequest, TResponse> CallService;

        public Promise<TResponse> Handle(TRequest query)
        {
            // FromJson receives the reply string only once the promise returned by Call resolves.
            return Promise
                .Fulfilled()
                .Then(() => CallService.Call(SerializeRequest.ToJson(query)))
                .Then(response => DeserializeResponse.FromJson(response));
        }
    }
}
