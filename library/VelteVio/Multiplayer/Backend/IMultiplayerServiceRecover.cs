/*
 * Adds recovery begin and end hooks to the multiplayer service contract.
 */
namespace VelteVio.Multiplayer.Backend
{
    public interface IMultiplayerServiceRecover : IMultiplayerService
    {
        void RecoverBegin(RecoverStartEventArgs args);

        void RecoverEnd (RecoverEndEventArgs args);
    }
}
