/*
 * XML-deserializable result of an IP address lookup, holding an error message and the resolved
 * location.
 */
using System.Xml.Serialization;

namespace Renvedor.MobileApplicationV3.Models
{
    [XmlRoot(ElementName = "IPAddressSearchResult", Namespace = "http://api.example/")]
    public class SearchIPAddressResult
    {
        public string ErrorMessage { get; set; }
        public IPAddressLocation IPAddressLocation { get; set; }
    }
}
