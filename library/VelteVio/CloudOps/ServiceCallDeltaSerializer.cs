/*
 * Answers a delta query asynchronously. The request is serialized to JSON, the text is passed to a
 * cloud call, and the reply is deserialized against the query's DeltaBase. The three collaborators
 * are null-checked at construction and then held read-only, so Handle can use them without checks.
 */
using System;
using VelteVio.Foundation;
using VelteVio.Foundation.Async;

namespace VelteVio.CloudOps
{
    public interface IDeltaQuery<T> : IQuery<T>
    {
        /// <summary>
        /// Base value handed to the delta deserializer along with the reply text.
        /// </summary>
        T DeltaBase { get; set; }
    }

    public class ServiceCallDeltaSerializer<TRequest, TResponse> : IQueryAsyncHandler<TRequest, TResponse>
		where TRequest : IDeltaQuery<TResponse>
    {
        public ServiceCallDeltaSerializer(
            IJsonSerializer<TRequest> serializeRequest,
            IJsonDeltaDeserializer<TResponse> deserializeResponse,
            ICallCloudService<TRequest, TResponse> callService)
        {
            if (serializeRequest == null) throw new ArgumentNullException("serializeRequest");
            if (deserializeResponse == null) throw new ArgumentNullException("deserializeResponse");
            if (callService == null) throw new ArgumentNullException("callService");

            this.SerializeRequest = serializeRequest;
            this.DeserializeResponse = deserializeResponse;
            this.CallService = callService;
        }

        private readonly IJsonSerializer<TRequest> SerializeRequest;
        private readonly IJsonDeltaDeserializer<TResponse> DeserializeResponse;
        private readonly ICallCloudService<TRequest, TResponse> CallService;

        public Promise<TResponse> Handle(TRequest query)
        {
            // The cloud call starts only after serialization inside the chain. DeltaBase is read
            // in the final callback, when the reply arrives, so a value set after Handle returns
            // but before then is the one used.
            return Promise
                .Fulfilled()
                .Then(() => CallService.Call(SerializeRequest.ToJson(query)))
                .Then(response => DeserializeResponse.FromJson(response, query.DeltaBase));
        }
    }
}
