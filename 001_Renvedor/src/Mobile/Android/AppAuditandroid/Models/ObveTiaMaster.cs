/*
 * Maps one XML document onto three lists so an XmlSerializer can read locations, parent categories
 * and coupons into a single object.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Renvedor.Mobile.Models
{
    [XmlRootAttribute(ElementName = "coupons", Namespace = "http://obvetia.com/")]
    [XmlTypeAttribute(Namespace = "http://obvetia.com/")]
    public class ObveTiaMaster
    {
        /// <summary>
        /// Each list starts empty rather than null.
        /// </summary>
        [XmlArray("locations")]
        [XmlArrayItem("location", IsNullable = false)]
        public List<Location> Locations = new List<Location>();

        [XmlArray("categories")]
        [XmlArrayItem("parentCategory", IsNullable = false)]
        public List<Category> Categories = new List<Category>();

        [XmlArray("coupons")]
        [XmlArrayItem("coupon", IsNullable = false)]
        public List<Coupon> Coupons = new List<Coupon>();
    }
}
