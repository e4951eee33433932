/*
 * Holds the summary of a stored payment card: a card-on-file number, the expiration year, the last
 * digits and the card type. XmlRoot gives the serialized root element the name CardOnFile and a
 * fixed XML namespace.
 */
using System;
using System.Xml.Serialization;

namespace Renvedor.Mobile.Models
{
    [XmlRootAttribute(IsNullable = false, ElementName="CardOnFile", Namespace = "http://m.campground-club.example/vkrmember/")]
    [Serializable()]
    public class CardOnFile {
        
        /// <summary>
        /// Kept as an int, unlike the other members, which are strings.
        /// </summary>
        public int CreditCardOnFile {
            get;
            set;
        }
        
        public string ExpirationYear {
            get;
            set;
        }
        
        public string Last3Digits {
            get;
            set;
        }
        
        public string CreditCardType {
            get;
            set;
        }
    }
}
