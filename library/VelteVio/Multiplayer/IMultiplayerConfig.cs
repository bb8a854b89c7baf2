/*
 * Declares the multiplayer limits and delays, and adds an extension that checks a room version
 * against the configured range.
 */
namespace VelteVio.Multiplayer
{
    public interface IMultiplayerConfig
    {
        float IncomingInviteTimeout { get; } 
        float OutgoingInviteTimeout { get; }
        
        int MinRoomVersionAllowed { get; }
        int MaxRoomVersionAllowed { get; }

        int MinimumSkillAllowed { get; }
        int BotSkill { get; }

        float FirstRecoverConnectionDelay { get; }
        float OtherRecoverConnectionDelay { get; }
    }

    public static class IMultiplayerManagerConfigExt
    {
        public static bool IsRoomVersionAllowed(this IMultiplayerConfig config, int version)
        {
            // Both bounds are inclusive; with min 0 and max 0, only version 0 passes.
            return version >= config.MinRoomVersionAllowed && version <= config.MaxRoomVersionAllowed;
        }
    }
}
