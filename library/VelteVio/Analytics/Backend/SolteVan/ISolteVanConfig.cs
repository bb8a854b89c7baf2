/*
 * Batch settings: a count of events per batch and a batch delay given as a TimeSpan.
 */
using System;

namespace VelteVio.Analytics.Backend.SolteVan {

  public interface ISolteVanConfig {

    int BatchCount { get; }

    TimeSpan BatchDelay { get; }

  }
}
