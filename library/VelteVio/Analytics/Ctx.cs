/*
 * Names the four context keys that event types list in their DefaultContexts.
 */
namespace VelteVio.Analytics {

  internal static class Ctx {
    internal const string User = "user";
    internal const string Game = "game";
    internal const string App = "app";
    internal const string Device = "device";
  }

}
