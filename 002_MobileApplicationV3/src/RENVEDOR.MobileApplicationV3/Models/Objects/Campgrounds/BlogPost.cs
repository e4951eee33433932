/*
 * Holds a blog post's title, meta description overrides, slug, description, dates, photo and
 * documents. Documents has no initializer and stays null until set.
 */
using System;
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models.Objects.Campgrounds
{
    public class BlogPost
    {
        public string Title { get; set; }
        public string TitleOverride { get; set; }
        public string MetaDescriptionOverride { get; set; }
        public string Slug { get; set; }
        public string Description { get; set; }
        public bool UseDatePublishedForSorting { get; set; }
        public DateTime DatePublished { get; set; }
        public DateTime DateAdded { get; set; }
        public string Photo { get; set; }
        public List<Document> Documents { get; set; }
    }
}
