/*
 * News item with title, photo, description, links, documents, order number and active flag. The
 * Links and Documents fields start as empty lists.
 */
using System;
using System.Collections.Generic;

namespace Renvedor.Mobile.Models
{
    [Serializable]
    public class News
    {
        public string NewsID { get; set; }
        public string Title { get; set; }
        public string Photo { get; set; }
        public string Description { get; set; }
        public List<Link> Links = new List<Link>();
        public List<Document> Documents = new List<Document>();
        public int OrderNum { get; set; }
        public bool Active { get; set; }
    }
}
