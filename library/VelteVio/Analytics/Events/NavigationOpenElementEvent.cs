/*
 * Records a navigation "open element" event for one element id. The id must be non-empty and stays
 * a writable field after construction.
 */
namespace VelteVio.Analytics.Events {
  [EventType("navigation", "open element", DefaultContexts = new[] { Ctx.App, Ctx.User, Ctx.Device })]
  public class NavigationOpenElementEvent : AnalyticsEvent {
    public string element_id;

    public NavigationOpenElementEvent(string element_id) {
      Check.NotEmpty(element_id, "element_id");
      this.element_id = element_id;
    }
  }
}
