namespace VelteVio.Navigation
{
    /// <summary>
    /// Parameters handed to a panel by NavigationManager.NavigateTo; each screen reads its own kind.
    /// </summary>
    public interface INavigationParameters
    {
    }
}
