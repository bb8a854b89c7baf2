/*
 * Sends a batch command's data to a configured URL as an HTTP POST, retrying when it fails. The
 * constructor checks the Config values and copies them into readonly fields, so later changes to
 * the Config object do not reach the handler. Handle wraps one post in Promise.Retry and passes
 * RetryAttempts as the attempt count. Between attempts it logs a warning and waits RetryDelay
 * through the injected timer.
 */
using System;

using VelteVio.Foundation;
using VelteVio.Foundation.Async;
using VelteVio.Foundation.Async.Http;

namespace VelteVio.Analytics.Backend.SolteVan {

  public class SendEventBatchCommandHandler : ICommandAsyncHandler<SendEventBatchCommand> {
    private static readonly ILogger Log = LogManager.GetLogger<SendEventBatchCommandHandler>();

    public class Config {
      public string Url { get; set; }

      public int RetryAttempts { get; set; }

      public float RetryDelay { get; set; }
    }

    private readonly string Url;

    private readonly int RetryAttempts;

    private readonly float RetryDelay;

    private readonly IHttpClient HttpClient;

    private readonly IPromiseTimer Timer;

    public SendEventBatchCommandHandler(Config config, IHttpClient httpClient, IPromiseTimer timer) {
      if (config == null) throw new ArgumentNullException("config");
      if (httpClient == null) throw new ArgumentNullException("httpClient");
      if (timer == null) throw new ArgumentNullException("timer");

      if (string.IsNullOrEmpty(config.Url)) throw new ArgumentException("config.Url cannot be empty");
      // RetryAttempts must be at least 1. Zero or a negative value fails here, reported against
      // the parameter name config.
      if (config.RetryAttempts <= 0) throw new ArgumentOutOfRangeException("config", "RetryAttempts muts be greater than zero");

      Url = config.Url;
      RetryAttempts = config.RetryAttempts;
      RetryDelay = config.RetryDelay;
      HttpClient = httpClient;
      Timer = timer;
    }

    public Promise Handle(SendEventBatchCommand command) {
      return Promise.Retry(
        () => HttpClient.Post(Url, command.Data, null),
        RetryAttempts,
        (i, ex) => {
          // The format puts the delay at {1} and the exception at {0}, so a RetryDelay of 2 logs
          // "retrying after 2s." followed by the exception.
          Log.Warning("retrying after {1}s. {0}", ex, RetryDelay);
          return Timer.WaitFor(RetryDelay);
        }
      );
    }

  }
}
