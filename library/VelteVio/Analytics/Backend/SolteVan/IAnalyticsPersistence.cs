/*
 * Stores events by id: load all stored events, save one, or delete one by its id.
 */
using System.Collections.Generic;

namespace VelteVio.Analytics.Backend.SolteVan {
  public interface IAnalyticsPersistence {

    IEnumerable<StoredEvent> Load();

    void Save(StoredEvent se);

    void Delete(string eventId);

  }
}
