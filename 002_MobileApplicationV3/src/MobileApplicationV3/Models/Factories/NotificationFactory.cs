/*
 * Builds a push notification record from the raw key/value payload of a remote message, reading
 * each known key when present and leaving it null or zero when absent. Type, status and update
 * kind are fixed to push and new, and DateAdded is the local clock time.
 */
using System;
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public static class NotificationFactory
    {
        public static Notification Construct(IDictionary<string, object> notificationData)
        {
            // A null payload yields null rather than an empty notification, so callers must check
            // the result.
            if (notificationData == null)
            {
                return null;
            }

            var notificationType = notificationData.ContainsKey("notification-type") ? Convert.ToString(notificationData["notification-type"]) : null;

            // Two fields have a fallback key: the message ID tries gcm.message_id then
            // google.message_id, and the text tries body then message. An absent campground-id
            // gives 0, while a present but non-numeric one makes Convert.ToInt32 throw.
            return new Notification
            {
                MessageID = notificationData.ContainsKey("gcm.message_id") ? Convert.ToString(notificationData["gcm.message_id"]) : notificationData.ContainsKey("google.message_id") ? Convert.ToString(notificationData["google.message_id"]) : null,
                CampgroundID = notificationData.ContainsKey("campground-id") ? Convert.ToInt32(notificationData["campground-id"]) : 0,
                RemoteNotificationID = notificationData.ContainsKey("remote-notification-id") ? Convert.ToString(notificationData["remote-notification-id"]) : null,
                Title = notificationData.ContainsKey("title") ? Convert.ToString(notificationData["title"]) : null,
                Message = notificationData.ContainsKey("body") ? Convert.ToString(notificationData["body"]) : notificationData.ContainsKey("message") ? Convert.ToString(notificationData["message"]) : null,
                DeepLink = notificationData.ContainsKey("deep-link") ? Convert.ToString(notificationData["deep-link"]) : null,
                NotificationType = Notification.NotificationTypes.Push,
                DateAdded = DateTime.Now,
                Status = Notification.StatusTypes.New,
                UpdateType = Notification.UpdateTypes.Push
            };
        }
    }
}
