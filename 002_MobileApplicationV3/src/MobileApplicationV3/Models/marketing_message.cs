/*
 * Serializable marketing message: an identifier and its description text.
 */
using System;
namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class MarketingMessage
    {
        public string MarketingMessageID { get; set; }
        public string Description { get; set; }
    }
}
