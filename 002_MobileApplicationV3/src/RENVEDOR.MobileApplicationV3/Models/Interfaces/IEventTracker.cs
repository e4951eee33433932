/*
 * Contract for sending a named event, with or without string key-value parameters.
 */
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models
{
    public interface IEventTracker
    {
        void SendEvent(string eventId);

        void SendEvent(string eventId, IDictionary<string, string> parameters);
    }
}
