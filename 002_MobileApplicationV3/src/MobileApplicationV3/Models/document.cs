/*
 * Serializable reference to a document: its path, title and content type.
 */
using System;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class Document
    {
        public string DocumentPath { get; set; }
        public string Title { get; set; }
        public string ContentType { get; set; }
    }
}
