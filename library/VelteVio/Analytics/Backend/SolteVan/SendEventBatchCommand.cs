/*
 * Immutable command that carries one batch payload string. Only this assembly can create it, and
 * ToString shows the data in brackets.
 */
namespace VelteVio.Analytics.Backend.SolteVan {

  public class SendEventBatchCommand {

    public string Data { get; private set; }

    internal SendEventBatchCommand(string data) {
      Data = data;
    }

    public override string ToString() {
      return string.Format("[SendEventBatch: Data={0}]", Data);
    }

  }
}
