/*
 * Serializable pair of display text and a target URL for a link.
 */
using System;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class Link
    {
        public string Text { get; set; }
        public string Url { get; set; }
    }
}
