/*
 * Stores each event as JSON through the persistence layer before handing it to a batcher. When the
 * batcher calls ProcessBatch, the batch is posted with the async sender and its stored copies are
 * deleted. Events left from an earlier run are loaded in the constructor and queued again, so a
 * stored event stays stored until a send of its batch succeeds. The ready promise links each
 * batch's work to the batch before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VelteVio.Foundation;
using VelteVio.Foundation.Async;

namespace VelteVio.Analytics.Backend.SolteVan
{
    /// <summary>
    /// Persists each event, then sends it in batches; persisted events are removed once their batch
    /// has been sent.
    /// </summary>
    public class VelteVioAnalyticsPlugin : IAnalyticsPlugin
    {
        private static readonly ILogger Log = LogManager.GetLogger<VelteVioAnalyticsPlugin>();

        private readonly ISolteVanConfig Config;
        private readonly IAnalyticsPersistence Persistence;
        private readonly IBatcher<StoredEvent> Batch;
        private readonly ICommandAsyncHandler<SendEventBatchCommand> Sender;
        private readonly IJsonSerializer<AnalyticsFullEvent> Serializer;

        /// <summary>
        /// Starts fulfilled so the first batch runs without waiting; each ProcessBatch call
        /// replaces it with a longer chain.
        /// </summary>
        private Promise ready = Promise.Fulfilled();

        public VelteVioAnalyticsPlugin(ISolteVanConfig config, IAnalyticsPersistence persistence, IBatcherManager batcher, ICommandAsyncHandler<SendEventBatchCommand> sender, IJsonSerializer<AnalyticsFullEvent> serializer)
        {
            // save stuff
            if (config == null)
                throw new ArgumentNullException("config");
            if (persistence == null)
                throw new ArgumentNullException("persistence");
            if (batcher == null)
                throw new ArgumentNullException("batcher");
            if (sender == null)
                throw new ArgumentNullException("sender");
            if (serializer == null)
                throw new ArgumentNullException("serializer");

            Config = config;
            Persistence = persistence;
            // Batch count and delay come from ISolteVanConfig, and ProcessBatch receives each
            // batch the batcher releases.
            Batch = batcher.GetBatcher<StoredEvent>(Config.BatchCount, Config.BatchDelay, ProcessBatch);
            Sender = sender;
            Serializer = serializer;

            // load persisted events to send
            foreach (var e in persistence.Load())
                Batch.Push(e);
        }

        public void Event(AnalyticsFullEvent fullEvent)
        {
            // The event id becomes the stored id, which Delete uses once the batch is sent.
            var e = new StoredEvent(fullEvent._eid, Serializer.ToJson(fullEvent));
            // Saved before queuing, so the event is stored before any send of it can start.
            Persistence.Save(e);
            Batch.Push(e);
        }

        private void ProcessBatch(IList<StoredEvent> events)
        {
            // Each batch is queued behind the previous batch's chain instead of running on its
            // own, so batches are handled one after another.
            ready =
                ready
                .Then(() =>
                    {
                        // Joins the batch into one payload with one JSON document per line: two
                        // events give their two JSON texts, each followed by a newline.
                        var data = events.Aggregate(new StringBuilder(), (sb, e) => sb.AppendLine(e.Data), sb => sb.ToString());
                        return Sender.Handle(new SendEventBatchCommand(data));
                    })
                .Then(() =>
                    {
                        // Deletion runs only once the send fulfilled; a failed batch stays
                        // persisted and is loaded again at the next start.
                        foreach (var e in events)
                            Persistence.Delete(e.Id);
                    })
                .Catch(ex => 
                    {
                        // Errors from the send or the deletes end here and are only logged.
                        Log.LogException(ex);
                    });
        }
    }
}
