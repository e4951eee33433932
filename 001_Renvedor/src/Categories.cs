/*
 * Plain data shapes for a category listing: Categories wraps a total count, an error message and a
 * list of Category items, and XmlSerializer maps each Category from a parentCategory element.
 */
using System.Xml.Serialization;

using System.Collections.Generic;

namespace Renvedor.Mobile.Models
{
    public class Categories
    {
        public int TotalCount { get; set; }
        public string ErrorMessage { get; set; }
        public List<Category> CategoryList { get; set; }
    }

    [XmlRoot("parentCategory")]
    public class Category
    {
        [XmlAttribute("id")]
        public int CategoryID { get; set; }
        [XmlElement("title")]
        public string Title { get; set; }
        /// <summary>
        /// Items sit inside a subCategories wrapper element, one category element each; null
        /// entries are left out rather than written as nil.
        /// </summary>
        [XmlArray("subCategories")]
        [XmlArrayItem("category", IsNullable = false)]
        public List<SubCategory> SubCategories { get; set; }
    }
}
