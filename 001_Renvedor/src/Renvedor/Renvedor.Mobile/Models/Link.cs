/*
 * Hyperlink as display text and target URL.
 */
using System;

namespace Renvedor.Mobile.Models
{
    [Serializable]
    public class Link
    {
        public string Text { get; set; }
        public string Url { get; set; }
    }
}
