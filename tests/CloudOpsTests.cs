using System;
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
            public string Definition { get { throw new InvalidOperationException("unreadable"); } }
        }

        public class VariantDeltaQuery : IDeltaQuery<ABTestVariantDefinition>
        {
            public string Definition { get; set; }
            public ABTestVariantDefinition DeltaBase { get; set; }
        }

        // The caller's transport to the backend: answers from the request it receives.
        class Backend<TRequest> : ICallCloudService<TRequest, ABTestVariantDefinition>
            where TRequest : IQuery<ABTestVariantDefinition>
        {
            public bool Down;

            public Promise<string> Call(string serializedRequest)
            {
                if (Down) throw new TimeoutException("backend down");
                string definition = (string)JObject.Parse(serializedRequest)["Definition"];
                var reply = new PromiseResolutionSource<string>();
                reply.Fulfill(new JObject { ["variant"] = definition + "-B" }.ToString());
                return reply.Promise;
            }
        }

        static ABTestVariantDefinition Run<TRequest>(IQueryAsyncHandler<TRequest, ABTestVariantDefinition> handler, TRequest query, out Exception error)
        {
            ABTestVariantDefinition result = null;
            Exception caught = null;
            handler.Handle(query).Then(r => { result = r; }).Catch(e => { caught = e; });
            error = caught;
            return result;
        }

        [Fact]
        public void Handle_SerializesQueryCallsServiceAndReadsTypedReply()
        {
            var handler = new ServiceCallSerializer<VariantQuery, ABTestVariantDefinition>(
                new JsonNetSerializer<VariantQuery>(), new JsonNetSerializer<ABTestVariantDefinition>(), new Backend<VariantQuery>());

            Exception error;
            var result = Run(handler, new VariantQuery { Definition = "shop" }, out error);

            Assert.Null(error);
            Assert.Equal("shop-B", result.variant);
            Assert.Null(result.definition);
        }

        [Fact]
        public void DeltaHandle_AppliesReplyOntoDeltaBase()
        {
            var handler = new ServiceCallDeltaSerializer<VariantDeltaQuery, ABTestVariantDefinition>(
                new JsonNetSerializer<VariantDeltaQuery>(), new JsonNetSerializer<ABTestVariantDefinition>(), new Backend<VariantDeltaQuery>());
            var query = new VariantDeltaQuery { Definition = "shop", DeltaBase = new ABTestVariantDefinition { definition = "shop", variant = "A" } };

            Exception error;
            var result = Run(handler, query, out error);

            Assert.Null(error);
            Assert.Equal("shop", result.definition);
            Assert.Equal("shop-B", result.variant);
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void Handle_SerializerOrServiceFailureRejectsWithoutThrowing(bool brokenQuery, bool backendDown)
        {
            var handler = new ServiceCallSerializer<IQuery<ABTestVariantDefinition>, ABTestVariantDefinition>(
                new JsonNetSerializer<IQuery<ABTestVariantDefinition>>(), new JsonNetSerializer<ABTestVariantDefinition>(),
                new Backend<IQuery<ABTestVariantDefinition>> { Down = backendDown });
            IQuery<ABTestVariantDefinition> query = brokenQuery ? new BrokenQuery() : new VariantQuery { Definition = "shop" };

            Exception error;
            var result = Run(handler, query, out error);

            Assert.Null(result);
            Assert.NotNull(error);
        }
    }
}
