/*
 * Declares a single string constant, NotificationDetailsCacheKey, whose value equals its own name.
 */
namespace NorbeVex.Notification.Model
{
    public static class NotificationCacheKeyConstants
    {
        public const string NotificationDetailsCacheKey = "NotificationDetailsCacheKey";
    }
}
