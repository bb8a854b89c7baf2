/*
 * Immutable pair of an event id and its data string, with no checks on either value.
 */
namespace VelteVio.Analytics.Backend.SolteVan {

  public class StoredEvent {

    public string Id { get; private set; }

    public string Data { get; private set; }

    public StoredEvent(string id, string data) {
      Id = id;
      Data = data;
    }

  }
}
