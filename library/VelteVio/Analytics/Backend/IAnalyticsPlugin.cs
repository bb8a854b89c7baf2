/*
 * Declares a backend sink that takes one full analytics event per Event call.
 */
using VelteVio.Analytics;

namespace VelteVio.Analytics.Backend {

  public interface IAnalyticsPlugin {

    void Event(AnalyticsFullEvent fullEvent);

  }

}
