/*
 * Maps an XML subCategories element, reading its id attribute into CategoryID and its title child
 * element into Title.
 */
using System.Xml.Serialization;

namespace Renvedor.Mobile.Models
{
    [XmlRootAttribute("subCategories")]
    public class SubCategory
    {
        [XmlAttribute("id")]
        public int CategoryID { get; set; }

        [XmlElement("title")]
        public string Title { get; set; }
    }
}
