/*
 * Names an analytics context and lets it check its own values through Validate.
 */
namespace VelteVio.Analytics {

  public interface IAnalyticsContext {

    string ctx_name { get; }

    void Validate();

  }

}
