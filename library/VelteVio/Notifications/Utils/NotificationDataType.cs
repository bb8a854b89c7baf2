/*
 * Kinds a notification can carry, with NONE (0) as the parse fallback.
 */
namespace VelteVio.Notifications.Utils
{
    public enum NotificationDataType
    {
        NONE = 0,
        OPEN_APP = 1,
        OPEN_URL = 2,
        ACCEPT_REJECT = 3,
        SPECIAL_IAP = 4,
        GO_TO        = 5,
    }
}
