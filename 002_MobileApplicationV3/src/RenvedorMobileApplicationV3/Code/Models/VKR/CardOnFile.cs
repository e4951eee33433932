/*
 * XML-serializable summary of a member's stored card under the CardOnFile root element: an integer
 * CreditCardOnFile, the card type, the expiration year and the last three digits.
 */
using System;
using System.Xml.Serialization;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    [XmlRoot(IsNullable = false, ElementName = "CardOnFile", Namespace = "http://m.example/vkrmember/")]
    public class CardOnFile
    {
        public int CreditCardOnFile { get; set; }
        public string ExpirationYear { get; set; }
        public string Last3Digits { get; set; }
        public string CreditCardType { get; set; }

        public CardOnFile()
        {
        }
    }
}
