/*
 * Marketing message as an ID and description.
 */
using System;

namespace Renvedor.Mobile.Models
{
    [Serializable]
    public class MarketingMessage
    {
        public string MarketingMessageID { get; set; }
        public string Description { get; set; }
    }
}
