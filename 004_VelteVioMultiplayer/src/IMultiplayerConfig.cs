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
        /// <summary>
        /// Both bounds are inclusive: with min 0 and max 0, only version 0 passes.
        /// </summary>
        public static bool IsRoomVersionAllowed(this IMultiplayerConfig config, int version)
        {
            return version >= config.MinRoomVersionAllowed && version <= config.MaxRoomVersionAllowed;
        }
    }
}
