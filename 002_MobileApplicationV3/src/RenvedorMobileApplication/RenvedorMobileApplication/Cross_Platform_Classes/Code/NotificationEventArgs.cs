/*
 * Event data that carries a notification's title and message to handlers.
 */
using System;

namespace Renvedor.MobileApplicationV3.Models
{
    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs() : base()
        {
        }

        public string Title { get; set; }
        public string Message { get; set; }
    }
}
