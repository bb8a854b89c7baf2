/*
 * Tests the handlers that carry a query to a cloud service as JSON. The query is serialized and
 * passed as a string to the transport. The reply string is deserialized into the response type or,
 * for delta queries, applied onto the query's DeltaBase. A fake transport builds its reply from
 * the Definition it finds in the request. Errors from serializing the query or from the transport
 * are expected to end as a rejected promise, not as an exception thrown by Handle.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using VelteVio.CloudOps;
using VelteVio.Foundation;
using VelteVio.Foundation.Async;
using Xunit;

namespace Scopa.Tests
{
    public class CloudOpsTests
    {
        public class VariantQuery : IQuery<ABTestVariantDefinition>
        {
            public string Definition { get; set; }
        }

        public class BrokenQuery : IQuery<ABTestVariantDefinition>
        {
            /// <summary>
            /// Reading Definition throws, so serializing this query fails before the transport is
            /// called.
            /// </summary>
            public string Definition { get { throw new InvalidOperationException("unreadable"); } }
        }

        public class VariantDeltaQuery : IDeltaQuery<BadgedVariant>
        {
            public string Definition { get; set; }
            public BadgedVariant DeltaBase { get; set; }
        }

        /// <summary>
        /// Response type whose fields the reply fills only in part: the fake reply sets variant and
        /// badges but never definition.
        /// </summary>
        public class BadgedVariant
        {
            public string definition;
            public string variant;
            public List<string> badges;
        }

        // The caller's transport to the backend: answers from the request it receives.
        class Backend<TRequest, TResponse> : ICallCloudService<TRequest, TResponse>
            where TRequest : IQuery<TResponse>
        {
            public bool Down;

            /// <summary>
            /// Reads Definition back out of the JSON request, so the reply depends on what the
            /// serializer wrote: Definition shop gives variant shop-B. When Down is set it throws
            /// synchronously instead of returning a rejected promise.
            /// </summary>
            public Promise<string> Call(string serializedRequest)
            {
                if (Down) throw new TimeoutException("backend down");
                string definition = (string)JObject.Parse(serializedRequest)["Definition"];
                var reply = new PromiseResolutionSource<string>();
                reply.Fulfill(new JObject { ["variant"] = definition + "-B", ["badges"] = new JArray("first-win", "scopa-master") }.ToString());
                return reply.Promise;
            }
        }

        /// <summary>
        /// Reads the outcome right after Handle returns. This works because the fake transport
        /// fulfils its promise before returning; a promise that was still pending would leave both
        /// result and error null.
        /// </summary>
        static TResponse Run<TRequest, TResponse>(IQueryAsyncHandler<TRequest, TResponse> handler, TRequest query, out Exception error)
            where TResponse : class
        {
            TResponse result = null;
            Exception caught = null;
            handler.Handle(query).Then(r => { result = r; }).Catch(e => { caught = e; });
            error = caught;
            return result;
        }

        [Fact]
        public void Handle_SerializesQueryCallsServiceAndReadsTypedReply()
        {
            var handler = new ServiceCallSerializer<VariantQuery, ABTestVariantDefinition>(
                new JsonNetSerializer<VariantQuery>(), new JsonNetSerializer<ABTestVariantDefinition>(), new Backend<VariantQuery, ABTestVariantDefinition>());

            Exception error;
            var result = Run(handler, new VariantQuery { Definition = "shop" }, out error);

            Assert.Null(error);
            Assert.Equal("shop-B", result.variant);
            // The reply has no definition field, so plain Handle leaves it null.
            Assert.Null(result.definition);
        }

        [Fact]
        public void DeltaHandle_AppliesReplyOntoDeltaBase()
        {
            var handler = new ServiceCallDeltaSerializer<VariantDeltaQuery, BadgedVariant>(
                new JsonNetSerializer<VariantDeltaQuery>(), new JsonNetSerializer<BadgedVariant>(), new Backend<VariantDeltaQuery, BadgedVariant>());
            var query = new VariantDeltaQuery { Definition = "shop", DeltaBase = new BadgedVariant { definition = "shop", variant = "A", badges = new List<string> { "first-win" } } };

            Exception error;
            var result = Run(handler, query, out error);

            Assert.Null(error);
            // definition survives from DeltaBase, variant is replaced, and badges holds the two
            // reply entries with first-win only once.
            Assert.Equal("shop", result.definition);
            Assert.Equal("shop-B", result.variant);
            Assert.Equal(new[] { "first-win", "scopa-master" }, result.badges);
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void Handle_SerializerOrServiceFailureRejectsWithoutThrowing(bool brokenQuery, bool backendDown)
        {
            // The handler is typed on the interface so that the broken query can go through it.
            var handler = new ServiceCallSerializer<IQuery<ABTestVariantDefinition>, ABTestVariantDefinition>(
                new JsonNetSerializer<IQuery<ABTestVariantDefinition>>(), new JsonNetSerializer<ABTestVariantDefinition>(),
                new Backend<IQuery<ABTestVariantDefinition>, ABTestVariantDefinition> { Down = backendDown });
            IQuery<ABTestVariantDefinition> query = brokenQuery ? new BrokenQuery() : new VariantQuery { Definition = "shop" };

            Exception error;
            var result = Run(handler, query, out error);

            // If Handle let the exception escape, Run would throw out of the test. The test
            // expects no result and the error delivered to Catch instead.
            Assert.Null(result);
            Assert.NotNull(error);
        }
    }
}
