using VelteVio.Foundation.Async;

namespace VelteVio.Navigation
{
    /// <summary>
    /// A panel's ID is its key in panelsMap and history. Changing it after registration breaks
    /// those lookups.
    /// </summary>
    public interface IPanel
    {
        string ID { get; set; }

        // If false, the panel is rendered on top of the current panel, which remains on screen. Otherwise, it is rendered as a panel for navigation
        bool HidePrevious { get; }

        Promise OnEnter();
        Promise OnExit();
        INavigationParameters navigationParameters { get; set; }
    }
}
